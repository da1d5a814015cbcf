/*
 * Shared engine for byte-stream links. OpenPort opens the concrete link and starts a background
 * thread that loops on ReadChunk. Each chunk goes through Take under _Lock, which hands it
 * straight on, collects it toward an expected count, or stores it in the ring buffer.
 * SendWithReceive and Receive arm that expectation through Expect before writing or draining, and
 * the loop raises a timeout event once the deadline passes while a count is still pending.
 * _mBytesToReceive is the shared state: a nonzero value means a wait is active, and Send refuses
 * to write while it is.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace VELSATO.Interface
{
    /// <summary>
    /// Common part of the serial and the TCP link: a thread of its own reads the link (Mono never
    /// raises SerialPort.DataReceived) and hands the data on through DataReceived.
    /// Asyncron: every chunk is handed on as it comes. Otherwise SendWithReceive/Receive wait for
    /// the given count (-1: each chunk until StopReceiving) and end with a timeout event; bytes
    /// that nobody waits for go into the ring buffer.
    /// </summary>
    public abstract class StreamInterface : BasicInterface
    {
        private Thread _Reader;
        private volatile bool _Running;
        private readonly object _Lock = new object();
        /// <summary>
        /// Holds the bytes gathered toward a positive expected count. It is cleared by each new
        /// wait and when the data is handed on.
        /// </summary>
        private List<byte> _Collected = new List<byte>();
        /// <summary>
        /// Set by Expect. The read loop compares it only while a count is pending and no data came.
        /// </summary>
        private DateTime _Deadline;

        /// <summary>Reads what is there, waiting a short time; 0 if nothing came.</summary>
        protected abstract int ReadChunk(byte[] Buffer);
        protected abstract void WriteData(byte[] Data, int Count);
        protected abstract bool OpenLink();
        protected abstract void CloseLink();

        public override int OpenPort()
        {
            if (IsOpen)
                return (Int32)IntfErrors.NO_ERROR;
            // Clears any wait left from an earlier session so that Send is not refused.
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
            try
            {
                if (!OpenLink())
                    return (Int32)IntfErrors.CAN_NOT_OPEN;
            }
            catch (Exception ex)
            {
                DoLogging("OpenPort " + _portName + ": " + ex.Message);
                // An exception maps to PORT_NOT_FOUND, while OpenLink returning false maps to
                // CAN_NOT_OPEN.
                return (Int32)IntfErrors.PORT_NOT_FOUND;
            }
            // Bytes left from a previous session are dropped so the new session starts empty.
            RingBuffer.FlushBuffer();
            _Running = true;
            _Reader = new Thread(ReadLoop);
            _Reader.IsBackground = true;
            _Reader.Name = GetType().Name + " " + _portName;
            _Reader.Start();
            return (Int32)IntfErrors.NO_ERROR;
        }

        public override void ClosePort()
        {
            _Running = false;
            // The join is skipped on the reader thread itself, which would otherwise wait on
            // itself. It waits at most one second, since ReadChunk returns after a short timeout.
            if (_Reader != null && _Reader != Thread.CurrentThread)
                _Reader.Join(1000);
            _Reader = null;
            try { CloseLink(); } catch { }
            _mBytesToReceive = 0;
        }

        public override Int32 Send(Byte[] bDataToSend, Int32 iBytesToSend)
        {
            // While a wait is pending the link counts as busy, and the call reports CAN_NOT_OPEN.
            if (_mBytesToReceive != 0)
                return (Int32)IntfErrors.CAN_NOT_OPEN;
            return Write(bDataToSend, iBytesToSend);
        }

        public override Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv)
        {
            return SendWithReceive(bDataToSend, iBytesToSend, iBytesToRecv, _comTimeout);
        }

        public override Int32 SendWithReceive(Byte[] bDataToSend, Int32 iBytesToSend, Int32 iBytesToRecv, Int32 iTimeout)
        {
            if (_mBytesToReceive != 0)
                return (Int32)IntfErrors.CAN_NOT_OPEN;
            if (!IsOpen)
                return (Int32)IntfErrors.NOT_OPEN;
            // The expectation is armed before writing, so an answer that arrives at once is
            // collected instead of going to the ring buffer.
            lock (_Lock)
            {
                Expect(iBytesToRecv, iTimeout);
            }
            Int32 ret = Write(bDataToSend, iBytesToSend);
            if (ret != (Int32)IntfErrors.NO_ERROR)
                _mBytesToReceive = 0;
            return ret;
        }

        public override int Receive(Int32 iBytesToRecv, Int32 iTimeout = 0)
        {
            if (!IsOpen)
                return (Int32)IntfErrors.NOT_OPEN;
            lock (_Lock)
            {
                // A timeout of 0 or less uses the interface timeout. Buffered bytes are fed
                // through Take: with a count of 4 and 6 bytes buffered, the wait completes at once
                // with all 6.
                Expect(iBytesToRecv, iTimeout > 0 ? iTimeout : _comTimeout);
                // What came before the call counts too.
                if (RingBuffer.DataCount > 0)
                {
                    byte[] b = new byte[RingBuffer.DataCount];
                    int n = RingBuffer.ReadDataEx(ref b, b.Length);
                    if (n > 0) Take(b, n);
                }
            }
            return (Int32)IntfErrors.NO_ERROR;
        }

        private void Expect(Int32 iBytesToRecv, Int32 iTimeout)
        {
            _Collected.Clear();
            _mBytesReceivedUntilNow = 0;
            mTimeout = false;
            // The deadline is wall-clock time. A 2000 ms timeout ends the wait 2 s after arming,
            // but this is checked only when a read returns no data.
            _Deadline = DateTime.Now.AddMilliseconds(iTimeout);
            _mBytesToReceive = iBytesToRecv;
        }

        private Int32 Write(Byte[] bDataToSend, Int32 iBytesToSend)
        {
            if (!IsOpen)
                return (Int32)IntfErrors.NOT_OPEN;
            try
            {
                DoLogging("SEND Hex: " + StringUtils.ConvertDataToHexString(bDataToSend, iBytesToSend));
                WriteData(bDataToSend, iBytesToSend);
            }
            catch (Exception ex)
            {
                DoLogging("SEND ended with an exception: " + ex.Message);
                // Any write exception becomes WRITE_ERROR after logging.
                return (Int32)IntfErrors.WRITE_ERROR;
            }
            return (Int32)IntfErrors.NO_ERROR;
        }

        private void ReadLoop()
        {
            byte[] buf = new byte[4096];
            while (_Running)
            {
                int n = 0;
                try
                {
                    n = ReadChunk(buf);
                }
                catch (Exception ex)
                {
                    // After ClosePort cleared the flag, an exception ends the loop quietly.
                    // Otherwise it is logged and the loop pauses 50 ms before reading again.
                    if (!_Running) break;
                    DoLogging("Receive: " + ex.Message);
                    Thread.Sleep(50);
                }
                if (n > 0)
                {
                    // The chunk is copied because buf is reused by the next read while handlers
                    // may keep the chunk.
                    byte[] chunk = new byte[n];
                    Buffer.BlockCopy(buf, 0, chunk, 0, n);
                    lock (_Lock)
                    {
                        Take(chunk, n);
                    }
                }
                else if (_mBytesToReceive != 0 && DateTime.Now > _Deadline)
                {
                    // The state is checked again under the lock, since a completed or cleared wait
                    // may have happened after the unlocked test. In that case continue leaves the
                    // lock and resumes the loop.
                    lock (_Lock)
                    {
                        Int32 expected = _mBytesToReceive;
                        if (expected == 0) continue;
                        _mBytesToReceive = 0;
                        mTimeout = true;
                        // The timeout event carries the expected count, zero bytes and a fresh
                        // 4096-byte buffer. Bytes collected so far are not passed on.
                        DoDataReceived(expected, 0, new byte[4096], true);
                    }
                }
            }
        }

        private void Take(byte[] chunk, int n)
        {
            // In asyncron mode any pending wait is cancelled, and each chunk is raised alone with
            // its own length as the count.
            if (_comAsyncron)
            {
                _mBytesToReceive = 0;
                DoDataReceived(n, n, chunk, false);
            }
            else if (_mBytesToReceive == -1)
            {
                // With -1 the wait stays armed after each chunk, so the read loop still raises the
                // timeout event once the deadline passes.
                DoDataReceived(-1, n, chunk, false);
            }
            else if (_mBytesToReceive > 0)
            {
                for (int i = 0; i < n; i++) _Collected.Add(chunk[i]);
                _mBytesReceivedUntilNow = _Collected.Count;
                // For example, expecting 10, chunks of 6 and 7 collect 13. The event reports
                // expected 10 with all 13 bytes, so the surplus goes to the same handler rather
                // than the ring buffer.
                if (_Collected.Count >= _mBytesToReceive)
                {
                    Int32 expected = _mBytesToReceive;
                    byte[] data = _Collected.ToArray();
                    _Collected.Clear();
                    _mBytesToReceive = 0;
                    DoDataReceived(expected, data.Length, data, false);
                }
            }
            else
            {
                // With no wait pending, bytes are kept in the ring buffer for a later Receive.
                RingBuffer.AddData(chunk, n);
            }
        }
    }
}
