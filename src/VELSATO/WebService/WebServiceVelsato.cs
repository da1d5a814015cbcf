/*
 * Provides JSON conversion through DataContractJsonSerializer and a second BasicWebService
 * implementation backed by the DatabaseService client. Each service reply is an XML fragment that
 * is wrapped in a DATA root before parsing. A non-empty first Error element sets _ErrorMessage,
 * sets _ErrorCode to -1001 and makes the call report failure; otherwise the fragment becomes
 * records, a photo or a result flag. ConfigureWebService creates the service object once from the
 * stored URL and credentials, and the other calls need it to have run. Each reply must contain an
 * Error element, because every method reads the first one directly.
 */
using System;
using System.Text;
using System.Xml;
using VELSATO_Webservice.velsato_ws;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Runtime;

namespace VELSATO.WebService
{
       #region JSON
        /// <summary>
        /// Static helpers that turn objects into JSON text and back through in-memory streams.
        /// </summary>
        public static class JSONConv
    {
        /// <summary>
        /// デシリアライズ
        /// </summary>
        /// <typeparam name="T">対象クラス</typeparam>
        /// <param name="json">JSON文字列</param>
        public static T Deserialize<T>(string json)
        {
            // The instance only supplies the runtime type for the serializer and is then replaced
            // by ReadObject, so T needs a public parameterless constructor or Activator throws.
            T result = (T)Activator.CreateInstance(typeof(T));

            // The text is handed to the serializer as UTF-16 little-endian bytes.
            using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                DataContractJsonSerializer ds = new DataContractJsonSerializer(result.GetType());
                result = (T)ds.ReadObject(ms);
            }


            return result;
        }

