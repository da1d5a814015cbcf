/*
 * Drives a card printer through _comPort: commands are wrapped in framed packets and sent, while
 * replies are parsed on a background timer and reported as message events. HandleReceivedData only
 * queues received bytes into Answer; every 100 ms the timer takes one frame out, reads the
 * printer's serial number and payload length from its header, and passes the payload to
 * DecodeAnswer. Each command method first sets _CommandState and _iID, and DecodeAnswer reads
 * _CommandState to decide what the next reply means, so that state has to be set before the packet
 * goes out. PrinterSerialNumber comes from reply headers and is written into every later outgoing
 * packet.
 */
using VELSATO.Printer;
using System;
using System.Collections.Generic;
using System.Linq;
using VELSATO.Interface;
using VELSATO;
using System.Threading;

namespace VELSATO.Printer
{
    public class SmartComm : BasicPrinter
    {
        #region defines

        /// <summary>
        /// Status lines appended by DecodeState, one for each bit of the second status byte, each
        /// paired with its opposite.
        /// </summary>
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

        /// <summary>
        /// Frame sizes: the header is STX plus 18 bytes (19), and the footer is two bytes, which
        /// outgoing packets fill with the XOR byte and ETX. So the smallest frame, with no payload,
        /// is 21 bytes. DATA_COUNT_OFFSET is where the five length digits start once the STX has
        /// been consumed.
        /// </summary>
        private const int HEADER_DATA_CNT = 19;
        private const int FOOTER_DATA_CNT = 2;
        private const int DATA_COUNT_OFFSET = 13;
        private const int PROTOKOLL_DATA_CNT = 21;
        private const int STATUS_DATA_CNT = 25;
        private const int FW_DATA_CNT = 29;

        /// <summary>
        /// Also subtracted from each ASCII length digit when decoding reply headers; PRINT_ACK_ID
        /// and RESET_ID share the value 0xF0.
        /// </summary>
        private const int STD_ID = 0x30;        // '0';
        private const int PRINT_ACK_ID = 0xF0;
        private const int RESET_ID = 0xF0;
        /// <summary>
        /// Byte count of the packet last built in bCmdData, passed to Send.
        /// </summary>
        private int iCmdLen;

        /// <summary>
        /// Indexed by the fourth byte of a four-byte status answer, so entry n describes code n,
        /// covering 0x00 to 0x11; DecodeAnswer reports codes past the end as unknown.
        /// </summary>
        private readonly string[] ErrorDesc = new string[]
            {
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

        public SmartComm() : base()
        {
            // Polls the receive buffer every 100 ms, starting 100 ms after construction; the
            // reference is kept in timerWork so the timer is not collected while the printer
            // object lives.
            timerWork = new System.Threading.Timer(new TimerCallback(TimerWorkGuardedFunc), null, 100, 100);
            _ListPrinterText = new List<SmartPrinterText>();
        }
        
        ~SmartComm()
        {
            _ListPrinterText.Clear();
            _ListPrinterText = null;
        }

        protected override void DoInfo(string strInfo)
        {
            // Info text goes out with type msgNotDefined, while DoLog uses msgSMART, so listeners
            // can tell the two apart by type.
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
                // Cleared in finally so that an exception while parsing does not block every later
                // tick.
                Interlocked.Exchange(ref _iTimerBusy, 0);
            }
        }

