/*
 * Cuts the first parameter to at most the length in the third. Direction "L" keeps the leading
 * characters and "R" the trailing ones, e.g. "ABCDEF", "R", "4" gives Substring(2, 4), "CDEF". Any
 * other direction or a short enough input is returned unchanged. A negative length makes Substring
 * throw, and a non-numeric one fails in Convert; either way the result is "".
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class LimitterMacroCommand : BasicMacroCommand
    {
        public LimitterMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 3;
            _Command = "LIM";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                string strDataInput = _Parameter[0];
                string strDirection = _Parameter[1];
                Int16 iLength = Convert.ToInt16(_Parameter[2]);
                if (strDirection == "L")
                {
                    if (strDataInput.Length > iLength)
                    {
                        strDataInput = strDataInput.Substring(0, iLength);
                    }
                }
                else if (strDirection == "R")
                {
                    if (strDataInput.Length > iLength)
                    {
                        strDataInput = strDataInput.Substring(strDataInput.Length - iLength, iLength);
                    }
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
