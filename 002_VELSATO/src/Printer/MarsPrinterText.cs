namespace VELSATO.Printer
{
    /// <summary>
    /// Adds the zoom factors and character pitch used by the native text format call to the base
    /// text line fields.
    /// </summary>
    public class MarsPrinterText : BasicPrinterText
    {
        #region declarations
        private uint _TextXZoom;
        private uint _TextYZoom;
        private uint _TextPitch;
        #endregion
        #region properties

        /// <summary>
        /// 文字の倍率Y方向 - Printing text line's factor in vertical direction
        /// 0：1倍 - Scale x1
        /// 1：2倍 - Scale x2
        /// 2：3倍 - Scale x3
        /// 3：4倍 - Scale x4
        /// (Initial value : 0）
        /// </summary>
        public uint TextYZoom
        {
            get { return _TextYZoom; }
            set { _TextYZoom = value; }
        }

        /// <summary>
        ///   文字の倍率X方向  (Printing text line's factor in horizontal direction)
        /// 0：1倍  (Scale x1)
        /// 1：2倍  (Scale x2)
        /// 2：3倍  (Scale x3)
        /// 3：4倍  (Scale x4)
        /// (Initial value : 0）
        /// </summary>
        public uint TextXZoom
        {
            get { return _TextXZoom; }
            set { _TextXZoom = value; }
        }

        /// <summary>
        /// Private Pitch in vertical direction (0 - 16)
        /// </summary>
        public uint TextPitch
        {
            get { return _TextPitch; }
            set { _TextPitch = value; }
        }

        #endregion

        public MarsPrinterText()
        {
        }
    }
}
