/*
 * Looks up card and card-holder data through the UniCardV2WS service client and turns the replies
 * into strings and Record objects held in _QueryResults. ConfigureWebService builds the client
 * once, and the query methods call _WebService without a null check, so it has to have run first.
 * GetValidDateString chains three calls: getCardByID, then doPersonQuery by the card's personID,
 * then extendValidity, whose validUntilDate becomes the result. GetPersonData runs a
 * caller-supplied where clause and copies every returned card into a Record. Both methods clear
 * _QueryResults first, and GetPersonData and GetPhoto set _ErrorCode and _ErrorMessage.
 */
using System;
using System.Net;

namespace VELSATO.WebService
{
	//UniCardV2
  public class WebServiceUniCardV2 : BasicWebService
  {
    /// <summary>
    /// Stays null until ConfigureWebService creates it, and every later call reuses that one
    /// instance.
    /// </summary>
    private VELSATO.WebService.UniCardV2WS.UnicardServiceV2 _WebService = null;

    public WebServiceUniCardV2()
    {
      InitializeData();
    }

    public WebServiceUniCardV2(string Url, string User, string Password)
    {
      this.InitializeData();

      // These assignments come after InitializeData, so they override anything it sets for the
      // same fields.
      this._WebUrl = Url;
      this._WebUser = User;
      this._WebPassword = Password;
      _CardID = "";
      _CardType = "STA";
      _ErrorCode = 0;
      _ErrorMessage = "";
      _MaxResultCount = 10;
    }

    protected override void ConfigureWebService()
    {
      //webService konfigurieren
      if (_WebService == null)
      {
        // The password is never written to the log, only a fixed mask.
        LogIt("Start WebService UniCardV2!");

        LogIt("Uri: " + _WebUrl);
        LogIt("Usr: " + _WebUser);
        LogIt("Pwd: ********");

        _WebService = new VELSATO.WebService.UniCardV2WS.UnicardServiceV2();
        
        _WebService.Url = _WebUrl;
        _WebService.Proxy = null;
        System.Net.NetworkCredential crdtl = new System.Net.NetworkCredential(_WebUser, _WebPassword);
        _WebService.Credentials = crdtl;

				// This setting is process-wide and applies to every connection the process opens.
				// GetValidDateString sets it again before each lookup.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
      }
    }

    public override string GetValidDateString(string CardID)
    {
      bool bError = false;
      string sValidDateString = base.GetValidDateString(CardID);
      VELSATO.WebService.UniCardV2WS.cardType crd = null;
      String sErrorMessage = String.Empty;

			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
			
      //1. Karte aussuchen
      VELSATO.WebService.UniCardV2WS.getCardByIDRequest RequestCard = new VELSATO.WebService.UniCardV2WS.getCardByIDRequest();

      RequestCard.cardType = _CardType;
      // Chooses which request field carries CardID. Any request type other than chipID or walletID
      // falls back to rfID.
      if (_RequestType == CardByIDRequestType.chipIDField)
      {
        RequestCard.chipID = CardID;
        LogIt("Search by chipID: " + CardID);
      }
      else if (_RequestType == CardByIDRequestType.walletIDField)
      {
        RequestCard.walletID = CardID;
        LogIt("Search by walletID: " + CardID);
      }
      else
      {
        RequestCard.rfID = CardID;
        LogIt("Search by rfID: " + CardID);
      }

      VELSATO.WebService.UniCardV2WS.getCardByIDResponse ResponseCard = null;
      // Results are cleared before the call, so a failed lookup leaves no record from an earlier
      // query.
      _QueryResults.DeleteRecords();
      Record resultRecord = new Record();

      try
      {
        ResponseCard = this._WebService.getCardByID(RequestCard);
        LogIt("Webservice: getCardbyIDResponse erfolgreich.");
      }
      catch (Exception e)
      {
        LogIt("Webservice: getCardByIDResponse Exception " + e.Message);
        sValidDateString = "SYSTEMERROR";
        bError = true;
      }

			
      // A transport exception yields "SYSTEMERROR", while card-level failures below yield "". A
      // caller can therefore tell an unreachable service from a rejected card.
      if (bError == true &&  sValidDateString == "SYSTEMERROR")
      {
        LogIt("Webservice: Not reachable!");
      }
      else if (ResponseCard.errorCode != 0 || bError == true)
      {
        // The service returned a nonzero errorCode. Its message is only logged, and the method
        // returns "".
        sErrorMessage = ResponseCard.errorMessage;
        int iErrorCode = ResponseCard.errorCode;

        LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + sErrorMessage);

        sValidDateString = "";
      }
      else 
      {
        crd = ResponseCard.card;
        if (crd == null)
        {
          sErrorMessage = "Diese Karte gibt es in der Datenbank nicht!";
          LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + sErrorMessage);
          sValidDateString = "";
          bError = true;
        }

