/*
 * Chooses between two given texts by comparing two parameters. "==" and "!=" compare the strings
 * exactly, while ">" and "<" compare them as 32-bit integers. An operator outside these four
 * returns the fail text.
 */
using System;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(CONparam1,relop,param2,passed,not passed)
    /// </summary>
    public class ConditionMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConditionMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 5;
            this._Command = "CON";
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
                // MC(CMD(Param1,RelOp,Param2,Pass,Fail))
                string param1 = this._Parameter[0];
                string relop = this._Parameter[1];
                string param2 = this._Parameter[2];
                string pass = this._Parameter[3];
                string fail = this._Parameter[4];
                // Defaults to fail, so an unknown relop still yields that text.
                result = fail;
                switch (relop)
                {
                    // Uses ordinal string comparison, so "01" and "1" are unequal here, although
                    // ">" and "<" would treat them as the same number.
                    case "!=":
                        if (param1 != param2)
                            result = pass;
                        else
                            result = fail;
                        break;
                    case "==":
                        if (param1 == param2)
                            result = pass;

                        else
                            result = fail;
                        break;
                    // A non-numeric operand is caught here and gives the fail text.
                    case ">":
                        try
                        {
                            int dec1 = Convert.ToInt32(param1);
                            int dec2 = Convert.ToInt32(param2);
                            if (dec1 > dec2)
                                result = pass;

                            else
                                result = fail;
                        }
                        catch
                        {
                            result = fail;
                        }
                        break;
                    // This case has no inner catch, so a non-numeric operand reaches the outer
                    // catch and the result is an empty string rather than the fail text.
                    case "<":
                        int dec3 = Convert.ToInt32(param1);
                        int dec4 = Convert.ToInt32(param2);
                        if (dec3 < dec4)
                            result = pass;

                        else
                            result = fail;
                        break;
                }
            }
            catch
            {
                // Any exception not handled inside the switch empties the result.
                result = "";
            }
            return result;
        }
    }
}
