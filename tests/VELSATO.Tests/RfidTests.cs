/*
 * These tests run the card reader classes against virtual hardware: a PC/SC daemon with virtual
 * cards from a Python script, and Python emulators that expose serial readers through
 * pseudo-terminals or a printer over TCP. PcscFixture is shared by every test of the pcsc
 * collection, and those tests run one at a time because they use one virtual reader and one
 * daemon. Each card test inserts a card process and removes it in finally. The EduCard tests go
 * through WithEduCard, whose card watcher thread stays alive across tests. The remaining tests
 * need no daemon and check enum values, Base64 conversion, a file container and a plain INI
 * reader.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using VELSATO.RFID;
using VELSATO.Crypto;

namespace VELSATO.Tests
{
    /// <summary>
    /// Starts pcscd (with Debian's vsmartcard-vpcd reader) unless it runs, and the virtual cards of
    /// stubs/VirtualCard/vcard.py on it.
    /// </summary>
    public class PcscFixture : IDisposable
    {
        /// <summary>
        /// Set only when the fixture started pcscd itself, so Dispose kills only a daemon it owns
        /// and leaves an already running one alone.
        /// </summary>
        private Process _Pcscd;
        public readonly string Root;

        public PcscFixture()
        {
            // Starting from the test binary directory, each pass moves one level up until a
            // directory containing stubs/VirtualCard/vcard.py is found; that directory becomes
            // Root for InsertCard.
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "stubs", "VirtualCard", "vcard.py")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            Root = d;
            if (Process.GetProcessesByName("pcscd").Length == 0)
            {
                if (File.Exists("/run/pcscd/pcscd.comm")) File.Delete("/run/pcscd/pcscd.comm"); // left by a killed pcscd
                _Pcscd = Process.Start(new ProcessStartInfo("pcscd", "--foreground") { UseShellExecute = false });
                // Waits up to 50 times 100 ms for the daemon's socket file to appear before any
                // test opens a reader.
                for (int i = 0; i < 50 && !File.Exists("/run/pcscd/pcscd.comm"); i++) Thread.Sleep(100);
            }
        }

        public Process InsertCard(string kind, string arg)
        {
            // Each virtual card is its own python3 process; kind selects the card type and arg is
            // handed to the script, for example mifare with a UID.
            Process p = Process.Start(new ProcessStartInfo("python3", Path.Combine(Root, "stubs", "VirtualCard", "vcard.py") + " " + kind + " " + arg) { UseShellExecute = false });
            // The 1.5 s pause gives the card time to appear in pcscd before the caller opens a
            // reader on it.
            Thread.Sleep(1500);
            return p;
        }

        public static void Remove(Process card)
        {
            card.Kill();
            card.WaitForExit();
            // After the card process ends, 800 ms lets pcscd register the removal, so the next
            // test does not still see this card.
            Thread.Sleep(800);
        }

        public void Dispose()
        {
            if (_Pcscd != null && !_Pcscd.HasExited) { _Pcscd.Kill(); _Pcscd.WaitForExit(); }
        }
    }

    /// <summary>
    /// DisableParallelization keeps these tests from running alongside others, since they all share
    /// the reader name "Virtual PCD 00 00" and the one daemon.
    /// </summary>
    [CollectionDefinition("pcsc", DisableParallelization = true)]
    public class PcscCollection : ICollectionFixture<PcscFixture> { }

    [Collection("pcsc")]
    public class RfidTests
    {
        private readonly PcscFixture _Pcsc;
        public RfidTests(PcscFixture pcsc) { _Pcsc = pcsc; }

        /// <summary>
        /// Polls up to 60 times with 100 ms between tries, about 6 seconds, then evaluates once
        /// more so the returned value reflects the latest state.
        /// </summary>
        private static bool WaitFor(Func<bool> ok)
        {
            for (int i = 0; i < 60 && !ok(); i++) Thread.Sleep(100);
            return ok();
        }

        [Fact]
        public void MifarePcscReadsUidAndBlockWithKey()
        {
            Process card = _Pcsc.InsertCard("mifare", "04A1B2C3");
            MifarePCSCReader reader = new MifarePCSCReader();
            try
            {
                MifareChipReaderData data = new MifareChipReaderData();
                // The only key is for sector 1. On a 1K card each sector has 4 blocks, so block 6
                // falls in sector 1 (6 / 4 = 1) and block 8 in sector 2 (8 / 4 = 2), which has no
                // key.
                data.Keys.Add(new MifareKey { Key = "FFFFFFFFFFFF", KeyType = 'A', SectorNumber = 1 });
                reader.SetAuthentificationData(data);
                reader.Open("Virtual PCD 00 00");
                // CardInReader can turn true before the UID is read, so the wait also requires a
                // non-empty CardNrId.
                Assert.True(WaitFor(() => reader.CardInReader && reader.CardNrId != ""));
                Assert.Equal("04A1B2C3", reader.CardNrId);
                Assert.Equal(RfidCardType.Mifare1K, reader.CardType);

                byte[] block = new byte[16];
                // Only the first two bytes are set and the rest stay zero; the read-back compares
                // all 16 bytes.
                block[0] = 0x20; block[1] = 0x27;
                // Each write and each read is preceded by its own authentication with key type
                // 'A', matching the stored key.
                Assert.Equal(0, reader.AuthenticateToWrite(6, 'A'));
                Assert.Equal(0, reader.Write(6, 16, block));
                byte[] back = new byte[16];
                Assert.Equal(0, reader.AuthenticateToRead(6, 'A'));
                Assert.Equal(0, reader.Read(6, 16, ref back));
                Assert.Equal(block, back);
                // no key for sector 2: the code's own "key not found"
                Assert.Equal(-1010, reader.AuthenticateToRead(8, 'A'));
            }
            finally
            {
                reader.Close();
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void PcscReaderWithoutCardReportsNoCard()
        {
            ACS_ACR38U_PCSCReader reader = new ACS_ACR38U_PCSCReader();
            try
            {
                // No card is inserted in this test; the 500 ms pause gives the reader time to poll
                // the empty slot.
                reader.Open("Virtual PCD 00 00");
                Thread.Sleep(500);
                Assert.Equal((int)ChipcardErrors.NO_CARD, reader.ReadChipCardNumber());
                // With no card, CardNrId stays the empty string, not null.
                Assert.Equal("", reader.CardNrId);
            }
            finally
            {
                reader.Close();
            }
        }

        [Fact]
        public void MifarePcscReaderWithoutCardReportsNoCard()
        {
            MifarePCSCReader reader = new MifarePCSCReader();
            try
            {
                reader.Open("Virtual PCD 00 00");
                Thread.Sleep(500);
                Assert.Equal((int)ChipcardErrors.NO_CARD, reader.ReadChipCardNumber());
            }
            finally
            {
                reader.Close();
            }
        }

        [Fact]
        public void AcsReaderReadsEduCardData()
        {
            Process card = _Pcsc.InsertCard("educard", "9010123456789012");
            ACS_ACR38U_PCSCReader reader = new ACS_ACR38U_PCSCReader();
            try
            {
                // CardIdNrLen is set to 16 before Open to match the 16-digit number given to the
                // virtual card.
                reader.CardIdNrLen = 16;
                reader.Open("Virtual PCD 00 00");
                // The number is picked up after Open without an explicit read, so the test waits
                // for it before calling ReadChipCardNumber.
                Assert.True(WaitFor(() => reader.CardNrId != ""));
                Assert.Equal(0, reader.ReadChipCardNumber());
                Assert.Equal("9010123456789012", reader.CardNrId);
                Assert.Equal("V2", reader.ReadEduCardVersion());
                Assert.Equal("9010123456789012", reader.ReadEduCardNummer());
                Assert.Equal("1012345678", reader.ReadMatriculationNumber());
                Assert.Equal("0000000123456789", reader.ReadIepNumber());
            }
            finally
            {
                reader.Close();
                PcscFixture.Remove(card);
            }
        }

        /// <summary>
        /// Runs body while the virtual EduCard (slot 0) and its terminal card (slot 1) are in and the
        /// CardWatcher has seen both. Its thread runs on for the later tests, as in the program (a new
        /// CardWatcher starts it only when none runs).
        /// </summary>
        private void WithEduCard(Action body)
        {
            // Counts insert events of type 'E' or 'T'; two events are needed before body runs, one
            // per card slot.
            int inserted = 0;
            EduCardLibrary.CardWatcher.CardInsertedHandler h = (r, type, msg) => { if (type == 'E' || type == 'T') inserted++; };
            EduCardLibrary.CardWatcher.CardInserted += h;
            Process card = _Pcsc.InsertCard("educard", "9010123456789012");
            try
            {
                // Constructing the watcher is enough to start it; the object itself is not kept.
                new EduCardLibrary.CardWatcher();
                Assert.True(WaitFor(() => inserted > 1));
                body();
            }
            finally
            {
                // CardInserted is static, so each call's handler is detached here; otherwise
                // handlers would pile up across tests and keep counting.
                EduCardLibrary.CardWatcher.CardInserted -= h;
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void EduCardLibraryReadsInfoPointsAndWritesValidity()
        {
            WithEduCard(() =>
            {
                // Reader number 0 is the EduCard slot; slot 1 holds the terminal card.
                EduCardLibrary.Info info = new EduCardLibrary.Info(0);
                Assert.Equal("9010", info.PanID);
                Assert.Equal(0x20, info.Auflage);
                Assert.Equal("4010123", info.Schulkennzahl);
                Assert.Equal("500", new EduCardLibrary.EF_Punkte(0, 1).Punkte);

                // The validity is written through one instance and read back through a new one
                // whose Reader call fills GueltigAb as text and GueltigBisDatum as a DateTime;
                // "20270731" comes back as 31 July 2027.
                new EduCardLibrary.EF_GUELT(0, 1).Writer("\0\0 5A", "20260901", "20270731");
                EduCardLibrary.EF_GUELT back = new EduCardLibrary.EF_GUELT(0);
                back.Reader();
                Assert.Equal("20260901", back.GueltigAb);
                Assert.Equal(new DateTime(2027, 7, 31), back.GueltigBisDatum);
            });
        }

        [Fact]
        public void EduCardPinIsVerifiedAndChanged()
        {
            WithEduCard(() =>
            {
                // A correct PIN returns normally; a wrong one throws AcosErrorException carrying
                // the card's status word in SW1SW2.
                new EduCardLibrary.VerifyPin(0, "1234", 1);
                Assert.Equal(0x63C2, Assert.Throws<EduCardLibrary.AcosErrorException>(() => new EduCardLibrary.VerifyPin(0, "9999", 1)).SW1SW2);
                // The change applies to PIN number 3, so afterwards the new PIN verifies under 3
                // and the old one throws.
                new EduCardLibrary.VerifyChangePin(0, "1234", "4321", 3);
                new EduCardLibrary.VerifyPin(0, "4321", 3);
                Assert.Throws<EduCardLibrary.AcosErrorException>(() => new EduCardLibrary.VerifyPin(0, "1234", 3));
                // the reader number handed in is used: reader 1 holds the terminal card, which has no PIN DF
                Assert.Throws<EduCardLibrary.AcosErrorException>(() => new EduCardLibrary.VerifyPin(1, "1234", 1));
            });
        }

        [Fact]
        public void EduCardLockFileRefusesLockedValidityUntilUnlocked()
        {
            WithEduCard(() =>
            {
                // The 34-byte buffer matches the length of 34 requested from the file.
                byte[] data = new byte[34];
                int len;
                EduCardLibrary.EF_ANY_FILE files = new EduCardLibrary.EF_ANY_FILE(0);
                EduCardLibrary.LockFile lockFile = new EduCardLibrary.LockFile();
                // While locked, reading file 0x0002 under DF 0xDF80 throws with status 0x6284;
                // after unlocking, the same read must return without throwing.
                lockFile.LockEfGuelt();
                Assert.Equal(0x6284, Assert.Throws<EduCardLibrary.AcosErrorException>(() => files.ReadAnyFile(0x3F00, 0xDF80, 0x0002, data, out len, 34, 0)).SW1SW2);
                lockFile.UnLockEfGuelt();
                files.ReadAnyFile(0x3F00, 0xDF80, 0x0002, data, out len, 34, 0);
            });
        }

        [Fact]
        public void EduCardAnyFileIsReadWithPin()
        {
            WithEduCard(() =>
            {
                byte[] data = new byte[13];
                int len;
                // Reads file 0x0001 under DF 0xDFA2 after presenting PIN 1234; 0x0D, 13 bytes,
                // matches both the buffer size and the 13 characters of the expected text.
                new EduCardLibrary.EF_ANY_FILE(0).ReadAnyFileWithPin(0x3F00, 0xDFA2, 0x0001, 0x0D, "1234", data, out len, 13, 0);
                Assert.Equal("SCHUELERDATEN", System.Text.Encoding.ASCII.GetString(data));
            });
        }

        [Fact]
        public void EduCardTerminalCardNotInLicenseIsRefused()
        {
            // License.xml is deleted first, so the first VerifyTk call runs with no license file
            // at all.
            string dir = Path.Combine(Path.GetTempPath(), "velsato-license"), cwd = Environment.CurrentDirectory;
            Directory.CreateDirectory(dir);
            File.Delete(Path.Combine(dir, "License.xml"));
            WithEduCard(() =>
            {
                try
                {
                    // VerifyTk finds License.xml in the current directory, which is why the
                    // working directory is switched; it is process-wide, so finally restores it.
                    Environment.CurrentDirectory = dir;
                    Assert.False(new EduCardLibrary.VerifyTkValid().VerifyTk());
                    // The license written here lists the card's school number 4010123, and the
                    // terminal card is still refused.
                    File.WriteAllText("License.xml", "<Settings><Setting Name=\"Schulkennzahlen\"><Value>4010123, AAAAAAAAAAAAAAAAAAAAAA==</Value></Setting></Settings>");
                    Assert.False(new EduCardLibrary.VerifyTkValid().VerifyTk());
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }
            });
        }

        [Fact]
        public void DesfireEv1PcscAuthenticatesAndReadsFile()
        {
            Process card = _Pcsc.InsertCard("desfire", "04112233445566");
            MifareDesfireEV1PCSCReader reader = new MifareDesfireEV1PCSCReader();
            try
            {
                reader.Open("Virtual PCD 00 00");
                Assert.True(WaitFor(() => reader.CardType == RfidCardType.DesfireEV1));
                Assert.Equal("04112233445566", reader.CardNrId);
                // Crypto is set before any authentication; this AES implementation is the one used
                // with the 16-byte keys below.
                reader.Crypto = new AES_DesfireNative();
                Assert.Equal(0, reader.SelectApplication("123456"));
                byte[] key = new byte[16];
                // The application key is the bytes 0, 1, ..., 15.
                for (int i = 0; i < 16; i++) key[i] = (byte)i;
                byte[] session;
                // Authenticating with a key other than the application's gives a nonzero result;
                // the right key then gives 0 and a session key.
                Assert.NotEqual(0, reader.AuthenticateDesFire(0, new byte[16], out session));
                Assert.Equal(0, reader.AuthenticateDesFire(0, key, out session));
                byte[] data;
                // Reads 25 bytes from offset 0 of file 1; 25 is the length of "VELSATO DESFIRE
                // FILE 0001". The last argument is a 16-byte IV, one AES block.
                Assert.Equal(0, reader.ReadFileData(1, 0, 25, out data, false, key, new byte[16]));
                Assert.Equal("VELSATO DESFIRE FILE 0001", System.Text.Encoding.ASCII.GetString(data));
            }
            finally
            {
                reader.Close();
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void DesfireEncodingAuthenticatesWithItsDefaultDesKeysAndReadsFile()
        {
            // a new card's all-zero DES key, which the framework's DES refuses as weak
            Process card = _Pcsc.InsertCard("desfire", "04112233445566");
            MifareDesfireEV1PCSCReader reader = new MifareDesfireEV1PCSCReader();
            // The encoding object works through the reader; default settings supply the master key
            // definition and the keys used below.
            var enc = new MifareDesfireEncoding(reader) { Settings = new MifareDesfireEV1ChipReaderData() };
            try
            {
                reader.Open("Virtual PCD 00 00");
                Assert.True(WaitFor(() => reader.CardType == RfidCardType.DesfireEV1));
                byte[] session, data;
                // The auth method is chosen per application, first from the master key definition
                // for the master application and then from the default application key settings,
                // because each application is authenticated with its own key type.
                enc.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(enc.Settings.MasterKeyDef);
                Assert.Equal(0, enc.SelectApplication(MifareDesfireEncoding.C_MASTERAPPLICATIONID));
                Assert.Equal(0, enc.AuthenticateDesFire(0, enc.Settings.CardAdministrationMasterKey, out session));
                enc.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(new DesFireAppData().KeySettings2);
                Assert.Equal(0, enc.SelectApplication("654321"));
                Assert.Equal(0, enc.AuthenticateDesFire(0, enc.Settings.StandardKey, out session));
                // 21 bytes is the length of "VELSATO DES FILE 0001". The IV here is 8 bytes, one
                // DES block, where the AES read above used 16.
                Assert.Equal(0, enc.ReadFileData(1, 0, 21, out data, false, enc.Settings.StandardKey, new byte[8]));
                Assert.Equal("VELSATO DES FILE 0001", System.Text.Encoding.ASCII.GetString(data));
            }
            finally
            {
                reader.Close();
                PcscFixture.Remove(card);
            }
        }

        [Fact]
        public void DesfireAccessRightOfAKeyIsItsKeyNumber()
        {
            // Checks every name from Key0 to Key13, 14 values, and requires each to convert to its
            // own number.
            for (byte k = 0; k < 14; k++)
                Assert.Equal(k, (byte)(MifareDesfireAccessRight)Enum.Parse(typeof(MifareDesfireAccessRight), "Key" + k));
        }

        [Fact]
        public void GigatekSerialReaderWithClosedPortReportsError()
        {
            // No Open is called, so ReadChipCardNumber works on a closed port and returns -1.
            Assert.Equal(-1, new GIGATEK125kHzSerialChipReader().ReadChipCardNumber());
        }

        [Fact]
        public void MifareBase64ConversionRoundTrips()
        {
            // Four bytes are one full 3-byte group plus one byte, so the Base64 text is 8
            // characters ending in "==" padding; decoding it gives back the same four bytes.
            byte[] raw = { 0x56, 0x45, 0x00, 0xFF };
            string text = MifareConversionFuncs.ConvertData(raw, MifareConversion.BASE64);
            Assert.Equal("VkUA/w==", text);
            Assert.Equal(raw, MifareConversionFuncs.ConvertData(text, MifareConversion.BASE64));
        }

        [Fact]
        public void EduCardContainerImportsFilesByPlaceholder()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "educard-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "first");
            File.WriteAllText(Path.Combine(dir, "b.xml"), "<b/>");
            var box = new VELSATO.Files.ANEduCardContainer();
            // Only the *.xml pattern is imported, so GetXmlData returns b.xml's content and the
            // file list has a single entry; a.txt is left out.
            box.ImportBaseDirectory(dir, new[] { "*.xml" });
            Assert.Equal("<b/>", box.GetXmlData());
            Assert.Single(box.GetFileList());
        }

        [Fact]
        public void IniFileReaderGivesCardNumber()
        {
            // Needs no setup; the number it reports is 8 uppercase hex digits.
            IniFileReader reader = new IniFileReader();
            Assert.Equal(0, reader.ReadChipCardNumber());
            Assert.Matches("^[0-9A-F]{8}$", reader.CardNrId);
        }
        [Fact]
        public void Twn4SerialReaderReadsCardNumber()
        {
            // The emulator creates a pseudo-terminal at this unique path; Open takes it as
            // path:baud.
            string link = Path.Combine(Path.GetTempPath(), "twn4-" + Guid.NewGuid().ToString("N"));
            using (new StubProcess("reader-emulator/reader_emu.py", "--family twn4 --card 04A1B2C3 --pty " + link))
            {
                TWN4SimpleProtocolSerialReader reader = new TWN4SimpleProtocolSerialReader();
                Assert.Equal(0, reader.Open(link + ":9600"));
                try
                {
                    Assert.True(reader.CardInReader);
                    Assert.Equal(0, reader.ReadChipCardNumber());
                    Assert.Equal("04A1B2C3", reader.CardNrId);
                }
                finally { reader.Close(); }
            }
            // The second emulator gets no --card, so reading returns -1.
            using (new StubProcess("reader-emulator/reader_emu.py", "--family twn4 --pty " + link))
            {
                TWN4SimpleProtocolSerialReader reader = new TWN4SimpleProtocolSerialReader();
                reader.Open(link + ":9600");
                try { Assert.Equal(-1, reader.ReadChipCardNumber()); }
                finally { reader.Close(); }
                // CardInReader is checked after Close and is false.
                Assert.False(reader.CardInReader); // a closed port reads nothing
            }
        }
        [Fact]
        public void StrongLinkSerialReaderReadsCardNumber()
        {
            string link = Path.Combine(Path.GetTempPath(), "sl032-" + Guid.NewGuid().ToString("N"));
            using (new StubProcess("reader-emulator/reader_emu.py", "--family sl032 --card 04112233445566 --pty " + link))
            {
                StrongLinkSL032SerialReader reader = new StrongLinkSL032SerialReader();
                Assert.Equal(0, reader.Open(link + ":115200"));
                try
                {
                    Assert.Equal(0, reader.ReadChipCardNumber());
                    Assert.Equal("04112233445566", reader.CardNrId);
                }
                finally { reader.Close(); }
            }
            using (new StubProcess("reader-emulator/reader_emu.py", "--family sl032 --pty " + link))
            {
                StrongLinkSL032SerialReader reader = new StrongLinkSL032SerialReader();
                reader.Open(link + ":115200");
                // With no card, this reader returns -20 instead of the -1 of the other serial
                // reader.
                try { Assert.Equal(-20, reader.ReadChipCardNumber()); }
                finally { reader.Close(); }
            }
        }
        [Fact]
        public void Twn3LegicSerialReaderReadsCardNumber()
        {
            string link = Path.Combine(Path.GetTempPath(), "twn3-" + Guid.NewGuid().ToString("N"));
            using (new StubProcess("reader-emulator/reader_emu.py", "--family twn3 --card 0012345678 --pty " + link))
            {
                // CardIdNrLen 10 matches the 10-digit card number; ReceiveTimeout is 3000.
                TWN3LegicSerialChipReader reader = new TWN3LegicSerialChipReader { CardIdNrLen = 10, ReceiveTimeout = 3000 };
                // a missing port is an error code
                Assert.Equal(-1, reader.Open(link + "-missing:9600"));
                Assert.Equal(0, reader.Open(link + ":9600"));
                try
                {
                    Assert.Equal(0, reader.ReadChipCardNumber());
                    Assert.Equal("0012345678", reader.CardNrId);
                }
                finally { reader.Close(); }
            }
        }
        [Fact]
        public void Twn4LegicNfcSerialReaderSelectsWritesAndReadsASegment()
        {
            string link = Path.Combine(Path.GetTempPath(), "twn4legic-" + Guid.NewGuid().ToString("N"));
            using (new StubProcess("reader-emulator/reader_emu.py", "--family twn3v14 --card 12345678 --pty " + link))
            {
                TWN4LegicNfcSerialChipReader reader = new TWN4LegicNfcSerialChipReader();
                Assert.Equal(0, reader.Open(link + ":9600"));
                try
                {
                    byte[] data = new byte[100], read = null;
                    // The fixed seed 18 gives the same 100 bytes on every run.
                    new Random(18).NextBytes(data);
                    // the card's segment 1 with stamp 56 45 4C; another stamp is refused, and an unselected segment is neither read nor written
                    Assert.Equal(-6, reader.SelectSegment(1, new byte[] { 0x11 }));
                    Assert.Equal(-6, reader.WriteSegment(0, 100, data));
                    Assert.Equal(0, reader.SelectSegment(1, new byte[] { 0x56, 0x45 }));
                    // 100 bytes go in two pieces of at most 60
                    Assert.Equal(0, reader.WriteSegment(20, 100, data));
                    // read starts as null and is filled through ref; it must then equal all 100
                    // bytes written from offset 20.
                    Assert.Equal(0, reader.ReadSegment(20, 100, ref read));
                    Assert.Equal(data, read);
                }
                finally { reader.Close(); }
            }
        }
        [Fact]
        public void PrinterBuiltInReaderReadsCardNumber()
        {
            int port = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--rfid 4711 --tcp 127.0.0.1:" + port))
            {
                // Asyncron is false and Timeout is 2000 for the TCP link.
                var tcp = new VELSATO.Interface.TcpInterface { Port = "127.0.0.1", TcpPort = port, Timeout = 2000, Asyncron = false };
                Assert.Equal(0, tcp.OpenPort());
                var printer = new VELSATO.Printer.EasyPrinterComm { ComPort = tcp, WaitForAnswer = true };
                StrongLinkSL032PrinterChipReader reader = new StrongLinkSL032PrinterChipReader();
                // The reader opens on the printer communication object, not on a port; the TCP
                // link is opened and closed by the test itself.
                Assert.Equal(0, reader.Open(printer));
                // The emulator takes "insert" as a command and logs CARD inserted; the card is
                // then fed from the front slot before it is read.
                emu.Send("insert");
                Assert.NotNull(emu.WaitFor("CARD inserted"));
                Assert.Equal(0, printer.FeedCardFromFrontSlot());
                Assert.Equal(0, reader.ReadChipCardNumber());
                // The emulator's card number 4711 comes back padded with zeros to 10 digits,
                // "0000004711".
                Assert.Equal("0000004711", reader.CardNrId);
                reader.Close();
                tcp.ClosePort();
            }
        }
    }
}
