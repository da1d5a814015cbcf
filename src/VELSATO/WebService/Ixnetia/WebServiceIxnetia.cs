/*
 * Implements the card web service over plain HTTP GET requests. Each call is built from _WebUrl
 * plus a script name and query string, uses a 10-second timeout, reads the whole response body,
 * and for most calls deserialises it as JSON into the data contract classes declared here.
 * GetPersonData and GetValidDateString clear _QueryResults and refill it with Record objects whose
 * item names come from the contract fields. GetPhoto decodes a Base64 picture. SetCardData reads
 * its parameters from the card's XML and expects a literal TRUE in reply. Failures are reported
 * through return values and the inherited error fields, not through exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Xml;
using System.Runtime.Serialization;
using VELSATO.Files;

namespace VELSATO.WebService.Ixnetia
{
    #region HTTP-Transfer Devices für JSON serialisierte Rückgaben
    /// <summary>
    /// Body of the photo reply; Picture carries Base64 text that GetPhoto turns into raw bytes.
    /// </summary>
    [DataContract]
    public class PictureData
    {
        [DataMember]
        public string Picture { get; set; }
    }

    /// <summary>
    /// Top level of the validation reply, expected as an object with a Card member;
    /// GetValidDateString substitutes empty objects and empty strings when parts are missing.
    /// </summary>
    [DataContract]
    public class CardDataInfo
    {
        [DataMember]
        public CardData Card { get; set; }
    }

    [DataContract]
    public class CardData
    {
        [DataMember]
        public string Gueltigkeit { get; set; }

        [DataMember]
        public string Zusatz { get; set; }

        [DataMember]
        public string Bibnum { get; set; }

        [DataMember]
        public string CardType { get; set; }
    }

    /// <summary>
    /// Root of the person search reply, nested as Record and then a Person array; every level is
    /// checked for null before use.
    /// </summary>
    [DataContract]
    public class PersonResp
    {
        [DataMember]
        public RecordData Record { get; set; }
    }

    [DataContract]
    public class RecordData
    {
        [DataMember]
        public PersonData[] Person { get; set; }
    }

    /// <summary>
    /// One search hit. Since DataMember sets no Name, data contract serialisation uses these
    /// property names as the keys, and GetPersonData copies each one into a record item with the
    /// same name.
    /// </summary>
    [DataContract]
    public class PersonData
    {
        [DataMember]
        public string Nachname { get; set; }

        [DataMember]
        public string Vorname { get; set; }

        [DataMember]
        public string Titel { get; set; }

        [DataMember]
        public string Uid { get; set; }

        [DataMember]
        public string Personid { get; set; }

        [DataMember]
        public string Bibnum { get; set; }

        [DataMember]
        public string Cardname { get; set; }

        [DataMember]
        public string Cardnum { get; set; }

        [DataMember]
        public string Front01 { get; set; }

        [DataMember]
        public string Front02 { get; set; }

        [DataMember]
        public string Front03 { get; set; }

        [DataMember]
        public string Back01 { get; set; }

        [DataMember]
        public string Back02 { get; set; }

        [DataMember]
        public string Back03 { get; set; }
    }
    #endregion //HTTP Transfer-Devices


    public class WebServiceIxnetia : BasicWebService
    {
        /// <summary>
        /// Settings read from the CardService section of ws_settings.ini; null until loaded, and
        /// reset to null after a failed load so that the next call tries again.
        /// </summary>
        Dictionary<string, string> _ExtSettings;

        #region Initialisierung
        public WebServiceIxnetia()
        {
            this.InitializeData();
            _ExtSettings = null;
        }

        /// <summary>
        /// The script names are appended directly to Url, so it must already end with a path
        /// separator. _CardType starts empty, so GetPersonData sends an empty CardType unless it is
        /// set elsewhere.
        /// </summary>
        public WebServiceIxnetia(string Url, string User, string Password)
        {
            this.InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;

            _CardID = "";
            _CardType = "";
            _ErrorCode = 0;
            _ErrorMessage = "";
            _MaxResultCount = 10; //Nur die ersten 10 Treffer der Suche abfragen
            _ExtSettings = null;
        }

        /// <summary>
        /// Only logs; no client object is kept, because every method builds its own HttpWebRequest.
        /// </summary>
        protected override void ConfigureWebService()
        {
            LogIt("Start WebServiceIxnetia!");
           
        }

        /// <summary>
        /// Loads the settings only once they are still null. _PathToGlobalConfig may name a file or
        /// a folder: for an existing file such as C:\cfg\global.ini its folder is used, giving
        /// C:\cfg\ws_settings.ini.
        /// </summary>
        private void GetExtendedWsSettings()
        {
            if (_ExtSettings == null)
            {
                try
                {
                    string strCheckini = _PathToGlobalConfig;
                    if (File.Exists(_PathToGlobalConfig))
                    {
                        strCheckini = Path.GetDirectoryName(_PathToGlobalConfig);
                    }
                    // Trailing slashes, backslashes and spaces are trimmed first, so a folder
                    // given as C:\cfg\ does not produce a doubled separator.
                    string strInifile = Path.Combine(strCheckini.TrimEnd(new char[] { '\\', '/', ' ' }), "ws_settings.ini");

                    // A missing settings file is created with one default oauth_server_url entry,
                    // which means the read below always finds a CardService section.
                    if (!File.Exists(strInifile))
                    {
                        IniFile myIni = new IniFile(strInifile);
                        myIni.WriteValue("CardService", "oauth_server_url", "https://oauthserver-base-url/");
                        myIni = null;
                        // Forces a collection and waits for finalizers after the writer is
                        // released, before the file is opened again for reading.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }

                    if (File.Exists(strInifile))
                    {
                        IniFile myIni = new IniFile(strInifile);
                        _ExtSettings = myIni.GetSectionValues("CardService");
                    }
                }
                catch
                {
                    _ExtSettings = null;
                }
            }
        }
        #endregion //Initialisierung
     

        #region Bereitgestellte Webservicemethoden

        /// <summary>
        /// Returns true when at least one person was found and copied into _QueryResults as one
        /// Record per hit. An empty or malformed reply sets ErrorCode to -1 and returns false. A
        /// transport or parse exception is logged and also returns false, without setting the error
        /// fields.
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            bool _bRet = false;
            PersonResp myPersList = null;

            base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();


            try
            {
                // SearchClause and _CardType are inserted into the query string exactly as given.
                string sWsUrl = _WebUrl + string.Format("GetPersonData.php?SearchValue={0}&CardType={1}", SearchClause, _CardType);

                HttpWebRequest req = WebRequest.Create(sWsUrl) as HttpWebRequest;
                req.Timeout = 10000;

                WebResponse myResponse = null;
                myResponse = req.GetResponse() as HttpWebResponse;


                using (Stream stream = myResponse.GetResponseStream())
                {

                    var sr = new StreamReader(stream);
                    string content = sr.ReadToEnd();

                    myPersList = JSONConv.Deserialize<PersonResp>(content);

                    // Covers a null deserialisation result and any missing level of the nesting,
                    // as well as an empty array, so the loop below can index without further
                    // checks.
                    if (myPersList == null || myPersList.Record == null || myPersList.Record.Person == null || myPersList.Record.Person.Length == 0)
                    {
                        _bRet = false;
                        ErrorCode = -1;
                        ErrorMessage = "Keine Daten vorhanden!";
                        // Returning inside the using block still disposes the response stream.
                        return _bRet;
                    }
                    for (int i = 0; i < myPersList.Record.Person.Length; i++)
                    {
                        Record myRec = new Record();
                        // A null field becomes an empty string, so every record carries all
                        // fifteen items even when the service leaves some out.
                        myRec.AddRecordItem(new RecordItem("Personid", myPersList.Record.Person[i].Personid == null ? "" : myPersList.Record.Person[i].Personid));
                        myRec.AddRecordItem(new RecordItem("Nachname", myPersList.Record.Person[i].Nachname == null ? "" : myPersList.Record.Person[i].Nachname));
                        myRec.AddRecordItem(new RecordItem("Vorname", myPersList.Record.Person[i].Vorname == null ? "" : myPersList.Record.Person[i].Vorname));
                        myRec.AddRecordItem(new RecordItem("Titel", myPersList.Record.Person[i].Titel == null ? "" : myPersList.Record.Person[i].Titel));
                        myRec.AddRecordItem(new RecordItem("Bibnum", myPersList.Record.Person[i].Bibnum == null ? "" : myPersList.Record.Person[i].Bibnum));
                        myRec.AddRecordItem(new RecordItem("Cardname", myPersList.Record.Person[i].Cardname == null ? "" : myPersList.Record.Person[i].Cardname));
                        myRec.AddRecordItem(new RecordItem("Cardnum", myPersList.Record.Person[i].Cardnum == null ? "" : myPersList.Record.Person[i].Cardnum));
                        myRec.AddRecordItem(new RecordItem("Uid", myPersList.Record.Person[i].Uid == null ? "" : myPersList.Record.Person[i].Uid));
                        // Unlike the other items, cardType comes from this object's _CardType and
                        // not from the reply, and its name starts with a lower-case letter.
                        myRec.AddRecordItem(new RecordItem("cardType", _CardType));
                        myRec.AddRecordItem(new RecordItem("Back01", myPersList.Record.Person[i].Back01 == null ? "" : myPersList.Record.Person[i].Back01));
                        myRec.AddRecordItem(new RecordItem("Back02", myPersList.Record.Person[i].Back02 == null ? "" : myPersList.Record.Person[i].Back02));
                        myRec.AddRecordItem(new RecordItem("Back03", myPersList.Record.Person[i].Back03 == null ? "" : myPersList.Record.Person[i].Back03));
                        myRec.AddRecordItem(new RecordItem("Front01", myPersList.Record.Person[i].Front01 == null ? "" : myPersList.Record.Person[i].Front01));
                        myRec.AddRecordItem(new RecordItem("Front02", myPersList.Record.Person[i].Front02 == null ? "" : myPersList.Record.Person[i].Front02));
                        myRec.AddRecordItem(new RecordItem("Front03", myPersList.Record.Person[i].Front03 == null ? "" : myPersList.Record.Person[i].Front03));
                        _QueryResults.AddRecord(myRec);
                    }


                    _bRet = true;
                }

            }
            catch (Exception myExc)
            {
                LogIt("Exception bei der Personen-Abfrage: " + myExc.Message);
                myPersList = null;
                _bRet = false;
            }

            return _bRet;
        }


        /// <summary>
        /// Returns the decoded photo bytes, or null with ErrorCode -1 and the exception text in
        /// _ErrorMessage.
        /// </summary>
        public override Byte[] GetPhoto(string CardType, string personID)
        {
            Byte[] ret = base.GetPhoto(CardType, personID);
            string sWsUrl = _WebUrl + string.Format("GetPersonPhoto.php?PersonIdentifier={0}&CardType={1}", personID, CardType);
            PictureData myPict = null;
            // The request is created before the try, so an exception thrown by WebRequest.Create,
            // for example on a malformed URL, reaches the caller instead of the catch.
            HttpWebRequest req = WebRequest.Create(sWsUrl) as HttpWebRequest;
            req.Timeout = 10000;
       
            WebResponse myResponse = null;
            try
            {
                myResponse = req.GetResponse() as HttpWebResponse;

                using (Stream stream = myResponse.GetResponseStream())
                {

                    var sr = new StreamReader(stream);
                    string content = sr.ReadToEnd();

                    myPict = JSONConv.Deserialize<PictureData>(content);

                    // A missing Picture member makes FromBase64String throw on null, and invalid
                    // Base64 throws too; both end in the catch and return null.
                    ret = Convert.FromBase64String(myPict.Picture);
   
                }
            }
            catch(Exception myExc)
            {
                _ErrorCode = -1;
                _ErrorMessage = "Foto kann nicht abgefragt werden: " + myExc.Message;
                ret = null;
         
            }
            return ret;
       
        }


        /// <summary>
        /// Returns the Gueltigkeit text of the card, or an empty string after any exception, and
        /// leaves exactly one Record with four items in _QueryResults on success.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            CardDataInfo oRet = null;
            string ret = base.GetValidDateString(CardID);
            _QueryResults.DeleteRecords();

            try
            {
                string sWsUrl = _WebUrl + string.Format("GetValidationData.php?CardIdentifier={0}", CardID);
                HttpWebRequest req = WebRequest.Create(sWsUrl) as HttpWebRequest;
                req.Timeout = 10000; 

                WebResponse myResponse = null;
                myResponse = req.GetResponse() as HttpWebResponse;

                using (Stream stream = myResponse.GetResponseStream())
                {
                    var sr = new StreamReader(stream);
                    string content = sr.ReadToEnd();
                    oRet = JSONConv.Deserialize<CardDataInfo>(content);
                    // Each missing level or field is replaced by an empty object or string, so a
                    // reply of {} still yields a record of four empty items and a result of "".
                    if (oRet == null)
                        oRet = new CardDataInfo();

                    if (oRet.Card == null)
                        oRet.Card = new CardData();
                    if (oRet.Card.Gueltigkeit == null)
                        oRet.Card.Gueltigkeit = "";
                    if (oRet.Card.Zusatz == null)
                        oRet.Card.Zusatz = "";
                    if (oRet.Card.Bibnum == null)
                        oRet.Card.Bibnum = "";
                    if (oRet.Card.CardType == null)
                        oRet.Card.CardType = "";

                    Record myRec = new Record();
                    myRec.AddRecordItem(new RecordItem("Gueltigkeit", oRet.Card.Gueltigkeit));
                    myRec.AddRecordItem(new RecordItem("Zusatz", oRet.Card.Zusatz));
                    myRec.AddRecordItem(new RecordItem("Bibnum", oRet.Card.Bibnum));
                    myRec.AddRecordItem(new RecordItem("CardType", oRet.Card.CardType));
                    _QueryResults.AddRecord(myRec);

                    ret = oRet.Card.Gueltigkeit;
                }

            }
            catch (Exception myExc)
            {
                LogIt("Exception at decode WebService Response: " + myExc.Message);
                ret = "";
            }
         

            LogIt("Valid Date: " + ret);
            return ret;
        }



        /// <summary>
        /// Sends person id, card type, UID and card number to the service and returns true only
        /// when the reply body is TRUE in any letter case. For example, "true" succeeds, while
        /// "TRUE" followed by a newline fails with ErrorCode -2.
        /// </summary>
        public override bool SetCardData(BasicCardData CardData)
        {
            bool _bRet = false;
            
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(CardData.XmlData);
                // GetElementsByTagName matches names case-sensitively. A tag that is absent gives
                // a null first element, and reading its InnerText throws, which ends in the catch
                // with ErrorCode -1.
                string sPersonID = doc.GetElementsByTagName("Personid")[0].InnerText;
                string sCardType = doc.GetElementsByTagName("cardType")[0].InnerText;
                string sUid = doc.GetElementsByTagName("UID")[0].InnerText;
                string sCardNum = doc.GetElementsByTagName("Cardnum")[0].InnerText;

    
                string sWsUrl = _WebUrl + string.Format("SetCardData.php?PersonIdentifier={0}&CardType={1}&Uid={2}&Num={3}", sPersonID, sCardType, sUid, sCardNum);
                HttpWebRequest req = WebRequest.Create(sWsUrl) as HttpWebRequest;
                req.Timeout = 10000; 

                WebResponse myResponse = null;
                
                string RetVal = "FALSE";

                myResponse = req.GetResponse() as HttpWebResponse;

                using (Stream stream = myResponse.GetResponseStream())
                {

                    var sr = new StreamReader(stream);
                    string content = sr.ReadToEnd();
                    RetVal = content;
                }

                // The whole body is compared, so any surrounding text or whitespace counts as a
                // rejection.
                if (RetVal.ToUpper() == "TRUE")
                {
                    _bRet = true;
                }
                else
                {
                    _ErrorCode = -2;
                    _ErrorMessage = "Kartendaten wurden nicht angenommen!";
                    _bRet = false;
                }
   
            }
            catch (Exception myExc)
            {
                _ErrorCode = -1;
                _ErrorMessage = "Exception bei der Übergabe der Kartendaten: " + myExc.Message;
                _bRet = false;
            }
            return _bRet;
        }



        #endregion //Verfügbare Webservicemethoden
        #region Help & Tools
        /// <summary>
        /// Treats the value as milliseconds after midnight on 1970-01-01 and converts the result to
        /// local time. Because the start value has an unspecified kind, ToLocalTime treats it as
        /// UTC: 86400000 gives midnight on 1970-01-02 UTC, shifted to local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dtDateTime = dtDateTime.AddMilliseconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }

        /// <summary>
        /// Maps an exception message to a WSError by substring. Messages containing 400 or 500 give
        /// unknown_card, 404 gives unknown_address, and anything else gives unknown_error. The 400
        /// and 500 check runs first, so a message that contains both 500 and 404 is classed as
        /// unknown_card.
        /// </summary>
        private static void DecodeException(ref WSError ret, Exception ex)
        {
            if ((ex.Message.Contains("400") ) || (ex.Message.Contains("500"))) { ret = WSError.unknown_card; return; }
            if (ex.Message.Contains("404")) { ret = WSError.unknown_address; return; }
            ret = WSError.unknown_error;
        }
        #endregion


    }
}
