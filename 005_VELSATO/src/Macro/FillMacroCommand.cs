/*
 * Pads the first parameter on the left with the second until it reaches the length given by the
 * third. Because the whole fill string is prepended each time, a longer fill can overshoot: "7",
 * "ab", "4" gives "abab7". An empty fill string or an input already long enough is returned
 * unchanged, and a bad length gives "".
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class FillMacroCommand : BasicMacroCommand
    {
        public FillMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 3;
            _Command = "FIL";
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
                        strDataInput = strChar + strDataInput;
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
