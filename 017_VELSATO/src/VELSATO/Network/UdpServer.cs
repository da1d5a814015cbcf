/*
 * Receives UDP datagrams on a chosen local address and port, appends each payload to a
 * DataRingBuffer, and can send a reply to whichever endpoint sent the latest datagram. OpenPort
 * binds the socket and posts the first asynchronous receive. Each ReceiveCallback completes that
 * receive, records the sender, posts the next receive and only then stores the bytes, so the
 * socket always has a receive pending while it is open. _locker serialises the sender update
 * against Send, while the ring buffer is locked on its own instance so a payload and its separator
 * stay adjacent. BindIP must be set before OpenPort.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace VELSATO.Network
{
    public class UdpServer
    {
        #region Member
        /// <summary>
        /// Held around EndReceiveFrom and SendTo so that Send cannot run while a callback is
        /// replacing and filling _Sender.
        /// </summary>
        private object              _locker;
        private Socket              _uc;
        private IPEndPoint          _ep;
        /// <summary>
        /// Set by OpenPort and cleared by ClosePort; a callback that starts after the flag is
        /// cleared returns at once and posts no further receive.
        /// </summary>
        private bool                _IsOpen;
        private DataRingBuffer      _Data;
        /// <summary>
        /// Read only when OpenPort runs, so changing UdpPort afterwards does not move a socket that
        /// is already bound.
        /// </summary>
        private int                 _UdpPort = 58020;
        /// <summary>
        /// Must hold a literal IP address when OpenPort runs, because IPAddress.Parse throws on
        /// null or on text that is not an address.
        /// </summary>
        private string              _BindIP;
        /// <summary>
        /// Replaced by every received datagram and null until the first one arrives, which is the
        /// case Send checks before replying.
        /// </summary>
        private EndPoint            _Sender;
        /// <summary>
        /// Optional bytes appended after every payload to mark where one datagram ends in the ring
        /// buffer; null appends nothing.
        /// </summary>
        private byte[]              _Seperator;

        /// <summary>
        /// Container für die per UDP empfangenen Daten
        /// </summary>
        public DataRingBuffer Data
        {
            set { _Data = value; }
            get { return _Data; }
        }
        public string BindIP
        {
            set { _BindIP = value; }
            get { return _BindIP; }
        }
        public EndPoint Sender
        {
            get { return _Sender; }
        }
        public int UdpPort
        {
            set { _UdpPort = value; }
            get { return _UdpPort; }
        }
        public byte[] Seperator
        {
            set { _Seperator = value; }
            get { return _Seperator; }
        }
        #endregion //Member

        #region Constructor / Destructor
        public UdpServer()
        {
            _locker = new object();
            _Sender = null;
            _IsOpen = false;
            _Data = new DataRingBuffer();
            _Seperator = null;
        }
       
        ~UdpServer()
        {
        }

        /// <summary>
        /// Binding throws if the address or port cannot be used, and _IsOpen is set only after a
        /// successful Bind. Each receive gets its own fresh 1024-byte array, passed as the async
        /// state so the callback reads from the array that belonged to that receive.
        /// </summary>
        public void OpenPort()
        {
            _ep = new IPEndPoint(IPAddress.Parse(_BindIP), _UdpPort);
            _uc = new Socket(_ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            _uc.Bind(_ep);
            _IsOpen = true;

            byte[] buffer = new byte[1024];
            EndPoint temp = new IPEndPoint(IPAddress.Any, 0);

            _uc.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref temp, new AsyncCallback(ReceiveCallback), buffer);

        }

        /// <summary>
        /// Throws if OpenPort has not run, since _uc is still null then. Closing completes the
        /// pending receive, and its callback then fails in EndReceiveFrom and is logged.
        /// </summary>
        public void ClosePort()
        {
            _uc.Close();
            _IsOpen = false;
        }

        #endregion //Constructor / Destructor

        /// <summary>
        /// Callback Methode für die eingelesenen UDP-Pakete
        /// </summary>
        /// <param name="result"></param>
        private void ReceiveCallback(IAsyncResult result)
        {
            // Records whether the next receive was already posted, so that the catch block starts
            // a replacement only when the failure happened before that point, keeping one receive
            // pending rather than two.
            bool rearmed = false;
            try
            {
                Logg("UdpServer::ReceiveCallback() start!");
                
                if (!_IsOpen) return;
                byte[] buffer = (byte[])result.AsyncState;
                int length = 0;
                lock (_locker)
                {

                    _Sender = new IPEndPoint(IPAddress.Any, 0);
                    Logg("UdpServer::ReceiveCallback()-EndReceiveFrom1!");
                    // Overwrites _Sender with the datagram's source endpoint and returns the
                    // number of bytes received, which is the only part of the buffer that is
                    // stored.
                    length = _uc.EndReceiveFrom(result, ref _Sender);
                    
                    Logg("UdpServer::ReceiveCallback()-EndReceiveFrom2!");

                }
                //Wiederholung des Callbacks
                byte[] nextBuffer = new byte[1024];
                EndPoint temp = new IPEndPoint(IPAddress.Any, 0);

                Logg("UdpServer::ReceiveCallback()-BeginReceiveFrom1!");
                // The next receive is posted before the data is stored, so another callback can
                // run at the same time as this one; that is why the buffer append below is locked.
                _uc.BeginReceiveFrom(nextBuffer, 0, nextBuffer.Length, SocketFlags.None, ref temp, new AsyncCallback(ReceiveCallback), nextBuffer);
                rearmed = true;
                Logg("UdpServer::ReceiveCallback()-BeginReceiveFrom2!");
                // Locks whichever DataRingBuffer instance is current, so the payload and its
                // optional separator are written together without bytes from another callback
                // between them.
                lock (_Data)
                {
                    //Einlesen der Daten in den DataRingBuffer
                    Logg("UdpServer::ReceiveCallback()-AddData!");
                    _Data.AddData(buffer, length);
                    if (_Seperator != null)
                    {
                        _Data.AddData(_Seperator, _Seperator.Length);
                    }
                    
                    try
                    {
                        Logg("UdpServer::ReceiveCallback()-Answer: (" + length.ToString() + ")" + System.Text.UTF8Encoding.UTF8.GetString(buffer));
                    }
                    catch (Exception myExc)
                    {
                        Logg("UdpServer::ReceiveCallback()-Answer-Exeption: " + myExc.Message);
                    }
                     


                }


            }
            catch (Exception myExc)
            {
                Logg("Exception at UdpServer::ReceiveCallback():" + myExc.Message);
                // Reached, for example, when EndReceiveFrom throws while the port is still open.
                // This re-posts a receive so that one failed datagram does not stop reception; a
                // failure of this retry is logged and ends the loop.
                if (_IsOpen && !rearmed)
                {
                    try
                    {
                        byte[] retryBuffer = new byte[1024];
                        EndPoint retryTemp = new IPEndPoint(IPAddress.Any, 0);
                        _uc.BeginReceiveFrom(retryBuffer, 0, retryBuffer.Length, SocketFlags.None, ref retryTemp, new AsyncCallback(ReceiveCallback), retryBuffer);
                    }
                    catch (Exception retryExc)
                    {
                        Logg("Exception at UdpServer::ReceiveCallback()-BeginReceiveFrom:" + retryExc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Replies to the sender of the most recent datagram. Before any datagram arrives it
        /// returns without sending, and send errors are logged rather than thrown.
        /// </summary>
        public void Send(byte[] Data)
        {
            if (_Sender == null)
            {
                Logg("UdpServer::_uc.Send() + No Sender Assigned!");
                return;
            }
            try
            {
                Logg("UdpServer::_uc.Send(START)");
                lock (_locker)
                {
                    _uc.SendTo(Data, _Sender);
                }
                Logg("UdpServer::_uc.Send(END)");
            }
            catch (Exception myExc)
            {
                Logg("UdpServer::Exception at _uc.Send() : " + myExc.Message);
            }
        }
        /// <summary>
        /// The body is empty, so every log message in this class is discarded.
        /// </summary>
        protected void Logg(string msg)
        {
        }
    }
}
