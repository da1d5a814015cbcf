using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using VELSATO.XML;
using VELSATO.WebService.TELDEVO;
using System.Net.Security;

namespace VELSATO.WebService
{
    /// <summary>
    /// Class: WebServiceTallerio
    /// Created: 18.11.2020
    /// Beschreibung: Web-Service for VELSATO adapted for the University Tallerio
    /// </summary>

    public class WebServiceTallerio : BasicWebService
    {

        private WsTallerio.CampusCardService _WebService = null;
        private string _WebToken;

        public WebServiceTallerio()
        {
            InitializeData();
        }

        /// <summary>
        /// Creates an WebService Object
        /// </summary>
        /// <param name="Url">WebServiceURL</param>
        /// <param name="User">WebServiceUser</param>
        /// <param name="Password">WebServicePassword</param>
        public WebServiceTallerio(string Url, string User, string Password)
        {
            LogIt("Create WsTallerio");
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
            LogIt("WsTallerio Configure");
            if (_WebService == null)
            {
                LogIt("Start WebService WsTallerio!");
                LogIt("Uri: " + _WebUrl);
                LogIt("Usr: " + _WebUser);
                LogIt("Pwd: ***");
                _WebService = new WsTallerio.CampusCardService();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                _WebService.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
                _WebService.AllowAutoRedirect = true;
                _WebService.EnableDecompression = true;
                _WebService.UnsafeAuthenticatedConnectionSharing = true;
                _WebService.UseDefaultCredentials = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;


                //wichtig bei älteren .NET?
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.CheckCertificateRevocationList = false;
                System.Net.ServicePointManager.DnsRefreshTimeout = -1;
                System.Net.ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(OnCheckSSLCert);

            }


        }

        public override string GetValidDateString(String CardID)
        {

            _WebToken = "";

            String Text = base.GetValidDateString(CardID);
        
            _QueryResults.DeleteRecords();
            
                String ReturnString = "";
                try
                {
                    LogIt("Call WebService StudierendenAusweis mit CardID: " + CardID);

                    ReturnString = _WebService.requestValidation(CardID);

                    LogIt("Success! Returned: " + ReturnString);
                }
                catch (Exception ex)
                {

                    LogIt("Exception at WebService StudierendenAusweis: " + ex.Message);
                    ReturnString = "";
                }

                //convert the Querryresult

                try
                {
                    Text = "";
                    _WebToken = "";

                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.InnerXml = ReturnString;


                    System.Xml.XmlElement list = xmlDoc.DocumentElement;

                    VELSATO.Record NewRecord = new Record();

                    foreach (System.Xml.XmlNode Node in list.ChildNodes)
                    {
                        LogIt("Add Result: " + Node.Name + " = " + Node.InnerText);
                        NewRecord.AddRecordItem(new RecordItem(Node.Name, Node.InnerText));

                        if (Node.Name == "printtext") Text = Node.InnerText;
                        else if (Node.Name == "token") _WebToken = Node.InnerText;
                    }

                    _QueryResults.AddRecord(NewRecord);

                }
                catch (Exception ex)
                {

                    LogIt("Exception at decode WebService Response: " + ex.Message);
                    ReturnString = "";
                }
            LogIt("Valid Date: " + Text);
            return Text;
        }

        /// <summary>
        /// Gets the Persondatasets from the Webservice
        /// </summary>
        /// <param name="SearchClause">SearchClause to use for the Webservice</param>
        /// <returns>true if Webservice returned an answer</returns>
        public override bool GetPersonData(string SearchClause)
        {

            LogIt("GetPersonData Start!");
            bool ret = base.GetPersonData(SearchClause);

            _QueryResults.DeleteRecords();

                String ReturnString = "";
                try
                {
                    LogIt("Call WebService mit SearchClause: " + SearchClause);
                    LogIt("Call WebService mit CardType: " + _CardType);
                    ReturnString = _WebService.getPersonData(SearchClause, _CardType);
                    ret = true;
                    LogIt("Success! Returned: " + ReturnString);
                }
                catch (Exception ex)
                {

                    LogIt("Exception at WebService StudierendenAusweis: " + ex.Message);
                    ReturnString = "";
                ret = false;
                }


           

            //convert the Querryresult
            if (ret == true)
            {

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.InnerXml = "<DATA>" + ReturnString.Replace("&", "&amp;") + "</DATA>";


                System.Xml.XmlElement list = xmlDoc.DocumentElement;

                VELSATO.Record NewRecord = new Record();

                foreach (System.Xml.XmlNode Nodes in list.ChildNodes)
                {
                    foreach (System.Xml.XmlNode Node in Nodes.ChildNodes)
                    {
                        NewRecord.AddRecordItem(new RecordItem(Node.Name, Node.InnerText));
                    }
                        NewRecord.AddRecordItem(new RecordItem("CardType", _CardType));

                        _QueryResults.AddRecord(NewRecord);
                    NewRecord = new Record();
                }
            }

            return ret;

        }

