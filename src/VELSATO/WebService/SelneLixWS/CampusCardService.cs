namespace VELSATO.WebService.SelneLixWS {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CampusCardPortBinding", Namespace="http://ccard.campus.example")]
    public class CampusCardService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getPersonOperationCompleted;
        
        private System.Threading.SendOrPostCallback getValidatorDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCardnrOperationCompleted;
        
        private System.Threading.SendOrPostCallback setCardnrOperationCompleted;
        
        private System.Threading.SendOrPostCallback setSportDataOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public CampusCardService() {
            this.Url = "https://localhost:8443/axis2/services/CampusCardService.CampusCardServiceHttpsSoap11Endpoint";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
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
        public event getPersonCompletedEventHandler getPersonCompleted;
        
        /// <remarks/>
        public event getValidatorDataCompletedEventHandler getValidatorDataCompleted;
        
        /// <remarks/>
        public event getCardnrCompletedEventHandler getCardnrCompleted;
        
        /// <remarks/>
        public event setCardnrCompletedEventHandler setCardnrCompleted;

        /// <remarks/>
        public event setSportDataCompletedEventHandler setSportDataCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ccard.campus.example", ResponseNamespace="http://ccard.campus.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string getPerson([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int mtknr) {
            object[] results = this.Invoke("getPerson", new object[] {
                        mtknr});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getPersonAsync(int mtknr) {
            this.getPersonAsync(mtknr, null);
        }
        
        /// <remarks/>
        public void getPersonAsync(int mtknr, object userState) {
            if ((this.getPersonOperationCompleted == null)) {
                this.getPersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonOperationCompleted);
            }
            this.InvokeAsync("getPerson", new object[] {
                        mtknr}, this.getPersonOperationCompleted, userState);
        }
        
        private void OngetPersonOperationCompleted(object arg) {
            if ((this.getPersonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonCompleted(this, new getPersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ccard.campus.example", ResponseNamespace="http://ccard.campus.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string getValidatorData([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int cardnr) {
            object[] results = this.Invoke("getValidatorData", new object[] {
                        cardnr});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getValidatorDataAsync(int cardnr) {
            this.getValidatorDataAsync(cardnr, null);
        }
        
        /// <remarks/>
        public void getValidatorDataAsync(int cardnr, object userState) {
            if ((this.getValidatorDataOperationCompleted == null)) {
                this.getValidatorDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValidatorDataOperationCompleted);
            }
            this.InvokeAsync("getValidatorData", new object[] {
                        cardnr}, this.getValidatorDataOperationCompleted, userState);
        }
        
        private void OngetValidatorDataOperationCompleted(object arg) {
            if ((this.getValidatorDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValidatorDataCompleted(this, new getValidatorDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ccard.campus.example", ResponseNamespace="http://ccard.campus.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string getCardnr([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int mtknr) {
            object[] results = this.Invoke("getCardnr", new object[] {
                        mtknr});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCardnrAsync(int mtknr) {
            this.getCardnrAsync(mtknr, null);
        }
        
        /// <remarks/>
        public void getCardnrAsync(int mtknr, object userState) {
            if ((this.getCardnrOperationCompleted == null)) {
                this.getCardnrOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCardnrOperationCompleted);
            }
            this.InvokeAsync("getCardnr", new object[] {
                        mtknr}, this.getCardnrOperationCompleted, userState);
        }
        
        private void OngetCardnrOperationCompleted(object arg) {
            if ((this.getCardnrCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCardnrCompleted(this, new getCardnrCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ccard.campus.example", ResponseNamespace="http://ccard.campus.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setCardnr([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int mtknr, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int cardnr) {
            this.Invoke("setCardnr", new object[] {
                        mtknr,
                        cardnr});
        }
        
        /// <remarks/>
        public void setCardnrAsync(int mtknr, int cardnr) {
            this.setCardnrAsync(mtknr, cardnr, null);
        }
        
        /// <remarks/>
        public void setCardnrAsync(int mtknr, int cardnr, object userState) {
            if ((this.setCardnrOperationCompleted == null)) {
                this.setCardnrOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetCardnrOperationCompleted);
            }
            this.InvokeAsync("setCardnr", new object[] {
                        mtknr,
                        cardnr}, this.setCardnrOperationCompleted, userState);
        }
        
        private void OnsetCardnrOperationCompleted(object arg) {
            if ((this.setCardnrCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setCardnrCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://ccard.campus.example", ResponseNamespace="http://ccard.campus.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setSportData([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int cardnr, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int semester, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string art) {
            this.Invoke("setSportData", new object[] {
                        cardnr,
                        semester,
                        art});
        }
        
        /// <remarks/>
        public void setSportDataAsync(int cardnr, int semester, string art) {
            this.setSportDataAsync(cardnr, semester, art, null);
        }
        
        /// <remarks/>
        public void setSportDataAsync(int cardnr, int semester, string art, object userState) {
            if ((this.setSportDataOperationCompleted == null)) {
                this.setSportDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetSportDataOperationCompleted);
            }
            this.InvokeAsync("setSportData", new object[] {
                        cardnr,
                        semester,
                        art}, this.setSportDataOperationCompleted, userState);
        }
        
        private void OnsetSportDataOperationCompleted(object arg) {
            if ((this.setSportDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setSportDataCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
}
