/*
 * Builds a link string from four macro parameters. Three decimal ids and a binary data string are
 * packed into a fixed-width bit string, and a CRC over that bit string is appended. The result is
 * then turned into six-bit characters after a fixed URL prefix. The helpers pad or truncate each
 * field to its width, Crc16Ccitt checks the packed bytes, and Encode maps the bits to text. Any
 * conversion failure, such as a non-numeric id, returns an empty string instead of a link.
 */
using System;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(APQidpayload,idpayment,idcreditor,data)
    /// </summary>
    public class AvancePayQrMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AvancePayQrMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 4;
            this._Command = "APQ";
            this._MacroHandler = null;
        }

        /// <summary>
        /// Parses Data as a decimal int and writes it in binary, padded on the left with zeros. If
        /// the binary form is too long, only the lowest Len bits are kept. For example, "5" with
        /// Len 4 gives "0101", and "20" with Len 4 gives "10100" cut to "0100".
        /// </summary>
        private string String2BinaryString(string Data, int Len)
        {
            string result = Convert.ToString(Convert.ToInt32(Data), 2);

            while (result.Length < Len)
                result = "0" + result;

            while (result.Length > Len)
                result = result.Substring(1);

            return result;
        }

        /// <summary>
        /// Pads and truncates in the same way as String2BinaryString, but for a value that is
        /// already numeric; it is used for the 16-bit checksum.
        /// </summary>
        private string UShort2BinaryString(ushort Data, int Len)
        {
            string result = Convert.ToString(Data, 2);

            while (result.Length < Len)
                result = "0" + result;

            while (result.Length > Len)
                result = result.Substring(1);

            return result;
        }

        /// <summary>
        /// Unlike the numeric helpers, Data is taken as a ready bit string and zeros are added on
        /// the right, so "101" with Len 5 gives "10100". A longer string loses its leading
        /// characters.
        /// </summary>
        private string BinaryString2BinaryString(string Data, int Len)
        {
            string result = Data;

            while (result.Length < Len)
                result += "0";

            while (result.Length > Len)
                result = result.Substring(1);

            return result;
        }

        /// <summary>
        /// Computes a table-driven CRC-16 with polynomial 0x1021, processing each byte most
        /// significant bit first. The 256-entry table is rebuilt on every call.
        /// </summary>
        private ushort Crc16Ccitt(byte[] bytes)
        {
            const ushort polynomial = 0x1021;
            var table = new ushort[256];
            for (int i = 0; i < table.Length; i++)
            {
                ushort value = 0;
                ushort temp = (ushort)(i << 8);
                for (int j = 0; j < 8; j++)
                {
                    if (((value ^ temp) & 0x8000) != 0)
                        value = (ushort)((value << 1) ^ polynomial);
                    else
                        value <<= 1;
                    temp <<= 1;
                }
                table[i] = value;
            }
            // The register starts at 0x6363 rather than at zero, so an empty array returns 0x6363.
            ushort initialValue = 0x6363;
            ushort crc = initialValue;
            foreach (byte b in bytes)
            {
                crc = (ushort)((crc << 8) ^ table[(byte)((crc >> 8) ^ b)]);
            }
            return crc;
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            try
            {
                //MC(APQidpayload,idpayment,idcreditor,data)
                string binDataStr = "";

                // The fields are 18, 15, 24, 8 and 63 bits wide, 128 bits in total. Their order
                // here is their order in the encoded link.
                binDataStr += this.String2BinaryString(this._Parameter[0], 18); //idpayload
                binDataStr += this.String2BinaryString(this._Parameter[1], 15); //idpayment
                binDataStr += this.String2BinaryString(this._Parameter[2], 24); //idcreditor
                binDataStr += "00001000"; //dataType
                binDataStr += this.BinaryString2BinaryString(this._Parameter[3], 63); //data

                // The CRC is computed over the data followed by sixteen zero bits in the checksum
                // position. Those zeros are later replaced by the CRC itself.
                string checksumStr = "0000000000000000";
                // Pads the total to a multiple of 24 bits so it splits into whole bytes and whole
                // six-bit characters. Here 128 data bits plus 16 checksum bits make 144, which is
                // 6 × 24, so fillLen is 0.
                int fillLen = ((binDataStr.Length + checksumStr.Length) % 24) == 0 ? 0 : (24 - ((binDataStr.Length + checksumStr.Length) % 24));
                string fillStr = "";
                if (fillLen > 0)
                {
                    for (int i = 0; i < fillLen; i++)
                    {
                        fillStr += "0";
                    }
                }

                // The 144 bits give 18 bytes, each parsed from eight characters of the joined bit
                // string.
                byte[] testArr = new byte[(binDataStr.Length + checksumStr.Length + fillStr.Length) / 8];
                for (int i = 0; i < testArr.Length; i++)
                {
                    testArr[i] = Convert.ToByte((binDataStr + checksumStr + fillStr).Substring(i * 8, 8), 2);
                }

                ushort checksum = this.Crc16Ccitt(testArr);
                string checksumBinStr = this.UShort2BinaryString(checksum, 16);

                // The final string keeps the same layout as the bytes that were checked, with the
                // CRC in place of the zero bits.
                binDataStr = binDataStr + checksumBinStr + fillStr;

                // The 144 bits become 24 characters.
                string encodedStr = this.Encode(binDataStr);

                result = "https://apay.ch/?a=" + encodedStr;
            }
            catch
            {
                // Any conversion failure yields an empty string instead of a link.
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Reads the bit string in six-bit groups and maps 0–9 to digits, 10–35 to 'A'–'Z', 36–61
        /// to 'a'–'z', 62 to '.' and 63 to '-'. Trailing bits short of a full group are ignored.
        /// </summary>
        private string Encode(string binData)
        {
            string result = "";
            for (int i = 0; i < binData.Length / 6; i++)
            {
                byte val = Convert.ToByte(binData.Substring(i * 6, 6), 2);
                if (val >= 0 && val <= 9)
                {
                    result += (char)(0x30 + val);
                }
                else if (val >= 10 && val <= 35)
                {
                    result += (char)(0x41 + val - 10);
                }
                else if (val >= 36 && val <= 61)
                {
                    result += (char)(0x61 + val - 36);
                }
                else if (val == 62)
                {
                    result += (char)(0x2E);
                }
                else if (val == 63)
                {
                    result += (char)(0x2D);
                }
            }

            return result;
        }

    }
}
