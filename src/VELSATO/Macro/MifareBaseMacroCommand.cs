using System;
using VELSATO.RFID;


namespace VELSATO.Macro
{
	// Basisklasse für das Mifare-Makro-Kommando
	[Serializable()]
	public class MifareBaseMacroCommand : BasicMacroCommand
	{
		// Der Chipleser
		protected I_TWN4Mifare _Chipreader = null;

		
		// Der Standardkonstruktor
		public MifareBaseMacroCommand() : base()
		{
			Initialize(null);
		}
		
		// Der parametrisierte Konstruktor
		public MifareBaseMacroCommand(I_TWN4Mifare reader) : base()
		{
			Initialize(reader);
		}

		// Die Internen Daten initialisieren
		protected virtual void Initialize(I_TWN4Mifare reader)	
		{
			// Allgemeine Voreinstellungen
            base.Initialize();
			_Chipreader = reader;
		}
	} // Ende MifareBaseMacroCommand  



	// Basisklasse für das Mifare-MifareAuthenticateMacroCommand
	[Serializable()]
    public class MifareAuthenticateMacroCommand : MifareBaseMacroCommand
	{
		// Der Standardkonstruktor
		public MifareAuthenticateMacroCommand() : base()
		{
			// Allgemeine Voreinstellungen
            base.Initialize();
			// Set after base.Initialize(), which resets _ParameterCount to 1 and _Command to
			// empty.
			_ParameterCount = 3;
			_Command = "MFA";
			_MacroHandler = null;
		}

		// Der Standardkonstruktor
		public MifareAuthenticateMacroCommand(I_TWN4Mifare ChipReader) : base()
		{
			// Allgemeine Voreinstellungen
			base.Initialize();
			_ParameterCount = 3;
			_Command = "MFA";
			_MacroHandler = null;
			_Chipreader = ChipReader;
		}

		// Das Makro-Kommando ausführen
		protected override string ExecuteCommand()
		{
			string strResult = "ERROR";

			try
			{
				// Parameters in order are the block number in hex, the key type and the key in
				// hex. "0A" gives block 10. A value above FF makes Convert.ToByte throw, which
				// ends in "ERROR".
				Byte blockNr = Convert.ToByte(_Parameter[0], 16); // Block number from hex to dec
				string KeyType = _Parameter[1];
				Byte[] key = StringUtils.HexStringToByte(_Parameter[2]); // Hex key to bytearray
                // "A" in any case selects key A; any other text selects key B.
                MifareKeyType keyType = MifareKeyType.MIFARE_KEY_A;
                if ("A" != KeyType.ToUpper())
                    keyType = MifareKeyType.MIFARE_KEY_B;
   
                int result = _Chipreader.Authenticate(blockNr, keyType, key);
                // Success yields an empty string, so the command adds nothing to the macro output.
                // Every failure yields "ERROR", regardless of ErrorMessage; this includes a
                // missing parameter or a null reader.
                if (result == 0)
                {
                    strResult = "";
                }
                else
                {
                    strResult = "ERROR"; 
                }
			}
			catch (Exception)
			{
				strResult = "ERROR";
			}

			return strResult;
		}


	} // Ende MifareAuthenticateMacroCommand  


	// Basisklasse für das Mifare-MifareReadMacroCommand
	[Serializable()]
	public class MifareReadMacroCommand : MifareBaseMacroCommand
	{
		// Der Standardkonstruktor
		public MifareReadMacroCommand() : base()
		{
			// Allgemeine Voreinstellungen
            base.Initialize();
			_ParameterCount = 1;
			_Command = "MFR";
			_MacroHandler = null;
		}

		// Der Standardkonstruktor
		public MifareReadMacroCommand(I_TWN4Mifare reader) : base()
		{
			// Allgemeine Voreinstellungen
            base.Initialize();
			_ParameterCount = 1;
			_Command = "MFR";
			_MacroHandler = null;
			_Chipreader = reader;
		}

