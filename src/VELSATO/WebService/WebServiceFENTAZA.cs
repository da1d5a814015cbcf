/*
 * Adapts a SOAP client to the BasicWebService contract. ConfigureWebService builds the client
 * once, and the overridden query methods then call it. They clear and refill the shared
 * _QueryResults store with Record/RecordItem rows, and report failures through _ErrorMessage,
 * _ErrorCode and LogIt instead of throwing. GetValidDateString and GetPersonData turn service
 * answers into records, GetPhoto decodes a Base64 picture, and SetCardData reads values from the
 * card's XML and sends them back as a small CARD document. The client must be configured before
 * any query, since each query dereferences _WebService inside a try block and would otherwise only
 * report an exception.
 */
using System;
using System.Collections.Generic;
using VELSATO.WebService.FENTAZAWS;
using System.Net;
using System.Net.Security;

using VELSATO.XML;




namespace VELSATO.WebService
{
    public class WebServiceFENTAZA : BasicWebService
    {
        /// <summary>
        /// Member
        /// </summary>
        private fune _WebService;       // QUATALIN 

        /// <summary>
        /// Konstruktor 
        /// </summary>
        public WebServiceFENTAZA()
        {
            // Leaves URL and credentials as InitializeData sets them, so the client built later
            // uses those values.
            InitializeData();
        }

        public WebServiceFENTAZA(string Url, string User, string Password)
        {
            // InitializeData runs first so the assignments below win over anything it sets for the
            // same fields.
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;

            _CardID = "";
            // Card type defaults to STA and up to 10 results are allowed; the error state starts
            // clear.
            _CardType = "STA";

            _ErrorCode = 0;
            _ErrorMessage = "";
            _MaxResultCount = 10;
        }

        /// <summary>
        /// configures the Webservice
        /// </summary>
        protected override void ConfigureWebService()
        {
            // The null check means the client, its credentials and the certificate handler are set
            // up only on the first call for this instance.
            if (_WebService == null)
            {
                LogIt("Start WebService FENTAZA!");
                _WebService = new fune();
                _WebService.Url = _WebUrl;
                // A null proxy makes requests go directly to the URL.
                _WebService.Proxy = null;

                // The same user and password are sent with every call made through this client.
                System.Net.NetworkCredential SvcCred = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = SvcCred;

                // TLS 1.0, TLS 1.1 und TLS 1.2
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // ServicePointManager settings are process-wide, so the protocol list above and
                // this handler affect every HTTP connection in the process, not only this client;
                // each instance that configures adds its own handler.
                ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;

            }
        }

        #region Überschriebene Methoden
        /// <summary>
        /// ruft die Validierungsdaten des Barcodetickets ab
        /// </summary>
        /// <param name="CardID"></param>
        /// <returns></returns>
        public override string GetValidDateString(string CardID)
        {
            // Starts from the base class's value, which is returned unchanged when the service
            // answers without a date and without an error message.
            string strValidDate = base.GetValidDateString(CardID);
            try
            {
                // Earlier results are cleared before the call, so a failed query leaves
                // _QueryResults empty rather than stale.
                GetValidationDataResult result = null;

                // Datenbankreinigung
                _QueryResults.DeleteRecords();

                // One record serves both outcome branches and is only added to _QueryResults when
                // a date or an error message is found.
                Record Rec = new Record();

                result = _WebService.GetValidationData(CardID);

                // On success the card's Gueltigkeit text is returned as it is and stored as a
                // single record with the key Gueltigkeit.
                if ((result != null) && (result.Card != null) && (result.Card.Gueltigkeit != null))
                {
                    _ErrorMessage = string.Empty;

                    strValidDate = result.Card.Gueltigkeit;
                    Rec.AddRecordItem(new RecordItem("Gueltigkeit", strValidDate));
                    _QueryResults.AddRecord(Rec);
                }
                else if (result == null)
                {
                    // With no result at all, the return value stays what the base class gave.
                    _ErrorMessage = "Unbekannter Fehler!";
                }
                else if ((result != null) && (result.Error != null) && (result.Error.Message != null))
                {
                    // The service's error text becomes both _ErrorMessage and a statusMessage
                    // record, and the empty return value tells callers to read the message from
                    // there.
                    _ErrorMessage = result.Error.Message;

                    LogIt("Add Result: statusMessage = " + result.Error.Message);
                    Rec.AddRecordItem(new RecordItem("statusMessage", result.Error.Message));
                    _QueryResults.AddRecord(Rec);

                    // Fehlermeldung steht in StatusMessage
                    strValidDate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogIt("Webservice: Exception " + ex.Message);
                // Any exception, including one from a client not yet configured, is signalled by
                // the fixed string SYSTEMERROR instead of a date.
                strValidDate = "SYSTEMERROR";
            }

            return strValidDate;

        }

        /// <summary>
        /// ruft die Personendaten aus dem QUATALIN ab
        /// </summary>
        /// <param name="SearchClause"></param>
        /// <returns></returns>
        public override bool GetPersonData(string SearchClause)
        {
            // The base result is overwritten below; only the service outcome decides the return
            // value.
            bool bRes = base.GetPersonData(SearchClause);

            try
            {
                bRes = false;

                // Datenbankreinigung
                _QueryResults.DeleteRecords();

                GetPersonDataResult result = null;
                // This is the first read of _WebService, so an unconfigured client fails here and
                // falls into the catch.
                LogIt("Webservice URL: " + _WebService.Url);

                // CardType is the member that the three-argument constructor sets to STA, not a
                // parameter of this method.
                result = _WebService.GetPersonData(SearchClause, CardType);

                // Logged once the call returns without an exception, even if it returned no
                // records.
                LogIt("Webservice: Personenabfrage erfolgreich.");

                if (result != null && result.Record != null && result.Record.Length > 0)
                {
                    // Each Person becomes one Record with the same eight keys in a fixed order;
                    // null fields are stored as empty strings, so every key is present in every
                    // record.
                    foreach (Person item in result.Record)
                    {
                        Record Rec = new Record();
                        //Familienname
                        if (item.Familienname != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Familienname", item.Familienname.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Familienname", string.Empty));
                        }

                        // Name
                        if (item.Name != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Name", item.Name.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Name", string.Empty));
                        }

                        // Titel
                        if (item.Titel != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Titel", item.Titel.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Titel", string.Empty));
                        }

