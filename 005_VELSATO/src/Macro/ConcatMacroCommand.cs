/*
 * Joins the two parameters in order, so "ab" and "cd" give "abcd"; if fewer than two were
 * collected the index throws and the result is empty.
 */
using VELSATO.Macro;

namespace VELSATO.Macro
{
    public class ConcatMacroCommand : BasicMacroCommand
    {
        public ConcatMacroCommand()
        {
            base.Initialize();

            _ParameterCount = 2;
            _Command = "CAT";
            _MacroHandler = null;
        }


        protected override string ExecuteCommand()
        {
            string strReturn = "";
            try
            {
                for (int iLoop = 0; iLoop < _ParameterCount; iLoop++)
                {
                    strReturn = strReturn + _Parameter[iLoop];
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
