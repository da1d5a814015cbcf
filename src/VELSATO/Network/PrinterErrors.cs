/*
 * Printer error codes, with None as 0 and failures numbered 1 to 5.
 */
namespace VELSATO.Network
{
    public enum PrinterErrors
    {
        None = 0,
        UnknownCard = 1,
        UnknownPrinterState = 2,
        ExtendNotPossible = 3,
        SystemError = 4,
        NoLicense = 5
    }
}
