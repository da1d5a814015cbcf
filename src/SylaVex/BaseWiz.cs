using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SylaVex
{
    /// <summary>
    /// Base of the wizard pages: a product picture and the page's controls on panAction, the
    /// description on top and Finish, which closes the page after its own Click handlers ran.
    /// </summary>
    public class BaseWiz : Form
    {
        protected PictureBox picProdBox;
        protected Panel panAction;
        protected Button btnFinish;
        private Label lblDescription;
        private string _SoftwareName;

        public BaseWiz PreviousWizard;
        public BaseWiz NextWizard;

        public BaseWiz()
        {
            InitializeBaseComponent();
            SoftwareName = "";
        }

        public BaseWiz(string productName, string description) : this()
        {
            SoftwareName = productName;
            Description = description;
        }

        public BaseWiz(BaseWiz PreviousWizard, BaseWiz NextWizard) : this()
        {
            this.PreviousWizard = PreviousWizard;
            this.NextWizard = NextWizard;
        }

        public BaseWiz(string productName, string description, BaseWiz PreviousWizard, BaseWiz NextWizard)
            : this(productName, description)
        {
            this.PreviousWizard = PreviousWizard;
            this.NextWizard = NextWizard;
        }

        public string Description
        {
            get { return lblDescription.Text; }
            set { lblDescription.Text = value; }
        }

        public string SoftwareName
        {
            get { return _SoftwareName; }
            set { _SoftwareName = value; }
        }

        /// <summary>
        /// Called when the page is shown; wasHidden is true when it was not visible before.
        /// </summary>
        protected virtual void ShowData(bool wasHidden)
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                ShowData(true);
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(Close));
        }

        private void InitializeBaseComponent()
        {
            picProdBox = new PictureBox();
            panAction = new Panel();
            btnFinish = new Button();
            lblDescription = new Label();
            ((ISupportInitialize)(picProdBox)).BeginInit();
            panAction.SuspendLayout();
            SuspendLayout();

            lblDescription.Location = new Point(12, 9);
            lblDescription.Size = new Size(600, 40);
            lblDescription.Name = "lblDescription";

            picProdBox.Location = new Point(12, 15);
            picProdBox.Size = new Size(300, 246);
            picProdBox.SizeMode = PictureBoxSizeMode.Zoom;
            picProdBox.Name = "picProdBox";
            picProdBox.TabStop = false;

            btnFinish.Location = new Point(536, 280);
            btnFinish.Size = new Size(75, 23);
            btnFinish.Name = "btnFinish";
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += new EventHandler(btnFinish_Click);

            panAction.Controls.Add(picProdBox);
            panAction.Controls.Add(btnFinish);
            panAction.Location = new Point(0, 52);
            panAction.Size = new Size(624, 320);
            panAction.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panAction.Name = "panAction";

            ClientSize = new Size(624, 383);
            Controls.Add(panAction);
            Controls.Add(lblDescription);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ((ISupportInitialize)(picProdBox)).EndInit();
            panAction.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
