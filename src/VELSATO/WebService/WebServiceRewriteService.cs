/*
 * Asks a card-validation SOAP client about one card ID and turns the typed reply into a return
 * string plus one record in _QueryResults. ConfigureWebService builds the client once, from the
 * URL and credentials that the constructor stored. GetValidDateString then uses that shared
 * _WebService field. While the field is still null, the call throws inside the try block and the
 * result becomes "SYSTEMERROR". Only GetValidDateString talks to the service.
 */
using System;

namespace VELSATO.WebService
{
    /// <summary>
    /// Adapter for the rewrite service; only the validity check is implemented, and GetPersonData
    /// and SetCardData always return false.
    /// </summary>
    public class WebServiceRewriteService : VELSATO.WebService.BasicWebService
    {
        /// <summary>
        /// Stays null until ConfigureWebService creates it, then is reused for every later query on
        /// this instance.
        /// </summary>
        private VELSATO.WebService.PelsaBexWS.rewriteService _WebService;

        public WebServiceRewriteService() : base()
        {
            InitializeData();
        }

        public WebServiceRewriteService(String Url, String User, String Password)
            : base()
        {
            // InitializeData runs before the three fields are assigned, so the URL and credentials
            // passed in replace any values it may set.
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
        }

        protected override void ConfigureWebService()
        {
            // The base configuration runs first. The client is built only while none exists, so
            // later calls keep the first URL and credentials even if the fields change afterwards.
            base.ConfigureWebService();
            if (_WebService == null)
            {
                LogIt("Start WebService RewriteService!");
                _WebService = new WebService.PelsaBexWS.rewriteService();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                System.Net.NetworkCredential cr = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = cr;
                // Both ServicePointManager settings are static and shared by the whole process.
                // Each instance that builds a client adds one more handler to the shared
                // validation callback.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
                System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(OnCheckSSLCert);
            }
        }

