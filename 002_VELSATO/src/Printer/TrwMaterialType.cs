/*
 * Material type codes with explicit values 0x30 to 0x35, starting with the unknown type.
 */
namespace VELSATO.Printer
{
    public enum TrwMaterialType
    {
        UNKNOWN_TYPE = 0x30,
        BLUE_TYPE_1 = 0x31,
        BLACK_TYPE_1 = 0x32,
        BLACK_TYPE_2 = 0x33,
        HIGH_QUALITY = 0x34,
        HIGH_QUALITY_BT1 = 0x35,
    };
}
