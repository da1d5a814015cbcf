/*
 * Converts text to bytes with StringUtils.StringToByteArray and returns those bytes as a hex
 * string. Any exception returns an empty string.
 */
namespace VELSATO.Macro
{
    /// <summary>
    /// MC(THXparameter)
    /// </summary>
    public class TextToHexStringMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TextToHexStringMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "THX";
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
                // The byte encoding is whatever StringToByteArray applies; this class sets none.
                byte[] input = StringUtils.StringToByteArray(value);
                value = StringUtils.ByteArrayToHexString(input);
                result = value;
            }
            catch
            {
                result = "";
            }

            return result;
        }
    }

}
