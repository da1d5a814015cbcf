/*
 * Client for the card web service. UAuth gets an OAuth client-credentials token by POSTing to the
 * token URL with the credentials in the query string. UCardService sends that token's type and
 * value as the Authorization header on a GET to "/terminal/{cardID}" and a POST to
 * "/terminal/validate/{cardID}". Response JSON is deserialised into the DataContract classes
 * through JSONConv. Failures are not thrown to callers: Authenticate returns null, the service
 * methods return a WSError, and DecodeException classifies exceptions by the status-code text in
 * their message.
 */
using VELSATO;
using VELSATO.Cfg;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;

namespace VELSATO.WebService.CyraVo
{
    /// <summary>
    /// Token response of the OAuth server; the member names match the JSON keys they are read from.
    /// </summary>
    [DataContract]
    public class AccessToken
    {
        [DataMember]
        public string access_token { get; set; }
        [DataMember]
        public string token_type { get; set; }
        [DataMember]
        public int expires_in { get; set; }
        [DataMember]
        public string scope { get; set; }
    }

    /// <summary>
    /// Holds the token endpoint and client credentials passed to its constructor; Authenticate can
    /// be called repeatedly, and each call makes a new request.
    /// </summary>
    public class UAuth
    {
        private string _token_url;
        private string _client_id;
        private string _secret;
        private string _scope;
        private string _version;

        public UAuth()
        {
            _token_url = string.Empty;
            _client_id = string.Empty;
            _secret = string.Empty;
            _scope = string.Empty;
            _version = "V1";
        }

        public UAuth(string oauth_server_url, string clientid, string secret, string scope, string version)
        {
            _token_url = oauth_server_url;
            _client_id = clientid;
            _secret = secret;
            _scope = scope;
            _version = version;
        }

        /// <summary>
        /// The client secret goes into the query string URL-encoded, so special characters in any
        /// of these values do not change the request.
        /// </summary>
        private string GetUrl()
        {
            // Basic ".../token?client_id=<clientid>&client_secret=<secret>&scope=<scope>&grant_type=client_credentials"

            return _token_url +
                    "?" +
                    "client_id=" + Uri.EscapeDataString(_client_id) + "&" +
                    "client_secret=" + Uri.EscapeDataString(_secret) + "&" +
                    "scope=" + Uri.EscapeDataString(_scope) + "&" +
                    "grant_type=client_credentials"
                    ;
        }

        /// <summary>
        /// Sends a POST with an empty body to the URL from GetUrl and deserialises the reply into
        /// an AccessToken. Any exception, whether network, HTTP error status or parse error, is
        /// traced and gives null.
        /// </summary>
        public AccessToken Authenticate()
        {
            AccessToken retval = null;

            HttpWebRequest wsReq = (HttpWebRequest)WebRequest.Create(GetUrl());
            wsReq.Method = "POST";
            WebResponse webResponse = null;

            // GetLeftPart(UriPartial.Path) drops the query, so the client secret in the query
            // string is not written to the trace.
            Trace.WriteLine("Authenticate-URI: " + wsReq.RequestUri.GetLeftPart(UriPartial.Path));
            try
            {
                webResponse = wsReq.GetResponse();
                wsReq.Timeout = 10000; // 10 s

                using (Stream webStream = webResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(webStream);
                    string responseData = reader.ReadToEnd();
                    retval = JSONConv.Deserialize<AccessToken>(responseData);

                    Trace.WriteLine("Authenticate-Response:");

                    Trace.WriteLine("---END---");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception at Authenticate: " + ex.Message);
                retval = null;
            }

            return retval;
        }
    }

    /// <summary>
    /// Wraps the two terminal endpoints under a base URL. Both calls need an AccessToken with a
    /// non-empty access_token and otherwise return no_auth at once.
    /// </summary>
    public class UCardService
    {
        private string _url;
        private AccessToken _atoken;

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public AccessToken AccessToken
        {
            get { return _atoken; }
            set { _atoken = value; }
        }

        public UCardService()
        {
            _url = string.Empty;
            _atoken = null;
        }

        public UCardService(string url, AccessToken atoken)
        {
            _url = url;
            _atoken = atoken;
        }

        /// <summary>
        /// Zero means success and every failure is negative; the caller maps these values to its
        /// own status strings.
        /// </summary>
        public enum WSError
        {
            no_error = 0,
            no_auth = -1,
            no_data = -2,
            unknown_card = -3,
            unknown_address = -4,
            unknown_error = -999
        }

        [DataContract]
        public class CardData
        {
            [DataMember]
            public int recordID { get; set; }
            [DataMember]
            public string cardID { get; set; }
            [DataMember]
            public string birthDate { get; set; }
            [DataMember]
            public string personnelNumber { get; set; }
            [DataMember]
            public string matriculationNumber { get; set; }
            [DataMember]
            public string studyValidityDate { get; set; }     // Gültigkeitsdatum Student:  09/2017 (MM/YY)
            [DataMember]
            public string employee { get; set; }
            [DataMember]
            public string libraryAccess { get; set; }
            [DataMember]
            public string cardLayout { get; set; }
        }

        /// <summary>
        /// Reply of the validate endpoint.
        /// </summary>
        [DataContract]
        public class ValidateData
        {
            [DataMember]
            public int success { get; set; }
            [DataMember]
            public string message { get; set; }         // nur bei Fehler gesetzt (success = 0) 
        }

