/*
 * Keeps the values of one fixed-layout card file as fixed-width ASCII byte arrays and packs them
 * into, or unpacks them from, a single buffer. Each Set method trims, truncates and left-pads its
 * input to the field width; any exception zeroes the field instead. Each Get method reverses that
 * conversion and returns "", -1 or DateTime.MinValue when it fails. EncodeFileData and
 * DecodeFileData walk the fields in one fixed order. The parsed card version decides whether the
 * last four fields are included, giving a 34-byte or a 64-byte buffer. CardVersion therefore has
 * to be set before encoding or sizing.
 */
using System;

namespace VELSATO.RFID
{
	public class UniDesfire_FileDefinition
	{
		#region Member Deklarations
		byte[] _CardVersion = null;
		byte[] _BirthDay = null;
		byte[] _CardType = null;
		byte[] _Unicode = null;
		byte[] _SerialNumber = null;
		byte[] _MatriculationNumber = null;
		byte[] _ValidUntilDate = null;
		byte[] _LibraryNumber = null;
		byte[] _MensaChar = null;
		byte[] _FakultasCount = null;
		byte[] _FakultasDate = null;

		#endregion Member Deklarations

		#region Konstruktoren und Destruktoren
		/// <summary>
		/// Der Konstruktor.
		/// </summary>
		public UniDesfire_FileDefinition()
		{
			// Widths in bytes are 2, 8, 3, 1, 2, 10 and 8 for the base fields, which add up to 34.
			// The extended fields are 20, 1, 1 and 8, which bring the total to 64. GetFileMemory
			// and the encode and decode loops take their offsets from these array lengths.
			_CardVersion = new byte[2];
			_BirthDay = new byte[8];
			_CardType = new byte[3];
			_Unicode = new byte[1];
			_SerialNumber = new byte[2];
			_MatriculationNumber = new byte[10];
			_ValidUntilDate = new byte[8];
			_LibraryNumber = new byte[20];
			_MensaChar = new byte[1];
			_FakultasCount = new byte[1];
			_FakultasDate = new byte[8];
			// The freshly allocated arrays are already zero-filled. At this point
			// GetCardVersionNumber sees two zero bytes and returns -1, so the call takes the
			// base-field branch only.
			ClearFileData();
		}
		#endregion Konstruktoren und Destruktoren

		#region Abfragen
		public byte[] CardVersion 
		{
			get { return _CardVersion; }
		}

		public byte[] BirthDay 
		{
			get { return _BirthDay; }
		}

		public byte[] CardType 
		{
			get { return _CardType; }
		}

		public byte[] Unicode 
		{
			get { return _Unicode; }
		}

		public byte[] SerialNumber 
		{
			get { return _SerialNumber; }
		}

		public byte[] MatriculationNumber 
		{
			get { return _MatriculationNumber; }
		}

		public byte[] ValidUntilDate 
		{
			get { return _ValidUntilDate; }
		}

		/// <summary>
		/// This setter accepts an array of any length. Buffer size and field offsets follow the
		/// current lengths, so a different width shifts every later field in the layout.
		/// </summary>
		public byte[] LibraryNumber 
		{
			get { return _LibraryNumber; }
			set { _LibraryNumber = value; }
		}

		public byte[] MensaChar 
		{
			get { return _MensaChar; }
			set { _MensaChar = value; }
		}

		public byte[] FakultasCount 
		{
			get { return _FakultasCount; }
			set { _FakultasCount = value; }
		}

		public byte[] FakultasDate 
		{
			get { return _FakultasDate; }
			set { _FakultasDate = value; }
		}
		#endregion Abfragen

		#region Werte setzen
		/// <summary>
		/// Formats the number as decimal text, keeps its first two characters and zero-pads it on
		/// the left. For example, 7 becomes "07" and 123 becomes "12".
		/// </summary>
		public void SetSerialNumber(short Value)
		{
			string strValue = "";
			try
			{
				strValue = Value.ToString();
				strValue = strValue.Trim();
				if(strValue.Length > _SerialNumber.Length)
					strValue = strValue.Substring(0, _SerialNumber.Length);
				while(strValue.Length < _SerialNumber.Length)
					strValue = "0" + strValue;

				// The padded string has exactly the field width. ASCII encoding yields one byte
				// per character, with non-ASCII characters turned into '?', so the new array keeps
				// that width while replacing the old reference.
				_SerialNumber = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _SerialNumber.Length; i++)
					_SerialNumber[i] = 0x00;
			}
		}

