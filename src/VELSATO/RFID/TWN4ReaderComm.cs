/*
 * Drives a TWN4 reader either through its own serial port or through an EasyPrinterComm printer,
 * and sends each send, receive, flush and open check to a ser_ or prn_ helper chosen by
 * _ActiveCom. On the serial path, each exchange creates a one-slot semaphore. The port's
 * DataReceived event copies the answer into bRetData and releases the semaphore, and
 * WaitForSyncAnswer blocks on it. On the printer path, firmware 419 or higher selects
 * MODE_PRINTER. In that mode commands are AES-encrypted inside an ESC "%U" frame, and 258-byte
 * answers are decrypted into bRetDataTmp, where later ReceiveData calls read them. Older firmware
 * puts the printer into transparent mode instead, and Close undoes the flag changes that Open
 * made.
 */
using System;
using VELSATO.RFID;
using VELSATO.Interface;
using System.Threading;
using VELSATO.Printer;
using VELSATO.Crypto;
using System.Security.Cryptography;

namespace VELSATO.RFID
{
    public abstract class TWN4ReaderComm : BasicChipReader
    {
        public enum ReaderInterface { SerialInterface, PrinterInterface };

        /// <summary>
        /// Only Open(BasicPrinter) with firmware 419 or higher sets MODE_PRINTER. That mode turns
        /// on encryption in DataToSend and in prn_DataToSend.
        /// </summary>
        protected int _PrinterCommMode = PrinterCommModeEnum.MODE_232;
        /// <summary>
        /// The semaphore is recreated for each serial exchange and disposed by WaitForSyncAnswer.
        /// </summary>
        protected Semaphore _SemSyncAnswer = null;
        /// <summary>
        /// When this is false, DoSyncAnswer ignores incoming serial data and WaitForSyncAnswer does
        /// not block.
        /// </summary>
        protected bool _WaitForAnswer = true;
        /// <summary>
        /// The printer's own flag values, saved in Open(BasicPrinter) and written back in
        /// prn_Close.
        /// </summary>
        protected bool _WaitForAnswerBAK = false;
        protected bool _MessageToStateHandlerBAK = false;
        protected int _SemTimeout = 0;
        /// <summary>
        /// Shared outgoing buffer. Both DataToSend overloads write the encoded frame here before
        /// handing it to the active path.
        /// </summary>
        protected byte[] bCmdData = new byte[120000];
        /// <summary>
        /// Holds the latest raw answer, and iRetLen holds its byte count. Each new answer
        /// overwrites both.
        /// </summary>
        protected byte[] bRetData = new byte[8192];
        protected int iRetLen = 0;
        /// <summary>
        /// Sized for one printer-mode answer: 2 header bytes plus 256 decrypted bytes.
        /// prn_DataToSend fills it and prn_ReceiceData drains it.
        /// </summary>
        protected DataRingBuffer bRetDataTmp = new DataRingBuffer(258);
        protected SerialInterface _comPort = null;

        protected ReaderInterface _ActiveCom = ReaderInterface.SerialInterface;

        protected EasyPrinterComm _Printer = null;
        protected bool _PrinterInTransparentMode = false;

        /// <summary>
        /// These strings are turned into the AES IV and key bytes again on every encrypt and
        /// decrypt call in printer mode.
        /// </summary>
        private string IV = "AES_IV_PLACEHOLD";
        private string Key = "AES_KEY_PLACEHLD";

        public TWN4ReaderComm()
            : base()
        {
            _ActiveCom = ReaderInterface.SerialInterface;
            _Printer = null;
            _PrinterInTransparentMode = false;
        }

        public bool WaitForAnswer
        {
            get { return _WaitForAnswer; }
            set { _WaitForAnswer = value; }
        }


