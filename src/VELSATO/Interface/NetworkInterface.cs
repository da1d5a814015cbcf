/*
 * Carries data over a connected UDP or TCP socket to the IP address held in Port and the port
 * number in UdpPort. Port, UdpPort, ProtType and Asyncron must be set before OpenPort, which
 * builds and connects the socket. Outgoing data is copied and sent in slices of at most 200 bytes.
 * In asynchronous mode OpenPort starts a receive loop that reports every datagram through
 * DataReceived; in synchronous mode each SendWithReceive posts one receive and arms a timer.
 * ReceiveCallback and TimeoutCallbackFunc share the expected-byte count, the timer and the timeout
 * flag, and take a one-slot semaphore so they do not interleave.
 */
#region Infos
#endregion

#region USINGS
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
#endregion

namespace VELSATO.Interface
{
    public class NetworkInterface : BasicInterface
    {
        #region Constants
        /// <summary>
        /// Remote port number read by OpenPort; a change takes effect only at the next OpenPort.
        /// </summary>
        protected Int32 _UdpPort = 50020;
        #endregion

        #region VARIABLES
        /// <summary>
        /// Created by OpenPort and closed by ClosePort or by the timeout callback; every send and
        /// receive goes through it.
        /// </summary>
        private Socket          _uc           = null;  // The Socket
        private SocketError     _se;
        private IPEndPoint      _ep;
        /// <summary>
        /// Set only after the socket is connected and, in asynchronous mode, the first receive is
        /// posted; ReceiveCallback drops results while it is false.
        /// </summary>
        private bool _IsOpen;
        /// <summary>
        /// OpenPort handles only Tcp and Udp; any other value leaves _uc as it was.
        /// </summary>
        private ProtocolType   _ProtType  = ProtocolType.Udp;

        /// <summary>
        /// One timer per SendWithReceive. Whichever comes first of ReceiveCallback,
        /// TimeoutCallbackFunc or the send exception path disposes it and sets it to null.
        /// </summary>
        protected         System.Threading.Timer    timerTimeout;
        /// <summary>
        /// One-slot semaphore used as a lock between ReceiveCallback and TimeoutCallbackFunc, which
        /// can run concurrently.
        /// </summary>
        private System.Threading.Semaphore _seTimer;
        /// <summary>
        /// Set by the timeout callback and cleared only when a synchronous SendWithReceive starts;
        /// while it is true, ReceiveCallback returns without reporting.
        /// </summary>
        protected         bool        _TimeoutOccuredFlag;

        #endregion

        #region PROPERTIES
        public Int32 UdpPort
        {
            get { return (_UdpPort); }
            set { _UdpPort = value; }
        }

        public ProtocolType ProtType
        {
            get { return (_ProtType); }
            set { _ProtType = value; }
        }

        #endregion

        #region CONTRUCTOR, DESTRUCTOR, DISPOSER

        public NetworkInterface()
        {
            InitializeData();
        }

