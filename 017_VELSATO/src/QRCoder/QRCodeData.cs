using System;
using System.Collections;
using System.Collections.Generic;
using QRCoder;

namespace QRCoder
{
	/// <summary>
	/// This is a square module grid, one BitArray per row. After Dispose the matrix is null and
	/// version is 0.
	/// </summary>
	public class QRCodeData : IDisposable
	{
		private Int32 _version;

		public List<BitArray> ModuleMatrix { get; set; }

		public QRCodeData(int version)
		{
			_version = version;
			int size = ModulesPerSideFromVersion(version);
			ModuleMatrix = new List<BitArray>();
			for (int i = 0; i < size; i++)
			{
				ModuleMatrix.Add(new BitArray(size));
			}
		}

		public int version
		{
			get { return _version; }
		}

		/// <summary>
		/// The side length grows by 4 modules per version. For example, version 1 gives 21 and
		/// version 40 gives 177.
		/// </summary>
		private int ModulesPerSideFromVersion(int version)
		{
			return 21 + (version - 1) * 4;
		}

		public void Dispose()
		{
			ModuleMatrix = null;
			_version = 0;
		}
	}

}