        public override int Open(string strPortName)
        {
            int RetVal = 0;
            _ActiveCom = ReaderInterface.SerialInterface;
            _PrinterCommMode = PrinterCommModeEnum.MODE_232;
            if (_comPort == null)
            {
                _comPort = new SerialInterface();
            }
            // If the port is already open, its settings are left unchanged and 0 is returned.
            if (!IsCommOpen())
            {
                string port = "";
                int baud = 9600;
                try
                {
                    // The name is expected as "PORT:BAUD", so "COM3:115200" gives COM3 at 115200.
                    // Without a colon, LastIndexOf returns -1 and Substring(0, -1) throws, so the
                    // port falls back to COM1.
                    port = strPortName.Substring(0, strPortName.LastIndexOf(":"));
                }
                catch
                {
                    port = "COM1";
                }
                try
                {
                    string sBaud = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
                    // Without a colon the whole name is parsed as the baud rate, which fails for a
                    // name like "COM3" and falls back to 9600.
                    baud = Convert.ToInt32(sBaud);
                }
                catch
                {
                    baud = 9600;
                }
                _comPort.Asyncron = false;
                _comPort.ComBaudRate = baud;
                _comPort.ComDataBits = 8;
                _comPort.MinDataToRead = 0;
                _comPort.ComParity = System.IO.Ports.Parity.None;
                _comPort.Port = port;
                _comPort.ComStopBits = System.IO.Ports.StopBits.One;
                _comPort.Timeout = 2000;
                // Removing the handler before adding it stops a repeated Open from attaching it
                // twice, which would copy each answer and release the semaphore twice.
                _comPort.DataReceived -= new DataReceivedEventHandler(_comPort_DataReceived);
                _comPort.DataReceived += new DataReceivedEventHandler(_comPort_DataReceived);
                _comPort.OpenPortHS(System.IO.Ports.Handshake.None);
                if (!IsCommOpen())
                {
                    RetVal = -1;
                }
            }
            return RetVal;
        }

        public override int Close()
        {
            int RetVal = 0;
            // Each path is closed according to _ActiveCom. The serial path always returns 0.
            if ((int)_ActiveCom == (int)ReaderInterface.SerialInterface)
            {
                ser_Close();
            }
            else
            {
                RetVal = prn_Close(RetVal);
            }
            return RetVal;
        }




        /// <summary>
        /// In MODE_PRINTER the first iInDataLen bytes are encrypted (PKCS7 padding) and framed as
        /// ESC, "%U", a 2-byte big-endian plaintext length, a 2-byte big-endian timeout, then the
        /// ciphertext. With 5 data bytes and the default timeout the header is ESC % U 0x00 0x05
        /// 0x00 0x40. In other modes the string is sent as it is.
        /// </summary>
        protected virtual int DataToSend(string strInData, int iInDataLen, int iRecvLen, int iTimeout = -1)
        {
            int RetVal = 0;
            string strData = "";

            if (_PrinterCommMode == PrinterCommModeEnum.MODE_PRINTER)
            {
                string strTimeout = "";
                if (iTimeout == -1)
                {
                    strTimeout = "\x00\x40";
                }
                else
                {
                    // Only the low 16 bits of the timeout are encoded, so 1000 becomes 0x03 0xE8.
                    strTimeout = ((char)((iTimeout & 0xFF00) >> 8)).ToString() + ((char)(iTimeout & 0x00FF)).ToString(); ;
                }

                byte[] bIV = new byte[IV.Length];
                StringUtils.StringToByteArray(IV, ref bIV);
                byte[] bKey = new byte[Key.Length];
                StringUtils.StringToByteArray(Key, ref bKey);
                byte[] bEncryptData = null;

                byte[] bInDataTmp = new byte[iInDataLen];
                StringUtils.StringToByteArray(strInData, ref bInDataTmp);
                AES_EasyPrinter Aes = new AES_EasyPrinter();
                Aes.EncryptData(bInDataTmp, out bEncryptData, bKey, bIV, PaddingMode.PKCS7);
                Aes.Dispose();
                Aes = null;

                uint datalen = (uint)iInDataLen;
                strData = "\x1B" + "%U" + ((char)((datalen & 0xFF00) >> 8)).ToString() + ((char)(datalen & 0x00FF)).ToString() + strTimeout + StringUtils.ConvertDataToString(bEncryptData, bEncryptData.Length, false);
                // The caller's expected length is replaced, because every printer-mode answer is
                // read as one 258-byte block.
                iRecvLen = 258;
            }
            else
            {
                strData = strInData;
            }

            // The send length is the length of the framed string, not iInDataLen.
            StringUtils.StringToByteArray(strData, ref bCmdData);
            if (_ActiveCom == ReaderInterface.PrinterInterface)
            {
                RetVal = prn_DataToSend(strData.Length, iRecvLen, iTimeout, RetVal);
            }
            else
            {
                RetVal = ser_DataToSend(strData.Length, iRecvLen, iTimeout, RetVal);
            }

            return RetVal;
        }



