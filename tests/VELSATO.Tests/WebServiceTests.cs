/*
 * Tests the web-service clients against a local Python server that the fixture starts once for the
 * whole test class. Each client is built as Create builds it for its type, pointed at the server's
 * URL and at a temporary config folder, then asked for the validity date of a known and an unknown
 * card. Further tests cover unreachable hosts, config round trips, OAuth login through
 * ws_settings.ini, a first start with no settings file, the record shape, person-search parsing, a
 * refused login and token confirmation. The fixture's Dir is shared by every test in the class, so
 * files written there remain for later tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using VELSATO.WebService;
using Xunit;

namespace VELSATO.Tests
{
    /// <summary>Starts the web-service stand-in (stubs/webservice/server.py) once for the web-service tests.</summary>
    public sealed class WebServiceStandIn : IDisposable
    {
        /// <summary>
        /// The server process; Dispose kills it, so it lives exactly as long as the fixture.
        /// </summary>
        private readonly Process _Server;
        /// <summary>
        /// Base URL ending in a slash, so clients can append paths such as "ixnetia/" or
        /// "oauth/token" to it.
        /// </summary>
        public readonly string Url;
        /// <summary>
        /// A fresh folder per fixture, used as the clients' PathToGlobalConfig and deleted with its
        /// contents in Dispose.
        /// </summary>
        public readonly string Dir;

        public WebServiceStandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binary folder until one of its ancestors contains "stubs"; if
            // none does, GetDirectoryName eventually yields null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Passes port 0 to the script and takes the real port from the first line the script
            // writes to standard output.
            _Server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "webservice", "server.py") + "\" 0")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the server prints its port, so the fixture is ready only once
            // the server is listening.
            Url = "http://127.0.0.1:" + _Server.StandardOutput.ReadLine().Trim() + "/";
            Dir = Path.Combine(Path.GetTempPath(), "ws" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            // The process is killed before its working folder is removed.
            _Server.Kill();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// xUnit creates one WebServiceStandIn and hands the same instance to every test of this class.
    /// </summary>
    public class WebServiceTests : IClassFixture<WebServiceStandIn>
    {
        /// <summary>
        /// The card the server holds, with validity 2027-09-30; Unknown is a number it does not
        /// hold.
        /// </summary>
        private const string Known = "1234567";
        private const string Unknown = "7654321";
        private readonly WebServiceStandIn _StandIn;

        public WebServiceTests(WebServiceStandIn standIn)
        {
            _StandIn = standIn;
        }

        /// <summary>The client as BaseCardValidation.InitializeWebService creates it for the type.</summary>
        private BasicWebService Create(WebServiceTypes type, string pwd = "secret")
        {
            string url = _StandIn.Url, user = "terminal";
            BasicWebService ws;
            switch (type)
            {
                // The cases mirror BasicWebService's concrete clients; every client gets the same
                // URL, user and password.
                case WebServiceTypes.QUATALIN: ws = new WebServiceQUATALINWs(url, user, pwd); break;
                case WebServiceTypes.VelsatoUnicard: ws = new WebServiceVelsatoUnicardWs(url, user, pwd); break;
                // UniCardV2 also needs a card type and a lookup field before it can query.
                case WebServiceTypes.UniCardV2:
                    ws = new WebServiceUniCardV2(url, user, pwd);
                    ws.CardType = "STA";
                    ws.RequestType = CardByIDRequestType.rfIDField;
                    break;
                // Ixnetia is served under its own sub-path of the server.
                case WebServiceTypes.Ixnetia: ws = new VELSATO.WebService.Ixnetia.WebServiceIxnetia(url + "ixnetia/", user, pwd); break;
                case WebServiceTypes.CampusCard: ws = new WebServiceCampusCard(url, user, pwd); break;
                case WebServiceTypes.UniGarmeza: ws = new WebServiceUniGarmeza(url, user, pwd); break;
                case WebServiceTypes.AlroTia: ws = new WebServiceAlroTia(url, user, pwd); break;
                case WebServiceTypes.StudierendenAusweis: ws = new WebServiceStudierendenAusweis(url, user, pwd); break;
                case WebServiceTypes.RewriteService: ws = new WebServiceRewriteService(url, user, pwd); break;
                case WebServiceTypes.DbSvc: ws = new WebServiceDbSvc(url, user, pwd) { UseHybridData = true }; break;
                case WebServiceTypes.SoldaVia: ws = new WebServiceSoldaVia(url, user, pwd); break;
                case WebServiceTypes.Paycaso: ws = new VELSATO.WebService.Paycaso.WebServicePaycasoSvc(url, user, pwd); break;
                case WebServiceTypes.FENTAZA: ws = new WebServiceFENTAZA(url, user, pwd); break;
                case WebServiceTypes.Tallerio: ws = new WebServiceTallerio(url, user, pwd); break;
                case WebServiceTypes.WELTARIO: ws = new WebServiceWELTARIO(url, user, pwd); break;
                // The default covers CyraVo and any type without its own case.
                default: ws = new VELSATO.WebService.CyraVo.WebServiceUCard(url, user, pwd); break;
            }
            // Set after construction; clients that read files beside the global config, such as
            // CyraVo's ws_settings.ini, look in Dir.
            ws.PathToGlobalConfig = _StandIn.Dir;
            return ws;
        }

        // Each type: the date the stand-in holds for the known card (cards.csv: 2027-09-30) in the form the
        // client hands on, and the client's own result for a card the service does not know.
        [Theory]
        [InlineData(WebServiceTypes.QUATALIN, "30.09.2027", "")]
        [InlineData(WebServiceTypes.VelsatoUnicard, "30.09.2027", "")]
        [InlineData(WebServiceTypes.UniCardV2, null, "ANCARDUNKNOWN")]
        [InlineData(WebServiceTypes.CampusCard, "30.09.2027", "")]
        [InlineData(WebServiceTypes.UniGarmeza, "30.09.2027", "")]
        [InlineData(WebServiceTypes.AlroTia, "30.09.2027", "")]
        [InlineData(WebServiceTypes.StudierendenAusweis, "30.09.2027", "")]
        [InlineData(WebServiceTypes.RewriteService, "30.09.", "")]
        [InlineData(WebServiceTypes.DbSvc, "30.09.2027", "CARDERROR")]
        [InlineData(WebServiceTypes.SoldaVia, "30.09.2027", "")]
        [InlineData(WebServiceTypes.FENTAZA, "30.09.2027", "")]
        [InlineData(WebServiceTypes.Tallerio, "30.09.2027", "")]
        [InlineData(WebServiceTypes.WELTARIO, "30.09.2027", "CARDERROR")]
        [InlineData(WebServiceTypes.Ixnetia, "30.09.2027", "")]
        [InlineData(WebServiceTypes.Paycaso, "30.09.2027", "")]
        public void ValidDateFromTheService(WebServiceTypes type, string date, string notFound)
        {
            BasicWebService ws = Create(type);
            // A null date means the client returns a culture-formatted date, so the expected value
            // uses the runner's short date format instead of a fixed string.
            Assert.Equal(date ?? new DateTime(2027, 9, 30).ToShortDateString(), ws.GetValidDateString(Known));
            // Most clients return an empty string for an unknown card; DbSvc and WELTARIO return
            // CARDERROR and UniCardV2 returns ANCARDUNKNOWN.
            Assert.Equal(notFound, ws.GetValidDateString(Unknown));
            // Checked after the unknown-card call, so a not-found answer must still be one the
            // client could parse.
            Assert.NotEqual(-1, ws.ErrorCode);   // -1: the client's "Unkown Error" (an answer it could not read)
        }

        // A service that cannot be reached is a system error to retry, not an empty date that marks the card invalid.
        [Theory]
        [InlineData(typeof(WebServiceCampusCard))]
        [InlineData(typeof(WebServiceRewriteService))]
        public void UnreachableServiceIsASystemError(Type type)
        {
            // Creates the client through its (url, user, password) constructor; nothing listens on
            // loopback port 1, so the connection fails.
            var ws = (BasicWebService)Activator.CreateInstance(type, "http://127.0.0.1:1/", "terminal", "secret");
            Assert.Equal("SYSTEMERROR", ws.GetValidDateString(Known));
        }

        // The editor (VelleRix's Main) stores the type and search field by name; the service switches on its own
        // names. A name the editor writes must come back as the member the service's switch takes.
        [Theory]
        [InlineData("UniCardServiceV2", WebServiceTypes.UniCardV2)]
        [InlineData("CyraVo", WebServiceTypes.CyraVo)]
        public void ConfigCarriesTheServiceType(string editorName, WebServiceTypes serviceReads)
        {
            string file = Path.Combine(_StandIn.Dir, editorName + ".xml");
            var conf = new VELSATO.Files.VELSATO_GlobalConfig();
            // The editor's name is parsed case-insensitively; the read-back assertion requires
            // "UniCardServiceV2" to end up as UniCardV2.
            conf.WebServiceConfig.WebServiceType = (WebServiceTypes)Enum.Parse(typeof(WebServiceTypes), editorName, true);
            // The lowercase field name must come back as ChipID once the file is written and read
            // again.
            conf.ValidationAppConfig.ValidationDataLink.DatabaseField = (CardByIDRequestType)Enum.Parse(typeof(CardByIDRequestType), "chipIDField", true);
            // WriteToFile reports success with 0.
            Assert.Equal(0, conf.WriteToFile(file));
            var read = new VELSATO.Files.VELSATO_GlobalConfig();
            read.ReadFromFile(file);
            Assert.Equal(serviceReads, read.WebServiceConfig.WebServiceType);
            Assert.Equal(CardByIDRequestType.ChipID, read.ValidationAppConfig.ValidationDataLink.DatabaseField);
        }

        // CyraVo logs in with the OAuth client of ws_settings.ini (beside the GlobalConfig), answers "OK" and
        // hands the validity (MM/YY) on in the query data.
        [Fact]
        public void CyraVoLogsInAndReadsTheCard()
        {
            // Both the token endpoint and the card service point at the local server, under
            // "oauth/token" and "ucard/".
            File.WriteAllText(Path.Combine(_StandIn.Dir, "ws_settings.ini"), "[ucardService]\noauth_server_url=" + _StandIn.Url
                + "oauth/token\nclientid=terminal\nsecret=secret\nscope=terminal\nucardservice_server_url=" + _StandIn.Url
                + "ucard/\nversion=V1\n");
            BasicWebService ws = Create(WebServiceTypes.CyraVo);
            Assert.Equal("OK", ws.GetValidDateString(Known));
            // The 2027-09-30 validity is handed on as MM/YY, giving "09/27".
            Assert.Equal("09/27", ws.QueryData.Find(i => i.Name == "studyValidityDate").Value);
            Assert.Equal("ANCARDEXIT", ws.GetValidDateString(Unknown));
        }

        // A first start (no ws_settings.ini beside the config) writes the template and calls its placeholder
        // URLs; a proxy on loopback takes the token request.
        [Fact]
        public void CyraVoFirstStartUsesTheSettingsTemplate()
        {
            BasicWebService ws = Create(WebServiceTypes.CyraVo);
            // A new empty subfolder, so the ws_settings.ini written by the other CyraVo test is
            // not found and the template is written instead.
            ws.PathToGlobalConfig = Directory.CreateDirectory(Path.Combine(_StandIn.Dir, "first")).FullName;
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            IWebProxy old = WebRequest.DefaultWebProxy;
            // Replaces the process-wide default proxy; the finally block restores it so other
            // tests are unaffected.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
            try
            {
                // Captures only the first request line; for an https URL the client first sends
                // CONNECT host:443 to the proxy.
                var asked = Task.Run(() => { using (var c = proxy.AcceptTcpClient()) return new StreamReader(c.GetStream()).ReadLine(); });
                // The proxy never answers, so the token request fails and the client reports
                // SYSTEMERROR.
                Assert.Equal("SYSTEMERROR", ws.GetValidDateString(Known));
                // Waits up to five seconds for the proxy to receive a request.
                Assert.True(asked.Wait(5000));
                // The host is the template's placeholder, which shows the client really read the
                // freshly written template.
                Assert.StartsWith("CONNECT oauthserver-base-url:443 ", asked.Result);
            }
            finally
            {
                WebRequest.DefaultWebProxy = old;
                proxy.Stop();
            }
        }

        // SoldaVia hands its answer on as one record with all the answer's fields.
        [Fact]
        public void SoldaViaAnswerIsOneRecord()
        {
            BasicWebService ws = Create(WebServiceTypes.SoldaVia);
            ws.GetValidDateString(Known);
            // Single throws unless exactly one record was produced.
            Assert.Single(ws.QueryResults.Records);
            // The date field of the answer appears among the query fields in the service's own
            // date format.
            Assert.Equal("30.09.2027", ws.QueryData.Find(i => i.Name == "staZEILE5").Value);
        }

        // A search clause with no quoted number names no person: the client looks none up (not person 0).
        [Fact]
        public void VelrenexPersonSearchNeedsAQuotedNumber()
        {
            string url = "http://127.0.0.1:" + StubProcess.FreePort() + "/";
            var service = new HttpListener();
            service.Prefixes.Add(url);
            service.Start();
            // Answers every request with the same SOAP response, whose escaped person XML holds a
            // name but no number.
            Task.Run(() =>
            {
                while (service.IsListening)
                {
                    HttpListenerContext c = service.GetContext();
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                        + "<soap:Body><getPersonResponse xmlns=\"http://ralredor.example/velrenex\"><return>&lt;person&gt;&lt;name&gt;Muster&lt;/name&gt;&lt;/person&gt;"
                        + "</return></getPersonResponse></soap:Body></soap:Envelope>");
                    c.Response.ContentType = "text/xml; charset=utf-8";
                    c.Response.OutputStream.Write(answer, 0, answer.Length);
                    c.Response.Close();
                }
            });
            try
            {
                var ws = new WebServiceUniGarmeza(url, "terminal", "secret");
                // Succeeds because the number comes from the quoted value in the clause, not from
                // the answer.
                Assert.True(ws.GetPersonData("nr = '4711'"));
                Assert.Equal("4711", ws.QueryData.Find(i => i.Name == "matriculationNumber").Value);
                // Without quotes no number is found, so the lookup fails and QueryData is left
                // null.
                Assert.False(ws.GetPersonData("nr = 4711"));
                Assert.Null(ws.QueryData);
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void PaycasoLoginRefused()
        {
            // A refused login counts as a card error, not as a system error to retry.
            Assert.Equal("CARDERROR", Create(WebServiceTypes.Paycaso, "wrong").GetValidDateString(Known));
        }

        [Theory]
        [InlineData(WebServiceTypes.StudierendenAusweis)]
        [InlineData(WebServiceTypes.Tallerio)]
        public void SetValidationDoneConfirmsTheToken(WebServiceTypes type)
        {
            BasicWebService ws = Create(type);
            // This call obtains the token that SetValidationDone confirms next; without it there
            // is nothing for the server to accept.
            ws.GetValidDateString(Known);
            // The stand-in confirms only a token it handed out with the card's validation data.
            Assert.True(ws.SetValidationDone(Known));
        }
    }
}
