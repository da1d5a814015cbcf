using System;

using Services.RFIDChipReader.Enums;

namespace VELSATO.RFID
{
	/// <summary>
	/// Definition eines bestimmten Datenelements bei einer Mifare Desfire Karte.
	/// </summary>
	public class MifareDesfireDataDefinition
	{
		/// <summary>
		/// Internal elements
		/// </summary>
		protected string _Name;
		protected string _AppName;
		/// <summary>
		/// Offset and length select a byte range inside the file's data block. With offset 4 and
		/// length 2, bytes 4 and 5 are meant.
		/// </summary>
		protected int _DataBlockOffset;
		protected int _FileNumber;
		protected string _KeyToUse;
		protected int _DataLen;
		protected MifareConversion _Conversion;
		protected MifareDesfireAction _Action;

		/// <summary>
		/// Name des Datenelements. Wird später zur Zuordnung auf eine eindeutige 
		/// Datendefinition benötigt
		/// </summary>
		public string Name { get { return _Name; } set { _Name = value; } }
		/// <summary>
		/// Application ID als 6-stelliger Identifikator 
		/// </summary>
		public string AppName { get { return _AppName; } set { _AppName = value; } }
		/// <summary>
		/// Zu verwendender Schlüssel
		/// </summary>
		public string KeyToUse { get { return _KeyToUse; } set { _KeyToUse = value; } }
		/// <summary>
		/// Zu verwendendes File innerhalb der Applikation
		/// </summary>
		public int FileNumber { get { return _FileNumber; } set { _FileNumber = value; } }
		/// <summary>
		/// Zu verwendender Offset innerhalb des Datenblocks
		/// </summary>
		public int DataBlockOffset { get { return _DataBlockOffset; } set { _DataBlockOffset = value; } }
		/// <summary>
		/// Länge des Datenelements in Bytes
		/// </summary>
		public int DataLen { get { return _DataLen; } set { _DataLen = value; } }
		/// <summary>
		/// Anzuwendende Konvertierung der gelesenen Daten
		/// </summary>
		public MifareConversion Conversion { get { return _Conversion; } set { _Conversion = value; } }
    /// <summary>
    /// Konkret auszuführende Handlung
    /// </summary>
    public MifareDesfireAction Action { get { return _Action; } set { _Action = value; } }

		/// <summary>
		/// Konstruktor
		/// </summary>
		public MifareDesfireDataDefinition()
		{
			// Both constructors set the same defaults apart from the name, so a changed default
			// must be changed in both.
			_Name = "DemoNr";
			_AppName = "01010E";
			_KeyToUse = "01";
			_FileNumber = 1;
			_DataBlockOffset = 0;
			_DataLen = 1;
			_Action = MifareDesfireAction.None;
			_Conversion = MifareConversion.None;
		}
		/// <summary>
		/// Konstruktor mit Namen des Datenelements
		/// </summary>
		/// <param name="name"></param>
		public MifareDesfireDataDefinition(string name)
		{
			_Name = name;
			_AppName = "01010E";
			_KeyToUse = "01";
			_FileNumber = 1;
			_DataBlockOffset = 0;
			_DataLen = 1;
			_Action = MifareDesfireAction.None;
			_Conversion = MifareConversion.None;
		}
		/// <summary>
		/// Kopierkonstruktor
		/// </summary>
		/// <param name="t"></param>
		public MifareDesfireDataDefinition(MifareDesfireDataDefinition t)
		{
			// A null argument throws a NullReferenceException inside CopyData.
			CopyData(t);
		}
		/// <summary>
		/// Kopiert den Inhalt und übernimmt die Daten
		/// </summary>
		protected void CopyData(MifareDesfireDataDefinition t)
		{
			// Every field is copied by hand. A new field must be added here, or copies will
			// silently lose it.
			_Name = t.Name;
			_AppName = t.AppName;
			_KeyToUse = t.KeyToUse;
			_FileNumber = t.FileNumber;
			_DataBlockOffset = t.DataBlockOffset;
			_DataLen = t.DataLen;
      _Action = t.Action;
			_Conversion = t.Conversion;
		}
	}
	/// <summary>
	/// Erweiert die Definition einer gewissen Datenstruktur um ein Makro, welches 
	/// vor oder nach dem Auslesen des Datenelements ausgeführt wird
	/// </summary>
	public class MifareDesfireDataDefinitionMakro : MifareDesfireDataDefinition
	{
		/// <summary>
		/// Internal members
		/// </summary>
		protected string _MakroPre;
		protected string _MakroPost;
		
		/// <summary>
		/// Vor dem Auslesen des Datenelements auszuführendes Makro
		/// </summary>
		public string MakroPre { get { return _MakroPre; } set { _MakroPre = value; } }
		/// <summary>
		/// Nach dem Auslesen des Datenelements auszuführendes Makro
		/// </summary>
		public string MakroPost { get { return _MakroPost; } set { _MakroPost = value; } }

		/// <summary>
		/// Konstruktor
		/// </summary>
		public MifareDesfireDataDefinitionMakro()
		{
			// The base default constructor has already run and set the base defaults. The macros
			// start as empty strings rather than null.
			_MakroPre = "";
			_MakroPost = "";
		}
		/// <summary>
		/// Kopierkonstruktor
		/// </summary>
		/// <param name="t"></param>
		public MifareDesfireDataDefinitionMakro(MifareDesfireDataDefinitionMakro t)
		{
			// The base CopyData only knows the base fields, so the macros are copied after it.
			CopyData(t);
			_MakroPre = t.MakroPre;
			_MakroPost = t.MakroPost;
		}
	}
}
