/*
 * Each test gets its own random temp folder holding a copy of sySanCfg.xml taken from beside the
 * sySanCfg assembly, points WizardHandler at that folder, reads it and shows a fresh DefineDevices
 * page. The tests then press the page's buttons through Click. Click handles the device dialog and
 * message boxes that open modally by polling them from a timer. The tests check the device list
 * box and the DevMap of WizardHandler.WizardData, and reread written files with a new sySanCfg.
 * Dispose closes the page and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SylaVex;
using VELSATO.Application;
using VELSATO.Application.Powersupply;
using VELSATO.Files;
using Xunit;

namespace VELSATO.Tests
{
    /// <summary>Tests that store a licence in the registry run one at a time with the ones that need none.</summary>
    [CollectionDefinition("sySan licence")]
    public class SySanLicenceCollection { }

    [Collection("sySan licence")]
    public class SylaVexTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a different folder and
        /// sees no files written by another test.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly DefineDevices _Page;

        public SylaVexTests()
        {
            Directory.CreateDirectory(_Dir);
            string bin = Path.GetDirectoryName(new Uri(typeof(sySanCfg).Assembly.CodeBase).LocalPath);
            // The tests expect this copied file to define exactly the devices T1 and T2, with T2
            // at location "Gate" and UDP port 58021.
            File.Copy(Path.Combine(bin, "sySanCfg.xml"), Path.Combine(_Dir, "sySanCfg.xml"));
            WizardHandler.BasePath = _Dir;
            WizardHandler.ReadData();
            _Page = new DefineDevices();
            _Page.Show();
        }

        public void Dispose()
        {
            _Page.Dispose();
            Directory.Delete(_Dir, true);
        }

        /// <summary>
        /// Searches all nested controls. A name that is not found makes the [0] index throw rather
        /// than return null.
        /// </summary>
        private T Ctl<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

        private string[] Listed { get { return Ctl<ListBox>(_Page, "libDevices").Items.Cast<object>().Select(o => o.ToString()).ToArray(); } }

        /// <summary>
        /// Clicks the page's button; each time the device dialog shows, the next step handles it (then Cancel).
        /// Returns the texts of the message boxes shown, which are closed.
        /// </summary>
        private List<string> Click(string button, params Action<Form>[] steps)
        {
            var messages = new List<string>();
            int next = 0;
            // This is a WinForms timer, so it ticks on the UI thread. That includes the modal
            // message loop that PerformClick enters when the page opens a dialog, which is why the
            // dialogs can be answered while the click has not yet returned.
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                // OpenForms is copied first because Close changes that collection while it is
                // being walked.
                foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    // Each tick handles at most one form and then returns. A message box is
                    // handled ahead of a device dialog only if it comes first in OpenForms.
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    {
                        // The message text is read from the form's private field msgbox_text by
                        // reflection, since the box gives no public access to it.
                        messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                        f.Close();
                        return;
                    }
                    if (f is dlgDevice && f.Visible)
                    {
                        // Each time the dialog becomes visible, the next step is used. For
                        // example, Click("btnAdd", a, b) runs a on the first showing, b on the
                        // second, and presses Cancel on the third.
                        if (next < steps.Length) steps[next++](f);
                        else Ctl<Button>(f, "btnCancel").PerformClick();
                        return;
                    }
                }
            };
            t.Start();
            Ctl<Button>(_Page, button).PerformClick();
            t.Stop();
            t.Dispose();
            return messages;
        }

        private Action<Form> Fill(string name, int port, string location = "Dock")
        {
            return f =>
            {
                Ctl<TextBox>(f, "txtName").Text = name;
                Ctl<NumericUpDown>(f, "numUdpPort").Value = port;
                Ctl<TextBox>(f, "txtLocation").Text = location;
                Ctl<ComboBox>(f, "cboType").SelectedItem = SystemInfo.SystemType.EasyPrinterS3;
                Ctl<ComboBox>(f, "cboResetMode").SelectedItem = IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply_Printer;
                Ctl<TextBox>(f, "txtResetIP").Text = "127.0.0.5";
                Ctl<Button>(f, "btnOK").PerformClick();
            };
        }

        private sySanCfg Cfg { get { return (sySanCfg)WizardHandler.WizardData; } }

        [Fact]
        public void StartListsTheDevicesOfTheFolder()
        {
            Assert.Equal(new[] { "T1", "T2" }, Listed);
        }

        [Fact]
        public void AddDeviceAndRefuseSameNameOrPort()
        {
            Assert.Empty(Click("btnAdd", Fill("T3", 58022)));
            Assert.Equal(new[] { "T1", "T2", "T3" }, Listed);
            ConnectionMap m = Cfg.DevMap.Find(x => x.Name == "T3");
            Assert.Equal("58022", m.UdpPort);
            Assert.Equal(SystemInfo.SystemType.EasyPrinterS3, m.Type);
            Assert.Equal(IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply_Printer, m.Resetter.Mode);
            Assert.Equal("127.0.0.5", m.Resetter.IP);

            string again = null;
            // The T4 entry reuses port 58020, which already belongs to a listed device. OK
            // therefore yields the clash message and the dialog reopens; the second step then
            // finds "T4" still typed in and cancels.
            var shown = Click("btnAdd", Fill("T4", 58020), f => { again = Ctl<TextBox>(f, "txtName").Text; Ctl<Button>(f, "btnCancel").PerformClick(); });
            Assert.Equal(new[] { "Device with same name or UDP-Port already defined!" }, shown);
            Assert.Equal("T4", again);
            Assert.Equal(3, Listed.Length);
        }

        [Fact]
        public void EditAndRemoveDeviceWithInfo()
        {
            var list = Ctl<ListBox>(_Page, "libDevices");
            // Selecting T2 fills txtDeviceInfo, so the text is read right after this assignment.
            list.SelectedIndex = 1;
            string info = Ctl<TextBox>(_Page, "txtDeviceInfo").Text;
            Assert.StartsWith("Location: Gate", info);
            Assert.Contains("LicenseServerPort: 58021", info);

            Assert.Empty(Click("btnEdit", f => { Ctl<TextBox>(f, "txtLocation").Text = "Dock"; Ctl<Button>(f, "btnOK").PerformClick(); }));
            Assert.Equal("Dock", Cfg.DevMap.Find(x => x.Name == "T2").Location);

            list.SelectedIndex = 0;
            // No steps are given, so any device dialog would be cancelled, and any message box is
            // closed with its text ignored.
            Click("btnRemove");
            Assert.Equal(new[] { "T2" }, Listed);
            Assert.Single(Cfg.DevMap);
        }

        [Fact]
        public void EditCancelledAfterAClashKeepsTheDevice()
        {
            Ctl<ListBox>(_Page, "libDevices").SelectedIndex = 1;
            Assert.Equal(new[] { "Device with same name or UDP-Port already defined!" },
                Click("btnEdit", f => { Ctl<TextBox>(f, "txtName").Text = "T1"; Ctl<Button>(f, "btnOK").PerformClick(); }));
            Assert.Equal(new[] { "T1", "T2" }, Listed);
            Assert.Equal("58021", Cfg.DevMap.Find(x => x.Name == "T2").UdpPort);
        }

        [Fact]
        public void FinishSavesConfigAndDeviceFilesThatSySanReads()
        {
            Click("btnAdd", Fill("Gate 3", 58023));
            Click("btnFinish");
            // The file name is built from the device name without its space ("Gate 3" gives
            // Gate3).
            Assert.True(File.Exists(Path.Combine(_Dir, "clients", "GlobalConfigEx_Gate3.xml")));

            var read = new sySanCfg();
            // A result of 0 is expected when the folder's configuration and device files are read
            // without error.
            Assert.Equal(0, read.ReadDeviceConfigurations(_Dir));
            Assert.Equal(new[] { "T1", "T2", "Gate 3" }, read.GetDeviceConfiguration().Select(d => d.ToString()));
            Assert.Equal("58023", read.DevMap[2].UdpPort);
        }

        [Fact]
        public void OlderDeviceFileWithoutAnElementIsReadWhole()
        {
            var dev = new GlobalConfigDev();
            dev.ValidationAppConfig.ValidationAdminConfig.TerminalName = "T2";
            dev.ValidationAppConfig.LogfileName = "t2.log";
            string file = Path.Combine(_Dir, "clients", "GlobalConfigEx_T2.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            dev.WriteToFile(file);
            // Removing the BaseFile element imitates an older device file. The other values must
            // still be read, as the LogfileName check shows.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<BaseFile>GlobalConfig.xml</BaseFile>", ""));
            var read = new sySanCfg();
            Assert.Equal(0, read.ReadDeviceConfigurations(_Dir));
            Assert.Equal("t2.log", read.GetDeviceConfiguration()[1].ValidationAppConfig.LogfileName);
        }

        [Fact]
        public void LicenceLimitRefusesNewDevice()
        {
            License.License.SetRegistryLicenseKey("Zm5tD6LqJEepI1Vdh5H=", 2);
            try
            {
                Assert.Equal(new[] { "Not enough licensed devices!" }, Click("btnAdd", Fill("T3", 58022)));
                Assert.Equal(new[] { "T1", "T2" }, Listed);
            }
            finally
            {
                // The key tree is deleted in finally so that it is gone even after a failed
                // assertion. Passing false stops a missing key from throwing.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\{6E1D9D76-DE95-4013-BD9D-7B9EBB08AC65}", false);
            }
        }
    }
}