        //2. Status überprüfen
        if (bError == false)
        { 
          // Only a status exactly equal to "A" passes. The comparison is case-sensitive, so any
          // other value, including "a", ends with "".
          if (!crd.status.Equals("A"))
          {
            sErrorMessage = "Es wurde noch keine Karte ausgestellt!";
            LogIt("Webservice: getCardbyIDResponse Fehlermeldung " + sErrorMessage);
            sValidDateString = "";
            bError = true;
          }

          //3. Karteninhaber Informationen holen
          if (bError == false)
          {
            VELSATO.WebService.UniCardV2WS.doPersonQueryRequest request = new VELSATO.WebService.UniCardV2WS.doPersonQueryRequest();

            // The card type and the 1 to 10 row range are fixed here. _CardType and
            // _MaxResultCount are not used.
            request.cardType = "STA";
            request.rowFrom = 1;
            request.rowTo = 10;
            request.orderBy = String.Empty;
            // Single quotes are doubled so the personID stays one literal. For example, O'X
            // becomes personID = 'O''X', and a null personID gives personID = ''.
            request.whereClause = "personID = '" + (crd.personID ?? String.Empty).Replace("'", "''") + "'";

            LogIt("Webservice: doPersonQueryRequest gestartet.");

            VELSATO.WebService.UniCardV2WS.doPersonQueryResponse response = null;
						
            try
            {
              //Webservice Abfrage starten
              response = this._WebService.doPersonQuery(request);
              LogIt("Webservice: doPersonQueryResponse erfolgreich.");
            }
            catch (Exception e)
            {
              LogIt("Webservice: doPersonQueryResponse Exception " + e.Message);
              sValidDateString = "";
              bError = true;
            }

            // bError is tested first, so after an exception the null response is never
            // dereferenced. A reply with no cards counts as a failure.
            if (bError == true || response.errorCode != 0 || response.card == null || response.card.Length == 0)
            { 
              sErrorMessage = "Fehler bei der Abfrage der Person";
              LogIt("Webservice: doPersonQueryResponse " + sErrorMessage);
              sValidDateString = "";
              bError = true;
            }
            else
            {
              // Only the first matching card is used. Its identifiers, not those from getCardByID,
              // are copied into the extendValidity request.
              crd = response.card[0];

              //Antwort auswerten
              VELSATO.WebService.UniCardV2WS.extendValidityRequest extendValidityRequest = new VELSATO.WebService.UniCardV2WS.extendValidityRequest();
              extendValidityRequest.cardType = "STA";
              extendValidityRequest.cardVersionNumber = crd.cardVersionNumber;
              extendValidityRequest.rfID = crd.rfID;
              extendValidityRequest.chipID = crd.chipID;
              extendValidityRequest.walletID = crd.walletID;
              extendValidityRequest.personID = crd.personID;

              VELSATO.WebService.UniCardV2WS.extendValidityResponse extendValidityResponse = null;

              try
              {
                extendValidityResponse = this._WebService.extendValidity(extendValidityRequest);

                if (extendValidityResponse.errorCode != 0)
                {
                  sValidDateString = "";
                }

                else
                {
                  // The UTC validUntilDate is converted to local time and formatted as a short
                  // date in the current culture. When _WebMensa is set, refectoryIndication is
                  // appended after a space. The Trim at the assignment below removes that trailing
                  // space if the indication is empty.
                  String ValiduntildateLocal = extendValidityResponse.card.validUntilDate.ToLocalTime().ToShortDateString();
                  if (_WebMensa)
                  {
                    ValiduntildateLocal = ValiduntildateLocal + " " + extendValidityResponse.card.refectoryIndication;
                  }
                  LogIt("Webservice: valitityResponse.card.validUntilDate (UTC): " + extendValidityResponse.card.validUntilDate.ToShortDateString() + " " + extendValidityResponse.card.validUntilDate.ToShortTimeString());
                  LogIt("Auf Lokalzeit umgerechnetes Datum: " + extendValidityResponse.card.validUntilDate.ToLocalTime().ToShortDateString() + " " + extendValidityResponse.card.validUntilDate.ToLocalTime().ToShortTimeString());

                  sValidDateString = ValiduntildateLocal.Trim();

                  // The stored record holds the plain local date, without the refectory suffix,
                  // next to the matriculation number and the refectory indication.
                  resultRecord.AddRecordItem(new RecordItem("validUntilDate", extendValidityResponse.card.validUntilDate.ToLocalTime().ToShortDateString()));
                  resultRecord.AddRecordItem(new RecordItem("matriculationNumber", extendValidityResponse.card.matriculationNumber));
                  resultRecord.AddRecordItem(new RecordItem("refectoryIndication", extendValidityResponse.card.refectoryIndication));
                  _QueryResults.AddRecord(resultRecord);
                }
              }
              catch (Exception e)
              {
                LogIt("Webservice: doPersonQueryResponse Exception " + e.Message);
                sValidDateString = "";
              }
            
            }
          }
        }
      }

