/*
 * Passes its one parameter to RFID.LegicCommons.Legic_Command_CRC_Str and returns that text, or an
 * empty string if the call throws.
 */
namespace VELSATO.Macro
{
    /// <summary>
    /// MC(LT4baseString)
    /// </summary>
    public class LegicTWN4ChecksumMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LegicTWN4ChecksumMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "LT4";
            this._MacroHandler = null;
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            string value = "";

            try
            {
                value = this._Parameter[0];
                // The parameter is passed unchanged, with no parsing or trimming in this class.
                result = RFID.LegicCommons.Legic_Command_CRC_Str(value);

            }
            catch
            {
                result = "";
            }

            return result;
        }
    }
}