        /// <summary>
        /// シリアライズ
        /// </summary>
        /// <typeparam name="T">対象クラス</typeparam>
        /// <param name="obj">対象インスタンス</param>
        public static string Serialize<T>(T obj)
        {
            // Uses the runtime type of obj rather than T, so an object passed as a base type is
            // written with its own members; a null obj throws here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                // The serializer writes UTF-8, so the bytes are decoded as UTF-8.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
       #endregion

    public class WebServiceVelsatoUnicardWs : VELSATO.WebService.BasicWebService
    {
        public DatabaseService _WebService;

        public WebServiceVelsatoUnicardWs() : base()
        {
            InitializeData();
        }

        /// <summary>
        /// _CardType STA is the type sent by the person and photo calls, while SetCardData uses the
        /// type carried in its argument instead.
        /// </summary>
        public WebServiceVelsatoUnicardWs(String Url, String User, String Password)
            : base()
        {
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
            _CardID = "";
            _CardType = "STA";
            _ErrorCode = 0;
            _ErrorMessage = "";
            _MaxResultCount = 10;
        }

        protected override void ConfigureWebService()
        {
            // Created only on the first call; the protocol and certificate settings made here are
            // process-wide.
            if (_WebService == null)
            {
                LogIt("Start WebService WebServiceVelsatoUnicardWs!");
                _WebService = new DatabaseService();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                System.Net.NetworkCredential cr = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = cr;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
                System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(OnCheckSSLCert);
            }
        }

        /// <summary>
        /// Returns the text of the first Card element's child named GUELTIGKEIT in any letter case,
        /// or an empty string when the reply carries an Error. Exceptions from the call or the
        /// parsing are not caught here.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            string StringData = base.GetValidDateString(CardID);
            StringData = _WebService.GetValidationData(CardID);
            if (StringData != "")
            {
                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                // The DATA root lets a reply with several top-level elements parse. For example,
                // <Error></Error><Card><GUELTIGKEIT>X</GUELTIGKEIT></Card> becomes one document,
                // and the method returns X with one record holding GUELTIGKEIT = X.
                xmlRes.InnerXml = "<DATA>" + StringData + "</DATA>";
                XmlElement ele = xmlRes.DocumentElement;
                // Any text in the Error element counts as failure, and -1001 is the error code
                // used for every such reply in this class.
                if (ele.GetElementsByTagName("Error")[0].InnerText != "")
                {
                    StringData = "";
                    _ErrorMessage = ele.GetElementsByTagName("Error")[0].InnerText;
                    _ErrorCode = -1001;
                }
                else
                {
                    Record rec = new Record();
                    foreach (XmlNode child in ele.GetElementsByTagName("Card")[0].ChildNodes)
                    {
                        LogIt("Add Result: " + child.Name + " = " + child.InnerText);
                        rec.AddRecordItem(new RecordItem(child.Name, child.InnerText));
                        // Compared upper-cased, so Gueltigkeit and GUELTIGKEIT both match.
                        if (child.Name.ToUpper() == "GUELTIGKEIT") StringData = child.InnerText;
                    }
                    _QueryResults.AddRecord(rec);
                }
            }
            return StringData;
        }

        /// <summary>
        /// Sends SearchClause unchanged together with _CardType. It adds one record per child of
        /// the first node under DATA, with one item per grandchild. It returns false on an Error
        /// reply or on any exception, and an exception's message goes to _ErrorMessage.
        /// </summary>
        public override Boolean GetPersonData(string SearchClause)
        {
            Boolean blnError = base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();
            LogIt("Webservice: GetPersonData gestartet.");
            string strResponse = "";

            try
            {
                strResponse = _WebService.GetPersonData(SearchClause, _CardType);
                LogIt("Webservice: doPersonQueryResponse erfolgreich.");
                // Set before parsing, so success is reported only if nothing below throws or finds
                // an Error.
                blnError = true;

                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                xmlRes.InnerXml = "<DATA>" + strResponse + "</DATA>";
                XmlElement ele = xmlRes.DocumentElement;
                if (ele.GetElementsByTagName("Error")[0].InnerText != "")
                {
                    blnError = false;
                    _ErrorMessage = ele.GetElementsByTagName("Error")[0].InnerText;
                    _ErrorCode = -1001;
                }
                else
                {
                    // The first node under DATA is read as the person list. For example,
                    // <Persons><Person><Name>A</Name></Person></Persons><Error></Error> gives one
                    // record with Name = A.
                    foreach (XmlNode person in ele.FirstChild.ChildNodes)
                    {
                        Record rec = new Record();
                        foreach (XmlNode child in person.ChildNodes)
                        {
                            LogIt("Add Result: " + child.Name + " = " + child.InnerText);
                            rec.AddRecordItem(new RecordItem(child.Name, child.InnerText));
                        }
                        _QueryResults.AddRecord(rec);
                    }
                }
            }
            catch (Exception webEx)
            {
                LogIt("Exception at doPersonQuery: " + webEx.Message);
                _ErrorMessage = webEx.Message;
                blnError = false;
            }
            return blnError;
        }

        /// <summary>
        /// Returns the bytes decoded from the first Picture element's Base64 text. An Error reply,
        /// a missing Picture element or invalid Base64 gives null instead, since every exception is
        /// caught.
        /// </summary>
        public override byte[] GetPhoto(string CardType, string personID)
        {
            byte[] Photo = base.GetPhoto(CardType, personID);
            try
            {
                string strResponse = _WebService.GetPersonPhoto(personID, _CardType);
                LogIt("Webservice: GetPersonPhoto erfolgreich.");
                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                xmlRes.InnerXml = "<DATA>" + strResponse + "</DATA>";
                XmlElement ele = xmlRes.DocumentElement;
                if (ele.GetElementsByTagName("Error")[0].InnerText != "")
                {
                    Photo = null;
                    _ErrorMessage = ele.GetElementsByTagName("Error")[0].InnerText;
                    _ErrorCode = -1001;
                }
                else
                {
                    string strPicture = ele.GetElementsByTagName("Picture")[0].InnerText;
                    Photo = Convert.FromBase64String(strPicture);
                }
            }
            catch (Exception)
            {
                Photo = null;
            }
            return Photo;
        }

        /// <summary>
        /// Succeeds only when the first Result element contains TRUE in any letter case, such as
        /// true or True; an Error reply or any exception gives false.
        /// </summary>
        public override Boolean SetPhoto(string CardType, string personID, string Base64Image)
        {
            Boolean blnResult = base.SetPhoto(personID, _CardType, Base64Image);
            try
            {
                string strResponse = _WebService.SetPersonPhoto(personID, _CardType, Base64Image);
                LogIt("Webservice: GetPersonPhoto erfolgreich.");
                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                xmlRes.InnerXml = "<DATA>" + strResponse + "</DATA>";
                XmlElement ele = xmlRes.DocumentElement;
                if (ele.GetElementsByTagName("Error")[0].InnerText != "")
                {
                    blnResult = false;
                    _ErrorMessage = ele.GetElementsByTagName("Error")[0].InnerText;
                    _ErrorCode = -1001;
                }
                else
                {
                    string strResult = ele.GetElementsByTagName("Result")[0].InnerText;
                    blnResult = strResult.ToUpper().Contains("TRUE");
                }
            }
            catch
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Sends the person ID, card type and card data from CardData, then reads Error and Result
        /// the same way as SetPhoto.
        /// </summary>
        public override Boolean SetCardData(VELSATO.WebService.BasicCardData CardData)
        {
            Boolean blnResult = base.SetCardData(CardData);
            try
            {
                string strResponse = _WebService.SetCardData(CardData.PersonID, CardData.CardType, CardData.CardData);
                LogIt("Webservice: GetPersonPhoto erfolgreich.");
                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                xmlRes.InnerXml = "<DATA>" + strResponse + "</DATA>";
                XmlElement ele = xmlRes.DocumentElement;
                if (ele.GetElementsByTagName("Error")[0].InnerText != "")
                {
                    blnResult = false;
                    _ErrorMessage = ele.GetElementsByTagName("Error")[0].InnerText;
                    _ErrorCode = -1001;
                }
                else
                {
                    string strResult = ele.GetElementsByTagName("Result")[0].InnerText;
                    blnResult = strResult.ToUpper().Contains("TRUE");
                }
            }
            catch
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Accepts a server certificate only when no SSL policy errors were reported.
        /// </summary>
        private bool OnCheckSSLCert(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
