using System;

namespace VELSATO.RFID
{
    /// <summary>
    /// This is a reference to the described protocol in this query.
    /// It is available with Reader-SDK 3.8.2 or higher
    /// </summary>
    public static class TWN4SimpleProtocol
    {
        /// <summary>
        /// mask value for all reader available LF-Transponders
        /// </summary>
        public const UInt32 LFTAG_MASK_ALL = 0xFFFFFFFF;

        /// <summary>
        /// mask value for no reader LF-Transponders, useful for checking reader capabilities
        /// </summary>
        public const UInt32 LFTAG_MASK_NONE = 0x00000000;

        /// <summary>
        /// support for EM4100 / EM4102  EM Marin Transponder, read only
        /// </summary>
        public const UInt32 LFTAG_MASK_EM4102 = 0x01000000;

        /// <summary>
        /// mask value for all reader available HF-Transponders
        /// </summary>
        public const UInt32 HFTAG_MASK_ALL = 0xFFFFFFFF;

        /// <summary>
        /// mask value for no reader HF-Transponders, useful for checking reader capabilities
        /// </summary>
        public const UInt32 HFTAG_MASK_NONE = 0x00000000;

        /// <summary>
        /// support for ISO 14443 A compatible Transponders
        /// </summary>
        public const UInt32 HFTAG_MASK_MIFARE_ISO14443A = 0x01000000;

        /// <summary>
        /// support for ISO 14443 B compatible Transponders
        /// </summary>
        public const UInt32 HFTAG_MASK_ISO14443B = 0x02000000;

        /// <summary>
        /// support for LEGIC Transponders
        /// </summary>
        public const UInt32 HFTAG_MASK_LEGIC = 0x08000000;

        /// <summary>
        /// This is the command terminator,
        /// each command must be terminated with this character.
        /// </summary>
        public const String CMD_DELIMITER = "\x0d";

        /// <summary>
        /// No error in command response data received
        /// </summary>
        public const String RSP_SUCCESS = "00";

        /// <summary>
        /// represents FALSE in boolean response data
        /// </summary>
        public const String BOOL_ERROR = "00";

        /// <summary>
        /// represents true in boolean response data
        /// </summary>
        public const String BOOL_SUCCESS = "01";

        /// <summary>
        /// Command strings are hexadecimal text and must be followed by CMD_DELIMITER before
        /// sending.
        /// </summary>
        public const String CMD_GETVERSIONSTRING = "0004FF";

        /// <summary>
        /// RSP_SUCCESS and BOOL_ERROR are both "00"; which one applies depends on the response
        /// field being checked, not on the text.
        /// </summary>
        public const String CMD_SEARCHTAG = "050020";

        public const String CMD_SETTAGTYPES = "0502";
    };
}
