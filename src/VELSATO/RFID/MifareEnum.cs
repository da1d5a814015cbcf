namespace VELSATO.RFID
{
    /// <summary>
    /// This enumeration lists the type of key that is used when accessing Mifare Classic cards.
    /// </summary>
    public enum MifareKeyType : byte
    {
        /// <summary>
        /// Indicator for access type KeyA.
        /// </summary>
        KeyA = 0x00,

        /// <summary>
        /// Indicator for access type KeyB.
        /// </summary>
        KeyB = 0x01,

        MIFARE_KEY_A = KeyA,
        MIFARE_KEY_B = KeyB,
    };

    /// <summary>
    /// This enumeration represents the defintions used when accessing Mifare Classic cards.
    /// </summary>
    public enum MifareDefinitions
    {
        /// <summary>
        /// Mifare Classic sector size.
        /// </summary>
        SECTOR_SIZE = 0x04,
        /// <summary>
        /// Mifare Classic block size.
        /// </summary>
        BLOCK_SIZE = 0x10,
    }

    /// <summary>
    /// This enumeration lists the actions to perform with the Mifare Classic card after successful authentification.
    /// </summary>
    public enum MifareAction
    {
        /// <summary>
        /// None is zero, so a default-initialised action performs no read or write.
        /// </summary>
        None = 0,
        Read,
        Write,
    };

    /// <summary>
    /// This enumeration lists the conversion of save content from Ascii to BASE64.
    /// </summary>
    public enum MifareConversion
    {
        /// <summary>
        /// With BASE64 the first byte of the stored field holds its length, not content.
        /// </summary>
        None = 0,
        ASCII,
        /// <summary>
        /// Conversion from Ascii to ASCII hexadecimal.
        /// </summary>
        ASCII_HEX,
        /// <summary>
        /// Conversion from Ascii to BASE64. Contains field length in first byte.
        /// </summary>
        BASE64,
    };
}
