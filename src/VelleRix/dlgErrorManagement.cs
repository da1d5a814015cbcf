/*
 * Edits the validation admin part of a global config in place. Assigning AusweisConfig fills every
 * control through SetData. btnOK_Click writes the controls back into the same ValidationAdmin
 * object, while Cancel only closes the dialog and leaves the config untouched. The constructor
 * sets the ranges and the delivery-method names first, because SetData clamps to those ranges and
 * selects by name. AusweisConfig has to be assigned before OK can be pressed, since the OK handler
 * reads it without a null check.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using VELSATO.Files;

namespace VelleRix
{
    /// <summary>
    /// Validation admin settings: terminal name, resetter, test card, the SMTP account and the
    /// receivers of the error mails (ValidationApp.ValidationAdminConfig). OK writes them into
    /// the given config; Cancel leaves it as it was.
    /// </summary>
    public class dlgErrorManagement : Form
    {
        public ResourceManager _ResMan;

        /// <summary>
        /// The config is held by reference, so edits land directly in the caller's object and there
        /// is no copy to merge back.
        /// </summary>
        private VELSATO_GlobalConfig _AusweisConfig;

        public VELSATO_GlobalConfig AusweisConfig
        {
            get { return _AusweisConfig; }
            // Assigning the config refreshes the controls at once; assigning null leaves them
            // unchanged.
            set { _AusweisConfig = value; SetData(); }
        }

        private System.Windows.Forms.GroupBox grpAdmin;
        private System.Windows.Forms.GroupBox grpSmtp;
        private System.Windows.Forms.GroupBox grpMailReceiver;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblTerminalName;
        private System.Windows.Forms.TextBox txtTerminalName;
        private System.Windows.Forms.Label lblMouseDownTime;
        private System.Windows.Forms.NumericUpDown numMouseDownTime;
        private System.Windows.Forms.Label lblResetterConfig;
        private System.Windows.Forms.TextBox txtResetterConfig;
        private System.Windows.Forms.CheckBox chkUseResetterInStateHandler;
        private System.Windows.Forms.Label lblDbTestID;
        private System.Windows.Forms.TextBox txtDbTestID;
        private System.Windows.Forms.Label lblSmtpHost;
        private System.Windows.Forms.TextBox txtSmtpHost;
        private System.Windows.Forms.Label lblSmtpPort;
        private System.Windows.Forms.NumericUpDown numSmtpPort;
        private System.Windows.Forms.CheckBox chkEnableSsl;
        private System.Windows.Forms.CheckBox chkUseDefaultCredentials;
        private System.Windows.Forms.Label lblDeliveryMethod;
        private System.Windows.Forms.ComboBox cmbDeliveryMethod;
        private System.Windows.Forms.Label lblSmtpUser;
        private System.Windows.Forms.TextBox txtSmtpUser;
        private System.Windows.Forms.Label lblSmtpPwd;
        private System.Windows.Forms.TextBox txtSmtpPwd;
        private System.Windows.Forms.Label lblMailFrom;
        private System.Windows.Forms.TextBox txtMailFrom;
        private System.Windows.Forms.Label lblMailTo;
        private System.Windows.Forms.TextBox txtMailTo;
        private VelleRix.TextListEditor lstMailReceiver;

        public dlgErrorManagement()
        {
            InitializeComponent();
            // The limit is raised from the NumericUpDown default of 100 before any SetData runs,
            // so stored values above 100 are not clamped away.
            numMouseDownTime.Maximum = 100000;
            numSmtpPort.Maximum = 65535;
            txtSmtpPwd.UseSystemPasswordChar = true;
            cmbDeliveryMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum's member names, so SetData can select by ToString() and OK
            // can parse the text back. DropDownList keeps the text limited to these names.
            cmbDeliveryMethod.Items.AddRange(Enum.GetNames(typeof(System.Net.Mail.SmtpDeliveryMethod)));
            lstMailReceiver.LineDescription = "E-Mail";
        }

        private void SetData()
        {
            if (_AusweisConfig == null)
            {
                return;
            }
            ValidationAdmin adm = _AusweisConfig.ValidationAppConfig.ValidationAdminConfig;
            txtTerminalName.Text = adm.TerminalName;
            // Value throws outside Minimum..Maximum, so the stored number is clamped first. For
            // example, 250000 shows as 100000 and -5 shows as 0, and OK then writes the clamped
            // value back.
            numMouseDownTime.Value = Math.Max(0, Math.Min(adm.MouseDownTime, (int)numMouseDownTime.Maximum));
            txtResetterConfig.Text = adm.ResetterConfig;
            chkUseResetterInStateHandler.Checked = adm.UseResetterInStateHandler;
            txtDbTestID.Text = adm.DbTestID;
            txtSmtpHost.Text = adm.SmtpClient.Host;
            // The port gets the same clamping: 70000 becomes 65535.
            numSmtpPort.Value = Math.Max(0, Math.Min(adm.SmtpClient.Port, 65535));
            chkEnableSsl.Checked = adm.SmtpClient.EnableSsl;
            chkUseDefaultCredentials.Checked = adm.SmtpClient.UseDefaultCredentials;
            cmbDeliveryMethod.SelectedItem = adm.SmtpClient.DeliveryMethod.ToString();
            txtSmtpUser.Text = adm.SmtpClient.User;
            txtSmtpPwd.Text = adm.SmtpClient.Pwd;
            txtMailFrom.Text = adm.SmtpClient.From;
            txtMailTo.Text = adm.SmtpClient.To;
            lstMailReceiver.Lines = adm.ErrorMailReceiver.ToArray();
        }

        /// <summary>
        /// This runs before the OK close and copies every control into the ValidationAdmin object
        /// that SetData read from. Each field is written whether it was edited or not.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            ValidationAdmin adm = _AusweisConfig.ValidationAppConfig.ValidationAdminConfig;
            adm.TerminalName = txtTerminalName.Text;
            adm.MouseDownTime = (int)numMouseDownTime.Value;
            adm.ResetterConfig = txtResetterConfig.Text;
            adm.UseResetterInStateHandler = chkUseResetterInStateHandler.Checked;
            adm.DbTestID = txtDbTestID.Text;
            adm.SmtpClient.Host = txtSmtpHost.Text;
            adm.SmtpClient.Port = (int)numSmtpPort.Value;
            adm.SmtpClient.EnableSsl = chkEnableSsl.Checked;
            adm.SmtpClient.UseDefaultCredentials = chkUseDefaultCredentials.Checked;
            // Index -1 means nothing is selected, for example when the stored method's name
            // matched no item; the stored DeliveryMethod then stays as it was.
            if (cmbDeliveryMethod.SelectedIndex >= 0)
            {
                // The combo text is parsed back to the enum: "Network" gives
                // SmtpDeliveryMethod.Network.
                adm.SmtpClient.DeliveryMethod = (System.Net.Mail.SmtpDeliveryMethod)Enum.Parse(typeof(System.Net.Mail.SmtpDeliveryMethod), cmbDeliveryMethod.Text);
            }
            adm.SmtpClient.User = txtSmtpUser.Text;
            adm.SmtpClient.Pwd = txtSmtpPwd.Text;
            adm.SmtpClient.From = txtMailFrom.Text;
            adm.SmtpClient.To = txtMailTo.Text;
            // The receiver list is replaced, not merged, so addresses deleted in the editor are
            // gone from the config.
            lstMailReceiver.GetStringArray();
            adm.ErrorMailReceiver.Clear();
            adm.ErrorMailReceiver.AddRange(lstMailReceiver.Lines);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgErrorManagement));
            this.grpAdmin = new System.Windows.Forms.GroupBox();
            this.grpSmtp = new System.Windows.Forms.GroupBox();
            this.grpMailReceiver = new System.Windows.Forms.GroupBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblTerminalName = new System.Windows.Forms.Label();
            this.txtTerminalName = new System.Windows.Forms.TextBox();
            this.lblMouseDownTime = new System.Windows.Forms.Label();
            this.numMouseDownTime = new System.Windows.Forms.NumericUpDown();
            this.lblResetterConfig = new System.Windows.Forms.Label();
            this.txtResetterConfig = new System.Windows.Forms.TextBox();
            this.chkUseResetterInStateHandler = new System.Windows.Forms.CheckBox();
            this.lblDbTestID = new System.Windows.Forms.Label();
            this.txtDbTestID = new System.Windows.Forms.TextBox();
            this.lblSmtpHost = new System.Windows.Forms.Label();
            this.txtSmtpHost = new System.Windows.Forms.TextBox();
            this.lblSmtpPort = new System.Windows.Forms.Label();
            this.numSmtpPort = new System.Windows.Forms.NumericUpDown();
            this.chkEnableSsl = new System.Windows.Forms.CheckBox();
            this.chkUseDefaultCredentials = new System.Windows.Forms.CheckBox();
            this.lblDeliveryMethod = new System.Windows.Forms.Label();
            this.cmbDeliveryMethod = new System.Windows.Forms.ComboBox();
            this.lblSmtpUser = new System.Windows.Forms.Label();
            this.txtSmtpUser = new System.Windows.Forms.TextBox();
            this.lblSmtpPwd = new System.Windows.Forms.Label();
            this.txtSmtpPwd = new System.Windows.Forms.TextBox();
            this.lblMailFrom = new System.Windows.Forms.Label();
            this.txtMailFrom = new System.Windows.Forms.TextBox();
            this.lblMailTo = new System.Windows.Forms.Label();
            this.txtMailTo = new System.Windows.Forms.TextBox();
            this.lstMailReceiver = new VelleRix.TextListEditor();
            this.grpAdmin.SuspendLayout();
            this.grpSmtp.SuspendLayout();
            this.grpMailReceiver.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.grpAdmin, "grpAdmin");
            this.grpAdmin.Controls.Add(this.txtDbTestID);
            this.grpAdmin.Controls.Add(this.lblDbTestID);
            this.grpAdmin.Controls.Add(this.chkUseResetterInStateHandler);
            this.grpAdmin.Controls.Add(this.txtResetterConfig);
            this.grpAdmin.Controls.Add(this.lblResetterConfig);
            this.grpAdmin.Controls.Add(this.numMouseDownTime);
            this.grpAdmin.Controls.Add(this.lblMouseDownTime);
            this.grpAdmin.Controls.Add(this.txtTerminalName);
            this.grpAdmin.Controls.Add(this.lblTerminalName);
            this.grpAdmin.Name = "grpAdmin";
            resources.ApplyResources(this.lblTerminalName, "lblTerminalName");
            this.lblTerminalName.Name = "lblTerminalName";
            resources.ApplyResources(this.txtTerminalName, "txtTerminalName");
            this.txtTerminalName.Name = "txtTerminalName";
            resources.ApplyResources(this.lblMouseDownTime, "lblMouseDownTime");
            this.lblMouseDownTime.Name = "lblMouseDownTime";
            resources.ApplyResources(this.numMouseDownTime, "numMouseDownTime");
            this.numMouseDownTime.Name = "numMouseDownTime";
            resources.ApplyResources(this.lblResetterConfig, "lblResetterConfig");
            this.lblResetterConfig.Name = "lblResetterConfig";
            resources.ApplyResources(this.txtResetterConfig, "txtResetterConfig");
            this.txtResetterConfig.Name = "txtResetterConfig";
            resources.ApplyResources(this.chkUseResetterInStateHandler, "chkUseResetterInStateHandler");
            this.chkUseResetterInStateHandler.Name = "chkUseResetterInStateHandler";
            resources.ApplyResources(this.lblDbTestID, "lblDbTestID");
            this.lblDbTestID.Name = "lblDbTestID";
            resources.ApplyResources(this.txtDbTestID, "txtDbTestID");
            this.txtDbTestID.Name = "txtDbTestID";
            resources.ApplyResources(this.grpSmtp, "grpSmtp");
            this.grpSmtp.Controls.Add(this.txtMailTo);
            this.grpSmtp.Controls.Add(this.lblMailTo);
            this.grpSmtp.Controls.Add(this.txtMailFrom);
            this.grpSmtp.Controls.Add(this.lblMailFrom);
            this.grpSmtp.Controls.Add(this.txtSmtpPwd);
            this.grpSmtp.Controls.Add(this.lblSmtpPwd);
            this.grpSmtp.Controls.Add(this.txtSmtpUser);
            this.grpSmtp.Controls.Add(this.lblSmtpUser);
            this.grpSmtp.Controls.Add(this.cmbDeliveryMethod);
            this.grpSmtp.Controls.Add(this.lblDeliveryMethod);
            this.grpSmtp.Controls.Add(this.chkUseDefaultCredentials);
            this.grpSmtp.Controls.Add(this.chkEnableSsl);
            this.grpSmtp.Controls.Add(this.numSmtpPort);
            this.grpSmtp.Controls.Add(this.lblSmtpPort);
            this.grpSmtp.Controls.Add(this.txtSmtpHost);
            this.grpSmtp.Controls.Add(this.lblSmtpHost);
            this.grpSmtp.Name = "grpSmtp";
            resources.ApplyResources(this.lblSmtpHost, "lblSmtpHost");
            this.lblSmtpHost.Name = "lblSmtpHost";
            resources.ApplyResources(this.txtSmtpHost, "txtSmtpHost");
            this.txtSmtpHost.Name = "txtSmtpHost";
            resources.ApplyResources(this.lblSmtpPort, "lblSmtpPort");
            this.lblSmtpPort.Name = "lblSmtpPort";
            resources.ApplyResources(this.numSmtpPort, "numSmtpPort");
            this.numSmtpPort.Name = "numSmtpPort";
            resources.ApplyResources(this.chkEnableSsl, "chkEnableSsl");
            this.chkEnableSsl.Name = "chkEnableSsl";
            resources.ApplyResources(this.chkUseDefaultCredentials, "chkUseDefaultCredentials");
            this.chkUseDefaultCredentials.Name = "chkUseDefaultCredentials";
            resources.ApplyResources(this.lblDeliveryMethod, "lblDeliveryMethod");
            this.lblDeliveryMethod.Name = "lblDeliveryMethod";
            resources.ApplyResources(this.cmbDeliveryMethod, "cmbDeliveryMethod");
            this.cmbDeliveryMethod.Name = "cmbDeliveryMethod";
            resources.ApplyResources(this.lblSmtpUser, "lblSmtpUser");
            this.lblSmtpUser.Name = "lblSmtpUser";
            resources.ApplyResources(this.txtSmtpUser, "txtSmtpUser");
            this.txtSmtpUser.Name = "txtSmtpUser";
            resources.ApplyResources(this.lblSmtpPwd, "lblSmtpPwd");
            this.lblSmtpPwd.Name = "lblSmtpPwd";
            resources.ApplyResources(this.txtSmtpPwd, "txtSmtpPwd");
            this.txtSmtpPwd.Name = "txtSmtpPwd";
            resources.ApplyResources(this.lblMailFrom, "lblMailFrom");
            this.lblMailFrom.Name = "lblMailFrom";
            resources.ApplyResources(this.txtMailFrom, "txtMailFrom");
            this.txtMailFrom.Name = "txtMailFrom";
            resources.ApplyResources(this.lblMailTo, "lblMailTo");
            this.lblMailTo.Name = "lblMailTo";
            resources.ApplyResources(this.txtMailTo, "txtMailTo");
            this.txtMailTo.Name = "txtMailTo";
            resources.ApplyResources(this.grpMailReceiver, "grpMailReceiver");
            this.grpMailReceiver.Controls.Add(this.lstMailReceiver);
            this.grpMailReceiver.Name = "grpMailReceiver";
            resources.ApplyResources(this.lstMailReceiver, "lstMailReceiver");
            this.lstMailReceiver.Name = "lstMailReceiver";
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpMailReceiver);
            this.Controls.Add(this.grpSmtp);
            this.Controls.Add(this.grpAdmin);
            this.Name = "dlgErrorManagement";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.grpAdmin.ResumeLayout(false);
            this.grpSmtp.ResumeLayout(false);
            this.grpMailReceiver.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
