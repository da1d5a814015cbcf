/*
 * Holds the fixed identifiers the card code sends, grouped by the commented Auflage: terminal-card
 * key numbers (KM_), customer-card key ids (KID_), 16-bit ids for the master file, DFs and EFs,
 * and lock bytes. EF_Punkte reads the counter entries to pick, for each counter number, a customer
 * key id, a terminal key number, a DF and an EF. All members are const, so their values are
 * compiled into each place that uses them; the class is internal, so only this assembly reaches
 * them.
 */
using System;

namespace EduCardLibrary
{
    class KEYS
    {
        // Key Numbers
        // KdAuflage 1 (Infineon)
        public const Byte KM_MUT_OFF = 0x81;
        public const Byte KD_UPD_MAC = 0x02;
        public const Byte KD_UPD_ENC = 0x03;

        // KdAuflage 3 Backoffice
        public const Byte KM_SI_1 = 0x84;
        public const Byte KM_SI_2 = 0x85;
        public const Byte KM_SI_3 = 0x86;
        public const Byte KM_SI_4 = 0x87;
        public const Byte KM_SI_5 = 0x88;
        public const Byte KM_SI_6 = 0x89;
        public const Byte KM_SI_7 = 0x8A;
        public const Byte KM_SI_8 = 0x8B;
        /// <summary>
        /// EF_Punkte passes this terminal key number as the first argument of
        /// TerminalCard.SecureIncrease and SecureDecrease for every counter.
        /// </summary>
        public const Byte KM_SI_MAC_SCHUELER = 0x8C;
        public const Byte KM_SD_MAC_SCHUELER = 0x8D;

        // KdAuflage 30 Bibliothek
        public const Byte KM_W_DATEN = 0x90;
        public const Byte KM_W_RFU = 0x91;
        public const Byte KM_W_PINFO = 0x92;
        public const Byte KM_W_RFU1 = 0x93;
        public const Byte KM_R_RFU3 = 0x94;
        public const Byte KM_W_RFU3 = 0x95;

        // KdAuflage 31 TSV
        public const Byte KM_W_ID = 0x96;
        public const Byte KM_W_GUELT = 0x97;
        public const Byte KM_UNLOCK = 0x98;

        // KdAuflage 32 Mensa
        public const Byte KM_W_VERKEHR_1 = 0x91;
        /// <summary>
        /// These three reuse the numbers 0x90 to 0x92 that also appear in the Bibliothek group.
        /// </summary>
        public const Byte KM_R_VERKEHR_1 = 0x90;
        public const Byte KM_W_VERKEHR_2 = 0x92;

        // KID's Kommune Dienstleistungen

        // TSV (Auflage 31)
        public const Byte KID_KD_W_ID = 0x0D;
        public const Byte KID_KD_W_GUELT = 0x15;
        public const Byte KID_KD_UNLOCK = 0x1D;

        // Mensa (Auflage 32)
        public const Byte KID_PIN_SCHUELER_1 = 0x0D;
        /// <summary>
        /// Key id bytes repeat across groups; 0x0D alone is the value of six constants, so a byte
        /// cannot be mapped back to a single constant name.
        /// </summary>
        public const Byte KID_PUK_SCHUELER_1 = 0x15;
        public const Byte KID_PIN_SCHUELER_2 = 0x1D;
        public const Byte KID_PUK_SCHUELER_2 = 0x25;
        public const Byte KID_KD_MUT_ON = 0x2D;
        public const Byte KID_KD_MUT_OFF = 0x35;
        public const Byte KID_KD_W_GEHEIM = 0x3D;
        public const Byte KID_KD_W_RFU12 = 0x45;
        public const Byte KID_KD_R_RFU3 = 0x4D;
        public const Byte KID_KD_W_RFU3 = 0x55;
        public const Byte KID_KD_ALLG = 0x5D;


