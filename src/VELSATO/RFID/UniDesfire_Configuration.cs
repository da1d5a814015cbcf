/*
 * Holds the settings for one university DESFire card layout: editable element names that label
 * each card value (for example "rfID" or "matriculationNumber"), a MODE string, and a
 * MifareDesfireEV1ChipReaderData object describing one application. The constructor fills every
 * default. It builds the reader data as one application with an ID taken from _ApplicationID, key
 * numbers 0 to 2, and a single file with number 0. Callers then read or overwrite the element
 * names and the reader data through the properties.
 */
namespace VELSATO.RFID
{
	public class UniDesfire_Configuration
	{
		#region Memberdeklaration
		//Benutzereingaben
		string						_MODE = null;
		string						_LfNrElementName = null;
		string						_CardNrElementName = null;
		string						_PersCodeElementName = null;
		string						_CardTypeElementName = null;
		string						_MatriculationNumber = null;
		string						_BirthDate = null;
		string						_UniCode = null;
		string						_CardVersion = null;
		string						_LibraryNumberName = null;
		string						_MensaCharName = null;
		string						_FakultasCountName = null;
		string						_FakultasDateName = null;
		string						_ValidUntilDate = null;

		MifareDesfireEV1ChipReaderData	_ReaderData = null;
		/// <summary>
		/// This field has no property. It is read only in the constructor to build the application
		/// ID, so its value cannot be changed afterwards and cannot affect an existing ReaderData.
		/// </summary>
		string						_ApplicationID = null;

		#endregion Memberdeklaration

		#region Queries
		/// <summary>
		/// This starts as an empty string, not null, after construction.
		/// </summary>
		public string MODE
		{
			get { return _MODE; }
			set { _MODE = value; }
		}

		public string LfNrElementName
		{
			get { return _LfNrElementName; }
			set { _LfNrElementName = value; }
		}

		public string CardNrElementName
		{
			get { return _CardNrElementName; }
			set { _CardNrElementName = value; }
		}

		public string PersCodeElementName
		{
			get { return _PersCodeElementName; }
			set { _PersCodeElementName = value; }
		}

		public string CardTypeElementName
		{
			get { return _CardTypeElementName; }
			set { _CardTypeElementName = value; }
		}

		public string MatriculationNumber
		{
			get { return _MatriculationNumber; }
			set { _MatriculationNumber = value; }
		}

		public string BirthDate
		{
			get { return _BirthDate; }
			set { _BirthDate = value; }
		}
		public string UniCode
		{
			get { return _UniCode; }
			set { _UniCode = value; }
		}

		public string CardVersion
		{
			get { return _CardVersion; }
			set { _CardVersion = value; }
		}

		public string LibraryNumberName
		{
			get { return _LibraryNumberName; }
			set { _LibraryNumberName = value; }
		}

		public string MensaCharName
		{
			get { return _MensaCharName; }
			set { _MensaCharName = value; }
		}

		public string FakultasCountName
		{
			get { return _FakultasCountName; }
			set { _FakultasCountName = value; }
		}

		public string FakultasDateName
		{
			get { return _FakultasDateName; }
			set { _FakultasDateName = value; }
		}

		public string ValidUntilDate
		{
			get { return _ValidUntilDate; }
			set { _ValidUntilDate = value; }
		}

		/// <summary>
		/// Assigning a new object replaces the whole default application, key and file setup built
		/// in the constructor rather than merging with it.
		/// </summary>
		public MifareDesfireEV1ChipReaderData ReaderData { 
			get { return _ReaderData; }
			set { _ReaderData = value; }
		}
		#endregion Queries

		#region Konstruktoren und Destruktoren
		/// <summary>
		/// Der Konstruktor
		/// </summary>
		public UniDesfire_Configuration()
		{
			// Each of these defaults is only a text label. Any of them can be overwritten through
			// its property after construction without touching ReaderData.
			_MODE = "";
			_ApplicationID = "F6E010";
			_CardNrElementName = "rfID";
			_LfNrElementName = "activeCardSequenceNumber";
			_PersCodeElementName = "personCode";
			_CardTypeElementName = "cardType1";

			_MatriculationNumber = "matriculationNumber";
			_BirthDate = "dateOfBirth";
			_UniCode = "uniCode";
			_CardVersion = "cardVersion";

			_LibraryNumberName = "libraryNumber";
			_MensaCharName = "bonusMensa";
			_FakultasCountName = "fakCount";
			_FakultasDateName = "fakDate";
			_ValidUntilDate = "validUntil";


			// Initialisiere die Chip-Parameter
			_ReaderData = new MifareDesfireEV1ChipReaderData();
			_ReaderData.CardAdministrationMasterKey = StringUtils.HexStringToByte("00000000000000000000000000000000");
			_ReaderData.MasterKeySettings = 0x0B;
			// The lines below address this entry as Applications[0], and the file added later as
			// Files[0]. They therefore rely on each being the first entry in its list.
			_ReaderData.Applications.Add(new DesFireAppData());
			// Application
			_ReaderData.Applications[0].ID = MifareDesfireEV1ChipReaderData.ConvertApplicationID(_ApplicationID);
			// Each key is registered under its own key number with a readable label. Numbers 0, 1
			// and 2 must stay distinct within the application.
			_ReaderData.Applications[0].AddKey(0, StringUtils.HexStringToByte("00000000000000000000000000000000"), "UniDesfire Application Master Key");
			_ReaderData.Applications[0].AddKey(1, StringUtils.HexStringToByte("00000000000000000000000000000000"), "UniDesfire Write und Read/Write Key");
			_ReaderData.Applications[0].AddKey(2, StringUtils.HexStringToByte("00000000000000000000000000000000"), "UniDesfire Read Key");
			// Files
			_ReaderData.Applications[0].Files.Add(new DesfireFile());
			_ReaderData.Applications[0].Files[0].FileNumber = 0;
			_ReaderData.Applications[0].Files[0].Description = "UniDesfire File";
			_ReaderData.Applications[0].Files[0].AccessRights =	0x2110;
			_ReaderData.Applications[0].Files[0].CommSettings = 0x00;

		}
		#endregion Konstruktoren und Destruktoren
	}
}
