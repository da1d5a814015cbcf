/*
 * Renders card layouts described in XML into GDI+ bitmaps. SetData stores a schema path and the
 * card XML. PreView rebuilds that XML from a template derived from the schema, then creates a
 * white bitmap of _Width by _Height pixels and calls XmlToGraphic, which draws the background,
 * validates the XML and draws each root child whose "type" attribute is Text, Barcode, Image,
 * FixImage or ColorBox and that belongs to the requested page. PreViewAllPages renders page after
 * page while XmlToGraphic reports later pages, then tiles the pages into the preview. Most
 * per-element errors are caught and that element is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Schema;
using VELSATO.XML;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Fennovia.EXIF;
using VELSATO.Macro;
using DataMatrix.net;
using System.Data;
using System.Net;
using VELSATO.Imaging;
using VELSATO.XML.Parser;
using QRCoder;

namespace VELSATO.Printer
{
	public class CardCreator
	{
		/// <summary>
		/// Graphics over _PreViewImage; it is created at the start of each preview call and
		/// disposed and set to null at its end, so it is null between calls.
		/// </summary>
		private Graphics _gPreView;
		/// <summary>
		/// Result of the last preview; each preview disposes the previous bitmap before replacing
		/// it.
		/// </summary>
		private Bitmap _PreViewImage;
		public Bitmap PreViewImage
		{
			get { return _PreViewImage; }
			set { _PreViewImage = value; }
		}
		/// <summary>
		/// Pixel size of the preview bitmap and of each page bitmap; the background image is
		/// stretched to this size.
		/// </summary>
		private int _Width;
		private int _Height;
	    /// <summary>
	    /// Optional image drawn first at 0,0, stretched to _Width by _Height, under all elements.
	    /// </summary>
	    private Bitmap _BackgroundImage;
		/// <summary>
		/// Path or URI of the XSD: XmlSchemaSet.Add loads it and CreateXmlTemplate reads it as a
		/// file. While it is empty, both preview methods draw nothing.
		/// </summary>
		private string _Schema = "";
		/// <summary>
		/// Card XML. RefactorXml rewrites it, and the validation handler removes failing elements
		/// from it as text.
		/// </summary>
		private string _PageData = "";
	    /// <summary>
	    /// Dots per inch. It sets the preview bitmap resolution, serves as the pixels-per-inch
	    /// factor for coordinates in the preview methods, and converts corner radii from
	    /// millimetres.
	    /// </summary>
	    private int _Resolution;
	    /// <summary>
	    /// Set to false by ValidationEventHandler; XmlToGraphic resets it before each validation
	    /// pass.
	    /// </summary>
	    private bool _Valid = true;

	    /// <summary>
	    /// Optional; assign it before a preview call for it to appear under the elements.
	    /// </summary>
	    public Bitmap BackgroundImage
	    {
	        get { return _BackgroundImage; }
	        set { _BackgroundImage = value; }
	    }

	    /// <summary>
	    /// Changing it affects later previews only; it does not change _Width or _Height.
	    /// </summary>
	    public int Resolution
	    {
	        get { return _Resolution; }
	        set { _Resolution = value; }
	    }

	    /// <summary>
	    /// Defaults: a 1016 by 638 pixel canvas at 300 dpi.
	    /// </summary>
	    public CardCreator()
		{
			_Width = 1016; _Height = 638;_Resolution = 300;
		    
		}

        /// <summary>
        /// Width and Height are in pixels; OutputResolution is in dpi and feeds the coordinate
        /// scaling in the preview methods.
        /// </summary>
        public CardCreator(int Width, int Height, int OutputResolution)
        {
            _Width = Width; _Height = Height; _Resolution = OutputResolution;

        }

        /// <summary>
        /// Called by XDocument.Validate for each schema error. It casts the sender to XElement and
        /// removes every identical text occurrence of that element's serialization from _PageData,
        /// so the next reparse in XmlToGraphic no longer contains it.
        /// </summary>
        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            _Valid = false;
            _PageData = _PageData.Replace(((XElement) sender).ToString(), "");
        }

	    /// <summary>
	    /// Draws every element of ActPage onto gPage. iPixelsX and iPixelsY are pixels per inch
	    /// used to turn millimetre coordinates into pixels. It returns true if any Text, Barcode,
	    /// Image, FixImage or ColorBox element reaches its page check and names a page greater than
	    /// ActPage; PreViewAllPages uses that to decide whether to render another page. bPreView
	    /// controls whether previewonly elements are drawn.
	    /// </summary>
	    public bool XmlToGraphic(Graphics gPage, int ActPage, int iPixelsX, int iPixelsY, bool bPreView, bool AntiAliasFont)
		{
			bool pageEntries = false;
			int Page = 1;
		    try
		    {
		        // A failure while drawing the background is ignored, so elements are still drawn.
		        if (_BackgroundImage != null)
		        {
		            gPage.DrawImage(_BackgroundImage, 0, 0, _Width, _Height);
		        }
		    }
		    catch
		    {
		    }
		    
            // The schema is added with an empty target namespace from the _Schema path.
            XmlSchemaSet schema = new XmlSchemaSet();
            schema.Add("", _Schema);
            // This parse is outside any try here, so malformed XML throws to the caller; both
            // preview methods catch it.
            XDocument book = XDocument.Parse(_PageData);
            try
            {
                // Each pass validates the tree. On an error the handler strips the offending
                // element text from _PageData, and the tree is reparsed and validated again, for
                // at most 999 reparses. A pass with no errors ends the loop. Exceptions from
                // validation end it silently, and the last parsed tree is drawn.
                int attempts = 0;
                do
                {
                    _Valid = true;
                    book.Validate(schema, ValidationEventHandler, true);
                    if (!_Valid)
                    {
                        book = XDocument.Parse(_PageData);
                        attempts++;
                    }
                } while (!_Valid && attempts < 999);
            }
            catch(Exception)
            {
            }
            schema = null;

		    string strColor;
		    XMLDecoder myDecoder = new XMLDecoder();
            // The data list is built from the validated root, with "value" as the decoder
            // argument, and every DecodeFieldValue call passes it to the macro processor.
            List<BasicTypeEntry> DataList = myDecoder.XMLStringData2EntryList(book.Root.ToString(), "value");

		    // get conversion factor
            double fact1 = 1;
		    double fact2 = 1;
		    // Coordinates are millimetres, or tenths of a millimetre when the root is card_fine.
		    // At 300 dpi the factor is 300 / 25.4 = 11.81 pixels per mm, so left="10" gives 118
		    // pixels, while in card_fine left="100" gives the same 118.
		    if (book.Root.Name == "card_fine")
		    {
		        fact1 = (((double) iPixelsX / 25.4) / (double) 10);
		        fact2 = (((double) iPixelsY / 25.4) / (double) 10);
		    }
            else
            {
                fact1 = (((double)iPixelsX / 25.4) * (double)1);
                fact2 = (((double)iPixelsY / 25.4) * (double)1);
            }
    
		    // The whole body of each element is in a try, so a missing required attribute or a
		    // conversion error skips only that element.
		    foreach (XElement type in book.Root.Elements())
			{
				try
				{
					try
					{
						// A missing type attribute yields "", which matches no case, so the
						// element is ignored.
						if (type.Attribute("type") != null)
						{
							strColor = type.Attribute("type").Value;
						}
						else strColor = "";
					}
					catch
					{
						strColor = "";
					}
					switch (strColor)
					{
						// An absent or non-numeric page attribute means page 1. Any page above
						// ActPage sets the return flag even though the element is not drawn now.
						case "Text":
							try
							{
								Page = Convert.ToInt32(type.Attribute("page").Value);
								if (Page > ActPage)
								{
									pageEntries = true;
								}
							}
							catch
							{
								Page = 1;
							}
							if (Page != ActPage) break;
							// The value attribute is required. It is expanded by the macro
							// processor and then has special characters decoded.
							var strValue = DecodeFieldValue(type, DataList);
							strValue = XmlUtils.HtmlDecodeSpecialChars(strValue);
							// Each edge is scaled and rounded separately, and width and height
							// come from right minus left and bottom minus top, so a right edge
							// left of the left edge gives a negative width.
							var iLeft = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("left").Value));
							var iTop = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("top").Value));
							var iRight = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("right").Value));
							var iBottom = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("bottom").Value));
							// All these attributes are required; any missing one throws and the
							// text element is skipped. Colour must be "R,G,B" and the flags must
							// parse as booleans.
							var iAngle = Convert.ToInt32(type.Attribute("angle").Value);
							var iWidth = (iRight - iLeft);
							var iHeight = (iBottom - iTop);
							var strFont = type.Attribute("font").Value;
							var iFontSize = (int)Convert.ToInt32(type.Attribute("fontsize").Value);
							var cColor = ConvertColor(type.Attribute("color").Value);
							var bfBold = Convert.ToBoolean(type.Attribute("bold").Value);
							var bfItalic = Convert.ToBoolean(type.Attribute("italic").Value);
							var bfUnderline = Convert.ToBoolean(type.Attribute("underline").Value);
							var bfStrikeout = Convert.ToBoolean(type.Attribute("strikeout").Value);
							var iVAlignment = Convert.ToInt32(type.Attribute("v-alignment").Value);
							var iHAlignment = Convert.ToInt32(type.Attribute("h-alignment").Value);
							Bitmap cImage;
							// The text is first rendered into its own bitmap at the page's
							// resolution. The DpiY, DpiX order matches CreateTextBlock's
							// signature. The bitmap is then drawn scaled into the element's box.
							CreateTextBlock(gPage.DpiY, gPage.DpiX, AntiAliasFont, strValue, iAngle, iWidth, iHeight, strFont, iFontSize, cColor, bfBold, bfItalic, bfUnderline, bfStrikeout, iVAlignment, iHAlignment, out cImage);
							gPage.DrawImage(cImage, iLeft, iTop, iWidth, iHeight);
							// The temporary text bitmap is disposed as soon as it has been drawn.
							cImage.Dispose();
							break;
						case "Barcode":
							try
							{
								Page = Convert.ToInt32(type.Attribute("page").Value);
								if (Page > ActPage)
								{
									pageEntries = true;
								}
							}
							catch
							{
								Page = 1;
							}
							if (Page != ActPage) break;

						    // bctype 1 selects a QR code; any other value, or a missing or invalid
						    // attribute, selects DataMatrix.
						    int type1;
						    try
						    {
						        type1 = Convert.ToInt32(type.Attribute("bctype").Value);
						    }
						    catch
						    {
						        type1 = 0;
						    }
						    var strValue1 = DecodeFieldValue(type, DataList);
						    strValue1 = XmlUtils.HtmlDecodeSpecialChars(strValue1);
                            var iLeft1 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("left").Value));
                            var iTop1 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("top").Value));
                            var iRight1 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("right").Value));
                            var iBottom1 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("bottom").Value));
                            var iAngle1 = Convert.ToInt32(type.Attribute("angle").Value);
                            var iWidth1 = (iRight1 - iLeft1);
						    var iHeight1 = (iBottom1 - iTop1);
							
							try
						    {
                                if(type1 == 1)
                                {
                                    var qrCodeGenerator = new QRCodeGenerator();
                                    // Error correction level L, with the UTF-8 forcing flag off;
                                    // GetGraphic(20) renders 20 pixels per module before resizing.
                                    var qrCodeData = qrCodeGenerator.CreateQrCode(strValue1, QRCodeGenerator.ECCLevel.L,false);
                                    var qrCode = new QRCoder.QRCode(qrCodeData);
                                    Image imgBarCode = qrCode.GetGraphic(20);
                                    // Each branch resizes with iHeight1 passed before iWidth1 and
                                    // then rotates by the element's angle. Angles other than 90,
                                    // 180 and 270 are not rotated.
                                    switch (iAngle1)
						            {
						                case 90:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate90FlipNone);
						                    break;
						                case 270:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate270FlipNone);
						                    break;
						                case 180:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate180FlipNone);
						                    break;
						                default:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
						                    break;
						            }
                                    // DrawImage is given an explicit destination size, so the
                                    // barcode is stretched to exactly the element's box whatever
                                    // size the resize returned.
                                    gPage.DrawImage(imgBarCode, iLeft1, iTop1, iWidth1, iHeight1);
                                    imgBarCode.Dispose();
                                }
                                else
                                {
                                    var encoder = new DmtxImageEncoder();
						            // Every bctype other than 1 is encoded as DataMatrix and then
						            // sized and rotated the same way as the QR code.
						            Image imgBarCode =  encoder.EncodeImage(strValue1, 5, 1);
						                    
    						        switch (iAngle1)
						            {
						                case 90:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate90FlipNone);
						                    break;
						                case 270:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate270FlipNone);
						                    break;
						                case 180:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
                                            imgBarCode.RotateFlip(RotateFlipType.Rotate180FlipNone);
						                    break;
						                default:
                                            imgBarCode = ImageSizer.ResizeImageBySize((Bitmap)imgBarCode, iHeight1, iWidth1);
						                    break;
						            }
    						         
						            gPage.DrawImage(imgBarCode, iLeft1, iTop1, iWidth1, iHeight1);
						            imgBarCode.Dispose();
                                }
						    }
						    catch
						    {
						    }
						    break;
						// For Image elements the expanded value must be Base64 image data; it is
						// decoded in memory.
						case "Image":
							try
							{
								Page = Convert.ToInt32(type.Attribute("page").Value);
								if (Page > ActPage)
								{
									pageEntries = true;
								}
							}
							catch
							{
								Page = 1;
							}
							if (Page != ActPage) break;
						    var strValue2 = DecodeFieldValue(type, DataList);
						    strValue2 = XmlUtils.HtmlDecodeSpecialChars(strValue2);
                            var iLeft2 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("left").Value));
							var iTop2 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("top").Value));
							var iRight2 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("right").Value));
							var iBottom2 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("bottom").Value));
							var iAngle2 = Convert.ToInt32(type.Attribute("angle").Value);
							var iWidth2 = (iRight2 - iLeft2);
							var iHeight2 = (iBottom2 - iTop2);
						    // A resize attribute of 0 selects ResizeImageBySize. Any other value,
						    // or a missing attribute, selects ZoomImageBySize.
						    var iResizeType = 1;
						  
						    try
						    {
                                iResizeType = Convert.ToInt32(type.Attribute("resize").Value);
						    }
						    catch
						    {
						        iResizeType = 1;
						    }
					        // The radius is in millimetres and is converted with _Resolution, not
					        // with the iPixels arguments. Radius 3 at 300 dpi gives 3 * 300 / 25.4
					        // = 35.4, truncated to 35 pixels. Zero or missing means square
					        // corners.
					        var iRadius = 0;
						    
						    try
						    {
						        iRadius = Convert.ToInt32(type.Attribute("radius").Value);
						    }
						    catch
						    {
						        iRadius = 0;
						    }
  
						    try
						    {
						        var imgPhoto = Base64ToImage(strValue2);

						        var iBright = 0;
						        var iContrast = 1;
						        var iAdjR = 0;
						        var iAdjG = 0;
						        var iAdjB = 0;

						        try
						        {
                                    // Each adjustment is stored as an offset from 10 and later
                                    // divided by 10. brigthness="5" gives 15, then 1.5. A missing
                                    // or invalid attribute gives 10, which is the neutral 1.0, so
                                    // the initial values above are always overwritten.
                                    iBright = Convert.ToInt32(type.Attribute("brigthness").Value) + 10;
						        }
						        catch
						        {
						            iBright = 10;
						        }

                                try
                                {
                                    iContrast = Convert.ToInt32(type.Attribute("contrast").Value) + 10;
                                }
                                catch
                                {
                                    iContrast = 10;
                                }

                                try
                                {
                                    iAdjR = Convert.ToInt32(type.Attribute("adjustR").Value) + 10;
                                }
                                catch
                                {
                                    iAdjR = 10;
                                }
                                try
                                {
                                    iAdjG = Convert.ToInt32(type.Attribute("adjustG").Value) + 10;
                                }
                                catch
                                {
                                    iAdjG = 10;
                                }

                                try
                                {
                                    iAdjB = Convert.ToInt32(type.Attribute("adjustB").Value) + 10;
                                }
                                catch
                                {
                                    iAdjB = 10;
                                }

                                var fBright = iBright/10f;
                                var fContrast = iContrast / 10f;

                                var fAdjR = iAdjR / 10f;
                                var fAdjG = iAdjG / 10f;
						        var fAdjB = iAdjB / 10f;

                                var src = (Bitmap)imgPhoto;
                                // EXIF orientation is applied to the decoded photo before the
                                // colour adjustments and the sizing, so angle and box refer to the
                                // upright image.
                                ApplyExifData(ref src);
                                // Brightness and contrast are applied first, then the per-channel
                                // factors; each step produces a new bitmap.
                                var tgt = AdjustColor(AdjustBrightnessContrast(src, fBright, fContrast), fAdjR, fAdjG, fAdjB);
                                imgPhoto = tgt;

						        // After zoom or resize and rotation, the photo is drawn at its own
						        // resulting size, not forced into the element's box.
						        switch (iAngle2)
						        {
						            case 90:
						                if (iResizeType != 0)
						                    imgPhoto = ImageSizer.ZoomImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                else
						                    imgPhoto = ImageSizer.ResizeImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                
						                imgPhoto.RotateFlip(RotateFlipType.Rotate90FlipNone);
						                break;
						            case 270:
						                if (iResizeType != 0)
						                    imgPhoto = ImageSizer.ZoomImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                else
						                    imgPhoto = ImageSizer.ResizeImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                
						                imgPhoto.RotateFlip(RotateFlipType.Rotate270FlipNone);
						                break;
						            case 180:
						                if (iResizeType != 0)
						                    imgPhoto = ImageSizer.ZoomImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                else
						                    imgPhoto = ImageSizer.ResizeImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                
						                imgPhoto.RotateFlip(RotateFlipType.Rotate180FlipNone);
						                break;
						            default:
						                if (iResizeType != 0)
						                    imgPhoto = ImageSizer.ZoomImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                else
						                    imgPhoto = ImageSizer.ResizeImageBySize((Bitmap) imgPhoto, iHeight2, iWidth2);
						                break;
						        }

                                // The clip is a rounded rectangle at the photo's drawn size. It is
                                // reset right after drawing so that later elements are not
                                // clipped.
                                if (iRadius > 0)
                                {
                                    var gPath = RoundedRectangle.Create((int)iLeft2, (int)iTop2, imgPhoto.Width, imgPhoto.Height, (int)(iRadius * _Resolution / 25.4));
                                    gPage.SetClip(gPath);
                                }
								gPage.DrawImage(imgPhoto, iLeft2, iTop2,imgPhoto.Width,imgPhoto.Height);
                                if (iRadius > 0)
                                {
                                    gPage.ResetClip();
                                }
						        imgPhoto.Dispose();
                            }
                            catch (Exception )
						    {
						    }
						    break;
						// In preview every FixImage is drawn. Otherwise it is skipped when
						// previewonly is non-zero. That check comes before the page check, so a
						// skipped element never sets the return flag.
						case "FixImage":
							bool bDoIt = true;
						    int impreviewonly = 0;
						    if (bPreView)
						        bDoIt = true;
						    else
						    {
						        try
						        {
						            impreviewonly = Convert.ToInt32(type.Attribute("previewonly").Value);
						        }
						        catch
                                {
                                    impreviewonly = 0;
						        }

						        if (impreviewonly == 0)
						            bDoIt = true;
						        else
						            bDoIt = false;

						    }

						    if (!bDoIt) break;
						    try
							{
								Page = Convert.ToInt32(type.Attribute("page").Value);
								if (Page > ActPage)
								{
									pageEntries = true;
								}
							}
							catch
							{
								Page = 1;
							}
							if (Page != ActPage) break;
						    var strValue3 = DecodeFieldValue(type, DataList);
						    strValue3 = XmlUtils.HtmlDecodeSpecialChars(strValue3);
                            var iLeft3 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("left").Value));
							var iTop3 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("top").Value));
							var iRight3 = (int)Math.Round(fact1 * (double)Convert.ToDouble(type.Attribute("right").Value));
							var iBottom3 = (int)Math.Round(fact2 * (double)Convert.ToDouble(type.Attribute("bottom").Value));
							var iAngle3 = Convert.ToInt32(type.Attribute("angle").Value);
							var iWidth3 = (iRight3 - iLeft3);
							var iHeight3 = (iBottom3 - iTop3);
							var iResizeType3 = 1;
						   
                            try
						    {
						        iResizeType3 = Convert.ToInt32(type.Attribute("resize").Value);
						    }
						    catch
						    {
						        iResizeType3 = 1;
						    }
                            var iRadius3 = 0;
						    
						    try
						    {
						        iRadius3 = Convert.ToInt32(type.Attribute("radius").Value);
						    }
						    catch
						    {
						        iRadius3 = 0;
						    }
    
						    // The same offset-from-10 scheme as for Image elements, but the
						    // integers are passed on, and CreateImageBlock divides them by 10.
						    var iBright3 = 0;
						    var iContrast3 = 1;
						    var iAdjR3 = 0;
						    var iAdjG3 = 0;
						    var iAdjB3 = 0;
						    try
						    {
						        iBright3 = Convert.ToInt32(type.Attribute("brigthness").Value) + 10;
						    }
						    catch
						    {
						        iBright3 = 10;
						    }
						    try
						    {
						        iContrast3 = Convert.ToInt32(type.Attribute("contrast").Value) + 10;
						    }
						    catch
						    {
						        iContrast3 = 10;
						    }
						    try
						    {
						        iAdjR3 = Convert.ToInt32(type.Attribute("adjustR").Value) + 10;
						    }
						    catch
						    {
						        iAdjR3 = 10;
						    }
						    try
						    {
						        iAdjG3 = Convert.ToInt32(type.Attribute("adjustG").Value) + 10;
						    }
						    catch
						    {
						        iAdjG3 = 10;
						    }
						    try
						    {
						        iAdjB3 = Convert.ToInt32(type.Attribute("adjustB").Value) + 10;
						    }
						    catch
						    {
						        iAdjB3 = 10;
						    }
						    try
						    {
						        Image imgFile = null;
						        
						        // A failure in sizing or drawing skips only this element; the
						        // bitmap, if one was created, is still disposed below.
						        try
						        {
						            // CreateImageBlock catches its own load errors and returns a
						            // blank bitmap, so a missing file or failed download draws
						            // nothing visible rather than skipping.
						            imgFile = CreateImageBlock(strValue3, iAngle3, iWidth3, iHeight3, iResizeType3, iBright3,
						                                       iContrast3, iAdjR3, iAdjG3, iAdjB3);

						            if (iRadius3 > 0)
						            {
						                var gPath = RoundedRectangle.Create((int) iLeft3, (int) iTop3, imgFile.Width, imgFile.Height, (int) (iRadius3*_Resolution/25.4));
						                gPage.SetClip(gPath);
						            }
						            gPage.DrawImage(imgFile, iLeft3, iTop3, imgFile.Width, imgFile.Height);
						            if (iRadius3 > 0)
						            {
						                gPage.ResetClip();
						            }
						        }
						        catch 
						        {
						        }
						        if (imgFile != null)
						        {
						            imgFile.Dispose();
						        }
						        imgFile = null;
						    }
						    catch
						    {
						    }
						    break;
                        // Same previewonly rule as FixImage. Fill and border colours go through
                        // the macro processor via their attribute names, so they may be computed
                        // from data.
                        case "ColorBox":
						    bool bDoIt2;
                            var ciColorBox = 0;
                            
                            if (bPreView)
                                bDoIt2 = true;
                            else
                            {
                                try
                                {
                                    ciColorBox = Convert.ToInt32(type.Attribute("previewonly").Value);
                                }
                                catch
                                {
                                    ciColorBox = 0;
                                }

                                if (ciColorBox == 0)
                                    bDoIt2 = true;
                                else
                                    bDoIt2 = false;

                            }
                            if (bDoIt2)
                            {
                                try
                                {
                                    Page = Convert.ToInt32(type.Attribute("page").Value);
                                    if (Page > ActPage)
                                    {
                                        pageEntries = true;
                                    }
                                }
                                catch
                                {
                                    Page = 1;
                                }
                                if (Page == ActPage)
                                {
                                    var iLeft4 = (int) Math.Round(fact1*(double) Convert.ToDouble(type.Attribute("left").Value));
                                    var iTop4 = (int) Math.Round(fact2*(double) Convert.ToDouble(type.Attribute("top").Value));
                                    var iRight4 = (int) Math.Round(fact1*(double) Convert.ToDouble(type.Attribute("right").Value));
                                    var iBottom4 = (int) Math.Round(fact2*(double) Convert.ToDouble(type.Attribute("bottom").Value));
                                    var iWidth4 = (iRight4 - iLeft4);
                                    var iHeight4 = (iBottom4 - iTop4);
                                    // A missing or unparsable fillcolor leaves the fill
                                    // transparent.
                                    var cColorBox = Color.Transparent;

                                    try
                                    {
                                        string fillcolor = DecodeFieldValue(type, DataList, "fillcolor");
                                        cColorBox = ConvertColor(fillcolor);
                                    }
                                    catch
                                    {
                                        cColorBox = Color.Transparent;
                                    }

                                    var iBorder = 0;

                                    try
                                    {
                                        // The border width in millimetres is scaled with the
                                        // horizontal factor only.
                                        iBorder = (int) Math.Round(fact1*(double) Convert.ToDouble(type.Attribute("border").Value));
                                    }
                                    catch
                                    {
                                        iBorder = 0;
                                    }

                                    // A missing or unparsable bordercolor leaves the border
                                    // transparent, so nothing visible is stroked.
                                    var cBorderColor = Color.Transparent;
                                    try
                                    {
                                        string bordercolor = DecodeFieldValue(type, DataList, "bordercolor");
                                        cBorderColor = ConvertColor(bordercolor);

                                    }
                                    catch
                                    {
                                        cBorderColor = Color.Transparent;

                                    }
                                    try
                                    {
                                        // The fill is drawn before the border, so the border sits
                                        // on top of the filled area.
                                        SolidBrush myBrush = new SolidBrush(cColorBox);
                                        gPage.FillRectangle(myBrush, iLeft4, iTop4, iWidth4, iHeight4);
                                        myBrush.Dispose();
                                        myBrush = null;
                                        Pen myPen = new Pen(cBorderColor, iBorder);
                                        gPage.DrawRectangle(myPen, iLeft4, iTop4, iWidth4, iHeight4);
                                        myPen.Dispose();
                                        myPen = null;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

						    break;
					}
				}
				catch
				{
				    
				}
			}
		    // This reports whether a later page exists, not whether anything was drawn on this
		    // page.
		    return pageEntries;
		}

        /// <summary>
        /// Loads an image from a URL when the path contains "http" anywhere, otherwise from a file.
        /// It applies brightness and contrast, then per-channel factors, each passed as ten times
        /// the factor, so 10 is neutral. It then zooms (nearest neighbour) or resizes and rotates
        /// by iAngle. On any failure it returns an empty transparent bitmap iHeight wide and iWidth
        /// high instead of throwing.
        /// </summary>
        public static Image CreateImageBlock(string strValue, int iAngle, int iWidth, int iHeight, int iResizeType, int brigthness, int contrast,int adjdustR,int adjdustG,int adjdustB)
        {
            Image imgFile;
            try
            {
                if (strValue.Contains("http"))
                {
                    // DownloadHttpFile returns null on failure, so FromStream throws here and the
                    // catch below returns the blank bitmap.
                    imgFile = Image.FromStream(DownloadHttpFile(strValue));
                }
                else
                {
                    imgFile = Image.FromFile(strValue);
                }

                var fBright = brigthness / 10f;
                var fContrast = contrast / 10f;

                var fAdjR = adjdustR / 10f;
                var fAdjG = adjdustG / 10f;
                var fAdjB = adjdustB / 10f;

                var src = (Bitmap)imgFile;
                var tgt = AdjustColor(AdjustBrightnessContrast(src, fBright, fContrast), fAdjR, fAdjG, fAdjB);
                // The loaded source is disposed once the adjusted copy exists; only the adjusted
                // chain continues.
                src.Dispose();
                imgFile = tgt;

                switch (iAngle)
                {
                    case 90:
                        if (iResizeType != 0)
                            imgFile = ImageSizer.ZoomImageBySize((Bitmap)imgFile, iHeight, iWidth, System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
                        else
                            imgFile = ImageSizer.ResizeImageBySize((Bitmap)imgFile, iHeight, iWidth);
                        
                        imgFile.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 270:
                        if (iResizeType != 0)
                            imgFile = ImageSizer.ZoomImageBySize((Bitmap)imgFile, iHeight, iWidth, System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
                        else
                            imgFile = ImageSizer.ResizeImageBySize((Bitmap)imgFile, iHeight, iWidth);
                        
                        imgFile.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                    case 180:
                        if (iResizeType != 0)
                            imgFile = ImageSizer.ZoomImageBySize((Bitmap)imgFile, iHeight, iWidth, System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
                        else
                            imgFile = ImageSizer.ResizeImageBySize((Bitmap)imgFile, iHeight, iWidth);
                        
                        imgFile.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    default:
                        if (iResizeType != 0)
                            imgFile = ImageSizer.ZoomImageBySize((Bitmap)imgFile, iHeight, iWidth, System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
                        else
                            imgFile = ImageSizer.ResizeImageBySize((Bitmap)imgFile, iHeight, iWidth);
                        break;
                }
            }
            catch
            {
                // This fallback bitmap's constructor can still throw for zero or negative sizes;
                // the FixImage caller catches that.
                imgFile = new Bitmap(iHeight, iWidth);
            }
            return imgFile;
        }
        
        /// <summary>
        /// Produces a bitmap holding strValue laid out in an iWidth by iHeight box and rotated by
        /// iAngle. For 90 and 270 the bitmap is made iHeight wide and iWidth high, with the DPI
        /// swapped to match, and the text is laid out in that frame before the rotation turns it
        /// into iWidth by iHeight. Setting the bitmap resolution to the page DPI makes the
        /// point-sized font render at the same physical size. Any failure yields a 1 by 1
        /// transparent bitmap.
        /// </summary>
        public static void CreateTextBlock(
            float DpiY,
            float DpiX, 
            bool AntiAliasFont,
            string strValue, 
            int iAngle, 
            int iWidth, 
            int iHeight, 
            string strFont, 
            int iFontSize, 
            Color cColor, 
            bool bfBold, 
            bool bfItalic, 
            bool bfUnderline, 
            bool bfStrikeout, 
            int iVAlignment, 
            int iHAlignment, 
            out Bitmap cImage)
        {
			try
			{
				// Style flags are OR-combined, so bold and italic together give FontStyle.Bold |
				// FontStyle.Italic.
				var fntStyle = FontStyle.Regular;
				if (bfBold) fntStyle = fntStyle | FontStyle.Bold;
				if (bfItalic) fntStyle = fntStyle | FontStyle.Italic;
				if (bfUnderline) fntStyle = fntStyle | FontStyle.Underline;
				if (bfStrikeout) fntStyle = fntStyle | FontStyle.Strikeout;
				// The font size is taken in points, the Font constructor's default unit.
				var cFont = new Font(strFont, iFontSize, fntStyle);
				var cBrush = new SolidBrush(cColor);
				var cFormat = new StringFormat();
				// Alignments use 1 near, 2 center, 3 far; any other number falls back to near.
				cFormat.Alignment = ConvertAlignment(iHAlignment);
				cFormat.LineAlignment = ConvertAlignment(iVAlignment);
                // Text that does not fit is trimmed at a character boundary.
                cFormat.Trimming = StringTrimming.Character;
				cImage = null;
				switch (iAngle)
				{
					case 90:
						cImage = new Bitmap(iHeight, iWidth);
                        cImage.SetResolution(DpiY, DpiX);
						DrawTextToGraphic(strValue, cFont, cBrush, cFormat, cImage, AntiAliasFont);
						cImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
						break;
					case 270:
						cImage = new Bitmap(iHeight, iWidth);
						cImage.SetResolution(DpiY, DpiX);
						DrawTextToGraphic(strValue, cFont, cBrush, cFormat, cImage, AntiAliasFont);
						cImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
						break;
					case 180:
						cImage = new Bitmap(iWidth, iHeight);
						cImage.SetResolution(DpiX, DpiY);
						DrawTextToGraphic(strValue, cFont, cBrush, cFormat, cImage, AntiAliasFont);
						cImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
						break;
					default:
						cImage = new Bitmap(iWidth, iHeight);
						cImage.SetResolution(DpiX, DpiY);
						DrawTextToGraphic(strValue, cFont, cBrush, cFormat, cImage, AntiAliasFont);
						break;
				}
				cFormat.Dispose();
				cFont.Dispose();
				cBrush.Dispose();
			}
			catch
			{
				cImage = new Bitmap(1, 1);
			}
		}

        /// <summary>
        /// Reads the EXIF Orientation tag and rotates or flips the bitmap in place; when the tag is
        /// absent the image is left as it is.
        /// </summary>
        private void ApplyExifData(ref Bitmap image)
        {
            // apply EXIF orientation
            EXIFextractor exif = new EXIFextractor(ref image, "n");
            if (exif["Orientation"] != null)
            {
                RotateFlipType flip = OrientationToFlipType(exif["Orientation"].ToString());
                image.RotateFlip(flip);
            }
        }

        /// <summary>
        /// Maps EXIF orientation values 1 to 8 to the RotateFlip operation that makes the image
        /// upright; other numbers map to no change. A non-numeric value makes int.Parse throw,
        /// which the Image case catches by skipping the element.
        /// </summary>
        private RotateFlipType OrientationToFlipType(string orientation)
        {
            switch (int.Parse(orientation))
            {
                case 1:
                    return RotateFlipType.RotateNoneFlipNone;
                case 2:
                    return RotateFlipType.RotateNoneFlipX;
                case 3:
                    return RotateFlipType.Rotate180FlipNone;
                case 4:
                    return RotateFlipType.Rotate180FlipX;
                case 5:
                    return RotateFlipType.Rotate90FlipX;
                case 6:
                    return RotateFlipType.Rotate90FlipNone;
                case 7:
                    return RotateFlipType.Rotate270FlipX;
                case 8:
                    return RotateFlipType.Rotate270FlipNone;
                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Clears the bitmap to transparent and draws the text into its full rectangle in pixel
        /// units. Anti-aliasing is switched off with SingleBitPerPixel unless the brush is pure
        /// black (R, G and B all 0) and AntiAliasFont is true, so only black text can be smoothed.
        /// </summary>
        private static void DrawTextToGraphic(string strValue, Font cFont, SolidBrush cBrush, StringFormat cFormat, Bitmap cImage, bool AntiAliasFont)
        {
            var gText = Graphics.FromImage(cImage);
            gText.PageUnit = GraphicsUnit.Pixel;
            gText.SmoothingMode = SmoothingMode.None;
            if (!(cBrush.Color.R == 0 && cBrush.Color.G == 0 && cBrush.Color.B == 0 && AntiAliasFont))
            {
                gText.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
            }
            gText.Clear(Color.Transparent);
            var rText = new Rectangle(0, 0, cImage.Width, cImage.Height);
            gText.DrawString(strValue, cFont, cBrush, rText, cFormat);
            gText.Dispose();
        }

		/// <summary>
		/// Reads the required value attribute; if it is missing, Value throws on null and the
		/// caller skips the element. The text is run through a MacroProcessor with error messages
		/// off and the card's data list.
		/// </summary>
		private static string DecodeFieldValue(XElement cElement, List<BasicTypeEntry> DataList)
		{
			var strValue = cElement.Attribute("value").Value;
			var myMacroProcessor = new MacroProcessor {ErrorMessage = false, DataList = DataList};
			strValue = myMacroProcessor.Process(strValue);
			myMacroProcessor = null;
			return strValue;
		}

        /// <summary>
        /// Same as the overload above for an arbitrary attribute name; ColorBox uses it for
        /// fillcolor and bordercolor.
        /// </summary>
        private static string DecodeFieldValue(XElement cElement, List<BasicTypeEntry> DataList, string FieldName)
        {
            var strValue = cElement.Attribute(FieldName).Value;
            var myMacroProcessor = new MacroProcessor { ErrorMessage = false, DataList = DataList };
            strValue = myMacroProcessor.Process(strValue);
            myMacroProcessor = null;
            return strValue;
        }

        
		/// <summary>
		/// Copies the whole response into a MemoryStream and rewinds it, so the stream outlives the
		/// response and Image.FromStream reads it from the start. Any failure returns null.
		/// </summary>
		private static Stream DownloadHttpFile(string Url)
        {
            Stream objStream = null;
            try
            {
                var req = WebRequest.Create(Url);
                using (var response = req.GetResponse())
                using (var responseStream = response.GetResponseStream())
                {
                    var ms = new MemoryStream();
                    responseStream.CopyTo(ms);
                    ms.Position = 0;
                    objStream = ms;
                }
            }
            catch (Exception)
            {
                objStream = null;
            }

            return objStream;
        }

		/// <summary>
		/// Returns the text before the first delimiter and removes that text plus the delimiter
		/// from strValue. "10,20,30" returns "10" and leaves "20,30". Without a delimiter it
		/// returns the whole string and leaves "". Empty input returns "" and stays unchanged.
		/// </summary>
		private string SplitString(ref string strValue, string strDelimiter)
		{
			var strRetVal = "";
			if (strValue.Length > 0)
			{
				if (strValue.IndexOf(strDelimiter) != -1)
				{
					strRetVal = strValue.Substring(0, strValue.IndexOf(strDelimiter));
					strValue = strValue.Substring(strValue.IndexOf(strDelimiter) + strDelimiter.Length);
				}
				else
				{
					strRetVal = strValue;
					strValue = "";
				}
			}
			return strRetVal;
		}

        /// <summary>
        /// Parses "R,G,B" into an opaque colour. "1,2,3,4" reads 1, 2 and 3 and ignores the rest. A
        /// missing component becomes "", and Convert.ToInt32 throws on it. Color.FromArgb throws
        /// for components outside 0 to 255.
        /// </summary>
        private Color ConvertColor(string strColor)
		{
			var iRed = Convert.ToInt32(SplitString(ref strColor, ","));
			var iGreen = Convert.ToInt32(SplitString(ref strColor, ","));
			var iBlue = Convert.ToInt32(SplitString(ref strColor, ","));
			return Color.FromArgb(iRed, iGreen, iBlue);
		}

		private static StringAlignment ConvertAlignment(int iAlignment)
		{
			var sa = StringAlignment.Near;
			switch (iAlignment)
			{
				case 1:
					sa = StringAlignment.Near;
					break;
				case 2:
					sa = StringAlignment.Center;
					break;
				case 3:
					sa = StringAlignment.Far;
					break;
			}
			return sa;
		}

		/// <summary>
		/// Decodes Base64 into an image. The MemoryStream is not disposed because Image.FromStream
		/// needs the stream open for the image's lifetime. FromBase64String throws on invalid
		/// input, which the Image case catches.
		/// </summary>
		private Image Base64ToImage(string strImage)
		{
			var imageBytes = Convert.FromBase64String(strImage);
			var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
			ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
		}

		/// <summary>
		/// Must be called before a preview: strSchema is the XSD path and strData the card XML. The
		/// next PreView call rewrites the stored data.
		/// </summary>
		public void SetData(string strSchema, string strData)
		{
			_Schema = strSchema;
			_PageData = strData;
		}

        /// <summary>
        /// Rebuilds _PageData from the schema template, then renders page PageNr onto a fresh white
        /// _Width by _Height bitmap at _Resolution dpi. Any exception is swallowed, leaving
        /// _PreViewImage partly drawn or null. The graphics is always released at the end.
        /// </summary>
        public void PreView(int PageNr, bool AntiAliasFont)
		{
            RefactorXml();

            var page = PageNr;
            if (_Schema.Length > 0)
            {
                try
                {
                    if (_PreViewImage != null)
                    {
                        _PreViewImage.Dispose();
                    }
                    _PreViewImage = null;
                    
                    _PreViewImage = new Bitmap(_Width, _Height);
                    _PreViewImage.SetResolution(_Resolution, _Resolution);
                    _gPreView = Graphics.FromImage(_PreViewImage);

                    _gPreView.PageUnit = GraphicsUnit.Pixel;

                    _gPreView.Clear(Color.White);
                    // Both axes use _Resolution as pixels per inch, matching the bitmap's
                    // SetResolution above.
                    var width = (double)_Resolution;
                    var height = (double)_Resolution;
                    XmlToGraphic(_gPreView, page, (int)(width), (int)(height), true, AntiAliasFont);

                }
                catch
                {
                }
            }


            if (_gPreView != null)
            {
                _gPreView.Dispose();
            }
            _gPreView = null;
            
        }
		/// <summary>
		/// Renders all pages side by side into _PreViewImage, without calling RefactorXml first.
		/// Page 1 is rendered, and while XmlToGraphic reports a later page the page count grows by
		/// one. With elements on pages 1 and 3, page 1 and page 2 each report true, page 3 reports
		/// false, and three pages are drawn, page 2 blank.
		/// </summary>
		public void PreViewAllPages(bool AntiAliasFont)
		{
			var iPageCount = 1;
			if (_Schema.Length > 0)
			{
			    try
			    {
			        if (_PreViewImage != null)
			        {
			            _PreViewImage.Dispose();
			        }
			        _PreViewImage = null;
			       
			        _PreViewImage = new Bitmap(_Width, _Height);
			        _PreViewImage.SetResolution(_Resolution, _Resolution);
			        _gPreView = Graphics.FromImage(_PreViewImage);

			        _gPreView.PageUnit = GraphicsUnit.Pixel;

			        _gPreView.Clear(Color.White);
			        _gPreView.PageUnit = GraphicsUnit.Pixel;

			        var i = 0;
			        var bm = new List<Bitmap>();
			        do
			        {
			            // Each page gets its own white bitmap at the preview's size and
			            // resolution, so g.DpiX and g.DpiY below equal _Resolution.
			            bm.Add(new Bitmap(_Width, _Height));
			            bm[i].SetResolution(_Resolution, _Resolution);
			            Graphics g = Graphics.FromImage(bm[i]);
			            g.Clear(Color.White);
			            g.PageUnit = GraphicsUnit.Pixel;
			            if (XmlToGraphic(g, i + 1, (int) g.DpiX, (int) g.DpiY, true, AntiAliasFont))
			            {
			                iPageCount++;
			            }
			            g.Dispose();
			            g = null;
			            i++;
			        } while (i < iPageCount);

			        i = 0;
			        for (; i < iPageCount; i++)
			        {
			            // Each page gets a horizontal slot of _Width divided by the page count;
			            // 1016 pixels over 3 pages gives 338-pixel slots.
			            int nwidth = _PreViewImage.Width / iPageCount;
			            int leftBorder = 0;
			            int topBorder = 0;
			            // With several pages, each page is rotated a quarter turn, zoomed to fit a
			            // height of _Height minus _Height/15 (638 gives 596) and the slot width,
			            // framed in gray, and labelled "Seite " plus its number in a strip
			            // _Height/30 high (21 for 638) at the bottom. A single page is zoomed to
			            // the full height without frame or label.
			            if (iPageCount > 1)
			            {
			                bm[i].RotateFlip(RotateFlipType.Rotate90FlipNone);
			                bm[i] = ImageSizer.ZoomImageBySize(bm[i], _Height - _Height/15, nwidth);
			                // The left margin is the slot's leftover width divided by the page
			                // count, not by two.
			                leftBorder = (nwidth - bm[i].Width)/iPageCount;
			                topBorder = _Height/30;
			                Pen framePen = new Pen(Brushes.Gray, 2);
			                _gPreView.DrawRectangle(framePen, i*nwidth + leftBorder, topBorder, bm[i].Width, bm[i].Height);
			                Font fntPaging = new Font("Arial", 6);
			                StringFormat pFormat = new StringFormat();
			                pFormat.Alignment = StringAlignment.Center;
			                pFormat.LineAlignment = StringAlignment.Center;
			                Rectangle pRect = new Rectangle(i*nwidth + leftBorder, _Height - _Height/30, bm[i].Width - 2,
			                                                _Height/30);
			                _gPreView.DrawString("Seite " + (i + 1).ToString(), fntPaging, Brushes.Gray, pRect, pFormat);

			                pFormat.Dispose();
			                fntPaging.Dispose();
			                framePen.Dispose();
			            }
			            else
			            {
			                bm[i] = ImageSizer.ZoomImageBySize(bm[i], _Height, nwidth);
			            }
			            _gPreView.DrawImage(bm[i], i*nwidth + leftBorder, topBorder, bm[i].Width, bm[i].Height);
			        }
			        // The page bitmaps are disposed only after all of them have been drawn into
			        // the preview.
			        foreach (Bitmap btm in bm)
			        {
			            btm.Dispose();
			        }
			        bm.Clear();
			        bm = null;

			    }
			    catch
			    {
			    }
			}

			if (_gPreView != null)
			{
				_gPreView.Dispose();
			}
			_gPreView = null; 
		}

        /// <summary>
        /// Parses _PageData, builds an empty element tree from the schema, copies values from the
        /// data into the matching template elements, adds data elements the template lacks, and
        /// stores the result back in _PageData. Any failure leaves _PageData unchanged.
        /// </summary>
        private void RefactorXml()
	    {
            try
            {
                // Cast dynamic Xml to control class
                var xRoot = new XmlDocument();
                xRoot.InnerXml = _PageData;
                var root = xRoot.DocumentElement;

                // get Schema as Xml
                var strschema = CreateXmlTemplate(_Schema);
                var xPrint = new XmlDocument();
                xPrint.InnerXml = strschema;
                var xPrintRoot = xPrint.DocumentElement;

                // append known elements
                FillKnownElements(root, xPrintRoot, xPrint);

                // append unknown elements
                AppendUnknownElements(root, xPrint, xPrintRoot);

                _PageData = xPrint.InnerXml;
            }
            catch
            {
            }

        }

        /// <summary>
        /// For each non-comment child of the data root whose name exactly matches no template
        /// child, including case, appends a new element. It carries only a value attribute, empty
        /// when the source has none, and the source's inner XML; the source's other attributes are
        /// not copied.
        /// </summary>
        private static void AppendUnknownElements(XmlElement root, XmlDocument xPrint, XmlElement xRoot)
        {
            //append any undefined elements
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    bool append = false;

                    foreach (XmlNode entry in xRoot.ChildNodes)
                    {
                        if (node.Name == entry.Name)
                        {
                            append = true;
                        }
                    }
                    if (!append)
                    {

                        var pElement = xPrint.CreateElement(node.Name);
                        xRoot.AppendChild(pElement);
                        var pAttribute = xPrint.CreateAttribute("value");
                        try
                        {
                            if (node.Attributes.GetNamedItem("value") != null)
                            {
                                pAttribute.Value = node.Attributes.GetNamedItem("value").Value.ToString();
                            }
                            pElement.Attributes.Append(pAttribute);
                        }
                        catch
                        {
                        }


                        pElement.InnerXml =  node.InnerXml;
                    }
                }
            }
        }

        /// <summary>
        /// For each template child, every data child whose name matches ignoring case gives it a
        /// value attribute taken from the data's value attribute or, failing that, its inner text.
        /// With several matches the last one wins, because appending an attribute of the same name
        /// replaces the earlier one.
        /// </summary>
        private static void FillKnownElements(XmlElement root, XmlElement xRoot, XmlDocument xPrint)
        {
            foreach (XmlNode node in xRoot.ChildNodes)
            {
                foreach (XmlNode newnode in root.ChildNodes)
                {
                    if (newnode.Name.ToUpper() == node.Name.ToUpper())
                    {
                        var pValueAttribute = xPrint.CreateAttribute("value");
                        if (newnode.Attributes.GetNamedItem("value") != null)
                        {
                            pValueAttribute.Value = newnode.Attributes.GetNamedItem("value").Value.ToString();
                        }
                        else
                        {
                            pValueAttribute.Value = newnode.InnerText.ToString();
                        }
                        node.Attributes.Append(pValueAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the XSD file, loads it as DataSet tables and writes the first table's name as the
        /// root element, with every further table as an empty child. Tables card, name and photo
        /// give &lt;card&gt;&lt;name /&gt;&lt;photo /&gt;&lt;/card&gt;. With no tables,
        /// WriteEndElement has no open element and throws, which RefactorXml catches.
        /// </summary>
        private static string CreateXmlTemplate(string strCardSchema)
		{
            string strXml = System.IO.File.ReadAllText(strCardSchema);

		    var strRetVal = "";
		    var stringWriter = new StringWriter();
		    var xmlTextWriter = XmlWriter.Create(stringWriter);
		    var cSchema = new DataSet();
            cSchema.ReadXmlSchema(new StringReader(strXml));

		    var i = 0;
		    foreach (DataTable table in cSchema.Tables)
		    {
		        if (i == 0)
		        {
		            xmlTextWriter.WriteStartElement(table.TableName);
		        }
		        else
		        {
		            xmlTextWriter.WriteElementString(table.TableName, "");
		        }
		        i++;

		    }
		    xmlTextWriter.WriteEndElement();
		    xmlTextWriter.WriteEndDocument();
		    xmlTextWriter.Close();
		    strRetVal = stringWriter.ToString();
			return strRetVal;
		}

        /// <summary>
        /// Returns a new bitmap of the same size in which red, green and blue are multiplied by r,
        /// g and b with alpha unchanged; 1.2 on red raises it by 20 percent, clamped at full scale.
        /// The three destination points are the source's own corners, so the image is copied 1:1.
        /// The input is not disposed.
        /// </summary>
        private static Bitmap AdjustColor(Image image, float r, float g, float b)
        {
            const int scale = 1;
            var a = new ColorMatrix(new[]{
                                        new float[] {r, 0, 0, 0, 0},
                                        new float[] {0, g, 0, 0, 0},
                                        new float[] {0, 0, b, 0, 0},
                                        new float[] {0, 0, 0, 1f, 0},
                                        new float[] {0, 0, 0, 0, 1}});
            var ia = new ImageAttributes();
            ia.SetColorMatrix(a);

            var rImage = new Bitmap(image.Width, image.Height);
            var gdi = Graphics.FromImage(rImage);
            try
            {
                var dPts = new Point[] {
                         new Point((0 * scale), (0 * scale)),
                         new Point((image.Width * scale), (0 * scale)),
                         new Point((0 * scale), (image.Height * scale))};
                var rScr = new Rectangle(0, 0, image.Width, image.Height);
                gdi.DrawImage(image, dPts, rScr, GraphicsUnit.Pixel, ia);
            }
            finally
            {
                if (gdi != null) ((IDisposable)gdi).Dispose();
            }
            return rImage;
        }

        /// <summary>
        /// Multiplies each colour channel by contrast and then adds brightness minus 1 as an offset
        /// in 0 to 1 colour units. Brightness 1.5 adds 0.5, about half of full scale, and contrast
        /// 1.2 scales channels around zero before that offset. Both 1.0 leave the image unchanged.
        /// Returns a new bitmap.
        /// </summary>
        private static Bitmap AdjustBrightnessContrast(Image image, float brightness, float contrast)
        {
            const int scale = 1;
            //http://stackoverflow.com/questions/10713199/reducing-brightness-in-an-image-slightly-with-gdi


            var c2 = brightness - 1f;
            var c3 = contrast;
            var a = new ColorMatrix(new[]{
                                    new[] {c3, 0, 0, 0, 0},
                                    new[] {0, c3, 0, 0, 0},
                                    new[] {0, 0, c3, 0, 0},
                                    new float[] {0, 0, 0, 1, 0},
                                    new[] {c2, c2, c2, 0, 1}});

            var ia = new ImageAttributes();
            ia.SetColorMatrix(a);

            var rImage = new Bitmap(image.Width, image.Height);
            var gdi = Graphics.FromImage(rImage);
            try
            {
                var dPts = new Point[] {
                         new Point((0 * scale), (0 * scale)),
                         new Point((image.Width * scale), (0 * scale)),
                         new Point((0 * scale), (image.Height * scale))};
                var rScr = new Rectangle(0, 0, image.Width, image.Height);
                gdi.DrawImage(image, dPts, rScr, GraphicsUnit.Pixel, ia);
            }
            finally
            {
                if (gdi != null) ((IDisposable)gdi).Dispose();
            }
            return rImage;
        }

	}
}
