/*
 * Writes a decimal number as the hex of its eight-byte big-endian form, or returns an empty string
 * if the text does not parse.
 */
using System;
using System.Text;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(IHXparameter)
    /// </summary>
    public class IntToHexStringMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IntToHexStringMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "IHX";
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
                // The text must fit an int, but the value is widened to long, so the output always
                // covers eight bytes. For example, 255 gives 00 00 00 00 00 00 00 FF, and -1 gives
                // eight 0xFF bytes.
                long dec = Convert.ToInt32(this._Parameter[0]);
                byte[] input = BitConverter.GetBytes(dec);

                // Reverses BitConverter's order, which is least significant first on a
                // little-endian machine, so the most significant byte comes first.
                byte[] convInput = new byte[input.Length];
                for (int i = 0; i < input.Length; i++)
                {
                    convInput[i] = input[input.Length - 1 - i];
                }

                value = StringUtils.ByteArrayToHexString(convInput);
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
