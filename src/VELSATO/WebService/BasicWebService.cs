/*
 * Defines the shared enums, a card-data holder and a base class for the card and person web
 * services. Each public operation on BasicWebService clears ErrorCode and ErrorMessage, calls the
 * ConfigureWebService hook, and returns a neutral default. A derived service overrides these
 * operations and the hook to do the real work. Query results live in a RecordList made by
 * InitializeData and are read through QueryData or QueryResults. LogIt creates a file logger on
 * first use if a ..\Logs folder exists, while the other log helpers write only once a logger is
 * present.
 */
using VELSATO;
using VELSATO.Database;
using VELSATO.WebService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;

namespace VELSATO.WebService
{
    /// <summary>
    /// The names count up from 0 in order, so VelsatoUnicard is 18. UniCardV2 then shares an
    /// existing value, and Ixnetia sets a new starting point.
    /// </summary>
    public enum WebServiceTypes
    {
        VelsatoUnicardWs = 0,
        UniCardServiceV2,
        CampusCardService,
        RalredorCampusCardService,
        StudierendenAusweisService,
        RewriteService,
        DbSvc,
        SoldaVia,
        TumBibService,
        Paycaso,
        URCardService,
        FENTAZAService,
        UCardService,
        TELDEVOService,
        SOLROLIAService,
        QUATALIN_WS,
        HsIxnetiaRestService,
        QUATALIN,
        VelsatoUnicard,
        // The service's name for UniCardServiceV2, the type the editor writes and offers the
        // search field for; one value, so the XML carries the first name.
        UniCardV2 = UniCardServiceV2,
        /// <summary>
        /// HsIxnetiaRestService is 16, so Ixnetia is 19, one past VelsatoUnicard at 18. The names
        /// after it run from 20 up to DbWebService at 27, so none of them shares a value with the
        /// first block.
        /// </summary>
        Ixnetia = HsIxnetiaRestService + 3,
        CampusCard,
        UniGarmeza,
        AlroTia,
        StudierendenAusweis,
        FENTAZA,
        Tallerio,
        WELTARIO,
        CyraVo,
        DbWebService
    }

    public enum RestErrors
    {
        NO_ERROR = 0,
        TIMEOUT,
        EXCEPTION,
        DATA_INVALID
    }

    /// <summary>
    /// Unlike RestErrors, the failures here are negative, so a single check for a value below zero
    /// catches both.
    /// </summary>
    public enum UriPictureErrors
    {
        NO_ERROR = 0,
        URI_ERROR = -1,
        PICT_ERROR = -2
    }

    public enum CardByIDRequestType
    {
        walletIDField = 0,
        chipIDField = 1,
        rfIDField = 2,
        // The names UniCardV2 compares with; the same values, so the XML carries the names above.
        WalletID = walletIDField,
        ChipID = chipIDField,
        /// <summary>
        /// CardNumber is 3, which skips 2 so that it does not share a value with rfIDField.
        /// </summary>
        CardNumber = 3
    }

    /// <summary>
    /// Every constructor sets all seven fields and fills any field not passed with an empty string.
    /// The properties therefore start as empty strings rather than null, unless null is passed in
    /// or set later.
    /// </summary>
    public class BasicCardData
    {
        private string _XmlData;
        private string _LibraryNumber;
        private string _Matrikelnummer;
        private string _CardUID;
        private string _personID;
        private string _cardType;
        private string _cardData;
        
        public BasicCardData()
        {
            _Matrikelnummer = "";
            _CardUID = "";
            _LibraryNumber = "";
            _XmlData = "";
            _personID = "";
            _cardData = "";
            _cardType = "";
        }

        public BasicCardData(string Martrikelnumber, string CardID)
        {
            _Matrikelnummer = Martrikelnumber;
            _CardUID = CardID;
            _LibraryNumber = "";
            _XmlData = "";
            _personID = "";
            _cardData = "";
            _cardType = "";
        }