        public NetworkInterface(object MyParent)
        {
            InitializeData();
            Parent = MyParent;
        }
        private void InitializeData()
        {
            _IsOpen = false;
            // Replaces the empty name set by the base constructor; OpenPort parses this text as an
            // IP address, so a host name fails there.
            _portName = "192.168.0.1";
            _seTimer = new Semaphore(1, 1);
            _TimeoutOccuredFlag = false;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~NetworkInterface()
        {
            Dispose(false);
        }

        /// <summary>
        /// The base call releases RingBuffer when disposing; the semaphore reference is dropped on
        /// both the dispose and finalizer paths.
        /// </summary>
        protected override void Dispose(bool fDisposing)
        {
            base.Dispose(fDisposing);
            _seTimer = null;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Initialisize the network port
        /// </summary>
        public override Int32 OpenPort()
        {
            try
            {
                // Establish the Remote End Point 
                _ep = new IPEndPoint(IPAddress.Parse(_portName), _UdpPort);

                // Create the Socket using the Internet addressing  
                // scheme and packet based datagrams. 
                switch(_ProtType)
                {
                    case ProtocolType.Tcp:
                        // The TCP socket is always IPv4 (InterNetwork), while the UDP socket takes
                        // the endpoint's address family.
                        _uc = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                        break;
                    case ProtocolType.Udp:
                        _uc = new Socket(_ep.AddressFamily, SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                        break;
                }

                // —– Connect datagram socket to a specific endpoint 
                _uc.Connect(_ep);

                // Asynchronously receive datagrams from the remote computer
                if (_comAsyncron == true)
                {
                    // Create a buffer for storing the incoming data. 
                    Byte[] receiveBuffer = new Byte[1024];

                    // The buffer travels as the async state so ReceiveCallback can read the bytes;
                    // each receive takes up to 1024 bytes.
                    _uc.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, out _se, new AsyncCallback(ReceiveCallback), receiveBuffer);
                }
                _IsOpen = true;
            } 
            catch
            {
                return ((Int32)IntfErrors.PORT_NOT_FOUND);
            }
            return ((Int32)IntfErrors.NO_ERROR);
        }

        /// <summary>
        /// Requires a socket created by OpenPort; once _IsOpen is false, later sends return
        /// PORT_NOT_FOUND without touching the socket.
        /// </summary>
        public override void ClosePort()
        {
            _ep = null;

            // Close the local socket 
            _uc.Close();
            _IsOpen  = false; 
        }

        public override Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv)
        {
            // Uses a fixed 5000 ms timeout, not the Timeout property.
            return ((Int32)SendWithReceive(bDataToSend, iBytesToSend, iBytesToRecv, 5000)); // TimeOut 5sec
        }

        public override Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv, Int32 iTimeout)
        {
            Int32 bytesSend = (Int32)IntfErrors.PORT_NOT_FOUND;
            // A reception that still expects bytes blocks a new request until StopReceiving, a
            // reception or a timeout brings the count back to zero.
            if (_mBytesToReceive > 0)
            {
                return ((Int32)IntfErrors.CAN_NOT_OPEN);
            }
            if (_IsOpen == true)
            {
                if (_uc != null)
                {
                    // The expected count is recorded before sending, so even a fast reply finds it
                    // already set.
                    _mBytesToReceive = iBytesToRecv;
                    _mBytesReceivedUntilNow = 0;
                    mTimeout = false;
                    // Due time and period are both iTimeout, so the timer would keep firing.
                    // TimeoutCallbackFunc disposes it on its first run, and a reception disposes
                    // it earlier.
                    timerTimeout = new Timer(new TimerCallback(TimeoutCallbackFunc), null, iTimeout, iTimeout);

                    Byte[] sendBuffer = new Byte[iBytesToSend];
                    System.Buffer.BlockCopy(bDataToSend, 0, sendBuffer, 0, iBytesToSend);


                    try
                    {
                        DoLogging("----------------------- UDP SEND ------------------------");
                        DoLogging("SEND Recv of " + iBytesToSend.ToString() + " Bytes Started!");
                        DoLogging("SEND Recv Hex: " + StringUtils.ConvertDataToHexString(bDataToSend, iBytesToSend));
                        DoLogging("SEND Recv Asc: " + StringUtils.ConvertDataToString   (bDataToSend, iBytesToSend, true));

                        if (_comAsyncron == false)
                        {
                            // Synchronous mode has no running receive loop, so one receive is
                            // posted before the data goes out, letting a quick reply be caught;
                            // any flag left by an earlier timeout is cleared first.
                            _TimeoutOccuredFlag = false;
                            // Create a buffer for storing the incoming data. 
                            Byte[] receiveBuffer = new Byte[1024];
                            _uc.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, out _se, new AsyncCallback(ReceiveCallback), receiveBuffer);
                        }
                        SendDataPacket(ref sendBuffer, iBytesToSend);
 
                        bytesSend = (Int32)IntfErrors.NO_ERROR;
                        DoLogging("SEND Recv Ended!");
                        DoLogging("---------------------------------------------------------");
                    }
                    catch (Exception ex)
                    {
                        DoLogging("SEND Recv ended with an exception!");
                        DoLogging("ExceptionMsg: " + ex.Message);
                        DoLogging("---------------------------------------------------------");
                        // When a socket send failed, SendDataPacket has already raised a
                        // timeout-flagged DataReceived. Clearing the count and the timer here
                        // keeps the next call from being refused and prevents a second timeout
                        // report.
                        bytesSend = (Int32)IntfErrors.PORT_NOT_FOUND;
                        _mBytesToReceive = 0;
                        if (timerTimeout != null)
                        {
                            timerTimeout.Dispose();
                            timerTimeout = null;
                        }
                    }

                    if (bytesSend == iBytesToSend)
                    {
                        bytesSend = (Int32)IntfErrors.NO_ERROR; 
                    }
                }
            }

            return (bytesSend);
        }

