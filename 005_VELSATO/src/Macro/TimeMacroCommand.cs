/*
 * Handles one parameter: "S" gives the current time in the current culture's short format, "L"
 * gives it in the long format with seconds, and any other value gives an empty string, as does a
 * missing parameter, whose index throws into the catch.
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class TimeMacroCommand : BasicMacroCommand
    {
        public TimeMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 1;
            _Command = "TIM";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                if (_Parameter[0] == "S")
                {
                    DateTime Now = DateTime.Now;
                    strReturn = Now.ToShortTimeString();
                }
                else if (_Parameter[0] == "L")
                {
                    strReturn = DateTime.Now.ToLongTimeString();
                }
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }

    }
}
