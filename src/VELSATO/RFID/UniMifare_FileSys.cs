/*
 * Fixed byte layout of fields on a Mifare Classic card, each given as sector, block, offset in
 * block and length; sector 0 holds directory and access bytes, sector 1 blocks 4 to 6 the data
 * fields.
 */
using System;

namespace VELSATO.RFID
{
    internal static class UniMifare_FileSys
    {
        /* Rules Card */
        public const byte SEC_MAD = 0x00;
        public const byte BLK_MAD = 0x01;				// Factory MAD Card (Master Application Directory)
        public const byte OFF_MAD = 0x00;
        public const byte LEN_MAD = 0x04;

        public const byte SEC_ACB = 0x00;
        /// <summary>
        /// Block 3 is sector 0's trailer; offset 6 with length 4 covers bytes 6 to 9, where Mifare
        /// Classic stores access conditions.
        /// </summary>
        public const byte BLK_ACB = 0x03;				// ACB (Access Condition Byte)
        public const byte OFF_ACB = 0x06;
        public const byte LEN_ACB = 0x04;

        public const byte SEC_MAT_NR = 0x01;
        /// <summary>
        /// Block 4 is filled to all 16 bytes: 0-9 here, then 10, 11-12 and 13-15 for the following
        /// fields.
        /// </summary>
        public const byte BLK_MAT_NR = 0x04;				// Employe ID/Materialnummer
        public const byte OFF_MAT_NR = 0x00;
        public const byte LEN_MAT_NR = 0x0A;

        public const byte SEC_UNI_CODE = 0x01;
        public const byte BLK_UNI_CODE = 0x04;				// Unicode
        public const byte OFF_UNI_CODE = 0x0A;
        public const byte LEN_UNI_CODE = 0x01;

        public const byte SEC_LFD_NR = 0x01;
        public const byte BLK_LFD_NR = 0x04;				// LfdNr
        public const byte OFF_LFD_NR = 0x0B;
        public const byte LEN_LFD_NR = 0x02;

        public const byte SEC_CARD_TYPE = 0x01;
        public const byte BLK_CARD_TYPE = 0x04;				// Kartentypen Nr.
        public const byte OFF_CARD_TYPE = 0x0d;
        public const byte LEN_CARD_TYPE = 0x03;

        public const byte SEC_GED_DAT = 0x01;
        /// <summary>
        /// Block 5 uses bytes 0-7 for this date and 8-9 for the version below.
        /// </summary>
        public const byte BLK_GED_DAT = 0x05;				// Geändert am
        public const byte OFF_GED_DAT = 0x00;
        public const byte LEN_GEB_DAT = 0x08;

        public const byte SEC_CARD_VER = 0x01;
        public const byte BLK_CARD_VER = 0x05;				// Cardversion/Cardausführung
        public const byte OFF_CARD_VER = 0x08;
        public const byte LEN_CARD_VER = 0x02;

        public const byte SEC_GUELTIG_BIS = 0x01;
        public const byte BLK_GUELTIG_BIS = 0x06;			// Gültig bis
        public const byte OFF_GUELTIG_BIS = 0x00;
        public const byte LEN_GUELTIG_BIS = 0x08;
    }
}
