// Proxy code for the Velrenex campus-card service that WebServiceVelrenexCard calls; the first commit
// lacks it.
namespace VELSATO.WebService.RalredorVelrenexWS {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="CampusCardServiceBinding", Namespace="http://ralredor.example/velrenex")]
    public partial class CampusCardService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public CampusCardService() {
            this.Url = "http://localhost/CampusCardService";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ralredor.example/velrenex#getValidatorData", RequestNamespace="http://ralredor.example/velrenex", ResponseNamespace="http://ralredor.example/velrenex", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getValidatorData(string cardnumber) {
            object[] results = this.Invoke("getValidatorData", new object[] {
                        cardnumber});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ralredor.example/velrenex#getPerson", RequestNamespace="http://ralredor.example/velrenex", ResponseNamespace="http://ralredor.example/velrenex", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getPerson(int mtknr, bool mtknrSpecified) {
            object[] results = this.Invoke("getPerson", new object[] {
                        mtknr,
                        mtknrSpecified});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ralredor.example/velrenex#setCardnr", RequestNamespace="http://ralredor.example/velrenex", ResponseNamespace="http://ralredor.example/velrenex", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setCardnr(int mtknr, bool mtknrSpecified, string cardnr, out bool result, out bool resultSpecified) {
            object[] results = this.Invoke("setCardnr", new object[] {
                        mtknr,
                        mtknrSpecified,
                        cardnr});
            result = ((bool)(results[0]));
            resultSpecified = ((bool)(results[1]));
        }
    }
}
