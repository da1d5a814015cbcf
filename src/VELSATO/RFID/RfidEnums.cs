namespace VELSATO.RFID
{
    /// <summary>
    /// NOT_SET is first, so it is the zero default of an unassigned field.
    /// </summary>
    public enum ValidationDataField
    {
        NOT_SET,
        // Legic -> Chips NU2 bis einschließlich MATUHA III (nicht 89/90)
        CC_IEP,                 // IEP-Nummer
        // Mifare ->Chips NU5/NU6
        CC_ATR,                 // ATR-Nummer
        CC_EDU_CARD_NR,         // Edukationskartennummer
        CC_EDU_CARD_VERSION,    // Edukationskartenversion
        CC_MAT_NR,              // Materialnummer
        // Entweder Mifare oder Legic
        RFID_UID,               // UID-Nummer des Chips (nur bei Mifarechips)
        RFID_MAT_NR,            // Materialnummer des Chips (nur bei Mifarekarten)
        // für Legic-ID (siehe ID-Tabelle)
        LEGIC_CARD_NR,          // Legic-Kartennummer
        LEGIC_SN,               // Legic-Seriennummer
        LEGIC_SN_HEX,           // Legic-Kartennform-Hexawert
        CHIPID,                 // Chip-ID
        CardNr,                 // Kartennummer
        // names that CardValidation uses for the fields above
        EduCardIdentificationNumber = CC_EDU_CARD_NR,
        EduCardVersion = CC_EDU_CARD_VERSION,
        EduCardIepNumber = CC_IEP,
        EduCardMatNr = CC_MAT_NR,
        ChipCardNumberLegic = LEGIC_CARD_NR,
        ExpireDate = CardNr + 1,     // the validity date itself (BaseCardValidation default)
        TerminalId,
        TerminalIdHex,
        GidAscii,
        GidBinary,
        GuardianECommerce,
    }

    /// <summary>
    /// Unknown is zero and therefore the value of any card type never assigned.
    /// </summary>
    public enum RfidCardType
    {
        Unknown,
        ISO14443APART3_GENERAL,
        Mifare1K,
        Mifare4K,
        DesfireEV1,
        PlusS,
        UltralightC,
        TYPE_NFC_T2 = UltralightC,  // NFC Forum type 2 tag (CardValidationBrinetor)
    }
}
