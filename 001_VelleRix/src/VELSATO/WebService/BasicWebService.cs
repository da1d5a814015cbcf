/*
 * Holds card records and provides a base class for card web service clients. BasicCardData is a
 * plain holder of string fields for one card and its holder. BasicWebService keeps connection
 * settings, query results, error state and an optional logger. Each public operation resets the
 * error state, calls the ConfigureWebService hook and returns a fixed default. The hook does
 * nothing here, so the real behaviour comes from derived classes that override these virtual
 * methods.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELSATO.WebService
{
    public class BasicCardData
    {
        /// <summary>
        /// Every constructor sets all seven fields, and any field it is not given becomes an empty
        /// string; the setters, however, store whatever they receive, null included.
        /// </summary>
        private string _XmlData;
        private string _LibraryNumber;
        private string _Matrikelnummer;
        private string _CardUID;
        private string _personID;
        private string _cardType;
        private string _cardData;

        public BasicCardData()
        {
            // The chained assignment gives every field the same empty string, so a default-built
            // record has no null fields.
            _Matrikelnummer =
            _CardUID =
            _LibraryNumber = 
            _XmlData = 
            _personID =
            _cardData =
            _cardType = "";
        }

        public BasicCardData(string Martrikelnumber, string CardID)
        {
            _Matrikelnummer = Martrikelnumber;
            _CardUID = CardID;
            _LibraryNumber = _XmlData = _personID = _cardData = _cardType = "";

        }
        public BasicCardData(string Martrikelnumber, string CardID, string LibNumber)
        {
            _Matrikelnummer = Martrikelnumber;
            _CardUID = CardID;
            _LibraryNumber = LibNumber;
            _XmlData = _personID = _cardData = _cardType = "";
        }
        /// <summary>
        /// Stores each argument as given, without checks, so a null argument stays null in the
        /// record.
        /// </summary>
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
        public string XmlData { get { return _XmlData; } set { _XmlData = value; } }
        public string LibraryNumber {get { return _LibraryNumber; } set { _LibraryNumber = value; } }
        public string Matrikelnummer { get { return _Matrikelnummer; } set { _Matrikelnummer = value; } }
        public string CardUID { get { return _CardUID; } set { _CardUID = value; } }
        public string PersonID { get { return _personID; } set { _personID = value; } }
        public string CardType { get { return _cardType; } set { _cardType = value; } }
        public string CardData { get { return _cardData; } set { _cardData = value; } }
    }

	/// <summary>
	/// class for raw data from WebService
	/// </summary>
	public class BasicWebService
	{
        /// <summary>
        /// Separator line that LogObjectDump and LogEnclosedString write before and after each
        /// block.
        /// </summary>
        private const string DELIMITER_TXT = "-------------------------------";
		protected string			_WebUrl;
		protected string			_WebUser;
		protected string			_WebPassword;
        protected string _PathToGlobalConfig;
		protected string			_CardID;
        protected string _CardType;
        protected bool _WebMensa;
        /// <summary>
        /// Results of the last query; InitializeData creates the list and the finalizer empties it.
        /// </summary>
        protected RecordList _QueryResults;
        private Logger _Log;
        protected int _MaxResultCount;
        /// <summary>
        /// Zero means no error; each public operation resets it to 0, and ErrorMessage to empty,
        /// before the hook runs.
        /// </summary>
        protected int _ErrorCode;
        protected string _ErrorMessage;
        protected CardByIDRequestType _RequestType;

        public string PathToGlobalConfig { get { return _PathToGlobalConfig; } set { _PathToGlobalConfig = value; } }
        public string CardType { get { return _CardType; } set { _CardType = value; } }
        public bool WebMensa { get { return _WebMensa; } set { _WebMensa = value; } }
        public int ErrorCode { get { return _ErrorCode; } set { _ErrorCode = value; } }
        public string ErrorMessage { get { return _ErrorMessage; } set { _ErrorMessage = value; } }
        public CardByIDRequestType RequestType { get { return _RequestType; } set { _RequestType = value; } }
        public List<RecordItem> QueryData {
            get {
                // Returns the item list of the first record only, or null when there are no
                // records, so callers must check for null before iterating.
                if (_QueryResults.Records.Count > 0)
                    return _QueryResults.Records[0].RecordItems;
                else return null;
            } 
        }
        public RecordList QueryResults { get { return _QueryResults; } }
        public Logger Log { get { return _Log; } set { _Log = value; } }
        public int MaxResultCount { get { return _MaxResultCount; } set { _MaxResultCount = value; } }

		public BasicWebService()
		{
			// InitializeData is virtual, so an override in a derived class runs here, before that
			// derived class's constructor body.
			InitializeData();
		}
		
		/// <summary>
		/// Resets the connection settings, results and error state; _PathToGlobalConfig, _WebMensa,
		/// _RequestType and _Log are not set here and keep their type defaults.
		/// </summary>
		protected virtual void InitializeData()
		{
			_WebUrl			= "";
			_WebUser		= "";
			_WebPassword	= "";
			_QueryResults	= new RecordList();
			_CardID			= "";
			_CardType		= "";
            _MaxResultCount = 10;
            _ErrorCode      = 0;
            _ErrorMessage   = "";
		}

		/// <summary>
		/// The finalizer empties the result list through DeleteResults when the object is
		/// collected.
		/// </summary>
		~BasicWebService()
		{
			DeleteResults();
		}

		private void DeleteResults()
		{
			_QueryResults.DeleteRecords();
		}

		/// <summary>
		/// Only this operation stores its card ID in _CardID before the hook runs, so a
		/// ConfigureWebService override can read it; the base version returns an empty string.
		/// </summary>
		public virtual string GetValidDateString(string CardID)
		{
			string RetValue	= string.Empty;

			_CardID			= CardID;
            _ErrorCode      = 0;
            _ErrorMessage   = "";

			ConfigureWebService();

			return RetValue;
		}

		/// <summary>
		/// The base version ignores SearchClause and reports success.
		/// </summary>
		public virtual bool GetPersonData(string SearchClause)
		{
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

			return (true);
		}

		/// <summary>
		/// Hook called by every public operation right after the error state is reset; it is empty
		/// here.
		/// </summary>
		protected virtual void ConfigureWebService()
		{
			// needs to be implemented in derived class
		}

		/// <summary>
		/// Truncates the message to 250 characters, writes it with a date and stops logging after
		/// each call; for example, a 300-character message is logged as its first 250 characters.
		/// </summary>
		protected void LogIt(string Message)
		{
            if (Message.Length > 250)
                Message = Message.Substring(0, 250);

            // Creates a logger on first use only if a Logs folder exists in the parent of the
            // current directory; with no such folder and no assigned Log, the message is dropped.
            if (_Log == null && System.IO.Directory.Exists(@"..\Logs"))
            {
                _Log = new Logger();
                _Log.FileName = @"..\Logs\DbSvcData.xml";
                _Log.KeepLogFileOpen = false;
                _Log.AppendToLogFile = true;
            }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Message);
                _Log.StopLogging();
            }
		}

        /// <summary>
        /// Writes each property of atoken that TypeDescriptor reports as a name=value line between
        /// two delimiter lines; it goes through LogItTime, so nothing is written unless Log is
        /// already set.
        /// </summary>
        protected void LogObjectDump(object atoken)
        {
            LogItTime(string.Format(DELIMITER_TXT + Environment.NewLine));
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(atoken))
            {
                string name = descriptor.Name;
                object value = descriptor.GetValue(atoken);
                LogItTime(string.Format("{0}={1}" + Environment.NewLine, name, value));
            }
            LogItTime(string.Format(DELIMITER_TXT + Environment.NewLine));
        }

        protected void LogEnclosedString(string Message)
        {
            LogItTime(string.Format(DELIMITER_TXT + Environment.NewLine));
            LogItTime(Message + Environment.NewLine);
            LogItTime(string.Format(DELIMITER_TXT + Environment.NewLine));
        }

        /// <summary>
        /// Unlike LogIt, this neither truncates the message, creates a logger nor stops logging
        /// afterwards.
        /// </summary>
        protected void LogItTime(string Message)
        {
            if (_Log != null)
            {
                _Log.LogToFile_Date(Message);
            }
        }
     
        /// <summary>
        /// The base version returns null after the hook; derived classes supply the image bytes.
        /// </summary>
        public virtual byte[] GetPhoto(string CardType, string personID)
        {
            byte[] RetValue = null;

            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return RetValue;
        }

        /// <summary>
        /// The base version ignores its arguments and returns true.
        /// </summary>
        public virtual bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            bool RetValue = true;
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return RetValue;        
        }

        public virtual bool SetCardData(BasicCardData CardData)
        {
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return true;
        }

        /// <summary>
        /// The base versions of SetCardData and SetValidationDone report success without using
        /// their arguments.
        /// </summary>
        public virtual bool SetValidationDone(string CardID)
        {
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return true;
        }
	}
}
