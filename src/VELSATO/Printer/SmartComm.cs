using System;
using System.Collections.Generic;
using System.Threading;

using System.Drawing;
using System.Runtime.InteropServices;
using VELSATO.Interface;
using System.IO.Ports;
using VELSATO.Imaging;

namespace VELSATO.Printer
{
    /// <summary>
    /// SmartComm class to controll the printers
    /// </summary>
    public class SmartComm : BasicPrinter
    {
        #region DLLImport and Declarations
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern int DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern int BitBlt(IntPtr hdcDst, int xDst, int yDst, int w, int h,
           IntPtr hdcSrc, int xSrc, int ySrc, int rop);

        private static int SRCCOPY = 0x00CC0020;

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO bmi, uint Usage,
                               out IntPtr bits, IntPtr hSection, uint dwOffset);

        static uint BI_RGB = 0;
        static uint DIB_RGB_COLORS = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFO
        {
            public uint biSize;
            public int biWidth, biHeight;
            public short biPlanes, biBitCount;
            public uint biCompression, biSizeImage;
            public int biXPelsPerMeter, biYPelsPerMeter;
            public uint biClrUsed, biClrImportant;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public uint[] cols;
        }

        private enum CommandState
        {
            CS_IDLE = 0,
            CS_STATE = 1,
            CS_FW_ANSWER = 2,
            CS_DD = 3,
            CS_PRINT = 4,
            CS_RESET = 5
        }

        #region Error Defines

        private readonly string[] ErrorDesc = {
            "0x00 no error",
            "0x01 Protocol error: missing <ETX>",
            "0x02 Protocol error: wrong LRC",
            "0x03 Protocol error: wrong serial number",
            "0x04 Protocol error: Packet timeout",
            "0x05 Barcode error",
            "0x06 Print error: printing aborted (cause of timeout)",
            "0x07 Head error: positioning problem of printhead",
            "0x08 Print error: no ticket in printer (print job)",
            "0x09 Command error: wrong or incomplete command",
            "0x0A Card exit error: Card cannot be ejected",
            "0x0B Overflow error: Receive buffer",
            "0x0C Feeder error: command in conjunction with existing feeder not available",
            "0x0D Feeder COM error: no communication possible; feeder is not responding",
            "0x0E Feeder error: No feeder available",
            "0x0F Barcode error: no barcode reader available",
            "0x10 No printhead",
            "0x11 Servicemode required"
        };

        #endregion

        #region State Defines

        public const string STATE_FEED_READY = "  * Feed completed";
        public const string STATE_NO_FFED = "  * No Feed done";
        public const string STATE_PRINT_DONE = "  * Printing completed";
        public const string STATE_NO_PRINT = "  * No printing done";
        public const string STATE_BC_VERIFIED = "  * Barcode verified";
        public const string STATE_NO_BC_VERIFIED_ = "  * No barcode verified";
        public const string STATE_TICKET_EJECTED = "  * Ticket ejected";
        public const string STATE_NO_TICKET_EJECTED = "  * No ticket ejected";
        public const string STATE_TICKET_IN_PRINTER = "  * Ticket in printer";
        public const string STATE_NO_TICKET_IN_PRINTER = "  * No ticket in printer";

        #endregion
        #endregion

        #region Declarations

        /// <summary>Data count of send header</summary>
        private const int HEADER_DATA_CNT = 19;
        /// <summary>Data count of send footer</summary>
        private const int FOOTER_DATA_CNT = 2;

        private const int DATA_COUNT_OFFSET = 13;

        /// <summary>Receive channel data count</summary>
        private const int PROTOKOLL_DATA_CNT = HEADER_DATA_CNT + FOOTER_DATA_CNT;

        /// <summary>Data count of status answer</summary>
        private const int STATUS_DATA_CNT = HEADER_DATA_CNT + FOOTER_DATA_CNT + 4;
        /// <summary>Data count of firmware answer</summary>
        private const int FW_DATA_CNT = HEADER_DATA_CNT + FOOTER_DATA_CNT + 8;
        /// <summary>Default ID for Status</summary>
        private const int STD_ID = 0x30;
        private const int PRINT_ACK_ID = 0xf0;
        private const int RESET_ID = 0xf0;

        private const int PH_DOTS = 384;
        private const int PH_VISIBLE_DOTS = PH_DOTS * 3 / 2;
        private const int PH_PRE_DUMMY_DOTS = 0;
        private const int PH_POST_DUMMY_DOTS = 0;
        private const int CARD_WIDTH = PH_DOTS;   // 384
        private const int CARD_HEIGHT = 990;

        private const int PRINTSTART = 0;
        private const int PRINTEND = 999;

        private int iCmdLen;

        /// To generate a repeatable sequence of timed events,
        /// a timer with a callback method can be created. 
        /// The Change method can be used to specify a
        /// revised starting time for the first event
        /// and a revised time interval between events. 
        private System.Threading.Timer timerWork;
        private int _iTimerBusy = 0;

        private CommandState _CommandState;

        private string PrinterSerialNumber = "";
        protected List<SmartPrinterText> _ListPrinterText;

        private int _iID = STD_ID;

        #endregion

