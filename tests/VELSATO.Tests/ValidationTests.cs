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
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "validation-db-" + Process.GetCurrentProcess().Id);

        public ValidationDbFixture()
        {
            string db = Path.Combine(StubProcess.Root, "src");
            ValidationTests.Run("bash", "\"" + Path.Combine(db, "sySan", "db", "start-mariadb.sh") + "\" \"" + Dir + "\" 3317");
            ValidationTests.Run("bash", "-c \"mariadb --no-defaults -S '" + Dir + "/mariadb.sock' -uroot < '" + Path.Combine(db, "ValidationService", "db", "validation.sql") + "'\"");
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(db, "sySan", "db", "odbc.ini"));
        }

        public string Sql(string query)
        {
            return ValidationTests.Run("mariadb", "--no-defaults -N -S " + Dir + "/mariadb.sock -uroot validation -e \"" + query + "\"").Trim();
        }

        public void Dispose()
        {
            try { ValidationTests.Run("kill", File.ReadAllText(Path.Combine(Dir, "mariadb.pid")).Trim()); } catch { }
        }
    }

    /// <summary>The terminal's jobs through Validation.MainApplication and ValidationService.exe.</summary>
    [Collection("pcsc")]
    public class ValidationTests : IClassFixture<ValidationDbFixture>
    {
        private readonly PcscFixture _Pcsc;
        private readonly ValidationDbFixture _Db;
        private readonly string _Dir;

        public ValidationTests(PcscFixture pcsc, ValidationDbFixture db)
        {
            _Pcsc = pcsc;
            _Db = db;
            _Dir = Path.Combine(Path.GetTempPath(), "validation-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Dir);
        }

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
            xml = xml.Replace("/tmp/ValidationLog.txt", Path.Combine(_Dir, name + ".log"));
            for (int i = 0; i + 1 < replace.Length; i += 2)
                xml = xml.Replace(replace[i], replace[i + 1]);
            string path = Path.Combine(_Dir, name + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        private static bool WaitFor(Func<bool> ok, int ms = 20000)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (!ok() && DateTime.Now < until) Thread.Sleep(100);
            return ok();
        }

        private string Log(string name)
        {
            string f = Path.Combine(_Dir, name + ".log");
            if (!File.Exists(f)) return "";
            using (var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(s, Encoding.Default).ReadToEnd();
        }

        /// <summary>Inserts a card into the emulated EasyPrinter with the given chip on the PC/SC reader and waits for its ejection.</summary>
        private void CardCycle(StubProcess emu, string uid)
        {
            Process card = _Pcsc.InsertCard("mifare", uid);
            try
            {
                emu.Send("insert");
                Assert.NotNull(emu.WaitFor("CARD ejected", 30000));
                emu.Send("take");
            }
            finally
            {
                File.WriteAllLines("/tmp/v7emu.txt", emu.Lines); File.WriteAllText("/tmp/v7log.txt", Log("easy"));
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void EasyPrinterTcpCardCyclePrintsDateFromDatabase()
        {
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model easy --tcp 127.0.0.1:50020"))
            {
                var app = new MainApplication(Config("easy"));
                app.Start();
                try
                {
                    CardCycle(emu, "04A1B2C3");
                    Assert.Contains(emu.Lines, l => l.StartsWith("TEXT") && l.Contains("'31.12.2027'"));
                }
                finally
                {
                    app.Stop();
                }
            }
        }
    }
}
