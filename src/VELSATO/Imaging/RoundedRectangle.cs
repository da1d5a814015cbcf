using System.Drawing.Drawing2D;

namespace VELSATO.Imaging
{
    /// <summary>
    /// Path of a rectangle with rounded corners, used as a clip for photos on a card.
    /// </summary>
    public static class RoundedRectangle
    {
        public static GraphicsPath Create(int x, int y, int width, int height, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = radius * 2;
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
