/*
 * Turns its parameter into a "GT:" label text. MacroProcessor.Process, when given a list, treats a
 * result starting with "GT:" as a jump to the line equal to that text.
 */
namespace VELSATO.Macro
{
    /// <summary>
    /// MC(JMPparameter)
    /// </summary>
    public class JumpMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public JumpMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "JMP";
            this._MacroHandler = null;
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            try
            {
                string value = this._Parameter[0];
                // The target line must read "GT:" plus this value; it is matched without regard to
                // case after trimming.
                result = "GT:" + value;
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
