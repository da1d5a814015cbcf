/*
 * Scales bitmaps by redrawing them with GDI+ onto a new bitmap of the default 32 bpp format. Both
 * public paths go through Draw: resize uses the size as given, and zoom first fits that size to
 * the source's aspect ratio.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace VELSATO.Imaging
{
    /// <summary>
    /// Scales bitmaps: Resize stretches to the given size, Zoom keeps the aspect ratio inside it.
    /// </summary>
    public static class ImageSizer
    {
        /// <summary>
        /// The parameters come height first while Draw takes width first. The result ignores the
        /// source's aspect ratio.
        /// </summary>
        public static Bitmap ResizeImageBySize(Bitmap image, int height, int width)
        {
            return Draw(image, width, height, InterpolationMode.HighQualityBicubic);
        }

        public static Bitmap ZoomImageBySize(Bitmap image, int height, int width)
        {
            return ZoomImageBySize(image, height, width, InterpolationMode.HighQualityBicubic);
        }

        public static Bitmap ZoomImageBySize(Bitmap image, int height, int width, InterpolationMode mode)
        {
            // The smaller factor fits both bounds. For example, 400x200 into 100x100 gives scale
            // 0.25 and a 100x50 result, and each side is at least 1 pixel.
            double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
            return Draw(image, Math.Max(1, (int)Math.Round(image.Width * scale)), Math.Max(1, (int)Math.Round(image.Height * scale)), mode);
        }

        private static Bitmap Draw(Image image, int width, int height, InterpolationMode mode)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = mode;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
    }
}
