namespace VELSATO.WebService.SoldaViaWS {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="GetDataServiceSoapBinding", Namespace="http://unicardwsproxy.esb.cmit.evnono/")]
    public partial class GetDataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getDataByCardSerialOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        protected override System.Net.WebResponse GetWebResponse(System.Net.WebRequest request)
        {
            System.Net.WebResponse response = base.GetWebResponse(request);

            response.Headers.Set("Content-Type", "application/soap+xml; charset=UTF-8");

            return response;
        }

        /// <remarks/>
        public GetDataService() {
            this.Url = "http://203.0.113.19:8081";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event getDataByCardSerialCompletedEventHandler getDataByCardSerialCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://unicardwsproxy.esb.cmit.evnono/", ResponseNamespace="http://unicardwsproxy.esb.cmit.evnono/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("trwdata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public unicardWsProxyResponse getDataByCardSerial([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string cardserialnumber) {
            object[] results = this.Invoke("getDataByCardSerial", new object[] {
                        cardserialnumber});
            return ((unicardWsProxyResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getDataByCardSerialAsync(string cardserialnumber) {
            this.getDataByCardSerialAsync(cardserialnumber, null);
        }
        
        /// <remarks/>
        public void getDataByCardSerialAsync(string cardserialnumber, object userState) {
            if ((this.getDataByCardSerialOperationCompleted == null)) {
                this.getDataByCardSerialOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetDataByCardSerialOperationCompleted);
            }
            this.InvokeAsync("getDataByCardSerial", new object[] {
                        cardserialnumber}, this.getDataByCardSerialOperationCompleted, userState);
        }
        
        private void OngetDataByCardSerialOperationCompleted(object arg) {
            if ((this.getDataByCardSerialCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getDataByCardSerialCompleted(this, new getDataByCardSerialCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2046.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicardwsproxy.esb.cmit.evnono/")]
    public partial class unicardWsProxyResponse {
        
        private string baZEILE1Field;
        
        private string staZEILE1Field;
        
        private string staZEILE2Field;
        
        private string staZEILE3Field;
        
        private string staZEILE4Field;
        
        private string staZEILE5Field;
        
        private string lLAYOUTIDField;
        
        private string mVV1Field;
        
        private string mVV2Field;
        
        private string mVVGUELTIGField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string baZEILE1 {
            get {
                return this.baZEILE1Field;
            }
            set {
                this.baZEILE1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string staZEILE1 {
            get {
                return this.staZEILE1Field;
            }
            set {
                this.staZEILE1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string staZEILE2 {
            get {
                return this.staZEILE2Field;
            }
            set {
                this.staZEILE2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string staZEILE3 {
            get {
                return this.staZEILE3Field;
            }
            set {
                this.staZEILE3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string staZEILE4 {
            get {
                return this.staZEILE4Field;
            }
            set {
                this.staZEILE4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string staZEILE5 {
            get {
                return this.staZEILE5Field;
            }
            set {
                this.staZEILE5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string lLAYOUTID {
            get {
                return this.lLAYOUTIDField;
            }
            set {
                this.lLAYOUTIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mVV1 {
            get {
                return this.mVV1Field;
            }
            set {
                this.mVV1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mVV2 {
            get {
                return this.mVV2Field;
            }
            set {
                this.mVV2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mVVGUELTIG {
            get {
                return this.mVVGUELTIGField;
            }
            set {
                this.mVVGUELTIGField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class getDataByCardSerialCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getDataByCardSerialCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public unicardWsProxyResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((unicardWsProxyResponse)(this.results[0]));
            }
        }
    }
}