        public override string GetValidDateString(string CardID)
        {
            // The base value is only a default, because every path below, the catch included,
            // assigns StringData. DeleteRecords drops the records of earlier calls, so only this
            // call's record remains.
            String StringData = base.GetValidDateString(CardID);
            _QueryResults.DeleteRecords();
            Record rec = new Record();

            try
            {
                LogIt("Call WebService RewriteService mit CardID: " + CardID);

                // The whole reply is one typed object, so no XML parsing takes place; Daten must
                // be non-null, or the catch below runs.
                WebService.PelsaBexWS.rewriteData Daten = _WebService.validateCard(CardID);

                LogIt("Returned Data: ");
                LogIt(" DayMonth: " + Daten.expireDayMonth);
                LogIt(" Year: " + Daten.expireYear);
                LogIt(" Status-Code: " + Daten.statusCode.ToString());
                LogIt(" Status-Message: " + Daten.statusMessage);

                // statusCode sets the return value: 0 gives expireDayMonth; 2 and 3 give ""; 1 and
                // unknown codes give "SYSTEMERROR", so callers can tell a retryable fault from an
                // invalid card.
                switch (Daten.statusCode)
                {
                    case 0:
                        LogIt("Success!");
                        // Only day and month are returned; the year is available only as the
                        // expireYear record item.
                        StringData = Daten.expireDayMonth;

                        LogIt("Add Result: expireDayMonth = " + Daten.expireDayMonth);
                        rec.AddRecordItem(new RecordItem("expireDayMonth", Daten.expireDayMonth));
                        LogIt("Add Result: expireYear = " + Daten.expireYear);
                        rec.AddRecordItem(new RecordItem("expireYear", Daten.expireYear));
                        // The image fields are optional and are added only when present, so
                        // consumers must not expect them.
                        if (Daten.expireDateImage != null)
                        {
                            LogIt("Add Result: expireDateImage = " + Daten.expireDateImage);
                            rec.AddRecordItem(new RecordItem("expireDateImage", Daten.expireDateImage));
                        }
                        if (Daten.kaarImage != null)
                        {
                            LogIt("Add Result: kaarImage = " + Daten.kaarImage);
                            rec.AddRecordItem(new RecordItem("kaarImage", Daten.kaarImage));
                        }
                        if (Daten.mecenatImage != null)
                        {
                            LogIt("Add Result: mecenatImage = " + Daten.mecenatImage);
                            rec.AddRecordItem(new RecordItem("mecenatImage", Daten.mecenatImage));
                        }
                        LogIt("Add Result: statusCode = " + Daten.statusCode);
                        // The status code is stored as text, so code 0 becomes the item value "0".
                        rec.AddRecordItem(new RecordItem("statusCode", Daten.statusCode.ToString()));
                        LogIt("Add Result: statusMessage = " + Daten.statusMessage);
                        rec.AddRecordItem(new RecordItem("statusMessage", Daten.statusMessage));
                        LogIt("Add Result: sectionMembership = " + Daten.sectionMembership);
                        rec.AddRecordItem(new RecordItem("sectionMembership", Daten.sectionMembership));
                        break;
                    // The error branches store only statusCode and statusMessage. The expiry
                    // fields, the image fields and sectionMembership appear only after code 0.
                    case 1:
                        LogIt("WS-Error: System problem. Please try again later.");
                        StringData = "SYSTEMERROR";

                        LogIt("Add Result: statusCode = " + Daten.statusCode);
                        rec.AddRecordItem(new RecordItem("statusCode", Daten.statusCode.ToString()));
                        LogIt("Add Result: statusMessage = " + Daten.statusMessage);
                        rec.AddRecordItem(new RecordItem("statusMessage", Daten.statusMessage));
                        break;
                    // Codes 2 and 3 both return "", which marks the card as not valid rather than
                    // as a retryable fault. The codes stay distinguishable only through the
                    // statusCode record item.
                    case 2:
                        LogIt("WS-Error: Card ID not found!");
                        StringData = "";

                        LogIt("Add Result: statusCode = " + Daten.statusCode);
                        rec.AddRecordItem(new RecordItem("statusCode", Daten.statusCode.ToString()));
                        LogIt("Add Result: statusMessage = " + Daten.statusMessage);
                        rec.AddRecordItem(new RecordItem("statusMessage", Daten.statusMessage));
                        break;
                    case 3:
                        LogIt("WS-Error: No course registrations!");
                        StringData = "";

                        LogIt("Add Result: statusCode = " + Daten.statusCode);
                        rec.AddRecordItem(new RecordItem("statusCode", Daten.statusCode.ToString()));
                        LogIt("Add Result: statusMessage = " + Daten.statusMessage);
                        rec.AddRecordItem(new RecordItem("statusMessage", Daten.statusMessage));
                        break;
                    default:
                        LogIt("WS-Error: Unknown State Error!");
                        StringData = "SYSTEMERROR";
                        LogIt("Add Result: statusCode = " + Daten.statusCode);
                        rec.AddRecordItem(new RecordItem("statusCode", Daten.statusCode.ToString()));
                        LogIt("Add Result: statusMessage = " + Daten.statusMessage);
                        rec.AddRecordItem(new RecordItem("statusMessage", Daten.statusMessage));
                        break;
                }

            }
            catch (Exception webEx)
            {
                // Any exception is logged by its message only and gives the same "SYSTEMERROR"
                // result as status code 1. Callers cannot tell a transport failure from a reported
                // system problem.
                LogIt("Exception at WebService CampusCard: " + webEx.Message);
                StringData = "SYSTEMERROR";
            }
            // A record is added even after an exception, then empty, so _QueryResults always holds
            // exactly one record after this call.
            _QueryResults.AddRecord(rec);
            // The logged value is the same string that is returned, e.g. "SYSTEMERROR" or the day
            // and month from a code 0 reply.
            LogIt("Valid Date: " + StringData);
            return StringData;
        }

        public override Boolean GetPersonData(string SearchClause)
        {
            // The search clause is ignored, no request is sent, and _QueryResults keeps whatever
            // records the last query left.
            Boolean blnError = false;
            return blnError;
        }

        public override Boolean SetCardData(VELSATO.WebService.BasicCardData CardData)
        {
            // The card data is neither read nor sent, and no base behaviour is invoked.
            Boolean blnError = false;
            return blnError;
        }

        private bool OnCheckSSLCert(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A certificate passes only when the policy errors are None. A name mismatch or an
            // untrusted chain returns false, and the TLS handshake then fails.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
