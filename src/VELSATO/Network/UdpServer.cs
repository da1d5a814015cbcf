/*
 * Binds a UDP socket to BindIP and UdpPort and keeps an asynchronous receive loop going. OpenPort
 * posts the first BeginReceiveFrom. Each ReceiveCallback ends that receive, records the peer as
 * Sender, posts the next receive with a new 1024-byte array, and then appends the datagram, plus
 * Seperator if one is set, to Data while holding a lock on Data. Send answers whichever peer was
 * recorded last, so it does nothing until a datagram has arrived. BindIP must be set before
 * OpenPort.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text;
using VELSATO;


namespace VELSATO.Network
{
    public class UdpServer
    {
        /// <summary>
        /// Serializes EndReceiveFrom and the write of _Sender against SendTo in Send.
        /// </summary>
        object _locker;
        private Socket _uc;
        private IPEndPoint _ep;
        /// <summary>
        /// Used only if UdpPort is not changed before OpenPort.
        /// </summary>
        private int _UdpPort = 58020;
        private bool _IsOpen;
        private VELSATO.DataRingBuffer _Data;
        private String _BindIP;
        /// <summary>
        /// Null until the first datagram completes; each later datagram overwrites it.
        /// </summary>
        private EndPoint _Sender;
        /// <summary>
        /// Bytes appended after every datagram in Data so a reader can tell datagrams apart; when
        /// null, datagrams run together with no marker.
        /// </summary>
        private byte[] _Seperator;
        

        public VELSATO.DataRingBuffer Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        public String BindIP
        {
            get { return _BindIP; }
            set { _BindIP = value; }
        }

        public EndPoint Sender
        {
            get { return _Sender; }
        }

        public Int32 UdpPort
        {
            get { return _UdpPort; }
            set { _UdpPort = value; }
        }

        public byte[] Seperator
        {
            get { return _Seperator; }
            set { _Seperator = value; }
        }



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

        public void OpenPort( )
        {
            // IPAddress.Parse throws if BindIP is null or not a literal address, and nothing here
            // catches it.
            _ep = new System.Net.IPEndPoint(IPAddress.Parse(_BindIP), _UdpPort);
            _uc = new Socket(_ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            _uc.Bind(_ep);
            _IsOpen = true;

            // The array is passed as the state object so the callback reads from the same array
            // this receive fills.
            byte[] buffer = new byte[1024];
            EndPoint RemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);

            _uc.BeginReceiveFrom(
                buffer,
                0,
                buffer.Length,
                SocketFlags.None,
                ref RemoteEndPoint,
                new AsyncCallback(ReceiveCallback),
                buffer);
        }

        public void ClosePort()
        {
            _uc.Close();
            _IsOpen = false;
        }

        private void ReceiveCallback(IAsyncResult result)
        {
            try
            {
                Logg("UdpServer::ReceiveCallback() start!");

                if (!_IsOpen)
                    return;

                // Each posted receive carries its own array, so this is the array for the
                // completed datagram, not the one posted below.
                byte[] buffer = (byte[])result.AsyncState;
                int bytesRead = 0;

                lock (_locker)
                {
                    // Get the rest of the data.
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    Logg("UdpServer::ReceiveCallback()-EndReceiveFrom1!");
                    try
                    {
                        bytesRead = _uc.EndReceiveFrom(result, ref sender);
                        _Sender = sender;
                    }
                    catch (SocketException e)
                    {
                        // -1 marks a failed receive; the loop is still re-armed below, but nothing
                        // is added to Data.
                        bytesRead = -1;
                        Logg("UdpServer::ReceiveCallback()-EndReceiveFrom-Exeption: " + e.Message);
                    }
                    Logg("UdpServer::ReceiveCallback()-EndReceiveFrom2!");
                }

                // Start a new asynchronous receive operation to listen for more packets.
                byte[] buff = new byte[1024];
                EndPoint RemoteEPoint = new IPEndPoint(IPAddress.Any, 0);

                Logg("UdpServer::ReceiveCallback()-BeginReceiveFrom1!");
                // The next receive is posted before this datagram is processed. Any other exception
                // thrown before this point ends the receive loop for good.
                _uc.BeginReceiveFrom(
                    buff,
                    0,
                    buff.Length,
                    SocketFlags.None,
                    ref RemoteEPoint,
                    new AsyncCallback(ReceiveCallback),
                    buff);
                Logg("UdpServer::ReceiveCallback()-BeginReceiveFrom2!");

                if (bytesRead < 0)
                    return;


                // Process the remaining data.
                lock (_Data)
                {
                    Logg("UdpServer::ReceiveCallback()-AddData!");
                    // Only the first bytesRead bytes of the 1024-byte array hold the datagram.
                    _Data.AddData(buffer, bytesRead);
                    if (_Seperator != null)
                        _Data.AddData(_Seperator, _Seperator.Length);
                    try
                    {
                        Logg("UdpServer::ReceiveCallback()-Answer: (" + bytesRead.ToString() + ")" + System.Text.Encoding.UTF8.GetString(buffer));
                    }
                    catch (Exception e)
                    {
                        Logg("UdpServer::ReceiveCallback()-Answer-Exeption: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Logg("Exception at UdpServer::ReceiveCallback():" + e.Message);
            }
        }

        public void Send(byte[] Data)
        {
            // Returns after logging when no datagram has been received yet.
            if (_Sender == null)
            {
                Logg("UdpServer::_uc.Send() + No Sender Assigned!");
                return;
            }
            try
            {
                Logg("UdpServer::_uc.Send(START)");
                // Keeps the send from running while a callback is replacing _Sender.
                lock (_locker)
                {
                    _uc.SendTo(Data, _Sender);
                }
                Logg("UdpServer::_uc.Send(END)");
            }
            catch (Exception e)
            {
                Logg("UdpServer::Exception at _uc.Send() : " + e.Message);
            }
        }

        /// <summary>
        /// Writes through Trace, prefixed with this object's ToString and the local time.
        /// </summary>
        protected void Logg(string msg)
        {
            Trace.WriteLine("sySan +++ " + ToString() + " :: " + DateTime.Now.ToLongTimeString() + " :: " + msg);
        }
    }
}
