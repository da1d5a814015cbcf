/*
 * Runs the status-monitoring service in-process against a throwaway MariaDB and checks it only
 * from outside. UDP datagrams in the printers' XML format go to each device's port. The embedded
 * web server is read over HTTP: pages, /json, /license, /load and images. Fake SNMP power strips,
 * a TCP listener and a Python stub capture reset traffic, and the net-snmp command-line tools
 * query the SNMP agent. SySanDbFixture starts the database once for the class and kills it
 * afterwards; most tests build their own config through Start and stop the service in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using VELSATO.Application;
using VELSATO.Application.Powersupply;
using VELSATO.Crypto;
using Xunit;

namespace VELSATO.Tests
{
    /// <summary>Starts MariaDB on 127.0.0.1:3316 (db/start-mariadb.sh) and points unixODBC at db/odbc.ini.</summary>
    public class SySanDbFixture : IDisposable
    {
        /// <summary>
        /// Per process, so two test runs on one machine get separate database folders; the same
        /// path goes to the start script and is later searched for mariadb.pid.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "sysan-test-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// The folder the service assembly was loaded from, taken from its CodeBase URI; the db
        /// scripts and odbc.ini are expected in its db subfolder.
        /// </summary>
        public readonly string Bin = Path.GetDirectoryName(new Uri(typeof(sySanService).Assembly.CodeBase).LocalPath);

        public SySanDbFixture()
        {
            // Run throws on a nonzero exit code, so a failing start script fails the fixture, and
            // with it every test in the class, before any service starts.
            SySanTests.Run("bash", "\"" + Path.Combine(Bin, "db", "start-mariadb.sh") + "\" \"" + Dir + "\"");
            // Set for the whole test process, so unixODBC in every service started afterwards
            // looks up its data sources in this odbc.ini.
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(Bin, "db", "odbc.ini"));
        }

        public void Dispose()
        {
            // The server writes its process id here; the file disappearing is taken as the server
            // having shut down.
            string pid = Path.Combine(Dir, "mariadb.pid");
            // Errors are swallowed so a server that never started or has already exited does not
            // turn cleanup into a failure.
            try { SySanTests.Run("kill", File.ReadAllText(pid).Trim()); } catch { }
            // Waits up to 100 × 100 ms = 10 s for the pid file to vanish before the data folder is
            // deleted.
            for (int i = 0; i < 100 && File.Exists(pid); i++) Thread.Sleep(100);
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, which matters here
    /// because they share the registry licence key and port 161.
    /// </summary>
    [Collection("sySan licence")]
    public class SySanTests : IClassFixture<SySanDbFixture>
    {
        /// <summary>
        /// Exposes the protected service entry points, so a test can start the service in-process
        /// with a config path as its only argument and stop it again.
        /// </summary>
        private class Service : sySanService
        {
            public void Start(string cfg) { OnStart(new[] { cfg }); }
            public void Stop() { OnStop(); }
            /// <summary>
            /// Reads the base class's private _Infos list by reflection; the list object itself is
            /// returned, so a test can change a device's fields such as LastContact and the service
            /// sees the change.
            /// </summary>
            public List<SystemInfo> Infos { get { return (List<SystemInfo>)typeof(sySanService).GetField("_Infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }
        }

        private readonly SySanDbFixture _Db;
        /// <summary>
        /// Climbs from the build folder towards the root until the solution file appears, giving
        /// the repository root where the Python stubs live; at the root GetDirectoryName yields
        /// null and Path.Combine throws, so the walk cannot loop forever.
        /// </summary>
        private string Repo
        {
            get
            {
                string repo = _Db.Bin;
                while (!File.Exists(Path.Combine(repo, "VELSATO.slnx"))) repo = Path.GetDirectoryName(repo);
                return repo;
            }
        }
        public SySanTests(SySanDbFixture db) { _Db = db; }

        /// <summary>
        /// Runs a program without a shell, returns its stdout and throws on a nonzero exit; stdout
        /// is read to the end before WaitForExit so a chatty child cannot block on a full pipe.
        /// </summary>
        internal static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string o = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(file + " " + args + " exited with " + p.ExitCode);
            return o;
        }

        /// <summary>
        /// One device entry: a terminal in Hall on the given UDP port, with a resetter of the given
        /// mode at ip that switches ports 1 and 2.
        /// </summary>
        private static ConnectionMap Dev(string name, int udp, IP_Powersupply.ResetModes mode = IP_Powersupply.ResetModes.None, string ip = "127.0.0.1")
        {
            var m = new ConnectionMap { Name = name, Location = "Hall", UdpPort = udp.ToString(), Type = SystemInfo.SystemType.TerminalT2 };
            m.Resetter.Mode = mode;
            m.Resetter.IP = ip;
            m.Resetter.Ports = new[] { 1, 2 };
            return m;
        }

        private Service Start(int web, bool stats, bool snmp, params ConnectionMap[] devs)
        {
            var cfg = new sySanCfg { WebServerPort = web, UdpBindAddress = "127.0.0.1", ShowCardStats = stats, SNMPServer = snmp };
            cfg.DevMap.AddRange(devs);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            cfg.WriteToFile(file);
            var s = new Service();
            s.Start(file);
            return s;
        }

        /// <summary>
        /// With c given, the datagram leaves from c's socket so a reply can be received on c;
        /// otherwise the temporary socket on an ephemeral port sends it.
        /// </summary>
        private static void SendUdp(int port, string xml, UdpClient c = null)
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                byte[] b = Encoding.UTF8.GetBytes(xml);
                (c ?? u).Send(b, b.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        /// <summary>
        /// Sends a GET, or a POST with post as the body; each WebException is retried after 250 ms
        /// while i is below 20, giving a starting server about 5 s, and the 21st failure
        /// propagates.
        /// </summary>
        private static string Get(int port, string path, string post = null)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var w = new WebClient())
                        return post == null ? w.DownloadString("http://127.0.0.1:" + port + path)
                                            : w.UploadString("http://127.0.0.1:" + port + path, post);
                }
                catch (WebException) when (i < 20) { Thread.Sleep(250); }
            }
        }

        /// <summary>
        /// Parses /json as an array of device objects and returns the one whose Name matches, or
        /// null when none does.
        /// </summary>
        private static Dictionary<string, object> Json(int port, string name)
        {
            var list = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(Get(port, "/json"));
            return list.Find(d => (string)d["Name"] == name);
        }

        /// <summary>
        /// Polls every 250 ms for at most 40 tries (about 10 s), then asserts once more, so a
        /// timeout ends as an assertion failure.
        /// </summary>
        private static void WaitFor(Func<bool> cond)
        {
            for (int i = 0; i < 40 && !cond(); i++) Thread.Sleep(250);
            Assert.True(cond());
        }

        [Fact]
        public void ServiceStartsUnderMonoServiceAndWritesMissingConfig()
        {
            // A fresh folder without a config file, so the service has to create sySanCfg.xml
            // itself.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string cfg = Path.Combine(dir, "sySanCfg.xml");
            var psi = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(dir, "lock") + " \""
                + new Uri(typeof(sySanService).Assembly.CodeBase).LocalPath + "\" " + cfg) { UseShellExecute = false };
            // Lets Mono resolve Windows-style paths case-insensitively and with backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var p = Process.Start(psi);
            try
            {
                // Waits for the closing root tag, not just the file, so the content is not checked
                // while the service is still writing it.
                WaitFor(() => File.Exists(cfg) && File.ReadAllText(cfg).Contains("</sySanCfg>"));
                // 8181 is the port written into a new config, which is why the page is then
                // fetched on 8181.
                Assert.Contains("<WebServerPort>8181</WebServerPort>", File.ReadAllText(cfg));
                Assert.Contains("No License found!", Get(8181, "/"));
            }
            finally
            {
                // SIGTERM lets mono-service run the service's stop path; the process must exit
                // within 10 s.
                Run("kill", "-TERM " + p.Id);
                Assert.True(p.WaitForExit(10000));
            }
        }

        [Fact]
        public void UdpMessagesUpdateDevicesAndLicenseRequestIsAnswered()
        {
            var s = Start(18101, false, false, Dev("T1", 58101), Dev("T2", 58102));
            try
            {
                SendUdp(58101, "<printerMessage ID=\"T1\"><event>Ready</event><EPS3_STATE>80</EPS3_STATE><error>Paper jam</error></printerMessage>");
                SendUdp(58102, "<printerMessage ID=\"T2\"><event>CardEntered</event><EPS3_FW>1.2</EPS3_FW></printerMessage>");
                // Both devices count as online once their first message has been handled.
                WaitFor(() => (bool)Json(18101, "T1")["Online"] && (bool)Json(18101, "T2")["Online"]);
                var t1 = Json(18101, "T1");
                Assert.Equal("Ready", t1["ValidationState"]);
                // The state text 80 comes back as 128 (0x80), so it is read as hexadecimal.
                Assert.Equal(128, Convert.ToInt32(t1["PrinterState"]));
                // The error text is stored with a trailing timestamp after " @ ".
                Assert.StartsWith("Paper jam @ ", (string)t1["ErrorMessage"]);
                // The firmware shows the EP prefix in front of the sent version 1.2.
                Assert.Equal("EP1.2", Json(18101, "T2")["Firmware"]);

                // silent for more than 60 s: offline
                s.Infos.Find(i => i.Name == "T1").LastContact = DateTime.Now.AddSeconds(-61);
                // Read without waiting or sending anything: the online flag in /json follows
                // LastContact at the time of the request.
                Assert.False((bool)Json(18101, "T1")["Online"]);
                Assert.True((bool)Json(18101, "T2")["Online"]);

                using (var c = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    // Receive throws after 5 s instead of hanging the test when no answer comes.
                    c.Client.ReceiveTimeout = 5000;
                    SendUdp(58101, "<printerMessage ID=\"T1\"><event>_License</event></printerMessage>", c);
                    IPEndPoint from = null;
                    string answer = Encoding.UTF8.GetString(c.Receive(ref from));
                    // The reply is the device id and the sender's address joined by '@', encrypted
                    // with that address as the key, and sent back to the requesting socket.
                    Assert.Equal(Encryption.EncryptString("T1@127.0.0.1", "127.0.0.1"), answer);
                }
                Assert.Contains("License drawn on port[:58101] by T1 on IP: 127.0.0.1!", Get(18101, "/license"));
            }
            finally { s.Stop(); }
        }

        [Fact]
        public void WebPagesShowTilesJsonLicenseLoadAndImages()
        {
            var s = Start(18102, false, false, Dev("Gate1", 58111, IP_Powersupply.ResetModes.LINDY_IPowerStrip4v2));
            try
            {
                SendUdp(58111, "<printerMessage ID=\"Gate1\"><event>Ready</event></printerMessage>");
                WaitFor(() => (bool)Json(18102, "Gate1")["Online"]);
                // width=200 sets the tile width in the generated HTML, as the style attribute
                // checked next shows.
                string index = Get(18102, "/?width=200");
                Assert.Contains("<div style=\"width: 200px;\" class=\"Terminal TerminalT2\" ><h2>Gate1</h2>", index);
                Assert.Contains("GOOD.png", index);
                Assert.Contains("name=\"device\" value=\"Gate1\"", index);
                Assert.Contains("<h1>No License found!</h1>", index);
                Assert.Contains("<h2>License View</h2>", Get(18102, "/license"));
                Assert.Contains("<h2>Terminal Load View</h2>", Get(18102, "/load"));
                using (var w = new WebClient())
                {
                    // Images are served under /http/www/; the PNG is checked by its content type
                    // and by its first byte, 0x89, which starts every PNG file.
                    byte[] png = w.DownloadData("http://127.0.0.1:18102/http/www/GOOD.png");
                    Assert.Equal("image/png", w.ResponseHeaders["Content-Type"]);
                    Assert.Equal(0x89, png[0]);
                }
            }
            finally { s.Stop(); }
        }

        [Fact]
        public void ResetPostReachesEachResetter()
        {
            // Two fake power strips on loopback addresses of their own; each resetter IP reaches
            // only its own listener.
            UdpClient strip = Listen("127.0.0.2"), din = Listen("127.0.0.3");
            var printer = new TcpListener(IPAddress.Parse("127.0.0.5"), 50021);
            printer.Start();
            // Receive throws after 5 s, so a reset that sends nothing fails the test instead of
            // hanging it.
            strip.Client.ReceiveTimeout = din.Client.ReceiveTimeout = 5000;
            var xport = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Repo, "stubs", "xport", "xport_responder.py") + "\" 127.0.0.4") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            Assert.Equal("READY xport 127.0.0.4", xport.StandardOutput.ReadLine());
            // One device per resetter mode, each pointing its resetter at the matching stub
            // address.
            var s = Start(18103, false, false,
                Dev("Strip", 58121, IP_Powersupply.ResetModes.LINDY_IPowerStrip4v2, "127.0.0.2"),
                Dev("Din (2)", 58122, IP_Powersupply.ResetModes.LINDY_IPowerControl4_DINs, "127.0.0.3"),
                Dev("XPort", 58123, IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply, "127.0.0.4"),
                Dev("Printer", 58124, IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply_Printer, "127.0.0.5"));
            try
            {
                IPEndPoint from = null;
                // A reset is a form POST to / naming the device; the response body is not checked.
                Get(18103, "/", "action=reset&device=Strip");
                // configure (column 7) for ports 1 and 2, then switch off (column 3, value 0)
                var sets = Enumerable.Range(0, 4).Select(i => strip.Receive(ref from)).ToList();
                // Contains over the list accepts the datagrams in any order; only the first one is
                // checked by position.
                Assert.Contains(sets, b => Hex(b).Contains("2B0601040181DE5B2B01030102010301" + "020100"));
                Assert.Contains(sets, b => Hex(b).Contains("2B0601040181DE5B2B01030102010702" + "020106"));
                Assert.Contains("040770726976617465A3", Hex(sets[0])); // community "private", SetRequest

                Get(18103, "/", "action=reset&device=Din+%282%29"); // as a browser encodes the name
                var dinSets = Enumerable.Range(0, 4).Select(i => din.Receive(ref from)).ToList();
                Assert.Contains(dinSets, b => Hex(b).Contains("2B0601040181DE5B2401030102010302" + "020100"));

                Get(18103, "/", "action=reset&device=XPort");
                // outputs 0 and 1 on, 2 off, then output 0 pulsed off
                Assert.Equal("PINS state=0x01|PINS state=0x03|PINS state=0x03|PINS state=0x02|PINS state=0x03",
                    string.Join("|", Enumerable.Range(0, 5).Select(i => xport.StandardOutput.ReadLine())));

                Get(18103, "/", "action=reset&device=Printer");
                // AcceptTcpClient blocks until the service connects; its first three bytes must
                // equal the expected escape sequence.
                using (var c = printer.AcceptTcpClient())
                {
                    byte[] buf = new byte[3];
                    c.GetStream().Read(buf, 0, 3);
                    Assert.Equal("\u001b%r", Encoding.ASCII.GetString(buf));
                }
            }
            finally { s.Stop(); strip.Close(); din.Close(); printer.Stop(); xport.Kill(); }
        }

        // the power strips' SNMP port, shared with the service's agent on all addresses
        private static UdpClient Listen(string ip)
        {
            var u = new UdpClient();
            u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            u.Client.Bind(new IPEndPoint(IPAddress.Parse(ip), 161));
            return u;
        }

        /// <summary>
        /// BitConverter gives "0A-FF" for the bytes 0x0A, 0xFF; removing the dashes yields "0AFF",
        /// the uppercase form the expected strings use.
        /// </summary>
        private static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }

        [Fact]
        public void SnmpAgentAnswersSnmpgetAndSnmpwalk()
        {
            var s = Start(18104, false, true, Dev("Snmp1", 58131));
            try
            {
                // The OID the test expects to carry the first device's name.
                string oid = SNMP_Agent.STR_MIB_BASE + ".2.2.1.2.0";
                // the first request makes the service register its devices
                Run("snmpget", "-v1 -c public -r5 127.0.0.1 1.3.6.1.2.1.1.5.0"); // retried while the agent starts
                // -r0 turns retries off now that the agent is known to answer.
                Assert.Contains("STRING: \"Snmp1\"", Run("snmpget", "-v1 -c public -r0 127.0.0.1 " + oid));
                string walk = Run("snmpwalk", "-v1 -c public -r0 127.0.0.1 " + SNMP_Agent.STR_MIB_BASE);
                Assert.Contains(".2.1.0 = INTEGER: 1", walk);
                Assert.Contains(".2.2.1.6.0 = STRING: \"TerminalT2\"", walk);
                Assert.Contains("sySan SNMP Agent", Run("snmpget", "-v1 -c public -r0 127.0.0.1 1.3.6.1.2.1.1.1.0"));
                // a get answers with the values refreshed for it: the device now online
                SendUdp(58131, "<printerMessage ID=\"Snmp1\"><event>Ready</event></printerMessage>");
                WaitFor(() => s.Infos[0].Online);
                // The same OID branch now reports the device online as the string True.
                Assert.Contains("STRING: \"True\"", Run("snmpget", "-v1 -c public -r0 127.0.0.1 " + SNMP_Agent.STR_MIB_BASE + ".2.2.1.3.0"));
            }
            finally { s.Stop(); }
        }

        [Fact]
        public void CardEventIsStoredAndCounted()
        {
            // The name carries the process id, so the counted events belong to this run's device.
            string name = "Stats" + Process.GetCurrentProcess().Id;
            // Card statistics on, so card events are stored and counted.
            var s = Start(18105, true, false, Dev(name, 58141));
            try
            {
                SendUdp(58141, "<printerMessage ID=\"" + name + "\"><event>CardEntered</event></printerMessage>");
                SendUdp(58141, "<printerMessage ID=\"" + name + "\"><event>CardEntered</event></printerMessage>");
                // Both datagrams must be counted; the 24-hour count equals the total because both
                // events are new.
                WaitFor(() => Convert.ToInt32(Json(18105, name)["CardsProcessedAll"]) == 2);
                Assert.Equal(2, Convert.ToInt32(Json(18105, name)["CardsProcessed24h"]));
                Assert.Contains("Cards Processed: 2", Get(18105, "/"));
            }
            finally { s.Stop(); }
        }

        [Fact]
        public void ForgedLicenseIsRefused()
        {
            // Stores a key that is not a valid licence before the service starts, so startup sees
            // it.
            License.License.SetRegistryLicenseKey("Zm5tD6LqJEepI1Vdh5H=", 2);
            var s = Start(18106, false, false, Dev("Lic1", 58151));
            try
            {
                string[] ids; bool trial; string msg;
                License.License.CheckLicense(out ids, out trial, out msg);
                Assert.Equal("No valid license found!", msg);
                // Without a valid licence no devices are published, so /json is an empty array.
                Assert.Equal("[]", Get(18106, "/json"));
                // no UDP server is bound on the device's port
                new UdpClient(new IPEndPoint(IPAddress.Loopback, 58151)).Close();
            }
            finally
            {
                s.Stop();
                // Removes the key again for later tests; false means no exception when the subtree
                // is absent.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\{6E1D9D76-DE95-4013-BD9D-7B9EBB08AC65}", false);
            }
        }

        [Fact]
        public void LicenseServerRefuses()
        {
            var p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Repo, "stubs", "LicenseServer", "licsvr.py") + "\" 52012") { UseShellExecute = false });
            try
            {
                var svr = new VELSATO.WebService.LicSvr.LicenseServer { Url = "http://127.0.0.1:52012/LicenseServer/service" };
                Exception x = null;
                // Connection errors while the stub starts are retried every 250 ms, up to 20
                // tries; the loop stops at the first SoapException, which means the server
                // answered with a fault.
                for (int i = 0; i < 20 && !(x is System.Web.Services.Protocols.SoapException); i++)
                {
                    try { svr.GetLicense("user", "pw", 2, true, "hw", "VELSATO sySan"); } catch (Exception e) { x = e; Thread.Sleep(250); }
                }
                Assert.IsAssignableFrom<System.Web.Services.Protocols.SoapException>(x);
                Assert.Contains("License refused", x.Message);
            }
            finally { p.Kill(); }
        }
    }
}
