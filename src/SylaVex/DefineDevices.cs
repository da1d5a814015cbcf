/*
 * Presents a wizard page that lists the configured devices and lets the user add, edit and remove
 * them, with each change going through the sySanCfg object held in WizardHandler.WizardData. After
 * each change ShowDevices rebuilds the list from that object, so the list mirrors it. Add and edit
 * reopen the device dialog until DecodeAddDeviceConfigurationResult accepts the return code or the
 * user cancels. Selecting a device fills the read-only text box with its location and the text
 * values of its configuration XML, and Finish calls WizardHandler.SaveData.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using VELSATO.Application;
using VELSATO.Files;
using VELSATO.License;


#endregion

namespace SylaVex
{
    /// <summary>
    ///     Wizard page to define the monitored devices.
    /// </summary>
    public class DefineDevices : BaseWiz
    {
        #region Fields (6)

        private Button btnAdd;
        private Button btnEdit;

        private Button btnRemove;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Holds the GlobalConfigDev objects themselves, so the click and selection handlers cast
        /// SelectedItem straight back to GlobalConfigDev.
        /// </summary>
        private ListBox libDevices;

        private TextBox txtDeviceInfo;

        #endregion Fields

        #region Constructors (4)

        public DefineDevices()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Only the parameterless constructor sets these texts; the other constructors just
            // pass their arguments to the base class.
            Description = "Define the devices monitored by your system.";
            SoftwareName = "VELSATO sySan Monitor";

            Text = SoftwareName + " Wizard - Define Devices";
        }

        public DefineDevices(string productName, string description) :
            base(productName, description)
        {
        }

        public DefineDevices(BaseWiz PreviousWizard, BaseWiz NextWizard) :
            base(PreviousWizard, NextWizard)
        {
        }

        public DefineDevices(string productName, string description, BaseWiz PreviousWizard, BaseWiz NextWizard) :
            base(productName, description, PreviousWizard, NextWizard)
        {
        }

        #endregion Constructors

        #region Methods (11)

        // Protected Methods (2) 

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs the base display logic first, then repopulates the device list on every call.
        /// </summary>
        protected override void ShowData(bool wasHidden)
        {
            base.ShowData(wasHidden);
            if (wasHidden)
            {
                #region Compute Max # of devices

                string[] devs;
                string errMsg;
                bool okLic;
                // The license check runs only when the page was hidden before this display.
                VELSATO.License.License.CheckLicense(out devs, out okLic, out errMsg);

                if (!okLic)
                {
                    // Example: if the check reports not OK and returns two entries while the list
                    // shows three devices, WizardHandler.ReadData is called before the list is
                    // rebuilt.
                    if (devs == null || libDevices.Items.Count > devs.Length)
                    {
                        WizardHandler.ReadData();
                    }
                }

                #endregion
            }
            ShowDevices();
        }

        // Private Methods (9) 

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The dialog starts from a new, empty device configuration.
            dlgDevice dlg = new dlgDevice
                            {
                                Device = new GlobalConfigDev()
                            };
            // The dialog object keeps the user's entries, so after a rejected code the loop
            // reopens it with those entries until the add succeeds or the user cancels.
            while (dlg.ShowDialog() == DialogResult.OK)
            {
                int ret = ((sySanCfg)WizardHandler.WizardData).AddDeviceConfiguration(dlg.Device, dlg.DeviceLocation, dlg.Resetter, dlg.SysType);
                if (DecodeAddDeviceConfigurationResult(ret))
                {
                    break;
                }
            }
            ShowDevices();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            GlobalConfigDev dev = (GlobalConfigDev) libDevices.SelectedItem;

            if (dev != null)
            {
                // The device map entry is looked up by terminal name; without a match the dialog
                // opens with no location, resetter or type preset.
                var devMapEntry = ((sySanCfg) WizardHandler.WizardData).DevMap.Find(x => x.Name == dev.ValidationAppConfig.ValidationAdminConfig.TerminalName);
                dlgDevice dlg = new dlgDevice
                                {
                                    Device = dev
                                };
                if (devMapEntry != null)
                {
                    dlg.Resetter = devMapEntry.Resetter;
                    dlg.DeviceLocation = devMapEntry.Location;
                    dlg.SysType = devMapEntry.Type;
                }

                // The dialog reopens with the user's entries until the add succeeds or the user
                // cancels. The old entry is removed first so the edited device does not clash with
                // its own name or UDP port. Reading dlg.Device writes the entered name and port into
                // dev, so the old ones are kept to remove the old entry and to add it back.
                string name = dev.ValidationAppConfig.ValidationAdminConfig.TerminalName;
                int licensePort = dev.NetworkConfig.LicenseServerPort, udpPort = dev.NetworkConfig.UdpServerPort;
                bool removed = false;
                bool added = false;
                while (dlg.ShowDialog() == DialogResult.OK)
                {
                    ((sySanCfg) WizardHandler.WizardData).RemoveDeviceConfiguration(name);
                    removed = true;
                    int ret = ((sySanCfg)WizardHandler.WizardData).AddDeviceConfiguration(dlg.Device, dlg.DeviceLocation, dlg.Resetter, dlg.SysType);
                    if (DecodeAddDeviceConfigurationResult(ret))
                    {
                        added = true;
                        break;
                    }
                }
                // If the edited device was not added, the original entry is added back.
                if (removed && !added && devMapEntry != null)
                {
                    dev.ValidationAppConfig.ValidationAdminConfig.TerminalName = name;
                    dev.NetworkConfig.LicenseServerPort = licensePort;
                    dev.NetworkConfig.UdpServerPort = udpPort;
                    ((sySanCfg)WizardHandler.WizardData).AddDeviceConfiguration(dev, devMapEntry.Location, devMapEntry.Resetter, devMapEntry.Type);
                }
                ShowDevices();
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            WizardHandler.SaveData();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            GlobalConfigDev dev = (GlobalConfigDev)libDevices.SelectedItem;

            if (dev != null)
            {
                ((sySanCfg)WizardHandler.WizardData).RemoveDeviceConfiguration(dev.ValidationAppConfig.ValidationAdminConfig.TerminalName);
                ShowDevices();
            }
        }

        /// <summary>
        /// Turns the code from AddDeviceConfiguration into true for 0 and false otherwise, showing
        /// a message for -2, -3 and -1; any other code returns false without a message.
        /// </summary>
        private bool DecodeAddDeviceConfigurationResult(int iRet)
        {
            bool retVal = false;

            if (iRet == 0)
            {
                // Wenn alles OK, dann Dialog verlassen
                retVal = true;
            }
            else if (iRet == -2)
            {
                MessageBox.Show("Device with same name or UDP-Port already defined!");
            }
            else if (iRet == -3)
            {
                MessageBox.Show("Not enough licensed devices!");
            }
            else if (iRet == -1)
            {
                MessageBox.Show("Unknown error!");
            }
            return retVal;
        }

        /// <summary>
        /// Designer layout: each SetChildIndex(…, 0) moves a control to the front, so the last one
        /// set ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DefineDevices));
            libDevices = new ListBox();
            txtDeviceInfo = new TextBox();
            btnRemove = new Button();
            btnAdd = new Button();
            btnEdit = new Button();
            ((ISupportInitialize)(picProdBox)).BeginInit();
            panAction.SuspendLayout();
            SuspendLayout();
            // 
            // picProdBox
            // 
            picProdBox.Image = Properties.Resources.deviceDefinition;
            // 
            // panAction
            // 
            panAction.Controls.Add(btnEdit);
            panAction.Controls.Add(btnAdd);
            panAction.Controls.Add(btnRemove);
            panAction.Controls.Add(txtDeviceInfo);
            panAction.Controls.Add(libDevices);
            panAction.Controls.SetChildIndex(btnFinish, 0);
            panAction.Controls.SetChildIndex(picProdBox, 0);
            panAction.Controls.SetChildIndex(libDevices, 0);
            panAction.Controls.SetChildIndex(txtDeviceInfo, 0);
            panAction.Controls.SetChildIndex(btnRemove, 0);
            panAction.Controls.SetChildIndex(btnAdd, 0);
            panAction.Controls.SetChildIndex(btnEdit, 0);
            // 
            // btnFinish
            // 			
            btnFinish.Click += new EventHandler(btnFinish_Click);
            // 
            // libDevices
            // 
            libDevices.FormattingEnabled = true;
            libDevices.Location = new Point(344, 15);
            libDevices.Name = "libDevices";
            libDevices.Size = new Size(267, 82);
            libDevices.TabIndex = 6;
            libDevices.SelectedIndexChanged += new EventHandler(libDevices_SelectedIndexChanged);
            // 
            // txtDeviceInfo
            // 
            txtDeviceInfo.Location = new Point(344, 129);
            txtDeviceInfo.Multiline = true;
            txtDeviceInfo.Name = "txtDeviceInfo";
            txtDeviceInfo.ReadOnly = true;
            txtDeviceInfo.Size = new Size(267, 132);
            txtDeviceInfo.TabIndex = 7;
            txtDeviceInfo.WordWrap = false;
            // 
            // btnRemove
            // 
            btnRemove.Location = new Point(536, 100);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(75, 23);
            btnRemove.TabIndex = 8;
            btnRemove.Text = "Remove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += new EventHandler(btnRemove_Click);
            // 
            // btnAdd
            // 
            btnAdd.Location = new Point(455, 100);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(75, 23);
            btnAdd.TabIndex = 9;
            btnAdd.Text = "Add";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += new EventHandler(btnAdd_Click);
            // 
            // btnEdit
            // 
            btnEdit.Location = new Point(344, 100);
            btnEdit.Name = "btnEdit";
            btnEdit.Size = new Size(75, 23);
            btnEdit.TabIndex = 10;
            btnEdit.Text = "Edit";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += new EventHandler(btnEdit_Click);
            // 
            // DefineDevices
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(624, 383);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "DefineDevices";
            Text = "Welcome";
            ((ISupportInitialize)(picProdBox)).EndInit();
            panAction.ResumeLayout(false);
            panAction.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// The location lookup and the XML dump both read the selected device; a cleared or empty
        /// selection leaves the text box unchanged.
        /// </summary>
        private void libDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            GlobalConfigDev dev = (GlobalConfigDev) libDevices.SelectedItem;
            if (dev != null)
            {
                // If no map entry matches the terminal name, reading Location fails and the catch
                // shows an error line instead.
                try
                {
                    txtDeviceInfo.Text = @"Location: " + ((sySanCfg)WizardHandler.WizardData).DevMap.Find(x => x.Name == dev.ValidationAppConfig.ValidationAdminConfig.TerminalName).Location + Environment.NewLine;
                }
                catch
                {
                    txtDeviceInfo.Text = "Location: ERROR-UNKNOWN!";
                }
                XmlDocument doc = new XmlDocument
                                  {
                                      InnerXml = dev.GetConfigurationXml()
                                  };
                // Appends the XML values after the location line written above.
                ScanXmlToText(doc.DocumentElement);
            }
        }

        /// <summary>
        /// Walks the XML depth-first and appends one "name: value" line per text node, using the
        /// name of the element that holds the text. Example:
        /// &lt;Dev&gt;&lt;Net&gt;&lt;Port&gt;5&lt;/Port&gt;&lt;/Net&gt;&lt;/Dev&gt; adds "Port: 5".
        /// Text inside UniqueId elements is skipped.
        /// </summary>
        private void ScanXmlToText(XmlNode parent)
        {
            foreach (XmlNode N in parent.ChildNodes)
            {
                if (N.NodeType == XmlNodeType.Text)
                {
                    if (N.ParentNode.Name != "UniqueId")
                    {
                        txtDeviceInfo.Text += N.ParentNode.Name + @": " + N.InnerText + Environment.NewLine;
                    }
                }
                else
                {
                    ScanXmlToText(N);
                }
            }
        }

        /// <summary>
        /// Clears both the list and the detail text before refilling, so stale details of a removed
        /// or edited device are not left on screen; a null result leaves the list empty.
        /// </summary>
        private void ShowDevices()
        {
            libDevices.Items.Clear();
            txtDeviceInfo.Text = "";
            GlobalConfigDev[] configs = ((sySanCfg) WizardHandler.WizardData).GetDeviceConfiguration();
            if (configs != null)
            {
                libDevices.Items.AddRange(configs);
            }
        }

        #endregion Methods
    }
}