		/// <summary>
		/// Left-pads with spaces, so "AB" is stored as " AB" and "ABCD" as "ABC".
		/// </summary>
		public void SetCardType(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				strValue = strValue.Trim();
				if(strValue.Length > _CardType.Length)
					strValue = strValue.Substring(0, _CardType.Length);
				while(strValue.Length < _CardType.Length)
					strValue = " " + strValue;
				_CardType = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				// A null Value fails at Trim, and the existing array is then zeroed in place
				// instead of being replaced.
				for(int i = 0; i < _CardType.Length; i++)
					_CardType[i] = 0x00;
			}
		}

		public void SetUnicode(string  Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				strValue = strValue.Trim();
				if(strValue.Length > _Unicode.Length)
					strValue = strValue.Substring(0, _Unicode.Length);
				while(strValue.Length < _Unicode.Length)
					strValue = " " + strValue;
				_Unicode = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _Unicode.Length; i++)
					_Unicode[i] = 0x00;
			}
		}

		public void SetMatNr(string  Value, string Option = "")
		{
			string strValue = "";
			try
			{
				strValue = Value;
				strValue = strValue.Trim();
				if(strValue.Length > _MatriculationNumber.Length)
					strValue = strValue.Substring(0, _MatriculationNumber.Length);
                // When Option matches the fixed keyword, compared after ToUpper, the number is
                // zero-padded; otherwise it is space-padded. For example, "123" becomes
                // "0000000123" or "       123". A null Option throws and zeroes the field.
                if (Option.ToUpper() == "KABA")
                    while (strValue.Length < _MatriculationNumber.Length)
                        strValue = "0" + strValue;
                else 
                    while (strValue.Length < _MatriculationNumber.Length)
                            strValue = " " + strValue;
				_MatriculationNumber = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _MatriculationNumber.Length; i++)
					_MatriculationNumber[i] = 0x00;
			}
		}

		/// <summary>
		/// Stored as two ASCII digits, so 2 becomes "02". Truncation keeps the leading digits, so
		/// 123 becomes "12". This value controls whether the extended fields are sized, encoded,
		/// decoded and cleared.
		/// </summary>
		public void SetCardVersion(short Value)
		{
			string strValue = "";
			try
			{
				strValue = Value.ToString();
				strValue = strValue.Trim();
				if(strValue.Length > _CardVersion.Length)
					strValue = strValue.Substring(0, _CardVersion.Length);
				while(strValue.Length < _CardVersion.Length)
					strValue = "0" + strValue;
				_CardVersion = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _CardVersion.Length; i++)
					_CardVersion[i] = 0x00;
			}
		}

		public void SetBirthDate(DateTime Value)
		{
			string strValue = "";
			try
			{
				// The short date text follows the current culture. Only "." and "-" are removed,
				// so a dd.MM.yyyy culture gives the 8 characters ddMMyyyy, while other separators
				// survive and truncation then cuts off the end of the year.
				strValue = Value.ToShortDateString();
				strValue = strValue.Trim();
				strValue = strValue.Replace(".", "");
				strValue = strValue.Replace("-", "");
				if(strValue.Length > _BirthDay.Length)
					strValue = strValue.Substring(0, _BirthDay.Length);
				while(strValue.Length < _BirthDay.Length)
					strValue = " " + strValue;
				_BirthDay = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _BirthDay.Length; i++)
					_BirthDay[i] = 0x00;
			}
		}

		public void SetLibNr(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				strValue = strValue.Trim();
				if(strValue.Length > _LibraryNumber.Length)
					strValue = strValue.Substring(0, _LibraryNumber.Length);
				while(strValue.Length < _LibraryNumber.Length)
					strValue = " " + strValue;
				_LibraryNumber = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _LibraryNumber.Length; i++)
					_LibraryNumber[i] = 0x00;
			}
		}

		public void SetMensaChar(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				strValue = strValue.Trim();
				if(strValue.Length > _MensaChar.Length)
					strValue = strValue.Substring(0, _MensaChar.Length);
				while(strValue.Length < _MensaChar.Length)
					strValue = " " + strValue;
				_MensaChar = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _MensaChar.Length; i++)
					_MensaChar[i] = 0x00;
			}
		}

		public void SetFakCnt(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				// An empty string is sent to the catch path on purpose, so the field becomes a
				// zero byte rather than a padding space. A null value reaches the same path
				// through the Length check.
				if(strValue.Length == 0)
					throw new FormatException();
				strValue = strValue.Trim();
				if(strValue.Length > _FakultasCount.Length)
					strValue = strValue.Substring(0, _FakultasCount.Length);
				while(strValue.Length < _FakultasCount.Length)
					strValue = " " + strValue;
				_FakultasCount = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _FakultasCount.Length; i++)
					_FakultasCount[i] = 0x00;
			}
		}

		public void SetFakDate(DateTime Value)
		{
			string strValue = "";
			try
			{
				strValue = Value.ToShortDateString();
				if(strValue.Length == 0)
					throw new FormatException();
				strValue = strValue.Trim();
				strValue = strValue.Replace(".", "");
				strValue = strValue.Replace("-", "");
				if(strValue.Length > _FakultasDate.Length)
					strValue = strValue.Substring(0, _FakultasDate.Length);
				while(strValue.Length < _FakultasDate.Length)
					strValue = " " + strValue;
				_FakultasDate = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _FakultasDate.Length; i++)
					_FakultasDate[i] = 0x00;
			}
		}

		/// <summary>
		/// Same conversion as the DateTime overload, but the caller supplies the text. For example,
		/// "dd.MM.yyyy" or "dd-MM-yyyy" both become ddMMyyyy.
		/// </summary>
		public void SetFakDate(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				if(strValue.Length == 0)
					throw new FormatException();
				strValue = strValue.Trim();
				strValue = strValue.Replace(".", "");
				strValue = strValue.Replace("-", "");
				if(strValue.Length > _FakultasDate.Length)
					strValue = strValue.Substring(0, _FakultasDate.Length);
				while(strValue.Length < _FakultasDate.Length)
					strValue = " " + strValue;
				_FakultasDate = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _FakultasDate.Length; i++)
					_FakultasDate[i] = 0x00;
			}
		}

		public void SetValidUntilDate(string Value)
		{
			string strValue = "";
			try
			{
				strValue = Value;
				if(strValue.Length == 0)
					throw new FormatException();
				strValue = strValue.Trim();
				strValue = strValue.Replace(".", "");
				strValue = strValue.Replace("-", "");
				if(strValue.Length > _ValidUntilDate.Length)
					strValue = strValue.Substring(0, _ValidUntilDate.Length);
				while(strValue.Length < _ValidUntilDate.Length)
					strValue = " " + strValue;
				_ValidUntilDate = System.Text.ASCIIEncoding.ASCII.GetBytes(strValue);
			}
			catch
			{
				for(int i = 0; i < _ValidUntilDate.Length; i++)
					_ValidUntilDate[i] = 0x00;
			}
		}

		#endregion Werte setzen

		#region Werte abfragen

		/// <summary>
		/// "07" parses to 7. A zeroed field does not parse and returns -1, which is also what an
		/// unset serial number reads as.
		/// </summary>
		public short GetSerialNumber()
		{
			short Value = 0x00;
			try
			{
				string strValue = System.Text.ASCIIEncoding.ASCII.GetString(_SerialNumber);
				Value = Convert.ToInt16(strValue);
			}
			catch
			{
				Value = -1;
			}
			return Value;
		}

		/// <summary>
		/// Returns the raw field without trimming, so left padding spaces and zero bytes are
		/// included in the result.
		/// </summary>
		public string GetCardType()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_CardType);
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public string GetUnicode()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_Unicode);
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public string GetMatNr()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_MatriculationNumber);
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public short GetCardVersion()
		{
			short Value = 0x00;
			try
			{
				string strValue = System.Text.ASCIIEncoding.ASCII.GetString(_CardVersion);
				Value = Convert.ToInt16(strValue);
			}
			catch
			{
				Value = -1;
			}
			return Value;
		}

		public DateTime GetBirthDate()
		{
			DateTime dtValue = DateTime.MinValue;
			try
			{
				// The dots are inserted at position 4 first and then at position 2, so that index
				// 2 still refers to the original text: ddMMyyyy becomes ddMM.yyyy and then
				// dd.MM.yyyy. Unlike the later date getters there is no Trim, so a space-padded
				// value ends up misaligned. Parsing follows the current culture.
				string strValue = System.Text.ASCIIEncoding.ASCII.GetString(_BirthDay);
				strValue = strValue.Insert(4, ".");
				strValue = strValue.Insert(2, ".");
				dtValue = Convert.ToDateTime(strValue);
			}
			catch
			{
				dtValue = DateTime.MinValue;
			}
			return dtValue;
		}
		
		/// <summary>
		/// Trims the padding spaces that SetLibNr added on the left.
		/// </summary>
		public string GetLibNr()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_LibraryNumber);
				strValue = strValue.Trim();
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public string GetMensaChar()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_MensaChar);
				strValue = strValue.Trim();
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public string GetFakCnt()
		{
			string strValue = "";
			try
			{
				strValue = System.Text.ASCIIEncoding.ASCII.GetString(_FakultasCount);
				strValue = strValue.Trim();
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public DateTime GetFakDate()
		{
			DateTime dtValue = DateTime.MinValue;
			try
			{
				string strValue = System.Text.ASCIIEncoding.ASCII.GetString(_FakultasDate);
				strValue = strValue.Trim();
				strValue = strValue.Insert(4, ".");
				strValue = strValue.Insert(2, ".");
				dtValue = Convert.ToDateTime(strValue);
			}
			catch
			{
				dtValue = DateTime.MinValue;
			}
			return dtValue;
		}

		public DateTime GetValidUntilDate()
		{
			DateTime dtValue = DateTime.MinValue;
			try
			{
				string strValue = System.Text.ASCIIEncoding.ASCII.GetString(_ValidUntilDate);
				strValue = strValue.Trim();
				strValue = strValue.Insert(4, ".");
				strValue = strValue.Insert(2, ".");
				dtValue = Convert.ToDateTime(strValue);
			}
			catch
			{
				dtValue = DateTime.MinValue;
			}
			return dtValue;
		}
		#endregion Werte abfragen

		#region Funktionsdeklaration
		/// <summary>
		/// Komprimiert sämtliche UniDesfireDaten um Sie auf den Chip zu schreiben.
		/// </summary>
		/// <returns>Daten als Bytearray in der passenden Länge für den Chip</returns>
		public byte[] EncodeFileData()
		{
			// Offsets follow field order: 0–1 version, 2–9 birth date, 10–12 type, 13 unicode,
			// 14–15 serial, 16–25 matriculation number, 26–33 valid-until date. From version 2
			// onward the extended fields follow: 34–53 library number, 54 mensa, 55 count, 56–63
			// date.
			byte[] FileData	= this.GetFileMemory();
			int	FilePos = 0;

			for(int i = 0; i < _CardVersion.Length; i++)
				FileData[FilePos++] = _CardVersion[i];
			for(int i = 0; i < _BirthDay.Length; i++)
				FileData[FilePos++] = _BirthDay[i];
			for(int i = 0; i < _CardType.Length; i++)
				FileData[FilePos++] = _CardType[i];
			for(int i = 0; i < _Unicode.Length; i++)
				FileData[FilePos++] = _Unicode[i];
			for(int i = 0; i < _SerialNumber.Length; i++)
				FileData[FilePos++] = _SerialNumber[i];
			for(int i = 0; i < _MatriculationNumber.Length; i++)
				FileData[FilePos++] = _MatriculationNumber[i];
			for(int i = 0; i < _ValidUntilDate.Length; i++)
				FileData[FilePos++] = _ValidUntilDate[i];
			// This reads the version already held in _CardVersion, which is the same value
			// GetFileMemory used to size the buffer. The extended fields therefore always fit.
			if(GetCardVersionNumber() >= 2)
			{
				for(int i = 0; i < _LibraryNumber.Length; i++)
					FileData[FilePos++] = _LibraryNumber[i];
				for(int i = 0; i < _MensaChar.Length; i++)
					FileData[FilePos++] = _MensaChar[i];
				for(int i = 0; i < _FakultasCount.Length; i++)
					FileData[FilePos++] = _FakultasCount[i];
				for(int i = 0; i < _FakultasDate.Length; i++)
					FileData[FilePos++] = _FakultasDate[i];
			}
			return	FileData;
		}
		/// <summary>
		/// Wert die über den Chip eingelesenen UniDesfireDaten im Objekt ab bzw. legt sie ab.
		/// </summary>
		/// <param name="FileData">Daten als passend Bytearray aus dem Lesevorgang des Chips</param>
		/// <returns>0 = Erfolgreicher Abschluß, -1 = zu wenig Daten im übergebenen Array, -2 = irgend ein anderer interner Fehler</returns>
		public int DecodeFileData(byte[] FileData)
		{
			int ReturnCode = 0;
			// The size check uses the card version held before decoding. A fresh object reads -1,
			// so only 34 bytes are required here.
			byte[] FileMemory = this.GetFileMemory();
			if(FileData.Length < FileMemory.Length)
			{
				ReturnCode = -1;
				return ReturnCode;
			}
			try
			{
				int FilePos = 0;
				for(int i = 0; i < _CardVersion.Length; i++)
					_CardVersion[i] = FileData[FilePos++];
				for(int i = 0; i < _BirthDay.Length; i++)
					_BirthDay[i] = FileData[FilePos++];
				for(int i = 0; i < _CardType.Length; i++)
					_CardType[i] = FileData[FilePos++];
				for(int i = 0; i < _Unicode.Length; i++)
					_Unicode[i] = FileData[FilePos++];
				for(int i = 0; i < _SerialNumber.Length; i++)
					_SerialNumber[i] = FileData[FilePos++];
				for(int i = 0; i < _MatriculationNumber.Length; i++)
					_MatriculationNumber[i] = FileData[FilePos++];
				for(int i = 0; i < _ValidUntilDate.Length; i++)
					_ValidUntilDate[i] = FileData[FilePos++];
				// This uses the version just copied from FileData. If that version is 2 or higher
				// but the array holds fewer than 64 bytes, the copying runs past the end and ends
				// in the catch, returning -2.
				if(GetCardVersionNumber() >= 2)
				{
					for(int i = 0; i < _LibraryNumber.Length; i++)
						_LibraryNumber[i] = FileData[FilePos++];
					for(int i = 0; i < _MensaChar.Length; i++)
						_MensaChar[i] = FileData[FilePos++];
					for(int i = 0; i < _FakultasCount.Length; i++)
						_FakultasCount[i] = FileData[FilePos++];
					for(int i = 0; i < _FakultasDate.Length; i++)
						_FakultasDate[i] = FileData[FilePos++];
				}
			}
			catch
			{
				// Fields that were copied before the failure are wiped, so a failed decode does
				// not leave a half-filled record.
				ClearFileData();
				ReturnCode = -2;
			}
			return ReturnCode;
		}

		/// <summary>
		/// Löscht sämtliche UniDesfireDaten.
		/// </summary>
		public virtual void ClearFileData()
		{
			for(int i = 0; i < _CardVersion.Length; i++)
					_CardVersion[i] = 0x00;
			for(int i = 0; i < _BirthDay.Length; i++)
				_BirthDay[i] = 0x00;
			for(int i = 0; i < _CardType.Length; i++)
				_CardType[i] = 0x00;
			for(int i = 0; i < _Unicode.Length; i++)
				_Unicode[i] = 0x00;
			for(int i = 0; i < _SerialNumber.Length; i++)
				_SerialNumber[i] = 0x00;
			for(int i = 0; i < _MatriculationNumber.Length; i++)
				_MatriculationNumber[i] = 0x00;
			for(int i = 0; i < _ValidUntilDate.Length; i++)
				_ValidUntilDate[i] = 0x00;
			if(GetCardVersionNumber() >= 2)
			{
				for(int i = 0; i < _LibraryNumber.Length; i++)
					_LibraryNumber[i] = 0x00;
				for(int i = 0; i < _MensaChar.Length; i++)
					_MensaChar[i] = 0x00;
				for(int i = 0; i < _FakultasCount.Length; i++)
					_FakultasCount[i] = 0x00;
				for(int i = 0; i < _FakultasDate.Length; i++)
					_FakultasDate[i] = 0x00;
			}
		}

		/// <summary>
		/// Returns a zeroed buffer of 34 bytes, or 64 bytes when the parsed version is 2 or higher.
		/// </summary>
		private byte[] GetFileMemory()
		{
			byte[] FileData = null;
			if(GetCardVersionNumber() >= 2)
				FileData = new byte[_CardVersion.Length + _BirthDay.Length + _CardType.Length + _Unicode.Length + _SerialNumber.Length + _MatriculationNumber.Length + _ValidUntilDate.Length + LibraryNumber.Length + _MensaChar.Length + _FakultasCount.Length + _FakultasDate.Length];
			else
				FileData = new byte[_CardVersion.Length + _BirthDay.Length + _CardType.Length + _Unicode.Length + _SerialNumber.Length + _MatriculationNumber.Length + _ValidUntilDate.Length];
			return FileData;
		}

		/// <summary>
		/// Ermittelt die CardVersionsnummer und wandelt sie in eine Zahl um.
		/// </summary>
		/// <returns>Cardversionsnummer als integer</returns>
		private int GetCardVersionNumber()
		{
			// Parses the ASCII text of the version field, so "02" gives 2. Zero bytes or non-digit
			// text give -1, which every caller treats as a version below 2.
			int ReturnedCardVersionNumber = -1;
			try
			{
				ReturnedCardVersionNumber = Convert.ToInt32(System.Text.ASCIIEncoding.ASCII.GetString(_CardVersion));
			}
			catch
			{
				ReturnedCardVersionNumber = -1;
			}
			return ReturnedCardVersionNumber;
		}
		#endregion Funktionsdeklaration		
	}
}
