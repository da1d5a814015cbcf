/*
 * Connects the application to a remote person and card service over SOAP, sending and receiving
 * JSON text in each call. Each public operation first calls Login to get a fresh session token
 * into _SessionToken. It then calls one remote method, deserializes the JSON reply into one of the
 * private data-contract classes and treats status 0 as success. Person searches and card validity
 * lookups are turned into Record objects in _QueryResults. Photo and card writes return true or
 * false and report failures through _ErrorCode and _ErrorMessage. ConfigureWebService must have
 * created the client before any of these calls, because they use _WebService without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using VELSATO.XML;

namespace VELSATO.WebService.Paycaso
{
    /// <summary>
    /// Overrides the BasicWebService operations for this one remote service. Every override first
    /// calls the base version and then replaces its result with one worked out from the remote
    /// reply.
    /// </summary>
    public class WebServicePaycasoSvc : BasicWebService
    {
        /// <summary>
        /// SOAP client, created once by ConfigureWebService and reused by every call after that; it
        /// stays null until that method has run.
        /// </summary>
        private CardsWebservicesService _WebService;
        /// <summary>
        /// Token returned by the last successful Login and passed as the first argument to every
        /// other remote method. It is set to an empty string whenever a login or a search fails.
        /// </summary>
        private string _SessionToken;

        /// <summary>
        /// InitializeData runs before the token is cleared, so the URL and credentials are whatever
        /// InitializeData and the base constructor leave behind.
        /// </summary>
        public WebServicePaycasoSvc()
            : base()
        {
            InitializeData();
            _SessionToken = "";
        }

        /// <summary>
        /// The three explicit values are assigned after InitializeData, so they win over anything
        /// InitializeData sets for the same fields.
        /// </summary>
        public WebServicePaycasoSvc(string Url, string User, string Password)
            : base()
        {
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
            _SessionToken = "";
        }

        #region WebServicePaycasoSvc

        /// <summary>
        /// The base configuration runs first. The client is then built only when _WebService is
        /// still null, so later calls keep the existing client and its URL.
        /// </summary>
        protected override void ConfigureWebService()
        {
            base.ConfigureWebService();

            if (_WebService == null)
            {
                // The URL is copied into the client only here, so a change to _WebUrl after the
                // first configuration does not reach an existing client.
                LogIt("Start WebService Paycaso!");
                _WebService = new CardsWebservicesService();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;
                // This is process-wide: POST bodies are sent at once instead of waiting for an
                // HTTP 100 Continue reply, and the change affects every request in the process.
                System.Net.ServicePointManager.Expect100Continue = false;
                // The flags are ORed, so Tls, Tls11 and Tls12 are all offered during the
                // handshake. The setting is process-wide on
                // ServicePointManager and affects every other HTTPS call in the application.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                    | System.Net.SecurityProtocolType.Tls11
                    | System.Net.SecurityProtocolType.Tls12;
                // The handler is added to the global ServicePointManager callback, so it is also
                // consulted for HTTPS connections made by other code in the process.
                System.Net.ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reported no name, chain or
        /// availability errors. Any SslPolicyErrors flag makes it return false, and the connection
        /// is then refused.
        /// </summary>
        private bool OnCheckSSLCert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return (sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// JSON reply of the remote login call. Status 0 means success, and token then holds the
        /// session token for later calls.
        /// </summary>
        [DataContract]
        private class LoginData
        {
            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string token { get; set; }

            [DataMember]
            public string message { get; set; }
        }

        /// <summary>
        /// Minimal reply shape used for logout, picture saves and card saves, where only the status
        /// and an error message are read. Properties carry DataMember without a Name, so a
        /// data-contract serializer uses each property name as the JSON key.
        /// </summary>
        [DataContract]
        private class BaseData
        {
            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string message { get; set; }
        }

        /// <summary>
        /// Reply of getPersons. Persons may be null when nothing matched, and GetPersonData handles
        /// that as a separate case.
        /// </summary>
        [DataContract]
        private class PersonsData
        {
            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string message { get; set; }

            [DataMember]
            public string transactionId { get; set; }

            [DataMember]
            public PersonData[] persons { get; set; }
        }

        /// <summary>
        /// One person in a getPersons reply. Every field becomes a "person." record item in
        /// GetPersonData, and the integer flags are turned into strings with ToString. Dates stay
        /// as strings and are never parsed here.
        /// </summary>
        [DataContract]
        private class PersonData
        {
            [DataMember]
            public int newPerson { get; set; }

            [DataMember]
            public int locked { get; set; }

            [DataMember]
            public int changed { get; set; }

            [DataMember]
            public string uniqueId { get; set; }

            [DataMember]
            public string dbId { get; set; }

            [DataMember]
            public string personnelNumber { get; set; }

            [DataMember]
            public string firstName { get; set; }

            [DataMember]
            public string lastName { get; set; }

            [DataMember]
            public string validFrom { get; set; }

            [DataMember]
            public string validTo { get; set; }

            [DataMember]
            public string costCentre { get; set; }

            [DataMember]
            public string department { get; set; }

            [DataMember]
            public string location { get; set; }

            [DataMember]
            public string phone { get; set; }

            [DataMember]
            public string email { get; set; }

            [DataMember]
            public string profile1 { get; set; }

            [DataMember]
            public string profile2 { get; set; }

            [DataMember]
            public string profile3 { get; set; }

            [DataMember]
            public string category { get; set; }

            [DataMember]
            public string additionalInfo1 { get; set; }

            [DataMember]
            public string additionalInfo2 { get; set; }

            [DataMember]
            public string additionalInfo3 { get; set; }

            [DataMember]
            public string additionalInfo4 { get; set; }

            [DataMember]
            public string additionalInfo5 { get; set; }

            [DataMember]
            public string additionalInfo6 { get; set; }

            [DataMember]
            public string additionalInfo7 { get; set; }

            [DataMember]
            public string additionalInfo8 { get; set; }

            [DataMember]
            public string additionalInfo9 { get; set; }

            [DataMember]
            public string additionalInfo10 { get; set; }

            [DataMember]
            public string birthDate { get; set; }

            /// <summary>
            /// Read as a count. GetPersonData decodes cards only when this is above zero, even if
            /// the cards array is present.
            /// </summary>
            [DataMember]
            public int cardsAssigned { get; set; }

            /// <summary>
            /// Free-form type/value pairs. Each one becomes a record item named from its type;
            /// GetValidDateString looks for the type PERSONALIDENTIFIER among them.
            /// </summary>
            [DataMember]
            public AdditionalDetailsData[] additionalDetails { get; set; }

            /// <summary>
            /// GetPersonData reads only the last element of this array.
            /// </summary>
            [DataMember]
            public CardData[] cards { get; set; }
        }

        /// <summary>
        /// A single type/value pair. The type is used both in a record item name and in a
        /// case-insensitive compare, so a null type throws when either place reads it.
        /// </summary>
        [DataContract]
        private class AdditionalDetailsData
        {
            [DataMember]
            public string type { get; set; }

            [DataMember]
            public string value { get; set; }
        }

        /// <summary>
        /// Reply of getCards. GetValidDateString reads only cards[0] and its personUniqueId, and
        /// does not check status.
        /// </summary>
        [DataContract]
        private class CardsData
        {
            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string transactionId { get; set; }

            [DataMember]
            public CardData[] cards { get; set; }

            [DataMember]
            public string message { get; set; }
        }

        /// <summary>
        /// Reply of getPicture. On success, picture holds the image as Base64 text.
        /// </summary>
        [DataContract]
        private class PictureData
        {
            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string message { get; set; }

            [DataMember]
            public string picture { get; set; }
        }

        /// <summary>
        /// One card in a reply. It carries the UID both as hex and as decimal text, plus
        /// personUniqueId, which links the card back to its owner.
        /// </summary>
        [DataContract]
        private class CardData
        {
            [DataMember]
            public int newCard { get; set; }

            [DataMember]
            public int locked { get; set; }

            [DataMember]
            public int changed { get; set; }

            [DataMember]
            public string dbId { get; set; }

            [DataMember]
            public string uidHex { get; set; }

            [DataMember]
            public string uidDec { get; set; }

            [DataMember]
            public string cardNumber { get; set; }

            [DataMember]
            public string additionalInfo1 { get; set; }

            [DataMember]
            public string additionalInfo2 { get; set; }

            [DataMember]
            public string additionalInfo3 { get; set; }

            [DataMember]
            public string additionalInfo4 { get; set; }

            [DataMember]
            public string additionalInfo5 { get; set; }

            [DataMember]
            public string additionalInfo6 { get; set; }

            [DataMember]
            public string additionalInfo7 { get; set; }

            [DataMember]
            public string additionalInfo8 { get; set; }

            [DataMember]
            public string additionalInfo9 { get; set; }

            [DataMember]
            public string additionalInfo10 { get; set; }

            [DataMember]
            public string validFrom { get; set; }

            [DataMember]
            public string validTo { get; set; }

            [DataMember]
            public string personUniqueId { get; set; }
        }

        /// <summary>
        /// Request body for saveCard, built by SetCardData from XML entries and serialized to JSON.
        /// Unlike CardData it has a single uid field whose format is given by uidType, plus
        /// lockedFrom.
        /// </summary>
        [DataContract]
        private class SaveCardData
        {
            [DataMember]
            public string additionalInfo1 { get; set; }

            [DataMember]
            public string additionalInfo2 { get; set; }

            [DataMember]
            public string additionalInfo3 { get; set; }

            [DataMember]
            public string additionalInfo4 { get; set; }

            [DataMember]
            public string additionalInfo5 { get; set; }

            [DataMember]
            public string additionalInfo6 { get; set; }

            [DataMember]
            public string additionalInfo7 { get; set; }

            [DataMember]
            public string additionalInfo8 { get; set; }

            [DataMember]
            public string additionalInfo9 { get; set; }

            [DataMember]
            public string additionalInfo10 { get; set; }

            [DataMember]
            public string validFrom { get; set; }

            [DataMember]
            public string validTo { get; set; }

            [DataMember]
            public string lockedFrom { get; set; }

            [DataMember]
            public string cardNumber { get; set; }

            /// <summary>
            /// Filled from the entry named card.uidHex, which is why uidType is always sent as HEX.
            /// </summary>
            [DataMember]
            public string uid { get; set; }

            [DataMember]
            public string uidType { get; set; }

            [DataMember]
            public string personUniqueId { get; set; }
        }

        /// <summary>
        /// Asks the server for a new session token with the stored credentials. Each public
        /// operation calls this once, so every operation gets its own session. Only status 0 counts
        /// as success; any other status clears the token and returns false.
        /// </summary>
        private bool Login()
        {
            bool retValue = false;

            string loginResult = _WebService.login(_WebUser, _WebPassword);

            LoginData retData = JSONConv.Deserialize<LoginData>(loginResult);

            if (retData.status == 0)
            {
                _SessionToken = retData.token;
                retValue = true;
            }
            else
            {
                _SessionToken = "";
            }

            return (retValue);
        }

        /// <summary>
        /// Ends the session held in _SessionToken. The token is cleared only when the server
        /// answers status 0; on any other status it is kept and false is returned.
        /// </summary>
        private bool Logout()
        {
            bool retValue = false;

            string loginResult = _WebService.logout(_SessionToken);
            BaseData retData = JSONConv.Deserialize<BaseData>(loginResult);

            if (retData.status == 0)
            {
                _SessionToken = "";
                retValue = true;
            }

            return (retValue);
        }

        #endregion WebServicePaycasoSvc

        #region BasicWebService

        #region BasicWebService.GetPersonData

        /// <summary>
        /// Searches persons and rebuilds _QueryResults with one Record per person, holding at most
        /// 500 records. Each Record gets flat items named "person.&lt;field&gt;",
        /// "person.additionalDetails.&lt;type&gt;" and, when cards exist, "card.&lt;field&gt;" from
        /// the person's last card. The base return value is replaced in every branch. Error codes:
        /// -2 login failed, -3 no persons array (still returns true), -4 null reply or nonzero
        /// status.
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            bool retValue = false;
            retValue = base.GetPersonData(SearchClause);

            LogItTime("=== START SEARCH GetPersonData() ===");

            if (Login())
            {
                LogItTime("SearchValues: " + SearchClause);
                LogItTime("SearchParams: " + CardType);

                LogItTime("_WebService.getPersons()");
                // The search text goes in the fourth argument and CardType in the fifth; the
                // second and third are sent empty.
                string getPersonResult = _WebService.getPersons(_SessionToken, "", "", SearchClause, CardType);

                LogItTime("_WebService.getPersons() DONE");

                PersonsData retData = JSONConv.Deserialize<PersonsData>(getPersonResult);

                if (retData != null && retData.status == 0) 
                {
                    // Old results are cleared only after a good reply. On a failed login or a bad
                    // reply the previous records stay in _QueryResults.
                    _QueryResults.DeleteRecords();

                    if (retData.persons != null)
                    {
                        LogItTime("START DECODE ARRAY");
                        foreach (var person in retData.persons)
                        {
                            LogItTime("START DECODE PERSON");

                            Record record = new Record();

                            // A null name or id is joined as empty text by string concatenation,
                            // so logging never throws here.
                            LogItTime("PERSON: " + person.lastName + " " + person.firstName + " : " + person.uniqueId);

                            #region person

                            record.AddRecordItem(new RecordItem("person.new", person.newPerson.ToString()));
                            record.AddRecordItem(new RecordItem("person.locked", person.locked.ToString()));
                            record.AddRecordItem(new RecordItem("person.changed", person.changed.ToString()));

                            record.AddRecordItem(new RecordItem("person.uniqueId", person.uniqueId));
                            record.AddRecordItem(new RecordItem("person.dbId", person.dbId));
                            record.AddRecordItem(new RecordItem("person.personnelNumber", person.personnelNumber));
                            record.AddRecordItem(new RecordItem("person.firstName", person.firstName));
                            record.AddRecordItem(new RecordItem("person.lastName", person.lastName));
                            record.AddRecordItem(new RecordItem("person.validFrom", person.validFrom));
                            record.AddRecordItem(new RecordItem("person.validTo", person.validTo));
                            record.AddRecordItem(new RecordItem("person.costCentre", person.costCentre));
                            record.AddRecordItem(new RecordItem("person.department", person.department));
                            record.AddRecordItem(new RecordItem("person.location", person.location));
                            record.AddRecordItem(new RecordItem("person.phone", person.phone));
                            record.AddRecordItem(new RecordItem("person.email", person.email));
                            record.AddRecordItem(new RecordItem("person.profile1", person.profile1));
                            record.AddRecordItem(new RecordItem("person.profile2", person.profile2));
                            record.AddRecordItem(new RecordItem("person.profile3", person.profile3));
                            record.AddRecordItem(new RecordItem("person.category", person.category));
                            record.AddRecordItem(new RecordItem("person.additionalInfo1", person.additionalInfo1));
                            record.AddRecordItem(new RecordItem("person.additionalInfo2", person.additionalInfo2));
                            record.AddRecordItem(new RecordItem("person.additionalInfo3", person.additionalInfo3));
                            record.AddRecordItem(new RecordItem("person.additionalInfo4", person.additionalInfo4));
                            record.AddRecordItem(new RecordItem("person.additionalInfo5", person.additionalInfo5));
                            record.AddRecordItem(new RecordItem("person.additionalInfo6", person.additionalInfo6));
                            record.AddRecordItem(new RecordItem("person.additionalInfo7", person.additionalInfo7));
                            record.AddRecordItem(new RecordItem("person.additionalInfo8", person.additionalInfo8));
                            record.AddRecordItem(new RecordItem("person.additionalInfo9", person.additionalInfo9));
                            record.AddRecordItem(new RecordItem("person.additionalInfo10", person.additionalInfo10));
                            record.AddRecordItem(new RecordItem("person.birthDate", person.birthDate));
                            record.AddRecordItem(new RecordItem("person.cardsAssigned", person.cardsAssigned.ToString()));

                            // AdditionalDetails
                            if (person.additionalDetails != null && person.additionalDetails.Length > 0)
                            {
                                foreach (AdditionalDetailsData details in person.additionalDetails)
                                {
                                    // The item name is built from the detail type. For example,
                                    // type PERSONALIDENTIFIER with value 123 gives
                                    // "person.additionalDetails.PERSONALIDENTIFIER" = "123". Two
                                    // details with the same type both get added under the same
                                    // name.
                                    record.AddRecordItem(new RecordItem("person.additionalDetails." + details.type.ToString(), details.value));
                                }
                            }

                            LogItTime("END DECODE PERSON");

                            #endregion person

                            #region card

                            // Cards are decoded only when cardsAssigned is positive and the array
                            // is non-empty. If the count is positive but the array is null or
                            // empty, only the log lines appear and no card items are added.
                            if (person.cardsAssigned > 0)
                            {
                                LogItTime("START DECODE CARD");

                                if (person.cards != null && person.cards.Length > 0)
                                {
                                    #region BugFix.P4785

                                    // The last card in the array is used. For example, with three
                                    // cards the index is 2, and cards[0] and cards[1] are ignored.
                                    int CardIndex = person.cards.Length - 1;
                                    LogItTime("CARD: " + person.cards[CardIndex].uidHex);

                                    #endregion BugFix.P4785

                                    record.AddRecordItem(new RecordItem("card.newCard", person.cards[CardIndex].newCard.ToString()));
                                    record.AddRecordItem(new RecordItem("card.locked", person.cards[CardIndex].locked.ToString()));
                                    record.AddRecordItem(new RecordItem("card.changed", person.cards[CardIndex].changed.ToString()));

                                    record.AddRecordItem(new RecordItem("card.dbId", person.cards[CardIndex].dbId));
                                    record.AddRecordItem(new RecordItem("card.uidHex", person.cards[CardIndex].uidHex));
                                    record.AddRecordItem(new RecordItem("card.uidDec", person.cards[CardIndex].uidDec));
                                    record.AddRecordItem(new RecordItem("card.cardNumber", person.cards[CardIndex].cardNumber));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo1", person.cards[CardIndex].additionalInfo1));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo2", person.cards[CardIndex].additionalInfo2));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo3", person.cards[CardIndex].additionalInfo3));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo4", person.cards[CardIndex].additionalInfo4));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo5", person.cards[CardIndex].additionalInfo5));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo6", person.cards[CardIndex].additionalInfo6));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo7", person.cards[CardIndex].additionalInfo7));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo8", person.cards[CardIndex].additionalInfo8));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo9", person.cards[CardIndex].additionalInfo9));
                                    record.AddRecordItem(new RecordItem("card.additionalInfo10", person.cards[CardIndex].additionalInfo10));
                                    record.AddRecordItem(new RecordItem("card.validFrom", person.cards[CardIndex].validFrom));
                                    record.AddRecordItem(new RecordItem("card.validTo", person.cards[CardIndex].validTo));
                                    record.AddRecordItem(new RecordItem("card.personUniqueId", person.cards[CardIndex].personUniqueId));
                                }

                                LogItTime("END DECODE CARD");
                            }

                            #endregion card

                            // The record is added before the size check, so the 500th person is
                            // still included before the loop stops.
                            _QueryResults.AddRecord(record);

                            #region Anzahl

                            // Because the results were cleared at the start, this counts only the
                            // records of this search. Persons after the 500th are dropped, and the
                            // method still returns true.
                            if (_QueryResults.Records.Count >= 500)
                            {
                                break;
                            }

                            #endregion Anzahl
                        }

                        // Fertig
                        LogItTime("END DECODE ARRAY");
                        // Success is reported even when the limit cut the list short, and
                        // _ErrorCode is not changed on this path.
                        retValue = true;
                    }
                    else
                    {
                        // An empty search is not treated as failure: the method returns true, but
                        // the error fields say that nothing was found, so callers must check both.
                        retValue = true;
                        _QueryResults.DeleteRecords();
                        _ErrorCode = -3;
                        _ErrorMessage = "No dataset found!";
                    }
                }
                else
                {
                    // A null reply or a nonzero status drops the token and returns false with code
                    // -4. _QueryResults keeps whatever it held before.
                    _SessionToken = "";
                    retValue = false;
                    _ErrorCode = -4;
                    _ErrorMessage = "No dataset found!";
                }
            }
            else
            {
                _SessionToken = "";
                _ErrorCode = -2;
                _ErrorMessage = "Login failed!";
                retValue = false;
            }

            LogItTime("=== END SEARCH GetPersonData() ===");
            return (retValue);
        }

        #endregion BasicWebService.GetPersonData

        #region BasicWebService.GetPhoto

        /// <summary>
        /// Fetches the stored picture of personID and returns its decoded bytes, or null on any
        /// failure with _ErrorCode set. Codes are -1 when the reply has no picture, -3 for a
        /// nonzero status and -2 for a failed login. The CardType argument is passed only to the
        /// base method.
        /// </summary>
        public override byte[] GetPhoto(string CardType, string personID)
        {
            byte[] retValue;

            retValue = base.GetPhoto(CardType, personID);

            if (Login())
            {
                string photoResult = _WebService.getPicture(_SessionToken, personID);
                PictureData retData = JSONConv.Deserialize<PictureData>(photoResult);

                if (retData.status == 0)
                {
                    if (retData.picture != null)
                    {
                        // Convert.FromBase64String throws FormatException for text that is not
                        // valid Base64, and that exception is not caught in this method.
                        retValue = Convert.FromBase64String(retData.picture);
                    }
                    else
                    {
                        _ErrorCode = -1;
                        _ErrorMessage = "Could not retrieve Photo (1)!";
                        retValue = null;
                    }
                }
                else
                {
                    _ErrorCode = -3;
                    _ErrorMessage = "Could not retrieve Photo (2)!";
                    retValue = null;
                }
            }
            else
            {
                _SessionToken = "";
                _ErrorCode = -2;
                _ErrorMessage = "Login failed!";
                retValue = null;
            }

            return (retValue);
        }

        #endregion BasicWebService.GetPhoto

        #region BasicWebService.SetPhoto

        /// <summary>
        /// Uploads Base64Image unchanged as the picture of personID. On success the error fields
        /// are reset to 0 and empty. On failure the server message is added after the text "Could
        /// not set Photo (3): ". The CardType argument is passed only to the base method.
        /// </summary>
        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            bool retValue;
            retValue = base.SetPhoto(CardType, personID, Base64Image);

            if (Login())
            {
                string photoResult = _WebService.savePicture(_SessionToken, personID, Base64Image);
                BaseData retData = JSONConv.Deserialize<BaseData>(photoResult);

                if (retData.status == 0)
                {
                    _ErrorCode = 0;
                    _ErrorMessage = "";
                    retValue = true;
                }
                else
                {
                    _ErrorCode = -3;
                    _ErrorMessage = "Could not set Photo (3): " + retData.message;
                    retValue = false;
                }
            }
            else
            {
                _SessionToken = "";
                _ErrorCode = -2;
                _ErrorMessage = "Login failed!";
                retValue = false;
            }

            return (retValue);
        }

        #endregion BasicWebService.SetPhoto

        #region BasicWebService.SetCardData

        /// <summary>
        /// Sends one card to saveCard. The fields come from the XML held in CardData.XmlData, which
        /// is decoded into name/value entries and copied into a SaveCardData request. The base
        /// result is overwritten with false at once, so only a status 0 reply from the server makes
        /// this return true. Error codes: -1 when the server rejects the card, -2 when login fails.
        /// </summary>
        public override bool SetCardData(BasicCardData CardData)
        {
            bool retValue;
            retValue = base.SetCardData(CardData);
            retValue = false;

            if (Login())
            {
                List<BasicTypeEntry> entryList = GetCardDataFromXML(CardData.XmlData);
                SaveCardData reqData = new SaveCardData();

                // Names are matched exactly and case-sensitively. Entries with any other name are
                // skipped, and if a name appears twice the later value wins. Fields with no
                // matching entry stay null in the request.
                foreach (BasicTypeEntry entry in entryList)
                {
                    if (entry.Name == "card.additionalInfo1")
                    {
                        reqData.additionalInfo1 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo2")
                    {
                        reqData.additionalInfo2 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo3")
                    {
                        reqData.additionalInfo3 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo4")
                    {
                        reqData.additionalInfo4 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo5")
                    {
                        reqData.additionalInfo5 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo6")
                    {
                        reqData.additionalInfo6 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo7")
                    {
                        reqData.additionalInfo7 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo8")
                    {
                        reqData.additionalInfo8 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo9")
                    {
                        reqData.additionalInfo9 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.additionalInfo10")
                    {
                        reqData.additionalInfo10 = entry.GetValueString();
                    }
                    else if (entry.Name == "card.validFrom")
                    {
                        reqData.validFrom = entry.GetValueString();
                    }
                    else if (entry.Name == "card.validTo")
                    {
                        reqData.validTo = entry.GetValueString();
                    }
                    else if (entry.Name == "card.lockedFrom")
                    {
                        reqData.lockedFrom = entry.GetValueString();
                    }
                    else if (entry.Name == "card.cardNumber")
                    {
                        reqData.cardNumber = entry.GetValueString();
                    }
                    else if (entry.Name == "card.uidHex")
                    {
                        reqData.uid = entry.GetValueString();
                    }
                    else if (entry.Name == "person.uniqueId")
                    {
                        reqData.personUniqueId = entry.GetValueString();
                    }
                }

                // Set after the loop, so the type is HEX whether or not a card.uidHex entry was
                // present.
                reqData.uidType = "HEX";

                // The request is sent as a JSON string inside the SOAP call, not as separate SOAP
                // parameters.
                string reqString = JSONConv.Serialize<SaveCardData>(reqData);
                string saveCardResult = _WebService.saveCard(_SessionToken, reqString);
                BaseData retData = JSONConv.Deserialize<BaseData>(saveCardResult);

                if (retData.status == 0)
                {
                    _ErrorCode = 0;
                    _ErrorMessage = "";
                    retValue = true;
                }
                else
                {
                    _ErrorCode = -1;
                    _ErrorMessage = "Could not set Photo (3): " + retData.message;
                    retValue = false;
                }
            }
            else
            {
                _SessionToken = "";
                _ErrorCode = -2;
                _ErrorMessage = "Login failed!";
                retValue = false;
            }

            return (retValue);
        }

        /// <summary>
        /// Turns the XML text into a list of named entries with a new XMLDecoder for each call.
        /// SetCardData reads each entry by its Name.
        /// </summary>
        private List<BasicTypeEntry> GetCardDataFromXML(string strData)
        {
            XMLDecoder xmlDecoder = new XMLDecoder();
            List<BasicTypeEntry> retList = xmlDecoder.XMLStringData2EntryList(strData);
            return (retList);
        }

        #endregion BasicWebService.SetCardData

        #region BasicWebService.GetValidDateString

        /// <summary>
        /// Looks up the card with the hex ID CardID and then its owner, and returns a validity
        /// string. It also leaves at most one Record in _QueryResults, with items Gueltigkeit,
        /// Zeile01, Zeile02, ErrorDesc and Mensa, for the caller to display. It returns "" when any
        /// lookup comes back empty, additionalInfo6 of the owner for student and teacher
        /// categories, and "CARDERROR" for employees, externals, a failed login or any exception.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            string retValue;

            retValue = base.GetValidDateString(CardID);

            // Results are cleared before any remote call, so every path that adds no record leaves
            // _QueryResults empty.
            _QueryResults.DeleteRecords();
            retValue = "";

            try
            {
                if (Login())
                {
                    // Kartendaten holen
                    string cardResult = _WebService.getCards(_SessionToken, CardID, "HEX", "", "", "");

                    // A null reply or a missing or empty cards array ends the method with "" and
                    // no record. Only the owner of the first card is looked up.
                    CardsData cData = JSONConv.Deserialize<CardsData>(cardResult);

                    if (cData != null)
                    {
                        if (cData.cards != null && cData.cards.Length > 0)
                        {
                            if (cData.cards[0].personUniqueId != null && cData.cards[0].personUniqueId != "")
                            {
                                // The card owner's unique id is sent as the second argument, while
                                // the search text of GetPersonData goes in the fourth, so this is
                                // a lookup by id.
                                string personResult = _WebService.getPersons(_SessionToken, cData.cards[0].personUniqueId, "", "", "");

                                PersonsData pData = JSONConv.Deserialize<PersonsData>(personResult);

                                if (pData != null && pData.status == 0 && pData.persons != null && pData.persons.Length > 0)
                                {
                                    // A person without validTo gets no record and "" is returned.
                                    // The value returned later is additionalInfo6, not validTo.
                                    if (pData.persons[0].validTo != null)
                                    {
                                        try
                                        {
                                            Record record = new Record();

                                            // With a null category an empty Record is still added
                                            // and "" is returned. A category outside the four
                                            // handled below gives a record holding only the Mensa
                                            // item.
                                            if (pData.persons[0].category != null)
                                            {
                                                // The compare is case-insensitive through ToUpper.
                                                // "StudentSupported" gives "True", and any other
                                                // category gives "False".
                                                record.AddRecordItem(new RecordItem("Mensa", (pData.persons[0].category.ToUpper() == "STUDENTSUPPORTED").ToString()));

                                                // Tested before the exact matches below, so any
                                                // category containing STUDENT, such as
                                                // STUDENTSUPPORTED, takes this branch.
                                                if (pData.persons[0].category.ToUpper().Contains("STUDENT"))
                                                {
                                                    retValue = pData.persons[0].additionalInfo6;
                                                    record.AddRecordItem(new RecordItem("Gueltigkeit", retValue));
                                                    string stdID = "";

                                                    if (pData.persons[0].additionalDetails != null && pData.persons[0].additionalDetails.Length > 0)
                                                    {
                                                        // The first detail whose type matches
                                                        // PERSONALIDENTIFIER, ignoring case, is used. If
                                                        // none matches, stdID stays "" and Zeile01 ends
                                                        // right after the label.
                                                        foreach (AdditionalDetailsData details in pData.persons[0].additionalDetails)
                                                        {
                                                            // A detail with a null type throws here; the inner
                                                            // catch then replaces the results with an error
                                                            // record.
                                                            if (details.type.ToUpper() == "PERSONALIDENTIFIER")
                                                            {
                                                                stdID = details.value;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    record.AddRecordItem(new RecordItem("Zeile01", "Personenkennzeichen: " + stdID));
                                                    record.AddRecordItem(new RecordItem("Zeile02", pData.persons[0].department));
                                                    record.AddRecordItem(new RecordItem("ErrorDesc", ""));
                                                }
                                                else if (pData.persons[0].category.ToUpper() == "TEACHER")
                                                {
                                                    // Teachers get the same validity value as students,
                                                    // but the department moves to the first line and the
                                                    // second line is blank.
                                                    retValue = pData.persons[0].additionalInfo6;
                                                    record.AddRecordItem(new RecordItem("Gueltigkeit", retValue));
                                                    record.AddRecordItem(new RecordItem("Zeile01", pData.persons[0].department));
                                                    record.AddRecordItem(new RecordItem("Zeile02", ""));
                                                    record.AddRecordItem(new RecordItem("ErrorDesc", ""));
                                                }
                                                else if (pData.persons[0].category.ToUpper() == "EMPLOYEE")
                                                {
                                                    // Employee and external categories are refused with
                                                    // CARDERROR in both the return value and
                                                    // Gueltigkeit, and ErrorDesc names the person type.
                                                    retValue = "CARDERROR";
                                                    record.AddRecordItem(new RecordItem("Gueltigkeit", "CARDERROR"));
                                                    record.AddRecordItem(new RecordItem("Zeile01", ""));
                                                    record.AddRecordItem(new RecordItem("Zeile02", ""));
                                                    record.AddRecordItem(new RecordItem("ErrorDesc", "PERSONTYPE: EMPLOYEE"));
                                                }
                                                else if (pData.persons[0].category.ToUpper() == "EXTERNAL")
                                                {
                                                    retValue = "CARDERROR";
                                                    record.AddRecordItem(new RecordItem("Gueltigkeit", "CARDERROR"));
                                                    record.AddRecordItem(new RecordItem("Zeile01", ""));
                                                    record.AddRecordItem(new RecordItem("Zeile02", ""));
                                                    record.AddRecordItem(new RecordItem("ErrorDesc", "PERSONTYPE: EXTERNAL"));
                                                }
                                            }

                                            // Record mit Gültigkeitsinformationen übergeben
                                            _QueryResults.AddRecord(record);
                                        }
                                        catch (Exception ex)
                                        {
                                            // Only failures while building the record land here.
                                            // The partial record is discarded and replaced by a
                                            // record holding just Gueltigkeit and ErrorDesc.
                                            // _ErrorCode is not set.
                                            LogIt("Exception (Inner) at WS-Paycaso: " + ex.Message);
                                            _QueryResults.DeleteRecords();
                                            Record errorRecord = new Record();
                                            errorRecord.AddRecordItem(new RecordItem("Gueltigkeit", "CARDERROR"));
                                            errorRecord.AddRecordItem(new RecordItem("ErrorDesc", "Exception (Inner) at WS-Paycaso: " + ex.Message));
                                            retValue = "CARDERROR";
                                            _QueryResults.AddRecord(errorRecord);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On a failed login no record is added; only the error fields and the
                    // CARDERROR return value report it.
                    _SessionToken = "";
                    _ErrorCode = -2;
                    _ErrorMessage = "Login failed!";
                    retValue = "CARDERROR";
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the remote calls and in deserialization. Like the inner
                // handler, it leaves a single error record and does not set _ErrorCode.
                LogIt("Exception (Outer) at WS-Paycaso: " + ex.Message);
                _QueryResults.DeleteRecords();
                Record errorRecord = new Record();
                errorRecord.AddRecordItem(new RecordItem("Gueltigkeit", "CARDERROR"));
                errorRecord.AddRecordItem(new RecordItem("ErrorDesc", "Exception (Outer) at WS-Paycaso: " + ex.Message));
                retValue = "CARDERROR";
                _QueryResults.AddRecord(errorRecord);
            }

            return (retValue);
        }

        #endregion BasicWebService.GetValidDateString

        #endregion BasicWebService
    }
}
