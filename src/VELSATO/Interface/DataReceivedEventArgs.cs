using System;

namespace VELSATO.Interface
{
    /// <summary>
    /// Data handed on by an interface: the count it waited for (-1 = until the caller stops it),
    /// the count in Data, and whether the wait ended by timeout.
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        private Int32 _BytesToReceive;
        private Int32 _BytesReceived;
        private byte[] _Data;
        private Boolean _TimeoutOccured;

        public Int32 BytesToReceive { get { return _BytesToReceive; } }
        public Int32 BytesReceived { get { return _BytesReceived; } }
        public byte[] Data { get { return _Data; } }
        public Boolean TimeoutOccured { get { return _TimeoutOccured; } }

        public DataReceivedEventArgs(Int32 BytesToReceive, Int32 BytesReceived, byte[] Data, Boolean TimeoutOccured)
        {
            _BytesToReceive = BytesToReceive;
            _BytesReceived = BytesReceived;
            _Data = Data;
            _TimeoutOccured = TimeoutOccured;
        }
    }
}
