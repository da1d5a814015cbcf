/*
 * Takes the piece of the first parameter that starts at the second parameter's index and is as
 * long as the third parameter says, e.g. "ABCDEF", "1", "3" gives "BCD". A start or length outside
 * the string, or non-numeric input, gives "".
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class SubStringMacroCommand : BasicMacroCommand
    {
        public SubStringMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 3;
            _Command = "SUB";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            string strDataInput = "";
            try
            {
                strDataInput = _Parameter[0];
                int iFirstElement = Convert.ToInt32(_Parameter[1]);
                int iLastElement = Convert.ToInt32(_Parameter[2]);
                strReturn = strDataInput.Substring(iFirstElement, iLastElement);
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }

    }
}