		// Das Makro-Kommando ausführen
		protected override string ExecuteCommand()
		{
			string strResult = "ERROR";

			try
			{
				// Mifare: Lesse aus einem Block...
				Byte blockNr = Convert.ToByte(_Parameter[0], 16); // Block number from hex to dec
                // The reader receives the buffer by ref and may replace it, hence the null check
                // before conversion.
                Byte[] bytRead = new Byte[16];
                int result = _Chipreader.ReadBlock(blockNr, ref bytRead);
				if (result == 0)
				{
					strResult = "";
					if (bytRead != null)
						strResult = StringUtils.ByteArrayToHexString(bytRead);
				}
				else
				{
					strResult = "ERROR";
				}
			}
			catch (Exception)
			{
				strResult = "ERROR";
			}

			return strResult;
		}


	} // Ende MifareReadMacroCommand  


	// Basisklasse für das Mifare-MifareWriteMacroCommand
	[Serializable()]
	public class MifareWriteMacroCommand : MifareBaseMacroCommand
	{
		// Der Standardkonstruktor
		public MifareWriteMacroCommand() : base()
		{
			// Allgemeine Voreinstellungen
			base.Initialize();
			_ParameterCount = 2;
			_Command = "MFW";
			_MacroHandler = null;
		}

		// Der Standardkonstruktor
		public MifareWriteMacroCommand(I_TWN4Mifare reader) : base()
		{
			// Allgemeine Voreinstellungen
			base.Initialize();
			_ParameterCount = 2;
			_Command = "MFW";
			_MacroHandler = null;
			_Chipreader = reader;
		}

		// Das Makro-Kommando ausführen
		protected override string ExecuteCommand()
		{
			string strResult = "ERROR";

			try
			{
				// Mifare: Schreibe auf den Karten-Chip...
				Byte blockNr = Convert.ToByte(_Parameter[0], 16); // Block number from hex to dec
				// The second parameter is the block data in hex. Its length is passed on to the
				// reader unchecked here.
				Byte[] bytWrite = StringUtils.HexStringToByte(_Parameter[1]);
				int result = _Chipreader.WriteBlock(blockNr, bytWrite);
				if (result == 0)
				{
					strResult = "";
				}
				else
				{
					strResult = "ERROR";
				}
			}
			catch (Exception)
			{
				strResult = "ERROR";
			}

			return strResult;
		}


	} // Ende MifareWriteMacroCommand  


	// Basisklasse für das Mifare-MifareUIDMacroCommand
	[Serializable()]
	public class MifareUIDMacroCommand : MifareBaseMacroCommand
	{
		// Der Standardkonstruktor
		public MifareUIDMacroCommand() : base()
		{
			// Allgemeine Voreinstellungen
			base.Initialize();
			_ParameterCount = 2;
			_Command = "MFU";
			_MacroHandler = null;
		}

		// Der Standardkonstruktor
		public MifareUIDMacroCommand(I_TWN4Mifare reader) : base()
		{
			// Allgemeine Voreinstellungen
			base.Initialize();
			// With no parameters, ParseCommand skips its loop and executes at once. In "MC(MFU)"
			// the seven-character prefix already includes the ")".
			_ParameterCount = 0;
			_Command = "MFW";
			_MacroHandler = null;
			_Chipreader = reader;
		}

		// Das Makro-Kommando ausführen
		protected override string ExecuteCommand()
		{
			string strResult = "ERROR";

			try
			{
				// Mifare: Know the serialnumber of the Token (UID)...
				string serialnumber = "";
				// The serial number is returned as the reader's string, unchanged.
				int result = _Chipreader.ReadUID(ref serialnumber);

				if (result == 0)
				{
					strResult = serialnumber;
				}
				else
				{
					strResult = "ERROR";
				}   
			}
			catch (Exception)
			{
				strResult = "ERROR";
			}

			return strResult;
		}


	} // Ende MifareUIDMacroCommand  

}
