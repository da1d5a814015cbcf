/*
 * Chip card and RFID data fields, with NOT_SET as the default zero value.
 */
namespace VELSATO.RFID
{
    public enum ValidationDataField
    {
        NOT_SET,
        CC_IEP,
        CC_ATR,
        CC_EDU_CARD_NR,
        CC_EDU_CARD_VERSION,
        CC_MAT_NR,
        RFID_UID,
        RFID_MAT_NR
    };
}
