/*
 * Renders a QR module matrix into a System.Drawing Bitmap, painting one square of pixelsPerModule
 * pixels per module: dark for set modules, light otherwise. The overloads lead into two renderers.
 * One paints every square. The other can stamp a centred icon over a rounded light backing, and
 * dark modules skip that backing's area. Both can trim four modules from every edge when quiet
 * zones are off, by shrinking the bitmap and shifting the drawing up and left. The matrix comes
 * from the QRCodeData passed to the constructor, and Dispose drops that reference.
 */
using System;
using System.Drawing;

namespace QRCoder
{
    public class QRCode : AbstractQRCode<Bitmap>, IDisposable
    {

        public QRCode(QRCodeData data) : base(data) { }

        #region MainFunctions

        /// <summary>
        /// Default rendering: black on white with the quiet zone kept.
        /// </summary>
        public override Bitmap GetGraphic(Int32 pixelsPerModule)
        {
            return this.GetGraphic(pixelsPerModule, Color.Black, Color.White, true);
        }
        public Bitmap GetGraphic(Int32 pixelsPerModule, String darkColorHtmlHex, String lightColorHtmlHex, Boolean drawQuietZones = true)
        {
            // ColorTranslator.FromHtml parses strings such as "#000000" or named colours; a string
            // it cannot parse throws before any drawing starts.
            return this.GetGraphic(pixelsPerModule, ColorTranslator.FromHtml(darkColorHtmlHex), ColorTranslator.FromHtml(lightColorHtmlHex), drawQuietZones);
        }
        public Bitmap GetGraphic(Int32 pixelsPerModule, Color darkColor, Color lightColor, Boolean drawQuietZones = true)
        {
            // Without quiet zones 8 modules (4 per side) are cut from the width: a 29-module
            // matrix at 10 pixels gives 290 pixels, or 210 when trimmed.
            var size = (this.qrCodeData.ModuleMatrix.Count - (drawQuietZones ? 0 : 8)) * pixelsPerModule;
            // The offset shifts every square up and left, so the first four modules land at
            // negative coordinates and are clipped away.
            var offset = drawQuietZones ? 0 : 4 * pixelsPerModule;

            var bmp = new Bitmap(size, size);
            var gfx = Graphics.FromImage(bmp);

            // The loop runs to size + offset so that the far edge still reaches the last visible
            // module. In the trimmed 29-module case x runs 0..240, covering indices 0..24 drawn at
            // -40..200, so indices 4..24 (21 modules) show.
            for (var x = 0; x < size + offset; x = x + pixelsPerModule)
            {
                for (var y = 0; y < size + offset; y = y + pixelsPerModule)
                {
                    // For these non-negative multiples of pixelsPerModule, ((v + ppm) / ppm) - 1
                    // equals v / ppm, the module index; the matrix is indexed row (y) first, then
                    // column (x).
                    var module = qrCodeData.ModuleMatrix[((y + pixelsPerModule) / pixelsPerModule) - 1][((x + pixelsPerModule) / pixelsPerModule) - 1];

                    if (module)
                    {
                        using (var brush = new SolidBrush(darkColor))
                            gfx.FillRectangle(brush, new Rectangle(x - offset, y - offset, pixelsPerModule, pixelsPerModule));
                    }
                    else
                    {
                        using (var brush = new SolidBrush(lightColor))
                            gfx.FillRectangle(brush, new Rectangle(x - offset, y - offset, pixelsPerModule, pixelsPerModule));
                    }
                }
            }

            gfx.Save();

            return bmp;
        }
        /// <summary>
        /// Unlike the plain renderer this one uses a 24-bit RGB bitmap and clears it to the light
        /// colour first; a null icon or an iconSizePercent outside 1..100 means no icon is drawn.
        /// </summary>
        public Bitmap GetGraphic(Int32 pixelsPerModule, Color darkColor, Color lightColor, Bitmap icon = null, int iconSizePercent = 15, int iconBorderWidth = 6, bool drawQuietZones = true)
        {
            var size = (this.qrCodeData.ModuleMatrix.Count - (drawQuietZones ? 0 : 8)) * pixelsPerModule;
            var offset = drawQuietZones ? 0 : 4 * pixelsPerModule;

            var bmp = new Bitmap(size, size, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var gfx = Graphics.FromImage(bmp))
            {
                gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                gfx.Clear(lightColor);

                var drawIcon = icon != null && iconSizePercent > 0 && iconSizePercent <= 100;
                //calculate icon background rectangle
                System.Drawing.Drawing2D.GraphicsPath iconBackground = null;
                float iconBackgroundWidth = 0, iconBackgroundHeight = 0, iconBackgroundX = 0, iconBackgroundY = 0;
                if (drawIcon)
                {
                    // Icon width is a share of the bitmap width and its height follows the icon's
                    // aspect ratio: 15% of 250 px is 37.5, a 100×50 icon gets 18.75 high, and X =
                    // (250 - 37.5) / 2 = 106.25.
                    iconBackgroundWidth = ((iconSizePercent * bmp.Width) / 100f);
                    iconBackgroundHeight = drawIcon ? (iconBackgroundWidth * icon.Height / icon.Width) : 0;
                    iconBackgroundX = (bmp.Width - iconBackgroundWidth) / 2;
                    iconBackgroundY = (bmp.Height - iconBackgroundHeight) / 2;
                    // The backing rectangle grows by iconBorderWidth on every side, and its corner
                    // radius is twice the border, 12 px with the default 6.
                    var iconBackgroundRect = new RectangleF(iconBackgroundX - iconBorderWidth, iconBackgroundY - iconBorderWidth, iconBackgroundWidth + (iconBorderWidth * 2), iconBackgroundHeight + (iconBorderWidth * 2));
                    iconBackground = CreateRoundedRectanglePath(iconBackgroundRect, iconBorderWidth * 2);
                }

                var lightBrush = new SolidBrush(lightColor);
                var darkBrush = new SolidBrush(darkColor);

                for (var x = 0; x < size + offset; x = x + pixelsPerModule)
                {
                    for (var y = 0; y < size + offset; y = y + pixelsPerModule)
                    {
                        var module = qrCodeData.ModuleMatrix[((y + pixelsPerModule) / pixelsPerModule) - 1][((x + pixelsPerModule) / pixelsPerModule) - 1];

                        if (module)
                        {
                            var rect = new Rectangle(x - offset, y - offset, pixelsPerModule, pixelsPerModule);
                            if (drawIcon)
                            {
                                // Only the part of a dark square outside the backing path is
                                // filled, so dark modules leave a light margin around the icon;
                                // light squares need no exclusion because the background is
                                // already light.
                                using (var region = new Region(rect))
                                {
                                    region.Exclude(iconBackground);
                                    gfx.FillRegion(darkBrush, region);
                                }
                            }
                            else
                            {
                                gfx.FillRectangle(darkBrush, rect);
                            }
                        }
                        else
                        {
                            gfx.FillRectangle(lightBrush, new Rectangle(x - offset, y - offset, pixelsPerModule, pixelsPerModule));
                        }
                    }
                }

                //auto draw logo
                if (drawIcon)
                {
                    // The icon is drawn last so it sits over the modules, scaled from its full
                    // pixel size into the computed rectangle, which excludes the border.
                    var iconRect = new RectangleF(iconBackgroundX, iconBackgroundY, iconBackgroundWidth, iconBackgroundHeight);
                    gfx.DrawImage(icon, iconRect, new RectangleF(0, 0, icon.Width, icon.Height), GraphicsUnit.Pixel);
                }

                gfx.Save();
            }
            return bmp;
        }
        #endregion
        #region Utilities
        /// <summary>
        /// Generates rounded rect path.
        /// </summary>
        internal System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(RectangleF rect, int cornerRadius)
        {
            var roundedRect = new System.Drawing.Drawing2D.GraphicsPath();
            // Each corner is a 90-degree arc inside a square of side 2 × cornerRadius: top-left
            // from 180, top-right from 270, bottom-right from 0, bottom-left from 90, joined by
            // straight edges.
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - (cornerRadius * 2), rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + (cornerRadius * 2), rect.Right, rect.Y + rect.Height - (cornerRadius * 2));
            roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y + rect.Height - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - (cornerRadius * 2), rect.Bottom, rect.X + (cornerRadius * 2), rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - (cornerRadius * 2), rect.X, rect.Y + (cornerRadius * 2));
            // CloseFigure joins the last edge back to the first arc so the path encloses an area
            // that Region.Exclude can subtract.
            roundedRect.CloseFigure();
            return roundedRect;
        }
        #endregion
        public void Dispose()
        {
            // After this the instance holds no data, so a later GetGraphic call has no matrix to
            // read.
            this.qrCodeData = null;
        }
    }
}