        /// <summary>
        /// writes a cardset to the database
        /// </summary>
        /// <param name="CardData">CardData for wich to write addictional data</param>
        /// <returns>true if write was successfull</returns>
        public override bool SetCardData(BasicCardData CardData)
        {

            bool _result = base.SetCardData(CardData);
            string _walletNumber = "";
            string _lib = "";
            int _hochschulCg = 0;
            string _cardID = "";

            string _campusChiptype = "";

            try
            {

                List<VELSATO.BasicTypeEntry> _campusInternalData = GetCardDataFromXMLInner(CardData.XmlData);



                foreach (VELSATO.BasicTypeEntry loopEntry in _campusInternalData)
                {
                    if (loopEntry.Name == "WalletNumber")
                    {
                        _walletNumber = loopEntry.GetValueString();
                    }

                    if (loopEntry.Name == "LibraryNumber")
                    {
                        _lib = loopEntry.GetValueString();
                    }

                    if (loopEntry.Name == "UID")
                    {
                        _cardID = loopEntry.GetValueString();
                    }

                    if (loopEntry.Name == "mtknr")
                    {
                        _hochschulCg = Convert.ToInt32(loopEntry.GetValueString());
                    }

                    if (loopEntry.Name == "pid")
                    {
                        _hochschulCg = Convert.ToInt32(loopEntry.GetValueString());
                    }

                    if (loopEntry.Name == "CardType")
                    {
                        _campusChiptype = loopEntry.GetValueString();
                    }
                }

                _result = _WebService.registerCardData(_hochschulCg, _walletNumber, _cardID, _lib, _campusChiptype);
            }
            catch (Exception ex)
            {
                _ErrorMessage = "Exception at SetCardData: " + ex.Message;
                _result = false;
            }


            return _result;
        }

        private List<VELSATO.BasicTypeEntry> GetCardDataFromXMLInner(string strData)
        {

            XMLDecoder _Decoder = new XMLDecoder();

            List<VELSATO.BasicTypeEntry> _retVal = _Decoder.XMLStringData2EntryList(strData);

            return _retVal;
        }

        /// <summary>
        /// sets a picture to the Webservice
        /// </summary>
        /// <param name="CardType">Card-Type to use</param>
        /// <param name="personID">personID to use</param>
        /// <param name="Base64Image">Base64 image to set</param>
        /// <returns>true, if write was successful</returns>
        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {

            bool _RetValue = false;

            try
            {
                _RetValue = base.SetPhoto(CardType, personID, Base64Image);
                _RetValue = _WebService.setPersonPhoto(personID, CardType, Base64Image);
            }
            catch (Exception ex)
            {
                _ErrorMessage = "Exception at SavePicture: " + ex.Message;
                _RetValue = false;
            }

            return _RetValue;
        }

        public override byte[] GetPhoto(string CardType, string personID)
        {
            byte[] _RetValue = base.GetPhoto(CardType, personID);

            string PhotoString = null;

            try
            {
                _RetValue = null;

                PhotoString = _WebService.getPersonPhoto(personID, CardType);
                PhotoString = PhotoString.Replace("<picture>", "");
                PhotoString = PhotoString.Replace("</picture>", "");

                if (PhotoString != null && PhotoString != "")
                {
                    _ErrorMessage = "";
                    _RetValue = Convert.FromBase64String(PhotoString);
                }
                else
                {
                    _ErrorCode = -1;
                    _ErrorMessage = "Could not retrieve Photo!";
                    _RetValue = null;
                }
            }
            catch (Exception ex)
            {
                LogIt("Exception bei Bildabfrage: " + ex.Message);
                _ErrorMessage = ex.Message;
                _RetValue = null;
            }

            return _RetValue;
        }