        /// <summary>
        /// Same framing as the string overload, except that bytes are copied directly. Outside
        /// printer mode the whole array is converted, so the sent length is the array's length.
        /// </summary>
        protected virtual int DataToSend(byte[] bInData, int iInDataLen, int iRecvLen, int iTimeout = -1)
        {
            int RetVal = 0;
            string strData = "";

            if (_PrinterCommMode == PrinterCommModeEnum.MODE_PRINTER)
            {
                string strTimeout = "";
                if (iTimeout == -1)
                {
                    strTimeout = "\x00\x40";
                }
                else
                {
                    strTimeout = ((char)((iTimeout & 0xFF00) >> 8)).ToString() + ((char)(iTimeout & 0x00FF)).ToString(); ;
                }
                byte[] bIV = new byte[IV.Length];
                StringUtils.StringToByteArray(IV, ref bIV);
                byte[] bKey = new byte[Key.Length];
                StringUtils.StringToByteArray(Key, ref bKey);
                byte[] bEncryptData = null;

                byte[] bInDataTmp = new byte[iInDataLen];
                Buffer.BlockCopy(bInData, 0, bInDataTmp, 0, iInDataLen);
                AES_EasyPrinter Aes = new AES_EasyPrinter();
                Aes.EncryptData(bInDataTmp, out bEncryptData, bKey, bIV, PaddingMode.PKCS7);
                Aes.Dispose();
                Aes = null;

                uint datalen = (uint)iInDataLen;
                strData = "\x1B" + "%U" + ((char)((datalen & 0xFF00) >> 8)).ToString() + ((char)(datalen & 0x00FF)).ToString() + strTimeout + StringUtils.ConvertDataToString(bEncryptData, bEncryptData.Length, false);
                iRecvLen = 258;
            }
            else
            {
                strData = StringUtils.ByteArrayToString(bInData);
            }

            StringUtils.StringToByteArray(strData, ref bCmdData);
            if (_ActiveCom == ReaderInterface.PrinterInterface)
            {
                RetVal = prn_DataToSend(strData.Length, iRecvLen, iTimeout, RetVal);
            }
            else
            {
                RetVal = ser_DataToSend(strData.Length, iRecvLen, iTimeout, RetVal);
            }

            return RetVal;
        }



        /// <summary>
        /// The result depends on the path. Printer mode reads from the decrypted ring buffer, the
        /// printer's other mode reads from the printer, and the serial path waits for the
        /// DataReceived event.
        /// </summary>
        protected int ReceiveData(int Cnt)
        {
            int RetVal = 0;
            if (_ActiveCom == ReaderInterface.PrinterInterface)
            {
                RetVal = prn_ReceiceData(Cnt);
            }
            else
            {
                RetVal = ser_ReceiceData(Cnt);
            }
            return RetVal;
        }

        protected bool IsCommOpen()
        {
            bool RetVal = false;
            if (_ActiveCom == ReaderInterface.PrinterInterface)
            {
                RetVal = prn_IsCommOpen();
            }
            else
            {
                RetVal = ser_IsCommOpen();
            }
            return RetVal;
        }

