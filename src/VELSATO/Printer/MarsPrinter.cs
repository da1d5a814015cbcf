/*
 * Drives a card printer through a native library: MarsComm opens a device handle, moves and ejects
 * cards, reads sensor state and prints cards whose content is built from bitmaps, text items and
 * print areas collected beforehand. Callers open the device first, and the device methods then
 * pass the shared handle to the native calls. Most of them report a native failure as 10000 plus
 * the native negative code, and several return DevError (-1) when no handle is held. Printing
 * builds a 1-bit bitmap from the queued bitmaps, uploads it in chunks, adds text and areas,
 * applies head, density and erase settings and then prints. PrinterState stores its result and
 * raises a message event from a one-shot timer shortly after it returns.
 */
using System.Collections.Generic;

using System.Diagnostics;
using System.Threading;

using VELSATO.Imaging;

using System.Drawing;
using System;
using System.IO.Ports;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VELSATO.Printer {
	/// <summary>
	/// TphResist, Adjust, CardType and EraseMode are stored here and only reach the device inside
	/// PrintCard. Density is also sent at once by SetPrintEnergy.
	/// </summary>
	public class MarsComm : BasicPrinter {
		#region Defines

        /// <summary>
        /// Card geometry in device dots for the 200 set; the border comes off both sides, so 424 -
        /// 2*56 = 312 and 675 - 2*50 = 575 give the print area. Against the millimetre values
        /// below, 312 dots over 39.624 mm is 200 dots per inch.
        /// </summary>
        public static int CARD_200_SIZE_X = 424;
        public static int CARD_200_SIZE_Y = 675;
        public static int CARD_200_BORDER_X = 56;
        public static int CARD_200_BORDER_Y = 50;
        public static int CARD_200_PRINTAREA_X = 312;
		public static int CARD_200_PRINTAREA_Y = 575;

        /// <summary>
        /// Same layout for the 300 set: 636 - 2*84 = 468 and 1011 - 2*74 = 863, and 468 dots over
        /// the same 39.624 mm is 300 dots per inch. CreateCardBitmap uses only the 200 print area.
        /// </summary>
        public static int CARD_300_SIZE_X = 636;
        public static int CARD_300_SIZE_Y = 1011;
        public static int CARD_300_BORDER_X = 84;
        public static int CARD_300_BORDER_Y = 74;
        public static int CARD_300_PRINTAREA_X = 468;
        public static int CARD_300_PRINTAREA_Y = 863;

		/// <summary>
		/// Values sent as the card type argument of unit_e_mode; _CardTypeTab maps the CardType
		/// index onto them.
		/// </summary>
		public enum CardTypes : ulong {
			StandardMaterial = 0x00,
			Mitsubishi_TRF135Wam = 0x01, 
		}
		/// <summary>
		/// Values sent as the erase mode argument of unit_e_mode, reached through _EraseModeTab by
		/// the EraseMode index.
		/// </summary>
		public enum EraseModes : ulong	{
			Fast = 0x00,
			Slower_HQ = 0x01, 
		}

        /// <summary>
        /// Print area and card size in millimetres; 575 dots at 200 per inch is 2.875 in, which is
        /// 73.025 mm.
        /// </summary>
        public static double PRINTAREA_X_MM = 39.624;
        public static double PRINTAREA_Y_MM = 73.025;
        public static double CARD_X_MM = 53.9;
        public static double CARD_Y_MM = 85.6;
		
        #endregion

        #region enums
        /// <summary>
        /// Native result codes as the callers read them: 1 is success and negatives are failures.
        /// Public methods turn a native failure into 10000 plus the code, so ComRecvTimeout (-13)
        /// becomes 9987. ParamError (-101) is also used locally when a native call throws.
        /// </summary>
        private enum MarsErrors {
			Success				= 1,
			DevError			= -1,
            FuncError           = -2,
			BufError			= -3,
			ProcError			= -4,

			ComSendError		= -11,
			ComRecvError		= -12,
			ComRecvTimeout		= -13,

			ParamError			= -101,
		}
        #endregion

        /// <summary>
        /// Head resistance value passed to unit_tph_resist_set in PrintCard.
        /// </summary>
        private uint _TphResist = 2300;
        /// <summary>
        /// Index 0..12 into _AdjustTab, read only in PrintCard; an index outside that range throws
        /// there and PrintCard returns ParamError.
        /// </summary>
        private uint _Adjust = 0;
		/// <summary>
		/// Index 0..12 into _DensityTab, written by SetPrintEnergy and read again in PrintCard.
		/// </summary>
		private uint _Density = 0;
		private uint _CardType = 0;
		/// <summary>
		/// Default 1 selects Slower_HQ through _EraseModeTab.
		/// </summary>
		private uint _EraseMode = 1;
        /// <summary>
        /// One-shot timer created by StartReceive and disposed by its own callback.
        /// </summary>
        private System.Threading.Timer timerWork;
        /// <summary>
        /// Result buffer shared by PrinterState and TimerWorkCallbackFunc together with _DataLen
        /// and _Error; PrinterState fills all three before it starts the timer.
        /// </summary>
        private byte[] _RecData;
        private byte[] _Sensor;
        private int _DataLen;
        private int _Error;
        /// <summary>
        /// Indexed by _Density: index 0 sends 22, and each later index sends one less, down to 10
        /// at index 12.
        /// </summary>
        private uint[] _DensityTab = { 22, 21, 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10 };
        /// <summary>
        /// Indexed by _Adjust: indexes 0..6 send 6 down to 0, and indexes 7..12 send 129..134.
        /// </summary>
        private uint[] _AdjustTab = { 6, 5, 4, 3, 2, 1, 0, 129, 130, 131, 132, 133, 134 };
        /// <summary>
        /// Indexed by the clamped value in SetMifareOffset, so 0..6 send 13..19 to prn_position_rf.
        /// </summary>
        private byte[] _MifareOffset = { 13, 14, 15, 16, 17, 18, 19 };
        public uint[] _CardTypeTab = { (uint)CardTypes.StandardMaterial, (uint)CardTypes.Mitsubishi_TRF135Wam };
        public uint[] _EraseModeTab = { (uint)EraseModes.Fast, (uint)EraseModes.Slower_HQ };

		public uint TphResist {
			get { return _TphResist; }
			set { _TphResist = value; }
		}

		public uint Adjust {
			get { return _Adjust; }
			set { _Adjust = value; }
		}

		public uint Density {
			get { return _Density; }
			set { _Density = value; }
		}

		public uint CardType {
			get { return _CardType; }
			set { _CardType = value; }
		}

		public uint EraseMode {
			get { return _EraseMode; }
			set { _EraseMode = value; }
		}

        /// <summary>
        /// Text items queued by AddText and sent by PrintCard in list order, each under its list
        /// index.
        /// </summary>
        protected List<MarsPrinterText> _ListPrinterText;
        /// <summary>
        /// Native device handle; IntPtr.Zero means not open.
        /// </summary>
        private IntPtr _hPrinter;

        public IntPtr hPrinter {
            get { return this._hPrinter; }
        }

		/// <summary>
		/// Starts closed, with a 255-byte result buffer and a 3-byte sensor buffer that
		/// PrinterState hands to unit_sensor. Settings start as StandardMaterial, Slower_HQ and
		/// index 0 for adjust and density.
		/// </summary>
		public MarsComm() {
			_ListPrinterText = new List<MarsPrinterText>();
            _hPrinter = IntPtr.Zero;
            _DataLen = 0;
            _Error = 0;

			_RecData = new byte[255];
			_Sensor = new byte[3];

            _TphResist = 2300;
			_Adjust = 0;
			_Density = 0;
			_CardType = 0;
			_EraseMode = 1;

		}

		/// <summary>
		/// Only clears managed references and the handle field; the device itself is closed by
		/// Close or PrinterReset1.
		/// </summary>
		~MarsComm() {
			_ListPrinterText.Clear();
			_ListPrinterText = null;

            _RecData = null;
			_Sensor = null;

            _RecData = null;
            _Sensor = null;

            _hPrinter = IntPtr.Zero;

		}

        /// <summary>
        /// Entry points of the native RIC250R_API library. OpenDevice and ChangeCOMState return a
        /// handle; the others return an int that this class treats as 1 for success and negative
        /// for failure. Byte arrays are buffers handed to the native side.
        /// </summary>
        [DllImport("RIC250R_API.dll", EntryPoint = "OpenDevice")]
        static extern IntPtr OpenDevice(uint dwCOMType, string lpDeviceName, uint dwCOMBps, uint dwCOMParity);

        [DllImport("RIC250R_API.dll", EntryPoint = "CloseDevice")]
        static extern int CloseDevice(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "unit_sens")]
        static extern int unit_sens(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_card_cancel")]
        static extern int prn_card_cancel(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "unit_sensor")]
        static extern int unit_sensor(IntPtr hDevice, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "ChangeCOMState")]
        static extern IntPtr ChangeCOMState(IntPtr hDevice, uint dwCOMBps, uint dwCOMParity);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_position_rf")]
        static extern int prn_position_rf(IntPtr hDevice, uint dwAdjust);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_initialization")]
        static extern int prn_initialization(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_initialization_of_format")]
        static extern int prn_initialization_of_format(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_character_format")]
        static extern int prn_character_format(IntPtr hDevice, uint dwIndex, uint CardDirection, uint dwXPoint, uint dwYPoint, uint dwXZoom, uint dwYZoom, uint dwPitch);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_print_area_format")]
        static extern int prn_print_area_format(IntPtr hDevice, uint dwIndex, uint dwXPointStart, uint dwXPointEnd, uint dwYPointStart, uint dwYPointEnd);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_character_data")]
        static extern int prn_character_data(IntPtr hDevice, uint dwIndex, string lpData, uint dwDataSize);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_exhaust")]
        static extern int prn_exhaust(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_cleaning")]
        static extern int prn_cleaning(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_transport")]
        static extern int prn_transport(IntPtr hDevice, uint dwDirection, uint dwValue);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_print_area_init")]
        static extern int prn_print_area_init(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_print1")]
        static extern int prn_print1(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_exhaust_mode")]
        static extern int prn_exhaust_mode(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_insert_mode")]
        static extern int prn_insert_mode(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_insert_rf")]
        static extern int prn_insert_rf(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_density")]
        static extern int prn_density(IntPtr hDevice, uint dwMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "unit_tph_resist_set")]
        static extern int unit_tph_resist_set(IntPtr hDevice, uint dwTphResist, uint dwAdjustValue);

        [DllImport("RIC250R_API.dll", EntryPoint = "unit_e_mode")]
        static extern int unit_e_mode(IntPtr hDevice, uint dwCardType, uint dwEraseMode);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_start")]
        static extern int rf_start(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_reset")]
        static extern int rf_reset(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_stop")]
        static extern int rf_stop(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_read")]
        static extern int rf_read(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_sec_read")]
        static extern int rf_sec_read(IntPtr hDevice, uint dwSector, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_write")]
        static extern int rf_write(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_card_no_get")]
        static extern int rf_card_no_get(IntPtr hDevice, byte[] pbSerialNumber);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_asic_key_load")]
        static extern int rf_asic_key_load(IntPtr hDevice, uint dwSector, byte[] pbKeyA, byte[] pbKeyB);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_use_key_ab_set")]
        static extern int rf_use_key_ab_set(IntPtr hDevice, uint dwUseKey);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_imgbuf_180deg")]
        static extern int prn_imgbuf_180deg(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_imgbuf_clr")]
        static extern int prn_imgbuf_clr(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_graphic_format")]
        static extern int prn_graphic_format(IntPtr hDevice, uint dwIndex, uint dwDataSize, uint dwXPoint, uint dwYPoint);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_graphic_data")]
        static extern int prn_graphic_data(IntPtr hDevice, uint dwIndex, uint dwDataCount, byte[] pbData, uint dwDataSize);

        /// <summary>
        /// Runs once on a thread-pool thread about 50 ms after StartReceive and disposes the timer
        /// first. On success it raises a msgCXone event with the stored bytes as text and hex,
        /// their length and error 0.
        /// </summary>
        private void TimerWorkCallbackFunc(object state) {
            timerWork.Dispose();

            if (_Error == 0) {

                DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString(_RecData, _DataLen, false) + ") :: " + StringUtils.ConvertDataToHexString(_RecData, _DataLen), _RecData, _DataLen, 0));

            } else {
                // On error the event carries length 0 and the stored code, already offset by 10000.
                _RecData[0] = 0x00;

                DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString((byte)0x00) + ") :: " + StringUtils.ConvertDataToHexString((byte)0x00), this._RecData, 0, _Error));
            }
        }

        /// <summary>
        /// A due time of 50 ms with period Timeout.Infinite makes the timer fire once; the field is
        /// overwritten, so each PrinterState call schedules its own event.
        /// </summary>
        private void StartReceive() {
            timerWork = new System.Threading.Timer(new System.Threading.TimerCallback(TimerWorkCallbackFunc), null, 50, Timeout.Infinite);          
        }

		/// <summary>
		/// Returns the handle's numeric value as text, or an empty string when closed.
		/// </summary>
		protected override string GetComString() {
			string strCom = "";
            
            if (this._hPrinter != IntPtr.Zero) {
                strCom = this._hPrinter.ToString();
            }

			return strCom;
		}

        /// <summary>
        /// True whenever a handle is held; no device call is made.
        /// </summary>
        public bool IsOpen() {
            bool bRet = true;

            if (this._hPrinter == IntPtr.Zero) {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Returns 0 only when no handle was held and OpenDevice yields a positive value. An
        /// existing handle, a returned 0 or -1, a negative value or a thrown exception all give -1.
        /// </summary>
        public override int Open() {
            IntPtr hRetPrinter;

            if (this._hPrinter == IntPtr.Zero) {

                try {
                    hRetPrinter = OpenDevice(2, "", 0, 0);
                }
                catch { 
                    hRetPrinter = IntPtr.Zero;
                }

                // The handle is compared as an int, so -1 and 0 both mean the open failed.
                if ((int)hRetPrinter == -1) {
                    return -1;
                } else if ((int)hRetPrinter == 0) {
                    return -1;
                } else if ((int)hRetPrinter > 0) {
                   
                    this._hPrinter = hRetPrinter;
                    // After a successful open, any pending card operation is cancelled and a card
                    // is ejected; neither result is checked.
                    prn_card_cancel(this._hPrinter);

                    prn_exhaust(this._hPrinter);

                } else {
                    return -1;
                }

                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Returns -2 when nothing is open; otherwise it closes the device, clears the handle and
        /// returns 0 whatever CloseDevice returns.
        /// </summary>
        public override int Close() {
            if (this._hPrinter != IntPtr.Zero) {
                CloseDevice(this._hPrinter);
                this._hPrinter = IntPtr.Zero;

                return 0;
            }
            return -2;
        }

		/// <summary>
		/// Returns -4, the ProcError value, with an empty version and no device call.
		/// </summary>
		public override int GetFirmware(ref string Version) {
			Version = "";
            return -4;

		}

        /// <summary>
        /// Any native result of 1 or higher counts as success and returns 0; a native -13 is
        /// returned as 9987.
        /// </summary>
        public override int FeedCardFromFrontSlot() {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    iRet = prn_insert_rf(this._hPrinter, 0);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet >= (int)(MarsErrors.Success)) {
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);
        }

        /// <summary>
        /// Returns -4 without a device call.
        /// </summary>
        public override int FeedCardFromHopper() {
            return -4;
        }

        /// <summary>
        /// Unlike FeedCardFromFrontSlot, only an exact 1 counts as success here.
        /// </summary>
        public override int AbortFeed() {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    iRet = prn_card_cancel(this._hPrinter);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet == (int)(MarsErrors.Success)) {
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);
        }

        /// <summary>
        /// A native -103 is accepted as success along with results of 1 or higher.
        /// </summary>
        public override int ExitCard() {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    iRet = prn_exhaust(this._hPrinter);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet >= (int)(MarsErrors.Success) || iRet == -103) {
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);
        }

        /// <summary>
        /// Steps run in a fixed order: clear the image buffer, upload the bitmap, send text, define
        /// print areas, set head resistance, rotate, set density, set card type and erase mode,
        /// then print. From the print areas on, each step runs only while iRet is still 0. The
        /// result is -1..-11 for the failing step, BufError (-3) when clearing fails, ParamError
        /// (-101) when anything throws, and 0 on success.
        /// </summary>
        public override int PrintCard() {
            int iRet = 0;

            bool bRotate180Degrees = false;
            
            try {

                // If clearing the buffer fails, nothing else is sent and BufError is returned.
                if (prn_imgbuf_clr(this._hPrinter) >= 0) {

                    if (iRet == 0) {

                        // image
                        Bitmap bpBmp = CreateCardBitmap();
                        // The 1-bit bitmap is serialized in BMP file format, and these bytes are
                        // what the printer receives.
                        byte[] bpImg = ImageConversion.ImageToByteArray(bpBmp, "BMP");

                        Int64 lImageSize = bpImg.Length;
                        Int64 lStart = 0x00;
                        Int64 lCopySize = 0x00;

                        if (bpImg != null) {
                            Trace.WriteLine("lImageSize: " + bpImg.Length.ToString());
                        } else {
                            Trace.WriteLine("lImageSize: No Image Buffer at all!");
                        }

                        // Declares graphic index 0 with the total byte count at position 0,0
                        // before any data is sent.
                        int iRetVal = prn_graphic_format(this._hPrinter, 0, (UInt32)bpImg.Length, 0, 0);
                        Trace.WriteLine("prn_graphic_format: " + iRetVal.ToString());

                        if (iRetVal >= 0) {
                            byte[] bpTmp = new byte[248];

                            // Sends the bytes in chunks of up to 248: a 1000-byte image runs icnt
                            // 0..4 and sends 248, 248, 248, 248 and 8 bytes. When the length is an
                            // exact multiple of 248, the last pass copies and sends 0 bytes.
                            for (short icnt = 0; icnt <= lImageSize / 248; icnt++) {

                                lCopySize = ((lImageSize - lStart) > 248) ? 248 : (lImageSize - lStart);

                                Buffer.BlockCopy(bpImg, (Int32)lStart, bpTmp, 0x00, (Int32)lCopySize);

                                // The third argument is 0 for the first chunk and 1 for each later
                                // one; lStart only advances after the device accepts a chunk.
                                if (prn_graphic_data(this._hPrinter, 0, (UInt32)((icnt == 0) ? (0) : (1)), bpTmp, (UInt32)lCopySize) >= 0) {
                                    lStart += lCopySize;
                                } else {
                                    iRet = -10;
                                    break;
                                }
                            }


                        } else {
                            iRet = -11;
                        }
                    }

                    // text
                    for (int i = 0; i < _ListPrinterText.Count; i++) {
                        // Runs even when the image upload failed. Each text uses direction 2 for
                        // landscape and 1 otherwise, and a failure sets -2 or -1 without stopping
                        // the loop.
                        MarsPrinterText mpt = this._ListPrinterText[i] as MarsPrinterText;

                        // One text asking for rotation is enough to turn the whole image buffer
                        // 180 degrees later.
                        bRotate180Degrees |= mpt.Rotate180Degrees;

                        if (prn_character_format(this._hPrinter, (UInt32)i, (UInt32)(mpt.Landscape ? 2 : 1), mpt.PosX, mpt.PosY, mpt.TextXZoom, mpt.TextYZoom, mpt.TextPitch) >= 0) {

                            if (prn_character_data(this._hPrinter, (UInt32)i, mpt.Text, (UInt32)mpt.Text.Length) < 0) {
                                iRet = -1;
                            }
                        } else {
                            iRet = -2;
                        }
                    }
                    
                    // print area
                    if (iRet == 0) {
                        // Print areas come from the base class list, each sent under its list
                        // index with start and end X before start and end Y.
                        if (prn_print_area_init(this._hPrinter) >= 0) {
                            for (int i = 0; i < _ListPrintArea.Count; i++) {
                                PrintArea pa = ((PrintArea)(_ListPrintArea[i]));
                                if (prn_print_area_format(this._hPrinter, (UInt32)i, pa.StartX, pa.EndX, pa.StartY, pa.EndY) < 0) {
                                    iRet = -3;
                                }
                            }
                        } else {
                            iRet = -4;
                        }
                    }

                    // TPH
                    if ((iRet == 0) && (unit_tph_resist_set(hPrinter, this._TphResist, this._AdjustTab[this._Adjust]) < 0))
                        iRet = -5;

                    // 180
                    if (iRet == 0) {
                        // Rotation is applied after image, text and areas are loaded, and before
                        // density and printing.
                        if (bRotate180Degrees) {
                            if (prn_imgbuf_180deg(this._hPrinter) < 0) {
                                iRet = -6;
                            }
                        }
                    }

                    // Enery level
                    if ((iRet == 0) && (prn_density(hPrinter, this._DensityTab[this._Density]) < 0))
                        iRet = -7;

                    // card type and erase mode
                    if ((iRet == 0) && (unit_e_mode(hPrinter, this._CardTypeTab[this._CardType], this._EraseModeTab[this._EraseMode]) < 0))
                        iRet = -8;

                    // print
                    if (iRet == 0) {
                        // Reached only when every earlier step succeeded; mode 0 is passed to
                        // prn_print1.
                        int iPrint = prn_print1(this._hPrinter, 0);

                        if (iPrint < 0)
                            iRet = -9;
                    }
                } else {
                    iRet = (int)(MarsErrors.BufError);
                }
            }
            catch { 
                iRet = (int)(MarsErrors.ParamError);
            }

            return iRet;
        }

        /// <summary>
        /// Builds the 312 x 575 image for the 200 print area. Each queued bitmap is cloned, clipped
        /// to the area, scaled and drawn at its position, and then the result is dithered and
        /// reduced to 1 bit per pixel. The dither mode comes from the last entry, or Ordered4x4
        /// when there are none.
        /// </summary>
        public Bitmap CreateCardBitmap() {
            Bitmap bpRet = new Bitmap(MarsComm.CARD_200_PRINTAREA_X, MarsComm.CARD_200_PRINTAREA_Y, PixelFormat.Format32bppArgb);
            Ditheringalgorithm dDither = Ditheringalgorithm.Ordered4x4;

            try {
                for (int i = 0; i < _ListBitmap.Count; i++) {
                    BasicPrinterBitmap pbBitmapEntry = (BasicPrinterBitmap)_ListBitmap[i];

                    dDither = pbBitmapEntry.Dither;

                    Bitmap bpCard = (Bitmap)pbBitmapEntry.Bitmap.Clone();

                    int width = (int)pbBitmapEntry.Width;
                    int height = (int)pbBitmapEntry.Height;

                    // Clips to the right edge: PosX 200 with Width 150 gives a width of 312 - 200
                    // = 112.
                    if ((pbBitmapEntry.PosX + pbBitmapEntry.Width) > MarsComm.CARD_200_PRINTAREA_X) {
                        width = (int) (MarsComm.CARD_200_PRINTAREA_X - pbBitmapEntry.PosX);
                    }

                    if ((pbBitmapEntry.PosY + pbBitmapEntry.Height) > MarsComm.CARD_200_PRINTAREA_Y) {
                        height = ((int)(MarsComm.CARD_200_PRINTAREA_Y - pbBitmapEntry.PosY));
                    }

                    // Height is passed before width; the clipped size is the target, so a clipped
                    // entry is scaled to fit rather than cropped.
                    bpCard = ImageSizer.ZoomImageBySize(bpCard, height, width);

                    // Each pass fills the whole canvas white before drawing this entry.
                    Graphics g = Graphics.FromImage(bpRet);
                    g.FillRectangle(Brushes.White, 0, 0, bpRet.Width, bpRet.Height);
                    g.DrawImage(bpCard, pbBitmapEntry.PosX, pbBitmapEntry.PosY, bpCard.Width, bpCard.Height);
                }

                Dither dDil = new Dither();
                // Dithering runs on the full canvas first, and then CopyToBpp turns it into the
                // 1-bit image that PrintCard uploads.
                bpRet = dDil.Dithering(bpRet, dDither);
                bpRet = ImageConversion.CopyToBpp(bpRet, 1);

            } catch {
                // Any failure is passed on to the caller.
                throw;
            }

            return bpRet;
        }

        /// <summary>
        /// Returns -4 without a device call.
        /// </summary>
        public override int ResetDirectionDetection() {
            return -4;

        }

        /// <summary>
        /// Returns -4 without a device call and leaves Data unchanged.
        /// </summary>
        public override int ReadDirectionDetection(ref string Data) {
            return -4;

        }

        /// <summary>
        /// Reads three sensor bytes and maps two bits of the first into State: a clear bit 0 sets
        /// 0x02 and a clear bit 1 sets 0x04, so Sensor[0] = 0x01 gives 0x04. Returns 0 on success
        /// and 10000 plus the native code on failure, and either way it schedules the message
        /// event. If a native call throws, it returns ParamError (-101) and no event is scheduled.
        /// </summary>
        public override int PrinterState(ref byte State) {
            int iResult = 0;
            int iRetVal = 0;

            try {
                iRetVal = unit_sensor(this._hPrinter, this._Sensor);

                if (iRetVal == (int)(MarsErrors.Success)) {
                    #region byte conversion
                    if ((this._Sensor[0] & 0x01) != 0) {
                        // iResult starts at 0, so clearing a bit here leaves it unchanged; only
                        // the else branches set bits.
                        iResult &= ~0x02;
                    } else {
                        iResult |= 0x02;
                    }

                    if ((this._Sensor[0] & 0x02) != 0) {
                        iResult &= ~(0x04);
                    } else {
                        iResult |= 0x04;
                    }
                    #endregion

                    State = (byte)(iResult);

                    // The same state byte is stored for the timer event with length 1 and error 0.
                    this._RecData[0] = (byte)(iResult);
                    this._DataLen = 1;
                    this._Error = 0;
                } else {
                    // On failure State keeps the caller's value, and the event will carry length
                    // 0.
                    this._RecData[0] = 0x00;
                    this._DataLen = 0;
                    this._Error = 10000 + iRetVal;
                }

                // The event fires from the timer after this method has returned and uses the
                // values just stored.
                StartReceive();

            } catch {
                this._Error = (int)(MarsErrors.ParamError);
            }

            return this._Error;
        }

        /// <summary>
        /// Any native result of 1 or higher counts as success.
        /// </summary>
        public override int PrinterReset1() {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    // After a successful initialization the device is closed and the handle set
                    // to zero, so IsOpen reports false and Open must be called again.
                    iRet = prn_initialization(this._hPrinter);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet >= (int)(MarsErrors.Success)) {
                    CloseDevice(this._hPrinter);
                    this._hPrinter = IntPtr.Zero;
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);

        }

        /// <summary>
        /// Returns -4 without a device call.
        /// </summary>
        public override int PrinterReset3() {
            return -4;

        }

        /// <summary>
        /// Returns -4 without a device call.
        /// </summary>
        public override int PrinterReboot() {
            return -4;

        }

        /// <summary>
        /// Direction 0 moves the card forward by iSteps, cast to unsigned; only an exact 1 counts
        /// as success.
        /// </summary>
        public override int MoveCardForward(int iSteps) {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    iRet = prn_transport(this._hPrinter, 0, (UInt32)iSteps);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet == (int)(MarsErrors.Success)) {
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);
        }

        /// <summary>
        /// Same as MoveCardForward, with direction 1.
        /// </summary>
        public override int MoveCardBackward(int iSteps) {
            if (this._hPrinter != IntPtr.Zero) {
                int iRet = 0;
                try {
                    iRet = prn_transport(this._hPrinter, 1, (UInt32)iSteps);
                } catch {
                    iRet = (int)(MarsErrors.ParamError);
                }
                if (iRet == (int)(MarsErrors.Success)) {
                    return 0;
                } else {
                    return 10000 + iRet;
                }

            }

            return (int)(MarsErrors.DevError);
        }

        /// <summary>
        /// Returns -4 and sends nothing.
        /// </summary>
        public override int SendPrinterData(ref byte[] bData, int iLen, bool StartToPrint = false) {
            return -4;

        }

        /// <summary>
        /// Clamps Value to 0..6 and sends the matching _MifareOffset entry, so 3 sends 16. Returns
        /// 1 (Success), not 0, when the device accepts it, and 10000 plus the native code
        /// otherwise.
        /// </summary>
        public virtual int SetMifareOffset(int Value) {
            int iResult = (int)(MarsErrors.Success);
            int iRetVal = 0;

            Value = ((Value < 0) ? (0) : ((Value > 6) ? (6) : (Value)));
            
            try {
                iRetVal = prn_position_rf(this._hPrinter, this._MifareOffset[Value]);
            } catch {
                iRetVal = (int)(MarsErrors.ParamError);
            }

            if (iRetVal != (int)(MarsErrors.Success)) {
                iResult = 10000 + iRetVal;
            }

            return iResult;
        }

        public override int SetPrintEnergy(int Value) {
            // The energy level runs from -6 to 6 and is mirrored into the density table: 6 maps to
            // index 0, which is 22, and -6 maps to index 12, which is 10. Density keeps the index,
            // because PrintCard sends it again before printing.
            Value = ((Value < -6) ? (-6) : ((Value > 6) ? (6) : (Value)));
            // Example: Value 2 gives index -2 + 6 = 4, which sends 18.
            _Density = (uint)(-1 * Value + 6);

            // As in SetMifareOffset, success returns 1 rather than 0.
            int iResult = (int)(MarsErrors.Success);
            int iRetVal = 0;
            
            try {
                iRetVal = prn_density(this._hPrinter, this._DensityTab[this._Density]);
            } catch {
                iRetVal = (int)(MarsErrors.ParamError);
            }
            
            if (iRetVal != (int)(MarsErrors.Success)) {
                iResult = 10000 + iRetVal;
            }

            return iResult;
        }

        /// <summary>
        /// Nulls and clears the queued texts, then calls the base InitPrintData; it always returns
        /// 0.
        /// </summary>
        public override int InitPrintData() {

			for (int i = 0; i < _ListPrinterText.Count; i++) {
				this._ListPrinterText[i] = null;
			}

			this._ListPrinterText.Clear();

			base.InitPrintData();
			return 0;

		}

		/// <summary>
		/// Queues one text for PrintCard. Zoom values above 4 become 4 and a pitch above 16 becomes
		/// 16; nothing is sent to the device here, and 0 is always returned.
		/// </summary>
		public int AddText(string strText, UInt32 iPosX, UInt32 iPosY, bool bLandscape, bool bRotate180Degrees, UInt32 XZoom, UInt32 YZoom, UInt32 Pitch) {

			MarsPrinterText mpt = new MarsPrinterText();

			mpt.Text = strText;
			mpt.PosX = iPosX;
			mpt.PosY = iPosY;
			mpt.Landscape = bLandscape;
			mpt.Rotate180Degrees = bRotate180Degrees;
			mpt.TextXZoom = (UInt32)((XZoom < 0) ? (0) : ((XZoom > 4) ? (4) : (int)(XZoom)));
			mpt.TextYZoom = (UInt32)((YZoom < 0) ? (0) : ((YZoom > 4) ? (4) : (int)(YZoom)));
			mpt.TextPitch = (UInt32)((Pitch < 0) ? (0) : ((Pitch > 16) ? (16) : (int)(Pitch)));

			this._ListPrinterText.Add(mpt);

			return 0;

		}

	}

	/// <summary>
	/// Text item that adds the zoom factors and character pitch PrintCard sends through
	/// prn_character_format.
	/// </summary>
	public class MarsPrinterText : BasicPrinterText {
		#region Private Attributes

		private UInt32 _TextXZoom;
		private UInt32 _TextYZoom;
		private UInt32 _TextPitch;

		#endregion

		public UInt32 TextYZoom {
			get { return _TextYZoom; }
			set { _TextYZoom = value; }
		}

		public UInt32 TextXZoom {
			get { return _TextXZoom; }
			set { _TextXZoom = value; }
		}

		public UInt32 TextPitch {
			get { return _TextPitch; }
			set { _TextPitch = value; }
		}
	}
}
