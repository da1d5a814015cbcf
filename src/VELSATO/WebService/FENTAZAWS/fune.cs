// Proxy code for the FENTAZA card service (fune) and its result types that WebServiceFENTAZA calls; the
// first commit lacks them.
namespace VELSATO.WebService.FENTAZAWS {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="funeBinding", Namespace="http://fentaza.example/fune")]
    public partial class fune : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public fune() {
            this.Url = "http://localhost/fune";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fentaza.example/fune#GetValidationData", RequestNamespace="http://fentaza.example/fune", ResponseNamespace="http://fentaza.example/fune", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public GetValidationDataResult GetValidationData(string ChipID) {
            object[] results = this.Invoke("GetValidationData", new object[] {
                        ChipID});
            return ((GetValidationDataResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fentaza.example/fune#GetPersonData", RequestNamespace="http://fentaza.example/fune", ResponseNamespace="http://fentaza.example/fune", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public GetPersonDataResult GetPersonData(string SearchClause, string CardType) {
            object[] results = this.Invoke("GetPersonData", new object[] {
                        SearchClause,
                        CardType});
            return ((GetPersonDataResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fentaza.example/fune#GetPersonPhoto", RequestNamespace="http://fentaza.example/fune", ResponseNamespace="http://fentaza.example/fune", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public GetPersonPhotoResult GetPersonPhoto(string PersonID) {
            object[] results = this.Invoke("GetPersonPhoto", new object[] {
                        PersonID});
            return ((GetPersonPhotoResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://fentaza.example/fune#SetCardData", RequestNamespace="http://fentaza.example/fune", ResponseNamespace="http://fentaza.example/fune", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public SetCardDataResult SetCardData(string PersonID, string CardData) {
            object[] results = this.Invoke("SetCardData", new object[] {
                        PersonID,
                        CardData});
            return ((SetCardDataResult)(results[0]));
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class FunctionResult {
        /// <remarks/>
        public FunctionError Error { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class FunctionError {
        /// <remarks/>
        public string Number { get; set; }
        /// <remarks/>
        public string Message { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class GetValidationDataResult : FunctionResult {
        /// <remarks/>
        public ValidationCard Card { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class ValidationCard {
        /// <remarks/>
        public string Gueltigkeit { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class GetPersonDataResult : FunctionResult {
        /// <remarks/>
        public Person[] Record { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class Person {
        /// <remarks/>
        public string Familienname { get; set; }
        /// <remarks/>
        public string Name { get; set; }
        /// <remarks/>
        public string Titel { get; set; }
        /// <remarks/>
        public string Geburtsdatum { get; set; }
        /// <remarks/>
        public string CardType { get; set; }
        /// <remarks/>
        public string Aleph { get; set; }
        /// <remarks/>
        public string Matrikelnummer { get; set; }
        /// <remarks/>
        public string PersonIdentifier { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class GetPersonPhotoResult : FunctionResult {
        /// <remarks/>
        public string Picture { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fentaza.example/fune")]
    public partial class SetCardDataResult : FunctionResult {
        /// <remarks/>
        public string Result { get; set; }
    }
}
