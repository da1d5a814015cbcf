/*
 * Implements the card web service on top of the IAnauservice client, which ConfigureWebService
 * creates once with the URL, credentials, no proxy, and process-wide TLS settings. Every call
 * wraps the service's XML reply in a response element, loads it into _QueryResults, and treats the
 * text of the first item of the second record as an error message. A missing second record means
 * success. Depending on the call, that error text is copied into _ErrorMessage, used to pick a
 * false result, or used to pick a marker string. Exceptions are caught and turned into false, null
 * or SYSTEMERROR.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VELSATO.XML;
using VELSATO.RestServer;
using VELSATO.WebService.TELDEVO;

namespace VELSATO.WebService
{
    public class WebServiceWELTARIO : BasicWebService
    {
        /// <summary>
        /// Stays null until ConfigureWebService runs; any call made before then throws inside its
        /// try and ends in that method's failure result.
        /// </summary>
        private IAnauservice _WebService;

       
        
        #region Initialisierung
        public WebServiceWELTARIO()
        {
            this.InitializeData();

        }

        /// <summary>
        /// _CardType starts as STA here, and GetPersonData passes it to the service.
        /// </summary>
        public WebServiceWELTARIO(string Url, string User, string Password)
        {
            this.InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;

            _CardID = "";
            _CardType = "STA";
            _ErrorCode = 0;
            _ErrorMessage = "";
            _MaxResultCount = 10; //Nur die ersten 10 Treffer der Suche abfragen
        }

        /// <summary>
        /// The null check makes this run only once per instance, but the global protocol and
        /// certificate settings it changes apply to every HTTPS connection in the process.
        /// </summary>
        protected override void ConfigureWebService()
        {
            if (_WebService == null)
            {
                LogIt("Start WebService WELTARIO!");
                _WebService = new IAnauservice();

                _WebService.Url = _WebUrl;
                _WebService.Proxy = null; //Proxyserver auf NULL setzen

                NetworkCredential myNetworkCredential = new NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = myNetworkCredential;

                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                // Each configured instance adds its own handler to the shared callback rather than
                // replacing the ones already there.
                System.Net.ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;
            }
        }
        #endregion //Initialisierung

        #region Verfügbare Webservicemethoden für TELDEVO

        /// <summary>
        /// Returns true for any non-empty reply, even when the reply carries an error text, which
        /// then sits in _ErrorMessage. It returns false for an empty reply with an empty message,
        /// for a null reply with a generic message, and for an exception with its message.
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            bool ret = base.GetPersonData(SearchClause);
            try
            {
                ret = false;
                _QueryResults.DeleteRecords();
                string result = null;

                LogIt("Webservice URL: " + _WebService.Url);
                result = _WebService.GetPersonData(SearchClause, CardType);
                LogIt("Webservice: Personenabfrage erfolgreich.");

                if ((result != null) && (result != ""))
                {

                    string sAusweisTyp = "";
                    // The reply is wrapped so that it has a single root element before being read;
                    // when an error element follows the data, it becomes the second record checked
                    // below.
                    _QueryResults.ReadFromString("<response>" + result + "</response>");

                    try
                    {
                        // An index error here, when there is no second record, is the normal
                        // success case and yields an empty error text.
                        sAusweisTyp = _QueryResults.Records[1].RecordItems[0].ToTextString();
                    }
                    catch
                    {
                        sAusweisTyp = "";
                    }

                    if (sAusweisTyp != "")
                    {
                        _ErrorMessage = sAusweisTyp;

                    }
                    else
                    {
                        _ErrorMessage = "";
                        // On success the unwrapped reply is read again with empty Error elements
                        // removed, so _QueryResults ends up holding only the person records.
                        _QueryResults.ReadFromString(result.Replace("<Error/>", ""));
                    }

                    ret = true;
                }
                else
                {
                    ret = false;
                    if (result == null) _ErrorMessage = "Unbekannter Fehler bei der TELDEVO Personenabfrage!";
                    else _ErrorMessage = "";
                }
            }
            catch (Exception myExc)
            {
                LogIt("Exception bei Personenabfrage: " + myExc.Message);
                _ErrorMessage = myExc.Message;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the Base64-decoded content of the first item of the first record. When the reply
        /// carries an error text it returns null with the error text in _ErrorMessage; an empty
        /// reply sets ErrorCode -1, and an exception also returns null.
        /// </summary>
        public override Byte[] GetPhoto(string CardType, string personID)
        {
            Byte[] ret = base.GetPhoto(CardType, personID);
            var resultPhoto = "";
            try
            {
                ret = null;
                resultPhoto = _WebService.GetPersonPhoto(personID, CardType);
                if ((resultPhoto != null) && (resultPhoto != ""))
                {

                    string sAusweisTyp = "";
                    _QueryResults.ReadFromString("<response>" + resultPhoto + "</response>");

                    try 
                    {
                        sAusweisTyp = _QueryResults.Records[1].RecordItems[0].ToTextString();
                    } 
                    catch 
                    {
                        sAusweisTyp = "";
                    }

                    try
                    {
                        string sPicture = _QueryResults.Records[0].RecordItems[0].ToTextString();
                    }catch 
                    {
                    }

                    if (sAusweisTyp != "")
                    {
                        _ErrorMessage = "Could not retrieve Photo: " + sAusweisTyp;

                    }
                    else
                    {
                        _ErrorMessage = "";
                        // Text that is not valid Base64 makes this throw, which ends in the catch
                        // and returns null.
                        ret = Convert.FromBase64String(_QueryResults.Records[0].RecordItems[0].ToTextString());
                    }


                    return ret;
                }
                else
                {
                    _ErrorCode = -1;
                    _ErrorMessage = "Could not retrieve Photo!";
                    return null;
                }

            }
            catch (Exception myExc)
            {
                LogIt("Exception bei Personenabfrage: " + myExc.Message);
                _ErrorMessage = myExc.Message;
                return null; 
            }
        }

        /// <summary>
        /// Returns true when the reply carries no error text. A null or empty reply wraps to an
        /// empty response element, has no second record, and so also counts as success. Exceptions
        /// return false without setting a message.
        /// </summary>
        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            bool ret = false;
            try
            {
                ret = base.SetPhoto(CardType, personID, Base64Image);
                var resultPhoto = _WebService.SetPersonPhoto(personID, CardType, Base64Image);

                string sAusweisTyp = "";
                _QueryResults.ReadFromString("<response>" + resultPhoto + "</response>");

                try
                {
                    sAusweisTyp = _QueryResults.Records[1].RecordItems[0].ToTextString();
                }
                catch
                {
                    sAusweisTyp = "";
                }

                if (sAusweisTyp != "")
                {
                    _ErrorMessage = sAusweisTyp;
                    ret = false;
                }
                else
                {
                    _ErrorMessage = "";
                    ret = true;
                }

                

            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Takes UID, SID, card type and person id from the card's XML, sends UID and SID as a
        /// small CardData document, and returns true when the reply carries no error text.
        /// </summary>
        public override bool SetCardData(BasicCardData CardData)
        {
            bool _bRet = base.SetCardData(CardData);

            string UID = "";
            string SID = "";
            string PID = "";
            string CardType = "";
            string retCode = "";

            try
            {
                _bRet = false;
                //CardData aus den XML-Daten extrahieren
                List<BasicTypeEntry> myCardDataList = GetCardDataFromXML(CardData.XmlData);
                // Names are compared in upper case, so uid and Uid match too. Unknown entries are
                // ignored, and a repeated name keeps its last value; fields that never appear stay
                // empty.
                foreach (BasicTypeEntry myCardDataEntry in myCardDataList)
                {
                    if (myCardDataEntry.Name.ToUpper() == "UID")
                        UID = myCardDataEntry.GetValueString();
                    else if (myCardDataEntry.Name.ToUpper() == "SID")
                        SID = myCardDataEntry.GetValueString();
                    else if (myCardDataEntry.Name.ToUpper() == "CARDTYPE")
                        CardType = myCardDataEntry.GetValueString();
                    else if (myCardDataEntry.Name.ToUpper() == "PERSONID")
                        PID = myCardDataEntry.GetValueString();
                }

                // Built by plain concatenation, so the values go into the XML text exactly as they
                // were read.
                string CardDataIntern = "<CardData>";
                CardDataIntern += "<UID>" + UID + "</UID>";
                CardDataIntern += "<SID>" + SID + "</SID>";
                CardDataIntern += "</CardData>";

                LogIt("personID: " + PID.ToString());
                // this.CardType is the inherited property, not the local variable filled from the
                // XML, and only the local is sent to the service below.
                LogIt("CardType: " + this.CardType.ToString());
                LogIt("CardDataIntern: " + CardDataIntern.ToString());

                retCode = _WebService.SetCardData(PID,CardType,CardDataIntern);
                string sAusweisTyp = "";

                _QueryResults.ReadFromString("<response>" + retCode + "</response>");

                try
                {
                    sAusweisTyp = _QueryResults.Records[1].RecordItems[0].ToTextString();
                }
                catch
                {
                    sAusweisTyp = "";
                }

                if (sAusweisTyp != "")
                {
                    _ErrorMessage = sAusweisTyp;
                    _bRet = false;
                }
                else
                {
                    _ErrorMessage = "";
                    _bRet = true;
                }

            }
            catch (Exception myExc)
            {
                _bRet = false;
                retCode = null;
                LogIt("Exception beim Rückschreiben der Kartendaten: " + myExc.Message);
            }
            return _bRet;
        }
        #endregion //Verfügbare Webservicemethoden


        /// <summary>
        /// Delegates to XMLDecoder, which turns the XML text into a list of named entries for
        /// SetCardData.
        /// </summary>
        private List<BasicTypeEntry> GetCardDataFromXML(string strData)
        {
            XMLDecoder myXmlDecoder = new XMLDecoder();
            List<BasicTypeEntry> returnList = myXmlDecoder.XMLStringData2EntryList(strData);

            return returnList;
        }

        //Webservice: TELDEVO
        public override string GetValidDateString(string CardID)
        {
            // Returns the ValString value of the first record on success, CARDERROR when the reply
            // carries an error text, and SYSTEMERROR for a null or empty reply or for any
            // exception.
            String ret = base.GetValidDateString(CardID);

            try
            {
                string result = "";
                _QueryResults.DeleteRecords();
                Record temp_rec = new Record();

                result = _WebService.GetValidationData(CardID);

                if ((result != null) && (result != ""))
                {
                    _ErrorMessage = string.Empty;

                    string sAusweisTyp = "";

                    _QueryResults.ReadFromString("<response>" + result + "</response>");

                    try
                    {
                        sAusweisTyp = _QueryResults.Records[1].RecordItems[0].ToTextString();
                    }
                    catch 
                    {
                        sAusweisTyp = "";
                    }

                    if (sAusweisTyp != "")
                    {
                        _ErrorMessage = sAusweisTyp;
                        ret = "CARDERROR";
                    }
                    else
                    {
                        _ErrorMessage = "";
                        ret = _QueryResults.Records[0].GetItemValueStringByName("ValString");
                        // Copies the value into a Gueltigkeit item of the same record, so callers
                        // can read the valid date from _QueryResults under that name.
                        _QueryResults.Records[0].AddRecordItem(new RecordItem("Gueltigkeit", ret));
                    }
                }
                else
                {
                    _ErrorMessage = "Unbekannter Fehler!";
                    ret = "SYSTEMERROR";
                }
            }
            catch (System.Exception myExc)
            {
                LogIt("Webservice: Exception " + myExc.Message);
                ret = "SYSTEMERROR";
            }


            return ret;
        }



        #region Http(s) - Funktionen

        /// <summary>
        /// Accepts a server certificate only when the platform reports no SSL policy errors, for
        /// example rejecting a name mismatch or an untrusted chain.
        /// </summary>
        private bool OnCheckSSLCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        #endregion //Http(s) - Funktionen
    }
}
