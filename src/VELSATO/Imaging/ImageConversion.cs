using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace VELSATO.Imaging
{
    /// <summary>
    /// Image to bytes in a named format ("BMP", "JPEG", "PNG", ...) and reduction to 1 bit per pixel.
    /// </summary>
    public static class ImageConversion
    {
        public static byte[] ImageToByteArray(Image image, string format)
        {
            ImageFormat imageFormat = (ImageFormat)typeof(ImageFormat).GetProperty(format, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase).GetValue(null, null);
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, imageFormat);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies the bitmap into one of 1 bit per pixel (black below half brightness, transparent is white); other depths keep the 32 bit copy.
        /// </summary>
        public static Bitmap CopyToBpp(Bitmap bitmap, int bpp)
        {
            Rectangle all = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            if (bpp != 1)
                return bitmap.Clone(all, PixelFormat.Format32bppArgb);

            // LockBits shows the alpha that libgdiplus keeps in a 24 bit bitmap (Clone and GetPixel hide it)
            BitmapData source = bitmap.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] argb = new byte[source.Stride * source.Height];
            Marshal.Copy(source.Scan0, argb, 0, argb.Length);
            bitmap.UnlockBits(source);
            Bitmap result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format1bppIndexed);
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            byte[] bits = new byte[data.Stride * data.Height];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    int p = y * source.Stride + 4 * x;    // blue, green, red, alpha
                    // a transparent pixel is white, as the light grey that GetHbitmap lays under it on Windows
                    if (argb[p + 3] < 128 || Dither.GrauBerechnen(argb[p + 2], argb[p + 1], argb[p]) >= 128)
                        bits[y * data.Stride + x / 8] |= (byte)(0x80 >> (x % 8));
                }
            }
            Marshal.Copy(bits, 0, data.Scan0, bits.Length);
            result.UnlockBits(data);
            return result;
        }
    }
}
