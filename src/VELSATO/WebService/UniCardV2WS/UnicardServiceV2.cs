// Proxy code for the UniCard V2 SOAP service (generated-proxy style): the service class and the
// request, response and card types that WebServiceUniCardV2 calls; the first commit lacks them.
namespace VELSATO.WebService.UniCardV2WS {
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
    [System.Web.Services.WebServiceBindingAttribute(Name="UnicardServiceV2SoapBinding", Namespace="http://unicard.velsato/v2")]
    public partial class UnicardServiceV2 : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public UnicardServiceV2() {
            this.Url = "http://localhost/UnicardServiceV2";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("getCardByIDResponse", Namespace="http://unicard.velsato/v2")]
        public getCardByIDResponse getCardByID([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] getCardByIDRequest getCardByIDRequest) {
            object[] results = this.Invoke("getCardByID", new object[] {
                        getCardByIDRequest});
            return ((getCardByIDResponse)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("doPersonQueryResponse", Namespace="http://unicard.velsato/v2")]
        public doPersonQueryResponse doPersonQuery([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] doPersonQueryRequest doPersonQueryRequest) {
            object[] results = this.Invoke("doPersonQuery", new object[] {
                        doPersonQueryRequest});
            return ((doPersonQueryResponse)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("extendValidityResponse", Namespace="http://unicard.velsato/v2")]
        public extendValidityResponse extendValidity([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] extendValidityRequest extendValidityRequest) {
            object[] results = this.Invoke("extendValidity", new object[] {
                        extendValidityRequest});
            return ((extendValidityResponse)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("getPersonPhotoResponse", Namespace="http://unicard.velsato/v2")]
        public getPersonPhotoResponse getPersonPhoto([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] getPersonPhotoRequest getPersonPhotoRequest) {
            object[] results = this.Invoke("getPersonPhoto", new object[] {
                        getPersonPhotoRequest});
            return ((getPersonPhotoResponse)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("setPersonPhotoResponse", Namespace="http://unicard.velsato/v2")]
        public setPersonPhotoResponse setPersonPhoto([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] setPersonPhotoRequest setPersonPhotoRequest) {
            object[] results = this.Invoke("setPersonPhoto", new object[] {
                        setPersonPhotoRequest});
            return ((setPersonPhotoResponse)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("setUnicardResponse", Namespace="http://unicard.velsato/v2")]
        public setUnicardResponse setUnicard([System.Xml.Serialization.XmlElementAttribute(Namespace="http://unicard.velsato/v2")] setUnicardRequest setUnicardRequest) {
            object[] results = this.Invoke("setUnicard", new object[] {
                        setUnicardRequest});
            return ((setUnicardResponse)(results[0]));
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class cardType {
        /// <remarks/>
        public string A11 { get; set; }
        /// <remarks/>
        public string A12 { get; set; }
        /// <remarks/>
        public string A13 { get; set; }
        /// <remarks/>
        public string A14 { get; set; }
        /// <remarks/>
        public string A15 { get; set; }
        /// <remarks/>
        public string A16 { get; set; }
        /// <remarks/>
        public string A17 { get; set; }
        /// <remarks/>
        public string A18 { get; set; }
        /// <remarks/>
        public string A19 { get; set; }
        /// <remarks/>
        public string A20 { get; set; }
        /// <remarks/>
        public int activeCardSequenceNumber { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool activeCardSequenceNumberSpecified { get; set; }
        /// <remarks/>
        public string cardIssuerCode { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cardType")]
        public string cardType1 { get; set; }
        /// <remarks/>
        public int cardVersionNumber { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cardVersionNumberSpecified { get; set; }
        /// <remarks/>
        public string chipID { get; set; }
        /// <remarks/>
        public System.DateTime dateOfBirth { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dateOfBirthSpecified { get; set; }
        /// <remarks/>
        public System.DateTime dateOfIssue { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dateOfIssueSpecified { get; set; }
        /// <remarks/>
        public string firstName { get; set; }
        /// <remarks/>
        public string labelText { get; set; }
        /// <remarks/>
        public string lastName { get; set; }
        /// <remarks/>
        public string matriculationNumber { get; set; }
        /// <remarks/>
        public int maxCardSequenceNumber { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxCardSequenceNumberSpecified { get; set; }
        /// <remarks/>
        public string personID { get; set; }
        /// <remarks/>
        public string personnelNumber { get; set; }
        /// <remarks/>
        public string postDegree { get; set; }
        /// <remarks/>
        public string preDegree { get; set; }
        /// <remarks/>
        public System.DateTime refectoryDate { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool refectoryDateSpecified { get; set; }
        /// <remarks/>
        public string refectoryIndication { get; set; }
        /// <remarks/>
        public string rfID { get; set; }
        /// <remarks/>
        public string status { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] thumbnail { get; set; }
        /// <remarks/>
        public System.DateTime validUntilDate { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool validUntilDateSpecified { get; set; }
        /// <remarks/>
        public string walletID { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class getCardByIDRequest {
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public string chipID { get; set; }
        /// <remarks/>
        public string rfID { get; set; }
        /// <remarks/>
        public string walletID { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class getCardByIDResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
        /// <remarks/>
        public cardType card { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class doPersonQueryRequest {
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public string orderBy { get; set; }
        /// <remarks/>
        public int rowFrom { get; set; }
        /// <remarks/>
        public int rowTo { get; set; }
        /// <remarks/>
        public string whereClause { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class doPersonQueryResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("card")]
        public cardType[] card { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class extendValidityRequest {
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public int cardVersionNumber { get; set; }
        /// <remarks/>
        public string chipID { get; set; }
        /// <remarks/>
        public string personID { get; set; }
        /// <remarks/>
        public string rfID { get; set; }
        /// <remarks/>
        public string walletID { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class extendValidityResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
        /// <remarks/>
        public cardType card { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class getPersonPhotoRequest {
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public string personID { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class getPersonPhotoResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] photo { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class setPersonPhotoRequest {
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public string personID { get; set; }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] photo { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class setPersonPhotoResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class setUnicardRequest {
        /// <remarks/>
        public System.DateTime cardCreationDate { get; set; }
        /// <remarks/>
        public int cardSequenceNumber { get; set; }
        /// <remarks/>
        public string cardType { get; set; }
        /// <remarks/>
        public int cardVersionNumber { get; set; }
        /// <remarks/>
        public string chipID { get; set; }
        /// <remarks/>
        public string personID { get; set; }
        /// <remarks/>
        public string rfID { get; set; }
        /// <remarks/>
        public string walletID { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://unicard.velsato/v2")]
    public partial class setUnicardResponse {
        /// <remarks/>
        public int errorCode { get; set; }
        /// <remarks/>
        public string errorMessage { get; set; }
    }
}
