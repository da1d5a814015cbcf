/*
 * Gives the members svdtIndex through svdtCanReset consecutive values from 1 to 10, so no named
 * member equals zero.
 */
namespace VELSATO.Application
{
    public enum SnmpValidationDataType
    {
        svdtIndex = 1,
        svdtName = 2,
        svdtOnline = 3,
        svdtErrorMessage = 4,
        svdtLocation = 5,
        svdtType = 6,
        svdtValidationState = 7,
        svdtPrinterState = 8,
        svdtLastContact = 9,
        svdtCanReset = 10,
    }
}
