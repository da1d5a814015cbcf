/*
 * Wraps a SOAP client for card and person lookups and updates, turning each reply into query
 * records, error fields or a return value. ConfigureWebService builds the client once, sets its
 * URL, credentials, TLS protocols and certificate check, and later calls reuse it through
 * _WebService. Each operation calls its base version first, calls one remote operation and
 * inspects the first returned node: a named success element, an "error" element with message and
 * number children, or anything else, which maps to error code -1 (unknown element) or -2 (empty
 * reply). Exceptions are caught, logged and turned into a false, empty or null result.
 */
using System;
using System.Xml;
using System.Net;
using System.Security.Cryptography.X509Certificates;


namespace VELSATO.WebService
{
    using SvcAlroTia;
    using System.Net.Security;
    using WebService.PelsaBexWS;

    public class WebServiceAlroTia : BasicWebService
    {
        /// <summary>
        /// Generated proxy; stays null until ConfigureWebService creates it, then is reused for
        /// every call on this instance.
        /// </summary>
        SvcAlroTia.CCWS2 _WebService;

        /// <summary>
        /// URL and credentials keep whatever InitializeData sets.
        /// </summary>
        public WebServiceAlroTia() {
            InitializeData();
        }

        public WebServiceAlroTia(string Url, string User, string Password)
        {
            // InitializeData runs first so the given URL, user and password overwrite any defaults
            // it sets.
            InitializeData();
            this._WebUrl = Url;
            this._WebUser = User;
            this._WebPassword = Password;
        }

        protected override void ConfigureWebService()
        {
            base.ConfigureWebService();
            // The null check makes setup run once per instance, so a later call keeps the first
            // URL and credentials even if the fields have changed since.
            if (_WebService == null)
            {
                this.LogIt("Start WebService AlroTia!");
                _WebService = new SvcAlroTia.CCWS2();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                // ServicePointManager settings are static, so this and the two below apply to
                // every HTTP connection in the process. Here POSTs send their body at once instead
                // of waiting for a 100-Continue reply.
                ServicePointManager.Expect100Continue = false;
                System.Net.NetworkCredential SoapCredentials = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = SoapCredentials;

                // Allows TLS 1.0, 1.1 and 1.2 for the whole process.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
                // Every HTTPS certificate check in the process now also goes through
                // OnCheckSSLCert.
                System.Net.ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;
            }
        }

        /// <summary>
        /// Returns the base date string unless the reply has a "dates" child. Example: a "data"
        /// node holding dates=X and name=Y gives
        /// "&lt;result&gt;&lt;dates&gt;X&lt;/dates&gt;&lt;name&gt;Y&lt;/name&gt;&lt;/result&gt;",
        /// one record with two items, and return value X.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            string dateString = base.GetValidDateString(CardID);
            _QueryResults.DeleteRecords();

            string resultXML = "";
            _ErrorMessage = "";
            _ErrorCode = 0;
            try
            {
                this.LogIt("Call WebService AlroTia mit CardID: " + CardID);

                // A reply of another type throws InvalidCastException here, which the catch turns
                // into code -1.
                XmlNode[] nodes = (XmlNode[])_WebService.getValidatorData(CardID);
                // A null reply sets no error: resultXML stays empty and the codes stay cleared, so
                // no record is added and the base date is returned.
                if (nodes != null)
                {
                    if (nodes.Length > 0
                        && nodes[0] != null)
                    {
                        if (nodes[0].Name == "data")
                        {
                            // Wrapping in a single <result> root lets the inner XML parse below
                            // even when it has several sibling children.
                            resultXML = "<result>" + nodes[0].InnerXml + "</result>";
                        }
                        else if (nodes[0].Name == "error")
                        {
                            // The error content is also parsed below, so its message and number
                            // become record items.
                            resultXML = "<result>" + nodes[0].InnerXml + "</result>";
                            // A missing message or number child, or a non-numeric number, throws;
                            // the catch then replaces the code with -1.
                            this._ErrorMessage = nodes[0].SelectSingleNode("message").InnerText;
                            this._ErrorCode = Convert.ToInt32(nodes[0].SelectSingleNode("number").InnerText);
                        }
                        else
                        {
                            resultXML = "";
                            _ErrorMessage = "Unkown Error";
                            _ErrorCode = -1;
                        }
                    }
                    else
                    {
                        resultXML = "";
                        _ErrorMessage = "Unkown Error";
                        _ErrorCode = -2;
                    }
                }

                LogIt("Success! Returned: " + resultXML);

            }
            catch (System.Exception Ex)
            {
                // Clearing resultXML means no record is added, even if the error branch had
                // already filled it.
                resultXML = "";
                _ErrorMessage = "Unkown Error";
                _ErrorCode = -1;
                this.LogIt("Exception at WebService VelrenexCard: " + Ex.Message);
            }
            //cut dates
            if (resultXML != "")
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = resultXML;
                XmlElement RootElement = doc.DocumentElement;