        #region Ctor
        public SmartComm()
        {
            // Activate and start the Timer
            timerWork = new Timer(this.TimerWorkGuardedFunc, null, 100, 100);

            _ListPrinterText = new List<SmartPrinterText>();

            // The card canvas is 384 dots wide, one per print-head dot, and 990 lines high.
            _PrintDC = new Bitmap(CARD_WIDTH, CARD_HEIGHT, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        }
        #endregion

        #region Destructor
        /// <summary>
        /// SmartComm Destructor
        /// </summary>
        ~SmartComm()
        {
            _ListPrinterText.Clear();
            _ListPrinterText = null;

            _PrintDC.Dispose();
        }
        #endregion

        #region Overrides zu BasicPrinter

        protected override void DoInfo(string strInfo)
        {
            DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgNotDefined, strInfo, null, 0, 0));
        }

        protected override void DoLog(string strLog)
        {
            DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgSMART, strLog, null, 0, 0));
        }

        private void TimerWorkGuardedFunc(Object state)
        {
            // A tick that arrives while an earlier one is still parsing is skipped.
            if (Interlocked.CompareExchange(ref _iTimerBusy, 1, 0) != 0)
                return;
            try
            {
                TimerWorkCallbackFunc(state);
            }
            finally
            {
                Interlocked.Exchange(ref _iTimerBusy, 0);
            }
        }

        /// <summary>
        /// The timer Callback function which reads a complete answer
        /// from the receive buffer and decodes it
        /// </summary>
        /// <param name="state">work control parameter</param>
        private void TimerWorkCallbackFunc(Object state)
        {
            byte[] RecData = new byte[2048];
            int iRecved = 0;

            // Nothing is read until at least a full empty frame (header plus footer) is buffered.
            // This keeps partial packets in the buffer for the next tick, which comes 100 ms
            // later.
            if (Answer.DataCount < PROTOKOLL_DATA_CNT)
            {
                //Keine Daten vorhanden
                return;
            }

            //Read Start
            iRecved = Answer.ReadData(ref RecData, 1);
            // A zero return from ReadData is treated as success, so only a read that succeeds and
            // starts with STX gets past this point.
            if (iRecved != 0 || RecData[0] != 0x02) // STX
            {
                //Wrong response
                return;
            }

            //Read the packed id, the standard, the serial number and the length
            int iDataLen = 0;
            // The 18 bytes after STX are the pack id, the standard byte, the 10-byte serial
            // number, the length marker and 5 length digits. The serial number therefore starts at
            // index 2 and the digits at index 13.
            iRecved = Answer.ReadData(ref RecData, 18);
            if (iRecved == 0)
            {
                //Store SerienNummer
                PrinterSerialNumber = "";
                for (int i = 0; i < 10; i++)
                {
                    PrinterSerialNumber = PrinterSerialNumber + (char)RecData[i + 2];
                }

                //Calc the response length
                iDataLen = 0;
                // The length field holds five ASCII digits, most significant first. Subtracting
                // 0x30 gives each digit's value. Example: "00004" gives 4, which is a status
                // answer.
                iDataLen += (RecData[DATA_COUNT_OFFSET] - STD_ID) * 10000;
                iDataLen += (RecData[14] - STD_ID) * 1000;
                iDataLen += (RecData[15] - STD_ID) * 100;
                iDataLen += (RecData[16] - STD_ID) * 10;
                iDataLen += (RecData[17] - STD_ID) * 1;
            }

            //Read the data and the rest protocol bytes
            iRecved = Answer.ReadDataBlocking(ref RecData, 2 + iDataLen, 2000);
            if (iRecved == 0)
            {
                DecodeAnswer(RecData, iDataLen);
            }
            else
            {
                //No Answer
                RecData[0] = (byte)0xff;
                DecodeAnswer(RecData, 1);
            }
        }

        /// <summary>
        /// Pack the Command for the smartdisc
        /// </summary>
        /// <param name="strCmd">Command string</param>
        /// <returns>total command length</returns>
        private int PackCommand(string strCmd, int pack_id)
        {
            int iCounter = 0;
            // Frame layout: STX, pack id, standard byte, 10 serial bytes, length marker 0x21, 5
            // ASCII length digits, payload, LRC, ETX. With an empty payload this comes to
            // HEADER_DATA_CNT + FOOTER_DATA_CNT = 21 bytes.
            bCmdData[iCounter++] = 2; //STX
            bCmdData[iCounter++] = (byte)pack_id; //PACK-ID 
            bCmdData[iCounter++] = (byte)0x81; //Standard

            //Put serial number of the last answer to
            if (PrinterSerialNumber != "")
            {
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[0];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[1];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[2];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[3];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[4];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[5];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[6];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[7];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[8];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[9];
            }
            else  // not need to send the number, if none is present!
            {
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
            }

            bCmdData[iCounter++] = (byte)0x21; //Data length description

            //Write data length
            string strDatalen = strCmd.Length.ToString("d5");
            bCmdData[iCounter++] = (byte)(strDatalen[0] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[1] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[2] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[3] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[4] + 0);

            //Write data
            int iLrc = 0;
            // The LRC is the XOR of the payload bytes only; the header is not included. Each char
            // is truncated to one byte, so text must be limited to single-byte characters.
            for (int i = 0; i < strCmd.Length; i++)
            {
                iLrc = iLrc ^ strCmd[i];
                bCmdData[iCounter++] = (byte)strCmd[i];
            }

            //Write LRC
            bCmdData[iCounter++] = (byte)iLrc;

            //ETX Ende
            bCmdData[iCounter++] = 0x03;

            return iCounter;
        }

        private int PackCommand(byte[] bCmd, int bCmdLength, int pack_id)
        {
            int iCounter = 0;
            bCmdData[iCounter++] = 2; //STX
            bCmdData[iCounter++] = (byte)pack_id; //PACK-ID 
            bCmdData[iCounter++] = (byte)0x81; //Standard

            //Put serial number of the last answer to
            if (PrinterSerialNumber != "")
            {
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[0];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[1];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[2];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[3];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[4];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[5];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[6];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[7];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[8];
                bCmdData[iCounter++] = (byte)PrinterSerialNumber[9];
            }
            else  // not need to send the number, if none is present!
            {
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
                bCmdData[iCounter++] = (byte)0x00;  // not available!
            }

            bCmdData[iCounter++] = (byte)0x21; //Data length description

            //Write data length
            string strDatalen = bCmdLength.ToString("d5");
            bCmdData[iCounter++] = (byte)(strDatalen[0] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[1] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[2] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[3] + 0);
            bCmdData[iCounter++] = (byte)(strDatalen[4] + 0);

            //Write data
            int iLrc = 0;
            // Same framing as the string overload, but the payload bytes are copied without any
            // char conversion. Only the first bCmdLength bytes of bCmd are sent.
            for (int i = 0; i < bCmdLength; i++)
            {
                iLrc = iLrc ^ bCmd[i];
                bCmdData[iCounter++] = bCmd[i];
            }

            //Write LRC
            bCmdData[iCounter++] = (byte)iLrc;

            //ETX Ende
            bCmdData[iCounter++] = 0x03;

            return iCounter;
        }

        protected override int DataToSend(string strInData, int iInDataLen, int iRecvLen, int iID, int iTimeout)
        {
            // The payload is taken from strCommand as set by the base class, not from strInData.
            // The pack id is whatever the last public command stored in _iID.
            iCmdLen = PackCommand(strCommand, _iID);
            return _comPort.Send(bCmdData, iCmdLen);
        }

        protected override int DataToSend(byte[] bInData, int iInDataLen, int iRecvLen, int iID, int iTimeout)
        {
            byte[] bCopyData = new byte[bInData.Length];
            bInData.CopyTo(bCopyData, 0);

            // Binary data is always sent with STD_ID, whatever pack id the caller's command chose.
            iCmdLen = PackCommand(bCopyData, iInDataLen, STD_ID);
            return _comPort.Send(bCmdData, iCmdLen);
        }

        #endregion

        #region Interface functions

        /// <summary>
        /// Open (nothing to do)
        /// </summary>
        public override int Open()
        {

            return 0;
        }

        /// <summary>
        /// Close (nothing to do)
        /// </summary>
        public override int Close()
        {

            return 0;
        }

        /// <summary>
        /// Get the Firmware Version
        /// </summary>
        /// <param name="Version">Refrernce of the Firmware String</param>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int GetFirmware(ref string Version)
        {
            _CommandState = CommandState.CS_FW_ANSWER;
            _iID = STD_ID;
            return base.GetFirmware(ref Version);
        }

        /// <summary>
        /// Feed card from front slot
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int FeedCardFromFrontSlot()
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.FeedCardFromFrontSlot();
        }

        /// <summary>
        /// Feed card from hopper
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int FeedCardFromHopper()
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.FeedCardFromHopper();
        }

        /// <summary>
        /// Eject current card from printer
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int ExitCard()
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.ExitCard();
        }

        /// <summary>
        /// Reset Direction detection
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-12-02 Create ID,Prepare Cmd and send data to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int ResetDirectionDetection()
        {
            if ((_comPort == null) || (!_comPort.IsOpen))
                return -1;

            _CommandState = CommandState.CS_DD;
            _iID = STD_ID;
            strCommand = "";

            strCommand = strCommand + (char)27 + "%f5";   // Reset DD

            iCmdLen = PackCommand(strCommand, STD_ID);
            _comPort.Send(bCmdData, iCmdLen);
            return 0;
            
        }

        /// <summary>
        /// ReadDirection detection
        /// </summary>
        /// <param name="Data">data to write</param>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-12-02 Create ID,Prepare Cmd and send data to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int ReadDirectionDetection(ref string Data)
        {
            if ((_comPort == null) || (!_comPort.IsOpen))
                return -1;

            _CommandState = CommandState.CS_DD;
            _iID = STD_ID;
            strCommand = "";

            strCommand = strCommand + (char)27 + "%f3";   // Read DD

            iCmdLen = PackCommand(strCommand, STD_ID);
            _comPort.Send(bCmdData, iCmdLen);
            return 0;
        }

        /// <summary>
        /// Read state of the printer
        /// </summary>
        /// <param name="State">Printer state data byte</param>
        /// <returns>PRINTER_STATE value</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int PrinterState(ref byte State)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.PrinterState(ref State);
        }

        /// <summary>
        /// Printer reset (Standard Format)
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int PrinterReset1()
        {
            _CommandState = CommandState.CS_RESET;
            _iID = STD_ID;
            return base.PrinterReset1();
        }

        /// <summary>
        /// Printer reset (3-Byte Transparent-Format)
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int PrinterReset3()
        {
            _CommandState = CommandState.CS_RESET;
            // Only the 3-byte reset uses RESET_ID as the pack id. All other commands use STD_ID.
            _iID = RESET_ID;
            return base.PrinterReset3();
        }

        /// <summary>
        /// Printer reboot (dualchannel and triplecard)
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2012-03-20 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int PrinterReboot()
        {
            _CommandState = CommandState.CS_RESET;
            _iID = STD_ID;
            return base.PrinterReboot();
        }

        /// <summary>
        /// Move forward of a card inside the machines several steps in no-print mode.
        /// </summary>
        /// <param name="iSteps">number of steps to move (1 step = 0.5 mm)
        /// possible values between 1 and 255</param> 
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int MoveCardForward(int iSteps)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.MoveCardForward(iSteps);
        }

        /// <summary>
        /// Modify the print energy
        /// </summary>
        /// <param name="iValue">new energy value
        /// possible values between 0 and 255</param> 
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int SetPrintEnergy(int iValue)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.SetPrintEnergy(iValue);
        }

        /// <summary>
        /// Modify the erase energy
        /// </summary>
        /// <param name="iValue">new energy value
        /// possible values between 0 and 255</param> 
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int SetEraseEnergy(int iValue)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.SetEraseEnergy(iValue);
        }

        /// <summary>
        /// Move backward of a card inside the machines several steps in no-print mode.
        /// </summary>
        /// <param name="iSteps">number of steps to move (1 step = 0.5 mm)
        /// possible values between 1 and 255</param> 
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-11-29 Create base command send to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int MoveCardBackward(int iSteps)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.MoveCardBackward(iSteps);
        }

        public override int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false)
        {
            // _CommandState is set before the data is sent, because answers are matched against it
            // on the timer thread.
            if (StartToPrint)
                _CommandState = CommandState.CS_PRINT;
            else
                _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            strCommand = "";
            return base.SendPrinterData(ref bData, iLen, StartToPrint);
        }

        /// <summary>
        /// This resends the last built strCommand with the current _iID. It is used when the answer
        /// carried the stored serial number.
        /// </summary>
        private void SendLastCommand()
        {
            if ((_comPort != null) && (_comPort.IsOpen))
            {
                iCmdLen = PackCommand(strCommand, _iID);
                _comPort.Send(bCmdData, iCmdLen);
            }
        }

        private void SendPrintStartActivator()
        {
            if ((_comPort != null) && (_comPort.IsOpen))
            {
                strCommand = "";
                byte[] byteCmd = { 6 };

                // The acknowledge frame carries the single byte 6 under pack id 0xf0. It is only
                // sent in answer to a PRINT-START status.
                iCmdLen = PackCommand(byteCmd, 1, 0xf0); //PrintACK id = 0xf0
                _comPort.Send(bCmdData, iCmdLen);
            }
        }

        /// <summary>
        /// Decode received date from printer
        /// </summary>
        /// <param name="decode">the effectiv data</param>
        /// <param name="Len">length of the effectiv data</param>
        private void DecodeAnswer(byte[] decode, int Len)
        {
            // This runs before the state dispatch. If the payload's first 10 bytes equal the
            // stored serial number, the previous command is resent. The payload must therefore be
            // at least 10 bytes long.
            if (CheckForNewSerialNumber(decode, Len))
                return;

            // VLS event frames can arrive at any time, so they are filtered out before being read
            // as an answer to the pending command.
            if (CheckForVLSAnswer(decode, Len))
                return;


            bool bAlreadyDecoded = false;
            switch (_CommandState)
            {
                case CommandState.CS_FW_ANSWER:
                    //Expected 8 Byte from printer
                    if (Len == 10)
                    {
                        DoInfo("Firmware (" + StringUtils.ConvertDataToString(decode, Len, false) + ") received!");
                        LogPayloadDataReceived(decode, Len);
                        bAlreadyDecoded = true;
                    }
                    break;
                case CommandState.CS_RESET:
                    // A reset is only confirmed by a single '+' byte. Any other answer falls
                    // through to the generic status and error handling below.
                    if (Len == 1 && decode[0] == 0x2b) //0x2b = '+'
                    {
                        DoInfo("RESET OK!");
                        DoLog("RESET OK received!" + "  :: [ " + StringUtils.ConvertDataToHexString(decode, 1) + " ]");
                        bAlreadyDecoded = true;
                    }
                    break;
                case CommandState.CS_PRINT:
                    // A PRINT-START status (first byte 0x07) in print mode is acknowledged with
                    // the print-start frame. bAlreadyDecoded stays false, so the status is still
                    // decoded and logged below.
                    if (Len == 4 && decode[0] == 0x07)
                    {
                        SendPrintStartActivator();
                    }
                    break;
                case CommandState.CS_DD:
                    if (Len == 9)
                    {
                        DoInfo("Direction Detection Value (" + StringUtils.ConvertDataToString(decode, Len, false) + ") received!");
                    }
                    // In direction-detection mode every answer counts as handled, so the generic
                    // status decoding never runs for it.
                    bAlreadyDecoded = true;
                    LogPayloadDataReceived(decode, Len);
                    break;
                case CommandState.CS_STATE:
                    break;
                case CommandState.CS_IDLE:
                default:
                    //Expected Status Answer with 4 Byte length
                    break;
            }

            if (!bAlreadyDecoded)
            {
                // A 4-byte answer is a status: byte 0 is ACK, PRINT-START or another value, byte 1
                // holds flags, and byte 3 is an error code used as an index into ErrorDesc. Codes
                // above 0x11 fall outside that table.
                if (Len == 4)
                {
                    DecodeState(ref decode);
                    DoInfo("Error: " + (decode[3] < ErrorDesc.Length ? ErrorDesc[decode[3]] : "0x" + decode[3].ToString("X2") + " unknown error"));
                }
                else
                {
                    LogPayloadDataReceived(decode, Len);
                    DoInfo("Not expected Answer received!");
                }
            }
        }

        /// <summary>
        /// This maps the printer's flag byte onto the host state bits. iState starts at 0 and the
        /// flag checks below run in order, so a later flag can overwrite bits set by an earlier
        /// one.
        /// </summary>
        private void DecodeState(ref byte[] decode)
        {
            int iState = 0;

            string log = "";

            //Output Log-Trace
            if (decode[0] == 0x06)  //OK
            {
                log = log + "Status-Answer {OK} received!";
            }
            else if (decode[0] == 0x07) //PrintStart
            {
                log = log + "Status-Answer {PRINT-START} received!";
            }
            else
            {
                log = log + "Status-Answer {NOK} received!";
            }

            DoInfo(log);

            log = log + " :: [ " + StringUtils.ConvertDataToHexString(decode, 4) + " ]";

            //encode State Data
            if ((decode[1] & 0x01) == 0x01)
            {
                log = log + "\r\n" + STATE_FEED_READY;
                iState &= ~0x01;  //Sensor at end of the feed path
                iState &= ~0x02;  //Sensor at end of printer backward
                iState |= 0x04;   //Card in printer
                iState |= 0x08;   //Front feed sensor = No card
                iState &= ~0x10;  //Written area reached
                iState &= ~0x20;  //End of ticket/card reached
                iState &= ~0x80;  //Card blocked - exit sensor still flagged
            }
            else
            {
                log = log + "\r\n" + STATE_NO_FFED;
            }
            if ((decode[1] & 0x02) == 0x02)
            {
                log = log + "\r\n" + STATE_PRINT_DONE;
                iState &= ~0x01;  //Sensor at end of the feed path
                iState &= ~0x02;  //Sensor at end of printer backward
                iState &= ~0x04;  //Card in printer
                iState &= ~0x08;  //Front feed sensor = No card
                iState &= ~0x10;  //Written area reached
                iState |= 0x20;   //End of ticket/card reached
                iState &= ~0x80;  //Card blocked - exit sensor still flagged
            }
            else
            {
                log = log + "\r\n" + STATE_NO_PRINT;
            }
            if ((decode[1] & 0x04) == 0x04)
            {
                log = log + "\r\n" + STATE_BC_VERIFIED;
            }
            else
            {
                log = log + "\r\n" + STATE_NO_BC_VERIFIED_;
            }
            if ((decode[1] & 0x08) == 0x08)
            {
                log = log + "\r\n" + STATE_TICKET_EJECTED;
                iState &= ~0x01;  //Sensor at end of the feed path
                iState &= ~0x02;  //Sensor at end of printer backward
                iState &= ~0x04;  //Card in printer
                iState &= ~0x08;  //Front feed sensor = No card
                iState &= ~0x10;  //Written area reached
                iState &= ~0x80;  //Card blocked - exit sensor still flagged
            }
            else
            {
                log = log + "\r\n" + STATE_NO_TICKET_EJECTED;
            }
            // This check runs last, so whether a ticket is in the printer decides the final
            // card-in-printer bit (0x04) and the front-sensor bit (0x08).
            if ((decode[1] & 0x10) == 0x10)
            {
                log = log + "\r\n" + STATE_TICKET_IN_PRINTER;
                iState &= ~0x01;  //Sensor at end of the feed path
                iState &= ~0x02;  //Sensor at end of printer backward
                iState |= 0x04;   //Card in printer
                iState |= 0x08;   //Front feed sensor = No card
                iState &= ~0x20;  //End of ticket/card reached
                iState &= ~0x80;  //Card blocked - exit sensor still flagged
            }
            else
            {
                log = log + "\r\n" + STATE_NO_TICKET_IN_PRINTER;
                iState &= ~0x01;  //Sensor at end of the feed path
                iState &= ~0x02;  //Sensor at end of printer backward
                iState &= ~0x04;  //Card in printer
                iState &= ~0x08;  //Front feed sensor = No card
                iState &= ~0x80;  //Card blocked - exit sensor still flagged
            }

            DoLog(log);
            DoState("(" + StringUtils.ConvertDataToString((byte)iState) + ") :: " + StringUtils.ConvertDataToHexString((byte)iState));

        }

        private bool CheckForNewSerialNumber(byte[] decode, int Len)
        {
            string sn = "";
            //Check for new serialnumber
            for (int i = 0; i < 10; i++)
            {
                sn = sn + (char)decode[i];
            }

            if (sn == PrinterSerialNumber)
            {
                LogPayloadDataReceived(decode, Len);
                DoInfo("New Serialnumber received!");

                SendLastCommand();
                return true;
            }

            return false;
        }

        private bool CheckForVLSAnswer(byte[] decode, int Len)
        {
            string Data = StringUtils.ConvertDataToString(decode, Len, false);
            if (Data.Contains("VLS"))
            {
                LogPayloadDataReceived(decode, Len);
                DoInfo("VLS-Event received!");
                return true;
            }
            return false;
        }

        private void LogPayloadDataReceived(byte[] decode, int Len)
        {
            string log = "(" + StringUtils.ConvertDataToString(decode, Len, false) + ") :: ";
            for (int i = 0; i < Len; i++)
            {
                log = log + "0x" + decode[i].ToString("x2") + " ";
            }
            DoLog(log + "\r\n");
        }

        /// <summary>
        /// Called when data is received; stores the data in the answer buffer.
        /// </summary>
        /// <param name="e">Data received arguments</param>
        protected override void HandleReceivedData(DataReceivedEventArgs e)
        {
            // Timed-out receive events are dropped and their data is not added to the answer
            // buffer.
            if (e.TimeoutOccured)
                return;

            Answer.AddData(e.Data, e.BytesReceived);
        }

        #endregion

        #region Smartdisc functions

        public override int InitPrintData()
        {
            for (int i = 0; i < _ListPrinterText.Count; i++)
            {
                _ListPrinterText[i] = null;
            }
            _ListPrinterText.Clear();

            base.InitPrintData();
            return 0;
        }

        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, PrinterFonts FontSize, bool RightAligned)
        {
            SmartPrinterText NewPrinterText = new SmartPrinterText();
            NewPrinterText.Text = strText;
            NewPrinterText.PosX = iPosX;
            NewPrinterText.PosY = iPosY;
            NewPrinterText.Landscape = bLandscape;
            NewPrinterText.Rotate180Degrees = bRotate180Degrees;
            NewPrinterText.FontSize = FontSize;
            NewPrinterText.RightAligned = RightAligned;

            _ListPrinterText.Add(NewPrinterText);

            return 0;
        }

        public override string CreatePrintDC(string strCommand)
        {
            if (_ListBitmap.Count == 0)
                return strCommand;

            // The raster height is taken from the lowest top edge and the highest bottom edge of
            // all the bitmaps. maxX is measured in pixels, with bitmap PosX and Width given in
            // bytes of 8 dots.
            UInt32 minY = 999;
            UInt32 maxY = 100;
            UInt32 maxX = 0;

            Graphics g = Graphics.FromImage(_PrintDC);
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            g.FillRectangle(Brushes.White, 0, 0, _PrintDC.Width, _PrintDC.Height);
            // Startpunkt des Bildes
            for (int i = 0; i < _ListBitmap.Count; i++)
            {
                //Get Druckdaten
                BasicPrinterBitmap InsertedBitmap = _ListBitmap[i];

                //Calc print area
                if (InsertedBitmap.PosY < minY)
                    minY = InsertedBitmap.PosY;
                if ((InsertedBitmap.PosY + InsertedBitmap.Height) > maxY)
                    maxY = InsertedBitmap.PosY + InsertedBitmap.Height;
                if ((InsertedBitmap.PosX * 8 + InsertedBitmap.Width * 8) > maxX)
                    maxX = InsertedBitmap.PosX * 8 + InsertedBitmap.Width * 8;

                //Resize Insert-Picture - okay :)
                Bitmap varBmpReSized = ImageSizer.ResizeImageBySize(InsertedBitmap.Bitmap, (int)InsertedBitmap.Height, (int)InsertedBitmap.Width * 8);

                Dither varDitherBmp = new Dither();

                //Anwendung des Ditherings auf das Bild
                Bitmap Help;
                if (InsertedBitmap.Dither != Ditheringalgorithm.NoDitherUsed)
                {
                    Help = varDitherBmp.Dithering(varBmpReSized, InsertedBitmap.Dither);
                }
                else
                {
                    Help = varBmpReSized.Clone(new Rectangle(0, 0, varBmpReSized.Width, varBmpReSized.Height), varBmpReSized.PixelFormat);
                }
                Help.Save("dbmp.bmp");
                varDitherBmp = null;
                varBmpReSized.Dispose();

                g.DrawImage(Help, new PointF(InsertedBitmap.PosX * 8, InsertedBitmap.PosY));

                Help.Dispose();
            }

            g.Dispose();


            // ESC 'y' with three digits sets the starting line of the raster to minY.
            strCommand = strCommand + (char)27 + "y" +minY.ToString("D3");
            if (maxX > _PrintDC.Width - 1)
                maxX = (UInt32)_PrintDC.Width;

            UInt32 iHeight = maxY - minY;
            // The height is limited so that the cut-out stays inside the 990-line buffer, at least
            // one line short of the bottom.
            if (iHeight > _PrintDC.Height - minY - 1)
                iHeight = (UInt32)_PrintDC.Height - minY - 1;

            Bitmap bitmap = _PrintDC.Clone(new Rectangle(0, (int)minY, (int)maxX, (int)iHeight), _PrintDC.PixelFormat);
            bitmap.Save("Test.bmp");
            // The 24-bit cut-out is converted to a 1-bit bitmap through GDI, using the black/white
            // palette set in CopyToBpp.
            Bitmap bitmap2 = CopyToBpp(bitmap, 1);


            byte[] pixels = null;
            int pw = 0;                 // print width in bits, 8-bit aligned
            int ph = 0;                 // print height in lines
            int rowbytes = 0;           // bytes per row

            BitmapReader.ReadBmp2ByteArray(bitmap2, ref pixels, ref pw, ref ph, ref rowbytes);

            int row = 0;
            string balken = "";
            for (int i_zeile = 0; i_zeile < ph; i_zeile++)
            {
                // Each raster line is ESC 'G', then one byte for the number of bytes in the line,
                // then the bytes themselves. The count byte is pw / 8, so a line must not exceed
                // 255 bytes. At 384 dots that is 48 bytes.
                balken = "" + (char)27 + "G" + (char)(pw / 8);
                for (int i_spalte = 0; i_spalte < pw / 8; i_spalte++)
                {
                    // The 1-bit palette maps index 0 to black, so a set bit means white in the
                    // raster. Subtracting from 0xff inverts every bit so that a set bit in the
                    // sent byte marks a dot to print.
                    balken = balken + (char)(0xff - pixels[row++]);
                }
                strCommand = strCommand + balken;
                // After each raster line the card is advanced one dot line, so the lines stack
                // down the card instead of overwriting each other.
                strCommand = strCommand + (char)27 + "J" + (char)0x01;  //move 1 pixel up to strech the graphic

                // Rows in the 1-bit buffer are padded to a multiple of 4 bytes, so skip the
                // padding before the next row. Example: pw = 200 bits gives 25 data bytes, so row
                // advances from 25 to 28.
                for (; row % 4 != 0; row++) ;
            }
           
            bitmap2.Dispose();

            return strCommand;
        }

        static uint MAKERGB(int r, int g, int b)
        {
            // The packing is b | r<<8 | g<<16, so black and white, where all three channels are
            // equal, are not affected by the channel order.
            return ((uint)((b & 255) | ((r & 255) << 8) | ((g & 255) << 16)));
        }

        private Bitmap CopyToBpp(Bitmap b, int bpp)
        {
            if (bpp != 1 && bpp != 8) return new Bitmap(1, 1);

            // Plan: built into a GDI bitmap this time to avoid all
            // the raw format problems.

            int w = b.Width, h = b.Height;

            IntPtr hbm = b.GetHbitmap();  // this is a GDI bitmap

            BITMAPINFO bmi = new BITMAPINFO();
            bmi.biSize = 40;  // the header size for the most common GDI usage.
            bmi.biWidth = w;
            bmi.biHeight = h;
            bmi.biPlanes = 1;
            bmi.biBitCount = (short)bpp;  // src has 24 bit depth
            bmi.biCompression = BI_RGB;

            // Now for the colour table.
            uint ncols = (uint)1 << bpp;

            // This is the pixel count with the width rounded up to a multiple of 8, divided by 8.
            // Example: w = 200 and h = 50 give 1250 bytes.
            bmi.biSizeImage = (uint)((((w + 7) & 0xFFFFFFF8) * h) / 8);
            bmi.biXPelsPerMeter = 1000000; // not really important
            bmi.biYPelsPerMeter = 1000000; // not really important
            // now, don't forget to put zeros in the colours because they
            // are not filled in by GetDIBits!
            bmi.biClrUsed = ncols;
            bmi.biClrImportant = ncols;
            bmi.cols = new uint[256];


            if (bpp == 1)
            {
                bmi.cols[0] = MAKERGB(0, 0, 0);
                bmi.cols[1] = MAKERGB(255, 255, 255);
            }
            else
            {
                for (uint i = 0; i < ncols; i++)
                {
                    bmi.cols[i] = MAKERGB((int)i, (int)i, (int)i);
                }
            }

            IntPtr bits0;    // not used for our purposes. It returns a pointer to the raw bits that make
                             // up the bitmap.
            IntPtr hbm2 = CreateDIBSection(
               IntPtr.Zero,    // a device context - null (0) means the screen but here,
                               // no-one will be drawing using this bitmap.
               ref bmi,     // struct with the info we've put together
               DIB_RGB_COLORS,
               out bits0,  // not used here.
               IntPtr.Zero, // not used for our purposes - it lets you map a portion
                            // of a file. Use IntPrt.Zero.
               0u            // not used

            );

            // Now use the displaying device context of the window to get the 
            // GDI window to write into our DIBSection. 

            IntPtr sdc = GetDC(IntPtr.Zero);

            // we need two device contexts
            IntPtr hdcSrc = CreateCompatibleDC(sdc);
            SelectObject(hdcSrc, hbm); /// link the source GDI bitmap to the source context

            IntPtr hdcDest = CreateCompatibleDC(sdc);
            SelectObject(hdcDest, hbm2);

            // The 1-bit DIB uses a black/white palette, so this blit lets GDI map each 24-bit
            // pixel onto one of the two colours.
            BitBlt(	// drawing call that performs the actual copy between contexts
               hdcDest,
               0, 0,
               w, h,  // destination x, y, w, h
               hdcSrc,
               0, 0,   // source x, y
               SRCCOPY
            );

            // The managed Bitmap is created before the GDI handles are deleted, because it is
            // built from hbm2.
            System.Drawing.Bitmap newb = System.Drawing.Bitmap.FromHbitmap(hbm2);

            DeleteDC(hdcSrc);
            DeleteDC(hdcDest);
            ReleaseDC(IntPtr.Zero, sdc);
            DeleteObject(hbm);
            DeleteObject(hbm2);

            return newb;
        }

        /// <summary>
        /// Start printing of the added elements
        /// </summary>
        /// <returns>return 0 if successfull</returns>
        /// <remarks>
        ///     History:
        ///     2011-12-19 Prepare Cmd and send data to printer (STX + LEN + Cmd.. + LRC + ETX);
        /// </remarks>
        public override int PrintCard()
        {
            int iRes = 0;
            if ((_comPort != null) && (_comPort.IsOpen))
            {
                _CommandState = CommandState.CS_PRINT;
                _iID = STD_ID;

                string command = "";
                // The order matters: area declarations come first, then text, then the raster, and
                // finally a form feed (12).
                command = SetPrintArea(command);
                command = PrintText(command);
                command = CreatePrintDC(command);
                command = string.Concat(command, (char)12);

                iCmdLen = PackCommand(command, STD_ID);
                _comPort.Send(bCmdData, iCmdLen);
            }
            else
                iRes = -1;

            return iRes;
        }

        private string SetPrintArea(string strCommand)
        {
            uint minPosX = CARD_WIDTH / 8;
            uint maxPosX = 0;

            uint minPosY = PRINTEND;
            uint maxPosY = 0;

            for (int i = 0; i < _ListPrintArea.Count; i++)
            {
                PrintArea printarea = _ListPrintArea[i];
                if (printarea.StartX < minPosX)
                    minPosX = printarea.StartX;
                if (printarea.StartY < minPosY)
                    minPosY = printarea.StartY;
                if (printarea.EndX > maxPosX)
                    maxPosX = printarea.EndX;
                if (printarea.EndY > maxPosY)
                    maxPosY = printarea.EndY;
            }

            // Y is clamped to 0..999 lines. If no print areas are set, minPosY stays at 999 and
            // maxPosY at 0.
            minPosY = minPosY > CARD_HEIGHT ? CARD_HEIGHT : minPosY < PRINTSTART ? PRINTSTART : minPosY;
            maxPosY = maxPosY > PRINTEND ? PRINTEND : maxPosY < PRINTSTART ? PRINTSTART : maxPosY;

            // ESC 'd' takes two 3-digit Y values, and ESC 'L1' takes X as 2 digits (in bytes) and
            // Y as 3 digits. Larger values would make the fields longer than the printer expects.
            strCommand = string.Concat(strCommand, (char)27, "d", minPosY.ToString("D3"), maxPosY.ToString("D3"));//Data Area deklarieren ( Dont insert minus )
            strCommand = string.Concat(strCommand, (char)27, "L1", minPosX.ToString("D2"), minPosY.ToString("D3"), maxPosX.ToString("D2"), maxPosY.ToString("D3"));//Last written area map ( Dont insert minus )

            return strCommand;
        }

        private string PrintText(string strCommand)
        {
            for (int i = 0; i < _ListPrinterText.Count; i++)
            {
                SmartPrinterText SmartPrinterText = _ListPrinterText[i];

                // Each text item sets its own rotation, orientation, font and position before the
                // text is written, so no settings carry over from the previous item.
                if (SmartPrinterText.Rotate180Degrees)
                    strCommand = strCommand + (char)27 + "T";
                else
                    strCommand = strCommand + (char)27 + "U";

                if (SmartPrinterText.Landscape)
                    strCommand = strCommand + (char)27 + "O";
                else
                    strCommand = strCommand + (char)27 + "N";

                PrinterFonts font = SmartPrinterText.FontSize;
                switch (font)
                {
                    case PrinterFonts.Small:
                        strCommand = strCommand + (char)27 + "C" + (char)27 + "b0" + (char)27 + "w0";
                        break;
                    case PrinterFonts.SmallDoubleHeight:
                        strCommand = strCommand + (char)27 + "C" + (char)27 + "b0" + (char)27 + "w1";
                        break;
                    case PrinterFonts.SmallDoubleWidth:
                        strCommand = strCommand + (char)27 + "C" + (char)27 + "b1" + (char)27 + "w0";
                        break;
                    case PrinterFonts.SmallDoubleAll:
                        strCommand = strCommand + (char)27 + "C" + (char)27 + "b1" + (char)27 + "w1";
                        break;
                    case PrinterFonts.Medium:
                        strCommand = strCommand + (char)27 + "D" + (char)27 + "b0" + (char)27 + "w0";
                        break;
                    case PrinterFonts.MediumDoubleHeight:
                        strCommand = strCommand + (char)27 + "D" + (char)27 + "b0" + (char)27 + "w1";
                        break;
                    case PrinterFonts.MediumDoubleWidth:
                        strCommand = strCommand + (char)27 + "D" + (char)27 + "b1" + (char)27 + "w0";
                        break;
                    case PrinterFonts.MediumDoubleAll:
                        strCommand = strCommand + (char)27 + "D" + (char)27 + "b1" + (char)27 + "w1";
                        break;
                    case PrinterFonts.Large:
                        strCommand = strCommand + (char)27 + "E" + (char)27 + "b0" + (char)27 + "w0";
                        break;
                    case PrinterFonts.LargeDoubleHeight:
                        strCommand = strCommand + (char)27 + "E" + (char)27 + "b0" + (char)27 + "w1";
                        break;
                    case PrinterFonts.LargeDoubleWidth:
                        strCommand = strCommand + (char)27 + "E" + (char)27 + "b1" + (char)27 + "w0";
                        break;
                    case PrinterFonts.LargeDoubleAll:
                        strCommand = strCommand + (char)27 + "E" + (char)27 + "b1" + (char)27 + "w1";
                        break;

                }

                // X is written as 2 digits and Y as 3. Values of 100 or more for X, or 1000 or
                // more for Y, make the fields wider than that.
                strCommand = string.Concat(strCommand, (char)27, "x", SmartPrinterText.PosX.ToString("D2"));
                strCommand = string.Concat(strCommand, (char)27, "y", SmartPrinterText.PosY.ToString("D3"));

                strCommand = strCommand + (SmartPrinterText).Text;

            }

            return strCommand;
        }

        #endregion
    }
}
