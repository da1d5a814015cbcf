using System;

namespace VELSATO.Printer
{
    /// <summary>
    /// Error text is passed as a plain string rather than an EventArgs type.
    /// </summary>
    public delegate void ErrorMessageEventHandler(object sender, string e); // CARD PRINTER ERROR MESSAGE EVENT HANDLER
    public delegate void FatalErrorMessageEventHandler(object sender, string e); // CARD PRINTER ERROR MESSAGE EVENT HANDLER
    /// <summary>
    /// The argument type InfomationEventArg is used with this spelling and must match its
    /// declaration.
    /// </summary>
    public delegate void InformationEventHndler(object sender, InfomationEventArg e); // CARD PRINTER INFORMATION EVENT HANDLER
    public delegate void PrinterMessageEventHandler(System.Object sender, PrinterMessageEventArgs e);
}
