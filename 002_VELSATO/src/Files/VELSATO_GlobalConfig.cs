/*
 * Holds every setting of the application in one object tree. VELSATO_GlobalConfig owns one
 * instance of each nested section class: network, web service, three reader sections, customer
 * texts, the display window, four printer sections, ODBC and display texts. Its constructor fills
 * them from the Std_ constants. It extends XMLConfig and overrides its hooks:
 * CheckValidConfiguration restores null strings and an out-of-range sector, HandleUnknownElements
 * spreads single PrinterMars elements over both Mars text fragments, WriteToFile stamps the class
 * version, and CopyData and ConfigDifferent copy or compare two instances field by field. A field
 * added to any section must be handled in the constructor, CopyData, ConfigDifferent and, for
 * strings, CheckValidConfiguration, or those paths skip it.
 */
using System;
using System.Collections.Generic;

namespace VELSATO.Files {
    /// <summary>
    /// This is the global configuration class that inherits from
    /// the XMLConfig class.
    /// </summary>
    public class VELSATO_GlobalConfig : XMLConfig {

        #region Improve readability, no modification please
        /// <summary>
        /// Should VELSATO send status messages via Udp
        /// </summary>
        private const bool Std_SendUdpStatus = false;

        /// <summary>
        /// Address of the server that gets the status message
        /// </summary>
        private const string Std_UdpServerAddress = "127.0.0.1";

        /// <summary>
        /// Port of the udp server
        /// </summary>
        private const int Std_UdpServerPort = 58020;

        /// <summary>
        /// User for web service queries
        /// </summary>
        private const string Std_WebUser = "";

        /// <summary>
        /// Password for web service queries
        /// </summary>
        private const string Std_WebPwd = "";

        /// <summary>
        /// Url of the web service
        /// </summary>
        private const string Std_WebUrl = "https://";

        /// <summary>
        /// Support of UniCARD Mensa systems
        /// </summary>
        private const bool Std_WebUseMensa = false;

        /// <summary>
        /// Name of the Mifare reader, default if not set
        /// </summary>
        private const string Std_ReaderName = "ACS ACR122 0";

        /// <summary>
        /// Key 1 for the Mifare classic authentication
        /// </summary>
        private const string Std_MifareKeyA1 = "FFFFFFFFFFFF";

        /// <summary>
        /// Key 4 for the Mifare classic authentication
        /// </summary>
        private const string Std_MifareKeyA4 = "FFFFFFFFFFFF";

        /// <summary>
        /// Key 1 for the Mifare classic authentication
        /// </summary>
        private const string Std_MifareKeyB1 = "FFFFFFFFFFFF";

        /// <summary>
        /// Write expire date to chip (Sector for data specified above)
        /// </summary>
        private const bool Std_WriteErxpireDateToChip = false;

        /// <summary>
        /// Sector where the data are stored on the Mifare chip card.
        /// This option is valid for Mifare Classic cards only. A Mifare 4 Kbyte 
        /// card has 256 Blocks. 4 Block Sectors (Blocks 0 up to 127) and 
        /// 16 block sectors (Blocks 128 up to 255). VELSATO stores the data therfore 
        /// in the first sector (0 up to 3), in the 2nd sector (Block 4, Byte 0) or
        /// the 16th sector (Block 128). The last block in each sector cannot be used, as 
        /// this block stores the sector attributes for authentication and access conditions. 
        /// Note : Sector 0 normally is used by Mifare manufacturers. It cannot be used by other companies.
        /// </summary>
        private const int Std_ValidDataInSector = 1;

        /// <summary>
        /// Name of the contact chip reader, default if not set
        /// </summary>
        private const string Std_ContactChipReaderName = "ACS CCID USB Reader 0";

        /// <summary>
        /// Specifies the UniCard cardtype, usualy 23 for a mobile card
        /// </summary>
        private const string Std_UniCode = "";

        /// <summary>
        /// Card type, either STA or MOB
        /// </summary>
        private const string Std_CardType = "STA";

        /// <summary>
        /// Invalid validity date
        /// </summary>
        private const string Std_TextInvalid = "ungültig";

        /// <summary>
        /// Use only short date format, shorter validity strings
        /// </summary>
        private const bool Std_UseShortDate = false;

        /// <summary>
        /// This is the default for Customer.BrinetorMode.
        /// </summary>
        private const bool Std_BrinetorMode = false;

        /// <summary>
        /// Should the application show the main window?
        /// If set to false, nothing will be displayed at all! The application will
        /// be a completely headless service!
        /// </summary>
        private const bool Std_ShowWindow = true;

        /// <summary>
        /// Should the application show the main window border and title bar?
        /// If set to false, either the whole window (if ShowWindow = false) or
        /// the client part (with the configured background image) will be shown.
        /// Only with ShowWindow = true and ShowWindowBorder = true, the window
        /// is shown as normal window with border and title bar.
        /// </summary>
        private const bool Std_ShowWindowBorder = false;

        /// <summary>
        /// Identification of a device on which VELSATO is running,
        /// can be used for testing
        /// </summary>
        private const string Std_TestId = "";

        /// <summary>
        /// Test date, can be anything (for testing only)
        /// </summary>
        private const string Std_TestDatum = "";

        /// <summary>
        /// A .txt logfile that stores all cards printed or digged in,
        /// can be used to implement a queue of cards printed/digged by a user.
        /// Must be reset by the user. Attention: The file can grow until the disk
        /// is full !
        /// </summary>
        private const string Std_LogfileName = "c:\\VELSATO\\ValidationLog.txt";

        /// <summary>
        /// Background image shown behind the text (if ShowWindow=true)
        /// </summary>
        private const string Std_BackgroundImage = "c:\\VELSATO\\Validation\\screen.jpg";

        /// <summary>
        /// The default font color,
        /// mixture of RGB colors as hexadecimal string, default is black
        /// </summary>
        private const string Std_FontColor = "000000";

        /// <summary>
        /// Printer type name, default is MARS
        /// </summary>
        private const string Std_PrinterType = "MARS";

        /// <summary>
        /// Chip Reader type name, default is Mifare
        /// </summary>
        private const string Std_ChipReaderType = "MIFARE_MARS";

        /// <summary>
        /// Language info, default is german
        /// </summary>
        private const string Std_Language = "de-DE";

        /// <summary>
        /// Printing Energy for the printer, +10/- 10 %
        /// </summary>
        private const int Std_PrintEnergy = 0;

        /// <summary>
        /// Start X Position of the eraser area
        /// </summary>
        private const int Std_EraseXStart = 30;

        /// <summary>
        /// End X Position of the eraser area
        /// </summary>
        private const int Std_EraseXEnd = 34;

        /// <summary>
        /// Start Y Position of the eraser area
        /// </summary>
        private const int Std_EraseYStart = 0;

        /// <summary>
        /// End Y Position of the eraser area
        /// </summary>
        private const int Std_EraseYEnd = 160;

        /// <summary>
        /// Landscape print
        /// </summary>
        private const bool Std_Landscape = true;

        /// <summary>
        /// Rotate the text 180 degrees from its (rotated) in/out-Position
        /// </summary>
        private const bool Std_Rotate180Degrees = true;

        /// <summary>
        /// Zoom the text on the X-Axis 1 time
        /// </summary>
        private const int Std_TextXZoom = 1;

        /// <summary>
        /// Zoom the text on the Y-Axis 1 times
        /// </summary>
        private const int Std_TextYZoom = 1;

        /// <summary>
        /// Don't set a pitch for the fonts
        /// </summary>
        private const int Std_TextPitch = 1;

        /// <summary>
        /// X-Pos from bottom
        /// </summary>
        private const int Std_XPos = 4;

        /// <summary>
        /// Y-Pos from left
        /// </summary>
        private const int Std_YPos = 452;

        /// <summary>
        /// Port type for INDIGO Smart printer (COM Port)
        /// </summary>
        private const int Std_Smart_PortNr = 1;

        /// <summary>
        /// Default for PrinterSmart.Baudrate, read only by the constructor. CheckValidConfiguration
        /// only reacts to null strings, the sector range and a null ValidationDataLink, so a
        /// numeric setting like this one is never restored: a zero read into Baudrate stays zero
        /// and is copied and compared as zero.
        /// </summary>
        private const int Std_Smart_Baudrate = 57600;

        /// <summary>
        /// Start X Position of the eraser area
        /// </summary>
        private const int Std_SmartEraseXStart = 0;

        /// <summary>
        /// End X Position of the eraser area
        /// </summary>
        private const int Std_SmartEraseXEnd = 10;

        /// <summary>
        /// Start Y Position of the eraser area
        /// </summary>
        private const int Std_SmartEraseYStart = 0;

        /// <summary>
        /// End Y Position of the eraser area
        /// </summary>
        private const int Std_SmartEraseYEnd = 999;

        /// <summary>
        /// Font size of the printer
        /// </summary>
        private const VELSATO.Printer.PrinterFonts Std_FontSize = VELSATO.Printer.PrinterFonts.Medium;

        /// <summary>
        /// Landscape print
        /// </summary>
        private const bool Std_SmartLandscape = true;

        /// <summary>
        /// Rotate the text 180 degrees from its (rotated) in/out-Position
        /// </summary>
        private const bool Std_SmartRotate180Degrees = false;

        /// <summary>
        /// X-Pos from bottom
        /// </summary>
        private const int Std_SmartXPos = 30;

        /// <summary>
        /// Y-Pos from left
        /// </summary>
        private const int Std_SmartYPos = 650;

        /// <summary>
        /// Should VELSATO use the direction detection?
        /// </summary>
        private const bool Std_UseDD = false;

        /// <summary>
        /// DD Type (0 = DD with footpoints, 1 = DD with pulses)
        /// </summary>
        private const int Std_DD_Type = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val1_Min = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val2_Min = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val3_Min = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val4_Min = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val5_Min = 0;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val1_Max = 99;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val2_Max = 99;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val3_Max = 99;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val4_Max = 99;

        /// <summary>
        /// Raise 1=100mS, Lower & Scan 10 = 1 card
        /// </summary>
        private const int Std_DD_Val5_Max = 99;

        /// <summary>
        /// Position of the readers RF field, relative to 
        /// the opening of the card hopper
        /// </summary>
        private const int Std_ChipReaderPos = 80;

        /// <summary>
        /// Validity type name (database field or fix text)
        /// </summary>
        private const string Std_GueltigkeitName = "Gueltigkeit";

        /// <summary>
        /// If ValidityText type is a DB text entry, this field stores the
        /// field name used by the database. A real fix text
        /// must be stored in FixText
        /// </summary>
        private const string Std_GueltigkeitFixText = "";

        /// <summary>
        /// Name of the query that will fail
        /// </summary>
        private const string Std_InvalidName = "Gueltigkeit";

        /// <summary>
        /// Returned error text ("ungültig")
        /// </summary>
        private const string Std_InvalidFixText = "";

        /// <summary>
        /// Port name of the Easy Printer
        /// </summary>
        private const string Std_Easy_PortName = "COM1";

        /// <summary>
        /// Parameters for the Easy Printer, default setting for all documentation
        /// </summary>
        private const string Std_Easy_PortConfig = "57600";

        /// <summary>
        /// A default domination for all Easy Printer models is quite difficult, 
        /// as the user can define the paper size intself.
        /// VELSATO is set to a default of 86mm Width.
        /// </summary>
        private const int Std_EasyEraseXStart = 0;

        /// <summary>
        /// End X Position of the eraser area
        /// </summary>
        private const int Std_EasyEraseXEnd = 86;

        /// <summary>
        /// Start Y Position of the eraser area
        /// </summary>
        private const int Std_EasyEraseYStart = 0;

        /// <summary>
        /// End Y Position of the eraser area
        /// </summary>
        private const int Std_EasyEraseYEnd = 1150;

        /// <summary>
        /// Landscape print
        /// </summary>
        private const bool Std_EasyLandscape = true;

        /// <summary>
        /// Rotate the text 180 degrees from its (rotated) in/out-Position
        /// </summary>
        private const bool Std_EasyRotate180Degrees = false;

        /// <summary>
        /// X-Pos from bottom
        /// </summary>
        private const int Std_EasyXPos = 30;

        /// <summary>
        /// Y-Pos from left
        /// </summary>
        private const int Std_EasyYPos = 650;

        /// <summary>
        /// Should VELSATO use a display at the peripheral port?
        /// </summary>
        private const bool Std_EasyUserDisplay = false;

        /// <summary>
        /// Port name of the CXone printer
        /// </summary>
        private const string Std_CXone_PortName = "COM1";

        /// <summary>
        /// Parameters for the CXone printer
        /// </summary>
        private const string Std_CXone_PortConfig = "9600";

        /// <summary>
        /// Start X Position of the eraser area,
        /// VELSATO is set to a default of 86mm Width.
        /// </summary>
        private const int Std_CXoneEraseXStart = 0;

        /// <summary>
        /// End X Position of the eraser area
        /// </summary>
        private const int Std_CXoneEraseXEnd = 86;

        /// <summary>
        /// Start Y Position of the eraser area
        /// </summary>
        private const int Std_CXoneEraseYStart = 0;

        /// <summary>
        /// End Y Position of the eraser area
        /// </summary>
        private const int Std_CXoneEraseYEnd = 1150;

        /// <summary>
        /// Landscape print
        /// </summary>
        private const bool Std_CXoneLandscape = true;

        /// <summary>
        /// Rotate the text 180 degrees from its (rotated) in/out-Position
        /// </summary>
        private const bool Std_CXoneRotate180Degrees = false;

        /// <summary>
        /// X-Pos from bottom
        /// </summary>
        private const int Std_CXoneXPos = 30;

        /// <summary>
        /// Y-Pos from left
        /// </summary>
        private const int Std_CXoneYPos = 650;

        /// <summary>
        /// Should VELSATO use partial erase of the CXone_2 printer?
        /// </summary>
        private const bool Std_UsePartialErase = false;

        /// <summary>
        /// Port type for LEGIC (COM Port)
        /// </summary>
        private const int Std_Legic_PortNr = 2;

        /// <summary>
        /// Default for LegicConfig.Baudrate. It has the same value as the CXone port setting, but
        /// that one is a separate string constant, so changing either default leaves the other as
        /// it is.
        /// </summary>
        private const int Std_Legic_Baudrate = 9600;

        /// <summary>
        /// Default for LegicConfig.SC, used by the constructor only. CheckValidConfiguration has no
        /// check for SC or SSC, so a null stored in either stays null; CopyData then copies the
        /// null, and ConfigDifferent compares it with != like any other string.
        /// </summary>
        private const string Std_Legic_SC = "";

        /// <summary>
        /// Default for LegicConfig.SSC; it follows the same rule as SC above: the constructor sets
        /// it and no later step restores it.
        /// </summary>
        private const string Std_Legic_SSC = "";

        /// <summary>
        /// Default for OdbcConfig.UseOdbc. Being a bool it cannot be null, so
        /// CheckValidConfiguration never touches it and a value read into it is kept as is.
        /// </summary>
        private const bool Std_UseOdbc = false;

        /// <summary>
        /// Default for OdbcConfig.ODBC_Command. CheckValidConfiguration puts this whole text back
        /// when the command is null. ConfigDifferent compares the command as a plain string, so any
        /// change in spacing or letter case counts as a difference.
        /// </summary>
        private const string Std_OdbcCommand = "SELECT d_bis, 'TRUE' as Verlaengert_am from valid WHERE card_id = %1%";

        /// <summary>
        /// Default for OdbcConfig.ODBC_ConnectionName. In ODBC connection-string syntax the DSN=
        /// key selects a configured data source by its name. CheckValidConfiguration restores this
        /// value when the connection name is null.
        /// </summary>
        private const string Std_OdbcConnectionName = "DSN=karten";

        /// <summary>
        /// Default for OdbcConfig.CardStateColumnName. The constructor sets it, and
        /// CheckValidConfiguration uses it as the replacement when the loaded value is null.
        /// </summary>
        private const string Std_CardStateColumnName = "";

        /// <summary>
        /// Default for OdbcConfig.MensaColumnName, with the same role as the card-state column
        /// default above: constructor value and fallback for null.
        /// </summary>
        private const string Std_MensaColumnName = "";

        /// <summary>
        /// Default for OdbcConfig.SetDbData: set by the constructor and used as the fallback for
        /// null in CheckValidConfiguration.
        /// </summary>
        private const string Std_SetDbData = "";

        #endregion

        /// <summary>
        /// Each section object is created once in the constructor, and no method in this class
        /// replaces it. CheckValidConfiguration, CopyData and ConfigDifferent all reach into these
        /// fields without a null check, so each must hold an object whenever those methods run.
        /// </summary>
        private Network _NetworkConfig;
        private WebService _WebServiceConfig;
        private Mifare _MifareConfig;
        private ContactChip _ContactChipConfig;
        private Legic _LegicConfig;
        private Customer _CustomerConfig;
        private ValidationApp _ValidationAppConfig;
        private PrinterMars _MarsConfig;
        private PrinterSmart _SmartConfig;
        private PrinterEasyPrinter _EasyConfig;
        private PrinterCXone _CXoneConfig;
        private ODBC _OdbcConfig;
        private DisplaySettings _DisplaySettingsConfig;

        /// <summary>
        /// The public setters let callers swap a whole section object. Code that kept a reference
        /// to the old object keeps seeing the old values. CopyData on this config always writes
        /// into whatever object the field holds at that moment.
        /// </summary>
        public Network NetworkConfig {
            get { return _NetworkConfig; }
            set { _NetworkConfig = value; }
        }

        public WebService WebServiceConfig {
            get { return _WebServiceConfig; }
            set { _WebServiceConfig = value; }
        }

        public Mifare MifareConfig {
            get { return _MifareConfig; }
            set { _MifareConfig = value; }
        }

