/*
 * Reads a card number from a reader on a serial port through a request and a reply handled on two
 * threads. Open parses a "port:baud" string and attaches sp_DataReceived; ReadChipCardNumber sets
 * m_bfCommandSend, writes an 8-byte request and polls until the handler clears the flag or the
 * wait runs out. The handler either stores a six-digit hex number in m_strCardNumber or sets
 * _ReadCardNrError, which the caller turns into _CardNrId and a return code. Block reads, writes
 * and authentication return fixed codes or defer to the base class.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace VELSATO.RFID
{
    public class LegicReader : BasicChipReader
    {

        #region members

        private SerialPort m_cSerialPort = null;

        /// <summary>
        /// Set by ReadChipCardNumber and cleared by sp_DataReceived, which SerialPort raises on a
        /// separate thread.
        /// </summary>
        private bool m_bfCommandSend = false;

        private string m_strCardNumber = "";

        /// <summary>
        /// Reset at the start of each read and set by the handler on a wrong reply or on any
        /// exception, which turns the result into -3.
        /// </summary>
        private bool _ReadCardNrError = false;

        #endregion


        #region constructor


        public LegicReader()
            : base()
        {

            // init members
            m_cSerialPort = new System.IO.Ports.SerialPort();
            m_bfCommandSend = false;
            m_strCardNumber = "";
            _ReadCardNrError = false;

        }
        #endregion

        #region destructor

        /// <summary>
        /// destructor
        /// close serial port
        /// </summary>
        ~LegicReader()
        {
            if (m_cSerialPort.IsOpen)
            {
                m_cSerialPort.Close();
            }
            m_cSerialPort = null;
        }

        #endregion

        /// <summary>
        /// not used
        /// </summary>
        /// <returns></returns>
        protected override bool GetCardInReader()
        {
            return false;
        }

        /// <summary>
        /// open serial port
        /// </summary>
        /// <param name="strPortName"></param>
        /// <returns></returns>

        public override int Open(string strPortName)
        {
            string strComDevice = "";
            int iBaudRate = 9600;
            int iReturn = 0;

            // An already open port is left as configured, and 0 is returned.
            if (!m_cSerialPort.IsOpen)
            {

                // get device
                try
                {
                    // For "COM3:19200" this gives COM3 at 19200; without a colon Substring(0, -1)
                    // throws, giving COM1, and the whole string then fails as a baud rate, giving
                    // 9600.
                    strComDevice = strPortName.Substring(0, strPortName.LastIndexOf(":"));
                }
                catch
                {
                    strComDevice = "COM1";
                }

                // get baud rate
                try
                {
                    string strBaudRate = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    iBaudRate = Convert.ToInt32(strBaudRate);
                }
                catch
                {
                    iBaudRate = 9600;
                }

                m_cSerialPort.PortName = strComDevice;
                m_cSerialPort.BaudRate = iBaudRate;
                m_cSerialPort.DataBits = 8;
                m_cSerialPort.Parity = System.IO.Ports.Parity.None;
                m_cSerialPort.StopBits = System.IO.Ports.StopBits.One;
                m_cSerialPort.Handshake = System.IO.Ports.Handshake.None;

                // The handler is detached before it is attached, so it stays attached once even
                // when an earlier Open failed.
                m_cSerialPort.DataReceived -= new SerialDataReceivedEventHandler(sp_DataReceived);
                m_cSerialPort.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);
                m_cSerialPort.ReadTimeout = (1500);
                m_cSerialPort.WriteTimeout = (1500);
                // SerialPort.Open throws on a missing or busy port; the port then stays closed and
                // -1 is returned.
                try { m_cSerialPort.Open(); } catch { }

                if (!m_cSerialPort.IsOpen)
                {
                    iReturn = -1;
                }

            }
            return iReturn;
        }

 

        /// <summary>
        /// close serial port
        /// </summary>
        /// <returns></returns>
        public override int Close()
        {
            // Returns 0 after closing, -1 if the port was not open, and -2 once the finalizer has
            // set the port to null.
            if (m_cSerialPort != null)
            {
                if (m_cSerialPort.IsOpen)
                {
                    m_cSerialPort.DataReceived -= new SerialDataReceivedEventHandler(sp_DataReceived);
                    m_cSerialPort.Close();
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// read chip card number
        /// </summary>
        /// <returns></returns>
        public override int ReadChipCardNumber()
        {

            // Stays 0 if the port is closed, so nothing is sent and _CardNrId keeps its old value.
            int iReturn = 0;

            _ReadCardNrError = false;

            if (m_cSerialPort.IsOpen)
            {
                // The first byte, 7, counts the bytes that follow it; replies are read by the same
                // rule.
                byte[] bOut = new byte[8]; 
                bOut[0] = 0x7;  // Length
                bOut[1] = 0x32; // Read Command
                bOut[2] = 0x0;  // Header
                bOut[3] = 0x0;
                bOut[4] = 0x7; //Options
                bOut[5] = 0x1;
                bOut[6] = 0xFF;
                bOut[7] = 0xCC;


                try
                {
                    // Set before Write so that a reply handled before the loop starts still ends
                    // the loop.
                    m_bfCommandSend = true;
                    m_cSerialPort.Write(bOut, 0, 8);

                    int z = 0;
                    // 1000 passes of at least 10 ms each give a wait of at least 10 seconds; when
                    // IsMono is true the loop calls the handler itself whenever bytes are waiting.
                    while (m_bfCommandSend == true)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (IsMono && m_cSerialPort.BytesToRead > 0) sp_DataReceived(m_cSerialPort, null);
                        z = z + 1;
                        if (z > 1000) // timeout
                        {
                            iReturn = -1;
                            break;
                        }
                    }

                    if (iReturn == 0)
                    {
                        _CardNrId = m_strCardNumber;
                    }
                    else
                    {
                        _CardNrId = string.Empty;
                    }
                    // Checked last: a rejected reply yields -3, with _CardNrId already set to the
                    // empty m_strCardNumber.
                    if (this._ReadCardNrError) iReturn = -3;
                    
                }
                catch (Exception)
                {

                    // A failed Write, such as one exceeding the 1500 ms write timeout, returns -2.
                    _CardNrId = string.Empty;
                    iReturn = -2;
                }
            }
            return iReturn;
        }

        /// <summary>
        /// currently not used
        /// </summary>
        /// <param name="ChipreaderData"></param>
        /// <returns></returns>

        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0;
        }

        public override int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            return base.Write(iBlockNr, 0, bData);
        }

        public override int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return -1;
        }

        public override int Read(int iBlockNr, int NrOfBytes, ref byte[] bData)
        {
            bData = null;
            return -1;
        }

        public override int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return base.AuthenticateToRead(BlockNr, KeyType, KeyNumber);
        }


        /// <summary>
        /// m_bfCommandSend is cleared last, after the number or the error has been stored.
        /// </summary>
        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            try
            {

                byte[] bIn = new byte[256];

                // The 500 ms wait gives the rest of the reply time to arrive; a read that gets
                // nothing within the 1500 ms ReadTimeout throws and counts as an error.
                System.Threading.Thread.Sleep(500);
                bIn[0] = 0;
                m_cSerialPort.Read(bIn, 0, 1);

                if (bIn[0] > 0)
                {
                    // A length of at most 255 fits the 256-byte buffer starting at index 1; with a
                    // length of 0, bIn[1] stays 0 and the reply is rejected.
                    m_cSerialPort.Read(bIn, 1, bIn[0]);
                }

                // A reply is accepted only when its command byte echoes the 0x32 of the request.
                if (bIn[1] == 0x32) // card number
                {
                    // Each of bytes 6 to 8 becomes two lowercase hex digits, so 0x12, 0xAB and
                    // 0x05 give "12ab05".
                    m_strCardNumber = string.Format("{0:x2}{1:x2}{2:x2}", bIn[6], bIn[7], bIn[8]);
                }
                else
                {
                    _ReadCardNrError = true;
                    m_strCardNumber = "";
                }
            }
            catch (Exception )
            {
                _ReadCardNrError = true;
                m_strCardNumber = "";
            }

            m_bfCommandSend = false;
        }
    }




}