        public BasicCardData(string Martrikelnumber, string CardID, string LibNumber)
        {
            _Matrikelnummer = Martrikelnumber;
            _CardUID = CardID;
            _LibraryNumber = LibNumber;
            _XmlData = "";
            _personID = "";
            _cardData = "";
            _cardType = "";
        }

        public BasicCardData(string Martrikelnumber, string CardID, string LibNumber, string PersonID, string CardType, string CardData, string XMLData)
        {
            _Matrikelnummer = Martrikelnumber;
            _CardUID = CardID;
            _LibraryNumber = LibNumber;
            _XmlData = XMLData;
            _personID = PersonID;
            _cardData = CardData;
            _cardType = CardType;
        }

        public string XmlData
        {
            get { return _XmlData; }
            set { _XmlData = value; }
        }

        public string LibraryNumber
        {
            get { return _LibraryNumber; }
            set { _LibraryNumber = value; }
        }

        public string Matrikelnummer
        {
            get { return _Matrikelnummer; }
            set { _Matrikelnummer = value; }
        }

        public string CardUID
        {
            get { return _CardUID; }
            set { _CardUID = value; }
        }

        public string PersonID
        {
            get { return _personID; }
            set { _personID = value; }
        }

        public string CardType
        {
           get { return  _cardType; }
           set { _cardType = value;}
        }

        public string CardData
        {
          get { return _cardData;}
          set { _cardData = value;}
        }

    }

    public class BasicWebService
    {
        protected string _WebUrl;
        protected string _WebUser;
        protected string _WebPassword;
        protected string _PathToGlobalConfig;
        protected string _CardID;
        protected string _CardType;
        protected bool _WebMensa;
        protected int _ErrorCode;
        protected string _ErrorMessage;
        protected CardByIDRequestType _RequestType;

        protected RecordList _QueryResults;

        private Logger _Log;

        protected int _MaxResultCount;
        private const string DELIMITER_TXT = "-------------------------------";

        public string PathToGlobalConfig
        {
            get { return _PathToGlobalConfig; }
            set { _PathToGlobalConfig = value; }
        }

        public string CardType
        {
            get { return _CardType; }
            set { _CardType = value; }
        }

        public bool WebMensa
        {
            get { return _WebMensa; }
            set { _WebMensa = value; }
        }

        public int ErrorCode
        {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }


        public CardByIDRequestType RequestType
        {
            get { return _RequestType; } 
            set { _RequestType = value; }
        }

        public List<RecordItem> QueryData
        {
            get { 
                    // Returns the items of the first record only, or null when there are no
                    // records. Any further records are reachable only through QueryResults.
                    if( _QueryResults.Records.Count > 0)
                        return  _QueryResults.Records[0].RecordItems;
                    return null;
                }
        }

        public RecordList QueryResults
        {
            get
            {
                return _QueryResults;
            }
        }

        public Logger Log
        {
            get { return _Log; }
            set { _Log = value; }
        }

        public int MaxResultCount
        {
            get { return _MaxResultCount; }
            set { _MaxResultCount = value; }
        }

        /// <summary>
        /// InitializeData is virtual, so a derived override runs here, before the derived
        /// constructor's body.
        /// </summary>
        public BasicWebService() 
        {
            InitializeData();
        }

        /// <summary>
        /// Sets the default state: empty connection and card strings, a fresh RecordList, no error,
        /// and a MaxResultCount of 10. QueryData reads _QueryResults.Records, so an override that
        /// does not call this base method must create the list itself.
        /// </summary>
        protected virtual void InitializeData()
        {
            this._WebUrl = "";
            this._WebUser = "";
            this._WebPassword = "";

            this._QueryResults = new RecordList();

            this._CardID = "";
            this._CardType = "";
            this._MaxResultCount = 10;

            this._ErrorCode = 0;
            this._ErrorMessage = "";
        }

        ~BasicWebService()
        {
            // Clears the stored records when the object is finalized.
            DeleteResults();
        }

        private void DeleteResults()
        {
            this._QueryResults.DeleteRecords();
        }