        public ContactChip ContactChipConfig {
            get { return _ContactChipConfig; }
            set { _ContactChipConfig = value; }
        }

        /// <summary>
        /// LegicConfig is created, copied and compared like the other sections, but
        /// CheckValidConfiguration does not look at any of its members.
        /// </summary>
        public Legic LegicConfig {
            get { return _LegicConfig; }
            set { _LegicConfig = value; }
        }

        public ValidationApp ValidationAppConfig {
            get { return _ValidationAppConfig; }
            set { _ValidationAppConfig = value; }
        }

        public Customer CustomerConfig {
            get { return _CustomerConfig; }
            set { _CustomerConfig = value; }
        }

        public PrinterMars MarsConfig {
            get { return _MarsConfig; }
            set { _MarsConfig = value; }
        }

        public PrinterSmart SmartConfig {
            get { return _SmartConfig; }
            set { _SmartConfig = value; }
        }

        public PrinterEasyPrinter EasyConfig {
            get { return _EasyConfig; }
            set { _EasyConfig = value; }
        }

        public PrinterCXone CXoneConfig {
            get { return _CXoneConfig; }
            set { _CXoneConfig = value; }
        }
        /// <summary>
        /// OdbcConfig groups the ODBC switch, command, connection name and column names; its string
        /// members are the ones CheckValidConfiguration restores from the Std_ constants when null.
        /// </summary>
        public ODBC OdbcConfig {
            get { return _OdbcConfig; }
            set { _OdbcConfig = value; }
        }

        public DisplaySettings DisplaySettingsConfig {
            get { return _DisplaySettingsConfig; }
            set { _DisplaySettingsConfig = value; }
        }

