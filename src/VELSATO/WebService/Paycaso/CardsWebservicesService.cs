namespace VELSATO.WebService.Paycaso {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CardsWebservicesBinding", Namespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
    public class CardsWebservicesService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback logoutOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCardsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPersonsOperationCompleted;
        
        private System.Threading.SendOrPostCallback confirmProcessingOperationCompleted;
        
        private System.Threading.SendOrPostCallback saveCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback savePersonOperationCompleted;
        
        private System.Threading.SendOrPostCallback savePictureOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPictureOperationCompleted;
        
        private System.Threading.SendOrPostCallback lockCardOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemCodeOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeTransactionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCardInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCardTransactionsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public CardsWebservicesService() {
            this.Url = "http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx";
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
        public event loginCompletedEventHandler loginCompleted;
        
        /// <remarks/>
        public event logoutCompletedEventHandler logoutCompleted;
        
        /// <remarks/>
        public event getCardsCompletedEventHandler getCardsCompleted;
        
        /// <remarks/>
        public event getPersonsCompletedEventHandler getPersonsCompleted;
        
        /// <remarks/>
        public event confirmProcessingCompletedEventHandler confirmProcessingCompleted;
        
        /// <remarks/>
        public event saveCardCompletedEventHandler saveCardCompleted;
        
        /// <remarks/>
        public event savePersonCompletedEventHandler savePersonCompleted;
        
        /// <remarks/>
        public event savePictureCompletedEventHandler savePictureCompleted;
        
        /// <remarks/>
        public event getPictureCompletedEventHandler getPictureCompleted;
        
        /// <remarks/>
        public event lockCardCompletedEventHandler lockCardCompleted;
        
        /// <remarks/>
        public event getItemCodeCompletedEventHandler getItemCodeCompleted;
        
        /// <remarks/>
        public event writeTransactionCompletedEventHandler writeTransactionCompleted;
        
        /// <remarks/>
        public event getCardInfoCompletedEventHandler getCardInfoCompleted;
        
        /// <remarks/>
        public event getCardTransactionsCompletedEventHandler getCardTransactionsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#login", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string login(string username, string password) {
            object[] results = this.Invoke("login", new object[] {
                        username,
                        password});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void loginAsync(string username, string password) {
            this.loginAsync(username, password, null);
        }
        
        /// <remarks/>
        public void loginAsync(string username, string password, object userState) {
            if ((this.loginOperationCompleted == null)) {
                this.loginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnloginOperationCompleted);
            }
            this.InvokeAsync("login", new object[] {
                        username,
                        password}, this.loginOperationCompleted, userState);
        }
        
        private void OnloginOperationCompleted(object arg) {
            if ((this.loginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.loginCompleted(this, new loginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#logout", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string logout(string token) {
            object[] results = this.Invoke("logout", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void logoutAsync(string token) {
            this.logoutAsync(token, null);
        }
        
        /// <remarks/>
        public void logoutAsync(string token, object userState) {
            if ((this.logoutOperationCompleted == null)) {
                this.logoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogoutOperationCompleted);
            }
            this.InvokeAsync("logout", new object[] {
                        token}, this.logoutOperationCompleted, userState);
        }
        
        private void OnlogoutOperationCompleted(object arg) {
            if ((this.logoutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logoutCompleted(this, new logoutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getCards", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getCards(string token, string uid, string uidType, string changed, string searchValue, string searchFields) {
            object[] results = this.Invoke("getCards", new object[] {
                        token,
                        uid,
                        uidType,
                        changed,
                        searchValue,
                        searchFields});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCardsAsync(string token, string uid, string uidType, string changed, string searchValue, string searchFields) {
            this.getCardsAsync(token, uid, uidType, changed, searchValue, searchFields, null);
        }
        
        /// <remarks/>
        public void getCardsAsync(string token, string uid, string uidType, string changed, string searchValue, string searchFields, object userState) {
            if ((this.getCardsOperationCompleted == null)) {
                this.getCardsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCardsOperationCompleted);
            }
            this.InvokeAsync("getCards", new object[] {
                        token,
                        uid,
                        uidType,
                        changed,
                        searchValue,
                        searchFields}, this.getCardsOperationCompleted, userState);
        }
        
        private void OngetCardsOperationCompleted(object arg) {
            if ((this.getCardsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCardsCompleted(this, new getCardsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getPersons", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getPersons(string token, string uniqueId, string changed, string searchValue, string searchFields) {
            object[] results = this.Invoke("getPersons", new object[] {
                        token,
                        uniqueId,
                        changed,
                        searchValue,
                        searchFields});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getPersonsAsync(string token, string uniqueId, string changed, string searchValue, string searchFields) {
            this.getPersonsAsync(token, uniqueId, changed, searchValue, searchFields, null);
        }
        
        /// <remarks/>
        public void getPersonsAsync(string token, string uniqueId, string changed, string searchValue, string searchFields, object userState) {
            if ((this.getPersonsOperationCompleted == null)) {
                this.getPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonsOperationCompleted);
            }
            this.InvokeAsync("getPersons", new object[] {
                        token,
                        uniqueId,
                        changed,
                        searchValue,
                        searchFields}, this.getPersonsOperationCompleted, userState);
        }
        
        private void OngetPersonsOperationCompleted(object arg) {
            if ((this.getPersonsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonsCompleted(this, new getPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#confirmProcessing", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string confirmProcessing(string token, string transactionId) {
            object[] results = this.Invoke("confirmProcessing", new object[] {
                        token,
                        transactionId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void confirmProcessingAsync(string token, string transactionId) {
            this.confirmProcessingAsync(token, transactionId, null);
        }
        
        /// <remarks/>
        public void confirmProcessingAsync(string token, string transactionId, object userState) {
            if ((this.confirmProcessingOperationCompleted == null)) {
                this.confirmProcessingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnconfirmProcessingOperationCompleted);
            }
            this.InvokeAsync("confirmProcessing", new object[] {
                        token,
                        transactionId}, this.confirmProcessingOperationCompleted, userState);
        }
        
        private void OnconfirmProcessingOperationCompleted(object arg) {
            if ((this.confirmProcessingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmProcessingCompleted(this, new confirmProcessingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#saveCard", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string saveCard(string token, string card) {
            object[] results = this.Invoke("saveCard", new object[] {
                        token,
                        card});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void saveCardAsync(string token, string card) {
            this.saveCardAsync(token, card, null);
        }
        
        /// <remarks/>
        public void saveCardAsync(string token, string card, object userState) {
            if ((this.saveCardOperationCompleted == null)) {
                this.saveCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsaveCardOperationCompleted);
            }
            this.InvokeAsync("saveCard", new object[] {
                        token,
                        card}, this.saveCardOperationCompleted, userState);
        }
        
        private void OnsaveCardOperationCompleted(object arg) {
            if ((this.saveCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.saveCardCompleted(this, new saveCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#savePerson", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string savePerson(string token, string person) {
            object[] results = this.Invoke("savePerson", new object[] {
                        token,
                        person});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void savePersonAsync(string token, string person) {
            this.savePersonAsync(token, person, null);
        }
        
        /// <remarks/>
        public void savePersonAsync(string token, string person, object userState) {
            if ((this.savePersonOperationCompleted == null)) {
                this.savePersonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsavePersonOperationCompleted);
            }
            this.InvokeAsync("savePerson", new object[] {
                        token,
                        person}, this.savePersonOperationCompleted, userState);
        }
        
        private void OnsavePersonOperationCompleted(object arg) {
            if ((this.savePersonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.savePersonCompleted(this, new savePersonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#savePicture", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string savePicture(string token, string uniqueId, string picture) {
            object[] results = this.Invoke("savePicture", new object[] {
                        token,
                        uniqueId,
                        picture});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void savePictureAsync(string token, string uniqueId, string picture) {
            this.savePictureAsync(token, uniqueId, picture, null);
        }
        
        /// <remarks/>
        public void savePictureAsync(string token, string uniqueId, string picture, object userState) {
            if ((this.savePictureOperationCompleted == null)) {
                this.savePictureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsavePictureOperationCompleted);
            }
            this.InvokeAsync("savePicture", new object[] {
                        token,
                        uniqueId,
                        picture}, this.savePictureOperationCompleted, userState);
        }
        
        private void OnsavePictureOperationCompleted(object arg) {
            if ((this.savePictureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.savePictureCompleted(this, new savePictureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getPicture", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getPicture(string token, string uniqueId) {
            object[] results = this.Invoke("getPicture", new object[] {
                        token,
                        uniqueId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getPictureAsync(string token, string uniqueId) {
            this.getPictureAsync(token, uniqueId, null);
        }
        
        /// <remarks/>
        public void getPictureAsync(string token, string uniqueId, object userState) {
            if ((this.getPictureOperationCompleted == null)) {
                this.getPictureOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPictureOperationCompleted);
            }
            this.InvokeAsync("getPicture", new object[] {
                        token,
                        uniqueId}, this.getPictureOperationCompleted, userState);
        }
        
        private void OngetPictureOperationCompleted(object arg) {
            if ((this.getPictureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPictureCompleted(this, new getPictureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#lockCard", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string lockCard(string token, string uid, string uidType) {
            object[] results = this.Invoke("lockCard", new object[] {
                        token,
                        uid,
                        uidType});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void lockCardAsync(string token, string uid, string uidType) {
            this.lockCardAsync(token, uid, uidType, null);
        }
        
        /// <remarks/>
        public void lockCardAsync(string token, string uid, string uidType, object userState) {
            if ((this.lockCardOperationCompleted == null)) {
                this.lockCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlockCardOperationCompleted);
            }
            this.InvokeAsync("lockCard", new object[] {
                        token,
                        uid,
                        uidType}, this.lockCardOperationCompleted, userState);
        }
        
        private void OnlockCardOperationCompleted(object arg) {
            if ((this.lockCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.lockCardCompleted(this, new lockCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getItemCode", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getItemCode(string token, string uid, string uidType) {
            object[] results = this.Invoke("getItemCode", new object[] {
                        token,
                        uid,
                        uidType});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getItemCodeAsync(string token, string uid, string uidType) {
            this.getItemCodeAsync(token, uid, uidType, null);
        }
        
        /// <remarks/>
        public void getItemCodeAsync(string token, string uid, string uidType, object userState) {
            if ((this.getItemCodeOperationCompleted == null)) {
                this.getItemCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemCodeOperationCompleted);
            }
            this.InvokeAsync("getItemCode", new object[] {
                        token,
                        uid,
                        uidType}, this.getItemCodeOperationCompleted, userState);
        }
        
        private void OngetItemCodeOperationCompleted(object arg) {
            if ((this.getItemCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemCodeCompleted(this, new getItemCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#writeTransaction", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string writeTransaction(string token, string uid, string uidType, string amount, string type, string deviceId, string referenceId, string user) {
            object[] results = this.Invoke("writeTransaction", new object[] {
                        token,
                        uid,
                        uidType,
                        amount,
                        type,
                        deviceId,
                        referenceId,
                        user});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void writeTransactionAsync(string token, string uid, string uidType, string amount, string type, string deviceId, string referenceId, string user) {
            this.writeTransactionAsync(token, uid, uidType, amount, type, deviceId, referenceId, user, null);
        }
        
        /// <remarks/>
        public void writeTransactionAsync(string token, string uid, string uidType, string amount, string type, string deviceId, string referenceId, string user, object userState) {
            if ((this.writeTransactionOperationCompleted == null)) {
                this.writeTransactionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteTransactionOperationCompleted);
            }
            this.InvokeAsync("writeTransaction", new object[] {
                        token,
                        uid,
                        uidType,
                        amount,
                        type,
                        deviceId,
                        referenceId,
                        user}, this.writeTransactionOperationCompleted, userState);
        }
        
        private void OnwriteTransactionOperationCompleted(object arg) {
            if ((this.writeTransactionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeTransactionCompleted(this, new writeTransactionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getCardInfo", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getCardInfo(string token, string uid, string uidType) {
            object[] results = this.Invoke("getCardInfo", new object[] {
                        token,
                        uid,
                        uidType});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCardInfoAsync(string token, string uid, string uidType) {
            this.getCardInfoAsync(token, uid, uidType, null);
        }
        
        /// <remarks/>
        public void getCardInfoAsync(string token, string uid, string uidType, object userState) {
            if ((this.getCardInfoOperationCompleted == null)) {
                this.getCardInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCardInfoOperationCompleted);
            }
            this.InvokeAsync("getCardInfo", new object[] {
                        token,
                        uid,
                        uidType}, this.getCardInfoOperationCompleted, userState);
        }
        
        private void OngetCardInfoOperationCompleted(object arg) {
            if ((this.getCardInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCardInfoCompleted(this, new getCardInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx#getCardTransactions", RequestNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx", ResponseNamespace="http://cards.example/cards_dt/if/portal/cards/cards01ws.dtx")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string getCardTransactions(string token, string uid, string uidType, string quantity) {
            object[] results = this.Invoke("getCardTransactions", new object[] {
                        token,
                        uid,
                        uidType,
                        quantity});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCardTransactionsAsync(string token, string uid, string uidType, string quantity) {
            this.getCardTransactionsAsync(token, uid, uidType, quantity, null);
        }
        
        /// <remarks/>
        public void getCardTransactionsAsync(string token, string uid, string uidType, string quantity, object userState) {
            if ((this.getCardTransactionsOperationCompleted == null)) {
                this.getCardTransactionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCardTransactionsOperationCompleted);
            }
            this.InvokeAsync("getCardTransactions", new object[] {
                        token,
                        uid,
                        uidType,
                        quantity}, this.getCardTransactionsOperationCompleted, userState);
        }
        
        private void OngetCardTransactionsOperationCompleted(object arg) {
            if ((this.getCardTransactionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCardTransactionsCompleted(this, new getCardTransactionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
