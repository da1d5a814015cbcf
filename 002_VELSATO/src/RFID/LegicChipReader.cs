/*
 * Drives a LEGIC reader over a serial port. Open parses a "port:baud" string and opens the port,
 * ReadChipCardNumber sends one fixed command and waits, and the DataReceived handler parses the
 * reply into the card number. The two sides meet through m_bfCommandSend, the shared card-number
 * string and the error flag. The reader sets the flag before writing, and the handler clears it
 * once a reply or an error has been handled. Only reading the card number does work here; block
 * reads and write authentication return -1.
 */
using System;
using System.Management;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace VELSATO.RFID
{
    /// <summary>
    /// Adds two string values, SC and SSC, to the base reader data; both start empty.
    /// </summary>
    public class LegicChipReaderData : BasicChipReaderData
    {
        String _SC;
        String _SSC;

        public LegicChipReaderData() : base()
        {
            _SC = "";
            _SSC = "";
        }

        public String SC
        {
            get { return _SC; }
            set { _SC = value; }
        }
        public String SSC
        {
            get { return _SSC; }
            set { _SSC = value; }
        }

    }
    public class LegicReader : BasicChipReader
    {
        private SerialPort m_cSerialPort;
        /// <summary>
        /// True while a command is outstanding. ReadChipCardNumber polls it and sp_DataReceived
        /// clears it.
        /// </summary>
        private bool m_bfCommandSend;
        private String m_strCardNumber;
        /// <summary>
        /// Set by sp_DataReceived when the reply could not be read or did not match the command;
        /// reset at the start of each read.
        /// </summary>
        Boolean _ReadCardNrError;

        public LegicReader()
            : base()
        {
            m_cSerialPort = new System.IO.Ports.SerialPort();
            m_bfCommandSend = false;
            m_strCardNumber = "";
            _ReadCardNrError = false;
        }

        /// <summary>
        /// Closes the port if it is still open when the reader is collected.
        /// </summary>
        ~LegicReader()
        {
            if (m_cSerialPort.IsOpen)
            {
                m_cSerialPort.Close();
            }
            m_cSerialPort = null;
        }
 

        /// <summary>
        /// If the port is already open, nothing is reconfigured and 0 is returned. Exceptions from
        /// SerialPort.Open are not caught here.
        /// </summary>
        public override int Open(String strPortName)
        {
            String strCom;
            int iBaud;
            strCom = "";
            iBaud = 9600;
            int iRetValue = 0;
            if (!m_cSerialPort.IsOpen)
            {
                //split com and baud
                try
                {
                    // "COM3:19200" splits at the last colon into "COM3" and 19200. Without a
                    // colon, LastIndexOf gives -1 and Substring throws, so the port falls back to
                    // COM1.
                    strCom = strPortName.Substring(0, strPortName.LastIndexOf(":"));
                }
                catch
                {
                    strCom = "COM1";
                }

                try
                {
                    // Without a colon this takes the whole string, such as "COM3". That text does
                    // not convert, so the baud stays 9600.
                    String strBaud = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    iBaud = Convert.ToInt32(strBaud);
                }
                catch
                {
                    iBaud = 9600;
                }

                m_cSerialPort.PortName = strCom;
                m_cSerialPort.BaudRate = iBaud;
                m_cSerialPort.DataBits = 8;
                m_cSerialPort.Parity = System.IO.Ports.Parity.None;
                m_cSerialPort.StopBits = System.IO.Ports.StopBits.One;
                m_cSerialPort.Handshake = System.IO.Ports.Handshake.None;
                // Removing the handler before adding it keeps a single handler when Open runs
                // again after Close.
                m_cSerialPort.DataReceived -= new SerialDataReceivedEventHandler(sp_DataReceived);
                m_cSerialPort.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);

                m_cSerialPort.ReadTimeout = 1500;
                m_cSerialPort.WriteTimeout = 1500;
                //Öffne COM Port
                m_cSerialPort.Open();

                if (!m_cSerialPort.IsOpen)
                {
                    iRetValue = -1;
                }
            }
            return iRetValue;
        }
        /// <summary>
        /// Returns 0 when the port was open and is now closed, -1 when it was already closed, and
        /// -2 when there is no port object.
        /// </summary>
        public override int Close()
        {
            if (m_cSerialPort != null)
            {
                if (m_cSerialPort.IsOpen)
                {
                    m_cSerialPort.Close();
                    return 0;
                }
                return -1;
            }
            return -2;
        }

        /// <summary>
        /// A result of 0 means _CardNrId holds the number. A result of -1 means no reply came
        /// within about ten seconds (1000 polls of 10 ms). A closed port returns 0 and leaves
        /// _CardNrId as it was.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int iRetValue = 0;
            this._ReadCardNrError = false;
            if (m_cSerialPort.IsOpen)
            {
                /*0x07 0x32 0x00 0x00 0x07 0x01 0xFF 0xCC;*/
                byte[] CmdRData = new byte[8];
                CmdRData[0] = 0x07;
                CmdRData[1] = 0x32;
                CmdRData[2] = 0x00;
                CmdRData[3] = 0x00;
                CmdRData[4] = 0x07;
                CmdRData[5] = 0x01;
                CmdRData[6] = 0xFF;
                CmdRData[7] = 0xCC;


                try
                {

                    // The flag is set before writing, so a fast reply cannot clear it before the
                    // wait loop starts.
                    m_bfCommandSend = true;
                    m_cSerialPort.Write(CmdRData, 0, 8);
                    int iCount = 0;
                    while (m_bfCommandSend == true)
                    {
                        Thread.Sleep(10);
                        iCount++;
                        if (iCount > 1000)
                        {
                            iRetValue = -1;
                            break;
                        }
                    }
                    if (iRetValue == 0)
                    {
                        _CardNrId = this.m_strCardNumber;
                    }
                    else
                    {
                        _CardNrId = String.Empty;
                    }
                    // -3 when a reply came but could not be read or was not an answer to the read command. -2 when
                    // writing to the port failed.
                    if (_ReadCardNrError)
                    {
                        iRetValue = -3;
                    }
                }
                catch (Exception)
                {
                    _CardNrId = String.Empty;
                    iRetValue = -2;
                }
            }
            return iRetValue;
            
        }
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0;
        }

        public override int Write(int iBlockNr, int NrOfBytes, Byte[] bData)
        {
            return base.Write(iBlockNr, 0, bData);
        }
        /// <summary>
        /// The Legic reader offers no write authentication; the result is always -1.
        /// </summary>
        public override int AuthenticateToWrite(Byte BlockNr, Char KeyType, Byte KeyNumber)
        {
            return -1;
        }

        /// <summary>
        /// Block reads are not supported. Assigning null changes only the local parameter, so the
        /// caller's array is left as it was.
        /// </summary>
        public override int Read(int iBlockNr, int NrOfBytes, Byte[] bData)
        {
            bData = null;
            return -1;
        }

        public override int AuthenticateToRead(Byte BlockNr, Char KeyType, Byte KeyNumber)
        {
            return base.AuthenticateToRead(BlockNr, KeyType, KeyNumber);
        }

        /// <summary>
        /// Runs on the serial port's event thread. The 500 ms pause gives the rest of the reply
        /// time to arrive before it is read.
        /// </summary>
        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                Byte[] Cmd = new Byte[256];
                Thread.Sleep(500);
                Cmd[0] = 0x00;
                // The first byte is the reply length; that many more bytes are read into Cmd
                // starting at index 1.
                this.m_cSerialPort.Read(Cmd, 0, 1);
                if (Cmd[0] > 0)
                {
                    this.m_cSerialPort.Read(Cmd, 1, Cmd[0]);
                }
                // 0x32 equals the second byte of the command sent in ReadChipCardNumber, so only
                // replies to that command are accepted.
                if (Cmd[1] == 0x32)
                {
                    // Bytes 6 to 8 become six lowercase hex digits; for example, 0x0A, 0xB1, 0x03
                    // gives "0ab103".
                    this.m_strCardNumber = String.Format("{0:x2}{1:x2}{2:x2}", Cmd[6], Cmd[7], Cmd[8]);
                }
                else
                {
                    _ReadCardNrError = true;
                    m_strCardNumber = "";
                }
            }
            catch (Exception)
            {
                _ReadCardNrError = true;
                m_strCardNumber = "";
            }
            // Cleared on every path, errors included, so the polling loop in ReadChipCardNumber
            // ends.
            m_bfCommandSend = false;
        }

    }
}