        // Backoffice (Auflage 3)
        public const Byte KID_KD_SI_MAC_SCHUELER = 0x0D;
        public const Byte KID_KD_SD_MAC_SCHUELER = 0x15;
        /// <summary>
        /// EF_Punkte picks KID_KD_SI_1 to _7 and KM_SI_1 to _7 by counter number, while
        /// KID_KD_SI_MAC_SCHUELER (0x0D) is sent as the customer key id for every counter.
        /// </summary>
        public const Byte KID_KD_SI_1 = 0x1D;
        public const Byte KID_KD_SI_2 = 0x25;
        public const Byte KID_KD_SI_3 = 0x2D;
        public const Byte KID_KD_SI_4 = 0x35;
        public const Byte KID_KD_SI_5 = 0x3D;
        public const Byte KID_KD_SI_6 = 0x45;
        /// <summary>
        /// This is the same byte as KID_KD_SI_1; EF_Punkte sends it for counter 7 together with
        /// DF_MENSA rather than DF_SCHUELER_2.
        /// </summary>
        public const Byte KID_KD_SI_7 = 0x1D;
        public const Byte KID_KD_SI_8 = 0x25;

        // Bibliothek (Auflage 30)
        public const Byte KID_KD_W_DATEN = 0x0D;
        public const Byte KID_KD_W_RFU = 0x15;
        public const Byte KID_KD_W_PINFO = 0x0D;
        public const Byte KID_PIN_R_SCHUELER_DATEN = 0x0D;
        public const Byte KID_PUK_R_SCHUELER_DATEN = 0x15;
        public const Byte KID_PIN_W_SCHUELER_DATEN = 0x1D;
        public const Byte KID_PUK_W_SCHUELER_DATEN = 0x25;

        // Verkehrsbetrieb (Auflage 32)
        public const Byte KID_KD_W_VERKEHR_1 = 0x35;
        public const Byte KID_KD_R_VERKEHR_1 = 0x2D;
        public const Byte KID_KD_W_VERKEHR_2 = 0x3D;

        // Files
        // Stammdatei
        public const ushort MASTERFILE = 0x3F00;
        public const ushort EF_APSS = 0x0002;

        // TSV (Auflage 31)
        public const ushort DF_AUSWEIS = 0xDF80;
        public const ushort EF_ID = 0x0001;
        public const ushort EF_GUELT = 0x0002;

        // Mensa (Auflage 32)
        public const ushort DF_SCHUELER_1 = 0xDF81;
        public const ushort EF_GEHEIM = 0x0001;
        public const ushort EF_RFU1 = 0x0002;
        public const ushort EF_RFU2 = 0x0003;
        public const ushort EF_RFU3 = 0x0004;
        /// <summary>
        /// EF_Punkte selects this DF for counters 1 to 6, with EF_PUNKTE_1 to _6 as the matching
        /// EFs.
        /// </summary>
        public const ushort DF_SCHUELER_2 = 0xDF82;
        public const ushort EF_PUNKTE_1 = 0x0001;
        public const ushort EF_PUNKTE_2 = 0x0002;
        public const ushort EF_PUNKTE_3 = 0x0003;
        public const ushort EF_PUNKTE_4 = 0x0004;
        public const ushort EF_PUNKTE_5 = 0x0005;
        public const ushort EF_PUNKTE_6 = 0x0006;

        // Verkehrsbetrieb (Auflage 32)
        public const ushort DF_VERKEHR = 0xDFA0;
        public const ushort EF_DATEN = 0x0001;
        public const ushort EF_RFU = 0x0002;
        public const ushort DF_PARTNER = 0xDFA1;
        public const ushort EF_PINFO = 0x0001;
        public const ushort DF_SCHUELER_DATEN = 0xDFA2;
        public const ushort EF_MINFO_1 = 0x0001;
        public const ushort EF_MINFO_2 = 0x0002;
        /// <summary>
        /// EF_Punkte uses this EF for counter 7 but pairs it with DF_MENSA, not DF_SCHUELER_DATEN.
        /// </summary>
        public const ushort EF_PUNKTE_7 = 0x0003;
        public const ushort EF_PUNKTE_8 = 0x0004;

        // Mensa   (Auflage 32) Affinity3-DF
        public const ushort DF_AFFINITY3 = 0xDF90;
        /// <summary>
        /// Same id as DF_AFFINITY3, so both names reach the same DF.
        /// </summary>
        public const ushort DF_MENSA = 0xDF90;
        public const ushort EF_VERKEHR_1 = 0x0001;
        public const ushort EF_VERKEHR_2 = 0x0002;

        // Lock/Unlock
        public const Byte FILELOCK = 0xFF;
        public const Byte FILEUNLOCK = 0x00;

    }
}
