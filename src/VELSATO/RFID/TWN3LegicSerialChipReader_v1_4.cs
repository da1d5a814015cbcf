/*
 * Drives a card reader over a serial port by sending one-letter commands ended by CR and
 * collecting the replies through a small state machine. Each read method sends 'T' and waits until
 * sp_DataReceived has seen a three-byte reply ending in CR. It then sends its own command ('N',
 * 'B' or 'C') and waits until the handler has stored the answer in _ReadData or flagged an error.
 * The read methods and the handler share _CommandState, _ReadLen, _ReadData and _ReadCardNrError:
 * the caller sets _ReadLen and the state before writing, and the handler advances the state or
 * raises the error flag. Open must succeed first, because every read method checks IsOpen and the
 * handler is subscribed there.
 */
using System;

namespace VELSATO.RFID
{
    public class TWN3LegicSerialChipReader_v1_4 : BasicChipReader
    {
        public enum CardType : byte
        {
            Legic = 0x00,
            Mifare = 0x01,
            LegicAdvant = 0x02
        }

        /// <summary>
        /// Serves as the poll sleep in milliseconds in the read loops and the handler, and also as
        /// the number of 20 ms waits inside the handler, which gives about 200 ms there.
        /// </summary>
        protected const int ReceiveIntervall = 10; // [ms]
        protected System.IO.Ports.SerialPort _SerialPort = null;
        /// <summary>
        /// Protocol step shared with sp_DataReceived: 0 idle or failed, 1 waiting for the
        /// three-byte reply to 'T', 2 waiting for exactly _ReadLen characters plus CR, 3 waiting
        /// for an answer ended by its first CR, 4 answer stored. The handler ignores incoming data
        /// in state 0 and in 4 or above.
        /// </summary>
        protected int _CommandState = 0;
        /// <summary>
        /// Last answer assembled by the handler, without the CR; it is cleared whenever the handler
        /// fails.
        /// </summary>
        protected string _ReadData = "";
        /// <summary>
        /// Set by the handler when an answer is malformed or reading throws; the read methods turn
        /// it into the result -3.
        /// </summary>
        protected bool _ReadCardNrError = false;
        /// <summary>
        /// Expected answer length in characters: 12 for 'N' and 'B', 14 for 'C'. The handler
        /// allocates _ReadLen + 1 bytes so the CR fits.
        /// </summary>
        protected int _ReadLen = 12;
        protected string _CardSerialNumber = "";
        protected string _LibNumber = "";
        public string CardSerialNumber
        {
          get { return _CardSerialNumber; }
          set { _CardSerialNumber = value; }
        }
        public string LibraryNumber
        {
          get { return _LibNumber; }
          set { _LibNumber = value; }
        }

        /// <summary>
        /// Wait budget in milliseconds for each poll loop, divided by ReceiveIntervall to get a
        /// round count. With 1000 the check fires when i reaches 101, after about 1.01 s of sleeps.
        /// Values from 0 to 9 stop after the first round, and a negative value waits until the
        /// state changes.
        /// </summary>
        protected long _ReceiveTimeout = 1000;
        public long ReceiveTimeout
        {
            get { return _ReceiveTimeout; }
            set { _ReceiveTimeout = value; }
        }

        //might be needed in subclasses
        protected override bool GetCardInReader()
        {
          // Always reports that no card is in the reader.
          return false;
        }

        /// <summary>
        /// Creates the port object without opening it; port settings and the DataReceived
        /// subscription are applied in Open.
        /// </summary>
        public TWN3LegicSerialChipReader_v1_4()
        {
            _SerialPort = new System.IO.Ports.SerialPort();

            _CommandState = 0;

            _ReadData = "";
            _ReadCardNrError = false;
            _LibNumber = "";

            _ReadLen = 12;
            
            _CardNrId = "";
            _CardSerialNumber = "";

            Logg("TWN3LegicSerialChipReader_v1_4 created!", true);
        }

        /// <summary>
        /// Finalizer: closes the port if it is still open and drops the reference, so
        /// sp_DataReceived returns at once and Close returns -2 afterwards.
        /// </summary>
        ~TWN3LegicSerialChipReader_v1_4()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
                _SerialPort = null;
            }

