/*
 * XORs all bytes of a hex string into one byte and returns that byte as hex, or an empty string on
 * any exception.
 */
namespace VELSATO.Macro
{
    /// <summary>
    /// MC(XCKparameter)
    /// </summary>
    public class XorChecksumMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public XorChecksumMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "XCK";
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
                byte[] input = StringUtils.HexStringToByte(value);

                // A one-element array is used so the result can be passed to ByteArrayToHexString.
                // An empty input leaves it at 0x00.
                var value1 = new byte[] { 0 };
                foreach (byte item in input)
                {
                    // For the bytes 0x01, 0x02 and 0x04 the result is 0x07, and a byte that occurs
                    // twice cancels itself out.
                    value1[0] ^= item;
                }
                result = StringUtils.ByteArrayToHexString(value1);
            }
            catch
            {
                result = "";
            }

            return result;
        }
    }
}
