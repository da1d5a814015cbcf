namespace VELSATO.Network
{
    public enum PrinterEvents
    {
        /// <summary>
        /// Values are explicit, so cardError stays 3 whatever the member order.
        /// </summary>
        cardEntered = 0,    // Card entered
        cardOk = 1,         // Card positioned ok
        cardFinished = 2,   // Card left finally
        cardError = 3       // A Error occured
    }
}
