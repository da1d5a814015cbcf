/*
 * Provides a settings panel that lists the display image paths held in a VELSATO_GlobalConfig and,
 * on a button click, checks those images and writes them to a printer's TFT display. The host
 * assigns AusweisConfig and then calls SetData, which fills the list through ShowScreens.
 * CopyFormToTmpConfig refreshes the list later, but not while construction or SetData is running.
 * btnTftConfigure_Click drives the hardware path. It checks the files and their 480x272 size,
 * opens the printer over TCP through OpenPrinter, flips the display bit with ActivateTft, reboots
 * and reconnects, then erases flash and uploads the images in a fixed order. Each step reports an
 * int where 0 means success, and a non-zero value skips the later steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using VELSATO.Files;
using VELSATO.Interface;
using VELSATO.Printer;

namespace VelleRix
{
    /// <summary>
    /// The control holds no printer connection between clicks; each configure run opens its own
    /// EasyPrinterComm and drops it at the end.
    /// </summary>
    public class TFTSettings : UserControl
    {
        private IContainer components;
        private GroupBox grpTextSettings;
        private Button btnTftConfigure;
        private CheckBox chkTftActivate;
        private Label label1;
        private ListBox lstTftImages;
        private System.Windows.Forms.ProgressBar progressBar1;
        private Label lblProgress;

        /// <summary>
        /// True while SetData runs, so that CopyFormToTmpConfig ignores change events raised while
        /// the list is filled.
        /// </summary>
        private bool _InSetData;
        /// <summary>
        /// True for the length of the constructor, for the same reason, covering events fired while
        /// InitializeComponent builds the controls.
        /// </summary>
        private bool _InInitialisation;
        public ResourceManager _ResMan;

        /// <summary>
        /// Config read by every method. It is typed as XMLConfig, but each use casts it to
        /// VELSATO_GlobalConfig, so it must be that type and non-null before SetData or a configure
        /// click.
        /// </summary>
        private XMLConfig _AusweisConfigTmp;

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose, not from a finalizer, then
        /// lets the base control release its handle and child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Takes texts, positions and sizes from the control's resource file through
        /// ApplyResources. The checkbox starts checked, so by default a configure click activates
        /// the display.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VelleRix.TFTSettings));
            this.grpTextSettings = new System.Windows.Forms.GroupBox();
            this.lblProgress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.lstTftImages = new System.Windows.Forms.ListBox();
            this.chkTftActivate = new System.Windows.Forms.CheckBox();
            this.btnTftConfigure = new System.Windows.Forms.Button();
            this.grpTextSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpTextSettings
            // 
            resources.ApplyResources(this.grpTextSettings, "grpTextSettings");
            this.grpTextSettings.Controls.Add(this.lblProgress);
            this.grpTextSettings.Controls.Add(this.progressBar1);
            this.grpTextSettings.Controls.Add(this.label1);
            this.grpTextSettings.Controls.Add(this.lstTftImages);
            this.grpTextSettings.Controls.Add(this.chkTftActivate);
            this.grpTextSettings.Controls.Add(this.btnTftConfigure);
            this.grpTextSettings.Name = "grpTextSettings";
            this.grpTextSettings.TabStop = false;
            // 
            // lblProgress
            // 
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.Name = "lblProgress";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lstTftImages
            // 
            resources.ApplyResources(this.lstTftImages, "lstTftImages");
            this.lstTftImages.FormattingEnabled = true;
            this.lstTftImages.Name = "lstTftImages";
            // 
            // chkTftActivate
            // 
            resources.ApplyResources(this.chkTftActivate, "chkTftActivate");
            this.chkTftActivate.Checked = true;
            this.chkTftActivate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTftActivate.Name = "chkTftActivate";
            this.chkTftActivate.UseVisualStyleBackColor = true;
            // 
            // btnTftConfigure
            // 
            resources.ApplyResources(this.btnTftConfigure, "btnTftConfigure");
            this.btnTftConfigure.Name = "btnTftConfigure";
            this.btnTftConfigure.UseVisualStyleBackColor = true;
            this.btnTftConfigure.Click += new System.EventHandler(this.btnTftConfigure_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpTextSettings);
            this.Name = "TFTSettings";
            this.grpTextSettings.ResumeLayout(false);
            this.grpTextSettings.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The initialisation flag brackets InitializeComponent so that no change handler copies
        /// half-built form state.
        /// </summary>
        public TFTSettings()
        {
            _InInitialisation = true;
            InitializeComponent();

            // Starts the progress label empty; it shows text only while an upload is running.
            lblProgress.Text = "";

            _InInitialisation = false;
        }

        /// <summary>
        /// Stores the reference as given; setting it does not refresh the list, so SetData must be
        /// called afterwards.
        /// </summary>
        public XMLConfig AusweisConfig
        {
            get { return _AusweisConfigTmp; }
            set
            { 
                _AusweisConfigTmp = value; 
            }
        }

        /// <summary>
        /// AusweisConfig must already be set, since ShowScreens dereferences it with no null check.
        /// </summary>
        public void SetData()
        {
            _InSetData = true;

            ShowScreens();

            _InSetData = false;
        } 

        /// <summary>
        /// Rebuilds the list in a fixed order of six entries and tags paths that File.Exists
        /// rejects. The config must be an VELSATO_GlobalConfig, because the as-cast yields null for
        /// any other type and the member access then throws.
        /// </summary>
        private void ShowScreens()
        {
            lstTftImages.Items.Clear();
            lstTftImages.Items.Add("Hintergrund: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage) ? "" : " -- DATEI NICHT VORHANDEN! "));
            lstTftImages.Items.Add("Fehlerbild: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen) ? "" : " -- DATEI NICHT VORHANDEN! "));
            
            lstTftImages.Items.Add("Fehlerbild-Stall: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen) ? "" : " -- DATEI NICHT VORHANDEN! "));
            
            lstTftImages.Items.Add("Insert-Animation 1: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01 + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01) ? "" : " -- DATEI NICHT VORHANDEN! "));
            lstTftImages.Items.Add("Insert-Animation 2: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02 + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02) ? "" : " -- DATEI NICHT VORHANDEN! "));
            lstTftImages.Items.Add("Insert-Animation 3: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03 + (File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03) ? "" : " -- DATEI NICHT VORHANDEN! "));

        }

        /// <summary>
        /// Only re-runs ShowScreens and changes no config values. It returns early during
        /// construction or SetData, and when no config is assigned.
        /// </summary>
        public void CopyFormToTmpConfig()
        {
            if (_InInitialisation || _InSetData)
                return;

            if (_AusweisConfigTmp != null)
            {
                ShowScreens();
            }
        }

        /// <summary>
        /// Routes any edit event into CopyFormToTmpConfig, which applies the guards.
        /// </summary>
        private void TextEditChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        /// <summary>
        /// Returns: -999 if an image check fails, -998 if reconnecting after the reboot fails, and
        /// -997 if the first connection fails. Any other non-zero value comes from the printer or
        /// TFT calls. The user always gets one final success or error box, besides any earlier
        /// specific message.
        /// </summary>
        private void btnTftConfigure_Click(object sender, EventArgs e)
        {
            int ret = 0;

            // Images are checked only when activating; deactivation goes straight to the printer
            // step. Background and error screen are required. Each must be a non-empty, existing
            // path of exactly 480x272 pixels, checked in that order, and the first failure stops
            // the chain.
            if (chkTftActivate.Checked)
            {
                // Check image file names (and its sizes)
                if ((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage == "" || (!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage)))
                {
                    ret = -999;
                    MessageBox.Show("Error - BackgroundImage-File does not exist: " + File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage));
                }
                else
                    if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage).Height != 272)
                    {
                        ret = -999;
                        MessageBox.Show("Error - BackgroundImage-Size must be 480x272 pixels!");
                    }
                    else
                        if ((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen == "" || (!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen)))
                        {
                            ret = -999;
                            MessageBox.Show("Error - ErrorScreen-File does not exist: " + File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen));
                        }
                        else
                            if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen).Height != 272)
                            {
                                ret = -999;
                                MessageBox.Show("Error - ErrorScreen-Size must be 480x272 pixels!");
                            }

                // The stall screen is optional. An empty path skips it; otherwise it must exist
                // and be 480x272.
                if (ret == 0)
                {
                    if ((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen != "")
                    {
                        if ((!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen)))
                        {
                            ret = -999;
                            MessageBox.Show("Error - ErrorScreen-Stall-File does not exist: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen);
                        }
                        else
                            if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen).Height != 272)
                            {
                                ret = -999;
                                MessageBox.Show("Error - ErrorScreen-Stall-Size must be 480x272 pixels!");
                            }
                    }

                    if (ret == 0)
                    {
                        // The three animation frames are checked only if all three paths are
                        // non-empty. If any path is empty, none is checked, and the upload below
                        // skips all three without an error.
                        if ((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01 != "" && (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02 != "" && (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03 != "")
                        {
                            if ((!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01)))
                            {
                                ret = -999;
                                MessageBox.Show("Error - Insert-Animation 1-File does not exist: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01);
                            }
                            else
                                if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01).Height != 272)
                                {
                                    ret = -999;
                                    MessageBox.Show("Error - Insert-Animation 1-Size must be 480x272 pixels!");
                                }
                                else
                                    if ((!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02)))
                                    {
                                        ret = -999;
                                        MessageBox.Show("Error - Insert-Animation 2-File does not exist: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02);
                                    }
                                    else
                                        if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02).Height != 272)
                                        {
                                            ret = -999;
                                            MessageBox.Show("Error - Insert-Animation 2-Size must be 480x272 pixels!");
                                        }
                                        else
                                            if ((!File.Exists((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03)))
                                            {
                                                ret = -999;
                                                MessageBox.Show("Error - Insert-Animation 3-File does not exist: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03);
                                            }
                                            else
                                                if (Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03).Width != 480 || Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03).Height != 272)
                                                {
                                                    ret = -999;
                                                    MessageBox.Show("Error - Insert-Animation 3-Size must be 480x272 pixels!");
                                                }
                        }
                    }
                }
            }

            // Reached with ret 0 either when deactivating or after every check has passed.
            if (ret == 0)
            {
                // Activate display
                EasyPrinterComm printerComm = OpenPrinter();
                if (printerComm != null)
                {
                    // Writes the activation bit; a failure shows its code and skips the reboot and
                    // the upload.
                    ret = ActivateTft(printerComm);
                    if (ret != 0)
                        MessageBox.Show("Error at (de-)activating TFT: " + ret);

                    // The changed definition bits take effect after a reboot. The port and
                    // connection are closed and the code waits 10 seconds for the restart. It then
                    // opens a fresh connection, which the upload uses.
                    if (ret == 0)
                    {
                        // Reboot printer (after display-configuration changes)
                        printerComm.PrinterReboot();
                        printerComm.ComPort.ClosePort();
                        printerComm.Close();

                        Thread.Sleep(10000);
                        printerComm = OpenPrinter();
                        if (printerComm == null)
                            ret = -998;
                    }

                    // Deactivation ends here with no flash work; only activation uploads images.
                    if ((ret == 0) && chkTftActivate.Checked)
                    {
                        // The TFT helper sends its commands through the reconnected printerComm
                        // and reports upload progress through the event wired below.
                        WinstarTftComm wtft = new WinstarTftComm(printerComm);
                        wtft.LoadImageProgress += new WinstarTftComm.LoadImageProgressEventHandler(tft_LoadImageProgress);

                        lblProgress.Text = "Erasing Flash...";
                        progressBar1.Value = 5;

                        // Erasing runs before any upload. The loads follow in a fixed order:
                        // background, error screen, stall screen, then animations 1 to 3. Each
                        // runs only if every earlier step returned 0, so a failed erase loads
                        // nothing.
                        ret = wtft.EraseFlash();
                        progressBar1.Value = 10;

                        if (ret == 0)
                        {
                            lblProgress.Text = "Loading BackgroundImage...";
                            // The image is read again from disk here. The earlier check means it
                            // is 480x272, unless the file changed on disk in between.
                            Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage);
                            ret = wtft.LoadImageToFlash(bmp);
                        }

                        if (ret == 0)
                        {
                            lblProgress.Text = "Loading ErrorScreen...";
                            Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).ValidationAppConfig.ErrorScreen);
                            ret = wtft.LoadImageToFlash(bmp);
                        }

                        // An empty stall path skips this upload, matching the optional check
                        // above.
                        if (ret == 0 && (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen != "")
                        {
                            lblProgress.Text = "Loading ErrorScreen-Stall...";
                            Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserStallScreen);
                            ret = wtft.LoadImageToFlash(bmp);
                        }

                        // Same all-three-non-empty rule as in the check, so the frames upload as a
                        // set or not at all.
                        if ((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01 != "" && (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02 != "" && (_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03 != "")
                        {
                            if (ret == 0)
                            {
                                lblProgress.Text = "Loading Animation 1...";
                                Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File01);
                                ret = wtft.LoadImageToFlash(bmp);
                            }

                            if (ret == 0)
                            {
                                lblProgress.Text = "Loading Animation 2...";
                                Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File02);
                                ret = wtft.LoadImageToFlash(bmp);
                            }

                            if (ret == 0)
                            {
                                lblProgress.Text = "Loading Animation 3...";
                                Bitmap bmp = (Bitmap)Image.FromFile((_AusweisConfigTmp as VELSATO_GlobalConfig).T2DisplayConfig.UserDisplayAnimation.File03);
                                ret = wtft.LoadImageToFlash(bmp);
                            }
                        }

                        // The label is cleared whether or not the uploads succeeded.
                        lblProgress.Text = "";

                        wtft = null;

                        // A second reboot runs only after a full successful upload; on failure the
                        // printer is left unrebooted.
                        if (ret == 0)
                        {
                            // Reboot printer (after display-configuration changes)
                            printerComm.PrinterReboot();
                        }
                    }

                    printerComm = null;
                }
                else
                    ret = -997;

            }

            if (ret == 0)
                MessageBox.Show("Configuration successful!");
            else
                MessageBox.Show("Configuration error!");
        }

        /// <summary>
        /// Progress events from WinstarTftComm. Setting Value outside the bar's Minimum to Maximum
        /// range throws ArgumentOutOfRangeException. The empty catch discards it, so the progress
        /// display never stops an upload.
        /// </summary>
        void tft_LoadImageProgress(object sender, WinstarTftComm.LoadImageEventArgs e)
        {
            try
            {
                progressBar1.Value = e.Progess;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the extended definition byte, sets bit 0x20 when the checkbox is checked or clears
        /// it otherwise, and writes it back; all other bits keep their values. Example: 0x45
        /// becomes 0x65 when checked, and 0x65 becomes 0x45 when unchecked. A null com returns 0
        /// without touching the printer, and a read error skips the write and is returned.
        /// </summary>
        private int ActivateTft(EasyPrinterComm com)
        {
            int error = 0;

            if (com != null)
            {
                Byte def = 0;

                error = com.GetPrinterDefinitionBitsExt(ref def);
                if (error == 0)
                {
                    if (chkTftActivate.Checked)
                        def |= 0x20;
                    else
                        def &= 0xDF;
                }

                if (error == 0)
                    error = com.SetPrinterDefinitionBitsExt(def);
            }

            return error;
        }

        /// <summary>
        /// Returns a connected EasyPrinterComm, or null after showing a message box. Callers treat
        /// null as no connection.
        /// </summary>
        private EasyPrinterComm OpenPrinter()
        {
            EasyPrinterComm com = new EasyPrinterComm();
            TcpInterface inter = new TcpInterface();
            int error = -1;

            try
            {
                try
                {

                    Trace.WriteLine("ANCONF IP-Logg: " + (_AusweisConfigTmp as VELSATO_GlobalConfig).EasyConfig.PortConfig);

                    // The TCP port setting comes from the EasyConfig part of the same global
                    // config.
                    inter.Port = (_AusweisConfigTmp as VELSATO_GlobalConfig).EasyConfig.PortConfig;

                    // The port is opened synchronously and the comm object waits for each answer,
                    // so the calls that follow block until the printer replies.
                    inter.Asyncron = false;
                    error = inter.OpenPort();
                    com.WaitForAnswer = true;
                    com.ComPort = inter;
                    com.Open();
                }
                catch (Exception ex)
                {
                    error = -999;
                    Trace.WriteLine("ANCONF EXCEPTION - IP-Logg: " + ex.Message);
                }

                // Any non-zero code from OpenPort, or -999 from an exception, discards the
                // connection object.
                if (error != 0)
                {
                    MessageBox.Show("ANCONF Error Open port: " + error.ToString());
                    com = null;
                }
                else
                {
                    // Check for TFT-Firmware!
                    string Result = "";
                    com.GetFirmware(ref Result);
                    Trace.WriteLine("ANCONF Firmware-Version: " + Result);
                    // The trimmed firmware string must hold hex digits at positions 4 to 7. For
                    // example, "0412" parses to 1042 and passes, while "0410" parses to 1040 and
                    // is rejected. A trimmed string shorter than 8 characters makes Substring
                    // throw, and a non-hex part makes Convert throw; both reach the outer catch.
                    if (Result != null && Result.Length > 4)
                    {
                        Result = Result.Trim();
                        Int32 firmwareVersion = Convert.ToInt32(Result.Substring(4, 4), 16);
                        if (firmwareVersion < 1041)
                        {
                            com = null;
                            MessageBox.Show("ANCONF Error Firmware (Wrong version or printer not detected!): " + error.ToString());
                        }
                    }
                    else
                    {
                        com = null;
                        MessageBox.Show("ANCONF Error Firmware (Wrong version or printer not detected!): " + error.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ANCONF EXCEPTION - IP-Logg: " + ex.Message);
                com = null;
                MessageBox.Show("ANCONF Error Firmware (Wrong version or printer not detected!): " + error.ToString());
            }

            return com;
        }
    }
}
