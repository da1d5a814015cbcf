/*
 * Wraps a SOAP client for a campus card service behind the BasicWebService interface.
 * ConfigureWebService creates the client once, with the stored URL and credentials, and sets
 * process-wide HTTP and TLS options. GetValidDateString and GetPersonData each clear
 * _QueryResults, call the service and parse its XML reply into at most one Record. The date query
 * returns the text of a "dates" element. The person query maps name fields to lastName and
 * firstName. SetCardData sends a card UID with a student number and returns the service's success
 * flag.
 */
namespace VELSATO.WebService
{
    using System;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;
    using VELSATO.WebService.RalredorVelrenexWS;

    /// <summary>
    /// Client for CampusCardService; results are placed in _QueryResults.
    /// </summary>
    public class WebServiceVelrenexCard : BasicWebService
    {
        /// <summary>
        /// Created only inside ConfigureWebService and used by every query method without a null
        /// check, so ConfigureWebService must run before any call.
        /// </summary>
        private CampusCardService _WebService;

        public WebServiceVelrenexCard()
        {
            InitializeData();
        }

        public WebServiceVelrenexCard(string Url, string User, string Password)
        {
            // The three fields are assigned after InitializeData, so these arguments override any
            // values it sets.
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
        }

        protected override void ConfigureWebService()
        {
            base.ConfigureWebService();

            if (_WebService == null)
            {
                LogIt("Start WebService VelrenexCard!");

                _WebService = new CampusCardService {Url = _WebUrl, Proxy = null};

                // This setting and the protocol setting below are process-wide and affect every
                // HTTP client.
                ServicePointManager.Expect100Continue = false;

                var authCredentials = new NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = authCredentials;

                // Configure the ServicePointManager for SSL encryption
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                       | SecurityProtocolType.Tls11
                                                       | SecurityProtocolType.Tls12;
                // Registration happens only while _WebService is null, so the handler is added
                // once per instance; it accepts only certificates with no policy errors.
                ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;
            }
        }

        public override string GetValidDateString(string CardID)
        {
            // The base result is the fallback return value when the call throws, returns an empty
            // string, or has no "dates" element.
            var validDate = base.GetValidDateString(CardID);
            // Old records are cleared first, so a failed call leaves the results empty.
            _QueryResults.DeleteRecords();
            var webRet = "";

            try
            {
                LogIt("Call WebService VelrenexCard mit CardID: " + CardID);
                webRet = _WebService.getValidatorData(CardID);
                LogIt("Success! Returned: " + webRet);
            }
            catch (Exception ex)
            {
                LogIt("Exception at WebService VelrenexCard: " + ex.Message);
                webRet = "";
            }

            if (!string.IsNullOrEmpty(webRet))
            {
                var xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                // The XML is parsed outside the try block, so a reply that is not well-formed
                // throws out of this method.
                xDoc.InnerXml = webRet;
                var root = xDoc.DocumentElement;
                var rec = new Record();

                // Every direct child of the root becomes one item in a single record, keyed by
                // element name; for example, <r><a>1</a><b>2</b></r> gives items a=1 and b=2.
                foreach (XmlNode child in root.ChildNodes)
                {
                    LogIt("Add Result: " + child.Name + " = " + child.InnerText);
                    rec.AddRecordItem(new RecordItem(child.Name, child.InnerText));

                    // The text of the "dates" element becomes the return value; without it, the
                    // base result is returned.
                    if (child.Name == "dates")
                    {
                        validDate = child.InnerText;
                    }
                }
                _QueryResults.AddRecord(rec);
            }

            LogIt("Valid Date: " + validDate);

            return validDate;
        }

        /// <summary>
        /// The matriculation number is taken from between the first and last single quotes; for "nr
        /// = '12345'" that is "12345".
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            var success = base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();

            // Remove everything before and after '
            var ClauseMatrNr = SearchClause;
            // With no quote both indexes are -1, and with one quote they are equal, so both cases
            // fail the pos2 > pos1 test. For "nr = '12345'" pos1 is 5 and pos2 is 11, so
            // Substring(6, 5) gives "12345".
            var pos1 = SearchClause.IndexOf('\'');
            var pos2 = SearchClause.LastIndexOf('\'');
            if (pos2 > pos1)
            {
                ClauseMatrNr = SearchClause.Substring(pos1 + 1, pos2 - pos1 - 1);
            }
            else
            {
                // Without a quoted value there is no number to query.
                return false;
            }

            var webRet = "";

            try
            {
                var iMatrNr = 0;

                try
                {
                    // Empty, non-numeric or out-of-range text makes Convert.ToInt32 throw, and the
                    // inner catch returns false before the service is called.
                    iMatrNr = Convert.ToInt32(ClauseMatrNr);
                }
                catch (Exception ex)
                {
                    LogIt("Exception at WebService VelrenexCard - Matrikelnummer: " + ex.Message);
                    iMatrNr = 0;
                    success = false;
                    return success;
                }

                LogIt("Call WebService VelrenexCard mit Matrikelnummer: " + ClauseMatrNr);
                webRet = _WebService.getPerson(iMatrNr, true);
                success = true;
                LogIt("Success! Returned: " + webRet);
            }
            catch (Exception ex)
            {
                LogIt("Exception at WebService VelrenexCard: " + ex.Message);
                webRet = "";
                success = false;
            }

            // success is true here only if getPerson returned without throwing.
            if (success && !string.IsNullOrEmpty(webRet))
            {
                var xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.InnerXml = webRet;
                var root = xDoc.DocumentElement;
                var rec = new Record();

                foreach (XmlNode child in root.ChildNodes)
                {
                    LogIt("Add Result: " + child.Name + " = " + child.InnerText);

                    // Any element other than "name" and "vorname" is logged but not stored.
                    switch (child.Name)
                    {
                        case "name":
                            rec.AddRecordItem(new RecordItem("lastName", child.InnerText));
                            break;
                        case "vorname":
                            rec.AddRecordItem(new RecordItem("firstName", child.InnerText));
                            break;
                    }
                }

                // The quoted text is stored as given rather than the parsed number, so "00123"
                // keeps its zeros even though 123 was sent.
                rec.AddRecordItem(new RecordItem("matriculationNumber", ClauseMatrNr));

                _QueryResults.AddRecord(rec);
            }

            return success;
        }

        public override bool SetCardData(BasicCardData CardData)
        {
            var success = base.SetCardData(CardData);
            var CardID = CardData.CardUID;
            var iStudentnumber = 0;
            try
            {
                // A non-numeric matriculation number is sent as -1.
                iStudentnumber = Convert.ToInt32(CardData.Matrikelnummer);
            }
            catch
            {
                iStudentnumber = -1;
            }

            var checkurl = false;

            // success is replaced by the service result.
            _WebService.setCardnr(iStudentnumber, true, CardID, out success, out checkurl);

            return success;
        }

        private bool OnCheckSSLCert(
            Object obj, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
    }
}
