/*
 * Describes one item of data on a Mifare card: its name, the key to use, the block number, the
 * offset inside that block, the length, and a conversion and an action. Both plain constructors
 * set the same defaults. The copy constructor takes all seven values from another definition
 * through its properties.
 */
using System;

namespace VELSATO.RFID 
{
	public class MifareDataDefinition
	{
		protected string _Name;
		protected string _KeyToUse;
		protected int _DataBlockNumber;
		protected int _DataBlockOffset;	
		protected int _DataLen;
		protected MifareConversion _Conversion;
		protected MifareAction _Action;

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string KeyToUse
		{
			get { return _KeyToUse; }
			set { _KeyToUse = value; }
		}

		public int DataBlockNumber
		{
			get { return _DataBlockNumber; }
			set { _DataBlockNumber = value; }
		}

		public int DataBlockOffset
		{
			get { return _DataBlockOffset; }
			set { _DataBlockOffset = value; }
		}

		public int DataLen
		{
			get { return _DataLen; }
			set { _DataLen = value; }
		}

		public MifareConversion Conversion
		{
			get { return _Conversion; }
			set { _Conversion = value; }
		}

		public MifareAction Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		/// <summary>
		/// Defaults are key "A1", block 1, offset 0, length 1, and None for both action and
		/// conversion, so a new definition covers one byte at the start of block 1.
		/// </summary>
		public MifareDataDefinition()
		{
			_Name = "";
			_KeyToUse = "A1";
			_DataBlockNumber = 1;
			_DataBlockOffset = 0;
			_DataLen = 1;
			_Action = MifareAction.None;
			_Conversion = MifareConversion.None;
		}

		public MifareDataDefinition(string name)
		{
			_Name = name;
			_KeyToUse = "A1";
			_DataBlockNumber = 1;
			_DataBlockOffset = 0;
			_DataLen = 1;
			_Action = MifareAction.None;
			_Conversion = MifareConversion.None;
		}

		public MifareDataDefinition(MifareDataDefinition t)
		{
			CopyData(t);
		}

		#region Local functions
		/// <summary>
		/// Copies all seven values through the source's getters; a null source throws
		/// NullReferenceException.
		/// </summary>
		protected void CopyData(MifareDataDefinition t)
		{
			_Name = t.Name;
			_KeyToUse = t.KeyToUse;
			_DataBlockNumber = t.DataBlockNumber;
			_DataBlockOffset = t.DataBlockOffset;
			_DataLen = t.DataLen;
			_Action = t.Action;
			_Conversion = t.Conversion;
		}
		#endregion
	}
}
