// Proxy code for the AlroTia card service (CCWS2) that WebServiceAlroTia calls; the first commit lacks it.
namespace VELSATO.WebService.SvcAlroTia {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="CCWS2Binding", Namespace="http://alrotia.example/ccws2")]
    public partial class CCWS2 : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public CCWS2() {
            this.Url = "http://localhost/CCWS2";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#getValidatorData", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object getValidatorData(string cardnr) {
            object[] results = this.Invoke("getValidatorData", new object[] {
                        cardnr});
            return ((object)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#getPersonData", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getPersonData(string identifier, string cardtype) {
            object[] results = this.Invoke("getPersonData", new object[] {
                        identifier,
                        cardtype});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#setCardnr", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object setCardnr(string identifier, string cardnr, string cardtype) {
            object[] results = this.Invoke("setCardnr", new object[] {
                        identifier,
                        cardnr,
                        cardtype});
            return ((object)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#getPersonPhoto", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object getPersonPhoto(string identifier, string cardtype) {
            object[] results = this.Invoke("getPersonPhoto", new object[] {
                        identifier,
                        cardtype});
            return ((object)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#setPersonPhoto", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object setPersonPhoto(string identifier, string photo, string cardtype) {
            object[] results = this.Invoke("setPersonPhoto", new object[] {
                        identifier,
                        photo,
                        cardtype});
            return ((object)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alrotia.example/ccws2#setPersonData", RequestNamespace="http://alrotia.example/ccws2", ResponseNamespace="http://alrotia.example/ccws2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object setPersonData(string identifier, string firstname, string lastname, string additionalname, string gender, string cardtype) {
            object[] results = this.Invoke("setPersonData", new object[] {
                        identifier,
                        firstname,
                        lastname,
                        additionalname,
                        gender,
                        cardtype});
            return ((object)(results[0]));
        }
    }
}
