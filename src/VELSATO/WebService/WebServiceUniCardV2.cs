/*
 * Wraps the UniCardV2WS client behind the BasicWebService contract with four jobs: looking up one
 * card and extending its validity, querying persons and their cards, downloading and uploading a
 * person's photo, and writing card data back. ConfigureWebService creates the client once from the
 * base URL and credential fields and also changes process-wide TLS and certificate settings. The
 * other methods call _WebService directly, so that method must have run first. The lookup and the
 * person query clear the shared _QueryResults and add Record objects to it, while GetPersonData
 * and the photo methods report through _ErrorCode and _ErrorMessage. Every backend date goes
 * through ConvertDateFromJavatoNet before it is stored as text.
 */
using System;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Diagnostics;
using System.Net.Security;
using System.Security;
using System.Configuration.Install;
using System.ComponentModel;
using System.Reflection;
namespace VELSATO.WebService
{
    /// <summary>
    /// Web Service Anbindung für das UniCard System Backend
    /// </summary>
    public class WebServiceUniCardV2 : BasicWebService
    {

        /// <summary>
        /// Webservice Objekt
        /// </summary>
        public UniCardV2WS.UnicardServiceV2 _WebService;
        #region Constructors

        /// <summary>
        /// Leaves every setting to InitializeData. ConfigureWebService copies _WebUrl, _WebUser and
        /// _WebPassword only when it first creates the client, so these fields must hold their
        /// final values before that happens.
        /// </summary>
        public WebServiceUniCardV2()
        {
            InitializeData();
        }

        /// <summary>
        /// InitializeData runs first, so the assignments after it override whatever defaults it
        /// sets for the same fields.
        /// </summary>
        public WebServiceUniCardV2(string Url, string User, string Password)
        {
            InitializeData();
            _WebUrl = Url;
            _WebUser = User;
            _WebPassword = Password;
            // None of the methods in this class read _CardID; the lookup takes its identifier as a
            // parameter instead.
            _CardID = "";
            // _CardType is sent as cardType on the lookup, on both person queries and on the
            // validity extension. GetPhoto, SetPhoto and SetCardData take the card type from their
            // arguments or card data instead.
            _CardType = "STA"; 
            _ErrorCode = 0;
            _ErrorMessage = "";
            // _MaxResultCount is read only by GetPersonData, as the last row number of its person
            // query.
            _MaxResultCount = 10;
        }

        #endregion //Constructors

        #region interface implementations

        /// <summary>
        /// Builds the client only while _WebService is null. Later calls change nothing, even if
        /// URL or credentials have been changed since.
        /// </summary>
        protected override void ConfigureWebService()
        {
            if (_WebService == null)
            {
                LogIt("Start WebService UniCardV2!");
                _WebService = new VELSATO.WebService.UniCardV2WS.UnicardServiceV2();
                _WebService.Url = _WebUrl;
                _WebService.Proxy = null;

                // The credential is attached to the client object, so it is sent with every call
                // made through _WebService, including the photo calls.
                System.Net.NetworkCredential netc = new System.Net.NetworkCredential(_WebUser, _WebPassword);
                _WebService.Credentials = netc;
                // SecurityProtocol is a static, process-wide setting. Assigning Tls12 replaces
                // whatever any other code in the process chose, and it also applies to that code's
                // later connections.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // The handler is added to a static event, so it is consulted for
                // ServicePointManager connections across the whole process. Each instance that
                // creates its client adds one more handler.
                System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(OnCheckSSLCert);

            }

        }

