/*
 * Handles one parameter: "S" gives today's date in the current culture's short format, "L" gives
 * it in the long format, and any other value gives an empty string, as does a missing parameter,
 * whose index throws into the catch.
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class DateMacroCommand : BasicMacroCommand
    {
        public DateMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 1;
            _Command = "DAT";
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
                    strReturn = Now.ToShortDateString();
                }
                else if (_Parameter[0] == "L")
                {
                    strReturn = DateTime.Now.ToLongDateString();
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
