/*
 * Edits the display texts of the validation screen and one checkbox, kept in the
 * DisplaySettingsConfig of a VELSATO_GlobalConfig. A caller assigns AusweisConfig first, then
 * calls SetData to fill the controls from it. Each later edit in any box or the checkbox runs
 * DataChanged, which writes every control back into that same config object. The _InSetData flag
 * keeps these write-backs from running while the form itself is filling its controls.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using VELSATO.Files;

namespace VelleRix
{
    /// <summary>
    /// The texts the validation screen shows in each step (VELSATO_GlobalConfig.DisplaySettingsConfig).
    /// Like the printer controls it works on the shared working copy.
    /// </summary>
    public class DisplaySettings : UserControl
    {
        public ResourceManager _ResMan;

        /// <summary>
        /// The config object this control reads from and writes into; it is held by reference, so
        /// edits go straight into the caller's object.
        /// </summary>
        private XMLConfig _AusweisConfigTmp;
        /// <summary>
        /// True while the controls are being filled by code, so that the change events this fires
        /// do not write half-loaded values back.
        /// </summary>
        private bool _InSetData;

        public XMLConfig AusweisConfig
        {
            get { return _AusweisConfigTmp; }
            set { _AusweisConfigTmp = value; }
        }

        private System.Windows.Forms.GroupBox grpDisplayTexts;
        private System.Windows.Forms.Label lblWaitForCard;
        private System.Windows.Forms.TextBox txtWaitForCard;
        private System.Windows.Forms.Label lblReadCard;
        private System.Windows.Forms.TextBox txtReadCard;
        private System.Windows.Forms.Label lblDatabaseQuery;
        private System.Windows.Forms.TextBox txtDatabaseQuery;
        private System.Windows.Forms.Label lblPrintCard;
        private System.Windows.Forms.TextBox txtPrintCard;
        private System.Windows.Forms.Label lblCardPrinted;
        private System.Windows.Forms.TextBox txtCardPrinted;
        private System.Windows.Forms.Label lblTakeCard;
        private System.Windows.Forms.TextBox txtTakeCard;
        private System.Windows.Forms.Label lblInvalidCard;
        private System.Windows.Forms.TextBox txtInvalidCard;
        private System.Windows.Forms.Label lblNonPrintedCard;
        private System.Windows.Forms.TextBox txtNonPrintedCard;
        private System.Windows.Forms.Label lblChipDefekt;
        private System.Windows.Forms.TextBox txtChipDefekt;
        private System.Windows.Forms.CheckBox chkShowNonCompatibleCardMessageOnEnd;

        /// <summary>
        /// InitializeComponent applies resource texts and wires the change events, so the flag is
        /// raised around it to block early write-backs.
        /// </summary>
        public DisplaySettings()
        {
            _InSetData = true;
            InitializeComponent();
            _InSetData = false;
        }

        /// <summary>
        /// AusweisConfig must hold a VELSATO_GlobalConfig before this runs, as the cast result is
        /// used without a null check.
        /// </summary>
        public void SetData()
        {
            // Each Text or Checked assignment below fires DataChanged; the flag turns those calls
            // into no-ops until all ten values are loaded.
            _InSetData = true;
            VELSATO_GlobalConfig.DisplaySettings ds = (_AusweisConfigTmp as VELSATO_GlobalConfig).DisplaySettingsConfig;
            txtWaitForCard.Text = ds.TextWaitForCard;
            txtReadCard.Text = ds.TextReadCard;
            txtDatabaseQuery.Text = ds.TextDatabaseQuery;
            txtPrintCard.Text = ds.TextPrintCard;
            txtCardPrinted.Text = ds.TextCardPrinted;
            txtTakeCard.Text = ds.TextTakeCard;
            txtInvalidCard.Text = ds.TextInvalidCard;
            txtNonPrintedCard.Text = ds.TextNonPrintedCard;
            txtChipDefekt.Text = ds.TextChipDefekt;
            chkShowNonCompatibleCardMessageOnEnd.Checked = ds.ShowNonCompatibleCardMessageOnEnd;
            _InSetData = false;
        }

        public void CopyFormToTmpConfig()
        {
            // Also returns when no config is set or it is another XMLConfig type, so edits then
            // change only the controls.
            if (_InSetData || !(_AusweisConfigTmp is VELSATO_GlobalConfig))
            {
                return;
            }
            VELSATO_GlobalConfig.DisplaySettings ds = (_AusweisConfigTmp as VELSATO_GlobalConfig).DisplaySettingsConfig;
            ds.TextWaitForCard = txtWaitForCard.Text;
            ds.TextReadCard = txtReadCard.Text;
            ds.TextDatabaseQuery = txtDatabaseQuery.Text;
            ds.TextPrintCard = txtPrintCard.Text;
            ds.TextCardPrinted = txtCardPrinted.Text;
            ds.TextTakeCard = txtTakeCard.Text;
            ds.TextInvalidCard = txtInvalidCard.Text;
            ds.TextNonPrintedCard = txtNonPrintedCard.Text;
            ds.TextChipDefekt = txtChipDefekt.Text;
            ds.ShowNonCompatibleCardMessageOnEnd = chkShowNonCompatibleCardMessageOnEnd.Checked;
        }

        /// <summary>
        /// Shared handler for all nine TextChanged events and the checkbox's CheckedChanged event;
        /// one keystroke rewrites all ten values.
        /// </summary>
        private void DataChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySettings));
            this.grpDisplayTexts = new System.Windows.Forms.GroupBox();
            this.lblWaitForCard = new System.Windows.Forms.Label();
            this.txtWaitForCard = new System.Windows.Forms.TextBox();
            this.lblReadCard = new System.Windows.Forms.Label();
            this.txtReadCard = new System.Windows.Forms.TextBox();
            this.lblDatabaseQuery = new System.Windows.Forms.Label();
            this.txtDatabaseQuery = new System.Windows.Forms.TextBox();
            this.lblPrintCard = new System.Windows.Forms.Label();
            this.txtPrintCard = new System.Windows.Forms.TextBox();
            this.lblCardPrinted = new System.Windows.Forms.Label();
            this.txtCardPrinted = new System.Windows.Forms.TextBox();
            this.lblTakeCard = new System.Windows.Forms.Label();
            this.txtTakeCard = new System.Windows.Forms.TextBox();
            this.lblInvalidCard = new System.Windows.Forms.Label();
            this.txtInvalidCard = new System.Windows.Forms.TextBox();
            this.lblNonPrintedCard = new System.Windows.Forms.Label();
            this.txtNonPrintedCard = new System.Windows.Forms.TextBox();
            this.lblChipDefekt = new System.Windows.Forms.Label();
            this.txtChipDefekt = new System.Windows.Forms.TextBox();
            this.chkShowNonCompatibleCardMessageOnEnd = new System.Windows.Forms.CheckBox();
            this.grpDisplayTexts.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.grpDisplayTexts, "grpDisplayTexts");
            this.grpDisplayTexts.Controls.Add(this.chkShowNonCompatibleCardMessageOnEnd);
            this.grpDisplayTexts.Controls.Add(this.txtChipDefekt);
            this.grpDisplayTexts.Controls.Add(this.lblChipDefekt);
            this.grpDisplayTexts.Controls.Add(this.txtNonPrintedCard);
            this.grpDisplayTexts.Controls.Add(this.lblNonPrintedCard);
            this.grpDisplayTexts.Controls.Add(this.txtInvalidCard);
            this.grpDisplayTexts.Controls.Add(this.lblInvalidCard);
            this.grpDisplayTexts.Controls.Add(this.txtTakeCard);
            this.grpDisplayTexts.Controls.Add(this.lblTakeCard);
            this.grpDisplayTexts.Controls.Add(this.txtCardPrinted);
            this.grpDisplayTexts.Controls.Add(this.lblCardPrinted);
            this.grpDisplayTexts.Controls.Add(this.txtPrintCard);
            this.grpDisplayTexts.Controls.Add(this.lblPrintCard);
            this.grpDisplayTexts.Controls.Add(this.txtDatabaseQuery);
            this.grpDisplayTexts.Controls.Add(this.lblDatabaseQuery);
            this.grpDisplayTexts.Controls.Add(this.txtReadCard);
            this.grpDisplayTexts.Controls.Add(this.lblReadCard);
            this.grpDisplayTexts.Controls.Add(this.txtWaitForCard);
            this.grpDisplayTexts.Controls.Add(this.lblWaitForCard);
            this.grpDisplayTexts.Name = "grpDisplayTexts";
            resources.ApplyResources(this.lblWaitForCard, "lblWaitForCard");
            this.lblWaitForCard.Name = "lblWaitForCard";
            resources.ApplyResources(this.txtWaitForCard, "txtWaitForCard");
            this.txtWaitForCard.Name = "txtWaitForCard";
            this.txtWaitForCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblReadCard, "lblReadCard");
            this.lblReadCard.Name = "lblReadCard";
            resources.ApplyResources(this.txtReadCard, "txtReadCard");
            this.txtReadCard.Name = "txtReadCard";
            this.txtReadCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblDatabaseQuery, "lblDatabaseQuery");
            this.lblDatabaseQuery.Name = "lblDatabaseQuery";
            resources.ApplyResources(this.txtDatabaseQuery, "txtDatabaseQuery");
            this.txtDatabaseQuery.Name = "txtDatabaseQuery";
            this.txtDatabaseQuery.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblPrintCard, "lblPrintCard");
            this.lblPrintCard.Name = "lblPrintCard";
            resources.ApplyResources(this.txtPrintCard, "txtPrintCard");
            this.txtPrintCard.Name = "txtPrintCard";
            this.txtPrintCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblCardPrinted, "lblCardPrinted");
            this.lblCardPrinted.Name = "lblCardPrinted";
            resources.ApplyResources(this.txtCardPrinted, "txtCardPrinted");
            this.txtCardPrinted.Name = "txtCardPrinted";
            this.txtCardPrinted.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblTakeCard, "lblTakeCard");
            this.lblTakeCard.Name = "lblTakeCard";
            resources.ApplyResources(this.txtTakeCard, "txtTakeCard");
            this.txtTakeCard.Name = "txtTakeCard";
            this.txtTakeCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblInvalidCard, "lblInvalidCard");
            this.lblInvalidCard.Name = "lblInvalidCard";
            resources.ApplyResources(this.txtInvalidCard, "txtInvalidCard");
            this.txtInvalidCard.Name = "txtInvalidCard";
            this.txtInvalidCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblNonPrintedCard, "lblNonPrintedCard");
            this.lblNonPrintedCard.Name = "lblNonPrintedCard";
            resources.ApplyResources(this.txtNonPrintedCard, "txtNonPrintedCard");
            this.txtNonPrintedCard.Name = "txtNonPrintedCard";
            this.txtNonPrintedCard.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.lblChipDefekt, "lblChipDefekt");
            this.lblChipDefekt.Name = "lblChipDefekt";
            resources.ApplyResources(this.txtChipDefekt, "txtChipDefekt");
            this.txtChipDefekt.Name = "txtChipDefekt";
            this.txtChipDefekt.TextChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this.chkShowNonCompatibleCardMessageOnEnd, "chkShowNonCompatibleCardMessageOnEnd");
            this.chkShowNonCompatibleCardMessageOnEnd.Name = "chkShowNonCompatibleCardMessageOnEnd";
            this.chkShowNonCompatibleCardMessageOnEnd.CheckedChanged += new System.EventHandler(this.DataChanged);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.grpDisplayTexts);
            this.Name = "DisplaySettings";
            this.grpDisplayTexts.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