        /// <summary>
        /// Looks up one card, extends the validity of the person's first card and returns the new
        /// end date as a local short date string, optionally followed by the refectory indication.
        /// It returns "SYSTEMERROR" when getCardByID throws, "ANCARDUNKNOWN" when no card comes
        /// back, and an empty string for every other failure. Only on success does it leave a
        /// Record in _QueryResults.
        /// </summary>
        public override string GetValidDateString(string CardID)
        {
            
            bool Fehler = false;
            // The base result is only a starting value, and every path below overwrites retval
            // before the method returns.
            string retval = base.GetValidDateString(CardID);
            UniCardV2WS.cardType Cardtype = null;
            string Errmsg = string.Empty;
            
            UniCardV2WS.getCardByIDRequest cardbyiddata = new UniCardV2WS.getCardByIDRequest();
            cardbyiddata.cardType = _CardType;
            // _RequestType decides which identifier field carries CardID. ChipID and WalletID are
            // matched explicitly, and any other value falls through to rfID.
            if (_RequestType == CardByIDRequestType.ChipID)
            {
                cardbyiddata.chipID = CardID;
                LogIt("Search by chipID: " + CardID);
            }
            else if (_RequestType == CardByIDRequestType.WalletID)
            {
                cardbyiddata.walletID = CardID;
                LogIt("Search by walletID: " + CardID);
            }
            else
            {
                cardbyiddata.rfID = CardID;
                LogIt("Search by rfID: " + CardID);
            }
            UniCardV2WS.getCardByIDResponse cardbyidresponse = null;
            // Results are cleared before any backend call, so every failure path returns with
            // _QueryResults empty. Only full success adds the record built in NewRecord.
            _QueryResults.DeleteRecords();
            Record NewRecord = new Record();

            try
            {
                // An exception thrown here is the only case that yields "SYSTEMERROR", which lets
                // callers tell an unreachable service apart from a backend error or an unknown
                // card.
                cardbyidresponse = _WebService.getCardByID(cardbyiddata);
                LogIt("Webservice: getCardbyIDResponse erfolgreich.");
            }
            catch (Exception e)
            {
                LogIt("Webservice: getCardByIDResponse Exception " + e.Message);
                retval = "SYSTEMERROR";
                Fehler = true;
            }
            // Fehler is true at this point only after the exception above, which also set retval
            // to "SYSTEMERROR". In that case no response exists, and the branches below that read
            // cardbyidresponse are skipped.
            if (Fehler && retval == "SYSTEMERROR")
            {
                LogIt("Webservice: Not reachable!");
            }
            else
            {
                // A nonzero errorCode from getCardByID ends the lookup with an empty string. The
                // backend message is only logged and is not stored in _ErrorMessage.
                if ((cardbyidresponse.errorCode != 0) || Fehler)
                {
                    Errmsg = cardbyidresponse.errorMessage;
                    int Errorcode = cardbyidresponse.errorCode;
                    LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + Errmsg);
                    retval = string.Empty;
                }
                else
                {
                    Cardtype = cardbyidresponse.card;

                    // A call that succeeds but carries no card means the identifier is unknown to
                    // the backend. This is the only case that returns "ANCARDUNKNOWN".
                    if (Cardtype == null)
                    {
                        Errmsg = "Diese Karte gibt es in der Datenbank nicht!";
                        LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + Errmsg);
                        retval = "ANCARDUNKNOWN";
                        Fehler = true;
                    }
                    if (!Fehler)
                    {
                        // Only status "A" continues, and the comparison is case-sensitive. Any
                        // other status returns an empty string, and no validity is extended for
                        // that card.
                        if (!Cardtype.status.Equals("A"))
                        {
                            Errmsg = "Es wurde noch keine Karte ausgestellt!";
                            LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + Errmsg);
                            retval = string.Empty;
                            Fehler = true;
                        }
                        if (!Fehler)
                        {
                            // The second call fetches the person's cards again so the extension
                            // request can carry the full set of identifiers.
                            UniCardV2WS.doPersonQueryRequest persondata = new UniCardV2WS.doPersonQueryRequest();
                            persondata.cardType = _CardType;
                            persondata.rowFrom = 1;
                            // Rows 1 to 10 are requested, but only the first returned card is used
                            // below.
                            persondata.rowTo = 10;
                            persondata.orderBy = string.Empty;
                            // The personID goes inside single quotes with each embedded quote
                            // doubled, so ab'c becomes personID = 'ab''c'. A null personID becomes
                            // an empty quoted string.
                            persondata.whereClause = "personID = '" + (Cardtype.personID ?? string.Empty).Replace("'", "''") + "'";

                            LogIt("Webservice: doPersonQueryRequest gestartet.");
                            UniCardV2WS.doPersonQueryResponse personresponse = null;
                            try
                            {
                                personresponse = _WebService.doPersonQuery(persondata);
                                LogIt("Webservice: doPersonQueryResponse erfolgreich.");
                            }
                            catch (Exception e)
                            {
                                LogIt("Webservice: doPersonQueryResponse Exception " + e.Message);
                                retval = string.Empty;
                                Fehler = true;
                            }
                            // A failed query, a nonzero errorCode or a missing or empty card array
                            // all end here with an empty string, so extendValidity is never called
                            // without a card to take its identifiers from.
                            if ((personresponse == null) || (personresponse.errorCode != 0) || personresponse.card == null || personresponse.card.Length == 0 || Fehler)
                            {
                                Errmsg = "Fehler bei der Abfrage der Person";
                                LogIt("Webservice: doPersonQueryResponse " + Errmsg);
                                retval = string.Empty;
                                Fehler = true;
                            }
                            else
                            {
                                // The first card of the person query replaces the looked-up card.
                                // extendValidity therefore acts on that card's identifiers, which
                                // may differ from the CardID passed in when the person has several
                                // cards.
                                Cardtype = personresponse.card[0];

                                // The version number and all four identifiers come from that card;
                                // only cardType comes from _CardType.
                                UniCardV2WS.extendValidityRequest extenddata = new UniCardV2WS.extendValidityRequest();
                                extenddata.cardType = _CardType;
                                extenddata.cardVersionNumber = Cardtype.cardVersionNumber;
                                extenddata.rfID = Cardtype.rfID;
                                extenddata.chipID = Cardtype.chipID;
                                extenddata.walletID = Cardtype.walletID;
                                extenddata.personID = Cardtype.personID;

                                UniCardV2WS.extendValidityResponse extendresponse = null;
                                try
                                {
                                    extendresponse = _WebService.extendValidity(extenddata);
                                    // A nonzero errorCode on the extension returns an empty string
                                    // and adds no record.
                                    if (extendresponse.errorCode != 0)
                                    {
                                        retval = string.Empty;
                                    }
                                    else
                                    {
                                        // DateTime.ToLocalTime treats a Utc or Unspecified value
                                        // as UTC and leaves a Local one unchanged.
                                        // ToShortDateString then formats it in the current
                                        // culture.
                                        DateTime PutDate = extendresponse.card.validUntilDate.ToLocalTime();                                      
                                        string DateString = PutDate.ToShortDateString();
                                        // With _WebMensa set, the refectory indication is appended
                                        // after a space. When the indication is null, the
                                        // concatenation adds nothing, and the Trim below removes
                                        // the lone trailing space.
                                        if (_WebMensa)
                                        {
                                            DateString += " " + extendresponse.card.refectoryIndication;
                                        }
                                        // Both log lines are diagnostic only. The first prints the
                                        // value as received and the second prints it after
                                        // ToLocalTime; neither feeds the result.
                                        LogIt("Webservice: valitityResponse.card.validUntilDate (UTC): " + extendresponse.card.validUntilDate.ToShortDateString() + " " + extendresponse.card.validUntilDate.ToShortTimeString());
                                        LogIt("Auf Lokalzeit umgerechnetes Datum: " + extendresponse.card.validUntilDate.ToLocalTime().ToShortDateString() + " " + extendresponse.card.validUntilDate.ToLocalTime().ToShortTimeString());

                                        // retval is set before the record is built. If building
                                        // the record throws, the catch below resets retval to an
                                        // empty string.
                                        retval = DateString.Trim();
                                        // From here on, text fields are copied only when non-null,
                                        // so a missing value leaves its key out of the record.
                                        // GetPersonData instead stores an empty string for such a
                                        // field.
                                        if (extendresponse.card.A11 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A11", extendresponse.card.A11.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A12 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A12", extendresponse.card.A12.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A13 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A13", extendresponse.card.A13.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A14 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A14", extendresponse.card.A14.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A15 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A15", extendresponse.card.A15.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A16 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A16", extendresponse.card.A16.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A17 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A17", extendresponse.card.A17.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A18 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A18", extendresponse.card.A18.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A19 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A19", extendresponse.card.A19.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.A20 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("A20", extendresponse.card.A20.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        // Value-type fields, such as the sequence numbers and
                                        // their Specified flags, are always added as their
                                        // ToString text, so flags appear as True or False even
                                        // when the value itself was not sent.
                                        RecordItem recorditem3 = new RecordItem("activeCardSequenceNumber", extendresponse.card.activeCardSequenceNumber.ToString());
                                        NewRecord.AddRecordItem(recorditem3);
                                        RecordItem recorditem23 = new RecordItem("activeCardSequenceNumberSpecified", extendresponse.card.activeCardSequenceNumberSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem23);
                                        if (extendresponse.card.cardIssuerCode != null)
                                        {
                                            RecordItem recorditem = new RecordItem("cardIssuerCode", extendresponse.card.cardIssuerCode.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.cardType1 != null)
                                        {
                                            RecordItem recorditem = new RecordItem("cardType1", extendresponse.card.cardType1.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        RecordItem recorditem2 = new RecordItem("cardVersionNumber", extendresponse.card.cardVersionNumber.ToString());
                                        NewRecord.AddRecordItem(recorditem2);
                                        RecordItem recorditem11 = new RecordItem("cardVersionNumberSpecified", extendresponse.card.cardVersionNumberSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem11);
                                        if (extendresponse.card.chipID != null)
                                        {
                                            RecordItem recorditem = new RecordItem("chipID", extendresponse.card.chipID.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }

                                        DateTime DecDateOfBirth = extendresponse.card.dateOfBirth;

                                        // Each date passes through ConvertDateFromJavatoNet and
                                        // then ToLocalTime, and its default ToString text in the
                                        // current culture is stored. Its Specified flag is stored
                                        // as a separate item beside it.
                                        DateTime TheDate = ConvertDateFromJavatoNet(extendresponse.card.dateOfBirth);
                                        RecordItem recorditem4 = new RecordItem("dateOfBirth", TheDate.ToLocalTime().ToString());
                                        NewRecord.AddRecordItem(recorditem4);
                                        RecordItem recorditem33 = new RecordItem("dateOfBirthSpecified", extendresponse.card.dateOfBirthSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem33);
                                        DateTime DecDateOfIssue = extendresponse.card.dateOfIssue;
                                        DateTime TheDateOfIssue = ConvertDateFromJavatoNet(extendresponse.card.dateOfIssue);
                                        RecordItem recorditem5 = new RecordItem("dateOfIssue", TheDateOfIssue.ToLocalTime().ToString());
                                        NewRecord.AddRecordItem(recorditem5);
                                        RecordItem recorditem34 = new RecordItem("dateOfIssueSpecified", extendresponse.card.dateOfIssueSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem34);
                                        if (extendresponse.card.firstName != null)
                                        {
                                            RecordItem recorditem = new RecordItem("firstName", extendresponse.card.firstName.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.labelText != null)
                                        {
                                            RecordItem recorditem = new RecordItem("labelText", extendresponse.card.labelText.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.lastName != null)
                                        {
                                            RecordItem recorditem = new RecordItem("lastName", extendresponse.card.lastName.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.matriculationNumber != null)
                                        {
                                            RecordItem recorditem = new RecordItem("matriculationNumber", extendresponse.card.matriculationNumber.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        RecordItem recorditem6 = new RecordItem("maxCardSequenceNumber", extendresponse.card.maxCardSequenceNumber.ToString());
                                        NewRecord.AddRecordItem(recorditem6);
                                        RecordItem recorditem22 = new RecordItem("maxCardSequenceNumberSpecified", extendresponse.card.maxCardSequenceNumberSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem22);
                                        if (extendresponse.card.personID != null)
                                        {
                                            RecordItem recorditem = new RecordItem("personID", extendresponse.card.personID.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.personnelNumber != null)
                                        {
                                            RecordItem recorditem = new RecordItem("personnelNumber", extendresponse.card.personnelNumber.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.postDegree != null)
                                        {
                                            RecordItem recorditem = new RecordItem("postDegree", extendresponse.card.postDegree.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.preDegree != null)
                                        {
                                            RecordItem recorditem = new RecordItem("preDegree", extendresponse.card.preDegree.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        DateTime DecRefectoryDate = extendresponse.card.refectoryDate;
                                        // The refectory date follows the same two-step conversion
                                        // as the other dates. It is unrelated to the
                                        // refectoryIndication text that the returned string may
                                        // carry.
                                        DateTime TheRefectoryDate = ConvertDateFromJavatoNet(extendresponse.card.refectoryDate);
                                        RecordItem recorditem7 = new RecordItem("refectoryDate", TheRefectoryDate.ToLocalTime().ToString());
                                        NewRecord.AddRecordItem(recorditem7);
                                        RecordItem recorditem35 = new RecordItem("refectoryDateSpecified", extendresponse.card.refectoryDateSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem35);
                                        if (extendresponse.card.refectoryIndication != null)
                                        {
                                            RecordItem recorditem = new RecordItem("refectoryIndication", extendresponse.card.refectoryIndication.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.rfID != null)
                                        {
                                            RecordItem recorditem = new RecordItem("rfID", extendresponse.card.rfID.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.status != null)
                                        {
                                            RecordItem recorditem = new RecordItem("status", extendresponse.card.status.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        if (extendresponse.card.thumbnail != null)
                                        {
                                            RecordItem recorditem = new RecordItem("thumbnail", extendresponse.card.thumbnail.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        DateTime DecValidUntilDate = extendresponse.card.validUntilDate;
                                        // The validUntilDate stored in the record goes through
                                        // ConvertDateFromJavatoNet. The returned string above used
                                        // only ToLocalTime on the raw value, so the two can show
                                        // different local times for the same instant.
                                        DateTime TheValidUntilDate = ConvertDateFromJavatoNet(extendresponse.card.validUntilDate);
                                        RecordItem recorditem8 = new RecordItem("validUntilDate", TheValidUntilDate.ToLocalTime().ToString());
                                        NewRecord.AddRecordItem(recorditem8);
                                        RecordItem recorditem36 = new RecordItem("validUntilDateSpecified", extendresponse.card.validUntilDateSpecified.ToString());
                                        NewRecord.AddRecordItem(recorditem36);
                                        if (extendresponse.card.walletID != null)
                                        {
                                            RecordItem recorditem = new RecordItem("walletID", extendresponse.card.walletID.ToString());
                                            NewRecord.AddRecordItem(recorditem);
                                        }
                                        // The record enters _QueryResults only after every field
                                        // has been added, so a partly built record is never
                                        // stored.
                                        _QueryResults.AddRecord(NewRecord);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception from extendValidity or from building the
                                    // record lands here. retval becomes empty and no record is
                                    // stored.
                                    LogIt("Webservice: doPersonQueryResponse Exception " + e.Message);
                                    retval = string.Empty;
                                }
                            }
                        }
                    }
                }
            }
            return retval;
         
        }

        /// <summary>
        /// Runs a person query with the caller's where clause and turns each returned card into one
        /// Record with a fixed set of keys. It returns false when the call throws or the response
        /// has no card array. Otherwise it keeps the base result, even when errorCode is nonzero,
        /// which the caller can read from _ErrorCode.
        /// </summary>
        public override bool GetPersonData(string SearchClause)
        {
            bool retval = base.GetPersonData(SearchClause);
            // Earlier results are cleared first, so after a failure _QueryResults is left empty.
            _QueryResults.DeleteRecords();
            UniCardV2WS.cardType[] Cardtype = null;
            UniCardV2WS.doPersonQueryRequest persondata = new UniCardV2WS.doPersonQueryRequest();
            persondata.cardType = _CardType;
            persondata.rowFrom = 1;
            try
            {
                // rowTo takes its limit from _MaxResultCount, which is 10 after the three-argument
                // constructor. If reading it throws, 10 is used instead.
                persondata.rowTo = _MaxResultCount;
            }
            catch
            {
                persondata.rowTo = 10;
            }
            persondata.orderBy = string.Empty;
            // SearchClause is sent as the whereClause unchanged, with no quoting or escaping here,
            // so it must already be in the backend's query syntax. GetValidDateString builds one
            // of the form personID = 'value' with doubled quotes.
            persondata.whereClause = SearchClause;

            LogIt("Webservice: doPersonQueryRequest gestartet.");
            UniCardV2WS.doPersonQueryResponse personresponse = null;
            try
            {
                // If the response is null, reading personresponse.card throws, and the catch below
                // handles it like a failed call.
                personresponse = _WebService.doPersonQuery(persondata);
                LogIt("Webservice: doPersonQueryResponse erfolgreich.");
                Cardtype = personresponse.card;
                // _ErrorCode and _ErrorMessage are updated only when a response arrives. A null
                // errorMessage is stored as an empty string, so callers never see null there after
                // a response.
                _ErrorCode = personresponse.errorCode;
                if (personresponse.errorMessage != null)
                {
                    _ErrorMessage = personresponse.errorMessage;
                }
                else
                {
                    _ErrorMessage = "";
                }
            }
            catch (Exception e)
            {
                LogIt("Exception at doPersonQuery: " + e.Message);
                // On an exception, _ErrorMessage takes the exception text while _ErrorCode keeps
                // whatever value it had before.
                _ErrorMessage = e.Message;
                retval = false;
            }

            // An empty card array passes this check, adds no records and keeps the base result.
            // Only a null array, which includes every exception case, returns false.
            if (Cardtype != null)
            {
                foreach (UniCardV2WS.cardType c in Cardtype)
                {
                    // Every text field is written, with an empty string when null, so all records
                    // from this method share the same keys in the same order.
                    Record NewRecord = new Record();
                    if (c.A11 != null)
                    {
                        RecordItem recorditem = new RecordItem("A11", c.A11.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A11", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A12 != null)
                    {
                        RecordItem recorditem = new RecordItem("A12", c.A12.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A12", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A13 != null)
                    {
                        RecordItem recorditem = new RecordItem("A13", c.A13.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A13", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A14 != null)
                    {
                        RecordItem recorditem = new RecordItem("A14", c.A14.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A14", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A15 != null)
                    {
                        RecordItem recorditem = new RecordItem("A15", c.A15.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A15", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A16 != null)
                    {
                        RecordItem recorditem = new RecordItem("A16", c.A16.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A16", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A17 != null)
                    {
                        RecordItem recorditem = new RecordItem("A17", c.A17.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A17", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A18 != null)
                    {
                        RecordItem recorditem = new RecordItem("A18", c.A18.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A18", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A19 != null)
                    {
                        RecordItem recorditem = new RecordItem("A19", c.A19.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A19", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.A20 != null)
                    {
                        RecordItem recorditem = new RecordItem("A20", c.A20.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("A20", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    // Value-type fields and their Specified flags are always written from the card
                    // as they stand, like in GetValidDateString.
                    RecordItem recorditem3 = new RecordItem("activeCardSequenceNumber", c.activeCardSequenceNumber.ToString());
                    NewRecord.AddRecordItem(recorditem3);
                    RecordItem recorditem23 = new RecordItem("activeCardSequenceNumberSpecified", c.activeCardSequenceNumberSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem23);
                    if (c.cardIssuerCode != null)
                    {
                        RecordItem recorditem = new RecordItem("cardIssuerCode", c.cardIssuerCode.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("cardIssuerCode", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.cardType1 != null)
                    {
                        RecordItem recorditem = new RecordItem("cardType1", c.cardType1.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("cardType1", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    RecordItem recorditem2 = new RecordItem("cardVersionNumber", c.cardVersionNumber.ToString());
                    NewRecord.AddRecordItem(recorditem2);
                    RecordItem recorditem11 = new RecordItem("cardVersionNumberSpecified", c.cardVersionNumberSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem11);
                    if (c.chipID != null)
                    {
                        RecordItem recorditem = new RecordItem("chipID", c.chipID.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("chipID", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }

                    DateTime DecDateOfBirth = c.dateOfBirth;

                    // The date conversions here are not inside any try block. An exception from
                    // ConvertDateFromJavatoNet therefore leaves this method and reaches the
                    // caller, with the records added so far already in _QueryResults.
                    DateTime TheDate = ConvertDateFromJavatoNet(c.dateOfBirth);
                    RecordItem recorditem4 = new RecordItem("dateOfBirth", TheDate.ToLocalTime().ToString());
                    NewRecord.AddRecordItem(recorditem4);
                    RecordItem recorditem33 = new RecordItem("dateOfBirthSpecified", c.dateOfBirthSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem33);
                    DateTime DecDateOfIssue = c.dateOfIssue;
                    DateTime TheDateOfIssue = ConvertDateFromJavatoNet(c.dateOfIssue);
                    RecordItem recorditem5 = new RecordItem("dateOfIssue", TheDateOfIssue.ToLocalTime().ToString());
                    NewRecord.AddRecordItem(recorditem5);
                    RecordItem recorditem34 = new RecordItem("dateOfIssueSpecified", c.dateOfIssueSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem34);
                    if (c.firstName != null)
                    {
                        RecordItem recorditem = new RecordItem("firstName", c.firstName.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("firstName", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.labelText != null)
                    {
                        RecordItem recorditem = new RecordItem("labelText", c.labelText.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("labelText", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.lastName != null)
                    {
                        RecordItem recorditem = new RecordItem("lastName", c.lastName.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("lastName", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.matriculationNumber != null)
                    {
                        RecordItem recorditem = new RecordItem("matriculationNumber", c.matriculationNumber.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("matriculationNumber", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    RecordItem recorditem6 = new RecordItem("maxCardSequenceNumber", c.maxCardSequenceNumber.ToString());
                    NewRecord.AddRecordItem(recorditem6);
                    RecordItem recorditem22 = new RecordItem("maxCardSequenceNumberSpecified", c.maxCardSequenceNumberSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem22);
                    if (c.personID != null)
                    {
                        RecordItem recorditem = new RecordItem("personID", c.personID.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("personID", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.personnelNumber != null)
                    {
                        RecordItem recorditem = new RecordItem("personnelNumber", c.personnelNumber.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("personnelNumber", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.postDegree != null)
                    {
                        RecordItem recorditem = new RecordItem("postDegree", c.postDegree.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("postDegree", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.preDegree != null)
                    {
                        RecordItem recorditem = new RecordItem("preDegree", c.preDegree.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("preDegree", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    DateTime DecRefectoryDate = c.refectoryDate;
                    DateTime TheRefectoryDate = ConvertDateFromJavatoNet(c.refectoryDate);
                    RecordItem recorditem7 = new RecordItem("refectoryDate", TheRefectoryDate.ToLocalTime().ToString());
                    NewRecord.AddRecordItem(recorditem7);
                    RecordItem recorditem35 = new RecordItem("refectoryDateSpecified", c.refectoryDateSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem35);
                    if (c.refectoryIndication != null)
                    {
                        RecordItem recorditem = new RecordItem("refectoryIndication", c.refectoryIndication.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("refectoryIndication", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.rfID != null)
                    {
                        RecordItem recorditem = new RecordItem("rfID", c.rfID.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("rfID", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.status != null)
                    {
                        RecordItem recorditem = new RecordItem("status", c.status.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("status", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    if (c.thumbnail != null)
                    {
                        RecordItem recorditem = new RecordItem("thumbnail", c.thumbnail.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("thumbnail", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    DateTime DecValidUntilDate = c.validUntilDate;
                    DateTime TheValidUntilDate = ConvertDateFromJavatoNet(c.validUntilDate);
                    RecordItem recorditem8 = new RecordItem("validUntilDate", TheValidUntilDate.ToLocalTime().ToString());
                    NewRecord.AddRecordItem(recorditem8);
                    RecordItem recorditem36 = new RecordItem("validUntilDateSpecified", c.validUntilDateSpecified.ToString());
                    NewRecord.AddRecordItem(recorditem36);
                    if (c.walletID != null)
                    {
                        RecordItem recorditem = new RecordItem("walletID", c.walletID.ToString());
                        NewRecord.AddRecordItem(recorditem);
                    }
                    else
                    {
                        RecordItem recorditem = new RecordItem("walletID", string.Empty);
                        NewRecord.AddRecordItem(recorditem);
                    }
                    // Each record is added once it is complete, in the order of the card array, so
                    // record positions match the backend's row order.
                    _QueryResults.AddRecord(NewRecord);
                }
            }
            else
            {
                retval = false;
            }
            return retval;
        }
        #endregion //interface implementations

        /// <summary>
        /// Takes the date and time parts of the given value as they stand, reads them as UTC, and
        /// returns that instant in the first-found system time zone whose display name or id contains
        /// "Berlin"; if several match, the last one wins. Example: parts 12:00:00.000 become
        /// "...T12:00:00.000Z", 12:00 UTC, which is 13:00 in that zone in winter and 14:00 in
        /// summer.
        /// </summary>
        private static DateTime ConvertDateFromJavatoNet(DateTime olddate)
        {
            // The date and time parts are copied as they stand, whatever the Kind of olddate, and
            // the trailing Z marks them as UTC. For example, parts 23:30:00.000 become
            // "...T23:30:00.000Z".
            string NewDateString = olddate.Year.ToString("D4") + "-" + olddate.Month.ToString("D2") + "-" + olddate.Day.ToString("D2") + "T" + olddate.Hour.ToString("D2") + ":" + olddate.Minute.ToString("D2") + ":" + olddate.Second.ToString("D2") + "." + olddate.Millisecond.ToString("D3") + "Z";
            // DateTime.Parse turns a Z-suffixed string into local time with Kind Local.
            // ToUniversalTime below returns it to the UTC instant that was written.
            DateTime newdate = DateTime.Parse(NewDateString);
            TimeZoneInfo tzi = null;
            TimeZoneInfo[] tziarray = TimeZoneInfo.GetSystemTimeZones().ToArray();

            for (int i = 0; i < tziarray.Length; i++)
            {
                // The match is a case-sensitive substring test on both DisplayName and Id, so
                // which zone is found depends on how the host system names its zones.
                if (tziarray.ElementAt(i).DisplayName.Contains("Berlin") || tziarray.ElementAt(i).Id.Contains("Berlin"))
                {
                    tzi = tziarray.ElementAt(i);
                }
            }

            // If no zone matched, tzi is still null and ConvertTimeFromUtc throws
            // ArgumentNullException. With a match, 23:30 UTC becomes 00:30 of the next day in
            // winter and 01:30 in summer, so a late time can move the date forward by one day.
            DateTime returndate = TimeZoneInfo.ConvertTimeFromUtc(newdate.ToUniversalTime(), tzi);

            return returndate;
        }

        /// <summary>
        /// Liefert das Photo zu einer Person aus dec Kartensystem zurück
        /// </summary>
        /// <param name="CardType">Kartentyp (StA, BxA, etc.)</param>
        /// <param name="personID">personID In Card Backend</param>
        public override byte[] GetPhoto(string CardType, string personID)
        {

            // The base result is discarded. The photo is requested with the CardType argument, not
            // with _CardType.
            base.GetPhoto(CardType, personID);
            UniCardV2WS.getPersonPhotoRequest PhotoRequest = new UniCardV2WS.getPersonPhotoRequest();
            PhotoRequest.cardType = CardType;
            PhotoRequest.personID = personID;
            UniCardV2WS.getPersonPhotoResponse PhotoResponse = null;
            try
            {
                PhotoResponse = _WebService.getPersonPhoto(PhotoRequest);
                // A backend error sets _ErrorCode to -1 and returns null. A thrown exception also
                // returns null but leaves the error fields unchanged, so only those fields tell
                // the two cases apart.
                if (PhotoResponse.errorCode != 0)
                {
                    _ErrorCode = -1;
                    _ErrorMessage = "Could not retrieve Photo!";
                    return null;
                }
                else
                {
                    // Success returns the backend's photo bytes as they are and leaves _ErrorCode
                    // and _ErrorMessage unchanged from earlier calls.
                    return PhotoResponse.photo;
                }

            }
            catch (Exception)
            {
                // Any exception, including one caused by a null _WebService or a null response,
                // returns null without touching the error fields.
                return null;

            }



        }

        /// <summary>
        /// Lädt das Photo einer Person ins Kartensystem hoch
        /// </summary>
        public override bool SetPhoto(string CardType, string personID, string Base64Image)
        {
            bool retVal = false;

            try
            {

                LogIt("CardType: " + CardType);
                LogIt("personID: " + personID);
                // The whole Base64 image is written to the log, so each entry grows with the size
                // of the photo.
                LogIt("Base64Image: " + Base64Image);

                // The base result is overwritten on every path below: true only when errorCode is
                // 0, false otherwise.
                retVal = base.SetPhoto(CardType, personID, Base64Image);

                UniCardV2WS.setPersonPhotoRequest PhotoRequest = new UniCardV2WS.setPersonPhotoRequest();

                PhotoRequest.cardType = CardType;
                PhotoRequest.personID = personID;
                // Convert.FromBase64String throws FormatException on text that is not valid
                // Base64. The catch then reports error code -2, and no request is sent.
                PhotoRequest.photo = Convert.FromBase64String(Base64Image);

                UniCardV2WS.setPersonPhotoResponse PhotoResponse = _WebService.setPersonPhoto(PhotoRequest);

                if (PhotoResponse.errorCode == 0)
                {
                    _ErrorCode = 0;
                    _ErrorMessage = "";
                    retVal = true;
                }
                else
                {
                    // -1 marks an error code returned by the backend, while -2 below marks an
                    // exception anywhere in the try, including the logging, the base call and the
                    // decoding.
                    _ErrorCode = -1;
                    _ErrorMessage = "Could not set photo!";

                    // Only the log keeps the backend's own error code and message; _ErrorMessage
                    // holds the fixed text.
                    LogIt("ERROR AT (SetPhoto(string CardType, string personID, string Base64Image)): " + PhotoResponse.errorCode.ToString() + "::" + PhotoResponse.errorMessage);
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                _ErrorCode = -2;
                _ErrorMessage = "Could not set photo!";
                LogIt("EXCEPTION AT (SetPhoto(string CardType, string personID, string Base64Image)): " + ex.Message);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Backschreiben von Kartendaten auf eine Karte im Webservice
        /// </summary>
        /// <param name="CardData">UniCardV2CardData Objekt</param>
        public override bool SetCardData(BasicCardData CardData)
        {
            // The explicit cast throws InvalidCastException for any other BasicCardData subtype; a
            // null argument stays null.
            UniCardV2CardData NewCardData = (UniCardV2CardData)CardData;


            // The base result survives only when setUnicard returns null without throwing. Every
            // other path below overwrites it.
            bool retval = base.SetCardData(CardData);
            UniCardV2WS.setUnicardRequest RequestData = new UniCardV2WS.setUnicardRequest();

            // When WsData has entries, request properties are filled from them by name through
            // reflection. Otherwise the request is built from the typed fields of the card data.
            if (NewCardData != null && NewCardData.WsData != null && NewCardData.WsData.Count > 0)
            {

                Type RType = RequestData.GetType();
                // GetProperties returns the public properties of setUnicardRequest, and each of
                // them is matched against the WsData entries one at a time.
                PropertyInfo[] TypeProps = RType.GetProperties();

                foreach (PropertyInfo item in TypeProps)
                {
                    try
                    {

                        foreach (BasicTypeEntry bte in NewCardData.WsData)
                        {

                            // Matching is a case-sensitive substring test on the entry name. An
                            // entry named cardVersionNumberSpecified also matches the property
                            // cardVersionNumber, and the first matching entry in WsData order is
                            // used.
                            if (bte.Name.Contains(item.Name))
                            {
                                // Only string, int, byte, byte array, DateTime and decimal
                                // properties are filled. Any other type, such as bool or a
                                // nullable, falls to default and keeps its initial value.
                                switch (item.PropertyType.ToString().ToUpper())
                                {
                                    case "SYSTEM.STRING":

                                        item.SetValue(RequestData, bte.GetValueString(), null);

                                        break;

                                    case "SYSTEM.INT32":

                                        // This and the other conversions throw on text they cannot
                                        // parse. The catch below logs the error and moves on to
                                        // the next property.
                                        int i = Convert.ToInt32(bte.GetValueString());

                                        item.SetValue(RequestData, i, null);
                                        break;

                                    case "SYSTEM.BYTE":

                                        byte b = Convert.ToByte(bte.GetValueString());

                                        item.SetValue(RequestData, b, null);
                                        break;

                                    case "SYSTEM.BYTE[]":

                                        // Byte-array values must arrive as Base64 text.
                                        byte[] o = Convert.FromBase64String(bte.GetValueString());

                                        item.SetValue(RequestData, o, null);
                                        break;

                                    case "SYSTEM.DATETIME":

                                        // Convert.ToDateTime and Convert.ToDecimal parse with the
                                        // current culture, so the text must use that culture's
                                        // date and decimal formats.
                                        DateTime t = Convert.ToDateTime(bte.GetValueString());

                                        item.SetValue(RequestData, t, null);
                                        break;

                                    case "SYSTEM.DECIMAL":

                                        decimal d = Convert.ToDecimal(bte.GetValueString());

                                        item.SetValue(RequestData, d, null);
                                        break;


                                    default:
                                        break;
                                }

                                // This break leaves the entry loop after the first name match,
                                // even when the property's type is not handled, so later entries
                                // that also match are never tried.
                                break;
                            }
                        }


                    }
                    catch (Exception ex)
                    {

                        // A failed conversion affects only this property; the rest of the request
                        // is still filled and sent.
                        LogIt("Exception at Conversion: " + ex.Message);

                    }
                }

            }
            else
            {
                // The typed path always sends version number 1 and the stored sequence number plus
                // one, so 3 becomes 4. It uses CardUID as the rfID.
                RequestData.cardCreationDate = DateTime.Now;
                RequestData.cardType = NewCardData.CardType;
                RequestData.cardVersionNumber = 1;
                RequestData.chipID = NewCardData.ChipID;
                RequestData.personID = NewCardData.PersonID;
                RequestData.rfID = NewCardData.CardUID;
                RequestData.walletID = NewCardData.WalletID;
                RequestData.cardSequenceNumber = NewCardData.SequenceNumber + 1;
            }


            UniCardV2WS.setUnicardResponse RequestResponse = null;

            try
            {
                // cardCreationDate is set to the local current time on both paths, so any value
                // mapped from WsData is replaced here before sending.
                RequestData.cardCreationDate = DateTime.Now;
                LogIt("RequestData.cardCreationDate      :" + RequestData.cardCreationDate);
                LogIt("RequestData.cardSequenceNumber    :" + RequestData.cardSequenceNumber);
                LogIt("RequestData.cardType              :" + RequestData.cardType);
                LogIt("RequestData.cardVersionNumber     :" + RequestData.cardVersionNumber);
                LogIt("RequestData.chipID                :" + RequestData.chipID);
                LogIt("RequestData.personID              :" + RequestData.personID);
                LogIt("RequestData.rfID                  :" + RequestData.rfID);
                LogIt("RequestData.walletID              :" + RequestData.walletID);
                LogIt("_WebService.setUnicard(RequestData) START");
                // Any exception from the request or the logging above is caught below and turns
                // the result into false.
                RequestResponse = _WebService.setUnicard(RequestData);
                LogIt("_WebService.setUnicard(RequestData) ENDE");
            }
            catch (Exception e)
            {
                // After an exception the result is false. The null response then also triggers the
                // generic unknown-error log line further down.
                RequestResponse = null;
                retval = false;
                LogIt("Exception beim Rückschreiben der Kartendaten: " + e.Message);
                // Each available detail of the exception is logged on its own line, ending with
                // the full ToString text.
                if (e.HelpLink != null)
                {
                    LogIt("Exception beim Rückschreiben der Kartendaten: " + e.HelpLink);
                }
                if (e.InnerException != null)
                {
                    LogIt("Exception beim Rückschreiben der Kartendaten: " + e.InnerException.Message);
                }
                if (e.Source != null)
                {
                    LogIt("Exception beim Rückschreiben der Kartendaten: " + e.Source);
                }
                if (e.StackTrace != null)
                {
                    LogIt("Exception beim Rückschreiben der Kartendaten: " + e.StackTrace);
                }
                LogIt("Exception beim Rückschreiben der Kartendaten: " + e.ToString());
                
            }
            // A response with errorCode 0 means success. Any other code returns false and logs the
            // code and the backend message.
            if (RequestResponse != null)
            {
                LogIt("Response.errorCode: " + RequestResponse.errorCode);
                LogIt("Response.errorMessage: " + RequestResponse.errorMessage);
                if (RequestResponse.errorCode == 0)
                    retval = true;
                else
                {
                    retval = false;
                    LogIt("Fehler beim setzen der Kartendaten: (ErrNr.: " + RequestResponse.errorCode.ToString() + ")" + RequestResponse.errorMessage);
                }
            }
            else
            {
                // This branch runs after an exception and also when setUnicard returns null
                // without throwing. In the second case retval keeps the base result.
                LogIt("Unbekannter Fehler beim Rückschreiben der Kartendaten!");
            }

            return retval;
        }

        /// <summary>
        /// Accepts a server certificate exactly when default validation reported no policy errors.
        /// Because it hangs on the static ServicePointManager event, it is also consulted for other
        /// connections in the process.
        /// </summary>
        private bool OnCheckSSLCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

    }
}
