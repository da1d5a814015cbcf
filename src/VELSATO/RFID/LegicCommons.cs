/*
 * Computes a 16-bit CRC over a command written as hex text and returns it as a number, as two
 * bytes high first, as four hex digits appended to the command, or as hex text after the command.
 * Every variant goes through Legic_Command_CRC, which first removes "0x" and spaces and writes the
 * cleaned text back through its ref parameter, so the CRC is always attached to the cleaned form.
 */
using System;

namespace VELSATO.RFID
{
    /// <summary>
    /// Common Funktion für Legic2k
    /// </summary>
    public static class LegicCommons
    {
        /// <summary>
        /// Berechnung der CRC für einen Legic2kCommandstring
        /// </summary>
        public static UInt16 Legic_Command_CRC(ref string Command)
        {
            int i;
            UInt16 iCrc;
            UInt16 OUTPUT = 33800;
            UInt16 CRC_Vorlage = 65535;
            // Accepts both "0x01 0x02" and "0102" styles; the cleaned text reaches the caller
            // through ref.
            Command = Command.Replace(@"0x", "");
            Command = Command.Replace(@" ", "");
            byte[] byteArray = StringUtils.HexStringToByte(Command);
            uint length = (uint)byteArray.Length;

            // Bitwise, least significant bit first: the register starts at 65535, each byte is
            // XORed into its low bits, and it shifts right eight times, XORing 33800 (0x8408)
            // after any shift that drops a 1 bit; the result has no final XOR.
            for (i = 0; i < length; i++)
            {
                CRC_Vorlage ^= byteArray[i];
                for (iCrc = 0; iCrc < 8; iCrc++)
                {
                    if ((CRC_Vorlage & 0x0001) == 1) // CRC_Vorlage = x
                        CRC_Vorlage = (UInt16)((CRC_Vorlage >> 1) ^ OUTPUT);    // Unsigned 16bit int > bitweises XODER
                    else
                        CRC_Vorlage >>= 1;                 // CRC_Vorlage = x / 2
                }
            }
            return CRC_Vorlage;
        }

        /// <summary>
        /// Berechnung der CRC für einen Legic2kCommandstring
        /// </summary>
        public static byte[] Legic_Command_CRC_Byte(ref string Command)
        {
            // Big-endian: a CRC of 0x1234 gives { 0x12, 0x34 }.
            byte[] bOut = new byte[2];
            UInt16 wTemp = Legic_Command_CRC(ref Command);
            bOut[1] = (byte)(wTemp & 0xFF);
            bOut[0] = (byte)((wTemp >> 8) & 0xFF);
            return bOut;
        }
        /// <summary>
        /// Command_CRC und CRC-Wert in zwei Byte einem String anhängen
        /// </summary>
        public static string Legic_Command_CRC_Str(string Command)
        {
            UInt16 CRC_OK;
            CRC_OK = Legic_Command_CRC(ref Command);
            // "X04" gives exactly four uppercase hex digits, so 0x00AB becomes "00AB", and it is
            // appended to the cleaned command without a separator.
            string CRC_Byte = CRC_OK.ToString(@"X04");
            return Command + CRC_Byte;
        }


        public static string Legic_Command_CRC_Hex(string Command)
        {
            // This call already cleans Command, so both HexStringToByte conversions below read the
            // text without "0x" and spaces; the command's hex and the CRC's hex are joined by one
            // space.
            byte[] B_CRC = Legic_Command_CRC_Byte(ref Command);
            return StringUtils.ConvertDataToHexString(StringUtils.HexStringToByte(Command), StringUtils.HexStringToByte(Command).Length) + " " + StringUtils.ConvertDataToHexString(B_CRC, B_CRC.Length);
        }
    }
}
