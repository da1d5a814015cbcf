/*
 * Turns queued card content into one string of ESC command sequences and sends it to the printer
 * over the serial port held by BasicPrinter. Callers reset with InitPrintData, queue texts through
 * AddText and fill the base-class bitmap and print-area lists, then call PrintCard. PrintCard
 * appends, in order, the erase and area commands from SetPrintArea, the text commands from
 * PrintText, the raster rows from CreatePrintDC and a form feed, then hands the string to
 * DataToSend. Replies arrive through HandleReceivedData as PrinterMessageEventArgs. PrintArea and
 * BasicPrinterBitmap are the plain records read from those lists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO.Ports;


using VELSATO.Imaging;
using VELSATO.Interface;

namespace VELSATO.Printer
{
    public class CXoneComm : BasicPrinter
    {
        #region PrinterWindow Settings

        // Following values describe the dimensions of the printer
        private const int PH_DOTS = 672;
        private const int PH_VISIBLE_DOTS = 576;
        private const int PH_PRE_DUMMY_DOTS = 0;
        private const int PH_POST_DUMMY_DOTS = 0;

        private const int CARD_WIDTH = 672;
        /// <summary>
        /// Height of the _PrintDC canvas in rows, and the upper clamp for the start row in
        /// SetPrintArea.
        /// </summary>
        private const int CARD_HEIGHT = 990;

        private const int PRINTSTART = 0;
        /// <summary>
        /// Highest printable row. It is the starting value for the top-row searches, the clamp for
        /// the end row, and the end of the default area 100..999.
        /// </summary>
        private const int PRINTEND = 999;

        #endregion

        #region Variables

        /// <summary>
        /// Texts in the order AddText queued them. PrintText emits them in that order, and
        /// InitPrintData empties the list.
        /// </summary>
        protected System.Collections.Generic.List<EasyPrinterText> _ListPrinterText;
        #endregion

        #region Constructors

        public CXoneComm()
            : base()
        {
            // Create text list and print bitmap
            _ListPrinterText = new System.Collections.Generic.List<EasyPrinterText>();
            // Canvas 672 pixels wide, the same as CARD_WIDTH. CreatePrintDC draws every bitmap
            // onto it and takes its width and height limits from it.
            _PrintDC = new Bitmap(672, CARD_HEIGHT, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// Clears the text queue and frees the canvas bitmap when the object is finalized.
        /// </summary>
        ~CXoneComm()
        {
            _ListPrinterText.Clear();
            _ListPrinterText = null;

            _PrintDC.Dispose();
        }

        #endregion

        #region Communication-Functions

        /// <summary>
        /// Nothing is opened here. PrintCard instead checks the base-class _comPort and returns -1
        /// when it is missing or closed.
        /// </summary>
        public override int Open()
        {
            return 0;
        }

        public override int Close()
        {
            return 0;
        }

        #endregion

        /// <summary>
        /// Empties the text queue before calling the base reset, so the next job starts with no
        /// leftover texts.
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
        /// Shortcut that queues the text in the small font with right alignment off.
        /// </summary>
        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees)
        {
            return AddText(strText, iPosX, iPosY, bLandscape, bRotate180Degrees, PrinterFonts.Small, false);
        }

        /// <summary>
        /// Only stores the text; nothing is checked or sent until PrintCard. The result is always
        /// 0.
        /// </summary>
        public override int AddText(string strText, uint iPosX, uint iPosY, bool bLandscape, bool bRotate180Degrees, PrinterFonts FontSize, bool RightAligned)
        {
            EasyPrinterText newPrinterText = new EasyPrinterText();
            newPrinterText.Text = strText;
            newPrinterText.PosX = iPosX;
            newPrinterText.PosY = iPosY;
            newPrinterText.Landscape = bLandscape;
            newPrinterText.Rotate180Degrees = bRotate180Degrees;
            newPrinterText.FontSize = FontSize;
            newPrinterText.RightAligned = RightAligned;
            _ListPrinterText.Add(newPrinterText);

            return 0;
        }

        /// <summary>
        /// Returns -1 without building anything when the port is missing or closed. Otherwise it
        /// returns 0 once the string is passed to DataToSend; the send outcome is not inspected.
        /// </summary>
        public override int PrintCard()
        {
            int ret = 0;
            if (_comPort != null && _comPort.IsOpen)
            {
                string strCommand = "";
                // Each step appends to the string returned by the step before it, so area setup
                // precedes the texts and the texts precede the raster rows.
                strCommand = SetPrintArea(strCommand);
                strCommand = PrintText(strCommand);
                strCommand = CreatePrintDC(strCommand);
                // A form feed character (0x0C) closes the job.
                strCommand = strCommand + '\x0C';

                // Sending data to printer
                DataToSend(strCommand, strCommand.Length, 0, 0, -1);
            }
            else
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Draws every queued bitmap onto the white canvas and cuts out the rows from the topmost
        /// bitmap's top to the lowest bitmap's bottom. It converts those rows to 1 bit per pixel
        /// and appends them row by row. With no bitmaps, strCommand is returned unchanged.
        /// </summary>
        public override string CreatePrintDC(string strCommand)
        {
            // Check for existing Bitmaps
            if (_ListBitmap.Count == 0)
            {
                return strCommand;
            }

            uint startpos = PRINTEND;
            // startpos begins at PRINTEND and falls to the smallest PosY. endpos begins at 100, so
            // the strip never ends above row 100, and it rises to the largest PosY + Height.
            uint endpos = 100;
            uint width = 0;

            // Build Printing Bitmap in Memory
            Graphics gdc = Graphics.FromImage(_PrintDC);
            // SourceCopy makes a later bitmap replace the pixels under it instead of blending with
            // them.
            gdc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            // The canvas is reused between jobs, so it is cleared to white before drawing.
            gdc.FillRectangle(Brushes.White, 0, 0, _PrintDC.Width, _PrintDC.Height);

            // Value for remeber the start- and endpos of Graphics
            for (int i = 0; i < _ListBitmap.Count; i++)
            {
                BasicPrinterBitmap BasicBM = _ListBitmap[i];

                // Set Start- EndPosition
                if (BasicBM.PosY < startpos)
                {
                    startpos = BasicBM.PosY;
                }
                if (BasicBM.PosY + BasicBM.Height > endpos)
                {
                    endpos = BasicBM.PosY + BasicBM.Height;
                }

                // PosX and Width count 8-pixel columns. For example, PosX 10 and Width 20 give a
                // right edge of 80 + 160 = 240 pixels; the widest such edge becomes the strip
                // width.
                if (((BasicBM.PosX * 8) + (BasicBM.Width * 8)) > width)
                {
                    width = (BasicBM.PosX * 8) + (BasicBM.Width * 8);
                }

                // Add Bitmap
                Bitmap resizedImage = ImageSizer.ResizeImageBySize(BasicBM.Bitmap, (int)BasicBM.Height, (int)BasicBM.Width * 8);
                Dither dither = new Dither();

                Bitmap newImage;

                // With Ditheringalgorithm.None a plain copy is drawn; otherwise the chosen
                // dithering is applied first. In both cases the intermediate bitmaps are disposed
                // once drawing is done.
                if (BasicBM.Dither != Ditheringalgorithm.None)
                    newImage = dither.Dithering(resizedImage, BasicBM.Dither);
                else
                    newImage = resizedImage.Clone(new Rectangle(0, 0, resizedImage.Width, resizedImage.Height), resizedImage.PixelFormat);

                dither = null;
                resizedImage.Dispose();

                gdc.DrawImage(newImage, BasicBM.PosX * 8, BasicBM.PosY);

                newImage.Dispose();
            }

            gdc.Dispose();

            // Add the Bitmap Area to the CXone-Printer
            strCommand += '\x1b' + "y" + startpos.ToString("D3");

            // Width is capped at the canvas width of 672 pixels.
            if (width > (uint)_PrintDC.Width - 1)
            {
                width = (uint)_PrintDC.Width;
            }
            uint height = endpos - startpos;
            // Keeps the strip inside the canvas. For example, startpos 900 and endpos 1000 give
            // height 100, which is cut to 990 - 900 - 1 = 89.
            if (height > (uint)_PrintDC.Height - startpos - 1)
            {
                height = (uint)_PrintDC.Height - startpos - 1;
            }

            // The clone converts the strip to 1 bit per pixel, so each byte of row data carries 8
            // pixels.
            Bitmap newBitmap = _PrintDC.Clone(new Rectangle(0, (int)startpos, (int)width, (int)height), PixelFormat.Format1bppIndexed);

            byte[] imgData = null;
            int lineSize = 0;
            int imgHeight = 0;
            int imgWidth = 0;
            // Internal variable for drawing the image
            BitmapReader.ReadBmp2ByteArray(newBitmap, ref imgData, ref lineSize, ref imgHeight, ref imgWidth);
            int index = 0;
            string bitmapData = "";
            for (int h = 0; h < imgHeight; h++)
            {
                // Each row becomes its own ESC G block: the byte count as one char, then that many
                // bytes, each passed through ~ before being appended, then ESC J 0x01.
                bitmapData = '\x1b' + "G" + (char)(lineSize / 8);
                for (int u = 0; u < lineSize / 8; u++)
                {
                    bitmapData += (char)~imgData[index++];
                }
                strCommand += bitmapData;

                strCommand += '\x1b' + "J" + '\x01';
                //Adjust for 32bit Offset
                while (index % 4 != 0) index++;
            }
            newBitmap.Dispose();

            return strCommand;
        }

        #region ProtectedFunctions

        /// <summary>
        /// Merges all print areas into one rectangle and one partial-erase flag. For a partial
        /// erase it writes a full erase plus an area command; otherwise it writes an erase, a zero
        /// area and an ESC e command over the merged rows.
        /// </summary>
        private string SetPrintArea(string strCommand)
        {
            // startX starts at 72 and startY at PRINTEND, so any area lowers them. endX and endY
            // start at 0 and rise to the largest end.
            int startX = 72;
            int endX = 0;
            int startY = PRINTEND;
            int endY = 0;

            bool partialError = false;
            for (int i = 0; i < _ListPrintArea.Count; i++)
            {
                PrintArea printArea = (PrintArea)_ListPrintArea[i];
                if (printArea.StartX < startX)
                {
                    startX = (int)printArea.StartX;
                }

                if (printArea.StartY < startY)
                {
                    startY = (int)printArea.StartY;
                }

                if (printArea.EndX > endX)
                {
                    endX = (int)printArea.EndX;
                }

                if (printArea.EndY > endY)
                {
                    endY = (int)printArea.EndY;
                }

                // A single area asking for partial erase switches the whole job to the partial
                // branch.
                partialError |= printArea.PartialErase;

            }
            // add blank safe zone
            int startX2 = startX - 2;
            if (startX2 > 72)
                startX2 = 72;
            if (startX2 < 0)
                startX2 = 0;
            int endX2 = endX + 2;
            if (endX2 > 72)
                endX2 = 72;
            else if (endX2 < 0)
                endX2 = 0;
            else
                endX2 = endX;

            int startY1 = startY - 10;
            int endY1 = endY + 10;

            // set max zones
            startY = (startY > CARD_HEIGHT ? CARD_HEIGHT : (startY < 100 ? 100 : startY));
            endY = (endY > PRINTEND ? PRINTEND : (endY < 100 ? 100 : endY));

            startY1 = (startY1 > PRINTEND ? CARD_HEIGHT : (startY1 < 100 ? 100 : startY1));
            endY1 = (endY1 > PRINTEND ? PRINTEND : (endY1 < 100 ? 100 : endY1));

            // With no areas, the merged values would stay at their starting values, so the default
            // area of rows 100..999 and X 0..72 is used instead.
            if (_ListPrintArea.Count == 0)
            {
                // print Logo without limitations
                startY = 100;
                endY = PRINTEND;
                startX = 0;
                endX = 72; // view area
            }

            if (partialError)
            {
                // first Erase Whole card for compatibility with color or mag. stripe
                strCommand += '\x1b' + "d100999";
                // Example: startX 5, startY 120, endX 40 and endY 300 give ESC $a2 followed by 05,
                // 120, 40 and 300 with no separators.
                strCommand += '\x1b' + "$a2" + startX.ToString("D2") + startY.ToString("D3") + endX.ToString("D2") + endY.ToString("D3");
            }
            else
            {
                // The row range is written as two three-digit numbers; for example, 120 and 300
                // give "120300".
                strCommand += '\x1b' + "d" + startY.ToString("D3") + endY.ToString("D3");
                strCommand += '\x1b' + "$a00000000000";

                strCommand += '\x1b' + "e" + startY.ToString("D3") + endY.ToString("D3");
            }
            return strCommand;
        }

        /// <summary>
        /// Writes each queued text as its settings followed by the raw text, repeating every
        /// setting for each entry. The settings are T or U for 180° rotation on or off, N or O for
        /// landscape on or off, a font command, then the ESC x and ESC y positions.
        /// </summary>
        private string PrintText(string strCommand)
        {
            for (int i = 0; i < _ListPrinterText.Count; i++)
            {
                EasyPrinterText PrinterText = (EasyPrinterText)_ListPrinterText[i];
                // Set Text Property
                if (PrinterText.Rotate180Degrees)
                {
                    strCommand += '\x1b' + "T";
                }
                else
                {
                    strCommand += '\x1b' + "U";
                }
                if (PrinterText.Landscape)
                {
                    strCommand += '\x1b' + "N";
                }
                else
                {
                    strCommand += '\x1b' + "O";
                }

                // C, D and E pick Small, Medium or Large. The DoubleWidth variants send b1, the
                // DoubleHeight variants send w1, and DoubleAll sends both. A value outside these
                // twelve adds no font command.
                switch (PrinterText.FontSize)
                {
                    case PrinterFonts.Small:
                        strCommand += '\x1b' + "C" + '\x1b' + "b0" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.SmallDoubleHeight:
                        strCommand += '\x1b' + "C" + '\x1b' + "b0" + '\x1b' + "w1";
                        break;
                    case PrinterFonts.SmallDoubleWidth:
                        strCommand += '\x1b' + "C" + '\x1b' + "b1" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.SmallDoubleAll:
                        strCommand += '\x1b' + "C" + '\x1b' + "b1" + '\x1b' + "w1";
                        break;
                    case PrinterFonts.Medium:
                        strCommand += '\x1b' + "D" + '\x1b' + "b0" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.MediumDoubleHeight:
                        strCommand += '\x1b' + "D" + '\x1b' + "b0" + '\x1b' + "w1";
                        break;
                    case PrinterFonts.MediumDoubleWidth:
                        strCommand += '\x1b' + "D" + '\x1b' + "b1" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.MediumDoubleAll:
                        strCommand += '\x1b' + "D" + '\x1b' + "b1" + '\x1b' + "w1";
                        break;
                    case PrinterFonts.Large:
                        strCommand += '\x1b' + "E" + '\x1b' + "b0" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.LargeDoubleHeight:
                        strCommand += '\x1b' + "E" + '\x1b' + "b0" + '\x1b' + "w1";
                        break;
                    case PrinterFonts.LargeDoubleWidth:
                        strCommand += '\x1b' + "E" + '\x1b' + "b1" + '\x1b' + "w0";
                        break;
                    case PrinterFonts.LargeDoubleAll:
                        strCommand += '\x1b' + "E" + '\x1b' + "b1" + '\x1b' + "w1";
                        break;
                }
                // X uses two digits and Y three; for example, PosX 5 gives "05" and PosY 42 gives
                // "042".
                strCommand += '\x1b' + "x" + PrinterText.PosX.ToString("D2");
                strCommand += '\x1b' + "y" + PrinterText.PosY.ToString("D3");
                // Text
                strCommand += PrinterText.Text;
            }
            return strCommand;
        }

        #endregion

        #region Inherited

        /// <summary>
        /// Counts a timeout as one error and passes the reply to DoSyncAnswer first. It then raises
        /// a msgCXone message showing the received bytes as text in parentheses and as hex.
        /// </summary>
        protected override void HandleReceivedData(DataReceivedEventArgs e)
        {
            int errorcount = 0;
            if (e.TimeoutOccured == true)
            {
                errorcount = 1;
            }

            DoSyncAnswer(e);
            DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString(e.Data, e.BytesReceived, false) + ") :: " + StringUtils.ConvertDataToHexString(e.Data, e.BytesReceived), e.Data, e.BytesReceived, errorcount));
        }

        #endregion

    }

    /// <summary>
    /// One requested print area. SetPrintArea takes the smallest starts and the largest ends, and
    /// ORs PartialErase across all areas.
    /// </summary>
    public class PrintArea
    {
        // Variables
        private uint _StartX = 0;
        private uint _EndX = 0;
        private uint _StartY = 0;
        private uint _EndY = 0;
        private bool _PartialErase = false;

        // Property
        public uint StartX
        {
            get { return _StartX; }
            set { _StartX = value; }
        }

        public uint EndX
        {
            get { return _EndX; }
            set { _EndX = value; }
        }

        public uint StartY
        {
            get { return _StartY; }
            set { _StartY = value; }
        }

        public uint EndY
        {
            get { return _EndY; }
            set { _EndY = value; }
        }

        public bool PartialErase
        {
            get { return _PartialErase; }
            set { _PartialErase = value; }
        }

        // Construktors
        public PrintArea()
        {
        }
    }

    /// <summary>
    /// One bitmap placed on the card. PosX and Width are in 8-pixel columns, and PosY and Height
    /// are in pixel rows, as CreatePrintDC uses them.
    /// </summary>
    public class BasicPrinterBitmap
    {
        // Variables
        private uint _PosX = 0;
        private uint _PosY = 0;
        private uint _Width = 0;
        private uint _Height = 0;
        private Bitmap _Bitmap;
        private Ditheringalgorithm _dither = Ditheringalgorithm.None;

        // Property
        public uint PosX
        {
            get { return _PosX; }
            set { _PosX = value; }
        }

        public uint PosY
        {
            get { return _PosY; }
            set { _PosY = value; }
        }

        public uint Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        public uint Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
            
        public Bitmap Bitmap
        {
            get { return _Bitmap; }
            set { _Bitmap = value; }
        }

        public Ditheringalgorithm Dither { get => _dither; set => _dither = value; }

        // Construktors
        public BasicPrinterBitmap()
        {
        }

    }

    /// <summary>
    /// Read-only printer message; every value is set once in the constructor. The Data array is
    /// kept as the same reference that was passed in.
    /// </summary>
    public class PrinterMessageEventArgs : EventArgs
    {
        #region Typedefs

        public enum PrinterMessageType
        {
            msgNotDefined = 0,
            msgInfo = 1,
            msgCXone = 2,
            msgSMART = 3,
            msgData = 4,
        }

        #endregion

        #region Variables

        private PrinterMessageType _MessageType;
        private string _Message;
        private byte[] _Data;
        /// <summary>
        /// Count of received bytes, passed alongside Data; HandleReceivedData supplies
        /// BytesReceived.
        /// </summary>
        private int _DataCount;
        /// <summary>
        /// HandleReceivedData sets this to 1 after a timeout and to 0 otherwise.
        /// </summary>
        private int _ErrorNumber;

        #endregion

        #region Properties

        public PrinterMessageType MessageType
        {
            get { return _MessageType; }
        }

        public string Message
        {
            get { return _Message; }
        }

        public byte[] Data
        {
            get { return _Data; }
        }

        public int DataCount
        {
            get { return _DataCount; }
        }

        public int ErrorNumber
        {
            get { return _ErrorNumber; }
        }

        #endregion

        #region Constructors

        public PrinterMessageEventArgs(PrinterMessageType tMessageType, string tMessag, byte[] tData, int tDataCount, int tErrorNumber)
        {
            _MessageType = tMessageType;
            _Message = tMessag;
            _Data = tData;
            _DataCount = tDataCount;
            _ErrorNumber = tErrorNumber;
        }
        #endregion

    }
}
