/*
 * Pads the first parameter on the right with the second until it reaches the length given by the
 * third, e.g. "7", "0", "3" gives "700". Because the whole fill string is appended each time, a
 * fill longer than one character can overshoot. An empty fill returns the input unchanged, and a
 * non-numeric length gives "".
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class FillRightMacroCommand : BasicMacroCommand
    {
        public FillRightMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 3;
            _Command = "FIR";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                string strDataInput = _Parameter[0];
                int iLength = Convert.ToInt16(_Parameter[2]);
                string strChar = _Parameter[1];
                if (strChar.Length > 0)
                {
                    while (strDataInput.Length < iLength)
                    {
                        strDataInput = strDataInput + strChar;
                    };
                }
                strReturn = strDataInput;
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }

    }
}