      return sValidDateString;
    }

    public override bool GetPersonData(string SearchClause)
    {
      // bResult starts from the base result and is lowered to false after an exception or when no
      // card array comes back.
      bool bResult = base.GetPersonData(SearchClause);

      _QueryResults.DeleteRecords();

      VELSATO.WebService.UniCardV2WS.cardType[] crds = null;

      VELSATO.WebService.UniCardV2WS.doPersonQueryRequest request = new VELSATO.WebService.UniCardV2WS.doPersonQueryRequest();

      request.cardType = _CardType;
      request.rowFrom = 1;
      try
      {
        // _MaxResultCount sets the last row requested, so at most that many cards are returned
        // when rows are numbered from 1.
        request.rowTo = _MaxResultCount;
      }
      catch
      {
        request.rowTo = 10;
      }
      request.orderBy = String.Empty;
      // SearchClause is passed to the service exactly as given, without any quoting.
      request.whereClause = SearchClause;

      LogIt("Webservice: doPersonQueryRequest gestartet.");
      VELSATO.WebService.UniCardV2WS.doPersonQueryResponse response = null;

      try
      {
        //Webservice Abfrage starten
        response = this._WebService.doPersonQuery(request);
        LogIt("Webservice: doPersonQueryResponse erfolgreich.");
        crds = response.card;
        // Error fields are updated only when the call returns. A null errorMessage is stored as ""
        // so readers never see null.
        _ErrorCode = response.errorCode;
        if (response.errorMessage != null)
        {
          _ErrorMessage = response.errorMessage;
        }
        else
        {
          _ErrorMessage = "";
        }
      }
      catch (Exception ex)
      {
        LogIt("Exception at doPersonQuery: " + ex.Message);
        bResult = false;
      }

      if (crds != null)
      {
        // Builds one Record per card. Reference fields are added only when non-null. Value fields
        // such as dates and sequence numbers are always added together with their ...Specified
        // flag, so consumers should check that flag before trusting the value.
        for (int i = 0; i < crds.Length; i++)
        {
          Record rcd = new Record();
          if (crds[i].A11 != null) rcd.AddRecordItem(new RecordItem("A11", crds[i].A11.ToString()));
          if (crds[i].A12 != null) rcd.AddRecordItem(new RecordItem("A12", crds[i].A12.ToString()));
          if (crds[i].A13 != null) rcd.AddRecordItem(new RecordItem("A13", crds[i].A13.ToString()));
          if (crds[i].A14 != null) rcd.AddRecordItem(new RecordItem("A14", crds[i].A14.ToString()));
          if (crds[i].A15 != null) rcd.AddRecordItem(new RecordItem("A15", crds[i].A15.ToString()));
          if (crds[i].A16 != null) rcd.AddRecordItem(new RecordItem("A16", crds[i].A16.ToString()));
          if (crds[i].A17 != null) rcd.AddRecordItem(new RecordItem("A17", crds[i].A17.ToString()));
          if (crds[i].A18 != null) rcd.AddRecordItem(new RecordItem("A18", crds[i].A18.ToString()));
          if (crds[i].A19 != null) rcd.AddRecordItem(new RecordItem("A19", crds[i].A19.ToString()));
          if (crds[i].A20 != null) rcd.AddRecordItem(new RecordItem("A20", crds[i].A20.ToString()));

          rcd.AddRecordItem(new RecordItem("activeCardSequenceNumber", crds[i].activeCardSequenceNumber.ToString()));
          rcd.AddRecordItem(new RecordItem("activeCardSequenceNumberSpecified", crds[i].activeCardSequenceNumberSpecified.ToString()));
          if (crds[i].cardIssuerCode != null) rcd.AddRecordItem(new RecordItem("cardIssuerCode", crds[i].cardIssuerCode.ToString()));
          if (crds[i].cardType1 != null) rcd.AddRecordItem(new RecordItem("cardType1", crds[i].cardType1.ToString()));
          rcd.AddRecordItem(new RecordItem("cardVersionNumber", crds[i].cardVersionNumber.ToString()));
          rcd.AddRecordItem(new RecordItem("cardVersionNumberSpecified", crds[i].cardVersionNumberSpecified.ToString()));
          if (crds[i].chipID != null) rcd.AddRecordItem(new RecordItem("chipID", crds[i].chipID.ToString()));

          // DateTime.ToString uses the current culture, so these texts differ between machine
          // locales.
          rcd.AddRecordItem(new RecordItem("dateOfBirth", crds[i].dateOfBirth.ToString()));
          rcd.AddRecordItem(new RecordItem("dateOfBirthSpecified", crds[i].dateOfBirthSpecified.ToString()));

          rcd.AddRecordItem(new RecordItem("dateOfIssue", crds[i].dateOfIssue.ToString()));
          rcd.AddRecordItem(new RecordItem("dateOfIssueSpecified", crds[i].dateOfIssueSpecified.ToString()));
          if (crds[i].firstName != null) rcd.AddRecordItem(new RecordItem("firstName", crds[i].firstName.ToString()));
          if (crds[i].labelText != null) rcd.AddRecordItem(new RecordItem("labelText", crds[i].labelText.ToString()));
          if (crds[i].lastName != null) rcd.AddRecordItem(new RecordItem("lastName", crds[i].lastName.ToString()));
          if (crds[i].matriculationNumber != null) rcd.AddRecordItem(new RecordItem("matriculationNumber", crds[i].matriculationNumber.ToString()));
          rcd.AddRecordItem(new RecordItem("maxCardSequenceNumber", crds[i].maxCardSequenceNumber.ToString()));
          rcd.AddRecordItem(new RecordItem("maxCardSequenceNumberSpecified", crds[i].maxCardSequenceNumberSpecified.ToString()));
          if (crds[i].personID != null) rcd.AddRecordItem(new RecordItem("personID", crds[i].personID.ToString()));
          if (crds[i].personnelNumber != null) rcd.AddRecordItem(new RecordItem("personnelNumber", crds[i].personnelNumber.ToString()));
          if (crds[i].postDegree != null) rcd.AddRecordItem(new RecordItem("postDegree", crds[i].postDegree.ToString()));
          if (crds[i].preDegree != null) rcd.AddRecordItem(new RecordItem("preDegree", crds[i].preDegree.ToString()));

          rcd.AddRecordItem(new RecordItem("refectoryDate", crds[i].refectoryDate.ToString()));
          rcd.AddRecordItem(new RecordItem("refectoryDateSpecified", crds[i].refectoryDateSpecified.ToString()));
          if (crds[i].refectoryIndication != null) rcd.AddRecordItem(new RecordItem("refectoryIndication", crds[i].refectoryIndication.ToString()));
          if (crds[i].rfID != null) rcd.AddRecordItem(new RecordItem("rfID", crds[i].rfID.ToString()));
          if (crds[i].status != null) rcd.AddRecordItem(new RecordItem("status", crds[i].status.ToString()));
          if (crds[i].thumbnail != null) rcd.AddRecordItem(new RecordItem("thumbnail", crds[i].thumbnail.ToString()));
          
          rcd.AddRecordItem(new RecordItem("validUntilDate", crds[i].validUntilDate.ToString()));
          rcd.AddRecordItem(new RecordItem("validUntilDateSpecified", crds[i].validUntilDateSpecified.ToString()));
          if (crds[i].walletID != null) rcd.AddRecordItem(new RecordItem("walletID", crds[i].walletID.ToString()));
          _QueryResults.AddRecord(rcd);
        }
      }
      else
      {
        // Only a null card array gives false. An empty array keeps the earlier bResult and adds no
        // records.
        bResult = false;
      }

      return bResult;
    }

    public override byte[] GetPhoto(string personID)
    {
      VELSATO.WebService.UniCardV2WS.getPersonPhotoRequest request = new VELSATO.WebService.UniCardV2WS.getPersonPhotoRequest();

      request.cardType = this._CardType;
      request.personID = personID;

      VELSATO.WebService.UniCardV2WS.getPersonPhotoResponse response = null;

      try
      {
        response = this._WebService.getPersonPhoto(request);

        // A service error sets _ErrorCode to -1 and returns null. An exception also returns null
        // but leaves the error fields untouched.
        if (response.errorCode != 0)
        {
          _ErrorCode = -1;
          _ErrorMessage = "Could not retrieve Photo!";
          return null;
        }
        else
        {
          return response.photo;
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    public override bool SetCardData(BasicCardData CardData)
    {
      // Whatever the base returns, the result is overwritten, so this method always returns false
      // after the base call.
      bool bResult = base.SetCardData(CardData);
      bResult = false;
      return bResult;
    }
  }
}
