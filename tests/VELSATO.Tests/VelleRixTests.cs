/*
 * Exercises the configuration editor's Main form in-process. Its private fields are read and
 * written, and its private handlers are called, through reflection. The XML files it saves are
 * then read back with VELSATO_GlobalConfig and checked. xUnit builds a new instance per test, so
 * each test gets a fresh form and a fresh temporary directory from the constructor and Dispose.
 * Modal dialogs block the handler that opens them, so a test queues answers with OnModal before
 * the click; the timer ticks inside the dialog's message loop and answers each window in turn. Two
 * tests also start outside processes: a printer emulator reached over TCP, and the program itself,
 * which is closed through X11.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;
using VELSATO.Files;
using VelleRix;

namespace VELSATO.Tests
{
    /// <summary>
    /// Drives VelleRix's real Main form under Xvfb: its handlers are called as the menu and
    /// buttons call them, and modal dialogs are answered by a WinForms timer.
    /// </summary>
    [Collection("VelleRix")]
    public class VelleRixTests : IDisposable
    {
        /// <summary>
        /// Public is included so the same lookups reach public fields and methods as well as
        /// private ones.
        /// </summary>
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// A random name under the temp path keeps each test's files apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "vrx" + Path.GetRandomFileName());
        readonly Main main;

        public VelleRixTests()
        {
            Directory.CreateDirectory(dir);
            main = new Main();
            // Showing the form creates its window, so handlers and the dialogs they open run
            // against a live, visible form.
            main.Show();
        }

        public void Dispose()
        {
            main.Dispose();
            // The directory is removed recursively, so files a test wrote need no cleanup of their
            // own.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Reads a field by name, searching from the runtime type up through its base types, so
        /// private fields declared on a base class are found too. If no type declares the name, t
        /// becomes null after object and the next GetField throws NullReferenceException, which
        /// fails the test.
        /// </summary>
        static object F(object o, string name)
        {
            for (Type t = o.GetType(); ; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BF);
                if (fi != null) return fi.GetValue(o);
            }
        }
        /// <summary>
        /// Typed read of a field on the Main form; the cast throws InvalidCastException when the
        /// field holds another type.
        /// </summary>
        T C<T>(string name) { return (T)F(main, name); }
        static T C<T>(object o, string name) { return (T)F(o, name); }
        /// <summary>
        /// Looks the method up on the runtime type only; Invoke wraps any exception the handler
        /// throws in TargetInvocationException.
        /// </summary>
        static object Call(object o, string name, params object[] a) { return o.GetType().GetMethod(name, BF).Invoke(o, a); }
        /// <summary>
        /// Calls an event handler with a null sender and empty event args; handlers that use their
        /// sender are called through Call instead, as HistItem_Click is.
        /// </summary>
        static void Click(object o, string handler) { Call(o, handler, null, EventArgs.Empty); }
        /// <summary>
        /// The form's working copy of the configuration, read afresh on each access; tests change
        /// it directly or check what the controls wrote into it.
        /// </summary>
        VELSATO_GlobalConfig Tmp { get { return C<VELSATO_GlobalConfig>("_AusweisConfigTmp"); } }

        /// <summary>Answers the modal windows that open next, one step each, in order.</summary>
        static void OnModal(params KeyValuePair<Func<Form, bool>, Action<Form>>[] steps)
        {
            // A WinForms timer fires on the UI thread, and a modal dialog's message loop keeps
            // dispatching its ticks, so the answers run while the click that opened the dialog is
            // still blocked.
            var t = new Timer { Interval = 100 };
            // i is the next step to answer and n counts ticks, so the timer gives up after 300
            // ticks of 100 ms, about 30 seconds, even if steps remain.
            int i = 0, n = 0;
            t.Tick += (s, e) =>
            {
                if (++n > 300 || i >= steps.Length) { t.Stop(); return; }
                // Of the open forms, the last visible one that matches the current step is taken;
                // a step whose window has not appeared yet waits for a later tick.
                Form f = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && steps[i].Key(x));
                // At most one step is answered per tick, and only once its window is found, so
                // steps must be listed in the order the dialogs open.
                if (f != null) { steps[i++].Value(f); }
            };
            t.Start();
        }
        static KeyValuePair<Func<Form, bool>, Action<Form>> Step(Func<Form, bool> m, Action<Form> a) { return new KeyValuePair<Func<Form, bool>, Action<Form>>(m, a); }
        static KeyValuePair<Func<Form, bool>, Action<Form>> MessageBoxStep(List<string> texts)
        {
            // Matches the runtime's message box form by type name, records its private text field
            // and closes it, so the caller's list holds each message in order.
            return Step(f => f.GetType().Name == "MessageBoxForm", f => { texts.Add(C<string>(f, "msgbox_text")); f.Close(); });
        }
        KeyValuePair<Func<Form, bool>, Action<Form>> SaveDialogStep(string file)
        {
            // The dialog's private form field is read again on every tick, so the step matches
            // only that dialog's own window once it shows.
            SaveFileDialog d = C<SaveFileDialog>("SaveDialog");
            // Typing the path into the file-name box and pressing the dialog's own button lets the
            // form's handler go on with that path.
            return Step(f => f == F(d, "form"), f => { C<ComboBox>(d, "fileNameComboBox").Text = file; C<Button>(d, "openSaveButton").PerformClick(); });
        }

        string NewConfigFile(string name)
        {
            string file = Path.Combine(dir, name);
            // A default configuration is written so Open has a valid file to load.
            new VELSATO_GlobalConfig().WriteToFile(file);
            return file;
        }

        void Open(string file)
        {
            // Setting FileName without showing the dialog hands the loaders the path they read
            // from it.
            C<OpenFileDialog>("OpenDialog").FileName = file;
            Call(main, "RetrieveFileData");
            // Called after loading; the first test expects the file opened last as the first
            // recent entry and the one before it as the second.
            Call(main, "UpdateFileHistory");
        }

        static VELSATO_GlobalConfig Read(string file)
        {
            var c = new VELSATO_GlobalConfig();
            // A non-zero result from ReadFromFile fails the test here, before any value is
            // compared.
            Assert.Equal(0, c.ReadFromFile(file));
            return c;
        }

        [Fact]
        public void OpenChangeSaveSaveAsAndReopenFromHistory()
        {
            // f1 starts as a default file; f2 does not exist until Save As writes it.
            string f1 = NewConfigFile("a.xml"), f2 = Path.Combine(dir, "b.xml");
            Open(f1);
            C<TextBox>("txtUniCode").Text = "UNI-7";
            C<TextBox>("txtSC").Text = "1234";
            C<TextBox>("txtURL").Text = "http://127.0.0.1:8080/ws";
            C<TextBox>("txtTestMifareID").Text = "0815";
            // Display and printer settings sit on child controls of the form, so their inputs are
            // reached through those controls' own fields.
            C<TextBox>(F(main, "displaySettings"), "txtWaitForCard").Text = "Karte bitte";
            C<NumericUpDown>(F(main, "easyCtrl"), "numEraseXStart").Value = 5;
            // The file was opened, so Save writes back to f1 with no dialog queued; each assert
            // below checks that one control's value reached its place in the saved configuration.
            Click(main, "Save_Click");
            VELSATO_GlobalConfig saved = Read(f1);
            Assert.Equal("UNI-7", saved.CustomerConfig.UniCode);
            Assert.Equal("1234", saved.LegicConfig.SC);
            Assert.Equal("http://127.0.0.1:8080/ws", saved.WebServiceConfig.WebUrl);
            Assert.Equal("0815", saved.ValidationAppConfig.TestId);
            Assert.Equal("Karte bitte", saved.DisplaySettingsConfig.TextWaitForCard);
            Assert.Equal(5u, saved.EasyConfig.EraseXStart);

            C<TextBox>("txtUniCode").Text = "UNI-8";
            // Queued before the click, because Save As shows its file dialog modally and the click
            // returns only after the dialog is answered.
            OnModal(SaveDialogStep(f2));
            Click(main, "speichernUnterToolStripMenuItem_Click");
            Assert.Equal("UNI-8", Read(f2).CustomerConfig.UniCode);
            // Save As writes only the new file; f1 keeps the value saved earlier.
            Assert.Equal("UNI-7", Read(f1).CustomerConfig.UniCode);

            Open(NewConfigFile("c.xml"));
            // Opening c.xml after f1 is expected to move f1 to the second history entry, whose
            // text is the full path.
            ToolStripItem[] hist = C<ToolStripMenuItem>("Datei").DropDownItems.Find("HistItem2", true);
            Assert.Equal(f1, hist[0].Text);
            // The menu item goes in as sender, as the menu would pass it.
            Call(main, "HistItem_Click", hist[0], EventArgs.Empty);
            Assert.Equal("UNI-7", C<TextBox>("txtUniCode").Text);

            // an edit asks before another recent file opens; closing the question cancels
            var texts = new List<string>();
            C<TextBox>("txtUniCode").Text = "UNI-9";
            OnModal(MessageBoxStep(texts));
            Call(main, "HistItem_Click", C<ToolStripMenuItem>("Datei").DropDownItems.Find("HistItem2", true)[0], EventArgs.Empty);
            Assert.Equal(new[] { "Die Einstellungen wurden geändert. Speichern?" }, texts);
            // Neither saved nor reloaded: the file keeps UNI-7 and the text box still holds the
            // edit.
            Assert.Equal("UNI-7", Read(f1).CustomerConfig.UniCode);
            Assert.Equal("UNI-9", C<TextBox>("txtUniCode").Text);
            // so does File > Open, before its file dialog
            texts.Clear();
            // This step matches any modal form and records its type name, so the assert shows that
            // the question came first; closing it cancels, and the open dialog never appears.
            OnModal(Step(f => f.Modal, f => { texts.Add(f.GetType().Name); f.Close(); }));
            Click(main, "MenuOpen_Click");
            Assert.Equal(new[] { "MessageBoxForm" }, texts);
        }

        [Fact]
        public void FileThatIsNoConfigShowsTheOpenError()
        {
            string bad = Path.Combine(dir, "bad.xml");
            // Plain text, not XML, so reading it as a configuration fails.
            File.WriteAllText(bad, "no config");
            var texts = new List<string>();
            OnModal(MessageBoxStep(texts));
            // The error box opens during Open, and the queued step closes it so the call can
            // return.
            Open(bad);
            Assert.Equal(new[] { "Die Datei kann nicht als Konfiguration geöffnet werden." }, texts);
        }

        [Fact]
        public void NewConfigurationShowsTheDefaults()
        {
            string f1 = NewConfigFile("a.xml");
            var c = Read(f1);
            c.CustomerConfig.UniCode = "LOADED";
            c.CustomerConfig.CardType = "Gast";
            // The changed file is written back before it is opened, so the form loads these values
            // instead of the defaults.
            c.WriteToFile(f1);
            Open(f1);
            Assert.Equal("LOADED", C<TextBox>("txtUniCode").Text);
            // an edit asks first; No discards it and leaves the file as it was. A card type with no entry stays as it was
            C<TextBox>("txtUniCode").Text = "EDITED";
            Assert.Equal("Gast", Tmp.CustomerConfig.CardType);
            // Setting DialogResult on a modal form ends its loop with that answer, here No to the
            // save question.
            OnModal(Step(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = DialogResult.No));
            Click(main, "MenuItemNew_Click");
            Assert.Equal("LOADED", Read(f1).CustomerConfig.UniCode);
            // New leaves the default UniCode in the text box and "-" as the open dialog's file
            // name.
            Assert.Equal(new VELSATO_GlobalConfig().CustomerConfig.UniCode, C<TextBox>("txtUniCode").Text);
            Assert.Equal("-", C<OpenFileDialog>("OpenDialog").FileName);
            // a cancelled question keeps the save dialog for the next Save of the new file
            C<TextBox>("txtUniCode").Text = "NEW";
            OnModal(Step(f => f.GetType().Name == "MessageBoxForm", f => f.DialogResult = DialogResult.Cancel));
            Click(main, "Save_Click");
            string f2 = Path.Combine(dir, "b.xml");
            // Only the save-dialog step is queued, so the second Save is expected to go straight
            // to the file dialog without asking again.
            OnModal(SaveDialogStep(f2));
            Click(main, "Save_Click");
            Assert.Equal("NEW", Read(f2).CustomerConfig.UniCode);
        }

        [Fact]
        public void OldExeConfigIsConvertedAndSaved()
        {
            string old = Path.Combine(dir, "Validation.exe.config"), f = Path.Combine(dir, "conv.xml");
            // The file holds three settings in the older application-settings layout; the asserts
            // after Save As show where each lands in the new configuration.
            File.WriteAllText(old, "<?xml version=\"1.0\"?><configuration><applicationSettings><Validation.Properties.Settings>" +
                "<setting name=\"Unicode\" serializeAs=\"String\"><value>OLD-UNI</value></setting>" +
                "<setting name=\"Benutzername\" serializeAs=\"String\"><value>olduser</value></setting>" +
                "<setting name=\"LogfileName\" serializeAs=\"String\"><value>old.log</value></setting>" +
                "</Validation.Properties.Settings></applicationSettings></configuration>");
            C<OpenFileDialog>("OpenDialog").FileName = old;
            // The path reaches LoadOldConfig through the open dialog's FileName, as in Open.
            Call(main, "LoadOldConfig");
            Assert.Equal("OLD-UNI", C<TextBox>("txtUniCode").Text);
            OnModal(SaveDialogStep(f));
            // The converted settings have no file of their own yet, so Save As writes them.
            Click(main, "speichernUnterToolStripMenuItem_Click");
            VELSATO_GlobalConfig conv = Read(f);
            Assert.Equal("OLD-UNI", conv.CustomerConfig.UniCode);
            Assert.Equal("olduser", conv.WebServiceConfig.WebUser);
            Assert.Equal("old.log", conv.ValidationAppConfig.LogfileName);
        }

        [Fact]
        public void CardLayoutFieldsForEachPrinter()
        {
            Open(NewConfigFile("a.xml"));
            VELSATO_GlobalConfig g = Tmp;
            // Builds a step that answers the fragment-type dialog with an image or a text field
            // and confirms it.
            Func<bool, KeyValuePair<Func<Form, bool>, Action<Form>>> typeDlg = image => Step(f => f is FragmentTypDlg, f =>
            {
                ((FragmentTypDlg)f).Type = image ? FragmentTypDlg.Fragmentype.Imagefield : FragmentTypDlg.Fragmentype.Textfield;
                C<Button>(f, "btnOK").PerformClick();
            });

            // The easy and smart controls ask for the fragment type on Add, so each Add is
            // preceded by a queued answer.
            foreach (string name in new[] { "easyCtrl", "smartCtrl" })
            {
                object ctl = F(main, name);
                ComboBox sel = C<ComboBox>(ctl, "cmbFieldSelection");
                sel.Text = "Bild1";
                OnModal(typeDlg(true));
                Click(ctl, "btnAdd_Click");
                sel.Text = "Name";
                OnModal(typeDlg(false));
                Click(ctl, "btnAdd_Click");
                // The Name entry is selected again by its text before the text box is filled, and
                // the asserts show the FixText stored on that entry.
                sel.SelectedIndex = sel.Items.Cast<object>().ToList().FindIndex(x => x.ToString() == "Name");
                C<TextBox>(ctl, "txtFixtext").Text = "Max";
            }
            // g was read once before the edits, so these asserts rely on the controls writing into
            // the same configuration object the form holds.
            Assert.Equal("Bild1", g.EasyConfig.ImagesToPrint.Single().Name);
            Assert.Equal("Max", g.EasyConfig.AdditionalText.Single(x => x.Name == "Name").FixText);
            Assert.Equal("Bild1", g.SmartConfig.ImagesToPrint.Single().Name);
            Assert.Equal("Max", g.SmartConfig.AdditionalText.Single(x => x.Name == "Name").FixText);

            // The Mars and CXone controls use their own control and handler names and get no
            // type-dialog answer, so their Add is expected to open none.
            foreach (string[] n in new[] { new[] { "marsCtrl", "cmbMarsFieldSelection", "btnMarsAddTxtFragment_Click", "txtMarsFixtext", "btnMarsDeleteTxtFragment_Click" },
                                           new[] { "cxoneCtrl", "cmbFieldSelection", "btnAdd_Click", "txtFixtext", "btnDelete_Click" } })
            {
                object ctl = F(main, n[0]);
                ComboBox sel = C<ComboBox>(ctl, n[1]);
                sel.Text = "Name";
                Click(ctl, n[2]);
                // Index 2 is expected to be the Name entry just added, since the FixText typed
                // next ends up on it.
                sel.SelectedIndex = 2;
                C<TextBox>(ctl, n[3]).Text = "Max";
            }
            Assert.Equal("Max", g.MarsConfig.AdditionalText.Single(x => x.Name == "Name").FixText);
            Assert.Equal("Max", g.CXoneConfig.AdditionalText.Single(x => x.Name == "Name").FixText);

            // the name of a fixed entry is refused with the code's warning
            var texts = new List<string>();
            object easy = F(main, "easyCtrl");
            C<ComboBox>(easy, "cmbFieldSelection").Text = "Ungueltig";
            // Two steps in order: the type dialog is answered first, then the warning that follows
            // is recorded.
            OnModal(typeDlg(false), MessageBoxStep(texts));
            Click(easy, "btnAdd_Click");
            Assert.Equal(new[] { "Ein Feld mit diesem Namen gibt es schon." }, texts);

            // Each control deletes the entry at index 2; the empty lists afterwards show it was
            // the only additional text entry in each.
            foreach (string[] n in new[] { new[] { "easyCtrl", "cmbFieldSelection", "btnDelete_Click" }, new[] { "smartCtrl", "cmbFieldSelection", "btnDelete_Click" },
                                           new[] { "marsCtrl", "cmbMarsFieldSelection", "btnMarsDeleteTxtFragment_Click" }, new[] { "cxoneCtrl", "cmbFieldSelection", "btnDelete_Click" } })
            {
                object ctl = F(main, n[0]);
                C<ComboBox>(ctl, n[1]).SelectedIndex = 2;
                Click(ctl, n[2]);
            }
            Assert.Empty(g.EasyConfig.AdditionalText);
            Assert.Empty(g.SmartConfig.AdditionalText);
            Assert.Empty(g.MarsConfig.AdditionalText);
            Assert.Empty(g.CXoneConfig.AdditionalText);
        }

        [Fact]
        public void ReaderDataSourceFontPositionAndAdminSettings()
        {
            string f1 = NewConfigFile("a.xml");
            Open(f1);
            // Index 0 of the database type list is expected to turn ODBC on, as the UseOdbc assert
            // shows.
            C<ComboBox>("cmbDatabasetype").SelectedIndex = 0;
            C<TextBox>("txtOdbcConName").Text = "dsn1";
            C<TextBox>("txtKeyA1").Text = "A0A1A2A3A4A5";
            C<ComboBox>("cmbWebServiceType").SelectedIndex = 1;

            // The font is set on the dialog beforehand, so accepting it unchanged returns this
            // font.
            C<FontDialog>("fontDialog").Font = new Font("DejaVu Sans", 14, FontStyle.Bold);
            // The font button opens three dialogs in turn: the font dialog is accepted, the colour
            // dialog is cancelled, and the positioning dialog gets its values and OK.
            OnModal(Step(f => f == F(C<FontDialog>("fontDialog"), "form"), f => f.DialogResult = DialogResult.OK),
                    Step(f => f == F(C<ColorDialog>("colorDialog"), "form"), f => f.DialogResult = DialogResult.Cancel),
                    Step(f => f is dlgPositioning, f =>
                    {
                        C<NumericUpDown>(f, "numX").Value = 10; C<NumericUpDown>(f, "numY").Value = 20;
                        C<NumericUpDown>(f, "numWidth").Value = 300; C<NumericUpDown>(f, "numHeight").Value = 40;
                        C<Button>(f, "btnOK").PerformClick();
                    }));
            // One click runs the whole chain; the asserts show that the cancelled colour does not
            // stop the font and position from being kept.
            Click(main, "btnFontColor_Click");

            OnModal(Step(f => f is dlgErrorManagement, f =>
            {
                C<TextBox>(f, "txtTerminalName").Text = "T9";
                C<TextBox>(f, "txtSmtpHost").Text = "127.0.0.1";
                // One receiver per line, saved as a list in the same order.
                C<TextListEditor>(f, "lstMailReceiver").Lines = new[] { "a@example.org", "b@example.org" };
                C<Button>(f, "btnOK").PerformClick();
            }));
            Click(main, "btnValidationAdminConfig_Click");

            // Nothing is saved before this; both dialogs' results are checked only in the written
            // file.
            Click(main, "Save_Click");
            VELSATO_GlobalConfig s = Read(f1);
            Assert.True(s.OdbcConfig.UseOdbc);
            Assert.Equal("dsn1", s.OdbcConfig.ODBC_ConnectionName);
            Assert.Equal("A0A1A2A3A4A5", s.MifareConfig.MifareKeyA1);
            // The expected value is parsed from the enum's second name, matching index 1 chosen
            // above without relying on numeric enum values.
            Assert.Equal(Enum.Parse(typeof(VELSATO.WebService.WebServiceTypes), Enum.GetNames(typeof(VELSATO.WebService.WebServiceTypes))[1]), s.WebServiceConfig.WebServiceType);
            Assert.Equal("DejaVu Sans", s.ValidationAppConfig.ScreenDesign.FontName);
            Assert.Equal(14, s.ValidationAppConfig.ScreenDesign.FontSize);
            Assert.Equal(new Rectangle(10, 20, 300, 40), s.ValidationAppConfig.ScreenDesign.Position);
            Assert.Equal("T9", s.ValidationAppConfig.ValidationAdminConfig.TerminalName);
            Assert.Equal("127.0.0.1", s.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host);
            Assert.Equal(new[] { "a@example.org", "b@example.org" }, s.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver);
        }

        [Fact]
        public void TftImagesAreUploadedToTheEasyPrinter()
        {
            string bg = Path.Combine(dir, "bg.png"), err = Path.Combine(dir, "err.png");
            // Both images are 480 by 272, and each upload below is expected to carry 261120 bytes,
            // which is 480 × 272 × 2.
            using (var b = new Bitmap(480, 272)) { b.Save(bg, ImageFormat.Png); b.Save(err, ImageFormat.Png); }
            Open(NewConfigFile("a.xml"));
            // The image paths and the printer address are set in the working copy directly; no
            // input is driven for them.
            Tmp.ValidationAppConfig.BackgroundImage = bg;
            Tmp.ValidationAppConfig.ErrorScreen = err;
            Tmp.EasyConfig.PortConfig = "127.0.0.1";
            object tft = F(main, "tftSettings");
            C<CheckBox>(tft, "chkTftActivate").Checked = true;
            var texts = new List<string>();
            // TFTSettings connects to the EasyPrinter's own TCP port (TcpInterface's 50020)
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:50020"))
            {
                OnModal(MessageBoxStep(texts));
                // The click runs the upload and then shows the success message, which the queued
                // step records and closes.
                Click(tft, "btnTftConfigure_Click");
                Assert.Equal(new[] { "Configuration successful!" }, texts);
                // activated (bit 5 of the extended definition bits), rebooted, two whole images loaded, rebooted
                Assert.True(System.Threading.SpinWait.SpinUntil(() => emu.Lines.Count(l => l == "REBOOT") == 2, 5000));
                Assert.Equal(new[] { "TFT on", "REBOOT", "TFT ERASE", "TFT IMAGE bytes=261120", "TFT IMAGE bytes=261120", "REBOOT" },
                    emu.Lines.Where(l => l.StartsWith("TFT") || l == "REBOOT"));
            }
        }

        [Fact]
        public void ProgramStartsAndOpensGlobalConfigAboveTheExe()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelleRix.exe");
            // The global configuration goes one directory above the exe's; for bin/x/VelleRix.exe
            // it becomes bin/GlobalConfig.Xml.
            string global = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(exe)), "GlobalConfig.Xml");
            string appConfig = "/usr/share/VelleRix/VelleRix/AppConfig.xml";
            // The existing app config at this fixed path is kept in memory and written back in
            // finally.
            string keep = File.Exists(appConfig) ? File.ReadAllText(appConfig) : null;
            // The in-process form is disposed first, so its window cannot be the one CloseWindow
            // finds by title.
            main.Dispose();
            new VELSATO_GlobalConfig().WriteToFile(global);
            var seed = new XMLAppConfig();
            // One known recent entry seeds the list, so the assert can show the opened file added
            // in front of it.
            seed.FileManager.AddFile("/x/recent.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(appConfig)); // VelleRix.exe makes it on its first start
            seed.WriteToFile(appConfig);
            try
            {
                using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
                {
                    // Up to 30 seconds to find the window, then up to 20 for the process to exit
                    // after the close request.
                    Assert.True(X11.CloseWindow("VelleRix", 30000));
                    Assert.True(p.WaitForExit(20000));
                }
                // closing writes the recent-files list it read at start, the opened file on top
                var app = new XMLAppConfig();
                Assert.Equal(0, app.ReadFromFile(appConfig));
                // Five slots: the global file first, the seeded entry second, the rest empty.
                Assert.Equal(new[] { global, "/x/recent.xml", "", "", "" }, app.FileManager.LastFiles);
            }
            finally
            {
                File.Delete(global);
                if (keep != null) File.WriteAllText(appConfig, keep);
            }
        }

        /// <summary>Asks a top-level window to close, as a window manager's close button does.</summary>
        static class X11
        {
            [StructLayout(LayoutKind.Sequential)]
            struct ClientMessage
            {
                /// <summary>
                /// Fields follow X11's client message event in order; IntPtr fills the C long and
                /// pointer slots, and d0 to d4 are its five data words.
                /// </summary>
                public int type; public IntPtr serial; public int send_event; public IntPtr display, window, message_type;
                public int format; public IntPtr d0, d1, d2, d3, d4;
                /// <summary>
                /// Twelve more words bring the struct to the size of a full XEvent, which
                /// XSendEvent reads.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] public IntPtr[] pad;
            }
            const string X = "libX11.so.6";
            [DllImport(X)] static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport(X)] static extern IntPtr XDefaultRootWindow(IntPtr d);
            [DllImport(X)] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out uint n);
            [DllImport(X)] static extern int XFetchName(IntPtr d, IntPtr w, out IntPtr name);
            [DllImport(X)] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
            [DllImport(X)] static extern int XSendEvent(IntPtr d, IntPtr w, bool propagate, IntPtr mask, ref ClientMessage e);
            [DllImport(X)] static extern int XFlush(IntPtr d);
            [DllImport(X)] static extern int XCloseDisplay(IntPtr d);

            public static bool CloseWindow(string titleStart, int ms)
            {
                // A null name opens the display named by the DISPLAY environment variable.
                IntPtr d = XOpenDisplay(IntPtr.Zero);
                try
                {
                    // Polls every 500 ms until the deadline; only direct children of the root
                    // window are examined.
                    for (DateTime until = DateTime.Now.AddMilliseconds(ms); DateTime.Now < until; System.Threading.Thread.Sleep(500))
                    {
                        IntPtr root, parent, children; uint n;
                        XQueryTree(d, XDefaultRootWindow(d), out root, out parent, out children, out n);
                        for (int i = 0; i < n; i++)
                        {
                            IntPtr w = Marshal.ReadIntPtr(children, i * IntPtr.Size), name;
                            // Windows with no name, or whose title does not start with titleStart,
                            // are skipped; the first match ends the search.
                            if (XFetchName(d, w, out name) == 0 || name == IntPtr.Zero || !Marshal.PtrToStringAnsi(name).StartsWith(titleStart)) continue;
                            // The matched window gets 2 more seconds before the close request is
                            // sent.
                            System.Threading.Thread.Sleep(2000);
                            // Type 33 is X11's ClientMessage; the WM_DELETE_WINDOW atom goes in
                            // the first data word under WM_PROTOCOLS.
                            var e = new ClientMessage { type = 33, display = d, window = w, message_type = XInternAtom(d, "WM_PROTOCOLS", false), format = 32, d0 = XInternAtom(d, "WM_DELETE_WINDOW", false), pad = new IntPtr[12] };
                            // An event mask of zero sends the event to the client that created the
                            // window.
                            XSendEvent(d, w, false, IntPtr.Zero, ref e);
                            XFlush(d);
                            // True means only that the request was sent; the caller waits for the
                            // process to exit to see it obeyed.
                            return true;
                        }
                    }
                    // False when no matching window appeared before the deadline.
                    return false;
                }
                finally { XCloseDisplay(d); }
            }
        }
    }
}
