/*
 * Twelve fonts: three sizes, each plain, double width, double height or both. PrintText maps each
 * one to escape sequences.
 */
namespace VELSATO.Printer
{
    public enum PrinterFonts
    {
        Small,
        SmallDoubleWidth,
        SmallDoubleHeight,
        SmallDoubleAll,
        Medium,
        MediumDoubleWidth,
        MediumDoubleHeight,
        MediumDoubleAll,
        Large,
        LargeDoubleWidth,
        LargeDoubleHeight,
        LargeDoubleAll
    }
}