        private void TimerWorkCallbackFunc(Object state)
        {
            int iDataLen = 0;
            byte[] Data = new byte[2048];
            int iRet = 0;
            // Waits until at least a minimal 21-byte frame is buffered; a shorter tail stays in
            // Answer for a later tick.
            if (this.Answer.DataCount < PROTOKOLL_DATA_CNT)
            {
                return;
            }
            // A frame must begin with STX (0x02); any other first byte ends this tick without
            // decoding.
            iRet = Answer.ReadData(ref Data, 1);
            if ((iRet != 0) || (Data[0] != '\u0002'))
            {
                return;
            }
            // Reads the rest of the header into Data from index 0: Data[0] is the packet id,
            // Data[2..11] the serial number and Data[13..17] the five ASCII length digits, which
            // is the layout PackCommand writes, shifted by the STX already read.
            iRet = Answer.ReadData(ref Data, 18);
            if (iRet == 0)
            {
                // Replaced on every frame; PackCommand writes it into later packets and
                // CheckForNewSerialNumber compares payloads against it.
                PrinterSerialNumber = "";
                for (int i = 0; i < 10; i++)
                {
                    PrinterSerialNumber += (char)Data[i + 2];
                }

                // Decodes the five ASCII digits as a decimal count, e.g. '0','0','1','2','3' gives
                // 0*10000 + 0*1000 + 1*100 + 2*10 + 3 = 123. If the header read failed, the length
                // stays 0.
                iDataLen = 00;
                iDataLen += (Data[DATA_COUNT_OFFSET] - STD_ID) * 10000;
                iDataLen += (Data[DATA_COUNT_OFFSET + 1] - STD_ID) * 1000;
                iDataLen += (Data[DATA_COUNT_OFFSET + 2] - STD_ID) * 100;
                iDataLen += (Data[DATA_COUNT_OFFSET + 3] - STD_ID) * 10;
                iDataLen += Data[DATA_COUNT_OFFSET + 4] - STD_ID;
            }
            // A digit byte below '0' makes the sum negative; such a frame is handed to
            // DecodeAnswer as a one-byte answer of 0xFF.
            if (iDataLen < 0)
            {
                Data[0] = 0xff;
                DecodeAnswer(Data, 1);
                return;
            }
            // Grows Data when the payload plus the two footer bytes exceeds 2048 bytes, e.g. a
            // length of 3000 needs 3002 bytes.
            if (Data.Length < 2 + iDataLen)
            {
                Array.Resize(ref Data, 2 + iDataLen);
            }
            // Waits up to the 2000 timeout for the payload and the two footer bytes, again written
            // from Data[0]; only the first iDataLen bytes are passed to DecodeAnswer, so the
            // footer is read off but not passed on.
            iRet = Answer.ReadDataBlocking(ref Data, 2 + iDataLen, 2000);
            if (iRet == 0)
            {
                DecodeAnswer(Data, iDataLen);
            }
            else
            {
                // A failed or timed-out payload read is reported the same way as a bad length.
                Data[0] = 0xff;
                DecodeAnswer(Data, 1);
            }
        }

        /// <summary>
        /// Builds an outgoing frame in bCmdData and returns its size, 21 plus the payload length.
        /// The frame is STX, the packet id, 0x81, ten serial bytes, '!', the payload length as five
        /// decimal digits, the payload, the XOR of all payload bytes, and ETX. For example the
        /// payload ESC '%' 'f' '5' gives the length '00004', the checksum 0x1B^0x25^0x66^0x35 =
        /// 0x6D, and 25 bytes in all.
        /// </summary>
        private int PackCommand(string strCmd, int pack_id)
        {
            int iCounter = 0;

            bCmdData[iCounter++] = 0x02;
            bCmdData[iCounter++] = (byte)pack_id;
            bCmdData[iCounter++] = (byte)0x81;
            // A non-empty serial number needs at least ten characters, which values set by the
            // timer callback always have; before the first reply, ten zero bytes are written in
            // its place.
            if (PrinterSerialNumber != "")
            {
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[0]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[1]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[2]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[3]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[4]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[5]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[6]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[7]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[8]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[9]);
            }
            else
            {
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
            }
            bCmdData[iCounter++] = (byte)0x21;//'!';

            string iLen = strCmd.Length.ToString("d5");
            bCmdData[iCounter++] = (byte)iLen[0];
            bCmdData[iCounter++] = (byte)iLen[1];
            bCmdData[iCounter++] = (byte)iLen[2];
            bCmdData[iCounter++] = (byte)iLen[3];
            bCmdData[iCounter++] = (byte)iLen[4];


