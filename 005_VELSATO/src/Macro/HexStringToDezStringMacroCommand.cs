/*
 * Reads a hex string as a big-endian signed integer of up to eight bytes and returns it in
 * decimal. Any exception returns an empty string.
 */
using System;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(HXIparameter)
    /// </summary>
    public class HexStringToDezStringMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HexStringToDezStringMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "HXI";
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

                // Bytes are copied from the end of input, so with more than eight bytes only the
                // last eight are kept, and unused high bytes stay zero.
                byte[] convInput = new byte[8];
                for (int i = 0; i < input.Length && i < convInput.Length; i++)
                {
                    // Reverses the bytes to least significant first, which is what BitConverter
                    // expects on a little-endian machine. The bytes 0x01,0x00 become 0x00,0x01,0,…
                    // and print as 256.
                    convInput[i] = input[input.Length - 1 - i];
                }

                // Eight bytes with the top bit set give a negative number.
                result = BitConverter.ToInt64(convInput, 0).ToString("D");
            }
            catch
            {
                result = "";
            }

            return result;
        }
    }
}
