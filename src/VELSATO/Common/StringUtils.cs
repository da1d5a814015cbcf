/*
 * Holds no state and adds no logic: each method passes its arguments unchanged to the method of
 * the same name in VELSATO.StringUtils and returns that result.
 */
using System;

namespace VELSATO.Common
{
    /// <summary>
    /// The name the printer classes use for VELSATO.StringUtils; hands on to it.
    /// </summary>
    public static class StringUtils
    {
        public static Int32 StringToByteArray(string str, ref Byte[] bCmdData)
        {
            return VELSATO.StringUtils.StringToByteArray(str, ref bCmdData);
        }

        /// <summary>
        /// The optional cControlCharsReadable flag is forwarded as given, so callers that omit it
        /// get false.
        /// </summary>
        public static string ConvertDataToString(byte[] decode, int Len, bool cControlCharsReadable = false)
        {
            return VELSATO.StringUtils.ConvertDataToString(decode, Len, cControlCharsReadable);
        }

        public static string ConvertDataToHexString(byte[] decode, int Len)
        {
            return VELSATO.StringUtils.ConvertDataToHexString(decode, Len);
        }
    }
}