                        // Geburtsdatum
                        if (item.Geburtsdatum != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Geburtsdatum", item.Geburtsdatum.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Geburtsdatum", string.Empty));
                        }

                        // CardType
                        if (item.CardType != null)
                        {
                            Rec.AddRecordItem(new RecordItem("CardType", item.CardType.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("CardType", string.Empty));
                        }

                        // AlephID
                        if (item.Aleph != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Aleph", item.Aleph.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Aleph", string.Empty));
                        }
                        // Matrikelnummer
                        if (item.Matrikelnummer != null)
                        {
                            Rec.AddRecordItem(new RecordItem("Matrikelnummer", item.Matrikelnummer.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("Matrikelnummer", string.Empty));
                        }

                        // QUATALIN_ID
                        if (item.PersonIdentifier != null)
                        {
                            // This key name is also one that SetCardData looks for,
                            // case-insensitively, in the card XML.
                            Rec.AddRecordItem(new RecordItem("PersonIdentifier", item.PersonIdentifier.ToString()));
                        }
                        else
                        {
                            Rec.AddRecordItem(new RecordItem("PersonIdentifier", string.Empty));
                        }

                        _QueryResults.AddRecord(Rec);
                    }
                    // True only when at least one person was returned.
                    bRes = true;
                }
                else
                {
                    bRes = false;
                    // An empty outcome has three cases: a null result, a service error with a
                    // non-empty Number, or simply no records. Each leaves a different
                    // _ErrorMessage, and the last clears it, which separates no match from a
                    // failure.
                    if (result == null)
                    {
                        _ErrorMessage = "Unbekannter Fehler bei der FENTAZA Personenabfrage!";
                    }
                    else if (result.Error != null && result.Error.Number != "")
                    {
                        _ErrorMessage = result.Error.Message;
                    }
                    else
                    {
                        _ErrorMessage = "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogIt("Exception bei Personenabfrage: " + ex.Message);
                // The exception text is exposed through _ErrorMessage; the records cleared before
                // the call stay cleared.
                _ErrorMessage = ex.Message;
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// ruft das Bild aus der QUATALIN ab
        /// </summary>
        /// <param name="CardType"></param>
        /// <param name="personID"></param>
        /// <returns></returns>
        public override byte[] GetPhoto(string CardType, string personID)
        {
            // The base return value is not used; the result comes only from the service call
            // below.
            base.GetPhoto(CardType, personID);

            GetPersonPhotoResult Picture = null;
            try
            {
                Picture = _WebService.GetPersonPhoto(personID);

                if ((Picture != null) && (Picture.Picture != null) && (Picture.Picture != ""))
                {
                    // Invalid Base64 throws FormatException, which the catch below turns into a
                    // null return with the exception text as the message.
                    return System.Convert.FromBase64String(Picture.Picture);
                }
                else
                {
                    // _ErrorCode is set to -1 only on this path, not when an exception is caught.
                    _ErrorCode = -1;
                    // A service error counts only when its Number is non-empty.
                    if ((Picture != null) && (Picture.Error != null) && (Picture.Error.Number != ""))
                    {
                        _ErrorMessage = "Could not retrieve Photo: " + Picture.Error.Message;
                    }
                    else
                    {
                        _ErrorMessage = "Unbekannter Fehler!";
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogIt("Exception bei Personenabfrage: " + ex.Message);
                _ErrorMessage = ex.Message;
            }
            // Reached only after an exception.
            return null;
        }

        /// <summary>
        /// setzt das Bild
        /// </summary>
        /// <param name="CardType"></param>
        /// <param name="personID"></param>
        /// <returns></returns>
        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            // Nothing is sent to the service here: the result is true whenever the base call
            // returns without throwing, whatever it returned.
            bool bRet = false;
            try
            {   
                // vorbereitung
                bRet = base.SetPhoto(CardType, personID, Base64Image);

                bRet = true;
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        // 06.05.2020 die übergebenen CardDaten sind ein XMLString in einem StringObject
        private List<BasicTypeEntry> GetCardDataFromXML(string strData)
        {
            // Converts the card's XML string into name/value entries for SetCardData.
            XMLDecoder XmlDec = new XMLDecoder();
            List<BasicTypeEntry> myCardData = XmlDec.XMLStringData2EntryList(strData);

            return myCardData;
        }
        /// <summary>
        /// schreibt die Kartendaten in die QUATALIN
        /// </summary>
        /// <param name="CardData"></param>
        /// <returns></returns>
        public override bool SetCardData(BasicCardData CardData)
        {
            // As in GetPersonData, the base result is overwritten, but this base call is made
            // before the try, so its exceptions are not caught here.
            bool bRes = base.SetCardData(CardData);
            string strPersonID = "";
            string strUID = "";
            string strCardType = "";
            string strMatNo = "";
            SetCardDataResult result = null;    // QUATALIN Objekt

            try
            {
                bRes = false;

                // Packe jetzt die Kartendaten hinzu
                //Gathering Carddata
                List<BasicTypeEntry> myCardData = GetCardDataFromXML(CardData.XmlData);

                // Names are matched case-insensitively via ToUpper. Other names are ignored, a
                // repeated name keeps its last value, and a missing one leaves an empty string.
                foreach (BasicTypeEntry entry in myCardData)
                {
                    if (entry.Name.ToUpper() == "PERSONIDENTIFIER")
                    {
                        strPersonID = entry.GetValueString();
                    }
                    else if (entry.Name.ToUpper() == "UID")
                    {
                        strUID = entry.GetValueString();
                    }
                    else if (entry.Name.ToUpper() == "CARDTYPE")
                    {
                        strCardType = entry.GetValueString();
                    }
                    else if (entry.Name.ToUpper() == "MATRIKELNUMMER")
                    {
                        strMatNo = entry.GetValueString();
                    }
                }
                {
                    // bau die CardData
                    string strCardData = "<CARD>";
                    // Example: UID 04A1B2, card type STA and MatNo 12345 give
                    // <CARD><UID>04A1B2</UID><CARD_TYPE>STA</CARD_TYPE><MAT_NR>12345</MAT_NR><DATE>…</DATE></CARD>,
                    // with today's date in the current culture's short date format.
                    strCardData = strCardData + "<UID>" + strUID + "</UID>";
                    strCardData = strCardData + "<CARD_TYPE>" + strCardType + "</CARD_TYPE>";
                    strCardData = strCardData + "<MAT_NR>" + strMatNo + "</MAT_NR>";
                    strCardData = strCardData + "<DATE>" + System.DateTime.Now.ToShortDateString() + "</DATE>";
                    strCardData += "</CARD>";

                    LogIt("personID: " + strPersonID.ToString());
                    LogIt("CardDataIntern: " + strCardData.ToString());

                    // The person id is passed separately from the CARD document.
                    result = _WebService.SetCardData(strPersonID, strCardData);

                    // Result is compared as text, so TRUE, true or True all succeed; any other
                    // non-null text returns false without setting _ErrorMessage.
                    if (result != null && result.Result != null)
                    {
                        if (result.Result.ToUpper() == "TRUE")
                        {
                            bRes = true;
                        }
                    }
                    else
                    {
                        bRes = false;
                        // Error details are used only when message and number are both present;
                        // otherwise a generic message is logged.
                        if (result != null && result.Error != null && result.Error.Message != null && result.Error.Number != null)
                        {
                            _ErrorMessage = "Could not retrieve Photo: " + result.Error.Message;
                            LogIt("Fehler beim setzen der Kartendaten: " + "(ErrNr.: " + result.Error.Number + ")" + result.Error.Message);
                        }
                        else
                        {
                            _ErrorMessage = "Unbekannter Fehler";
                            LogIt("Fehler beim setzen der Kartendaten: " + _ErrorMessage);
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // On exception only the log records the cause; _ErrorMessage keeps its previous
                // value.
                bRes = false;
                result = null;
                LogIt("Exception beim Rückschreiben der Kartendaten: " + ex.Message);
            }
            return bRes;
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reported no policy errors.
        /// </summary>
        private bool OnCheckSSLCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion

    }
}
