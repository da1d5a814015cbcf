using System.IO.Ports;

namespace VELSATO.RFID
{
    /// <summary>
    /// Values count up from 0 in declaration order, so inserting a member renumbers the ones after
    /// it.
    /// </summary>
    public enum ChipReaderTypes
    {
        /// <summary>
        /// SCM SCL-011 with Mars
        /// </summary>
        MIFARE_MARS,
        /// <summary>
        /// Legic reader
        /// </summary>
        LEGIC_TAGNOLOGY,
        /// <summary>
        /// SCM SCL-011 with ACS
        /// </summary>
        MIFARE_ACS,
        /// <summary>
        /// Gigatek with EPS3 driver
        /// </summary>
        GIGATEK_EPS3,
        /// <summary>
        /// Gigatek via serial
        /// </summary>
        GIGATEK_SERIAL,
        /// <summary>
        /// TWN with EPS3 driver
        /// </summary>
        TWN3_EPS3,
        /// <summary>
        /// Strong Link with EPS3 driver
        /// </summary>
        STRONGLINK_SL032_EPS3,
        /// <summary>
        /// ACR38U via ACS driver
        /// </summary>
        ACR38U_ACS

    };

    /// <summary>
    /// Some shared Errors for all Mifare-Readers
    /// </summary>
    public enum ChipcardErrors : long
    {
        // All OK
        NO_ERROR = 0x0000,
        /// <summary>
        /// These codes are the same as MifareErrors except for NO_ERROR.
        /// </summary>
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
