// Stand-in for the DataMatrix.net library (not served by any registry): only what CardCreator calls.
// The symbol itself is made by ZXing.Net's Data Matrix writer.
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace DataMatrix.net
{
    public class DmtxImageEncoder
    {
        /// <summary>
        /// Draws val as a Data Matrix symbol, moduleSize pixels a module, with a quiet zone of marginSize modules.
        /// </summary>
        public Bitmap EncodeImage(string val, int moduleSize, int marginSize)
        {
            BitMatrix matrix = new MultiFormatWriter().encode(val, BarcodeFormat.DATA_MATRIX, 0, 0);
            int width = (matrix.Width + 2 * marginSize) * moduleSize;
            int height = (matrix.Height + 2 * marginSize) * moduleSize;
            Bitmap image = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                for (int y = 0; y < matrix.Height; y++)
                    for (int x = 0; x < matrix.Width; x++)
                        if (matrix[x, y])
                            g.FillRectangle(Brushes.Black, (x + marginSize) * moduleSize, (y + marginSize) * moduleSize, moduleSize, moduleSize);
            }
            return image;
        }
    }
}
