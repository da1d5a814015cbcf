/*
 * Drives a card printer over a BasicInterface port by building short escape-sequence commands,
 * sending them and, when a reply is expected, blocking on a semaphore until the port's
 * DataReceived event delivers the answer. DataToSend is the central path: it converts the command
 * into the shared bCmdData buffer, wraps it in an AES frame when encryption is on, clears the
 * collect buffer, creates a fresh semaphore and calls SendWithReceive or Send.
 * _comPort_DataReceived decrypts or reassembles the reply and hands it to HandleReceivedData,
 * whose DoSyncAnswer copies it into bRetData and releases the waiting sender before MessageEvent
 * is raised. The getters then read their values out of bRetData, so every command shares bCmdData,
 * bRetData, iRetLen and strCommand, and calls must not overlap. ComPort must be assigned before
 * any command, and many virtual methods here only return a PrinterError code without touching the
 * port.
 */
using System;
using System.Collections.Generic;
using VELSATO.Common;
using VELSATO.Interface;
using VELSATO.Crypto;

namespace VELSATO.Printer
{
    /// <summary>
    /// Base printer class holding the shared send/receive machinery and a generic command set; all
    /// public operations return an int taken from PrinterError, with 0 meaning success.
    /// </summary>
    public class BasicPrinter
    {
        /// <summary>
        /// Result codes returned as plain ints; zero is success and the negative values are reused
        /// loosely below, e.g. NOT_CLOSED for an unparsable reply or failed wait and ALREADY_OPEN
        /// for a short read or an invalid IP string.
        /// </summary>
        public enum PrinterError
        {
            NOT_AVAILABLE = -4,
            ALREADY_OPEN = -3,
            NOT_CLOSED = -2,
            NOT_OPENED = -1,
            NO_ERROR = 0,
            MARS_OFFSET = 10000
        }

        /// <summary>
        /// Bit masks for the single status byte returned by PrinterState; each constant is one bit,
        /// so several can be set at once and are tested with a bitwise AND.
        /// </summary>
        public const int CXM_PHOTO_SENSOR_PRINT_POS = 0x01;
        public const int CXM_PHOTO_SENSOR_FORNT_POS = 0x02;
        public const int CXM_PHOTO_SENSOR_BACK_POS = 0x04;
        public const int CXM_CARD_IN_PRINT_POS = 0x08;
        /// <summary>
        /// Value 0x10 (16) is also used by EncodeAes as the block size when rounding up the
        /// expected reply length.
        /// </summary>
        public const int CXM_PRINTING_IN_PROGRESS = 0x10;
        public const int CXM_CARD_PRINTED = 0x20;
        public const int CXM_RESERVED = 0x40;
        public const int CXM_ERROR = 0x80;

        #region Variables and Konstruktor
        /// <summary>
        /// Outgoing command buffer of 120000 bytes; every command is written from index 0,
        /// overwriting the previous one, and EncodeAes rewrites it in place.
        /// </summary>
        protected byte[] bCmdData;
        /// <summary>
        /// Reply buffer of 8192 bytes filled by DoSyncAnswer from index 0; bytes past iRetLen keep
        /// data from earlier replies, so readers that take a fixed count can see stale bytes.
        /// </summary>
        protected byte[] bRetData;
        /// <summary>
        /// Byte count of the last reply copied into bRetData; the open-ended getters parse exactly
        /// this many bytes.
        /// </summary>
        protected int iRetLen;
        protected DataRingBuffer Answer;
        /// <summary>
        /// When false, DoMessageEvent raises nothing, which silences reply logging as well as
        /// DoInfo, DoLog and DoState.
        /// </summary>
        protected bool _MessageToStateHandler;
        protected bool _PrintWithoutErase;
        protected bool _EdgeErase;
        /// <summary>
        /// Print areas collected by AddPrintArea and emptied by InitPrintData; this class only
        /// stores them.
        /// </summary>
        protected List<PrintArea> _ListPrintArea;
        /// <summary>
        /// Bitmaps collected by AddBitmap and emptied by InitPrintData; this class only stores
        /// them.
        /// </summary>
        protected List<BasicPrinterBitmap> _ListBitmap;

        /// <summary>
        /// Signals a synchronous reply from the receive side to the sending thread; it is recreated
        /// before each exchange and set to null afterwards, so between exchanges DoSyncAnswer finds
        /// null and skips the release.
        /// </summary>
        private System.Threading.Semaphore _SemSyncAnswer;
        /// <summary>
        /// Holds the wait time chosen in DataToSend: the caller's timeout when positive, otherwise
        /// twice the port timeout.
        /// </summary>
        private int _SemTimeout;

        //08.07.2021 - Changed to List<byte> instead of byte[]
        private List<byte> _CollectBuffer;

        /// <summary>
        /// When true, DataToSend wraps each command through EncodeAes and _comPort_DataReceived
        /// decrypts replies; PrinterReboot switches it off for its own command and restores it.
        /// </summary>
        protected bool _EncryptData;
        protected BasicInterface _comPort;
        /// <summary>
        /// Together with a non-asynchronous port this decides whether DataToSend blocks for a reply
        /// and whether DoSyncAnswer copies the reply into bRetData.
        /// </summary>
        protected bool _WaitForAnswer;
        /// <summary>
        /// Starts as a 1x1 24-bit RGB bitmap; the PrintDC getter calls CreatePrintDC before
        /// returning it.
        /// </summary>
        protected System.Drawing.Bitmap _PrintDC;
        /// <summary>
        /// Last command built as text; PrintCard appends a form feed to whatever this holds at that
        /// moment.
        /// </summary>
        protected string strCommand = "";

        /// <summary>
        /// Allocates the shared buffers and the first semaphore and sets defaults: messages on,
        /// encryption off, both erase options off; _WaitForAnswer keeps its default false, so
        /// replies are not awaited until WaitForAnswer is set.
        /// </summary>
        public BasicPrinter()
        {
            bCmdData = new byte[120000];
            bRetData = new byte[8192];
            Answer = new DataRingBuffer();
            _ListPrintArea = new List<PrintArea>();
            _ListBitmap = new List<BasicPrinterBitmap>();
            CreateWaitAnswerSemaphore();
            // Disposed in the finalizer; PrintDC hands out this same object to callers.
            _PrintDC = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            _MessageToStateHandler = true;
            _PrintWithoutErase = false;
            _EdgeErase = false;

            _EncryptData = false;
            _CollectBuffer = new List<byte>();
            
        }

        /// <summary>
        /// Finalizer releasing the lists, the semaphore and the bitmap; it runs on the finalizer
        /// thread, so nothing else should use the instance by then.
        /// </summary>
        ~BasicPrinter()
        {
            _ListPrintArea.Clear();
            _ListPrintArea = null;
            _ListBitmap.Clear();
            _ListBitmap = null;

            // Closes the semaphore so its wait handle is released even if no exchange was in
            // progress.
            DisposeWaitAnswerSemaphore();

            bCmdData = null;
            bRetData = null;
            Answer = null;
            _PrintDC.Dispose();
        }


        /// <summary>
        /// Disposes any previous semaphore first so only one instance exists; initial count 0 makes
        /// WaitOne block until DoSyncAnswer releases it, and the maximum of 1 allows a single
        /// pending release.
        /// </summary>
        private void CreateWaitAnswerSemaphore()
        {
            // Without this an old semaphore, possibly already released by a late reply, would stay
            // reachable and could satisfy the next wait.
            DisposeWaitAnswerSemaphore();
            _SemSyncAnswer = new System.Threading.Semaphore(0, 1);

        }

        /// <summary>
        /// Safe to call repeatedly because of the null check; setting the field to null makes
        /// DoSyncAnswer skip its release afterwards.
        /// </summary>
        private void DisposeWaitAnswerSemaphore()
        {
            if (_SemSyncAnswer != null)
            {
                _SemSyncAnswer.Close();
                _SemSyncAnswer = null;
                GC.Collect();
            }
        }
        #endregion Konstruktor

        #region Interface handling

