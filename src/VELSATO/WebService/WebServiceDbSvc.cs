using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Net;

namespace VELSATO.WebService
{
    public class WebServiceDbSvc : BasicWebService
    {
        private WCM.BasicHttpBinding_IANDbServiceValidation _WebService;
        private bool _UseHybridData;

        public bool UseHybridData
        {
            get { return _UseHybridData; }
            set { _UseHybridData = value; }
        }

        private string _UserData = "";

        public WebServiceDbSvc()
        {
            this.InitializeData();

            _UseHybridData = true;
        }

        public WebServiceDbSvc(string Url, string User, string Password)
        {
            this.InitializeData();

            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
            _UserData = "";
            _UseHybridData = true;
        }

        protected override void ConfigureWebService()
        {
            base.ConfigureWebService();

            if (_WebService == null)
            {
                base.LogIt("Start WebService DbSvc!");

                int SplitLength;

                if (_WebUrl.Contains("?PROXY="))
                {
                    SplitLength = _WebUrl.IndexOf("?PROXY=");

                    if (SplitLength >= 0)
                    {
                        _UserData = _WebUrl.Substring(SplitLength);
                        _WebUrl = _WebUrl.Remove(SplitLength);
                        _UserData = _UserData.Replace("?PROXY=", "");
                    }
                }

                _WebService = new WCM.BasicHttpBinding_IANDbServiceValidation();
                _WebService.Url = _WebUrl;

                NetworkCredential webuser = new NetworkCredential(_WebUser, _WebPassword);

                _WebService.Credentials = webuser;
            }
        }

        /// <summary>
        /// This method send a request to the webservice with the given card id.
        /// </summary>
        /// <param name="CardID">Physical ID of the card with UID.</param>
        /// <returns>Formatted string with dates and records returned by the webservice.</returns>
        public override string GetValidDateString(string CardID)
        {
            string ret = base.GetValidDateString(CardID);

            _QueryResults.DeleteRecords();

            string strResult = "";

            try
            {
                base.LogIt("Call WebService DbSvc mit CardID: " + CardID);

                if (_UseHybridData)
                {
                    if (_UserData != "")
                    {
                        strResult = _WebService.ValidateCardHybrid(CardID, _UserData + ";matriculationNumber");
                    }
                    else
                    {
                        strResult = this._WebService.ValidateCardHybrid(CardID, "matriculationNumber");
                    }
                }
                else
                {
                    strResult = _WebService.ValidateCard(CardID);
                }

                base.LogIt("Success! Returned: " + strResult);
            }
            catch (Exception ex)
            {
                base.LogIt("Exception at WebService DbSvc: " + ex.Message);

                if (ex.Message.Contains("Card Error"))
                    strResult = "CARDERROR";
                else
                    strResult = "SYSTEMERROR";
            }

            if (strResult != "SYSTEMERROR" && strResult != "CARDERROR")
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.InnerXml = strResult.ToString();
                XmlElement root = xmlDoc.DocumentElement;
                Record record = new Record();

                foreach (XmlNode xmlNode in root.ChildNodes)
                {
                    base.LogIt("Add Result: " + xmlNode.Name + " = " + xmlNode.InnerText);

                    record.AddRecordItem(new RecordItem(xmlNode.Name, xmlNode.InnerText));

                    if (xmlNode.Name == "KARTE_GUELTIG_BIS")
                    {
                        ret = xmlNode.InnerText;
                    }
                }

                _QueryResults.AddRecord(record);

                base.LogIt("Valid Date: " + ret);
            }
            else
            {
                ret = strResult;
                base.LogIt(strResult + "!!!");
            }

