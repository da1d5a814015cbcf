// Proxy code for the Tallerio campus-card service that WebServiceTallerio calls; the first commit lacks it.
namespace VELSATO.WebService.WsTallerio {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CampusCardServiceBinding", Namespace="http://tallerio.example/campuscard")]
    public partial class CampusCardService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public CampusCardService() {
            this.Url = "http://localhost/CampusCardService";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#requestValidation", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string requestValidation(string cardID) {
            object[] results = this.Invoke("requestValidation", new object[] {
                        cardID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#getPersonData", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getPersonData(string searchClause, string cardType) {
            object[] results = this.Invoke("getPersonData", new object[] {
                        searchClause,
                        cardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#registerCardData", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public bool registerCardData(int hochschulCg, string walletNumber, string cardID, string lib, string chipType) {
            object[] results = this.Invoke("registerCardData", new object[] {
                        hochschulCg,
                        walletNumber,
                        cardID,
                        lib,
                        chipType});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#setPersonPhoto", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public bool setPersonPhoto(string personID, string cardType, string photo) {
            object[] results = this.Invoke("setPersonPhoto", new object[] {
                        personID,
                        cardType,
                        photo});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#getPersonPhoto", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getPersonPhoto(string personID, string cardType) {
            object[] results = this.Invoke("getPersonPhoto", new object[] {
                        personID,
                        cardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tallerio.example/campuscard#confirmValidation", RequestNamespace="http://tallerio.example/campuscard", ResponseNamespace="http://tallerio.example/campuscard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public bool confirmValidation(string token) {
            object[] results = this.Invoke("confirmValidation", new object[] {
                        token});
            return ((bool)(results[0]));
        }
    }
}
