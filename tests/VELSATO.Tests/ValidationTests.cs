/*
 * Drives the card validation terminal end to end. Each test writes the example GlobalConfig.xml
 * with text replacements into its own folder and runs MainApplication in-process, or
 * ValidationService.exe under mono-service, against Python emulators of printers, readers, a web
 * service, an SMTP server and a resetter. ValidationDbFixture starts MariaDB loaded with the
 * validation schema, PcscFixture supplies emulated PC/SC readers for CardCycle's chips, and
 * UdpListener records status datagrams. A cycle waits for the front slot to be armed, inserts a
 * card and waits for its ejection; then print lines, database rows or logs are asserted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Validation;
using Xunit;

namespace VELSATO.Tests
{
    /// <summary>
    /// The validation card database: MariaDB on 127.0.0.1:3317 (src/sySan/db/start-mariadb.sh with
    /// src/ValidationService/db/validation.sql), unixODBC pointed at the DSNs of src/sySan/db/odbc.ini.
    /// </summary>
    public class ValidationDbFixture : IDisposable
    {
        /// <summary>
        /// Per process, so two runs do not share a data folder or socket.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "validation-db-" + Process.GetCurrentProcess().Id);

        public ValidationDbFixture()
        {
            string db = Path.Combine(StubProcess.Root, "src");
            // The extra argument puts this server on port 3317, apart from the sySan fixture's
            // server.
            ValidationTests.Run("bash", "\"" + Path.Combine(db, "sySan", "db", "start-mariadb.sh") + "\" \"" + Dir + "\" 3317");
            // bash -c is needed for the input redirection; the schema is loaded as root through
            // the server's Unix socket, and --no-defaults keeps option files on the machine out of
            // it.
            ValidationTests.Run("bash", "-c \"mariadb --no-defaults -S '" + Dir + "/mariadb.sock' -uroot < '" + Path.Combine(db, "ValidationService", "db", "validation.sql") + "'\"");
            // Process-wide, so unixODBC in every MainApplication started later finds these data
            // sources.
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(db, "sySan", "db", "odbc.ini"));
        }

        /// <summary>
        /// -N drops the column header, so a one-value query yields just the value, e.g. "1"; the
        /// query sits inside double quotes on the command line, so it may use single quotes only.
        /// </summary>
        public string Sql(string query)
        {
            return ValidationTests.Run("mariadb", "--no-defaults -N -S " + Dir + "/mariadb.sock -uroot validation -e \"" + query + "\"").Trim();
        }

        public void Dispose()
        {
            // Errors are ignored so a server that already exited cannot fail cleanup; the data
            // folder stays in place.
            try { ValidationTests.Run("kill", File.ReadAllText(Path.Combine(Dir, "mariadb.pid")).Trim()); } catch { }
        }
    }

    /// <summary>The terminal's jobs through Validation.MainApplication and ValidationService.exe.</summary>
    [Collection("pcsc")]
    public class ValidationTests : IClassFixture<ValidationDbFixture>, IDisposable
    {
        private readonly PcscFixture _Pcsc;
        private readonly ValidationDbFixture _Db;
        private readonly string _Dir;

        public ValidationTests(PcscFixture pcsc, ValidationDbFixture db)
        {
            _Pcsc = pcsc;
            _Db = db;
            // xUnit creates a new instance per test, so each test gets a fresh GUID-named folder
            // for configs, logs and links, deleted again in Dispose.
            _Dir = Path.Combine(Path.GetTempPath(), "validation-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_Dir, true); } catch { }
        }

        /// <summary>
        /// Returns stdout without checking the exit code, so a failing command shows only as
        /// missing output.
        /// </summary>
        public static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string o = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return o;
        }

        /// <summary>Writes the example GlobalConfig.xml with its log in the test folder and the given replacements.</summary>
        private string Config(string name, params string[] replace)
        {
            string xml = File.ReadAllText(Path.Combine(StubProcess.Root, "src", "ValidationService", "GlobalConfig.xml"));
            // Each config logs to <name>.log in the test folder, which Log reads back.
            xml = xml.Replace("/tmp/ValidationLog.txt", Path.Combine(_Dir, name + ".log"));
            // replace holds search and replacement pairs applied in order to every occurrence; an
            // odd trailing element is ignored and a search text not in the file changes nothing,
            // e.g. ("<A>false</A>", "<A>true</A>") flips one setting.
            for (int i = 0; i + 1 < replace.Length; i += 2)
                xml = xml.Replace(replace[i], replace[i + 1]);
            string path = Path.Combine(_Dir, name + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Polls every 100 ms until ok holds or ms have passed (20 s by default) and returns one
        /// last evaluation, so a condition met right at the deadline still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> ok, int ms = 20000)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (!ok() && DateTime.Now < until) Thread.Sleep(100);
            return ok();
        }

        private string Log(string name)
        {
            string f = Path.Combine(_Dir, name + ".log");
            // Returns "" while the log does not exist yet, which makes Contains checks simply fail
            // until it does.
            if (!File.Exists(f)) return "";
            // FileShare.ReadWrite because the running application still holds the log open for
            // writing.
            using (var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(s, Encoding.Default).ReadToEnd();
        }

        /// <summary>Inserts a card into the emulated EasyPrinter with the given chip on the PC/SC reader and waits for its ejection.</summary>
        private void CardCycle(StubProcess emu, string uid)
        {
            // The chip with this uid stays on the emulated PC/SC reader for exactly one cycle.
            Process card = _Pcsc.InsertCard("mifare", uid);
            try
            {
                // the terminal is ready when it has armed the front slot once more than cards came in
                Assert.True(WaitFor(() => emu.Lines.FindAll(l => l == "FEED front").Count > emu.Lines.FindAll(l => l == "CARD inserted").Count));
                // Counted before the insert, so the wait below needs an ejection newer than all
                // earlier ones; otherwise a second cycle would pass on the first card's ejection.
                int ejected = emu.Lines.FindAll(l => l == "CARD ejected").Count;
                emu.Send("insert");
                // Processing a card can take longer than arming, hence 30 s.
                Assert.True(WaitFor(() => emu.Lines.FindAll(l => l == "CARD ejected").Count > ejected, 30000));
                emu.Send("take");
            }
            finally
            {
                // Runs even after a failed assertion, so the next cycle never finds this chip
                // still present.
                PcscFixture.Remove(card);
            }
        }

        /// <summary>Collects the terminal's UDP status messages on 127.0.0.1:58020 (the status server of the example config).</summary>
        private sealed class UdpListener : IDisposable
        {
            /// <summary>
            /// The port is fixed, so only one listener can exist at a time; Dispose frees it.
            /// </summary>
            private readonly UdpClient _Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 58020));
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

            public UdpListener()
            {
                // Receive blocks on a background thread; closing the socket in Dispose makes it
                // throw, and the empty catch ends the thread.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            IPEndPoint from = null;
                            string m = Encoding.UTF8.GetString(_Udp.Receive(ref from));
                            // Locked because Has reads the list on the test thread while this
                            // thread adds to it.
                            lock (Messages) Messages.Add(m);
                        }
                    }
                    catch { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Matches a substring anywhere in any datagram received so far.
            /// </summary>
            public bool Has(string text) { lock (Messages) return Messages.Exists(m => m.Contains(text)); }

            public void Dispose() { _Udp.Close(); }
        }

        [Fact]
        public void EasyPrinterTcpCardCyclePrintsDateFromDatabaseAndShowsTexts()
        {
            using (var udp = new UdpListener())
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020"))
            {
                // the printer's TFT display: a configured waiting text (lines split at '|') and the standard texts otherwise
                var app = new MainApplication(Config("easy", "<UserDisplay>false</UserDisplay>", "<UserDisplay>true</UserDisplay>",
                    "<UserDisplayType>DISPLAY_DATE</UserDisplayType>", "<UserDisplayType>T2Display</UserDisplayType>",
                    "<TextWaitForCard />", "<TextWaitForCard>Bitte Ausweis|einstecken</TextWaitForCard>"));
                app.Start();
                try
                {
                    CardCycle(emu, "04A1B2C3");
                    Assert.Contains(emu.Lines, l => l == "TEXT x=30 y=650 font=C landscape=1 rotate=0 '31.12.2027'");
                    // A successful lookup marks the card as validated in its database row.
                    Assert.Equal("1", _Db.Sql("SELECT validated_at IS NOT NULL FROM cards WHERE card_id = '04A1B2C3'"));
                    // a card the database does not know: the configured "invalid" text at the invalid-text position
                    CardCycle(emu, "04FFFFFF");
                    Assert.Contains(emu.Lines, l => l == "TEXT x=4 y=452 font=C landscape=1 rotate=1 'ung\u00fcltig'");
                    // The waiting text and the standard processing texts all reached the display
                    // during the two cycles.
                    foreach (string text in new[] { "Bitte Ausweis", "einstecken", "Karte wird", "gelesen...", "gedruckt..." })
                        Assert.Contains("TFT TEXT '" + text + "'", emu.Lines);
                    // the status server heard the cycle
                    foreach (string ev in new[] { "waitForCard", "cardEntered", "cardProcessing", "cardFinished", "<EPS3_STATE>" })
                        Assert.True(udp.Has(ev), ev);
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        /// <summary>With WindowsFont the card is printed as the bitmap CardCreator draws from valid.xsd (notvalid.xsd for an unknown card) beside GlobalConfig.xml.</summary>
        [Fact]
        public void EasyPrinterWindowsFontPrintsTheCardCreatorLayout()
        {
            // The layouts must lie beside the config, which Config writes into the test folder.
            foreach (string xsd in new[] { "valid.xsd", "notvalid.xsd" })
                File.Copy(Path.Combine(StubProcess.Root, "src", "ValidationService", xsd), Path.Combine(_Dir, xsd));
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020"))
            {
                // WindowsFont renders the card as a bitmap instead of printer text commands.
                var app = new MainApplication(Config("winfont", "<WindowsFont>false</WindowsFont>", "<WindowsFont>true</WindowsFont>"));
                app.Start();
                try
                {
                    // Parses the text after the third '=' of the newest PRINT line, so that value
                    // must be the line's last field.
                    Func<int> black = () => int.Parse(emu.Lines.FindLast(l => l.StartsWith("PRINT raster_lines=")).Split('=')[3]);
                    CardCycle(emu, "04A1B2C3");
                    int valid = black();
                    CardCycle(emu, "04FFFFFF");
                    // the text, QR code and DataMatrix of valid.xsd; the text and QR code of notvalid.xsd
                    Assert.InRange(black(), 1000, valid - 1000);
                    // Not one printer text command: every text went into the bitmap.
                    Assert.DoesNotContain(emu.Lines, l => l.StartsWith("TEXT "));
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        /// <summary>The bitmap EasyPrinter_Validity_StateHandler.PrintCardDataWinFont builds for a valid card from valid.xsd.</summary>
        [Fact]
        public void CardCreatorLayoutDrawsTextQrCodeAndDataMatrix()
        {
            var cc = new VELSATO.Printer.CardCreator(1016, 638, 300);
            cc.SetData(Path.Combine(StubProcess.Root, "src", "ValidationService", "valid.xsd"),
                "<card_fine><cardData value=\"04A1B2C3\" /><cardResult value=\"31.12.2027\" /><Gueltigkeit value=\"31.12.2027\" /></card_fine>");
            cc.PreView(1, false);
            System.Drawing.Bitmap card = cc.PreViewImage;
            // layout units are 1/10 mm: the text box 20..500 x 20..80, the QR code at 20..220 x 200..400, the DataMatrix at 400..600 x 200..400
            Func<int, int, int, int, System.Drawing.Bitmap> part = (l, t, r, b) =>
                card.Clone(new System.Drawing.Rectangle(l * 300 / 254 - 20, t * 300 / 254 - 20, (r - l) * 300 / 254 + 40, (b - t) * 300 / 254 + 40), card.PixelFormat);
            // TryHarder spends more effort searching, which helps on crops of a rendered card.
            var reader = new ZXing.BarcodeReader { Options = { TryHarder = true } };
            Assert.Equal("04A1B2C3", reader.Decode(part(20, 200, 220, 400)).Text);
            ZXing.Result dm = reader.Decode(part(400, 200, 600, 400));
            // The format is checked so the QR code cannot pass for the DataMatrix.
            Assert.Equal(ZXing.BarcodeFormat.DATA_MATRIX, dm.BarcodeFormat);
            Assert.Equal("31.12.2027", dm.Text);
            System.Drawing.Bitmap text = part(20, 20, 500, 80);
            int dark = 0;
            for (int y = 0; y < text.Height; y++)
                for (int x = 0; x < text.Width; x++)
                    if (text.GetPixel(x, y).GetBrightness() < 0.5) dark++;
            // Pixels darker than brightness 0.5 count as ink; at least 200 of them, but under a
            // quarter of the crop, means text was drawn without the box being filled.
            Assert.InRange(dark, 200, text.Width * text.Height / 4);
        }

        /// <summary>h-alignment places a text across its box, v-alignment up and down (1 near, 3 far).</summary>
        [Fact]
        public void CardCreatorTextFollowsItsAlignment()
        {
            System.Drawing.Bitmap text;
            // Renders the date into a bitmap with the alignment values 1 and 3.
            VELSATO.Printer.CardCreator.CreateTextBlock(300, 300, false, "31.12.2027", 0, 800, 200, "DejaVu Sans", 10, System.Drawing.Color.Black, false, false, false, false, 1, 3, out text);
            int left = 0, right = 0, bottom = 0;
            for (int y = 0; y < text.Height; y++)
                for (int x = 0; x < text.Width; x++)
                    if (text.GetPixel(x, y).A > 128)
                    {
                        if (x < 400) left++; else right++;
                        if (y >= 100) bottom++;
                    }
            // The text must lie entirely right of x 400 and entirely above y 100.
            Assert.NotEqual(0, right);
            Assert.Equal(0, left);
            Assert.Equal(0, bottom);
        }

        [Fact]
        public void WebServiceLookupWithPostQueryMacroAndValidationDone()
        {
            // Port 0 lets the stub pick a free port, which it prints as its first stdout line.
            var ws = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(StubProcess.Root, "stubs", "webservice", "server.py") + "\" 0")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // The current directory is process-wide, so it is saved here and restored in finally.
            string cwd = Environment.CurrentDirectory;
            try
            {
                string url = "http://127.0.0.1:" + ws.StandardOutput.ReadLine().Trim() + "/";
                // the post-query macro file lies beside the working directory (..\PostDbQuery.mac)
                Directory.CreateDirectory(Path.Combine(_Dir, "work"));
                Environment.CurrentDirectory = Path.Combine(_Dir, "work");
                // The macro replaces 2027 with 2028 in the lookup result, so printing 30.09.2028
                // shows that the macro ran.
                File.WriteAllText(Path.Combine(_Dir, "PostDbQuery.mac"), "MC(RPL;[MACRO_RESULT];\"2027\";\"2028\")\r\n");
                using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020"))
                {
                    // Switches the lookup from ODBC to the web service stub with user, password,
                    // service name and test id.
                    var app = new MainApplication(Config("ws", "<UseOdbc>true</UseOdbc>", "<UseOdbc>false</UseOdbc>",
                        "<WebUrl>https://</WebUrl>", "<WebUrl>" + url + "</WebUrl>", "<WebUser />", "<WebUser>terminal</WebUser>",
                        "<WebPwd />", "<WebPwd>secret</WebPwd>", "UniCardServiceV2", "StudierendenAusweis", "<TestId />", "<TestId>1234567</TestId>"));
                    app.Start();
                    try
                    {
                        CardCycle(emu, "04A1B2C3");
                        Assert.Contains(emu.Lines, l => l == "TEXT x=30 y=650 font=C landscape=1 rotate=0 '30.09.2028'");
                        // Waited for because the confirmation can be logged after the card is
                        // already out.
                        Assert.True(WaitFor(() => Log("ws").Contains("SetValidationDone: OK")));
                    }
                    finally
                    {
                        app.Stop();
                    }
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                ws.Kill();
            }
        }

        [Fact]
        public void UnreachableServiceStallsTheTerminalAndMailsTheLog()
        {
            // The SMTP stub also picks a free port and announces it in its READY line.
            using (var smtp = new StubProcess("smtp/smtp_receiver.py", "0"))
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020"))
            {
                // DbSvc on a closed port answers SYSTEMERROR; with an error screen the terminal stalls and mails the admin
                var app = new MainApplication(Config("mail", "<UseOdbc>true</UseOdbc>", "<UseOdbc>false</UseOdbc>",
                    "<WebUrl>https://</WebUrl>", "<WebUrl>http://127.0.0.1:1/</WebUrl>", "UniCardServiceV2", "DbSvc",
                    "<ErrorScreen />", "<ErrorScreen>stall.png</ErrorScreen>", "<Port>2525</Port>", "<Port>" + smtp.WaitFor("READY").Split(' ')[1] + "</Port>"));
                app.Start();
                try
                {
                    CardCycle(emu, "04A1B2C3");
                    // END marks the end of one received mail.
                    Assert.NotNull(smtp.WaitFor("END"));
                    Assert.Contains("RCPT <admin@terminal.example>", smtp.Lines);
                    Assert.Contains("DATA Subject: DRALEFEN-U Terminal T1: DATABASE", smtp.Lines);
                    // the base64 body: the error source and the last lines of the terminal's log
                    var lines = smtp.Lines;
                    // The body is the stub lines between "DATA " and "END", each with its first
                    // five characters cut off, joined and decoded from base64 as UTF-8.
                    string body = Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(
                        lines.GetRange(lines.IndexOf("DATA ") + 1, lines.IndexOf("END") - lines.IndexOf("DATA ") - 1).ConvertAll(l => l.Substring(5)))));
                    Assert.Contains("FEHLERQUELLE: DATABASE", body);
                    Assert.Contains(">>>>> ", body);
                    Assert.Contains("GB: SYSTEMERROR", body);
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        [Fact]
        public void PrinterFaultPulsesTheSerialResetterAndTheTerminalRecovers()
        {
            // The stub is given this path, which the config names as the resetter's serial port at
            // 9600 baud.
            string link = Path.Combine(_Dir, "resetter");
            using (var udp = new UdpListener())
            using (var resetter = new StubProcess("resetter/resetter.py", link))
            {
                // Not in a using block: it is disposed mid-test to play the fault and then
                // replaced, and the finally disposes whichever instance is current.
                var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020");
                var app = new MainApplication(Config("fault", "<UseResetterInStateHandler>false</UseResetterInStateHandler>",
                    "<UseResetterInStateHandler>true</UseResetterInStateHandler>", "<ResetterConfig>COM2:57600</ResetterConfig>",
                    "<ResetterConfig>" + link + ":9600</ResetterConfig>"));
                app.Start();
                try
                {
                    Assert.NotNull(emu.WaitFor("FEED front", 20000));
                    emu.Dispose();      // the printer fails
                    // A failed printer must make the terminal pulse the resetter within 30 s.
                    Assert.NotNull(resetter.WaitFor("RESET", 30000));
                    // A new emulator on the same address plays the printer coming back; the
                    // terminal must arm the slot again within 40 s.
                    emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020");
                    Assert.NotNull(emu.WaitFor("FEED front", 40000));
                    // The fault was reported to the status server as well.
                    Assert.True(udp.Has("<event>systemError</event>"));
                }
                finally
                {
                    app.Stop();
                    emu.Dispose();
                }
            }
        }

        [Fact]
        public void CXoneOnSerialPortPrintsDateFromDatabase()
        {
            string link = Path.Combine(_Dir, "cxone");
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model cxone --pty " + link))
            {
                // The search text includes the newline and indentation before PortConfig, so only
                // the PortName directly followed by PortConfig 9600 is replaced.
                var app = new MainApplication(Config("cxone", "<PrinterType>EasyPrinter</PrinterType>", "<PrinterType>CXone</PrinterType>",
                    "<PortName>COM1</PortName>\n    <PortConfig>9600</PortConfig>", "<PortName>" + link + "</PortName>\n    <PortConfig>9600</PortConfig>"));
                app.Start();
                try
                {
                    CardCycle(emu, "04A1B2C3");
                    Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.EndsWith("'31.12.2027'"));
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        [Fact]
        public void EasyPrinterReadsTheCardNumberThroughItsBuiltInReader()
        {
            // GIGATEK125kHzEasyPrinter: the reader inside the EasyPrinter, asked (ESC §) over the printer's TCP link; no PC/SC card
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020 --rfid 04D5E6F7"))
            {
                // Enum.GetName writes the reader type exactly as the enum spells it; card numbers
                // are read with 8 digits.
                var app = new MainApplication(Config("eps", "<ChipReaderType>MIFARE_CLASSIC</ChipReaderType>", "<ChipReaderType>" + Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.GIGATEK_125khz) + "</ChipReaderType>",
                    "<ChipReaderCardNrDigits>-1</ChipReaderCardNrDigits>", "<ChipReaderCardNrDigits>8</ChipReaderCardNrDigits>"));
                app.Start();
                try
                {
                    // No CardCycle: the chip number comes from the emulator's --rfid option, not
                    // from a PC/SC chip.
                    Assert.True(WaitFor(() => emu.Lines.Contains("FEED front")));
                    emu.Send("insert");
                    Assert.NotNull(emu.WaitFor("CARD ejected", 40000));
                    Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.EndsWith("'30.09.2026'"));
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        /// <summary>One card through the terminal with the given chip reader (card numbers read with 8 digits); the emulator's lines.</summary>
        private System.Collections.Generic.List<string> ReaderCycle(VELSATO.RFID.ChipReaderTypes type, string emuArgs, string readerMode = "0")
        {
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020 " + emuArgs))
            {
                // The config and log names carry the reader type's number, so each type gets files
                // of its own and a test can read one type's log; readerMode replaces the
                // ReaderMode setting, "0" by default.
                var app = new MainApplication(Config("reader" + (int)type, "<ChipReaderType>MIFARE_CLASSIC</ChipReaderType>", "<ChipReaderType>" + Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), type) + "</ChipReaderType>",
                    "<ChipReaderCardNrDigits>-1</ChipReaderCardNrDigits>", "<ChipReaderCardNrDigits>8</ChipReaderCardNrDigits>", "<ReaderMode>0</ReaderMode>", "<ReaderMode>" + readerMode + "</ReaderMode>"));
                app.Start();
                try
                {
                    Assert.True(WaitFor(() => emu.Lines.Contains("FEED front")));
                    emu.Send("insert");
                    Assert.NotNull(emu.WaitFor("CARD ejected", 60000));
                    // The lines are taken before app.Stop runs in finally; 60 s leaves room for
                    // slow serial reads.
                    return emu.Lines;
                }
                finally
                {
                    app.Stop();
                }
            }
        }

        [Fact]
        public void LegicSerialReadersReadTheCardOnAPty()
        {
            // LEGIC (LegicReader: binary frames, 3 bytes of the card), Legic (TWN3 v1.4) and Twn4_Legic (TWN4 Legic NFC, the
            // v1.4 commands) on LegicConfig's port COM2, which Mono opens in the working directory
            string cwd = Environment.CurrentDirectory;
            // Process-wide, so it is restored in finally.
            Environment.CurrentDirectory = _Dir;
            try
            {
                foreach (var type in new[] { VELSATO.RFID.ChipReaderTypes.LEGIC, VELSATO.RFID.ChipReaderTypes.Legic, VELSATO.RFID.ChipReaderTypes.Twn4_Legic })
                    using (new StubProcess("reader-emulator/reader_emu.py", "--family " + (type == VELSATO.RFID.ChipReaderTypes.LEGIC ? "legic" : "twn3v14") + " --card 12345678 --pty " + Path.Combine(_Dir, "COM2")))
                        Assert.Contains(ReaderCycle(type, ""), l => l.StartsWith("TEXT") && l.EndsWith("'31.03.2028'"));
                // without the reader on its port the terminal still starts and its cycle ends with the card unprinted
                Assert.DoesNotContain(ReaderCycle(VELSATO.RFID.ChipReaderTypes.Legic, ""), l => l.StartsWith("TEXT"));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void EasyPrinterTwn3AndTwn4ReadersInsideReadTheCard()
        {
            // Twn4_EpsPrinter: the TWN3 inside (reader mode 0x100) reads the Legic number through ESC $§; TWN4: the Mifare UID (ESC $$U)
            Assert.Contains(ReaderCycle(VELSATO.RFID.ChipReaderTypes.Twn4_EpsPrinter, "--rfid 12345678", "256"), l => l.StartsWith("TEXT") && l.EndsWith("'31.03.2028'"));
            // reader mode 0 selects no reader and reads the same fields
            Assert.Contains(ReaderCycle(VELSATO.RFID.ChipReaderTypes.Twn4_EpsPrinter, "--rfid 12345678"), l => l.StartsWith("TEXT") && l.EndsWith("'31.03.2028'"));
            Assert.Contains(ReaderCycle(VELSATO.RFID.ChipReaderTypes.TWN4, "--rfid 04D5E6F7"), l => l.StartsWith("TEXT") && l.EndsWith("'30.09.2026'"));
            // no card in the reader: the TWN4 answers without its "S", the read ends in READ_ERROR and the card goes out unprinted
            Assert.DoesNotContain(ReaderCycle(VELSATO.RFID.ChipReaderTypes.TWN4, ""), l => l.StartsWith("TEXT"));
            // The reader type's own log records the failed read with its error code.
            Assert.Contains("Fehler beim lesen der MifareID! Error:-1007", Log("reader" + (int)VELSATO.RFID.ChipReaderTypes.TWN4));
        }

        [Fact]
        public void PostQueryMacroAuthenticatesWritesAndReadsTheMifareBlockThroughBothTwn4Readers()
        {
            // the macro tries key B A0..A5 (refused: its own "ERROR"), reads the UID, authenticates block 4 with the transport
            // key A, writes the date from the database into it and prints what it reads back, then the UID
            const string macro = "MC(SET;\"BAD\";MC(MFA;\"04\";\"B\";\"A0A1A2A3A4A5\"))\r\nMC(SET;\"UID\";MC(MFU))\r\n" +
                "MC(SET;\"OK\";MC(CAT;MC(MFA;\"04\";\"A\";\"FFFFFFFFFFFF\");MC(MFW;\"04\";MC(THX;MC(FIR;[MACRO_RESULT];\"*\";\"16\")))))\r\n" +
                "MC(CAT;MC(CAT;[BAD];\" \");MC(CAT;MC(CAT;[OK];MC(SUB;MC(HXT;{0});\"0\";\"10\"));MC(CAT;\" \";[UID])))\r\n";
            string cwd = Environment.CurrentDirectory;
            // The macro is looked up one level above the current directory, so with work as
            // current directory it is the test folder's PostDbQuery.mac.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(_Dir, "work")).FullName;
            try
            {
                // TWN4 inside the EasyPrinter: ESC $$R answers 'S' and the block in hex
                File.WriteAllText(Path.Combine(_Dir, "PostDbQuery.mac"), string.Format(macro, "MC(SUB;MC(HXT;MC(MFR;\"04\"));\"1\";\"32\")"));
                // Expected is [BAD], a space, the first ten characters of the read-back block, a
                // space and [UID]: ERROR, the date 30.09.2026 and the UID 04D5E6F7.
                Assert.Contains("TEXT x=30 y=650 font=C landscape=1 rotate=0 'ERROR 30.09.2026 04D5E6F7'", ReaderCycle(VELSATO.RFID.ChipReaderTypes.TWN4, "--rfid 04D5E6F7"));
                // Twn4_Legic on the serial port COM2
                File.WriteAllText(Path.Combine(_Dir, "PostDbQuery.mac"), string.Format(macro, "MC(MFR;\"04\")"));
                // The pty link lies in work, the current directory here.
                using (new StubProcess("reader-emulator/reader_emu.py", "--family twn3v14 --card 12345678 --pty " + Path.Combine(_Dir, "work", "COM2")))
                    Assert.Contains(ReaderCycle(VELSATO.RFID.ChipReaderTypes.Twn4_Legic, ""), l => l.StartsWith("TEXT") && l.EndsWith("'ERROR 31.03.2028 12345678'"));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void MarsPrinterReadsTheChipThroughItsDriverAndPrintsDateFromDatabase()
        {
            // the MARS driver stand-in (stubs/native) logs the print job; the chip of its card has the serial number RIC250R_CARD
            string log = Path.Combine(_Dir, "driver.log");
            Environment.SetEnvironmentVariable("RIC250R_LOG", log);
            Environment.SetEnvironmentVariable("RIC250R_CARD", "04D5E6F7");
            var app = new MainApplication(Config("mars", "<PrinterType>EasyPrinter</PrinterType>", "<PrinterType>MARS</PrinterType>",
                "<ChipReaderType>MIFARE_CLASSIC</ChipReaderType>", "<ChipReaderType>" + Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.MARS) + "</ChipReaderType>"));
            app.Start();
            try
            {
                // The driver log gains a PRINT line once the job has been sent.
                Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("PRINT texts="), 40000));
                string[] lines = File.ReadAllLines(log);
                Assert.Contains("RF CARDNO 04D5E6F7", lines);
                Assert.Contains("TEXT 0 '30.09.2026'", lines);
                // the print energy 0 of MarsConfig is the density the card is printed with
                Assert.Equal("DENSITY 16", Array.FindLast(lines, l => l.StartsWith("DENSITY")));
            }
            finally
            {
                app.Stop();
                Environment.SetEnvironmentVariable("RIC250R_CARD", null);
            }
        }

        [Fact]
        public void EduCardOnContactReaderIsLookedUpAndCoded()
        {
            // the customer card in the contact reader, the terminal card in the second slot
            Process card = _Pcsc.InsertCard("educard", "9010123456789012");
            try
            {
                using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.7:50020"))
                {
                    // Points both readers at the emulated PC/SC readers, reads the number from the
                    // card, turns on chip coding and sets the validity window.
                    var app = new MainApplication(Config("edu", "<ChipReaderType>MIFARE_CLASSIC</ChipReaderType>", "<ChipReaderType>" + Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.siemensChip) + "</ChipReaderType>",
                        "<CardMemory>CHIPID</CardMemory>", "<CardMemory>CC_EDU_CARD_NR</CardMemory>",
                        "<ReaderName>ACS CCID USB Reader 0</ReaderName>", "<ReaderName>Virtual PCD 00 00</ReaderName>",
                        "<TkReaderName>ACS CCID USB Reader 0</TkReaderName>", "<TkReaderName>Virtual PCD 00 01</TkReaderName>",
                        "<CodeEduCardChip>false</CodeEduCardChip>", "<CodeEduCardChip>true</CodeEduCardChip>",
                        "<EduCardValidFrom />", "<EduCardValidFrom>20260901</EduCardValidFrom>", "<EduCardValidTo />", "<EduCardValidTo>20270731</EduCardValidTo>"));
                    app.Start();
                    try
                    {
                        Assert.True(WaitFor(() => emu.Lines.Contains("FEED front")));
                        emu.Send("insert");
                        Assert.NotNull(emu.WaitFor("CARD ejected", 40000));
                        // The printed date matches the configured EduCardValidTo, 20270731.
                        Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.EndsWith("'31.07.2027'"));
                        Assert.Contains("QuickChipCoding returns: 0", Log("edu"));
                    }
                    finally
                    {
                        app.Stop();
                    }
                }
            }
            finally
            {
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void EduCardLookedUpByWebServiceIsCodedWithoutClassField()
        {
            // no EduCardKlasse configured: the card is coded with an empty class; the printer on an address of its own, as the
            // stopped terminals of the other tests still reset the one on 127.0.0.7 when their timeout runs out
            var ws = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(StubProcess.Root, "stubs", "webservice", "server.py") + "\" 0")
                { UseShellExecute = false, RedirectStandardOutput = true });
            Process card = _Pcsc.InsertCard("educard", "9010123456789012");
            try
            {
                string url = "http://127.0.0.1:" + ws.StandardOutput.ReadLine().Trim() + "/";
                using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.8:50020"))
                {
                    var app = new MainApplication(Config("eduws", "<ChipReaderType>MIFARE_CLASSIC</ChipReaderType>", "<ChipReaderType>" + Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.siemensChip) + "</ChipReaderType>",
                        "<ReaderName>ACS CCID USB Reader 0</ReaderName>", "<ReaderName>Virtual PCD 00 00</ReaderName>",
                        "<TkReaderName>ACS CCID USB Reader 0</TkReaderName>", "<TkReaderName>Virtual PCD 00 01</TkReaderName>",
                        "<CodeEduCardChip>false</CodeEduCardChip>", "<CodeEduCardChip>true</CodeEduCardChip>",
                        "<EduCardValidFrom />", "<EduCardValidFrom>20260901</EduCardValidFrom>", "<EduCardValidTo />", "<EduCardValidTo>20270731</EduCardValidTo>",
                        "<UseOdbc>true</UseOdbc>", "<UseOdbc>false</UseOdbc>", "<WebUrl>https://</WebUrl>", "<WebUrl>" + url + "</WebUrl>",
                        "UniCardServiceV2", "StudierendenAusweis", "<TestId />", "<TestId>1234567</TestId>", "<PortConfig>127.0.0.7</PortConfig>", "<PortConfig>127.0.0.8</PortConfig>"));
                    app.Start();
                    try
                    {
                        Assert.True(WaitFor(() => emu.Lines.Contains("FEED front")));
                        emu.Send("insert");
                        Assert.NotNull(emu.WaitFor("CARD ejected", 40000));
                        Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.EndsWith("'30.09.2027'"));
                        Assert.Contains("QuickChipCoding returns: 0", Log("eduws"));
                    }
                    finally
                    {
                        app.Stop();
                    }
                }
            }
            finally
            {
                PcscFixture.Remove(card);
                ws.Kill();
            }
        }

        [Fact]
        public void SmartOnSerialPortPrintsDateFromDatabase()
        {
            // the SMART port is named "COM" + PortNr; Mono opens that name in the working directory, where the pty link lies
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _Dir;
            try
            {
                using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model smart --pty " + Path.Combine(_Dir, "COM1")))
                {
                    var app = new MainApplication(Config("smart", "<PrinterType>EasyPrinter</PrinterType>", "<PrinterType>SMART</PrinterType>"));
                    app.Start();
                    try
                    {
                        CardCycle(emu, "04A1B2C3");
                        Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.EndsWith("'31.12.2027'"));
                    }
                    finally
                    {
                        app.Stop();
                    }
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ServiceRunsOneApplicationPerConfigAndAppliesDeviceOverride()
        {
            // an instance folder: the service and, beside it, the device override file that names its base config
            string inst = Path.Combine(_Dir, "instance");
            Directory.CreateDirectory(inst);
            // Copies the service and the assemblies it loads into a folder of their own, so the
            // device override file can lie beside the executable.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                string n = Path.GetFileName(f);
                if (n.StartsWith("ValidationService.exe") || n.StartsWith("VELSATO.dll") || n.StartsWith("zxing") || n == "QRCoder.dll" || n == "DataMatrix.net.dll")
                    File.Copy(f, Path.Combine(inst, n));
            }
            // Writes one.xml into the test folder, where the override's BaseFile ../one.xml finds
            // it from the instance folder.
            Config("one");
            string dev = Path.Combine(inst, "GlobalConfigEx_dev.xml");
            // The override changes only the log file, so the base config's one.log must never
            // appear.
            File.WriteAllText(dev, "<VELSATO_GlobalConfigDev><BaseFile>../one.xml</BaseFile><ValidationAppConfig><LogfileName>" +
                Path.Combine(_Dir, "dev.log") + "</LogfileName></ValidationAppConfig></VELSATO_GlobalConfigDev>");
            string two = Config("two");
            // Two configs on the command line, the override file and two.xml, each expected to
            // start an application of its own.
            var psi = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(_Dir, "svc.lock") + " \"" +
                Path.Combine(inst, "ValidationService.exe") + "\" \"" + dev + "\" \"" + two + "\"") { UseShellExecute = false, WorkingDirectory = inst };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var svc = Process.Start(psi);
            try
            {
                // Each application logs the config path it was started with.
                Assert.True(WaitFor(() => Log("dev").Contains("PathToGlobalConfig: " + dev) && Log("two").Contains("PathToGlobalConfig: " + two)));
                Assert.False(File.Exists(Path.Combine(_Dir, "one.log")));
            }
            finally
            {
                // SIGTERM makes mono-service stop the service; it must exit within 20 s.
                Run("kill", "-TERM " + svc.Id);
                Assert.True(svc.WaitForExit(20000));
            }
        }
    }
}
