// Proxy code for the QUATALIN card service (the part of the generated Reference.cs that
// Reference.cs beside it and WebServiceQUATALINWs call and the first commit lacks).
namespace VELSATO.Webservice.quatalin_ws {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="QUATALIN2VZDInterfaceBinding", Namespace="urn:quatalin.de:soap:chipkarte")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(quatalinCardApiResult))]
    public partial class QUATALIN2VZDInterfaceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public QUATALIN2VZDInterfaceService() {
            this.Url = "http://localhost/quatalin";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:quatalin.de:soap:chipkarte#GetValidationData", RequestNamespace="urn:quatalin.de:soap:chipkarte", ResponseNamespace="urn:quatalin.de:soap:chipkarte", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public getValidationDataResult GetValidationData(string ChipID) {
            object[] results = this.Invoke("GetValidationData", new object[] {
                        ChipID});
            return ((getValidationDataResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:quatalin.de:soap:chipkarte#GetPersonData", RequestNamespace="urn:quatalin.de:soap:chipkarte", ResponseNamespace="urn:quatalin.de:soap:chipkarte", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public getPersonDataResult GetPersonData(string SearchClause, quatalinCardType CardType, bool Active) {
            object[] results = this.Invoke("GetPersonData", new object[] {
                        SearchClause,
                        CardType,
                        Active});
            return ((getPersonDataResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:quatalin.de:soap:chipkarte#GetPersonPhoto", RequestNamespace="urn:quatalin.de:soap:chipkarte", ResponseNamespace="urn:quatalin.de:soap:chipkarte", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public getPersonPhotoResult GetPersonPhoto(string PersonID, quatalinCardType CardType, bool Active) {
            object[] results = this.Invoke("GetPersonPhoto", new object[] {
                        PersonID,
                        CardType,
                        Active});
            return ((getPersonPhotoResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:quatalin.de:soap:chipkarte#SetPersonPhoto", RequestNamespace="urn:quatalin.de:soap:chipkarte", ResponseNamespace="urn:quatalin.de:soap:chipkarte", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public setPersonPhotoResult SetPersonPhoto(string PersonID, quatalinCardType CardType, bool Active, string Picture) {
            object[] results = this.Invoke("SetPersonPhoto", new object[] {
                        PersonID,
                        CardType,
                        Active,
                        Picture});
            return ((setPersonPhotoResult)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:quatalin.de:soap:chipkarte#SetCardData", RequestNamespace="urn:quatalin.de:soap:chipkarte", ResponseNamespace="urn:quatalin.de:soap:chipkarte", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public setCardDataResult SetCardData(string PersonID, quatalinCardType CardType, bool Active, card Card) {
            object[] results = this.Invoke("SetCardData", new object[] {
                        PersonID,
                        CardType,
                        Active,
                        Card});
            return ((setCardDataResult)(results[0]));
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public enum quatalinCardType {
        StudentID,
        StaffID,
        AffiliationID,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(getValidationDataResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(getPersonDataResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(getPersonPhotoResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(setPersonPhotoResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(setCardDataResult))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class quatalinCardApiResult {
        /// <remarks/>
        public quatalinError Error { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class quatalinError {
        /// <remarks/>
        public string Message { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class getValidationDataResult : quatalinCardApiResult {
        /// <remarks/>
        public validationCard Card { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class validationCard {
        /// <remarks/>
        public string Gueltigkeit { get; set; }
        /// <remarks/>
        public string Design { get; set; }
        /// <remarks/>
        public string ExtendedCardData { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class Person {
        /// <remarks/>
        public System.DateTime Born { get; set; }
        /// <remarks/>
        public quatalinCardType CardType { get; set; }
        /// <remarks/>
        public string ID_No { get; set; }
        /// <remarks/>
        public string Identifier { get; set; }
        /// <remarks/>
        public string Name { get; set; }
        /// <remarks/>
        public string eduPersonPrincipalName { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class getPersonPhotoResult : quatalinCardApiResult {
        /// <remarks/>
        public string Picture { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class setPersonPhotoResult : quatalinCardApiResult {
        /// <remarks/>
        public bool Result { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:quatalin.de:soap:chipkarte")]
    public partial class card {
        /// <remarks/>
        public string bibliotheksID { get; set; }
        /// <remarks/>
        public string chipID { get; set; }
        /// <remarks/>
        public string studentenwerksID { get; set; }
    }
}
