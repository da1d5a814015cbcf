// Proxy code for the DbSvc validation service (BasicHttpBinding_IANDbServiceValidation) that WebServiceDbSvc
// calls; the first commit lacks it.
namespace VELSATO.WebService.WCM {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="BasicHttpBinding_IANDbServiceValidation", Namespace="http://tempuri.org/")]
    public partial class BasicHttpBinding_IANDbServiceValidation : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public BasicHttpBinding_IANDbServiceValidation() {
            this.Url = "http://localhost/BasicHttpBinding_IANDbServiceValidation";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IANDbServiceValidation/ValidateCard", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateCard(string cardId) {
            object[] results = this.Invoke("ValidateCard", new object[] {
                        cardId});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IANDbServiceValidation/ValidateCardHybrid", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateCardHybrid(string cardId, string fields) {
            object[] results = this.Invoke("ValidateCardHybrid", new object[] {
                        cardId,
                        fields});
            return ((string)(results[0]));
        }
    }
}
