/*
 * Defines the common shape of a communication port: settings (port name, timeout, minimum read
 * size, asynchronous mode, parent), an error-code enum, a DataReceived event and virtual open,
 * close, send and receive methods. The base versions open nothing and return PORT_NOT_FOUND.
 * Derived classes override these methods. They report incoming data through DoDataReceived, which
 * raises the event, and write diagnostics through DoLogging, which aligns the text before the
 * first colon and writes to the optional Logger and to Trace. The protected counters
 * _mBytesToReceive and _mBytesReceivedUntilNow track a pending reception, and StopReceiving clears
 * them.
 */
#region Infos
#endregion

#region USINGS
using System;
using System.Diagnostics;

using VELSATO.Interface;
#endregion

namespace VELSATO.Interface
{
    /// <summary>
    /// This class is the base class of all interface communication classes.
    /// It is a baic class to support communication via serial com-ports, usb, power-line, ...
    /// </summary>
    public class BasicInterface : IDisposable
    {
        #region Constants
        /// <summary>
        /// Column at which DoLogging places the first colon of a log line; shorter text before that
        /// colon is padded with spaces.
        /// </summary>
        const int SPACE_WIDTH_LOGGIN = 21;
        #endregion

        #region Fields
        public Logger Logger
        {
            get { return (_ThisLogger);  }
            set { _ThisLogger = value;   }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Variables to manage asynchronous reception or packages
        /// </summary>
        protected bool      mTimeout;
        /// <summary>
        /// Bytes still expected by the pending receive; any value above zero marks a receive in
        /// progress, and NetworkInterface refuses new sends until it is back to zero.
        /// </summary>
        protected Int32     _mBytesToReceive;
        protected Int32     _mBytesReceivedUntilNow;
        protected Logger    _ThisLogger;
        protected Int32     _comTimeout = 1000;
        protected bool      _comAsyncron = true;
        protected String    _portName    = "COM1";
        protected Int32     _comMinDataToRead;
        /// <summary>
        /// Created by the constructor and set to null by Dispose(true); FlushBuffer relies on it
        /// being present.
        /// </summary>
        protected DataRingBuffer RingBuffer;
        private Object _Parent;
        #endregion

        #region PUBLIC EVENTS
        /// <summary>
        /// Event to signalise the reveiving of data
        /// </summary>
        private DataReceivedEventHandler DataReceivedEvent;
        /// <summary>
        /// Explicit accessors over the private delegate let DoDataReceived invoke the handlers
        /// directly; adding the same handler twice makes it run twice.
        /// </summary>
        public event DataReceivedEventHandler DataReceived
        {
            add    { DataReceivedEvent += value; }
            remove { DataReceivedEvent -= value; }
        }

        /// <summary>
        /// Codes are zero or negative so methods can return them in an Int32; callers compare the
        /// result against these values after casting.
        /// </summary>
        public enum IntfErrors
        {
            NO_ERROR = 0,
            PORT_NOT_FOUND = -1,
            CAN_NOT_OPEN = -2,
            NOT_OPEN = -3,
            TIMEOUT = -4,
            WRITE_ERROR = -5,
            READ_ERROR = -6,
            DRIVER_NOT_FOUND = -7
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// This property could be used to check if the port is open.
        /// </summary>
        public bool IsOpen
        {
            get { return (GetComOpen());  }
        }

        /// <summary>
        /// This property is the timeout for receiving data in ms
        /// </summary>
        public Int32 Timeout
        {
            get { return (_comTimeout);  }
            set { _comTimeout = value;   }
        }

        public Int32 MinDataToRead
        {
            get { return (_comMinDataToRead);  }
            set { _comMinDataToRead = value;   }
        }

        public Boolean Asyncron
        {
            get { return (_comAsyncron);  }
            set {       _comAsyncron = value;   }
        }
        /// <summary>
        /// This property is the name of the port which is used
        /// </summary>
        public string Port 
        { 
            get { return (_portName); } 
            set { _portName = value; }
        }

        public object Parent
        {
            get { return (_Parent); }
            set { _Parent = value; }
        }
 
        #endregion

        #region CONTRUCTOR, DESTRUCTOR, DISPOSER

        /// <summary>
        /// Default contructor
        /// </summary>
        public BasicInterface()
        {
            // Field initializers run before this body, so the port name ends up empty rather than
            // COM1 unless a derived constructor sets it.
            _portName = "";
            _Parent = null;
            RingBuffer = new DataRingBuffer();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BasicInterface()
        {
            // The finalizer path passes false, so managed members such as the ring buffer are left
            // alone.
            Dispose(false);
        }

        /// <summary>
        /// Disposer of the interface object
        /// </summary>
        void IDisposable.Dispose()
        {
            // Dispose is implemented explicitly, so it is reachable only through an IDisposable
            // reference such as a using statement; SuppressFinalize then skips the finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides must call this base version; with fDisposing false nothing is released here.
        /// </summary>
        protected virtual void Dispose(bool fDisposing)
        {
            if (fDisposing == true)
            {
                RingBuffer = null;
            }
        }
        #endregion

        #region PROTECTED METHODES
        protected virtual void DoLogging(String LogString)
        {
            if (_ThisLogger != null)
            {
                // The loop pads the text before the first colon to SPACE_WIDTH_LOGGIN characters.
                // For BasicCommunication::DoDataReceived the colon starts at 18, one space is
                // inserted before it on each pass, and the loop ends when the colon sits at 21.
                // Text whose first colon is already at 21 or later is left unchanged.
                int posColon = 0;
                do
                {
                    posColon = LogString.IndexOf(":");
                    if (posColon < 0) break;
                    if (posColon < SPACE_WIDTH_LOGGIN)
                    {
                        LogString = LogString.Insert(posColon, " ");
                    }
                }
                while (posColon < SPACE_WIDTH_LOGGIN);
                _ThisLogger.LogToFile_Date(LogString);
            }
            // Trace receives the line whether or not a Logger is set, but it is padded only when a
            // Logger exists.
            System.Diagnostics.Trace.WriteLine(LogString);
        }

        /// <summary>
        /// Single point where derived classes report a reception: a timeout is logged first, then
        /// DataReceived is raised on the calling thread with the counts and buffer as given.
        /// </summary>
        protected virtual void DoDataReceived(Int32 BytesToReceive, Int32 BytesReceived, byte[] bData, Boolean TimeoutOccured)
        {
            if (TimeoutOccured == true)
            {
                DoLogging("BasicCommunication::DoDataReceived: Timeout Occured!");
            }

            // Do the event
            if (DataReceivedEvent != null)
            {
                DataReceivedEvent(this, new DataReceivedEventArgs(BytesToReceive, BytesReceived, bData, TimeoutOccured));
            }
        }

        /// <summary>
        /// Shorthand for a reception without a timeout; it goes through the virtual overload, so
        /// overrides of that overload apply here too.
        /// </summary>
        protected void DoDataReceived(Int32 BytesToReceive, Int32 BytesReceived, byte[] bData)
        {
            DoDataReceived(BytesToReceive, BytesReceived, bData, false);
        }

        #endregion

        #region PUBLIC METHODES
        /// <summary>
        /// The base version opens nothing: it resets the reception state, logs a failure and
        /// returns PORT_NOT_FOUND.
        /// </summary>
        public virtual int OpenPort()
        {
            mTimeout = false;
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
            DoLogging("COM-Port open failed!");
            return ((Int32)IntfErrors.PORT_NOT_FOUND);
        }

        public virtual void ClosePort()
        {
        }

        public virtual Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv, Int32 iTimeout)
        {
            return ((Int32)(IntfErrors.PORT_NOT_FOUND));
        }

        public virtual Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv)
        {
            return ((Int32)(IntfErrors.PORT_NOT_FOUND));
        }

        public virtual int Receive(Int32 iBytesToRecv, Int32 iTimeout = (0))
        {
            return ((Int32)(IntfErrors.PORT_NOT_FOUND));
        }

        public virtual Int32 SendString(string strData)
        {
            // The buffer is sized by character count and handed to the virtual Send, so a derived
            // class's Send does the transmission; a null string throws at Length.
            Byte[] bSendBuffer = new Byte[strData.Length];
            StringUtils.StringToByteArray(strData, ref bSendBuffer);
            Int32 status = Send(bSendBuffer, strData.Length);

            bSendBuffer = null;

            return (status);
        }

        public virtual Int32 Send(Byte[] bDataToSend, Int32 iBytesToSend)
        {
            return ((Int32)(IntfErrors.PORT_NOT_FOUND));
        }

        protected virtual bool GetComOpen()
        {
            return (false);
        }

        public virtual void FlushBuffer()
        {
            // Valid only before Dispose(true), which sets RingBuffer to null.
            RingBuffer.FlushBuffer();
        }

        public static string[] GetPrintersOnInterface()
        {
            string[] usbPrinter = null;
            return (usbPrinter);
        }

        /// <summary>
        /// This function stops the reception of the running SendWithReceive command.
        /// </summary>
        public void  StopReceiving()
        {
            // Zeroing the expected count lifts the guard that makes NetworkInterface return
            // CAN_NOT_OPEN; in synchronous mode ReceiveCallback then ignores further datagrams.
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
        }
        #endregion
    }
}