            int iXOR = 0;
            // Chars are sent as their low byte; the XOR is taken on the full char and truncated to
            // a byte at the end, which gives the same value as XORing the low bytes.
            for (int i = 0; i < strCmd.Length; i++)
            {
                iXOR = iXOR ^ strCmd[i];
                bCmdData[iCounter++] = (byte)strCmd[i];
            }
            bCmdData[iCounter++] = (byte)iXOR;
            bCmdData[iCounter++] = 0x03;

            return iCounter;
        }

        /// <summary>
        /// Byte-payload twin of the string overload, framing the first bCmdLength bytes of bCmd
        /// with the same layout and checksum.
        /// </summary>
        private int PackCommand(byte[] bCmd, int bCmdLength, int pack_id)
        {
            int iCounter = 0;

            bCmdData[iCounter++] = 0x02;
            bCmdData[iCounter++] = (byte)pack_id;
            bCmdData[iCounter++] = (byte)0x81;
            if (PrinterSerialNumber != "")
            {
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[0]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[1]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[2]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[3]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[4]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[5]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[6]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[7]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[8]);
                bCmdData[iCounter++] = (byte)(PrinterSerialNumber[9]);
            }
            else
            {
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
                bCmdData[iCounter++] = 0x00;
            }
            bCmdData[iCounter++] = (byte)0x21;//'!';

            string iLen = bCmdLength.ToString("d5");
            bCmdData[iCounter++] = (byte)iLen[0];
            bCmdData[iCounter++] = (byte)iLen[1];
            bCmdData[iCounter++] = (byte)iLen[2];
            bCmdData[iCounter++] = (byte)iLen[3];
            bCmdData[iCounter++] = (byte)iLen[4];

            int iXOR = 0;
            for (int i = 0; i < bCmdLength; i++)
            {
                iXOR = iXOR ^ bCmd[i];
                bCmdData[iCounter++] = bCmd[i];
            }
            bCmdData[iCounter++] = (byte)iXOR;
            bCmdData[iCounter++] = 0x03;

