/*
 * Reads a card number from a 125 kHz RFID reader on a serial port. Open configures and opens the
 * port from a "port:baud" string. ReadChipCardNumber arms a one-shot timer and then polls a shared
 * flag until the timer handler has found a complete frame or the timeout passes. Each timer tick
 * drains the bytes already received, collects the bytes between a 0x02 start byte and a 0x03 end
 * byte, and re-arms itself while an answer is still awaited. The waiting thread and the timer
 * thread share the flags, counters and buffers.
 */
using System;

namespace VELSATO.RFID
{
    /// <summary>
    /// Function: 
    /// Class of RFID-Chip-READER-Thread GIGATEK serial
    /// - Connection over SerialPort
    /// </summary>
    public class GIGATEK125kHzSerialChipReader : BasicChipReader
    {
        private System.IO.Ports.SerialPort _SerialPort;

        /// <summary>
        /// Delay in milliseconds both for each timer tick and for each polling sleep in
        /// ReadChipCardNumber.
        /// </summary>
        private const int ReceiveIntervall = 10;

        /// <summary>
        /// Set by StartReceiving and cleared by the timer handler once a valid frame is read; the
        /// polling loop waits on it.
        /// </summary>
        private bool _WaitingForAnswer;

        private string _CardNumber;
        private bool _ReadCardNrError;

        private int _PayloadDataCount;
        private bool _PayloadDataReady;
        /// <summary>
        /// True between a 0x02 start byte and the next 0x03 end byte; only bytes read while it is
        /// set are stored as payload.
        /// </summary>
        private bool _StartReceived;
        /// <summary>
        /// One-byte buffer for each byte read from the port.
        /// </summary>
        private byte[] _acData;
        private byte[] _bCardData;

        private System.Timers.Timer _RecvTimer;

        /// <summary>
        /// Total wait in milliseconds for ReadChipCardNumber; a negative value disables the
        /// timeout, so the read waits until a frame arrives.
        /// </summary>
        public long ReceiveTimeout { get { return _ReceiveTimeout; } set { _ReceiveTimeout = value; } }

        private long _ReceiveTimeout = 1000 * 10;

        #region Constructors
        public GIGATEK125kHzSerialChipReader()
        {
            _SerialPort = new System.IO.Ports.SerialPort();
            _WaitingForAnswer = false;
            _CardNumber = "";
            _ReadCardNrError = false;
            _PayloadDataCount = 0;
            _PayloadDataReady = false;
            _acData = new byte[2];
            _bCardData = new byte[255];
            _RecvTimer = new System.Timers.Timer();
            _RecvTimer.Elapsed += _RecvTimer_Elapsed;
        }

        /// <summary>
        /// Closes the port if it is still open when the object is finalized.
        /// </summary>
        ~GIGATEK125kHzSerialChipReader()
        {
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Close();
            }
            _SerialPort = null;
            _acData = null;
            _bCardData = null;
        }
        #endregion

        #region open/close
        /// <summary>
        /// Returns 0 on success or if the port is already open, in which case the settings are left
        /// unchanged, and -1 if opening fails.
        /// </summary>
        public override int Open(string strPortName)
        {
            // "COM1:9600"
            string strPort = "";
            int iBaudRate = 9600;
            int iRetVal = 0;

            if (!_SerialPort.IsOpen)
            {
                // Getting the Port
                try
                {
                    // Everything before the last colon, so "COM1:9600" gives "COM1"; without a
                    // colon LastIndexOf returns -1, Substring throws, and "COM1" is used.
                    strPort = strPortName.Substring(0, strPortName.LastIndexOf(":"));
                }
                catch
                {
                    strPort = "COM1";
                }

                // Getting the BaudRate
                try
                {
                    // Everything after the last colon; without a colon this is the whole string,
                    // which fails to convert, so 9600 is kept.
                    string strBaudRate = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    iBaudRate = Convert.ToInt32(strBaudRate);
                }
                catch
                {
                    iBaudRate = 9600;
                }

                _SerialPort.PortName = strPort;
                _SerialPort.BaudRate = iBaudRate;
                _SerialPort.DataBits = 8;
                _SerialPort.Parity = System.IO.Ports.Parity.None;
                _SerialPort.StopBits = System.IO.Ports.StopBits.One;
                _SerialPort.Handshake = System.IO.Ports.Handshake.None;
                //1.5 Sekunden lesetimeout
                _SerialPort.ReadTimeout = 1500;
                _SerialPort.WriteTimeout = 1500;
                try
                {
                    _SerialPort.Open();
                }
                catch
                {
                    return -1;
                }
                if (!_SerialPort.IsOpen)
                {
                    iRetVal = -1;
                }
            }
            return iRetVal;
        }