        /// <summary>
        /// Builds every section with its defaults. _ClassVersion is not declared in this class, so
        /// it comes from XMLConfig. It is set to 12 here, and WriteToFile copies it into
        /// _ConfigVersion just before writing, so the number written out is the one assigned in
        /// this line.
        /// </summary>
        public VELSATO_GlobalConfig() {
            _ClassVersion = 12;

            // Network section: UDP status sending starts switched off, and the server address and
            // port come from the Std_ constants.
            _NetworkConfig = new Network();
            _NetworkConfig.SendUdpStatus = Std_SendUdpStatus;
            _NetworkConfig.UdpServerAddress = Std_UdpServerAddress;
            _NetworkConfig.UdpServerPort = Std_UdpServerPort;

            // Web service section: user, password and URL come from Std_ constants, but
            // WebServiceType has no constant. Its default is the enum member assigned below, and
            // nothing in CheckValidConfiguration resets it.
            _WebServiceConfig = new WebService();
            _WebServiceConfig.WebUser = Std_WebUser;
            _WebServiceConfig.WebPwd = Std_WebPwd;
            _WebServiceConfig.WebUrl = Std_WebUrl;
            _WebServiceConfig.UseMensa = Std_WebUseMensa;
            _WebServiceConfig.WebServiceType = VELSATO.WebService.WebServiceTypes.UniCardServiceV2;

            // Mifare section. The three key strings, the reader name and the sector number are
            // also the fallbacks in CheckValidConfiguration. WriteExpireDateToChip is a bool and
            // is only set here.
            _MifareConfig = new Mifare();
            _MifareConfig.ReaderName = Std_ReaderName;
            _MifareConfig.MifareKeyA1 = Std_MifareKeyA1;
            _MifareConfig.MifareKeyA4 = Std_MifareKeyA4;
            _MifareConfig.MifareKeyB1 = Std_MifareKeyB1;
            _MifareConfig.WriteExpireDateToChip = Std_WriteErxpireDateToChip;
            // ValidDataInSector is a uint property and Std_ValidDataInSector is an int constant.
            // The compiler accepts the implicit conversion because the constant value 1 is
            // non-negative. The same constant is the fallback CheckValidConfiguration uses when
            // the sector falls outside 1..15.
            _MifareConfig.ValidDataInSector = Std_ValidDataInSector;

            _ContactChipConfig = new ContactChip();
            _ContactChipConfig.ReaderName = Std_ContactChipReaderName;

            // Legic section: port number, baud rate and the SC and SSC strings come from their
            // Std_ constants. These values are set only here and are not restored later.
            _LegicConfig = new Legic();
            _LegicConfig.PortNr = Std_Legic_PortNr;
            _LegicConfig.Baudrate = Std_Legic_Baudrate;
            _LegicConfig.SC = Std_Legic_SC;
            _LegicConfig.SSC = Std_Legic_SSC;

            // Customer section. UniCode, CardType and TextInvalid are restored from the same
            // constants when null. UseShortDate and BrinetorMode are bools and keep whatever is
            // loaded.
            _CustomerConfig = new Customer();
            _CustomerConfig.UniCode = Std_UniCode;
            _CustomerConfig.CardType = Std_CardType;
            _CustomerConfig.TextInvalid = Std_TextInvalid;
            _CustomerConfig.UseShortDate = Std_UseShortDate;
            _CustomerConfig.BrinetorMode = Std_BrinetorMode;
            // UnlimitedCard already exists because the Customer constructor creates it, so these
            // two assignments need no null test. The two literals are not Std_ constants and
            // appear again in CheckValidConfiguration, so a changed default has to be edited in
            // both places.
            _CustomerConfig.UnlimitedCard.ConvertedCardText = "Unbefristet";
            _CustomerConfig.UnlimitedCard.DatabaseValidityText = "31.12.2200";

            // ValidationApp section. Every string here except the two ValidationDataLink members
            // has a matching null fallback in CheckValidConfiguration. ShowWindow and
            // ShowWindowBorder are bools and are set only here.
            _ValidationAppConfig = new ValidationApp();
            _ValidationAppConfig.ShowWindow = Std_ShowWindow;
            _ValidationAppConfig.ShowWindowBorder = Std_ShowWindowBorder;
            _ValidationAppConfig.TestId = Std_TestId;
            _ValidationAppConfig.TestDatum = Std_TestDatum;
            _ValidationAppConfig.LogfileName = Std_LogfileName;
            _ValidationAppConfig.BackgroundImage = Std_BackgroundImage;
            _ValidationAppConfig.PrinterType = Std_PrinterType;
            _ValidationAppConfig.ChipReaderType = Std_ChipReaderType;
            _ValidationAppConfig.FontColor = Std_FontColor;
            _ValidationAppConfig.Language = Std_Language;
            // ValidationDataLink was created by the ValidationApp constructor. Only this
            // constructor assigns DatabaseField and CardMemory. A link recreated by
            // CheckValidConfiguration gets only what ValidationDataLinkEntry's own constructor
            // sets.
            _ValidationAppConfig.ValidationDataLink.DatabaseField = VELSATO.WebService.CardByIDRequestType.rfIDField;
            _ValidationAppConfig.ValidationDataLink.CardMemory = VELSATO.RFID.ValidationDataField.NOT_SET;

            // PrinterMars section. The erase area defaults span X 30..34 and Y 0..160. The signed
            // constants go into the uint properties without a cast because each constant value is
            // non-negative.
            _MarsConfig = new PrinterMars();
            _MarsConfig.PrintEnergy = Std_PrintEnergy;
            _MarsConfig.EraseXStart = Std_EraseXStart;
            _MarsConfig.EraseXEnd = Std_EraseXEnd;
            _MarsConfig.EraseYStart = Std_EraseYStart;
            _MarsConfig.EraseYEnd = Std_EraseYEnd;

            // The Mars validity text takes its name and fixed text from the Std_Gueltigkeit
            // constants. Its layout comes from the general Std_Landscape, Std_Rotate180Degrees,
            // zoom, pitch and position constants.
            _MarsConfig.ValidityText.Name = Std_GueltigkeitName;
            _MarsConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            _MarsConfig.ValidityText.Landscape = Std_Landscape;
            _MarsConfig.ValidityText.Rotate180Degrees = Std_Rotate180Degrees;
            _MarsConfig.ValidityText.TextXZoom = Std_TextXZoom;
            _MarsConfig.ValidityText.TextYZoom = Std_TextYZoom;
            _MarsConfig.ValidityText.TextPitch = Std_TextPitch;
            _MarsConfig.ValidityText.XPos = Std_XPos;
            _MarsConfig.ValidityText.YPos = Std_YPos;

            // InvalidText gets exactly the same nine values as ValidityText above, so on a fresh
            // config the two Mars fragments match field by field. Only their PrintCondition is
            // left to MarsTextFragment's own constructor.
            _MarsConfig.InvalidText.Name = Std_GueltigkeitName;
            _MarsConfig.InvalidText.FixText = Std_GueltigkeitFixText;
            _MarsConfig.InvalidText.Landscape = Std_Landscape;
            _MarsConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            _MarsConfig.InvalidText.TextXZoom = Std_TextXZoom;
            _MarsConfig.InvalidText.TextYZoom = Std_TextYZoom;
            _MarsConfig.InvalidText.TextPitch = Std_TextPitch;
            _MarsConfig.InvalidText.XPos = Std_XPos;
            _MarsConfig.InvalidText.YPos = Std_YPos;

            // PrinterSmart section: serial port number 1 at 57600, and an erase area of X 0..10 by
            // Y 0..999 from the Smart-specific constants.
            _SmartConfig = new PrinterSmart();
            _SmartConfig.PortNr = Std_Smart_PortNr;
            _SmartConfig.Baudrate = Std_Smart_Baudrate;
            _SmartConfig.EraseXStart = Std_SmartEraseXStart;
            _SmartConfig.EraseXEnd = Std_SmartEraseXEnd;
            _SmartConfig.EraseYStart = Std_SmartEraseYStart;
            _SmartConfig.EraseYEnd = Std_SmartEraseYEnd;

            // The Smart validity text uses the Smart-specific layout: landscape, no 180-degree
            // rotation, XPos 30, YPos 650, and the shared Std_FontSize.
            _SmartConfig.ValidityText.Name = Std_GueltigkeitName;
            _SmartConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            _SmartConfig.ValidityText.FontSize = Std_FontSize;
            _SmartConfig.ValidityText.Landscape = Std_SmartLandscape;
            _SmartConfig.ValidityText.Rotate180Degrees = Std_SmartRotate180Degrees;
            _SmartConfig.ValidityText.XPos = Std_SmartXPos;
            _SmartConfig.ValidityText.YPos = Std_SmartYPos;

            // Each min/max pair of DD_Settings starts as 0..99. PrinterSmart's DirectionDetection
            // class has no DD_Type member, so only UseDD and the ten bounds are set here.
            // ChipReaderPos follows and is also a plain int.
            _SmartConfig.DD_Settings.UseDD = Std_UseDD;
            _SmartConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            _SmartConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            _SmartConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            _SmartConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            _SmartConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            _SmartConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            _SmartConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            _SmartConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            _SmartConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            _SmartConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;
            _SmartConfig.ChipReaderPos = Std_ChipReaderPos;

            // Unlike the Smart validity text, the invalid text takes the general Std_Landscape,
            // Std_Rotate180Degrees, Std_XPos and Std_YPos values. On a fresh config that gives
            // Rotate180Degrees true instead of false, XPos 4 instead of 30 and YPos 452 instead of
            // 650, while Landscape is true either way.
            _SmartConfig.InvalidText.Name = Std_GueltigkeitName;
            _SmartConfig.InvalidText.FixText = Std_GueltigkeitFixText;
            _SmartConfig.InvalidText.Landscape = Std_Landscape;
            _SmartConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            _SmartConfig.InvalidText.XPos = Std_XPos;
            _SmartConfig.InvalidText.YPos = Std_YPos;
            _SmartConfig.InvalidText.FontSize = Std_FontSize;

            // PrinterEasyPrinter section. The port is given by name and a configuration string
            // rather than a number, and the erase area defaults to X 0..86 by Y 0..1150.
            _EasyConfig = new PrinterEasyPrinter();
            _EasyConfig.PortName = Std_Easy_PortName;
            _EasyConfig.PortConfig = Std_Easy_PortConfig;
            _EasyConfig.EraseXStart = Std_EasyEraseXStart;
            _EasyConfig.EraseXEnd = Std_EasyEraseXEnd;
            _EasyConfig.EraseYStart = Std_EasyEraseYStart;
            _EasyConfig.EraseYEnd = Std_EasyEraseYEnd;

            // The Easy validity text uses the Easy-specific layout: landscape, no rotation, XPos
            // 30, YPos 650, plus the shared font size.
            _EasyConfig.ValidityText.Name = Std_GueltigkeitName;
            _EasyConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            _EasyConfig.ValidityText.FontSize = Std_FontSize;
            _EasyConfig.ValidityText.Landscape = Std_EasyLandscape;
            _EasyConfig.ValidityText.Rotate180Degrees = Std_EasyRotate180Degrees;
            _EasyConfig.ValidityText.XPos = Std_EasyXPos;
            _EasyConfig.ValidityText.YPos = Std_EasyYPos;

            // EasyDirectionDetection has an extra DD_Type member, set to Std_DD_Type here.
            // EasyConfig is the only section whose DD settings carry that member, so CopyData and
            // ConfigDifferent handle DD_Type only for EasyConfig.
            _EasyConfig.DD_Settings.UseDD = Std_UseDD;
            _EasyConfig.DD_Settings.DD_Type = Std_DD_Type;
            _EasyConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            _EasyConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            _EasyConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            _EasyConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            _EasyConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            _EasyConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            _EasyConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            _EasyConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            _EasyConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            _EasyConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;

            // As with the Smart printer, the invalid text takes the general layout constants. It
            // therefore starts at XPos 4 and YPos 452 with Rotate180Degrees true, while the
            // validity text starts at 30, 650 and false.
            _EasyConfig.InvalidText.Name = Std_GueltigkeitName;
            _EasyConfig.InvalidText.FixText = Std_GueltigkeitFixText;
            _EasyConfig.InvalidText.Landscape = Std_Landscape;
            _EasyConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            _EasyConfig.InvalidText.XPos = Std_XPos;
            _EasyConfig.InvalidText.YPos = Std_YPos;
            _EasyConfig.InvalidText.FontSize = Std_FontSize;

            // UserDisplay is the only one of the three Easy booleans with a Std_ constant.
            // CardFromHopper and ReaderInPeripherialPosition keep the false that the
            // PrinterEasyPrinter constructor sets.
            _EasyConfig.UserDisplay = Std_EasyUserDisplay;

            // PrinterCXone section: a named port with configuration string 9600, and an erase area
            // of X 0..86 by Y 0..1150, the same numbers as the Easy defaults but taken from
            // separate constants.
            _CXoneConfig = new PrinterCXone();
            _CXoneConfig.PortName = Std_CXone_PortName;
            _CXoneConfig.PortConfig = Std_CXone_PortConfig;
            _CXoneConfig.EraseXStart = Std_CXoneEraseXStart;
            _CXoneConfig.EraseXEnd = Std_CXoneEraseXEnd;
            _CXoneConfig.EraseYStart = Std_CXoneEraseYStart;
            _CXoneConfig.EraseYEnd = Std_CXoneEraseYEnd;

            // PrinterCXone's validity text is an EasyPrinterTextFragment and gets the CXone layout
            // constants: landscape, no rotation, XPos 30, YPos 650.
            _CXoneConfig.ValidityText.Name = Std_GueltigkeitName;
            _CXoneConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            _CXoneConfig.ValidityText.FontSize = Std_FontSize;
            _CXoneConfig.ValidityText.Landscape = Std_CXoneLandscape;
            _CXoneConfig.ValidityText.Rotate180Degrees = Std_CXoneRotate180Degrees;
            _CXoneConfig.ValidityText.XPos = Std_CXoneXPos;
            _CXoneConfig.ValidityText.YPos = Std_CXoneYPos;

            // The CXone DD settings mirror the Smart ones: UseDD and five 0..99 ranges, with no
            // DD_Type member.
            _CXoneConfig.DD_Settings.UseDD = Std_UseDD;
            _CXoneConfig.DD_Settings.DD_Val1_Min = Std_DD_Val1_Min;
            _CXoneConfig.DD_Settings.DD_Val2_Min = Std_DD_Val2_Min;
            _CXoneConfig.DD_Settings.DD_Val3_Min = Std_DD_Val3_Min;
            _CXoneConfig.DD_Settings.DD_Val4_Min = Std_DD_Val4_Min;
            _CXoneConfig.DD_Settings.DD_Val5_Min = Std_DD_Val5_Min;
            _CXoneConfig.DD_Settings.DD_Val1_Max = Std_DD_Val1_Max;
            _CXoneConfig.DD_Settings.DD_Val2_Max = Std_DD_Val2_Max;
            _CXoneConfig.DD_Settings.DD_Val3_Max = Std_DD_Val3_Max;
            _CXoneConfig.DD_Settings.DD_Val4_Max = Std_DD_Val4_Max;
            _CXoneConfig.DD_Settings.DD_Val5_Max = Std_DD_Val5_Max;

            // The CXone invalid text again takes the general layout constants. That means XPos 4,
            // YPos 452 and Rotate180Degrees true, unlike the validity text above.
            _CXoneConfig.InvalidText.Name = Std_GueltigkeitName;
            _CXoneConfig.InvalidText.FixText = Std_GueltigkeitFixText;
            _CXoneConfig.InvalidText.Landscape = Std_Landscape;
            _CXoneConfig.InvalidText.Rotate180Degrees = Std_Rotate180Degrees;
            _CXoneConfig.InvalidText.XPos = Std_XPos;
            _CXoneConfig.InvalidText.YPos = Std_YPos;
            _CXoneConfig.InvalidText.FontSize = Std_FontSize;

            // UsePartialErase starts false. It is copied and compared like the other CXone
            // settings but has no fallback in CheckValidConfiguration, since a bool cannot be
            // null.
            _CXoneConfig.UsePartialErase = Std_UsePartialErase;

            // ODBC section: switched off by default, with the command, connection name and the
            // three column or data strings taken from their constants.
            _OdbcConfig = new ODBC();
            _OdbcConfig.UseOdbc = Std_UseOdbc;
            _OdbcConfig.ODBC_Command = Std_OdbcCommand;
            _OdbcConfig.ODBC_ConnectionName = Std_OdbcConnectionName;
            _OdbcConfig.MensaColumnName = Std_MensaColumnName;
            _OdbcConfig.CardStateColumnName = Std_CardStateColumnName;
            _OdbcConfig.SetDbData = Std_SetDbData;

            // All six display texts start empty. CheckValidConfiguration also turns a null text
            // back into an empty string, so after that check code reading DisplaySettings gets
            // non-null strings.
            _DisplaySettingsConfig = new DisplaySettings();
            _DisplaySettingsConfig.TextWaitForCard = "";
            _DisplaySettingsConfig.TextCardPrinted = "";
            _DisplaySettingsConfig.TextDatabaseQuery = "";
            _DisplaySettingsConfig.TextInvalidCard = "";
            _DisplaySettingsConfig.TextPrintCard = "";
            _DisplaySettingsConfig.TextReadCard = "";
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread once the object is no longer reachable,
        /// at a time the runtime chooses. It only sets several section references to null. No other
        /// method in this class depends on it having run.
        /// </summary>
        ~VELSATO_GlobalConfig() {
            _WebServiceConfig = null;
            _MifareConfig = null;
            _ContactChipConfig = null;
            _CustomerConfig = null;
            _ValidationAppConfig = null;
            _MarsConfig = null;
            _SmartConfig = null;
            _EasyConfig = null;
            _CXoneConfig = null;
        }

        /// <summary>
        /// Repairs a loaded configuration in place. A string that is null is set back to its
        /// default, the sector number is pulled back into range, and a missing ValidationDataLink
        /// is recreated. Booleans, ports, positions, DD bounds and list contents are left as they
        /// are. Every check reads through a section field directly, so all sections used here must
        /// be non-null when it is called.
        /// </summary>
        protected override void CheckValidConfiguration() {
            // Among the Network members only the address can be null. SendUdpStatus and
            // UdpServerPort are value types, so a port of 0 read from a file is kept.
            if (_NetworkConfig.UdpServerAddress == null) {
                _NetworkConfig.UdpServerAddress = Std_UdpServerAddress;
            }
            if (_WebServiceConfig.WebUser == null) {
                _WebServiceConfig.WebUser = Std_WebUser;
            }
            if (_WebServiceConfig.WebPwd == null) {
                _WebServiceConfig.WebPwd = Std_WebPwd;
            }
            if (_WebServiceConfig.WebUrl == null) {
                _WebServiceConfig.WebUrl = Std_WebUrl;
            }
            if (_ContactChipConfig.ReaderName == null) {
                _ContactChipConfig.ReaderName = Std_ContactChipReaderName;
            }
            if (_MifareConfig.ReaderName == null) {
                _MifareConfig.ReaderName = Std_ReaderName;
            }
            // The three key strings are restored only when null. An empty or shorter string is not
            // null and is kept unchanged.
            if (_MifareConfig.MifareKeyA1 == null) {
                _MifareConfig.MifareKeyA1 = Std_MifareKeyA1;
            }
            if (_MifareConfig.MifareKeyA4 == null) {
                _MifareConfig.MifareKeyA4 = Std_MifareKeyA4;
            }
            if (_MifareConfig.MifareKeyB1 == null) {
                _MifareConfig.MifareKeyB1 = Std_MifareKeyB1;
            }
            // ValidDataInSector is a uint, so only these two bounds matter. A value of 0 fails the
            // first test and becomes 1, and 16 fails the second and also becomes 1. The values 1,
            // 7 and 15 are kept as they are.
            if (_MifareConfig.ValidDataInSector < 1 || _MifareConfig.ValidDataInSector > 15) {
                _MifareConfig.ValidDataInSector = Std_ValidDataInSector;
            }
            if (_CustomerConfig.UniCode == null) {
                _CustomerConfig.UniCode = Std_UniCode;
            }
            if (_CustomerConfig.CardType == null) {
                _CustomerConfig.CardType = Std_CardType;
            }
            if (_CustomerConfig.TextInvalid == null) {
                _CustomerConfig.TextInvalid = Std_TextInvalid;
            }
            if (_ValidationAppConfig.TestId == null) {
                _ValidationAppConfig.TestId = Std_TestId;
            }
            if (_ValidationAppConfig.TestDatum == null) {
                _ValidationAppConfig.TestDatum = Std_TestDatum;
            }
            if (_ValidationAppConfig.LogfileName == null) {
                _ValidationAppConfig.LogfileName = Std_LogfileName;
            }
            if (_ValidationAppConfig.BackgroundImage == null) {
                _ValidationAppConfig.BackgroundImage = Std_BackgroundImage;
            }
            if (_ValidationAppConfig.FontColor == null) {
                _ValidationAppConfig.FontColor = Std_FontColor;
            }
            if (_ValidationAppConfig.PrinterType == null) {
                _ValidationAppConfig.PrinterType = Std_PrinterType;
            }
            if (_ValidationAppConfig.ChipReaderType == null) {
                _ValidationAppConfig.ChipReaderType = Std_ChipReaderType;
            }
            if (_ValidationAppConfig.Language == null) {
                _ValidationAppConfig.Language = Std_Language;
            }
            // Only a null link is replaced. The new entry does not receive the DatabaseField and
            // CardMemory values that the class constructor assigns, so it holds whatever
            // ValidationDataLinkEntry's own constructor provides.
            if (_ValidationAppConfig.ValidationDataLink == null) {
                _ValidationAppConfig.ValidationDataLink = new ValidationDataLinkEntry();
            }
            // For every printer only ValidityText.Name and ValidityText.FixText are checked.
            // InvalidText fragments and AdditionalText entries are not, so a null string there
            // passes through unchanged to CopyData and ConfigDifferent.
            if (_SmartConfig.ValidityText.Name == null) {
                _SmartConfig.ValidityText.Name = Std_GueltigkeitName;
            }
            if (_SmartConfig.ValidityText.FixText == null) {
                _SmartConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            }
            // PortName is restored for EasyConfig and CXoneConfig, but PortConfig is not checked
            // for either printer, so a null PortConfig stays null.
            if (_EasyConfig.PortName == null) {
                _EasyConfig.PortName = Std_Easy_PortName;
            }
            if (_EasyConfig.ValidityText.Name == null) {
                _EasyConfig.ValidityText.Name = Std_GueltigkeitName;
            }
            if (_EasyConfig.ValidityText.FixText == null) {
                _EasyConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            }
            if (_CXoneConfig.PortName == null) {
                _CXoneConfig.PortName = Std_CXone_PortName;
            }
            if (_CXoneConfig.ValidityText.Name == null) {
                _CXoneConfig.ValidityText.Name = Std_GueltigkeitName;
            }
            if (_CXoneConfig.ValidityText.FixText == null) {
                _CXoneConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            }
            if (_MarsConfig.ValidityText.Name == null) {
                _MarsConfig.ValidityText.Name = Std_GueltigkeitName;
            }
            if (_MarsConfig.ValidityText.FixText == null) {
                _MarsConfig.ValidityText.FixText = Std_GueltigkeitFixText;
            }
            // All five ODBC strings fall back to their Std_ constants. The command and connection
            // name get real defaults, while the other three fall back to their Std_ constants,
            // which are empty strings.
            if (_OdbcConfig.ODBC_Command == null) {
                _OdbcConfig.ODBC_Command = Std_OdbcCommand;
            }
            if (_OdbcConfig.ODBC_ConnectionName == null) {
                _OdbcConfig.ODBC_ConnectionName = Std_OdbcConnectionName;
            }
            if (_OdbcConfig.CardStateColumnName == null) {
                _OdbcConfig.CardStateColumnName = Std_CardStateColumnName;
            }
            if (_OdbcConfig.MensaColumnName == null) {
                _OdbcConfig.MensaColumnName = Std_MensaColumnName;
            }
            if (_OdbcConfig.SetDbData == null) {
                _OdbcConfig.SetDbData = Std_SetDbData;
            }
            // Unlike the other sections, the display texts use an inline empty string as their
            // fallback rather than a Std_ constant. Because of this, the constructor and this
            // check must be kept in step by hand.
            if (_DisplaySettingsConfig.TextCardPrinted == null) {
                _DisplaySettingsConfig.TextCardPrinted = "";
            }
            if (_DisplaySettingsConfig.TextDatabaseQuery == null) {
                _DisplaySettingsConfig.TextDatabaseQuery = "";
            }
            if (_DisplaySettingsConfig.TextInvalidCard == null) {
                _DisplaySettingsConfig.TextInvalidCard = "";
            }
            if (_DisplaySettingsConfig.TextPrintCard == null) {
                _DisplaySettingsConfig.TextPrintCard = "";
            }
            if (_DisplaySettingsConfig.TextReadCard == null) {
                _DisplaySettingsConfig.TextReadCard = "";
            }
            if (_DisplaySettingsConfig.TextWaitForCard == null) {
                _DisplaySettingsConfig.TextWaitForCard = "";
            }
            // These are the same two literals the constructor uses; change them together.
            // UnlimitedCard itself is read without a check here, so it must not have been set to
            // null through the Customer setter.
            if (_CustomerConfig.UnlimitedCard.ConvertedCardText == null) {
                _CustomerConfig.UnlimitedCard.ConvertedCardText = "Unbefristet";
            }
            if (_CustomerConfig.UnlimitedCard.DatabaseValidityText == null) {
                _CustomerConfig.UnlimitedCard.DatabaseValidityText = "31.12.2200";
            }
        }

        /// <summary>
        /// This method copies every setting from c into the existing sub-objects; it does not
        /// replace them. c must be an VELSATO_GlobalConfig, or the cast throws InvalidCastException.
        /// Strings are copied by reference, which is harmless because strings are immutable.
        /// </summary>
        public override void CopyData(XMLConfig c) {
            // The cast runs before anything is written, so an argument of the wrong type leaves
            // this instance untouched. An exception later on, for example from a null section or
            // list in tc, leaves the instance partly updated, with the sections before that point
            // already copied.
            VELSATO_GlobalConfig tc = (VELSATO_GlobalConfig)c;

            // Sections are copied one property at a time into the objects this config already
            // owns. References that other code holds to these sections therefore stay valid and
            // show the new values once the copy is done.
            _NetworkConfig.SendUdpStatus = tc.NetworkConfig.SendUdpStatus;
            _NetworkConfig.UdpServerAddress = tc.NetworkConfig.UdpServerAddress;
            _NetworkConfig.UdpServerPort = tc.NetworkConfig.UdpServerPort;

            _WebServiceConfig.WebUser = tc.WebServiceConfig.WebUser;
            _WebServiceConfig.WebPwd = tc.WebServiceConfig.WebPwd;
            _WebServiceConfig.WebUrl = tc.WebServiceConfig.WebUrl;
            _WebServiceConfig.UseMensa = tc.WebServiceConfig.UseMensa;
            _WebServiceConfig.WebServiceType = tc.WebServiceConfig.WebServiceType;

            _MifareConfig.ReaderName = tc.MifareConfig.ReaderName;
            _MifareConfig.MifareKeyA1 = tc.MifareConfig.MifareKeyA1;
            _MifareConfig.MifareKeyA4 = tc.MifareConfig.MifareKeyA4;
            _MifareConfig.MifareKeyB1 = tc.MifareConfig.MifareKeyB1;
            _MifareConfig.WriteExpireDateToChip = tc.MifareConfig.WriteExpireDateToChip;
            _MifareConfig.ValidDataInSector = tc.MifareConfig.ValidDataInSector;

            _ContactChipConfig.ReaderName = tc.ContactChipConfig.ReaderName;

            _LegicConfig.PortNr = tc.LegicConfig.PortNr;
            _LegicConfig.Baudrate = tc.LegicConfig.Baudrate;
            _LegicConfig.SC = tc.LegicConfig.SC;
            _LegicConfig.SSC = tc.LegicConfig.SSC;

            _CustomerConfig.UniCode = tc.CustomerConfig.UniCode;
            _CustomerConfig.CardType = tc.CustomerConfig.CardType;
            _CustomerConfig.TextInvalid = tc.CustomerConfig.TextInvalid;
            _CustomerConfig.UseShortDate = tc.CustomerConfig.UseShortDate;
            _CustomerConfig.BrinetorMode = tc.CustomerConfig.BrinetorMode;
            _CustomerConfig.UnlimitedCard.ConvertedCardText = tc.CustomerConfig.UnlimitedCard.ConvertedCardText;
            _CustomerConfig.UnlimitedCard.DatabaseValidityText = tc.CustomerConfig.UnlimitedCard.DatabaseValidityText;

            _ValidationAppConfig.ShowWindow = tc.ValidationAppConfig.ShowWindow;
            _ValidationAppConfig.ShowWindowBorder = tc.ValidationAppConfig.ShowWindowBorder;
            _ValidationAppConfig.TestId = tc.ValidationAppConfig.TestId;
            _ValidationAppConfig.TestDatum = tc.ValidationAppConfig.TestDatum;
            _ValidationAppConfig.LogfileName = tc.ValidationAppConfig.LogfileName;
            _ValidationAppConfig.BackgroundImage = tc.ValidationAppConfig.BackgroundImage;
            _ValidationAppConfig.PrinterType = tc.ValidationAppConfig.PrinterType;
            _ValidationAppConfig.ChipReaderType = tc.ValidationAppConfig.ChipReaderType;
            _ValidationAppConfig.FontColor = tc.ValidationAppConfig.FontColor;
            _ValidationAppConfig.Language = tc.ValidationAppConfig.Language;
            // Only the two members of ValidationDataLink are copied, into this config's existing
            // entry. If either side's link is null, this line throws.
            _ValidationAppConfig.ValidationDataLink.DatabaseField = tc.ValidationAppConfig.ValidationDataLink.DatabaseField;
            _ValidationAppConfig.ValidationDataLink.CardMemory = tc.ValidationAppConfig.ValidationDataLink.CardMemory;

            _MarsConfig.PrintEnergy = tc.MarsConfig.PrintEnergy;
            _MarsConfig.EraseXStart = tc.MarsConfig.EraseXStart;
            _MarsConfig.EraseXEnd = tc.MarsConfig.EraseXEnd;
            _MarsConfig.EraseYStart = tc.MarsConfig.EraseYStart;
            _MarsConfig.EraseYEnd = tc.MarsConfig.EraseYEnd;

            _MarsConfig.ValidityText.Name = tc.MarsConfig.ValidityText.Name;
            _MarsConfig.ValidityText.FixText = tc.MarsConfig.ValidityText.FixText;
            _MarsConfig.ValidityText.Landscape = tc.MarsConfig.ValidityText.Landscape;
            _MarsConfig.ValidityText.Rotate180Degrees = tc.MarsConfig.ValidityText.Rotate180Degrees;
            _MarsConfig.ValidityText.TextXZoom = tc.MarsConfig.ValidityText.TextXZoom;
            _MarsConfig.ValidityText.TextYZoom = tc.MarsConfig.ValidityText.TextYZoom;
            _MarsConfig.ValidityText.TextPitch = tc.MarsConfig.ValidityText.TextPitch;
            _MarsConfig.ValidityText.XPos = tc.MarsConfig.ValidityText.XPos;
            _MarsConfig.ValidityText.YPos = tc.MarsConfig.ValidityText.YPos;
            // PrintCondition is copied and compared, although the class constructor gives it no
            // default. A fresh config keeps whatever MarsTextFragment's constructor sets.
            _MarsConfig.ValidityText.PrintCondition = tc.MarsConfig.ValidityText.PrintCondition;

            _MarsConfig.InvalidText.Name = tc.MarsConfig.InvalidText.Name;
            _MarsConfig.InvalidText.FixText = tc.MarsConfig.InvalidText.FixText;
            _MarsConfig.InvalidText.Landscape = tc.MarsConfig.InvalidText.Landscape;
            _MarsConfig.InvalidText.Rotate180Degrees = tc.MarsConfig.InvalidText.Rotate180Degrees;
            _MarsConfig.InvalidText.TextXZoom = tc.MarsConfig.InvalidText.TextXZoom;
            _MarsConfig.InvalidText.TextYZoom = tc.MarsConfig.InvalidText.TextYZoom;
            _MarsConfig.InvalidText.TextPitch = tc.MarsConfig.InvalidText.TextPitch;
            _MarsConfig.InvalidText.XPos = tc.MarsConfig.InvalidText.XPos;
            _MarsConfig.InvalidText.YPos = tc.MarsConfig.InvalidText.YPos;
            _MarsConfig.InvalidText.PrintCondition = tc.MarsConfig.InvalidText.PrintCondition;

            // The target list is emptied and refilled with new MarsTextFragment objects instead of
            // taking tc's fragments. Later edits to one config's fragments therefore do not appear
            // in the other. For example, 3 fragments here and 2 in tc leave exactly 2 here, each
            // one a fresh copy.
            _MarsConfig.AdditionalText.Clear();

            MarsTextFragment tmpMars;
            // Each fragment of tc is read without a null test, so a null entry in tc's list makes
            // the FixText read below throw, with the earlier fragments already added.
            foreach (MarsTextFragment frag in tc.MarsConfig.AdditionalText) {
                tmpMars = new MarsTextFragment();
                tmpMars.FixText = frag.FixText;
                tmpMars.Landscape = frag.Landscape;
                tmpMars.Name = frag.Name;
                tmpMars.Rotate180Degrees = frag.Rotate180Degrees;
                tmpMars.SourceDB = frag.SourceDB;
                tmpMars.XPos = frag.XPos;
                tmpMars.YPos = frag.YPos;
                tmpMars.TextXZoom = frag.TextXZoom;
                tmpMars.TextYZoom = frag.TextYZoom;
                tmpMars.TextPitch = frag.TextPitch;
                tmpMars.PrintCondition = frag.PrintCondition;
                _MarsConfig.AdditionalText.Add(tmpMars);
            }

            // The Smart section is copied in the same order as the constructor sets it: port,
            // erase area, validity text, DD settings with ChipReaderPos, invalid text, and then
            // the additional texts.
            _SmartConfig.PortNr = tc.SmartConfig.PortNr;
            _SmartConfig.Baudrate = tc.SmartConfig.Baudrate;
            _SmartConfig.EraseXStart = tc.SmartConfig.EraseXStart;
            _SmartConfig.EraseXEnd = tc.SmartConfig.EraseXEnd;
            _SmartConfig.EraseYStart = tc.SmartConfig.EraseYStart;
            _SmartConfig.EraseYEnd = tc.SmartConfig.EraseYEnd;

            _SmartConfig.ValidityText.Name = tc.SmartConfig.ValidityText.Name;
            _SmartConfig.ValidityText.FixText = tc.SmartConfig.ValidityText.FixText;
            _SmartConfig.ValidityText.FontSize = tc.SmartConfig.ValidityText.FontSize;
            _SmartConfig.ValidityText.Landscape = tc.SmartConfig.ValidityText.Landscape;
            _SmartConfig.ValidityText.Rotate180Degrees = tc.SmartConfig.ValidityText.Rotate180Degrees;
            _SmartConfig.ValidityText.XPos = tc.SmartConfig.ValidityText.XPos;
            _SmartConfig.ValidityText.YPos = tc.SmartConfig.ValidityText.YPos;
            _SmartConfig.ValidityText.PrintCondition = tc.SmartConfig.ValidityText.PrintCondition;

            // Smart's DD class has no DD_Type, so only UseDD and the ten bounds are copied,
            // followed by ChipReaderPos.
            _SmartConfig.DD_Settings.UseDD = tc.SmartConfig.DD_Settings.UseDD;
            _SmartConfig.DD_Settings.DD_Val1_Min = tc.SmartConfig.DD_Settings.DD_Val1_Min;
            _SmartConfig.DD_Settings.DD_Val2_Min = tc.SmartConfig.DD_Settings.DD_Val2_Min;
            _SmartConfig.DD_Settings.DD_Val3_Min = tc.SmartConfig.DD_Settings.DD_Val3_Min;
            _SmartConfig.DD_Settings.DD_Val4_Min = tc.SmartConfig.DD_Settings.DD_Val4_Min;
            _SmartConfig.DD_Settings.DD_Val5_Min = tc.SmartConfig.DD_Settings.DD_Val5_Min;
            _SmartConfig.DD_Settings.DD_Val1_Max = tc.SmartConfig.DD_Settings.DD_Val1_Max;
            _SmartConfig.DD_Settings.DD_Val2_Max = tc.SmartConfig.DD_Settings.DD_Val2_Max;
            _SmartConfig.DD_Settings.DD_Val3_Max = tc.SmartConfig.DD_Settings.DD_Val3_Max;
            _SmartConfig.DD_Settings.DD_Val4_Max = tc.SmartConfig.DD_Settings.DD_Val4_Max;
            _SmartConfig.DD_Settings.DD_Val5_Max = tc.SmartConfig.DD_Settings.DD_Val5_Max;
            _SmartConfig.ChipReaderPos = tc.SmartConfig.ChipReaderPos;

            _SmartConfig.InvalidText.Name = tc.SmartConfig.InvalidText.Name;
            _SmartConfig.InvalidText.FixText = tc.SmartConfig.InvalidText.FixText;
            _SmartConfig.InvalidText.Landscape = tc.SmartConfig.InvalidText.Landscape;
            _SmartConfig.InvalidText.Rotate180Degrees = tc.SmartConfig.InvalidText.Rotate180Degrees;
            _SmartConfig.InvalidText.XPos = tc.SmartConfig.InvalidText.XPos;
            _SmartConfig.InvalidText.YPos = tc.SmartConfig.InvalidText.YPos;
            _SmartConfig.InvalidText.FontSize = tc.SmartConfig.InvalidText.FontSize;
            _SmartConfig.InvalidText.PrintCondition = tc.SmartConfig.InvalidText.PrintCondition;

            // The Smart fragments are rebuilt the same way as the Mars ones. SmartTextFragment
            // carries FontSize instead of the Mars zoom and pitch values, so those are the members
            // copied.
            _SmartConfig.AdditionalText.Clear();
            SmartTextFragment tmpSmart;
            foreach (SmartTextFragment frag in tc.SmartConfig.AdditionalText) {
                tmpSmart = new SmartTextFragment();
                tmpSmart.FixText = frag.FixText;
                tmpSmart.Landscape = frag.Landscape;
                tmpSmart.Name = frag.Name;
                tmpSmart.Rotate180Degrees = frag.Rotate180Degrees;
                tmpSmart.SourceDB = frag.SourceDB;
                tmpSmart.XPos = frag.XPos;
                tmpSmart.YPos = frag.YPos;
                tmpSmart.FontSize = frag.FontSize;
                tmpSmart.PrintCondition = frag.PrintCondition;
                _SmartConfig.AdditionalText.Add(tmpSmart);
            }

            // Easy section: port name and configuration string, then the erase area, texts, DD
            // settings including DD_Type, flags, text list and image list.
            _EasyConfig.PortName = tc.EasyConfig.PortName;
            _EasyConfig.PortConfig = tc.EasyConfig.PortConfig;
            _EasyConfig.EraseXStart = tc.EasyConfig.EraseXStart;
            _EasyConfig.EraseXEnd = tc.EasyConfig.EraseXEnd;
            _EasyConfig.EraseYStart = tc.EasyConfig.EraseYStart;
            _EasyConfig.EraseYEnd = tc.EasyConfig.EraseYEnd;

            _EasyConfig.ValidityText.Name = tc.EasyConfig.ValidityText.Name;
            _EasyConfig.ValidityText.FixText = tc.EasyConfig.ValidityText.FixText;
            _EasyConfig.ValidityText.FontSize = tc.EasyConfig.ValidityText.FontSize;
            _EasyConfig.ValidityText.Landscape = tc.EasyConfig.ValidityText.Landscape;
            _EasyConfig.ValidityText.Rotate180Degrees = tc.EasyConfig.ValidityText.Rotate180Degrees;
            _EasyConfig.ValidityText.XPos = tc.EasyConfig.ValidityText.XPos;
            _EasyConfig.ValidityText.YPos = tc.EasyConfig.ValidityText.YPos;
            _EasyConfig.ValidityText.PrintCondition = tc.EasyConfig.ValidityText.PrintCondition;

            _EasyConfig.DD_Settings.UseDD = tc.EasyConfig.DD_Settings.UseDD;
            _EasyConfig.DD_Settings.DD_Type = tc.EasyConfig.DD_Settings.DD_Type;
            _EasyConfig.DD_Settings.DD_Val1_Min = tc.EasyConfig.DD_Settings.DD_Val1_Min;
            _EasyConfig.DD_Settings.DD_Val2_Min = tc.EasyConfig.DD_Settings.DD_Val2_Min;
            _EasyConfig.DD_Settings.DD_Val3_Min = tc.EasyConfig.DD_Settings.DD_Val3_Min;
            _EasyConfig.DD_Settings.DD_Val4_Min = tc.EasyConfig.DD_Settings.DD_Val4_Min;
            _EasyConfig.DD_Settings.DD_Val5_Min = tc.EasyConfig.DD_Settings.DD_Val5_Min;
            _EasyConfig.DD_Settings.DD_Val1_Max = tc.EasyConfig.DD_Settings.DD_Val1_Max;
            _EasyConfig.DD_Settings.DD_Val2_Max = tc.EasyConfig.DD_Settings.DD_Val2_Max;
            _EasyConfig.DD_Settings.DD_Val3_Max = tc.EasyConfig.DD_Settings.DD_Val3_Max;
            _EasyConfig.DD_Settings.DD_Val4_Max = tc.EasyConfig.DD_Settings.DD_Val4_Max;
            _EasyConfig.DD_Settings.DD_Val5_Max = tc.EasyConfig.DD_Settings.DD_Val5_Max;

            _EasyConfig.InvalidText.Name = tc.EasyConfig.InvalidText.Name;
            _EasyConfig.InvalidText.FixText = tc.EasyConfig.InvalidText.FixText;
            _EasyConfig.InvalidText.Landscape = tc.EasyConfig.InvalidText.Landscape;
            _EasyConfig.InvalidText.Rotate180Degrees = tc.EasyConfig.InvalidText.Rotate180Degrees;
            _EasyConfig.InvalidText.XPos = tc.EasyConfig.InvalidText.XPos;
            _EasyConfig.InvalidText.YPos = tc.EasyConfig.InvalidText.YPos;
            _EasyConfig.InvalidText.FontSize = tc.EasyConfig.InvalidText.FontSize;
            _EasyConfig.InvalidText.PrintCondition = tc.EasyConfig.InvalidText.PrintCondition;

            // These three are plain booleans. CardFromHopper and ReaderInPeripherialPosition have
            // no Std_ constant and are only copied here and compared in ConfigDifferent.
            _EasyConfig.UserDisplay = tc.EasyConfig.UserDisplay;
            _EasyConfig.CardFromHopper = tc.EasyConfig.CardFromHopper;
            _EasyConfig.ReaderInPeripherialPosition = tc.EasyConfig.ReaderInPeripherialPosition;

            // Easy additional texts are rebuilt from new EasyPrinterTextFragment objects. A
            // shorter or empty list in tc shortens or empties this list to match.
            _EasyConfig.AdditionalText.Clear();
            EasyPrinterTextFragment tmpEasyText;
            foreach (EasyPrinterTextFragment frag in tc.EasyConfig.AdditionalText) {
                tmpEasyText = new EasyPrinterTextFragment();
                tmpEasyText.FixText = frag.FixText;
                tmpEasyText.Landscape = frag.Landscape;
                tmpEasyText.Name = frag.Name;
                tmpEasyText.Rotate180Degrees = frag.Rotate180Degrees;
                tmpEasyText.SourceDB = frag.SourceDB;
                tmpEasyText.XPos = frag.XPos;
                tmpEasyText.YPos = frag.YPos;
                tmpEasyText.FontSize = frag.FontSize;
                tmpEasyText.PrintCondition = frag.PrintCondition;
                _EasyConfig.AdditionalText.Add(tmpEasyText);
            }

            // ImagesToPrint is rebuilt the same way with new EasyPrinterImageFragmet objects. Each
            // copy takes the name, rotation, source flag, position, file name and size of its
            // original.
            _EasyConfig.ImagesToPrint.Clear();
            EasyPrinterImageFragmet tmpEasyImage;
            foreach (EasyPrinterImageFragmet frag in tc.EasyConfig.ImagesToPrint) {
                tmpEasyImage = new EasyPrinterImageFragmet();
                tmpEasyImage.Name = frag.Name;
                tmpEasyImage.Rotation = frag.Rotation;
                tmpEasyImage.SourceDB = frag.SourceDB;
                tmpEasyImage.XPos = frag.XPos;
                tmpEasyImage.YPos = frag.YPos;
                tmpEasyImage.Filename = frag.Filename;
                tmpEasyImage.Width = frag.Width;
                tmpEasyImage.Height = frag.Height;                
                _EasyConfig.ImagesToPrint.Add(tmpEasyImage);
            }

            // In PrinterCXone the validity and invalid texts are EasyPrinterTextFragment objects
            // while AdditionalText holds CXoneTextFragment objects. This is why the loop below
            // uses the CXone type.
            _CXoneConfig.PortName = tc.CXoneConfig.PortName;
            _CXoneConfig.PortConfig = tc.CXoneConfig.PortConfig;
            _CXoneConfig.EraseXStart = tc.CXoneConfig.EraseXStart;
            _CXoneConfig.EraseXEnd = tc.CXoneConfig.EraseXEnd;
            _CXoneConfig.EraseYStart = tc.CXoneConfig.EraseYStart;
            _CXoneConfig.EraseYEnd = tc.CXoneConfig.EraseYEnd;

            _CXoneConfig.ValidityText.Name = tc.CXoneConfig.ValidityText.Name;
            _CXoneConfig.ValidityText.FixText = tc.CXoneConfig.ValidityText.FixText;
            _CXoneConfig.ValidityText.FontSize = tc.CXoneConfig.ValidityText.FontSize;
            _CXoneConfig.ValidityText.Landscape = tc.CXoneConfig.ValidityText.Landscape;
            _CXoneConfig.ValidityText.Rotate180Degrees = tc.CXoneConfig.ValidityText.Rotate180Degrees;
            _CXoneConfig.ValidityText.XPos = tc.CXoneConfig.ValidityText.XPos;
            _CXoneConfig.ValidityText.YPos = tc.CXoneConfig.ValidityText.YPos;
            _CXoneConfig.ValidityText.PrintCondition = tc.CXoneConfig.ValidityText.PrintCondition;

            // CXone DD settings have no DD_Type, so only UseDD and the ten bounds are copied.
            _CXoneConfig.DD_Settings.UseDD = tc.CXoneConfig.DD_Settings.UseDD;
            _CXoneConfig.DD_Settings.DD_Val1_Min = tc.CXoneConfig.DD_Settings.DD_Val1_Min;
            _CXoneConfig.DD_Settings.DD_Val2_Min = tc.CXoneConfig.DD_Settings.DD_Val2_Min;
            _CXoneConfig.DD_Settings.DD_Val3_Min = tc.CXoneConfig.DD_Settings.DD_Val3_Min;
            _CXoneConfig.DD_Settings.DD_Val4_Min = tc.CXoneConfig.DD_Settings.DD_Val4_Min;
            _CXoneConfig.DD_Settings.DD_Val5_Min = tc.CXoneConfig.DD_Settings.DD_Val5_Min;
            _CXoneConfig.DD_Settings.DD_Val1_Max = tc.CXoneConfig.DD_Settings.DD_Val1_Max;
            _CXoneConfig.DD_Settings.DD_Val2_Max = tc.CXoneConfig.DD_Settings.DD_Val2_Max;
            _CXoneConfig.DD_Settings.DD_Val3_Max = tc.CXoneConfig.DD_Settings.DD_Val3_Max;
            _CXoneConfig.DD_Settings.DD_Val4_Max = tc.CXoneConfig.DD_Settings.DD_Val4_Max;
            _CXoneConfig.DD_Settings.DD_Val5_Max = tc.CXoneConfig.DD_Settings.DD_Val5_Max;

            _CXoneConfig.InvalidText.Name = tc.CXoneConfig.InvalidText.Name;
            _CXoneConfig.InvalidText.FixText = tc.CXoneConfig.InvalidText.FixText;
            _CXoneConfig.InvalidText.Landscape = tc.CXoneConfig.InvalidText.Landscape;
            _CXoneConfig.InvalidText.Rotate180Degrees = tc.CXoneConfig.InvalidText.Rotate180Degrees;
            _CXoneConfig.InvalidText.XPos = tc.CXoneConfig.InvalidText.XPos;
            _CXoneConfig.InvalidText.YPos = tc.CXoneConfig.InvalidText.YPos;
            _CXoneConfig.InvalidText.FontSize = tc.CXoneConfig.InvalidText.FontSize;
            _CXoneConfig.InvalidText.PrintCondition = tc.CXoneConfig.InvalidText.PrintCondition;

            _CXoneConfig.UsePartialErase = tc.CXoneConfig.UsePartialErase;

            // The CXone additional texts are rebuilt with new CXoneTextFragment objects, which
            // copy the same nine members as the Smart and Easy text loops.
            _CXoneConfig.AdditionalText.Clear();
            CXoneTextFragment tmpCXone;
            foreach (CXoneTextFragment frag in tc.CXoneConfig.AdditionalText) {
                tmpCXone = new CXoneTextFragment();
                tmpCXone.FixText = frag.FixText;
                tmpCXone.Landscape = frag.Landscape;
                tmpCXone.Name = frag.Name;
                tmpCXone.Rotate180Degrees = frag.Rotate180Degrees;
                tmpCXone.SourceDB = frag.SourceDB;
                tmpCXone.XPos = frag.XPos;
                tmpCXone.YPos = frag.YPos;
                tmpCXone.FontSize = frag.FontSize;
                tmpCXone.PrintCondition = frag.PrintCondition;
                _CXoneConfig.AdditionalText.Add(tmpCXone);
            }

            // ODBC settings are copied as they are. A null in tc becomes null here, because
            // CopyData does not run CheckValidConfiguration afterwards.
            _OdbcConfig.UseOdbc = tc.OdbcConfig.UseOdbc;
            _OdbcConfig.ODBC_Command = tc.OdbcConfig.ODBC_Command;
            _OdbcConfig.ODBC_ConnectionName = tc.OdbcConfig.ODBC_ConnectionName;
            _OdbcConfig.MensaColumnName = tc.OdbcConfig.MensaColumnName;
            _OdbcConfig.CardStateColumnName = tc.OdbcConfig.CardStateColumnName;
            _OdbcConfig.SetDbData = tc.OdbcConfig.SetDbData;

            // All six display texts are copied. Together with the blocks above, every section that
            // the constructor fills is covered.
            _DisplaySettingsConfig.TextCardPrinted = tc.DisplaySettingsConfig.TextCardPrinted;
            _DisplaySettingsConfig.TextDatabaseQuery = tc.DisplaySettingsConfig.TextDatabaseQuery;
            _DisplaySettingsConfig.TextInvalidCard = tc.DisplaySettingsConfig.TextInvalidCard;
            _DisplaySettingsConfig.TextPrintCard = tc.DisplaySettingsConfig.TextPrintCard;
            _DisplaySettingsConfig.TextReadCard = tc.DisplaySettingsConfig.TextReadCard;
            _DisplaySettingsConfig.TextWaitForCard = tc.DisplaySettingsConfig.TextWaitForCard;
        }

        /// <summary>
        /// Returns true when any compared setting of c differs from this config. It starts from the
        /// base class result, casts c as CopyData does (a wrong type throws InvalidCastException),
        /// and then ORs in one comparison per setting. For strings, != compares content ordinally,
        /// so "COM1" and "com1" differ, while two separate string objects with equal text count as
        /// equal.
        /// </summary>
        public override bool ConfigDifferent(XMLConfig c) {
            // The result is built up with |=, so a true from the base check can never be cleared
            // by the comparisons below.
            bool different = base.ConfigDifferent(c);

            VELSATO_GlobalConfig tc = (VELSATO_GlobalConfig)c;

            // Each |= line evaluates its comparison even after different is already true. Only the
            // fragment loops further down stop early.
            different |= _NetworkConfig.SendUdpStatus != tc.NetworkConfig.SendUdpStatus;
            different |= _NetworkConfig.UdpServerAddress != tc.NetworkConfig.UdpServerAddress;
            different |= _NetworkConfig.UdpServerPort != tc.NetworkConfig.UdpServerPort;

            different |= _WebServiceConfig.WebUrl != tc.WebServiceConfig.WebUrl;
            different |= _WebServiceConfig.WebUser != tc.WebServiceConfig.WebUser;
            different |= _WebServiceConfig.WebPwd != tc.WebServiceConfig.WebPwd;
            different |= _WebServiceConfig.UseMensa != tc.WebServiceConfig.UseMensa;
            different |= _WebServiceConfig.WebServiceType != tc.WebServiceConfig.WebServiceType;

            different |= _MifareConfig.ReaderName != tc.MifareConfig.ReaderName;
            different |= _MifareConfig.MifareKeyA1 != tc.MifareConfig.MifareKeyA1;
            different |= _MifareConfig.MifareKeyA4 != tc.MifareConfig.MifareKeyA4;
            different |= _MifareConfig.MifareKeyB1 != tc.MifareConfig.MifareKeyB1;
            different |= _MifareConfig.WriteExpireDateToChip != tc.MifareConfig.WriteExpireDateToChip;
            different |= _MifareConfig.ValidDataInSector != tc.MifareConfig.ValidDataInSector;

            different |= _ContactChipConfig.ReaderName != tc.ContactChipConfig.ReaderName;

            different |= _LegicConfig.PortNr != tc.LegicConfig.PortNr;
            different |= _LegicConfig.Baudrate != tc.LegicConfig.Baudrate;
            different |= _LegicConfig.SC != tc.LegicConfig.SC;
            different |= _LegicConfig.SSC != tc.LegicConfig.SSC;

            different |= _CustomerConfig.UniCode != tc.CustomerConfig.UniCode;
            different |= _CustomerConfig.CardType != tc.CustomerConfig.CardType;
            different |= _CustomerConfig.TextInvalid != tc.CustomerConfig.TextInvalid;
            different |= _CustomerConfig.UseShortDate != tc.CustomerConfig.UseShortDate;
            different |= _CustomerConfig.BrinetorMode != tc.CustomerConfig.BrinetorMode;
            different |= _CustomerConfig.UnlimitedCard.ConvertedCardText != tc.CustomerConfig.UnlimitedCard.ConvertedCardText;
            different |= _CustomerConfig.UnlimitedCard.DatabaseValidityText != tc.CustomerConfig.UnlimitedCard.DatabaseValidityText;

            different |= _ValidationAppConfig.BackgroundImage != tc.ValidationAppConfig.BackgroundImage;
            different |= _ValidationAppConfig.LogfileName != tc.ValidationAppConfig.LogfileName;
            different |= _ValidationAppConfig.TestId != tc.ValidationAppConfig.TestId;
            different |= _ValidationAppConfig.TestDatum != tc.ValidationAppConfig.TestDatum;
            different |= _ValidationAppConfig.ShowWindow != tc.ValidationAppConfig.ShowWindow;
            different |= _ValidationAppConfig.ShowWindowBorder != tc.ValidationAppConfig.ShowWindowBorder;
            different |= _ValidationAppConfig.FontColor != tc.ValidationAppConfig.FontColor;
            different |= _ValidationAppConfig.PrinterType != tc.ValidationAppConfig.PrinterType;
            different |= _ValidationAppConfig.ChipReaderType != tc.ValidationAppConfig.ChipReaderType;
            different |= _ValidationAppConfig.Language != tc.ValidationAppConfig.Language;
            different |= _ValidationAppConfig.ValidationDataLink.CardMemory != tc.ValidationAppConfig.ValidationDataLink.CardMemory;
            different |= _ValidationAppConfig.ValidationDataLink.DatabaseField != tc.ValidationAppConfig.ValidationDataLink.DatabaseField;

            different |= _MarsConfig.PrintEnergy != tc.MarsConfig.PrintEnergy;
            different |= _MarsConfig.EraseXStart != tc.MarsConfig.EraseXStart;
            different |= _MarsConfig.EraseXEnd != tc.MarsConfig.EraseXEnd;
            different |= _MarsConfig.EraseYStart != tc.MarsConfig.EraseYStart;
            different |= _MarsConfig.EraseYEnd != tc.MarsConfig.EraseYEnd;

            different |= _MarsConfig.ValidityText.Name != tc.MarsConfig.ValidityText.Name;
            different |= _MarsConfig.ValidityText.FixText != tc.MarsConfig.ValidityText.FixText;
            different |= _MarsConfig.ValidityText.Landscape != tc.MarsConfig.ValidityText.Landscape;
            different |= _MarsConfig.ValidityText.Rotate180Degrees != tc.MarsConfig.ValidityText.Rotate180Degrees;
            different |= _MarsConfig.ValidityText.TextXZoom != tc.MarsConfig.ValidityText.TextXZoom;
            different |= _MarsConfig.ValidityText.TextYZoom != tc.MarsConfig.ValidityText.TextYZoom;
            different |= _MarsConfig.ValidityText.TextPitch != tc.MarsConfig.ValidityText.TextPitch;
            different |= _MarsConfig.ValidityText.XPos != tc.MarsConfig.ValidityText.XPos;
            different |= _MarsConfig.ValidityText.YPos != tc.MarsConfig.ValidityText.YPos;
            different |= _MarsConfig.ValidityText.PrintCondition != tc.MarsConfig.ValidityText.PrintCondition;

            different |= _MarsConfig.InvalidText.Name != tc.MarsConfig.InvalidText.Name;
            different |= _MarsConfig.InvalidText.FixText != tc.MarsConfig.InvalidText.FixText;
            different |= _MarsConfig.InvalidText.Landscape != tc.MarsConfig.InvalidText.Landscape;
            different |= _MarsConfig.InvalidText.Rotate180Degrees != tc.MarsConfig.InvalidText.Rotate180Degrees;
            different |= _MarsConfig.InvalidText.TextXZoom != tc.MarsConfig.InvalidText.TextXZoom;
            different |= _MarsConfig.InvalidText.TextYZoom != tc.MarsConfig.InvalidText.TextYZoom;
            different |= _MarsConfig.InvalidText.TextPitch != tc.MarsConfig.InvalidText.TextPitch;
            different |= _MarsConfig.InvalidText.XPos != tc.MarsConfig.InvalidText.XPos;
            different |= _MarsConfig.InvalidText.YPos != tc.MarsConfig.InvalidText.YPos;
            different |= _MarsConfig.InvalidText.PrintCondition != tc.MarsConfig.InvalidText.PrintCondition;

            // A different number of additional fragments is enough to report a change, and it also
            // guards the loop. The index i is used only when both lists have the same Count, so
            // neither list is read past its end. For example, 2 fragments here and 3 in c gives
            // true without looking at any fragment.
            if (_MarsConfig.AdditionalText.Count != tc.MarsConfig.AdditionalText.Count) {
                different = true;
            } else {
                for (int i = 0; i < _MarsConfig.AdditionalText.Count; i++) {
                    // The loop stops as soon as different is true. That includes a difference
                    // found before the loop, such as a changed PrintEnergy, in which case it exits
                    // at i = 0 without comparing any fragment.
                    if (different) {
                        break;
                    }
                    // Only the fragment in c is tested for null. A null entry in c at index i is
                    // skipped and counts as equal, so it reports no change against a filled entry
                    // here. A null entry on this side facing a non-null one in c throws when its
                    // FixText is read.
                    if (tc.MarsConfig.AdditionalText[i] != null) {
                        different |= _MarsConfig.AdditionalText[i].FixText != tc.MarsConfig.AdditionalText[i].FixText;
                        different |= _MarsConfig.AdditionalText[i].Landscape != tc.MarsConfig.AdditionalText[i].Landscape;
                        different |= _MarsConfig.AdditionalText[i].Name != tc.MarsConfig.AdditionalText[i].Name;
                        different |= _MarsConfig.AdditionalText[i].Rotate180Degrees != tc.MarsConfig.AdditionalText[i].Rotate180Degrees;
                        different |= _MarsConfig.AdditionalText[i].SourceDB != tc.MarsConfig.AdditionalText[i].SourceDB;
                        different |= _MarsConfig.AdditionalText[i].XPos != tc.MarsConfig.AdditionalText[i].XPos;
                        different |= _MarsConfig.AdditionalText[i].YPos != tc.MarsConfig.AdditionalText[i].YPos;
                        different |= _MarsConfig.AdditionalText[i].TextXZoom != tc.MarsConfig.AdditionalText[i].TextXZoom;
                        different |= _MarsConfig.AdditionalText[i].TextYZoom != tc.MarsConfig.AdditionalText[i].TextYZoom;
                        different |= _MarsConfig.AdditionalText[i].TextPitch != tc.MarsConfig.AdditionalText[i].TextPitch;
                        different |= _MarsConfig.AdditionalText[i].PrintCondition != tc.MarsConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // The Smart checks follow the same order as CopyData: port, erase area, validity text,
            // DD bounds with ChipReaderPos, invalid text, then the fragment list.
            different |= _SmartConfig.PortNr != tc.SmartConfig.PortNr;
            different |= _SmartConfig.Baudrate != tc.SmartConfig.Baudrate;
            different |= _SmartConfig.EraseXStart != tc.SmartConfig.EraseXStart;
            different |= _SmartConfig.EraseXEnd != tc.SmartConfig.EraseXEnd;
            different |= _SmartConfig.EraseYStart != tc.SmartConfig.EraseYStart;
            different |= _SmartConfig.EraseYEnd != tc.SmartConfig.EraseYEnd;

            different |= _SmartConfig.ValidityText.Name != tc.SmartConfig.ValidityText.Name;
            different |= _SmartConfig.ValidityText.FixText != tc.SmartConfig.ValidityText.FixText;
            different |= _SmartConfig.ValidityText.FontSize != tc.SmartConfig.ValidityText.FontSize;
            different |= _SmartConfig.ValidityText.Landscape != tc.SmartConfig.ValidityText.Landscape;
            different |= _SmartConfig.ValidityText.Rotate180Degrees != tc.SmartConfig.ValidityText.Rotate180Degrees;
            different |= _SmartConfig.ValidityText.XPos != tc.SmartConfig.ValidityText.XPos;
            different |= _SmartConfig.ValidityText.YPos != tc.SmartConfig.ValidityText.YPos;
            different |= _SmartConfig.ValidityText.PrintCondition != tc.SmartConfig.ValidityText.PrintCondition;

            different |= _SmartConfig.DD_Settings.UseDD != tc.SmartConfig.DD_Settings.UseDD;
            different |= _SmartConfig.DD_Settings.DD_Val1_Min != tc.SmartConfig.DD_Settings.DD_Val1_Min;
            different |= _SmartConfig.DD_Settings.DD_Val2_Min != tc.SmartConfig.DD_Settings.DD_Val2_Min;
            different |= _SmartConfig.DD_Settings.DD_Val3_Min != tc.SmartConfig.DD_Settings.DD_Val3_Min;
            different |= _SmartConfig.DD_Settings.DD_Val4_Min != tc.SmartConfig.DD_Settings.DD_Val4_Min;
            different |= _SmartConfig.DD_Settings.DD_Val5_Min != tc.SmartConfig.DD_Settings.DD_Val5_Min;
            different |= _SmartConfig.DD_Settings.DD_Val1_Max != tc.SmartConfig.DD_Settings.DD_Val1_Max;
            different |= _SmartConfig.DD_Settings.DD_Val2_Max != tc.SmartConfig.DD_Settings.DD_Val2_Max;
            different |= _SmartConfig.DD_Settings.DD_Val3_Max != tc.SmartConfig.DD_Settings.DD_Val3_Max;
            different |= _SmartConfig.DD_Settings.DD_Val4_Max != tc.SmartConfig.DD_Settings.DD_Val4_Max;
            different |= _SmartConfig.DD_Settings.DD_Val5_Max != tc.SmartConfig.DD_Settings.DD_Val5_Max;
            different |= _SmartConfig.ChipReaderPos != tc.SmartConfig.ChipReaderPos;

            different |= _SmartConfig.InvalidText.Name != tc.SmartConfig.InvalidText.Name;
            different |= _SmartConfig.InvalidText.FixText != tc.SmartConfig.InvalidText.FixText;
            different |= _SmartConfig.InvalidText.Landscape != tc.SmartConfig.InvalidText.Landscape;
            different |= _SmartConfig.InvalidText.Rotate180Degrees != tc.SmartConfig.InvalidText.Rotate180Degrees;
            different |= _SmartConfig.InvalidText.XPos != tc.SmartConfig.InvalidText.XPos;
            different |= _SmartConfig.InvalidText.YPos != tc.SmartConfig.InvalidText.YPos;
            different |= _SmartConfig.InvalidText.FontSize != tc.SmartConfig.InvalidText.FontSize;
            different |= _SmartConfig.InvalidText.PrintCondition != tc.SmartConfig.InvalidText.PrintCondition;

            // Same count guard and early exit as the Mars loop, applied to the SmartTextFragment
            // list. The members compared here are the ones CopyData copies for Smart fragments.
            if (_SmartConfig.AdditionalText.Count != tc.SmartConfig.AdditionalText.Count) {
                different = true;
            } else {
                for (int i = 0; i < _SmartConfig.AdditionalText.Count; i++) {
                    if (different) {
                        break;
                    }
                    if (tc.SmartConfig.AdditionalText[i] != null) {
                        different |= _SmartConfig.AdditionalText[i].FixText != tc.SmartConfig.AdditionalText[i].FixText;
                        different |= _SmartConfig.AdditionalText[i].FontSize != tc.SmartConfig.AdditionalText[i].FontSize;
                        different |= _SmartConfig.AdditionalText[i].Landscape != tc.SmartConfig.AdditionalText[i].Landscape;
                        different |= _SmartConfig.AdditionalText[i].Name != tc.SmartConfig.AdditionalText[i].Name;
                        different |= _SmartConfig.AdditionalText[i].Rotate180Degrees != tc.SmartConfig.AdditionalText[i].Rotate180Degrees;
                        different |= _SmartConfig.AdditionalText[i].SourceDB != tc.SmartConfig.AdditionalText[i].SourceDB;
                        different |= _SmartConfig.AdditionalText[i].XPos != tc.SmartConfig.AdditionalText[i].XPos;
                        different |= _SmartConfig.AdditionalText[i].YPos != tc.SmartConfig.AdditionalText[i].YPos;
                        different |= _SmartConfig.AdditionalText[i].PrintCondition != tc.SmartConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // The Easy checks start with the port name and configuration string. Both are compared
            // as strings, so "COM1" against "COM01" counts as a change.
            different |= _EasyConfig.PortName != tc.EasyConfig.PortName;
            different |= _EasyConfig.PortConfig != tc.EasyConfig.PortConfig;
            different |= _EasyConfig.EraseXStart != tc.EasyConfig.EraseXStart;
            different |= _EasyConfig.EraseXEnd != tc.EasyConfig.EraseXEnd;
            different |= _EasyConfig.EraseYStart != tc.EasyConfig.EraseYStart;
            different |= _EasyConfig.EraseYEnd != tc.EasyConfig.EraseYEnd;

            different |= _EasyConfig.ValidityText.Name != tc.EasyConfig.ValidityText.Name;
            different |= _EasyConfig.ValidityText.FixText != tc.EasyConfig.ValidityText.FixText;
            different |= _EasyConfig.ValidityText.FontSize != tc.EasyConfig.ValidityText.FontSize;
            different |= _EasyConfig.ValidityText.Landscape != tc.EasyConfig.ValidityText.Landscape;
            different |= _EasyConfig.ValidityText.Rotate180Degrees != tc.EasyConfig.ValidityText.Rotate180Degrees;
            different |= _EasyConfig.ValidityText.XPos != tc.EasyConfig.ValidityText.XPos;
            different |= _EasyConfig.ValidityText.YPos != tc.EasyConfig.ValidityText.YPos;
            different |= _EasyConfig.ValidityText.PrintCondition != tc.EasyConfig.ValidityText.PrintCondition;

            // DD_Type is compared only for EasyConfig, matching CopyData; the Smart and CXone DD
            // classes have no such member.
            different |= _EasyConfig.DD_Settings.UseDD != tc.EasyConfig.DD_Settings.UseDD;
            different |= _EasyConfig.DD_Settings.DD_Type != tc.EasyConfig.DD_Settings.DD_Type;
            different |= _EasyConfig.DD_Settings.DD_Val1_Min != tc.EasyConfig.DD_Settings.DD_Val1_Min;
            different |= _EasyConfig.DD_Settings.DD_Val2_Min != tc.EasyConfig.DD_Settings.DD_Val2_Min;
            different |= _EasyConfig.DD_Settings.DD_Val3_Min != tc.EasyConfig.DD_Settings.DD_Val3_Min;
            different |= _EasyConfig.DD_Settings.DD_Val4_Min != tc.EasyConfig.DD_Settings.DD_Val4_Min;
            different |= _EasyConfig.DD_Settings.DD_Val5_Min != tc.EasyConfig.DD_Settings.DD_Val5_Min;
            different |= _EasyConfig.DD_Settings.DD_Val1_Max != tc.EasyConfig.DD_Settings.DD_Val1_Max;
            different |= _EasyConfig.DD_Settings.DD_Val2_Max != tc.EasyConfig.DD_Settings.DD_Val2_Max;
            different |= _EasyConfig.DD_Settings.DD_Val3_Max != tc.EasyConfig.DD_Settings.DD_Val3_Max;
            different |= _EasyConfig.DD_Settings.DD_Val4_Max != tc.EasyConfig.DD_Settings.DD_Val4_Max;
            different |= _EasyConfig.DD_Settings.DD_Val5_Max != tc.EasyConfig.DD_Settings.DD_Val5_Max;

            different |= _EasyConfig.InvalidText.Name != tc.EasyConfig.InvalidText.Name;
            different |= _EasyConfig.InvalidText.FixText != tc.EasyConfig.InvalidText.FixText;
            different |= _EasyConfig.InvalidText.Landscape != tc.EasyConfig.InvalidText.Landscape;
            different |= _EasyConfig.InvalidText.Rotate180Degrees != tc.EasyConfig.InvalidText.Rotate180Degrees;
            different |= _EasyConfig.InvalidText.XPos != tc.EasyConfig.InvalidText.XPos;
            different |= _EasyConfig.InvalidText.YPos != tc.EasyConfig.InvalidText.YPos;
            different |= _EasyConfig.InvalidText.FontSize != tc.EasyConfig.InvalidText.FontSize;
            different |= _EasyConfig.InvalidText.PrintCondition != tc.EasyConfig.InvalidText.PrintCondition;

            different |= _EasyConfig.UserDisplay != tc.EasyConfig.UserDisplay;

            // Same count guard and early exit as above, for the Easy text fragments.
            if (_EasyConfig.AdditionalText.Count != tc.EasyConfig.AdditionalText.Count) {
                different = true;
            } else {
                for (int i = 0; i < _EasyConfig.AdditionalText.Count; i++) {
                    if (different) {
                        break;
                    }
                    if (tc.EasyConfig.AdditionalText[i] != null) {
                        different |= _EasyConfig.AdditionalText[i].FixText != tc.EasyConfig.AdditionalText[i].FixText;
                        different |= _EasyConfig.AdditionalText[i].FontSize != tc.EasyConfig.AdditionalText[i].FontSize;
                        different |= _EasyConfig.AdditionalText[i].Landscape != tc.EasyConfig.AdditionalText[i].Landscape;
                        different |= _EasyConfig.AdditionalText[i].Name != tc.EasyConfig.AdditionalText[i].Name;
                        different |= _EasyConfig.AdditionalText[i].Rotate180Degrees != tc.EasyConfig.AdditionalText[i].Rotate180Degrees;
                        different |= _EasyConfig.AdditionalText[i].SourceDB != tc.EasyConfig.AdditionalText[i].SourceDB;
                        different |= _EasyConfig.AdditionalText[i].XPos != tc.EasyConfig.AdditionalText[i].XPos;
                        different |= _EasyConfig.AdditionalText[i].YPos != tc.EasyConfig.AdditionalText[i].YPos;
                        different |= _EasyConfig.AdditionalText[i].PrintCondition != tc.EasyConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // The image list gets its own count guard. A text-list difference found just before it
            // already makes this loop exit at once, while a different image count still sets true
            // without reading any image.
            if (_EasyConfig.ImagesToPrint.Count != tc.EasyConfig.ImagesToPrint.Count) {
                different = true;
            } else {
                for (int i = 0; i < _EasyConfig.ImagesToPrint.Count; i++) {
                    if (different) {
                        break;
                    }
                    if (tc.EasyConfig.ImagesToPrint[i] != null) {
                        different |= _EasyConfig.ImagesToPrint[i].Name != tc.EasyConfig.ImagesToPrint[i].Name;
                        different |= _EasyConfig.ImagesToPrint[i].Rotation != tc.EasyConfig.ImagesToPrint[i].Rotation;
                        different |= _EasyConfig.ImagesToPrint[i].SourceDB != tc.EasyConfig.ImagesToPrint[i].SourceDB;
                        different |= _EasyConfig.ImagesToPrint[i].XPos != tc.EasyConfig.ImagesToPrint[i].XPos;
                        different |= _EasyConfig.ImagesToPrint[i].YPos != tc.EasyConfig.ImagesToPrint[i].YPos;
                        different |= _EasyConfig.ImagesToPrint[i].Filename != tc.EasyConfig.ImagesToPrint[i].Filename;
                        different |= _EasyConfig.ImagesToPrint[i].Width != tc.EasyConfig.ImagesToPrint[i].Width;
                        different |= _EasyConfig.ImagesToPrint[i].Height != tc.EasyConfig.ImagesToPrint[i].Height;
                    }
                }
            }

            // These two flags are compared after the lists. Their position in the chain does not
            // change the result, because |= only adds differences and never removes them.
            different |= _EasyConfig.CardFromHopper != tc.EasyConfig.CardFromHopper;
            different |= _EasyConfig.ReaderInPeripherialPosition != tc.EasyConfig.ReaderInPeripherialPosition;

            // The CXone checks mirror the CopyData order: port, erase area, validity text, DD
            // bounds, invalid text, UsePartialErase, then fragments.
            different |= _CXoneConfig.PortName != tc.CXoneConfig.PortName;
            different |= _CXoneConfig.PortConfig != tc.CXoneConfig.PortConfig;
            different |= _CXoneConfig.EraseXStart != tc.CXoneConfig.EraseXStart;
            different |= _CXoneConfig.EraseXEnd != tc.CXoneConfig.EraseXEnd;
            different |= _CXoneConfig.EraseYStart != tc.CXoneConfig.EraseYStart;
            different |= _CXoneConfig.EraseYEnd != tc.CXoneConfig.EraseYEnd;
            
            different |= _CXoneConfig.ValidityText.Name != tc.CXoneConfig.ValidityText.Name;
            different |= _CXoneConfig.ValidityText.FixText != tc.CXoneConfig.ValidityText.FixText;
            different |= _CXoneConfig.ValidityText.FontSize != tc.CXoneConfig.ValidityText.FontSize;
            different |= _CXoneConfig.ValidityText.Landscape != tc.CXoneConfig.ValidityText.Landscape;
            different |= _CXoneConfig.ValidityText.Rotate180Degrees != tc.CXoneConfig.ValidityText.Rotate180Degrees;
            different |= _CXoneConfig.ValidityText.XPos != tc.CXoneConfig.ValidityText.XPos;
            different |= _CXoneConfig.ValidityText.YPos != tc.CXoneConfig.ValidityText.YPos;
            different |= _CXoneConfig.ValidityText.PrintCondition != tc.CXoneConfig.ValidityText.PrintCondition;

            different |= _CXoneConfig.DD_Settings.UseDD != tc.CXoneConfig.DD_Settings.UseDD;
            different |= _CXoneConfig.DD_Settings.DD_Val1_Min != tc.CXoneConfig.DD_Settings.DD_Val1_Min;
            different |= _CXoneConfig.DD_Settings.DD_Val2_Min != tc.CXoneConfig.DD_Settings.DD_Val2_Min;
            different |= _CXoneConfig.DD_Settings.DD_Val3_Min != tc.CXoneConfig.DD_Settings.DD_Val3_Min;
            different |= _CXoneConfig.DD_Settings.DD_Val4_Min != tc.CXoneConfig.DD_Settings.DD_Val4_Min;
            different |= _CXoneConfig.DD_Settings.DD_Val5_Min != tc.CXoneConfig.DD_Settings.DD_Val5_Min;
            different |= _CXoneConfig.DD_Settings.DD_Val1_Max != tc.CXoneConfig.DD_Settings.DD_Val1_Max;
            different |= _CXoneConfig.DD_Settings.DD_Val2_Max != tc.CXoneConfig.DD_Settings.DD_Val2_Max;
            different |= _CXoneConfig.DD_Settings.DD_Val3_Max != tc.CXoneConfig.DD_Settings.DD_Val3_Max;
            different |= _CXoneConfig.DD_Settings.DD_Val4_Max != tc.CXoneConfig.DD_Settings.DD_Val4_Max;
            different |= _CXoneConfig.DD_Settings.DD_Val5_Max != tc.CXoneConfig.DD_Settings.DD_Val5_Max;
            
            different |= _CXoneConfig.InvalidText.Name != tc.CXoneConfig.InvalidText.Name;
            different |= _CXoneConfig.InvalidText.FixText != tc.CXoneConfig.InvalidText.FixText;
            different |= _CXoneConfig.InvalidText.Landscape != tc.CXoneConfig.InvalidText.Landscape;
            different |= _CXoneConfig.InvalidText.Rotate180Degrees != tc.CXoneConfig.InvalidText.Rotate180Degrees;
            different |= _CXoneConfig.InvalidText.XPos != tc.CXoneConfig.InvalidText.XPos;
            different |= _CXoneConfig.InvalidText.YPos != tc.CXoneConfig.InvalidText.YPos;
            different |= _CXoneConfig.InvalidText.FontSize != tc.CXoneConfig.InvalidText.FontSize;
            different |= _CXoneConfig.InvalidText.PrintCondition != tc.CXoneConfig.InvalidText.PrintCondition;

            different |= _CXoneConfig.UsePartialErase != tc.CXoneConfig.UsePartialErase;

            // Same count guard and early exit for the CXoneTextFragment list; a null entry in c is
            // skipped here too.
            if (_CXoneConfig.AdditionalText.Count != tc.CXoneConfig.AdditionalText.Count) {
                different = true;
            } else {
                for (int i = 0; i < _CXoneConfig.AdditionalText.Count; i++) {
                    if (different) {
                        break;
                    }
                    if (tc.CXoneConfig.AdditionalText[i] != null) {
                        different |= _CXoneConfig.AdditionalText[i].FixText != tc.CXoneConfig.AdditionalText[i].FixText;
                        different |= _CXoneConfig.AdditionalText[i].FontSize != tc.CXoneConfig.AdditionalText[i].FontSize;
                        different |= _CXoneConfig.AdditionalText[i].Landscape != tc.CXoneConfig.AdditionalText[i].Landscape;
                        different |= _CXoneConfig.AdditionalText[i].Name != tc.CXoneConfig.AdditionalText[i].Name;
                        different |= _CXoneConfig.AdditionalText[i].Rotate180Degrees != tc.CXoneConfig.AdditionalText[i].Rotate180Degrees;
                        different |= _CXoneConfig.AdditionalText[i].SourceDB != tc.CXoneConfig.AdditionalText[i].SourceDB;
                        different |= _CXoneConfig.AdditionalText[i].XPos != tc.CXoneConfig.AdditionalText[i].XPos;
                        different |= _CXoneConfig.AdditionalText[i].YPos != tc.CXoneConfig.AdditionalText[i].YPos;
                        different |= _CXoneConfig.AdditionalText[i].PrintCondition != tc.CXoneConfig.AdditionalText[i].PrintCondition;
                    }
                }
            }

            // The ODBC strings are compared exactly, so changing only the case of a column name or
            // command keyword counts as different.
            different |= _OdbcConfig.UseOdbc != tc.OdbcConfig.UseOdbc;
            different |= _OdbcConfig.ODBC_Command != tc.OdbcConfig.ODBC_Command;
            different |= _OdbcConfig.ODBC_ConnectionName != tc.OdbcConfig.ODBC_ConnectionName;
            different |= _OdbcConfig.MensaColumnName != tc.OdbcConfig.MensaColumnName;
            different |= _OdbcConfig.CardStateColumnName != tc.OdbcConfig.CardStateColumnName;
            different |= _OdbcConfig.SetDbData != tc.OdbcConfig.SetDbData;

            different |= _DisplaySettingsConfig.TextCardPrinted != tc.DisplaySettingsConfig.TextCardPrinted;
            different |= _DisplaySettingsConfig.TextDatabaseQuery != tc.DisplaySettingsConfig.TextDatabaseQuery;
            different |= _DisplaySettingsConfig.TextInvalidCard != tc.DisplaySettingsConfig.TextInvalidCard;
            different |= _DisplaySettingsConfig.TextPrintCard != tc.DisplaySettingsConfig.TextPrintCard;
            different |= _DisplaySettingsConfig.TextReadCard != tc.DisplaySettingsConfig.TextReadCard;
            different |= _DisplaySettingsConfig.TextWaitForCard != tc.DisplaySettingsConfig.TextWaitForCard;

            // True if the base check or any comparison above found a change. False only when every
            // compared member matches, and also when the only mismatches are fragment entries that
            // are null in c.
            return (different);
        }

        /// <summary>
        /// Handler function called by the configuration file reader if an unknown
        /// XML element is found
        /// </summary>
        protected override void HandleUnknownElements(object sender, System.Xml.Serialization.XmlElementEventArgs e) {
            // The whole body runs inside one try with an empty catch. If an element's text cannot
            // be converted, the exception is dropped and that element changes nothing. Each call
            // handles one element, and at most one of the seven name tests can match it.
            try {
                // ObjectBeingDeserialized is the object whose element contains the unknown one.
                // PrinterMars does not override ToString, so its ToString gives the full type name
                // and the test holds only while a PrinterMars is being read. An XPos found inside
                // a PrinterSmart, for example, fails the test and is ignored.
                if (e.Element.Name == "XPos" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    // Convert.ToUInt16 parses the text in the current culture: "452" gives 452.
                    // "-1" or "70000" throws OverflowException and "abc" throws FormatException.
                    // Either way the catch swallows the exception before anything is assigned, so
                    // both positions keep their previous values.
                    _MarsConfig.ValidityText.XPos = Convert.ToUInt16(e.Element.InnerText);
                    _MarsConfig.InvalidText.XPos = Convert.ToUInt16(e.Element.InnerText);
                    // _FileConverted is not declared in this class and comes from XMLConfig. It is
                    // set only after both assignments have succeeded, so a rejected value does not
                    // mark the data as converted.
                    _FileConverted = true;
                }

                // YPos is handled like XPos. One value read directly under PrinterMars sets the
                // vertical position of both the validity and the invalid text.
                if (e.Element.Name == "YPos" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.YPos = Convert.ToUInt16(e.Element.InnerText);
                    _MarsConfig.InvalidText.YPos = Convert.ToUInt16(e.Element.InnerText);
                    _FileConverted = true;
                }

                // Convert.ToBoolean accepts "true" or "false" in any letter case, with surrounding
                // white space. "1", "yes" or an empty element throws FormatException, which the
                // catch swallows, so both Landscape values stay unchanged.
                if (e.Element.Name == "Landscape" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.Landscape = Convert.ToBoolean(e.Element.InnerText);
                    _MarsConfig.InvalidText.Landscape = Convert.ToBoolean(e.Element.InnerText);
                    _FileConverted = true;
                }

                // Same conversion and rule as Landscape: one boolean value under PrinterMars
                // drives Rotate180Degrees of both text fragments.
                if (e.Element.Name == "Rotate180Degrees" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.Rotate180Degrees = Convert.ToBoolean(e.Element.InnerText);
                    _MarsConfig.InvalidText.Rotate180Degrees = Convert.ToBoolean(e.Element.InnerText);
                    _FileConverted = true;
                }
                // The three text scaling values TextXZoom, TextYZoom and TextPitch follow the XPos
                // pattern. The value is parsed as an unsigned 16-bit number and written to both
                // Mars fragments.
                if (e.Element.Name == "TextXZoom" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.TextXZoom = Convert.ToUInt16(e.Element.InnerText);
                    _MarsConfig.InvalidText.TextXZoom = Convert.ToUInt16(e.Element.InnerText);
                    _FileConverted = true;
                }

                if (e.Element.Name == "TextYZoom" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.TextYZoom = Convert.ToUInt16(e.Element.InnerText);
                    _MarsConfig.InvalidText.TextYZoom = Convert.ToUInt16(e.Element.InnerText);
                    _FileConverted = true;
                }

                // TextPitch, the last mapped element: parsed the same way, written to both
                // fragments, and marked as converted.
                if (e.Element.Name == "TextPitch" && e.ObjectBeingDeserialized.ToString() == _MarsConfig.GetType().ToString()) {
                    _MarsConfig.ValidityText.TextPitch = Convert.ToUInt16(e.Element.InnerText);
                    _MarsConfig.InvalidText.TextPitch = Convert.ToUInt16(e.Element.InnerText);
                    _FileConverted = true;
                }
            } catch { }
        }

        /// <summary>
        /// Writes the stored values to an XML file
        /// </summary>
        /// <param name="file">Filename to write to</param>
        /// <returns>Result of writing the file</returns>
        public override int WriteToFile(string file) {
            // Copying the class version into _ConfigVersion before delegating means the version
            // held at write time is 12, whatever version the loaded data carried. The return value
            // of base.WriteToFile is passed back unchanged.
            _ConfigVersion = _ClassVersion;
            return (base.WriteToFile(file));
        }

        #region Public subclasses

        /// <summary>
        /// This is the network connection configuration implementation
        /// </summary>
        public class Network {
            /// <summary>
            /// Plain value holder. The defaults are applied by the outer constructor, not here, so
            /// a Network created on its own has SendUdpStatus false, a null address and port 0.
            /// </summary>
            private bool _SendUdpStatus;
            private string _UdpServerAddress;
            private int _UdpServerPort;

            public bool SendUdpStatus {
                get { return _SendUdpStatus; }
                set { _SendUdpStatus = value; }
            }

            /// <summary>
            /// Ip address of the UDP server
            /// </summary>
            public string UdpServerAddress {
                get { return _UdpServerAddress; }
                set { _UdpServerAddress = value; }
            }

            /// <summary>
            /// Port of the UDP server
            /// </summary>
            public int UdpServerPort {
                get { return _UdpServerPort; }
                set { _UdpServerPort = value; }
            }

            /// <summary>
            /// XmlSerializer can only create types that have a public parameterless constructor.
            /// That is why each section class in this file declares or implicitly has one.
            /// </summary>
            public Network() { }
        }

        /// <summary>
        /// This is the mifare reader configuration implementation
        /// </summary>
        public class Mifare {
            /// <summary>
            /// Created on its own, a Mifare has null strings, false and sector 0.
            /// CheckValidConfiguration would turn that 0 into 1 and the null strings into the Std_
            /// defaults.
            /// </summary>
            private string _ReaderName;
            private string _MifareKeyA1;
            private string _MifareKeyA4;
            private string _MifareKeyB1;
            private bool _WriteExpireDateToChip;
            /// <summary>
            /// The sector is a uint, so negative values cannot be stored. The setter accepts any
            /// value, and the range 1..15 is enforced only by CheckValidConfiguration.
            /// </summary>
            private uint _ValidDataInSector;

            /// <summary>
            /// Name of the Mifare reader
            /// </summary>
            public string ReaderName {
                get { return _ReaderName; }
                set { _ReaderName = value; }
            }

            /// <summary>
            /// Key A 1 for the Mifare classic authentication
            /// </summary>
            public string MifareKeyA1 {
                get { return _MifareKeyA1; }
                set { _MifareKeyA1 = value; }
            }

            /// <summary>
            /// Key A 4 for the Mifare classic authentication
            /// </summary>
            public string MifareKeyA4 {
                get { return _MifareKeyA4; }
                set { _MifareKeyA4 = value; }
            }

            /// <summary>
            /// Key B 1 for the Mifare classic authentication
            /// </summary>
            public string MifareKeyB1 {
                get { return _MifareKeyB1; }
                set { _MifareKeyB1 = value; }
            }

            /// <summary>
            /// Write expire date to chip (Sector for data specified above)
            /// </summary>
            public bool WriteExpireDateToChip {
                get { return _WriteExpireDateToChip; }
                set { _WriteExpireDateToChip = value; }
            }

            /// <summary>
            /// Sector where the data are stored on the Mifare chip card.
            /// This option is valid for Mifare Classic cards only. A Mifare 4 Kbyte 
            /// card has 256 Blocks. 4 Block Sectors (Blocks 0 up to 127) and 
            /// 16 block sectors (Blocks 128 up to 255). VELSATO stores the data therfore 
            /// in the first sector (0 up to 3), in the 2nd sector (Block 4, Byte 0) or
            /// the 16th sector (Block 128). The last block in each sector cannot be used, as 
            /// this block stores the sector attributes for authentication and access conditions. 
            /// Note : Sector 0 normally is used by Mifare manufacturers. It cannot be used by other companies.
            /// </summary>
            public uint ValidDataInSector {
                get { return _ValidDataInSector; }
                set { _ValidDataInSector = value; }
            }

            public Mifare() { }
        }

        /// <summary>
        /// This is the contact chip configuration implementation
        /// </summary>
        public class ContactChip {
            /// <summary>
            /// Holds only the reader name. Null is replaced by the default name in
            /// CheckValidConfiguration, and any other string, including an empty one, is kept.
            /// </summary>
            private string _ReaderName;

            /// <summary>
            /// Name of the contact chip reader
            /// </summary>
            public string ReaderName {
                get { return _ReaderName; }
                set { _ReaderName = value; }
            }

            public ContactChip() { }
        }

        /// <summary>
        /// This is the Legic reader configuration implementation
        /// </summary>
        public class Legic {
            /// <summary>
            /// PortNr and Baudrate are plain ints with no range check anywhere in this file. A
            /// value of 0 or below is stored, copied and compared like any other.
            /// </summary>
            private int _PortNr;
            private int _Baudrate;
            private string _SC;
            private string _SSC;

            /// <summary>
            /// COM Port used by LEGIC
            /// </summary>
            public int PortNr {
                get { return _PortNr; }
                set { _PortNr = value; }
            }
            public int Baudrate {
                get { return _Baudrate; }
                set { _Baudrate = value; }
            }
            /// <summary>
            /// SC and SSC are plain strings without validation. They accept null, and nothing in
            /// this class replaces a null stored in them.
            /// </summary>
            public string SC {
                get { return _SC; }
                set { _SC = value; }
            }
            public string SSC {
                get { return _SSC; }
                set { _SSC = value; }
            }

            public Legic() { }
        }


        /// <summary>
        /// This is the UniCARD customer information configuration implementation,
        /// i.e. special display options
        /// </summary>
        public class Customer {
            /// <summary>
            /// Customer holds strings and two flags plus the nested UnlimitedCardReplacement
            /// object, which the constructor below creates.
            /// </summary>
            private string _UniCode;
            private string _CardType;
            private string _TextInvalid;
            private bool _UseShortDate;
            private UnlimitedCardReplacement _UnlimitedCard;
            private bool _BrinetorMode;

            /// <summary>
            /// Creates UnlimitedCard so that the outer constructor, CheckValidConfiguration,
            /// CopyData and ConfigDifferent can reach its members without a null test. Setting
            /// UnlimitedCard to null through its setter would make all four throw when they reach
            /// it.
            /// </summary>
            public Customer() {
                _UnlimitedCard = new UnlimitedCardReplacement();
            }

            /// <summary>
            /// Finalizer that only drops the reference to UnlimitedCard; it runs whenever the
            /// garbage collector finalizes the Customer.
            /// </summary>
            ~Customer() {
                _UnlimitedCard = null;
            }

            public string UniCode {
                get { return _UniCode; }
                set { _UniCode = value; }
            }
            public string CardType {
                get { return _CardType; }
                set { _CardType = value; }
            }
            public string TextInvalid {
                get { return _TextInvalid; }
                set { _TextInvalid = value; }
            }
            public bool UseShortDate {
                get { return _UseShortDate; }
                set { _UseShortDate = value; }
            }
            public UnlimitedCardReplacement UnlimitedCard {
                get { return _UnlimitedCard; }
                set { _UnlimitedCard = value; }
            }
            public bool BrinetorMode {
                get { return _BrinetorMode; }
                set { _BrinetorMode = value; }
            }
        }

        /// <summary>
        /// This is the display algorythm configuration
        /// </summary>
        public class ValidationApp {
            /// <summary>
            /// Defaults for a ValidationApp built on its own are false for both window flags and
            /// null for every string. The outer constructor replaces them with the Std_ values.
            /// </summary>
            private bool _ShowWindow;
            private bool _ShowWindowBorder;
            private string _BackgroundImage;
            private string _FontColor;
            private string _LogfileName;
            private string _TestId;
            private string _TestDatum;
            private string _PrinterType;
            private string _ChipReaderType;
            private string _Language;
            private ValidationDataLinkEntry _ValidationDataLink;

            public bool ShowWindow {
                get { return _ShowWindow; }
                set { _ShowWindow = value; }
            }
            public bool ShowWindowBorder {
                get { return _ShowWindowBorder; }
                set { _ShowWindowBorder = value; }
            }
            public string BackgroundImage {
                get { return _BackgroundImage; }
                set { _BackgroundImage = value; }
            }
            public string FontColor {
                get { return _FontColor; }
                set { _FontColor = value; }
            }
            public string LogfileName {
                get { return _LogfileName; }
                set { _LogfileName = value; }
            }
            public string TestId {
                get { return _TestId; }
                set { _TestId = value; }
            }
            public string TestDatum {
                get { return _TestDatum; }
                set { _TestDatum = value; }
            }
            public string PrinterType {
                get { return _PrinterType; }
                set { _PrinterType = value; }
            }
            public string ChipReaderType {
                get { return _ChipReaderType; }
                set { _ChipReaderType = value; }
            }
            public string Language {
                get { return _Language; }
                set { _Language = value; }
            }
            public ValidationDataLinkEntry ValidationDataLink {
                get { return _ValidationDataLink; }
                set { _ValidationDataLink = value; }
            }

            /// <summary>
            /// Creates the ValidationDataLink so the outer constructor can assign DatabaseField and
            /// CardMemory right away, and CopyData and ConfigDifferent can read them.
            /// </summary>
            public ValidationApp() {
                _ValidationDataLink = new ValidationDataLinkEntry();
            }

            ~ValidationApp() {
                _ValidationDataLink = null;
            }
        }


        /// <summary>
        /// This is the printer configuration for the Indigo Smart printer
        /// </summary>
        public class PrinterSmart {

            /// <summary>
            /// Direction detection settings
            /// </summary>
            public class DirectionDetection {
                /// <summary>
                /// Ten bounds in five min/max pairs, plus UseDD. Nothing in this file checks that a
                /// min is not above its max, so a pair like 50..10 is stored, copied and compared
                /// as given.
                /// </summary>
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

                /// <summary>
                /// Direction detection yes/no
                /// </summary>
                public bool UseDD {
                    get { return _UseDD; }
                    set { _UseDD = value; }
                }

                /// <summary>
                /// Checks if value 1 (D2) is between min and max
                /// </summary>
                public int DD_Val1_Min {
                    get { return _DD_Val1_Min; }
                    set { _DD_Val1_Min = value; }
                }

                /// <summary>
                /// Checks if value 1 (D2) is between min and max
                /// </summary>
                public int DD_Val1_Max {
                    get { return _DD_Val1_Max; }
                    set { _DD_Val1_Max = value; }
                }

                /// <summary>
                /// Checks if value 2 (D3) is between min and max
                /// </summary>
                public int DD_Val2_Min {
                    get { return _DD_Val2_Min; }
                    set { _DD_Val2_Min = value; }
                }

                /// <summary>
                /// Checks if value 2 (D3) is between min and max
                /// </summary>
                public int DD_Val2_Max {
                    get { return _DD_Val2_Max; }
                    set { _DD_Val2_Max = value; }
                }

                /// <summary>
                /// Checks if value 3 (AutoScanReg) is between min and max
                /// </summary>
                public int DD_Val3_Min {
                    get { return _DD_Val3_Min; }
                    set { _DD_Val3_Min = value; }
                }

                /// <summary>
                /// Checks if value 3 (AutoScanReg) is between min and max
                /// </summary>
                public int DD_Val3_Max {
                    get { return _DD_Val3_Max; }
                    set { _DD_Val3_Max = value; }
                }

                /// <summary>
                /// Checks if value 4 (LowerStart) is between min and max
                /// </summary>
                public int DD_Val4_Min {
                    get { return _DD_Val4_Min; }
                    set { _DD_Val4_Min = value; }
                }

                /// <summary>
                /// Checks if value 4 (LowerStart) is between min and max
                /// </summary>
                public int DD_Val4_Max {
                    get { return _DD_Val4_Max; }
                    set { _DD_Val4_Max = value; }
                }

                /// <summary>
                /// Checks if value 5 (LowerMot) is between min and max
                /// </summary>
                public int DD_Val5_Min {
                    get { return _DD_Val5_Min; }
                    set { _DD_Val5_Min = value; }
                }

                /// <summary>
                /// Checks if value 5 (LowerMot) is between min and max
                /// </summary>
                public int DD_Val5_Max {
                    get { return _DD_Val5_Max; }
                    set { _DD_Val5_Max = value; }
                }
            }

            /// <summary>
            /// The erase coordinates are uint and cannot be negative, while ChipReaderPos, PortNr
            /// and Baudrate are int. The outer constructor assigns int constants such as
            /// Std_SmartEraseYEnd to the uint properties, which compiles because those constants
            /// are non-negative.
            /// </summary>
            private SmartTextFragment _ValidityText;
            private SmartTextFragment _InvalidText;
            private DirectionDetection _DD_Settings;
            private List<SmartTextFragment> _AdditionalText;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private int _ChipReaderPos;
            private int _PortNr;

            private int _Baudrate;

            /// <summary>
            /// Text to output for validation
            /// </summary>
            public SmartTextFragment ValidityText {
                get { return _ValidityText; }
                set { _ValidityText = value; }
            }

            /// <summary>
            /// Text to output when a custom defines invalid must be output
            /// </summary>
            public SmartTextFragment InvalidText {
                get { return _InvalidText; }
                set { _InvalidText = value; }
            }

            /// <summary>
            /// Settings for the direction detection
            /// </summary>
            public DirectionDetection DD_Settings {
                get { return _DD_Settings; }
                set { _DD_Settings = value; }
            }

            /// <summary>
            /// Additional texts to be output, i.e. built from database fields
            /// </summary>
            public List<SmartTextFragment> AdditionalText {
                get { return _AdditionalText; }
                set { _AdditionalText = value; }
            }

            /// <summary>
            /// Start X Position of the eraser area
            /// </summary>
            public uint EraseXStart {
                get { return _EraseXStart; }
                set { _EraseXStart = value; }
            }

            /// <summary>
            /// End X Position of the eraser area
            /// </summary>
            public uint EraseXEnd {
                get { return _EraseXEnd; }
                set { _EraseXEnd = value; }
            }

            /// <summary>
            /// Start Y Position of the eraser area
            /// </summary>
            public uint EraseYStart {
                get { return _EraseYStart; }
                set { _EraseYStart = value; }
            }

            /// <summary>
            /// End Y Position of the eraser area
            /// </summary>
            public uint EraseYEnd {
                get { return _EraseYEnd; }
                set { _EraseYEnd = value; }
            }

            /// <summary>
            /// Position of the readers RF field, relative to 
            /// the opening of the card hopper
            /// </summary>
            public int ChipReaderPos {
                get { return _ChipReaderPos; }
                set { _ChipReaderPos = value; }
            }

            /// <summary>
            /// COM port number used by the Indigo Smart
            /// </summary>
            public int PortNr {
                get { return _PortNr; }
                set { _PortNr = value; }
            }
            public int Baudrate {
                get { return _Baudrate; }
                set { _Baudrate = value; }
            }

            /// <summary>
            /// Creates both fragments, the DD settings and an empty fragment list. Because
            /// AdditionalText starts as an empty list rather than null, CopyData can call Clear and
            /// Add on it directly.
            /// </summary>
            public PrinterSmart() {
                _ValidityText = new SmartTextFragment();
                _InvalidText = new SmartTextFragment();
                _DD_Settings = new DirectionDetection();
                _AdditionalText = new List<SmartTextFragment>();
            }

            /// <summary>
            /// Finalizer: drops the fragment and DD references, nulls each list slot through
            /// ClearAdditionalText, then drops the list itself.
            /// </summary>
            ~PrinterSmart() {
                _ValidityText = null;
                _InvalidText = null;
                _DD_Settings = null;
                ClearAdditionalText();
                _AdditionalText = null;
            }

            /// <summary>
            /// Sets each slot to null but leaves Count unchanged: a list of 3 fragments still has
            /// Count 3 afterwards, holding three nulls. Its only caller is the finalizer, just
            /// before the list reference is dropped.
            /// </summary>
            private void ClearAdditionalText() {
                for (int i = 0; i < _AdditionalText.Count; i++) {
                    _AdditionalText[i] = null;
                }
            }
        }

        /// <summary>
        /// Same layout as PrinterSmart, but with a string port name and configuration instead of a
        /// number, a list of images to print, a DD_Type in its DD class, and three booleans for the
        /// display and card handling.
        /// </summary>
        public class PrinterEasyPrinter {

            /// <summary>
            /// Direction detection settings
            /// </summary>
            public class EasyDirectionDetection {
                /// <summary>
                /// Same five min/max pairs as the Smart DD class, plus DD_Type. Neither class
                /// checks DD_Type against any range, so values other than 0 and 1 are stored as
                /// given.
                /// </summary>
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

                /// <summary>
                /// Direction detection yes/no
                /// </summary>
                public bool UseDD {
                    get { return _UseDD; }
                    set { _UseDD = value; }
                }

                /// <summary>
                /// Direction detection method 
                /// 0 = Detection via footpulses
                /// 1 = Detection via movement time
                /// </summary>
                public int DD_Type {
                    get { return _DD_Type; }
                    set { _DD_Type = value; }
                }

                /// <summary>
                /// Checks if detection time of top footpoints is between min and max
                /// </summary>
                public int DD_Val1_Min {
                    get { return _DD_Val1_Min; }
                    set { _DD_Val1_Min = value; }
                }

                /// <summary>
                /// Checks if detection time of top footpoints is between min and max
                /// </summary>
                public int DD_Val1_Max {
                    get { return _DD_Val1_Max; }
                    set { _DD_Val1_Max = value; }
                }

                /// <summary>
                /// Checks if detection time of top middle point is between min and max
                /// </summary>
                public int DD_Val2_Min {
                    get { return _DD_Val2_Min; }
                    set { _DD_Val2_Min = value; }
                }

                /// <summary>
                /// Checks if detection time of top middle point is between min and max
                /// </summary>
                public int DD_Val2_Max {
                    get { return _DD_Val2_Max; }
                    set { _DD_Val2_Max = value; }
                }

                /// <summary>
                /// Checks if detection time of top last footpoints is between min and max
                /// </summary>
                public int DD_Val3_Min {
                    get { return _DD_Val3_Min; }
                    set { _DD_Val3_Min = value; }
                }

                /// <summary>
                /// Checks if detection time of top last footpoints is between min and max
                /// </summary>
                public int DD_Val3_Max {
                    get { return _DD_Val3_Max; }
                    set { _DD_Val3_Max = value; }
                }

                /// <summary>
                /// Checks if detection time of lower footpoints is between min and max
                /// </summary>
                public int DD_Val4_Min {
                    get { return _DD_Val4_Min; }
                    set { _DD_Val4_Min = value; }
                }

                /// <summary>
                /// Checks if detection time of lower footpoints is between min and max
                /// </summary>
                public int DD_Val4_Max {
                    get { return _DD_Val4_Max; }
                    set { _DD_Val4_Max = value; }
                }

                /// <summary>
                /// Checks if value 5 (TA) is between min and max
                /// </summary>
                public int DD_Val5_Min {
                    get { return _DD_Val5_Min; }
                    set { _DD_Val5_Min = value; }
                }

                /// <summary>
                /// Checks if value 5 (TA) is between min and max
                /// </summary>
                public int DD_Val5_Max {
                    get { return _DD_Val5_Max; }
                    set { _DD_Val5_Max = value; }
                }
            }

            /// <summary>
            /// Two lists, AdditionalText and ImagesToPrint, are created by the constructor.
            /// CopyData, ConfigDifferent and the finalizer all rely on both lists being non-null.
            /// </summary>
            private EasyPrinterTextFragment _ValidityText;
            private EasyPrinterTextFragment _InvalidText;
            private EasyDirectionDetection _DD_Settings;
            private List<EasyPrinterTextFragment> _AdditionalText;
            private List<EasyPrinterImageFragmet> _ImagesToPrint;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private string _PortName;
            private string _PortConfig;
            private bool _UserDisplay;
            private bool _CardFromHopper;
            private bool _ReaderInPeripherialPosition;

            /// <summary>
            /// Text to output for validation
            /// </summary>
            public EasyPrinterTextFragment ValidityText {
                get { return _ValidityText; }
                set { _ValidityText = value; }
            }

            /// <summary>
            /// Text to output when a custom defines invalid must be output
            /// </summary>
            public EasyPrinterTextFragment InvalidText {
                get { return _InvalidText; }
                set { _InvalidText = value; }
            }

            /// <summary>
            /// Settings for the direction detection
            /// </summary>
            public EasyDirectionDetection DD_Settings {
                get { return _DD_Settings; }
                set { _DD_Settings = value; }
            }

            /// <summary>
            /// Additional texts to be output, i.e. built from database fields
            /// </summary>
            public List<EasyPrinterTextFragment> AdditionalText {
                get { return _AdditionalText; }
                set { _AdditionalText = value; }
            }

            /// <summary>
            /// Images to be printed, i.e. built from database fields
            /// </summary>
            public List<EasyPrinterImageFragmet> ImagesToPrint {
                get { return _ImagesToPrint; }
                set { _ImagesToPrint = value; }
            }

            /// <summary>
            /// Start X Position of the eraser area
            /// </summary>
            public uint EraseXStart {
                get { return _EraseXStart; }
                set { _EraseXStart = value; }
            }

            /// <summary>
            /// End X Position of the eraser area
            /// </summary>
            public uint EraseXEnd {
                get { return _EraseXEnd; }
                set { _EraseXEnd = value; }
            }

            /// <summary>
            /// Start Y Position of the eraser area
            /// </summary>
            public uint EraseYStart {
                get { return _EraseYStart; }
                set { _EraseYStart = value; }
            }

            /// <summary>
            /// End Y Position of the eraser area
            /// </summary>
            public uint EraseYEnd {
                get { return _EraseYEnd; }
                set { _EraseYEnd = value; }
            }

            /// <summary>
            /// Port used by the Indigo Easy
            /// </summary>
            public string PortName {
                get { return _PortName; }
                set { _PortName = value; }
            }
            public string PortConfig {
                get { return _PortConfig; }
                set { _PortConfig = value; }
            }

            /// <summary>
            /// Should VELSATO use the peripheral display (ALogic Displayz)
            /// </summary>
            public bool UserDisplay {
                get { return _UserDisplay; }
                set { _UserDisplay = value; }
            }

            /// <summary>
            /// Workaround for the Visual e.Printer 1 : Need to know if the 
            /// card is output at front or backside. Serial number depends on it.
            /// </summary>
            public bool CardFromHopper {
                get { return _CardFromHopper; }
                set { _CardFromHopper = value; }
            }

            /// <summary>The e.Printer 1 reader may sits in the printer or at the
            /// peripheral port user display.
            /// </summary>
            public bool ReaderInPeripherialPosition {
                get { return _ReaderInPeripherialPosition; }
                set { _ReaderInPeripherialPosition = value; }
            }

            /// <summary>
            /// Creates both fragments, the DD settings and both lists. It also sets the two
            /// card-handling flags to false explicitly, the value a bool field already has.
            /// </summary>
            public PrinterEasyPrinter() {
                _ValidityText = new EasyPrinterTextFragment();
                _InvalidText = new EasyPrinterTextFragment();
                _DD_Settings = new EasyDirectionDetection();
                _AdditionalText = new List<EasyPrinterTextFragment>();
                _ImagesToPrint = new List<EasyPrinterImageFragmet>();
                _CardFromHopper = false;
                _ReaderInPeripherialPosition = false;
            }

            /// <summary>
            /// Finalizer: clears every slot of both lists through the helpers and then drops all
            /// the references.
            /// </summary>
            ~PrinterEasyPrinter() {
                _ValidityText = null;
                _InvalidText = null;
                _DD_Settings = null;
                ClearAdditionalText();
                _AdditionalText = null;
                ClearImagesToPrint();
                _ImagesToPrint = null;
            }

            /// <summary>
            /// Nulls each text slot and keeps Count unchanged, like the Smart version. It is called
            /// only from the finalizer.
            /// </summary>
            private void ClearAdditionalText() {
                for (int i = 0; i < _AdditionalText.Count; i++) {
                    _AdditionalText[i] = null;
                }
            }

            /// <summary>
            /// The image-list counterpart of ClearAdditionalText; it leaves Count unchanged as
            /// well.
            /// </summary>
            private void ClearImagesToPrint() {
                for (int i = 0; i < _ImagesToPrint.Count; i++) {
                    _ImagesToPrint[i] = null;
                }
            }
        }

        /// <summary>
        /// Set up like PrinterEasyPrinter, but without images, DD_Type or the display flags, and
        /// with UsePartialErase added. The validity and invalid texts reuse EasyPrinterTextFragment
        /// while AdditionalText holds CXoneTextFragment, so code that walks all texts of this
        /// printer meets two fragment types.
        /// </summary>
        public class PrinterCXone {

            /// <summary>
            /// Direction detection settings
            /// </summary>
            public class CXoneDirectionDetection {
                /// <summary>
                /// Five min/max pairs and UseDD, the same shape as the Smart DD class, with no
                /// DD_Type.
                /// </summary>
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

                /// <summary>
                /// Direction detection yes/no
                /// </summary>
                public bool UseDD {
                    get { return _UseDD; }
                    set { _UseDD = value; }
                }

                /// <summary>
                /// Checks if value 1 (Raise) is between min and max
                /// </summary>
                public int DD_Val1_Min {
                    get { return _DD_Val1_Min; }
                    set { _DD_Val1_Min = value; }
                }

                /// <summary>
                /// Checks if value 1 (Raise) is between min and max
                /// </summary>
                public int DD_Val1_Max {
                    get { return _DD_Val1_Max; }
                    set { _DD_Val1_Max = value; }
                }

                /// <summary>
                /// Checks if value 2 (Lower) is between min and max
                /// </summary>
                public int DD_Val2_Min {
                    get { return _DD_Val2_Min; }
                    set { _DD_Val2_Min = value; }
                }

                /// <summary>
                /// Checks if value 2 (Lower) is between min and max
                /// </summary>
                public int DD_Val2_Max {
                    get { return _DD_Val2_Max; }
                    set { _DD_Val2_Max = value; }
                }

                /// <summary>
                /// Checks if value 3 (Scan) is between min and max
                /// </summary>
                public int DD_Val3_Min {
                    get { return _DD_Val3_Min; }
                    set { _DD_Val3_Min = value; }
                }

                /// <summary>
                /// Checks if value 3 (Scan) is between min and max
                /// </summary>
                public int DD_Val3_Max {
                    get { return _DD_Val3_Max; }
                    set { _DD_Val3_Max = value; }
                }

                /// <summary>
                /// Checks if value 4 (A1) is between min and max
                /// </summary>
                public int DD_Val4_Min {
                    get { return _DD_Val4_Min; }
                    set { _DD_Val4_Min = value; }
                }

                /// <summary>
                /// Checks if value 4 (A1) is between min and max
                /// </summary>
                public int DD_Val4_Max {
                    get { return _DD_Val4_Max; }
                    set { _DD_Val4_Max = value; }
                }

                /// <summary>
                /// Checks if value 5 (A2) is between min and max
                /// </summary>
                public int DD_Val5_Min {
                    get { return _DD_Val5_Min; }
                    set { _DD_Val5_Min = value; }
                }

                /// <summary>
                /// Checks if value 5 (A2) is between min and max
                /// </summary>
                public int DD_Val5_Max {
                    get { return _DD_Val5_Max; }
                    set { _DD_Val5_Max = value; }
                }
            }

            /// <summary>
            /// The field types match the properties below: EasyPrinterTextFragment for the two
            /// fixed texts and a list of CXoneTextFragment for the extra ones.
            /// </summary>
            private EasyPrinterTextFragment _ValidityText;
            private EasyPrinterTextFragment _InvalidText;
            private CXoneDirectionDetection _DD_Settings;
            private List<CXoneTextFragment> _AdditionalText;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;
            private string _PortName;
            private string _PortConfig;
            private bool _UsePartialErase;

            /// <summary>
            /// Text to output for validation
            /// </summary>
            public EasyPrinterTextFragment ValidityText {
                get { return _ValidityText; }
                set { _ValidityText = value; }
            }

            /// <summary>
            /// Text to output when a custom defines invalid must be output
            /// </summary>
            public EasyPrinterTextFragment InvalidText {
                get { return _InvalidText; }
                set { _InvalidText = value; }
            }

            /// <summary>
            /// Settings for the direction detection
            /// </summary>
            public CXoneDirectionDetection DD_Settings {
                get { return _DD_Settings; }
                set { _DD_Settings = value; }
            }

            /// <summary>
            /// Additional texts to be output, i.e. built from database fields
            /// </summary>
            public List<CXoneTextFragment> AdditionalText {
                get { return _AdditionalText; }
                set { _AdditionalText = value; }
            }

            /// <summary>
            /// Start X Position of the eraser area
            /// </summary>
            public uint EraseXStart {
                get { return _EraseXStart; }
                set { _EraseXStart = value; }
            }

            /// <summary>
            /// End X Position of the eraser area
            /// </summary>
            public uint EraseXEnd {
                get { return _EraseXEnd; }
                set { _EraseXEnd = value; }
            }

            /// <summary>
            /// Start Y Position of the eraser area
            /// </summary>
            public uint EraseYStart {
                get { return _EraseYStart; }
                set { _EraseYStart = value; }
            }

            /// <summary>
            /// End Y Position of the eraser area
            /// </summary>
            public uint EraseYEnd {
                get { return _EraseYEnd; }
                set { _EraseYEnd = value; }
            }

            /// <summary>
            /// Port used by the CXone printer
            /// </summary>
            public string PortName {
                get { return _PortName; }
                set { _PortName = value; }
            }
            public string PortConfig {
                get { return _PortConfig; }
                set { _PortConfig = value; }
            }

            /// <summary>
            /// Specifies if VELSATO should try partial erase of CXone_2 printers. 
            /// </summary>
            public bool UsePartialErase {
                get { return _UsePartialErase; }
                set { _UsePartialErase = value; }
            }

            /// <summary>
            /// Creates both fragments, the DD settings and an empty CXoneTextFragment list.
            /// CopyData and ConfigDifferent depend on the list existing.
            /// </summary>
            public PrinterCXone() {
                _ValidityText = new EasyPrinterTextFragment();
                _InvalidText = new EasyPrinterTextFragment();
                _DD_Settings = new CXoneDirectionDetection();
                _AdditionalText = new List<CXoneTextFragment>();
            }

            ~PrinterCXone() {
                _ValidityText = null;
                _InvalidText = null;
                _DD_Settings = null;
                ClearAdditionalText();
                _AdditionalText = null;
            }

            /// <summary>
            /// Nulls each slot without removing it, as in the other printer classes. It is called
            /// from the finalizer before the list is dropped.
            /// </summary>
            private void ClearAdditionalText() {
                for (int i = 0; i < _AdditionalText.Count; i++) {
                    _AdditionalText[i] = null;
                }
            }
        }

        /// <summary>
        /// This is the printer configuration for the Indigo Mars
        /// </summary>
        public class PrinterMars {
            /// <summary>
            /// The only printer section without port or DD settings. Its fragments carry TextXZoom,
            /// TextYZoom and TextPitch instead of FontSize, and PrintEnergy is an int, so negative
            /// values are stored as given.
            /// </summary>
            private MarsTextFragment _ValidityText;
            private MarsTextFragment _InvalidText;
            private List<MarsTextFragment> _AdditionalText;
            private int _PrintEnergy;
            private uint _EraseXStart;
            private uint _EraseXEnd;
            private uint _EraseYStart;
            private uint _EraseYEnd;

            /// <summary>
            /// Text to output for validation
            /// </summary>
            public MarsTextFragment ValidityText {
                get { return _ValidityText; }
                set { _ValidityText = value; }
            }

            /// <summary>
            /// Text to output when a custom defines invalid must be output
            /// </summary>
            public MarsTextFragment InvalidText {
                get { return _InvalidText; }
                set { _InvalidText = value; }
            }

            /// <summary>
            /// Additional texts to be output, i.e. built from database fields
            /// </summary>
            public List<MarsTextFragment> AdditionalText {
                get { return _AdditionalText; }
                set { _AdditionalText = value; }
            }

            /// <summary>
            /// Energy used by Mars printing
            /// </summary>
            public int PrintEnergy {
                get { return _PrintEnergy; }
                set { _PrintEnergy = value; }
            }

            /// <summary>
            /// Start X Position of the eraser area
            /// </summary>
            public uint EraseXStart {
                get { return _EraseXStart; }
                set { _EraseXStart = value; }
            }

            /// <summary>
            /// End X Position of the eraser area
            /// </summary>
            public uint EraseXEnd {
                get { return _EraseXEnd; }
                set { _EraseXEnd = value; }
            }

            /// <summary>
            /// Start Y Position of the eraser area
            /// </summary>
            public uint EraseYStart {
                get { return _EraseYStart; }
                set { _EraseYStart = value; }
            }

            /// <summary>
            /// End Y Position of the eraser area
            /// </summary>
            public uint EraseYEnd {
                get { return _EraseYEnd; }
                set { _EraseYEnd = value; }
            }

            /// <summary>
            /// Creates both fragments and an empty list. This lets HandleUnknownElements write into
            /// ValidityText and InvalidText while a PrinterMars is still being read.
            /// </summary>
            public PrinterMars() {
                _ValidityText = new MarsTextFragment();
                _InvalidText = new MarsTextFragment();
                _AdditionalText = new List<MarsTextFragment>();
            }

            ~PrinterMars() {
                _ValidityText = null;
                _InvalidText = null;
                ClearAdditionalText();
                _AdditionalText = null;
            }

            /// <summary>
            /// Nulls each Mars fragment slot and leaves Count unchanged; it is called from the
            /// finalizer only.
            /// </summary>
            private void ClearAdditionalText() {
                for (int i = 0; i < _AdditionalText.Count; i++) {
                    _AdditionalText[i] = null;
                }
            }
        }

        /// <summary>
        /// UseOdbc is a plain flag. The command, connection name and column names are strings that
        /// CheckValidConfiguration turns from null back into their Std_ defaults.
        /// </summary>
        public class ODBC {
            private bool _UseOdbc;
            private string _ODBC_ConnectionName;
            private string _ODBC_Command;
            private string _CardStateColumnName;
            private string _MensaColumnName;
            private string _SetDbData;


            public bool UseOdbc {
                get { return _UseOdbc; }
                set { _UseOdbc = value; }
            }
            public string ODBC_ConnectionName {
                get { return _ODBC_ConnectionName; }
                set { _ODBC_ConnectionName = value; }
            }
            public string ODBC_Command {
                get { return _ODBC_Command; }
                set { _ODBC_Command = value; }
            }
            public string CardStateColumnName {
                get { return _CardStateColumnName; }
                set { _CardStateColumnName = value; }
            }
            public string MensaColumnName {
                get { return _MensaColumnName; }
                set { _MensaColumnName = value; }
            }
            public string SetDbData {
                get { return _SetDbData; }
                set { _SetDbData = value; }
            }

            public ODBC() {
            }
        }

        /// <summary>
        /// Six free-text strings. The outer constructor sets them all to empty, and
        /// CheckValidConfiguration maps null back to empty, so none of them is null after that
        /// check.
        /// </summary>
        public class DisplaySettings {
            private string _TextCardPrinted;
            private string _TextDatabaseQuery;
            private string _TextInvalidCard;
            private string _TextPrintCard;
            private string _TextReadCard;
            private string _TextWaitForCard;

            public string TextCardPrinted {
                get { return _TextCardPrinted; }
                set { _TextCardPrinted = value; }
            }
            public string TextDatabaseQuery {
                get { return _TextDatabaseQuery; }
                set { _TextDatabaseQuery = value; }
            }
            public string TextInvalidCard {
                get { return _TextInvalidCard; }
                set { _TextInvalidCard = value; }
            }
            public string TextPrintCard {
                get { return _TextPrintCard; }
                set { _TextPrintCard = value; }
            }
            public string TextReadCard {
                get { return _TextReadCard; }
                set { _TextReadCard = value; }
            }
            public string TextWaitForCard {
                get { return _TextWaitForCard; }
                set { _TextWaitForCard = value; }
            }
        }

        #endregion
    }
}
