/*
 * Holds the whole application settings tree as nested setting objects under one XMLConfig
 * subclass, and keeps that tree in step with the XML file through overrides of the base class's
 * hooks. The constructor creates every branch object and fills most of their members from the Std_
 * constants. After a file is read, CheckValidConfiguration replaces null strings and an
 * out-of-range sector number with those defaults, and moves a non-default top-level FontColor into
 * ScreenDesign. HandleUnknownElements maps loose position, zoom and orientation elements found
 * under a PrinterMars onto both of its text fragments. CopyData pulls the values of another
 * instance into this one and rebuilds the fragment lists entry by entry; ConfigDifferent ORs a
 * field-by-field comparison onto the base result; WriteToFile stamps the class version before the
 * base writes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing;

using VELSATO.Printer;
namespace VELSATO.Files
{
    /// <summary>
    /// Klasse zum Zugriff auf die Globale Konfiguration
    /// </summary>
    public class VELSATO_GlobalConfig : XMLConfig
    {
        /// <summary>
        /// The Std_ constants serve twice: the constructor uses them as initial values, and
        /// CheckValidConfiguration reuses most of the string ones as repair values when a value
        /// read from the file is null. Changing a constant therefore changes both the fresh default
        /// and the repair value. The UDP address and port constants also seed the license server
        /// fields, so those two pairs start out identical.
        /// </summary>
        private const bool Std_SendUdpStatus = false;
        private const string Std_UdpServerAddress = "127.0.0.1";
        private const int Std_UdpServerPort = 58020;

        /// <summary>
        /// The web credential defaults are empty strings. CheckValidConfiguration replaces only
        /// null, so an empty user or password that comes from the file is kept as it is and is not
        /// refilled from these constants.
        /// </summary>
        private const string Std_WebUser = "";
        private const string Std_WebPwd = "";
        private const string Std_WebUrl = "https://";
        private const bool Std_WebUseMensa = false;
        private const bool Std_WebUseHybridData = true;

        /// <summary>
        /// The reader name and the three key constants are stored exactly as written. Nothing in
        /// this class parses or checks their format. CheckValidConfiguration restores them only
        /// when the file leaves the value null, so a malformed non-null key passes through
        /// unchanged.
        /// </summary>
        private const string Std_ReaderName = "ACS ACR122 0";
        private const string Std_MifareKeyA1 = "FFFFFFFFFFFF";
        private const string Std_MifareKeyA4 = "FFFFFFFFFFFF";
        private const string Std_MifareKeyB1 = "FFFFFFFFFFFF";
        private const bool Std_WriteErxpireDateToChip = false;
        /// <summary>
        /// This is the fallback for ValidDataInSector. CheckValidConfiguration applies it whenever
        /// the value read from the file lies outside 1 to 15: 0 becomes 1 and 16 becomes 1, while 7
        /// is kept.
        /// </summary>
        private const int Std_ValidDataInSector = 1;

        /// <summary>
        /// One constant seeds both ReaderName and TkReaderName of the ContactChip branch, in the
        /// constructor and again in the null repair, so both names start out equal.
        /// </summary>
        private const string Std_ContactChipReaderName = "ACS CCID USB Reader 0";

        private const string Std_UniCode = "";
        /// <summary>
        /// These are the Customer defaults. UniCode, CardType and TextInvalid are restored from
        /// them when null. UseShortDate and BrinetorMode are bools, which cannot be null, so the
        /// file value of those two is never replaced.
        /// </summary>
        private const string Std_CardType = "STA";
        private const string Std_TextInvalid = "ungültig";
        private const bool Std_UseShortDate = false;

        private const bool Std_BrinetorMode = false;

        private const bool  Std_ShowWindow = true;
        private const bool  Std_ShowWindowBorder = false;

 	/// <summary>
 	/// These are the test and path defaults for the ValidationApp branch. The two file constants
 	/// are verbatim strings, so their backslashes are literal characters and not escape sequences.
 	/// </summary>
 	private const string Std_TestId = "";
        private const string Std_TestDatum = "";
 	private const string Std_LogfileName = @"c:\DRALEFEN-U\ValidationLog.txt";
	private const string Std_BackgroundImage = @"c:\DRALEFEN-U\Validation\screen.jpg";

        /// <summary>
        /// Std_FontColor also acts as the marker that CheckValidConfiguration compares against. A
        /// top-level FontColor that differs from it is moved into ScreenDesign.FontColor, and the
        /// top-level value is reset to this constant. InfoDesign's constructor uses the same
        /// constant as its own starting colour.
        /// </summary>
        private const string Std_FontColor = "000000";

        /// <summary>
        /// PrinterType and ChipReaderType are plain strings. The code here does not check them
        /// against any fixed set of names; it only restores them when they are null.
        /// </summary>
        private const string Std_PrinterType = "MARS";
        private const string Std_ChipReaderType = "MIFARE_MARS";

        /// <summary>
        /// The Language default is a culture name string. It is restored when the file leaves
        /// Language null.
        /// </summary>
        private const string Std_Language = "de-DE";

        // Mars Drucker Einstellung
        private const int Std_PrintEnergy = 0;
        /// <summary>
        /// These are the erase window and text placement defaults for the Mars block; they feed
        /// both ValidityText and InvalidText of PrinterMars. Std_Landscape, Std_Rotate180Degrees,
        /// Std_XPos and Std_YPos are also used for InvalidText of the Smart and EasyPrinter blocks.
        /// Std_Rotate180Degrees, Std_XPos and Std_YPos are used for CXone's InvalidText as well, so
        /// editing them moves more than the Mars text.
        /// </summary>
        private const int Std_EraseXStart = 30;
        private const int Std_EraseXEnd = 34;
        private const int Std_EraseYStart = 0;
        private const int Std_EraseYEnd = 160;
        private const bool Std_Landscape = true;
        private const bool Std_Rotate180Degrees = true;
        private const int Std_TextXZoom = 1;
        private const int Std_TextYZoom = 1;
        private const int Std_TextPitch = 1;
        private const int Std_XPos = 4;
        private const int Std_YPos = 452;

        // Smart Drucker Einstellungen
        private const int Std_Smart_PortNr = 1;
        /// <summary>
        /// The Smart serial settings are a numeric port number and a numeric rate. The EasyPrinter
        /// and CXone blocks differ: they keep a port name and a text configuration string instead.
        /// </summary>
        private const int Std_Smart_Baudrate = 57600;

        /// <summary>
        /// These int constants are assigned to uint erase properties. That compiles only because
        /// they are non-negative compile-time constants; a negative value here would be rejected by
        /// the compiler.
        /// </summary>
        private const int Std_SmartEraseXStart = 0;
        private const int Std_SmartEraseXEnd = 10;
        private const int Std_SmartEraseYStart = 0;
        private const int Std_SmartEraseYEnd = 999;

        /// <summary>
        /// Std_FontSize is a PrinterFonts enum value. It is shared by ValidityText and InvalidText
        /// of the Smart, EasyPrinter and CXone blocks.
        /// </summary>
        private const PrinterFonts Std_FontSize = PrinterFonts.Font7x9;
        private const bool Std_SmartLandscape = true;
        private const bool Std_SmartRotate180Degrees = false;
        private const int Std_SmartXPos = 30;
        private const int Std_SmartYPos = 650;

        /// <summary>
        /// DD starts disabled, with five ranges that each run from 0 to 99. Std_DD_Type is used
        /// only for the EasyPrinter block, because EasyDirectionDetection is the only one of the
        /// three DD classes with a DD_Type member.
        /// </summary>
        private const bool Std_UseDD = false;
        private const int Std_DD_Type = 0;
        private const int Std_DD_Val1_Min = 0;
        private const int Std_DD_Val2_Min = 0;
        private const int Std_DD_Val3_Min = 0;
        private const int Std_DD_Val4_Min = 0;
        private const int Std_DD_Val5_Min = 0;
        private const int Std_DD_Val1_Max = 99;
        private const int Std_DD_Val2_Max = 99;
        private const int Std_DD_Val3_Max = 99;
        private const int Std_DD_Val4_Max = 99;
        private const int Std_DD_Val5_Max = 99;

        /// <summary>
        /// This is the default ChipReaderPos. Only the Smart block has such a member.
        /// </summary>
        private const int Std_ChipReaderPos = 80;

        // Drucker Informationstext
        private const string Std_GueltigkeitName = "Gueltigkeit";
        /// <summary>
        /// These are the Name and FixText defaults for the ValidityText of all four printer blocks.
        /// CheckValidConfiguration restores both when they are null for each printer's
        /// ValidityText, but it has no such repair for InvalidText.
        /// </summary>
        private const string Std_GueltigkeitFixText = "";

        // Informationsdruck-Ungültig-Text
        private const string Std_InvalidName = "Gueltigkeit";
        /// <summary>
        /// The InvalidText defaults reuse the same Name string as the validity text and an empty
        /// FixText. They are applied only in the constructor.
        /// </summary>
        private const string Std_InvalidFixText = "";

        // EasyPrinter
        private const string Std_Easy_PortName = "COM1";
        /// <summary>
        /// The EasyPrinter port defaults are strings, and PortConfig holds the rate as text. Of
        /// these, only PortName has a null repair in CheckValidConfiguration.
        /// </summary>
        private const string Std_Easy_PortConfig = "57600";
        private const int Std_EasyEraseXStart = 0;
        private const int Std_EasyEraseXEnd = 86;
        private const int Std_EasyEraseYStart = 0;
        private const int Std_EasyEraseYEnd = 1150;
        private const bool Std_EasyLandscape = true;
        private const bool Std_EasyRotate180Degrees = false;
        private const int Std_EasyXPos = 30;
        private const int Std_EasyYPos = 650;
        /// <summary>
        /// The user display is off by default. UserDisplayType is nonetheless set to DISPLAY_DATE
        /// in the constructor, independent of this flag.
        /// </summary>
        private const bool Std_EasyUserDisplay = false;


        // CXONE
        private const string Std_CXone_PortName = "COM1";
        /// <summary>
        /// These are the CXone port and erase defaults. Only PortName is restored when null;
        /// UsePartialErase starts false.
        /// </summary>
        private const string Std_CXone_PortConfig = "9600";
        private const int Std_CXoneEraseXStart = 0;
        private const int Std_CXoneEraseXEnd = 86;
        private const int Std_CXoneEraseYStart = 0;
        private const int Std_CXoneEraseYEnd = 1150;
        private const bool Std_CXoneLandscape = true;
        private const bool Std_CXoneRotate180Degrees = false;
        private const int Std_CXoneXPos = 30;
        private const int Std_CXoneYPos = 650;
        private const bool Std_UsePartialErase = false;


        // LEGIC
        private const int Std_Legic_PortNr = 2;
        /// <summary>
        /// These are the Legic serial defaults. The two string members start empty, and
        /// CheckValidConfiguration has no null repair for them or for the numeric members.
        /// </summary>
        private const int Std_Legic_Baudrate = 9600;
        private const string Std_Legic_SC = "";
        private const string Std_Legic_SSC = "";

        //ODBC Anwendung / Datenbank
        private const bool Std_UseOdbc = false;
        /// <summary>
        /// ODBC use is off by default. The command text contains a %1% token, which this class
        /// stores verbatim and never substitutes. The command, connection name and column names are
        /// restored from these constants when null.
        /// </summary>
        private const string Std_OdbcCommand = "SELECT d_bis, 'TRUE' as Verlaengert_am from valid WHERE card_id = %1%";
        private const string Std_OdbcConnectionName = "DSN=karten";
        private const string Std_CardStateColumnName = "";
        private const string Std_MensaColumnName = "";
        private const string Std_SetDbData = "";

        /// <summary>
        /// Each branch field is created once in the constructor and exposed through a get/set
        /// property. CopyData writes into these existing objects instead of replacing them; the T2
        /// display branch is the one exception, and it is swapped for a new object.
        /// </summary>
        private Network _NetworkConfig;

        /// <summary>
        /// Struktur mit WebService Settings
        /// </summary>
        private WebService _WebServiceConfig;

        /// <summary>
        /// Struktur mit Mifare Einstellungen
        /// </summary>
        private Mifare _MifareConfig;

        /// <summary>
        /// Struktur mit Kontaktchip Einstellungen
        /// </summary>
        private ContactChip _ContactChipConfig;

        /// <summary>
        /// Struktur mit Legic Einstellungen
        /// </summary>
        private Legic _LegicConfig;

        /// <summary>
        /// Struktur mit Kunden Einstellungen
        /// </summary>
        private Customer _CustomerConfig;

        /// <summary>
        /// Strruktur mit gemeinsamen Validierungs-Einstellungen
        /// </summary>
        // ClassVersion 13
        private ValidationApp _ValidationAppConfig;

        /// <summary>
        /// Struktur mit Drucker-Einstellungen
        /// </summary>
        private PrinterMars _MarsConfig;

        /// <summary>
        /// Struktur mit Drucker-Einstellungen
        /// </summary>
        private PrinterSmart _SmartConfig;

        /// <summary>
        /// Holds the EasyPrinter branch. Besides the shared printer layout, it carries
        /// PrinterSetting and the hopper, reader, audio and encipher flags.
        /// </summary>
        private PrinterEasyPrinter _EasyConfig;

        /// <summary>
        /// Holds the CXone branch. Its validity and invalid texts are EasyPrinterTextFragment
        /// objects, but its additional texts are CXoneTextFragment objects.
        /// </summary>
        private PrinterCXone _CXoneConfig;

        /// <summary>
        /// Struktur mit ODBC Einstellungen
        /// </summary>
        private ODBC _OdbcConfig;

        /// <summary>
        /// Struktur Anzeige Einstellungen
        /// </summary>
        private DisplaySettings _DisplaySettingsConfig;

        /// <summary>
        ///  Struktur mit T2 Einstellungen
        /// </summary>
        private T2DisplaySettings _T2DisplayConfig;

        // Properties
        public T2DisplaySettings T2DisplayConfig { get { return this._T2DisplayConfig; } set { this._T2DisplayConfig = value; } }
        /// <summary>
        /// The branch setters allow whole objects to be replaced from outside.
        /// CheckValidConfiguration, CopyData and ConfigDifferent dereference each branch without a
        /// null check, so every branch reference has to stay non-null whenever any of them runs.
        /// </summary>
        public Network NetworkConfig { get { return this._NetworkConfig; } set { this._NetworkConfig = value; } }
        /// <summary>
        /// Gibt die WebService Einstellungen zurück
        /// </summary>
        public WebService WebServiceConfig { get { return this._WebServiceConfig; } set { this._WebServiceConfig = value; } }
        /// <summary>
        /// Gibt die Mifare Einstellungen zurück
        /// </summary>
        public Mifare MifareConfig { get { return this._MifareConfig; } set { this._MifareConfig = value; } }
        /// <summary>
        /// Gibt die Kontaktchip Einstellungen zurück
        /// </summary>
        public ContactChip ContactChipConfig { get { return this._ContactChipConfig; } set { this._ContactChipConfig = value; } }
        /// <summary>
        /// Gibt die Legic Einstellungen zurück
        /// </summary>
        public Legic LegicConfig { get { return this._LegicConfig; } set { this._LegicConfig = value; } }
        /// <summary>
        /// Gibt die allgemeinen Anwendungs-Einstellungen zurück
        /// </summary>
        public ValidationApp ValidationAppConfig { get { return this._ValidationAppConfig; } set { this._ValidationAppConfig = value; } }
        /// <summary>
        /// Gibt die Kunden Einstellungen zurück
        /// </summary>
        public Customer CustomerConfig { get { return this._CustomerConfig; } set { this._CustomerConfig = value; } }
        /// <summary>
        /// Gibt die Mars-Drucker Einstellungen zurück
        /// </summary>
        public PrinterMars MarsConfig { get { return this._MarsConfig; } set { this._MarsConfig = value; } }
        /// <summary>
        /// Gibt die Smart-Drucker Einstellungen zurück
        /// </summary>
        public PrinterSmart SmartConfig { get { return this._SmartConfig; } set { this._SmartConfig = value; } }

        /// <summary>
        /// EasyConfig exposes the branch that ConfigDifferent compares most widely: layout, DD with
        /// DD_Type, PrinterSetting, the user display and the hardware flags.
        /// </summary>
        public PrinterEasyPrinter EasyConfig { get { return this._EasyConfig; } set { this._EasyConfig = value; } }

        /// <summary>
        /// CXoneConfig exposes the branch object itself. Callers that change it change the live
        /// settings of this instance.
        /// </summary>
        public PrinterCXone CXoneConfig { get { return this._CXoneConfig; } set { this._CXoneConfig = value; } }

        /// <summary>
        /// Gibt die ODBC Einstellungen zurück
        /// </summary>
        public ODBC OdbcConfig { get { return this._OdbcConfig; } set { this._OdbcConfig = value; } }
        /// <summary>
        /// DisplaySettingsConfig exposes the branch whose text values CheckValidConfiguration turns
        /// from null into string.Empty.
        /// </summary>
        public DisplaySettings DisplaySettingsConfig { get { return this._DisplaySettingsConfig; } set { this._DisplaySettingsConfig = value; } }

        #region public Functions

        /// <summary>
        /// Der Konstruktor der Config-Klasse mit der Versionswertzuweisung
        /// </summary>
        public VELSATO_GlobalConfig()
        {
			// _ClassVersion is set first. WriteToFile later copies it into _ConfigVersion, so 13
			// is the version this class stamps on files. Each branch below is created before its
			// members are set. Nested objects such as UnlimitedCard, ValidationDataLink,
			// ScreenDesign and the text fragments already exist because their owners' constructors
			// create them, which is why the lines below can assign into them directly.
			_ClassVersion = 13;
            // The license server address and port reuse the UDP constants, so a fresh
            // configuration points both services at the same endpoint.
            this._NetworkConfig = new Network();
            this._NetworkConfig.SendUdpStatus = Std_SendUdpStatus;
            this._NetworkConfig.UdpServerAddress = Std_UdpServerAddress;
            this._NetworkConfig.UdpServerPort = Std_UdpServerPort;
            this._NetworkConfig.LicenseServerAddress = Std_UdpServerAddress;
            this._NetworkConfig.LicenseServerPort = Std_UdpServerPort;

            // WebServiceType is set to UniCardServiceV2 directly, without a Std_ constant. Because
            // it is an enum value and cannot be null, CheckValidConfiguration has no repair for
            // it.
            this._WebServiceConfig = new WebService(); this._WebServiceConfig.WebUser = Std_WebUser;
            this._WebServiceConfig.WebPwd = Std_WebPwd; this._WebServiceConfig.WebUrl = Std_WebUrl;
            this._WebServiceConfig.UseMensa = Std_WebUseMensa;this._WebServiceConfig.UseHybridData = Std_WebUseHybridData;
            this._WebServiceConfig.WebServiceType = VELSATO.WebService.WebServiceTypes.UniCardServiceV2;

            // The Mifare branch takes the reader name, the three keys, the expiry flag and the
            // sector number from their Std_ values.
            this._MifareConfig = new Mifare();
            this._MifareConfig.ReaderName = Std_ReaderName;
            this._MifareConfig.MifareKeyA1 = Std_MifareKeyA1;
            this._MifareConfig.MifareKeyA4 = Std_MifareKeyA4;
            this._MifareConfig.MifareKeyB1 = Std_MifareKeyB1;
            this._MifareConfig.WriteExpireDateToChip = Std_WriteErxpireDateToChip;
            this._MifareConfig.ValidDataInSector = Std_ValidDataInSector;

            // The ContactChip branch sets both reader names from one constant.
            this._ContactChipConfig = new ContactChip();
            this._ContactChipConfig.ReaderName = Std_ContactChipReaderName;
            this._ContactChipConfig.TkReaderName = Std_ContactChipReaderName;

            // The EduCard strings start as empty strings, not null, so that CopyData and
            // ConfigDifferent see the same empty value CheckValidConfiguration would set.
            this._ContactChipConfig.CodeEduCardChip = false;
            this._ContactChipConfig.EduCardKlasse = "";
            this._ContactChipConfig.EduCardValidFrom = "";
            this._ContactChipConfig.EduCardValidTo = "";

            // The Legic branch takes port, rate and the two strings from their Std_ constants;
            // ReaderMode starts at the literal 0.
            this._LegicConfig = new Legic();
            this._LegicConfig.PortNr = Std_Legic_PortNr;
            this._LegicConfig.Baudrate = Std_Legic_Baudrate;
            this._LegicConfig.SC = Std_Legic_SC;
            this._LegicConfig.SSC = Std_Legic_SSC;
            this._LegicConfig.ReaderMode = 0;

            // The Customer branch gets its strings from Std_ constants, while ChipDefekt starts as
            // an empty string.
            this._CustomerConfig = new Customer();
            this._CustomerConfig.UniCode = Std_UniCode;
            this._CustomerConfig.CardType = Std_CardType;
            this._CustomerConfig.TextInvalid = Std_TextInvalid;
            this._CustomerConfig.ChipDefekt = "";
            this._CustomerConfig.UseShortDate = Std_UseShortDate;

            // UnlimitedCard exists here because Customer's constructor creates it. The two texts
            // set on it are the same literals that CheckValidConfiguration restores when they are
            // null, so both places must change together.
            this._CustomerConfig.ReverseUID = false;
            this._CustomerConfig.BrinetorMode = Std_BrinetorMode;
            this._CustomerConfig.UnlimitedCard.ConvertedCardText = "Unbefristet";
            this._CustomerConfig.UnlimitedCard.DatabaseValidityText = "31.12.2200";

            // The ValidationApp branch takes its window, test, path, printer and reader values
            // from their Std_ constants.
            this._ValidationAppConfig = new ValidationApp();
            this._ValidationAppConfig.ShowWindow = Std_ShowWindow;
            this._ValidationAppConfig.ShowWindowBorder = Std_ShowWindowBorder;
            // AutoFrontBack is also set to false by ValidationApp's own constructor, so this line
            // repeats that value.
            this._ValidationAppConfig.AutoFrontBack = false;
            this._ValidationAppConfig.TestId = Std_TestId;
            this._ValidationAppConfig.TestDatum = Std_TestDatum;
            this._ValidationAppConfig.LogfileName = Std_LogfileName;
            this._ValidationAppConfig.BackgroundImage = Std_BackgroundImage;
            // ErrorScreen has no Std_ constant. The empty string is its starting value here and
            // also its null repair value.
            this._ValidationAppConfig.ErrorScreen = "";
            this._ValidationAppConfig.PrinterType = Std_PrinterType;
            this._ValidationAppConfig.ChipReaderType = Std_ChipReaderType;
            // -1 repeats the value ValidationApp's constructor already sets for
            // ChipReaderCardNrDigits.
            this._ValidationAppConfig.ChipReaderCardNrDigits = -1;
            this._ValidationAppConfig.FontColor = Std_FontColor;
            this._ValidationAppConfig.Language = Std_Language;
            // The ValidationDataLink entry was created by ValidationApp's constructor. These two
            // lines select rfIDField and CHIPID as the default pairing; nothing else in this class
            // sets that pairing.
            this._ValidationAppConfig.ValidationDataLink.DatabaseField = VELSATO.WebService.CardByIDRequestType.rfIDField;
            this._ValidationAppConfig.ValidationDataLink.CardMemory = RFID.ValidationDataField.CHIPID;

            // The Mars branch sets the erase window first, then gives ValidityText and InvalidText
            // identical placement, zoom, pitch and orientation values.
            this._MarsConfig = new PrinterMars();
            this._MarsConfig.PrintEnergy = Std_PrintEnergy;
            this._MarsConfig.EraseXStart = Std_EraseXStart;
            this._MarsConfig.EraseXEnd = Std_EraseXEnd;
            this._MarsConfig.EraseYStart = Std_EraseYStart;
            this._MarsConfig.EraseYEnd = Std_EraseYEnd;
            this._MarsConfig.ValidityText.Name = Std_GueltigkeitName;
            this._MarsConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            this._MarsConfig.ValidityText.Landscape = Std_Landscape;
            this._MarsConfig.ValidityText.Rotate180Degrees = Std_Rotate180Degrees;
            this._MarsConfig.ValidityText.TextXZoom = Std_TextXZoom;
            this._MarsConfig.ValidityText.TextYZoom = Std_TextYZoom;
            this._MarsConfig.ValidityText.TextPitch = Std_TextPitch;
            this._MarsConfig.ValidityText.XPos = Std_XPos;
            this._MarsConfig.ValidityText.YPos = Std_YPos;
            this._MarsConfig.InvalidText.Name = Std_InvalidName;
            this._MarsConfig.InvalidText.FixText = Std_InvalidFixText;
            this._MarsConfig.InvalidText.Landscape = Std_Landscape;
            this._MarsConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            this._MarsConfig.InvalidText.TextXZoom = Std_TextXZoom;
            this._MarsConfig.InvalidText.TextYZoom = Std_TextYZoom;
            this._MarsConfig.InvalidText.TextPitch = Std_TextPitch;
            this._MarsConfig.InvalidText.XPos = Std_XPos;
            this._MarsConfig.InvalidText.YPos = Std_YPos;

            // The Smart branch sets the port and erase window, then the validity text, the DD
            // ranges, ChipReaderPos and the invalid text.
            this._SmartConfig = new PrinterSmart();
            this._SmartConfig.PortNr = Std_Smart_PortNr;
            this._SmartConfig.Baudrate = Std_Smart_Baudrate;
            this._SmartConfig.EraseXStart = Std_SmartEraseXStart;
            this._SmartConfig.EraseXEnd = Std_SmartEraseXEnd;
            this._SmartConfig.EraseYStart = Std_SmartEraseYStart;
            this._SmartConfig.EraseYEnd = Std_SmartEraseYEnd;
            this._SmartConfig.ValidityText.Name = Std_GueltigkeitName;
            this._SmartConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            // FontSize is set from the shared PrinterFonts constant.
            this._SmartConfig.ValidityText.FontSize = Std_FontSize;
            this._SmartConfig.ValidityText.Landscape = Std_SmartLandscape;
            this._SmartConfig.ValidityText.Rotate180Degrees = Std_SmartRotate180Degrees;
            this._SmartConfig.ValidityText.XPos = Std_SmartXPos;
            this._SmartConfig.ValidityText.YPos = Std_SmartYPos;
            // The DD ranges are copied from the shared Std_DD_ constants. No DD_Type is set
            // because the Smart DirectionDetection class has none.
            this._SmartConfig.DD_Settings.UseDD = Std_UseDD;
            this._SmartConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            this._SmartConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            this._SmartConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            this._SmartConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            this._SmartConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            this._SmartConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            this._SmartConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            this._SmartConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            this._SmartConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            this._SmartConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;
            this._SmartConfig.ChipReaderPos = Std_ChipReaderPos;
            // The invalid text takes the Mars placement constants and not the Smart ones. Its
            // defaults therefore differ from the validity text's: InvalidText starts at XPos 4,
            // YPos 452 with Rotate180Degrees true, while ValidityText starts at XPos 30, YPos 650
            // with Rotate180Degrees false.
            this._SmartConfig.InvalidText.Name = Std_InvalidName;
            this._SmartConfig.InvalidText.FixText = Std_InvalidFixText;
            this._SmartConfig.InvalidText.Landscape = Std_Landscape;
            this._SmartConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            this._SmartConfig.InvalidText.XPos = Std_XPos;
            this._SmartConfig.InvalidText.YPos = Std_YPos;
            this._SmartConfig.InvalidText.FontSize = Std_FontSize;

            // The EasyPrinter branch sets the port name and config text, the erase window and the
            // validity text from the Easy constants.
            this._EasyConfig = new PrinterEasyPrinter();
            this._EasyConfig.PortName = Std_Easy_PortName;
            this._EasyConfig.PortConfig = Std_Easy_PortConfig;
            this._EasyConfig.EraseXStart = Std_EasyEraseXStart;
            this._EasyConfig.EraseXEnd = Std_EasyEraseXEnd;
            this._EasyConfig.EraseYStart = Std_EasyEraseYStart;
            this._EasyConfig.EraseYEnd = Std_EasyEraseYEnd;
            this._EasyConfig.ValidityText.Name = Std_GueltigkeitName;
            this._EasyConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            this._EasyConfig.ValidityText.FontSize = Std_FontSize;
            this._EasyConfig.ValidityText.Landscape = Std_EasyLandscape;
            this._EasyConfig.ValidityText.Rotate180Degrees = Std_EasyRotate180Degrees;
            this._EasyConfig.ValidityText.XPos = Std_EasyXPos;
            this._EasyConfig.ValidityText.YPos = Std_EasyYPos;
            // This DD block also sets DD_Type, which only EasyDirectionDetection carries.
            this._EasyConfig.DD_Settings.UseDD = Std_UseDD;
            this._EasyConfig.DD_Settings.DD_Type = Std_DD_Type;
            this._EasyConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            this._EasyConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            this._EasyConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            this._EasyConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            this._EasyConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            this._EasyConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            this._EasyConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            this._EasyConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            this._EasyConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            this._EasyConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;
            // As in the Smart block, InvalidText takes the Mars placement constants: XPos 4, YPos
            // 452, Landscape true, Rotate180Degrees true.
            this._EasyConfig.InvalidText.Name = Std_InvalidName;
            this._EasyConfig.InvalidText.FixText = Std_InvalidFixText;
            this._EasyConfig.InvalidText.Landscape = Std_Landscape;
            this._EasyConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            this._EasyConfig.InvalidText.XPos = Std_XPos;
            this._EasyConfig.InvalidText.YPos = Std_YPos;
            this._EasyConfig.InvalidText.FontSize = Std_FontSize;
            // The user display starts off, with DISPLAY_DATE as its type. PrinterSetting keeps the
            // values of the PrinterSettings constructor, because nothing here overrides them.
            this._EasyConfig.UserDisplay = Std_EasyUserDisplay;
            this._EasyConfig.UserDisplayType = PrinterDisplayTypes.DISPLAY_DATE;

            // The CXone branch sets the port, the erase window and the validity text from the
            // CXone constants.
            this._CXoneConfig = new PrinterCXone();
            this._CXoneConfig.PortName = Std_CXone_PortName;
            this._CXoneConfig.PortConfig = Std_CXone_PortConfig;
            this._CXoneConfig.EraseXStart = Std_CXoneEraseXStart;
            this._CXoneConfig.EraseXEnd = Std_CXoneEraseXEnd;
            this._CXoneConfig.EraseYStart = Std_CXoneEraseYStart;
            this._CXoneConfig.EraseYEnd = Std_CXoneEraseYEnd;
            this._CXoneConfig.ValidityText.Name = Std_GueltigkeitName;
            this._CXoneConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            this._CXoneConfig.ValidityText.FontSize = Std_FontSize;
            this._CXoneConfig.ValidityText.Landscape = Std_CXoneLandscape;
            this._CXoneConfig.ValidityText.Rotate180Degrees = Std_CXoneRotate180Degrees;
            this._CXoneConfig.ValidityText.XPos = Std_CXoneXPos;
            this._CXoneConfig.ValidityText.YPos = Std_CXoneYPos;
            // The DD ranges are set as for Smart, with no type member.
            this._CXoneConfig.DD_Settings.UseDD = Std_UseDD;
            this._CXoneConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            this._CXoneConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            this._CXoneConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            this._CXoneConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            this._CXoneConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            this._CXoneConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            this._CXoneConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            this._CXoneConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            this._CXoneConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            this._CXoneConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;
            // InvalidText mixes sources. Landscape comes from the CXone constant, while
            // Rotate180Degrees, XPos and YPos come from the Mars constants, giving true, 4 and
            // 452.
            this._CXoneConfig.InvalidText.Name = Std_InvalidName;
            this._CXoneConfig.InvalidText.FixText = Std_InvalidFixText;
            this._CXoneConfig.InvalidText.Landscape = Std_CXoneLandscape;
            this._CXoneConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            this._CXoneConfig.InvalidText.XPos = Std_XPos;
            this._CXoneConfig.InvalidText.YPos = Std_YPos;
            this._CXoneConfig.InvalidText.FontSize = Std_FontSize;
            // UsePartialErase starts false. CXone has no image list to initialise.
            this._CXoneConfig.UsePartialErase = Std_UsePartialErase;

            // The ODBC branch takes the use flag, command, connection name and the column or data
            // strings from their Std_ constants.
            this._OdbcConfig = new ODBC();
            this._OdbcConfig.UseOdbc = Std_UseOdbc;
            this._OdbcConfig.ODBC_Command = Std_OdbcCommand;
            this._OdbcConfig.ODBC_ConnectionName = Std_OdbcConnectionName;
            this._OdbcConfig.MensaColumnName = Std_MensaColumnName;
            this._OdbcConfig.CardStateColumnName = Std_CardStateColumnName;
            this._OdbcConfig.SetDbData = Std_SetDbData;

            // All display texts start empty, which is also their null repair value.
            // ShowNonCompatibleCardMessageOnEnd starts true.
            this._DisplaySettingsConfig = new DisplaySettings();
            this._DisplaySettingsConfig.TextWaitForCard = @"";
            this._DisplaySettingsConfig.TextCardPrinted = @"";
            this._DisplaySettingsConfig.TextDatabaseQuery = @"";
            this._DisplaySettingsConfig.TextInvalidCard = @"";
            this._DisplaySettingsConfig.TextPrintCard = @"";
            this._DisplaySettingsConfig.TextReadCard = @"";
            this._DisplaySettingsConfig.TextTakeCard = @"";
            this._DisplaySettingsConfig.TextNonPrintedCard = @"";
            this._DisplaySettingsConfig.TextChipDefekt = @"";
            this._DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd = true;

            // The T2 branch uses whatever the parameterless T2DisplaySettings constructor sets. No
            // Std_ values are applied to it.
            this._T2DisplayConfig = new T2DisplaySettings();
        }

        /// <summary>
        /// Der Destructor der Config-Klasse mit der Referenznullung
        /// </summary>
        ~VELSATO_GlobalConfig()
        {
            // The finalizer runs when the garbage collector finalizes the instance. It sets nine
            // branch references to null; the Network, Legic, ODBC, display and T2 references are
            // left as they are.
            this._WebServiceConfig = null;
            this._MifareConfig = null;
            this._ContactChipConfig = null;
            this._CustomerConfig = null;
            this._ValidationAppConfig = null;
            this._MarsConfig = null;
            this._SmartConfig = null;
            this._EasyConfig = null;
            this._CXoneConfig = null;
        }
        #endregion

        #region internal functions

        /// <summary>
        /// Diese Funktion wird nach dem Einlesen der Datei aus aufgerufen um ungültige Werte zu überschreiben
        /// </summary>
        protected override void CheckValidConfiguration()
        {
            // Wenn ein String nicht gefüllt ist, wird er mit dem Default-Wert aufgefüllt
            if (this._NetworkConfig.UdpServerAddress == null) { this._NetworkConfig.UdpServerAddress = Std_UdpServerAddress; }
            // LicenseServerAddress falls back to the UDP address constant, as in the constructor.
            // This method replaces only null: an empty string passes, and the integer ports are
            // taken as they were read.
            if (this._NetworkConfig.LicenseServerAddress == null) { this._NetworkConfig.LicenseServerAddress = Std_UdpServerAddress; }
            // A null web user, password or URL is replaced by its Std_ value. An empty value from
            // the file stays empty.
            if (this._WebServiceConfig.WebUser == null) { this._WebServiceConfig.WebUser = Std_WebUser; }
            if (this._WebServiceConfig.WebPwd == null) { this._WebServiceConfig.WebPwd = Std_WebPwd; }
            if (this._WebServiceConfig.WebUrl == null) { this._WebServiceConfig.WebUrl = Std_WebUrl; }

            // Each reader name is restored separately, but both come from the same constant.
            if (this._ContactChipConfig.ReaderName == null) { this._ContactChipConfig.ReaderName = Std_ContactChipReaderName; }
            if (this._ContactChipConfig.TkReaderName == null) { this._ContactChipConfig.TkReaderName = Std_ContactChipReaderName; }

            // The EduCard strings are reset to empty strings, the same value the constructor uses.
            if (this._ContactChipConfig.EduCardKlasse == null) { this._ContactChipConfig.EduCardKlasse = ""; }
            if (this._ContactChipConfig.EduCardValidFrom == null) { this._ContactChipConfig.EduCardValidFrom = ""; }
            if (this._ContactChipConfig.EduCardValidTo == null) { this._ContactChipConfig.EduCardValidTo = ""; }

            // The reader name and the three keys are restored only when null. Their content is not
            // checked.
            if (this._MifareConfig.ReaderName == null) { this._MifareConfig.ReaderName = Std_ReaderName; }
            if (this._MifareConfig.MifareKeyA1 == null) { this._MifareConfig.MifareKeyA1 = Std_MifareKeyA1; }
            if (this._MifareConfig.MifareKeyA4 == null) { this._MifareConfig.MifareKeyA4 = Std_MifareKeyA4; }
            if (this._MifareConfig.MifareKeyB1 == null) { this._MifareConfig.MifareKeyB1 = Std_MifareKeyB1; }
            // ValidDataInSector is a uint, so negative values cannot occur. Any value from 0, or
            // from 16 up to uint.MaxValue, is reset to 1; values 1 through 15 are kept. For
            // example, 15 stays 15 and 16 becomes 1.
            if (this._MifareConfig.ValidDataInSector < 1 || this._MifareConfig.ValidDataInSector > 15) { this._MifareConfig.ValidDataInSector = Std_ValidDataInSector; }

            // The Customer strings are restored from their Std_ values when null.
            if (this._CustomerConfig.UniCode == null) { this._CustomerConfig.UniCode = Std_UniCode; }
            if (this._CustomerConfig.CardType == null) { this._CustomerConfig.CardType = Std_CardType; }
            if (this._CustomerConfig.TextInvalid == null) { this._CustomerConfig.TextInvalid = Std_TextInvalid; }
            // ChipDefekt has no Std_ constant; the empty string is used both here and in the
            // constructor.
            if (this._CustomerConfig.ChipDefekt == null) { this._CustomerConfig.ChipDefekt = ""; }

	        // The ValidationApp strings are repaired one by one: test id and date, log file,
	        // background image and error screen.
	        if (this._ValidationAppConfig.TestId == null) { this._ValidationAppConfig.TestId = Std_TestId; }
            if (this._ValidationAppConfig.TestDatum == null) { this._ValidationAppConfig.TestDatum = Std_TestDatum; }
            if (this._ValidationAppConfig.LogfileName == null) { this._ValidationAppConfig.LogfileName = Std_LogfileName; }
            if (this._ValidationAppConfig.BackgroundImage == null) { this._ValidationAppConfig.BackgroundImage = Std_BackgroundImage; }
            if (this._ValidationAppConfig.ErrorScreen == null) { this._ValidationAppConfig.ErrorScreen = ""; }
            // This null repair must run before the FontColor move below. A null becomes
            // Std_FontColor and then compares equal, so nothing is moved. In the other order, null
            // would count as different and would be copied into ScreenDesign.FontColor.
            if (this._ValidationAppConfig.FontColor == null) { this._ValidationAppConfig.FontColor = Std_FontColor; }

            // A top-level FontColor that is not the default is taken over as the screen design
            // colour. For example, a file value of "FF0000" leaves ScreenDesign.FontColor at
            // "FF0000" and FontColor at Std_FontColor. This overwrites any ScreenDesign.FontColor
            // read from the file, and afterwards the top-level value held in this object equals
            // Std_FontColor whatever the input was.
            if (this._ValidationAppConfig.FontColor != Std_FontColor)
            {
                this._ValidationAppConfig.ScreenDesign.FontColor = this._ValidationAppConfig.FontColor;
                this._ValidationAppConfig.FontColor = Std_FontColor;
            }

            // PrinterType and ChipReaderType get their Std_ names back when null. Unknown names
            // are not rejected here.
            if (this._ValidationAppConfig.PrinterType == null) { this._ValidationAppConfig.PrinterType = Std_PrinterType; }
            if (this._ValidationAppConfig.ChipReaderType == null) { this._ValidationAppConfig.ChipReaderType = Std_ChipReaderType; }

            // Language falls back to the Std_ culture name when null.
            if (this._ValidationAppConfig.Language == null) { this._ValidationAppConfig.Language = Std_Language; }

            // A missing ValidationDataLink is replaced by a new entry so that CopyData and
            // ConfigDifferent can read its fields. The new entry has whatever
            // ValidationDataLinkEntry's constructor sets, not the rfIDField and CHIPID pairing
            // assigned in this class's constructor.
            if (this._ValidationAppConfig.ValidationDataLink == null) { this._ValidationAppConfig.ValidationDataLink = new ValidationDataLinkEntry(); }

            // For the printer blocks, only the validity text's Name and FixText are repaired,
            // starting with Smart.
            if (this._SmartConfig.ValidityText.Name == null) { this._SmartConfig.ValidityText.Name = Std_GueltigkeitName; }
            if (this._SmartConfig.ValidityText.FixText == null) { this._SmartConfig.ValidityText.FixText = Std_GueltigkeitFixText; }

            // For EasyPrinter, PortName is repaired along with the validity text strings.
            // PortConfig is not.
            if (this._EasyConfig.PortName == null) { this._EasyConfig.PortName = Std_Easy_PortName; }
            if (this._EasyConfig.ValidityText.Name == null) { this._EasyConfig.ValidityText.Name = Std_GueltigkeitName; }
            if (this._EasyConfig.ValidityText.FixText == null) { this._EasyConfig.ValidityText.FixText = Std_GueltigkeitFixText; }

            // For CXone, the repairs mirror the EasyPrinter ones: port name and validity text
            // strings.
            if (this._CXoneConfig.PortName == null) { this._CXoneConfig.PortName = Std_CXone_PortName; }
            if (this._CXoneConfig.ValidityText.Name == null) { this._CXoneConfig.ValidityText.Name = Std_GueltigkeitName; }
            if (this._CXoneConfig.ValidityText.FixText == null) { this._CXoneConfig.ValidityText.FixText = Std_GueltigkeitFixText; }

            // For Mars there is no port to repair, so only the validity text strings are handled.
            if (this._MarsConfig.ValidityText.Name == null) { this._MarsConfig.ValidityText.Name = Std_GueltigkeitName; }
            if (this._MarsConfig.ValidityText.FixText == null) { this._MarsConfig.ValidityText.FixText = Std_GueltigkeitFixText; }

            // The five ODBC strings are restored from their Std_ values. UseOdbc is a bool and is
            // left as read.
            if (this._OdbcConfig.ODBC_Command == null) { this._OdbcConfig.ODBC_Command = Std_OdbcCommand; }
            if (this._OdbcConfig.ODBC_ConnectionName == null) { this._OdbcConfig.ODBC_ConnectionName = Std_OdbcConnectionName; }
            if (this._OdbcConfig.CardStateColumnName == null) { this._OdbcConfig.CardStateColumnName = Std_CardStateColumnName; }
            if (this._OdbcConfig.MensaColumnName == null) { this._OdbcConfig.MensaColumnName = Std_MensaColumnName; }
            if (this._OdbcConfig.SetDbData == null) { this._OdbcConfig.SetDbData = Std_SetDbData; }

            // Every display text that is null becomes string.Empty.
            // ShowNonCompatibleCardMessageOnEnd is a bool and needs no repair.
            if (this._DisplaySettingsConfig.TextCardPrinted == null) { this._DisplaySettingsConfig.TextCardPrinted = string.Empty; }
            if (this._DisplaySettingsConfig.TextDatabaseQuery == null) { this._DisplaySettingsConfig.TextDatabaseQuery = string.Empty; }
            if (this._DisplaySettingsConfig.TextInvalidCard == null) { this._DisplaySettingsConfig.TextInvalidCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextPrintCard == null) { this._DisplaySettingsConfig.TextPrintCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextReadCard == null) { this._DisplaySettingsConfig.TextReadCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextWaitForCard == null) { this._DisplaySettingsConfig.TextWaitForCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextTakeCard == null) { this._DisplaySettingsConfig.TextTakeCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextNonPrintedCard == null) { this._DisplaySettingsConfig.TextNonPrintedCard = string.Empty; }
            if (this._DisplaySettingsConfig.TextChipDefekt == null) { this._DisplaySettingsConfig.TextChipDefekt = string.Empty; }

            // The two UnlimitedCard texts are restored with the same literals the constructor
            // uses, so a change to either literal has to be made in both places.
            if (this._CustomerConfig.UnlimitedCard.ConvertedCardText == null) { this._CustomerConfig.UnlimitedCard.ConvertedCardText = "Unbefristet"; }
            if (this._CustomerConfig.UnlimitedCard.DatabaseValidityText == null) { this._CustomerConfig.UnlimitedCard.DatabaseValidityText = "31.12.2200"; }
        }

        /// <summary>
        /// Diese Prozedur kopiert die Daten in die übergebene Config.
        /// </summary>
        /// <param name="c">Kopierziel</param>
        public override void CopyData(XMLConfig c)
        {
            // Values flow from c into this instance; c is only read. The cast comes first, so
            // passing any other XMLConfig subtype throws InvalidCastException before base.CopyData
            // runs and before any field of this instance changes.
            VELSATO_GlobalConfig config = (VELSATO_GlobalConfig)c;

            // The base fields are copied before the branch values of this class.
            base.CopyData(c);
            // The Network values are copied member by member into this instance's existing Network
            // object.
            this._NetworkConfig.SendUdpStatus = config.NetworkConfig.SendUdpStatus;
            this._NetworkConfig.UdpServerAddress = config.NetworkConfig.UdpServerAddress;
            this._NetworkConfig.UdpServerPort = config.NetworkConfig.UdpServerPort;
            this._NetworkConfig.LicenseServerAddress = config.NetworkConfig.LicenseServerAddress;
            this._NetworkConfig.LicenseServerPort = config.NetworkConfig.LicenseServerPort;

            // All six web service members are copied, including WebServiceType.
            this._WebServiceConfig.WebUser = config.WebServiceConfig.WebUser;
            this._WebServiceConfig.WebPwd = config.WebServiceConfig.WebPwd;
            this._WebServiceConfig.WebUrl = config.WebServiceConfig.WebUrl;
            this._WebServiceConfig.UseMensa = config.WebServiceConfig.UseMensa;
            this._WebServiceConfig.UseHybridData = config.WebServiceConfig.UseHybridData;
            this._WebServiceConfig.WebServiceType = config.WebServiceConfig.WebServiceType;

            // ValidDataInSector is copied as it is, without the 1 to 15 range rule that
            // CheckValidConfiguration applies.
            this._MifareConfig.ReaderName = config.MifareConfig.ReaderName;
            this._MifareConfig.MifareKeyA1 = config.MifareConfig.MifareKeyA1;
            this._MifareConfig.MifareKeyA4 = config.MifareConfig.MifareKeyA4;
            this._MifareConfig.MifareKeyB1 = config.MifareConfig.MifareKeyB1;
            this._MifareConfig.WriteExpireDateToChip = config.MifareConfig.WriteExpireDateToChip;
            this._MifareConfig.ValidDataInSector = config.MifareConfig.ValidDataInSector;

            // Both reader names and the four EduCard members are copied.
            this._ContactChipConfig.ReaderName = config.ContactChipConfig.ReaderName;
            this._ContactChipConfig.TkReaderName = config.ContactChipConfig.TkReaderName;
            this._ContactChipConfig.CodeEduCardChip = config.ContactChipConfig.CodeEduCardChip;
            this._ContactChipConfig.EduCardKlasse = config.ContactChipConfig.EduCardKlasse;
            this._ContactChipConfig.EduCardValidFrom = config.ContactChipConfig.EduCardValidFrom;
            this._ContactChipConfig.EduCardValidTo = config.ContactChipConfig.EduCardValidTo;

            // All five Legic members are copied.
            this._LegicConfig.PortNr = config.LegicConfig.PortNr;
            this._LegicConfig.Baudrate = config.LegicConfig.Baudrate;
            this._LegicConfig.SC = config.LegicConfig.SC;
            this._LegicConfig.SSC = config.LegicConfig.SSC;
            this._LegicConfig.ReaderMode = config.LegicConfig.ReaderMode;

            // The Customer values are written into the existing Customer object. The UnlimitedCard
            // texts further down go into this instance's own UnlimitedCard object, which is not
            // replaced.
            this._CustomerConfig.UniCode = config.CustomerConfig.UniCode;
            this._CustomerConfig.CardType = config.CustomerConfig.CardType;
            this._CustomerConfig.TextInvalid = config.CustomerConfig.TextInvalid;
            this._CustomerConfig.ChipDefekt = config.CustomerConfig.ChipDefekt;
            this._CustomerConfig.UseShortDate = config.CustomerConfig.UseShortDate;
            this._CustomerConfig.ReverseUID = config.CustomerConfig.ReverseUID;
            // config._CustomerConfig is the same object that config.CustomerConfig returns, so
            // mixing the field and the property here reads the same data.
            this._CustomerConfig.BrinetorMode = config._CustomerConfig.BrinetorMode;
            this._CustomerConfig.UnlimitedCard.ConvertedCardText = config.CustomerConfig.UnlimitedCard.ConvertedCardText;
            this._CustomerConfig.UnlimitedCard.DatabaseValidityText = config.CustomerConfig.UnlimitedCard.DatabaseValidityText;

            // The ValidationApp members are copied one by one into the existing object.
            this._ValidationAppConfig.ShowWindow = config.ValidationAppConfig.ShowWindow;
	        this._ValidationAppConfig.ShowWindowBorder = config.ValidationAppConfig.ShowWindowBorder;
            this._ValidationAppConfig.AutoFrontBack = config.ValidationAppConfig.AutoFrontBack;
            this._ValidationAppConfig.TestId = config.ValidationAppConfig.TestId;
            this._ValidationAppConfig.TestDatum = config.ValidationAppConfig.TestDatum;
            this._ValidationAppConfig.LogfileName = config.ValidationAppConfig.LogfileName;
            this._ValidationAppConfig.BackgroundImage = config.ValidationAppConfig.BackgroundImage;
            this._ValidationAppConfig.ErrorScreen = config.ValidationAppConfig.ErrorScreen;
            this._ValidationAppConfig.PrinterType = config.ValidationAppConfig.PrinterType;
            this._ValidationAppConfig.ChipReaderType = config.ValidationAppConfig.ChipReaderType;
            this._ValidationAppConfig.ChipReaderCardNrDigits = config.ValidationAppConfig.ChipReaderCardNrDigits;
            // The top-level FontColor is copied raw, without the move into ScreenDesign that
            // CheckValidConfiguration performs. The ScreenDesign members are then copied
            // individually into this instance's InfoDesign.
            this._ValidationAppConfig.FontColor = config.ValidationAppConfig.FontColor;
            this._ValidationAppConfig.ScreenDesign.FontColor = config.ValidationAppConfig.ScreenDesign.FontColor;
            this._ValidationAppConfig.ScreenDesign.FontName = config.ValidationAppConfig.ScreenDesign.FontName;
            this._ValidationAppConfig.ScreenDesign.FontSize = config.ValidationAppConfig.ScreenDesign.FontSize;
            this._ValidationAppConfig.ScreenDesign.FontStyle = config.ValidationAppConfig.ScreenDesign.FontStyle;
            // Position is a Rectangle, which is a struct, so this assignment copies the value and
            // the two configs do not share it.
            this._ValidationAppConfig.ScreenDesign.Position = config.ValidationAppConfig.ScreenDesign.Position;
            this._ValidationAppConfig.Language = config.ValidationAppConfig.Language;
            // Both ValidationDataLink members are copied into this instance's existing entry.
            this._ValidationAppConfig.ValidationDataLink.DatabaseField = config._ValidationAppConfig.ValidationDataLink.DatabaseField;
            this._ValidationAppConfig.ValidationDataLink.CardMemory = config._ValidationAppConfig.ValidationDataLink.CardMemory;

            // The admin settings are copied. ResetterConfig is assigned as a whole, not member by
            // member.
            this._ValidationAppConfig.ValidationAdminConfig.MouseDownTime = config._ValidationAppConfig.ValidationAdminConfig.MouseDownTime;
            this._ValidationAppConfig.ValidationAdminConfig.ResetterConfig = config._ValidationAppConfig.ValidationAdminConfig.ResetterConfig;
            this._ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler = config._ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler;
            // The receiver list is cleared and then refilled with the source's entries in the same
            // order, which is the order ConfigDifferent compares index by index. Without the
            // Clear, entries would pile up on every copy. If c were this same instance, Clear
            // would empty the list that AddRange then reads, so c is expected to be another
            // instance.
            this._ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Clear();
            this._ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.AddRange(config._ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver);
            this._ValidationAppConfig.ValidationAdminConfig.TerminalName = config._ValidationAppConfig.ValidationAdminConfig.TerminalName;
            this._ValidationAppConfig.ValidationAdminConfig.DbTestID = config._ValidationAppConfig.ValidationAdminConfig.DbTestID;

            // The SMTP members are copied individually into the existing SmtpClient settings
            // object.
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.User = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.User;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.From = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.From;
            this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.To = config._ValidationAppConfig.ValidationAdminConfig.SmtpClient.To;

            // The Mars erase window and every member of both text fragments are copied, including
            // PrintCondition.
            this._MarsConfig.PrintEnergy = config.MarsConfig.PrintEnergy;
            this._MarsConfig.EraseXStart = config.MarsConfig.EraseXStart;
            this._MarsConfig.EraseXEnd = config.MarsConfig.EraseXEnd;
            this._MarsConfig.EraseYStart = config.MarsConfig.EraseYStart;
            this._MarsConfig.EraseYEnd = config.MarsConfig.EraseYEnd;
            this._MarsConfig.ValidityText.Name = config.MarsConfig.ValidityText.Name;
            this._MarsConfig.ValidityText.FixText = config.MarsConfig.ValidityText.FixText;
            this._MarsConfig.ValidityText.Landscape = config.MarsConfig.ValidityText.Landscape;
            this._MarsConfig.ValidityText.Rotate180Degrees = config.MarsConfig.ValidityText.Rotate180Degrees;
            this._MarsConfig.ValidityText.TextXZoom = config.MarsConfig.ValidityText.TextXZoom;
            this._MarsConfig.ValidityText.TextYZoom = config.MarsConfig.ValidityText.TextYZoom;
            this._MarsConfig.ValidityText.TextPitch = config.MarsConfig.ValidityText.TextPitch;
            this._MarsConfig.ValidityText.XPos = config.MarsConfig.ValidityText.XPos;
            this._MarsConfig.ValidityText.YPos = config.MarsConfig.ValidityText.YPos;
            this._MarsConfig.ValidityText.PrintCondition = config.MarsConfig.ValidityText.PrintCondition;
            this._MarsConfig.InvalidText.Name = config.MarsConfig.InvalidText.Name;
            this._MarsConfig.InvalidText.FixText = config.MarsConfig.InvalidText.FixText;
            this._MarsConfig.InvalidText.Landscape = config.MarsConfig.InvalidText.Landscape;
            this._MarsConfig.InvalidText.Rotate180Degrees = config.MarsConfig.InvalidText.Rotate180Degrees;
            this._MarsConfig.InvalidText.TextXZoom = config.MarsConfig.InvalidText.TextXZoom;
            this._MarsConfig.InvalidText.TextYZoom = config.MarsConfig.InvalidText.TextYZoom;
            this._MarsConfig.InvalidText.TextPitch = config.MarsConfig.InvalidText.TextPitch;
            this._MarsConfig.InvalidText.XPos = config.MarsConfig.InvalidText.XPos;
            this._MarsConfig.InvalidText.YPos = config.MarsConfig.InvalidText.YPos;
            this._MarsConfig.InvalidText.PrintCondition = config.MarsConfig.InvalidText.PrintCondition;
            // The Mars additional texts are rebuilt. After Clear, each source fragment is turned
            // into a new MarsTextFragment with every member copied, so the two configs hold
            // separate fragment objects and a later edit in one does not appear in the other.
            this._MarsConfig.AdditionalText.Clear();
            foreach (MarsTextFragment fragment in config.MarsConfig.AdditionalText)
            {
                MarsTextFragment f = new MarsTextFragment();
                f.FixText = fragment.FixText;
                f.Landscape = fragment.Landscape;
                f.Name = fragment.Name;
                f.Rotate180Degrees = fragment.Rotate180Degrees;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.TextXZoom = fragment.TextXZoom;
                f.TextYZoom = fragment.TextYZoom;
                f.TextPitch = fragment.TextPitch;
                f.PrintCondition = fragment.PrintCondition;
                this._MarsConfig.AdditionalText.Add(f);
            }

            // The Smart port, rate, erase window and both text fragments are copied member by
            // member.
            this._SmartConfig.PortNr = config.SmartConfig.PortNr;
            this._SmartConfig.Baudrate = config.SmartConfig.Baudrate;
            this._SmartConfig.EraseXStart = config.SmartConfig.EraseXStart;
            this._SmartConfig.EraseXEnd = config.SmartConfig.EraseXEnd;
            this._SmartConfig.EraseYStart = config.SmartConfig.EraseYStart;
            this._SmartConfig.EraseYEnd = config.SmartConfig.EraseYEnd;
            this._SmartConfig.ValidityText.Name = config.SmartConfig.ValidityText.Name;
            this._SmartConfig.ValidityText.FixText = config.SmartConfig.ValidityText.FixText;
            this._SmartConfig.ValidityText.FontSize = config.SmartConfig.ValidityText.FontSize;
            this._SmartConfig.ValidityText.Landscape = config.SmartConfig.ValidityText.Landscape;
            this._SmartConfig.ValidityText.Rotate180Degrees = config.SmartConfig.ValidityText.Rotate180Degrees;
            this._SmartConfig.ValidityText.XPos = config.SmartConfig.ValidityText.XPos;
            this._SmartConfig.ValidityText.YPos = config.SmartConfig.ValidityText.YPos;
            this._SmartConfig.ValidityText.PrintCondition = config.SmartConfig.ValidityText.PrintCondition;
            // The DD flag and all ten range bounds are copied. Smart has no DD_Type.
            this._SmartConfig.DD_Settings.UseDD = config.SmartConfig.DD_Settings.UseDD;
            this._SmartConfig.DD_Settings.DD_Val1_Min = config.SmartConfig.DD_Settings.DD_Val1_Min;
            this._SmartConfig.DD_Settings.DD_Val2_Min = config.SmartConfig.DD_Settings.DD_Val2_Min;
            this._SmartConfig.DD_Settings.DD_Val3_Min = config.SmartConfig.DD_Settings.DD_Val3_Min;
            this._SmartConfig.DD_Settings.DD_Val4_Min = config.SmartConfig.DD_Settings.DD_Val4_Min;
            this._SmartConfig.DD_Settings.DD_Val5_Min = config.SmartConfig.DD_Settings.DD_Val5_Min;
            this._SmartConfig.DD_Settings.DD_Val1_Max = config.SmartConfig.DD_Settings.DD_Val1_Max;
            this._SmartConfig.DD_Settings.DD_Val2_Max = config.SmartConfig.DD_Settings.DD_Val2_Max;
            this._SmartConfig.DD_Settings.DD_Val3_Max = config.SmartConfig.DD_Settings.DD_Val3_Max;
            this._SmartConfig.DD_Settings.DD_Val4_Max = config.SmartConfig.DD_Settings.DD_Val4_Max;
            this._SmartConfig.DD_Settings.DD_Val5_Max = config.SmartConfig.DD_Settings.DD_Val5_Max;
            this._SmartConfig.ChipReaderPos = config.SmartConfig.ChipReaderPos;
            this._SmartConfig.InvalidText.Name = config.SmartConfig.InvalidText.Name;
            this._SmartConfig.InvalidText.FixText = config.SmartConfig.InvalidText.FixText;
            this._SmartConfig.InvalidText.Landscape = config.SmartConfig.InvalidText.Landscape;
            this._SmartConfig.InvalidText.Rotate180Degrees = config.SmartConfig.InvalidText.Rotate180Degrees;
            this._SmartConfig.InvalidText.XPos = config.SmartConfig.InvalidText.XPos;
            this._SmartConfig.InvalidText.YPos = config.SmartConfig.InvalidText.YPos;
            this._SmartConfig.InvalidText.FontSize = config.SmartConfig.InvalidText.FontSize;
            this._SmartConfig.InvalidText.PrintCondition = config.SmartConfig.InvalidText.PrintCondition;
            // The Smart additional texts are rebuilt in the same way as the Mars ones, with
            // FontSize in place of the zoom and pitch members.
            this._SmartConfig.AdditionalText.Clear();
            foreach (SmartTextFragment fragment in config.SmartConfig.AdditionalText)
            {
                SmartTextFragment f = new SmartTextFragment();
                f.FixText = fragment.FixText;
                f.Landscape = fragment.Landscape;
                f.Name = fragment.Name;
                f.Rotate180Degrees = fragment.Rotate180Degrees;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.FontSize = fragment.FontSize;
                f.PrintCondition = fragment.PrintCondition;
                this._SmartConfig.AdditionalText.Add(f);
            }
            // The image list is rebuilt the same way as the text lists, with one new
            // SmartPrinterImageFragmet per source entry. The type name is used as spelled.
            this._SmartConfig.ImagesToPrint.Clear();
            foreach (SmartPrinterImageFragmet fragment in config.SmartConfig.ImagesToPrint)
            {
                SmartPrinterImageFragmet f = new SmartPrinterImageFragmet();
                f.Name = fragment.Name;
                f.Rotation = fragment.Rotation;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.Filename = fragment.Filename;
                f.Width = fragment.Width;
                f.Height = fragment.Height;
                f.PrintCondition = fragment.PrintCondition;
                this._SmartConfig.ImagesToPrint.Add(f);
            }

            // The EasyPrinter port, config text, erase window and both text fragments are copied.
            this._EasyConfig.PortName = config.EasyConfig.PortName;
            this._EasyConfig.PortConfig = config.EasyConfig.PortConfig;
            this._EasyConfig.EraseXStart = config.EasyConfig.EraseXStart;
            this._EasyConfig.EraseXEnd = config.EasyConfig.EraseXEnd;
            this._EasyConfig.EraseYStart = config.EasyConfig.EraseYStart;
            this._EasyConfig.EraseYEnd = config.EasyConfig.EraseYEnd;
            this._EasyConfig.ValidityText.Name = config.EasyConfig.ValidityText.Name;
            this._EasyConfig.ValidityText.FixText = config.EasyConfig.ValidityText.FixText;
            this._EasyConfig.ValidityText.FontSize = config.EasyConfig.ValidityText.FontSize;
            this._EasyConfig.ValidityText.Landscape = config.EasyConfig.ValidityText.Landscape;
            this._EasyConfig.ValidityText.Rotate180Degrees = config.EasyConfig.ValidityText.Rotate180Degrees;
            this._EasyConfig.ValidityText.XPos = config.EasyConfig.ValidityText.XPos;
            this._EasyConfig.ValidityText.YPos = config.EasyConfig.ValidityText.YPos;
            this._EasyConfig.ValidityText.PrintCondition = config.EasyConfig.ValidityText.PrintCondition;
            // DD_Type is copied only in this block, because only EasyDirectionDetection has it.
            this._EasyConfig.DD_Settings.UseDD = config.EasyConfig.DD_Settings.UseDD;
            this._EasyConfig.DD_Settings.DD_Type = config.EasyConfig.DD_Settings.DD_Type;
            this._EasyConfig.DD_Settings.DD_Val1_Min = config.EasyConfig.DD_Settings.DD_Val1_Min;
            this._EasyConfig.DD_Settings.DD_Val2_Min = config.EasyConfig.DD_Settings.DD_Val2_Min;
            this._EasyConfig.DD_Settings.DD_Val3_Min = config.EasyConfig.DD_Settings.DD_Val3_Min;
            this._EasyConfig.DD_Settings.DD_Val4_Min = config.EasyConfig.DD_Settings.DD_Val4_Min;
            this._EasyConfig.DD_Settings.DD_Val5_Min = config.EasyConfig.DD_Settings.DD_Val5_Min;
            this._EasyConfig.DD_Settings.DD_Val1_Max = config.EasyConfig.DD_Settings.DD_Val1_Max;
            this._EasyConfig.DD_Settings.DD_Val2_Max = config.EasyConfig.DD_Settings.DD_Val2_Max;
            this._EasyConfig.DD_Settings.DD_Val3_Max = config.EasyConfig.DD_Settings.DD_Val3_Max;
            this._EasyConfig.DD_Settings.DD_Val4_Max = config.EasyConfig.DD_Settings.DD_Val4_Max;
            this._EasyConfig.DD_Settings.DD_Val5_Max = config.EasyConfig.DD_Settings.DD_Val5_Max;
            this._EasyConfig.InvalidText.Name = config.EasyConfig.InvalidText.Name;
            this._EasyConfig.InvalidText.FixText = config.EasyConfig.InvalidText.FixText;
            this._EasyConfig.InvalidText.Landscape = config.EasyConfig.InvalidText.Landscape;
            this._EasyConfig.InvalidText.Rotate180Degrees = config.EasyConfig.InvalidText.Rotate180Degrees;
            this._EasyConfig.InvalidText.XPos = config.EasyConfig.InvalidText.XPos;
            this._EasyConfig.InvalidText.YPos = config.EasyConfig.InvalidText.YPos;
            this._EasyConfig.InvalidText.FontSize = config.EasyConfig.InvalidText.FontSize;
            this._EasyConfig.InvalidText.PrintCondition = config.EasyConfig.InvalidText.PrintCondition;
            // The user display and the four hardware flags are copied from config._EasyConfig,
            // which is the same object that config.EasyConfig returns.
            this._EasyConfig.UserDisplay = config._EasyConfig.UserDisplay;
            this._EasyConfig.UserDisplayType = config._EasyConfig.UserDisplayType;
            this._EasyConfig.CardFromHopper = config._EasyConfig.CardFromHopper;
            this._EasyConfig.ReaderInPeripherialPosition = config._EasyConfig.ReaderInPeripherialPosition;
            this._EasyConfig.AudioEnabled = config._EasyConfig.AudioEnabled;
            this._EasyConfig.EncipherCommunication = config._EasyConfig.EncipherCommunication;
            // Every PrinterSettings member is copied into the existing PrinterSetting object, each
            // Specified flag together with its value.
            this._EasyConfig.PrinterSetting.SpecifiedTRWMaterial = config._EasyConfig.PrinterSetting.SpecifiedTRWMaterial;
            this._EasyConfig.PrinterSetting.TRWMaterial = config._EasyConfig.PrinterSetting.TRWMaterial;
            this._EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset = config._EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset;
            this._EasyConfig.PrinterSetting.PrintEnergyOffset = config._EasyConfig.PrinterSetting.PrintEnergyOffset;
            this._EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled = config._EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled;
            this._EasyConfig.PrinterSetting.WatchdogEnabled = config._EasyConfig.PrinterSetting.WatchdogEnabled;
            this._EasyConfig.PrinterSetting.WatchdogTimeout = config._EasyConfig.PrinterSetting.WatchdogTimeout;
            this._EasyConfig.PrinterSetting.EdgeErase = config._EasyConfig.PrinterSetting.EdgeErase;
            this._EasyConfig.PrinterSetting.WindowsFont = config._EasyConfig.PrinterSetting.WindowsFont;
            this._EasyConfig.PrinterSetting.LayoutSelectionDatafieldName = config._EasyConfig.PrinterSetting.LayoutSelectionDatafieldName;
            // The EasyPrinter additional texts are rebuilt as new EasyPrinterTextFragment objects.
            this._EasyConfig.AdditionalText.Clear();
            foreach (EasyPrinterTextFragment fragment in config.EasyConfig.AdditionalText)
            {
                EasyPrinterTextFragment f = new EasyPrinterTextFragment();
                f.FixText = fragment.FixText;
                f.Landscape = fragment.Landscape;
                f.Name = fragment.Name;
                f.Rotate180Degrees = fragment.Rotate180Degrees;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.FontSize = fragment.FontSize;
                f.PrintCondition = fragment.PrintCondition;
                this._EasyConfig.AdditionalText.Add(f);
            }
            // The EasyPrinter images are rebuilt as new EasyPrinterImageFragmet objects, with all
            // nine members copied.
            this._EasyConfig.ImagesToPrint.Clear();
            foreach (EasyPrinterImageFragmet fragment in config.EasyConfig.ImagesToPrint)
            {
                EasyPrinterImageFragmet f = new EasyPrinterImageFragmet();
                f.Name = fragment.Name;
                f.Rotation = fragment.Rotation;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.Filename = fragment.Filename;
                f.Width = fragment.Width;
                f.Height = fragment.Height;
                f.PrintCondition = fragment.PrintCondition;
                this._EasyConfig.ImagesToPrint.Add(f);
            }

            // The CXone port, erase window and both text fragments are copied.
            this._CXoneConfig.PortName = config.CXoneConfig.PortName;
            this._CXoneConfig.PortConfig = config.CXoneConfig.PortConfig;
            this._CXoneConfig.EraseXStart = config.CXoneConfig.EraseXStart;
            this._CXoneConfig.EraseXEnd = config.CXoneConfig.EraseXEnd;
            this._CXoneConfig.EraseYStart = config.CXoneConfig.EraseYStart;
            this._CXoneConfig.EraseYEnd = config.CXoneConfig.EraseYEnd;
            this._CXoneConfig.ValidityText.Name = config.CXoneConfig.ValidityText.Name;
            this._CXoneConfig.ValidityText.FixText = config.CXoneConfig.ValidityText.FixText;
            this._CXoneConfig.ValidityText.FontSize = config.CXoneConfig.ValidityText.FontSize;
            this._CXoneConfig.ValidityText.Landscape = config.CXoneConfig.ValidityText.Landscape;
            this._CXoneConfig.ValidityText.Rotate180Degrees = config.CXoneConfig.ValidityText.Rotate180Degrees;
            this._CXoneConfig.ValidityText.XPos = config.CXoneConfig.ValidityText.XPos;
            this._CXoneConfig.ValidityText.YPos = config.CXoneConfig.ValidityText.YPos;
            this._CXoneConfig.ValidityText.PrintCondition = config.CXoneConfig.ValidityText.PrintCondition;
            this._CXoneConfig.DD_Settings.UseDD = config.CXoneConfig.DD_Settings.UseDD;
            this._CXoneConfig.DD_Settings.DD_Val1_Min = config.CXoneConfig.DD_Settings.DD_Val1_Min;
            this._CXoneConfig.DD_Settings.DD_Val2_Min = config.CXoneConfig.DD_Settings.DD_Val2_Min;
            this._CXoneConfig.DD_Settings.DD_Val3_Min = config.CXoneConfig.DD_Settings.DD_Val3_Min;
            this._CXoneConfig.DD_Settings.DD_Val4_Min = config.CXoneConfig.DD_Settings.DD_Val4_Min;
            this._CXoneConfig.DD_Settings.DD_Val5_Min = config.CXoneConfig.DD_Settings.DD_Val5_Min;
            this._CXoneConfig.DD_Settings.DD_Val1_Max = config.CXoneConfig.DD_Settings.DD_Val1_Max;
            this._CXoneConfig.DD_Settings.DD_Val2_Max = config.CXoneConfig.DD_Settings.DD_Val2_Max;
            this._CXoneConfig.DD_Settings.DD_Val3_Max = config.CXoneConfig.DD_Settings.DD_Val3_Max;
            this._CXoneConfig.DD_Settings.DD_Val4_Max = config.CXoneConfig.DD_Settings.DD_Val4_Max;
            this._CXoneConfig.DD_Settings.DD_Val5_Max = config.CXoneConfig.DD_Settings.DD_Val5_Max;
            this._CXoneConfig.InvalidText.Name = config.CXoneConfig.InvalidText.Name;
            this._CXoneConfig.InvalidText.FixText = config.CXoneConfig.InvalidText.FixText;
            this._CXoneConfig.InvalidText.Landscape = config.CXoneConfig.InvalidText.Landscape;
            this._CXoneConfig.InvalidText.Rotate180Degrees = config.CXoneConfig.InvalidText.Rotate180Degrees;
            this._CXoneConfig.InvalidText.XPos = config.CXoneConfig.InvalidText.XPos;
            this._CXoneConfig.InvalidText.YPos = config.CXoneConfig.InvalidText.YPos;
            this._CXoneConfig.InvalidText.FontSize = config.CXoneConfig.InvalidText.FontSize;
            this._CXoneConfig.InvalidText.PrintCondition = config.CXoneConfig.InvalidText.PrintCondition;
            // UsePartialErase is copied here. CXone has no image list, so only the text list is
            // rebuilt below.
            this._CXoneConfig.UsePartialErase = config.CXoneConfig.UsePartialErase;
            // The CXone additional texts are rebuilt from config._CXoneConfig, which is the same
            // object that the CXoneConfig property returns.
            this._CXoneConfig.AdditionalText.Clear();
            foreach (CXoneTextFragment fragment in config._CXoneConfig.AdditionalText)
            {
                CXoneTextFragment f = new CXoneTextFragment();
                f.FixText = fragment.FixText;
                f.Landscape = fragment.Landscape;
                f.Name = fragment.Name;
                f.Rotate180Degrees = fragment.Rotate180Degrees;
                f.SourceDB = fragment.SourceDB;
                f.XPos = fragment.XPos;
                f.YPos = fragment.YPos;
                f.FontSize = fragment.FontSize;
                f.PrintCondition = fragment.PrintCondition;
                this._CXoneConfig.AdditionalText.Add(f);
            }


            // All six ODBC members are copied.
            this._OdbcConfig.UseOdbc = config.OdbcConfig.UseOdbc;
            this._OdbcConfig.ODBC_Command = config.OdbcConfig.ODBC_Command;
            this._OdbcConfig.ODBC_ConnectionName = config.OdbcConfig.ODBC_ConnectionName;
            this._OdbcConfig.MensaColumnName = config.OdbcConfig.MensaColumnName;
            this._OdbcConfig.CardStateColumnName = config.OdbcConfig.CardStateColumnName;
            this._OdbcConfig.SetDbData = config.OdbcConfig.SetDbData;

            // The nine display texts and the end-of-run message flag are copied.
            this._DisplaySettingsConfig.TextCardPrinted = config._DisplaySettingsConfig.TextCardPrinted;
            this._DisplaySettingsConfig.TextDatabaseQuery = config._DisplaySettingsConfig.TextDatabaseQuery;
            this._DisplaySettingsConfig.TextInvalidCard = config._DisplaySettingsConfig.TextInvalidCard;
            this._DisplaySettingsConfig.TextPrintCard = config._DisplaySettingsConfig.TextPrintCard;
            this._DisplaySettingsConfig.TextReadCard = config._DisplaySettingsConfig.TextReadCard;
            this._DisplaySettingsConfig.TextWaitForCard = config._DisplaySettingsConfig.TextWaitForCard;
            this._DisplaySettingsConfig.TextTakeCard = config._DisplaySettingsConfig.TextTakeCard;
            this._DisplaySettingsConfig.TextNonPrintedCard = config._DisplaySettingsConfig.TextNonPrintedCard;
            this._DisplaySettingsConfig.TextChipDefekt = config._DisplaySettingsConfig.TextChipDefekt;
            this._DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd = config._DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd;

            // The T2 branch is the only one that is replaced rather than updated: a new
            // T2DisplaySettings is built from the source. Code that kept the earlier
            // T2DisplayConfig reference still sees the old object and its old values.
            this._T2DisplayConfig = new T2DisplaySettings(config._T2DisplayConfig);
        }

        /// <summary>
        /// Zum vergleichen dieser Config mit einer übergebenen
        /// </summary>
        /// <param name="c">Zu vergleichende Config</param>
        /// <returns></returns>
        public override bool ConfigDifferent(XMLConfig c)
        {
            // The result starts from the base comparison, and every field comparison is ORed onto
            // it, so any single mismatch gives true. |= does not short-circuit, so each line is
            // evaluated. Strings are compared with !=, which is ordinal value equality in C#:
            // "abc" against "ABC" counts as different, and so does null against "".
            bool different = base.ConfigDifferent(c);
            // The cast runs after base.ConfigDifferent has already been called. An argument of
            // another XMLConfig subtype throws InvalidCastException at this point.
            VELSATO_GlobalConfig config = (VELSATO_GlobalConfig)c;

            // All five Network members are compared, including the license server pair.
            different |= this._NetworkConfig.SendUdpStatus != config.NetworkConfig.SendUdpStatus;
            different |= this._NetworkConfig.UdpServerAddress != config.NetworkConfig.UdpServerAddress;
            different |= this._NetworkConfig.UdpServerPort != config.NetworkConfig.UdpServerPort;
            different |= this._NetworkConfig.LicenseServerAddress != config.NetworkConfig.LicenseServerAddress;
            different |= this._NetworkConfig.LicenseServerPort != config.NetworkConfig.LicenseServerPort;

            // config._WebServiceConfig and config.WebServiceConfig are the same object, so mixing
            // them compares the same data.
            different |= this._WebServiceConfig.WebUrl != config._WebServiceConfig.WebUrl;
            different |= this._WebServiceConfig.WebUser != config.WebServiceConfig.WebUser;
            different |= this._WebServiceConfig.WebPwd != config.WebServiceConfig.WebPwd;
            different |= this._WebServiceConfig.UseMensa != config.WebServiceConfig.UseMensa;
            different |= this._WebServiceConfig.UseHybridData != config.WebServiceConfig.UseHybridData;
            different |= this._WebServiceConfig.WebServiceType != config.WebServiceConfig.WebServiceType;

            // All six Mifare members are compared; the sector number is compared exactly as
            // stored.
            different |= this._MifareConfig.ReaderName != config.MifareConfig.ReaderName;
            different |= this._MifareConfig.MifareKeyA1 != config.MifareConfig.MifareKeyA1;
            different |= this._MifareConfig.MifareKeyA4 != config.MifareConfig.MifareKeyA4;
            different |= this._MifareConfig.MifareKeyB1 != config.MifareConfig.MifareKeyB1;
            different |= this._MifareConfig.WriteExpireDateToChip != config.MifareConfig.WriteExpireDateToChip;
            different |= this._MifareConfig.ValidDataInSector != config.MifareConfig.ValidDataInSector;

            // The ContactChip reader names and EduCard members are compared.
            different |= this._ContactChipConfig.ReaderName != config.ContactChipConfig.ReaderName;
            different |= this._ContactChipConfig.TkReaderName != config.ContactChipConfig.TkReaderName;
            different |= this._ContactChipConfig.CodeEduCardChip != config.ContactChipConfig.CodeEduCardChip;
            different |= this._ContactChipConfig.EduCardKlasse != config.ContactChipConfig.EduCardKlasse;
            different |= this._ContactChipConfig.EduCardValidFrom != config.ContactChipConfig.EduCardValidFrom;
            different |= this._ContactChipConfig.EduCardValidTo != config.ContactChipConfig.EduCardValidTo;

            // All five Legic members are compared.
            different |= this._LegicConfig.PortNr != config.LegicConfig.PortNr;
            different |= this._LegicConfig.Baudrate != config.LegicConfig.Baudrate;
            different |= this._LegicConfig.SC != config.LegicConfig.SC;
            different |= this._LegicConfig.SSC != config.LegicConfig.SSC;
            different |= this._LegicConfig.ReaderMode != config.LegicConfig.ReaderMode;

            // The Customer strings, bools and both UnlimitedCard texts are compared.
            different |= this._CustomerConfig.UniCode != config.CustomerConfig.UniCode;
            different |= this._CustomerConfig.CardType != config.CustomerConfig.CardType;
            different |= this._CustomerConfig.TextInvalid != config.CustomerConfig.TextInvalid;
            different |= this._CustomerConfig.ChipDefekt != config.CustomerConfig.ChipDefekt;
            different |= this._CustomerConfig.UseShortDate != config.CustomerConfig.UseShortDate;
            different |= this._CustomerConfig.ReverseUID != config.CustomerConfig.ReverseUID;
            different |= this._CustomerConfig.BrinetorMode != config._CustomerConfig.BrinetorMode;
            different |= this._CustomerConfig.UnlimitedCard.ConvertedCardText != config.CustomerConfig.UnlimitedCard.ConvertedCardText;
            different |= this._CustomerConfig.UnlimitedCard.DatabaseValidityText != config.CustomerConfig.UnlimitedCard.DatabaseValidityText;

            // The ValidationApp paths, window flags and test values are compared.
            different |= this._ValidationAppConfig.BackgroundImage != config.ValidationAppConfig.BackgroundImage;
            different |= this._ValidationAppConfig.ErrorScreen != config.ValidationAppConfig.ErrorScreen;
            different |= this._ValidationAppConfig.LogfileName != config.ValidationAppConfig.LogfileName;
            different |= this._ValidationAppConfig.TestId != config.ValidationAppConfig.TestId;
            different |= this._ValidationAppConfig.TestDatum != config.ValidationAppConfig.TestDatum;
            different |= this._ValidationAppConfig.ShowWindow != config.ValidationAppConfig.ShowWindow;
            different |= this._ValidationAppConfig.ShowWindowBorder != config.ValidationAppConfig.ShowWindowBorder;
            different |= this._ValidationAppConfig.AutoFrontBack != config.ValidationAppConfig.AutoFrontBack;
            // Both the top-level FontColor and ScreenDesign.FontColor are compared. After
            // CheckValidConfiguration the top-level one holds the default, so in practice a colour
            // change shows up in ScreenDesign.FontColor.
            different |= this._ValidationAppConfig.FontColor != config.ValidationAppConfig.FontColor;
            different |= this._ValidationAppConfig.ScreenDesign.FontColor != config.ValidationAppConfig.ScreenDesign.FontColor;
            different |= this._ValidationAppConfig.ScreenDesign.FontName != config.ValidationAppConfig.ScreenDesign.FontName;
            different |= this._ValidationAppConfig.ScreenDesign.FontSize != config.ValidationAppConfig.ScreenDesign.FontSize;
            different |= this._ValidationAppConfig.ScreenDesign.FontStyle != config.ValidationAppConfig.ScreenDesign.FontStyle;
            // The Rectangle comparison checks X, Y, Width and Height by value.
            different |= this._ValidationAppConfig.ScreenDesign.Position != config.ValidationAppConfig.ScreenDesign.Position;
            different |= this._ValidationAppConfig.PrinterType != config.ValidationAppConfig.PrinterType;
            different |= this._ValidationAppConfig.ChipReaderType != config.ValidationAppConfig.ChipReaderType;
            different |= this._ValidationAppConfig.ChipReaderCardNrDigits != config.ValidationAppConfig.ChipReaderCardNrDigits;
            different |= this._ValidationAppConfig.Language != config.ValidationAppConfig.Language;
            // Both ValidationDataLink members are compared.
            different |= this._ValidationAppConfig.ValidationDataLink.CardMemory != config.ValidationAppConfig.ValidationDataLink.CardMemory;
            different |= this._ValidationAppConfig.ValidationDataLink.DatabaseField != config.ValidationAppConfig.ValidationDataLink.DatabaseField;

            // The admin members are compared, including ResetterConfig as a whole.
            different |= this._ValidationAppConfig.ValidationAdminConfig.MouseDownTime != config.ValidationAppConfig.ValidationAdminConfig.MouseDownTime;
            different |= this._ValidationAppConfig.ValidationAdminConfig.ResetterConfig != config.ValidationAppConfig.ValidationAdminConfig.ResetterConfig;
            different |= this._ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler != config.ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler;
            // A count mismatch alone makes the configs different. With equal counts the entries
            // are compared position by position, so the same receivers in another order also count
            // as different: [a, b] against [b, a] gives true.
            if (this._ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Count != config.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Count)
            {
                different = true;
            }
            else
            {
                // Unlike the fragment loops below, this loop has no early break; every index is
                // compared.
                for (int i = 0; i < config.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Count; i++)
                {
                    different |= this._ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver[i] != config.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver[i];
                }
            }
            different |= this._ValidationAppConfig.ValidationAdminConfig.TerminalName != config.ValidationAppConfig.ValidationAdminConfig.TerminalName;
            different |= this._ValidationAppConfig.ValidationAdminConfig.DbTestID != config.ValidationAppConfig.ValidationAdminConfig.DbTestID;

            // All nine SMTP members are compared.
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.User != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.User;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.From != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.From;
            different |= this._ValidationAppConfig.ValidationAdminConfig.SmtpClient.To != config.ValidationAppConfig.ValidationAdminConfig.SmtpClient.To;

            // The Mars erase window and both text fragments are compared member by member,
            // including PrintCondition.
            different |= this._MarsConfig.PrintEnergy != config.MarsConfig.PrintEnergy;
            different |= this._MarsConfig.EraseXStart != config.MarsConfig.EraseXStart;
            different |= this._MarsConfig.EraseXEnd != config.MarsConfig.EraseXEnd;
            different |= this._MarsConfig.EraseYStart != config.MarsConfig.EraseYStart;
            different |= this._MarsConfig.EraseYEnd != config.MarsConfig.EraseYEnd;
            different |= this._MarsConfig.ValidityText.Name != config.MarsConfig.ValidityText.Name;
            different |= this._MarsConfig.ValidityText.FixText != config.MarsConfig.ValidityText.FixText;
            different |= this._MarsConfig.ValidityText.Landscape != config.MarsConfig.ValidityText.Landscape;
            different |= this._MarsConfig.ValidityText.Rotate180Degrees != config.MarsConfig.ValidityText.Rotate180Degrees;
            different |= this._MarsConfig.ValidityText.TextXZoom != config.MarsConfig.ValidityText.TextXZoom;
            different |= this._MarsConfig.ValidityText.TextYZoom != config.MarsConfig.ValidityText.TextYZoom;
            different |= this._MarsConfig.ValidityText.TextPitch != config.MarsConfig.ValidityText.TextPitch;
            different |= this._MarsConfig.ValidityText.XPos != config.MarsConfig.ValidityText.XPos;
            different |= this._MarsConfig.ValidityText.YPos != config.MarsConfig.ValidityText.YPos;
            different |= this._MarsConfig.ValidityText.PrintCondition != config.MarsConfig.ValidityText.PrintCondition;
            different |= this._MarsConfig.InvalidText.Name != config.MarsConfig.InvalidText.Name;
            different |= this._MarsConfig.InvalidText.FixText != config.MarsConfig.InvalidText.FixText;
            different |= this._MarsConfig.InvalidText.Landscape != config.MarsConfig.InvalidText.Landscape;
            different |= this._MarsConfig.InvalidText.Rotate180Degrees != config.MarsConfig.InvalidText.Rotate180Degrees;
            different |= this._MarsConfig.InvalidText.TextXZoom != config.MarsConfig.InvalidText.TextXZoom;
            different |= this._MarsConfig.InvalidText.TextYZoom != config.MarsConfig.InvalidText.TextYZoom;
            different |= this._MarsConfig.InvalidText.TextPitch != config.MarsConfig.InvalidText.TextPitch;
            different |= this._MarsConfig.InvalidText.XPos != config.MarsConfig.InvalidText.XPos;
            different |= this._MarsConfig.InvalidText.YPos != config.MarsConfig.InvalidText.YPos;
            different |= this._MarsConfig.InvalidText.PrintCondition != config.MarsConfig.InvalidText.PrintCondition;
            // The count check comes first. For example, 2 local entries against 3 in config sets
            // different to true without visiting any entry.
            if (this._MarsConfig.AdditionalText.Count != config.MarsConfig.AdditionalText.Count)
            {
                different = true;
            }
            else
            {
                // The break at the top of each iteration fires once different is true, and that
                // includes a true carried in from any earlier field. After an earlier mismatch the
                // entries are therefore not visited, which does not change the result because the
                // OR cannot go back to false.
                for (int i = 0; i < this._MarsConfig.AdditionalText.Count; i++)
                {
                    if (different) break;

                    // An entry that is null in the compared list is skipped, so that index adds
                    // nothing to the result.
                    if (config.MarsConfig.AdditionalText[i] != null)
                    {
                        different |= this._MarsConfig.AdditionalText[i].FixText != config.MarsConfig.AdditionalText[i].FixText;
                        different |= this._MarsConfig.AdditionalText[i].Landscape != config.MarsConfig.AdditionalText[i].Landscape;
                        different |= this._MarsConfig.AdditionalText[i].Name != config.MarsConfig.AdditionalText[i].Name;
                        different |= this._MarsConfig.AdditionalText[i].Rotate180Degrees != config.MarsConfig.AdditionalText[i].Rotate180Degrees;
                        different |= this._MarsConfig.AdditionalText[i].SourceDB != config.MarsConfig.AdditionalText[i].SourceDB;
                        different |= this._MarsConfig.AdditionalText[i].XPos != config.MarsConfig.AdditionalText[i].XPos;
                        different |= this._MarsConfig.AdditionalText[i].YPos != config.MarsConfig.AdditionalText[i].YPos;
                        different |= this._MarsConfig.AdditionalText[i].TextXZoom != config.MarsConfig.AdditionalText[i].TextXZoom;
                        different |= this._MarsConfig.AdditionalText[i].TextYZoom != config.MarsConfig.AdditionalText[i].TextYZoom;
                        different |= this._MarsConfig.AdditionalText[i].TextPitch != config.MarsConfig.AdditionalText[i].TextPitch;
                        different |= this._MarsConfig.AdditionalText[i].PrintCondition != config.MarsConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // The Smart port, rate, erase window, both fragments, DD flag and ranges, and
            // ChipReaderPos are compared.
            different |= this._SmartConfig.PortNr != config.SmartConfig.PortNr;
            different |= this._SmartConfig.Baudrate != config.SmartConfig.Baudrate;
            different |= this._SmartConfig.EraseXStart != config.SmartConfig.EraseXStart;
            different |= this._SmartConfig.EraseXEnd != config.SmartConfig.EraseXEnd;
            different |= this._SmartConfig.EraseYStart != config.SmartConfig.EraseYStart;
            different |= this._SmartConfig.EraseYEnd != config.SmartConfig.EraseYEnd;
            different |= this._SmartConfig.ValidityText.Name != config.SmartConfig.ValidityText.Name;
            different |= this._SmartConfig.ValidityText.FixText != config.SmartConfig.ValidityText.FixText;
            different |= this._SmartConfig.ValidityText.FontSize != config.SmartConfig.ValidityText.FontSize;
            different |= this._SmartConfig.ValidityText.Landscape != config.SmartConfig.ValidityText.Landscape;
            different |= this._SmartConfig.ValidityText.Rotate180Degrees != config.SmartConfig.ValidityText.Rotate180Degrees;
            different |= this._SmartConfig.ValidityText.XPos != config.SmartConfig.ValidityText.XPos;
            different |= this._SmartConfig.ValidityText.YPos != config.SmartConfig.ValidityText.YPos;
            different |= this._SmartConfig.ValidityText.PrintCondition != config.SmartConfig.ValidityText.PrintCondition;
            different |= this._SmartConfig.DD_Settings.UseDD != config.SmartConfig.DD_Settings.UseDD;
            different |= this._SmartConfig.DD_Settings.DD_Val1_Min != config.SmartConfig.DD_Settings.DD_Val1_Min;
            different |= this._SmartConfig.DD_Settings.DD_Val2_Min != config.SmartConfig.DD_Settings.DD_Val2_Min;
            different |= this._SmartConfig.DD_Settings.DD_Val3_Min != config.SmartConfig.DD_Settings.DD_Val3_Min;
            different |= this._SmartConfig.DD_Settings.DD_Val4_Min != config.SmartConfig.DD_Settings.DD_Val4_Min;
            different |= this._SmartConfig.DD_Settings.DD_Val5_Min != config.SmartConfig.DD_Settings.DD_Val5_Min;
            different |= this._SmartConfig.DD_Settings.DD_Val1_Max != config.SmartConfig.DD_Settings.DD_Val1_Max;
            different |= this._SmartConfig.DD_Settings.DD_Val2_Max != config.SmartConfig.DD_Settings.DD_Val2_Max;
            different |= this._SmartConfig.DD_Settings.DD_Val3_Max != config.SmartConfig.DD_Settings.DD_Val3_Max;
            different |= this._SmartConfig.DD_Settings.DD_Val4_Max != config.SmartConfig.DD_Settings.DD_Val4_Max;
            different |= this._SmartConfig.DD_Settings.DD_Val5_Max != config.SmartConfig.DD_Settings.DD_Val5_Max;
            different |= this._SmartConfig.ChipReaderPos != config.SmartConfig.ChipReaderPos;
            different |= this._SmartConfig.InvalidText.Name != config.SmartConfig.InvalidText.Name;
            different |= this._SmartConfig.InvalidText.FixText != config.SmartConfig.InvalidText.FixText;
            different |= this._SmartConfig.InvalidText.Landscape != config.SmartConfig.InvalidText.Landscape;
            different |= this._SmartConfig.InvalidText.Rotate180Degrees != config.SmartConfig.InvalidText.Rotate180Degrees;
            different |= this._SmartConfig.InvalidText.XPos != config.SmartConfig.InvalidText.XPos;
            different |= this._SmartConfig.InvalidText.YPos != config.SmartConfig.InvalidText.YPos;
            different |= this._SmartConfig.InvalidText.FontSize != config.SmartConfig.InvalidText.FontSize;
            different |= this._SmartConfig.InvalidText.PrintCondition != config.SmartConfig.InvalidText.PrintCondition;
            // The Smart additional texts follow the Mars pattern: count first, then each non-null
            // entry with the early break, comparing FontSize where Mars compares zoom and pitch.
            if (this._SmartConfig.AdditionalText.Count != config.SmartConfig.AdditionalText.Count)
            {
                different = true;
            }
            else
            {
                for (int i = 0; i < this._SmartConfig.AdditionalText.Count; i++)
                {
                    if (different) break;

                    if (config.SmartConfig.AdditionalText[i] != null)
                    {
                        different |= this._SmartConfig.AdditionalText[i].FixText != config.SmartConfig.AdditionalText[i].FixText;
                        different |= this._SmartConfig.AdditionalText[i].FontSize != config.SmartConfig.AdditionalText[i].FontSize;
                        different |= this._SmartConfig.AdditionalText[i].Landscape != config.SmartConfig.AdditionalText[i].Landscape;
                        different |= this._SmartConfig.AdditionalText[i].Name != config.SmartConfig.AdditionalText[i].Name;
                        different |= this._SmartConfig.AdditionalText[i].Rotate180Degrees != config.SmartConfig.AdditionalText[i].Rotate180Degrees;
                        different |= this._SmartConfig.AdditionalText[i].SourceDB != config.SmartConfig.AdditionalText[i].SourceDB;
                        different |= this._SmartConfig.AdditionalText[i].XPos != config.SmartConfig.AdditionalText[i].XPos;
                        different |= this._SmartConfig.AdditionalText[i].YPos != config.SmartConfig.AdditionalText[i].YPos;
                        different |= this._SmartConfig.AdditionalText[i].PrintCondition != config.SmartConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }
            // The Smart images are checked the same way: count first, then the nine members of
            // each non-null entry.
            if (this._SmartConfig.ImagesToPrint.Count != config.SmartConfig.ImagesToPrint.Count)
            {
                different = true;
            }
            else
            {
                for (int i = 0; i < this._SmartConfig.ImagesToPrint.Count; i++)
                {
                    if (different) break;

                    if (config.SmartConfig.ImagesToPrint[i] != null)
                    {
                        different |= this._SmartConfig.ImagesToPrint[i].Name != config.SmartConfig.ImagesToPrint[i].Name;
                        different |= this._SmartConfig.ImagesToPrint[i].Rotation != config.SmartConfig.ImagesToPrint[i].Rotation;
                        different |= this._SmartConfig.ImagesToPrint[i].SourceDB != config.SmartConfig.ImagesToPrint[i].SourceDB;
                        different |= this._SmartConfig.ImagesToPrint[i].XPos != config.SmartConfig.ImagesToPrint[i].XPos;
                        different |= this._SmartConfig.ImagesToPrint[i].YPos != config.SmartConfig.ImagesToPrint[i].YPos;
                        different |= this._SmartConfig.ImagesToPrint[i].Filename != config.SmartConfig.ImagesToPrint[i].Filename;
                        different |= this._SmartConfig.ImagesToPrint[i].Width != config.SmartConfig.ImagesToPrint[i].Width;
                        different |= this._SmartConfig.ImagesToPrint[i].Height != config.SmartConfig.ImagesToPrint[i].Height;
                        different |= this._SmartConfig.ImagesToPrint[i].PrintCondition != config.SmartConfig.ImagesToPrint[i].PrintCondition;
                    }
                }
            }

            // The EasyPrinter port, config text, erase window and validity text are compared.
            different |= this._EasyConfig.PortName != config.EasyConfig.PortName;
            different |= this._EasyConfig.PortConfig != config.EasyConfig.PortConfig;
            different |= this._EasyConfig.EraseXStart != config.EasyConfig.EraseXStart;
            different |= this._EasyConfig.EraseXEnd != config.EasyConfig.EraseXEnd;
            different |= this._EasyConfig.EraseYStart != config.EasyConfig.EraseYStart;
            different |= this._EasyConfig.EraseYEnd != config.EasyConfig.EraseYEnd;
            different |= this._EasyConfig.ValidityText.Name != config.EasyConfig.ValidityText.Name;
            different |= this._EasyConfig.ValidityText.FixText != config.EasyConfig.ValidityText.FixText;
            different |= this._EasyConfig.ValidityText.FontSize != config.EasyConfig.ValidityText.FontSize;
            different |= this._EasyConfig.ValidityText.Landscape != config.EasyConfig.ValidityText.Landscape;
            different |= this._EasyConfig.ValidityText.Rotate180Degrees != config.EasyConfig.ValidityText.Rotate180Degrees;
            different |= this._EasyConfig.ValidityText.XPos != config.EasyConfig.ValidityText.XPos;
            different |= this._EasyConfig.ValidityText.YPos != config.EasyConfig.ValidityText.YPos;
            different |= this._EasyConfig.ValidityText.PrintCondition != config.EasyConfig.ValidityText.PrintCondition;
            // DD_Type is compared only for EasyPrinter, along with the flag and the ten bounds.
            different |= this._EasyConfig.DD_Settings.UseDD != config.EasyConfig.DD_Settings.UseDD;
            different |= this._EasyConfig.DD_Settings.DD_Type != config.EasyConfig.DD_Settings.DD_Type;
            different |= this._EasyConfig.DD_Settings.DD_Val1_Min != config.EasyConfig.DD_Settings.DD_Val1_Min;
            different |= this._EasyConfig.DD_Settings.DD_Val2_Min != config.EasyConfig.DD_Settings.DD_Val2_Min;
            different |= this._EasyConfig.DD_Settings.DD_Val3_Min != config.EasyConfig.DD_Settings.DD_Val3_Min;
            different |= this._EasyConfig.DD_Settings.DD_Val4_Min != config.EasyConfig.DD_Settings.DD_Val4_Min;
            different |= this._EasyConfig.DD_Settings.DD_Val5_Min != config.EasyConfig.DD_Settings.DD_Val5_Min;
            different |= this._EasyConfig.DD_Settings.DD_Val1_Max != config.EasyConfig.DD_Settings.DD_Val1_Max;
            different |= this._EasyConfig.DD_Settings.DD_Val2_Max != config.EasyConfig.DD_Settings.DD_Val2_Max;
            different |= this._EasyConfig.DD_Settings.DD_Val3_Max != config.EasyConfig.DD_Settings.DD_Val3_Max;
            different |= this._EasyConfig.DD_Settings.DD_Val4_Max != config.EasyConfig.DD_Settings.DD_Val4_Max;
            different |= this._EasyConfig.DD_Settings.DD_Val5_Max != config.EasyConfig.DD_Settings.DD_Val5_Max;
            different |= this._EasyConfig.InvalidText.Name != config.EasyConfig.InvalidText.Name;
            different |= this._EasyConfig.InvalidText.FixText != config.EasyConfig.InvalidText.FixText;
            different |= this._EasyConfig.InvalidText.Landscape != config.EasyConfig.InvalidText.Landscape;
            different |= this._EasyConfig.InvalidText.Rotate180Degrees != config.EasyConfig.InvalidText.Rotate180Degrees;
            different |= this._EasyConfig.InvalidText.XPos != config.EasyConfig.InvalidText.XPos;
            different |= this._EasyConfig.InvalidText.YPos != config.EasyConfig.InvalidText.YPos;
            different |= this._EasyConfig.InvalidText.FontSize != config.EasyConfig.InvalidText.FontSize;
            different |= this._EasyConfig.InvalidText.PrintCondition != config.EasyConfig.InvalidText.PrintCondition;
            // The user display pair and all PrinterSettings members are compared, each Specified
            // flag separately from its value.
            different |= this._EasyConfig.UserDisplay != config._EasyConfig.UserDisplay;
            different |= this._EasyConfig.UserDisplayType != config._EasyConfig.UserDisplayType;
            different |= this._EasyConfig.PrinterSetting.SpecifiedTRWMaterial != config._EasyConfig.PrinterSetting.SpecifiedTRWMaterial;
            different |= this._EasyConfig.PrinterSetting.TRWMaterial != config._EasyConfig.PrinterSetting.TRWMaterial;
            different |= this._EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset != config._EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset;
            different |= this._EasyConfig.PrinterSetting.PrintEnergyOffset != config._EasyConfig.PrinterSetting.PrintEnergyOffset;
            different |= this._EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled != config._EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled;
            different |= this._EasyConfig.PrinterSetting.WatchdogEnabled != config._EasyConfig.PrinterSetting.WatchdogEnabled;
            different |= this._EasyConfig.PrinterSetting.WatchdogTimeout != config._EasyConfig.PrinterSetting.WatchdogTimeout;
            different |= this._EasyConfig.PrinterSetting.EdgeErase != config._EasyConfig.PrinterSetting.EdgeErase;
            different |= this._EasyConfig.PrinterSetting.WindowsFont != config._EasyConfig.PrinterSetting.WindowsFont;
            different |= this._EasyConfig.PrinterSetting.LayoutSelectionDatafieldName != config._EasyConfig.PrinterSetting.LayoutSelectionDatafieldName;
            // The EasyPrinter additional texts use the count-then-entries check with the early
            // break.
            if (this._EasyConfig.AdditionalText.Count != config.EasyConfig.AdditionalText.Count)
            {
                different = true;
            }
            else
            {
                for (int i = 0; i < this._EasyConfig.AdditionalText.Count; i++)
                {
                    if (different) break;

                    if (config.EasyConfig.AdditionalText[i] != null)
                    {
                        different |= this._EasyConfig.AdditionalText[i].FixText != config.EasyConfig.AdditionalText[i].FixText;
                        different |= this._EasyConfig.AdditionalText[i].FontSize != config.EasyConfig.AdditionalText[i].FontSize;
                        different |= this._EasyConfig.AdditionalText[i].Landscape != config.EasyConfig.AdditionalText[i].Landscape;
                        different |= this._EasyConfig.AdditionalText[i].Name != config.EasyConfig.AdditionalText[i].Name;
                        different |= this._EasyConfig.AdditionalText[i].Rotate180Degrees != config.EasyConfig.AdditionalText[i].Rotate180Degrees;
                        different |= this._EasyConfig.AdditionalText[i].SourceDB != config.EasyConfig.AdditionalText[i].SourceDB;
                        different |= this._EasyConfig.AdditionalText[i].XPos != config.EasyConfig.AdditionalText[i].XPos;
                        different |= this._EasyConfig.AdditionalText[i].YPos != config.EasyConfig.AdditionalText[i].YPos;
                        different |= this._EasyConfig.AdditionalText[i].PrintCondition != config.EasyConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }
            // The EasyPrinter images use the same count-then-entries check.
            if (this._EasyConfig.ImagesToPrint.Count != config.EasyConfig.ImagesToPrint.Count)
            {
                different = true;
            }
            else
            {
                for (int i = 0; i < this._EasyConfig.ImagesToPrint.Count; i++)
                {
                    if (different) break;

                    if (config.EasyConfig.ImagesToPrint[i] != null)
                    {
                        different |= this._EasyConfig.ImagesToPrint[i].Name != config.EasyConfig.ImagesToPrint[i].Name;
                        different |= this._EasyConfig.ImagesToPrint[i].Rotation != config.EasyConfig.ImagesToPrint[i].Rotation;
                        different |= this._EasyConfig.ImagesToPrint[i].SourceDB != config.EasyConfig.ImagesToPrint[i].SourceDB;
                        different |= this._EasyConfig.ImagesToPrint[i].XPos != config.EasyConfig.ImagesToPrint[i].XPos;
                        different |= this._EasyConfig.ImagesToPrint[i].YPos != config.EasyConfig.ImagesToPrint[i].YPos;
                        different |= this._EasyConfig.ImagesToPrint[i].Filename != config.EasyConfig.ImagesToPrint[i].Filename;
                        different |= this._EasyConfig.ImagesToPrint[i].Width != config.EasyConfig.ImagesToPrint[i].Width;
                        different |= this._EasyConfig.ImagesToPrint[i].Height != config.EasyConfig.ImagesToPrint[i].Height;
                        different |= this._EasyConfig.ImagesToPrint[i].PrintCondition != config.EasyConfig.ImagesToPrint[i].PrintCondition;
                    }
                }
            }

            // The four hardware flags are compared after the lists. They are plain |= lines, so
            // they run even when a list loop broke early.
            different |= this._EasyConfig.CardFromHopper != config._EasyConfig.CardFromHopper;
            different |= this._EasyConfig.ReaderInPeripherialPosition != config._EasyConfig.ReaderInPeripherialPosition;
            different |= this._EasyConfig.AudioEnabled != config._EasyConfig.AudioEnabled;
            different |= this._EasyConfig.EncipherCommunication != config._EasyConfig.EncipherCommunication;

            // The CXone port, erase window, both fragments, DD ranges and UsePartialErase are
            // compared.
            different |= this._CXoneConfig.PortName != config.CXoneConfig.PortName;
            different |= this._CXoneConfig.PortConfig != config.CXoneConfig.PortConfig;
            different |= this._CXoneConfig.EraseXStart != config.CXoneConfig.EraseXStart;
            different |= this._CXoneConfig.EraseXEnd != config.CXoneConfig.EraseXEnd;
            different |= this._CXoneConfig.EraseYStart != config.CXoneConfig.EraseYStart;
            different |= this._CXoneConfig.EraseYEnd != config.CXoneConfig.EraseYEnd;
            different |= this._CXoneConfig.ValidityText.Name != config.CXoneConfig.ValidityText.Name;
            different |= this._CXoneConfig.ValidityText.FixText != config.CXoneConfig.ValidityText.FixText;
            different |= this._CXoneConfig.ValidityText.FontSize != config.CXoneConfig.ValidityText.FontSize;
            different |= this._CXoneConfig.ValidityText.Landscape != config.CXoneConfig.ValidityText.Landscape;
            different |= this._CXoneConfig.ValidityText.Rotate180Degrees != config.CXoneConfig.ValidityText.Rotate180Degrees;
            different |= this._CXoneConfig.ValidityText.XPos != config.CXoneConfig.ValidityText.XPos;
            different |= this._CXoneConfig.ValidityText.YPos != config.CXoneConfig.ValidityText.YPos;
            different |= this._CXoneConfig.ValidityText.PrintCondition != config.CXoneConfig.ValidityText.PrintCondition;
            different |= this._CXoneConfig.DD_Settings.UseDD != config.CXoneConfig.DD_Settings.UseDD;
            different |= this._CXoneConfig.DD_Settings.DD_Val1_Min != config.CXoneConfig.DD_Settings.DD_Val1_Min;
            different |= this._CXoneConfig.DD_Settings.DD_Val2_Min != config.CXoneConfig.DD_Settings.DD_Val2_Min;
            different |= this._CXoneConfig.DD_Settings.DD_Val3_Min != config.CXoneConfig.DD_Settings.DD_Val3_Min;
            different |= this._CXoneConfig.DD_Settings.DD_Val4_Min != config.CXoneConfig.DD_Settings.DD_Val4_Min;
            different |= this._CXoneConfig.DD_Settings.DD_Val5_Min != config.CXoneConfig.DD_Settings.DD_Val5_Min;
            different |= this._CXoneConfig.DD_Settings.DD_Val1_Max != config.CXoneConfig.DD_Settings.DD_Val1_Max;
            different |= this._CXoneConfig.DD_Settings.DD_Val2_Max != config.CXoneConfig.DD_Settings.DD_Val2_Max;
            different |= this._CXoneConfig.DD_Settings.DD_Val3_Max != config.CXoneConfig.DD_Settings.DD_Val3_Max;
            different |= this._CXoneConfig.DD_Settings.DD_Val4_Max != config.CXoneConfig.DD_Settings.DD_Val4_Max;
            different |= this._CXoneConfig.DD_Settings.DD_Val5_Max != config.CXoneConfig.DD_Settings.DD_Val5_Max;
            different |= this._CXoneConfig.InvalidText.Name != config.CXoneConfig.InvalidText.Name;
            different |= this._CXoneConfig.InvalidText.FixText != config.CXoneConfig.InvalidText.FixText;
            different |= this._CXoneConfig.InvalidText.Landscape != config.CXoneConfig.InvalidText.Landscape;
            different |= this._CXoneConfig.InvalidText.Rotate180Degrees != config.CXoneConfig.InvalidText.Rotate180Degrees;
            different |= this._CXoneConfig.InvalidText.XPos != config.CXoneConfig.InvalidText.XPos;
            different |= this._CXoneConfig.InvalidText.YPos != config.CXoneConfig.InvalidText.YPos;
            different |= this._CXoneConfig.InvalidText.FontSize != config.CXoneConfig.InvalidText.FontSize;
            different |= this._CXoneConfig.InvalidText.PrintCondition != config.CXoneConfig.InvalidText.PrintCondition;
            different |= this._CXoneConfig.UsePartialErase != config.CXoneConfig.UsePartialErase;
            // The CXone additional texts use the count-then-entries check. CXone has no image list
            // to compare.
            if (this._CXoneConfig.AdditionalText.Count != config.CXoneConfig.AdditionalText.Count)
            {
                different = true;
            }
            else
            {
                for (int i = 0; i < this._CXoneConfig.AdditionalText.Count; i++)
                {
                    if (different) break;

                    if (config.CXoneConfig.AdditionalText[i] != null)
                    {
                        different |= this._CXoneConfig.AdditionalText[i].FixText != config.CXoneConfig.AdditionalText[i].FixText;
                        different |= this._CXoneConfig.AdditionalText[i].FontSize != config.CXoneConfig.AdditionalText[i].FontSize;
                        different |= this._CXoneConfig.AdditionalText[i].Landscape != config.CXoneConfig.AdditionalText[i].Landscape;
                        different |= this._CXoneConfig.AdditionalText[i].Name != config.CXoneConfig.AdditionalText[i].Name;
                        different |= this._CXoneConfig.AdditionalText[i].Rotate180Degrees != config.CXoneConfig.AdditionalText[i].Rotate180Degrees;
                        different |= this._CXoneConfig.AdditionalText[i].SourceDB != config.CXoneConfig.AdditionalText[i].SourceDB;
                        different |= this._CXoneConfig.AdditionalText[i].XPos != config.CXoneConfig.AdditionalText[i].XPos;
                        different |= this._CXoneConfig.AdditionalText[i].YPos != config.CXoneConfig.AdditionalText[i].YPos;
                        different |= this._CXoneConfig.AdditionalText[i].PrintCondition != config.CXoneConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // All six ODBC members are compared.
            different |= this._OdbcConfig.UseOdbc != config.OdbcConfig.UseOdbc;
            different |= this._OdbcConfig.ODBC_Command != config.OdbcConfig.ODBC_Command;
            different |= this._OdbcConfig.ODBC_ConnectionName != config.OdbcConfig.ODBC_ConnectionName;
            different |= this._OdbcConfig.MensaColumnName != config.OdbcConfig.MensaColumnName;
            different |= this._OdbcConfig.CardStateColumnName != config.OdbcConfig.CardStateColumnName;
            different |= this._OdbcConfig.SetDbData != config.OdbcConfig.SetDbData;

            // The nine display texts and the message flag are compared.
            different |= this._DisplaySettingsConfig.TextCardPrinted != config.DisplaySettingsConfig.TextCardPrinted;
            different |= this._DisplaySettingsConfig.TextDatabaseQuery != config.DisplaySettingsConfig.TextDatabaseQuery;
            different |= this._DisplaySettingsConfig.TextInvalidCard != config.DisplaySettingsConfig.TextInvalidCard;
            different |= this._DisplaySettingsConfig.TextPrintCard != config.DisplaySettingsConfig.TextPrintCard;
            different |= this._DisplaySettingsConfig.TextReadCard != config.DisplaySettingsConfig.TextReadCard;
            different |= this._DisplaySettingsConfig.TextWaitForCard != config.DisplaySettingsConfig.TextWaitForCard;
            different |= this._DisplaySettingsConfig.TextTakeCard != config.DisplaySettingsConfig.TextTakeCard;
            different |= this._DisplaySettingsConfig.TextNonPrintedCard != config.DisplaySettingsConfig.TextNonPrintedCard;
            different |= this._DisplaySettingsConfig.TextChipDefekt != config.DisplaySettingsConfig.TextChipDefekt;
            different |= this._DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd != config.DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd;

            // The T2 comparison is delegated to T2DisplaySettings.Equal. It is negated because
            // Equal reports sameness, while this method reports difference.
            different |= !this._T2DisplayConfig.Equal(config._T2DisplayConfig);
            
            return different;
        }

        /// <summary>
        /// Receives XmlElementEventArgs, the argument type that XmlSerializer passes for elements
        /// it cannot map. It handles seven element names (XPos, YPos, Landscape, Rotate180Degrees,
        /// TextXZoom, TextYZoom, TextPitch) when they appear directly in an object whose ToString
        /// equals PrinterMars's type name. PrinterMars does not override ToString, so the default
        /// full type name matches exactly when a PrinterMars is being read. PrinterMars has no such
        /// members of its own, so each value is written into both ValidityText and InvalidText of
        /// _MarsConfig, and _FileConverted is set. Any other unknown element is ignored.
        /// </summary>
        protected override void HandleUnknownElements(object sender, XmlElementEventArgs e)
        {
            // The empty catch covers all seven branches. A value that fails to convert is dropped,
            // leaving the targets unchanged and _FileConverted not set for that element.
            try
            {
                // Convert.ToUInt16 accepts "0" to "65535". For example, "<XPos>12</XPos>" sets
                // both fragments' XPos to 12, while "70000" throws OverflowException and "abc"
                // throws FormatException. The exception is raised before the first assignment, so
                // neither fragment changes.
                if (e.Element.Name == "XPos" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.XPos = Convert.ToUInt16(e.Element.InnerText);
                    this._MarsConfig.InvalidText.XPos = Convert.ToUInt16(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // YPos uses the same conversion and the same both-fragment assignment as XPos.
                if (e.Element.Name == "YPos" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.YPos = Convert.ToUInt16(e.Element.InnerText);
                    this._MarsConfig.InvalidText.YPos = Convert.ToUInt16(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // Convert.ToBoolean on a string accepts "true" or "false" in any letter case, with
                // surrounding whitespace. "1" throws FormatException, which the catch swallows, so
                // Landscape keeps its previous value.
                if (e.Element.Name == "Landscape" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.Landscape = Convert.ToBoolean(e.Element.InnerText);
                    this._MarsConfig.InvalidText.Landscape = Convert.ToBoolean(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // Rotate180Degrees follows the Landscape rules and is set on both fragments.
                if (e.Element.Name == "Rotate180Degrees" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.Rotate180Degrees = Convert.ToBoolean(e.Element.InnerText);
                    this._MarsConfig.InvalidText.Rotate180Degrees = Convert.ToBoolean(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // TextXZoom uses the 0 to 65535 conversion. A larger or non-numeric value is
                // dropped.
                if (e.Element.Name == "TextXZoom" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.TextXZoom = Convert.ToUInt16(e.Element.InnerText);
                    this._MarsConfig.InvalidText.TextXZoom = Convert.ToUInt16(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // TextYZoom is handled like TextXZoom.
                if (e.Element.Name == "TextYZoom" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.TextYZoom = Convert.ToUInt16(e.Element.InnerText);
                    this._MarsConfig.InvalidText.TextYZoom = Convert.ToUInt16(e.Element.InnerText);
                    this._FileConverted = true;
                }
                // TextPitch is handled like the zoom values, and this is the last of the seven
                // names.
                if (e.Element.Name == "TextPitch" && e.ObjectBeingDeserialized.ToString() == this._MarsConfig.GetType().ToString())
                {
                    this._MarsConfig.ValidityText.TextPitch = Convert.ToUInt16(e.Element.InnerText);
                    this._MarsConfig.InvalidText.TextPitch = Convert.ToUInt16(e.Element.InnerText);
                    this._FileConverted = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// _ConfigVersion is set to _ClassVersion (13 from the constructor) before the base writes.
        /// The written file therefore carries the current class version, whatever version was read.
        /// The base's int result is returned unchanged.
        /// </summary>
        public override int WriteToFile(string file)
        {
            _ConfigVersion = _ClassVersion;
            return base.WriteToFile(file);
        }
        #endregion

        #region Clases

        /// <summary>
        /// Network is a plain holder with no validation. Port numbers are stored as ints without
        /// any range check, and its two addresses get a null repair in CheckValidConfiguration.
        /// </summary>
        public class Network
        {
            private bool _SendUdpStatus;
            private string _UdpServerAddress;
            private int _UdpServerPort;
            private string _LicenseServerAddress;
            private int _LicenseServerPort;

            public bool SendUdpStatus{get{return this._SendUdpStatus;}set{this._SendUdpStatus=value;}}
            public string UdpServerAddress{get{return this._UdpServerAddress;}set{this._UdpServerAddress=value;}}
            public int UdpServerPort{get{return this._UdpServerPort;}set{this._UdpServerPort=value;}}
            public string LicenseServerAddress { get { return this._LicenseServerAddress; } set { this._LicenseServerAddress = value; } }
            public int LicenseServerPort { get { return this._LicenseServerPort; } set { this._LicenseServerPort = value; } }
        }

        /// <summary>
        /// Mifare's ValidDataInSector is unsigned. Its 1 to 15 range is enforced only by
        /// CheckValidConfiguration, not by this setter.
        /// </summary>
        public class Mifare
        {
            private string _ReaderName;
            private string _MifareKeyA1;
            private string _MifareKeyA4;
            private string _MifareKeyB1;
            private bool _WriteExpireDateToChip;
            private uint _ValidDataInSector;

            public string ReaderName{get{return this._ReaderName;}set{this._ReaderName=value;}}
            public string MifareKeyA1{get{return this._MifareKeyA1;}set{this._MifareKeyA1=value;}}
            public string MifareKeyA4{get{return this._MifareKeyA4;}set{this._MifareKeyA4=value;}}
            public string MifareKeyB1{get{return this._MifareKeyB1;}set{this._MifareKeyB1=value;}}
            public bool WriteExpireDateToChip{get{return this._WriteExpireDateToChip;}set{this._WriteExpireDateToChip=value;}}
            public uint ValidDataInSector { get { return this._ValidDataInSector; } set { this._ValidDataInSector = value; } }
        }

        /// <summary>
        /// ContactChip holds two reader names plus the EduCard flag and three EduCard strings,
        /// which start empty and are repaired to empty strings.
        /// </summary>
        public class ContactChip
        {
            private string _ReaderName;
            private string _TkReaderName;

            private bool _CodeEduCardChip;
            private string _EduCardKlasse;
            private string _EduCardValidFrom;
            private string _EduCardValidTo;

            public string ReaderName { get { return this._ReaderName; } set { this._ReaderName = value; } }
            public string TkReaderName { get { return this._TkReaderName; } set { this._TkReaderName = value; } }

            public bool CodeEduCardChip { get { return this._CodeEduCardChip; } set { this._CodeEduCardChip = value; } }
            public string EduCardKlasse { get { return this._EduCardKlasse; } set { this._EduCardKlasse = value; } }
            public string EduCardValidFrom { get { return this._EduCardValidFrom; } set { this._EduCardValidFrom = value; } }
            public string EduCardValidTo { get { return this._EduCardValidTo; } set { this._EduCardValidTo = value; } }
        }

        /// <summary>
        /// Legic holds an int port number and rate, two strings and an int reader mode. None of
        /// these are validated.
        /// </summary>
        public class Legic
        {
            private int _PortNr;
            private int _Baudrate;
            private string _SC;
            private string _SSC;
            private int _ReaderMode;

            public int PortNr { get { return this._PortNr; } set { this._PortNr = value; } }
            public int Baudrate { get { return this._Baudrate; } set { this._Baudrate = value; } }
            public string SC { get { return this._SC; } set { this._SC = value; } }
            public string SSC { get { return this._SSC; } set { this._SSC = value; } }
            public int ReaderMode { get { return this._ReaderMode; } set { this._ReaderMode = value; } }
        }

        /// <summary>
        /// Customer owns an UnlimitedCardReplacement. Its constructor creates that object, so the
        /// outer constructor and CopyData can set the object's texts without creating it first.
        /// </summary>
        public class Customer
        {
            private string _UniCode;
            private string _CardType;
            private string _TextInvalid;
            private string _ChipDefekt;
            private bool _UseShortDate;
            private bool _ReverseUID;
            /// <summary>
            /// Parameter "UnlimitedCard"
            /// </summary>
            private UnlimitedCardReplacement _UnlimitedCard;
            private bool _BrinetorMode;

            /// <summary>
            /// UnlimitedCard is created here so that it is non-null from construction onward.
            /// </summary>
            public Customer() {
                this._UnlimitedCard = new UnlimitedCardReplacement();
            }

            /// <summary>
            /// The finalizer only drops the UnlimitedCard reference.
            /// </summary>
            ~Customer() {
                this._UnlimitedCard = null;
            }

            public string UniCode { get { return this._UniCode; } set { this._UniCode = value; } }
            public string CardType { get { return this._CardType; } set { this._CardType = value; } }
            public string TextInvalid { get { return this._TextInvalid; } set { this._TextInvalid = value; } }
            public string ChipDefekt { get { return this._ChipDefekt; } set { this._ChipDefekt = value; } }
            public bool UseShortDate { get { return this._UseShortDate; } set { this._UseShortDate = value; } }
            public bool ReverseUID { get { return this._ReverseUID; } set { this._ReverseUID = value; } }
            public UnlimitedCardReplacement UnlimitedCard { get { return this._UnlimitedCard; } set { this._UnlimitedCard = value; } }
            public bool BrinetorMode { get { return this._BrinetorMode; } set { this._BrinetorMode = value; } }
        }
        
        /// <summary>
        /// InfoDesign carries the screen text design: colour, font name, size, style and a
        /// placement rectangle.
        /// </summary>
        public class InfoDesign
        {
            private string _FontColor;
            private Rectangle _Position;
            private string _FontName;
            private int _FontSize;
            private FontStyle _FontStyle;

            public string FontColor { get { return this._FontColor; } set { this._FontColor = value; } }
            public Rectangle Position { get { return this._Position; } set { this._Position = value; } }
            public string FontName { get { return this._FontName; } set { this._FontName = value; } }
            public int FontSize { get { return this._FontSize; } set { this._FontSize = value; } }
            public FontStyle FontStyle { get { return this._FontStyle; } set { this._FontStyle = value; } }

            public InfoDesign()
            {
                this._FontColor = Std_FontColor;
                this._FontName = "Arial";
                this._FontSize = 16;
                this._FontStyle = FontStyle.Regular;
                // Rectangle takes x, y, width and height. The default area has its left edge at
                // 475 and top edge at 289, reaching right to 475 + 389 = 864 and down to 289 + 167
                // = 456.
                this._Position = new Rectangle(475, 289, 389, 167);
            }
        }

        /// <summary>
        /// Struktur für gemeinsame Anwendungs-Einstellungen
        /// </summary>
        [Serializable()]
        public class ValidationApp
        {
            /// <summary>
            /// These are the ValidationApp members; several of them are reset or migrated by
            /// CheckValidConfiguration.
            /// </summary>
            private bool _AutoFrontBack;
            private bool _ShowWindow;
            private bool  _ShowWindowBorder;
            private string _ErrorScreen;
            private string _BackgroundImage;
            /// <summary>
            /// The top-level FontColor coexists with ScreenDesign.FontColor.
            /// CheckValidConfiguration moves any non-default top-level value into ScreenDesign.
            /// </summary>
            private string _FontColor;
            private InfoDesign _ScreenDesign;
            private string _LogfileName;
            private string _TestId;
            private string _TestDatum;

            private string _PrinterType;
            private string _ChipReaderType;
            /// <summary>
            /// ChipReaderCardNrDigits starts at -1. It is copied and compared like the other ints,
            /// with no range check.
            /// </summary>
            private int _ChipReaderCardNrDigits;

            private string _Language;

		    /// <summary>
		    /// ValidationDataLink is created by the constructor, and CheckValidConfiguration
		    /// recreates it if it is null after reading.
		    /// </summary>
		    private ValidationDataLinkEntry _ValidationDataLink;

            /// <summary>
            /// Aufbewahungsort für alle Prozessrelevanten Einstellungen, die nur für Administrations-Personal sichtbar sind
            /// </summary>
            private ValidationAdmin _ValidationAdminConfig;

            public bool AutoFrontBack { get { return this._AutoFrontBack; } set { this._AutoFrontBack = value; } }
            public bool ShowWindow { get { return this._ShowWindow; } set { this._ShowWindow = value; } }
            public bool ShowWindowBorder { get { return this._ShowWindowBorder; } set { this._ShowWindowBorder = value; } }
            public string ErrorScreen { get { return this._ErrorScreen; } set { this._ErrorScreen = value; } }
            public string BackgroundImage { get { return this._BackgroundImage; } set { this._BackgroundImage = value; } }
            public string FontColor { get { return this._FontColor; } set { this._FontColor = value; } }
            public InfoDesign ScreenDesign { get { return this._ScreenDesign; } set { this._ScreenDesign = value; } }

            public string LogfileName { get { return this._LogfileName; } set { this._LogfileName = value; } }
            public string TestId { get { return this._TestId; } set { this._TestId = value; } }
            public string TestDatum { get { return this._TestDatum; } set { this._TestDatum = value; } }

            public string PrinterType { get { return this._PrinterType; } set { this._PrinterType = value; } }
            public string ChipReaderType { get { return this._ChipReaderType; } set { this._ChipReaderType = value; } }
            public int ChipReaderCardNrDigits { get { return this._ChipReaderCardNrDigits; } set { this._ChipReaderCardNrDigits = value; } }

            public string Language { get { return this._Language; } set { this._Language = value; } }

		    public ValidationDataLinkEntry ValidationDataLink { get { return this._ValidationDataLink; } set { this._ValidationDataLink = value; } }

            public ValidationAdmin ValidationAdminConfig { get { return this._ValidationAdminConfig; } set { this._ValidationAdminConfig = value; } }

            /// <summary>
            /// The constructor creates the three nested objects, so that the outer constructor,
            /// CopyData and ConfigDifferent can reach their members directly.
            /// </summary>
            public ValidationApp()
            {
                this._ValidationDataLink = new ValidationDataLinkEntry();
                this._ValidationAdminConfig = new ValidationAdmin();
                this._ScreenDesign = new InfoDesign();
                this._ChipReaderCardNrDigits = -1;
                this._AutoFrontBack = false;
            }

            /// <summary>
            /// The finalizer drops the three nested references.
            /// </summary>
            ~ValidationApp()
            {
                this._ValidationDataLink = null;
                this._ValidationAdminConfig = null;
                this._ScreenDesign = null;
            }
        }

        /// <summary>
        /// Struktur für Smart-Drucker Einstellungen
        /// </summary>
        public class PrinterSmart
        {
            /// <summary>
            /// PrinterSmart holds two single text fragments, an additional text list, an image
            /// list, a DD block and the erase window.
            /// </summary>
            private SmartTextFragment _ValidityText;

            private SmartTextFragment _InvalidText;

            /// <summary>
            /// The image list starts empty. CopyData rebuilds it entry by entry, and
            /// ConfigDifferent compares it count first.
            /// </summary>
            private List<SmartPrinterImageFragmet> _ImagesToPrint;

            private DirectionDetection _DD_Settings;
            /// <summary>
            /// DirectionDetection holds a flag and five min/max int pairs. Unlike
            /// EasyDirectionDetection it has no DD_Type, and nothing here checks that a Min is at
            /// most its Max.
            /// </summary>
            public class DirectionDetection
            {
                private bool _UseDD;
                private int _DD_Val1_Min;
                private int _DD_Val1_Max;
                private int _DD_Val2_Min;
                private int _DD_Val2_Max;
                private int _DD_Val3_Min;
                private int _DD_Val3_Max;
                private int _DD_Val4_Min;
                private int _DD_Val4_Max;
                private int _DD_Val5_Min;
                private int _DD_Val5_Max;

                public bool UseDD { get { return this._UseDD; } set { this._UseDD = value; } }
                public int DD_Val1_Min { get { return this._DD_Val1_Min; } set { this._DD_Val1_Min = value; } }
                public int DD_Val1_Max { get { return this._DD_Val1_Max; } set { this._DD_Val1_Max = value; } }
                public int DD_Val2_Min { get { return this._DD_Val2_Min; } set { this._DD_Val2_Min = value; } }
                public int DD_Val2_Max { get { return this._DD_Val2_Max; } set { this._DD_Val2_Max = value; } }
                public int DD_Val3_Min { get { return this._DD_Val3_Min; } set { this._DD_Val3_Min = value; } }
                public int DD_Val3_Max { get { return this._DD_Val3_Max; } set { this._DD_Val3_Max = value; } }
                public int DD_Val4_Min { get { return this._DD_Val4_Min; } set { this._DD_Val4_Min = value; } }
                public int DD_Val4_Max { get { return this._DD_Val4_Max; } set { this._DD_Val4_Max = value; } }
                public int DD_Val5_Min { get { return this._DD_Val5_Min; } set { this._DD_Val5_Min = value; } }
                public int DD_Val5_Max { get { return this._DD_Val5_Max; } set { this._DD_Val5_Max = value; } }
            }

            /// <summary>
            /// Unlike the other lists, this additional text list is rebuilt by CopyData with
            /// FontSize copied in place of the zoom and pitch members.
            /// </summary>
            private List<SmartTextFragment> _AdditionalText;
            /// <summary>
            /// The erase bounds are unsigned, so negative values cannot be stored in them.
            /// </summary>
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private int _ChipReaderPos;
            private int _PortNr;
            private int _Baudrate;

            public SmartTextFragment ValidityText {get { return this._ValidityText; }set { this._ValidityText = value; }}
            public SmartTextFragment InvalidText { get { return this._InvalidText; } set { this._InvalidText = value; } }
            public List<SmartPrinterImageFragmet> ImagesToPrint { get { return this._ImagesToPrint; } set { this._ImagesToPrint = value; } }
            public DirectionDetection DD_Settings { get { return this._DD_Settings; } set { this._DD_Settings = value; } }
            public List<SmartTextFragment> AdditionalText { get { return this._AdditionalText; } set { this._AdditionalText = value; } }
            public uint EraseXStart { get { return this._EraseXStart; } set { this._EraseXStart = value; } }
            public uint EraseXEnd { get { return this._EraseXEnd; } set { this._EraseXEnd = value; } }
            public uint EraseYStart { get { return this._EraseYStart; } set { this._EraseYStart = value; } }
            public uint EraseYEnd { get { return this._EraseYEnd; } set { this._EraseYEnd = value; } }
            public int ChipReaderPos { get { return this._ChipReaderPos; } set { this._ChipReaderPos = value; } }
            public int PortNr { get { return this._PortNr; } set { this._PortNr = value; } }
            public int Baudrate { get { return this._Baudrate; } set { this._Baudrate = value; } }

            /// <summary>
            /// The constructor creates both fragments, the DD block and two empty lists, so none of
            /// them is null on a freshly built instance.
            /// </summary>
            public PrinterSmart()
            {
                this._ValidityText = new SmartTextFragment();
                this._InvalidText = new SmartTextFragment();
                this._DD_Settings = new DirectionDetection();
                this._AdditionalText = new List<SmartTextFragment>();
                this._ImagesToPrint = new List<SmartPrinterImageFragmet>();
            }

            /// <summary>
            /// ClearAdditionalText and ClearImagesToPrint read their list's Count, so each must run
            /// before its list field is set to null. In the other order the call would throw
            /// NullReferenceException.
            /// </summary>
            ~PrinterSmart()
            {
                this._ValidityText = null;
                this._InvalidText = null;
                this._DD_Settings = null;
                this.ClearAdditionalText();
                this._AdditionalText = null;
                this.ClearImagesToPrint();
                this._ImagesToPrint = null;
            }

            /// <summary>
            /// This sets each slot to null but does not remove it, so Count is kept: a list of 3
            /// fragments becomes a list of 3 nulls.
            /// </summary>
            private void ClearAdditionalText()
            {
                for (int i = 0; i < this._AdditionalText.Count; i++)
                {
                    this._AdditionalText[i] = null;
                }
            }

            /// <summary>
            /// This nulls each image slot in the same way, keeping the list's Count.
            /// </summary>
            private void ClearImagesToPrint()
            {
                for (int i = 0; i < this._ImagesToPrint.Count; i++)
                {
                    this._ImagesToPrint[i] = null;
                }
            }
        }

        /// <summary>
        /// PrinterEasyPrinter holds the text layout, a DD block with DD_Type, PrinterSettings and
        /// the hardware flags. Its constructor sets the flags to false and creates every nested
        /// object.
        /// </summary>
        [Serializable()]
        public class PrinterEasyPrinter
        {
            private EasyPrinterTextFragment _ValidityText;
            private EasyPrinterTextFragment _InvalidText;
            /// <summary>
            /// EasyDirectionDetection has the same ten bounds as the Smart class, plus DD_Type,
            /// which only this block sets, copies and compares.
            /// </summary>
            public class EasyDirectionDetection
            {
                private bool _UseDD;
                private int _DD_Type;
                private int _DD_Val1_Min;
                private int _DD_Val1_Max;
                private int _DD_Val2_Min;
                private int _DD_Val2_Max;
                private int _DD_Val3_Min;
                private int _DD_Val3_Max;
                private int _DD_Val4_Min;
                private int _DD_Val4_Max;
                private int _DD_Val5_Min;
                private int _DD_Val5_Max;


                public bool UseDD { get { return this._UseDD; } set { this._UseDD = value; } }
                public int DD_Type { get { return this._DD_Type; } set { this._DD_Type = value; } }
                public int DD_Val1_Min { get { return this._DD_Val1_Min; } set { this._DD_Val1_Min = value; } }
                public int DD_Val1_Max { get { return this._DD_Val1_Max; } set { this._DD_Val1_Max = value; } }
                public int DD_Val2_Min { get { return this._DD_Val2_Min; } set { this._DD_Val2_Min = value; } }
                public int DD_Val2_Max { get { return this._DD_Val2_Max; } set { this._DD_Val2_Max = value; } }
                public int DD_Val3_Min { get { return this._DD_Val3_Min; } set { this._DD_Val3_Min = value; } }
                public int DD_Val3_Max { get { return this._DD_Val3_Max; } set { this._DD_Val3_Max = value; } }
                public int DD_Val4_Min { get { return this._DD_Val4_Min; } set { this._DD_Val4_Min = value; } }
                public int DD_Val4_Max { get { return this._DD_Val4_Max; } set { this._DD_Val4_Max = value; } }
                public int DD_Val5_Min { get { return this._DD_Val5_Min; } set { this._DD_Val5_Min = value; } }
                public int DD_Val5_Max { get { return this._DD_Val5_Max; } set { this._DD_Val5_Max = value; } }
            }

            /// <summary>
            /// encapsulates some settings to fine tune the printer to specific TRW Kodak card foil
            /// </summary>
            [Serializable()]
            public class PrinterSettings
            {

                /// <summary>
                /// Each Specified flag is paired with a value: PrintEnergyOffset, TRWMaterial and
                /// WatchdogEnabled. The constructor sets every flag to false next to its value.
                /// </summary>
                private bool _SpecifiedPrintEnergyOffset;
                private int _PrintEnergyOffset;

                private bool _SpecifiedTRWMaterial;
                private TrwMaterialType _TRWMaterial;

                private bool _EdgeErase;

                private bool _WatchdogEnabled;

                /// <summary>
                /// WatchdogTimeout is an int that starts at 0. It has no Specified flag of its own.
                /// </summary>
                private int _WatchdogTimeout;

                private bool _SpecifiedWatchdogEnabled;

                // used directly by the printer via SCMD
                private bool _WindowsFont;

                /// <summary>
                /// LayoutSelectionDatafieldName starts as an empty string, not null.
                /// </summary>
                private string _LayoutSelectionDatafieldName;
                
                public bool SpecifiedPrintEnergyOffset
                {
                    get { return this._SpecifiedPrintEnergyOffset; }
                    set { this._SpecifiedPrintEnergyOffset = value; }
                }
                public int PrintEnergyOffset
                {
                    get { return this._PrintEnergyOffset; }
                    set { this._PrintEnergyOffset = value; }
                }

                public bool SpecifiedTRWMaterial
                {
                    get { return this._SpecifiedTRWMaterial; }
                    set { this._SpecifiedTRWMaterial = value; }
                }

                public TrwMaterialType TRWMaterial
                {
                    get { return this._TRWMaterial; }
                    set { this._TRWMaterial = value; }
                }

                public bool EdgeErase
                {
                    get { return this._EdgeErase; }
                    set { this._EdgeErase = value; }
                }

                public bool WatchdogEnabled
                {
                    get { return this._WatchdogEnabled; }
                    set { this._WatchdogEnabled = value; }
                }

                public int WatchdogTimeout
                {
                    get { return this._WatchdogTimeout; }
                    set { this._WatchdogTimeout = value; }
                }

                public bool SpecifiedWatchdogEnabled
                {
                    get { return this._SpecifiedWatchdogEnabled; }
                    set { this._SpecifiedWatchdogEnabled = value; }
                }

                public bool WindowsFont
                {
                    get { return this._WindowsFont; }
                    set { this._WindowsFont = value; }
                }
                public string LayoutSelectionDatafieldName
                {
                    get { return this._LayoutSelectionDatafieldName; }
                    set { this._LayoutSelectionDatafieldName = value; }
                }
				/// <summary>
				/// The constructor sets material IDENTIS_90_TRW, an offset of 0, the watchdog off
				/// with timeout 0, edge erase off, windows font off and an empty layout field name.
				/// </summary>
				public PrinterSettings()
                {
                    this._SpecifiedTRWMaterial = false;
                    this._TRWMaterial = TrwMaterialType.IDENTIS_90_TRW;

                    this._SpecifiedPrintEnergyOffset = false;
                    this._PrintEnergyOffset = 0;

                    this._SpecifiedWatchdogEnabled = false;
                    this._WatchdogEnabled = false;

                    this._EdgeErase = false;
                    this._WatchdogTimeout = 0;

                    this._WindowsFont = false;
                    this._LayoutSelectionDatafieldName = "";
				}
            }
            /// <summary>
            /// _PrinterSetting is created in the PrinterEasyPrinter constructor. CopyData writes
            /// into it member by member.
            /// </summary>
            private PrinterSettings _PrinterSetting;

            /// <summary>
            /// The text list and the image list each start empty and are rebuilt by CopyData.
            /// </summary>
            private List<EasyPrinterTextFragment> _AdditionalText;
            private List<EasyPrinterImageFragmet> _ImagesToPrint;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private string _PortName;
            private string _PortConfig;
            /// <summary>
            /// The encipher flag starts false. It is copied and compared like the other hardware
            /// flags.
            /// </summary>
            private bool _EncipherCommunication;// ClassVersion 4

            /// <summary>
            /// The DD block is created in the constructor.
            /// </summary>
            private EasyDirectionDetection _DD_Settings;

            // Info will be printed at the beginning of a validation process
            private bool _UserDisplay;
            /// <summary>
            /// UserDisplayType is set to DISPLAY_DATE by the outer constructor, not by this class.
            /// </summary>
            private PrinterDisplayTypes _UserDisplayType;

            // if true, deliver card from hopper
            private bool _CardFromHopper;

            // if true, check reader for card, when card recognied move to magstripe otherwise turn
            // either back to hopper or to reader position
            // if false, just turn the card
            private bool _ReaderInPeripherialPosition;

            // if true, play some audio when card goes through the system
            private bool _AudioEnabled;

            public EasyPrinterTextFragment ValidityText { get { return this._ValidityText; } set { this._ValidityText = value; } }
            public EasyPrinterTextFragment InvalidText { get { return this._InvalidText; } set { this._InvalidText = value; } }
            public EasyDirectionDetection DD_Settings { get { return this._DD_Settings; } set { this._DD_Settings = value; } }
            public PrinterSettings PrinterSetting
            {
                get { return this._PrinterSetting; }
                set { this._PrinterSetting = value; }
            }

            public List<EasyPrinterTextFragment> AdditionalText { get { return this._AdditionalText; } set { this._AdditionalText = value; } }
            public List<EasyPrinterImageFragmet> ImagesToPrint { get { return this._ImagesToPrint; } set { this._ImagesToPrint = value; } }
            public uint EraseXStart { get { return this._EraseXStart; } set { this._EraseXStart = value; } }
            public uint EraseXEnd { get { return this._EraseXEnd; } set { this._EraseXEnd = value; } }
            public uint EraseYStart { get { return this._EraseYStart; } set { this._EraseYStart = value; } }
            public uint EraseYEnd { get { return this._EraseYEnd; } set { this._EraseYEnd = value; } }
            public string PortName { get { return this._PortName; } set { this._PortName = value; } }
            public string PortConfig { get { return this._PortConfig; } set { this._PortConfig = value; } }
            public bool EncipherCommunication { get { return this._EncipherCommunication; } set { this._EncipherCommunication = value; } }

            public bool UserDisplay { get { return this._UserDisplay; } set { this._UserDisplay = value; } }
            public PrinterDisplayTypes UserDisplayType { get { return this._UserDisplayType; } set { this._UserDisplayType = value; } }

            public bool CardFromHopper { get { return this._CardFromHopper; } set { this._CardFromHopper = value; } }
            public bool ReaderInPeripherialPosition { get { return this._ReaderInPeripherialPosition; } set { this._ReaderInPeripherialPosition = value; } }
            public bool AudioEnabled { get { return this._AudioEnabled; } set { this._AudioEnabled = value; } }

            // Konstruktor und Destruktor
            public PrinterEasyPrinter()
            {
                // PrinterSetting is created first, then both fragments, the DD block and the two
                // lists. The four flags are then set to false.
                this._PrinterSetting = new PrinterSettings();
                this._ValidityText = new EasyPrinterTextFragment();
                this._InvalidText = new EasyPrinterTextFragment();
                this._DD_Settings = new EasyDirectionDetection();
                this._AdditionalText = new List<EasyPrinterTextFragment>();
                this._ImagesToPrint = new List<EasyPrinterImageFragmet>();

                this._CardFromHopper = false;
                this._ReaderInPeripherialPosition = false;
                this._AudioEnabled = false;
                this._EncipherCommunication = false;
            }

            /// <summary>
            /// As in PrinterSmart, each clear method runs before its list is set to null, because
            /// the method reads the list's Count.
            /// </summary>
            ~PrinterEasyPrinter()
            {
                this._ValidityText = null;
                this._InvalidText = null;
                this._DD_Settings = null;
                this.ClearAdditionalText();
                this._AdditionalText = null;
                this.ClearImagesToPrint();
                this._ImagesToPrint = null;
            }

            /// <summary>
            /// This nulls each text slot and keeps Count.
            /// </summary>
            private void ClearAdditionalText()
            {
                for (int i = 0; i < this._AdditionalText.Count; i++)
                {
                    this._AdditionalText[i] = null;
                }
            }

            /// <summary>
            /// This nulls each image slot and keeps Count.
            /// </summary>
            private void ClearImagesToPrint()
            {
                for (int i = 0; i < this._ImagesToPrint.Count; i++)
                {
                    this._ImagesToPrint[i] = null;
                }
            }
        }

        /// <summary>
        /// PrinterCXone mirrors the EasyPrinter layout without images, printer settings or hardware
        /// flags, and adds UsePartialErase.
        /// </summary>
        public class PrinterCXone
        {
            private EasyPrinterTextFragment _ValidityText;
            private EasyPrinterTextFragment _InvalidText;
            /// <summary>
            /// CXoneDirectionDetection has a flag and five min/max pairs, and no DD_Type.
            /// </summary>
            public class CXoneDirectionDetection
            {
                private bool _UseDD;
                private int _DD_Val1_Min;
                private int _DD_Val1_Max;
                private int _DD_Val2_Min;
                private int _DD_Val2_Max;
                private int _DD_Val3_Min;
                private int _DD_Val3_Max;
                private int _DD_Val4_Min;
                private int _DD_Val4_Max;
                private int _DD_Val5_Min;
                private int _DD_Val5_Max;

                public bool UseDD { get { return this._UseDD; } set { this._UseDD = value; } }
                public int DD_Val1_Min { get { return this._DD_Val1_Min; } set { this._DD_Val1_Min = value; } }
                public int DD_Val1_Max { get { return this._DD_Val1_Max; } set { this._DD_Val1_Max = value; } }
                public int DD_Val2_Min { get { return this._DD_Val2_Min; } set { this._DD_Val2_Min = value; } }
                public int DD_Val2_Max { get { return this._DD_Val2_Max; } set { this._DD_Val2_Max = value; } }
                public int DD_Val3_Min { get { return this._DD_Val3_Min; } set { this._DD_Val3_Min = value; } }
                public int DD_Val3_Max { get { return this._DD_Val3_Max; } set { this._DD_Val3_Max = value; } }
                public int DD_Val4_Min { get { return this._DD_Val4_Min; } set { this._DD_Val4_Min = value; } }
                public int DD_Val4_Max { get { return this._DD_Val4_Max; } set { this._DD_Val4_Max = value; } }
                public int DD_Val5_Min { get { return this._DD_Val5_Min; } set { this._DD_Val5_Min = value; } }
                public int DD_Val5_Max { get { return this._DD_Val5_Max; } set { this._DD_Val5_Max = value; } }
            }

            private CXoneDirectionDetection _DD_Settings;

            private List<CXoneTextFragment> _AdditionalText;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private string _PortName;
            private string _PortConfig;
            /// <summary>
            /// _UsePartialErase starts false. It is copied and compared like the other members.
            /// </summary>
            private bool _UsePartialErase;

            public EasyPrinterTextFragment ValidityText { get { return this._ValidityText; } set { this._ValidityText = value; } }
            public EasyPrinterTextFragment InvalidText { get { return this._InvalidText; } set { this._InvalidText = value; } }
            public CXoneDirectionDetection DD_Settings { get { return this._DD_Settings; } set { this._DD_Settings = value; } }
            public List<CXoneTextFragment> AdditionalText { get { return this._AdditionalText; } set { this._AdditionalText = value; } }
            public uint EraseXStart { get { return this._EraseXStart; } set { this._EraseXStart = value; } }
            public uint EraseXEnd { get { return this._EraseXEnd; } set { this._EraseXEnd = value; } }
            public uint EraseYStart { get { return this._EraseYStart; } set { this._EraseYStart = value; } }
            public uint EraseYEnd { get { return this._EraseYEnd; } set { this._EraseYEnd = value; } }
            public string PortName { get { return this._PortName; } set { this._PortName = value; } }
            public string PortConfig { get { return this._PortConfig; } set { this._PortConfig = value; } }
            public bool UsePartialErase { get { return this._UsePartialErase; } set { this._UsePartialErase = value; } }

            // Konstruktor und Destruktor
            public PrinterCXone()
            {
                // The constructor creates both fragments, the DD block and an empty additional
                // text list. There is no image list to create.
                this._ValidityText = new EasyPrinterTextFragment();
                this._InvalidText = new EasyPrinterTextFragment();
                this._DD_Settings = new CXoneDirectionDetection();
                this._AdditionalText = new List<CXoneTextFragment>();
            }

            /// <summary>
            /// ClearAdditionalText reads _AdditionalText.Count, so it runs before the list
            /// reference is nulled.
            /// </summary>
            ~PrinterCXone()
            {
                this._ValidityText = null;
                this._InvalidText = null;
                this._DD_Settings = null;
                this.ClearAdditionalText();
                this._AdditionalText = null;
            }

            /// <summary>
            /// This nulls each CXone text slot and keeps the list's Count.
            /// </summary>
            private void ClearAdditionalText()
            {
                for (int i = 0; i < this._AdditionalText.Count; i++)
                {
                    this._AdditionalText[i] = null;
                }
            }           
        }

        /// <summary>
        /// Struktur für Mars-Drucker Einstellungen
        /// </summary>
        public class PrinterMars
        {
            /// <summary>
            /// PrinterMars holds two text fragments, an additional text list, the print energy and
            /// the erase window. HandleUnknownElements writes into its two fragments.
            /// </summary>
            private MarsTextFragment _ValidityText;
            private MarsTextFragment _InvalidText;
            private List<MarsTextFragment> _AdditionalText;
            /// <summary>
            /// PrintEnergy is a signed int that starts at 0 from its Std_ constant. The erase
            /// bounds below are unsigned.
            /// </summary>
            private int _PrintEnergy;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;

            public MarsTextFragment ValidityText { get { return this._ValidityText; } set { this._ValidityText = value; } }
            public MarsTextFragment InvalidText { get { return this._InvalidText; } set { this._InvalidText = value; } }
            public List<MarsTextFragment> AdditionalText { get { return this._AdditionalText; } set { this._AdditionalText = value; } }
            public int PrintEnergy { get { return this._PrintEnergy; } set { this._PrintEnergy = value; } }
            public uint EraseXStart { get { return this._EraseXStart; } set { this._EraseXStart = value; } }
            public uint EraseXEnd { get { return this._EraseXEnd; } set { this._EraseXEnd = value; } }
            public uint EraseYStart { get { return this._EraseYStart; } set { this._EraseYStart = value; } }
            public uint EraseYEnd { get { return this._EraseYEnd; } set { this._EraseYEnd = value; } }

            /// <summary>
            /// The constructor creates both fragments and an empty list, so HandleUnknownElements
            /// and CopyData can write into them.
            /// </summary>
            public PrinterMars()
            {
                this._ValidityText = new MarsTextFragment();
                this._InvalidText = new MarsTextFragment();
                this._AdditionalText = new List<MarsTextFragment>();
            }

            /// <summary>
            /// The list is cleared slot by slot before its reference is nulled, because
            /// ClearAdditionalText reads Count.
            /// </summary>
            ~PrinterMars()
            {
                this._ValidityText = null;
                this._InvalidText = null;
                this.ClearAdditionalText();
                this._AdditionalText = null;
            }

            /// <summary>
            /// This nulls each Mars text slot and keeps Count.
            /// </summary>
            private void ClearAdditionalText()
            {
                for (int i = 0; i < this._AdditionalText.Count; i++)
                {
                    this._AdditionalText[i] = null;
                }
            }
        }

        /// <summary>
        /// Struktur für die ODBC Einstellungen
        /// </summary>
        public class ODBC
        {
            /// <summary>
            /// ODBC holds a use flag and five strings. CheckValidConfiguration restores the five
            /// strings from their Std_ values when they are null.
            /// </summary>
            private bool _UseOdbc;
            private string _ODBC_ConnectionName;
            /// <summary>
            /// ODBC_Command is stored verbatim, including its placeholder token; this class never
            /// fills the placeholder in.
            /// </summary>
            private string _ODBC_Command;
            private string _CardStateColumnName;
            private string _MensaColumnName;
            private string _SetDbData;

            public bool UseOdbc { get { return this._UseOdbc; } set { this._UseOdbc = value; } }
            public string ODBC_ConnectionName { get { return this._ODBC_ConnectionName; } set { this._ODBC_ConnectionName = value; } }
            public string ODBC_Command { get { return this._ODBC_Command; } set { this._ODBC_Command = value; } }
            public string CardStateColumnName { get { return this._CardStateColumnName; } set { this._CardStateColumnName = value; } }
            public string MensaColumnName { get { return this._MensaColumnName; } set { this._MensaColumnName = value; } }
            public string SetDbData { get { return this._SetDbData; } set { this._SetDbData = value; } }
        }

        /// <summary>
        /// Struktur für die Anzeige Einstellungen
        /// </summary>
        public class DisplaySettings
        {
            /// <summary>
            /// DisplaySettings holds nine texts that start empty and are repaired to string.Empty,
            /// plus one bool.
            /// </summary>
            private string _TextCardPrinted;
            private string _TextDatabaseQuery;
            private string _TextInvalidCard;
            private string _TextPrintCard;
            private string _TextReadCard;
            private string _TextWaitForCard;
            private string _TextTakeCard;
            private string _TextNonPrintedCard;
            private string _TextChipDefekt;
            /// <summary>
            /// ShowNonCompatibleCardMessageOnEnd is set to true by the outer constructor. Its plain
            /// field default before that is false.
            /// </summary>
            private bool _ShowNonCompatibleCardMessageOnEnd;

            public string TextDatabaseQuery { get { return this._TextDatabaseQuery; } set { this._TextDatabaseQuery = value; } }
            public string TextInvalidCard { get { return this._TextInvalidCard; } set { this._TextInvalidCard = value; } }
            public string TextPrintCard { get { return this._TextPrintCard; } set { this._TextPrintCard = value; } }
            public string TextReadCard { get { return this._TextReadCard; } set { this._TextReadCard = value; } }
            public string TextTakeCard { get { return this._TextTakeCard; } set { this._TextTakeCard = value; } }
            public string TextWaitForCard { get { return this._TextWaitForCard; } set { this._TextWaitForCard = value; } }
            public string TextCardPrinted { get { return this._TextCardPrinted; } set { this._TextCardPrinted = value; } }
            public string TextNonPrintedCard { get { return this._TextNonPrintedCard; } set { this._TextNonPrintedCard = value; } }
            public string TextChipDefekt { get { return this._TextChipDefekt; } set { this._TextChipDefekt = value; } }
            public bool ShowNonCompatibleCardMessageOnEnd { get { return this._ShowNonCompatibleCardMessageOnEnd; } set { this._ShowNonCompatibleCardMessageOnEnd = value; } }
        }
        #endregion
    }
}
