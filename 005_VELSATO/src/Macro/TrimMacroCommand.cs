/*
 * Cuts a text at its first NUL, carriage return or line feed. Unlike string.Trim, it does not
 * remove spaces.
 */
using System;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(TRMparameter)
    /// </summary>
    public class TrimMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrimMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "TRM";
            this._MacroHandler = null;
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            int index = 0;
            try
            {
                /* MC(CMD(Val)) */
                string value = this._Parameter[0];
                // Each cut only shortens the text, so the result is everything before the earliest
                // of the three characters. For example, "AB\r\nCD" gives "AB", and "\0X" gives "".
                index = value.IndexOf("\0");
                if ( index >= 0 )
                    value = value.Substring(0, index);
                index = value.IndexOf("\r");
                if (index >= 0)
                    value = value.Substring(0, index);
                index = value.IndexOf("\n");
                if (index >= 0)
                    value = value.Substring(0, index);
                result = value;
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
