using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VELSATO.Macro
{
    // Basisklasse für das Makro-Kommando
    [ComVisible(false)]
    public class BasicMacroCommand
    {
        // Die Anzahl der erwarteten Parameter
        protected int _ParameterCount = 1;
        // Das auszuführende Kommando
        protected string _Command = "";
        // Der Löser des Makro-Kommandos
        protected BasicMacroCommand _MacroHandler = null;
        // Die Startsequenz eines Kommandos
        protected string _CommandStart = "";
        // Die Endsequenz eines Kommandos
        protected string _CommandEnd = "";
        // Die Parameter für ein Kommando
        protected List<string> _Parameter;
        // Der Parameter-Trenner
        protected string _ParameterDelimiter = "";
        // Startzeichen für einen Text-Parameter
        protected string _TextParameterS = "";
        // Endzeichen für einen Text-Parameter
        protected string _TextParameterE = "";
        // Startzeichen für einen Tabellen-Parameter
        protected string _TableParameterS = "";
        // Endzeichen für einen Tabellen-Parameter
        protected string _TableParameterE = "";
        // Der Eigentümer des Makro-Kommandos
        protected Object _Parent = null;
        // Fehleranzeigeschalter
        protected bool _ErrorMessage = true;

        // Ein Parent zuweisen
        public Object Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        // Soll ein Fehlertext angezeigt werden?
        public bool ErrorMessage
        {
            get { return this._ErrorMessage; }
            set { this._ErrorMessage = value; }
        }


        // Der Standardkonstruktor
        public BasicMacroCommand()
        {
            // Initialize is virtual, so a subclass override runs here, before that subclass's
            // constructor body.
            Initialize();
        }


        // Die Internen Daten initialisieren
        protected virtual void Initialize()
        {
            // Allgemeine Voreinstellungen
            _ParameterCount = 1;
            _Command = "";
            // The length of these markers is fixed elsewhere. ParseCommand and
            // MacroProcessor.Process read three characters for "MC(", then a three-letter command
            // name, then skip one separator. Changing this text means changing those offsets too.
            _CommandStart = "MC(";
            _CommandEnd = ")";
            _ParameterDelimiter = ";";
            _TextParameterS = "\"";
            _TextParameterE = "\"";
            _TableParameterS = "[";
            _TableParameterE = "]";
            _MacroHandler = null;
            _Parameter = new List<string>();
            _Parent = null;
        }


        // Ein Makro-Kommando parsen
        public virtual string ParseCommand(ref string MacroCommand)
        {
            // Consumes exactly _ParameterCount parameters from the front of MacroCommand and
            // leaves the rest in it for the caller. This is how nested commands share one string.
            // A parameter is a nested "MC(xxx" command, a quoted text or a [name] from DataList;
            // one starting with anything else adds nothing in that pass. Running out of text makes
            // Substring throw, and the catch turns that into the result.
            string strResult = "";

            try
            {
                // Das Makro-Kommando wird in seine Einzelteile zerlegt
                for (int iLoop = 0; iLoop < _ParameterCount; iLoop++)
                {
                    // Evtl. ausgedrückliches Ende entfernen
                    DeleteOpenEndings(ref MacroCommand);
                    // Alle einzelnen Parameter aus dem Makro-Kommando extrahieren
                    if (MacroCommand.Substring(0, 3) == _CommandStart)
                    {
                        // Jetzt den nachfolgenden Imperativ laden
                        string ParamCommand = MacroCommand.Substring(3, 3);
                        // Vom Kommando die nachfolgenden Parameter abtrennen
                        MacroCommand = MacroCommand.Substring(7);
                        // Einen Makro-Löser holen
                        if (_Parent != null)
                        {
                            // The nested command's prefix, e.g. "MC(LEN;", is already cut off
                            // here. Its handler then advances the same ref string past its own
                            // parameters. Lookup goes through the parent, so Mifare names resolve
                            // only under a MifareMacroProcessor.
                            if (_Parent is MacroProcessor)
                            {
                                _MacroHandler = (_Parent as MacroProcessor).GetMacroCommandHandler(ParamCommand);
                                // Die Daten aus den Parametern holen
                                string strParam = _MacroHandler.ParseCommand(ref MacroCommand);
                                // Jetzt den Parameter in den Parameter-Array holen
                                _Parameter.Add(strParam);
                            }
                            else
                            {
                                // Hier wird eine Exception benötigt
                                ApplicationException aex = new ApplicationException("Kein Makro-Prozessor definiert!");
                                throw (aex);
                            }
                        }
                        else
                        {
                            // Hier wird eine Exception benötigt
                            ApplicationException aex = new ApplicationException("Kein Makro-Prozessor definiert!");
                            throw (aex);
                        }
                    }
                    else if (MacroCommand.Substring(0, 1) == _TextParameterS)
                    {
                        DecodeText(ref MacroCommand);
                    }
                    else if (MacroCommand.Substring(0, 1) == _TableParameterS)
                    {
                        DecodeTableName(ref MacroCommand);
                    }
                }

                // Execution waits until every parameter is collected. The trailing ")" and
                // delimiters are stripped afterwards, so the caller's next parameter starts at the
                // front.
                strResult = ExecuteCommand();
                // Evtl. ausgedrückliches Ende entfernen
                DeleteOpenEndings(ref MacroCommand);
            }
            catch (Exception ex)
            {
                // MacroCommand here is the already shortened remainder, not the whole expression.
                if (_ErrorMessage)
                {
                    strResult = " {FEHLER in Ausdruck (" + MacroCommand + ") : " + ex.Message + " } ";
                }
                else
                {
                    strResult = MacroCommand;
                }
            }
            
            return strResult;
        }


        // Alle nachfolgenden Parameter-Trenzeichen, Leerzeichen und Längezeichen entfernen
        private void DeleteOpenEndings(ref string MacroCommand)
        {
            while (MacroCommand.Length > 0 && (MacroCommand.Substring(0, 1) == _ParameterDelimiter || MacroCommand.Substring(0, 1) == _CommandEnd || MacroCommand.Substring(0, 1) == " "))
            {
                MacroCommand = MacroCommand.Substring(1);
            }
        }
 
        // Einen Text-Parameter parsen
        private void DecodeText(ref string MacroCommand)
        {
            // The index is relative to the character after the opening quote. Example: "\"ab\" ;x"
            // gives iEndPos 2 and parameter "ab"; Substring(4) leaves " ;x", Trim gives ";x", and
            // dropping one character leaves "x". Text ends at the first quote. A missing closing
            // quote, or nothing after it, makes Substring throw.
            int iEndPos = MacroCommand.Substring(1).IndexOf(_TextParameterE);
            string strParameter = MacroCommand.Substring(1, iEndPos);
            _Parameter.Add(strParameter);
            MacroCommand = MacroCommand.Substring(iEndPos + 2).Trim().Substring(1);
        }

        // Einen Name einer globalen Variablen parsen und deren Inhalt holen
        private void DecodeTableName(ref string MacroCommand)
        {
            // Exceptions end here and never reach ParseCommand's catch. MacroCommand stays as it
            // was before this parameter.
            string strOldMacroCommand = MacroCommand;
            try
            {
                if (_Parent == null || !(_Parent is MacroProcessor))
                {
                    // Hier wird eine Exception benötigt
                    ApplicationException aex = new ApplicationException("Kein Makro-Prozessor definiert!");
                    throw (aex);
                }
                int iEndPos = MacroCommand.Substring(1).IndexOf(_TableParameterE);
                string strParameter = MacroCommand.Substring(1, iEndPos);
                // Aus der globalen Tabelle den Inhalt entnehmen
                List<BasicTypeEntry> lstTable = (_Parent as MacroProcessor).DataList;
                string strEntryValue = "";
                if (lstTable != null)
                {
                    // The first entry whose Name matches exactly, case-sensitive, wins. An unknown
                    // name or a null DataList gives "" as the parameter.
                    foreach (BasicTypeEntry TypeEntry in lstTable)
                    {
                        if (TypeEntry.Name == strParameter)
                        {
                            strEntryValue = TypeEntry.GetValueString();
                            break;
                        }
                    }
                }
                _Parameter.Add(strEntryValue);
                MacroCommand = MacroCommand.Substring(iEndPos + 2).Trim().Substring(1);
            }
            catch
            {
                if (!_ErrorMessage)
                {
                    MacroCommand = strOldMacroCommand;
                }
            }
        }


        // Das Makro-Kommando ausführen
        protected virtual string ExecuteCommand()
        {
            // The base handler, also used for unknown command names, contributes an empty string.
            string strResult = "";

            // Hier erfolgt bei der Basisklasse nichts...

            return strResult;
        }
    }
}
