using System;
using System.Collections.Generic;
using System.Threading;

namespace VELSATO.Interface
{
    /// <summary>
    /// Request and answer over one interface (used by XPortUdp on a UDP NetworkInterface):
    /// DataToSend sends a packet and, with WaitForAnswer, waits for RecvLen bytes or the timeout.
    /// </summary>
    public class NetworkBaseComm
    {
        private BasicInterface _comPort;
        private bool _WaitForAnswer;
        private List<byte> _Answer = new List<byte>();
        private Int32 _Expected;
        private bool _TimedOut;
        private AutoResetEvent _AnswerDone = new AutoResetEvent(false);

        public bool WaitForAnswer { get { return _WaitForAnswer; } set { _WaitForAnswer = value; } }

        public BasicInterface ComPort
        {
            get { return _comPort; }
            set
            {
                if (_comPort != null)
                    _comPort.DataReceived -= ComPort_DataReceived;
                _comPort = value;
                if (_comPort != null)
                    _comPort.DataReceived += ComPort_DataReceived;
            }
        }

        public int OpenPort()
        {
            return _comPort.OpenPort();
        }

        public void ClosePort()
        {
            if (_comPort != null && _comPort.IsOpen)
                _comPort.ClosePort();
        }

        /// <summary>
        /// Returns 0 when sent (and answered), else the interface error or TIMEOUT; RecvData is the
        /// answer, null without one.
        /// </summary>
        public int DataToSend(byte[] Data, int Len, int RecvLen, ref byte[] RecvData, int ID, int Timeout)
        {
            RecvData = null;
            if (!_WaitForAnswer || RecvLen <= 0)
                return _comPort.Send(Data, Len);

            lock (_Answer)
            {
                _Answer.Clear();
                _Expected = RecvLen;
                _TimedOut = false;
            }
            _AnswerDone.Reset();
            int ret = _comPort.SendWithReceive(Data, Len, RecvLen, Timeout);
            if (ret != 0)
                return ret;
            // the interface ends the wait itself with a timeout event; the margin covers a lost one
            if (!_AnswerDone.WaitOne(Timeout + 1000) || _TimedOut)
                return (int)BasicInterface.IntfErrors.TIMEOUT;
            lock (_Answer)
            {
                RecvData = _Answer.ToArray();
            }
            return 0;
        }

        private void ComPort_DataReceived(object sender, DataReceivedEventArgs e)
        {
            lock (_Answer)
            {
                if (e.TimeoutOccured)
                {
                    _TimedOut = true;
                    _AnswerDone.Set();
                    return;
                }
                for (int i = 0; i < e.BytesReceived; i++)
                    _Answer.Add(e.Data[i]);
                if (_Answer.Count >= _Expected)
                    _AnswerDone.Set();
            }
        }
    }
}
