/*
 * Connects the BasicWebService interface to the CampusCardService client. ConfigureWebService
 * creates the client once from the stored URL and credentials. The card and person lookups clear
 * _QueryResults, call the service, parse the returned XML and add one Record built from the root
 * element's children. SetCardData sends the matriculation number and card ID and reads no reply.
 * Each call uses _WebService without a null check, so the client must have been created before any
 * of them.
 */
using System;
using VELSATO.WebService.SelneLixWS;
using System.Xml;

namespace VELSATO.WebService
{
	public class WebServiceCampusCard : BasicWebService
	{
		/// <summary>
		/// Created by ConfigureWebService and null until then.
		/// </summary>
		private CampusCardService _WebService = null;

		public WebServiceCampusCard()
		{
			InitializeData();
		}

		public WebServiceCampusCard(String Url, String User, String Password)
		{
			InitializeData();
			_WebUrl = Url;
			_WebUser = User;
			_WebPassword = Password;
		}

		protected override void ConfigureWebService()
		{
			base.ConfigureWebService();

			// The null check makes configuration run once per instance, so later calls keep the
			// first URL and credentials.
			if (_WebService == null)
			{
				LogIt("Start WebService CampusCard!");
				_WebService = new CampusCardService();
				_WebService.Url = _WebUrl;
				_WebService.Proxy = null;
				System.Net.NetworkCredential Creds = new System.Net.NetworkCredential(_WebUser,_WebPassword);
				_WebService.Credentials = Creds;
				// Tls11 and Tls12 are added to Tls. This sets process-wide state that every
				// HttpWebRequest in the application shares.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
				// The handler accepts a certificate only when no policy errors are reported. Each
				// configured instance adds it to a process-wide event.
				System.Net.ServicePointManager.ServerCertificateValidationCallback += OnCheckSSLCert;
			}
		}

		public override String GetValidDateString(String CardID)
		{
			String Dates = base.GetValidDateString(CardID);

			_QueryResults.DeleteRecords();

			String strResponse = "";
			try
			{
				LogIt("Call WebService CampusCard mit CardID: " + CardID);
				Int32 CardIDInt = 0;
				try
				{
					// A non-numeric or out-of-range card ID is sent as 0 instead of stopping the
					// query.
					CardIDInt = Convert.ToInt32(CardID, 10);
				}
				catch
				{
					CardIDInt = 0;
				}

				strResponse = _WebService.getValidatorData(CardIDInt);
				LogIt("Success! Returned: " + strResponse);
			}
			catch (Exception exp)
			{
				LogIt("Exception at WebService CampusCard: " + exp.Message);
				// When the call fails, SYSTEMERROR is returned and _QueryResults stays empty.
				strResponse = "";
				return "SYSTEMERROR";
			}

			XmlDocument xmlDocument = new XmlDocument();
			// Parsing happens outside the try block, so an exception from malformed XML propagates
			// to the caller.
			xmlDocument.InnerXml = strResponse;
			XmlElement root = xmlDocument.DocumentElement;

			Record NewRecord = new Record();
			foreach (XmlNode childnode in root.ChildNodes)
			{
				LogIt("Add Result: " + childnode.Name + " = " + childnode.InnerText);
				// The sportcenter element carries Base64 data stored as bytes. If decoding fails,
				// that item is skipped and the rest are still added.
				if (childnode.Name == "sportcenter")
				{
					try
					{
						Byte[] Data = Convert.FromBase64String(childnode.InnerText);
						NewRecord.AddRecordItem(new RecordItem(childnode.Name, Data));
					}
					catch (Exception exp)
					{
						LogIt("Exception at sportcenter image conversion: " + exp.Message);
					}
				}
				else
				{
					NewRecord.AddRecordItem(new RecordItem(childnode.Name, childnode.InnerText));
					if (childnode.Name == "dates")
					{
						// A dates element replaces the base class value, and the last one wins.
						// Without one, the base result is returned.
						Dates = childnode.InnerText;
					}
				}
			}
			_QueryResults.AddRecord(NewRecord);
			LogIt("Valid Date: " + Dates);
			return Dates;
		}

