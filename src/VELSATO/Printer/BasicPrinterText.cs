using System;

namespace VELSATO.Printer
{
    /// <summary>
    /// One text of a print job: the text, its position in dots and its orientation.
    /// </summary>
    public class BasicPrinterText
    {
        private string _Text;
        public string Text { get { return _Text; } set { _Text = value; } }

        private UInt32 _PosX;
        public UInt32 PosX { get { return _PosX; } set { _PosX = value; } }

        private UInt32 _PosY;
        public UInt32 PosY { get { return _PosY; } set { _PosY = value; } }

        private bool _Landscape;
        public bool Landscape { get { return _Landscape; } set { _Landscape = value; } }

        private bool _Rotate180Degrees;
        public bool Rotate180Degrees { get { return _Rotate180Degrees; } set { _Rotate180Degrees = value; } }
    }

    /// <summary>
    /// A text of the ESC printers (EasyPrinter, CXone): font size and right alignment, as the SMART text.
    /// </summary>
    public class EasyPrinterText : SmartPrinterText
    {
    }
}
