/*
 * Wraps a web service client for student ID cards. ConfigureWebService builds the client once from
 * the stored URL and credentials. The other overrides call that client and turn its XML replies
 * into Record entries in _QueryResults or into return values. GetValidDateString keeps the token
 * from the validation reply in _WebToken, and SetValidationDone sends that token back and then
 * clears it.
 */
using System;
using System.Xml;

namespace VELSATO.WebService
{
    public class WebServiceStudierendenAusweis : VELSATO.WebService.BasicWebService
    {
        /// <summary>
        /// Stays null until ConfigureWebService runs; every service call below goes through it, so
        /// that method has to run first.
        /// </summary>
        private VELSATO.WebService.HSObrimex.StudierendenAusweisService _WebService;
        /// <summary>
        /// Token from the latest validation reply; it is set to empty at each lookup and after a
        /// confirmation, and an empty value skips the confirmation call.
        /// </summary>
        String _WebToken;

        public WebServiceStudierendenAusweis() : base()
        {
            InitializeData();
        }

        /// <summary>
        /// Only stores the settings; the client itself is created later in ConfigureWebService.
        /// </summary>
        public WebServiceStudierendenAusweis(String Url, String User, String Password)
            : base()
        {
            LogIt("Create WebServiceStudierendenAusweis");
            InitializeData();
            LogIt("Nach Initialize");
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
        }

        protected override void ConfigureWebService()
        {
            LogIt("Start Configure WebService");
            base.ConfigureWebService();
            LogIt("WebServiceStudierendenAusweis Configure");
            // The client is set up only on the first call, so later calls keep the first URL and
            // credentials even if the fields change.
            if (_WebService == null)
            {
                LogIt("Start WebService WebServiceStudierendenAusweis 123!");
                _WebService = new VELSATO.WebService.HSObrimex.StudierendenAusweisService();
                _WebService.Url = _WebUrl;
                // Requests send their body at once instead of first waiting for a 100-Continue
                // reply from the server.
                System.Net.ServicePointManager.Expect100Continue = false;
                _WebService.Proxy = null;
                System.Net.NetworkCredential cr = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = cr;
                // This setting is process-wide and affects every other client in the service.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
                // The handler accepts a server certificate only when no SSL policy errors were
                // reported; it is added to a process-wide event, once per instance.
                System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(OnCheckSSLCert);
            }
        }

        /// <summary>
        /// Returns the gueltigBis text of the reply. _WebToken is cleared first, so an earlier
        /// card's token cannot be confirmed after this lookup. A failed or empty call is replaced
        /// by a document with an empty gueltigBis, which gives an empty string and one record
        /// holding an empty gueltigBis.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {

            // Gilt bis: Dieses Datum ist im Ausweis gültig
            _WebToken = "";
            string StringData = base.GetValidDateString(CardID);
            _QueryResults.DeleteRecords();
            string strResponse = "";

            try
            {
                LogIt("Call WebService StudierendenAusweis mit CardID: " + CardID);
                strResponse = _WebService.requestValidation(CardID);
                LogIt("Success! Returned: " + strResponse);
                if (strResponse == string.Empty)
                {
                    LogIt("strResponse was empty!");
                    strResponse = "<validationData><gueltigBis></gueltigBis></validationData>";
                }
            }
            catch (Exception webEx)
            {
                LogIt("Exception at WebService StudierendenAusweis: " + webEx.Message);
                strResponse = "<validationData><gueltigBis></gueltigBis></validationData>";
            }

            XmlDocument xmlRes = new XmlDocument();
            // Without a resolver the parser does not fetch any external DTD or entity the reply
            // refers to.
            xmlRes.XmlResolver = null;
            xmlRes.InnerXml = strResponse;
            XmlElement ele = xmlRes.DocumentElement;
            Record rec = new Record();

            // Each child of the root becomes one item named after its element. For example,
            // <gueltigBis>X</gueltigBis><token>T</token> gives items gueltigBis = X and token = T,
            // returns X and keeps T in _WebToken. A repeated element overwrites the earlier value.
            foreach (XmlNode child in ele.ChildNodes)
            {
                LogIt("Add Result: " + child.Name + " = " + child.InnerText);
                rec.AddRecordItem(new RecordItem(child.Name, child.InnerText));
                if (child.Name == "gueltigBis") StringData = child.InnerText;
                else if (child.Name == "token") _WebToken = child.InnerText;
            }
            _QueryResults.AddRecord(rec);
            LogIt("Valid Date: " + StringData);
            return StringData;
        }

