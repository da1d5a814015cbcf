/*
 * Keeps one printer comm object chosen by type and forwards printer calls to it. Setting Type
 * reuses the current object if it already has the matching class. Otherwise it builds a new one,
 * moves the message subscription and the interface over, and opens it at once for MARS. Setting
 * ComPort creates the object from the stored type if needed, and Open reports NoPrinter when there
 * is none. The other forwarding methods use the printer without a null check, so Type or ComPort
 * must be set first.
 */
using System;
using VELSATO.Interface;

namespace VELSATO.Printer
{
    /// <summary>
    /// Holds the printer of a terminal: Type creates the matching comm class (and opens a MARS
    /// printer, which has no port), ComPort hands it its interface, MsgEvent passes on the printer's messages, and the printer calls of the state
    /// handlers go through here.
    /// </summary>
    public class PrinterDispatcher
    {
        /// <summary>
        /// EasyPrinterUsb has no case of its own and gets the EasyPrinter comm class, like any
        /// other unlisted value.
        /// </summary>
        public enum PrinterType
        {
            MARS,
            SMART,
            EasyPrinter,
            CXone,
            EasyPrinterUsb
        }

        /// <summary>
        /// These codes are results of Open only. Close and the forwarding calls return the
        /// printer's own int codes.
        /// </summary>
        public enum Errors
        {
            None = 0,
            NoPrinter = -1,
            OpenFailed = -2
        }

        private PrinterType _Type;
        private BasicPrinter _Printer;

        public event PrinterMessageEventHandler MsgEvent;

        public BasicPrinter Printer { get { return _Printer; } }

        public PrinterType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                BasicPrinter p;
                switch (value)
                {
                    case PrinterType.MARS: p = _Printer as MarsComm ?? new MarsComm(); break;
                    case PrinterType.SMART: p = _Printer as SmartComm ?? new SmartComm(); break;
                    case PrinterType.CXone: p = _Printer as CXoneComm ?? new CXoneComm(); break;
                    // The default covers both EasyPrinter and EasyPrinterUsb with one class, so
                    // switching between them keeps the existing object.
                    default: p = _Printer as EasyPrinterComm ?? new EasyPrinterComm(); break;
                }
                // p equals _Printer only when the current object already has that class. In that
                // case nothing is rewired and a MARS printer is not opened again.
                if (p != _Printer)
                {
                    if (_Printer != null)
                        _Printer.MessageEvent -= Printer_MessageEvent;
                    // The interface is moved over before the swap, so changing the type keeps the
                    // link already assigned.
                    if (_Printer != null && _Printer.ComPort != null)
                        p.ComPort = _Printer.ComPort;
                    _Printer = p;
                    _Printer.MessageEvent += Printer_MessageEvent;
                    // The MARS driver opens its device by type, with no port to hand over: the
                    // printer is opened with its type, so its handle (ComString) is there for the
                    // chip reader before the card cycle starts.
                    if (value == PrinterType.MARS)
                        _Printer.Open();
                }
            }
        }

        public BasicInterface ComPort
        {
            get { return _Printer == null ? null : _Printer.ComPort; }
            set
            {
                // Rebuilds through the setter from the stored type, whose default is MARS as the
                // first enum value. So setting ComPort before any Type creates and opens a MARS
                // printer.
                if (_Printer == null)
                    Type = _Type;
                _Printer.ComPort = value;
            }
        }

        private void Printer_MessageEvent(object sender, PrinterMessageEventArgs e)
        {
            // A local copy is used so that a handler removed between the check and the call cannot
            // cause a null reference.
            PrinterMessageEventHandler h = MsgEvent;
            if (h != null)
                h(sender, e);
        }

        public Errors Open()
        {
            if (_Printer == null)
                return Errors.NoPrinter;
            // Any code other than NO_ERROR collapses to OpenFailed, and the detailed code is lost.
            return _Printer.Open() == (int)BasicPrinter.PrinterError.NO_ERROR ? Errors.None : Errors.OpenFailed;
        }

        public int Close()
        {
            // Without a printer, Close reports NOT_OPENED.
            return _Printer == null ? (int)BasicPrinter.PrinterError.NOT_OPENED : _Printer.Close();
        }

        public int GetFirmware()
        {
            // The version string is discarded and only the result code reaches the caller, as in
            // the parameterless PrinterState and in ReadDirectionDetection.
            string version = "";
            return _Printer.GetFirmware(ref version);
        }

        public int PrinterState()
        {
            byte state = 0;
            return _Printer.PrinterState(ref state);
        }

        public int PrinterState(ref byte State)
        {
            return _Printer.PrinterState(ref State);
        }

        public int ReadDirectionDetection()
        {
            string data = "";
            return _Printer.ReadDirectionDetection(ref data);
        }

        public int ResetDirectionDetection() { return _Printer.ResetDirectionDetection(); }
        public int PrinterReset1() { return _Printer.PrinterReset1(); }
        public int PrinterReset3() { return _Printer.PrinterReset3(); }
        public int ExitCard() { return _Printer.ExitCard(); }
        public int AbortFeed() { return _Printer.AbortFeed(); }
        public int FeedCardFromFrontSlot() { return _Printer.FeedCardFromFrontSlot(); }
        public int FeedCardFromHopper() { return _Printer.FeedCardFromHopper(); }
        public int PrintCard() { return _Printer.PrintCard(); }
        public int MoveCardForward(int iSteps) { return _Printer.MoveCardForward(iSteps); }
        public int MoveCardBackward(int iSteps) { return _Printer.MoveCardBackward(iSteps); }
        public int SetPrintEnergy(int iValue) { return _Printer.SetPrintEnergy(iValue); }

        /// <summary>
        /// bData is passed by ref, so the caller sees any array the printer assigns to it.
        /// </summary>
        public int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false)
        {
            return _Printer.SendPrinterData(ref bData, iLen, StartToPrint);
        }

        public int SendPrinterData(ref byte[] bData, int iLen, int iRecLen, bool StartToPrint = false)
        {
            return _Printer.SendPrinterData(ref bData, iLen, iRecLen, StartToPrint);
        }
    }
}
