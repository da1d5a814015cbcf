/*
 * Wraps a SOAP client for a card and person service behind the BasicWebService interface, turning
 * its replies into Record objects in the shared query results or into plain return values.
 * ConfigureWebService must run before any query method, because each query calls _WebService
 * directly and that field stays null until then. GetCardType turns the string card type from
 * callers or from _CardType into the service's enum for the person, photo and card calls. TLS
 * versions and certificate checking are set on the static ServicePointManager, so they affect
 * every HTTP connection in the process.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Security;
using System.Xml;
using VELSATO.Webservice.quatalin_ws;

namespace VELSATO.WebService
{
    public class WebServiceQUATALINWs : BasicWebService
    {
        /// <summary>
        /// Created once by ConfigureWebService and reused by every call after that.
        /// </summary>
        public QUATALIN2VZDInterfaceService _WebService = null;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public WebServiceQUATALINWs() 
        {
            InitializeData();
        }
        /// <summary>
        /// Konstruktor mit Übergabe von URL,User und Passwort.
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="User"></param>
        /// <param name="Password"></param>
        public WebServiceQUATALINWs(String Url, String User, String Password)
        {
            // InitializeData runs first so that the values given here replace whatever it sets;
            // the default card type "STA" maps to StudentID in GetCardType.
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
            // The guard means URL and credentials are read only on the first call; later changes
            // to _WebUrl, _WebUser or _WebPassword do not reach an existing client.
            if (_WebService == null)
            {
                LogIt("Start WebService WebServiceQUATALINWs!");
                _WebService = new QUATALIN2VZDInterfaceService();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                NetworkCredential myNetworkCredential = new NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = myNetworkCredential;
                ServicePointManager.SecurityProtocol = GetSecurityProtocols();
                // The handler is added to a static, process-wide event, so it also checks
                // certificates for other connections in the process.
                ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(OnCheckSSLCert);
            }
        }

        /// <summary>
        /// Returns the base value when the service gives no result, reports an error message or has
        /// no card; otherwise it returns the text of the GUELTIGKEIT element and also adds one
        /// Record with every card field to _QueryResults.
        /// </summary>
        public override String GetValidDateString(String CardID)
        {
            String ret = base.GetValidDateString(CardID);
            Trace.WriteLine("*+*+*+ CARDID: " + CardID);
            getValidationDataResult result = _WebService.GetValidationData(CardID);

            if (result != null)
            {
                if (result.Error.Message == null && result.Card != null)
                {
                    // Values are escaped with SecurityElement.Escape so that the string can be
                    // parsed again as XML further down.
                    ret =  "<Card>" +
                            "<GUELTIGKEIT>" + SecurityElement.Escape(result.Card.Gueltigkeit) + "</GUELTIGKEIT>" +
                            "<Design>" + SecurityElement.Escape(result.Card.Design) + "</Design>";
                    if (result.Card != null && result.Card.ExtendedCardData != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(result.Card.ExtendedCardData);
                        XmlElement elem = doc.DocumentElement;
                        XmlNodeList Nodes = elem.SelectNodes("//*/*");
                        foreach (XmlNode Node in Nodes)
                        {
                            ret += "<" + Node.Name + ">" + SecurityElement.Escape(Node.InnerText) + "</" + Node.Name + ">";
                        }
                    }
                    ret = ret + "</Card>" +
                                   "<Error></Error>";
                    // The built string has two top-level elements, Card and Error, so it is
                    // wrapped in a DATA root before parsing.
                    XmlElement elem2 = new XmlDocument() { InnerXml = "<DATA>" + ret + "</DATA>" }.DocumentElement;
                    if (elem2.GetElementsByTagName("Error")[0].InnerText != "")
                    {
                        ret = "";
                        _ErrorMessage = elem2.GetElementsByTagName("Error")[0].InnerText;
                        _ErrorCode = -1001;
                    }
                    else
                    {
                        Record NewRecord = new Record();
                        foreach (XmlNode Node in elem2.GetElementsByTagName("Card")[0].ChildNodes)
                        {
                            LogIt("Add Result: " + Node.Name + " = " + Node.InnerText);
                            NewRecord.AddRecordItem(new RecordItem(Node.Name, Node.InnerText));
                            // The comparison ignores case, so an extended field with the same name
                            // in a different case also sets the return value; the last match wins.
                            if (Node.Name.ToUpper() == "GUELTIGKEIT")
                            {
                                ret = Node.InnerText;
                            }
                        }
                        _QueryResults.AddRecord(NewRecord);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Clears earlier results, then adds one Record per returned Person; returns true only when
        /// the service returns a non-null result, and false with _ErrorMessage set when any call or
        /// conversion throws.
        /// </summary>
        public override bool GetPersonData(String SearchClause)
        {
            bool ret = base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();
            LogIt("Webservice: GetPersonData gestartet.");
            try
            {
                // The search uses the card type stored in _CardType and not one passed in by the
                // caller.
                getPersonDataResult theResult = _WebService.GetPersonData(SearchClause, GetCardType(_CardType), true);
                if (theResult != null)
                {
                    foreach (Person p in theResult.Record)
                    {
                        Record r = new Record();
                        r.AddRecordItem(new RecordItem("Born", p.Born.ToString()));
                        r.AddRecordItem(new RecordItem("CardType", p.CardType.ToString()));
                        r.AddRecordItem(new RecordItem("ID_No", p.ID_No));
                        r.AddRecordItem(new RecordItem("Identifier", p.Identifier));
                        r.AddRecordItem(new RecordItem("Name", p.Name));
                        r.AddRecordItem(new RecordItem("eduPersonPrincipalName", p.eduPersonPrincipalName));
                        base.QueryResults.AddRecord(r);
                    }
                    ret = true;
                }
                LogIt("Webservice: doPersonQueryResponse erfolgreich.");
            }
            catch (Exception ex)
            {
                LogIt("Exception at GetPersonData: " + ex.Message);
                _ErrorMessage = ex.Message;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Unknown or null strings, and "STA", all fall back to StudentID; several aliases and
        /// numeric codes map to the same enum value.
        /// </summary>
        private quatalinCardType GetCardType(String CardType)
        {
            quatalinCardType ret;
            switch (CardType)
            {
                case "STA":
                    ret = quatalinCardType.StudentID;
                    break;
                case "LMUcard-Dienstausweis":
                case "StaffID":
                case "0002":
                case "0001":
                    ret = quatalinCardType.StaffID;
                    break;
                case "LMUcard-Studierendenausweis":
                case "StudentID":
                case "0003":
                    ret = quatalinCardType.StudentID;
                    break;
                case "LMUcard-Affilationausweis":
                case "AffilationID":
                    ret = quatalinCardType.AffiliationID;
                    break;
                default:
                    ret = quatalinCardType.StudentID;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the decoded picture bytes, the base value when the service returns null, or null
        /// when the call fails or the picture is not valid Base64.
        /// </summary>
        public override byte[] GetPhoto(string CardType, string personID)
        {
            byte[] ret = base.GetPhoto(CardType, personID);
            try
            {
                getPersonPhotoResult result = this._WebService.GetPersonPhoto(personID, GetCardType(CardType), true);
                LogIt("Webservice: GetPersonPhoto erfolgreich.");
                if (result != null)
                {
                    ret = Convert.FromBase64String(result.Picture);
                }
            }
            catch (Exception ex)
            {
                LogIt("Exception at GetPhoto: " + ex.Message);
                _ErrorMessage = ex.Message;
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Returns the service's Result flag, or false with _ErrorMessage set if the call throws.
        /// </summary>
        public override bool SetPhoto(string CardType, string personID, String Base64Image)
        {
            bool ret = base.SetPhoto(personID, CardType, Base64Image);
            try
            {
                setPersonPhotoResult result = this._WebService.SetPersonPhoto(personID, GetCardType(CardType), true, Base64Image);
                LogIt("Webservice: GetPersonPhoto erfolgreich.");
                if (result != null)
                {
                    ret = result.Result;
                }
            }
            catch (Exception ex)
            {
                LogIt("Exception at SetPhoto: " + ex.Message);
                _ErrorMessage = ex.Message;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// CardData must be a QUATALINCardData; any other type makes the cast throw, which the
        /// catch turns into false. Unlike the other calls, a failure here leaves _ErrorMessage
        /// unchanged.
        /// </summary>
        public override bool SetCardData(BasicCardData CardData)
        {
            bool ret = base.SetCardData(CardData);
            try
            {
                QUATALINCardData _CardData = (QUATALINCardData) CardData;
                card _Card = new card();
                _Card.bibliotheksID = _CardData._bibliothksID;
                _Card.chipID = _CardData._chipID;
                _Card.studentenwerksID = _CardData._studentenwerksID;
                LogIt("bibliotheksID: " + _CardData._bibliothksID);
                LogIt("chipID: " + _CardData._chipID);
                LogIt("studentenwerksID: " + _CardData._studentenwerksID);
                LogIt("CardType: " + GetCardType(CardData.CardType));
                setCardDataResult result = this._WebService.SetCardData(CardData.PersonID, GetCardType(CardData.CardType), true, _Card);
                LogIt("Webservice: SetCardData erfolgreich.");
                if (result != null)
                {
                    ret = result.Result;
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Extends the basic card data with three extra IDs that SetCardData copies into the
        /// service's card object; all start as empty strings, not null.
        /// </summary>
        public class QUATALINCardData : BasicCardData
        {
            public String _studentenwerksID;
            public String _chipID;
            public String _bibliothksID;
            public QUATALINCardData() 
            {
                _studentenwerksID = "";
                _chipID = "";
                _bibliothksID = "";
            }
        }

        /// <summary>
        /// Starts with TLS 1.0 and adds TLS 1.1 and 1.2 only if the enum on the running framework
        /// has members with those names, so the code still runs where they are missing; with both
        /// present the result is Tls | Tls11 | Tls12.
        /// </summary>
        private static SecurityProtocolType GetSecurityProtocols()
        {
            SecurityProtocolType protocols = SecurityProtocolType.Tls;
            foreach (String name in new String[] { "Tls11", "Tls12" })
            {
                SecurityProtocolType protocol;
                if (Enum.TryParse(name, out protocol))
                {
                    protocols |= protocol;
                }
            }
            return protocols;
        }

        private bool OnCheckSSLCert(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when the platform reports no policy errors, so name
            // mismatches, untrusted chains and missing certificates all fail the connection.
            return (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
        }
    }

}
