/*
 * Handler signatures for information, printer-message and plain-string error events.
 */
namespace VELSATO.Printer
{
    public delegate void InformationEventHndler(object sender, InfomationEventArg e);
    public delegate void PrinterMessageEventHandler(object sender, PrinterMessageEventArgs e);
    public delegate void ErrorMessageEventHandler(object sender, string e);

}
