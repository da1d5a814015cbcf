using System;
using VELSATO.RFID;


namespace VELSATO.Macro
{
	// Die Klasse zur Nachbildung eines Makroprozessors für gewisse Interpretationen von Tokenfolgen
	public class MifareMacroProcessor : MacroProcessor
	{
		// Der Chipleser
		private I_TWN4Mifare _Chipreader = null;

		// Das Interface für den Mifare-Leser zuweisen
		protected I_TWN4Mifare Chipreader
		{
			get{return _Chipreader;}
			set{_Chipreader = value;}
		}

		// Der Standardkonstruktor
		public MifareMacroProcessor() : base()
		{
			base.InitializeData();
			// Without a reader, every Mifare command fails on the null reader and returns "ERROR".
			_Chipreader = null;
		}

		// Der parametrisierte Konstruktor
		public MifareMacroProcessor(I_TWN4Mifare Chipreader) : base()
		{
			base.InitializeData();
			_Chipreader = Chipreader;
		}

		~MifareMacroProcessor()
		{
		}

		public override BasicMacroCommand GetMacroCommandHandler(String strCommand)
		{
			// Zunächst die Basisklasse der Commands bemühen
			BasicMacroCommand MacroHandler = base.GetMacroCommandHandler(strCommand);
			// Wenn der Rückgabetyp noch der Basiscommand ist, muss jetzt versucht werden, ihn richtig zu stellen
			if (MacroHandler.GetType().ToString().ToUpper().Contains(".BASICMACROCOMMAND"))
			{
				// Only a handler of exactly BasicMacroCommand, the base fallback for unknown
				// names, is replaced. A name unknown here too keeps it.
				switch (strCommand)
				{
					case "MFU": MacroHandler = new MifareUIDMacroCommand(_Chipreader); break;
					case "MFA": MacroHandler = new MifareAuthenticateMacroCommand(_Chipreader); break;
					case "MFR": MacroHandler = new MifareReadMacroCommand(_Chipreader); break;
					case "MFW": MacroHandler = new MifareWriteMacroCommand(_Chipreader); break;
				}
				// The new handler needs the Parent and ErrorMessage the base processor set on the
				// one it replaced.
				MacroHandler.Parent = this;
				MacroHandler.ErrorMessage = _ErrorMessage;
			}
			return MacroHandler;
		}

	} // Ende MifareMacroProcessor
}
