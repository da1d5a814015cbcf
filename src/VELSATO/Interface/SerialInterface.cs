/*
 * Serial port link for the shared stream reader. When the base class opens the port, OpenLink
 * builds a SerialPort from the stored settings. The base read thread polls ReadChunk, and
 * WriteData sends. CloseLink drops the port so that the next open builds a fresh one, which means
 * settings changed while the port is open take effect only on the next open.
 */
using System;
using System.IO.Ports;

namespace VELSATO.Interface
{
    /// <summary>
    /// A serial port (System.IO.Ports.SerialPort); Port holds its name ("COM3", "/dev/ttyUSB0").
    /// </summary>
    public class SerialInterface : StreamInterface
    {
        private SerialPort _sp;
        private Int32 _ComBaudRate = 9600;
        private Int32 _ComDataBits = 8;
        private Parity _ComParity = Parity.None;
        private StopBits _ComStopBits = StopBits.One;
        /// <summary>
        /// The handshake has no property and is set only through OpenPortHS. The value is kept for
        /// later plain OpenPort calls.
        /// </summary>
        private Handshake _Handshake = Handshake.None;

        public Int32 ComBaudRate { get { return _ComBaudRate; } set { _ComBaudRate = value; } }
        public Int32 ComDataBits { get { return _ComDataBits; } set { _ComDataBits = value; } }
        public Parity ComParity { get { return _ComParity; } set { _ComParity = value; } }
        public StopBits ComStopBits { get { return _ComStopBits; } set { _ComStopBits = value; } }

        public SerialInterface()
        {
            _portName = "COM1";
        }

        public SerialInterface(object MyParent) : this()
        {
            Parent = MyParent;
        }

        /// <summary>Opens the port with the given handshake.</summary>
        public int OpenPortHS(Handshake hs)
        {
            _Handshake = hs;
            return OpenPort();
        }

        protected override bool OpenLink()
        {
            _sp = new SerialPort(_portName, _ComBaudRate, _ComParity, _ComDataBits, _ComStopBits);
            _sp.Handshake = _Handshake;
            // A short read timeout lets the reader thread return often to check its stop flag and
            // the receive deadline.
            _sp.ReadTimeout = 50;
            // An interface timeout of zero or less falls back to one second for writes.
            _sp.WriteTimeout = _comTimeout > 0 ? _comTimeout : 1000;
            _sp.Open();
            return _sp.IsOpen;
        }

        protected override void CloseLink()
        {
            if (_sp != null)
            {
                _sp.Close();
                _sp = null;
            }
        }

        protected override int ReadChunk(byte[] Buffer)
        {
            // A local copy is used so that a concurrent CloseLink nulling the field cannot cause a
            // null reference between the check and the read.
            SerialPort sp = _sp;
            if (sp == null)
                return 0;
            try
            {
                return sp.Read(Buffer, 0, Buffer.Length);
            }
            catch (TimeoutException)
            {
                // A timeout only means nothing arrived, and the base loop treats 0 as no data.
                return 0;
            }
        }

        protected override void WriteData(byte[] Data, int Count)
        {
            _sp.Write(Data, 0, Count);
        }

        protected override bool GetComOpen()
        {
            return (_sp != null && _sp.IsOpen);
        }
    }
}
