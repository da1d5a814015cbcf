namespace VELSATO.RFID
{
    /// <summary>
    /// This enumeration represents Mifare error codes.
    /// </summary>
    public enum MifareErrors : long
    {
        // all fine
        NO_ERROR = -1000,

        // cant authenticate to Tag
        AUTH_ERROR = -1001,

        // no Tag in field
        NO_CARD = -1002,

        // Tag false formatted or wrong key used
        DEFECTIVE_CARD = -1003,

        // an other programm is using the Reader
        READER_IN_USE = -1004,

        // Reader dont have the need power for this operation
        NO_CARD_POWER = -1005,

        // Reader cant startup
        CANT_STARTUP = -1006,

        // Tag is not empty
        READ_ERROR = -1007,

        // Tag is write protected
        WRITE_ERROR = -1008,

        // no Tagtype recognized
        UNKNOWN_CARD = -1009,

        // isnt there so we cant authenticate 
        KEY_NOT_AVAILABLE = -1010,

        // open failed
        READER_NOT_AVAILABLE = -1011,

        // no readerstream open
        READER_NOT_OPEN = -1012,

        // failed by finding card -> writing failed 
        READER_ERROR_AQUIRE_CARD = -1013
    }

}
