using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VELSATO.Macro
{
	// Die Basisklasse zur Nachbildung eines Makroprozessors für gewisse Interpretationen von Tokenfolgen
	[ComVisible(false)]
	public class MacroProcessor
	{
		protected BasicMacroCommand _MacroHandler;
		// Fehleranzeigeschalter
		protected bool _ErrorMessage;
		// Die auszutauschenden Daten
		protected List<BasicTypeEntry> _DataList;


		// Fehleranzeigeschalter
		public bool ErrorMessage
		{
			get{ return this._ErrorMessage;}
			set{ this._ErrorMessage = value; }
		}

		// Die auszutauschenden Daten setzen
		public List<BasicTypeEntry> DataList
		{ 
			get{ return _DataList;}
			set{ _DataList = value; }}

		// ctor
		public MacroProcessor()
		{
			InitializeData();
		}


		// Basisklasse: interne Daten initialisieren
		protected virtual void InitializeData()
		{	
			_ErrorMessage = true;
			_DataList = null;
		}
			
		/// <summary>
		/// Runs the lines in order and returns only the last result; earlier results are
		/// overwritten. Null, empty, "REM" and "GT:" lines are skipped, compared after Trim and
		/// case-insensitively. "GT:" lines therefore serve only as jump targets.
		/// </summary>
		public string Process(List<string> MacroCommands)
		{
			string strResult = "";
			string strCommand = "";

			for (int nIndex = 0; nIndex < MacroCommands.Count; nIndex++)
			{
				// Erst mal holen
				strCommand = MacroCommands[nIndex];
				// Kommando prüfen
				if ((strCommand != null) && 
					!(strCommand.Trim().ToUpper().StartsWith("REM"))&&
					!(strCommand == "")&&
					!(strCommand.Trim().ToUpper().StartsWith("GT:")))
				{			
					// Wenn es nicht gerade "Null" ist, dann Kommando ausführen
					strResult = Process(strCommand);
					// Prüfen, ob es ein Sprungkommando ist
					if (strResult.Trim().ToUpper().StartsWith("GT:"))
					{
						// A result starting with "GT:" jumps to the first line equal to it,
						// trimmed and case-insensitive. The loop's increment then continues after
						// the label. An unknown label continues with the next line.
						int nIndexer = -1;
						// Index norholen
						for (int i = 0; i < MacroCommands.Count; i++)
						{
							if ((MacroCommands[i] != null) && (MacroCommands[i].Trim().ToUpper() == strResult.Trim().ToUpper()))
							{
								nIndexer = i;
								break;
							}
						}
						// Index habe ich gleich...
						if (nIndexer >= 0)
						{
							nIndex = nIndexer;
						}
						// Das Sprungziel wird nicht zurückgegeben
						strResult = "";
					}
				}
			}
			return strResult;
		}

		// Kommando ausführen
		public string Process(string MacroCommand)
		{
			string strResult = "";
			
			try
			{
				// Text shorter than three characters, or not starting with "MC(" (case-sensitive),
				// is returned unchanged as plain text.
				if (MacroCommand.Length < 3)
				{
					return MacroCommand;
				}
				else
				{
					if (MacroCommand.Substring(0, 3) != "MC(")
					{
						return MacroCommand;
					}
				}

				// Zähler vorbesetzen
				int iCounter = 0;
				// String für die Befehlsstruktur vorbereiten
				string strCommand;
				// String für den Rest der Befehlsstruktur vorbereiten
				string strRest;
				// Das Makro-Kommando wird in seine Einzelteile zerlegt
				do 
				{
					// Each pass handles one top-level macro and appends its result.
					// "MC(...)MC(...)" yields both results joined.
					if (MacroCommand.Length < 3)
					{
						break;
					}
					// Parameter, die einen Befehl enthalten, extrahieren
					if (MacroCommand.Substring(0, 3) == "MC(")
					{
						// Jetzt den nachfolgenden Imperativ laden
						strCommand = MacroCommand.Substring(3, 3);
						// Vom Kommando die nachfolgenden Parameter abtrennen
						strRest = MacroCommand.Substring(7);
						// Einen Makro-Löser holen
						_MacroHandler = GetMacroCommandHandler(strCommand);
						strResult += _MacroHandler.ParseCommand(ref strRest);
						// Restkommando setzen
						MacroCommand = strRest;
					}
					else
					{
						if (_ErrorMessage == true)
						{
							strResult += "MACRO UNBEKANNT!";
						}
						else
						{
							strResult += MacroCommand;
						}
						break;
					}

					// Zählt eins hoch, die Begrenzung verhindert eine endlose Schleife
					iCounter ++;

					if (MacroCommand == string.Empty)
					{
						break;
					}
					
				} while (iCounter <= 999);
			}
			catch (Exception ex) 
			{
				if (_ErrorMessage == true)
				{
					strResult = "MACRO-FEHLER: " + ex.Message + "!";
				}
				else
				{
					strResult = MacroCommand;
				}
			}
			
			return strResult;
		}

		// Je nach Anforderung ein Kommando-Handling heruaussuchen
		public virtual BasicMacroCommand GetMacroCommandHandler(String strCommand)
		{
			// Names are case-sensitive three-letter codes. An unknown one gets a
			// BasicMacroCommand, which consumes one parameter and returns "". Parent lets nested
			// commands and [name] parameters resolve through this processor.
			BasicMacroCommand MacroHandler = null;
			switch (strCommand)
			{
				case "CAT": MacroHandler = new ConcatMacroCommand(); break;
				case "CON": MacroHandler = new ConditionMacroCommand(); break;
				case "LEN": MacroHandler = new LengthMacroCommand(); break;
				case "LIM":
					MacroHandler = new LimitterMacroCommand(); break;
				case "FIL":
					MacroHandler = new FillMacroCommand(); break;
				case "FIR":
					MacroHandler = new FillRightMacroCommand(); break;
				case "INC":
					MacroHandler = new IncrementMacroCommand(); break;
				case "DEC":
					MacroHandler = new DecrementMacroCommand(); break;
				case "DAT": MacroHandler = new DateMacroCommand(); break;
				case "DTS": MacroHandler = new DateTimestampMacroCommand(); break;
				case "TIM": MacroHandler = new TimeMacroCommand(); break;
				case "LED": MacroHandler = new DeleteLeaderMacroCommand(); break;
				case "RPL": MacroHandler = new ReplaceMacroCommand(); break;
				case "TRM": MacroHandler = new TrimMacroCommand(); break;
				case "SET": MacroHandler = new SetVariableMacroCommand(); break;
				case "SUB": MacroHandler = new SubStringMacroCommand(); break;
				case "THX": MacroHandler = new TextToHexStringMacroCommand(); break;
				case "IHX": MacroHandler = new IntToHexStringMacroCommand(); break;
				case "HXI": MacroHandler = new HexStringToDezStringMacroCommand(); break;
                case "HXT": MacroHandler = new HexStringToTextMacroCommand(); break;
				case "JMP": MacroHandler = new JumpMacroCommand(); break;
				case "SLP": MacroHandler = new SleepMacroCommand(); break;
                case "APQ": MacroHandler = new AvancePayQrMacroCommand(); break;
				case "XCK": MacroHandler = new XorChecksumMacroCommand(); break;
                case "LT4": MacroHandler = new LegicTWN4ChecksumMacroCommand(); break;

//Mifare Makrokomandos wurden in MifareMacroProcessor verschoben, da sie nur bei Mifare benötigt werden 
				default: MacroHandler = new BasicMacroCommand(); break;

			}
			MacroHandler.Parent = this;
			MacroHandler.ErrorMessage = _ErrorMessage;
			return MacroHandler;
		}


		// Externe gelernte Datensätze zur Bearbeitung importieren
		public void ImportRecordList(List<RecordItem> ImportData)
		{
			// Datenliste löschen und alle Datensätze erzeugen und ablegen
			InitializeDataList();
			// Entry-Parameter zur Zeitsparnis anfordern
			BasicTypeEntry DataEntry = null;
			// Import der Daten
			if ((ImportData != null) && (ImportData.Count > 0))
			{
				// Because the list is cleared first, a null or empty import empties the existing
				// data. Records without a value entry are skipped. With duplicate names, [name]
				// lookups find the earlier record.
				foreach (RecordItem RecItem in ImportData)
				{
					// Datensatz für die Liste holen
					DataEntry = RecItem.GetBasicTypeEntryValue();
					// Datensatz in die Liste aufnehmen
					if (DataEntry != null)
					{
						_DataList.Add(DataEntry);
					}
				}
			}
		}


		// Tabelle neu anfordern
		public void InitializeDataList()
		{
			// A list assigned through DataList is reused and emptied in place, so the caller's
			// list is cleared too.
			if (_DataList == null)
			{
				_DataList = new List<BasicTypeEntry>();
			}
			_DataList.Clear();
		}
	}
}
