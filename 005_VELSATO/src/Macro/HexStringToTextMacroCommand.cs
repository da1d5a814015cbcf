/*
 * Turns a hex string into bytes and those bytes into text, both through StringUtils. An exception
 * in either step gives an empty result.
 */
namespace VELSATO.Macro
{
    public class HexStringToTextMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HexStringToTextMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "HXT";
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
                // The parameter is passed as it stands, with no trimming here.
                byte[] input = StringUtils.HexStringToByte(value);

                value = StringUtils.ByteArrayToString(input);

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
