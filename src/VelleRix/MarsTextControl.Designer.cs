namespace VelleRix
{
    partial class MarsTextControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarsTextControl));
            this.grpMarsPrinter = new System.Windows.Forms.GroupBox();
            this.cardCoordinatesMars = new VelleRix.CardCoordinates();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.btnMarsDeleteTxtFragment = new System.Windows.Forms.Button();
            this.btnMarsAddTxtFragment = new System.Windows.Forms.Button();
            this.cmbMarsFieldSelection = new System.Windows.Forms.ComboBox();
            this.label57 = new System.Windows.Forms.Label();
            this.txtMarsFixtext = new System.Windows.Forms.TextBox();
            this.label58 = new System.Windows.Forms.Label();
            this.chkMarsTextFromDb = new System.Windows.Forms.CheckBox();
            this.label60 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.chkRotate180 = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.numYZoom = new System.Windows.Forms.NumericUpDown();
            this.chkLandscape = new System.Windows.Forms.CheckBox();
            this.label61 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.numPitch = new System.Windows.Forms.NumericUpDown();
            this.numXZoom = new System.Windows.Forms.NumericUpDown();
            this.numXPos = new System.Windows.Forms.NumericUpDown();
            this.numYPos = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.numEraseYEnd = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.numEraseYStart = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.numEraseXEnd = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.numEraseXStart = new System.Windows.Forms.NumericUpDown();
            this.grpMarsPrinter.SuspendLayout();
            this.groupBox12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYZoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXZoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXStart)).BeginInit();
            this.SuspendLayout();
            // 
            // grpMarsPrinter
            // 
            resources.ApplyResources(this.grpMarsPrinter, "grpMarsPrinter");
            this.grpMarsPrinter.Controls.Add(this.cardCoordinatesMars);
            this.grpMarsPrinter.Controls.Add(this.groupBox12);
            this.grpMarsPrinter.Controls.Add(this.label20);
            this.grpMarsPrinter.Controls.Add(this.numEraseYEnd);
            this.grpMarsPrinter.Controls.Add(this.label21);
            this.grpMarsPrinter.Controls.Add(this.numEraseYStart);
            this.grpMarsPrinter.Controls.Add(this.label19);
            this.grpMarsPrinter.Controls.Add(this.numEraseXEnd);
            this.grpMarsPrinter.Controls.Add(this.label13);
            this.grpMarsPrinter.Controls.Add(this.numEraseXStart);
            this.grpMarsPrinter.Name = "grpMarsPrinter";
            this.grpMarsPrinter.TabStop = false;
            // 
            // cardCoordinatesMars
            // 
            resources.ApplyResources(this.cardCoordinatesMars, "cardCoordinatesMars");
            this.cardCoordinatesMars.BackColor = System.Drawing.Color.White;
            this.cardCoordinatesMars.Name = "cardCoordinatesMars";
            // 
            // groupBox12
            // 
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Controls.Add(this.btnMarsDeleteTxtFragment);
            this.groupBox12.Controls.Add(this.btnMarsAddTxtFragment);
            this.groupBox12.Controls.Add(this.cmbMarsFieldSelection);
            this.groupBox12.Controls.Add(this.label57);
            this.groupBox12.Controls.Add(this.txtMarsFixtext);
            this.groupBox12.Controls.Add(this.label58);
            this.groupBox12.Controls.Add(this.chkMarsTextFromDb);
            this.groupBox12.Controls.Add(this.label60);
            this.groupBox12.Controls.Add(this.label17);
            this.groupBox12.Controls.Add(this.chkRotate180);
            this.groupBox12.Controls.Add(this.label18);
            this.groupBox12.Controls.Add(this.numYZoom);
            this.groupBox12.Controls.Add(this.chkLandscape);
            this.groupBox12.Controls.Add(this.label61);
            this.groupBox12.Controls.Add(this.label16);
            this.groupBox12.Controls.Add(this.numPitch);
            this.groupBox12.Controls.Add(this.numXZoom);
            this.groupBox12.Controls.Add(this.numXPos);
            this.groupBox12.Controls.Add(this.numYPos);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // btnMarsDeleteTxtFragment
            // 
            resources.ApplyResources(this.btnMarsDeleteTxtFragment, "btnMarsDeleteTxtFragment");
            this.btnMarsDeleteTxtFragment.Name = "btnMarsDeleteTxtFragment";
            this.btnMarsDeleteTxtFragment.UseVisualStyleBackColor = true;
            this.btnMarsDeleteTxtFragment.Click += new System.EventHandler(this.btnMarsDeleteTxtFragment_Click);
            // 
            // btnMarsAddTxtFragment
            // 
            resources.ApplyResources(this.btnMarsAddTxtFragment, "btnMarsAddTxtFragment");
            this.btnMarsAddTxtFragment.Name = "btnMarsAddTxtFragment";
            this.btnMarsAddTxtFragment.UseVisualStyleBackColor = true;
            this.btnMarsAddTxtFragment.Click += new System.EventHandler(this.btnMarsAddTxtFragment_Click);
            // 
            // cmbMarsFieldSelection
            // 
            this.cmbMarsFieldSelection.FormattingEnabled = true;
            resources.ApplyResources(this.cmbMarsFieldSelection, "cmbMarsFieldSelection");
            this.cmbMarsFieldSelection.Name = "cmbMarsFieldSelection";
            this.cmbMarsFieldSelection.SelectedIndexChanged += new System.EventHandler(this.cmbMarsFieldSelection_SelectedIndexChanged);
            // 
            // label57
            // 
            resources.ApplyResources(this.label57, "label57");
            this.label57.Name = "label57";
            // 
            // txtMarsFixtext
            // 
            resources.ApplyResources(this.txtMarsFixtext, "txtMarsFixtext");
            this.txtMarsFixtext.Name = "txtMarsFixtext";
            this.txtMarsFixtext.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label58
            // 
            resources.ApplyResources(this.label58, "label58");
            this.label58.Name = "label58";
            // 
            // chkMarsTextFromDb
            // 
            resources.ApplyResources(this.chkMarsTextFromDb, "chkMarsTextFromDb");
            this.chkMarsTextFromDb.Name = "chkMarsTextFromDb";
            this.chkMarsTextFromDb.UseVisualStyleBackColor = true;
            this.chkMarsTextFromDb.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label60
            // 
            resources.ApplyResources(this.label60, "label60");
            this.label60.Name = "label60";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // chkRotate180
            // 
            resources.ApplyResources(this.chkRotate180, "chkRotate180");
            this.chkRotate180.Name = "chkRotate180";
            this.chkRotate180.UseVisualStyleBackColor = true;
            this.chkRotate180.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // numYZoom
            // 
            resources.ApplyResources(this.numYZoom, "numYZoom");
            this.numYZoom.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numYZoom.Name = "numYZoom";
            this.numYZoom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numYZoom.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkLandscape
            // 
            resources.ApplyResources(this.chkLandscape, "chkLandscape");
            this.chkLandscape.Name = "chkLandscape";
            this.chkLandscape.UseVisualStyleBackColor = true;
            this.chkLandscape.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label61
            // 
            resources.ApplyResources(this.label61, "label61");
            this.label61.Name = "label61";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // numPitch
            // 
            resources.ApplyResources(this.numPitch, "numPitch");
            this.numPitch.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.numPitch.Name = "numPitch";
            this.numPitch.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numXZoom
            // 
            resources.ApplyResources(this.numXZoom, "numXZoom");
            this.numXZoom.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numXZoom.Name = "numXZoom";
            this.numXZoom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numXZoom.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numXPos
            // 
            resources.ApplyResources(this.numXPos, "numXPos");
            this.numXPos.Maximum = new decimal(new int[] {
            38,
            0,
            0,
            0});
            this.numXPos.Name = "numXPos";
            this.numXPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numYPos
            // 
            resources.ApplyResources(this.numYPos, "numYPos");
            this.numYPos.Maximum = new decimal(new int[] {
            575,
            0,
            0,
            0});
            this.numYPos.Name = "numYPos";
            this.numYPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // numEraseYEnd
            // 
            resources.ApplyResources(this.numEraseYEnd, "numEraseYEnd");
            this.numEraseYEnd.Maximum = new decimal(new int[] {
            575,
            0,
            0,
            0});
            this.numEraseYEnd.Name = "numEraseYEnd";
            this.numEraseYEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // numEraseYStart
            // 
            resources.ApplyResources(this.numEraseYStart, "numEraseYStart");
            this.numEraseYStart.Maximum = new decimal(new int[] {
            575,
            0,
            0,
            0});
            this.numEraseYStart.Name = "numEraseYStart";
            this.numEraseYStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // numEraseXEnd
            // 
            resources.ApplyResources(this.numEraseXEnd, "numEraseXEnd");
            this.numEraseXEnd.Maximum = new decimal(new int[] {
            38,
            0,
            0,
            0});
            this.numEraseXEnd.Name = "numEraseXEnd";
            this.numEraseXEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // numEraseXStart
            // 
            resources.ApplyResources(this.numEraseXStart, "numEraseXStart");
            this.numEraseXStart.Maximum = new decimal(new int[] {
            38,
            0,
            0,
            0});
            this.numEraseXStart.Name = "numEraseXStart";
            this.numEraseXStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // MarsTextControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpMarsPrinter);
            this.Name = "MarsTextControl";
            this.VisibleChanged += new System.EventHandler(this.MarsTextControl_VisibleChanged);
            this.grpMarsPrinter.ResumeLayout(false);
            this.grpMarsPrinter.PerformLayout();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYZoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXZoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXStart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpMarsPrinter;
        private CardCoordinates cardCoordinatesMars;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.Button btnMarsDeleteTxtFragment;
        private System.Windows.Forms.Button btnMarsAddTxtFragment;
        private System.Windows.Forms.ComboBox cmbMarsFieldSelection;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.TextBox txtMarsFixtext;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.CheckBox chkMarsTextFromDb;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.CheckBox chkRotate180;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.NumericUpDown numYZoom;
        private System.Windows.Forms.CheckBox chkLandscape;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown numPitch;
        private System.Windows.Forms.NumericUpDown numXZoom;
        private System.Windows.Forms.NumericUpDown numXPos;
        private System.Windows.Forms.NumericUpDown numYPos;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown numEraseYEnd;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.NumericUpDown numEraseYStart;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.NumericUpDown numEraseXEnd;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown numEraseXStart;
    }
}
