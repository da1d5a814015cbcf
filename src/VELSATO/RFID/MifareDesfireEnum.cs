namespace VELSATO.RFID
{
    /// <summary>
    /// This enumeration lists the access rights of a Mifare Desfire file.
    /// </summary>
    public enum MifareDesfireAccessRight : byte
    {
        /// <summary>
        /// Values fit in four bits, so each access right fills one nibble of the ushort
        /// AccessRights; 0x0E grants free access and 0x0F denies it.
        /// </summary>
        Key0 = 0x00,
        Key1 = 0x01,
        Key2 = 0x02,
        Key3 = 0x03,
        Key4 = 0x04,
        Key5 = 0x05,
        Key6 = 0x06,
        Key7 = 0x07,
        Key8 = 0x08,
        Key9 = 0x09,
        Key10 = 0x0A,
        Key11 = 0x0B,
        Key12 = 0x0C,
        Key13 = 0x0D,
        Free = 0x0E,
        Deny = 0x0F,
    }

    /// <summary>
    /// This enumeration lists the actions to perform with the Mifare Desfire card.
    /// </summary>
    public enum MifareDesfireAction
    {
        None = 0,
        Read,
        Write,
    }

    /// <summary>
    /// This enumeration lists the methods used when changing a Mifare Desfire key.
    /// </summary>
    public enum MifareDesfireChangeKeyMethod : byte
    {
        /// <summary>
        /// Passed to ChangeKey, which takes both old and new key.
        /// </summary>
        KeyNumberDifferentAndKeyChangeNotFree = 0x00,
        KeyNumberSameOrKeyChangeFree = 0x01,
    }
}
