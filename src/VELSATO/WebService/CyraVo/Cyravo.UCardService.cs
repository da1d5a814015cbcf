/*
 * Connects a card terminal to a remote card web service and turns the card's data into one record.
 * ConfigureWebService creates the service object and loads OAuth and endpoint settings from a
 * ws_settings.ini beside the global config, writing a default file first if none exists.
 * GetValidDateString uses those settings to get a token, look the card up, trigger validation and
 * copy the card's properties into the inherited query results. It returns a status string: "OK" on
 * success, otherwise a code chosen from the service's WSError. ConfigureWebService must therefore
 * run before GetValidDateString, because only it fills the settings dictionary.
 */
using VELSATO;
using VELSATO.Files;
using VELSATO.XML;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELSATO.WebService.CyraVo
{
    public class WebServiceUCard : BasicWebService
    {
        /// <summary>
        /// Frames each block written by the LogMe overloads, so one dumped object or message reads
        /// as a unit in the log.
        /// </summary>
        private const string DELIMITER_TXT = "-------------------------------";
        /// <summary>
        /// Key/value pairs of the "ucardService" ini section. It is null until
        /// GetExtendedWsSettings reads the file, and it is set back to null on any failure there.
        /// </summary>
        private Dictionary<string, string> _ExtSettings;
        /// <summary>
        /// Set once in ConfigureWebService and used as its "already configured" flag;
        /// GetValidDateString builds its own UCardService for each call.
        /// </summary>
        private UCardService _WebService;
 
        public WebServiceUCard() : base()
        {
            InitializeData();
            // Left null so the settings are read on the first ConfigureWebService call.
            _ExtSettings = null;
        }

        public WebServiceUCard(string Url, string User, string Password) : base()
        {
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
            _CardID = "";
            _CardType = "";
            _ErrorCode = 0;
            _ErrorMessage = "";
            _MaxResultCount = 10;
            _ExtSettings = null;
        }

        protected override void ConfigureWebService()
        {
            // Guard so the start log entry and the settings load happen only once per instance.
            if (_WebService == null)
            {
                LogIt("Start WebService UCard2017!");
                _WebService = new UCardService();
                GetExtendedWsSettings();
            }
        }

        private void GetExtendedWsSettings()
        {
            if (_ExtSettings == null)
            {
                try
                {
                    // Filename: ws_settings.ini
                    // ucardService [RoomID=12345]
                    // oauth_server_url=https://oauthserver-base-url/ 
                    // clientid=abcdef1234567890
                    // secret=abcdef1234567890
                    // scope=terminal
                    // ucardservice_server_url=https://ws-server-base-url/
                    // version=V1

                    string pathonly = _PathToGlobalConfig;
                    // _PathToGlobalConfig may name either a file or a folder. An existing file is
                    // replaced by its directory, for example "C:\cfg\global.ini" becomes "C:\cfg";
                    // any other value is used as the folder itself.
                    if (System.IO.File.Exists(_PathToGlobalConfig)) { pathonly = System.IO.Path.GetDirectoryName(_PathToGlobalConfig); }
                    // Trailing slashes, backslashes and spaces are trimmed before
                    // "ws_settings.ini" is appended, so "C:\cfg\" and "C:\cfg" resolve to the same
                    // file.
                    string settingsfilename = System.IO.Path.Combine(pathonly.TrimEnd(new char[] { '\\', '/', ' ' }), "ws_settings.ini");
                    // A missing file is first written with a complete default "ucardService"
                    // section, so the read below always finds every key GetValidDateString
                    // indexes.
                    if (System.IO.File.Exists(settingsfilename) == false)
                    {
                        IniFile inisettings = new IniFile(settingsfilename);
                        inisettings.WriteValue("ucardService", "oauth_server_url", "https://oauthserver-base-url/");
                        inisettings.WriteValue("ucardService", "clientid", "abcdef1234567890");
                        inisettings.WriteValue("ucardService", "secret", "abcdef1234567890");
                        inisettings.WriteValue("ucardService", "scope", "terminal");
                        inisettings.WriteValue("ucardService", "ucardservice_server_url", "https://ws-server-base-url/");
                        inisettings.WriteValue("ucardService", "version", "V1");
                        inisettings = null;
                        // Forces a collection and waits for finalizers after dropping the writer,
                        // before the same file is opened again for reading.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    // This is checked again rather than written as an else branch, so a file
                    // created just above is read too. If it still does not exist, _ExtSettings
                    // stays null.
                    if (System.IO.File.Exists(settingsfilename) == true)
                    {
                        IniFile inisettings = new IniFile(settingsfilename);
                        _ExtSettings = inisettings.GetSectionValues("ucardService");
                    }
                }
                catch
                {
                    // Since _WebService is already set by then, ConfigureWebService will not retry
                    // the load on this instance.
                    _ExtSettings = null;
                }
            }
        }

        public override string GetValidDateString(string CardID)
        {
            // The base implementation still runs, but its return value is replaced below.
            string retval = base.GetValidDateString(CardID);

            try
            {
                retval = "";

                // A null dictionary or a missing key throws here, and the catch below turns that
                // into "SYSTEMERROR".
                UAuth uauth = new UAuth(_ExtSettings["oauth_server_url"], _ExtSettings["clientid"], _ExtSettings["secret"], _ExtSettings["scope"], _ExtSettings["version"]);
                AccessToken atoken = uauth.Authenticate(); LogMe(atoken);

                // If Authenticate returned null, or a token with an empty access_token,
                // GetCardData returns no_auth without sending a request.
                UCardService svc = new UCardService(_ExtSettings["ucardservice_server_url"], atoken);
                UCardService.CardData cardInfo = null;

                UCardService.WSError wsret = svc.GetCardData(CardID, out cardInfo);
               
                if (wsret == UCardService.WSError.no_error)
                {
                    if (cardInfo != null)
                    {
                        LogMe(cardInfo);
                        UCardService.ValidateData valData = null;

                        // The validation result is only logged; retval does not depend on it.
                        svc.Validate(CardID, out valData);
                        if (valData != null)
                        {
                            LogMe(valData);
                        }

                        // Earlier results are cleared, so a successful call leaves exactly one
                        // record.
                        _QueryResults.DeleteRecords();
                        Record rec = new Record();

                        // Each CardData property becomes one item named after the property, for
                        // example an item "cardID" holding the card number and "recordID" holding
                        // the integer as text.
                        foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(cardInfo))
                        {
                            string name = descriptor.Name;
                            Object value = null;
                            try
                            {
                                value = descriptor.GetValue(cardInfo);
                            }
                            catch
                            {
                                // A getter that throws and a null value both end up as "", so
                                // every property still yields an item.
                                value = "";
                            }
                            if (value == null) { value = ""; }
                            rec.AddRecordItem(new RecordItem(name, value.ToString()));
                        }
                        _QueryResults.AddRecord(rec);
                        retval = "OK";
                    }
                }
                // If the call succeeded but returned null card data, neither block sets retval,
                // and "" is returned. The mapping is: no_data gives "CODINGERROR", unknown_card
                // gives "ANCARDEXIT", and no_auth, unknown_address or any other code gives
                // "SYSTEMERROR".
                if (wsret != UCardService.WSError.no_error)
                {
                    if (wsret == UCardService.WSError.no_data)
                    {
                        LogMe("Fehler bei GetCardData() - keine Daten vorhanden: " + wsret.ToString());
                        retval = "CODINGERROR"; // No data?!
                    }
                    else if (wsret == UCardService.WSError.unknown_card)
                    {
                        LogMe("Fehler bei GetCardData() - unbekannte Karte: " + wsret.ToString());
                        retval = "ANCARDEXIT"; // Keine Daten zum Login!
                    }
                    else if (wsret == UCardService.WSError.no_auth)
                    {
                        LogMe("Fehler bei GetCardData() - keine Authentifizierung am WS möglich: " + wsret.ToString());
                        retval = "SYSTEMERROR"; // Systemfehler bei Anmeldung an WebService
                    }
                    else if (wsret == UCardService.WSError.unknown_address)
                    {
                        LogMe("Fehler bei GetCardData() - unbekannte url: " + wsret.ToString());
                        retval = "SYSTEMERROR"; // Systemfehler
                    }
                    else
                    {
                        LogMe("Fehler bei GetCardData(): " + wsret.ToString());
                        retval = "SYSTEMERROR"; // Systemfehler
                    }
                }
            }
            catch (Exception ex)
            {
                retval = "SYSTEMERROR";
                LogMe("Exception at GetValidDateString(): " + ex.Message);
                // The exception text is also kept in _ErrorMessage, besides being logged.
                _ErrorMessage = "Exception at GetValidDateString(): " + ex.Message;
            }

            return retval;
        }
        /// <summary>
        /// Adds the value as milliseconds to 1970-01-01 and converts the result to local time.
        /// ToLocalTime treats the unspecified-kind start as UTC, so 86400000 gives 1970-01-02 00:00
        /// UTC, shown in the machine's zone.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is milliseconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dtDateTime = dtDateTime.AddMilliseconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }

        /// <summary>
        /// Writes one "name=value" line per public property between delimiter lines. The value of
        /// any property named access_token is written as "***".
        /// </summary>
        private void LogMe(Object dumpedObject)
        {
            LogItTime(string.Format(DELIMITER_TXT + "\r\n"));
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(dumpedObject))
            {
                string name = descriptor.Name;
                object value = descriptor.GetValue(dumpedObject);
                if (name == "access_token") { value = "***"; }
                LogItTime(string.Format("{0}={1}" + "\r\n", name, value));
            }
            LogItTime(string.Format(DELIMITER_TXT + "\r\n"));
        }
        /// <summary>
        /// Writes a plain text message framed by the same delimiter lines.
        /// </summary>
        private void LogMe(string Message)
        {
            LogItTime(string.Format(DELIMITER_TXT + "\r\n"));
            LogItTime(Message + "\r\n");
            LogItTime(string.Format(DELIMITER_TXT + "\r\n"));
        }
    }
}
