/*
 * Wraps a native card-printer library, called through P/Invoke, behind the BasicPrinter
 * operations, with the handle from Open passed to every native call until Close releases it. Most
 * commands convert the native status: native 1 becomes 0, any other native value v becomes 10000 +
 * v, and a missing handle gives -1. Printing is staged: AddText queues text lines, then PrintCard
 * clears the device image buffer, loads text slots and print areas, optionally rotates, and
 * prints. PrinterState stores its sensor result in shared fields, and a one-shot timer later
 * reports it through the message event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VELSATO.Printer
{
    /// <summary>
    /// PrintCard, PrinterState, SetMifareOffset and SetPrintEnergy pass _hPrinter without comparing
    /// it with zero, so they should only be called after Open has returned 0.
    /// </summary>
    public class MarsComm : BasicPrinter
    {
        #region ***** extern funtion import *****
        
        /// <summary>
        /// Every import binds by entry name to the same library, and all but OpenDevice take the
        /// handle it returned; the wrappers below treat an int status of 1 as success, except
        /// PrintCard, which accepts any value of 0 or more.
        /// </summary>
        [DllImport("RIC250R_API.dll")]
        private static extern IntPtr OpenDevice(uint dwCOMType, string lpDeviceName, uint dwCOMBps, uint dwCOMParity);

        [DllImport("RIC250R_API.dll")] 
        private static extern int CloseDevice(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int unit_sens(IntPtr hDevice);
       
        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_card_cancel(IntPtr hDevice);

        /// <summary>
        /// Fills the caller's buffer with sensor bytes; here that buffer is the 3-byte _Sensor.
        /// </summary>
        [DllImport("RIC250R_API.dll")]
        private static extern int unit_sensor(IntPtr hDevice, byte[] pbData); 
		
		[DllImport("RIC250R_API.dll")] 
        private static extern IntPtr ChangeCOMState(IntPtr hDevice, uint dwCOMBps, uint dwCOMParity);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_position_rf(IntPtr hDevice, uint dwAdjust);
		
		[DllImport("RIC250R_API.dll")] 
        private static extern int prn_initialization(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_initialization_of_format(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_character_format(IntPtr hDevice, uint dwIndex, uint CardDirection, uint dwXPoint, uint dwYPoint, uint dwXZoom, uint dwYZoom, uint dwPitch);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_print_area_format(IntPtr hDevice, uint dwIndex, uint dwXPointStart, uint dwXPointEnd, uint dwYPointStart, uint dwYPointEnd);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_character_data(IntPtr hDevice, uint dwIndex, string lpData, uint dwDataSize);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_exhaust(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_cleaning(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_transport(IntPtr hDevice, uint dwDirection, uint dwValue);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_print_area_init(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_print1(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_exhaust_mode(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_insert_mode(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_insert_rf(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_density(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_start(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_reset(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_stop(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_read(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_sec_read(IntPtr hDevice, uint dwSector, byte[] pbData);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_write(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_card_no_get(IntPtr hDevice, byte[] pbSerialNumber);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_asic_key_load(IntPtr hDevice, uint dwSector, byte[] pbKeyA, byte[] pbKeyB);

        [DllImport("RIC250R_API.dll")] 
        private static extern int rf_use_key_ab_set(IntPtr hDevice, uint dwUseKey);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_imgbuf_180deg(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")] 
        private static extern int prn_imgbuf_clr(IntPtr hDevice);
        #endregion

        #region ******* declarations **********
        /// <summary>
        /// Density per print-energy step: SetPrintEnergy clamps its value to -6..6 and indexes
        /// Value + 6, so the 13 entries cover that range exactly, e.g. -6 gives 10, 0 gives 16, 6
        /// gives 22.
        /// </summary>
        private uint[] _Density = new uint[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22 };
        /// <summary>
        /// Positions for prn_position_rf, indexed by SetMifareOffset after clamping to 0..6, e.g.
        /// index 3 sends 16.
        /// </summary>
        private byte[] _MifareOffset = new byte[] { 13, 14, 15, 16, 17, 18, 19 };
        /// <summary>
        /// Native status values; the wrappers compare with 1 directly, and only BufError is used by
        /// name, as PrintCard's result when the image buffer cannot be cleared.
        /// </summary>
        private enum MarsErrors { 
            Success = 1,
            DevError = -1,
            FuncError = -2,
            BufError = -3,
            ProcError = -4,
            ComSendError = -11,
            ComRecvError = -12,
            ComRecvTimeout = -13,
            ParamError = -101
        }
        /// <summary>
        /// Replaced by each StartReceive and disposed by its own callback.
        /// </summary>
        private System.Threading.Timer timerWork;
        /// <summary>
        /// 255-byte buffer for the reported state; PrinterState writes index 0, and the timer
        /// callback reports the first _DataLen bytes.
        /// </summary>
        private byte[] _RecData;
        /// <summary>
        /// Only byte 0 of the sensor data is read, bits 0 and 1.
        /// </summary>
        private byte[] _Sensor;
        /// <summary>
        /// 1 when PrinterState produced a state byte, 0 on failure.
        /// </summary>
        private int _DataLen;
        /// <summary>
        /// 0 on success, otherwise 10000 + native status; written by PrinterState and read later on
        /// the timer thread.
        /// </summary>
        private int _Error;
        protected List<MarsPrinterText> _ListPrinterText;
        /// <summary>
        /// IntPtr.Zero means no device is open; Open and Close use this as their guard.
        /// </summary>
        private IntPtr _hPrinter;
        #endregion

        /// <summary>
        /// Raw native handle, zero while closed.
        /// </summary>
        public IntPtr hPrinter
        {
            get { return _hPrinter; }
        }

        #region ***** delayed receiver *****

        /// <summary>
        /// Runs once on a timer thread about 50 ms after StartReceive, disposing the timer first so
        /// it cannot fire again. With _Error 0 it raises a msgCXone message carrying text and hex
        /// renderings of the received bytes; otherwise it sends an empty payload with a rendered
        /// zero byte and the stored error code.
        /// </summary>
        private void TimerWorkCallbackFunc(Object state)
        {
            timerWork.Dispose();

            if (_Error == 0)
            {
                DoMessageEvent( this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString(_RecData, _DataLen, false) + ") :: " + StringUtils.ConvertDataToHexString(_RecData, _DataLen), _RecData, _DataLen, 0));
            }
            else
            {
                _RecData[0] = 0x00;
                DoMessageEvent( this, 
                               new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone,
                                                                         "(" + StringUtils.ConvertDataToString((byte)0) + ") :: " + StringUtils.ConvertDataToHexString((byte)0),
                                                                         _RecData, 0, _Error));
            }
        }

        private void StartReceive ()
        {
            // Due time 50 ms with an infinite period, so the callback fires exactly once per call.
            timerWork = new System.Threading.Timer(new System.Threading.TimerCallback(TimerWorkCallbackFunc), null, 50, System.Threading.Timeout.Infinite);
        }

        #endregion

        #region ******* protected methods *********
       
        /// <summary>
        /// Returns the handle's numeric value as text, or an empty string while no device is open.
        /// </summary>
        protected override string GetComString()
        {
            string Com = "";
            if (_hPrinter != System.IntPtr.Zero)
            {
                Com = _hPrinter.ToString();
            }
            return Com;
        }

        #endregion

        #region ******* public methods *********

        /// <summary>
        /// Allocates the buffers that PrinterState and the timer callback reuse, so they exist
        /// before any state query.
        /// </summary>
        public MarsComm()
        {
            _ListPrinterText = new List<MarsPrinterText>();
            _hPrinter = System.IntPtr.Zero;
            _DataLen = 0;
            _Error = 0;
            _RecData = new byte[255];
            _Sensor = new byte[3];
        }

        /// <summary>
        /// Only drops references and zeroes the handle field; releasing the device is left to
        /// Close.
        /// </summary>
        ~MarsComm()
        {
            _ListPrinterText.Clear();
            _ListPrinterText = null;
            _RecData = null;
            _Sensor = null;
            _RecData = null;
            _Sensor = null;
            _hPrinter = System.IntPtr.Zero;
        }

        /// <summary>
        /// Opens only when no handle is held, so a second call returns -1 and keeps the existing
        /// handle. The returned pointer is compared as an int: -1 clears the field and fails, 0
        /// fails, and any positive handle succeeds with 0 after the card path is reset; other
        /// values return -1.
        /// </summary>
        public override int Open()
        {
            if (_hPrinter == System.IntPtr.Zero)
            {
                _hPrinter = OpenDevice(2, "", 0, 0);

                if ((int)_hPrinter == (int)-1)
                {
                    _hPrinter = System.IntPtr.Zero;
                    return -1;
                }
                
                if ((int)_hPrinter == (int)0)
                {
                    return -1;
                }

                if ((int)_hPrinter > (int)0)
                {
                    // Cancels and ejects any card left in the path, so later feeds start empty;
                    // these results are not checked.
                    prn_card_cancel(_hPrinter);
                    prn_exhaust(_hPrinter);
                    return 0;
                }

                return -1;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns -2 when nothing is open, so a repeated Close only reports that code.
        /// </summary>
        public override int Close()
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                CloseDevice(_hPrinter);
                _hPrinter = System.IntPtr.Zero;
                return 0;
            }
            return -2;
        }

        /// <summary>
        /// Always returns -4 with an empty version and makes no device call.
        /// </summary>
        public override int GetFirmware(ref string Version)
        {
            Version = "";
            return -4;
        }

        /// <summary>
        /// Feeds with prn_insert_rf in mode 0; e.g. a native -13 is returned as 9987, and a native
        /// 1 as 0.
        /// </summary>
        public override int FeedCardFromFrontSlot()
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_insert_rf(_hPrinter, 0);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        /// <summary>
        /// Always -4; no device command is sent.
        /// </summary>
        public override int FeedCardFromHopper()
        {
            return -4;
        }

        /// <summary>
        /// Cancels the current card with prn_card_cancel, mapping the status like the other card
        /// commands.
        /// </summary>
        public override int AbortFeed()
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_card_cancel(_hPrinter);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        /// <summary>
        /// Ejects the card with prn_exhaust; the result is 0, 10000 + native status, or -1 without
        /// a handle.
        /// </summary>
        public override int ExitCard()
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_exhaust(_hPrinter);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns 0 when every step succeeds. If clearing the image buffer fails, it returns
        /// BufError (-3), which equals the print-area failure code, so -3 alone does not tell which
        /// step failed. Later stages run only while Error is still 0.
        /// </summary>
        public override int PrintCard()
        {
            int Error = 0;
            bool RotateImage = false;

            if (prn_imgbuf_clr(_hPrinter) >= 0)
            {
                //Text lines
                for (int idx = 0; idx < _ListPrinterText.Count; idx++)
                {
                    // Each text goes into the slot numbered by its list position; direction is 2
                    // for landscape, 1 otherwise. The loop continues after a failure, so the last
                    // failing text decides whether Error is -2 (format) or -1 (data).
                    MarsPrinterText PrText = (MarsPrinterText)_ListPrinterText[idx];
                    // If any queued text asks for rotation, the whole image buffer is rotated
                    // once, after all slots and areas are set.
                    RotateImage |= PrText.Rotate180Degrees;

                    if (prn_character_format(_hPrinter, (uint)idx, (PrText.Landscape ? (uint)2 : (uint)1),
                                             PrText.PosX, PrText.PosY, PrText.TextXZoom, PrText.TextYZoom, PrText.TextPitch) >= 0)
                    {
                        // The size passed is the string's character count.
                        if (prn_character_data(_hPrinter, (uint)idx, PrText.Text, (uint)PrText.Text.Length) < 0)
                        {
                            Error = -1;
                        }
                    }
                    else
                    {
                        Error = -2;
                    }
                }

                //Printing areas
                if (Error == 0)
                {
                    // Areas come from the inherited _ListPrintArea and are numbered by list
                    // position after the area table is initialised; init failure gives -4 and an
                    // area failure -3.
                    if (prn_print_area_init(_hPrinter) >= 0)
                    {
                        for (int idx = 0; idx < _ListPrintArea.Count; idx++)
                        {
                            PrintArea PArea = (PrintArea)_ListPrintArea[idx];

                            // Argument order is X start, X end, Y start, Y end, as the native
                            // signature expects.
                            if (prn_print_area_format(_hPrinter, (uint)idx, PArea.StartX, PArea.EndX, PArea.StartY, PArea.EndY) < 0)
                            {
                                Error = -3;
                            }
                        }
                    }
                    else
                    {
                        Error = -4;
                    }
                }

                //Rotate
                if (Error == 0)
                {
                    if (RotateImage)
                    {
                        if (prn_imgbuf_180deg(_hPrinter) < 0)
                        {
                            Error = -6;
                        }
                    }
                }

                //Printing
                if (Error == 0 && prn_print1(_hPrinter, 0) < 0)
                {
                    Error = -9;
                }
            }
            else
            {
                Error = (int)MarsErrors.BufError;
            }
            return Error;
        }

        /// <summary>
        /// Always -4 without a device call.
        /// </summary>
        public override int ResetDirectionDetection()
        {
            return -4;
        }

        /// <summary>
        /// Always -4; Data is left unchanged.
        /// </summary>
        public override int ReadDirectionDetection(ref string Data)
        {
            return -4;
        }

        /// <summary>
        /// On native 1 it builds a state byte: 0x02 when bit 0 of sensor byte 0 is clear, 0x04 when
        /// bit 1 is clear. E.g. sensor byte 0x01 gives 0x04 and 0x00 gives 0x06. The byte goes into
        /// _RecData for the timer callback, and the method returns _Error at once.
        /// </summary>
        public override int PrinterState(ref byte State)
        {
            int RetState = 0;
            int LastError = unit_sensor(_hPrinter, _Sensor);
            if (LastError == (int)1)
            {
                if ((_Sensor[0] & 0x01) != 0) // No Card
                    RetState &= ~0x02;
                else
                    RetState |= 0x02;            // Card at front position

                if ((_Sensor[0] & 0x02) != 0) // not full
                    RetState &= ~0x04;
                else
                    RetState |= 0x04;            // Card hooper full

                _RecData[0] = (byte)RetState;
                _DataLen = 1;
                _Error = 0;
            }
            else
            {
                _RecData[0] = 0x00;
                _DataLen = 0;
                _Error = 10000 + (int)LastError;
            }
            // Called on both paths, so listeners get a message on failure too.
            StartReceive();

            return _Error;
        }

        /// <summary>
        /// Runs prn_initialization with the usual status mapping.
        /// </summary>
        public override int PrinterReset1()
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_initialization(_hPrinter);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        /// <summary>
        /// Always -4.
        /// </summary>
        public override int PrinterReset3()
        {
            return -4;
        }

        /// <summary>
        /// Always -4.
        /// </summary>
        public override int PrinterReboot()
        {
            return -4;
        }

        /// <summary>
        /// Direction 0 moves forward and 1 backward; iSteps is cast to uint, so it must not be
        /// negative.
        /// </summary>
        public override int MoveCardForward(int iSteps)
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_transport(_hPrinter, 0, (uint)iSteps);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        public override int MoveCardBackward(int iSteps)
        {
            if (_hPrinter != System.IntPtr.Zero)
            {
                int State = prn_transport(_hPrinter, 1, (uint)iSteps);
                if ((int)State == (int)1)
                {
                    return 0;
                }
                else
                {
                    return 10000 + (int)State;
                }
            }
            return -1;
        }

        /// <summary>
        /// Always -4; the data is not sent.
        /// </summary>
        public override int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false)
        {
            return -4;
        }

        /// <summary>
        /// Clamps Value to 0..6 before indexing, e.g. 9 becomes 6 and sends 19, and -2 becomes 0
        /// and sends 13; returns 0 or 10000 + native status.
        /// </summary>
        public virtual int SetMifareOffset(int Value)
        {
            int RetErr = 0;

            if (Value < 0) Value = 0;
            else if (Value > _MifareOffset.Length - 1) Value = _MifareOffset.Length - 1;

            int LastError = prn_position_rf(_hPrinter, (uint)_MifareOffset[Value]);
            if ((int)LastError != (int)1)
            {
                RetErr = 10000 + (int)LastError;
            }
            return RetErr;
        }

        /// <summary>
        /// E.g. Value 2 indexes entry 8 and sends density 18; a native -13 is returned as 9987.
        /// </summary>
        public override int SetPrintEnergy(int Value)
        {
            uint RetErr = 0;

            if (Value < -6) Value = -6;
            else if (Value > 6) Value = 6;

            int LastError = prn_density(_hPrinter, _Density[Value + 6]);
            if ((int)LastError != (int)1)
            {
                RetErr = (uint)(10000 + (int)LastError);
            }

            return (int)RetErr;
        }

        #region ********** Text ***********
        /// <summary>
        /// Drops all queued texts, then resets the base data; PrintCard will load no text slots
        /// until AddText is called again.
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
        /// Queues one text line for the next PrintCard and always returns 0; its slot is its
        /// position in the list. Zoom is clamped to 1..4 (0 becomes 1, 7 becomes 4), and pitch is
        /// capped at 16.
        /// </summary>
        public int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, uint XZoom, uint YZoom, uint Pitch)
        {
            MarsPrinterText PrText = new MarsPrinterText();
            PrText.Text = strText;
            PrText.PosX = iPosX;
            PrText.PosY = iPosY;
            PrText.Landscape = bLandscape;
            PrText.Rotate180Degrees = bRotate180Degrees;
            PrText.TextXZoom = (uint)(XZoom < 1 ? 1 : XZoom > 4 ? 4 : XZoom);
            PrText.TextYZoom = (uint)(YZoom < 1 ? 1 : YZoom > 4 ? 4 : YZoom);
            PrText.TextPitch = (uint)(Pitch < 0 ? 0 : Pitch > 16 ? 16 : Pitch);

            _ListPrinterText.Add(PrText);
            return 0; 
        }
        #endregion

        #endregion
    }
}
