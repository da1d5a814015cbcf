/*
 * Converts card data between bytes and text in either direction, choosing the encoding from a
 * MifareConversion value and handing the work to StringUtils or to the framework's Base64 methods.
 */
using System;
using Core.Utilities;

namespace VELSATO.RFID
{
    public static class MifareConversionFuncs
    {
        /// <summary>
        /// ASCII_HEX yields hex text and BASE64 yields BASE64 text. None, ASCII and every other
        /// value go through the plain byte-to-string conversion.
        /// </summary>
        public static string ConvertData(byte[] bData, MifareConversion conv)
        {
            string data = "";
            switch (conv)
            {
                case MifareConversion.None:
                    data = StringUtils.ByteArrayToString(bData);
                    break;
                case MifareConversion.ASCII:
                    data = StringUtils.ByteArrayToString(bData);
                    break;
                case MifareConversion.ASCII_HEX:
                    data = StringUtils.ByteArrayToHexString(bData);
                    break;
                case MifareConversion.BASE64:
                    // Bytes 1, 2 and 3 become "AQID"; a null array throws ArgumentNullException.
                    data = Convert.ToBase64String(bData);
                    break;
                default:
                    data = StringUtils.ByteArrayToString(bData);
                    break;
            }
            return data;
        }

        /// <summary>
        /// Mirrors the first overload: BASE64 text such as "AQID" decodes back to bytes 1, 2 and 3
        /// and throws FormatException if malformed, while ASCII, None and any unlisted value use
        /// StringToByteArray.
        /// </summary>
        public static byte[] ConvertData(string sData, MifareConversion conv)
        {
            byte[] data = null;
            switch (conv)
            {
                case MifareConversion.BASE64:
                    data = Convert.FromBase64String(sData);
                    break;
                case MifareConversion.ASCII_HEX:
                    data = StringUtils.HexStringToByte(sData);
                    break;
                case MifareConversion.ASCII:
                default:
                    data = StringUtils.StringToByteArray(sData);
                    break;

            }
            return data;
        }
    }
}