        [DataContract]
        public class WsErrorResponse
        {
            [DataMember]
            public int statusCode { get; set; }
            [DataMember]
            public string messages { get; set; }
            [DataMember]
            public string arguments { get; set; }
        }


        /// <summary>
        /// Trailing slashes and spaces are trimmed from the base, so a base of "x/" or "x " gives
        /// "x/terminal/42" for card "42". The card ID is appended as given.
        /// </summary>
        private string BuildGetCardDataUrl(string cardID)
        {
            //.../terminal/{ cardID}
            return _url.TrimEnd(new char[] { '/', ' ' }) + "/terminal/" + cardID;
        }

        private string BuildValidateCardUrl(string cardID)
        {
            // .../terminal/validate/{ cardID}
            return _url.TrimEnd(new char[] { '/', ' ' }) + "/terminal/validate/" + cardID;
        }

        /// <summary>
        /// Uses the default request method, GET. The token is checked first, so no request is sent
        /// without one. On success data holds the deserialised card and the result is no_error; on
        /// an exception data is null and the code comes from DecodeException.
        /// </summary>
        public WSError GetCardData(string cardID, out CardData data)
        {
            WSError retVal = WSError.no_error;
            data = null;

            if (_atoken == null || _atoken.access_token == null || _atoken.access_token == string.Empty)
            {
                retVal = WSError.no_auth;
                data = null;
                return retVal;
            }

            HttpWebRequest wsReq = (HttpWebRequest)WebRequest.Create(BuildGetCardDataUrl(cardID));
            // The header is the token type, a space, then the token, for example "Bearer abc" for
            // type "Bearer" and token "abc".
            string bearerToken = _atoken.token_type + " " + _atoken.access_token;
            wsReq.Headers.Add("Authorization", bearerToken);
            wsReq.Timeout = 10000; // 10 s
            WebResponse webResponse = null;

            try
            {
                webResponse = wsReq.GetResponse();
                using (Stream webStream = webResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(webStream);
                    string responseData = reader.ReadToEnd();
                    data = JSONConv.Deserialize<CardData>(responseData);
                    retVal = WSError.no_error;
                }
            }
            catch (Exception ex)
            {
                data = null;
                // Error HTTP statuses reach this point as exceptions, and only their message text
                // is used to pick the code.
                DecodeException(ref retVal, ex);
                return retVal;
            }

            return retVal;
        }


        /// <summary>
        /// Validates cardID and also logs card usage. Should be used in UCard Terminal only!
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public WSError Validate(string cardID, out ValidateData data)
        {
            // Starts as no_data; this changes to no_error only after a response is read, or to
            // DecodeException's code on an exception.
            WSError retVal = WSError.no_data;
            data = null;

            if (_atoken == null || _atoken.access_token == null || _atoken.access_token == string.Empty)
            {
                retVal = WSError.no_auth;
                data = null;
                return retVal;
            }

            try
            {
                HttpWebRequest wsReq = (HttpWebRequest)WebRequest.Create(BuildValidateCardUrl(cardID));
                string bearerToken = _atoken.token_type + " " + _atoken.access_token;
                wsReq.Headers.Add("Authorization", bearerToken);
                wsReq.Timeout = 10000; // 10 s
                // The request body is this fixed JSON for every card; the card is identified only
                // by the URL.
                string json = "{\"success\": true,\"message\": \"string\"}";
                byte[] encodedData = Encoding.ASCII.GetBytes(json);
                wsReq.Method = "POST";
                wsReq.ContentType = "application/json";
                // ContentLength must equal the byte count and be set before the request stream is
                // opened.
                wsReq.ContentLength = encodedData.Length;
                Stream newWSStream = wsReq.GetRequestStream();
                newWSStream.Write(encodedData, 0, encodedData.Length);

                // The request stream is closed before GetResponse, which then reads the server's
                // reply.
                newWSStream.Close();
                WebResponse webResponse = null;

                webResponse = wsReq.GetResponse();
                using (Stream webStream = webResponse.GetResponseStream())
                {
                    StreamReader reader = new StreamReader(webStream);
                    string responseData = reader.ReadToEnd();
                    if (responseData != null && responseData.Length > 0)
                    {
                        data = JSONConv.Deserialize<ValidateData>(responseData);
                    }
                    else
                    {
                        // An empty reply still yields an object (success 0, message null), so
                        // callers get non-null data whenever the result is no_error.
                        data = new ValidateData();  // Avoid handling of possibly null-return-values
                    }

                    retVal = WSError.no_error;
                }
            }
            catch (Exception ex)
            {
                DecodeException(ref retVal, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Matches substrings of the exception message. "400" or "500" gives unknown_card, "404"
        /// gives unknown_address, and anything else gives unknown_error. Because "400" and "500"
        /// are tested first, a message containing both "404" and "500" gives unknown_card.
        /// </summary>
        private static void DecodeException( ref WSError ret, Exception ex )
        {
            if (ex.Message.Contains("400") || ex.Message.Contains("500"))
            {
                ret = WSError.unknown_card;
                return;
            }
            if (ex.Message.Contains("404"))
            {
                ret = WSError.unknown_address;
                return;
            }
            ret = WSError.unknown_error;
            return;
        }

    }
}
