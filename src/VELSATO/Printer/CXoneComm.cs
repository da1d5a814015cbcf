/*
 * Builds one command string for a card printer on a serial port and sends it in a single call.
 * PrintCard appends, in order, the erase and print-area commands from SetPrintArea, the queued
 * text entries from PrintText, and the raster lines that CreatePrintDC renders from the base class
 * bitmap list, ending with an ASCII form feed. Text entries accumulate in _ListPrinterText through
 * AddText until InitPrintData empties them. Bitmaps are drawn into the shared _PrintDC canvas,
 * which is cleared to white on every render. Received data comes back as a message event whose
 * error number marks a timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using VELSATO;
using VELSATO.Interface;
using VELSATO.Imaging;

namespace VELSATO.Printer
{
	/// <summary>
    /// Diese Klasse CXoneComm.cs wird von der BasicPrinter.cs hergeleitet. 
    /// 
    /// In dieser Datei wird der serielle Kommunikationsablauf gesteuert und die Kommunikationsstruktur bzgl. Text, etc. abgelegt bzw. aufgebaut
    /// </summary>
	public class CXoneComm : BasicPrinter
	{
		/// <summary>
		/// Print head width in dots; it sets the canvas width, so it is also the limit
		/// CreatePrintDC clamps the cropped raster width to.
		/// </summary>
		private const Int32 PH_DOTS = 672;
		private const Int32 PH_VISIBLE_DOTS = 576;
		private const Int32 PH_PRE_DUMMY_DOTS = 0;
		private const Int32 PH_POST_DUMMY_DOTS = 0;

		private const Int32 CARD_WIDTH = PH_DOTS;
		/// <summary>
		/// Canvas height in dots; SetPrintArea also uses it as the upper limit for the start row.
		/// </summary>
		private const Int32 CARD_HEIGHT = 990;

        private const Int32 PRINTSTART = 0x0000;
        /// <summary>
        /// Highest row number, used as the starting value for minimum searches and as the upper
        /// limit for the end row.
        /// </summary>
        private const Int32 PRINTEND = 999;

        /// <summary>
        /// Beschreibt wo wann was gedruckt wird.
        /// </summary>
		protected List<EasyPrinterText> _ListPrinterText;
        

		/// <summary>
		/// Allocates a 672 x 990 24-bit canvas once per instance; CreatePrintDC reuses it for every
		/// card.
		/// </summary>
		public CXoneComm()
		{
			_ListPrinterText = new List<EasyPrinterText>();
            _PrintDC = new Bitmap(PH_DOTS, CARD_HEIGHT, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		}
		
		~CXoneComm()
		{
			_ListPrinterText.Clear();
			_ListPrinterText = null;
            _PrintDC.Dispose();
		}

   		#region Printer functions
        #region Control functions

        /// <summary>
        /// Returns success without touching the port; PrintCard checks _comPort itself and reports
        /// -1 when it is missing or closed.
        /// </summary>
        public override int Open()
        {
                return 0;
        }

        public override int Close()
        {
            return 0;
         }
        #endregion Control functions

		/// <summary>
		/// Empties the text queue before delegating to the base class, so text from an earlier card
		/// is not printed again.
		/// </summary>
		public override int InitPrintData()
		{
			for(int i = 0; i < _ListPrinterText.Count; ++i)
				_ListPrinterText[i] = null;

			_ListPrinterText.Clear();

            base.InitPrintData();

			return 0;
		}

		
        /// <summary>
        /// Convenience overload that uses the small font and left alignment.
        /// </summary>
        public override int AddText(String strText, UInt32 iPosX, UInt32 iPosY, Boolean bLandscape, Boolean bRotate180Degrees)
        {
            return AddText(strText, iPosX, iPosY, bLandscape, bRotate180Degrees, PrinterFonts.Small, false);
        }
		
        /// <summary>
        /// Only queues the entry; nothing is sent until PrintCard. Always returns 0.
        /// </summary>
        public override int AddText(String strText, UInt32 iPosX, UInt32 iPosY, Boolean bLandscape, Boolean bRotate180Degrees, PrinterFonts FontSize, Boolean RightAligned)
        {
            EasyPrinterText printerText = new EasyPrinterText();
        	printerText.Text = strText;
        	printerText.PosX = iPosX;
        	printerText.PosY = iPosY;
        	printerText.Landscape = bLandscape;
        	printerText.Rotate180Degrees = bRotate180Degrees;
        	printerText.FontSize = FontSize;
        	printerText.RightAligned = RightAligned;
        	
        	_ListPrinterText.Add(printerText);

			return 0;
        }
		

        /// <summary>
        /// Returns -1 without building anything when the port is absent or closed, otherwise 0; the
        /// outcome of DataToSend is not examined.
        /// </summary>
        public override int PrintCard()
		{
			int rReturn = 0;

			if(_comPort != null && _comPort.IsOpen)
			{
				String strPrint = "";
                // Order matters: area and erase commands first, then text, then raster lines, then
                // the form feed that ends the job string.
                strPrint = SetPrintArea(strPrint);
				strPrint = PrintText(strPrint);
                
                strPrint = CreatePrintDC(strPrint);
                strPrint += (char)12;
                DataToSend(strPrint, strPrint.Length, 0, 0, -1);
			}
			else
                rReturn = -1;

			return rReturn;
		}
        
        
        #region CreatePrintDC implemenetation

        /// <summary>
        /// Renders all queued bitmaps into the canvas and appends them as one band of raster lines
        /// covering only the used rows and width; with no bitmaps the command comes back unchanged.
        /// </summary>
        public override String CreatePrintDC(String strCommand)
        {
          if (_ListBitmap.Count == 0)
              return strCommand;

          // minY starts at 999 and maxY at 100, so the band always reaches at least row 100; a
          // single bitmap at PosY 10 with Height 20 yields rows 10 to 100.
          UInt32 minY = PRINTEND;
          UInt32 maxY = 100;
          UInt32 maxX = 0;

          Graphics gfx_PrintDC = Graphics.FromImage(_PrintDC);
          // SourceCopy overwrites pixels instead of blending, so where bitmaps overlap the later
          // one replaces the earlier one.
          gfx_PrintDC.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
          gfx_PrintDC.FillRectangle(Brushes.White, 0, 0, _PrintDC.Width, _PrintDC.Height);
          
          for (int iBitmapCount = 0; iBitmapCount < _ListBitmap.Count; iBitmapCount++ )
          {
              BasicPrinterBitmap printerBitmap = _ListBitmap[iBitmapCount];
              
              if (printerBitmap.PosY < minY)
                  minY = printerBitmap.PosY;
              
              if (printerBitmap.PosY + printerBitmap.Height > maxY)
                  maxY = printerBitmap.PosY + printerBitmap.Height;

              // PosX and Width count in 8-dot units, hence the factor 8; PosX 2 and Width 10 give
              // a right edge of 96 dots.
              if ((printerBitmap.PosX*8) + (printerBitmap.Width*8) > maxX)
                  maxX = (printerBitmap.PosX*8) + (printerBitmap.Width*8);

			  Bitmap bitmap = ImageSizer.ResizeImageBySize(printerBitmap.Bitmap, (int)printerBitmap.Height, (int)printerBitmap.Width * 8);
              Dither ditherCurrentFile = new Dither();

              Bitmap bitmapDither;
              // With Ditheringalgorithm.None the resized image is cloned instead, so both paths
              // yield a separate bitmap that is disposed after drawing while the resized one is
              // disposed at once.
              if (printerBitmap.Dither != Ditheringalgorithm.None)
                  bitmapDither = ditherCurrentFile.Dithering(bitmap, printerBitmap.Dither);
              else
                  bitmapDither = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat);

              ditherCurrentFile = null;
              bitmap.Dispose();

              // Draws at PosX*8 dots across and PosY rows down, matching the bounds gathered
              // above.
              gfx_PrintDC.DrawImage(bitmapDither, (float)printerBitmap.PosX * 8, (float)printerBitmap.PosY);
              bitmapDither.Dispose();
          }
          gfx_PrintDC.Dispose();

          //Start printing
        #region start printing command
          strCommand += (char)(0x1B) + "y" + minY.ToString("D3");
          // Keeps the band inside the canvas width; any value above 671 becomes 672.
          if (maxX > _PrintDC.Width - 1) maxX = (UInt32)_PrintDC.Width;
          
          // Band height, capped so the crop stays inside the canvas; minY 150 and maxY 350 give
          // 200 rows.
          UInt32 Rangebreite = (maxY - minY);
          if (Rangebreite > _PrintDC.Height - minY - 1)
                Rangebreite = (UInt32)_PrintDC.Height - minY - 1;

          // Crops the band from column 0 and converts it to one bit per pixel for the row encoder
          // below.
          Bitmap bitmap2 = _PrintDC.Clone(new Rectangle(0, (int)minY, (int)maxX, (int)Rangebreite), System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

        #endregion start printing command


        #region CreateBitmapForPrinting
          //Create raw bitmap data Array for printing
          Byte[] byteArray = null;

          Int32 widthPrint = 0;
          Int32 heightPrint = 0;
          Int32 planesPrint = 0;
          // Fills byteArray with the 1-bit rows and reports the band width and height in pixels.
          BitmapReader.ReadBmp2ByteArray(bitmap2, ref byteArray, ref widthPrint, ref heightPrint, ref planesPrint);

          UInt32 k = 0;
          String strImageCommand = "";
          // Emits one ESC G line per pixel row, a count character equal to widthPrint/8 followed
          // by that many bytes, then ESC J with 1; a width not divisible by 8 loses its last
          // partial byte.
          for (Int32 y = 0; y < heightPrint; y++)
          {
              strImageCommand = ((char)(0x1B)) + "G" + ((char)(widthPrint / 8));

              for (Int32 x = 0; x < widthPrint / 8; x++)
              {
                  // Each byte is sent as its bitwise complement, swapping set and clear bits
                  // relative to the bitmap data.
                  strImageCommand += (char)~byteArray[k++];
              }

              strCommand += strImageCommand;
              strCommand += (char)(0x1B) + "J" + (char)(1);

              // Skips padding so k starts the next row on a four-byte boundary; 72 pixels give 9
              // data bytes and k moves from 9 to 12.
              while ((k % 4) != 0)
                  k++;
          }
        #endregion CreateBitmapForPrinting

          bitmap2.Dispose();
          bitmap2 = null;

          return strCommand;
        }

        #endregion CreatePrintDC implemenetation
        

		
		/// <summary>
		/// Merges all print areas into one bounding rectangle: smallest starts, largest ends, and
		/// partial erase if any area asks for it.
		/// </summary>
		private String SetPrintArea(String strCommand)
		{
            // startX begins at 72 and endX at 0, so the merged start column never exceeds 72.
            Int32 startX = 0x48;
            Int32 endX = 0x00;
            Int32 startY = PRINTEND;
            Int32 endY = 0x00;

            bool bErasePartial = false;
            for (int i = 0; i < _ListPrintArea.Count; i++)
            {
                PrintArea printArea = _ListPrintArea[i];

                if (printArea.StartX < startX)
                    startX = (Int32)printArea.StartX;

                if (printArea.StartY < startY)
                    startY = (Int32)printArea.StartY;

                if (printArea.EndX > endX)
                    endX = (Int32)printArea.EndX;

                if (printArea.EndY > endY)
                    endY = (Int32)printArea.EndY;

                bErasePartial |= printArea.PartialErase;
            }

            // Start row is clamped to 100..990 and end row to 100..999; StartY 50 becomes 100.
            startY = startY > CARD_HEIGHT ? CARD_HEIGHT : startY < 100 ? 100 : startY;
            endY = endY > PRINTEND ? PRINTEND : endY < 100 ? 100 : endY;

            // With no areas the full range is used: columns 0 to 72, rows 100 to 999.
            if (_ListPrintArea.Count == 0)
            {
                startY = 100;
                endY = PRINTEND;
                startX = 0;
                endX = 0x48;
            }

            //Print Area
        #region Print Area
            //Clear the whole page
            if (bErasePartial)
            {
                // Partial erase always covers rows 100 to 999 and then sets the merged rectangle;
                // X 5..40 and Y 50..300 give the parameter 20510040300.
                strCommand += ((char)0x1B) + "d100999";

                //Set Print Area
                strCommand += ((char)0x1B) + "$a2" + startX.ToString("D2") + startY.ToString("D3") + endX.ToString("D2") + endY.ToString("D3");
            }
            else
            {
                // Without partial erase, d and e cover only the merged rows, and $a gets eleven
                // zeros, the same length as the 2-plus-coordinates form above.
                strCommand += ((char)0x1B) + "d" + startY.ToString("D3") + endY.ToString("D3");

                //Clear the specified area
                strCommand += ((char)0x1B) + "$a" + "00000000000";

                //Make the printed Text to erasable Text
                strCommand += ((char)0x1B) + "e" + startY.ToString("D3") + endY.ToString("D3");
            }
        #endregion Print Area

            return strCommand;
		}
		

		/// <summary>
		/// Appends each queued entry as rotation and orientation commands, a font selection, a
		/// position and the raw text; both settings are sent on or off for every entry, so one
		/// entry's settings never carry into the next.
		/// </summary>
		private String PrintText(String strCommand)
        {
			for(int i = 0; i < _ListPrinterText.Count; i++)
			{
				EasyPrinterText printerText = _ListPrinterText[i];
				
                if (printerText.Rotate180Degrees)
                {
                    //"PrintRotate180"
                    strCommand += ((char)0x1B) + "T";
                }
                else
                {
                    //"Cancel Rotate180"
                    strCommand += ((char)0x1B) + "U";
                }
                
                if (printerText.Landscape)
                {
                    //"PrintRightAngle"
                    strCommand += ((char)0x1B) + "N";
                }
                else
                {
                    //"Cancel RightAngle"
                    strCommand += ((char)0x1B) + "O";
                }
				PrinterFonts myFont = printerText.FontSize;
                // Small, Medium and Large select C, D or E; the b digit is 1 for double width and
                // the w digit is 1 for double height. Any other value appends no font command.
                switch (myFont)
                {
				    case PrinterFonts.Small: 
							strCommand += ((char)0x1B) + "C" + ((char)0x1B) + "b0" + ((char)0x1B) + "w0";
					break;
					
					case PrinterFonts.SmallDoubleHeight:
							strCommand += ((char)0x1B) + "C" + ((char)0x1B) + "b0" + ((char)0x1B) + "w1";
                    break;
                    
                    case PrinterFonts.SmallDoubleWidth:
                            strCommand += ((char)0x1B) + "C" + ((char)0x1B) + "b1" + ((char)0x1B) + "w0";
                    break;
                    
                    case PrinterFonts.SmallDoubleAll:
                            strCommand += ((char)0x1B) + "C" + ((char)0x1B) + "b1" + ((char)0x1B) + "w1";
                    break;
                        
                    
                    /*---------------------------------*/
                    
                    case PrinterFonts.Medium:
                            strCommand += ((char)0x1B) + "D" + ((char)0x1B) + "b0" + ((char)0x1B) + "w0";
                    break;
                    
                    case PrinterFonts.MediumDoubleHeight:
                            strCommand += ((char)0x1B) + "D" + ((char)0x1B) + "b0" + ((char)0x1B) + "w1";
                    break;

                    case PrinterFonts.MediumDoubleWidth:
                            strCommand += ((char)0x1B) + "D" + ((char)0x1B) + "b1" + ((char)0x1B) + "w0";
                    break;

                    case PrinterFonts.MediumDoubleAll:
                            strCommand += ((char)0x1B) + "D" + ((char)0x1B) + "b1" + ((char)0x1B) + "w1";
                    break;
                    
                    /*---------------------------------*/
                    
                    case PrinterFonts.Large:
                            strCommand += ((char)0x1B) + "E" + ((char)0x1B) + "b0" + ((char)0x1B) + "w0";
                    break;

                    case PrinterFonts.LargeDoubleHeight:
                            strCommand += ((char)0x1B) + "E" + ((char)0x1B) + "b0" + ((char)0x1B) + "w1";
                    break;
                    
                    case PrinterFonts.LargeDoubleWidth:
                            strCommand += ((char)0x1B) + "E" + ((char)0x1B) + "b1" + ((char)0x1B) + "w0";
                    break;
                    
                    case PrinterFonts.LargeDoubleAll:
                            strCommand += ((char)0x1B) + "E" + ((char)0x1B) + "b1" + ((char)0x1B) + "w1";
                    break;
                }
                
                //Text position XY
				strCommand += ((char)0x1B) + "x" + printerText.PosX.ToString("D2");
				// PosX is padded to two digits above and PosY to three here; these are minimum
				// widths, so a PosX of 100 or a PosY of 1000 adds a digit.
				strCommand += ((char)0x1B) + "y" + printerText.PosY.ToString("D3");
				
				//Text
				strCommand += printerText.Text;
			}
				
			return strCommand;
		}


        /// <summary>
        /// Analyzes received data.
        /// This routine is paralell thread. Do not perform any thread sensitive operations
        /// without securing the code with locks, mutex'es, events... (like UI acesses or saving to
        /// a shared file ...)
        /// </summary>
        /// <param name="e"></param>
		protected override void HandleReceivedData(VELSATO.Interface.DataReceivedEventArgs e)
		{
            // ErrorNumber is 1 on a receive timeout and 0 otherwise;
            // BasicPrinterState.HandlePrinterMessage calls ErrorHandler for any nonzero value.
            Int32 err = 0;
            if (e.TimeoutOccured)
                err = 1;

            this.DoSyncAnswer(e);

            DoMessageEvent(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.msgCXone, "(" + StringUtils.ConvertDataToString(e.Data, e.BytesReceived, false) + ") :: " + StringUtils.ConvertDataToHexString(e.Data, e.BytesReceived), e.Data, e.BytesReceived, err));
		}
		#endregion Printer functions

	}
}
