/*
 * Extends BasicPrinterText with a font size and a right-alignment flag, both plain stored
 * properties with no checks.
 */
using VELSATO.Printer;

namespace VELSATO.Printer
{
    public class SmartPrinterText : BasicPrinterText
    {
        private PrinterFonts _FontSize;
        public PrinterFonts FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
		
        private bool _RightAligned;
        public bool RightAligned
        {
            get { return _RightAligned; }
            set { _RightAligned = value; }
        }
    }
}
