/*
 * Shows a Rectangle in four spin boxes and returns an edited one. Setting Position fills the
 * boxes, and the Load handler fills them again from _Position. Only the OK handler builds a new
 * rectangle, so Cancel keeps the previous value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelleRix
{
    /// <summary>
    /// Edits the position and size of the validation screen's text area.
    /// </summary>
    public class dlgPositioning : Form
    {
        private Rectangle _Position;

        private Label lblX;
        private NumericUpDown numX;
        private Label lblY;
        private NumericUpDown numY;
        private Label lblWidth;
        private NumericUpDown numWidth;
        private Label lblHeight;
        private NumericUpDown numHeight;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Changed only by OK; Cancel keeps the last value.
        /// </summary>
        public Rectangle Position
        {
            get { return _Position; }
            set { _Position = value; ShowPosition(); }
        }

        public dlgPositioning()
        {
            InitializeComponent();
            foreach (NumericUpDown num in new NumericUpDown[] { numX, numY, numWidth, numHeight })
            {
                // The range is set before any ShowPosition, since Value throws outside it.
                // Coordinates and sizes may be negative, down to -10000.
                num.Minimum = -10000;
                num.Maximum = 10000;
            }
            _Position = new Rectangle(0, 0, 0, 0);
        }

        private void ShowPosition()
        {
            numX.Value = _Position.X;
            numY.Value = _Position.Y;
            numWidth.Value = _Position.Width;
            numHeight.Value = _Position.Height;
        }

        private void dlgPositioning_Load(object sender, EventArgs e)
        {
            ShowPosition();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // For example, boxes holding 10, 20, 300 and 50 give Rectangle(10, 20, 300, 50). Width
            // and height accept negative values just as X and Y do.
            _Position = new Rectangle((int)numX.Value, (int)numY.Value, (int)numWidth.Value, (int)numHeight.Value);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgPositioning));
            this.lblX = new System.Windows.Forms.Label();
            this.numX = new System.Windows.Forms.NumericUpDown();
            this.lblY = new System.Windows.Forms.Label();
            this.numY = new System.Windows.Forms.NumericUpDown();
            this.lblWidth = new System.Windows.Forms.Label();
            this.numWidth = new System.Windows.Forms.NumericUpDown();
            this.lblHeight = new System.Windows.Forms.Label();
            this.numHeight = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.lblX, "lblX");
            this.lblX.Name = "lblX";
            resources.ApplyResources(this.numX, "numX");
            this.numX.Name = "numX";
            resources.ApplyResources(this.lblY, "lblY");
            this.lblY.Name = "lblY";
            resources.ApplyResources(this.numY, "numY");
            this.numY.Name = "numY";
            resources.ApplyResources(this.lblWidth, "lblWidth");
            this.lblWidth.Name = "lblWidth";
            resources.ApplyResources(this.numWidth, "numWidth");
            this.numWidth.Name = "numWidth";
            resources.ApplyResources(this.lblHeight, "lblHeight");
            this.lblHeight.Name = "lblHeight";
            resources.ApplyResources(this.numHeight, "numHeight");
            this.numHeight.Name = "numHeight";
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numHeight);
            this.Controls.Add(this.lblHeight);
            this.Controls.Add(this.numWidth);
            this.Controls.Add(this.lblWidth);
            this.Controls.Add(this.numY);
            this.Controls.Add(this.lblY);
            this.Controls.Add(this.numX);
            this.Controls.Add(this.lblX);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgPositioning";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.dlgPositioning_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
