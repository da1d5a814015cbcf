/*
 * Talks to a campus card web service through the CampusCardService proxy and turns its XML answers
 * into Record entries in the inherited _QueryResults. ConfigureWebService builds the proxy once
 * with URL, credentials and TLS settings; the query methods call _WebService without checking it,
 * so configuration must have run first. Each query runs the base method, clears _QueryResults,
 * calls the service and parses the child elements of the returned XML root into one Record.
 * SetCardData instead sends card data and returns the service's success flag.
 */
using System;
using System.Xml;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace VELSATO.WebService
{
  public class WebServiceCampusCard : BasicWebService
  {
    /// <summary>
    /// Stays null until ConfigureWebService creates it.
    /// </summary>
    VELSATO.WebService.SelneLixWS.CampusCardService _WebService;

    #region Constructors
    public WebServiceCampusCard()
    {
      InitializeData();
    }

    public WebServiceCampusCard(string Url, string User, string Password)
      : base()
    {
      InitializeData();
      _WebUrl = Url;
      _WebUser = User;
      _WebPassword = Password;
    }
    #endregion Constructors

    #region WebFunctions
    protected override void ConfigureWebService()
    {
      base.ConfigureWebService();
      // The guard builds the proxy only once; later calls only repeat the base configuration.
      if (_WebService == null)
      {
        LogIt("Start WebService CampusCard!");
        LogIt("Uri: " + _WebUrl);
        LogIt("Usr: " + _WebUser);
        LogIt("Pwd: ********");
        _WebService = new VELSATO.WebService.SelneLixWS.CampusCardService();
        _WebService.Url = _WebUrl;
        _WebService.Proxy = null;
        NetworkCredential WebServiceUserAndPwd = new NetworkCredential(_WebUser, _WebPassword);
        _WebService.Credentials = WebServiceUserAndPwd;

        // ServicePointManager settings are process-wide, so they affect every HttpWebRequest in
        // the process, and += adds the handler again for each new instance that configures itself.
        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
        System.Net.ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;

      }
    }

    /// <summary>
    /// A failed call returns "SYSTEMERROR" with _QueryResults left empty. Otherwise, for a root
    /// like &lt;r&gt;&lt;dates&gt;X&lt;/dates&gt;&lt;id&gt;5&lt;/id&gt;&lt;/r&gt;, the record gets
    /// items dates and id and "X" is returned; without a dates element, the base method's value is
    /// returned.
    /// </summary>
    public override string GetValidDateString(string CardID)
    {
      string ValidDates = base.GetValidDateString(CardID);
      _QueryResults.DeleteRecords();
      string XmlResult = "";
      // fill results
      try
      {
        LogIt("Call WebService CampusCard mit CardID: " + CardID);
        XmlResult = _WebService.getValidatorData(CardID);
        LogIt("Success! Returned: " + XmlResult);
      }
      catch (Exception ex)
      {
        LogIt("Exception at WebService CampusCard: " + ex.Message);
        XmlResult = "";
        return "SYSTEMERROR";
      }
      // XML-Erstellung...
      XmlDocument ConvertXML = new XmlDocument();
      // With no resolver, external entities and DTD references in the answer are not fetched.
      ConvertXML.XmlResolver = null;
      // An empty or malformed answer throws XmlException here, and it is not caught in this
      // method.
      ConvertXML.InnerXml = XmlResult;
      XmlElement Root = ConvertXML.DocumentElement;

      // per Hand
      Record NewRecord = new Record();

      foreach (XmlNode kind in Root.ChildNodes)
      {
        LogIt("Add Result: " + kind.Name + " = " + kind.InnerText);
        NewRecord.AddRecordItem(new RecordItem(kind.Name, kind.InnerText));

        if (kind.Name == "dates")
        {
          ValidDates = kind.InnerText;
        }
      }
      _QueryResults.AddRecord(NewRecord);
      LogIt("Valid Date: " + ValidDates);
      return ValidDates;
    }

    /// <summary>
    /// The number is taken between the first and last single quote: "nr = '12345'" gives "12345".
    /// With no quote or one quote posE is not greater than posA, so false is returned after the
    /// results have already been cleared.
    /// </summary>
    public override bool GetPersonData(string SearchClause)
    {
      bool bRetVal = base.GetPersonData(SearchClause);
      _QueryResults.DeleteRecords();
      string MatrikelNr = SearchClause;
      int posA = SearchClause.IndexOf('\'');
      int posE = SearchClause.LastIndexOf('\'');
      if (posE > posA)
      {
        MatrikelNr = SearchClause.Substring(posA + 1, posE - posA - 1);
      }
      else
      {
        return false;
      }

      string XmlResult = "";
      // fill results
      try
      {
        int MatrikelNumber = 0;
        try
        {
          // A non-numeric or overflowing number returns false without calling the service.
          MatrikelNumber = Convert.ToInt32(MatrikelNr);
        }
        catch(Exception ex)
        {
          LogIt("Exception at WebService CampusCard - Matrikelnummer: " + ex.Message);
          MatrikelNumber = 0;
          bRetVal = false;
          return bRetVal;
        }
        LogIt("Call WebService CampusCard mit Matrikelnummer: " + MatrikelNr);
        XmlResult = _WebService.getPerson(MatrikelNumber, true);
        bRetVal = true;
        LogIt("Success! Returned: " + XmlResult);
      }
      catch (Exception ex)
      {
        LogIt("Exception at WebService CampusCard: " + ex.Message);
        XmlResult = "";
        bRetVal = false;
      }

      // XML is parsed only after a successful call.
      if (bRetVal == true)
      {
        // XML-Erstellung...
        XmlDocument ConvertXML = new XmlDocument();
        ConvertXML.XmlResolver = null;
        ConvertXML.InnerXml = XmlResult;
        XmlElement Root = ConvertXML.DocumentElement;

        // per Hand
        Record NewRecord = new Record();

        foreach (XmlNode kind in Root.ChildNodes)
        {
          LogIt("Add Result: " + kind.Name + " = " + kind.InnerText);

          // Only name and vorname are kept, renamed lastName and firstName; other elements are
          // only logged.
          switch (kind.Name)
          {
            case "name": NewRecord.AddRecordItem(new RecordItem("lastName", kind.InnerText));
              break;
            case "vorname": NewRecord.AddRecordItem(new RecordItem("firstName", kind.InnerText));
              break;
            default:
              break;
          }
        }
        // Stores the quoted text as extracted, so "007" stays "007" although the service was
        // called with 7.
        NewRecord.AddRecordItem(new RecordItem("matriculationNumber", MatrikelNr));

        _QueryResults.AddRecord(NewRecord);
      }
      return bRetVal;
    }

    /// <summary>
    /// The base result is overwritten by the service's out flag. An unparsable Matrikelnummer is
    /// sent as -1, urlaubRestOV is discarded, and exceptions from the call are not caught here.
    /// </summary>
    public override bool SetCardData(BasicCardData CardData)
    {
      bool bRetVal = base.SetCardData(CardData);
      string CardUid = CardData.CardUID;

      int Matrikelnummer = 0;
      try
      {
        Matrikelnummer = Convert.ToInt32(CardData.Matrikelnummer);
      }
      catch
      {
        Matrikelnummer = -1;
      }

      bool urlaubRestOV = false;

      _WebService.setCardnr(Matrikelnummer, true, CardUid, out bRetVal, out urlaubRestOV);

      return bRetVal;
    }
    #endregion
    #region own and special functions

    /// <summary>
    /// Returns true only when the TLS handshake reported no policy errors.
    /// </summary>
    private bool OnCheckSSLCert(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      return sslPolicyErrors == SslPolicyErrors.None;
    }

    #endregion
  }
}
