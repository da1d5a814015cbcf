/*
 * Drives the printer, display, firmware, network output and power-reset code against Python
 * emulator scripts that run as child processes, and checks both the return codes and the lines
 * each emulator prints about what it received. StubProcess starts a script, waits for its READY
 * line and collects its standard output on a background thread; tests send it commands on standard
 * input and poll its lines with WaitFor. The printer tests share EasyPrinterJob, which runs one
 * full card job over whatever port the test opened, and Logo, whose 800 black dots are the count
 * every raster check expects. Environment variables set here stay set for the rest of the test
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VELSATO.Application.Powersupply;
using VELSATO.Interface;
using VELSATO.Interface.XPort;
using VELSATO.Printer;
using Xunit;

namespace VELSATO.Tests
{
    /// <summary>Starts a stand-in from stubs/ and collects what it reports on stdout.</summary>
    public sealed class StubProcess : IDisposable
    {
        /// <summary>
        /// The python3 child; it lives until Dispose kills it.
        /// </summary>
        private readonly Process _p;
        /// <summary>
        /// Every line the child has printed, in order; output events arrive on another thread, so
        /// every access locks the list.
        /// </summary>
        private readonly List<string> _lines = new List<string>();

        public static string Root
        {
            get
            {
                // Walks up from the test binaries until a directory holds stubs; for example
                // /r/tests/bin/Debug/ becomes /r/tests/bin/Debug after trimming, then
                // /r/tests/bin, and so on. TrimEnd is needed because for a path ending in a slash
                // GetDirectoryName returns the same directory and the walk would not move.
                string d = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(d, "stubs")))
                    d = Path.GetDirectoryName(d.TrimEnd('/'));
                return d;
            }
        }

        public StubProcess(string script, string args)
        {
            // -u stops Python from buffering its output, so each line reaches OutputDataReceived
            // as soon as the script prints it.
            var psi = new ProcessStartInfo("python3", "-u " + Path.Combine(Root, "stubs", script) + " " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            _p = Process.Start(psi);
            // Data is null when the stream closes, and that null is not stored.
            _p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            _p.BeginOutputReadLine();
            // Waits up to 20 s for the READY line, so a test talks to the script only after it
            // reports ready; a script that never reports fails the test here.
            Assert.NotNull(WaitFor("READY", 20000));
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can search it while new lines arrive.
        /// </summary>
        public List<string> Lines { get { lock (_lines) return _lines.ToList(); } }

        public void Send(string line)
        {
            _p.StandardInput.WriteLine(line);
            _p.StandardInput.Flush();
        }

        /// <summary>
        /// Searches every line seen since the start, not just new ones, and neither order nor count
        /// is checked; a line printed by an earlier step matches again, which is why
        /// FirmwareLoaderProgramsAgainAfterAStop counts lines instead. Gives null after ms
        /// milliseconds, polling every 20 ms.
        /// </summary>
        public string WaitFor(string start, int ms = 5000)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until)
            {
                string l = Lines.FirstOrDefault(x => x.StartsWith(start));
                if (l != null) return l;
                Thread.Sleep(20);
            }
            return null;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port; the listener is stopped again
            // and only the number is passed on to the emulator.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill can throw when the child has already ended; that is ignored so Dispose still
            // releases the process.
            try { _p.Kill(); } catch { }
            _p.Dispose();
        }
    }

    public class DeviceTests
    {
        private static TcpInterface Tcp(int port)
        {
            // Port holds the host address and TcpPort the number; with Asyncron false calls wait
            // up to Timeout ms for an answer.
            var t = new TcpInterface { Port = "127.0.0.1", TcpPort = port, Timeout = 2000, Asyncron = false };
            Assert.Equal(0, t.OpenPort());
            return t;
        }

        /// <summary>Open, firmware, status, feed, print texts and an image, erase an area, eject: as the terminal does it.</summary>
        private static void EasyPrinterJob(PrinterDispatcher.PrinterType type, BasicInterface port, StubProcess emu)
        {
            var pd = new PrinterDispatcher();
            pd.Type = type;
            pd.ComPort = port;
            pd.Printer.WaitForAnswer = true;
            // WaitForAnswer is set before Open so every command below waits for the emulator's
            // reply.
            Assert.Equal(PrinterDispatcher.Errors.None, pd.Open());

            string version = "";
            Assert.Equal(0, pd.Printer.GetFirmware(ref version));
            // The firmware string the emulator reports depends on the printer type, so CXone and
            // the other types expect different text.
            Assert.Equal(type == PrinterDispatcher.PrinterType.CXone ? "CX00041108" : "EP00041108", version);

            // 0xFF is preset so the check proves PrinterState wrote the value; with no card
            // inserted it must be 0.
            byte state = 0xFF;
            Assert.Equal(0, pd.PrinterState(ref state));
            Assert.Equal(0, state);
            // The insert command makes the emulator put a card at the front slot, which the next
            // state must show.
            emu.Send("insert");
            Assert.NotNull(emu.WaitFor("CARD inserted"));
            Assert.Equal(0, pd.PrinterState(ref state));
            Assert.Equal(BasicPrinter.CXM_PHOTO_SENSOR_FORNT_POS, state);

            Assert.Equal(0, pd.FeedCardFromFrontSlot());
            Assert.Equal(0, pd.PrinterState(ref state));
            // After the feed only the print-position bit is required, so other bits may be set
            // too.
            Assert.NotEqual(0, state & BasicPrinter.CXM_CARD_IN_PRINT_POS);

            pd.Printer.InitPrintData();
            pd.Printer.AddText("Valid until 12/2026", 10, 200, false, false);
            pd.Printer.AddText("Terminal 7", 20, 260, false, true, PrinterFonts.Large, false);
            pd.Printer.AddBitmap(2, 100, Logo(), 10, 40, Imaging.Ditheringalgorithm.NODITHERING);
            Assert.Equal(0, pd.PrintCard());
            // the image's black dots: a 40 x 20 block on white
            Assert.EndsWith(" black=800", emu.WaitFor("PRINT raster_lines="));
            // WaitFor does not check order, so the two texts may reach the emulator in either
            // order.
            Assert.NotNull(emu.WaitFor("TEXT x=20 y=260 font=E landscape=0 rotate=1 'Terminal 7'"));
            Assert.NotNull(emu.WaitFor("TEXT x=10 y=200 font=C landscape=0 rotate=0 'Valid until 12/2026'"));
            Assert.NotNull(emu.WaitFor("CARD printed"));

            // The erase command belongs to EasyPrinterComm only, so it is sent only when the
            // dispatcher created that class for this type.
            if (pd.Printer is EasyPrinterComm)
            {
                Assert.Equal(0, ((EasyPrinterComm)pd.Printer).SendEraseArea(300, 400, 2, 90, EasyPrinterComm.EasyAreaEraseType.PERMANENT));
                Assert.NotNull(emu.WaitFor("ERASE type=2 x=02 y=0300 x2=90 y2=0400"));
            }

            Assert.Equal(0, pd.ExitCard());
            Assert.NotNull(emu.WaitFor("CARD ejected"));
            // The dispatcher is closed before its port, which the test opened and still owns.
            pd.Close();
            port.ClosePort();
        }

        /// <summary>An image field: 80 x 40 dots, white, with a black block of 40 x 20 dots.</summary>
        private static System.Drawing.Bitmap Logo()
        {
            var bmp = new System.Drawing.Bitmap(80, 40);
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.White);
                // The block starts at 16, 10 and covers 40 x 20 dots, so it lies fully inside the
                // 80 x 40 image.
                g.FillRectangle(System.Drawing.Brushes.Black, 16, 10, 40, 20);
            }
            return bmp;
        }

        [Fact]
        public void EasyPrinterOverTcpPrintsACard()
        {
            int p = StubProcess.FreePort();
            // The emulator must listen on the port before EasyPrinterJob opens its TCP connection;
            // the StubProcess constructor waits for READY first.
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
                EasyPrinterJob(PrinterDispatcher.PrinterType.EasyPrinter, Tcp(p), emu);
        }

        [Fact]
        public void EasyPrinterOverSerialPrintsACard()
        {
            string link = PtyLink("easy");
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--pty " + link))
                EasyPrinterJob(PrinterDispatcher.PrinterType.EasyPrinter, Pty(link, false), emu);
        }

        private static SerialInterface Pty(string link, bool asyncron)
        {
            // MinDataToRead 1 lets a read return as soon as one byte is there; the job opens the
            // path only after the emulator has reported READY.
            var com = new SerialInterface { Port = link, ComBaudRate = 57600, Timeout = 2000, MinDataToRead = 1, Asyncron = asyncron };
            Assert.Equal(0, com.OpenPort());
            return com;
        }

        private static string PtyLink(string name)
        {
            // A fresh path in the temp directory, kept apart per call by the GUID's 32 hex digits,
            // which the emulator gets with --pty and the serial port then opens.
            return Path.Combine(Path.GetTempPath(), "velsato-" + name + "-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void CXonePrintsACard()
        {
            string link = PtyLink("cxone");
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model cxone --pty " + link))
                EasyPrinterJob(PrinterDispatcher.PrinterType.CXone, Pty(link, false), emu);
        }

        [Fact]
        public void SmartPrinterPrintsACard()
        {
            string link = PtyLink("smart");
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--model smart --pty " + link))
            {
                var pd = new PrinterDispatcher();
                pd.Type = PrinterDispatcher.PrinterType.SMART;
                // This port is asynchronous: answers come back as MsgEvent messages rather than as
                // return values, so the test watches the message texts.
                var com = Pty(link, true);
                pd.ComPort = com;
                var messages = new List<string>();
                pd.MsgEvent += (s, e) => { lock (messages) messages.Add(e.Message); };
                // Checks up to 100 times with 50 ms pauses, about 5 s, for a message containing
                // the text; the lock is needed because messages arrive on the port's thread.
                Func<string, bool> seen = text =>
                {
                    for (int i = 0; i < 100; i++, Thread.Sleep(50))
                        lock (messages) if (messages.Any(m => m.Contains(text))) return true;
                    return false;
                };

                Assert.Equal(0, pd.GetFirmware());
                Assert.True(seen("Firmware (SM00041108) received!"));
                emu.Send("insert");
                Assert.NotNull(emu.WaitFor("CARD inserted"));
                Assert.Equal(0, pd.FeedCardFromFrontSlot());
                Assert.NotNull(emu.WaitFor("CARD printer"));
                Assert.True(seen("Feed completed"));

                pd.Printer.InitPrintData();
                pd.Printer.AddText("Valid until 12/2026", 10, 200, false, false, PrinterFonts.Medium, false);
                pd.Printer.AddBitmap(2, 100, Logo(), 10, 40, Imaging.Ditheringalgorithm.NODITHERING);
                Assert.Equal(0, pd.PrintCard());
                // Unlike the other printers, the exact raster line is checked: 40 lines, width 96
                // and Logo's 800 black dots.
                Assert.NotNull(emu.WaitFor("PRINT raster_lines=40 width=96 black=800"));
                Assert.NotNull(emu.WaitFor("PRINT start acknowledged"));
                Assert.NotNull(emu.WaitFor("TEXT x=10 y=200 font=D landscape=0 rotate=0 'Valid until 12/2026'"));
                Assert.True(seen("Printing completed"));
                Assert.Equal(0, pd.ExitCard());
                Assert.NotNull(emu.WaitFor("CARD ejected"));
                com.ClosePort();
            }
        }

        [Fact]
        public void MarsPrinterPrintsThroughItsDriver()
        {
            string log = Path.GetTempFileName();
            // The log path is set in the environment before the dispatcher creates the MARS
            // driver, and the test reads that file at the end to see what the driver was told; the
            // variable stays set for the rest of the process.
            Environment.SetEnvironmentVariable("RIC250R_LOG", log);
            // the dispatcher opens a MARS printer with its type (its driver has no port to hand over)
            var pd = new PrinterDispatcher { Type = PrinterDispatcher.PrinterType.MARS };
            Assert.NotEqual("", pd.Printer.ComString);
            byte state = 0xFF;
            // The expected state codes are 0 before the feed, 0x04 after it and 0x02 after
            // printing.
            Assert.Equal(0, pd.PrinterState(ref state));
            Assert.Equal(0, state);
            Assert.Equal(0, pd.FeedCardFromFrontSlot());
            Assert.Equal(0, pd.PrinterState(ref state));
            Assert.Equal(0x04, state);

            var mars = (MarsComm)pd.Printer;
            mars.InitPrintData();
            // The first four arguments reappear in the FORMAT line below as x=40, y=300 and dir=2,
            // and the last three as zoom=1x1 and pitch=2.
            mars.AddText("ungültig", 40, 300, true, false, 1, 1, 2);
            Assert.Equal(0, pd.PrintCard());
            Assert.Equal(0, pd.PrinterState(ref state));
            Assert.Equal(0x02, state);
            Assert.Equal(0, pd.ExitCard());
            Assert.Equal(0, pd.Close());
            string[] lines = File.ReadAllLines(log);
            Assert.Contains("FORMAT 0 dir=2 x=40 y=300 zoom=1x1 pitch=2", lines);
            Assert.Contains("TEXT 0 'ungültig'", lines);
            // The PRINT line must report a nonzero image even though only a text was added.
            Assert.Contains(lines, l => l.StartsWith("PRINT texts=1 image=") && !l.EndsWith("image=0"));
            // After Close the driver refuses further work, so a feed must fail.
            Assert.NotEqual(0, pd.FeedCardFromFrontSlot());
            File.Delete(log);
        }

        [Fact]
        public void UsbPrintersAreListedAndDriven()
        {
            int p = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
            {
                // Each entry is name=host:port, entries are separated by semicolons; EP0816 points
                // at loopback port 1, where nothing listens, so only EP0815 can be opened. Each
                // name is listed with a USB: prefix.
                Environment.SetEnvironmentVariable("VELSATO_USB_PRINTERS", "EP0815=127.0.0.1:" + p + ";EP0816=127.0.0.1:1");
                Assert.Equal(new[] { "USB:EP0815", "USB:EP0816" }, UsbInterface.GetUsbPrinters());
                var usb = new UsbInterface { Port = "USB:EP0816", Asyncron = false, Timeout = 2000 };
                // Opening the device with nothing behind it must give a nonzero result, not hang
                // or throw.
                Assert.NotEqual(0, usb.OpenPort());
                usb = new UsbInterface { Port = "USB:EP0815", Asyncron = false, Timeout = 2000 };
                Assert.Equal(0, usb.OpenPort());
                EasyPrinterJob(PrinterDispatcher.PrinterType.EasyPrinterUsb, usb, emu);
                // the packed raster ends in white rows: the printer unpacks all 40 of them
                Assert.NotNull(emu.WaitFor("PRINT raster_lines=40 width=768 black=800"));
            }
        }

        [Fact]
        public void TftDisplayFlashIsErasedAndLoadedWithAnImage()
        {
            int p = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
            {
                var pd = new PrinterDispatcher { Type = PrinterDispatcher.PrinterType.EasyPrinter };
                pd.ComPort = Tcp(p);
                // The display commands go through the printer's link, so the dispatcher's TCP port
                // carries them to the emulator.
                var tft = new WinstarTftComm(pd.Printer);
                Assert.Equal(0, tft.EraseFlash());
                Assert.NotNull(emu.WaitFor("TFT ERASE"));

                var progress = new List<int>();
                // Progress values are collected in order; the last one must be 100 once the load
                // returns.
                tft.LoadImageProgress += (s, e) => progress.Add(e.Progess);
                using (var image = new System.Drawing.Bitmap(480, 272))
                    Assert.Equal(0, tft.LoadImageToFlash(image));
                // The whole line is compared, so the emulator must report exactly this byte count
                // for a 480 x 272 image.
                Assert.Equal("TFT IMAGE bytes=261120", emu.WaitFor("TFT IMAGE"));
                Assert.Equal(100, progress.Last());
                // An image of another size is refused with -99, so only the 480 x 272 load reaches
                // the emulator.
                Assert.Equal(-99, tft.LoadImageToFlash(new System.Drawing.Bitmap(10, 10)));
                // 300 characters check that a long text reaches the display whole.
                string text = new string('x', 300);
                Assert.Equal(0, tft.ShowText(text, System.Drawing.Color.Black, System.Drawing.Color.White, 0, 0));
                Assert.NotNull(emu.WaitFor("TFT TEXT '" + text + "'"));
                pd.ComPort.ClosePort();
            }
        }

        [Fact]
        public void FirmwareLoaderProgramsTheBootloader()
        {
            int p = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
            {
                var pd = new PrinterDispatcher { Type = PrinterDispatcher.PrinterType.EasyPrinter };
                pd.ComPort = Tcp(p);
                var loader = new AVRBootLoader { PrinterDisp = pd };
                var progress = new List<int>();
                loader.ProgressChanged += v => { lock (progress) progress.Add(v); };
                // A file that does not exist answers -1.
                Assert.Equal(-1, loader.AvrBootloaderProgram("/nonexistent.hex"));
                Assert.Equal(0, loader.AvrBootloaderProgram(Path.Combine(StubProcess.Root, "tests/VELSATO.Tests/Data/Device/firmware.hex")));
                // The emulator reports the byte count and checksum of the firmware it received; up
                // to 10 s are allowed for programming.
                Assert.NotNull(emu.WaitFor("FIRMWARE bytes=72 sum=3376", 10000));
                // Programming finishes on the loader's thread, so the test waits up to 5 s for
                // progress 100; the lock is needed because ProgressChanged is raised there.
                for (int i = 0; i < 50 && !progress.Contains(100); i++) Thread.Sleep(100);
                lock (progress) Assert.Equal(100, progress.Last());
                loader.StopPrintJob();
                // a file without 32-bit addresses goes to the AT loader after the erase, which gets no CR here: the job ends with an error
                string hex16 = Path.GetTempFileName();
                File.WriteAllLines(hex16, new[] { ":10200000000102030405060708090A0B0C0D0E0F58", ":00000001FF" });
                // The call returns 0 because the job starts in the background; its failure shows
                // only in Run going false and in ErrorMessage.
                Assert.Equal(0, loader.AvrBootloaderProgram(hex16));
                // Waits up to 10 s for the background job to end.
                for (int i = 0; i < 100 && loader.Run; i++) Thread.Sleep(100);
                Assert.False(loader.Run);
                Assert.StartsWith("FEHLER:", loader.ErrorMessage);
                File.Delete(hex16);
                pd.ComPort.ClosePort();
            }
        }

        [Fact]
        public void FirmwareLoaderProgramsAgainAfterAStop()
        {
            int p = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
            {
                var pd = new PrinterDispatcher { Type = PrinterDispatcher.PrinterType.EasyPrinter };
                pd.ComPort = Tcp(p);
                var loader = new AVRBootLoader { PrinterDisp = pd };
                // Counts matching lines rather than using WaitFor, which would find the first
                // run's line again; after run n exactly n must exist.
                Func<int> done = () => emu.Lines.Count(l => l.StartsWith("FIRMWARE bytes=72 sum=3376"));
                for (int run = 1; run <= 2; run++)
                {
                    Assert.Equal(0, loader.AvrBootloaderProgram(Path.Combine(StubProcess.Root, "tests/VELSATO.Tests/Data/Device/firmware.hex")));
                    for (int i = 0; i < 100 && done() < run; i++) Thread.Sleep(100);
                    Assert.Equal(run, done());
                    // StopPrintJob ends each run, and the next run must start and program the
                    // emulator again.
                    loader.StopPrintJob();
                }
                pd.ComPort.ClosePort();
            }
        }

        [Fact]
        public void XPortIsFoundAndSwitchesItsOutputs()
        {
            // The responder takes the address it answers on; the test then searches that single
            // address.
            using (var xport = new StubProcess("xport/xport_responder.py", "127.0.0.5"))
            {
                var handler = new XPortHandler();
                Assert.Equal(0, handler.Search(IPAddress.Parse("127.0.0.5"), IPAddress.Parse("127.0.0.5"), IPAddress.Parse("255.255.255.248")));
                // Exactly one device must answer the search, and its text shows name, address and
                // MAC as the responder reports them.
                XPortUdp found = Assert.Single(handler.Devices);
                Assert.Equal("XPORT EMULATOR :: 127.0.0.5 [MAC: 00-20-4A-12-34-56]", found.ToString());

                // SelectDevice returns the same object found by the search, not a copy.
                Assert.Same(found, handler.SelectDevice(IPAddress.Parse("127.0.0.5")));
                Assert.True(handler.SwitchOn(3));
                // The emulator reports the pin state after each switch; after SwitchOff two states
                // are awaited, 0x0a and 0x0b, and WaitFor does not check their order.
                Assert.NotNull(xport.WaitFor("PINS state=0x08"));
                Assert.True(handler.SwitchOff(3));
                Assert.NotNull(xport.WaitFor("PINS state=0x0a"));
                Assert.NotNull(xport.WaitFor("PINS state=0x0b"));

                // a port left open answers one request after another
                var com = new NetworkBaseComm { ComPort = new NetworkInterface { Port = "127.0.0.5", UdpPort = 30704, Asyncron = false }, WaitForAnswer = true };
                Assert.Equal(0, com.OpenPort());
                // The request byte is 0x13; the answer echoes it and carries 0x0b, the last pin
                // state the responder reported.
                byte[] ask = { 0x13, 0, 0, 0, 0, 0, 0, 0, 0 }, answer = null;
                // Sending twice on one open port checks that the second request gets an answer
                // too; answer then holds the second reply.
                for (int i = 0; i < 2; i++)
                    Assert.Equal(0, com.DataToSend(ask, ask.Length, 5, ref answer, 0, 2000));
                Assert.Equal(new byte[] { 0x13, 0x0b, 0, 0, 0 }, answer);
                com.ClosePort();
            }
        }

        [Fact]
        public void EPPowerResetSendsItsReset()
        {
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--reset 127.0.0.6:50021"))
            {
                Assert.True(new EPPowerReset("127.0.0.6").SwitchOff(1));
                Assert.NotNull(emu.WaitFor("RESET power"));
                Assert.False(new EPPowerReset("127.0.0.7").SwitchOff(1));
            }
        }

        [Fact]
        public void PrinterThatDoesNotAnswerEndsInTimeout()
        {
            int p = StubProcess.FreePort();
            // --mute makes the emulator read but never reply.
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--mute --tcp 127.0.0.1:" + p))
            {
                var tcp = Tcp(p);
                // The timeout is cut to 500 ms; the elapsed check allows 400 ms so small timing
                // differences do not fail the test.
                tcp.Timeout = 500;
                var com = new EasyPrinterComm { ComPort = tcp, WaitForAnswer = true };
                var messages = new List<PrinterMessageEventArgs>();
                com.MessageEvent += (s, e) => messages.Add(e);
                string version = "";
                var sw = Stopwatch.StartNew();
                // GetFirmware still answers 0: the missing reply shows only in a firmware version
                // of 0 and in one state message with error number 1.
                Assert.Equal(0, com.GetFirmware(ref version));
                Assert.True(sw.ElapsedMilliseconds >= 400);
                Assert.Equal(0, com.PrinterFirmwareVersion);
                var m = Assert.Single(messages);
                Assert.Equal(1, m.ErrorNumber);
                Assert.Equal(PrinterMessageEventArgs.PrinterMessageType.StateMessage, m.MessageType);
                tcp.ClosePort();
            }
        }
    }
}
