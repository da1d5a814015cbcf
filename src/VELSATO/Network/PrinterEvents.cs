/*
 * Printer event codes 0 to 11: four underscore-prefixed entries come first, then card progress
 * steps, waiting and system error.
 */
namespace VELSATO.Network
{
    public enum PrinterEvents
    {
        _License = 0,
        _Info = 1,
        _State = 2,
        _Custom = 3,
        cardEntered = 4,
        cardProcessing = 5,
        cardOk = 6,
        cardPrinted = 7,
        cardFinished = 8,
        cardError = 9,
        waitForCard = 10,
        systemError = 11
    }
}
