/*
 * Wraps a generated SOAP client proxy that checks a card ID and turns its reply into a return
 * string plus one named-item record. ConfigureWebService builds the proxy once from the URL, user
 * and password fields held by the base class. It also sets process-wide TLS and certificate-check
 * settings. GetValidDateString needs that proxy to exist: it clears _QueryResults, calls
 * validateCard, and maps the status code to the return value. It then stores the reply's fields as
 * one Record.
 */
using System;
using System.Net.Security;

namespace VELSATO.WebService
{
   public class WebServiceRewriteService : BasicWebService 
   {
#region Members
      /// <summary>
      /// Stays null until ConfigureWebService creates it. After that the null check skips setup, so
      /// later changes to the URL or credentials do not reach an existing proxy.
      /// </summary>
      private VELSATO.WebService.PelsaBexWS.rewriteService _WebService = null;
#endregion//Members

      public WebServiceRewriteService()
         : base()
      {
         InitializeData();
      }

      public WebServiceRewriteService(string Url, string User, string Password)
         : base()
      {
         // Runs before the three assignments, so the passed values take precedence over anything
         // InitializeData sets.
         InitializeData();
         _WebUrl = Url;
         _WebUser = User;
         _WebPassword = Password;
      }

      protected override void ConfigureWebService()
      {
         base.ConfigureWebService();

         if (_WebService == null)
         {
            // New Web Service...
            LogIt("Start WebService RewriteService!");
            LogIt("Uri: " + _WebUrl);
            LogIt("Usr: " + _WebUser);
            // The password is not written to the log; only a mask is.
            LogIt("Pwd: ********");

            _WebService = new VELSATO.WebService.PelsaBexWS.rewriteService();
            _WebService.Url = _WebUrl;
            // A null Proxy sends requests straight to the URL, without a proxy server.
            _WebService.Proxy = null;
            System.Net.NetworkCredential wsCred = new System.Net.NetworkCredential(_WebUser, _WebPassword);
            _WebService.Credentials = wsCred;

            // ServicePointManager is static, so this protocol set applies to every connection in
            // the process, not just this service.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
            // The callback is also static and process-wide. Because it sits inside the null check,
            // each instance adds its handler once.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(OnCheckSSLCert);
         }
      }

