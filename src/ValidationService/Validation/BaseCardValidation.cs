/*
 * Base class for card validation that reads a key from a chip, looks up a validity value for that
 * key and turns the outcome into integer status codes. ProcessCard drives the flow: it calls the
 * virtual chip-reading hooks, retries ExtendValitity up to three times, optionally writes the
 * value back through ODBC, closes the reader and finally calls ExtendedCardEncoding.
 * ExtendValitity picks its source in a fixed order: values from TestDate, a ChipEncode plugin
 * loaded by reflection, ODBC, or a lazily created web service chosen by WebServiceType. It then
 * passes the result through an optional macro file. Errors travel as sentinel strings such as
 * SYSTEMERROR until they are mapped to negative codes, and a valid value ends up in ExpireDate and
 * optionally on the chip. The web service, macro processor and test-date cursor are kept as state
 * between calls.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Resources;
using System.Reflection;
using VELSATO;
using VELSATO.Files;

using VELSATO.Printer;
using VELSATO.RFID;
using VELSATO.WebService;
using VELSATO.Macro;

using VELSATO.Cryptographie;

namespace Validation
{
    public class BaseCardValidation
    {
        /// <summary>
        /// The path is relative, so File.Exists in PostDbQuery resolves it against the process's
        /// current directory rather than the program directory. When no file is found there, the
        /// looked-up value passes through unchanged.
        /// </summary>
        protected const string C_MACRO_POST_DB_QUERY_FILENAME = "..\\PostDbQuery.mac";

        protected byte[] _DateBuffer;
        /// <summary>
        /// This key is used for every lookup. ExtendValitity replaces it with _TestDatabaseKey when
        /// that is not empty, and the replacement stays for later calls and for ProcessCard's ODBC
        /// write-back.
        /// </summary>
        protected string _DatabaseKey;
        /// <summary>
        /// ExtendValitity sets this to the value it ended with, which can be a date, an empty
        /// string or a sentinel. ProcessCard writes it back through ODBC after a successful run.
        /// </summary>
        protected string _ExpireDate;
        /// <summary>
        /// This is derived from the looked-up value only after a successful run of ExtendValitity.
        /// Otherwise it keeps its previous content.
        /// </summary>
        protected string _ShortExpireDate;
        protected bool _UseShortExpireDate;
        protected bool _UseReverseUID;
        /// <summary>
        /// When true, ExtendValitity passes the value with its dots removed to SetExpiryDateOnChip,
        /// and that call's return code becomes the result.
        /// </summary>
        protected bool _bExpireDateToChip;
        protected string _TextInvalid;
        private string _TextCardDefekt;
        protected string _CardType;
        protected string _UniCode;
        protected string _WebUser;
        protected string _WebUrl;
        protected string _WebPwd;
        protected bool _WebMensa;
        protected bool _WebHybridData;
        protected string _TestDatabaseKey;
        /// <summary>
        /// TestDate holds semicolon-separated values that PrintTestDate hands out one per
        /// ExtendValitity call. _TestDateIndex is the cursor into that list.
        /// </summary>
        private string _TestDate;
        private int _TestDateIndex;
        protected Logger _log;
        /// <summary>
        /// This is a second lookup key for hybrid readers and is tried before _DatabaseKey.
        /// HybridReadIep in this class resets it to empty.
        /// </summary>
        protected string _HybridData;
        protected string _EduVersion;
        /// <summary>
        /// These hold the plugin instance and its Type. The ExtDll methods need both, because they
        /// invoke members by name on the type against the instance. ExtendValitity uses the plugin
        /// only when the instance is set.
        /// </summary>
        protected object _ExtChipEncoding;
        protected Type _ExtChipEncodingType;
        /// <summary>
        /// This reader is handed to plugin calls. It is null unless something outside the
        /// constructor assigns it.
        /// </summary>
        protected BasicChipReader _ChipReader;
        protected string _DbErrorTestKey;
        protected string _PathToGlobalConfig;
        protected long _FirmwareVersion;
        /// <summary>
        /// The connector is created in the constructor, so OdbcSettings.UseOdbc can be read without
        /// a null test. Its UseOdbc flag switches every lookup, PostDbQuery's data import and the
        /// write-back in ProcessCard between ODBC and the web service.
        /// </summary>
        protected ODBC_Connector _OdbcCon;
        protected MacroProcessor _MacroProc;
        /// <summary>
        /// The plugin's ReadDatabase fills this list, and it is then passed to WriteChipCard. It
        /// starts empty.
        /// </summary>
        protected BasicDataList _ChipDataList;
        protected ValidationDataField _ValidationDataField;
        protected ResourceManager _ResMan;
        protected CardByIDRequestType _RequestType;
        /// <summary>
        /// InitializeWebService creates this on first use and then reuses it. The property has only
        /// a getter, so WebUrl, WebUser or WebPwd changed after the first lookup never reach the
        /// existing instance.
        /// </summary>
        protected BasicWebService _DatabaseWebService;
        protected WebServiceTypes _WebServiceType;
        protected UnlimitedCardReplacement _UnlimitedCard;

        /// <summary>
        /// This optional callback receives text keys such as ReadCard and DatabaseQuery.
        /// DoInfoTranslation skips it when it is unset.
        /// </summary>
        public DoInfoCallback DoInfoTranslationCallback;

        public delegate void DoInfoCallback(string msg, PrinterFunc prnfnc, int NewWindowState);

        public event InformationEventHndler InfoEvent;

        /// <summary>
        /// These are the sentinel values that lookups return in place of a date. IsErrorMessage
        /// searches this array, but ExtendValitity and TestValitity compare against literal
        /// strings, so editing the array only changes whether the plugin chip write runs.
        /// </summary>
        public string[] ERROR_STRINGS = new string[] { "SYSTEMERROR", "CARDERROR", "CODINGERROR", "ANCARDEXIT", "ANCARDUNKNOWN" };

        public string PathToGlobalConfig
        {
            get { return _PathToGlobalConfig; }
            set { _PathToGlobalConfig = value; }
        }

        public long FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set { _FirmwareVersion = value; }
        }

        public BasicDataList ChipDataList
        {
            get { return _ChipDataList; }
            set { _ChipDataList = value; }
        }

        public ValidationDataField ValidationDataField
        {
            get { return _ValidationDataField; }
            set { _ValidationDataField = value; }
        }

        public ResourceManager ResMan
        {
            get { return _ResMan; }
            set { _ResMan = value; }
        }

        public CardByIDRequestType RequestType
        {
            get { return _RequestType; }
            set { _RequestType = value; }
        }

        public BasicWebService DatabaseWebService
        {
            get { return _DatabaseWebService; }
        }

        public WebServiceTypes WebServiceType
        {
            get { return _WebServiceType; }
            set { _WebServiceType = value; }
        }

        public MacroProcessor MacroProc
        {
            get { return _MacroProc; }
            set { _MacroProc = value; }
        }

        public Logger Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// The property is read-only. In this class only the constructor and ExtendValitity assign
        /// the field, the latter by copying _TestDatabaseKey.
        /// </summary>
        public string DatabaseKey
        {
            get { return _DatabaseKey; }
        }

        public string ExpireDate
        {
            get { return _ExpireDate; }
            set { _ExpireDate = value; }
        }

        public string ShortExpireDate
        {
            get { return _ShortExpireDate; }
            set { _ShortExpireDate = value; }
        }

        public string WebUser
        {
            get { return _WebUser; }
            set { _WebUser = value; }
        }

        public string WebPwd
        {
            get { return _WebPwd; }
            set { _WebPwd = value; }
        }

        public string WebUrl
        {
            get { return _WebUrl; }
            set { _WebUrl = value; }
        }

        public bool WebMensa
        {
            get { return _WebMensa; }
            set { _WebMensa = value; }
        }

        public bool WebHybridData
        {
            get { return _WebHybridData; }
            set { _WebHybridData = value; }
        }

        public bool ExpireDateToChip
        {
            get { return _bExpireDateToChip; }
            set { _bExpireDateToChip = value; }
        }

        public string TestDatabaseKey
        {
            get { return _TestDatabaseKey; }
            set { _TestDatabaseKey = value; }
        }

        public string TestDate
        {
            get { return _TestDate; }
            set { _TestDate = value; }
        }

        public string TextInvalid
        {
            get { return _TextInvalid; }
            set { _TextInvalid = value; }
        }

        public string TextCardDefekt
        {
            get { return _TextCardDefekt; }
            set { _TextCardDefekt = value; }
        }

        public bool UseShortExpireDate
        {
            get { return _UseShortExpireDate; }
            set { _UseShortExpireDate = value; }
        }

        public bool UseReverseUID
        {
            get { return _UseReverseUID; }
            set { _UseReverseUID = value; }
        }

        public string CardType
        {
            get { return _CardType; }
            set { _CardType = value; }
        }

        public string UniCode
        {
            get { return _UniCode; }
            set { _UniCode = value; }
        }

        public ODBC_Connector OdbcConnection
        {
            get { return _OdbcCon; }
            set { _OdbcCon = value; }
        }

        public UnlimitedCardReplacement UnlimitedCard
        {
            get { return _UnlimitedCard; }
            set { _UnlimitedCard = value; }
        }

        public string DbErrorTestKey
        {
            get { return _DbErrorTestKey; }
            set { _DbErrorTestKey = value; }
        }

        /// <summary>
        /// The defaults are the UniCardV2 web service type, ExpireDate as validation field, empty
        /// date strings and key, and no plugin, reader or service. _UniCode, _HybridData,
        /// _TestDatabaseKey and _DbErrorTestKey are not assigned here and start as null.
        /// </summary>
        public BaseCardValidation()
        {
            _MacroProc = null;
            _DatabaseWebService = null;
            _WebServiceType = WebServiceTypes.UniCardV2;
            _ChipDataList = new BasicDataList();
            _DateBuffer = new byte[16];
            _bExpireDateToChip = false;
            _ExpireDate = "";
            _ShortExpireDate = "";
            _DatabaseKey = string.Empty;
            _UnlimitedCard = new UnlimitedCardReplacement();
            _ValidationDataField = ValidationDataField.ExpireDate;
            _TestDateIndex = 0;
            _OdbcCon = new ODBC_Connector();
            _FirmwareVersion = 0L;
            _ExtChipEncoding = null;
            _ExtChipEncodingType = null;
            _ChipReader = null;
        }

        ~BaseCardValidation()
        {
            _DatabaseWebService = null;
            _DateBuffer = null;
            _UnlimitedCard = null;
            _OdbcCon = null;
        }

        /// <summary>
        /// ProcessCard calls this as its last step, only after everything else returned 0, and its
        /// return value replaces that 0. This base version therefore turns a fully successful
        /// ProcessCard into -1 unless a subclass overrides it.
        /// </summary>
        public virtual int ExtendedCardEncoding()
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// The base version reports -1, and nothing in this class calls it.
        /// </summary>
        public virtual int CodeEduCardQuickChip(string Klasse, string ValidFromDate, string ValidToDate)
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// The base version reports -1, and nothing in this class calls it.
        /// </summary>
        public virtual int InitReader(BasicChipReaderData ChipReaderData)
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// ProcessCard logs and looks up _DatabaseKey after this returns 0, so an override has to
        /// leave the key there. ProcessCard passes -1002 through unchanged in both paths, and also
        /// -1012 in the path without a UniCode.
        /// </summary>
        public virtual int ReadDatabaseKeyFromChip()
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// ExtendValitity calls this with the dots already stripped when ExpireDateToChip is set. A
        /// non-zero return becomes ExtendValitity's result, so the short date is then not computed.
        /// </summary>
        public virtual int SetExpiryDateOnChip(string Date)
        {
            int result = -1;
            return result;
        }

        public virtual int SetLibraryNumberOnChip(string LibraryNumber)
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// ProcessCard calls this only in the UniCode path and logs _ExpireDate afterwards, before
        /// ExtendValitity overwrites it. A non-zero return maps to -4.
        /// </summary>
        public virtual int ReadExpiryDateFromChip()
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// In the UniCode path this runs between reading the key and reading the expiry date. A
        /// non-zero return maps to -5.
        /// </summary>
        public virtual int ReadUniCodeFromChip()
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// This returns 0 on success and -99 to -103 for the five sentinels. It can also return a
        /// chip-write code or -1 from the short-date step. An empty lookup result still returns 0
        /// and leaves _ExpireDate empty.
        /// </summary>
        public virtual int ExtendValitity(string TestKey = "")
        {
            int result = 0;
            string gueltigBis = string.Empty;
            LogToFile(" ---- " + _TestDatabaseKey);
            LogToFile(" ---- " + _TestDate);
            // Values from TestDate skip every lookup and the macro step. They still go through the
            // plugin write and the code mapping below.
            if (!PrintTestDate(ref gueltigBis))
            {
                try
                {
                    if (_TestDatabaseKey != "")
                    {
                        _DatabaseKey = _TestDatabaseKey;
                    }
                    LogToFile(_DatabaseKey);
                    bool handledByPlugin = false;
                    // On the plugin route the web service is created first, because the plugin's
                    // ReadDatabase receives it and fills _ChipDataList by reference.
                    if (_ExtChipEncoding != null)
                    {
                        InitializeWebService();
                        result = ExtDllReadDatabase(_DatabaseWebService, _DatabaseKey, ref _ChipDataList);
                        // NOT_IMPLEMENTED means the plugin declines. Result is reset to 0 and the
                        // ODBC or web-service lookup below runs instead.
                        if (result == VELSATO.Validation.PlugIns.BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED"))
                        {
                            result = 0;
                            handledByPlugin = false;
                        }
                        else
                        {
                            // Any other code counts as handled. A code of 0 takes the value from
                            // the list entry named Gueltigkeit, and any other code becomes
                            // SYSTEMERROR.
                            handledByPlugin = true;
                            if (result == 0)
                            {
                                gueltigBis = _ChipDataList.ValueByName("Gueltigkeit");
                            }
                            else
                            {
                                gueltigBis = "SYSTEMERROR";
                            }
                        }
                    }
                    if (!handledByPlugin)
                    {
                        if (_OdbcCon.OdbcSettings.UseOdbc)
                        {
                            gueltigBis = string.Empty;
                            _OdbcCon.Log = _log;
                            // Hybrid readers query with _HybridData first. They fall back to
                            // _DatabaseKey only when that left the value empty: _HybridData is
                            // empty, the query failed, or it returned no rows.
                            if (this is CardValidation && (this as CardValidation).ChipReaderType == ChipReaderTypes.Hybrid)
                            {
                                if (_HybridData != "")
                                {
                                    if (_OdbcCon.GetDBData(_HybridData) == 0)
                                    {
                                        LogToFile("_OdbcCon.Result.Count: " + _OdbcCon.Result.Count);
                                        if (_OdbcCon.Result.Count > 0)
                                        {
                                            // Only the first result entry is used, and only its
                                            // String value.
                                            gueltigBis = _OdbcCon.Result[0].String;
                                        }
                                        else
                                        {
                                            gueltigBis = "";
                                        }
                                    }
                                }
                                else
                                {
                                    gueltigBis = "";
                                }
                                if (gueltigBis == "" && _OdbcCon.GetDBData(_DatabaseKey) == 0)
                                {
                                    LogToFile("_OdbcCon.Result.Count: " + _OdbcCon.Result.Count);
                                    if (_OdbcCon.Result.Count > 0)
                                    {
                                        gueltigBis = _OdbcCon.Result[0].String;
                                    }
                                }
                            }
                            else if (_OdbcCon.GetDBData(_DatabaseKey) == 0)
                            {
                                LogToFile("_OdbcCon.Result.Count: " + _OdbcCon.Result.Count);
                                if (_OdbcCon.Result.Count > 0)
                                {
                                    gueltigBis = _OdbcCon.Result[0].String;
                                }
                            }
                        }
                        else if (this is CardValidation && (this as CardValidation).ChipReaderType == ChipReaderTypes.Hybrid)
                        {
                            if (_HybridData != "")
                            {
                                LogToFile("HYBRID(CC) :: " + _TestDatabaseKey);
                                // On a WebServiceUniCardV2 this call stores CardNumber as the
                                // service's RequestType. The fallback call below sets _RequestType
                                // again.
                                gueltigBis = GetDataFromWebservice(_HybridData, CardByIDRequestType.CardNumber);
                            }
                            else
                            {
                                gueltigBis = "";
                            }
                            if (gueltigBis == "")
                            {
                                LogToFile("HYBRID(RF) :: " + _TestDatabaseKey);
                                gueltigBis = GetDataFromWebservice(_DatabaseKey, _RequestType);
                            }
                        }
                        else
                        {
                            LogToFile("SINGLE(CC/RF) :: " + _TestDatabaseKey);
                            // This uses whatever RequestType the cached service currently holds,
                            // which comes from its creation or from the last two-argument call.
                            gueltigBis = GetDataFromWebservice(_DatabaseKey);
                        }
                    }
                    // This runs on every lookup result, including sentinels and empty strings, so
                    // the macro can rewrite an error into a date or the reverse.
                    gueltigBis = PostDbQuery(gueltigBis);
                }
                catch
                {
                    // Any exception from the plugin, ODBC, the web service or the macro becomes
                    // SYSTEMERROR, which the mapping below turns into -99 again.
                    result = -99;
                    gueltigBis = "SYSTEMERROR";
                }
            }
            LogToFile("GB: " + gueltigBis);
            // _ExpireDate gets the value before the plugin write, so a later CODINGERROR changes
            // the result but not _ExpireDate.
            _ExpireDate = gueltigBis;
            // The plugin write runs only when a plugin is loaded, result is 0 and the value is not
            // in ERROR_STRINGS. An empty value is not in that array, so it is still written.
            if (_ExtChipEncoding != null && result == 0 && !IsErrorMessage(gueltigBis))
            {
                result = ExtDllWriteChipCard(_ChipReader, ref _DatabaseWebService, ref _ChipDataList);
                // NOT_IMPLEMENTED counts as success. Any other non-zero code becomes CODINGERROR
                // and then -101.
                if (result == VELSATO.Validation.PlugIns.BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED"))
                {
                    result = 0;
                }
                else if (result != 0)
                {
                    gueltigBis = "CODINGERROR";
                }
            }
            // An empty value skips all mapping and leaves result as it was, normally 0.
            if (gueltigBis != string.Empty)
            {
                if (gueltigBis == "SYSTEMERROR")
                {
                    result = -99;
                    LogToFile("SYSTEMERROR detected!");
                }
                else if (gueltigBis == "CARDERROR")
                {
                    result = -100;
                    LogToFile("CARDERROR detected!");
                }
                else if (gueltigBis == "CODINGERROR")
                {
                    result = -101;
                    LogToFile("CODINGERROR detected!");
                }
                else if (gueltigBis == "ANCARDEXIT")
                {
                    result = -102;
                    LogToFile("ANCARDEXIT detected!");
                }
                else if (gueltigBis == "ANCARDUNKNOWN")
                {
                    result = -103;
                    LogToFile("ANCARDUNKNOWN detected!");
                }
                else
                {
                    try
                    {
                        // A throwing chip write is treated as -1, the same code the base
                        // SetExpiryDateOnChip returns.
                        if (_bExpireDateToChip)
                        {
                            result = SetExpiryDateOnChip(gueltigBis.Replace(".", ""));
                        }
                    }
                    catch
                    {
                        result = -1;
                    }
                    if (result == 0)
                    {
                        try
                        {
                            // Worked example: for a value shaped like DD.MM.YYYY, Substring(8)
                            // yields YY and Substring(0, 6) yields DD.MM., so the result is
                            // DD.MM.YY. The chip write above would have received DDMMYYYY.
                            string yearPart = gueltigBis.Substring(8, gueltigBis.Length - 8);
                            _ShortExpireDate = gueltigBis.Substring(0, 6) + yearPart;
                        }
                        catch
                        {
                            // A value shorter than 8 characters makes Substring throw. That fails
                            // the call only when UseShortExpireDate is set; otherwise the error is
                            // ignored and _ShortExpireDate keeps its old content.
                            if (_UseShortExpireDate)
                            {
                                result = -1;
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The match is exact and case-sensitive against ERROR_STRINGS. A null value is not found,
        /// so it counts as no error.
        /// </summary>
        private bool IsErrorMessage(string GueltigBis)
        {
            bool isError = false;
            int index = -1;
            index = Array.IndexOf<string>(ERROR_STRINGS, GueltigBis);
            if (index >= 0)
            {
                isError = true;
            }
            return isError;
        }

        /// <summary>
        /// This checks a key without storing any date. With ODBC it gives 0 only for a successful
        /// query with at least one row, -3 for a failed query and -2 on an exception. With the web
        /// service it gives -99, -101 or -102 for those sentinels and 0 for anything else,
        /// including CARDERROR, ANCARDUNKNOWN and an empty string.
        /// </summary>
        public virtual int TestValitity(string TestKey = "")
        {
            int result = -1;
            string gueltigBis = "";
            // While DbErrorTestKey is not empty it replaces the key passed by the caller.
            if (_DbErrorTestKey != "")
            {
                TestKey = _DbErrorTestKey;
            }
            // This clears records left by an earlier query. The service is not created here, so
            // before the first lookup there is nothing to clear.
            if (DatabaseWebService != null && _DatabaseWebService.QueryResults != null)
            {
                _DatabaseWebService.QueryResults.DeleteRecords();
            }
            if (_OdbcCon.OdbcSettings.UseOdbc)
            {
                try
                {
                    if (_OdbcCon.GetDBData(TestKey) == 0)
                    {
                        LogToFile("_OdbcCon.Result.Count: " + _OdbcCon.Result.Count);
                        // A successful query with zero rows keeps the initial -1.
                        if (_OdbcCon.Result.Count > 0)
                        {
                            result = 0;
                        }
                    }
                    else
                    {
                        result = -3;
                    }
                }
                catch
                {
                    result = -2;
                }
            }
            else
            {
                try
                {
                    LogToFile(TestKey);
                    gueltigBis = GetDataFromWebservice(TestKey);
                    if (gueltigBis == "SYSTEMERROR")
                    {
                        result = -99;
                    }
                    else if (gueltigBis == "CODINGERROR")
                    {
                        result = -101;
                    }
                    else if (gueltigBis == "ANCARDEXIT")
                    {
                        result = -102;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                catch
                {
                    result = -2;
                }
            }
            return result;
        }

        /// <summary>
        /// This returns true whenever TestDate is non-empty, which makes the caller skip all
        /// lookups. Example with "A;B": successive calls yield A, then B, then an empty string with
        /// the cursor reset to 0, then A again. Split on a non-empty string always returns at least
        /// one element, so the Length test always passes.
        /// </summary>
        private bool PrintTestDate(ref string GueltigBis)
        {
            bool usesTestDate = false;
            if (_TestDate != null && _TestDate != "")
            {
                string[] testDates = _TestDate.Split(new char[] { ';' });
                if (testDates.Length > 0)
                {
                    usesTestDate = true;
                    if (_TestDateIndex >= testDates.Length)
                    {
                        GueltigBis = "";
                        _TestDateIndex = 0;
                    }
                    else
                    {
                        GueltigBis = testDates[_TestDateIndex++];
                    }
                }
            }
            return usesTestDate;
        }

        /// <summary>
        /// This uses the service's current RequestType, unchanged from creation or from the last
        /// two-argument call.
        /// </summary>
        public string GetDataFromWebservice(string MifareId)
        {
            string result = string.Empty;
            InitializeWebService();
            result = _DatabaseWebService.GetValidDateString(MifareId);
            return result;
        }

        /// <summary>
        /// RqType is stored on the shared service instance, so it stays in effect for later
        /// single-argument calls. Other service types never receive it.
        /// </summary>
        public string GetDataFromWebservice(string MifareId, CardByIDRequestType RqType)
        {
            string result = string.Empty;
            InitializeWebService();
            if (_DatabaseWebService != null && _DatabaseWebService is WebServiceUniCardV2)
            {
                (_DatabaseWebService as WebServiceUniCardV2).RequestType = RqType;
            }
            result = _DatabaseWebService.GetValidDateString(MifareId);
            return result;
        }

        /// <summary>
        /// The service is built once per instance from WebServiceType and the Web* settings, and
        /// later calls do nothing. Only the UniCardV2 branches and the DbSvc branch copy extra
        /// settings onto the new object.
        /// </summary>
        protected void InitializeWebService()
        {
            if (_DatabaseWebService == null)
            {
                switch (_WebServiceType)
                {
                    case WebServiceTypes.QUATALIN:
                        _DatabaseWebService = new WebServiceQUATALINWs(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.VelsatoUnicard:
                        _DatabaseWebService = new WebServiceVelsatoUnicardWs(_WebUrl, _WebUser, _WebPwd);
                        break;
                    // UniCardV2 gets card type, WebMensa flag and request type. The default branch
                    // builds the same class but does not set RequestType.
                    case WebServiceTypes.UniCardV2:
                        _DatabaseWebService = new WebServiceUniCardV2(_WebUrl, _WebUser, _WebPwd);
                        (_DatabaseWebService as WebServiceUniCardV2).CardType = _CardType;
                        (_DatabaseWebService as WebServiceUniCardV2).WebMensa = _WebMensa;
                        (_DatabaseWebService as WebServiceUniCardV2).RequestType = _RequestType;
                        break;
                    case WebServiceTypes.Ixnetia:
                        _DatabaseWebService = new VELSATO.WebService.Ixnetia.WebServiceIxnetia(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.CampusCard:
                        _DatabaseWebService = new WebServiceCampusCard(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.UniGarmeza:
                        _DatabaseWebService = new WebServiceUniGarmeza(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.AlroTia:
                        _DatabaseWebService = new WebServiceAlroTia(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.StudierendenAusweis:
                        _DatabaseWebService = new WebServiceStudierendenAusweis(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.RewriteService:
                        _DatabaseWebService = new WebServiceRewriteService(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.DbSvc:
                        _DatabaseWebService = new WebServiceDbSvc(_WebUrl, _WebUser, _WebPwd);
                        (_DatabaseWebService as WebServiceDbSvc).UseHybridData = _WebHybridData;
                        break;
                    case WebServiceTypes.SoldaVia:
                        _DatabaseWebService = new WebServiceSoldaVia(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.Paycaso:
                        _DatabaseWebService = new VELSATO.WebService.Paycaso.WebServicePaycasoSvc(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.FENTAZA:
                        _DatabaseWebService = new WebServiceFENTAZA(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.Tallerio:
                        _DatabaseWebService = new WebServiceTallerio(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.WELTARIO:
                        _DatabaseWebService = new WebServiceWELTARIO(_WebUrl, _WebUser, _WebPwd);
                        break;
                    case WebServiceTypes.CyraVo:
                        _DatabaseWebService = new VELSATO.WebService.CyraVo.WebServiceUCard(_WebUrl, _WebUser, _WebPwd);
                        break;
                    default:
                        _DatabaseWebService = new WebServiceUniCardV2(_WebUrl, _WebUser, _WebPwd);
                        (_DatabaseWebService as WebServiceUniCardV2).CardType = _CardType;
                        (_DatabaseWebService as WebServiceUniCardV2).WebMensa = _WebMensa;
                        break;
                }
                // The logger and the global config path are copied only at creation, so changing
                // Log or PathToGlobalConfig later does not reach the service.
                _DatabaseWebService.Log = _log;
                _DatabaseWebService.PathToGlobalConfig = _PathToGlobalConfig;
            }
        }

        /// <summary>
        /// This feeds the value through a macro file. The macro sees the imported query data plus a
        /// MACRO_RESULT entry holding the value, and whatever Process returns replaces it. With no
        /// file, or an empty file, the value comes back unchanged.
        /// </summary>
        protected virtual string PostDbQuery(string GueltigBis)
        {
            string result = GueltigBis;
            LogToFile("PostDbQuery: Start!");
            try
            {
                if (File.Exists(C_MACRO_POST_DB_QUERY_FILENAME))
                {
                    LogToFile("PostDbQuery: File Exists!");
                    List<string> macroLines = TextFile.ReadFromFile(C_MACRO_POST_DB_QUERY_FILENAME);
                    if (macroLines.Count > 0)
                    {
                        // The macro processor is created on first use and kept for later calls. A
                        // processor set through MacroProc is used instead.
                        if (_MacroProc == null)
                        {
                            LogToFile("PostDbQuery: Create MacroProc!");
                            _MacroProc = new MacroProcessor();
                        }
                        // The imported fields follow the same ODBC switch as the lookup: the first
                        // ODBC record's items, or the web service's QueryData.
                        if (_OdbcCon.OdbcSettings.UseOdbc)
                        {
                            if (_OdbcCon != null && _OdbcCon.Records != null && _OdbcCon.Records.Records != null && _OdbcCon.Records.Records.Count > 0)
                            {
                                _MacroProc.ImportRecordList(_OdbcCon.Records.Records[0].RecordItems);
                            }
                        }
                        else
                        {
                            LogToFile("PostDbQuery: Import data!");
                            _MacroProc.ImportRecordList(_DatabaseWebService.QueryData);
                            LogToFile("PostDbQuery: Import data end!");
                        }
                        StringEntry macroResult = new StringEntry("MACRO_RESULT");
                        macroResult.Value = GueltigBis;
                        _MacroProc.DataList.Add(macroResult);
                        result = _MacroProc.Process(macroLines);
                        LogToFile("PostDbQuery Result: " + result);
                    }
                }
            }
            catch (Exception ex)
            {
                LogToFile("PostDbQuery Exception: " + ex.Message);
                // A macro error yields SYSTEMERROR, which later skips the chip write.
                result = "SYSTEMERROR";
            }
            return result;
        }

        /// <summary>
        /// This handles one card. With a UniCode it reads the key, the UniCode and the card's
        /// expiry date in that order, mapping failures to -6, -5 and -4. Without one it reads only
        /// the key and maps failures to -1, except -1002 and -1012. Both paths then run
        /// ExtendValitity, do the ODBC write-back and close the reader.
        /// </summary>
        public virtual int ProcessCard()
        {
            int result = 0;
            if (_UniCode != "")
            {
                DoInfoTranslation("ReadCard", PrinterFunc.None, -1);
                LogToFile("Karte wird gelesen...");
                result = ReadDatabaseKeyFromChip();
                if (result == 0)
                {
                    result = ReadUniCodeFromChip();
                    if (result == 0)
                    {
                        LogToFile("CardID: " + _DatabaseKey);
                        LogToFile("Gültigkeit wird von Karte gelesen...");
                        result = ReadExpiryDateFromChip();
                        if (result == 0)
                        {
                            LogToFile("ExpireDate Karte: " + _ExpireDate);
                            LogToFile("Datenbank wird abgefragt...");
                            DoInfoTranslation("DatabaseQuery", PrinterFunc.None, -1);
                            int extendResult = -1;
                            // ExtendValitity gets up to three attempts, and each one reruns the
                            // whole lookup, so with TestDate set every attempt consumes the next
                            // value. Example: codes -99, -99, 0 end with 0 on the third attempt,
                            // while three failures keep the last code.
                            for (int attempt = 0; attempt < 3; attempt++)
                            {
                                extendResult = ExtendValitity("");
                                if (extendResult == 0)
                                {
                                    break;
                                }
                            }
                            if (extendResult == 0)
                            {
                                LogToFile("GültikeitDB: " + _ExpireDate);
                                // The write-back happens only with ODBC and stores _ExpireDate
                                // under _DatabaseKey. A failed SetDBData turns the success into
                                // -7.
                                if (_OdbcCon.OdbcSettings.UseOdbc && _OdbcCon.SetDBData(_DatabaseKey, _ExpireDate) != 0)
                                {
                                    result = -7;
                                    LogToFile("Fehler beim Rückschreiben in die Datenbank!");
                                }
                            }
                            else
                            {
                                // In this path every ExtendValitity failure collapses to -3.
                                result = -3;
                                LogToFile("Fehler bei Verlängerung!");
                            }
                        }
                        else
                        {
                            result = -4;
                            LogToFile("Fehler beim lesen des Gültigleitsdatums von Karte!");
                        }
                    }
                    else
                    {
                        result = -5;
                        LogToFile("Fehler beim lesen des UniCodes!");
                    }
                }
                else
                {
                    LogToFile("Fehler beim lesen der MifareID! Error:" + result.ToString());
                    // A -1002 from the key read is passed through, and any other failure becomes
                    // -6.
                    if (result != -1002)
                    {
                        result = -6;
                    }
                }
            }
            else
            {
                DoInfoTranslation("ReadCard", PrinterFunc.None, -1);
                LogToFile("Karte wird gelesen...");
                // Records from the previous query are cleared before reading, so they do not
                // remain in QueryResults for this card.
                if (DatabaseWebService != null && _DatabaseWebService.QueryResults != null)
                {
                    _DatabaseWebService.QueryResults.DeleteRecords();
                }
                result = ReadDatabaseKeyFromChip();
                if (result == 0)
                {
                    LogToFile("Datenbank wird abgefragt...");
                    DoInfoTranslation("DatabaseQuery", PrinterFunc.None, -1);
                    int extendResult = -1;
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        extendResult = ExtendValitity("");
                        if (extendResult == 0)
                        {
                            break;
                        }
                    }
                    if (extendResult == 0)
                    {
                        LogToFile("GültikeitDB: " + _ExpireDate);
                        if (_OdbcCon.OdbcSettings.UseOdbc && _OdbcCon.SetDBData(_DatabaseKey, _ExpireDate) != 0)
                        {
                            result = -7;
                            LogToFile("Fehler beim Rückschreiben in die Datenbank!");
                        }
                    }
                    else
                    {
                        // -102, -103 and -99 are passed through, while -100, -101 and any other
                        // failure become -2.
                        if (extendResult == -102)
                        {
                            result = -102;
                        }
                        else if (extendResult == -103)
                        {
                            result = -103;
                        }
                        else if (extendResult == -99)
                        {
                            result = -99;
                        }
                        else
                        {
                            result = -2;
                        }
                        LogToFile("Fehler bei Verlängerung!");
                    }
                }
                else
                {
                    LogToFile("Fehler beim lesen der MifareID! Error:" + result.ToString());
                    if (result != -1002 && result != -1012)
                    {
                        result = -1;
                    }
                }
            }
            // The reader is closed on every path, before ExtendedCardEncoding runs.
            CloseReader();
            if (result == 0)
            {
                result = ExtendedCardEncoding();
            }
            return result;
        }

        /// <summary>
        /// The base version does nothing. ProcessCard calls it once per card whatever the outcome.
        /// </summary>
        public virtual void CloseReader()
        {
        }

        /// <summary>
        /// The base version only logs and reports success, and nothing in this class calls it.
        /// </summary>
        public virtual int SetCardValidated()
        {
            int result = 0;
            LogToFile("SetCardValidated()");
            return result;
        }

        /// <summary>
        /// This resets _HybridData and _EduVersion to empty, so ExtendValitity's hybrid paths go
        /// straight to _DatabaseKey unless an override fills _HybridData.
        /// </summary>
        public virtual int HybridReadIep()
        {
            int result = 0;
            _HybridData = "";
            _EduVersion = "";
            return result;
        }

        /// <summary>
        /// This raises InfoEvent with the message and printer function, and does nothing when there
        /// are no subscribers.
        /// </summary>
        protected void DoInfo(string msg, PrinterFunc prnfnc)
        {
            if (InfoEvent != null)
            {
                InfoEvent(this, new InfomationEventArg(msg, prnfnc));
            }
        }

        /// <summary>
        /// Logging is skipped when no Logger has been assigned, so every LogToFile call in this
        /// class is optional.
        /// </summary>
        protected void LogToFile(string msg)
        {
            if (_log != null)
            {
                _log.LogToFile_Date(msg);
            }
        }

        /// <summary>
        /// Loads ChipEncode.dll from the program directory and creates
        /// VELSATO.Validation.PlugIns.ChipEncode. It returns null and a null type when the file is
        /// missing or loading fails.
        /// </summary>
        protected object CheckForChipEncodeDLL(out Type chipEncode)
        {
            // Both outputs start null, so every failure path hands back a null instance together
            // with a null type.
            object instance = null;
            chipEncode = null;
            string directory = "";
            try
            {
                // The program directory comes from the command line with surrounding quotes and
                // spaces trimmed. If that throws or yields nothing, the current directory is used
                // instead.
                directory = Environment.CommandLine.Trim(new char[] { '"', ' ' });
                directory = Path.GetDirectoryName(directory);
            }
            catch
            {
                directory = "";
            }
            if (directory == null || directory == "")
            {
                directory = Environment.CurrentDirectory;
            }
            LogToFile("Validation Service - DLL-Path: " + directory + "\\ChipEncode.dll");
            if (File.Exists(directory + "\\ChipEncode.dll"))
            {
                LogToFile("Validation Service - Chipencode-DLL exists: " + directory + "\\ChipEncode.dll");
                try
                {
                    Assembly assembly = Assembly.LoadFile(directory + "\\ChipEncode.dll");
                    Type[] types = assembly.GetTypes();
                    // The loop stops at the first type with the matching full name. If none
                    // matches, chipEncode stays null, Activator.CreateInstance throws
                    // ArgumentNullException and the catch returns the null pair.
                    foreach (Type type in types)
                    {
                        if (type.FullName == "VELSATO.Validation.PlugIns.ChipEncode")
                        {
                            chipEncode = type;
                            break;
                        }
                    }
                    instance = Activator.CreateInstance(chipEncode);
                    LogToFile("Validation Service - Chipencode-DLL loaded and instatiated: " + directory + "\\ChipEncode.dll");
                }
                catch (Exception ex)
                {
                    instance = null;
                    chipEncode = null;
                    LogToFile("Validation Service - Chipencode-DLL exception at Load: " + directory + "\\ChipEncode.dll MSG: " + ex.Message);
                }
            }
            else
            {
                instance = null;
                chipEncode = null;
            }
            return instance;
        }

        /// <summary>
        /// This invokes ReadDatabaseSelector(reader, string) on the plugin by name. The
        /// ParameterModifier marks the second argument as by reference, so the string the plugin
        /// writes is read back from args[1]. The return value has to be a boxed int, or the cast
        /// throws.
        /// </summary>
        protected int ExtDllReadDatabaseSelector(out string key)
        {
            object result = null;
            string selector = "";
            object[] args = new object[] { _ChipReader, selector };
            BindingFlags flags = BindingFlags.InvokeMethod;
            ParameterModifier modifier = new ParameterModifier(2);
            modifier[0] = false;
            modifier[1] = true;
            ParameterModifier[] modifiers = new ParameterModifier[] { modifier };
            result = _ExtChipEncodingType.InvokeMember("ReadDatabaseSelector", flags, null, _ExtChipEncoding, args, modifiers, null, null);
            key = (string)args[1];
            return (int)result;
        }

        /// <summary>
        /// ReadDataFromChip follows the same pattern. args[1] is marked by reference and copied
        /// back into data, so the plugin may hand back a different list.
        /// </summary>
        protected int ExtDllReadDataFromChip(ref BasicDataList data)
        {
            object result = null;
            object[] args = new object[] { _ChipReader, data };
            BindingFlags flags = BindingFlags.InvokeMethod;
            ParameterModifier modifier = new ParameterModifier(2);
            modifier[0] = false;
            modifier[1] = true;
            ParameterModifier[] modifiers = new ParameterModifier[] { modifier };
            result = _ExtChipEncodingType.InvokeMember("ReadDataFromChip", flags, null, _ExtChipEncoding, args, modifiers, null, null);
            data = (BasicDataList)args[1];
            return (int)result;
        }

        /// <summary>
        /// This calls ReadDatabase(service, key, list) with only the third argument by reference,
        /// and that argument is copied back. ExtendValitity depends on this to fill _ChipDataList
        /// before it reads Gueltigkeit.
        /// </summary>
        protected int ExtDllReadDatabase(BasicWebService service, string key, ref BasicDataList data)
        {
            object result = null;
            object[] args = new object[] { service, key, data };
            BindingFlags flags = BindingFlags.InvokeMethod;
            ParameterModifier modifier = new ParameterModifier(3);
            modifier[0] = false;
            modifier[1] = false;
            modifier[2] = true;
            ParameterModifier[] modifiers = new ParameterModifier[] { modifier };
            result = _ExtChipEncodingType.InvokeMember("ReadDatabase", flags, null, _ExtChipEncoding, args, modifiers, null, null);
            data = (BasicDataList)args[2];
            return (int)result;
        }

        /// <summary>
        /// This calls WriteChipCard(reader, service, list) with the second and third arguments
        /// marked by reference. ExtendValitity uses only the int return code.
        /// </summary>
        protected int ExtDllWriteChipCard(BasicChipReader reader, ref BasicWebService service, ref BasicDataList data)
        {
            object result = null;
            object[] args = new object[] { reader, service, data };
            BindingFlags flags = BindingFlags.InvokeMethod;
            ParameterModifier modifier = new ParameterModifier(3);
            modifier[0] = false;
            modifier[1] = true;
            modifier[2] = true;
            ParameterModifier[] modifiers = new ParameterModifier[] { modifier };
            result = _ExtChipEncodingType.InvokeMember("WriteChipCard", flags, null, _ExtChipEncoding, args, modifiers, null, null);
            return (int)result;
        }

        /// <summary>
        /// This forwards a text key to DoInfoTranslationCallback when one is set. Every call in
        /// this class passes -1 for NewWindowState.
        /// </summary>
        protected void DoInfoTranslation(string msg, PrinterFunc prnfnc, int NewWindowState = -1)
        {
            if (DoInfoTranslationCallback != null)
            {
                DoInfoTranslationCallback(msg, prnfnc, NewWindowState);
            }
        }
    }
}
