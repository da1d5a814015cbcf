/*
 * Runs macro text. A string starting with "MC(" has its three-letter command handed to a new
 * handler, which parses the rest; any leftover starting with "MC(" is run as a further macro and
 * the outputs are concatenated. A list of lines runs in order: "REM" lines are skipped, and "GT:"
 * lines serve as jump targets for results starting with "GT:". Handlers get this processor as
 * Parent, so commands such as SET can store values in the shared DataList. ErrorMessage decides
 * whether failures produce error text or return the unprocessed text.
 */
using System.Collections.Generic;

namespace VELSATO.Macro
{
    public class MacroProcessor
    {
        /// <summary>
        /// Holds the last handler created by Process; it is replaced for every macro.
        /// </summary>
        protected BasicMacroCommand _MacroHandler;
        /// <summary>
        /// When true, which is the default, unknown leftovers and exceptions produce error text.
        /// When false, the unprocessed text is returned instead.
        /// </summary>
        protected bool _ErrorMessage;

        /// <summary>
        /// Holds variables shared with the handlers. It stays null until InitializeDataList,
        /// ImportRecordList or a SET command creates it.
        /// </summary>
        protected List<BasicTypeEntry> _DataList;
        public bool ErrorMessage { get { return _ErrorMessage; } set { _ErrorMessage = value; } }
        public List<BasicTypeEntry> DataList { get { return _DataList; } set { _DataList = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public MacroProcessor()
        {
            this.InitializeData();
        }
        
        /// <summary>
        /// Initialize data fields
        /// </summary>
        protected virtual void InitializeData()
        {
            _ErrorMessage = true;
            _DataList = null;
        }

        /// <summary>
        /// Process the passed MacroCommand-List
        /// </summary>
        /// <param name="MacroCommands">MacroCommands</param>
        /// <returns>String</returns>
        public string Process(List<string> MacroCommands)
        {
            // Only the result of the last processed line is returned; earlier results are
            // overwritten.
            string result = "";
            string macroText = "";
            for (int i = 0; i < MacroCommands.Count; i++)
            {
                macroText = MacroCommands[i];

                // Null, empty, "REM" and "GT:" lines are skipped. The prefix checks ignore case
                // and surrounding spaces.
                if (macroText != null && !macroText.Trim().ToUpper().StartsWith("REM") && macroText != "" && !macroText.Trim().ToUpper().StartsWith("GT:"))
                {
                    result = this.Process(macroText);
                    if (result.Trim().ToUpper().StartsWith("GT:"))// GToLabel 
                    {
                        // The search starts at the first line, so a label that appears twice
                        // always resolves to its first occurrence.
                        int index = -1;
                        for (int j = 0; j < MacroCommands.Count; j++)
                        {
                            if (MacroCommands[j] != null && MacroCommands[j].Trim().ToUpper() == result.Trim().ToUpper())
                            {
                                index = j;
                                break;
                            }
                        }
                        // Setting i to the label's index lets the loop's i++ resume at the line
                        // after the label. If the label is missing, the loop just continues with
                        // the next line.
                        if (index >= 0)
                            i = index;

                        // A jump produces no output, so a jump on the last line run makes the list
                        // return an empty string.
                        result = "";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        /// <param name="MacroCommand">Command</param>
        /// <returns>String</returns>
        public string Process(string MacroCommand)
        {
            string result = "";

            try
            {
                // only a MC( is possible
                if (MacroCommand.Length < 3)
                    return MacroCommand;

                if ( MacroCommand.Substring(0,3) != "MC(" )
                    return MacroCommand;

                // idx caps a single string at 1000 chained macros.
                int idx = 0;
                do
                {
                    // have to be longer ("MC("+xxx+")")
                    if (MacroCommand.Length < 3)
                        break;
                    // A leftover shorter than three characters ends the loop and adds nothing to
                    // the result.
                    if (MacroCommand.Substring(0, 3) == "MC(")
                    {
                        // Parse Command
                        string strCommand = MacroCommand.Substring(3, 3);
                        string strRest = MacroCommand.Substring(7);

                        _MacroHandler = this.GetMacroCommandHandler(strCommand);

                        // ParseCommand receives strRest by ref. Whatever is left afterwards is
                        // examined on the next pass, so consecutive macros in one string add their
                        // outputs in order.
                        result += _MacroHandler.ParseCommand( ref strRest );

                        MacroCommand = strRest;

                        if (MacroCommand == string.Empty)
                            break;
                    }
                    else
                    {
                        // A leftover that does not start with "MC(" ends the loop. Either the
                        // error text or the leftover itself is appended.
                        if (_ErrorMessage)
                            result += "MACRO UNBEKANNT!";
                        else
                            result += MacroCommand;
                        break;
                    }

                    idx++;
                } while (idx <= 999);
            }
            catch (System.Exception ex)
            {
                // On any exception, the accumulated result is discarded; this includes a null
                // MacroCommand and a string too short for Substring. With ErrorMessage false, the
                // current remaining text is returned, which after a chained macro is no longer the
                // original input.
                if (_ErrorMessage)
                    result = "MACRO-FEHLER: " + ex.Message + "!";
                else
                    result = MacroCommand;
            }
            return result;
        }


        /// <summary>
        /// Determines the MacroCommand handler for the passed MacroCommand 
        /// </summary>
        /// <param name="strCommand">MacroCommand</param>
        /// <returns>IMacroCommand Object</returns>
        public virtual BasicMacroCommand GetMacroCommandHandler(string strCommand)
        {
            // Creates a new handler on every call. An unknown command gets a plain
            // BasicMacroCommand.
            BasicMacroCommand mhnd = null;
            switch( strCommand )
            {
                case "CAT": mhnd = new ConcatMacroCommand(); break;
                case "CON": mhnd = new ConditionMacroCommand(); break;
                case "LEN": mhnd = new LengthMacroCommand(); break;
                case "LIM": mhnd = new LimitterMacroCommand(); break;

                case "FIL": mhnd = new FillMacroCommand(); break;
                case "FIR": mhnd = new FillRightMacroCommand(); break;
                                
                case "INC": mhnd = new IncrementMacroCommand(); break;
                case "DEC": mhnd = new DecrementMacroCommand(); break;

                case "DAT": mhnd = new DateMacroCommand(); break;
                case "DTS": mhnd = new DateTimestampMacroCommand(); break;

                case "TIM": mhnd = new TimeMacroCommand(); break;

                case "LED": mhnd = new DeleteLeaderMacroCommand(); break;

                case "RPL": mhnd = new ReplaceMacroCommand(); break;

                case "TRM": mhnd = new TrimMacroCommand(); break;
                case "SET": mhnd = new SetVariableMacroCommand(); break;
                case "SUB": mhnd = new SubStringMacroCommand(); break;

                case "THX": mhnd = new TextToHexStringMacroCommand(); break;
                case "IHX": mhnd = new IntToHexStringMacroCommand(); break;
                case "HXI": mhnd = new HexStringToDezStringMacroCommand(); break;
                case "HXT": mhnd = new HexStringToTextMacroCommand(); break;

                case "JMP": mhnd = new JumpMacroCommand(); break;

                case "SLP": mhnd = new SleepMacroCommand(); break;

                case "APQ": mhnd = new AvancePayQrMacroCommand(); break;
                case "XCK": mhnd = new XorChecksumMacroCommand(); break;
                case "LT4": mhnd = new LegicTWN4ChecksumMacroCommand(); break;

                default: mhnd = new BasicMacroCommand(); break;
            }

            // Parent and ErrorMessage are set after construction, so each handler sees this
            // processor and its error setting.
            mhnd.Parent = this;
            mhnd.ErrorMessage = _ErrorMessage;
            return mhnd;

        }

        /// <summary>
        /// Imports the values of the passed records into the data list
        /// </summary>
        /// <param name="ImportData">Records</param>
        public void ImportRecordList(List<VELSATO.RecordItem> ImportData)
        {
            // Existing entries are cleared first, so an import replaces the data list rather than
            // merging into it.
            this.InitializeDataList();

            BasicTypeEntry varhlp = null;
            if (ImportData != null && ImportData.Count > 0)
            {
                foreach (VELSATO.RecordItem ri in ImportData)
                {
                    varhlp = ri.GetBasicTypeEntryValue();
                    // Records whose value is null are skipped.
                    if (varhlp != null)
                        _DataList.Add(varhlp);
                }
            }
        }

        /// <summary>
        /// Creates the list on first use and empties it otherwise, keeping the same list object for
        /// anyone who holds a reference.
        /// </summary>
        public void InitializeDataList()
        {
            if (this._DataList == null)
                _DataList = new List<BasicTypeEntry>();

            this._DataList.Clear();
        }

    }
}
