// Proxy code for the StudierendenAusweis service that WebServiceStudierendenAusweis calls; the first
// commit lacks it.
namespace VELSATO.WebService.HSObrimex {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="StudierendenAusweisServiceBinding", Namespace="http://obrimex.example/studierendenausweis")]
    public partial class StudierendenAusweisService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public StudierendenAusweisService() {
            this.Url = "http://localhost/StudierendenAusweisService";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrimex.example/studierendenausweis#requestValidation", RequestNamespace="http://obrimex.example/studierendenausweis", ResponseNamespace="http://obrimex.example/studierendenausweis", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string requestValidation(string cardID) {
            object[] results = this.Invoke("requestValidation", new object[] {
                        cardID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrimex.example/studierendenausweis#getPersonData", RequestNamespace="http://obrimex.example/studierendenausweis", ResponseNamespace="http://obrimex.example/studierendenausweis", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getPersonData(int matNr, bool active) {
            object[] results = this.Invoke("getPersonData", new object[] {
                        matNr,
                        active});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrimex.example/studierendenausweis#registerCardData", RequestNamespace="http://obrimex.example/studierendenausweis", ResponseNamespace="http://obrimex.example/studierendenausweis", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void registerCardData(int matNr, bool active, string cardID, string bibNr, out bool ok, out bool isResponsible) {
            object[] results = this.Invoke("registerCardData", new object[] {
                        matNr,
                        active,
                        cardID,
                        bibNr});
            ok = ((bool)(results[0]));
            isResponsible = ((bool)(results[1]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://obrimex.example/studierendenausweis#confirmValidation", RequestNamespace="http://obrimex.example/studierendenausweis", ResponseNamespace="http://obrimex.example/studierendenausweis", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void confirmValidation(string token, out bool ok, out bool released) {
            object[] results = this.Invoke("confirmValidation", new object[] {
                        token});
            ok = ((bool)(results[0]));
            released = ((bool)(results[1]));
        }
    }
}
