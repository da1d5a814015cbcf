/*
 * Plain data classes that describe print layout fragments, links between card memory and web
 * service fields, and terminal, web service and mail settings. Each class keeps its state in
 * public read/write properties or fields and has a parameterless constructor that sets defaults,
 * so an instance can be created empty and filled member by member. The fragment types form a
 * hierarchy: BasicFragment carries name, position and source flag, BasicTextFragment and
 * BasicImageFragmet add text or image data, and the printer-specific subclasses add font size or
 * zoom settings. ValidationAdmin owns its own SmtpClientConfig, created in its constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;

using VELSATO.RFID;
using VELSATO.Printer;
using VELSATO.WebService;

namespace VELSATO.Files
{
    /// <summary>
    /// Root of every layout fragment. The constructor sets only the name and the source flag, so
    /// XPos and YPos stay 0 unless a caller or a subclass constructor assigns them.
    /// </summary>
    public class BasicFragment
    {
        public const string Std_FragmentName = "";
        public const bool Std_SourceDB = false;

        /// <summary>
        /// Protected rather than private so subclass constructors, such as BasicImageFragmet's, can
        /// set position and name fields directly without going through the properties.
        /// </summary>
        protected string _Name;
        protected uint _XPos;
        protected uint _YPos;
        protected bool _SourceDB;

        public BasicFragment()
        {
            _Name = Std_FragmentName;
            _SourceDB = Std_SourceDB;
        }

        /// <summary>
        /// Returns the fragment's Name, so the fragment shows as its name wherever it is turned
        /// into text. If Name was set to null, this returns null.
        /// </summary>
        public override string ToString()
        {
            return _Name;
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public UInt32 XPos
        {
            get { return _XPos; }
            set { _XPos = value; }
        }

        public UInt32 YPos
        {
            get { return _YPos; }
            set { _YPos = value; }
        }

        public bool SourceDB
        {
            get { return _SourceDB; }
            set { _SourceDB = value; }
        }
    }

    /// <summary>
    /// Text-based fragment. FixText and PrintCondition start as empty strings, not null, while
    /// Landscape and Rotate180Degrees keep their default false until set.
    /// </summary>
    public class BasicTextFragment : BasicFragment
    {
        public const string Std_TextFragmentFixText = "";

        private string _FixText;
        private bool _Landscape;
        private bool _Rotate180Degrees;
        private string _PrintCondition;

        public BasicTextFragment()
        {
            _FixText = Std_TextFragmentFixText;
            _PrintCondition = String.Empty;
        }

        public String FixText
        {
            get { return _FixText; }
            set { _FixText = value; }
        }

        public bool Landscape
        {
            get { return _Landscape; }
            set { _Landscape = value; }
        }

        public bool Rotate180Degrees
        {
            get { return _Rotate180Degrees; }
            set { _Rotate180Degrees = value; }
        }
        public String PrintCondition
        {
            get { return _PrintCondition; }
            set { _PrintCondition = value; }
        }
    }

    public class SmartTextFragment:BasicTextFragment
    {
        /// <summary>
        /// FontSize is declared separately in each printer subclass instead of in
        /// BasicTextFragment. Code holding a BasicTextFragment must cast to the concrete type to
        /// reach it. It starts at the PrinterFonts zero value, because the constructor assigns
        /// nothing.
        /// </summary>
        private PrinterFonts _FontSize;
        public SmartTextFragment():base()
        {

        }

        public PrinterFonts FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

    }

    public class EasyPrinterTextFragment : BasicTextFragment
    {
        /// <summary>
        /// Separate FontSize field with the same shape as the one in SmartTextFragment. It starts
        /// at the enum's zero value.
        /// </summary>
        private PrinterFonts _FontSize;
        public EasyPrinterTextFragment()
            : base()
        {

        }

        public PrinterFonts FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
    }
    
    public class CXoneTextFragment : BasicTextFragment
    {
        /// <summary>
        /// Separate FontSize field for this subclass. It starts at the enum's zero value.
        /// </summary>
        private PrinterFonts _FontSize;
        public CXoneTextFragment() : base()
        {

        }

        public PrinterFonts FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
    }

    public class MarsTextFragment : BasicTextFragment
    {
        /// <summary>
        /// The constructor assigns nothing, so zoom and pitch all start at 0.
        /// </summary>
        private uint _TextXZoom;
        private uint _TextYZoom;
        private uint _TextPitch;
        
        public MarsTextFragment():base()
        {

        }

        public UInt32 TextXZoom
        {
            get { return _TextXZoom; }
            set { _TextXZoom = value; }
        }

        public UInt32 TextYZoom
        {
            get { return _TextYZoom; }
            set { _TextYZoom = value; }
        }
        public UInt32 TextPitch
        {
            get { return _TextPitch; }
            set { _TextPitch = value; }
        }
    }

    /// <summary>
    /// Image fragment. Rotation uses System.Drawing's RotateFlipType, so one value can describe
    /// both a rotation and a flip.
    /// </summary>
    public class BasicImageFragmet: BasicFragment
    {
        private string _Filename;
        private RotateFlipType _Rotation;

        private UInt32 _Width;
        private UInt32 _Height;
        private string _PrintCondition;

        public BasicImageFragmet():base()
        {
            _Filename = String.Empty;
            _Rotation = RotateFlipType.RotateNoneFlipNone;

			// Overrides BasicFragment's zero position. A new image fragment therefore starts at
			// (1,1) with size 5 by 5.
			_XPos = 1;
			_YPos = 1;
			_Width = 5;
			_Height = 5;
            _PrintCondition = String.Empty;
		}

        public String Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public RotateFlipType Rotation
        {
            get { return _Rotation; }
            set { _Rotation = value; }
        }

        public UInt32 Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        public UInt32 Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        public String PrintCondition
        {
            get { return _PrintCondition; }
            set { _PrintCondition = value; }
        }
    }

    /// <summary>
    /// Adds no members. It differs from BasicImageFragmet only by its runtime type.
    /// </summary>
    public class EasyPrinterImageFragmet : BasicImageFragmet
    {
        public EasyPrinterImageFragmet():base()
        {

        }
    }

    /// <summary>
    /// Adds no members. It differs from BasicImageFragmet only by its runtime type.
    /// </summary>
    public class SmartPrinterImageFragmet : BasicImageFragmet
    {
        public SmartPrinterImageFragmet()
            : base()
        {

        }
    }

    /// <summary>
    /// Pairs one card memory field with one web service request field, so a list of entries can say
    /// which card value corresponds to which request field.
    /// </summary>
    public class ValidationDataLinkEntry
    {
        private ValidationDataField _CardMemory;
        private CardByIDRequestType _DatabaseField;

        public ValidationDataField CardMemory
        {
            get { return _CardMemory; }
            set { _CardMemory = value; }
        }
        public CardByIDRequestType DatabaseField
        {
            get { return _DatabaseField; }
            set { _DatabaseField = value; }
        }
        public ValidationDataLinkEntry()
        {
            // The parameterless constructor links CardNr to rfIDField.
            _CardMemory = ValidationDataField.CardNr;
            _DatabaseField = CardByIDRequestType.rfIDField;
        }

        public ValidationDataLinkEntry(ValidationDataField ChipField, CardByIDRequestType WsField)
        {
            _CardMemory = ChipField;
            _DatabaseField = WsField;
        }
    }

    /// <summary>
    /// Holds two texts, DatabaseValidityText and ConvertedCardText, each defaulting to its Std_
    /// constant. This class itself does no matching or replacing.
    /// </summary>
    public class UnlimitedCardReplacement
    {
        public const String Std_DatabaseValidityText = "31.12.2200";
        public const String Std_ConvertedCardText = "Unbefristet";

        private String _DatabaseValidityText;
        private String _ConvertedCardText;

        public UnlimitedCardReplacement()
        {
            _DatabaseValidityText = Std_DatabaseValidityText;
            _ConvertedCardText = Std_ConvertedCardText;
        }

        public String DatabaseValidityText
        {
            get { return _DatabaseValidityText; }
            set { _DatabaseValidityText = value; }
        }
        public String ConvertedCardText
        {
            get { return _ConvertedCardText; }
            set { _ConvertedCardText = value; }
        }
    }

    /// <summary>
    /// Web service connection settings. The empty constructor leaves every string null rather than
    /// empty, both flags false, and WebServiceType at its enum zero value.
    /// </summary>
    public class WebService
    {
        /// <summary>
        /// A string, not a bool, despite holding a use/don't-use setting.
        /// </summary>
        private String _UseWebService;
        private String _WebUrl;
        private String _WebUser;
        private String _WebPwd;

        private bool _UseMensa;
        private bool _UseHybridData;

        private WebServiceTypes _WebServiceType;

        public String UseWebService
        {
            get { return _UseWebService; }
            set { _UseWebService = value; }
        }
        public String WebUrl
        {
            get { return _WebUrl; }
            set { _WebUrl = value; }
        }

        public String WebUser
        {
            get { return _WebUser; }
            set { _WebUser = value; }
        }

        public String WebPwd
        {
            get { return _WebPwd; }
            set { _WebPwd = value; }
        }

        public bool UseMensa
        {
            get { return _UseMensa; }
            set { _UseMensa = value; }
        }

        public bool UseHybridData
        {
            get { return _UseHybridData; }
            set { _UseHybridData = value; }
        }

        public WebServiceTypes WebServiceType
        {
            get { return _WebServiceType; }
            set { _WebServiceType = value; }
        }

        public WebService()
        {
        }

    }

    /// <summary>
    /// Mail settings kept as public fields rather than properties. The constructor fills every
    /// field with a default.
    /// </summary>
    public class SmtpClientConfig
    {
        public int Port;
        public bool EnableSsl;
        public System.Net.Mail.SmtpDeliveryMethod DeliveryMethod;
        public bool UseDefaultCredentials;
        public string Host;
        public string User;
        public string Pwd;
        public string From;
        public string To;
        public SmtpClientConfig()
        {
            // Port 587 with EnableSsl true and Network delivery matches System.Net.Mail sending to
            // an SMTP server over the network, with the connection upgraded to TLS.
            Port = 587;
            EnableSsl = true;
            DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
            UseDefaultCredentials = false;

            Host = "bsmtp.telekom.at";
            User = "terminal.service@mailhost.example";
            Pwd = "";

            From = "terminal.service@mailhost.example";
            To = "terminal.service@mailhost.example";
        }
    }

    /// <summary>
    /// Terminal administration settings. Every field gets a value in the constructor, so a new
    /// instance has no null members.
    /// </summary>
    public class ValidationAdmin
    {
        private int _MouseDownTime;
        private String _ResetterConfig;
        /// <summary>
        /// Created empty in the constructor, so callers can add receivers straight away. The setter
        /// can still replace the list, including with null.
        /// </summary>
        private List<String> _ErrorMailReceiver;
        private String _TerminalName;
        private String _DbTestID;

        private bool _UseResetterInStateHandler;

        /// <summary>
        /// Has the default private accessibility. It is reachable only through the SmtpClient
        /// property.
        /// </summary>
        SmtpClientConfig _SmtpClient;

        public int MouseDownTime
        {
            get { return _MouseDownTime; }
            set { _MouseDownTime = value; }
        }

        public String ResetterConfig
        {
            get { return _ResetterConfig; }
            set { _ResetterConfig = value; }
        }

        public bool UseResetterInStateHandler
        {
            get { return _UseResetterInStateHandler; }
            set { _UseResetterInStateHandler = value; }
        }

        public List<String> ErrorMailReceiver
        {
            get { return _ErrorMailReceiver; }
            set { _ErrorMailReceiver = value; }
        }

        public String TerminalName
        {
            get { return _TerminalName; }
            set { _TerminalName = value; }
        }

        public String DbTestID
        {
            get { return _DbTestID; }
            set { _DbTestID = value; }
        }

        public SmtpClientConfig SmtpClient
        {
            get { return _SmtpClient; }
            set { _SmtpClient = value; }
        }
        public ValidationAdmin()
        {
            _MouseDownTime = 0;
            _ResetterConfig = "COM2:57600";
            _UseResetterInStateHandler = false;

            _ErrorMailReceiver = new List<string>();
            _TerminalName = "DRALEFEN-U Terminal T1";
            _DbTestID = "";
            // Each ValidationAdmin gets its own SmtpClientConfig, so changing one instance's mail
            // settings does not affect another's.
            _SmtpClient = new SmtpClientConfig();
        }
    }
}
