// Proxy code for the VELSATO unicard database service that WebServiceVelsatoUnicardWs calls; the first
// commit lacks it.
namespace VELSATO_Webservice.velsato_ws {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="DatabaseServiceBinding", Namespace="http://velsato.example/velsato_ws")]
    public partial class DatabaseService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public DatabaseService() {
            this.Url = "http://localhost/DatabaseService";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://velsato.example/velsato_ws#GetValidationData", RequestNamespace="http://velsato.example/velsato_ws", ResponseNamespace="http://velsato.example/velsato_ws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetValidationData(string CardID) {
            object[] results = this.Invoke("GetValidationData", new object[] {
                        CardID});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://velsato.example/velsato_ws#GetPersonData", RequestNamespace="http://velsato.example/velsato_ws", ResponseNamespace="http://velsato.example/velsato_ws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPersonData(string SearchClause, string CardType) {
            object[] results = this.Invoke("GetPersonData", new object[] {
                        SearchClause,
                        CardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://velsato.example/velsato_ws#GetPersonPhoto", RequestNamespace="http://velsato.example/velsato_ws", ResponseNamespace="http://velsato.example/velsato_ws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPersonPhoto(string PersonID, string CardType) {
            object[] results = this.Invoke("GetPersonPhoto", new object[] {
                        PersonID,
                        CardType});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://velsato.example/velsato_ws#SetPersonPhoto", RequestNamespace="http://velsato.example/velsato_ws", ResponseNamespace="http://velsato.example/velsato_ws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetPersonPhoto(string PersonID, string CardType, string Photo) {
            object[] results = this.Invoke("SetPersonPhoto", new object[] {
                        PersonID,
                        CardType,
                        Photo});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://velsato.example/velsato_ws#SetCardData", RequestNamespace="http://velsato.example/velsato_ws", ResponseNamespace="http://velsato.example/velsato_ws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetCardData(string PersonID, string CardType, string CardData) {
            object[] results = this.Invoke("SetCardData", new object[] {
                        PersonID,
                        CardType,
                        CardData});
            return ((string)(results[0]));
        }
    }
}
