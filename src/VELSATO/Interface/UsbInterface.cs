/*
 * Drives a USB printer through native calls into VELSATOUsbIntf.dll behind the BasicInterface port
 * contract. OpenPort turns the port name, minus its "USB:" prefix, into a native handle that all
 * sends, reads and closes use. SendWithReceive returns right after sending and arms a one-shot 2
 * ms timer; its handler does the blocking read on a timer thread, buffers it in the inherited
 * RingBuffer and raises DoDataReceived, while Receive does the same read on the caller's thread.
 * _WaitBusy is raised when the timer is armed and cleared when a read ends, and ClosePort waits on
 * it before releasing the handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace VELSATO.Interface
{
    /// <summary>
    /// Interface für USB-(Thermo-)Drucker über das VELSATOUsbIntf.dll Objekt,
    /// abgeleitet von BasicInterface
    /// </summary>
    public class UsbInterface : BasicInterface
    {
        private const int USB_ERROR_OPEN_FAILED          = -1000;
        private const int USB_ERROR_WRITE_FAILED         = -1001;
        private const int USB_ERROR_READ_FAILED          = -1002;
        private const int USB_ERROR_READ_TIMEOUT         = -1003;

        private const int INVALID_HANDLE = -1;
        private const int USB_MAX_READ_SIZE = 4096;
        private bool _IsOpen = false;
        /// <summary>
        /// Native handle from Open; ClosePort calls the native Close only for a non-zero handle.
        /// </summary>
        private IntPtr _hPrinter = IntPtr.Zero;

        // wait-Timer für receive
        private bool _WaitBusy = false;
        /// <summary>
        /// _WaitBusy above is set when this timer is armed and cleared in UsbReceiveData's finally
        /// block; ClosePort polls it before closing.
        /// </summary>
        private System.Timers.Timer _DataReceivedEventTimer;

        // USB Import functions
        [DllImport("VELSATOUsbIntf.dll",EntryPoint="Open",CharSet = CharSet.Auto)]
        static extern IntPtr Open(string szSerialNumber);

        [DllImport("VELSATOUsbIntf.dll", EntryPoint = "Close")]
        static extern int Close(IntPtr PrinterHandle);

        /// <summary>
        /// Fills the builder with ';'-separated serials; the callers treat a positive return as
        /// printers found.
        /// </summary>
        [DllImport("VELSATOUsbIntf.dll", EntryPoint = "GetPrintersBySerial", CharSet = CharSet.Auto)]
        static extern Int32 GetPrintersBySerial(System.Text.StringBuilder lpszPrinters, Int32 dwPrintersBufferSize);

        [DllImport("VELSATOUsbIntf.dll", EntryPoint = "SendData")]
        private static extern int SendData( IntPtr PrinterHandle, byte[] Buffer, int BufferLength);

        /// <summary>
        /// Callers pass a minimum byte count and a timeout in milliseconds, treat a 0 return as
        /// success and take the number of bytes read from BytesRead.
        /// </summary>
        [DllImport("VELSATOUsbIntf.dll", EntryPoint = "ReadData")]
        private static extern int ReadData(IntPtr PrinterHandle, byte[] Buffer ,int BufferLength ,int BytesToRead ,ref int BytesRead ,int Timeout);
        
        #region Funktionen
        // -----------
        // Konstruktoren
        // -----------
        public UsbInterface()
        {
            InitializeData();
        }

        public UsbInterface(object MyParent)
        {
            InitializeData();
            Parent = MyParent;
        }
 
        ~UsbInterface()
        {
            // The finalizer also runs ClosePort, which can wait on _WaitBusy on the finalizer
            // thread.
            Dispose(false);
        }

        private void InitializeData()
        {
            _IsOpen = false;
            _portName = "";
            _hPrinter = System.IntPtr.Zero;

            // The timer is created disabled and its handler is wired once here;
            // StartReceiveDataTimer only re-arms it.
            _DataReceivedEventTimer = new System.Timers.Timer();
            _DataReceivedEventTimer.Elapsed += _DataReceivedEventTimer_Elapsed;
            _DataReceivedEventTimer.Enabled = false;
        }

        // Methode zum verwerfen der Basisklasse
        protected override void Dispose(bool fDisposing)
        {
            // The base class is disposed first, then the handle is released; ClosePort blocks
            // while a timer-started read is still running.
            base.Dispose(fDisposing);
            ClosePort();
        }
        #endregion

        #region Port-Functions
        // -----------
        // COM-Port Handling
        // -----------
        public override int OpenPort()
        {
            int iRetVal = 0;
            try
            {
                // An empty name gives -1 without calling the native Open.
                if (_portName == "")
                {
                    DoLogging("Port not found! (" + _portName + ")");
                    iRetVal = -1;
                }
             
                if (iRetVal == 0)
                {
                    // Replace is case-sensitive and removes every "USB:" in the name, so
                    // "USB:A1B2" opens serial "A1B2".
                    _hPrinter = Open(_portName.Replace("USB:","")); // usb:xxxxxx -> xxxxxx
                    // Port is OPEN
                    if (_hPrinter != new IntPtr(INVALID_HANDLE))
                    {
                        // Only a handle other than INVALID_HANDLE counts as open; the receive
                        // counters are reset so no earlier request carries over.
                        _IsOpen = true;

                        _mBytesToReceive = 0;
                        _mBytesReceivedUntilNow = 0;
                        DoLogging("Port opend! (" + _portName + ")");
                    }
                    else
                    {
                        iRetVal = -1;
                        _IsOpen = false;
                    }
                }
            }
            catch
            {
                // Any exception above releases the handle and yields -2, distinct from the -1 for
                // an empty name or a failed Open.
                Close(_hPrinter);
                _hPrinter = IntPtr.Zero;
                iRetVal = -2;
            }
            return iRetVal;
        }

        public override void ClosePort()
        {
            // Waits in 250 ms steps until a timer-started read clears _WaitBusy; that read is
            // called with a 5000 ms timeout.
            while (_WaitBusy)
            {
                System.Threading.Thread.Sleep(250);
            }
            // _IsOpen is cleared before the handle is released, so a timer tick arriving now
            // returns without reading.
            _IsOpen = false;

            if (_hPrinter != IntPtr.Zero)
            {
                Close(_hPrinter);
                _hPrinter = IntPtr.Zero;
            }
        }
        #endregion

        #region SendReceive
        public override int SendWithReceive(byte[] bDataToSend, 
                                            int iBytesToSend, 
                                            int iBytesToRecv)
        {
            int iRetVal = -1;

            if (_IsOpen)
            {
                // The expected count is stored for UsbReceiveData, which runs later on the timer
                // thread; -1 asks for a reply ending in 0x0D instead.
                _mBytesToReceive = iBytesToRecv;
                _mBytesReceivedUntilNow = 0;
                mTimeout = false;

                byte[] bSendBuffer = new byte[iBytesToSend];
                // Copies only the first iBytesToSend bytes; this is outside the try, so a source
                // shorter than the count throws to the caller.
                Buffer.BlockCopy(bDataToSend, 0, bSendBuffer, 0, iBytesToSend);

                try
                {
                    iRetVal = SendDataPacket(ref bSendBuffer, iBytesToSend);
                    // The timer is armed whatever SendDataPacket returned; the reply reaches the
                    // caller through DoDataReceived, not through this method's result.
                    StartReceiveDataTimer(2);
                }
                catch
                {
                    iRetVal = -1;
                }
                finally
                {
                    // garbage collection
                    bSendBuffer = null;
                    System.GC.Collect();
                }
            }
            return iRetVal;
        }

        public override int SendWithReceive(byte[] bDataToSend, 
                                            int iBytesToSend, 
                                            int iBytesToRecv, 
                                            int iTimeout)
        {
            int iRetVal = -1;

            iRetVal = SendWithReceive(bDataToSend, iBytesToSend, iBytesToRecv);
            return iRetVal;
        }

        public override int Send(byte[] bDataToSend, 
                                 int iBytesToSend)
        {
            int iRetVal = -1;

            byte[] bSendBuffer = null;
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
            if (_IsOpen)
            {
                bSendBuffer = new byte[iBytesToSend];
                Buffer.BlockCopy(bDataToSend, 0, bSendBuffer, 0, iBytesToSend);
 
                try
                {
                    iRetVal = SendDataPacket(ref bSendBuffer, iBytesToSend);
                    // With _mBytesToReceive at 0, UsbReceiveData breaks out of its loop before any
                    // native read and only clears _WaitBusy.
                    UsbReceiveData(false);
                }
                catch (Exception e)
                {
                    DoLogging("SEND ended with an exception!");
                    DoLogging("ExceptionMsg: " + e.Message);
                    iRetVal = -1;
                }
                finally
                {
                    // garbage collection
                    bSendBuffer = null;
                    System.GC.Collect();
                }

                if (iRetVal == iBytesToSend)
                {
                    iRetVal = 0;
                }
            }
            // SendDataPacket gives 0 on success, so callers get 0, -5 after a failed send, or -1
            // when the port is closed or an exception escaped.
            return iRetVal;
        }

        // Funktion zum senden
        private int SendDataPacket(ref byte[] SendBuffer, 
                                   int iBytesToSend)
        {
            int iRetVal = 0;
            try
            {
                // Any non-zero native result, or an exception, becomes -5 and is logged.
                iRetVal = SendData(_hPrinter, SendBuffer, iBytesToSend);
                if (iRetVal != 0)
                {
                    iRetVal = -5;
                    DoLogging("Fehler beim senden: " + iRetVal.ToString());
                }
            }
            catch (Exception e)
            {
                iRetVal = -5;
                DoLogging("SEND ended with an exception!");
                DoLogging("ExceptionMsg: " + e.Message);
            }
            return iRetVal;
        }

        private int SendDataPacketParts(ref byte[] SendBuffer, 
                                        int iBytesToSend)
        {
            int iRetVal = 0;
            int iBytesRest = iBytesToSend;
            int iOffset = 0;
            // Sends in chunks of at most 250 bytes: 600 bytes go out as 250, 250 and 100 from
            // offsets 0, 250 and 500, with a 1 ms pause between chunks.
            byte[] bBuffer = new byte[250]; // USB can only send 250 bytes at a time

            while (true)
            {
                // send packets with max 250 Bytes
                if (iBytesRest < 250)
                {
                    try
                    {
                        Buffer.BlockCopy(SendBuffer, iOffset, bBuffer, 0, iBytesRest);
                        iRetVal = SendData(_hPrinter, bBuffer, iBytesRest);
                        if (iRetVal != 0)
                        {
                            iRetVal = -5;
                            DoLogging("Fehler beim senden: " + iRetVal.ToString());
                        }

                    }
                    catch (Exception e)
                    {
                        iRetVal = -5;
                        DoLogging("SEND ended with an exception!");
                        DoLogging("ExceptionMsg: " + e.Message);
                    }
                }
                else
                {
                    try
                    {
                        Buffer.BlockCopy(SendBuffer, iOffset, bBuffer, 0, 250);
                        iRetVal = SendData(_hPrinter, bBuffer, 250);
                        if (iRetVal != 0)
                        {
                            iRetVal = -5;
                            DoLogging("Fehler beim senden: " + iRetVal.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        iRetVal = -5;
                        DoLogging("SEND ended with an exception!");
                        DoLogging("ExceptionMsg: " + e.Message);
                    }
                 }

                iOffset += 250;
                iBytesRest -= 250;
                // A short final chunk drives iBytesRest negative (100 - 250 = -150), which ends
                // the loop; iRetVal then holds the last chunk's result.
                if (iBytesRest <= 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1);
            }
            bBuffer = null;
            return iRetVal;
        }
        #endregion SendReceive

        #region Timer
        // -------
        // WaitTimer und periodische Funktion
        // -------

        private void StartReceiveDataTimer(int Intervall = 2)
        {
            // _WaitBusy is raised before the timer is enabled, so a ClosePort that comes before
            // the tick already waits; AutoReset false makes the timer fire once.
            _WaitBusy = true;
            _DataReceivedEventTimer.AutoReset = false;
            _DataReceivedEventTimer.Interval = Intervall;
            _DataReceivedEventTimer.Enabled = true;
        }

        private void StopReceiveDataTimer()
        {
            _DataReceivedEventTimer.Enabled = false;
        }

        private void _DataReceivedEventTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread; if the port was closed meanwhile it returns without reading.
            StopReceiveDataTimer();
            if (!GetComOpen())
                return;
            UsbReceiveData();
        }
        #endregion Timer

        #region ReceivePart
        // -------
        // helper Funktionen
        // -------
        protected override bool GetComOpen()
        {
            return _IsOpen;
        }

        //real receive function

        private int UsbReceiveData(bool bfSendEvent = true)
        {
            // Stays 0 while the reads succeed; a non-zero code from ReadData or RingBuffer.AddData
            // ends the loop and is returned.
            int iRetVal = 0;
            int bytesRead = -1;
            int value = 0;
            bool bfDataComplete = false;
            byte[] ReceiveBuffer;
            byte[] ReceivedData;
            int iBytesFromBuffer = 0;

            try
            {
                ReceiveBuffer = new byte[USB_MAX_READ_SIZE];
                ReceivedData = new byte[USB_MAX_READ_SIZE];

                while ((iRetVal == 0) && (!bfDataComplete))
                {
                    // Separator mode: each pass reads at least one byte with a 5000 ms timeout and
                    // buffers it. With events on, the first data up to 0x0D is handed out; with
                    // events off, only a non-zero result ends this branch.
                    if (_mBytesToReceive == -1)
                    {
                        iRetVal = ReadData(_hPrinter, ReceiveBuffer, USB_MAX_READ_SIZE, 1, ref bytesRead, 5000);
                        if (iRetVal == 0)
                            iRetVal = RingBuffer.AddData(ReceiveBuffer, bytesRead);

                        if (bfSendEvent)
                        {
                            iBytesFromBuffer = RingBuffer.ReadDataUntilSeperator(ref ReceivedData, 0x0D);
                            if (iBytesFromBuffer > 0)
                            {
                                DoDataReceived(-1, iBytesFromBuffer, ReceivedData);
                                bfDataComplete = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Fixed-count mode: native reads repeat, each asking for the full count,
                        // until the ring buffer holds it; a request for 10 bytes that first gets 6
                        // leads to a second read.
                        if (RingBuffer.DataCount < _mBytesToReceive)
                        {
                            iRetVal = ReadData(_hPrinter, ReceiveBuffer, USB_MAX_READ_SIZE, _mBytesToReceive, ref bytesRead, 5000);
                            if (iRetVal == 0)
                                iRetVal = RingBuffer.AddData(ReceiveBuffer, bytesRead);
                        }

                        // A count of 0, as set by Send, leaves here without any read.
                        if (_mBytesToReceive <= 0)
                        {
                            break;
                        }
                        else
                        {
                            if (RingBuffer.DataCount >= _mBytesToReceive)
                            {
                                // Without events the bytes stay in the ring buffer for a later
                                // read.
                                if (bfSendEvent == false)
                                    break;
                                iBytesFromBuffer = RingBuffer.ReadData(ref ReceivedData, _mBytesToReceive);

                                // A 0 return from RingBuffer.ReadData counts as success. The count
                                // is cleared before DoDataReceived, so a handler that starts a new
                                // request keeps its own count.
                                if (iBytesFromBuffer == 0)
                                {
                                    value = _mBytesToReceive;
                                    _mBytesToReceive = 0;

                                    DoDataReceived(value, value, ReceivedData);
                                    bfDataComplete = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                ReceiveBuffer = null;
                ReceivedData = null;
                // garbage collection
                System.GC.Collect();
                // Cleared on every exit, exceptions included, which is what releases a waiting
                // ClosePort.
                _WaitBusy = false;
            }
            return iRetVal;
        }
        #endregion ReceivePart

        #region GetUsbPrinters
        /// <summary>
        /// Funktion zum auslesen der USB-Drucker 
        /// Benötigt das VELSATOUsbIntf.dll Objekt
        /// zum bestimmen der vorhandenen USB-(Thermo-)Drucker
        /// </summary>
        /// <returns>Liste mit USB-Druckern (List des Typen String)
        /// Prefix:USB:</returns>
        public static List<string> GetUsbPrinters()
        {
            // Returns an empty list when the native call reports no printers.
            List<String> printers = new List<string>();
            printers.Clear();

            System.Text.StringBuilder strbld = new System.Text.StringBuilder(1024);
            // The native side gets room for 1024 characters; a result of "A1;B2" becomes "USB:A1"
            // and "USB:B2".
            int value = GetPrintersBySerial(strbld, 1024);

            if (value > 0)
            {
                string strPrinters = strbld.ToString();

                // Split keeps empty parts, so an empty segment becomes a bare "USB:" entry.
                string[] split = strPrinters.Split(new Char[] { ';' });
                foreach (string s in split)
                {
                    printers.Add("USB:" + s);
                }
            }
            return printers;
        }

        /// <summary>
        /// Funktion zum auslesen der USB-Drucker
        /// Benötigt das VELSATOUsbIntf.dll Objekt
        /// zum bestimmen der vorhandenen USB-(Thermo-)Drucker (in Array)
        /// </summary>
        /// <returns>Druckerarray mit USB-Druckern
        /// Prefix:USB:</returns>
        public static string[] GetUsbPrintersArray()
        {
            // Unlike GetUsbPrinters, this returns null when no printers are reported.
            string[] printers = null;
            System.Text.StringBuilder strbld = new System.Text.StringBuilder(1024);
            while (strbld.Length < 1024)
            {
                strbld.Append(" ");
            }
            int value = GetPrintersBySerial(strbld, 1024);

            if (value > 0)
            {
                string strPrinters = strbld.ToString();
                
                printers = strPrinters.Split(new Char[] { ';' });
                for (int i = 0; i < printers.Length; i ++ )
                {
                    printers[i] = "USB:" + printers[i];
                }
            }
            return printers;
        }
        #endregion GetUsbPrinters

        #region Receive
        // Receive-Vorgang
        public override int Receive(int iBytesToRecv, int iTimeout = 0)
        {
            int iRetVal = -1;
            if (_IsOpen)
            {
                // Same setup as SendWithReceive, but the read runs synchronously on the caller's
                // thread with events on; the result is UsbReceiveData's code, or -1 when the port
                // is closed.
                _mBytesToReceive = iBytesToRecv;
                _mBytesReceivedUntilNow = 0;

                mTimeout = false;

                iRetVal = UsbReceiveData();
            }
            return iRetVal;
        }

        public override void FlushBuffer()
        {
            int bytesRead = -1;
            byte[] ReceivedData;

            // Reads whatever arrives within 5 ms and discards it, then the base class clears its
            // own buffer.
            ReceivedData = new byte[USB_MAX_READ_SIZE];

            // force the USB driver to read for 5 milliseconds, data will be lost!
            ReadData(_hPrinter, ReceivedData, USB_MAX_READ_SIZE, 1, ref bytesRead, 5);

            ReceivedData = null;
            base.FlushBuffer();
        }
        #endregion Receive
    }
}
