/*
 * TCP client link for the shared stream reader. OpenLink connects with a bounded wait and keeps
 * the client and its stream. ReadChunk polls the socket for the reader thread, WriteData writes
 * through the stream, and a zero-byte read closes the link.
 */
using System;
using System.Net.Sockets;

namespace VELSATO.Interface
{
    /// <summary>
    /// A TCP link that stays open until ClosePort; Port holds the host, TcpPort the port number.
    /// </summary>
    public class TcpInterface : StreamInterface
    {
        private TcpClient _Client;
        private NetworkStream _Stream;
        /// <summary>
        /// The port number used when TcpPort is not set.
        /// </summary>
        private Int32 _TcpPort = 50020;

        public Int32 TcpPort { get { return _TcpPort; } set { _TcpPort = value; } }

        public TcpInterface()
        {
            _portName = "192.168.0.1";
        }

        public TcpInterface(object MyParent) : this()
        {
            Parent = MyParent;
        }

        protected override bool OpenLink()
        {
            TcpClient client = new TcpClient();
            IAsyncResult ar = client.BeginConnect(_portName, _TcpPort, null, null);
            // Waits up to the interface timeout, or 5 s when that is 0 or less. On expiry the
            // client is closed and a TimeoutException is thrown, which OpenPort turns into
            // PORT_NOT_FOUND.
            if (!ar.AsyncWaitHandle.WaitOne(_comTimeout > 0 ? _comTimeout : 5000))
            {
                client.Close();
                throw new TimeoutException("connect to " + _portName + ":" + _TcpPort + " timed out");
            }
            client.EndConnect(ar);
            client.NoDelay = true;
            _Client = client;
            _Stream = client.GetStream();
            // Reads in ReadChunk go to the socket directly, not through this stream, so this
            // timeout does not bound them.
            _Stream.ReadTimeout = 50;
            return true;
        }

        protected override void CloseLink()
        {
            if (_Client != null)
            {
                _Client.Close();
                _Client = null;
                _Stream = null;
            }
        }

        protected override int ReadChunk(byte[] Buffer)
        {
            TcpClient client = _Client;
            if (client == null)
                return 0;
            // Poll waits up to 50,000 microseconds (50 ms), so the reader thread returns often to
            // check its flags.
            if (client.Client.Poll(50000, SelectMode.SelectRead))
            {
                int n = client.Client.Receive(Buffer);
                // A readable socket that yields zero bytes means the peer closed. Afterwards
                // GetComOpen reports closed and reads return 0, but the reader thread keeps
                // running until ClosePort.
                if (n == 0)
                {
                    // the other side closed the link
                    CloseLink();
                }
                return n;
            }
            return 0;
        }

        protected override void WriteData(byte[] Data, int Count)
        {
            _Stream.Write(Data, 0, Count);
        }

        protected override bool GetComOpen()
        {
            return (_Client != null && _Client.Connected);
        }
    }
}
