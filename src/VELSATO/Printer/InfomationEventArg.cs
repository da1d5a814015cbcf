using System;
using VELSATO.Printer;

namespace VELSATO.Printer
{
    /// <summary>
    /// Ereignisdaten für Informationsmeldungen des Druckers (Meldung, Druckfunktion und WindowState).
    /// </summary>
    public class InfomationEventArg : EventArgs
    {
        private PrinterFunc _prnfnc;

        private string _msg;
        public string Msg { get { return _msg; } }

        /// <summary>
        /// Snd new instance with description of print function
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="PFunc"></param>
        public InfomationEventArg(string Message, PrinterFunc PFunc)
        {
            _msg = Message;
            _prnfnc = PFunc;

            // -1 means no window state was given. DoInfo passes the same default, so both paths
            // report it the same way.
            this._WindowState = -1; 
        }

        public PrinterFunc Prnfnc
        {
            get { return _prnfnc; }
        }

		
        private int _WindowState;
        public int WindowState
        {
            get { return this._WindowState; }
            set { this._WindowState = value; }
        }
		
		
        /// <summary>
        /// Use this overload when the receiver should switch to a given window state together with
        /// the message.
        /// </summary>
        public InfomationEventArg(string Message, PrinterFunc PFunc, int NewWindowState)
        {
            _msg = Message;
            _prnfnc = PFunc;
            this._WindowState = NewWindowState;
        }

    }
}