            return ret;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "URWSSoap11Binding", Namespace = "http://cardws.example")]
    public class CampusCardServiceUR : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private System.Threading.SendOrPostCallback getSportsemesterOperationCompleted;

        private System.Threading.SendOrPostCallback getPersonOperationCompleted;

        private System.Threading.SendOrPostCallback getValidatorDataOperationCompleted;

        private System.Threading.SendOrPostCallback setCardnrMasterOperationCompleted;

        private System.Threading.SendOrPostCallback getWSVersionOperationCompleted;

        private System.Threading.SendOrPostCallback setPrintDataOperationCompleted;

        private System.Threading.SendOrPostCallback setSportDataOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public CampusCardServiceUR()
        {
            this.Url = "http://test.org";
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if (((this.IsLocalFileSystemWebService(base.Url) == true)
                            && (this.useDefaultCredentialsSetExplicitly == false)
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public event getSportsemesterCompletedEventHandler getSportsemesterCompleted;

        /// <remarks/>
        public event getPersonCompletedEventHandler getPersonCompleted;

        /// <remarks/>
        public event getValidatorDataCompletedEventHandler getValidatorDataCompleted;

        /// <remarks/>
        public event setCardnrMasterCompletedEventHandler setCardnrMasterCompleted;

        /// <remarks/>
        public event getWSVersionCompletedEventHandler getWSVersionCompleted;

        /// <remarks/>
        public event setPrintDataCompletedEventHandler setPrintDataCompleted;

        /// <remarks/>
        public event setSportDataCompletedEventHandler setSportDataCompleted;

        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getSportsemester", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getSportsemester([System.Xml.Serialization.XmlElement(IsNullable = true)] string datum)
        {
            object[] results = this.Invoke("getSportsemester", new object[] {
                    datum});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void getSportsemesterAsync(string datum)
        {
            this.getSportsemesterAsync(datum, null);
        }

        /// <remarks/>
        public void getSportsemesterAsync(string datum, object userState)
        {
            if ((this.getSportsemesterOperationCompleted == null))
            {
                this.getSportsemesterOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSportsemesterOperationCompleted);
            }
            this.InvokeAsync("getSportsemester", new object[] {
                    datum}, this.getSportsemesterOperationCompleted, userState);
        }

        private void OngetSportsemesterOperationCompleted(object arg)
        {
            if ((this.getSportsemesterCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSportsemesterCompleted(this, new getSportsemesterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getPerson", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getPerson([System.Xml.Serialization.XmlElement(IsNullable = true)] string mtknr)
        {
            object[] results = this.Invoke("getPerson", new object[] {
                    mtknr});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void getPersonAsync(string mtknr)
        {
            this.getPersonAsync(mtknr, null);
        }

        /// <remarks/>
        public void getPersonAsync(string mtknr, object userState)
        {
            if ((this.getPersonOperationCompleted == null))
            {
                this.getPersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonOperationCompleted);
            }
            this.InvokeAsync("getPerson", new object[] {
                    mtknr}, this.getPersonOperationCompleted, userState);
        }

        private void OngetPersonOperationCompleted(object arg)
        {
            if ((this.getPersonCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonCompleted(this, new getPersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getValidatorData", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getValidatorData([System.Xml.Serialization.XmlElement(IsNullable = true)] string cardnumber)
        {
            object[] results = this.Invoke("getValidatorData", new object[] {
                    cardnumber});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void getValidatorDataAsync(string cardnumber)
        {
            this.getValidatorDataAsync(cardnumber, null);
        }

        /// <remarks/>
        public void getValidatorDataAsync(string cardnumber, object userState)
        {
            if ((this.getValidatorDataOperationCompleted == null))
            {
                this.getValidatorDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValidatorDataOperationCompleted);
            }
            this.InvokeAsync("getValidatorData", new object[] {
                    cardnumber}, this.getValidatorDataOperationCompleted, userState);
        }

        private void OngetValidatorDataOperationCompleted(object arg)
        {
            if ((this.getValidatorDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValidatorDataCompleted(this, new getValidatorDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:setCardnrMaster", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setCardnrMaster(int mtknr, [System.Xml.Serialization.XmlElement(IsNullable = true)] string cardnr, [System.Xml.Serialization.XmlElement(IsNullable = true)] string bibnr, [System.Xml.Serialization.XmlElement(IsNullable = true)] string identflag, [System.Xml.Serialization.XmlElement(IsNullable = true)] string uid)
        {
            object[] results = this.Invoke("setCardnrMaster", new object[] {
                    mtknr,
                    cardnr,
                    bibnr,
                    identflag,
                    uid});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void setCardnrMasterAsync(int mtknr, string cardnr, string bibnr, string identflag, string uid)
        {
            this.setCardnrMasterAsync(mtknr, cardnr, bibnr, identflag, uid, null);
        }

        /// <remarks/>
        public void setCardnrMasterAsync(int mtknr, string cardnr, string bibnr, string identflag, string uid, object userState)
        {
            if ((this.setCardnrMasterOperationCompleted == null))
            {
                this.setCardnrMasterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetCardnrMasterOperationCompleted);
            }
            this.InvokeAsync("setCardnrMaster", new object[] {
                    mtknr,
                    cardnr,
                    bibnr,
                    identflag,
                    uid}, this.setCardnrMasterOperationCompleted, userState);
        }

        private void OnsetCardnrMasterOperationCompleted(object arg)
        {
            if ((this.setCardnrMasterCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setCardnrMasterCompleted(this, new setCardnrMasterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getWSVersion", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getWSVersion()
        {
            object[] results = this.Invoke("getWSVersion", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void getWSVersionAsync()
        {
            this.getWSVersionAsync(null);
        }

        /// <remarks/>
        public void getWSVersionAsync(object userState)
        {
            if ((this.getWSVersionOperationCompleted == null))
            {
                this.getWSVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetWSVersionOperationCompleted);
            }
            this.InvokeAsync("getWSVersion", new object[0], this.getWSVersionOperationCompleted, userState);
        }

        private void OngetWSVersionOperationCompleted(object arg)
        {
            if ((this.getWSVersionCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getWSVersionCompleted(this, new getWSVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:setPrintData", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setPrintData([System.Xml.Serialization.XmlElement(IsNullable = true)] string cardnr, int betrag, [System.Xml.Serialization.XmlElement(IsNullable = true)] string buchungsdatum, int StationNr, int ArtikelNr)
        {
            object[] results = this.Invoke("setPrintData", new object[] {
                    cardnr,
                    betrag,
                    buchungsdatum,
                    StationNr,
                    ArtikelNr});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void setPrintDataAsync(string cardnr, int betrag, string buchungsdatum, int StationNr, int ArtikelNr)
        {
            this.setPrintDataAsync(cardnr, betrag, buchungsdatum, StationNr, ArtikelNr, null);
        }

        /// <remarks/>
        public void setPrintDataAsync(string cardnr, int betrag, string buchungsdatum, int StationNr, int ArtikelNr, object userState)
        {
            if ((this.setPrintDataOperationCompleted == null))
            {
                this.setPrintDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetPrintDataOperationCompleted);
            }
            this.InvokeAsync("setPrintData", new object[] {
                    cardnr,
                    betrag,
                    buchungsdatum,
                    StationNr,
                    ArtikelNr}, this.setPrintDataOperationCompleted, userState);
        }

        private void OnsetPrintDataOperationCompleted(object arg)
        {
            if ((this.setPrintDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setPrintDataCompleted(this, new setPrintDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:setSportData", RequestNamespace = "http://cardws.example", ResponseNamespace = "http://cardws.example", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setSportData([System.Xml.Serialization.XmlElement(IsNullable = true)] string cardnr, int semester, [System.Xml.Serialization.XmlElement(IsNullable = true)] string art)
        {
            object[] results = this.Invoke("setSportData", new object[] {
                    cardnr,
                    semester,
                    art});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void setSportDataAsync(string cardnr, int semester, string art)
        {
            this.setSportDataAsync(cardnr, semester, art, null);
        }

        /// <remarks/>
        public void setSportDataAsync(string cardnr, int semester, string art, object userState)
        {
            if ((this.setSportDataOperationCompleted == null))
            {
                this.setSportDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetSportDataOperationCompleted);
            }
            this.InvokeAsync("setSportData", new object[] {
                    cardnr,
                    semester,
                    art}, this.setSportDataOperationCompleted, userState);
        }

        private void OnsetSportDataOperationCompleted(object arg)
        {
            if ((this.setSportDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setSportDataCompleted(this, new setSportDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url)
        {
            if (((url == null)
                        || (url == string.Empty)))
            {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return true;
            }
            return false;
        }
    }
}
