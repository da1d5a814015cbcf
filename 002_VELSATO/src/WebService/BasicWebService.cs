/*
 * Base for web-service clients that holds connection settings, the current card ID, error state
 * and a RecordList of query results. Each request method clears ErrorCode and ErrorMessage, then
 * calls the virtual ConfigureWebService hook, which does nothing here. Subclasses supply the real
 * service calls by overriding the request methods and the hook.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;

namespace VELSATO.WebService
{
    // base web service class for use with vs2008 projet referencing TortaNo
    public class BasicWebService
    {
        #region Declarations
        protected string _WebUrl;
        protected string _WebUser;
        protected string _WebPassword;
        protected string _CardID;
        protected string _CardType;
        protected bool _WebMensa;
        protected int _ErrorCode;
        protected string _ErrorMessage;
        protected CardByIDRequestType _RequestType;
        protected RecordList _QueryResults;
        private Logger _Log;
        protected int _MaxResultCount;
        #endregion
        #region Properties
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

        /// <summary>
        /// Returns only the first record's items, or null when there are no records.
        /// </summary>
        public List<RecordItem> QueryData
        {
            get
            {
                if (_QueryResults.Records.Count > 0)
                {
                    //return data from first record
                    return _QueryResults.Records[0].RecordItems;
                }
                else
                {
                    return null;
                }
            }
        }
        public RecordList QueryResults
        {
            get
            {
                return _QueryResults;
            }
        }

        /// <summary>
        /// Optional; LogIt writes nothing while it is null.
        /// </summary>
        public Logger Log { get => _Log; set => _Log = value; }
        public int MaxResultCount { get => _MaxResultCount; set => _MaxResultCount = value; }

        #endregion
        public BasicWebService()
        {
            InitializeData();
        }
        /// <summary>
        /// Sets settings to empty strings, creates a new result list, sets the result limit to 10
        /// and clears the error state. Being protected, it lets subclasses reset to these defaults.
        /// </summary>
        protected void InitializeData()
        {
            _WebUrl = "";
            _WebUser = "";
            _WebPassword = "";
            _QueryResults = new RecordList();
            _MaxResultCount = 10;
            _ErrorCode = 0;
            _ErrorMessage = "";
        }
        /// <summary>
        /// Deletes the stored records when the object is collected.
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
        /// Stores the card ID, clears the error state and runs the hook, then returns an empty
        /// string.
        /// </summary>
        public virtual string GetValidDateString(string CardID)
        {
            string Msg = String.Empty;

            _CardID = CardID;
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return Msg;
        }
        /// <summary>
        /// Clears the error state and runs the hook; SearchClause is not used and true is returned.
        /// </summary>
        public virtual bool GetPersonData(string SearchClause)
        {
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return true;
        }

        /// <summary>
        /// Empty here; the request methods call it after resetting the error state.
        /// </summary>
        protected virtual void ConfigureWebService()
        {
        }

        protected void LogIt(string Message)
        {
            if (_Log != null)
            {
                _Log.LogToFile_Date(Message);
            }
        }

        /// <summary>
        /// Returns null in this class.
        /// </summary>
        public virtual byte[] GetPhoto(string personID)
        {
            return null;
        }

        /// <summary>
        /// Clears the error state, runs the hook and returns true without using CardData.
        /// </summary>
        public virtual bool SetCardData(BasicCardData CardData)
        {
            _ErrorCode = 0;
            _ErrorMessage = "";

            ConfigureWebService();

            return true;
        }
    }
}
