/*
 * Modal choice between two field kinds: the two radio buttons hold the answer, Type reads and
 * writes it, and the OK and Cancel buttons close the dialog through their DialogResult.
 */
using System;
using System.Windows.Forms;

namespace VelleRix
{
    /// <summary>
    /// Asks whether a new card-layout field is a text or an image field.
    /// </summary>
    public class FragmentTypDlg : Form
    {
        public enum Fragmentype
        {
            Textfield,
            Imagefield
        }

        private RadioButton rbTextfield;
        private RadioButton rbImagefield;
        private Button btnOK;
        private Button btnCancel;

        public Fragmentype Type
        {
            get { return rbImagefield.Checked ? Fragmentype.Imagefield : Fragmentype.Textfield; }
            // Both buttons are set explicitly, so exactly one of them is checked.
            set { rbImagefield.Checked = (value == Fragmentype.Imagefield); rbTextfield.Checked = !rbImagefield.Checked; }
        }

        public FragmentTypDlg()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the radio buttons.
            Type = Fragmentype.Textfield;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FragmentTypDlg));
            this.rbTextfield = new System.Windows.Forms.RadioButton();
            this.rbImagefield = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.rbTextfield, "rbTextfield");
            this.rbTextfield.Name = "rbTextfield";
            resources.ApplyResources(this.rbImagefield, "rbImagefield");
            this.rbImagefield.Name = "rbImagefield";
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rbImagefield);
            this.Controls.Add(this.rbTextfield);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FragmentTypDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