            Logg("TWN3LegicSerialChipReader_v1_4 disposed!", true);
        }

        /// <summary>
        /// Expects "PORT:BAUD", e.g. "COM3:19200". The port name is everything before the last
        /// colon. Without a colon, Substring throws and "COM1" is used, and the whole string then
        /// fails as a baud rate, so "COM3" alone opens COM1 at 9600. An already open port is left
        /// as it is and 0 is returned. A missing or busy port gives -1.
        /// </summary>
        public override int Open(string strPortName)
        {
            string strSerialPortName = "";
            int iBaudRate = 9600;

            int iRetVal = 0;
            if (!(_SerialPort.IsOpen))
            {
                // split port string. e.g.: "COM1:9600"
                // PortName, BaudRate
                try
                {
                    strSerialPortName = strPortName.Substring(0, strPortName.LastIndexOf(":"));
                }
                catch
                {
                    strSerialPortName = "COM1";
                }
                try
                {
                    string strBaudRate = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    iBaudRate = System.Convert.ToInt32(strBaudRate);
                }
                catch
                {
                    iBaudRate = 9600;
                }

                // Data bits, parity, stop bits and handshake are fixed at 8N1 with no handshake;
                // only the name and the baud rate come from the argument.
                _SerialPort.PortName = strSerialPortName;
                _SerialPort.BaudRate = iBaudRate;
                _SerialPort.DataBits = 8;
                _SerialPort.Parity = System.IO.Ports.Parity.None;
                _SerialPort.StopBits = System.IO.Ports.StopBits.One;
                _SerialPort.Handshake = System.IO.Ports.Handshake.None;

                // Subscribes sp_DataReceived, which moves _CommandState forward as replies arrive.
                _SerialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(sp_DataReceived);

                // Bounds each blocking Read in the handler and each Write in the read methods to
                // 1500 ms. A Write timeout throws and ends as -2 in the read methods.
                _SerialPort.ReadTimeout = 1500;
                _SerialPort.WriteTimeout = 1500;

                // An exception from Open is swallowed, and the IsOpen check below turns it into
                // -1.
                try { _SerialPort.Open(); } catch { }

                if (!(_SerialPort.IsOpen))
                {
                    iRetVal = -1;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Returns 0 after closing an open port; the port object is kept, so Open can reopen it.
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
                else
                {
                    // closed state already
                    return -1;
                }
            }
            else
            {
                // COM not activated, no SerialPort object
                return -2;
            }
        }

        /// <summary>
        /// Override of the base method; it reads with CardType.Legic.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            return ReadChipCardNumber(CardType.Legic);
        }
        /// <summary>
        /// Reads the 12-character card number with 'N'. Returns 0 on success, -1 on timeout, -2 on
        /// exception, -3 for a reply without CR at the expected place (overrides -1). With the port
        /// closed, nothing is sent, -1 is returned and _CardNrId is cleared.
        /// </summary>
        public virtual int ReadChipCardNumber(CardType Type = TWN3LegicSerialChipReader_v1_4.CardType.Legic)
        {
            int iRetVal = 0;

            // Reset on every call so that an error flag left by an earlier read does not reach
            // this result, and so the handler expects 12 characters plus CR.
            _ReadCardNrError = false;
            _ReadLen = 12;
            
            if (_SerialPort.IsOpen)
            {
                byte[] bComm = new byte[4];
                try
                {
                    // empty buffers
                    _SerialPort.DiscardInBuffer();
                    // Together with the input discard above, this drops leftover bytes so the
                    // handler's first read is the reply to 'T'.
                    _SerialPort.DiscardOutBuffer();

                    bComm[0] = Convert.ToByte('T');
                    bComm[1] = 0x0d;

                    // The state must already be 1 when the write happens, so that a reply arriving
                    // at once is taken by the handler instead of being ignored as state 0.
                    _CommandState = 1;
                    _SerialPort.Write(bComm, 0, 2);

                    int i = 0;

                    // wait for "accepted"
                    while (_CommandState == 1)
                    {
                        System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                        // When IsMono is set, the loop calls the handler itself whenever bytes are
                        // waiting, instead of waiting only for the DataReceived event; bfInReceive
                        // keeps this call from overlapping an event-driven one.
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        i++;

                        if (_ReceiveTimeout >= 0)
                        {
                            // try for at least 1 second
                            if (i > (_ReceiveTimeout/ReceiveIntervall))
                            {
                                iRetVal = -1;
                                break;
                            }
                        }
                    }

                    // Reached only if the handler saw CR as the third byte. After a timeout the
                    // state is still 1, so 'N' is not sent.
                    if (_CommandState == 2)
                    {
                        bComm[0] = Convert.ToByte('N');
                        bComm[1] = 0x0d;

                        _SerialPort.Write(bComm, 0, 2);

                        // The loop below waits for the handler to leave state 2, which becomes 4
                        // on a good answer and 0 on a malformed one.
                        i = 0;

                        // wait for answer
                        while (_CommandState == 2)
                        {
                            System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            i++;
                            if (_ReceiveTimeout >= 0)
                            {
                                // try for at least 1 second
                                if (i > (_ReceiveTimeout / ReceiveIntervall))
                                {
                                    iRetVal = -1;
                                    break;
                                }
                            }
                        }
                    }

                    // A malformed answer ends the loop with state 0 while iRetVal is still 0, so
                    // this branch also runs with an empty _ReadData; the check below then turns
                    // the result into -3.
                    if (iRetVal == 0)
                    {
                        _CardNrId = _ReadData;
                        FormatCardIdNr();
                    }
                    else
                    {
                        _CardNrId = string.Empty;
                    }

                    if (_ReadCardNrError)
                    {
                        iRetVal = -3;
                    }
                }
                catch (System.Exception)
                {
                    // Catches exceptions from the discards or writes, such as a write timeout.
                    // Errors inside the handler are caught there and arrive only through
                    // _ReadCardNrError.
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
        /// Runs the same two-step exchange as ReadChipCardNumber but sends 'B' and stores the
        /// 12-character answer unformatted in _LibNumber. With the port closed, nothing is sent, 0
        /// is returned and _LibNumber keeps its old value.
        /// </summary>
        public int ReadLibraryNumber(CardType Type = TWN3LegicSerialChipReader_v1_4.CardType.Legic)
        {
          int iRetVal = 0;

          _ReadCardNrError = false;
          _ReadLen = 12;

          if (_SerialPort.IsOpen)
          {
            byte[] bComm = new byte[4];
            try
            {
              // empty buffers
              _SerialPort.DiscardInBuffer();
              _SerialPort.DiscardOutBuffer();

              bComm[0] = Convert.ToByte('T');
              bComm[1] = 0x0d;

              _CommandState = 1;
              _SerialPort.Write(bComm, 0, 2);

              int i = 0;

              // wait for "accepted"
              while (_CommandState == 1)
              {
                System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                i++;

                if (_ReceiveTimeout >= 0)
                {
                  // try for at least 1 second
                  if (i > (_ReceiveTimeout / ReceiveIntervall))
                  {
                    iRetVal = -1;
                    break;
                  }
                }
              }

              if (_CommandState == 2)
              {
                bComm[0] = Convert.ToByte('B');
                bComm[1] = 0x0d;

                _SerialPort.Write(bComm, 0, 2);

                i = 0;

                // wait for answer
                while (_CommandState == 2)
                {
                  System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                  if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                  i++;
                  if (_ReceiveTimeout >= 0)
                  {
                    // try for at least 1 second
                    if (i > (_ReceiveTimeout / ReceiveIntervall))
                    {
                      iRetVal = -1;
                      break;
                    }
                  }
                }
              }

              if (iRetVal == 0)
              {
                _LibNumber = _ReadData;
              }
              else
              {
                 _LibNumber = string.Empty;
              }

              if (_ReadCardNrError)
              {
                iRetVal = -3;
              }
            }
            catch (System.Exception)
            {
              _LibNumber = string.Empty;
              iRetVal = -2;
            }
          }

          return iRetVal;
        }


        /// <summary>
        /// Runs the same 'T' handshake, then sends 'C', whose answer may be shorter than _ReadLen:
        /// state 3 makes the handler keep everything before the first CR among up to 15 bytes.
        /// _CardSerialNumber is cleared first, so with the port closed it is empty and the result
        /// is 0.
        /// </summary>
        virtual public int ReadCardSerialNumber(CardType Type = TWN3LegicSerialChipReader_v1_4.CardType.Legic)
        {
            int iRetVal = 0;

            _ReadCardNrError = false;
            _ReadLen = 14;
            _CardSerialNumber = String.Empty;
            if (_SerialPort.IsOpen)
            {
                byte[] bComm = new byte[4];
                try
                {
                    // empty buffers
                    _SerialPort.DiscardInBuffer();
                    _SerialPort.DiscardOutBuffer();

                    bComm[0] = Convert.ToByte('T');
                    bComm[1] = 0x0d;

                    _CommandState = 1;
                    _SerialPort.Write(bComm, 0, 2);

                    int i = 0;

                    // wait for "accepted"
                    while (_CommandState == 1)
                    {
                        System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        i++;

                        if (_ReceiveTimeout >= 0)
                        {
                            // try for at least 1 second
                            if (i > (_ReceiveTimeout / ReceiveIntervall))
                            {
                                iRetVal = -1;
                                break;
                            }
                        }
                    }

                    if (_CommandState == 2)
                    {
                      // Switching to state 3 before writing 'C' selects the CR-terminated parse;
                      // in state 2 the handler would require exactly 14 characters plus CR.
                      _CommandState = 3;
                      bComm[0] = Convert.ToByte('C');
                      bComm[1] = 0x0d;

                      _SerialPort.Write(bComm, 0, 2);

                      i = 0;

                      // wait for answer
                      while (_CommandState == 3)
                      {
                        System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        i++;
                        if (_ReceiveTimeout >= 0)
                        {
                          // try for at least 1 second
                          if (i > (_ReceiveTimeout / ReceiveIntervall))
                          {
                            iRetVal = -1;
                            break;
                          }
                        }
                      }
                    }

                    if (iRetVal == 0)
                    {
                        _CardSerialNumber = _ReadData;
                    }
                    else
                    {
                      _CardSerialNumber = string.Empty;
                    }

                    if (_ReadCardNrError)
                    {
                        iRetVal = -3;
                    }
                }
                catch (System.Exception)
                {
                  _CardSerialNumber = string.Empty;
                  iRetVal = -2;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Stores nothing and always reports success.
        /// </summary>
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // to be implemented in subclasses
            return 0;
        }

        /// <summary>
        /// Passes 0 to the base Write as the byte count, whatever NrOfBytes holds.
        /// </summary>
        public override int Write(int iBlockNr, int NrOfBytes, Byte[] bData)
        {
            // not useful, there is no write function, but new Method is needed
            return base.Write(iBlockNr, 0, bData);
        }

        public override int AuthenticateToWrite(Byte BlockNr, char KeyType, Byte KeyNumber)
        {
            // to be implemented in subclasses
            return -1;
        }

        public override int Read(int iBlockNr, int NrOfBytes, ref Byte[] bData)
        {
            // to be implemented in subclasses
            bData = null;
            // Block reads are not served by this class: bData is set to null and the result is -1.
            return -1;
        }

        public override int AuthenticateToRead(Byte BlockNr, char KeyType, Byte KeyNumber)
        {
            // to be implemented in subclasses
            return base.AuthenticateToRead(BlockNr, KeyType, KeyNumber);
        }

        /// <summary>
        /// Re-entrancy guard that is set while a handler call is reading, so an event-driven call
        /// and a polling call from a read loop do not consume the same bytes.
        /// </summary>
        private bool bfInReceive = false;
        protected void sp_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                if (_SerialPort == null)
                {
                    //not available?!?!
                    //Ignore data, that is not wanted
                    return;
                }
                if (!(_SerialPort.IsOpen))
                {
                    //port is not open - no data
                    //Ignore data, that is not wanted
                    return;
                }

                if (bfInReceive)
                {
                    return;
                }

                // In states 0 and 4 no request is pending, so the bytes stay in the input buffer
                // until the next read method discards them.
                if (_CommandState == 0 || _CommandState > 3)
                {
                    //Ignore data, that is not wanted
                    return;
                }

                bfInReceive = true;

                byte[] bData = null;

                // The buffer holds _ReadLen bytes plus the CR, for example 13 for 12 or 15 for 14,
                // and at least 4, so the three-byte reply to 'T' always fits.
                if (_ReadLen < 3)
                {
                    bData = new byte[4];
                }
                else
                {
                    bData = new byte[_ReadLen + 1];
                }

                // A short pause lets more of the reply be buffered before the length checks below.
                System.Threading.Thread.Sleep(TWN3LegicSerialChipReader_v1_4.ReceiveIntervall);

                for (int i = 0; i < bData.Length; i++)
                {
                    bData[i] = 0x00;
                }

                // The loop stops early only when _ReadLen bytes are waiting; otherwise it runs all
                // ten 20 ms rounds, about 200 ms, before reading the three-byte reply.
                if (_CommandState == 1)
                {
                    //wait for 200ms until READY - immediately 
                    for (int i = 0; i < TWN3LegicSerialChipReader_v1_4.ReceiveIntervall; i++)
                    {
                        if (_SerialPort.BytesToRead >= _ReadLen)
                        {
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(20);
                        }
                    }

                    // Read may return fewer than 3 bytes. Index 2 then stays 0, the state stays 1
                    // and the read loop keeps polling. Only the third byte is checked.
                    _SerialPort.Read(bData, 0, 3);

                    if (bData[2] == 0x0d)
                    {
                        _CommandState = 2;
                    }
                }
                else if (_CommandState == 2)
                {
                    //wait for 200ms until data is transmitted
                    for (int i = 0; i < TWN3LegicSerialChipReader_v1_4.ReceiveIntervall; i++)
                    {
                        if (_SerialPort.BytesToRead >= (_ReadLen + 1))
                        {
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(20);
                        }
                    }

                    // Example with _ReadLen 12: 13 bytes with CR at index 12 give a 12-character
                    // _ReadData. A short read leaves index 12 at 0 and counts as an error.
                    _SerialPort.Read(bData, 0, _ReadLen + 1);

                    if (bData[_ReadLen] == 0x0d)
                    {
                        _ReadData = "";
                        for (int i = 0; i < _ReadLen; i++)
                        {
                            // Each byte is cast to the char with the same code, without any text
                            // decoding.
                            _ReadData += (char)(bData[i]);
                        }

                        _CommandState = 4;
                    }
                    else
                    {
                        // The reset to state 0 also ends the read method's wait loop at once.
                        _ReadCardNrError = true;
                        _ReadData = "";
                        _CommandState = 0;
                    }
                }
                else if (_CommandState == 3)
                {
                  //wait for 200ms until data is transmitted
                  for (int i = 0; i < TWN3LegicSerialChipReader_v1_4.ReceiveIntervall; i++)
                  {
                    if (_SerialPort.BytesToRead >= (_ReadLen+1))
                    {
                      break;
                    }
                    else
                    {
                      System.Threading.Thread.Sleep(20);
                    }
                  }

                  // The count actually read is kept so that the CR search below looks only at
                  // received bytes.
                  int i1 = _SerialPort.Read(bData, 0, _ReadLen + 1);

                  int iEndArrayIndex = -1;
                  if (i1 > 0)
                  {
                    for (int j = 0; j < i1; j++)
                    {
                      if (bData[j] == 0x0d)
                      {
                        iEndArrayIndex = j;
                        break;
                      }
                    }
                  }

                  // Example: reading 0123456789 followed by CR, 11 bytes, finds CR at index 10, so
                  // _ReadData gets the 10 characters before it. With no CR among the bytes read,
                  // the answer is treated as an error.
                  if (iEndArrayIndex >= 0)
                  {
                    _ReadData = "";
                    for (int k = 0; k < iEndArrayIndex; k++)
                    {
                      _ReadData += (char)(bData[k]);
                    }

                    _CommandState = 4;
                  }
                  else
                  {
                    _ReadCardNrError = true;
                    _ReadData = "";
                    _CommandState = 0;
                  }
                }
            }
            catch (System.Exception)
            {
                // Any exception, such as a read timeout after 1500 ms, is reported like a
                // malformed answer.
                _ReadCardNrError = true;
                _ReadData = "";
                _CommandState = 0;
            }

            // Every path that set the flag reaches this line, because exceptions are caught above
            // and the early returns happen before the flag is set.
            bfInReceive = false;
        }
    }
}
