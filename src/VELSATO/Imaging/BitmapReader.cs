using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VELSATO.Imaging
{
    /// <summary>
    /// Reads the pixel array of a bitmap as a BMP file holds it: rows bottom-up, each padded to
    /// 4 bytes. A bitmap that is not 1 bpp is reduced to it first (libgdiplus clones to 1 bpp as 32 bpp).
    /// </summary>
    public static class BitmapReader
    {
        public static void ReadBmp2ByteArray(Bitmap Bmp, ref byte[] Pixels, ref int Width, ref int Height, ref int RowLength)
        {
            if (Bmp.PixelFormat != PixelFormat.Format1bppIndexed)
                Bmp = ImageConversion.CopyToBpp(Bmp, 1);
            byte[] file;
            using (MemoryStream ms = new MemoryStream())
            {
                Bmp.Save(ms, ImageFormat.Bmp);
                file = ms.ToArray();
            }
            int offBits = BitConverter.ToInt32(file, 10);
            Width = BitConverter.ToInt32(file, 18);
            Height = Math.Abs(BitConverter.ToInt32(file, 22));
            int bitCount = BitConverter.ToInt16(file, 28);
            RowLength = ((Width * bitCount + 31) / 32) * 4;
            Pixels = new byte[RowLength * Height];
            Buffer.BlockCopy(file, offBits, Pixels, 0, Math.Min(Pixels.Length, file.Length - offBits));
        }
    }
}