                VELSATO.Record aRecord = new VELSATO.Record();
                foreach (XmlNode node in RootElement.ChildNodes)
                {
                    this.LogIt("Add Result: " + node.Name + " = " + node.InnerText);
                    aRecord.AddRecordItem(new VELSATO.RecordItem(node.Name, node.InnerText));

                    // If several "dates" children exist, the last one wins.
                    if (node.Name == "dates")
                    {
                        dateString = node.InnerText;
                    }
                }
                // At most one record per call.
                _QueryResults.AddRecord(aRecord);

            }

            LogIt("Valid Date: " + dateString);

            return dateString;

        }


        /// <summary>
        /// Uses the text between the first and last single quote as the identifier. Example:
        /// "cardid = '12345'" gives start 9, end 15 and Substring(10, 5) = "12345". With no quote
        /// or only one, end is not greater than start and "0" is sent.
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            bool success = base.GetPersonData(SearchClause);
            _QueryResults.DeleteRecords();
            // prepare search parameters
            string cardID = SearchClause;
            int start = SearchClause.IndexOf('\'');
            int end = SearchClause.LastIndexOf('\'');
            if (end > start)
            {
                cardID = SearchClause.Substring(start + 1, end - start - 1);
            }
            else
            {
                cardID = "0";
            }

            string resultXML = "";
            try
            {
                this.LogIt("Call WebService AlroTia mit identifier: " + cardID);

                // This operation returns XML as a string rather than a node array. Reaching the
                // next line means the call returned, so the check below always passes.
                resultXML = this._WebService.getPersonData(cardID, this._CardType);
                success = true;

                LogIt("Success! Returned: " + resultXML);
 
                if (success)
                {
                    XmlDocument doc = new XmlDocument();
                    // Malformed XML throws here and the catch returns false.
                    doc.InnerXml = resultXML;
                    XmlElement RootElement = doc.DocumentElement;

                    // Unlike the other methods, this sets the error through the ErrorMessage and
                    // ErrorCode properties and prefixes the message text.
                    if (RootElement.Name == "error")
                    {
                        string error = doc.SelectSingleNode("//error/message").InnerText;
                        string errorcode = doc.SelectSingleNode("//error/number").InnerText;
                        this.LogIt("Error at WebService AlroTia: [No. " + errorcode + "] - " + error);
                        this.ErrorMessage = "Error at WebService AlroTia: [No. " + errorcode + "] - " + error;
                        this.ErrorCode = Convert.ToInt32(errorcode);
                        resultXML = "";
                        success = false;
                    }
                    else
                    {
                        // Each child of the root becomes one record and its children become items.
                        // Example: two person elements, each with id and name, give two records of
                        // two items each.
                        foreach (XmlNode node in RootElement.ChildNodes)
                        {
                            VELSATO.Record aRecord = new VELSATO.Record();
                            foreach (XmlNode data in node)
                            {
                                this.LogIt("Add Result: " + data.Name + " = " + data.InnerText);
                                aRecord.AddRecordItem(new VELSATO.RecordItem(data.Name, data.InnerText));
    
                            }
                            _QueryResults.AddRecord(aRecord);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // ErrorMessage and ErrorCode are left as they were, since this method does not
                // reset them.
                this.LogIt("Exception at WebService AlroTia: " + ex.Message);
                resultXML = "";
                success = false;
            }
            return success;

        }


        public override bool SetCardData(BasicCardData CardData)
        {
            // The base result is overwritten below, so only the remote reply decides the return
            // value.
            bool success = base.SetCardData(CardData);

            this._ErrorMessage = "";
            this._ErrorCode = 0;
            success = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                // Missing identifier, cardnr or cardtype elements become empty strings, but
                // unparsable XML throws and ends in false with ErrorCode still 0.
                doc.LoadXml(CardData.XmlData);
                XmlNode nodeIdentifier = doc.SelectSingleNode("//DATA/identifier");
                string identifier = "";
                if (nodeIdentifier != null)
                {
                    identifier = nodeIdentifier.InnerText;
                }
                XmlNode nodeCardnr = doc.SelectSingleNode("//DATA/cardnr");
                string cardnr = "";
                if (nodeCardnr != null)
                {
                    cardnr = nodeCardnr.InnerText;
                }
                XmlNode nodeCardtype = doc.SelectSingleNode("//DATA/cardtype");
                string cardtype = "";
                if (nodeCardtype != null)
                {
                    cardtype = nodeCardtype.InnerText;
                }
                

                this.LogIt("Call WebService AlroTia mit identifier: " + identifier);
                XmlNode[] nodes = (XmlNode[])_WebService.setCardnr(identifier, cardnr, cardtype);

                // A null reply also returns false with ErrorCode 0, the same as an exception.
                if (nodes != null)
                {
                    if (nodes.Length > 0
                        && nodes[0] != null)
                    {
                        // Success needs the exact, case-sensitive text "TRUE"; any other result
                        // text falls to the -1 branch.
                        if (nodes[0].Name == "result" && nodes[0].InnerText == "TRUE")
                        {
                            success = true;
                        }
                        else if (nodes[0].Name == "error")
                        {
                            this._ErrorMessage = nodes[0].SelectSingleNode("message").InnerText;
                            this._ErrorCode = Convert.ToInt32(nodes[0].SelectSingleNode("number").InnerText);
                        }
                        else
                        {
                            _ErrorMessage = "Unkown Error";
                            _ErrorCode = -1;
                        }
                    }
                    else
                    {
                        _ErrorMessage = "Unkown Error";
                        _ErrorCode = -2;
                    }
                }

            }
            catch (System.Exception ex)
            {
                success = false;
                this.LogIt("Exception at WebService AlroTia: " + ex.Message);
            }
            return success;

        }


        public override byte[] GetPhoto(string CardType, string personID)
        {
            // The base value is returned unchanged on every error reply; only an exception returns
            // null. Error fields are not reset first, so they can hold a previous call's values.
            byte[] picture = base.GetPhoto(CardType, personID);
            try
            {
                this.LogIt("Call WebService AlroTia mit CardID: " + personID);
                XmlNode[] nodes = (XmlNode[])_WebService.getPersonPhoto(personID, CardType);
                if (nodes != null)
                {
                    if (nodes.Length > 0
                        && nodes[0] != null)
                    {
                        if (nodes[0].Name == "photo")
                        {
                            // Invalid Base64 throws FormatException, which the catch turns into
                            // null.
                            picture = System.Convert.FromBase64String(nodes[0].InnerText);
                        }
                        else if (nodes[0].Name == "error")
                        {
                            this._ErrorMessage = nodes[0].SelectSingleNode("message").InnerText;
                            this._ErrorCode = Convert.ToInt32(nodes[0].SelectSingleNode("number").InnerText);
                        }
                        else
                        {
                            _ErrorMessage = "Unkown Error";
                            _ErrorCode = -1;
                        }
                    }
                    else
                    {
                        _ErrorMessage = "Unkown Error";
                        _ErrorCode = -2;
                    }
                }

            }
            catch (System.Exception ex)
            {
                picture = null;
                this.LogIt("Exception at WebService AlroTia: " + ex.Message);
            }
            return picture;

        }

        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            // The base result is overwritten, as in SetCardData, and the same reply rules decide
            // success.
            bool success = base.SetPhoto(CardType, personID, Base64Image);

            this._ErrorMessage = "";
            this._ErrorCode = 0;
            success = false;
            try
            {
                this.LogIt("Call WebService AlroTia mit personID: " + personID);
                // The image is passed on as the Base64 text given, without being decoded here.
                XmlNode[] nodes = (XmlNode[])_WebService.setPersonPhoto(personID, Base64Image, CardType);
                if (nodes != null)
                {
                    if (nodes.Length > 0
                        && nodes[0] != null)
                    {
                        if (nodes[0].Name == "result" && nodes[0].InnerText == "TRUE")
                        {
                            success = true;
                        }
                        else if (nodes[0].Name == "error")
                        {
                            this._ErrorMessage = nodes[0].SelectSingleNode("message").InnerText;
                            this._ErrorCode = Convert.ToInt32(nodes[0].SelectSingleNode("number").InnerText);
                        }
                        else
                        {
                            _ErrorMessage = "Unkown Error";
                            _ErrorCode = -1;
                        }
                    }
                    else
                    {
                        _ErrorMessage = "Unkown Error";
                        _ErrorCode = -2;
                    }
                }

            }
            catch (System.Exception ex)
            {
                success = false;
                this.LogIt("Exception at WebService AlroTia: " + ex.Message);
            }
            return success;

        }

        /// <summary>
        /// Expects person child elements each carrying a value attribute, e.g. &lt;identifier
        /// value="7"/&gt;. A missing element or attribute throws NullReferenceException and the
        /// method returns false.
        /// </summary>
        public virtual bool SetPersonData(string XmlData, string TableName)
        {
            bool ret = false;
            _ErrorCode = 0;
            _ErrorMessage = "";
            // Calling this ensures the client exists before use; repeated calls do nothing more
            // once it is built.
            this.ConfigureWebService();
            
            this._ErrorMessage = "";
            this._ErrorCode = 0;
            ret = false;

            try
            {
                this.LogIt("Call WebService SetPersonDatafrom AlroTia!");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(XmlData);
                string identifier = doc.SelectSingleNode("//person/identifier").Attributes.GetNamedItem("value").InnerText;
                string lastname = doc.SelectSingleNode("//person/lastname").Attributes.GetNamedItem("value").InnerText;
                string firstname = doc.SelectSingleNode("//person/firstname").Attributes.GetNamedItem("value").InnerText;
                string cardtype = doc.SelectSingleNode("//person/cardtype").Attributes.GetNamedItem("value").InnerText;
                string additionalname = doc.SelectSingleNode("//person/additionalname").Attributes.GetNamedItem("value").InnerText;
                string gender = doc.SelectSingleNode("//person/gender").Attributes.GetNamedItem("value").InnerText;

                // The argument order differs from the read order: firstname comes before lastname,
                // and additionalname and gender come before cardtype.
                XmlNode[] nodes = (XmlNode[])_WebService.setPersonData(identifier, firstname, lastname, additionalname, gender, cardtype);

                if (nodes != null)
                {
                    if (nodes.Length > 0
                        && nodes[0] != null)
                    {
                        if (nodes[0].Name == "result" && nodes[0].InnerText == "TRUE")
                        {
                            ret = true;
                        }
                        else if (nodes[0].Name == "error")
                        {
                            this._ErrorMessage = nodes[0].SelectSingleNode("message").InnerText;
                            this._ErrorCode = Convert.ToInt32(nodes[0].SelectSingleNode("number").InnerText);
                        }
                        else
                        {
                            _ErrorMessage = "Unkown Error";
                            _ErrorCode = -1;
                        }
                    }
                    else
                    {
                        _ErrorMessage = "Unkown Error";
                        _ErrorCode = -2;
                    }
                }

            }
            catch (System.Exception ex)
            {
                ret = false;
                this.LogIt("Exception at WebService AlroTia: " + ex.Message);
            }
            return ret;
            
        }

        /// <summary>
        /// Accept only server certificates without SSL policy errors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool OnCheckSSLCert(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Returning false makes the request throw, which each calling method catches and logs.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

    }
}