        protected void FlushBuffer()
        {
            if (_ActiveCom == ReaderInterface.PrinterInterface)
            {
                prn_FlushBuffer();
            }
            else
            {
                ser_FlushBuffer();
            }
        }
        #region Not Supported Methods

        /// <summary>
        /// These overrides do nothing and report success.
        /// </summary>
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0;
        }

        public override int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return 0;
        }

        public override int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return 0;
        }
        #endregion


        #region serial communication
        private void ser_FlushBuffer()
        {
            if (_comPort != null)
            {
                _comPort.FlushBuffer();
            }
        }

        private void CreateWaitAnswerSemaphore()
        {
            DisposeWaitAnswerSemaphore();
            // The semaphore starts at 0 with a maximum of 1, so one Release lets one WaitOne
            // through. A second Release before the wait throws SemaphoreFullException.
            _SemSyncAnswer = new Semaphore(0, 1);
        }

        private void DisposeWaitAnswerSemaphore()
        {
            if (_SemSyncAnswer != null)
            {
                _SemSyncAnswer.Close();
                _SemSyncAnswer = null;
                GC.Collect();
            }

        }

        /// <summary>
        /// Blocks only in synchronous mode with _WaitForAnswer set; otherwise it returns true at
        /// once. It always disposes the semaphore afterwards, so every exchange needs a new
        /// CreateWaitAnswerSemaphore call first.
        /// </summary>
        protected virtual bool WaitForSyncAnswer()
        {
            bool RetVal = true;
            if (!_comPort.Asyncron && _WaitForAnswer)
            {
                RetVal = _SemSyncAnswer.WaitOne();
            }
            DisposeWaitAnswerSemaphore();
            return RetVal;
        }

        private void _comPort_DataReceived(object sender, DataReceivedEventArgs e)
        {
            DoSyncAnswer(e);
        }

        protected void DoSyncAnswer(DataReceivedEventArgs e)
        {
            // Data is copied whenever waiting is on, even if no semaphore exists. In that case it
            // only overwrites bRetData and iRetLen.
            if (!_comPort.Asyncron && _WaitForAnswer)
            {
                Buffer.BlockCopy(e.Data, 0, bRetData, 0, e.BytesReceived);
                iRetLen = e.BytesReceived;
                if (_SemSyncAnswer != null)
                {
                    _SemSyncAnswer.Release(1);
                }
            }
        }

        private void ser_Close()
        {
            if (_comPort != null)
            {
                _comPort.ClosePort();
            }
        }

        private bool ser_IsCommOpen()
        {
            bool RetVal = false;
            if (_comPort != null)
            {
                RetVal = _comPort.IsOpen;
            }
            return RetVal;
        }

        private int ser_DataToSend(int iInDataLen, int iRecvLen, int iTimeout, int iRet)
        {

            // -1 asks for an answer of any length: the check iRetLen >= -1 is always true, so any
            // answer gives 0.
            if ((iRecvLen > 0) || (iRecvLen == -1))
            {
                CreateWaitAnswerSemaphore();
                if (iTimeout > 0)
                {
                    iRet = _comPort.SendWithReceive(bCmdData, iInDataLen, iRecvLen, iTimeout);
                    _SemTimeout = iTimeout;
                }
                else
                {
                    iRet = _comPort.SendWithReceive(bCmdData, iInDataLen, iRecvLen);
                    // Without an explicit timeout, twice the port timeout is stored, so the 2000
                    // ms set in Open gives 4000.
                    _SemTimeout = _comPort.Timeout * 2;
                }
                // A non-zero result from SendWithReceive is returned without waiting. The
                // semaphore is then left until the next CreateWaitAnswerSemaphore disposes it.
                if (iRet == 0)
                {
                    if (WaitForSyncAnswer())
                    {
                        if (iRetLen >= iRecvLen)
                        {
                            iRet = 0;
                        }
                        else
                        {
                            // -3 means an answer arrived but was shorter than expected; -2 means
                            // the wait failed.
                            iRet = -3;
                        }
                    }
                    else
                    {
                        iRet = -2;
                    }
                }
            }
            else
            {
                // When no answer is expected, the command is sent without a semaphore.
                iRet = _comPort.Send(bCmdData, iInDataLen);
            }
            return iRet;
        }

        private int ser_ReceiceData(int Cnt)
        {
            int RetVal = 0;
            bool tmpWaitForAnswer = _WaitForAnswer;
            // Waiting is forced on so DoSyncAnswer copies the data, and the caller's setting is
            // put back at the end.
            _WaitForAnswer = true;
            CreateWaitAnswerSemaphore();
            RetVal = _comPort.Receive(Cnt, 0);
            if (WaitForSyncAnswer())
            {
                RetVal = 0;
            }
            else
            {
                RetVal = -2;
            }
            // The final status comes only from this length check: 0 if iRetLen reaches Cnt,
            // otherwise -3. Earlier values are overwritten.
            if (iRetLen >= Cnt)
            {
                RetVal = 0;
            }
            else
            {
                RetVal = -3;
            }
            _WaitForAnswer = tmpWaitForAnswer;
            return RetVal;
        }

        #endregion

        #region Printer Comm
        public override int Open(BasicPrinter Printer)
        {
            int RetVal = 0;
            // Choosing this overload switches all routing to the printer, even if a serial port
            // was opened before.
            _ActiveCom = ReaderInterface.PrinterInterface;
            _PrinterCommMode = PrinterCommModeEnum.MODE_232;
            try
            {
                if (Printer != null)
                {
                    _Printer = (EasyPrinterComm)Printer;

                    RetVal = _Printer.Open();
                    if (RetVal == 0)
                    {
                        // The printer's flags are saved so prn_Close can restore them, then set so
                        // that answers return to this caller.
                        _WaitForAnswerBAK = _Printer.WaitForAnswer;
                        _MessageToStateHandlerBAK = _Printer.MessageToStateHandler;
                        _Printer.WaitForAnswer = true;
                        _Printer.MessageToStateHandler = false;

                        string strCmdRes = "";
                        RetVal = _Printer.GetFirmware(ref strCmdRes);
                        long lFirmwareVers = 0;
                        if (RetVal == 0)
                        {
                            try
                            {
                                // The version is parsed from the fifth character on, so a reply
                                // whose tail is "421" gives 421. A parse failure gives 0, which
                                // leads to transparent mode.
                                lFirmwareVers = Int64.Parse(strCmdRes.Substring(4));
                            }
                            catch
                            {
                                lFirmwareVers = 0;
                            }
                        }
                        if (lFirmwareVers >= 419)
                        {
                            _PrinterCommMode = PrinterCommModeEnum.MODE_PRINTER;
                        }
                        else
                        {
                            _PrinterCommMode = PrinterCommModeEnum.MODE_232;
                            // In this branch RetVal becomes the result of TransparentMode, which
                            // replaces any error from GetFirmware.
                            RetVal = _Printer.TransparentMode(true);
                            if (RetVal == 0)
                            {
                                _PrinterInTransparentMode = true;
                            }
                        }

                    }
                }
                else
                {
                    RetVal = -2;
                }
            }
            catch
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// Restores the saved printer flags and leaves transparent mode only in MODE_232. Otherwise
        /// the incoming RetVal is returned unchanged, which is 0 when called from Close.
        /// </summary>
        private int prn_Close(int RetVal)
        {
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = _WaitForAnswerBAK;
                _Printer.MessageToStateHandler = _MessageToStateHandlerBAK;
                if (_PrinterCommMode == PrinterCommModeEnum.MODE_232)
                {
                    RetVal = _Printer.TransparentMode(false);
                    if (RetVal == 0)
                    {
                        _PrinterInTransparentMode = false;
                    }
                }
            }
            return RetVal;
        }

        private bool prn_IsCommOpen()
        {
            bool RetVal = false;
            if (_Printer != null)
            {
                RetVal = _Printer.ComPort.IsOpen;
            }
            return RetVal;
        }

        private void prn_FlushBuffer()
        {
            if (_Printer != null)
            {
                _Printer.FlushReceiveBuffer();
            }
        }

        /// <summary>
        /// Sends bCmdData through the printer and, if an answer is expected, reads it into
        /// bRetData. A send failure passes the printer's code through, a read failure gives -2, and
        /// a short answer gives -3. With no printer it returns 0.
        /// </summary>
        private int prn_DataToSend(int iInDataLen, int iRecvLen, int iTimeout, int iRet)
        {
            int RetVal = 0;




            if (_Printer != null)
            {
                RetVal = _Printer.SendPrinterData(ref bCmdData, iInDataLen);
                if (RetVal == 0)
                {
                    if ((iRecvLen > 0) || (iRecvLen == -1))
                    {
                        RetVal = _Printer.ReadPrinterData(ref bRetData, iRecvLen, ref iRetLen);
                        if (RetVal == 0)
                        {
                            if (iRetLen >= iRecvLen)
                            {
                                if (_PrinterCommMode == PrinterCommModeEnum.MODE_PRINTER)
                                {
                                    // The ring buffer is emptied first, so it holds only this
                                    // answer.
                                    bRetDataTmp.FlushBuffer();
                                    byte[] bIV = new byte[IV.Length];
                                    StringUtils.StringToByteArray(IV, ref bIV);
                                    byte[] bKey = new byte[Key.Length];
                                    StringUtils.StringToByteArray(Key, ref bKey);
                                    byte[] bDecryptData = null;

                                    byte[] bRetDataEnc = new byte[256];
                                    // Bytes 2 to 257 are the encrypted part and are decrypted with
                                    // zero padding. The two header bytes are kept as received.
                                    Buffer.BlockCopy(bRetData, 2, bRetDataEnc, 0, 256);
                                    AES_EasyPrinter Aes = new AES_EasyPrinter();
                                    Aes.DecryptData(bRetDataEnc, out bDecryptData, bKey, bIV, PaddingMode.Zeros);
                                    Aes.Dispose();
                                    Aes = null;

                                    this.bRetDataTmp.AddData(bRetData[0]);
                                    this.bRetDataTmp.AddData(bRetData[1]);
                                    this.bRetDataTmp.AddData(bDecryptData, 256);
                                }
                                RetVal = 0;
                            }
                            else
                            {
                                RetVal = -3;
                            }
                        }
                        else
                        {
                            RetVal = -2;
                        }
                    }
                }
            }
            return RetVal;
        }

        private int prn_ReceiceData(int Cnt)
        {
            int RetVal = 0;
            // A Cnt of 0 or less reads nothing and returns 0.
            if (Cnt > 0)
            {
                if (_PrinterCommMode == PrinterCommModeEnum.MODE_PRINTER)
                {
                    // Cnt bytes are taken from the decrypted ring buffer into the start of
                    // bRetData. The result is -4 if fewer bytes are buffered and -5 if the read
                    // fails.
                    if (bRetDataTmp.DataCount >= Cnt)
                    {
                        int TmpVal = bRetDataTmp.ReadData(ref bRetData, Cnt);
                        if (TmpVal == 0)
                        {
                            RetVal = 0;
                        }
                        else
                        {
                            RetVal = -5;
                        }
                    }
                    else
                    {
                        RetVal = -4;
                    }
                }
                else
                {
                    // In transparent mode bytes are read straight from the printer: -2 if the read
                    // fails, -3 if fewer than Cnt bytes arrive.
                    RetVal = _Printer.ReadPrinterData(ref bRetData, Cnt, ref iRetLen);
                    if (RetVal == 0)
                    {
                        if (iRetLen >= Cnt)
                        {
                            RetVal = 0;
                        }
                        else
                        {
                            RetVal = -3;
                        }
                    }
                    else
                    {
                        RetVal = -2;
                    }
                }
            }
            return RetVal;
        }




        #endregion

    }
}
