/*
 * Printer function numbers with explicit values, from pfStatus = 0 to pfADValue = 6.
 */
namespace VELSATO.Printer
{
    // Functions of connected Printers
    public enum PrinterFunc
    {
        pfStatus = 0,
        pfFirmwareversion = 1,
        pfVLSEvent = 2,
        pfDirectiondetection = 3,
        pfRFID = 4,
        pfLoader = 5,
        pfADValue = 6
    }
}
