using System;

namespace VELSATO.Crypto
{
    /// <summary>
    /// CRC_A of ISO/IEC 14443-3 (poly 0x8408 reflected, start 0x6363), as DESFire's DES commands
    /// use it. The result is low byte first.
    /// </summary>
    public static class CRC16_ISO14443
    {
        public static byte[] iso14443a_crc(byte[] Data)
        {
            ushort crc = 0x6363;
            foreach (byte b in Data)
            {
                byte ch = (byte)(b ^ (crc & 0xFF));
                ch = (byte)(ch ^ (ch << 4));
                crc = (ushort)((crc >> 8) ^ (ch << 8) ^ (ch << 3) ^ (ch >> 4));
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }

    /// <summary>
    /// CRC-32 as DESFire EV1 uses it: IEEE polynomial, start 0xFFFFFFFF, no final inversion.
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] Table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public static uint Compute(byte[] Data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Data)
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
