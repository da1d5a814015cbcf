namespace VELSATO.Network
{
    public enum PrinterErrors
    {
        /// <summary>
        /// None is 0, so an unset error field reads as no error.
        /// </summary>
        None,               // No errors
        UnknownCard,        // Card not recogniced
        UnknownPrinterState,// Printer state not recogniced
        ExtendNotPossible,  // Card extending not possible
        SystemError         // A Serious error detected
    }
}
