/*
 * Plain data holders for printing: a bitmap with its position, size and dithering choice, and a
 * rectangular print area with a partial-erase flag. No values are checked here; CXoneComm
 * interprets them when it builds the card job.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using VELSATO;
using VELSATO.Interface;
using VELSATO.Imaging;
using System.Drawing.Text;

namespace VELSATO.Printer
{
	public class BasicPrinterBitmap
	{
		/// <summary>
		/// CXoneComm multiplies PosX and Width by 8, treating them as byte columns, while PosY and
		/// Height are used directly as dot rows.
		/// </summary>
		private UInt32 _PosX;
		public UInt32 PosX { get { return _PosX; } set { _PosX = value; } }

		private UInt32 _PosY;
		public UInt32 PosY { get { return _PosY; } set { _PosY = value; } }
		
		private UInt32 _Width;
		public UInt32 Width { get { return _Width; } set { _Width = value; } }
		
		private UInt32 _Height;
		public UInt32 Height { get { return _Height; } set { _Height = value; } }
		
		private Bitmap _Bitmap;
		public Bitmap Bitmap { get { return _Bitmap; } set { _Bitmap = value; } }
		
		private Ditheringalgorithm _dither;
        public Ditheringalgorithm Dither { get { return _dither; } set { _dither = value; } }
	}
	
	public class PrintArea
	{
		private UInt32 _StartX;
		public UInt32 StartX { get { return _StartX; } set { _StartX = value; } }

		private UInt32 _EndX;
		public UInt32 EndX { get { return _EndX; } set { _EndX = value; } }
		
		private UInt32 _StartY;
		public UInt32 StartY { get { return _StartY; } set { _StartY = value; } }
		
		private UInt32 _EndY;
		public UInt32 EndY { get { return _EndY; } set { _EndY = value; } }

        /// <summary>
        /// CXoneComm switches to partial erase when any queued area sets this flag.
        /// </summary>
        private Boolean _PartialErase;
        public Boolean PartialErase { get { return _PartialErase; } set { _PartialErase = value; } }
	}

}