      public override string GetValidDateString(string CardID)
      {
         // The base result is a starting value only: every switch branch and the catch block
         // replace it.
         string _RetVal = base.GetValidDateString(CardID);
         // Clears earlier results so that _QueryResults holds only the record built by this call.
         _QueryResults.DeleteRecords();

         Record newRecord = new Record();

         try
         {
            LogIt("Call WebService RewriteService mit CardID: " + CardID);
            // If _WebService is still null or the call fails, the exception goes to the catch
            // below and the method returns "SYSTEMERROR".
            VELSATO.WebService.PelsaBexWS.rewriteData _RetData = _WebService.validateCard(CardID);

            LogIt("Returned Data: ");
            LogIt(" DayMonth: " + _RetData.expireDayMonth);
            LogIt(" Year: " + _RetData.expireYear);
            LogIt(" Status-Code: " + _RetData.statusCode.ToString());
            LogIt(" Status-Message: " + _RetData.statusMessage);

            // Status 0 returns expireDayMonth. Codes 1 and any unknown code return "SYSTEMERROR",
            // and codes 2 and 3 return an empty string. For example, code 3 returns "" and the
            // record holds statusCode "3" and the message.
            switch (_RetData.statusCode)
            {
               case 0:// success
                  LogIt("Success!");
                  _RetVal = _RetData.expireDayMonth;

                  LogIt("Add Result: expireDayMonth = " + _RetData.expireDayMonth);
                  newRecord.AddRecordItem(new RecordItem("expireDayMonth", _RetData.expireDayMonth));
                  LogIt("Add Result: expireYear = " + _RetData.expireYear);
                  newRecord.AddRecordItem(new RecordItem("expireYear", _RetData.expireYear));

                  // The three image items are added only when present, so readers of the record
                  // must not assume these keys exist.
                  if (_RetData.expireDateImage != null)
                  {
                     LogIt("Add Result: expireDateImage = " + _RetData.expireDateImage);
                     newRecord.AddRecordItem(new RecordItem("expireDateImage", _RetData.expireDateImage));
                  }

                  if (_RetData.kaarImage != null)
                  {
                     LogIt("Add Result: kaarImage = " + _RetData.kaarImage);
                     newRecord.AddRecordItem(new RecordItem("kaarImage", _RetData.kaarImage));
                  }

                  if (_RetData.mecenatImage != null)
                  {
                     LogIt("Add Result: mecenatImage = " + _RetData.mecenatImage);
                     newRecord.AddRecordItem(new RecordItem("mecenatImage", _RetData.mecenatImage));
                  }

                  LogIt("Add Result: statusCode = " + _RetData.statusCode.ToString());
                  newRecord.AddRecordItem(new RecordItem("statusCode", _RetData.statusCode.ToString()));
                  LogIt("Add Result: statusMessage = " + _RetData.statusMessage);
                  newRecord.AddRecordItem(new RecordItem("statusMessage", _RetData.statusMessage));
                  break;

               // Error branches store only statusCode and statusMessage, not the expiry fields.
               case 1:// system error
                  LogIt("WS-Error: System problem. Please try again later.");
                  _RetVal = "SYSTEMERROR";

                  LogIt("Add Result: statusCode = " + _RetData.statusCode.ToString());
                  newRecord.AddRecordItem(new RecordItem("statusCode", _RetData.statusCode.ToString()));
                  LogIt("Add Result: statusMessage = " + _RetData.statusMessage);
                  newRecord.AddRecordItem(new RecordItem("statusMessage", _RetData.statusMessage));
                  break;

               case 2:// card id not found
                  LogIt("WS-Error: Card ID not found!");
                  _RetVal = string.Empty;

                  LogIt("Add Result: statusCode = " + _RetData.statusCode.ToString());
                  newRecord.AddRecordItem(new RecordItem("statusCode", _RetData.statusCode.ToString()));
                  LogIt("Add Result: statusMessage = " + _RetData.statusMessage);
                  newRecord.AddRecordItem(new RecordItem("statusMessage", _RetData.statusMessage));
                  break;

               case 3:// no course registrations							 
                  LogIt("WS-Error: No course registrations!");
                  _RetVal = string.Empty;

                  LogIt("Add Result: statusCode = " + _RetData.statusCode.ToString());
                  newRecord.AddRecordItem(new RecordItem("statusCode", _RetData.statusCode.ToString()));
                  LogIt("Add Result: statusMessage = " + _RetData.statusMessage);
                  newRecord.AddRecordItem(new RecordItem("statusMessage", _RetData.statusMessage));
                  break;

               default:
                  LogIt("WS-Error: Unknown State Error!");
                  _RetVal = "SYSTEMERROR";

                  LogIt("Add Result: statusCode = " + _RetData.statusCode.ToString());
                  newRecord.AddRecordItem(new RecordItem("statusCode", _RetData.statusCode.ToString()));
                  LogIt("Add Result: statusMessage = " + _RetData.statusMessage);
                  newRecord.AddRecordItem(new RecordItem("statusMessage", _RetData.statusMessage));
                  break;
            }// switch (statusCode)
         }
         catch (Exception _Ex)
         {
            LogIt("Exception at WebService CampusCard: " + _Ex.Message);
            _RetVal = "SYSTEMERROR";
         }

         // Runs after the catch as well, so a record is always added; after an exception it has no
         // items.
         _QueryResults.AddRecord(newRecord);

         LogIt("Valid Date: " + _RetVal);
         return _RetVal;
      }

      public override bool GetPersonData(string SearchClause)
      {
         bool _RetVal = false;

         return _RetVal;
      }

      public override bool SetCardData(BasicCardData CardData)
      {
         bool _RetVal = false;

         return _RetVal;
      }

      /// <summary>
      /// Accepts a certificate only when the platform reported no policy errors. Any name mismatch
      /// or chain problem makes the connection fail.
      /// </summary>
      private bool OnCheckSSLCert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
      {
         return sslPolicyErrors == SslPolicyErrors.None;
      }
   }
}
