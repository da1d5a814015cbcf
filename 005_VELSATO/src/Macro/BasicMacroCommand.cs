/*
 * Evaluates a macro expression by consuming it from the front of a string. ParseCommand reads
 * _ParameterCount parameters, and each one is a quoted text, a bracketed name looked up in the
 * parent MacroProcessor's DataList, or a nested "MC(" command whose handler comes from the parent
 * and parses itself recursively. The values collect in _Parameter in reading order, and the
 * subclass's ExecuteCommand turns them into the result string. The string is passed by ref, so
 * each step removes what it read and the caller sees only the rest. Parent must be a
 * MacroProcessor before nested commands or table names can be resolved.
 */
using System;
using System.Collections.Generic;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class BasicMacroCommand
    {
        //###################################
        // Input-Parameter
        protected BasicMacroCommand _MacroHandler;
        /// <summary>
        /// Values in the order ParseCommand read them; subclasses index them in ExecuteCommand, so
        /// their order in the macro text decides which is first, second or third.
        /// </summary>
        protected List<string> _Parameter;
        /// <summary>
        /// Must be a MacroProcessor for nested commands, which throw otherwise, and for table
        /// lookups.
        /// </summary>
        protected object _Parent;

        public object Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }
        /// <summary>
        /// Chooses what ParseCommand returns on failure: true gives an error text quoting the
        /// unparsed remainder, false the remainder alone.
        /// </summary>
        public bool ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }

        //###################################
        // parameter
        protected int _ParameterCount = 1;
        protected string _Command = "";
        /// <summary>
        /// The command start is compared with the first three characters, so it must be exactly
        /// three long; the text and table starts, the delimiter and the command end are each
        /// compared with one character.
        /// </summary>
        protected string _CommandStart = "";
        protected string _CommandEnd = "";
        protected string _ParameterDelimiter = "";
        protected string _TextParameterS = "";
        protected string _TextParameterE = "";
        protected string _TableParameterS = "";
        protected string _TableParameterE = "";
        protected bool _ErrorMessage = true;

        public BasicMacroCommand()
        {
            Initialize();
        }

        /// <summary>
        /// Runs from the base constructor; the subclass constructors call it again and then set
        /// their own count and code over these defaults.
        /// </summary>
        protected virtual void Initialize()
        {
            _ParameterCount = 1;
            _Command = "";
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

        public virtual string ParseCommand(ref string MacroCommand)
        {
            string strReturn = "";

            try
            {
                // Each pass reads one parameter. A first character that matches none of the three
                // starts consumes nothing and adds no value. A remaining string shorter than three
                // characters makes Substring throw into the catch, for example when more
                // parameters are expected than the text holds.
                for (int iLoop = 0; iLoop < _ParameterCount; iLoop++)
                {
                    DeleteOpenEndings(ref MacroCommand);
                    if (MacroCommand.Substring(0, 3) == _CommandStart)
                    {
                        // The code is the three characters after "MC("; Substring(7) then drops
                        // the code and one more character.
                        string strCommand = MacroCommand.Substring(3, 3);
                        MacroCommand = MacroCommand.Substring(7);
                        if (_Parent != null)
                        {
                            if (_Parent is MacroProcessor)
                            {
                                _MacroHandler = (_Parent as MacroProcessor).GetMacroCommandHandler(strCommand);
                                // The nested handler consumes its own parameters and closing
                                // characters from the same string, and its result becomes one
                                // parameter of this command.
                                string par = _MacroHandler.ParseCommand(ref MacroCommand);
                                _Parameter.Add(par);
                            }
                            else
                            {
                                ApplicationException Ex = new ApplicationException("Kein Makro-Prozessor definiert!");
                                throw Ex;
                            }
                        }
                        else
                        {
                            ApplicationException Ex = new ApplicationException("Kein Makro-Prozessor definiert!");
                            throw Ex;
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
                // Runs only after all parameters are read; the following DeleteOpenEndings strips
                // this command's closing ")" and any ";" so the caller resumes at its next
                // parameter.
                strReturn = ExecuteCommand();
                DeleteOpenEndings(ref MacroCommand);
            }
            catch (Exception ex)
            {
                // MacroCommand holds whatever was left when the exception occurred, because each
                // step writes back through ref.
                if (_ErrorMessage)
                {
                    strReturn = " {FEHLER in Ausdruck (" + MacroCommand + ") : " + ex.Message + " } ";
                }
                else
                {
                    strReturn = MacroCommand;
                }
            }
            return strReturn;
        }

        /// <summary>
        /// Strips any run of ";", ")" and spaces from the front, e.g. "); \"x\"" becomes "\"x\"".
        /// </summary>
        private void DeleteOpenEndings(ref string MacroCommand)
        {
            while (MacroCommand.Length > 0 && (MacroCommand.Substring(0, 1) == _ParameterDelimiter ||
                                               MacroCommand.Substring(0, 1) == _CommandEnd ||
                                               MacroCommand.Substring(0, 1) == " "))
            {
                MacroCommand = MacroCommand.Substring(1);
            }
        }

        /// <summary>
        /// Adds the text between the quotes and drops the closing quote plus one further character.
        /// E.g. "\"abc\"; \"x\")": pos is 3, the value is "abc", Substring(5) gives "; \"x\")", and
        /// the final Substring(1) leaves " \"x\")".
        /// </summary>
        private void DecodeText(ref string MacroCommand)
        {
            int pos = MacroCommand.Substring(1).IndexOf(_TextParameterE);
            string strResult = MacroCommand.Substring(1, pos);
            _Parameter.Add(strResult);
            MacroCommand = MacroCommand.Substring(pos + 2).Trim().Substring(1);
        }

        /// <summary>
        /// Adds the value string of the first DataList entry whose Name equals the text between "["
        /// and "]", or "" when nothing matches or the list is null. The slicing works as in
        /// DecodeText. On any exception, for example when Parent is not a MacroProcessor, nothing
        /// is added, and with ErrorMessage false the string is restored.
        /// </summary>
        private void DecodeTableName(ref string MacroCommand)
        {
            string strMacroBackup = MacroCommand;
            try
            {
                if (null == _Parent || !(_Parent is MacroProcessor))
                {
                    if (_Parent is MacroProcessor)
                    {
                        ApplicationException Ex = new ApplicationException("Kein Makro-Prozessor definiert!");
                        throw Ex;
                    }
                }
                int pos = MacroCommand.Substring(1).IndexOf(_TableParameterE);
                string strResult = MacroCommand.Substring(1, pos);
                List<BasicTypeEntry>  DataListArg = (_Parent as MacroProcessor).DataList;
                string strValue = "";
                if (DataListArg != null)
                {
                    foreach (BasicTypeEntry Entry in DataListArg)
                    {
                        if (Entry.Name == strResult)
                        {
                            strValue = Entry.GetValueString();
                            break;
                        }
                    }
                }
                _Parameter.Add(strValue);
                MacroCommand = MacroCommand.Substring(pos + 2).Trim().Substring(1);
            }
            catch
            {
                if (!_ErrorMessage)
                    MacroCommand = strMacroBackup;
            }
        }

        /// <summary>
        /// The base version returns ""; each subclass overrides it to build its result from
        /// _Parameter.
        /// </summary>
        protected virtual string ExecuteCommand()
        {
            string strReturn = "";

            return strReturn;
        }


    }
}