        /// <summary>
        /// Returns 0 if the port was closed, -1 if it was not open and -2 if there is no port
        /// object.
        /// </summary>
        public override int Close()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    return 0;
                }
                return -1;
            }
            return -2;
        }
        #endregion

        #region Cardnumber
        /// <summary>
        /// Returns 0 with the card number in _CardNrId, -1 on timeout or a closed port, -2 on an
        /// exception and -3 if the last receive attempt found no valid frame.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int iRetVal = 0;

            _ReadCardNrError = false;

            if (_SerialPort.IsOpen)
            {
                try
                {
                    // now get the chip
                    StartReceiving();
                    int i = 0;
                    while (_WaitingForAnswer)
                    {
                        System.Threading.Thread.Sleep(ReceiveIntervall);
                        i++;
                        if (_ReceiveTimeout >= 0)
                        {
                            // With the default 10000 ms and a 10 ms interval, the loop gives up
                            // after 1000 sleeps, about ten seconds.
                            if (i > _ReceiveTimeout / ReceiveIntervall)
                            {
                                iRetVal = -1;
                                break;
                            }
                        }
                    }
                    StopReceiving();

                    if (iRetVal == 0)
                    {
                        _CardNrId = _CardNumber;
                    }
                    else
                    {
                        _CardNrId = string.Empty;
                    }
                    // Every timer tick that ends without a valid frame sets this flag, so after a
                    // timeout it is normally already set and -3 replaces -1.
                    if (_ReadCardNrError)
                    {
                        iRetVal = -3;
                    }
                }
                catch (Exception)
                {
                    _CardNrId = string.Empty;
                    iRetVal = -2;
                }
            }
            else
            {
                _CardNrId = string.Empty;
                iRetVal = -1;
            }
            return iRetVal;
        }

        /// <summary>
        /// Resets the frame state before arming the timer, so a partial frame from an earlier read
        /// is not carried over.
        /// </summary>
        private void StartReceiving()
        {
            _WaitingForAnswer = true;
            _PayloadDataCount = 0;
            _PayloadDataReady = false;
            _acData[0] = 0x00;
            _StartReceived = false;
            // One-shot mode makes each tick finish before the handler starts the next one.
            _RecvTimer.AutoReset = false;
            _RecvTimer.Interval = ReceiveIntervall;
            _RecvTimer.Start();    
        }

        private void StopReceiving()
        {
            _WaitingForAnswer = false;
            _RecvTimer.Stop();
        }

        /// <summary>
        /// Runs on the timer thread and reads only the bytes counted as available at entry, one at
        /// a time.
        /// </summary>
        private void ReceiveDataToBuffer()
        {
            try
            {
                int bytesToRead = _SerialPort.BytesToRead;
                while (bytesToRead > 0 && !_PayloadDataReady)
                {
                    _SerialPort.Read(_acData, 0, 1);
                    bytesToRead--;

                    // A start byte discards any partly collected payload and begins a new frame.
                    if (_acData[0] == 0x02)
                    {
                        _PayloadDataReady = false;
                        _PayloadDataCount = 0;
                        _StartReceived = true;
                    }
                    else if (_acData[0] == 0x03)
                    {
                        _StartReceived = false;

                        //check if data valid
                        bool bfCodeValid = false;
                        // The frame counts as valid if any payload byte is neither 0x00 nor 0x30,
                        // so a frame of only zeros, for example "0000000000", is rejected.
                        for (int i = 0; i < _PayloadDataCount; i++)
                        {
                            if (_bCardData[i] != 0x00 && _bCardData[i] != 0x30)
                            {
                                bfCodeValid = true;
                            }
                        }

                        if (bfCodeValid)
                        {
                            _PayloadDataReady = true;
                            break;
                        }
                        else
                        {
                            // A rejected frame is dropped and waiting goes on with the next frame.
                            _PayloadDataReady = false;
                            _PayloadDataCount = 0;
                            _acData[0] = 0x00;
                            break;
                        }
                    }
                    else if (_StartReceived)
                    {
                        _bCardData[_PayloadDataCount] = _acData[0];
                        _PayloadDataCount++;
                    }
                }

                // A tick that does not end on a valid frame clears the card number and sets the
                // error flag; the next tick can still succeed.
                if (_PayloadDataReady)
                {
                    //encoding is not correct, use stringutils
                    _CardNumber = StringUtils.ConvertDataToString(_bCardData, _PayloadDataCount, false);
                    
                    // Clearing this flag ends the polling loop in ReadChipCardNumber and stops the
                    // timer from being restarted.
                    _WaitingForAnswer = false;
                    _ReadCardNrError = false;
                }
                else
                {
                    _ReadCardNrError = true;
                    _CardNumber = "";
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region recvtimerevents
        /// <summary>
        /// Stops the timer while the port is read, then restarts it only while no valid frame has
        /// been found yet.
        /// </summary>
        private void _RecvTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _RecvTimer.Stop();
            ReceiveDataToBuffer();
            if (_WaitingForAnswer == true)
            {
                _RecvTimer.Start();
            }
        }
        #endregion
    }
}
