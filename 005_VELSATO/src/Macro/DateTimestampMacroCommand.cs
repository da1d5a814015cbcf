/*
 * Returns the whole number of days from a fixed date literal to now; Days drops any partial day,
 * and if the literal cannot be parsed under the current culture the catch returns an empty string.
 */
using System;
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class DateTimestampMacroCommand : BasicMacroCommand
    {
        public DateTimestampMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 1;
            _Command = "DTS";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                TimeSpan difference = DateTime.Now - DateTime.Parse("01.01.2018");
                int iDateNumber = difference.Days;
                strReturn = iDateNumber.ToString();
            }
            catch
            {
                strReturn = "";
            }
            return strReturn;
        }
    }
}
