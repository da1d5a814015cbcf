/*
 * Drives a card printer by building escape-sequence commands as strings and passing them to the
 * inherited DataToSend. Where a reply length is given, the code then parses the answer bytes from
 * bRetData. Print jobs are collected first: bitmaps and print areas in the base-class lists, and
 * text in _ListPrinterText. PrintCard turns them into one stream: print area and erase mode, a
 * 1-bit raster drawn on the shared _PrintDC canvas, the text, then a form feed. Depending on the
 * cached firmware version, the encryption flag and the port type, the raster goes either inline as
 * per-line ESC Q records or as a separate zero-run-packed block with a length header. Every other
 * method is a single request/reply command, and all of them share the inherited strCommand field
 * and reply buffer, so one call should finish before the next starts.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

using VELSATO.Interface;
using VELSATO.Imaging;

using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Linq;

namespace VELSATO.Printer
{
    /// <summary>
    /// Methods that check _comPort return -1 when it is null or closed. Otherwise they return
    /// DataToSend's result, or their own negative codes when a reply has an unexpected form. The
    /// exact set of codes differs from method to method.
    /// </summary>
    public class EasyPrinterComm : BasicPrinter
    {
		// Define function prototypes for GDI & User functions  .
		// These are the minimum functions required to create a new bitmap (sizeof(pixel)) 
		// on 8pp and below bitmaps we need to create a palette 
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
        /// <summary>
        /// Creates a bitmap whose pixel memory is returned through bits. Here it takes its format
        /// and color table from bmi and becomes the target of the BitBlt in CopyToBpp.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO bmi, uint Usage,
                                             out IntPtr bits, IntPtr hSection, uint dwOffset);

		// #################### DEFINE CONSTANTS AND TYPES #################
        public enum EasyAreaEraseType { NONE, NON_PERMANENT, PERMANENT, CARD_EDGE, OvershootEdges }
        /// <summary>
        /// GDI raster-operation code for a plain source copy, passed to BitBlt.
        /// </summary>
        static int SRCCOPY = 0x00CC0020; /* dest = source                   */

        /// <summary>
        /// The values are the reader option bytes handled by GetInternalOptionName and
        /// GetInternalOptionValue. Underscores in the names become spaces wherever the names are
        /// shown.
        /// </summary>
        public enum InternalOptions {TWN4_TAGnology = 2, SL032_StrongLink = 1, TWN3_TAGnology = 0, FL20_GIGATEK = 255}

        // GDI constants
        static uint BI_RGB = 0;
        /// <summary>
        /// BI_RGB marks the DIB as uncompressed, and DIB_RGB_COLORS says the color table holds RGB
        /// values rather than palette indices.
        /// </summary>
        static uint DIB_RGB_COLORS = 0; // color table in RGBs
        /// <summary>
        /// Mirrors the GDI bitmap header followed by a fixed 256-entry color table. Pack = 1 keeps
        /// the fields back to back, as in the GDI layout, and ByValArray with SizeConst 256
        /// marshals cols inline after the header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct BITMAPINFO
        {
            /// <summary>
            /// Set to 40 by CopyToBpp, the size of the header fields alone, not counting cols.
            /// </summary>
            public uint biSize;
            /// <summary>
            /// A positive biHeight, as CopyToBpp sets it, makes the DIB bottom-up, the GDI default.
            /// </summary>
            public int biWidth, biHeight;
            public short biPlanes, biBitCount;
            public uint biCompression, biSizeImage;
            public int biXPelsPerMeter, biYPelsPerMeter;
            public uint biClrUsed, biClrImportant;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public uint[] cols;
        }

        /// <summary>
        /// Head width in dots. It sets the width of the _PrintDC canvas, and PH_DOTS / 8 = 96 is
        /// the full-width byte count SetPrintArea uses for X when no area is defined.
        /// </summary>
        const int PH_DOTS = 768;
        const int PH_VISIBLE_DOTS = 672;
        const int PH_PRE_DUMMY_DOTS = 0;
        const int PH_POST_DUMMY_DOTS = 0;
        const int CARD_WIDTH = 768;
        /// <summary>
        /// Canvas height in lines. CreatePrintDC and CreatePrintDCEx flip card Y against it, and
        /// SendPrintArea clamps to it.
        /// </summary>
        const int CARD_HEIGHT = 1150;
        const int PRINTSTART = 0;
        /// <summary>
        /// Upper limit for the Y values in SetPrintArea, and the end of the band used when no print
        /// area is defined.
        /// </summary>
        const int PRINTEND = 1400;

        /// <summary>
        /// Text items queued by AddText and emitted by PrintText after the raster; InitPrintData
        /// empties the list.
        /// </summary>
        protected List<EasyPrinterText> _ListPrinterText;
        /// <summary>
        /// Firmware version parsed as hex from the GetFirmware reply. 0 means unknown and makes
        /// CheckPrinterVersion ask the printer again.
        /// </summary>
        private int _Version;

		//##################### BEGIN OF FUNCTIONS ########################

        public int PrinterFirmwareVersion { set{_Version = value;} get{return _Version;} }
        /// <summary>
        /// When true, PrintCard never takes the packed USB raster path, and it sends streams longer
        /// than 200 characters in ESC Q pieces.
        /// </summary>
        public bool EncryptData { set { _EncryptData = value; } get { return _EncryptData; } }
        /// <summary>
        /// Allocates the 768×1150 24-bit canvas. Both raster builders clear it to white and redraw
        /// it on every call, and the finalizer disposes it.
        /// </summary>
        public EasyPrinterComm()
        {
            _ListPrinterText = new List<EasyPrinterText>();
            _PrintDC  = new Bitmap(PH_DOTS, CARD_HEIGHT, PixelFormat.Format24bppRgb);
            _Version = 0;
            _EncryptData = false;
            Trace.WriteLine("#### SetFirmware - Version:  0");            
        }
        /// <summary>
        /// Only releases the canvas and the text list; nothing is sent to the printer.
        /// </summary>
        ~EasyPrinterComm()
        {
            _ListPrinterText.Clear();
            _ListPrinterText = null;
            _PrintDC.Dispose();
        }
        /// <summary>
        /// Returns 0 without touching the port.
        /// </summary>
        public override int Open()
        {
            return 0;
        }
        /// <summary>
        /// Clears the cached firmware version so that the next CheckPrinterVersion queries the
        /// printer again.
        /// </summary>
        public override int Close()
        {
            _Version = 0;
            return 0;
        }
        /// <summary>
        /// The port buffer is flushed first so that old bytes do not precede the reply. The third
        /// DataToSend argument matches the number of reply bytes the code reads from bRetData
        /// afterwards: 30 here, 0 where no answer is read.
        /// </summary>
        public override int ReadBuildString()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = ""; strCommand += (char)0x1b + "*"; // ESC *
                return DataToSend(strCommand, strCommand.Length, 30, 0);
            }
            return -1;
        }
        /// <summary>
        /// Drops the queued text items, then calls the base reset.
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
        /// Short form of AddText that uses the Small font, left aligned.
        /// </summary>
        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees)
        {
            return AddText(strText, iPosX, iPosY, bLandscape, bRotate180Degrees, PrinterFonts.Small, false);
        }

        /// <summary>
        /// Only queues the item; nothing is sent until PrintCard calls PrintText. PosX is later
        /// written with two digits and PosY with four.
        /// </summary>
        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, PrinterFonts FontSize, bool RightAligned)
        {
            EasyPrinterText et = new EasyPrinterText();
            et.Text = strText;
            et.PosX = iPosX;
            et.PosY = iPosY;
            et.Landscape = bLandscape;
            et.Rotate180Degrees = bRotate180Degrees;
            et.FontSize = FontSize;
            et.RightAligned = RightAligned;
            _ListPrinterText.Add(et);

            return 0;
        }

        /// <summary>
        /// Both values are clamped into 100..CARD_HEIGHT before sending. For example, From = 50 and
        /// To = 2000 send ESC d followed by 0100 and 1150, eight ASCII digits in all.
        /// </summary>
        public override int SendPrintArea(int From, int To)
        {
            From = From > CARD_HEIGHT ? CARD_HEIGHT : From < 100 ? 100 : From;
            To = To > CARD_HEIGHT ? CARD_HEIGHT : To < 100 ? 100 : To;

            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = (char)0x1b + "d" + From.ToString("D4") + To.ToString("D4"); // ESC d xxxxxxxx
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// With four int arguments, C# picks the four-parameter overload over the one with an
        /// optional bool, and the enum overload does not apply. So this sends a non-permanent L1
        /// erase across X 0..96. SendEraseArea(100, 300) sends ESC L1 00 0100 96 0300.
        /// </summary>
        public override int SendEraseArea(int From, int To)
        {
            return SendEraseArea(From, To, 0, 96);  // ganze Kartenbreite
        }
        /// <summary>
        /// The parameters come Y first, but the command writes X before Y: FromX as two digits,
        /// FromY as four, then ToX and ToY. An X above 99 or a Y above 9999 gets more digits and
        /// lengthens the fixed fields.
        /// </summary>
        public int SendEraseArea(int FromY, int ToY, int FromX, int ToX)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = (char)0x1b + "L1" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// Same layout as the four-argument form; bfPermanent = true switches the selector from L1
        /// to L2. A call with exactly four ints resolves to the four-parameter overload, not to
        /// this one.
        /// </summary>
        public int SendEraseArea(int FromY, int ToY, int FromX, int ToX, bool bfPermanent = false)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                if (bfPermanent)
                    strCommand = (char)0x1b + "L2" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                else
                    strCommand = (char)0x1b + "L1" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// NON_PERMANENT sends L1, PERMANENT L2 and CARD_EDGE L4. NONE and OvershootEdges fall to
        /// the default, L0 with twelve zero digits, so the command keeps the same length as the
        /// other selectors.
        /// </summary>
        public int SendEraseArea(int FromY, int ToY, int FromX, int ToX, EasyAreaEraseType EType)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                switch(EType)
                {
                    case EasyAreaEraseType.NON_PERMANENT:
                        strCommand = (char)0x1b + "L1" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                        break;
                    case EasyAreaEraseType.PERMANENT:
                        strCommand = (char)0x1b + "L2" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                        break;
                    case EasyAreaEraseType.CARD_EDGE:
                        strCommand = (char)0x1b + "L4" + FromX.ToString("D2") + FromY.ToString("D4") + ToX.ToString("D2") + ToY.ToString("D4"); // ESC L xxxxxxxx
                        break;
                    default:
                        strCommand = (char)0x1b + "L0000000000000"; // ESC L 
                        break;
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// Asks with L3 followed by twelve zeros and reads a 13-byte ASCII reply: a flag byte ('1'
        /// means permanent), then FromX (2 digits), FromY (4), ToX (2) and ToY (4). The reply 1 05
        /// 0100 96 0200 yields permanent, FromX 5, FromY 100, ToX 96 and ToY 200. A failed exchange
        /// returns -2 and leaves the ref values unchanged.
        /// </summary>
        public int GetEraseType(ref bool bPermanentErase, ref int FromY, ref int ToY, ref int FromX, ref int ToX)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "L3000000000000"; // ESC L 
                iRet = DataToSend(strCommand, strCommand.Length, 13, 0);
                if (iRet == 0)
                {
                    if (bRetData[0] == 0x31)
                        bPermanentErase = true;
                    else
                        bPermanentErase = false;

                    // Each byte minus 0x30 gives its digit, weighted by its place counted from the
                    // most significant byte.
                    FromX = bRetData[2] - 0x30 + 10 * (bRetData[1] - 0x30);
                    FromY = bRetData[6] - 0x30 + 10 * (bRetData[5] - 0x30) + 100 * (bRetData[4] - 0x30) + 1000 * (bRetData[3] - 0x30);

                    ToX = bRetData[8] - 0x30 + 10 * (bRetData[7] - 0x30);
                    ToY = bRetData[12] - 0x30 + 10 * (bRetData[11] - 0x30) + 100 * (bRetData[10] - 0x30) + 1000 * (bRetData[9] - 0x30);

                    return 0;
                }
                else
                    return -2;
            }
            else
                return -1;
        }      
        /// <summary>
        /// Types without a case, UNKNOWN_TYPE included, are sent as M1, the same as BLUE_TYPE_1.
        /// </summary>
        public override int SetMaterialType(TrwMaterialType MType)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                switch (MType)
                {
                    case TrwMaterialType.BLUE_TYPE_1:
                        strCommand = (char)0x1b + "%M1"; // ESC %M
                        break;
                    case TrwMaterialType.BLACK_TYPE_1:
                        strCommand = (char)0x1b + "%M2"; // ESC %M
                        break;
                    case TrwMaterialType.BLACK_TYPE_2:
                        strCommand = (char)0x1b + "%M3"; // ESC %M
                        break;
                    case TrwMaterialType.HIGH_QUALITY:
                        strCommand = (char)0x1b + "%M4"; // ESC %M
                        break;
                    case TrwMaterialType.HIGH_QUALITY_BT1:
                        strCommand = (char)0x1b + "%M5"; // ESC %M
                        break;
                    default:
                        strCommand = (char)0x1b + "%M1"; // ESC %M
                        break;
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }

        /// <summary>
        /// iRet starts at 0, so a successful exchange with a known digit returns 0. An unknown
        /// digit returns -2 with UNKNOWN_TYPE. A failed exchange returns DataToSend's code and
        /// leaves MType untouched.
        /// </summary>
        public override int GetMaterialType(ref TrwMaterialType MType)
        {
            int iRet = 0; 
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%m"; // ESC %m

                iRet = DataToSend(strCommand, strCommand.Length, 1, 0);
                if (iRet == 0)
                {
                    if (bRetData[0] == 0x31)	// '1'
                        MType = TrwMaterialType.BLUE_TYPE_1;
                    else if (bRetData[0] == 0x32)	// '2'
                        MType = TrwMaterialType.BLACK_TYPE_1;
                    else if (bRetData[0] == 0x33)	// '3'
                        MType = TrwMaterialType.BLACK_TYPE_2;
                    else if (bRetData[0] == 0x34)	// '4'
                        MType = TrwMaterialType.HIGH_QUALITY;
                    else if (bRetData[0] == 0x35)	// '5'
                        MType = TrwMaterialType.HIGH_QUALITY_BT1;
                    else
                    {
                        MType = TrwMaterialType.UNKNOWN_TYPE;
                        iRet = -2;
                    }
                }
            }
            else
                iRet = -1;
            return iRet; 
        }
        /// <summary>
        /// Builds the job in this order: print area and erase command, raster, text, then form feed
        /// 0x0C. The local strCommand hides the inherited field, so CheckPrinterVersion and
        /// GetFirmware, which write that field, cannot disturb the stream being built.
        /// </summary>
        public override int PrintCard()
        {
            int iRet = 0;
            if (_comPort != null && _comPort.IsOpen)
            {
                string strCommand = "";

                // The print-area and erase command always leads the stream, whichever raster path
                // is taken.
                strCommand = SetPrintArea(strCommand);

                // The packed raster path needs a known version, no encryption, a version whose low
                // 16 bits are at least 0x408, and a UsbInterface port. In every other case the
                // raster is appended inline further down.
                int cpv = CheckPrinterVersion();
                if (cpv == 0 && _EncryptData == false && ((_Version & 0xFFFF) >= 0x408) && ComPort is VELSATO.Interface.UsbInterface)
                {
                    string strFirst = "";
                    // strFirst receives the ESC %y start command, and the return value is the
                    // zero-run-packed raster.
                    string strSecond = CreatePrintDCEx(ref strFirst);

                    // Nothing is sent when both parts are empty, which happens when no bitmaps are
                    // queued.
                    if (strFirst != "" || strSecond != "")
                    {
                        // Header ESC |U followed by the packed length as four bytes, most
                        // significant first. A length of 70000 (0x00011170) becomes the bytes 0x00
                        // 0x01 0x11 0x70.
                        string strSizeData = "\x1b|U" + (char)((strSecond.Length & 0xFF000000) >> 24) + (char)((strSecond.Length & 0xFF0000) >> 16)
                           + (char)((strSecond.Length & 0xFF00) >> 8) + (char)(strSecond.Length & 0xFF);

                        // These three sends go out before the print-area command built above,
                        // which follows later with the text and form feed. Their return codes do
                        // not affect iRet.
                        DataToSend(strFirst, strFirst.Length, 0, 0);
                        DataToSend(strSizeData, strSizeData.Length, 0, 0);
                        DataToSend(strSecond, strSecond.Length, 0, 0);
                    }
                }
                else
                {
                   // Inline path: ESC %y, the ESC J feeds and the ESC Q line records are appended
                   // after the print-area command.
                   strCommand = CreatePrintDC(strCommand);
                }

                // Text follows the raster in both paths.
                strCommand = PrintText(strCommand);

                strCommand += (char)0x0C; // ENDE Druckdaten
                // Encrypted streams longer than 200 characters are split at each ESC Q marker. The
                // first piece goes out without a prefix, and every later piece gets ESC Q put back
                // in front.
                if(_EncryptData == true && strCommand.Length > 200)
                {
                    int pos = 0;
                    string Sendung = "";
                    // Parts[0] holds everything before the first ESC Q (area command, ESC %y and
                    // feeds). Each later part holds one line record's count and data, and the last
                    // part also carries the text and form feed.
                    string[] Parts = strCommand.Split(new string[] { (char)0x1b + "Q" }, StringSplitOptions.RemoveEmptyEntries);
                    int ind = 0;
                    // The loop stops at the first failed send, and a 20 ms pause follows each
                    // piece. pos grows by each piece's length, and that length includes the
                    // re-added ESC Q.
                    while (pos < strCommand.Length && iRet == 0) // Hilfebefehl ESC Q nur alle 200 Byte senden!
                    {
                        if (strCommand.Length - pos >= 200)
                        {
                            Sendung = "";
                            if (ind == 0)
                                Sendung += Parts[ind++];
                            else
                                Sendung = Sendung + (char)0x1b + "Q" + Parts[ind++];
                            iRet = DataToSend(Sendung, Sendung.Length, 0, 0);
                            pos += Sendung.Length;
                        }
                        else
                        {
                            Sendung = "";
                            if (ind == 0)
                                Sendung += Parts[ind++];
                            else
                                Sendung = Sendung + (char)0x1b + "Q" + Parts[ind++];
                            iRet = DataToSend(Sendung, Sendung.Length, 0, 0);
                            pos += Sendung.Length;
                        }
                        Thread.Sleep(20);
                    }
                }
                else
                {
                    // Short or unencrypted streams go out in a single send.
                    iRet = DataToSend(strCommand, strCommand.Length, 0, 0);
                }
            }
            else
                iRet = -1;
            return iRet;
        }
        /// <summary>
        /// Manual text is cut or padded with spaces to exactly 80 characters, so "Hello" gets 75
        /// spaces. With bAuto only $D0 is sent and the text is ignored.
        /// </summary>
        public override int SetDisplayContent(bool bAuto, string szDisplayData)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                string strDisplayData = szDisplayData;
                if (strDisplayData.Length > 80)
                    strDisplayData = strDisplayData.Substring(0, 80);
                while (strDisplayData.Length < 80)
                    strDisplayData += " ";
                strCommand = "";
                if (bAuto)
                    strCommand += (char)0x1b + "$D0"; // ESC $D
                else
                    strCommand += (char)0x1b + "$D1" + strDisplayData;

                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// Data is converted from the first 10 reply bytes even when DataToSend failed, so check
        /// the return value before using Data.
        /// </summary>
        public override int ReadRfidCardNumber(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "§"; // ESC §
                iRet = DataToSend(strCommand, strCommand.Length, 10, 0);

                Data = StringUtils.ConvertDataToString(bRetData, 10, false);
                return iRet;
            }
            else
                return iRet;
        }

        /// <summary>
        /// Passes -1 as the reply length and converts iRetLen bytes, so the size of Data comes from
        /// the exchange rather than from a fixed length.
        /// </summary>
        public override int ReadExtRfidCardNumber(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "+"; // ESC +
                iRet = DataToSend(strCommand, strCommand.Length, -1, 0);

                Data = StringUtils.ConvertDataToString(bRetData, iRetLen, false);
                return iRet;
            }
            else
                return iRet;
        }

        /// <summary>
        /// The 4-character reply is parsed as a signed 16-bit number, so "-012" gives -12. A reply
        /// that does not parse sets Value to 0 and returns -1.
        /// </summary>
        public override int GetPrintEnergyPrintheadCorrectionOffset(ref int Value)
        {
            int iRet = -1;
            string strAnswer = "";
            Value = 0;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "$oH"; // ESC $o H
                iRet = DataToSend(strCommand, strCommand.Length, 4, 0);
                if (iRet == 0)
                {
                    strAnswer = StringUtils.ConvertDataToString(bRetData, 4, false);
                    try
                    {
                        Value = Convert.ToInt16(strAnswer);
                    }
                    catch
                    {
                        Value = 0;
                        iRet = -1;
                    } 
                }
                return iRet;
            }
            else
                return iRet;
        }

        /// <summary>
        /// Steps go out as two raw bytes, high then low, so only the low 16 bits count. 300 is sent
        /// as 0x01 0x2C, and 70000 as 0x11 0x70.
        /// </summary>
        public override int MoveCardForward(int iSteps)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand += (char)0x1b + "j" + (char)((iSteps & 0xFF00) >> 8) + (char)((iSteps) & 0xFF); // ESC j
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        /// <summary>
        /// Same two-byte step encoding as MoveCardForward, with command k.
        /// </summary>
        public override int MoveCardBackward(int iSteps)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                strCommand += (char)0x1b + "k" + (char)((iSteps & 0xFF00) >> 8) + (char)((iSteps) & 0xFF); // ESC k
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }

        /// <summary>
        /// A0 starts the measurement and returns a 10-byte status, which GetPrintheadState inspects
        /// for '-' and '*'.
        /// </summary>
        private int StartPrintHeadMeassurement(ref string Response)
        {
            int iRet = -1;
            Response = "";
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "A0";
                iRet = DataToSend(strCommand, strCommand.Length, 10, 0);
                if (iRet == 0)
                {
                    Response = StringUtils.ConvertDataToString(bRetData, 10, false);
                }
                return iRet;
            }
            else
                return iRet;
        }
        /// <summary>
        /// A1 polls the running measurement and returns the same 10-byte reply as A0.
        /// </summary>
        private int GetPrintHeadMeassurement(ref string Response)
        {
            int iRet = -1;
            Response = "";
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "A1";
                iRet = DataToSend(strCommand, strCommand.Length, 10, 0);
                if (iRet == 0)
                {
                    Response = StringUtils.ConvertDataToString(bRetData, 10, false);
                }
                return iRet;
            }
            else
                return iRet;
        }
        /// <summary>
        /// Value is clamped to 0..100 and sent as three digits: 150 gives 100, and 7 gives 007.
        /// </summary>
        public int SetEraseTemperatur(int Value)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                if (Value > 100)
                    Value = 100;
                if (Value < 0)
                    Value = 0;
                strCommand = (char)0x1b + "ö1" + Value.ToString("D3");
                iRet = DataToSend(strCommand, strCommand.Length, 0, 0);
                return iRet;
            }
            else
                return iRet;
        }
        /// <summary>
        /// Starts the measurement, then acts on the first reply. A '-' returns -2, a reply with no
        /// '*' returns -3, and a '*' starts polling. Every failure branch replaces State with nine
        /// dashes.
        /// </summary>
        public override int GetPrintheadState(ref string State)
        {
            int iRet = -1;
            State = "";
            // State doubles as the reply buffer, so it holds the last raw reply unless a failure
            // branch overwrites it.
            iRet = StartPrintHeadMeassurement(ref State);
            if (iRet == 0)
            {
                if (State.Contains("-"))
                {
                    State = "---------";
                    return -2;
                }
                else if (State.Contains("*"))
                {
                    // Polls up to 50 times with 250 ms sleeps, about 12.5 s in all. A reply with
                    // neither '*' nor '-' ends the loop with 0. A '-' sets -5 and a failed poll
                    // -4, but polling goes on and a later poll overwrites the code. If every poll
                    // still shows '*', the loop ends with 0 and that reply left in State.
                    for (int i = 0; i < 50; i++)
                    {
                        // Each poll replaces State with the latest 10-character reply.
                        iRet = GetPrintHeadMeassurement(ref State);
                        if (iRet == 0)
                        {
                            if (State.Contains("*"))
                                {}
                            else if (State.Contains("-"))
                            {
                                State = "---------";
                                iRet = -5;
                            }
                            else
                            {
                                iRet = 0;
                                break;
                            }
                        }
                        else
                        {
                            State = "---------";
                            iRet = -4;
                        }
                        Thread.Sleep(250);
                    }
                }
                else
                {
                    State = "---------";
                    return -3;
                }
            }
            else
            {
                State = "---------";
                return -1;
            }
            return iRet;
        }

        /// <summary>
        /// The low byte of Mode picks what is read: 3, 2, 1 or anything else. Bits 8–11 pick the
        /// reader option command: 1 sends O00, 2 sends O01, 3 sends O02, and other values send
        /// none. Each reply overwrites iRet, so the method returns only the last exchange's code,
        /// and Data is rebuilt starting from the T reply.
        /// </summary>
        public override int ReadRfidCardData(ref string Data, int Mode = 0)
        {
            int iRet = -1; // ESC §
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                //ESC $§ T  Aux Mode Type   3 Bytes
                //ESC $§ N  Aux Serial Nr  13 Byte
                //ESC $§ B  Aux Bar Code   13 Byte
                //ESC $§ X  Aux MIFARE UL / NTAG UID   7 Byte
                //ESC $§ H  Aux High Temperature
                //ESC $§ K  Aux Low Temperature

                //ESC $§ C Midlayer 15 Byte od 9 Byte
                if (((Mode) & 0xFF) == 0x03) // Nur InlayID, kein ESC A notwendig
                {
                    // Mode 3 checks the cached _Version without querying the printer, so with an
                    // unknown version (0) the option command is skipped.
                    if (_Version >= 0x0418)
                    {
                        switch ((Mode >> 8) & 0x0F)
                        {
                            case 0x01: // TAGnology TWN3 KFE + LED, ESC $§O00
                                strCommand = (char)0x1b + "$§O00";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                            case 0x02: // Stronglink SL032 LH/LL 125KHz, ESC $§O01
                                strCommand = (char)0x1b + "$§O01";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                            case 0x03: // TWN4 KFE + LED, ESC $§O02
                                strCommand = (char)0x1b + "$§O02";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                        }
                    }
                    // The option command's result is overwritten here; the 3-byte T reply and the
                    // 15-byte C reply are read regardless.
                    strCommand = (char)0x1b + "$§T";
                    iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                    Data = StringUtils.ConvertDataToString(bRetData, 3, true);
                    strCommand = (char)0x1b + "$§C";
                    iRet = DataToSend(strCommand, strCommand.Length, 15, 0);
                    Data += StringUtils.ConvertDataToString(bRetData, 15, true);
                }
                else if (((Mode) & 0xFF) == 0x02) // Inlay und Mifare ID
                {
                    // Mode 2 queries the version if it is not cached. On failure nothing is read,
                    // Data stays as it was, and the version error is returned.
                    iRet = CheckPrinterVersion();
                    _comPort.FlushBuffer();
                    if (iRet == 0)
                    {
                        if (iRet == 0 && _Version >= 0x0418)
                        {
                            switch ((Mode >> 8) & 0x0F)
                            {
                                case 0x01: // TAGnology TWN3 KFE + LED, ESC $§O00
                                    strCommand = (char)0x1b + "$§O00";
                                    iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                    break;
                                case 0x02: // Stronglink SL032 LH/LL 125KHz, ESC $§O01
                                    strCommand = (char)0x1b + "$§O01";
                                    iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                    break;
                                case 0x03: // TWN4 KFE + LED, ESC $§O02
                                    strCommand = (char)0x1b + "$§O02";
                                    iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                    break;
                            }
                        }
                        // Firmware from 0x411 on answers C with 15 bytes; older firmware answers
                        // with 9.
                        if (_Version >= 0x0411)
                        {
                            strCommand = (char)0x1b + "$§T";
                            iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                            Data = StringUtils.ConvertDataToString(bRetData, 3, true);
                            strCommand = (char)0x1b + "$§C";
                            iRet = DataToSend(strCommand, strCommand.Length, 15, 0);
                            Data += StringUtils.ConvertDataToString(bRetData, 15, true);
                        }
                        else
                        {
                            strCommand = (char)0x1b + "$§T";
                            iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                            Data = StringUtils.ConvertDataToString(bRetData, 3, true);
                            strCommand = (char)0x1b + "$§C";
                            iRet = DataToSend(strCommand, strCommand.Length, 9, 0);
                            Data += StringUtils.ConvertDataToString(bRetData, 9, true);
                        }
                    }
                }
                else if ((Mode & 0xFF) == 0x01)
                {
                    // Mode 1 reads T, N, B, X, H and K, then C. A failed version check or a failed
                    // option command skips all of these reads.
                    iRet = CheckPrinterVersion();
                    _comPort.FlushBuffer();
                    if (iRet == 0 && _Version >= 0x0418)
                    {
                        switch ((Mode >> 8) & 0x0F)
                        {
                            case 0x01: // TAGnology TWN3 KFE + LED, ESC $§O00
                                strCommand = (char)0x1b + "$§O00";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                            case 0x02: // Stronglink SL032 LH/LL 125KHz, ESC $§O01
                                strCommand = (char)0x1b + "$§O01";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                            case 0x03: // TWN4 KFE + LED, ESC $§O02
                                strCommand = (char)0x1b + "$§O02";
                                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                                break;
                        }
                    }
                    if (iRet == 0)
                    {
                        //ESC $§ T  Aux Mode Type 3 Bytes
                        //ESC $§ N  Aux Serial Nr 13 Byte
                        //ESC $§ B  Aux Bar Code 13 Byte
                        //ESC $§ X  Aux MIFARE UL / NTAG UID 7 Byte
                        //ESC $§ H  Aux High Temperature
                        //ESC $§ K  Aux Low Temperature
                        strCommand = (char)0x1b + "$§T";
                        // The replies are appended in request order, with K taking 11 bytes. C
                        // comes last, with 15 or 9 bytes depending on the firmware version.
                        iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                        Data = StringUtils.ConvertDataToString(bRetData, 3, true);
                        strCommand = (char)0x1b + "$§N";
                        iRet = DataToSend(strCommand, strCommand.Length, 13, 0);
                        Data += StringUtils.ConvertDataToString(bRetData, 13, true);
                        strCommand = (char)0x1b + "$§B";
                        iRet = DataToSend(strCommand, strCommand.Length, 13, 0);
                        Data += StringUtils.ConvertDataToString(bRetData, 13, true);
                        strCommand = (char)0x1b + "$§X";
                        iRet = DataToSend(strCommand, strCommand.Length, 7, 0);
                        Data += StringUtils.ConvertDataToString(bRetData, 7, true);
                        strCommand = (char)0x1b + "$§H";
                        iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                        Data += StringUtils.ConvertDataToString(bRetData, 3, true);
                        strCommand = (char)0x1b + "$§K";
                        iRet = DataToSend(strCommand, strCommand.Length, 11, 0);
                        Data += StringUtils.ConvertDataToString(bRetData, 11, true);
                        strCommand = (char)0x1b + "$§C"; // „INV“ bei ungelochten, richtigen Karten ggf. von vorher??? 
                        if (_Version >= 0x0411)
                        {
                            iRet = DataToSend(strCommand, strCommand.Length, 15, 0);
                            Data += StringUtils.ConvertDataToString(bRetData, 15, true);
                        }
                        else
                        {
                            iRet = DataToSend(strCommand, strCommand.Length, 9, 0);
                            Data += StringUtils.ConvertDataToString(bRetData, 9, true);
                        }
                    }
                }
                else // ((Mode & 0xFF) == 0x00)
                {
                    // Any other low byte sends the option command without checking the version,
                    // then reads the same fields as mode 1 but without C.
                    iRet = 0;
                    switch ((Mode >> 8) & 0x0F)
                    {
                        case 0x01: // TAGnology TWN3 KFE + LED, ESC $§O00
                            strCommand = (char)0x1b + "$§O00";
                            iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                            break;
                        case 0x02: // Stronglink SL032 LH/LL 125KHz, ESC $§O01
                            strCommand = (char)0x1b + "$§O01";
                            iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                            break;
                        case 0x03: // TWN4 KFE + LED, ESC $§O02
                            strCommand = (char)0x1b + "$§O02";
                            iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                            break;
                    }
                    // Without a reader selection iRet stays 0, and the aux fields are read all the
                    // same.
                    if (iRet == 0)
                    {
                                //ESC $§ T  Aux Mode Type   3 Bytes
                                //ESC $§ N  Aux Serial Nr  13 Byte
                                //ESC $§ B  Aux Bar Code   13 Byte
                                //ESC $§ X  Aux MIFARE UL / NTAG UID   7 Byte
                                //ESC $§ H  Aux High Temperature
                                //ESC $§ K  Aux Low Temperature
                                strCommand = (char)0x1b + "$§T";
                                iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                                Data = StringUtils.ConvertDataToString(bRetData, 3, true);
                                strCommand = (char)0x1b + "$§N";
                                iRet = DataToSend(strCommand, strCommand.Length, 13, 0);
                                Data += StringUtils.ConvertDataToString(bRetData, 13, true);
                                strCommand = (char)0x1b + "$§B";
                                iRet = DataToSend(strCommand, strCommand.Length, 13, 0);
                                Data += StringUtils.ConvertDataToString(bRetData, 13, true);
                                strCommand = (char)0x1b + "$§X";
                                iRet = DataToSend(strCommand, strCommand.Length, 7, 0);
                                Data += StringUtils.ConvertDataToString(bRetData, 7, true);
                                strCommand = (char)0x1b + "$§H";
                                iRet = DataToSend(strCommand, strCommand.Length, 3, 0);
                                Data += StringUtils.ConvertDataToString(bRetData, 3, true);
                                strCommand = (char)0x1b + "$§K";
                                iRet = DataToSend(strCommand, strCommand.Length, 11, 0);
                                Data += StringUtils.ConvertDataToString(bRetData, 11, true);
                    }
                }
                // Clears any reply bytes left over before returning.
                _comPort.FlushBuffer();
                return iRet;
            }
            else
                return iRet;
        }

        /// <summary>
        /// Functions for Mifare RFID cards
        /// </summary>
        /// <param name="BlockNumber">Block number that should be accessed</param>
        /// <param name="KeyType">Key type - only 'A' is supported yet</param>
        /// <param name="KeyData">6 Byte access key</param>
        public override int MifareAuthenticate(byte BlockNumber, byte KeyType, byte[] KeyData)
        {
            // The command is ESC $$A, then the block number and key type as single raw bytes, then
            // every byte of KeyData as it is, whatever its length.
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                //Set AUTHENTICATE command (ESC $ A) to MIFARE interface.
                strCommand = (char)0x1b + "$$A";
                strCommand += (char)BlockNumber;
                strCommand += (char)KeyType;
                for (int i = 0; i < KeyData.Length; i++)
                    strCommand += (char)KeyData[i];

                // The 2-byte reply counts as success only when it starts with 'S'. Any other reply
                // returns -3, and a failed exchange returns -2.
                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);
                if (iRet == 0)
                {
                    string szRet = StringUtils.ConvertDataToString(bRetData, 2, true);
                    if (szRet.StartsWith("S"))
                        iRet = 0;
                    else
                        iRet = -3;
                }
                else
                    iRet = -2;
            }
            return iRet;
        }
        /// <summary>
        /// Read Mifare Data, command R
        /// </summary>
        /// <param name="BlockNumber">Block number</param>
        /// <param name="BlockData">Return value with Block Data</param>
        public override int MifareRead(byte BlockNumber, ref byte[] BlockData)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                //Set READ command (ESC $ R) to MIFARE interface.
                strCommand = (char)0x1b + "$$R";
                strCommand += (char)BlockNumber;
                // On success the 33 reply bytes are copied unchanged into a new array that
                // replaces BlockData. Unlike the authenticate and write calls, no 'S' status is
                // checked here.
                iRet = DataToSend(strCommand, strCommand.Length, 33, 0);

                if (iRet == 0)
                {
                    BlockData = new byte[33];
                    Buffer.BlockCopy(bRetData, 0, BlockData, 0, 33);
                    iRet = 0;
                }
                else
                    iRet = -2;
            }
            return iRet;
        }
        /// <summary>
        /// Write Mifare Data Block , command W
        /// </summary>
        /// <param name="BlockNumber">Block number</param>
        /// <param name="BlockData">Block Data</param>
        public override int MifareWrite(byte BlockNumber, byte[] BlockData)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                //Set WRITE command (ESC $ W) to MIFARE interface. 
                strCommand = (char)0x1b + "$$W";
                strCommand += (char)BlockNumber;
                for (int i = 0; i < BlockData.Length; i++)
                    strCommand += (char)BlockData[i];
                // Same 'S' check as authentication: -3 for any other reply, -2 for a failed
                // exchange, and -1 when the port is closed.
                iRet = DataToSend(strCommand, strCommand.Length, 2, 0);

                if (iRet == 0)
                {
                    string szRet = StringUtils.ConvertDataToString(bRetData, 2, true);
                    if (szRet.StartsWith("S"))
                        iRet = 0;
                    else
                        iRet = -3;
                }
                else
                    iRet = -2;
            }
            return iRet;
        }
        /// <summary>
        /// Read Mifare UID, command U
        /// </summary>
        public override int MifareUid(ref string UidData)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                //Set UID command (ESC $ U) to MIFARE interface.
                strCommand = (char)0x1b + "$$U";
                // The 17-byte reply is turned into a string. Its first character must be 'S'
                // (otherwise -3), and its second is a length code.
                iRet = DataToSend(strCommand, strCommand.Length, 17, 0);

                if (iRet == 0)
                {
                    byte[] abRet = new byte[17];
                    Buffer.BlockCopy(bRetData, 0, abRet, 0, 17);
                    string szRet = StringUtils.ByteArrayToString(abRet);
                    if (szRet[0] == 'S')
                    {
                        // 7 Bytes UID
                        if (szRet[1] == 0x08)
                        {
                            // A length code of 0x08 takes eight characters starting at index 8.
                            UidData = szRet.Substring(8, 8); // 16 Byte UID, 7 relevant
                            iRet = 0;
                        }
                        else if (szRet[1] == 0x0E) // 10 Bytes UID
                        {
                            // A length code of 0x0E takes fourteen characters starting at index 2.
                            // Any other code clears UidData and returns -4.
                            UidData = szRet.Substring(2, 14); // 10 Byte UID, 14 relevant
                            iRet = 0;
                        }
                        else
                        {
                            UidData = "";
                            iRet = -4;
                        }
                    }
                    else
                    {
                        UidData = "";
                        iRet = -3;
                    }
                }
                else
                    iRet = -2;
            }
            return iRet;
        }
        /// <summary>
        /// COLLECTER_STACK_MODE 0x00 //!< Stack cards in card collecter (short range)
        /// COLLECTER_THROW_MODE 0x01 //!< Throw cards out of card collecter (long range)
        /// </summary>
        /// <param name="Mode">Set the card collecter mode</param>
        public int SetCardCollecterMode(CollecterMode Mode)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                // STACK_CARD sends K1; every other mode sends K0.
                switch (Mode)
                {
                    case CollecterMode.STACK_CARD:
                        strCommand = (char)0x1b + "%K1"; // ESC %K
                        break;
                    default:
                        strCommand = (char)0x1b + "%K0"; // ESC %K
                        break;
                }
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        public int ToggleCardPeripherialPosition()
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                // A single ESC B, with no reply read.
                strCommand = (char)0x1b + "B"; // ESC B
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
        public override int ReadCleaningCounter(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%CG"; // ESC %C
                // The reply is read as 11 bytes, but only the first 10 become Data. Data is filled
                // even if the exchange failed.
                iRet = DataToSend(strCommand, strCommand.Length, 11, 0);

                Data = StringUtils.ConvertDataToString(bRetData, 10, false);
                return iRet;
            }
            else
                return iRet;
        }
        public override int ReadPrinterCounter(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%Cp"; // ESC %C
                // Same 11-byte read and 10-character conversion as ReadCleaningCounter, with
                // command p.
                iRet = DataToSend(strCommand, strCommand.Length, 11, 0);

                Data = StringUtils.ConvertDataToString(bRetData, 10, false);
                return iRet;
            }
            else
                return iRet;
        }
        public override int ReadPrintheadCounter(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%Ch"; // ESC %C
                // Same 11-byte read and 10-character conversion as ReadCleaningCounter, with
                // command h.
                iRet = DataToSend(strCommand, strCommand.Length, 11, 0);

                Data = StringUtils.ConvertDataToString(bRetData, 10, false);
                return iRet;
            }
            else
                return iRet;
        }
        public override int ResetAllCounters()
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%CA"; // ESC %C
                // No reply length is given, so no answer is read; the result only reflects the
                // send.
                iRet = DataToSend(strCommand, strCommand.Length, 0, 0);
                return iRet;
            }
            else
                return iRet;
        }
        public override int ResetPrintheadCounter()
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                // Same request form as ResetAllCounters, with H in place of A.
                strCommand = (char)0x1b + "%CH"; // ESC %C
                iRet = DataToSend(strCommand, strCommand.Length, 0, 0);
                return iRet;
            }
            else
                return iRet;
        }
        /// <summary>
        /// The 2000-byte reply holds 400 five-character ASCII numbers. Only the first Data.Length
        /// values are parsed: a shorter array leaves the rest unread, and a longer one keeps its
        /// extra entries unchanged. "00123" gives 123, and a field with letters gives 0, while the
        /// return code stays 0.
        /// </summary>
        public int ReadSensorBuffer(ref short[] Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SB"; // ESC %SB
                iRet = DataToSend(strCommand, strCommand.Length, 2000, 0);
                if (iRet == 0)
                {
                    string temp = "";
                    int pos = 0;
                    for (int i = 0; i < 400; i++)
                    {
                        if (i < Data.Length)
                        {
                            temp = "";
                            for (int j = 0; j < 5; j++)
                                temp += (char)bRetData[pos++];

                            try
                            {
                                Data[i] = Convert.ToInt16(temp);
                            }
                            catch
                            {
                                Data[i] = 0;
                            }
                        }
                    }
                }
            }
            return iRet;
        }
        /// <summary>
        /// Sends the same request and reads the same 2000 bytes but parses nothing; only the status
        /// is returned.
        /// </summary>
        public int ReadSensorBuffer()
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SB"; // ESC %SB
                iRet = DataToSend(strCommand, strCommand.Length, 2000, 0);
            }
            return iRet;
        }
        /// <summary>
        /// Parses a single five-character ASCII value. A reply that does not parse gives 0, while
        /// the return code stays 0.
        /// </summary>
        public int ReadSensorValue(ref short Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SA"; // ESC %S A
                iRet = DataToSend(strCommand, strCommand.Length, 5, 0);
                if (iRet == 0)
                {
                    string temp = "";
                    for (int i = 0; i < 5; i++)
                        temp += (char)bRetData[i];

                    try
                    {
                        Data = Convert.ToInt16(temp);
                    }
                    catch
                    {
                        Data = 0;
                    }
                }
            }
            return iRet;
        }
        /// <summary>
        /// Request only: the five reply bytes are read but not parsed.
        /// </summary>
        public int ReadSensorValue()
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SA"; // ESC %S A
                iRet = DataToSend(strCommand, strCommand.Length, 5, 0);
            }
            return iRet;
        }
        /// <summary>
        /// Eight five-character values come from a 41-byte reply, and the last byte is not parsed.
        /// Entries beyond Data.Length are skipped, and failed parses become 0.
        /// </summary>
        public int ReadSensorAreas(ref short[] Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SD"; // ESC %SD
                iRet = DataToSend(strCommand, strCommand.Length, 41, 0);
                if (iRet == 0)
                {
                    string temp = "";
                    int pos = 0;
                    for (int i = 0; i < 8; i++) // Values 0 to 7
                    {
                        if (i < Data.Length)
                        {
                            temp = "";
                            for (int j = 0; j < 5; j++)
                                temp += (char)bRetData[pos++];

                            try
                            {
                                Data[i] = Convert.ToInt16(temp);
                            }
                            catch
                            {
                                Data[i] = 0;
                            }
                        }
                    }
                }
            }
            return iRet;
        }

        /// <summary>
        /// Two five-character values come from an 11-byte reply and are parsed like
        /// ReadSensorAreas; the last byte is left unused.
        /// </summary>
        public int ReadSensorBorders(ref short[] Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "%SC"; // ESC %SC
                iRet = DataToSend(strCommand, strCommand.Length, 11, 0);
                if (iRet == 0)
                {
                    string temp = "";
                    int pos = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (i < Data.Length)
                        {
                            temp = "";
                            for (int j = 0; j < 5; j++)
                                temp += (char)bRetData[pos++];

                            try
                            {
                                Data[i] = Convert.ToInt16(temp);
                            }
                            catch
                            {
                                Data[i] = 0;
                            }
                        }
                    }
                }
            }
            return iRet;
        }
        /*
            Bit   Name    Klartext 
            0   (0x00) `-TWN3 TAGnology'
            1   (0x01) `-SL032 StrongLink'
            2   (0x02) `-TWN4 TAGnology'
            255 (0xFF) `-FL20 Gigatek'
        */
        public override string GetInternalOptionName(byte bOption)
        {
            // Bytes 0, 1 and 2 map to their own enum names. Every other byte, not only 0xFF,
            // returns the name of value 255.
            string s = "";
            switch (bOption)
            {
                case 0x02:
                    // The enum member's ToString gives its name, and the underscores are replaced
                    // by spaces to match the strings GetInternalOptionValue expects.
                    s = InternalOptions.TWN4_TAGnology.ToString().Replace("_", " ");
                    break;
                case 0x01:
                    s = InternalOptions.SL032_StrongLink.ToString().Replace("_", " ");
                    break;
                case 0x00:
                    s = InternalOptions.TWN3_TAGnology.ToString().Replace("_", " ");
                    break;
                default:
                    s = InternalOptions.FL20_GIGATEK.ToString().Replace("_", " ");
                    break;
            }
            return s;
        }
        /// <summary>
        /// Reverse of GetInternalOptionName for the three named options. Any other string,
        /// including the name of value 255, returns 0xFF.
        /// </summary>
        public override byte GetInternalOptionValue(string Option)
        {
            byte ret = 0xFF;
            switch (Option)
            {
                case "TWN4 TAGnology":
                    ret = 0x02;
                    break;
                case "SL032 StrongLink":
                    ret = 0x01;
                    break;
                case "TWN3 TAGnology":
                    ret = 0x00;
                    break;
                default:
                    ret = 0xFF;
                    break;
            }

            return ret;
        }
        public override string[] GetInternalOptions()
        {
            // Enum.GetNames orders names by value, so the list runs 0, 1, 2, 255, with underscores
            // turned into spaces.
            string[] ret = Enum.GetNames(typeof(InternalOptions));
            for (int i = 0; i < ret.Length; i++)
                ret[i] = ret[i].Replace("_", " ");
            return ret;
        }

        /// <summary>
        /// The 9-byte reply is converted into Data even if the exchange failed.
        /// </summary>
        public override int ReadDirectionDetection(ref string Data)
        {
            int iRet = -1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "#"; // ESC #
                iRet = DataToSend(strCommand, strCommand.Length, 9, 0);

                Data = StringUtils.ConvertDataToString(bRetData, 9, false);
                return iRet;
            }
            else
                return iRet;
        }

        /// <summary>
        /// On sends %T and off sends the long named command; neither reads a reply.
        /// </summary>
        public override int TransparentMode(bool bOn)
        {
            if (_comPort != null && _comPort.IsOpen)
            {
                strCommand = "";
                if (bOn)
                    strCommand = (char)0x1b + "%T";	// ESC %T
                else
                    strCommand = (char)0x1b + "%EPS3_AUX_MODE_OFF";	// ESC %EPS3_AUX_MODE_OFF
                return DataToSend(strCommand, strCommand.Length, 0, 0);
            }
            return -1;
        }
		/// <summary>
		/// Packs blue into bits 0–7, red into bits 8–15 and green into bits 16–23. The palettes
		/// below use equal values for all three channels, so MAKERGB(255,255,255) is 0xFFFFFF, and
		/// MAKERGB(i,i,i) puts i in all three bytes.
		/// </summary>
		private uint MAKERGB (int r, int g, int b) 
		{
			return((uint)((byte)(b)|((int)((byte)(r))<<8)|((int)((byte)(g))<<16)));
		}
		/// <summary>
		/// Converts a bitmap to a 1-bit or 8-bit DIB: GDI copies it into a DIB section that has a
		/// black/white or grey palette. Any other depth returns a new 1×1 bitmap. The caller keeps
		/// b and must dispose the returned bitmap.
		/// </summary>
		private Bitmap CopyToBpp(Bitmap b, int bpp) 
		{
			if(bpp!=1 && bpp!=8)
				return new Bitmap(1, 1);

			// Make a bitmap with the pixel depth required;
			int w = b.Width, h = b.Height;
			// GetHbitmap creates a separate GDI bitmap, which is freed with DeleteObject at the
			// end.
			IntPtr hbm = b.GetHbitmap();	// This is the HBITMAP of the original image.
			BITMAPINFO bmi;
			bmi = new BITMAPINFO();
			bmi.biSize = 40;
			bmi.biWidth = w;
			bmi.biHeight = h;
			bmi.biPlanes = 1;
			bmi.biBitCount = (short)bpp;
			bmi.biCompression = BI_RGB;
			// Byte count for a 1-bit image with its width rounded up to 8 pixels: w = 770 gives
			// 776 * h / 8 = 97 * h.
			bmi.biSizeImage = (uint)(((w+7)&0xFFFFFFF8)*h/8);
			bmi.biXPelsPerMeter = 1000000;	// not really important
			bmi.biYPelsPerMeter = 1000000;	// not really important
			// Now for the colour table.
			uint ncols = (uint)1<<bpp;
			// 1 << bpp gives 2 colors for 1 bit and 256 for 8 bits.
			bmi.biClrUsed = ncols;
			bmi.biClrImportant = ncols;
			// The array always has 256 entries, to fill the marshaled table; entries past ncols
			// stay 0.
			bmi.cols = new uint[256];
			
			if( bpp == 1 ) 
			{ 
				// Index 0 is black and index 1 is white, so a 1 bit is a white pixel. The raster
				// builders rely on this when they treat 0xFF as an empty byte and invert the bytes
				// before sending.
				bmi.cols[0] = MAKERGB(0,0,0); 
				bmi.cols[1] = MAKERGB(255,255,255); 
			}
			else
			{
				// init greyscale colors
				for( int i = 0; i < (int)ncols; i++ ) 
					bmi.cols[i] = MAKERGB(i,i,i);
			}
			IntPtr pBits;
			// pBits receives the DIB's pixel memory, but the pixels are read back through
			// FromHbitmap instead.
			IntPtr hbm2 = CreateDIBSection(IntPtr.Zero, ref bmi, DIB_RGB_COLORS, out pBits, IntPtr.Zero, 0);

			// The screen DC serves only as the template for the two memory DCs. Because it came
			// from GetDC, it is given back through ReleaseDC at the end.
			IntPtr sdc = GetDC(IntPtr.Zero);	// First we obtain the DC for the screen and
			// then we use that to create a memory DC
			IntPtr hdcMem = CreateCompatibleDC(sdc);

			// select the original image into it
			SelectObject (hdcMem, hbm);

			// create a second memory DC
			IntPtr hdc2 = CreateCompatibleDC(sdc);

			// select the other bitmap into that DC
			SelectObject(hdc2, hbm2);

			// use blit to paint from one DC to the other
			BitBlt(hdc2, 0, 0, w, h, hdcMem, 0, 0, SRCCOPY);

			// Build the new bitmap from the HBITMAP
			Bitmap b2 = System.Drawing.Image.FromHbitmap(hbm2);

			// clean up
			DeleteDC(hdcMem);
			// The memory DCs are deleted before the bitmaps they held, then both bitmap handles
			// are freed.
			DeleteDC(hdc2);
			ReleaseDC(IntPtr.Zero, sdc);
			DeleteObject(hbm);
			DeleteObject(hbm2);
			
			return b2;
		}						
				
        /// <summary>
        /// Draws every queued bitmap onto the white canvas and crops the canvas to the used band.
        /// It then converts the crop to 1 bit and appends ESC %y, the ESC J feeds and one ESC Q
        /// record per printed line to strCommand. With no bitmaps the input is returned unchanged.
        /// </summary>
        public override string CreatePrintDC(string strCommand)
        {
            if (_ListBitmap.Count == 0)
                return strCommand;

            // Because StartY starts at 999 and EndY at 100, the band never starts above 999 and
            // never ends below 100. Width is in pixels.
            uint StartY = 999, EndY = 100, Width = 0;

            // The canvas is the shared _PrintDC, so CreatePrintDC and CreatePrintDCEx both
            // overwrite it on every call.
            Graphics g = Graphics.FromImage(_PrintDC);
            g.CompositingMode = CompositingMode.SourceCopy;
            // SourceCopy with a full white fill wipes whatever the previous job left on the
            // canvas.
            g.FillRectangle(Brushes.White, 0, 0, _PrintDC.Width, _PrintDC.Height);


            for (int i = 0; i < _ListBitmap.Count; i++)
            {
                BasicPrinterBitmap printBitmap = _ListBitmap[i];
                if (printBitmap.PosY < StartY)
                    StartY = printBitmap.PosY;
                if (printBitmap.PosY + printBitmap.Height > EndY)
		            EndY = printBitmap.PosY + printBitmap.Height;
                // PosX and Width count 8-pixel bytes, so a bitmap at PosX 10 with Width 20 reaches
                // pixel 240.
                if (printBitmap.PosX * 8 + printBitmap.Width * 8 > Width)
                    Width = printBitmap.PosX * 8 + printBitmap.Width * 8;

                // Each bitmap is scaled to the size given by its Height and by Width * 8 before it
                // is flipped.
                Bitmap btemp = ImageSizer.ResizeImageBySize(printBitmap.Bitmap, (int)printBitmap.Height, (int)printBitmap.Width * 8);
                // Rotate180FlipX mirrors the image top to bottom. Together with the draw position
                // CARD_HEIGHT - Height - PosY, card Y runs upward from the bottom of the canvas:
                // PosY 100 with Height 200 lands on canvas rows 850 to 1049.
                btemp.RotateFlip(RotateFlipType.Rotate180FlipX);
                Dither d = new Dither();
                Bitmap dBitmap;
                // Dithering is skipped for NODITHERING. The clone gives both branches a separate
                // bitmap that can be disposed after drawing.
                if (printBitmap.Dither != Ditheringalgorithm.NODITHERING)
                    dBitmap = d.Dithering(btemp, printBitmap.Dither);
                else
                    dBitmap = btemp.Clone(new Rectangle(0, 0, btemp.Width, btemp.Height), btemp.PixelFormat);

                d = null;
                // Every intermediate bitmap is disposed right after use, so only the canvas keeps
                // the drawn result.
                btemp.Dispose();
                g.DrawImage(dBitmap, printBitmap.PosX * 8, CARD_HEIGHT - printBitmap.Height - printBitmap.PosY);
                dBitmap.Dispose();
            }
            g.Dispose();

            // StartY goes out as four digits ahead of the raster lines.
            strCommand += (char)0x1b + "%y" + StartY.ToString("D4"); // Druckbereich in Y für 1-Bit-Druckdaten setzen
            // Width is clipped to the 768-pixel canvas width.
            if (Width > _PrintDC.Width - 1)
                Width = (uint)_PrintDC.Width;
            uint Height = EndY - StartY;
            // Height is EndY - StartY, cut to _PrintDC.Height - StartY - 1 rows when the band
            // would run past the canvas.
            if (Height > _PrintDC.Height - StartY - 1)
                Height = (uint)_PrintDC.Height - StartY - 1;
            // The crop starts at canvas row CARD_HEIGHT - EndY. Bitmaps spanning Y 100 to 500 give
            // a crop of rows 650 to 1049, 400 rows in all.
            Bitmap Source = _PrintDC.Clone(new Rectangle(0, CARD_HEIGHT - (int)EndY, (int)Width, (int)Height), _PrintDC.PixelFormat);
            // CopyToBpp reduces the 24-bit crop to 1 bit using its black/white palette.
            Bitmap Mono = CopyToBpp(Source, 1);

            byte[] bmpPixels = null;
            int bmpWidth = 0, bmpHeight = 0, bmpRowLength = 0;
            // The code below indexes bmpPixels as rows padded to 4 bytes, with 8 pixels per byte.
            BitmapReader.ReadBmp2ByteArray(Mono, ref bmpPixels, ref bmpWidth, ref bmpHeight, ref bmpRowLength);

            int PW_Start = 0;
            int PW_End = -1;
            int i_Start = 0;
            // iWidthMax is the padded row length in pixels: 200 pixels give 25 bytes, padded to
            // 28, which is 224 pixels. iWidthNoExt sets how many byte columns are scanned: for 200
            // pixels, 25 % 4 = 1, so the scan covers 208 pixels, or 26 bytes.
            int iWidthMax = bmpWidth / 8;
            while (iWidthMax % 4 != 0)
                iWidthMax++;
            iWidthMax = iWidthMax * 8;
            int iWidthNoExt = (bmpWidth / 8) % 4 == 0 ? bmpWidth : (bmpWidth + ((bmpWidth / 8) % 4) * 8); //8 Pixel Based
            for (int line = 0; line < bmpHeight; line++)
            {
                for (int width = 0; width < iWidthNoExt / 8; width++)
                {
                    // A byte below 0xFF contains at least one black dot. This scan finds the first
                    // printed line (PW_End), the last printed line (i_Start) and the byte count
                    // up to the widest printed byte column (PW_Start).
                    if (bmpPixels[line * (iWidthMax / 8) + width] < 0xFF)
                    {
                        // Dark bytes in columns 3 and 10 on any lines make PW_Start 11, so every
                        // line sent carries 11 bytes, blank columns on the left included.
                        if (PW_Start < width + 1)
                            PW_Start = width + 1;
                        if (PW_End == -1)
                            PW_End = line;
                        if (i_Start < line)
                            i_Start = line;
                    }
                }
            }
            // ESC J goes out with PW_End lines in steps of at most 255, so PW_End 600 becomes J
            // 255, J 255, J 90. A PW_End of -1 or 0 sends no feed.
            int iTempDown = PW_End;
            while (iTempDown > 0)
            {
                if (iTempDown > 0xFF)
                {
                    strCommand += (char)0x1b + "J" + (char)0xFF;
                    iTempDown -= 255;
                }
                else
                {
                    strCommand += (char)0x1b + "J" + (char)iTempDown;
                    iTempDown = 0;
                }
            }
            // ByteIn starts at the row of the first printed line in the padded buffer.
            int ByteIn = PW_End * (iWidthMax / 8);
            string strTemp = "";
            // Each line becomes ESC Q, a count byte and that many inverted bytes, up to and
            // including the last marked line i_Start.
            for (int line = PW_End; line <= i_Start; line++)
            {
                strTemp = (char)0x1b + "Q";
                strTemp += (char)PW_Start;
                // Inverting the bytes turns black pixels into 1 bits. If there is no dark byte at
                // all, PW_End is -1, PW_Start is 0 and i_Start is 0, so lines -1 and 0 each append
                // an ESC Q with a zero count.
                for (int row = 0; row < PW_Start; row++)
                    strTemp += (char)~bmpPixels[ByteIn++];
                // Skips the unsent tail of the padded row: with a 28-byte row and PW_Start 11,
                // ByteIn moves on by 17.
                ByteIn += (iWidthMax / 8) - PW_Start;
                strCommand += strTemp;
            }

            Mono.Dispose();
            return strCommand;
        }

        /// <summary>
        /// Uses the same drawing and crop as CreatePrintDC, but returns the whole cropped raster
        /// instead of trimmed line records. Each row becomes its inverted bytes zero-padded to 96,
        /// and ZipData packs the result. PrinterCmdEx receives only the ESC %y start command, and
        /// both outputs are empty when no bitmaps are queued.
        /// </summary>
        public string CreatePrintDCEx(ref string PrinterCmdEx)
        {
            string strCommand = "";
            PrinterCmdEx = "";

            if (_ListBitmap.Count == 0)
                return strCommand;

            uint StartY = 999, EndY = 100, Width = 0;

            Graphics g = Graphics.FromImage(_PrintDC);
            g.CompositingMode = CompositingMode.SourceCopy;
            g.FillRectangle(Brushes.White, 0, 0, _PrintDC.Width, _PrintDC.Height);

            for (int i = 0; i < _ListBitmap.Count; i++)
            {
                BasicPrinterBitmap printBitmap = _ListBitmap[i];
                if (printBitmap.PosY < StartY)
                    StartY = printBitmap.PosY;
                if (printBitmap.PosY + printBitmap.Height > EndY)
                    EndY = printBitmap.PosY + printBitmap.Height;
                if (printBitmap.PosX * 8 + printBitmap.Width * 8 > Width)
                    Width = printBitmap.PosX * 8 + printBitmap.Width * 8;

                Bitmap btemp = ImageSizer.ResizeImageBySize(printBitmap.Bitmap, (int)printBitmap.Height, (int)printBitmap.Width * 8);
                btemp.RotateFlip(RotateFlipType.Rotate180FlipX);
                Dither d = new Dither();
                Bitmap dBitmap;
                if (printBitmap.Dither != Ditheringalgorithm.NODITHERING)
                    dBitmap = d.Dithering(btemp, printBitmap.Dither);
                else
                    dBitmap = btemp.Clone(new Rectangle(0, 0, btemp.Width, btemp.Height), btemp.PixelFormat);

                d = null;
                btemp.Dispose();
                g.DrawImage(dBitmap, printBitmap.PosX * 8, CARD_HEIGHT - printBitmap.Height - printBitmap.PosY);
                dBitmap.Dispose();
            }
            g.Dispose();

            // Unlike CreatePrintDC, this puts the ESC %y command into PrinterCmdEx, which
            // PrintCard sends ahead of the size header.
            PrinterCmdEx = "\x1b" + "%y" + StartY.ToString("D4");
            if (Width > _PrintDC.Width - 1)
                Width = (uint)_PrintDC.Width;
            uint Height = EndY - StartY;
            if (Height > _PrintDC.Height - StartY - 1)
                Height = (uint)_PrintDC.Height - StartY - 1;
            Bitmap Source = _PrintDC.Clone(new Rectangle(0, CARD_HEIGHT - (int)EndY, (int)Width, (int)Height), _PrintDC.PixelFormat);
            Bitmap Mono = CopyToBpp(Source, 1);

            byte[] bmpPixels = null;
            int bmpWidth = 0, bmpHeight = 0, bmpRowLength = 0;
            BitmapReader.ReadBmp2ByteArray(Mono, ref bmpPixels, ref bmpWidth, ref bmpHeight, ref bmpRowLength);

            // Here PW_Start is a read index into bmpPixels, not a byte count as it is in
            // CreatePrintDC.
            int PW_Start = 0;
            int iByteWidth = 0;
            byte b;

            string strTemp = "";
            for (int line = 0; line < bmpHeight; line++)
            {
                strTemp = "";
                // Width was clipped to 768 pixels, so a row has at most 96 bytes. A 640-pixel row
                // gives 80 data bytes plus 16 zeros, and bmpWidth / 8 drops any partial last byte.
                iByteWidth = bmpWidth / 8;
                for (int width = 0; width < iByteWidth; width++)
                {
                    // Inversion turns white 1 bits into 0 and black into 1, so blank areas become
                    // zero bytes.
                    b = (byte)(~bmpPixels[PW_Start++] & 0xFF);
                    strTemp += (char)b;
                }
                strCommand += strTemp;
                // Zero bytes pad each row to 96; rows already 96 bytes long get none.
                for (; iByteWidth < 96; iByteWidth++)
                    strCommand += (char)0x00;

                // At the end of each row the index is rounded up to the next multiple of 4, so
                // after 25 bytes the next row starts at 28.
                while (PW_Start % 4 != 0)
                    PW_Start++;
            }

            Mono.Dispose();

            // Padding and white areas are now zero bytes, which ZipData packs into runs.
            ZipData(ref strCommand);
            return strCommand;
        }

        /// <summary>
        /// Replaces each run of 0x00 characters with 0x00 followed by the run length minus 1 as two
        /// bytes, high byte first. Five zeros followed by 'A' become 00 00 04 'A', while a single
        /// zero grows to the three bytes 00 00 00. Only 0x00 is packed; other repeated bytes pass
        /// unchanged.
        /// </summary>
        private void ZipData(ref string strCommand)
        {
            char Filler = (char)0x00;
            int iPos = 0;
            int iStart = -1;
            int iEnd = -1;
            while (iPos < strCommand.Length)
            {
                if (strCommand[iPos] == Filler && iStart < 0)
                    iStart = iPos;

                // A run ends at the first non-zero byte or when it grows past 0xEFFF. A run that
                // reaches the end of the string is packed after the loop.
                if (iStart != -1 && strCommand[iPos] != Filler || (iStart != -1 && iPos - iStart > 0xEFFF))
                {
                    iEnd = iPos;
                    // The run is removed and a three-character marker is inserted at its start, so
                    // the string shrinks by the run length minus 3.
                    strCommand = strCommand.Remove(iStart, iEnd - iStart);
                    string strTemp = "" + Filler;
                    // A capped run holds 0xF000 zeros, so its count bytes are 0xEF 0xFF, and the
                    // zero at iPos starts a new run on the next pass.
                    strTemp += (char)(((iEnd - iStart - 1) & 0xFF00) >> 8);
                    strTemp += (char)((iEnd - iStart - 1) & 0xFF);
                    strCommand = strCommand.Insert(iStart, strTemp);
                    // iPos jumps past the two count bytes, so a zero count byte is not taken as
                    // the start of a new run. The character that ended the run is checked again on
                    // the next pass.
                    iPos = iStart + 2;
                    iStart = -1;
                    iEnd = -1; // Reset Counter
                }
                iPos++;
            }
            // A run that reaches the end of the string is packed with the same count rule, with
            // iPos equal to the string length.
            if (iStart != -1)
                strCommand = strCommand.Remove(iStart) + Filler + (char)(((iPos - iStart - 1) & 0xFF00) >> 8) + (char)((iPos - iStart - 1) & 0xFF);
        }

        /// <summary>
        /// Sends ESC a and reads 10 bytes into Version, even when the exchange failed. _Version is
        /// updated only when the inherited WaitForAnswer flag is set. The characters after the
        /// first two are read as hex, so a reply ending in 00000418 gives 0x418, and anything that
        /// does not parse gives 0.
        /// </summary>
        public override int GetFirmware(ref string Version)
        {

            int iRet = (int)-1;
            if (_comPort != null && _comPort.IsOpen)
            {
                _comPort.FlushBuffer();
                strCommand = (char)0x1b + "a"; // ESC a
                iRet = DataToSend(strCommand, 2, 10, 0);

                Version = StringUtils.ConvertDataToString(bRetData, 10, false);
                if (WaitForAnswer)
                {
                    try
                    {
                        _Version = 0;
                        _Version = Convert.ToInt32(Version.Substring(2), 16);
                        
                    }
                    catch
                    {
                        _Version = 0;
                    }
                    Trace.WriteLine("#### GetFirmware - Version: " + Version);
                    Trace.WriteLine("#### GetFirmware - _Version: " + _Version.ToString());
                }
            }
            return iRet;
        }
        
        /// <summary>
        /// Returns 0 at once when _Version is already non-zero. Otherwise it calls GetFirmware and
        /// parses the reply itself, whatever WaitForAnswer says. A failed exchange gives -1 and a
        /// parse error -2, and both leave _Version at 0, so the next call asks again.
        /// </summary>
        private int CheckPrinterVersion()
        {
            int iRet = -1;
            string strVersion = "EP000000";
                
            Trace.WriteLine("#### CheckPrinterVersion - _Version: " + _Version.ToString());
            if (_Version > 0)
            {
                iRet = 0;
                Trace.WriteLine("#### CheckPrinterVersion - Version: Already known!" + _Version.ToString());
            }
            else
            {
                try
                {
                    Trace.WriteLine("#### CheckPrinterVersion - Version: Check New!" + _Version.ToString());
                    iRet = GetFirmware(ref strVersion); // Das funktioniert auch nur ohne Sim Modus!!!
                    if (iRet == 0)
                    {
                        _Version = 0;
                        // Parsed the same way as in GetFirmware: hex from the third character on.
                        _Version = Convert.ToInt32(strVersion.Substring(2), 16);

                        iRet = 0;
                    }
                    else
                    {
                        _Version = 0;
                        iRet = -1;
                    }
                }
                catch
                {
                    _Version = 0;
                    iRet = -2;
                }
            }
            Trace.WriteLine("#### CheckPrinterVersion - Version ened up: " + _Version.ToString());
            return iRet;
        }
        
        /// <summary>
        /// Always passes the data to DoSyncAnswer. When _MessageToStateHandler is set, it also
        /// raises a message carrying the bytes as text and as hex, with a result of 1 when the
        /// receive timed out and 0 otherwise.
        /// </summary>
        protected override void HandleReceivedData(VELSATO.Interface.DataReceivedEventArgs e)
        {
            int iResult = 0;
            if (e.TimeoutOccured)
                iResult = 1;

            if (_MessageToStateHandler)
            {
                DoSyncAnswer(e);
                DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString(e.Data, e.BytesReceived, false)
                    + ") :: " + StringUtils.ConvertDataToHexString(e.Data, e.BytesReceived), e.Data, e.BytesReceived, iResult));
            }
            else
                DoSyncAnswer(e);
        }

        /// <summary>
        /// Setzen der Druckbereiche für die 1 und 8 Bit-Druckdaten
        /// </summary>
        private string SetPrintArea(string strCommand)
        {
            // EndY ends up holding the smallest area start and StartY the largest area end,
            // starting from PRINTEND and 0. StartX and EndX take the smallest start and the
            // largest end, in 8-pixel bytes. Areas Y 200–400 and Y 300–700 give EndY 200 and
            // StartY 700, which are sent as ESC %d 0200 0700.
            uint StartX = 96, StartY = 0, EndX = 0, EndY = PRINTEND;
            int i;
            PrintArea pa;
            for (i = 0; i < _ListPrintArea.Count; i++)
            {
                pa = _ListPrintArea[i];
                if (pa.StartX < StartX)
                    StartX = pa.StartX;
                if (pa.StartY < EndY)
                    EndY = pa.StartY;

                if (pa.EndX > EndX)
                    EndX = pa.EndX;
                if (pa.EndY > StartY)
                    StartY = pa.EndY;
            }

            // Values above PRINTEND become 1400; being unsigned, they cannot go below 0.
            EndY = (uint)(EndY > PRINTEND + 0 ? PRINTEND : EndY < 0 ? 0 : (int)EndY); //StartY
            StartY = (uint)(StartY > PRINTEND + 0 ? PRINTEND : StartY < 0 ? 0 : (int)StartY);

            // With no areas the whole card is used: Y 0 to 1400 and X 0 to 96 bytes.
            if (_ListPrintArea.Count == 0)
            {
                EndY = 0u;
                StartY = (uint)PRINTEND;
                StartX = 0u;
                EndX = (uint)PH_DOTS / 8;
            }

            // ESC %d carries the smaller Y first, then the larger, four digits each.
            strCommand += (char)0x1b + "%d" + EndY.ToString("D4") + StartY.ToString("D4");   // ESC %d yyyyyyyy

            // The same rectangle drives the erase. ESC P prints without erasing, L4 is the edge
            // erase and L1 the normal one, with X written as two digits and Y as four.
            if (_PrintWithoutErase)
                strCommand += (char)0x1b + "P";
            else if (_EdgeErase)
                strCommand += (char)0x1b + "L4" + StartX.ToString("D2") + EndY.ToString("D4") + EndX.ToString("D2") + StartY.ToString("D4");   // new Edge Erase ESC L xxxxxxxx
            else
                strCommand += (char)0x1b + "L1" + StartX.ToString("D2") + EndY.ToString("D4") + EndX.ToString("D2") + StartY.ToString("D4");   // ESC L xxxxxxxx

            return strCommand;
        }

        /// <summary>
        /// Appends one block per queued text item: rotation, orientation, font with its two flags,
        /// then X as two digits, Y as four, and the raw text. A FontSize without a case adds no
        /// font command.
        /// </summary>
        private string PrintText(string strCommand)
        {
            for (int i = 0; i < _ListPrinterText.Count; i++)
            {
                EasyPrinterText pt = _ListPrinterText[i];

                // Rotation and orientation are sent for every item, not only when they change.
                if (pt.Rotate180Degrees)
                    strCommand += (char)0x1b + "T"; // Text 180 rotated
                else
                    strCommand += (char)0x1b + "U"; // Text 0 Standard

                if (pt.Landscape)
                {
                    strCommand += (char)0x1b + "N"; // Text Landscape
                }
                else
                {
                    strCommand += (char)0x1b + "O"; // Text Portrait
                }

                // The letter C, D or E picks the size family. b1 goes with the DoubleWidth cases
                // and w1 with the DoubleHeight cases; the DoubleAll cases set both.
                switch (pt.FontSize)
                {
                    case PrinterFonts.Small:
                        strCommand += (char)0x1b + "C" + (char)0x1b + "b0" + (char)0x1b + "w0"; // Font 6x10 Small  Höhe 16, Breite 48
                        break;
                    case PrinterFonts.SmallDoubleHeight:
                        strCommand += (char)0x1b + "C" + (char)0x1b + "b0" + (char)0x1b + "w1"; // Font 6x10 Small  Höhe 32, Breite 48
                        break;
                    case PrinterFonts.SmallDoubleWidth:
                        strCommand += (char)0x1b + "C" + (char)0x1b + "b1" + (char)0x1b + "w0"; // Font 6x10 Small  Höhe 16, Breite 96 ??
                        break;
                    case PrinterFonts.SmallDoubleAll:
                        strCommand += (char)0x1b + "C" + (char)0x1b + "b1" + (char)0x1b + "w1"; // Font 6x10 Sma    Höhe 32, Breite 96 ??
                        break;

                    case PrinterFonts.Medium:
                        strCommand += (char)0x1b + "D" + (char)0x1b + "b0" + (char)0x1b + "w0"; // Font 8x14 Medium  Höhe 24, Breite 60
                        break;
                    case PrinterFonts.MediumDoubleHeight:
                        strCommand += (char)0x1b + "D" + (char)0x1b + "b0" + (char)0x1b + "w1"; // Medium Höhe 48, Breite 60
                        break;
                    case PrinterFonts.MediumDoubleWidth:
                        strCommand += (char)0x1b + "D" + (char)0x1b + "b1" + (char)0x1b + "w0"; // Medium Höhe 24, Breite 120 ??
                        break;
                    case PrinterFonts.MediumDoubleAll:
                        strCommand += (char)0x1b + "D" + (char)0x1b + "b1" + (char)0x1b + "w1"; // Medium Höhe 48, Breite 120 ??
                        break;

                    case PrinterFonts.Large:
                        strCommand += (char)0x1b + "E" + (char)0x1b + "b0" + (char)0x1b + "w0"; // Font 9x16 Large Höhe 32, Breite 72
                        break;
                    case PrinterFonts.LargeDoubleHeight:
                        strCommand += (char)0x1b + "E" + (char)0x1b + "b0" + (char)0x1b + "w1"; // Large Höhe 64, Breite 72
                        break;
                    case PrinterFonts.LargeDoubleWidth:
                        strCommand += (char)0x1b + "E" + (char)0x1b + "b1" + (char)0x1b + "w0"; // Large Höhe 32, Breite 144 ??
                        break;
                    case PrinterFonts.LargeDoubleAll:
                        strCommand += (char)0x1b + "E" + (char)0x1b + "b1" + (char)0x1b + "w1"; // Large Höhe 64, Breite 144 ??
                        break;
                }

                strCommand += (char)0x1b + "%x" + pt.PosX.ToString("D2"); // ESC %x
                strCommand += (char)0x1b + "%y" + pt.PosY.ToString("D4"); // ESC %Y

                // The text is appended raw, with no length or terminator; the next item's ESC
                // sequence, or the final form feed, follows it directly.
                strCommand += pt.Text;
            }
            return strCommand;
        }

        /// <summary>
        /// None of the audio commands checks _comPort; each goes straight to DataToSend without
        /// reading a reply.
        /// </summary>
        public int Audio_Stop()
        {
                strCommand = (char)0x1b + "%t00"; // Stop MP3 Player
                return DataToSend(strCommand, strCommand.Length, 0, 0);
        }

        public int Audio_PlayTitle(byte Folder, byte TitleNum)
        {
            // Folder and title are sent as raw bytes, not as digits.
            strCommand = (char)0x1b + "%t" + (char)Folder + (char)TitleNum; // Player, Folder-Name, Title-Number
            return DataToSend(strCommand, strCommand.Length, 0, 0);
        }

        public int Audio_SinglePlayMode()
        {
            // S0 selects single play; it expects no reply.
            strCommand = (char)0x1b + "%tS0"; // Single Play Mode
            return DataToSend(strCommand, strCommand.Length, 0, 0);
        }

        public int Audio_ContinousPlayMode()
        {
            // R0 selects continuous play; it expects no reply.
            strCommand = (char)0x1b + "%tR0"; // Continouos Play Mode
            return DataToSend(strCommand, strCommand.Length, 0, 0);
        }

        public int Audio_Volume(byte Vol = 20)
        {
            // Vol is sent as a single raw byte; the default is 20.
            strCommand = (char)0x1b + "%tV" + (char)Vol; // Player, Zahlenwert 0 bis 30
            return DataToSend(strCommand, strCommand.Length, 0, 0);
        }

    }
}
