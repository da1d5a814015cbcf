/*
 * Reader error codes stored as long, all negative, running from -1000 down to -1012. They match
 * ChipcardErrors except NO_ERROR, which is 0 there.
 */
namespace VELSATO.RFID
{
    /// <summary>
    /// Mifare Chip Errors
    /// </summary>
    public enum MifareErrors : long
    {
        // All OK
        NO_ERROR = -1000,
        AUTH_ERROR = -1001,
        NO_CARD = -1002,
        DEFECTIVE_CARD = -1003,
        READER_IN_USE = -1004,
        NO_CARD_POWER = -1005,
        CANT_STARTUP = -1006,
        READ_ERROR = -1007,
        WRITE_ERROR = -1008,
        UNKNOWN_CARD = -1009,
        KEY_NOT_AVAILABLE = -1010,
        READER_NOT_AVAILABLE = -1011,
        READER_NOT_OPEN = -1012
    };
}
