/*
 * Replaces every occurrence of the second parameter in the first parameter with the third, using
 * string.Replace.
 */
using System;

namespace VELSATO.Macro
{
    public class ReplaceMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReplaceMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 3;
            this._Command = "RPL";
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
                // MC( CMD(Data,InpVal,OutVal) )

                string value = this._Parameter[0];
                string inpVal = this._Parameter[1];
                string outVal = this._Parameter[2];

                // The match is ordinal and case-sensitive, so "a-b-c" with "-" and "" gives "abc".
                // An empty or null search text makes Replace throw, which returns "".
                result = value.Replace(inpVal, outVal);
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