        /// <summary>
        /// Keeps the subscribed delegate so the exact same instance can be removed from the old
        /// port when ComPort is replaced.
        /// </summary>
        private DataReceivedEventHandler aktHandler;

        public BasicInterface ComPort
        {
            get
            {
                return _comPort;
            }
            // Acts only when the port actually changes, so assigning the same port again cannot
            // subscribe the handler twice; the old port is detached first so its replies no longer
            // reach this printer.
            set
            {
                if (value != _comPort)
                {
                    if (_comPort != null)
                    {
                        _comPort.DataReceived -= aktHandler;
                    }
                    _comPort = value;
                    aktHandler = new DataReceivedEventHandler(_comPort_DataReceived);
                    _comPort.DataReceived += aktHandler;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Text form of the connection from GetComString: port name and baud rate for a serial
        /// port, the port name for a USB port, empty otherwise.
        /// </summary>
        public string ComString
        {
            get
            {
                return GetComString();
            }
        }

        /// <summary>
        /// Enables blocking for replies in DataToSend; ReceiveData forces it on temporarily
        /// regardless of this value.
        /// </summary>
        public bool WaitForAnswer
        {
            get
            {
                return _WaitForAnswer;
            }
            set
            {
                _WaitForAnswer = value;
            }
        }

        /// <summary>
        /// Calls CreatePrintDC with an empty command first; in this class that call changes nothing
        /// and the same bitmap is returned.
        /// </summary>
        public System.Drawing.Bitmap PrintDC
        {
            get
            {
                CreatePrintDC("");
                return _PrintDC;
            }
        }

        /// <summary>
        /// Gate for MessageEvent; when false all messages, including received-data logs, are
        /// dropped.
        /// </summary>
        public bool MessageToStateHandler
        {
            get
            {
                return _MessageToStateHandler;
            }
            set
            {
                _MessageToStateHandler = value;
            }
        }

        /// <summary>
        /// Only stored and returned here; nothing in this class reads the value.
        /// </summary>
        public bool EdgeErase
        {
            get
            {
                return _EdgeErase;
            }
            set
            {
                _EdgeErase = value;
            }
        }

        #endregion

        #region AES Crypto on CXM printer

        /// <summary>
        /// AES initialization vector
        /// </summary>
        protected string IV = "AES_IV__16_CHARS";

        /// <summary>
        /// AES Crypto Key
        /// </summary>
        protected string Key = "AES_KEY_16_CHARS";


        /// <summary>
        /// event handling of received data from the printer
        /// on plain or AES encrypted communication
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _comPort_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Routes each chunk from the port: timeouts go straight on; in encrypted mode a frame
            // made of a two-byte big-endian length plus that many cipher bytes is decrypted; in
            // plain mode chunks of an open-ended reply are collected until a carriage return. newe
            // stays null until a complete reply exists, so partial data causes no
            // HandleReceivedData call.
            DataReceivedEventArgs newe = null;
            byte[] tmpData = null;
            //05.08.2021:  this function is always called if data is handeled by receive-thread, maybe when timeout occures only
            if (e.TimeoutOccured)
            {
                // A timeout is passed on unchanged so HandleReceivedData can mark it with Res = 1
                // and DoSyncAnswer can still release a waiting sender without a complete reply.
                HandleReceivedData(e);
                return;
            }
            if (_EncryptData)
            {
                Int32 _iLen = -1;
                // BytesToReceive of -1 marks a reply of unknown length, so chunks are appended to
                // _CollectBuffer, which DataToSend clears before each send.
                if (e.BytesToReceive == -1)
                {
                
                    if (e.BytesReceived > 0)
                    {
                        for (int i = 0; i < e.BytesReceived; i++)
                        {
                                _CollectBuffer.Add(e.Data[i]);
                        }
                        // At least one byte beyond the two length bytes must be present before a
                        // frame is examined.
                        if (_CollectBuffer.Count > 2)
                        {
                            
                            if (_CollectBuffer.Count >= 2)
                            {
                                _iLen = 0;
                                // The first two collected bytes form a big-endian payload length;
                                // for example 0x00 0x20 gives 32, so the frame is complete once 34
                                // bytes are collected.
                                _iLen = ((int)(_CollectBuffer[0]) << 8);
                                _iLen += ((int)_CollectBuffer[1]);
                            }
                            if (_CollectBuffer.Count > 2)
                            {
                                // Completeness test: bytes collected beyond the announced length
                                // are ignored; if too few have arrived, nothing happens and the
                                // next chunk extends the buffer.
                                if (_CollectBuffer.Count - 2 >= _iLen)
                                {//jetzt haben wir ein vollstaendiges packet

                                    // Key and IV are converted from their strings for each packet,
                                    // giving byte arrays as long as the strings.
                                    byte[] tmpIV = new byte[IV.Length];
                                    Common.StringUtils.StringToByteArray(IV, ref tmpIV);

                                    byte[] tmpKey = new byte[Key.Length];
                                    Common.StringUtils.StringToByteArray(Key, ref tmpKey);

                                    byte[] encdata = new byte[_iLen];

                                    // Skips the two length bytes and copies exactly the announced
                                    // number of cipher bytes out of a snapshot of the collect
                                    // buffer.
                                    Buffer.BlockCopy(_CollectBuffer.ToArray(), 2, encdata, 0, _iLen);

                                    AES_EasyPrinter pc = new AES_EasyPrinter();

                                    // Decrypts with PKCS7 padding, the same mode EncodeAes uses
                                    // when sending.
                                    pc.DecryptData(encdata, out tmpData, tmpKey, tmpIV,System.Security.Cryptography.PaddingMode.PKCS7);
                                    pc.Dispose();
                                    pc = null;
                                    //some "zero" bytes may be sent before and after "CXM&"#4 so we looking for end line char
                                    for (int i = 0; i < tmpData.Length; i++)
                                    {
                                        // The reply ends at the first carriage return (13) and
                                        // excludes it; receiving is stopped so no further chunks
                                        // arrive, and any bytes before the real text stay in the
                                        // result because only the end is trimmed. If the plaintext
                                        // holds no CR, newe stays null and no reply is delivered.
                                        if (tmpData[i] == 13)
                                        {
                                            (sender as BasicInterface).StopReceiving();
                                            
                                            byte[] _tmpData = new byte[i];
                                            Buffer.BlockCopy(tmpData, 0, _tmpData, 0, i);
                                            newe = new DataReceivedEventArgs(e.BytesToReceive, _tmpData.Length, _tmpData, e.TimeoutOccured);
                                            break;
                                        }
                                    }
                                   
                                    
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Fixed-length case: the whole frame is expected in one event; with two or
                    // fewer bytes the length is never read, _iLen stays -1 and the frame is
                    // rejected below.
                    if (e.BytesReceived > 2)
                    {
                        _iLen = 0;
                        _iLen = ((int)(e.Data[0]) << 8);
                        _iLen += ((int)e.Data[1]);
                    }
                    // Example: 18 bytes received with a header announcing 16 passes, since 18 - 2
                    // >= 16; here the whole decrypted plaintext is forwarded without searching for
                    // a CR.
                    if (_iLen >= 0 && e.BytesReceived - 2 >= _iLen)
                    {//jetzt haben wir ein vollstaendiges packet

                        byte[] tmpIV = new byte[IV.Length];
                        Common.StringUtils.StringToByteArray(IV, ref tmpIV);

                        byte[] tmpKey = new byte[Key.Length];
                        Common.StringUtils.StringToByteArray(Key, ref tmpKey);

                        byte[] encdata = new byte[_iLen];

                        Buffer.BlockCopy(e.Data, 2, encdata, 0, _iLen);

                        AES_EasyPrinter pc = new AES_EasyPrinter();

                        pc.DecryptData(encdata, out tmpData, tmpKey, tmpIV,System.Security.Cryptography.PaddingMode.PKCS7);
                        pc.Dispose();
                        pc = null;
                                
                        newe = new DataReceivedEventArgs(e.BytesToReceive, tmpData.Length, tmpData, e.TimeoutOccured);
                    }
                }
                // Only a complete, decrypted reply reaches HandleReceivedData; partial frames are
                // dropped silently in this pass.
                if (newe != null)
                    HandleReceivedData(newe);
            }
            else
            {
                //08.07.2021 - Copy new data into collect buffer to analyse it if it has reached termination char "\r"
                if (e.BytesToReceive == -1)
                {
                    // Plain open-ended reply: each chunk is appended and the whole buffer is
                    // scanned from the start for a CR. Example: chunks "+01" then "5\r" collect to
                    // "+015\r", the CR sits at index 4 and a 4-byte reply "+015" is delivered.
                    if (e.BytesReceived > 0)
                    {
                        for (int i = 0; i < e.BytesReceived; i++)
                        {
                            _CollectBuffer.Add(e.Data[i]);
                        }
                        
                        
                        for (int i = 0; i < _CollectBuffer.Count; i++)
                        {
                            if (_CollectBuffer[i] == 13)
                            {
                                (sender as BasicInterface).StopReceiving();
                                byte[] _tmpData = new byte[i];
                                Buffer.BlockCopy(_CollectBuffer.ToArray(), 0, _tmpData, 0, i);
                                newe = new DataReceivedEventArgs(e.BytesToReceive, _tmpData.Length, _tmpData, e.TimeoutOccured);
                                HandleReceivedData(newe);
                                break;
                            }
                        }
                        // Returns after every chunk, so a chunk without CR produces no event and a
                        // synchronous sender keeps waiting for later data.
                        return;

                    }
                }
                else
                    HandleReceivedData(e);
            }
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Raised through DoMessageEvent for each received reply and for DoInfo, DoLog and DoState
        /// messages.
        /// </summary>
        public event PrinterMessageEventHandler MessageEvent;

        /// <summary>
        /// Reports one complete reply: Res is 1 for a timeout and 0 otherwise; the reply is
        /// synchronised to the waiting sender first and then logged as text and as hex.
        /// </summary>
        protected virtual void HandleReceivedData(DataReceivedEventArgs e)
        {
            string STR;

            int Res = 0;

            if (e.TimeoutOccured)
            {
                Res = 1;
            }

            // Running the sync first lets the sending thread resume while MessageEvent handlers
            // are still running on the receiving thread.
            DoSyncAnswer(e);

            STR = "(" + Common.StringUtils.ConvertDataToString(e.Data, e.BytesReceived, false) + ") :: " + Common.StringUtils.ConvertDataToHexString(e.Data, e.BytesReceived);
            DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgInfo, STR, e.Data, e.BytesReceived, Res));
        }

        /// <summary>
        /// Copies the reply into bRetData only when the port is synchronous and waiting is enabled;
        /// otherwise bRetData and iRetLen keep the previous reply. Buffer.BlockCopy throws if the
        /// reply is longer than the 8192-byte buffer.
        /// </summary>
        protected void DoSyncAnswer(DataReceivedEventArgs e)
        {
            if (!_comPort.Asyncron && _WaitForAnswer)
            {
                Buffer.BlockCopy(e.Data, 0, bRetData, 0, e.BytesReceived);

                iRetLen = e.BytesReceived;
                if (_SemSyncAnswer != null)
                {
                    // Releasing the semaphore wakes WaitForSyncAnswer; the field is null whenever
                    // no exchange is pending, which makes late replies harmless here.
                    _SemSyncAnswer.Release();
                }
            }
        }

        /// <summary>
        /// Blocks with no time limit until DoSyncAnswer releases the semaphore, and returns true at
        /// once when no reply is awaited. The semaphore is disposed in both cases, so every
        /// exchange must call CreateWaitAnswerSemaphore again, as DataToSend and ReceiveData do.
        /// </summary>
        protected virtual bool WaitForSyncAnswer()
        {
            bool bRes = true;
            if (!_comPort.Asyncron && _WaitForAnswer)
            {
                bRes = _SemSyncAnswer.WaitOne();
            }
            DisposeWaitAnswerSemaphore();
            return bRes;
        }

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread, which for received data is the
        /// thread that raised DataReceived.
        /// </summary>
        protected void DoMessageEvent(Object sender, PrinterMessageEventArgs e)
        {
            if (MessageEvent != null && _MessageToStateHandler)
            {
                MessageEvent.Invoke(sender, e);
            }
        }
        #endregion

        #region CPU communication

        /// <summary>
        /// Sends a text command and optionally waits for its reply. iRecvLen above 0 asks for that
        /// many bytes, -1 for an open-ended reply ended by CR, and 0 sends without reading. The
        /// result is the port's error code when sending fails, otherwise NO_ERROR or NOT_CLOSED
        /// depending on the wait.
        /// </summary>
        protected virtual int DataToSend(string strInData, int iInDataLen, int iRecvLen, int iID, int iTimeout = -1)
        {
            int iRet = (int)PrinterError.NO_ERROR;

            // The command overwrites bCmdData from index 0; iInDataLen is supplied by the caller
            // and must match the number of converted characters.
            StringUtils.StringToByteArray(strInData, ref bCmdData);
            if (_EncryptData)
            {
                // Replaces the plain command with an AES frame in place and updates both lengths
                // through ref, so the values used below are the encrypted ones.
                EncodeAes(ref iInDataLen, ref iRecvLen, ref bCmdData);
            }
            //08.07.2021 - Clear collect buffer before to receive new data
            _CollectBuffer.Clear();

            // A receive length of 0, or any negative value other than -1, takes the plain Send
            // path: no semaphore, no wait, and bRetData is left untouched.
            if ((iRecvLen > 0)||(iRecvLen == -1))
            {

                // The semaphore must exist before the send, because the reply can arrive on the
                // receive thread before SendWithReceive returns.
                CreateWaitAnswerSemaphore();
                // A positive caller timeout is forwarded to the port; otherwise the port uses its
                // own timeout.
                if (iTimeout > 0)
                {
                    iRet = _comPort.SendWithReceive(bCmdData, iInDataLen, iRecvLen, iTimeout);
                    _SemTimeout = iTimeout;
                }
                else
                {
                    iRet = _comPort.SendWithReceive(bCmdData, iInDataLen, iRecvLen);
                    _SemTimeout = _comPort.Timeout * 2; // we double the timeout, because there can be 2 receive events (first an AK or NAK, second the data string...)
                }
                // The wait only happens when the send succeeded; a nonzero send result is returned
                // unchanged.
                if (iRet == 0)
                {
                    if (WaitForSyncAnswer())
                    {
                        iRet = (int)PrinterError.NO_ERROR;
                    }
                    else
                    {
                        iRet = (int)PrinterError.NOT_CLOSED;
                    }
                }
            }
            else
            {
                // Fire-and-forget commands return whatever the port's Send reports.
                iRet = _comPort.Send(bCmdData, iInDataLen);
            }

            return iRet;
        }


        /// <summary>
        /// Builds the encrypted frame: ESC '|' 'A' 'C', the cipher length as two big-endian bytes,
        /// the plain length as two big-endian bytes, then the cipher bytes. Example: the 2-byte
        /// command ESC a pads to 16 cipher bytes, giving ESC | A C 00 10 00 02 followed by 16
        /// bytes, so iInDataLen becomes 24.
        /// </summary>
        private void EncodeAes(ref int iInDataLen, ref int iRecvLen, ref byte[] TargetBuffer)
        {
            byte[] IV1 = new byte[IV.Length];
            Common.StringUtils.StringToByteArray(IV, ref IV1);
            byte[] Key1 = new byte[Key.Length];
            Common.StringUtils.StringToByteArray(Key, ref Key1);

            byte[] tmpData = null;
            // The plain command is copied out before the header is written, because the header
            // overwrites the start of bCmdData.
            byte[] org = new byte[iInDataLen];
            Buffer.BlockCopy(bCmdData, 0, org, 0, iInDataLen);

            AES_EasyPrinter pc = new AES_EasyPrinter();

            pc.EncryptData(org, out tmpData, Key1, IV1, System.Security.Cryptography.PaddingMode.PKCS7);
            pc.Dispose();
            pc = null;

            int iPos = 0;
            bCmdData[iPos++] = 27;
            bCmdData[iPos++] = (byte)'|';
            bCmdData[iPos++] = (byte)'A';
            bCmdData[iPos++] = (byte)'C';
            // Only the low 16 bits of each length are kept, so lengths above 65535 would be
            // truncated in the header.
            bCmdData[iPos++] = (byte)((tmpData.Length & 0xFF00) >> 8);
            bCmdData[iPos++] = (byte)(tmpData.Length & 0xFF);
            bCmdData[iPos++] = (byte)((iInDataLen & 0xFF00) >> 8);
            bCmdData[iPos++] = (byte)(iInDataLen & 0xFF);

            // Both callers pass bCmdData as TargetBuffer, so header and cipher end up in the same
            // buffer.
            Buffer.BlockCopy(tmpData, 0, TargetBuffer, iPos, tmpData.Length);

            iInDataLen = tmpData.Length + iPos;
            // Only a fixed reply length is adjusted; -1 and 0 pass through. Example: 10 is rounded
            // up to 16 and then increased to 18, and 16 stays 16 before becoming 18.
            if (iRecvLen > 0)
            {
                //for AES we have to place the blocksize to the next 16 Byte block
                if (iRecvLen % CXM_PRINTING_IN_PROGRESS > 0)
                {
                    iRecvLen = iRecvLen + (CXM_PRINTING_IN_PROGRESS - iRecvLen % CXM_PRINTING_IN_PROGRESS);
                }
                //we increase the reveive length for the CR and "/0"
                iRecvLen += 2;
            }

        }

        /// <summary>
        /// Byte-array twin of the string overload with the same receive-length rules and result
        /// codes. The whole source array is copied into bCmdData, so it must fit in 120000 bytes;
        /// when called from SendPrinterData the source is bCmdData itself.
        /// </summary>
        protected virtual int DataToSend(byte[] bInData, int iInDataLen, int iRecvLen, int iID, int iTimeout = -1)
        {
            int iRet = (int)PrinterError.NO_ERROR;

            bInData.CopyTo(bCmdData, 0);

            if (_EncryptData)
            {
                EncodeAes(ref  iInDataLen, ref  iRecvLen, ref bCmdData);

            }
            //08.07.2021 - Clear collect buffer before to receive new data
            _CollectBuffer.Clear();

            if ((iRecvLen > 0)||(iRecvLen==-1))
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
                    _SemTimeout = _comPort.Timeout * 2; // we double the timeout, because there can be 2 receive events (first an AK or NAK, second the data string...)
                }

                if (iRet == 0)
                {
                    if (WaitForSyncAnswer())
                    {
                        iRet = (int)PrinterError.NO_ERROR;
                    }
                    else
                    {
                        iRet = (int)PrinterError.NOT_CLOSED;
                    }
                }
            }
            else
            {
                iRet = _comPort.Send(bCmdData, iInDataLen);
            }

            return iRet;
        }

        /// <summary>
        /// Reads Cnt more bytes without sending anything, used after a reply announced a following
        /// length. Waiting is forced on and restored afterwards; the result is NOT_AVAILABLE if the
        /// receive call fails, otherwise NO_ERROR when at least Cnt bytes arrived and ALREADY_OPEN
        /// when fewer did.
        /// </summary>
        private int ReceiveData(int Cnt)
        {
            int iRet;
            bool bWFAOld = _WaitForAnswer;
            _WaitForAnswer = true;
            // A fresh semaphore is needed because the previous exchange disposed its own in
            // WaitForSyncAnswer.
            CreateWaitAnswerSemaphore();
            iRet = _comPort.Receive(Cnt, 0);
            if (iRet == (int)PrinterError.NO_ERROR)
            {
                if (WaitForSyncAnswer())
                {
                    iRet = (int)PrinterError.NO_ERROR;
                }
                else
                {
                    iRet = (int)PrinterError.NOT_CLOSED;
                }
                // The final code depends only on the received length, so it replaces the wait
                // result set just above.
                if (iRetLen >= Cnt)
                {
                    iRet = (int)PrinterError.NO_ERROR;
                }
                else
                {
                    iRet = (int)PrinterError.ALREADY_OPEN;
                }
            }
            else
            {
                iRet = (int)PrinterError.NOT_AVAILABLE;
            }

            _WaitForAnswer = bWFAOld;
            return iRet;
        }
        #endregion


        #region Create DC
        /// <summary>
        /// Returns the command unchanged and leaves _PrintDC untouched in this class.
        /// </summary>
        public virtual string CreatePrintDC(string strCommand)
        {
            return strCommand;
        }
        #endregion

        #region Comfort functions

        /// <summary>
        /// Returns NOT_OPENED without touching the port in this class.
        /// </summary>
        public virtual int Open()
        {
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Returns NOT_CLOSED without touching the port in this class.
        /// </summary>
        public virtual int Close()
        {
            return (int)PrinterError.NOT_CLOSED;
        }


        /// <summary>
        /// Flushes stale input, sends ESC a expecting a 10-byte reply and converts exactly 10 bytes
        /// of bRetData, regardless of the result code or iRetLen, so a failed read yields leftover
        /// bytes.
        /// </summary>
        public virtual int GetFirmware(ref string Version)
        {
            int iRet = (int)PrinterError.NOT_OPENED;

            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "" + '\x001B' + "a";
                iRet = DataToSend(strCommand, 2, 10, 0);
                Version = StringUtils.ConvertDataToString(bRetData, 10, false);
            }
            return iRet;

        }

        /// <summary>
        /// Sends ESC $E expecting 5 reply bytes and converts the first 4 of them into ErrorNumber.
        /// </summary>
        public virtual int ReadErrorNumber(ref string ErrorNumber)
        {
            int iRet = (int)PrinterError.NOT_OPENED;

            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "" + '\x001B' + "$E";
                iRet = DataToSend(strCommand, 3, 5, 0);
                ErrorNumber = StringUtils.ConvertDataToString(bRetData, 4, false);
            }
            return iRet;
        }



        /// <summary>
        /// Send-only commands like this one use receive length 0 and return the port's Send result
        /// without waiting.
        /// </summary>
        public virtual int DisableFeed()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "2"; // ESC 2
                return DataToSend(strCommand, 2, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        public virtual int FeedCardFromFrontSlot()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "1"; // ESC 1
                return DataToSend(strCommand, 2, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        public virtual int FeedCardFromHopper()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "c"; // ESC c
                return DataToSend(strCommand, 2, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Sends the same ESC 2 sequence as DisableFeed.
        /// </summary>
        public virtual int AbortFeed()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "2"; // ESC 2
                return DataToSend(strCommand, 2, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }


        public virtual int ExitCard()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "3"; // ESC 3
                return DataToSend(strCommand, 2, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Appends form feed (0x0C) to strCommand as the previous command left it, so those bytes
        /// are sent again ahead of it unless strCommand was emptied, as SendPrinterData does. There
        /// is no port-open check here.
        /// </summary>
        public virtual int PrintCard()
        {
            strCommand = strCommand + '\x000C';
            return DataToSend(strCommand, strCommand.Length, 0, 0);

        }
        /// <summary>
        /// Only JIS_II is handled, mapped to track digit 3; other tracks give NOT_CLOSED without
        /// sending. The reply arrives in two steps: a 3-digit ASCII length with a 7000 timeout,
        /// then that many bytes via ReceiveData; Data keeps the length prefix, e.g. header "012"
        /// gives Data = "012" plus 12 characters.
        /// </summary>
        public virtual int ReadMagnetData(MagnetTrack Type, ref string Data)
        {
            int iTrack, iErg;

            iErg = (int)PrinterError.NOT_OPENED;
            Data = "";


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                if (Type == MagnetTrack.JIS_II)
                {
                    iTrack = 3;
                    iErg = (int)PrinterError.NO_ERROR;
                    strCommand = "" + '\x001B' + "$Mr" + iTrack.ToString();

                }
                else
                {
                    iErg = (int)PrinterError.NOT_CLOSED;
                }

                if (iErg == (int)PrinterError.NO_ERROR)
                {
                    iErg = DataToSend(strCommand, strCommand.Length, 3, 0, 7000);
                    if (iErg == (int)PrinterError.NO_ERROR)
                    {
                        int iLen = 0;
                        try
                        {
                            Data = StringUtils.ConvertDataToString(bRetData, 3, false);
                            // An unparsable length header yields Data "000" and skips the second
                            // read; three ASCII digits, at most 999, always fit Int16.
                            iLen = Convert.ToInt16(Data);
                        }
                        catch
                        {
                            Data = "000";
                            iLen = 0;
                        }
                        if (iLen > 0)
                        {
                            // The second read depends on bRetData being refilled by DoSyncAnswer,
                            // which ReceiveData ensures by forcing waiting on.
                            iErg = ReceiveData(iLen);
                            if (iErg == (int)PrinterError.NO_ERROR)
                            {
                                Data += StringUtils.ConvertDataToString(bRetData, iLen, false);
                            }
                        }
                    }
                    else
                    {
                        // A failed first exchange also reports "000" as Data alongside the error
                        // code.
                        Data = "000";
                    }

                }
                return (iErg);

            }
            return (iErg);

        }

        /// <summary>
        /// Returns NOT_OPENED without touching the port in this class.
        /// </summary>
        public virtual int ResetDirectionDetection()
        {
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Sends ESC # expecting an 8-byte reply and converts exactly 8 bytes of bRetData.
        /// </summary>
        public virtual int ReadDirectionDetection(ref string Data)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "" + '\x001B' + '#';
                iErg = DataToSend(strCommand, strCommand.Length, 8, 0);
                Data = StringUtils.ConvertDataToString(bRetData, 8, false);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// The Mifare and RFID methods below only return NOT_OPENED in this class; the ones with an
        /// output parameter set it to null or an empty string first.
        /// </summary>
        public virtual int MifareAuthenticate(byte BlockNumber, byte KeyType, byte[] KeyData)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;

            return (iErg);
        }
        public virtual int MifareRead(byte BlockNumber, ref byte[] BlockData)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;
            BlockData = null;


            return (iErg);
        }
        public virtual int MifareWrite(byte BlockNumber, byte[] BlockData)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;

            return (iErg);
        }
        public virtual int MifareUid(ref string UidData)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;

            return (iErg);
        }
        public virtual int ReadRfidCardNumber(ref string Data)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;


        }
        public virtual int ReadExtRfidCardNumber(ref string Data)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;


        }

