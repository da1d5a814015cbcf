/*
 * Holds a Mifare key as a hex string together with its parsed bytes, its key type (default 'A')
 * and its sector number.
 */
using System;

namespace VELSATO.RFID 
{
	public class MifareKey
	{
		private byte[] _KeyByte;
		private string _Key;
		private char _KeyType;
		private byte _SectorNumber;

		public byte[] KeyByte
		{
			get { return _KeyByte; }
		}

		public string Key
		{
			get { return _Key; }
			// Always allocates 6 bytes and parses two hex digits per byte, for example "A0B1"
			// fills bytes 0 and 1 and leaves the rest untouched. More than 12 characters overruns
			// the array, and an odd length fails in Substring.
			set 
			{
				_Key = value;
				_KeyByte = new byte[6];
				for (int i = 0; i < _Key.Length; i += 2)
					_KeyByte[i / 2] = Byte.Parse(_Key.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier); 
			}
		}

		public char KeyType
		{
			get { return _KeyType; }
			set { _KeyType = value; }
		}

		public byte SectorNumber
		{
			get { return _SectorNumber; }
			set { _SectorNumber = value; }
		}

		/// <summary>
		/// KeyByte stays null here, because _Key is assigned directly and the parsing setter is not
		/// run.
		/// </summary>
		public MifareKey()
		{
			_Key = "";
			_KeyType = 'A';
			_SectorNumber = 0;
		}

		public MifareKey(MifareKey t)
		{
			// Sets Key through the property, so KeyByte in the copy is filled from it.
			Key = t.Key;
			_KeyType = t.KeyType;
			_SectorNumber = t.SectorNumber;
		}
	}
}