        private Boolean OnCheckSSLCert(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            LogIt("OnCheckSSLCert!");
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// sets an card as already valid
        /// </summary>
        /// <param name="CardID">CardID which is as valid</param>
        /// <returns>true, if opperation was successful</returns>
        public override bool SetValidationDone(string CardID)
        {
            bool _retValue = base.SetValidationDone(CardID);

            try
            {
                if (_WebToken != "")
                {
                    _retValue = _WebService.confirmValidation(_WebToken);
                }
                _WebToken = "";
            }
            catch
            {
                _retValue = false;
            }


            return _retValue;
        }
    }
}

/// <summary>
/// Summary description for IVelsato
/// </summary>
namespace VELSATO.WebService.TELDEVO
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "IAnaubinding", Namespace = "http://tempuri.org/")]
    public class IAnauservice : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        private System.Threading.SendOrPostCallback echoTeldevoOperationCompleted;

        private System.Threading.SendOrPostCallback GetPersonDataOperationCompleted;

        private System.Threading.SendOrPostCallback GetPersonPhotoOperationCompleted;

        private System.Threading.SendOrPostCallback GetValidationDataOperationCompleted;

        private System.Threading.SendOrPostCallback SetCardDataOperationCompleted;

        private System.Threading.SendOrPostCallback SetPersonPhotoOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public IAnauservice()
        {
            this.Url = "http://203.0.113.10:8081/wsdl/IVelsato";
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
                if ((((this.IsLocalFileSystemWebService(base.Url) == true)
                            && (this.useDefaultCredentialsSetExplicitly == false))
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
        public event echoTeldevoCompletedEventHandler echoTeldevoCompleted;

        /// <remarks/>
        public event GetPersonDataCompletedEventHandler GetPersonDataCompleted;

        /// <remarks/>
        public event GetPersonPhotoCompletedEventHandler GetPersonPhotoCompleted;

        /// <remarks/>
        public event GetValidationDataCompletedEventHandler GetValidationDataCompleted;

        /// <remarks/>
        public event SetCardDataCompletedEventHandler SetCardDataCompleted;

        /// <remarks/>
        public event SetPersonPhotoCompletedEventHandler SetPersonPhotoCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#echoTeldevo", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string echoTeldevo()
        {
            object[] results = this.Invoke("echoTeldevo", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void echoTeldevoAsync()
        {
            this.echoTeldevoAsync(null);
        }

        /// <remarks/>
        public void echoTeldevoAsync(object userState)
        {
            if ((this.echoTeldevoOperationCompleted == null))
            {
                this.echoTeldevoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnechoTeldevoOperationCompleted);
            }
            this.InvokeAsync("echoTeldevo", new object[0], this.echoTeldevoOperationCompleted, userState);
        }

        private void OnechoTeldevoOperationCompleted(object arg)
        {
            if ((this.echoTeldevoCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.echoTeldevoCompleted(this, new echoTeldevoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#GetPersonData", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string GetPersonData(string SearchValue, string CardType)
        {
            object[] results = this.Invoke("GetPersonData", new object[] {
                    SearchValue,
                    CardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetPersonDataAsync(string SearchValue, string CardType)
        {
            this.GetPersonDataAsync(SearchValue, CardType, null);
        }

        /// <remarks/>
        public void GetPersonDataAsync(string SearchValue, string CardType, object userState)
        {
            if ((this.GetPersonDataOperationCompleted == null))
            {
                this.GetPersonDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonDataOperationCompleted);
            }
            this.InvokeAsync("GetPersonData", new object[] {
                        SearchValue,
                        CardType}, this.GetPersonDataOperationCompleted, userState);
        }

        private void OnGetPersonDataOperationCompleted(object arg)
        {
            if ((this.GetPersonDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPersonDataCompleted(this, new GetPersonDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#GetPersonPhoto", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string GetPersonPhoto(string SearchValue, string CardType)
        {
            object[] results = this.Invoke("GetPersonPhoto", new object[] {
                    SearchValue,
                    CardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetPersonPhotoAsync(string SearchValue, string CardType)
        {
            this.GetPersonPhotoAsync(SearchValue, CardType, null);
        }

        /// <remarks/>
        public void GetPersonPhotoAsync(string SearchValue, string CardType, object userState)
        {
            if ((this.GetPersonPhotoOperationCompleted == null))
            {
                this.GetPersonPhotoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPersonPhotoOperationCompleted);
            }
            this.InvokeAsync("GetPersonPhoto", new object[] {
                        SearchValue,
                        CardType}, this.GetPersonPhotoOperationCompleted, userState);
        }

        private void OnGetPersonPhotoOperationCompleted(object arg)
        {
            if ((this.GetPersonPhotoCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPersonPhotoCompleted(this, new GetPersonPhotoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#GetValidationData", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string GetValidationData(string CardIdentifier)
        {
            object[] results = this.Invoke("GetValidationData", new object[] {
                    CardIdentifier});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void GetValidationDataAsync(string CardIdentifier)
        {
            this.GetValidationDataAsync(CardIdentifier, null);
        }

        /// <remarks/>
        public void GetValidationDataAsync(string CardIdentifier, object userState)
        {
            if ((this.GetValidationDataOperationCompleted == null))
            {
                this.GetValidationDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetValidationDataOperationCompleted);
            }
            this.InvokeAsync("GetValidationData", new object[] {
                        CardIdentifier}, this.GetValidationDataOperationCompleted, userState);
        }

        private void OnGetValidationDataOperationCompleted(object arg)
        {
            if ((this.GetValidationDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetValidationDataCompleted(this, new GetValidationDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#SetCardData", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string SetCardData(string PersonIdentifier, string CardType, string CardData)
        {
            object[] results = this.Invoke("SetCardData", new object[] {
                    PersonIdentifier,
                    CardType,
                    CardData});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void SetCardDataAsync(string PersonIdentifier, string CardType, string CardData)
        {
            this.SetCardDataAsync(PersonIdentifier, CardType, CardData, null);
        }

        /// <remarks/>
        public void SetCardDataAsync(string PersonIdentifier, string CardType, string CardData, object userState)
        {
            if ((this.SetCardDataOperationCompleted == null))
            {
                this.SetCardDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetCardDataOperationCompleted);
            }
            this.InvokeAsync("SetCardData", new object[] {
                        PersonIdentifier,
                        CardType,
                        CardData}, this.SetCardDataOperationCompleted, userState);
        }

        private void OnSetCardDataOperationCompleted(object arg)
        {
            if ((this.SetCardDataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetCardDataCompleted(this, new SetCardDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:IVelsatoIntf-IVelsato#SetPersonPhoto", RequestNamespace = "urn:IVelsatoIntf-IVelsato", ResponseNamespace = "urn:IVelsatoIntf-IVelsato")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string SetPersonPhoto(string PersonIdentifier, string CardType, string Base64Photo)
        {
            object[] results = this.Invoke("SetPersonPhoto", new object[] {
                    PersonIdentifier,
                    CardType,
                    Base64Photo});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public void SetPersonPhotoAsync(string PersonIdentifier, string CardType, string Base64Photo)
        {
            this.SetPersonPhotoAsync(PersonIdentifier, CardType, Base64Photo, null);
        }

        /// <remarks/>
        public void SetPersonPhotoAsync(string PersonIdentifier, string CardType, string Base64Photo, object userState)
        {
            if ((this.SetPersonPhotoOperationCompleted == null))
            {
                this.SetPersonPhotoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetPersonPhotoOperationCompleted);
            }
            this.InvokeAsync("SetPersonPhoto", new object[] {
                        PersonIdentifier,
                        CardType,
                        Base64Photo}, this.SetPersonPhotoOperationCompleted, userState);
        }

        private void OnSetPersonPhotoOperationCompleted(object arg)
        {
            if ((this.SetPersonPhotoCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetPersonPhotoCompleted(this, new SetPersonPhotoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