            return iCounter;
        }

        /// <summary>
        /// Ignores its arguments and frames the strCommand field with the current _iID, so whatever
        /// the command methods and the base class left in those fields is what gets sent. Returns
        /// the result of Send.
        /// </summary>
        protected override int DataToSend(string strInData, int iInDataLen, int iRecvLen, int iID, int iTimeout)
        {
            iCmdLen = PackCommand(strCommand, _iID);
            return _comPort.Send(bCmdData, iCmdLen);
        }
        /// <summary>
        /// Frames the first iInDataLen bytes of a copy of bInData, always with STD_ID whatever _iID
        /// holds.
        /// </summary>
        protected override int DataToSend(byte[] bInData, int iInDataLen, int iRecvLen, int iID, int iTimeout)
        {
            byte[] np = new byte[bInData.Length];
            bInData.CopyTo(np, 0);
            iCmdLen = PackCommand(np, iInDataLen, STD_ID);
            return _comPort.Send(bCmdData, iCmdLen);
        }

        /// <summary>
        /// Open and Close report success without touching _comPort; the command methods check
        /// _comPort.IsOpen themselves.
        /// </summary>
        public override int Open()
        {
            return 0;
        }

        public override int Close()
        {
            return 0;
        }

        public override int GetFirmware(ref string Version)
        {
            // Each override below sets the decode state for the reply and then the packet id, and
            // only then calls the base, because the reply can be decoded on the timer thread as
            // soon as the packet is sent. CS_FW_ANSWER makes a 10-byte payload be reported as
            // firmware.
            _CommandState = CommandState.CS_FW_ANSWER;
            _iID = STD_ID;
            return base.GetFirmware(ref Version);
        }

        public override int FeedCardFromFrontSlot()
        {
            // CS_STATE has no case of its own in DecodeAnswer, so the reply goes straight to the
            // four-byte status check.
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.FeedCardFromFrontSlot();
        }

        public override int FeedCardFromHopper()
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.FeedCardFromHopper();
        }

        public override int ExitCard()
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.ExitCard();
        }


        /// <summary>
        /// Builds the whole print job as one escape-sequence string and sends it in a single
        /// packet. Returns -1 only when the port is missing or closed, and 0 otherwise, without
        /// looking at the Send result.
        /// </summary>
        public override int PrintCard()
        {
            int iRet = 0;
            if ((_comPort != null) && _comPort.IsOpen)
            {

                _CommandState = CommandState.CS_PRINT;
                _iID = STD_ID;
                string sCmd = "";

                // Bounding box of all print areas, with the minimums seeded at the upper limits 48
                // and 999 and the maximums at 0; with no areas it stays at 48/999 to 0/0.
                uint iStartX = 48;//max
                uint iEndX = 0;
                uint iStartY = 999;//max
                uint iEndY = 0;
                for (int i = 0; i < _ListPrintArea.Count; i++)
                {
                    PrintArea pa = _ListPrintArea[i];
                    if (pa.StartX < iStartX)
                        iStartX = pa.StartX;
                    if (pa.StartY < iStartY)
                        iStartY = pa.StartY;
                    if (pa.EndX > iEndX)
                        iEndX = pa.EndX;
                    if (pa.EndY > iEndY)
                        iEndY = pa.EndY;
                }//for

                uint iStartX2 = iStartX - 2;
                uint iEndX2 = iEndX + 2;
                uint iStartY2 = iStartY - 10;
                uint iEndY2 = iEndY + 10;

                iStartX2 = (iStartX2 > 48) ? 48 : ((iStartX2 < 0) ? (uint)0 : iStartX2);
                iEndX2 = (iEndX2 > 48) ? 48 : ((iEndX2 < 0) ? (uint)0 : iEndX);

                // Clamps the start Y to 990 and the end Y to 999, e.g. a box from 995 to 1005 is
                // sent as 990 to 999.
                iStartY = (iStartY > 990) ? 990 : ((iStartY < 0) ? (uint)0 : iStartY);
                iEndY = (iEndY > 999) ? 999 : ((iEndY < 0) ? (uint)0 : iEndY);
                iStartY2 = (iStartY2 > 999) ? 990 : ((iStartY2 < 0) ? (uint)0 : iStartY2);
                iEndY2 = (iEndY2 > 999) ? 999 : ((iEndY2 < 0) ? (uint)0 : iEndY2);

                // ESC 'd' plus start and end Y as three digits each, e.g. 20 to 150 gives ESC
                // d020150; then ESC 'L1' plus the box as X in two digits and Y in three, start
                // corner first.
                sCmd = sCmd + (char)'\u001B' + "d" + iStartY.ToString("D3") + iEndY.ToString("D3");
                sCmd = sCmd + (char)'\u001B' + "L1" + iStartX.ToString("D2") + iStartY.ToString("D3") + iEndX.ToString("D2") + iEndY.ToString("D3");

                // Texts are emitted in the order AddText added them; for each text, rotation and
                // orientation are sent again, and so are the font settings for any listed font.
                for (int iCounter = 0; iCounter < _ListPrinterText.Count; iCounter++)
                {
                    // ESC T when Rotate180Degrees is set, ESC U otherwise; the next test sends ESC
                    // O for Landscape and ESC N otherwise.
                    SmartPrinterText pt = _ListPrinterText[iCounter] as SmartPrinterText;
                    if (pt.Rotate180Degrees)
                        sCmd = sCmd + (char)'\u001B' + "T";
                    else
                        sCmd = sCmd + (char)'\u001B' + "U";

                    if (pt.Landscape)
                        sCmd = sCmd + (char)'\u001B' + "O";
                    else
                        sCmd = sCmd + (char)'\u001B' + "N";

                    // The font letter is C, D or E for Small, Medium or Large; DoubleWidth
                    // variants send b1, DoubleHeight variants send w1, and DoubleAll variants send
                    // both. A FontSize outside these cases appends no font settings.
                    switch (pt.FontSize)
                    {
                        case PrinterFonts.Small:
                            sCmd = sCmd + (char)'\u001B' + "C" + (char)'\u001B' + "b0" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.SmallDoubleHeight:
                            sCmd = sCmd + (char)'\u001B' + "C" + (char)'\u001B' + "b0" + (char)'\u001B' + "w1";
                            break;
                        case PrinterFonts.SmallDoubleWidth:
                            sCmd = sCmd + (char)'\u001B' + "C" + (char)'\u001B' + "b1" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.SmallDoubleAll:
                            sCmd = sCmd + (char)'\u001B' + "C" + (char)'\u001B' + "b1" + (char)'\u001B' + "w1";
                            break;
                        case PrinterFonts.Medium:
                            sCmd = sCmd + (char)'\u001B' + "D" + (char)'\u001B' + "b0" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.MediumDoubleHeight:
                            sCmd = sCmd + (char)'\u001B' + "D" + (char)'\u001B' + "b0" + (char)'\u001B' + "w1";
                            break;
                        case PrinterFonts.MediumDoubleWidth:
                            sCmd = sCmd + (char)'\u001B' + "D" + (char)'\u001B' + "b1" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.MediumDoubleAll:
                            sCmd = sCmd + (char)'\u001B' + "D" + (char)'\u001B' + "b1" + (char)'\u001B' + "w1";
                            break;
                        case PrinterFonts.Large:
                            sCmd = sCmd + (char)'\u001B' + "E" + (char)'\u001B' + "b0" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.LargeDoubleHeight:
                            sCmd = sCmd + (char)'\u001B' + "E" + (char)'\u001B' + "b0" + (char)'\u001B' + "w1";
                            break;
                        case PrinterFonts.LargeDoubleWidth:
                            sCmd = sCmd + (char)'\u001B' + "E" + (char)'\u001B' + "b1" + (char)'\u001B' + "w0";
                            break;
                        case PrinterFonts.LargeDoubleAll:
                            sCmd = sCmd + (char)'\u001B' + "E" + (char)'\u001B' + "b1" + (char)'\u001B' + "w1";
                            break;
                    }
                    // Position is X in two digits and Y in three, e.g. PosX 5 and PosY 42 give ESC
                    // x05 ESC y042.
                    sCmd = sCmd + (char)'\u001B' + "x" + pt.PosX.ToString("D2");
                    sCmd = sCmd + (char)'\u001B' + "y" + pt.PosY.ToString("D3");

                    sCmd = sCmd + pt.Text;
                }
                // A form feed closes the job.
                sCmd = sCmd + (char)'\u000C';
                // The job is built in the local sCmd and strCommand keeps its old value, so a
                // resend by SendLastCommand does not repeat the job.
                iCmdLen = PackCommand(sCmd, STD_ID);
                _comPort.Send(bCmdData, iCmdLen);
            }
            else
            {
                iRet = -1;
            }
            return iRet;
        }

        public override int ResetDirectionDetection()
        {
            if ((_comPort != null) && _comPort.IsOpen)
            {

                _CommandState = CommandState.CS_DD;
                _iID = STD_ID;
                // ESC %f5 here and ESC %f3 in the read; the command is kept in strCommand so
                // SendLastCommand can repeat it.
                strCommand = "" + (char)'\u001B' + "%f5";
                iCmdLen = PackCommand(strCommand, STD_ID);
                _comPort.Send(bCmdData, iCmdLen);
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Data is not filled here: the value comes back later through the timer, and DecodeAnswer
        /// reports it in its CS_DD case.
        /// </summary>
        public override int ReadDirectionDetection(ref string Data)
        {
            if ((_comPort != null) && _comPort.IsOpen)
            {

                _CommandState = CommandState.CS_DD;
                _iID = STD_ID;
                strCommand = "" + (char)'\u001B' + "%f3";
                iCmdLen = PackCommand(strCommand, STD_ID);
                _comPort.Send(bCmdData, iCmdLen);
                return 0;
            }
            return -1;
        }

        public override int PrinterState(ref byte State)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.PrinterState(ref State);
        }



        public override int PrinterReset1()
        {
            _CommandState = CommandState.CS_RESET;
            _iID = STD_ID;
            return base.PrinterReset1();
        }

        public override int PrinterReset3()
        {
            _CommandState = CommandState.CS_RESET;
            // Unlike the other resets, this one goes out with packet id RESET_ID (0xF0).
            _iID = RESET_ID;
            return base.PrinterReset3();
        }

        public override int PrinterReboot()
        {
            _CommandState = CommandState.CS_RESET;
            _iID = STD_ID;    //nur ein  Reboot       
            return base.PrinterReboot();
        }

        public override int MoveCardForward(int iSteps)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.MoveCardForward(iSteps);
        }

        public override int MoveCardBackward(int iSteps)
        {
            _CommandState = CommandState.CS_STATE;
            _iID = STD_ID;
            return base.MoveCardBackward(iSteps);
        }


        /// <summary>
        /// With StartToPrint the reply is decoded under CS_PRINT, so a four-byte answer that starts
        /// with 7 triggers SendPrintStartActivator. strCommand is emptied, so a resend after a
        /// serial-number answer sends an empty payload rather than an earlier command.
        /// </summary>
        public override int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false)
        {
            if (StartToPrint)
            {
                _CommandState = CommandState.CS_PRINT;
            }
            else
            {
                _CommandState = CommandState.CS_STATE;
            }

            _iID = STD_ID;
            strCommand = "";
            return base.SendPrinterData(ref bData, iLen, StartToPrint);
        }

        /// <summary>
        /// Repeats the last string command with the current _iID; CheckForNewSerialNumber calls it,
        /// so the repeated packet carries the serial number just taken from the reply header.
        /// </summary>
        private void SendLastCommand()
        {
            if ((_comPort != null) && _comPort.IsOpen)
            {
                iCmdLen = PackCommand(strCommand, _iID);
                _comPort.Send(bCmdData, iCmdLen);
            }
        }

        #region Decode
        /// <summary>
        /// The kind of reply the last command expects; set by each command method, read by
        /// DecodeAnswer, and left in place until the next command.
        /// </summary>
        private enum CommandState
        {
            CS_IDLE = 0,
            CS_STATE,
            CS_FW_ANSWER,
            CS_DD,
            CS_PRINT,
            CS_RESET,
        }

        private CommandState _CommandState = CommandState.CS_IDLE;

        /// <summary>
        /// Answers a print-start status with a one-byte payload 0x06 under packet id PRINT_ACK_ID;
        /// the frame is 22 bytes long and its checksum is 0x06.
        /// </summary>
        private void SendPrintStartActivator()
        {
            if ((_comPort != null) && _comPort.IsOpen)
            {
                strCommand = "";
                byte[] cData = new byte[] { 0x06 };
                iCmdLen = PackCommand(cData, 1, PRINT_ACK_ID); //1 is the length of the data
                _comPort.Send(bCmdData, iCmdLen);
            }
        }

        /// <summary>
        /// Classifies one payload: a serial-number announcement or a VLS event takes precedence,
        /// then the current _CommandState decides whether the payload is the expected answer.
        /// Anything not claimed is treated as a four-byte status answer when Len is 4, and is
        /// logged as unexpected otherwise.
        /// </summary>
        private void DecodeAnswer(byte[] decode, int Len)
        {
            if (CheckForNewSerialNumber(decode, Len))
                return;
            else if (CheckForVLSAnswer(decode, Len))
                return;

            bool bAnsweredPayload = false;
            switch (_CommandState)
            {
                case CommandState.CS_FW_ANSWER:
                    if (Len == 10)
                    {
                        DoInfo("Firmware (" + StringUtils.ConvertDataToString(decode, Len, false) + ") received!");
                        LogPayloadDataReceived(decode, Len);
                        bAnsweredPayload = true;
                    }
                    break;

                case CommandState.CS_RESET:
                    // A reset is confirmed only by a one-byte payload equal to 43.
                    if ((Len == 1) && (decode[0] == 43))
                    {
                        DoInfo("RESET OK!");
                        DoLog("RESET OK received!  :: [ " + StringUtils.ConvertDataToHexString(decode, 1) + " ]");
                        bAnsweredPayload = true;
                    }
                    break;

                // The activator is sent, but the answer is not marked as handled, so the same four
                // bytes also go through DecodeState below and are logged as PRINT-START.
                case CommandState.CS_PRINT:
                    if ((Len == 4) && (decode[0] == 7))
                    {
                        SendPrintStartActivator();
                    }
                    break;

                // An answer of any length is taken as the direction detection answer; only a
                // 9-byte value is also announced through DoInfo.
                case CommandState.CS_DD:
                    if (Len == 9)
                    {
                        DoInfo("Direction Detection Value (" + StringUtils.ConvertDataToString(decode, Len, false) + ") received!");
                    }
                    bAnsweredPayload = true;
                    LogPayloadDataReceived(decode, Len);
                    break;
                case CommandState.CS_IDLE:
                    break;
                case CommandState.CS_STATE:
                    break;
                default:
                    break;
            }

            if (!bAnsweredPayload)
            {
                // Four bytes form a status answer: decode[3] indexes ErrorDesc, e.g. 0x05 prints
                // '0x05 Barcode error', and 0x12 or higher is reported as unknown.
                if (Len == 4)
                {
                    DecodeState(ref decode);
                    if ((int)decode[3] < ErrorDesc.Length)
                        DoInfo("Error: " + ErrorDesc[(int)decode[3]]);
                    else
                        DoInfo("Error: 0x" + decode[3].ToString("X2") + " unknown error");
                }
                else
                {
                    LogPayloadDataReceived(decode, Len);
                    DoInfo("Not expected Answer received!");
                }
            }
        }

        /// <summary>
        /// Reports decode[0] as OK (0x06), PRINT-START (0x07) or NOK, lists each bit of decode[1],
        /// and sends a summary byte through DoState. The bit steps run in order and later ones
        /// override earlier ones, so the summary is 0x0C whenever bit 0x10 is set, otherwise 0x20
        /// when bit 0x02 is set, and otherwise 0. For example decode[1] = 0x03 gives 0x20, and 0x13
        /// gives 0x0C.
        /// </summary>
        private void DecodeState(ref byte[] decode)
        {
            int iState = 0;
            string decodeStr = "";

            if (decode[0] == 0x06)
                decodeStr += "Status-Answer {OK} received!";
            else if (decode[0] == 0x07)
                decodeStr += "Status-Answer {PRINT-START} received!";
            else
                decodeStr += "Status-Answer {NOK} received!";

            DoInfo(decodeStr);
            // The hex dump is added after DoInfo, so only the log line carries it.
            decodeStr += " :: [ " + StringUtils.ConvertDataToHexString(decode, 4) + " ]";


            if ((decode[1] & 0x01) == 0x01)
            {
                decodeStr += System.Environment.NewLine + STATE_FEED_READY;

                iState &= ~0x01;
                iState &= ~0x02;
                iState |= 0x04;
                iState |= 0x08;
                iState &= ~0x10;
                iState &= ~0x20;
                iState &= ~0x80;
            }
            else
            {
                decodeStr += System.Environment.NewLine + STATE_NO_FFED;
            }

            if ((decode[1] & 0x02) == 0x02)
            {
                decodeStr += System.Environment.NewLine + STATE_PRINT_DONE;
                iState &= ~0x01;
                iState &= ~0x02;
                iState &= ~0x04;
                iState &= ~0x08;
                iState &= ~0x10;
                iState |= 0x20;
                iState &= ~0x80;
            }
            else
            {
                decodeStr += System.Environment.NewLine + STATE_NO_PRINT;
            }

            if ((decode[1] & 0x04) == 0x04)
                decodeStr += System.Environment.NewLine + STATE_BC_VERIFIED;
            else
            {
                decodeStr += System.Environment.NewLine + STATE_NO_BC_VERIFIED_;
            }

            if ((decode[1] & 0x08) == 0x08)
            {
                decodeStr += System.Environment.NewLine + STATE_TICKET_EJECTED;
                iState &= ~0x01;
                iState &= ~0x02;
                iState &= ~0x04;
                iState &= ~0x08;
                iState &= ~0x10;
                iState &= ~0x80;
            }
            else
            {
                decodeStr += System.Environment.NewLine + STATE_NO_TICKET_EJECTED;
            }

            if ((decode[1] & 0x10) == 0x10)
            {
                decodeStr += System.Environment.NewLine + STATE_TICKET_IN_PRINTER;
                iState &= ~0x01;
                iState &= ~0x02;
                iState |= 0x04;
                iState |= 0x08;
                iState &= ~0x20;
                iState &= ~0x80;
            }
            else
            {
                decodeStr += System.Environment.NewLine + STATE_NO_TICKET_IN_PRINTER;
                iState &= ~0x01;
                iState &= ~0x02;
                iState &= ~0x04;
                iState &= ~0x08;
                iState &= ~0x80;
            }

            DoLog(decodeStr);
            DoState("(" + StringUtils.ConvertDataToString((byte)iState) + ") :: " + StringUtils.ConvertDataToHexString((byte)iState));
        }

        /// <summary>
        /// Treats a payload whose first ten bytes equal the serial number from this frame's header
        /// as an announcement, and resends the last command. The ten bytes are read whatever Len
        /// is.
        /// </summary>
        private bool CheckForNewSerialNumber(byte[] decode, int Len)
        {
            string strSN = "";
            for (int i = 0; i < 10; i++) { strSN += (char)decode[i]; }
            if (strSN == PrinterSerialNumber)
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
            // A payload whose text contains "VLS" is only logged and reported as an event.
            string decodeStr = StringUtils.ConvertDataToString(decode, Len, false);

            if (decodeStr.Contains("VLS"))
            {
                LogPayloadDataReceived(decode, Len);
                DoInfo("VLS-Event received!");
                return true;
            }
            return false;
        }

        private void LogPayloadDataReceived(byte[] decode, int Len)
        {
            // Log form: the payload as text in parentheses, then each byte as lowercase hex with a
            // 0x prefix.
            string decodeStr = "(" + StringUtils.ConvertDataToString(decode, Len, false) + ") :: ";
            for (int i = 0; i < Len; i++)
            {
                decodeStr += "0x" + decode[i].ToString("x2") + " ";
            }
            DoLog(decodeStr + System.Environment.NewLine);
        }

        #endregion

        /// <summary>
        /// Only queues the bytes, and parsing happens on the timer; timeout notifications are
        /// dropped.
        /// </summary>
        protected override void HandleReceivedData(VELSATO.Interface.DataReceivedEventArgs e)
        {
            if (e.TimeoutOccured)
                return;
            Answer.AddData(e.Data, e.BytesReceived);
        }


        /// <summary>
        /// Empties the text list before letting the base reset its own print data.
        /// </summary>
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

        /// <summary>
        /// Stores the text for PrintCard; nothing is sent here.
        /// </summary>
        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, PrinterFonts FontSize, bool RightAligned)
        {
            SmartPrinterText pt = new SmartPrinterText();
            pt.Text = strText;
            pt.PosX = iPosX;
            pt.PosY = iPosY;
            pt.Landscape = bLandscape;
            pt.Rotate180Degrees = bRotate180Degrees;
            pt.FontSize = FontSize;
            pt.RightAligned = RightAligned;
            _ListPrinterText.Add(pt);
            return 0;
        }

        private Timer timerWork;
        /// <summary>
        /// 0 when no tick is running and 1 while one is; changed only through Interlocked.
        /// </summary>
        private int _iTimerBusy = 0;

        protected List<SmartPrinterText> _ListPrinterText;

        private string PrinterSerialNumber = "";
        /// <summary>
        /// Packet id used by DataToSend and SendLastCommand; set by each command method.
        /// </summary>
        private int _iID = STD_ID;
    }//class



    /// <summary>
    /// Text entry for this printer's list, adding a font size and an alignment flag to the base
    /// entry.
    /// </summary>
    public class SmartPrinterText : BasicPrinterText
    {
        private PrinterFonts _FontSize;
        public PrinterFonts FontSize { get { return _FontSize; } set { _FontSize = value; } }

        private bool _RightAligned;
        public bool RightAligned { get { return _RightAligned; } set { _RightAligned = value; } }
    }
}