        public virtual int ReadRfidCardData(ref string Data, int Mode = 0)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;


        }
        #endregion
        #region Status
        /// <summary>
        /// The counter methods in this region only return NOT_OPENED in this class; the readers set
        /// Data to an empty string first.
        /// </summary>
        public virtual int ReadCleaningCounter(ref string Data)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;

        }
        public virtual int ReadPrinterCounter(ref string Data)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;


        }
        public virtual int ReadPrintheadCounter(ref string Data)
        {
            Data = "";
            return (int)PrinterError.NOT_OPENED;



        }
        public virtual int ResetAllCounters()
        {
            return (int)PrinterError.NOT_OPENED;


        }
        public virtual int ResetPrintheadCounter()
        {
            return (int)PrinterError.NOT_OPENED;


        }


        /// <summary>
        /// Sends 0x1A and reads one status byte; test it with the CXM_ masks, e.g. 0x18 means card
        /// in print position plus printing in progress.
        /// </summary>
        public virtual int PrinterState(ref byte State)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001A';//Printer Status
                iErg = DataToSend(strCommand, strCommand.Length, 1, 0);
                State = bRetData[0];
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Sends ESC r1 without waiting for an answer.
        /// </summary>
        public virtual int PrinterReset1()
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand = strCommand + '\x001B' + "r1";//Reset
                iErg = DataToSend(strCommand, strCommand.Length, 0, 0);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// The 240 timeout has no effect here because a receive length of 0 takes the Send path in
        /// DataToSend.
        /// </summary>
        public virtual int PrinterReset2()
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand = strCommand + '\x001B' + "r2";//Reset
                iErg = DataToSend(strCommand, strCommand.Length, 0, 240);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Same as PrinterReset2 but sends ESC r3; the 240 timeout is again unused on the Send
        /// path.
        /// </summary>
        public virtual int PrinterReset3()
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand = strCommand + '\x001B' + "r3";//Reset
                iErg = DataToSend(strCommand, strCommand.Length, 0, 240);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// The restart command is always sent unencrypted: the encryption flag is switched off
        /// around the call and restored afterwards.
        /// </summary>
        public virtual int PrinterReboot()
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand = strCommand + '\x001B' + "$R";//Printersoftware restart
                bool EncOld = _EncryptData;
                _EncryptData = false;
                iErg = DataToSend(strCommand, strCommand.Length, 0, 0);
                _EncryptData = EncOld;
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Returns NOT_OPENED without touching the port in this class.
        /// </summary>
        public virtual int TransparentMode(bool bOn)
        {
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Both bounds are clamped to 100..999 so D3 always yields three digits; e.g. From 50 and
        /// To 1200 send ESC d followed by "100999".
        /// </summary>
        public virtual int SendPrintArea(int From, int To)
        {
            From = (From > 999 ? 999 : (From < 100 ? 100 : From));
            To = (To > 999 ? 999 : (To < 100 ? 100 : To));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "d" + From.ToString("D3") + To.ToString("D3");
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same clamping and format as SendPrintArea, with command letter e.
        /// </summary>
        public virtual int SendEraseArea(int From, int To)
        {
            From = (From > 999 ? 999 : (From < 100 ? 100 : From));
            To = (To > 999 ? 999 : (To < 100 ? 100 : To));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "" + '\x001B' + "e" + From.ToString("D3") + To.ToString("D3");
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// The step count is sent as three big-endian characters, so only the low 24 bits are kept;
        /// e.g. 300 = 0x00012C becomes the characters 0x00, 0x01, 0x2C.
        /// </summary>
        public virtual int MoveCardForward(int iSteps)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand += "" + '\x001B' + "j" + (char)((iSteps & 0xFF0000) >> 16) + (char)((iSteps & 0xFF00) >> 8) + (char)(iSteps & 0xFF);

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same 24-bit step encoding as MoveCardForward, with command letter k.
        /// </summary>
        public virtual int MoveCardBackward(int iSteps)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand += "" + '\x001B' + "k" + (char)((iSteps & 0xFF0000) >> 16) + (char)((iSteps & 0xFF00) >> 8) + (char)(iSteps & 0xFF);

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;

        }

        /// <summary>
        /// Returns NOT_OPENED without touching the port in this class.
        /// </summary>
        public virtual int SetDisplayContent(bool bAuto, string szDisplayData)
        {
            return (int)PrinterError.NOT_OPENED;
        }
        #endregion
        #region Factory Settings
        /// <summary>
        /// Clamps to -500..500 and always sends a sign plus three digits: positives get an explicit
        /// '+', while D3 on a negative already adds '-', so 42 becomes "+042" and -42 becomes
        /// "-042".
        /// </summary>
        public virtual int SetFactoryCardPositionOffset(int iValue)
        {
            iValue = (iValue > 500 ? 500 : (iValue < -500 ? -500 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "%Oc+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "%Oc" + iValue.ToString("D3");
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Requests an open-ended reply ended by CR and parses iRetLen bytes as an integer, e.g.
        /// "+015" gives 15. Unparsable text sets Value to 0 and returns NOT_CLOSED; if the exchange
        /// itself failed, the parse still runs on whatever bRetData holds.
        /// </summary>
        public virtual int GetFactoryCardPositionOffset(ref int Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oc";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Same clamping and signed three-digit format as SetFactoryCardPositionOffset, with
        /// command "%Or".
        /// </summary>
        public virtual int SetFactoryReCardPositionOffset(int iValue)
        {
            iValue = (iValue > 500 ? 500 : (iValue < -500 ? -500 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "%Or+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "%Or" + iValue.ToString("D3");
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same open-ended read and parse as GetFactoryCardPositionOffset, with command "%or".
        /// </summary>
        public virtual int GetFactoryReCardPositionOffset(ref int Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%or";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Same clamping and signed format, command "%OP".
        /// </summary>
        public virtual int SetFactoryHeadPositionOffset(int iValue)
        {
            iValue = (iValue > 500 ? 500 : (iValue < -500 ? -500 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "%OP+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "%OP" + iValue.ToString("D3");
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same open-ended read and parse, command "%oP".
        /// </summary>
        public virtual int GetFactoryHeadPositionOffset(ref int Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oP";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Same clamping and signed format, command "%Op".
        /// </summary>
        public virtual int SetChipcardPositionOffset(int iValue)
        {
            iValue = (iValue > 500 ? 500 : (iValue < -500 ? -500 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "%Op+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "%Op" + iValue.ToString("D3");
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same open-ended read and parse, command "%op".
        /// </summary>
        public virtual int GetChipcardPositionOffset(ref int Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%op";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }
        /// <summary>
        /// Returns NOT_OPENED without touching the port or Value in this class.
        /// </summary>
        public virtual int GetPrintEnergyPrintheadCorrectionOffset(ref int Value)
        {
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Empties State and returns NOT_OPENED in this class.
        /// </summary>
        public virtual int GetPrintheadState(ref string State)
        {
            State = "";

            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Clamps to -100..100 and sends a sign plus three digits, e.g. 7 becomes "+007" and -100
        /// stays "-100".
        /// </summary>
        public virtual int SetPrintEnergy(int iValue)
        {
            iValue = (iValue > 100 ? 100 : (iValue < -100 ? -100 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "$Op+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "$Op" + iValue.ToString("D3");
                }

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same clamping and signed format for erase energy, command "$Oe".
        /// </summary>
        public virtual int SetEraseEnergy(int iValue)
        {
            iValue = (iValue > 100 ? 100 : (iValue < -100 ? -100 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "$Oe+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "$Oe" + iValue.ToString("D3");
                }

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Open-ended read parsed as an integer; unparsable text gives 0 and NOT_CLOSED.
        /// </summary>
        public virtual int GetPrintEnergy(ref int Value)
        {
            int iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "$op";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Same clamping and signed format, command "$OP".
        /// </summary>
        public virtual int SetFactoryPrintEnergy(int iValue)
        {
            iValue = (iValue > 100 ? 100 : (iValue < -100 ? -100 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "$OP+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "$OP" + iValue.ToString("D3");
                }

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same clamping and signed format, command "$OT".
        /// </summary>
        public virtual int SetTemporaryPrintEnergy(int iValue)
        {
            iValue = (iValue > 100 ? 100 : (iValue < -100 ? -100 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "$OT+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "$OT" + iValue.ToString("D3");
                }

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same open-ended read and parse, command "$oP".
        /// </summary>
        public virtual int GetFactoryPrintEnergy(ref int Value)
        {
            int iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "$oP";
                iErg = DataToSend(strCommand, strCommand.Length, -1, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// The byte is appended as a single raw character rather than as digits.
        /// </summary>
        public virtual int SetChipreaderType(byte bValue)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";

                strCommand = strCommand + '\x001B' + "%OC" + (char)(bValue);
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Reads a single raw byte reply into Value.
        /// </summary>
        public virtual int GetChipreaderType(ref byte Value)
        {
            int iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oC";
                iErg = DataToSend(strCommand, strCommand.Length, 1, 0);
                Value = bRetData[0];
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Sends the byte as a single raw character after "%OL".
        /// </summary>
        public virtual int SetPrinterDefinitionBits(byte bValue)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";

                strCommand = strCommand + '\x001B' + "%OL" + (char)(bValue);
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Sends the byte as a single raw character after "%Ol".
        /// </summary>
        public virtual int SetPrinterDefinitionBitsExt(byte bValue)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";

                strCommand = strCommand + '\x001B' + "%Ol" + (char)(bValue);
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }


        /// <summary>
        /// Reads a single raw byte reply from bRetData[0].
        /// </summary>
        public virtual int GetPrinterDefinitionBits(ref byte Value)
        {
            int iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oL";
                iErg = DataToSend(strCommand, strCommand.Length, 1, 0);
                Value = bRetData[0];
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Reads a single raw byte reply from bRetData[0], command "%ol".
        /// </summary>
        public virtual int GetPrinterDefinitionBitsExt(ref byte Value)
        {
            int iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%ol";
                iErg = DataToSend(strCommand, strCommand.Length, 1, 0);
                Value = bRetData[0];
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Clamps to -50..50 and sends a sign plus three digits, e.g. -5 becomes "-005".
        /// </summary>
        public virtual int SetPrinterPositionCorrection(int iValue)
        {
            iValue = (iValue > 50 ? 50 : (iValue < -50 ? -50 : iValue));

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (iValue >= 0)
                {
                    strCommand = strCommand + '\x001B' + "%OB+" + iValue.ToString("D3");
                }
                else
                {
                    strCommand = strCommand + '\x001B' + "%OB" + iValue.ToString("D3");
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Asks for a fixed 5-byte reply but parses iRetLen bytes; unparsable text gives 0 and
        /// NOT_CLOSED.
        /// </summary>
        public virtual int GetPrinterPositionCorrection(ref int Value)
        {
            int iErg;
            string strData;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oB";
                iErg = DataToSend(strCommand, strCommand.Length, 5, 0);
                strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Left-pads with zeros to 10 characters and sends only the first 10, so "12345" becomes
        /// "0000012345" and longer input is cut.
        /// </summary>
        public virtual int SetPrinterSerialNumber(string SerialNumber10Digit)
        {

            if (_comPort != null && _comPort.IsOpen)
            {
                while (SerialNumber10Digit.Length < 10)
                {
                    SerialNumber10Digit = "0" + SerialNumber10Digit;
                }
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%OS" + (SerialNumber10Digit.Substring(0, 10));
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Reads a fixed 10-byte reply and converts exactly 10 bytes.
        /// </summary>
        public virtual int GetPrinterSerialNumber(ref string Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oS";
                iErg = DataToSend(strCommand, strCommand.Length, 10, 0);
                Value = StringUtils.ConvertDataToString(bRetData, 10, false);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Left-pads with zeros to 12 characters and sends only the first 12.
        /// </summary>
        public virtual int SetPrinterMAC(string MacNumber12Digit)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                while (MacNumber12Digit.Length < 12)
                {
                    MacNumber12Digit = "0" + MacNumber12Digit;
                }
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%OM" + (MacNumber12Digit.Substring(0, 12));
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Reads a fixed 12-byte reply and converts exactly 12 bytes.
        /// </summary>
        public virtual int GetPrinterMAC(ref string Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oM";
                iErg = DataToSend(strCommand, strCommand.Length, 12, 0);
                Value = StringUtils.ConvertDataToString(bRetData, 12, false);
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Parses the dotted address into four bytes and sends them as raw characters after "%OI";
        /// a malformed string returns ALREADY_OPEN and nothing is sent.
        /// </summary>
        public virtual int SetPrinterIP(string IPString)
        {
            int iErg = (int)PrinterError.NO_ERROR;
            byte[] Values = new byte[4];


            if (_comPort != null && _comPort.IsOpen)
            {
                iErg = IPStringToByteArray(IPString, ref Values);
                if (iErg == (int)PrinterError.NO_ERROR)
                {
                    strCommand = "";
                    strCommand = strCommand + '\x001B' + "%OI";
                    strCommand = strCommand + (char)(Values[0]);
                    strCommand = strCommand + (char)(Values[1]);
                    strCommand = strCommand + (char)(Values[2]);
                    strCommand = strCommand + (char)(Values[3]);
                    iErg = DataToSend(strCommand, strCommand.Length, 0, 0);
                }
            }
            else
            {
                iErg = (int)PrinterError.NOT_OPENED;
            }
            return (iErg);
        }

        public virtual int GetPrinterIP(ref string Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oI";
                iErg = DataToSend(strCommand, strCommand.Length, 4, 0);
                Value = "";
                Value += (int)bRetData[0] + ".";
                Value += (int)bRetData[1] + ".";
                Value += (int)bRetData[2] + ".";
                Value += (int)bRetData[3];
                return (iErg);

            }
            return iErg;
        }

        /// <summary>
        /// Same parsing and raw four-byte encoding as SetPrinterIP, command "%OG".
        /// </summary>
        public virtual int SetPrinterGW(string GWString)
        {
            int iErg = (int)PrinterError.NO_ERROR;
            byte[] Values = new byte[4];


            if (_comPort != null && _comPort.IsOpen)
            {
                iErg = IPStringToByteArray(GWString, ref Values);
                if (iErg == (int)PrinterError.NO_ERROR)
                {
                    strCommand = "";
                    strCommand = strCommand + '\x001B' + "%OG";
                    strCommand = strCommand + (char)(Values[0]);
                    strCommand = strCommand + (char)(Values[1]);
                    strCommand = strCommand + (char)(Values[2]);
                    strCommand = strCommand + (char)(Values[3]);
                    iErg = DataToSend(strCommand, strCommand.Length, 0, 0);
                }
            }
            else
            {
                iErg = (int)PrinterError.NOT_OPENED;
            }
            return (iErg);
        }

        /// <summary>
        /// Same four-byte dotted conversion as GetPrinterIP, command "%oG".
        /// </summary>
        public virtual int GetPrinterGW(ref string Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oG";
                iErg = DataToSend(strCommand, strCommand.Length, 4, 0);
                Value = "";
                Value += (int)bRetData[0] + ".";
                Value += (int)bRetData[1] + ".";
                Value += (int)bRetData[2] + ".";
                Value += (int)bRetData[3];
                return (iErg);

            }
            return iErg;
        }

        /// <summary>
        /// Same parsing and raw four-byte encoding as SetPrinterIP, command "%ON".
        /// </summary>
        public virtual int SetPrinterSubnetMask(string SubnetMask)
        {
            int iErg = (int)PrinterError.NO_ERROR;
            byte[] Values = new byte[4];


            if (_comPort != null && _comPort.IsOpen)
            {
                iErg = IPStringToByteArray(SubnetMask, ref Values);
                if (iErg == (int)PrinterError.NO_ERROR)
                {
                    strCommand = "";
                    strCommand = strCommand + '\x001B' + "%ON";
                    strCommand = strCommand + (char)(Values[0]);
                    strCommand = strCommand + (char)(Values[1]);
                    strCommand = strCommand + (char)(Values[2]);
                    strCommand = strCommand + (char)(Values[3]);
                    iErg = DataToSend(strCommand, strCommand.Length, 0, 0);
                }
            }
            else
            {
                iErg = (int)PrinterError.NOT_OPENED;
            }
            return (iErg);
        }

        /// <summary>
        /// Same four-byte dotted conversion as GetPrinterIP, command "%oN".
        /// </summary>
        public virtual int GetPrinterSubnetMask(ref string Value)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%oN";
                iErg = DataToSend(strCommand, strCommand.Length, 4, 0);
                Value = "";
                Value += (int)bRetData[0] + ".";
                Value += (int)bRetData[1] + ".";
                Value += (int)bRetData[2] + ".";
                Value += (int)bRetData[3];
                return (iErg);

            }
            return iErg;
        }

        #endregion

        #region Data send and receive
        /// <summary>
        /// Sends raw bytes without waiting; the whole bData array is copied into bCmdData, and with
        /// StartToPrint a form feed is written at iLen and counted. strCommand is emptied so a
        /// later PrintCard sends only its form feed.
        /// </summary>
        public virtual int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false)
        {
            int iErg = (int)PrinterError.NO_ERROR;



            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";

                bData.CopyTo(bCmdData, 0);
                if (StartToPrint)
                {
                    bCmdData[iLen++] = 0xc;
                }

                iErg = DataToSend(bCmdData, iLen, 0, 0);

                return (iErg);
            }
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Same as the other overload but passes iRecLen on, so the usual receive-length rules of
        /// DataToSend apply.
        /// </summary>
        public virtual int SendPrinterData(ref byte[] bData, int iLen, int iRecLen, bool StartToPrint = false)
        {
            int iErg = (int)PrinterError.NO_ERROR;




            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";

                bData.CopyTo(bCmdData, 0);
                if (StartToPrint)
                {
                    bCmdData[iLen++] = 0xc;
                }

                iErg = DataToSend(bCmdData, iLen, iRecLen, 0);

                return (iErg);
            }
            return (int)PrinterError.NOT_OPENED;
        }
        /// <summary>
        /// Reads iLen further bytes through ReceiveData and copies exactly iLen of them into bData,
        /// which must be at least that long. A failed read reports NOT_OPENED with iRecLen 0; a
        /// closed port returns NO_ERROR with iRecLen unchanged.
        /// </summary>
        public virtual int ReadPrinterData(ref byte[] bData, int iLen, ref int iRecLen)
        {
            int iErg = (int)PrinterError.NO_ERROR;



            if (_comPort != null && _comPort.IsOpen)
            {
                if (iLen > 0)
                {
                    iErg = ReceiveData(iLen);
                    if (iErg == (int)PrinterError.NO_ERROR)
                    {
                        iRecLen = iLen;
                        Buffer.BlockCopy(bRetData, 0, bData, 0, iRecLen);
                    }
                    else
                    {
                        iErg = (int)PrinterError.NOT_OPENED;
                        iRecLen = 0;
                    }
                }
                else
                {
                    iRecLen = 0;
                }
            }
            return (iErg);
        }
        /// <summary>
        /// Returns NO_ERROR whether or not a port was open to flush.
        /// </summary>
        public virtual int FlushReceiveBuffer()
        {
            int iErg = (int)PrinterError.NO_ERROR;



            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
            }
            return (iErg);
        }
        #endregion

        #region Misc
        /// <summary>
        /// The channel goes out as decimal text, e.g. channel 2 sends ESC %A2; a fixed 5-byte reply
        /// is expected but iRetLen bytes are parsed, and unparsable text gives 0 and NOT_CLOSED.
        /// </summary>
        public virtual int GetAdValue(ref int Value, int Channel)
        {
            int iErg;

            iErg = (int)PrinterError.NOT_OPENED;


            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = "";
                strCommand = strCommand + '\x001B' + "%A" + Channel.ToString();
                iErg = DataToSend(strCommand, strCommand.Length, 5, 0);
                string strData = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                try
                {
                    Value = Convert.ToInt32(strData);
                }
                catch
                {
                    Value = 0;
                    iErg = (int)PrinterError.NOT_CLOSED;
                }
                return (iErg);

            }
            return (iErg);
        }

        /// <summary>
        /// Returns NOT_OPENED without touching the port in this class.
        /// </summary>
        public virtual int ReadBuildString()
        {
            return (int)PrinterError.NOT_OPENED;
        }
        #endregion

        #region Helpfunction for Special parameter handling
        /// <summary>
        /// Requires exactly four dot-separated parts; anything else, or a part Convert.ToInt32
        /// rejects, returns ALREADY_OPEN, and Values may be partly filled then. Each part is cast
        /// to byte, so in an unchecked context 256 becomes 0.
        /// </summary>
        private static int IPStringToByteArray(string IPString, ref byte[] Values)
        {
            int iRet = (int)PrinterError.NO_ERROR;
            try
            {
                string[] IP = IPString.Split('.');
                if (IP.Length != 4)
                {
                    iRet = (int)PrinterError.ALREADY_OPEN;
                }

                if (iRet == (int)PrinterError.NO_ERROR)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Values[i] = (byte)(Convert.ToInt32(IP[i]));
                    }
                }
            }
            catch
            {
                iRet = (int)PrinterError.ALREADY_OPEN;
            }

            return iRet;
        }
        #endregion

        #region Handeling Events


        /// <summary>
        /// DoInfo, DoLog and DoState all raise a msgNotDefined message with no data bytes and
        /// result 0, and only when MessageToStateHandler is true.
        /// </summary>
        protected virtual void DoInfo(string strInfo)
        {
            PrinterMessageEventArgs.PrinterMessageType mt = PrinterMessageEventArgs.PrinterMessageType.msgNotDefined;
            DoMessageEvent(this, new PrinterMessageEventArgs(mt, strInfo, null, 0, 0));
        }

        protected virtual void DoLog(string strLog)
        {
            PrinterMessageEventArgs.PrinterMessageType mt = PrinterMessageEventArgs.PrinterMessageType.msgNotDefined;
            DoMessageEvent(this, new PrinterMessageEventArgs(mt, strLog, null, 0, 0));
        }

        protected void DoState(string strState)
        {
            PrinterMessageEventArgs.PrinterMessageType mt = PrinterMessageEventArgs.PrinterMessageType.msgNotDefined;
            DoMessageEvent(this, new PrinterMessageEventArgs(mt, strState, null, 0, 0));
        }
        #endregion

        /// <summary>
        /// Serial ports give the port name, a colon and the baud rate; USB ports give the port
        /// name; any other port type, or no port, gives an empty string.
        /// </summary>
        protected virtual string GetComString()
        {
            string strBase = "";

            if (_comPort is SerialInterface)
            {
                if (_comPort != null)
                {
                    strBase = _comPort.Port + ":" + (_comPort as SerialInterface).ComBaudRate.ToString();
                }
            }
            else if (_comPort is UsbInterface)
            {
                if (_comPort != null)
                {
                    strBase = _comPort.Port;
                }
            }



            return strBase;
        }


        #region Print data Extension 
        /// <summary>
        /// Resets the print job: turns print-without-erase off and empties both the area and bitmap
        /// lists; always NO_ERROR.
        /// </summary>
        public virtual int InitPrintData()
        {
            
            _PrintWithoutErase = false;
            for (int i = 0; i< _ListPrintArea.Count; i++)
            {
                _ListPrintArea[i] = null;
            }
            _ListPrintArea.Clear();
            for (int i = 0; i < _ListBitmap.Count; i++)
            {
                _ListBitmap[i] = null;
            }
            _ListBitmap.Clear();
            return (int)PrinterError.NO_ERROR;
           
        }

        /// <summary>
        /// Only stores the flag, which InitPrintData resets to false.
        /// </summary>
        public virtual int SetPrintWitoutErase(bool bfOn)
        {
            _PrintWithoutErase = bfOn;
            return (int)PrinterError.NO_ERROR;
        }
        /// <summary>
        /// Ignores the value and returns NO_ERROR in this class.
        /// </summary>
        public virtual int SetMaterialType(TrwMaterialType MType)
        {
            return (int)PrinterError.NO_ERROR;
        }

        /// <summary>
        /// Always reports BLUE_TYPE_1 in this class.
        /// </summary>
        public virtual int GetMaterialType(ref TrwMaterialType MType)
        {
            MType = TrwMaterialType.BLUE_TYPE_1;
            return (int)PrinterError.NO_ERROR;
        }

        /// <summary>
        /// Display name is the enum name with underscores replaced by spaces, e.g. BLACK_TYPE_2
        /// becomes "BLACK TYPE 2".
        /// </summary>
        public static string GetMaterialTypeName(TrwMaterialType MType)
        {
            return (MType.ToString()).Replace("_", " ");
        }

        /// <summary>
        /// Inverse of GetMaterialTypeName for five names; matching is exact and case-sensitive, and
        /// any other text yields UNKNOWN_TYPE.
        /// </summary>
        public static TrwMaterialType GetMaterialTypeValue(string MaterialName)
        {
            TrwMaterialType TypeValue = TrwMaterialType.UNKNOWN_TYPE;
            switch (MaterialName)
            {
                case "BLUE TYPE 1":
                    TypeValue= TrwMaterialType.BLUE_TYPE_1;
                    break;
                case "BLACK TYPE 1":
                    TypeValue = TrwMaterialType.BLACK_TYPE_1;
                    break;
                case "BLACK TYPE 2":
                    TypeValue = TrwMaterialType.BLACK_TYPE_2;
                    break;
                case "HIGH QUALITY":
                    TypeValue = TrwMaterialType.HIGH_QUALITY;
                    break;
                case "HIGH QUALITY BT1":
                    TypeValue = TrwMaterialType.HIGH_QUALITY_BT1;
                    break;
            }
            return TypeValue;
        }
        /// <summary>
        /// Lists every enum name in display form, so UNKNOWN_TYPE appears as "UNKNOWN TYPE"
        /// alongside the real types.
        /// </summary>
        public static string[] GetMaterialTypes()
        {
            string[] types = Enum.GetNames(typeof(TrwMaterialType));
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = types[i].Replace("_", " ");
            }
            return types;
        }

        /// <summary>
        /// Returns NO_ERROR without storing anything, whereas the extended overload below returns
        /// NOT_OPENED.
        /// </summary>
        public virtual int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees)
        {
            return (int)PrinterError.NO_ERROR;
        }
        public virtual int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, PrinterFonts FontSize, bool RightAligned)
        {
            return (int)PrinterError.NOT_OPENED;
        }

        /// <summary>
        /// Stores an area without partial erase; the coordinates are kept as given, with no range
        /// or order check.
        /// </summary>
        public virtual int AddPrintArea(uint StartX, uint EndX, uint StartY, uint EndY)
        {
            PrintArea area = new PrintArea();
            area.StartX = StartX;
            area.EndX = EndX;
            area.StartY = StartY;
            area.EndY = EndY;
            area.PartialErase = false;
            _ListPrintArea.Add(area);
            return (int)PrinterError.NO_ERROR;
        }

        /// <summary>
        /// Same as the shorter overload but records the partial-erase choice.
        /// </summary>
        public virtual int AddPrintArea(uint StartX, uint EndX, uint StartY, uint EndY, bool UsePartialErase)
        {
            PrintArea area = new PrintArea();
            area.StartX = StartX;
            area.EndX = EndX;
            area.StartY = StartY;
            area.EndY = EndY;
            area.PartialErase = UsePartialErase;
            _ListPrintArea.Add(area);
            return (int)PrinterError.NO_ERROR;
        }
        /// <summary>
        /// Stores position, size, dithering choice and the passed bitmap object for later printing;
        /// no validation is done here.
        /// </summary>
        public virtual int AddBitmap(uint xPos, uint yPos, System.Drawing.Bitmap bmp,
            uint width, uint height, Imaging.Ditheringalgorithm dither)
        {
            BasicPrinterBitmap bitmap = new BasicPrinterBitmap();
            bitmap.PosX = xPos;
            bitmap.PosY = yPos;
            bitmap.Width = width;
            bitmap.Height = height;
            bitmap.Bitmap = bmp;
            bitmap.Dither = dither;
            _ListBitmap.Add(bitmap);
            return (int)PrinterError.NO_ERROR;
        }

        /// <summary>
        /// Get the name of an internal printer option
        /// </summary>
        /// <param name="bOption">IDof the internal option</param>
        /// <returns>Name of the interlnal option, EMPTY if option ID not available</returns>
        public virtual string GetInternalOptionName(byte bOption)
        {
            // Always empty in this class, meaning no option exists.
            return ("");
        }

        /// <summary>
        /// Returns a single informational entry rather than an empty array.
        /// </summary>
        public virtual string[] GetInternalOptions()
        {
            string[] option = { "No internal options available!" };
            return option;
        }

        /// <summary>
        /// 0xFF is returned for every name in this class.
        /// </summary>
        public virtual byte GetInternalOptionValue(string Option)
        {
            return 0xFF;
        }

        #endregion 

    }

}