		public override bool GetPersonData(String SearchClause)
		{
			Boolean bRetVal = base.GetPersonData(SearchClause);

			_QueryResults.DeleteRecords();

			LogItTime("Searchstring: " + SearchClause);

			// The matriculation number is the text between the first and the last single quote.
			// For example, "mnr = '12345'" gives "12345". With fewer than two quotes there is no
			// number to query.
			String strMatNr = SearchClause;
			Int32 pos1 = SearchClause.IndexOf('\'');
			Int32 pos2 = SearchClause.LastIndexOf('\'');
			if (pos2 > pos1)
			{
				strMatNr = SearchClause.Substring(pos1 + 1, pos2 - pos1 - 1);
			}
			else
			{
				return false;
			}

			LogItTime("MatNr: " + strMatNr);

			String strResponse = "";
			try
			{
				Int32 MatrikelNr = 0;
				try
				{
					MatrikelNr = Convert.ToInt32(strMatNr);
				}
				catch (Exception exp)
				{
					LogIt("Exception at WebService CampusCard - Matrikelnummer: " + exp.Message);
					MatrikelNr = 0;
					bRetVal = false;
					return bRetVal;
				}
				LogIt("Call WebService CampusCard mit Matrikelnummer: " + MatrikelNr);
				LogIt("Call WebService CampusCard mit Matrikelnummer: " + _WebService.Url);
				strResponse = _WebService.getPerson(MatrikelNr);
				// A parse failure above has already returned, so this is reached only after a
				// successful lookup.
				bRetVal = true;
				LogIt("Success! Returned: " + strResponse);
			}
			catch (Exception exp)
			{
				LogIt("Exception at WebService CampusCard: " + exp.Message);
				strResponse = "";
				bRetVal = false;
			}

			if (bRetVal == true)
			{
				XmlDocument xmlDocument = new XmlDocument();

				xmlDocument.InnerXml = strResponse;

				LogIt("strResponse: " + strResponse);

				XmlElement root = xmlDocument.DocumentElement;
				
				Record NewRecord = new Record();
				foreach (XmlNode childnode in root.ChildNodes)
				{
					LogIt("Add Result: " + childnode.Name + " = " + childnode.InnerText);

					// Only name and vorname are kept, renamed to lastName and firstName. Other
					// elements are logged and dropped.
					switch (childnode.Name)
					{
						case "name":
							NewRecord.AddRecordItem(new RecordItem("lastName", childnode.InnerText));
							break;
						case "vorname":
							NewRecord.AddRecordItem(new RecordItem("firstName", childnode.InnerText));
							break;
					}
				}
				// The number from the search clause is added as text rather than the parsed
				// integer, so "'00123'" keeps "00123".
				NewRecord.AddRecordItem(new RecordItem("matriculationNumber", strMatNr));
				_QueryResults.AddRecord(NewRecord);
			}

			return bRetVal;
		}

		public override bool SetCardData(BasicCardData CardData)
		{
			Boolean bRetVal = base.SetCardData(CardData);

			String strCardID = CardData.CardUID;

			Int32 MatrikelNr = 0;
			try
			{
				// An unparsable matriculation number is sent as -1, while an unparsable card ID is
				// sent as 0.
				MatrikelNr = Convert.ToInt32(CardData.Matrikelnummer);
			}
			catch
			{
				MatrikelNr = -1;
			}

			Int32 CardIDInt = 0;
			try
			{
				CardIDInt = Convert.ToInt32(strCardID, 10);
			}
			catch
			{
				CardIDInt = 0;
			}


			// Exceptions from this call are not caught here. The returned value is the base class
			// result whatever the service does.
			_WebService.setCardnr(MatrikelNr, CardIDInt);

			return bRetVal;
		}

		private bool OnCheckSSLCert(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
	}
}
