/*
 * Returns the character count of the first parameter as text, e.g. "abc" gives "3"; when no
 * parameter was collected the catch returns "0", not an empty string.
 */
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class LengthMacroCommand : BasicMacroCommand
    {
        public LengthMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 1;
            _Command = "LEN";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                string strDataInput = _Parameter[0];
                strReturn = strDataInput.Length.ToString();
            }
            catch
            {
                strReturn = "0";
            }
            return strReturn;
        }

    }
}