        public override Int32 Send(Byte[] bDataToSend, Int32 iBytesToSend)
        {
            Int32 bytesSend = (Int32)IntfErrors.PORT_NOT_FOUND;
            // Same guard as SendWithReceive. Send itself posts no receive and arms no timer.
            if (_mBytesToReceive > 0)
            {
                return ((Int32)IntfErrors.CAN_NOT_OPEN);
            }
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
            if (_IsOpen == true)
            {
                if (_uc != null)
                {
                    Byte[] sendBuffer = new Byte[iBytesToSend];
                    System.Buffer.BlockCopy(bDataToSend, 0, sendBuffer, 0, iBytesToSend);


                    try
                    {
                        DoLogging("----------------------- UDP SEND ------------------------");
                        DoLogging("SEND of " + iBytesToSend.ToString() + " Bytes Started!");
                        DoLogging("SEND Hex: " + StringUtils.ConvertDataToHexString(bDataToSend, iBytesToSend));
                        DoLogging("SEND Asc: " + StringUtils.ConvertDataToString   (bDataToSend, iBytesToSend, true));
                        // Send the Data to the defined Port
                        SendDataPacket(ref sendBuffer, iBytesToSend);
                        DoLogging("SEND ended!");
                        DoLogging("---------------------------------------------------------");
                        bytesSend = (Int32)IntfErrors.NO_ERROR;
                    }
                    catch (Exception ex)
                    {
                        DoLogging("SEND ended with an exception!");
                        DoLogging("ExceptionMsg: " + ex.Message);
                        DoLogging("---------------------------------------------------------");
                        bytesSend = (Int32)IntfErrors.PORT_NOT_FOUND;
                    }

                }
            }

            return (bytesSend);
        }

