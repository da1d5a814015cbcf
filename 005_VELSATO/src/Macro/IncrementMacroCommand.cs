/*
 * Converts both parameters to 16-bit integers and returns their sum as text, e.g. "5" and "2" give
 * "7". The sum is computed as int, so it may exceed the Int16 range; a non-numeric or out-of-range
 * input gives "".
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class IncrementMacroCommand : BasicMacroCommand
    {
        public IncrementMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 2;
            _Command = "INC";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                int iValue1 = Convert.ToInt16(_Parameter[0]);
                int iValue2 = Convert.ToInt16(_Parameter[1]);
                iValue1 = iValue1 + iValue2;
                strReturn = iValue1.ToString();
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }

    }
}
