/*
 * Looks up a card serial on a remote SOAP service and turns the reply into one query record plus a
 * result string. ConfigureWebService builds the client once, setting its URL, credentials and
 * process-wide TLS settings, and it must run before GetValidDateString, which uses that client.
 * GetValidDateString clears _QueryResults, stores the ten reply fields as one record, and returns
 * staZEILE5, else baZEILE1, else the base class result.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Web.Services;
using CS_SharedLibrary;
using Base;

namespace VELSATO.WebService
{
    public class WebServiceSoldaVia : BasicWebService
    {
        /// <summary>
        /// The client is null until ConfigureWebService creates it, and the same client is reused
        /// after that.
        /// </summary>
        private VELSATO.WebService.SoldaViaWS.GetDataService _WebService;

        public WebServiceSoldaVia()
            : base()
        {
            InitializeData();
        }

        /// <summary>
        /// These values are only stored here; they take effect when ConfigureWebService builds the
        /// client.
        /// </summary>
        public WebServiceSoldaVia(string Url, string User, string Password)
            : base()
        {
            InitializeData();

            _WebUrl      = Url;
            _WebUser     = User;
            _WebPassword = Password;
        }

        protected override void ConfigureWebService()
        {
            base.ConfigureWebService();

            // The null check means setup runs once per instance, so a later change to _WebUrl or
            // the credentials does not reach a client that already exists.
            if (_WebService == null)
            {
                base.LogIt("Start WebService SoldaVia!");

                _WebService = new VELSATO.WebService.SoldaViaWS.GetDataService();
                _WebService.Url             = _WebUrl;
                _WebService.Proxy           = null;

                //Configure WebService Credentials
                ServicePointManager.Expect100Continue = false;

                NetworkCredential myNetworkCredential = new NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials               = myNetworkCredential;

                // ServicePointManager settings apply to every HTTP connection in the process, not
                // only to this client.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(OnCheckSSLCert);
            }
        }

        /// <summary>
        /// If ConfigureWebService has not run, _WebService is still null, and the exception from
        /// the call ends up in the catch block, which returns SYSTEMERROR.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            string sReturn = base.GetValidDateString(CardID);

            //Query Results löschen
            _QueryResults.DeleteRecords();

            try
            {
                base.LogIt("Call WebService SoldaVia mit CardID: " + CardID);

                VELSATO.WebService.SoldaViaWS.unicardWsProxyResponse uniResponse = null;
                uniResponse = _WebService.getDataByCardSerial(CardID);

                // On a null reply no record is added and the base class result is returned
                // unchanged.
                if (uniResponse != null)
                {
                    VELSATO.Record rsRecord = new VELSATO.Record();

                    base.LogIt("Add Result: uniResponse.baZEILE1 = " + uniResponse.baZEILE1); 
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("baZEILE1", uniResponse.baZEILE1));

                    base.LogIt("Add Result: uniResponse.staZEILE1 = " + uniResponse.staZEILE1);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("staZEILE1", uniResponse.staZEILE1));

                    base.LogIt("Add Result: uniResponse.staZEILE2 = " + uniResponse.staZEILE2);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("staZEILE2", uniResponse.staZEILE2));

                    base.LogIt("Add Result: uniResponse.staZEILE3 = " + uniResponse.staZEILE3);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("staZEILE3", uniResponse.staZEILE3));

                    base.LogIt("Add Result: uniResponse.staZEILE4 = " + uniResponse.staZEILE4);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("staZEILE4", uniResponse.staZEILE4));

                    base.LogIt("Add Result: uniResponse.staZEILE5 = " + uniResponse.staZEILE5);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("staZEILE5", uniResponse.staZEILE5));

                    base.LogIt("Add Result: uniResponse.lLAYOUTID = " + uniResponse.lLAYOUTID);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("lLAYOUTID", uniResponse.lLAYOUTID));

                    base.LogIt("Add Result: uniResponse.mVVGUELTIG = " + uniResponse.mVVGUELTIG);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("mVVGUELTIG", uniResponse.mVVGUELTIG));

                    base.LogIt("Add Result: uniResponse.mVV1 = " + uniResponse.mVV1);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("mVV1", uniResponse.mVV1));

                    base.LogIt("Add Result: uniResponse.mVV2 = " + uniResponse.mVV2);
                    rsRecord.AddRecordItem(new VELSATO.RecordItem("mVV2", uniResponse.mVV2));
                    _QueryResults.AddRecord(rsRecord);

                    // An empty string counts as missing here. For example, staZEILE5 "" with
                    // baZEILE1 "X" returns "X", and if both are empty the base value is kept.
                    if (uniResponse.staZEILE5 != null &&
                        uniResponse.staZEILE5 != "")
                    {
                        sReturn = uniResponse.staZEILE5;
                    }
                     else if (uniResponse.baZEILE1 != null &&
                              uniResponse.baZEILE1 != "")
                     {
                         sReturn = uniResponse.baZEILE1;
                     }
                }
            }
            catch (Exception ex)
            {
                // An exception from any step in the try block replaces the result with
                // SYSTEMERROR, even if part of a record was already built.
                base.LogIt("Exception at WebService SoldaVia: " + ex.Message);
                sReturn = "SYSTEMERROR";
            }

            base.LogIt("Valid Date: " + sReturn);
            return sReturn;
        }

        /// <summary>
        /// This accepts a certificate only when the TLS stack reported no policy errors; any chain
        /// or name error rejects the connection.
        /// </summary>
        private bool OnCheckSSLCert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool bReturn = (sslPolicyErrors == SslPolicyErrors.None);

            return bReturn;
        }
    }
}