        /// <summary>
        /// GetValidDateString -- Function to override: Returns a valid date of Person data as SQL Date-String
        /// </summary>
        /// <param name="CardID"></param>
        /// <returns>GetValidDateString</returns>
        public virtual string GetValidDateString(string CardID)
        {
            string ValidaDateString = String.Empty;
            // The card ID is stored before ConfigureWebService runs, so a derived hook can read
            // _CardID. The base version returns an empty string.
            this._CardID = CardID;
            this._ErrorCode = 0;
            this._ErrorMessage = "";

            ConfigureWebService();
            return ValidaDateString;
        }

        /// <summary>
        /// The base version only resets the error state and runs the hook, then reports success.
        /// SearchClause is not used here.
        /// </summary>
        public virtual bool GetPersonData(string SearchClause)
        {
            this._ErrorCode = 0;
            this._ErrorMessage = "";

            ConfigureWebService();

            return true;
        }

        /// <summary>
        /// An empty hook that every base operation calls after clearing the error state. Derived
        /// services override it to set up their connection.
        /// </summary>
        protected virtual void ConfigureWebService()
        {
            
        }


        protected void LogIt(string Message)
        {
            // Limit Log message length to 250 characters
            if (Message.Length > 250)
                Message = Message.Substring(0, 250);

            // The logger is created on first use only if a Logs folder exists one level above the
            // working directory; otherwise nothing is written. It appends to DbSvcData.xml and
            // does not keep the file open.
            if ((null == _Log) && (System.IO.Directory.Exists("..\\Logs")))
            {
                _Log = new Logger();
                _Log.FileName = "..\\Logs\\DbSvcData.xml";
                _Log.KeepLogFileOpen = false;
                _Log.AppendToLogFile = true;
            }
            if (null != _Log)
            {
                _Log.LogToFile_Date(Message);
                // Logging stops after each message here, unlike LogItTime, which leaves the logger
                // running.
                _Log.StopLogging();
            }
        }

        /// <summary>
        /// Writes each property of the object as name=value, one per line, between two delimiter
        /// lines. TypeDescriptor reads the properties, so any object type works.
        /// </summary>
        protected void LogObjectDump(object dumpedObject)
        {
            LogItTime(String.Format(DELIMITER_TXT + Environment.NewLine));
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(dumpedObject)) 
            {
                string name = descriptor.Name;
                object value = descriptor.GetValue(dumpedObject);
                LogItTime(String.Format("{0}={1}" + Environment.NewLine, name, value));
            }
            LogItTime(String.Format(DELIMITER_TXT + Environment.NewLine));
        }

        protected void LogEnclosedString(string Message)
        {
            LogItTime(String.Format(DELIMITER_TXT + Environment.NewLine));
            LogItTime(Message + Environment.NewLine);
            LogItTime(String.Format(DELIMITER_TXT + Environment.NewLine));
        }

        /// <summary>
        /// Writes only when a logger already exists, set either by LogIt or through the Log
        /// property. It does not create a logger or shorten the message.
        /// </summary>
        protected void LogItTime(string Message)
        {
            if (null != _Log)
            {
                _Log.LogToFile_Date(Message);
            }
        }

        /// <summary>
        /// The base version returns null, meaning no photo. Derived services supply the image
        /// bytes.
        /// </summary>
        public virtual byte[] GetPhoto(string CardType, string personID)
        {
            this._ErrorCode = 0;
            this._ErrorMessage = "";

            ConfigureWebService();

            return null;
        }

        /// <summary>
        /// The base version reports success without storing the image.
        /// </summary>
        public virtual bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            bool success = true;

            this._ErrorCode = 0;
            this._ErrorMessage = "";

            ConfigureWebService();

            return success;
        }

        /// <summary>
        /// Like the other base operations, this reports success without sending any card data.
        /// </summary>
        public virtual bool SetCardData(BasicCardData CardData)
        {
            this._ErrorCode = 0;
            this._ErrorMessage = "";

            ConfigureWebService();
            return true;
        }

        public virtual bool SetValidationDone(string CardID)
        {
            this._ErrorCode = 0;
            this._ErrorMessage = "";
            ConfigureWebService();
            return true;
        }
    }
}