        /// <summary>
        /// Looks up the person by the number quoted in SearchClause. It adds one record that maps
        /// name, vorname, bibnr and cardnr to lastName, firstName, LIB_NR and rfID, plus
        /// matriculationNumber. It returns true only for a non-empty reply from a call that did not
        /// throw.
        /// </summary>
        public override Boolean GetPersonData(string SearchClause)
        {
            LogIt("GetPersonData Start!");

            Boolean blnError = base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();
            string strMatrikelNummer = SearchClause;

            // The number is taken between the first and the last apostrophe, e.g. "matnr =
            // '12345'" gives "12345"; with fewer than two apostrophes there is no number to query.
            int posA = SearchClause.IndexOf("'");
            int posE = SearchClause.LastIndexOf("'");
            if (posE > posA)
            {
                strMatrikelNummer = SearchClause.Substring(posA + 1, posE - posA - 1);
            }
            else
            {
                return false;
            }

            string strResponse = "";

            try
            {
                int iMatNr = 0;

                try
                {
                    // Text that is not a whole number within Int32, such as 12a or 99999999999,
                    // ends the lookup with false before the service is called.
                    iMatNr = Convert.ToInt32(strMatrikelNummer);
                }
                catch (Exception ex2)
                {
                    LogIt("Exception at WebService StudierendenAusweis - Matrikelnummer: " + ex2.Message);
                    iMatNr = 0;
                    blnError = false;
                    return blnError;
                }

                LogIt("Call WebService StudierendenAusweis mit Matrikelnummer: " + strMatrikelNummer);
                strResponse = _WebService.getPersonData(iMatNr, true);
                blnError = !String.IsNullOrEmpty(strResponse);
                LogIt("Success! Returned: " + strResponse);
                
            }
            catch (Exception webEx)
            {
                LogIt("Exception at WebService StudierendenAusweis: " + webEx.Message);
                strResponse = "";
                blnError = false;
            }

            if (blnError)
            {
                XmlDocument xmlRes = new XmlDocument();
                xmlRes.XmlResolver = null;
                xmlRes.InnerXml = strResponse;
                XmlElement ele = xmlRes.DocumentElement;
                Record rec = new Record();

                foreach (XmlNode child in ele.ChildNodes)
                {
                    LogIt("Add Result: " + child.Name + " = " + child.InnerText);
                    switch (child.Name)
                    {
                        case "name": rec.AddRecordItem(new RecordItem("lastName", child.InnerText));
                            break;
                        case "vorname": rec.AddRecordItem(new RecordItem("firstName", child.InnerText));
                            break;
                        case "bibnr": rec.AddRecordItem(new RecordItem("LIB_NR", child.InnerText));
                            break;
                        case "cardnr": rec.AddRecordItem(new RecordItem("rfID", child.InnerText));
                            break;
                    }
                }
                // Taken from the search text rather than from the reply, e.g. 12345 for the clause
                // matnr = '12345'.
                rec.AddRecordItem(new RecordItem("matriculationNumber", strMatrikelNummer));
                _QueryResults.AddRecord(rec);
            }
            return blnError;
        }

        /// <summary>
        /// Registers the card UID, the library number and the matriculation number; a
        /// Matrikelnummer that does not parse as Int32 is sent as -1. The returned flag is the
        /// value the service writes to its first out parameter, and exceptions from the call are
        /// not caught here.
        /// </summary>
        public override Boolean SetCardData(VELSATO.WebService.BasicCardData CardData)
        {
            Boolean blnError = base.SetCardData(CardData);
            String CardID = CardData.CardUID;
            String BibNr = CardData.LibraryNumber;
            int iMatNr;
            try
            {
                iMatNr = Convert.ToInt32(CardData.Matrikelnummer);
            }
            catch
            {
                iMatNr = -1;
            }
            Boolean isResponsible;

            _WebService.registerCardData(iMatNr, true, CardID, BibNr, out blnError, out isResponsible);
            return blnError;
        }


        private bool OnCheckSSLCert(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            LogIt("OnCheckSSLCert!");
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Confirms the token kept by the last GetValidDateString; with an empty token the service
        /// is not called and the base result is returned. The token is cleared after the call
        /// returns, but if the call throws, the result is false and the token is kept.
        /// </summary>
        public override bool SetValidationDone(string CardID)
        {
            Boolean blnError = base.SetValidationDone(CardID);
            bool blnFreigabe = false;
            try
            {
                if (_WebToken != "")
                {
                    _WebService.confirmValidation(_WebToken, out blnError, out blnFreigabe);
                }
                _WebToken = "";
            }
            catch
            {
                blnError = false;
            }

            return blnError;
        }

    }
}