        /// <summary>
        /// Sends the buffer in consecutive slices of up to 200 bytes, pausing 2 ms between slices;
        /// over UDP each slice is its own datagram. For 450 bytes it sends 200 at offset 0, 200 at
        /// 200 and 50 at 400, after which the rest is -150 and the loop ends. A count of 0 sends
        /// one empty buffer.
        /// </summary>
        private void  SendDataPacket(ref Byte[] SendBuffer, Int32 iBytesToSend)
        {
            Int32   iRestBytes  = iBytesToSend;
            Int32   offSet      = 0;
            Byte[]  cutBuffer   = null;

            while(true)
            {
                
                try
                {
                    if (iRestBytes < 200)
                    {
                        cutBuffer = new Byte[iRestBytes];
                        System.Buffer.BlockCopy(SendBuffer, offSet, cutBuffer, 0, iRestBytes);
                        _uc.Send(cutBuffer);
                    }
                    else
                    {
                        cutBuffer = new Byte[200];
                        System.Buffer.BlockCopy(SendBuffer, offSet, cutBuffer, 0, 200);
                        _uc.Send(cutBuffer);
                    }
                }
                catch(Exception ex)
                {
                    // A failed slice is reported to DataReceived as a timeout with zero bytes and
                    // a zeroed 4096-byte buffer, and the pending count is cleared. The message is
                    // appended to a separate log file, and a new exception carries it to the
                    // caller's catch.
                    Byte[] bReceivedBuffer = new Byte[4096];
                    Int32 tmpBytesToReceive = _mBytesToReceive;
                    _mBytesToReceive = 0;
                    DoDataReceived(tmpBytesToReceive, 0, bReceivedBuffer, true);

                    Logger _Log = new Logger();
                    _Log.FileName = @"c:\VELSATO\Network.log";
                    _Log.AppendToLogFile = true;
                    _Log.LogToFile_Date("Send Exception: " + ex.Message);
                    _Log.StopLogging();
                    _Log = null;
                    throw new Exception(ex.Message);
                }
                #region QUICK AND DIRTY!

                offSet += 200;
                iRestBytes -= 200;

                if (iRestBytes <= 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(2);
                #endregion
            }
        }

        /// <summary>
        /// Backs the IsOpen property of the base class.
        /// </summary>
        protected override bool GetComOpen()
        {
            return (_IsOpen);
        }
        #endregion

        #region PRIVATE METHODS
        private void  ReceiveCallback(IAsyncResult result)
        {
            // Results arriving after ClosePort are dropped before the semaphore is taken.
            if (_IsOpen == false)
                return;

            // A receive completed by the timeout's Close ends here, without the semaphore and
            // without a report.
            if (_TimeoutOccuredFlag == true)
            {
                return;
            }
            _seTimer.WaitOne();

            Byte[] bReceivedBuffer = new Byte[4096];
            Int32 nrOfBytesReceived = 0;
            try
            {
                // The reply has arrived, so the timeout is cancelled first; later pieces of a
                // multi-datagram reply run without a timer.
                if (timerTimeout != null)
                {
                    timerTimeout.Dispose();
                    timerTimeout = null;
                }

                // A failed EndReceive is swallowed, leaving nrOfBytesReceived at 0, and processing
                // continues below with that count.
                try
                {
                    // Retrieve the receive buffer from the state object.
                    Byte[] receiveBuffer = (Byte[])result.AsyncState;
                    {
                        // Read data from the remote device.
                        nrOfBytesReceived = _uc.EndReceive(result);
                        // Copy Received Buffer to a temp-buffer (with an equal size.)
                        System.Buffer.BlockCopy(receiveBuffer, 0, bReceivedBuffer, 0, nrOfBytesReceived);
                    }
                }
                catch(Exception)
                {
                }

                // In asynchronous mode the next receive is posted before the event, so datagrams
                // keep being collected while handlers run. Each datagram is reported with its own
                // length as both counts. This BeginReceive overload throws on a socket error,
                // which lands in the outer catch. In synchronous mode a datagram that arrives
                // while no bytes are expected is dropped without an event.
                if (_comAsyncron == true)
                {
                    // Create a new buffer for retrieving the next incoming datagram 
                    Byte[] receiveBuffer = new Byte[1024];

                    // Retrieve the complete datagram 
                    _uc.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), receiveBuffer);
                    _mBytesToReceive = 0;
                    DoDataReceived(nrOfBytesReceived, nrOfBytesReceived, bReceivedBuffer, false);
                }
                else if (_mBytesToReceive > 0)
                {
                    if (timerTimeout != null)
                    {
                        timerTimeout.Dispose();
                        timerTimeout = null;
                    }
                    // Synchronous mode reports the count expected before this datagram plus the
                    // bytes it held. Expecting 300 and receiving 120 reports (300, 120), leaves
                    // 180 and posts another receive. A following 200-byte datagram reports (180,
                    // 200) and clamps the rest to 0, so no further receive is posted.
                    Int32 ReceivedYetBytes = _mBytesToReceive;
                    _mBytesToReceive -= nrOfBytesReceived;
                    if (_mBytesToReceive < 0)
                        _mBytesToReceive = 0;

                    if (_mBytesToReceive > 0)
                    {
                        mTimeout = false;
                        // Create a buffer for storing the incoming data. 
                        Byte[] rcvBuffer = new Byte[1024];
                        _uc.BeginReceive(rcvBuffer, 0, rcvBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), rcvBuffer);
                    }

                    DoDataReceived(ReceivedYetBytes, nrOfBytesReceived, bReceivedBuffer, false);
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a BeginReceive on a closed socket, is reported as a
                // timeout with zero bytes and logged to the separate file; the semaphore is
                // released below.
                Int32 tmpBytesToReceive = _mBytesToReceive;
                _mBytesToReceive = 0;
                DoDataReceived(tmpBytesToReceive, 0, bReceivedBuffer, true);

                Logger _Log = new Logger();
                _Log.FileName = @"c:\VELSATO\Network.log";
                _Log.AppendToLogFile = true;
                _Log.LogToFile_Date("Receive Exception: " + ex.Message);
                _Log.StopLogging();
                _Log = null;
            }
            _seTimer.Release();
        }

        private void TimeoutCallbackFunc(Object state)
        {
            // Runs when the SendWithReceive timer expires; the semaphore keeps it from
            // interleaving with ReceiveCallback.
            _seTimer.WaitOne();
            _TimeoutOccuredFlag = true;
            // Closing the socket ends the pending receive, whose callback then stops at the
            // timeout flag. _IsOpen stays true, so later sends reach the closed socket and fail
            // until OpenPort builds a new one.
            _uc.Close();
            Byte[] bReceivedBuffer = new Byte[4096];
            Int32 tmpBytesToReceive = _mBytesToReceive;
            _mBytesToReceive = 0;
            // Reports the bytes still expected with zero received and TimeoutOccured set, which
            // also makes the base class log the timeout.
            DoDataReceived(tmpBytesToReceive, 0, bReceivedBuffer, true);
            // The timer is periodic, so it is disposed here to stop further firings.
            if (timerTimeout != null)
            {
                timerTimeout.Dispose();
                timerTimeout = null;
            }
        _seTimer.Release();
        }
        #endregion
    }
}
