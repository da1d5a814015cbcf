/*
 * Reads card numbers from a reader on a serial port that sends each number as ASCII bytes ending
 * in a carriage return. Open configures and opens the port from a "name:baud" string.
 * ReadChipCardNumber starts a one-shot timer whose handler drains the port every 10 ms into a
 * shared buffer, while the calling thread sleeps in 10 ms steps until the handler clears
 * _WaitingForAnswer or the timeout runs out. The caller and the timer thread share the flags and
 * buffers, so StartReceiving must reset them before each read.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;

namespace VELSATO.RFID
{
    /// <summary>
    /// Implementation of a chip reader for a serial interface
    ///  implementation for the TWN3 Mifare Reader compatible with Legic Reader / Serial Chip Reader Object
    /// </summary>
    public class TWN3LegicSerialChipReader : BasicChipReader
    {

        #region local constants

        /// <summary>
        /// Period in milliseconds, used both for the caller's sleep steps and for the timer ticks.
        /// </summary>
        private const int ReceiveIntervall = 10;

        #endregion

        #region attributes

        private SerialPort _SerialPort;

        private bool _WaitingForAnswer;
        private string _CardNumber;
        private bool _ReadCardNrError;
        /// <summary>
        /// Number of bytes of the current frame stored so far in _bCardData; it is kept across
        /// ticks, so a frame split over several ticks is joined.
        /// </summary>
        private int _PayloadDataCount;
        private bool _PayloadDataReady;
        private bool _StartReceived;
        /// <summary>
        /// Only index 0 is used, as a one-byte read buffer.
        /// </summary>
        private byte[] _acData;
        private byte[] _bCardData;

        private System.Timers.Timer _RecvTimer;

        #endregion

        /// <summary>
        /// Limit in milliseconds for ReadChipCardNumber's wait; any negative value waits without
        /// limit. The default 10000 gives 10000 / 10 = 1000 sleep steps before the loop gives up.
        /// </summary>
        public long ReceiveTimeout
        {
            get { return _ReceiveTimeout; }
            set { _ReceiveTimeout = value; }
        }

        private long _ReceiveTimeout = 10000;

        #region methods

        public TWN3LegicSerialChipReader()
        {
            _SerialPort = new SerialPort();
            _WaitingForAnswer = false;
            _CardNumber = "";
            _ReadCardNrError = false;
            _PayloadDataCount = 0;
            _PayloadDataReady = false;
            _acData = new byte[2];
            _bCardData = new byte[255];
            _RecvTimer = new System.Timers.Timer();
            _RecvTimer.Elapsed += new System.Timers.ElapsedEventHandler(_RecvTimer_Elapsed);
        }

        /// <summary>
        /// Closes the port if it is still open when the reader is collected.
        /// </summary>
        ~TWN3LegicSerialChipReader()
        {
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Close();
            }
            _SerialPort = null;

            _acData = null;
            _bCardData = null;
        }

        /// open serial port (Name, Baudraten)
        public override int Open(string strPortName)
        {
            // Takes "PORT:BAUD", split at the last colon, so "COM4:19200" gives port COM4 at 19200
            // baud. Without a colon, Substring(0, -1) throws and the port becomes COM1; the whole
            // text is then parsed as the baud, which falls back to 9600 unless it is a number. A
            // port that is already open is left as it is, and 0 is returned.
            string port = "";
            int baud = 9600;
            int returncode = 0;
            if (!_SerialPort.IsOpen)
            {
                try
                {
                    port = strPortName.Substring(0, strPortName.LastIndexOf(":"));                    
                }
                catch
                {
                    port = "COM1";
                }

                try
                {
                    string baudstr = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    baud = Convert.ToInt32(baudstr);
                }
                catch
                {
                    baud = 9600;
                }

                _SerialPort.PortName = port;
                _SerialPort.BaudRate = baud;
                // Fixed frame of 8 data bits, no parity, one stop bit and no handshake; reads and
                // writes wait at most 1500 ms.
                _SerialPort.DataBits = 8;
                _SerialPort.Parity = System.IO.Ports.Parity.None;
                _SerialPort.StopBits = System.IO.Ports.StopBits.One;
                _SerialPort.Handshake = System.IO.Ports.Handshake.None;
                _SerialPort.ReadTimeout = 1500;
                _SerialPort.WriteTimeout = 1500;

                try { _SerialPort.Open(); } catch { } // a busy or missing port stays closed: -1
                if (!_SerialPort.IsOpen)
                {
                    returncode = -1;
                }
            }
            return returncode;
        }

        public override int Close()
        {
            // Returns 0 after closing, -1 if the port was not open, and -2 if _SerialPort is null,
            // which only the finalizer sets.
            int returncode = 0;
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
                else
                {
                    returncode = -1;
                }
            }
            else
            {
                returncode = -2;
            }
            return returncode;
        }

        /// <summary>
        /// Returns 0 on success, -1 on timeout or a closed port, -2 on an exception, and -3 when the
        /// last poll did not complete a number. A tick without a complete frame sets the error
        /// flag, so a timeout usually ends as -3.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int returncode = 0;
            // Cleared so that a value left by an earlier read cannot count against this one before
            // the first tick runs.
            _ReadCardNrError = false;

            if (_SerialPort.IsOpen)
            {
                try
                {
                    StartReceiving();

                    int scanCount = 0;
                    // The timer handler ends this loop by clearing _WaitingForAnswer once it has
                    // decoded a full frame.
                    while (_WaitingForAnswer)
                    {
                        System.Threading.Thread.Sleep(ReceiveIntervall);
                        scanCount++;
                        if (_ReceiveTimeout >= 0 && scanCount > _ReceiveTimeout / ReceiveIntervall)
                        {
                            returncode = -1;
                            break;
                        }
                    }

                    // Clears the waiting flag so that the handler does not restart the timer after
                    // this read.
                    StopReceiving();

                    if (returncode == 0)
                    {
                        _CardNrId = _CardNumber;
                        FormatCardIdNr();
                    }
                    else
                    {
                        _CardNrId = string.Empty;
                    }

                    if (_ReadCardNrError)
                    {
                        returncode = -3;
                    }
                }
                catch (Exception)
                {
                    _CardNrId = string.Empty;
                    returncode = -2;
                }
            }
            else
            {
                _CardNrId = string.Empty;
                returncode = -1;
            }
            return returncode;
        }

        #region serial receiving loop

        /// <summary>
        /// configure everything and start timer to start receiving
        /// </summary>
        private void StartReceiving()
        {
            _WaitingForAnswer = true;
            // Resets the frame so that bytes left from an earlier read are overwritten from
            // position 0.
            _PayloadDataCount = 0;
            _PayloadDataReady = false;
            _acData[0] = 0;
            _StartReceived = true;
            // With AutoReset off, each tick fires once and the handler restarts the timer itself,
            // so ticks never overlap.
            _RecvTimer.AutoReset = false;
            _RecvTimer.Interval = ReceiveIntervall;
            _RecvTimer.Start();
        }
        /// <summary>
        /// stop receiving
        /// </summary>
        private void StopReceiving()
        {
            _WaitingForAnswer = false;
            _RecvTimer.Stop();
        }
        /// <summary>
        /// read the available bytes of the serial port into the card data buffer
        /// </summary>
        private void ReceiveDataToBuffer()
        {
            try
            {
                // Only the bytes counted at entry are read; bytes that arrive later wait for the
                // next tick.
                int bytesinbuffer = _SerialPort.BytesToRead;

                while (bytesinbuffer > 0 && !_PayloadDataReady)
                {
                    _SerialPort.Read(_acData, 0, 1);
                    bytesinbuffer--;
                    // Byte 13 is the carriage return that ends a frame; it is not stored.
                    if (_acData[0] == 13)
                    {
                        _StartReceived = false;

                        bool dataPresent = false;
                        // A frame counts only if some byte is neither 0 nor ASCII '0' (0x30). For
                        // "0000\r" or a bare "\r", the frame is dropped, the count is reset, and
                        // the port's remaining bytes are left for the next tick.
                        for (int i = 0; i < _PayloadDataCount; i++)
                        {
                            if (_bCardData[i] != 0 && _bCardData[i] != 0x30)
                            {
                                dataPresent = true;
                            }
                        }

                        if (dataPresent)
                        {
                            _PayloadDataReady = true;
                            break;
                        }
                        else
                        {
                            _PayloadDataReady = false;
                            _PayloadDataCount = 0;
                            _acData[0] = 0;
                            _StartReceived = true;
                            break;
                        }

                    }
                    // Stores every byte before the terminator; after a dropped frame the flag is
                    // true again, so the next byte read starts a new frame.
                    if (_StartReceived)
                    {
                        _bCardData[_PayloadDataCount] = _acData[0];
                        _PayloadDataCount++;
                    }
                }
                if (_PayloadDataReady == true)
                {
                    // Turns the _PayloadDataCount stored bytes into the number string; clearing
                    // _WaitingForAnswer releases the loop in ReadChipCardNumber.
                    _CardNumber = StringUtils.ConvertDataToString(_bCardData, _PayloadDataCount, false);
                    _WaitingForAnswer = false;
                    _ReadCardNrError = false;
                }
                else
                {
                    // Also reached when a tick sees only part of a frame. The bytes stay in
                    // _bCardData and the next tick continues, so "12A" now and "B\r" on the next
                    // tick give one four-byte frame.
                    _ReadCardNrError = true;
                    _CardNumber = "";
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a timer thread. Stopping first and restarting only while a read still waits
        /// keeps one tick at a time. Any exception is swallowed inside ReceiveDataToBuffer, so the
        /// timer keeps running.
        /// </summary>
        private void _RecvTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // stop counter
            _RecvTimer.Stop();

            // read all available data from buffer
            ReceiveDataToBuffer();

            if (_WaitingForAnswer)
            {
                _RecvTimer.Start();
            }
        }

        #endregion

        #endregion
    }
}
