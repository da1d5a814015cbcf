/*
 * Stores a named text value in the parent MacroProcessor's DataList, creating the list or the
 * entry when missing. It returns an empty string, so the macro adds nothing to the output.
 */
using System.Collections.Generic;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(SETparam)
    /// </summary>
    public class SetVariableMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetVariableMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 2;
            this._Command = "SET";
            this._MacroHandler = null;            
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            try
            {
                // MC(CMD(VarName,varValue))
                string varname = this._Parameter[0];
                string varval = this._Parameter[1];

                if ( this._Parent == null || !(this._Parent is MacroProcessor) )
                {
                   if ( this._Parent is MacroProcessor )
                        return result;
                }

                // The first entry whose name matches exactly, including case, is reused.
                StringEntry stringEntry = null;
                if ((this._Parent as MacroProcessor).DataList == null)
                {
                    (this._Parent as MacroProcessor).DataList = new List<BasicTypeEntry>();
                }
                else
                {
                    foreach (BasicTypeEntry entry in (this._Parent as MacroProcessor).DataList)
                    {
                        if (entry.Name == varname)
                        {
                            // If an entry with that name is not a StringEntry, the cast throws,
                            // nothing is stored and the result stays empty.
                            stringEntry = (StringEntry)entry;
                            break;
                        }
                    }
                }

                if (stringEntry == null)
                {
                    stringEntry = new StringEntry(varname);
                    (this._Parent as MacroProcessor).DataList.Add(stringEntry);
                }

                // Overwrites any earlier value, so repeated SET calls with the same name keep a
                // single entry.
                stringEntry.Value = varval;
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
