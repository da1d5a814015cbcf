namespace VelleRix
{
    partial class SmartTextControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartTextControl));
            this.grpSmartPrinter = new System.Windows.Forms.GroupBox();
            this.cardCoordinatesSmart = new VelleRix.CardCoordinates();
            this.cmbSmartBaudrate = new System.Windows.Forms.ComboBox();
            this.label39 = new System.Windows.Forms.Label();
            this.cmbSmartComNr = new System.Windows.Forms.ComboBox();
            this.label38 = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.panImageFragment = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtImgPrintCondition = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.btnImgFilename = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.numImgHeight = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numImgWidth = new System.Windows.Forms.NumericUpDown();
            this.txtImgFilename = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkImgDatabase = new System.Windows.Forms.CheckBox();
            this.cmbImgRotation = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.numImgYPos = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.numImgXPos = new System.Windows.Forms.NumericUpDown();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cmbFieldSelection = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.panTextFragment = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtPrintCondition = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtFixtext = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.chkTextFromDatabase = new System.Windows.Forms.CheckBox();
            this.cmbFontSize = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.chkRotate180Degrees = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.numYPos = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.numXPos = new System.Windows.Forms.NumericUpDown();
            this.chkLandscape = new System.Windows.Forms.CheckBox();
            this.label37 = new System.Windows.Forms.Label();
            this.numSmartChipreaderPosition = new System.Windows.Forms.NumericUpDown();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.numSmartDD5Max = new System.Windows.Forms.NumericUpDown();
            this.numSmartDD4Max = new System.Windows.Forms.NumericUpDown();
            this.numSmartDD3Max = new System.Windows.Forms.NumericUpDown();
            this.numSmartDD2Max = new System.Windows.Forms.NumericUpDown();
            this.numSmartDD1Max = new System.Windows.Forms.NumericUpDown();
            this.label36 = new System.Windows.Forms.Label();
            this.numSmartDD5Min = new System.Windows.Forms.NumericUpDown();
            this.label35 = new System.Windows.Forms.Label();
            this.numSmartDD4Min = new System.Windows.Forms.NumericUpDown();
            this.label34 = new System.Windows.Forms.Label();
            this.numSmartDD3Min = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.numSmartDD2Min = new System.Windows.Forms.NumericUpDown();
            this.label32 = new System.Windows.Forms.Label();
            this.numSmartDD1Min = new System.Windows.Forms.NumericUpDown();
            this.chkSmartUseDD = new System.Windows.Forms.CheckBox();
            this.label23 = new System.Windows.Forms.Label();
            this.numSmartEraseXStart = new System.Windows.Forms.NumericUpDown();
            this.numSmartEraseYEnd = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.numSmartEraseXEnd = new System.Windows.Forms.NumericUpDown();
            this.numSmartEraseYStart = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.openImageFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.grpSmartPrinter.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.panImageFragment.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numImgHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgYPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgXPos)).BeginInit();
            this.panTextFragment.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartChipreaderPosition)).BeginInit();
            this.groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD5Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD4Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD3Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD2Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD1Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD5Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD4Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD3Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD2Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD1Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseXStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseYEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseXEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseYStart)).BeginInit();
            this.SuspendLayout();
            // 
            // grpSmartPrinter
            // 
            resources.ApplyResources(this.grpSmartPrinter, "grpSmartPrinter");
            this.grpSmartPrinter.Controls.Add(this.cardCoordinatesSmart);
            this.grpSmartPrinter.Controls.Add(this.cmbSmartBaudrate);
            this.grpSmartPrinter.Controls.Add(this.label39);
            this.grpSmartPrinter.Controls.Add(this.cmbSmartComNr);
            this.grpSmartPrinter.Controls.Add(this.label38);
            this.grpSmartPrinter.Controls.Add(this.groupBox8);
            this.grpSmartPrinter.Controls.Add(this.label37);
            this.grpSmartPrinter.Controls.Add(this.numSmartChipreaderPosition);
            this.grpSmartPrinter.Controls.Add(this.groupBox7);
            this.grpSmartPrinter.Controls.Add(this.label23);
            this.grpSmartPrinter.Controls.Add(this.numSmartEraseXStart);
            this.grpSmartPrinter.Controls.Add(this.numSmartEraseYEnd);
            this.grpSmartPrinter.Controls.Add(this.label26);
            this.grpSmartPrinter.Controls.Add(this.label24);
            this.grpSmartPrinter.Controls.Add(this.numSmartEraseXEnd);
            this.grpSmartPrinter.Controls.Add(this.numSmartEraseYStart);
            this.grpSmartPrinter.Controls.Add(this.label25);
            this.grpSmartPrinter.Name = "grpSmartPrinter";
            this.grpSmartPrinter.TabStop = false;
            this.grpSmartPrinter.VisibleChanged += new System.EventHandler(this.grpSmartPrinter_VisibleChanged);
            // 
            // cardCoordinatesSmart
            // 
            resources.ApplyResources(this.cardCoordinatesSmart, "cardCoordinatesSmart");
            this.cardCoordinatesSmart.BackColor = System.Drawing.Color.White;
            this.cardCoordinatesSmart.Name = "cardCoordinatesSmart";
            // 
            // cmbSmartBaudrate
            // 
            resources.ApplyResources(this.cmbSmartBaudrate, "cmbSmartBaudrate");
            this.cmbSmartBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSmartBaudrate.FormattingEnabled = true;
            this.cmbSmartBaudrate.Items.AddRange(new object[] {
            resources.GetString("cmbSmartBaudrate.Items"),
            resources.GetString("cmbSmartBaudrate.Items1"),
            resources.GetString("cmbSmartBaudrate.Items2"),
            resources.GetString("cmbSmartBaudrate.Items3")});
            this.cmbSmartBaudrate.Name = "cmbSmartBaudrate";
            this.cmbSmartBaudrate.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // cmbSmartComNr
            // 
            resources.ApplyResources(this.cmbSmartComNr, "cmbSmartComNr");
            this.cmbSmartComNr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSmartComNr.FormattingEnabled = true;
            this.cmbSmartComNr.Name = "cmbSmartComNr";
            this.cmbSmartComNr.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // groupBox8
            // 
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Controls.Add(this.panImageFragment);
            this.groupBox8.Controls.Add(this.btnDelete);
            this.groupBox8.Controls.Add(this.btnAdd);
            this.groupBox8.Controls.Add(this.cmbFieldSelection);
            this.groupBox8.Controls.Add(this.label28);
            this.groupBox8.Controls.Add(this.panTextFragment);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // panImageFragment
            // 
            resources.ApplyResources(this.panImageFragment, "panImageFragment");
            this.panImageFragment.Controls.Add(this.groupBox1);
            this.panImageFragment.Name = "panImageFragment";
            this.panImageFragment.Tag = "Bild";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.txtImgPrintCondition);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.btnImgFilename);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.numImgHeight);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.numImgWidth);
            this.groupBox1.Controls.Add(this.txtImgFilename);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.chkImgDatabase);
            this.groupBox1.Controls.Add(this.cmbImgRotation);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.numImgYPos);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.numImgXPos);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // txtImgPrintCondition
            // 
            resources.ApplyResources(this.txtImgPrintCondition, "txtImgPrintCondition");
            this.txtImgPrintCondition.Name = "txtImgPrintCondition";
            this.txtImgPrintCondition.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // btnImgFilename
            // 
            resources.ApplyResources(this.btnImgFilename, "btnImgFilename");
            this.btnImgFilename.Name = "btnImgFilename";
            this.btnImgFilename.UseVisualStyleBackColor = true;
            this.btnImgFilename.Click += new System.EventHandler(this.btnImgFilename_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // numImgHeight
            // 
            resources.ApplyResources(this.numImgHeight, "numImgHeight");
            this.numImgHeight.Maximum = new decimal(new int[] {
            990,
            0,
            0,
            0});
            this.numImgHeight.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numImgHeight.Name = "numImgHeight";
            this.numImgHeight.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.numImgHeight.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // numImgWidth
            // 
            resources.ApplyResources(this.numImgWidth, "numImgWidth");
            this.numImgWidth.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numImgWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numImgWidth.Name = "numImgWidth";
            this.numImgWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numImgWidth.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // txtImgFilename
            // 
            resources.ApplyResources(this.txtImgFilename, "txtImgFilename");
            this.txtImgFilename.Name = "txtImgFilename";
            this.txtImgFilename.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chkImgDatabase
            // 
            resources.ApplyResources(this.chkImgDatabase, "chkImgDatabase");
            this.chkImgDatabase.Name = "chkImgDatabase";
            this.chkImgDatabase.UseVisualStyleBackColor = true;
            this.chkImgDatabase.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // cmbImgRotation
            // 
            resources.ApplyResources(this.cmbImgRotation, "cmbImgRotation");
            this.cmbImgRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbImgRotation.FormattingEnabled = true;
            this.cmbImgRotation.Name = "cmbImgRotation";
            this.cmbImgRotation.Sorted = true;
            this.cmbImgRotation.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numImgYPos
            // 
            resources.ApplyResources(this.numImgYPos, "numImgYPos");
            this.numImgYPos.Maximum = new decimal(new int[] {
            990,
            0,
            0,
            0});
            this.numImgYPos.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numImgYPos.Name = "numImgYPos";
            this.numImgYPos.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.numImgYPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numImgXPos
            // 
            resources.ApplyResources(this.numImgXPos, "numImgXPos");
            this.numImgXPos.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numImgXPos.Name = "numImgXPos";
            this.numImgXPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // cmbFieldSelection
            // 
            resources.ApplyResources(this.cmbFieldSelection, "cmbFieldSelection");
            this.cmbFieldSelection.FormattingEnabled = true;
            this.cmbFieldSelection.Name = "cmbFieldSelection";
            this.cmbFieldSelection.SelectedIndexChanged += new System.EventHandler(this.cmbSmartFieldSelection_SelectedIndexChanged);
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // panTextFragment
            // 
            resources.ApplyResources(this.panTextFragment, "panTextFragment");
            this.panTextFragment.Controls.Add(this.groupBox2);
            this.panTextFragment.Name = "panTextFragment";
            this.panTextFragment.Tag = "Text";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.txtPrintCondition);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txtFixtext);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.chkTextFromDatabase);
            this.groupBox2.Controls.Add(this.cmbFontSize);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.chkRotate180Degrees);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.numYPos);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.numXPos);
            this.groupBox2.Controls.Add(this.chkLandscape);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtPrintCondition
            // 
            resources.ApplyResources(this.txtPrintCondition, "txtPrintCondition");
            this.txtPrintCondition.Name = "txtPrintCondition";
            this.txtPrintCondition.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // txtFixtext
            // 
            resources.ApplyResources(this.txtFixtext, "txtFixtext");
            this.txtFixtext.Name = "txtFixtext";
            this.txtFixtext.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // chkTextFromDatabase
            // 
            resources.ApplyResources(this.chkTextFromDatabase, "chkTextFromDatabase");
            this.chkTextFromDatabase.Name = "chkTextFromDatabase";
            this.chkTextFromDatabase.UseVisualStyleBackColor = true;
            this.chkTextFromDatabase.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // cmbFontSize
            // 
            resources.ApplyResources(this.cmbFontSize, "cmbFontSize");
            this.cmbFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFontSize.FormattingEnabled = true;
            this.cmbFontSize.Name = "cmbFontSize";
            this.cmbFontSize.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // chkRotate180Degrees
            // 
            resources.ApplyResources(this.chkRotate180Degrees, "chkRotate180Degrees");
            this.chkRotate180Degrees.Name = "chkRotate180Degrees";
            this.chkRotate180Degrees.UseVisualStyleBackColor = true;
            this.chkRotate180Degrees.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // numYPos
            // 
            resources.ApplyResources(this.numYPos, "numYPos");
            this.numYPos.Maximum = new decimal(new int[] {
            990,
            0,
            0,
            0});
            this.numYPos.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numYPos.Name = "numYPos";
            this.numYPos.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.numYPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // numXPos
            // 
            resources.ApplyResources(this.numXPos, "numXPos");
            this.numXPos.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numXPos.Name = "numXPos";
            this.numXPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkLandscape
            // 
            resources.ApplyResources(this.chkLandscape, "chkLandscape");
            this.chkLandscape.Name = "chkLandscape";
            this.chkLandscape.UseVisualStyleBackColor = true;
            this.chkLandscape.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // numSmartChipreaderPosition
            // 
            resources.ApplyResources(this.numSmartChipreaderPosition, "numSmartChipreaderPosition");
            this.numSmartChipreaderPosition.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numSmartChipreaderPosition.Name = "numSmartChipreaderPosition";
            this.numSmartChipreaderPosition.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.numSmartChipreaderPosition.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // groupBox7
            // 
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Controls.Add(this.numSmartDD5Max);
            this.groupBox7.Controls.Add(this.numSmartDD4Max);
            this.groupBox7.Controls.Add(this.numSmartDD3Max);
            this.groupBox7.Controls.Add(this.numSmartDD2Max);
            this.groupBox7.Controls.Add(this.numSmartDD1Max);
            this.groupBox7.Controls.Add(this.label36);
            this.groupBox7.Controls.Add(this.numSmartDD5Min);
            this.groupBox7.Controls.Add(this.label35);
            this.groupBox7.Controls.Add(this.numSmartDD4Min);
            this.groupBox7.Controls.Add(this.label34);
            this.groupBox7.Controls.Add(this.numSmartDD3Min);
            this.groupBox7.Controls.Add(this.label33);
            this.groupBox7.Controls.Add(this.numSmartDD2Min);
            this.groupBox7.Controls.Add(this.label32);
            this.groupBox7.Controls.Add(this.numSmartDD1Min);
            this.groupBox7.Controls.Add(this.chkSmartUseDD);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // numSmartDD5Max
            // 
            resources.ApplyResources(this.numSmartDD5Max, "numSmartDD5Max");
            this.numSmartDD5Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD5Max.Name = "numSmartDD5Max";
            this.numSmartDD5Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartDD4Max
            // 
            resources.ApplyResources(this.numSmartDD4Max, "numSmartDD4Max");
            this.numSmartDD4Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD4Max.Name = "numSmartDD4Max";
            this.numSmartDD4Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartDD3Max
            // 
            resources.ApplyResources(this.numSmartDD3Max, "numSmartDD3Max");
            this.numSmartDD3Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD3Max.Name = "numSmartDD3Max";
            this.numSmartDD3Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartDD2Max
            // 
            resources.ApplyResources(this.numSmartDD2Max, "numSmartDD2Max");
            this.numSmartDD2Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD2Max.Name = "numSmartDD2Max";
            this.numSmartDD2Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartDD1Max
            // 
            resources.ApplyResources(this.numSmartDD1Max, "numSmartDD1Max");
            this.numSmartDD1Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD1Max.Name = "numSmartDD1Max";
            this.numSmartDD1Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label36
            // 
            resources.ApplyResources(this.label36, "label36");
            this.label36.Name = "label36";
            // 
            // numSmartDD5Min
            // 
            resources.ApplyResources(this.numSmartDD5Min, "numSmartDD5Min");
            this.numSmartDD5Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD5Min.Name = "numSmartDD5Min";
            this.numSmartDD5Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // numSmartDD4Min
            // 
            resources.ApplyResources(this.numSmartDD4Min, "numSmartDD4Min");
            this.numSmartDD4Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD4Min.Name = "numSmartDD4Min";
            this.numSmartDD4Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // numSmartDD3Min
            // 
            resources.ApplyResources(this.numSmartDD3Min, "numSmartDD3Min");
            this.numSmartDD3Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD3Min.Name = "numSmartDD3Min";
            this.numSmartDD3Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // numSmartDD2Min
            // 
            resources.ApplyResources(this.numSmartDD2Min, "numSmartDD2Min");
            this.numSmartDD2Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD2Min.Name = "numSmartDD2Min";
            this.numSmartDD2Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // numSmartDD1Min
            // 
            resources.ApplyResources(this.numSmartDD1Min, "numSmartDD1Min");
            this.numSmartDD1Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSmartDD1Min.Name = "numSmartDD1Min";
            this.numSmartDD1Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkSmartUseDD
            // 
            resources.ApplyResources(this.chkSmartUseDD, "chkSmartUseDD");
            this.chkSmartUseDD.Name = "chkSmartUseDD";
            this.chkSmartUseDD.UseVisualStyleBackColor = true;
            this.chkSmartUseDD.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // numSmartEraseXStart
            // 
            resources.ApplyResources(this.numSmartEraseXStart, "numSmartEraseXStart");
            this.numSmartEraseXStart.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numSmartEraseXStart.Name = "numSmartEraseXStart";
            this.numSmartEraseXStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartEraseYEnd
            // 
            resources.ApplyResources(this.numSmartEraseYEnd, "numSmartEraseYEnd");
            this.numSmartEraseYEnd.Maximum = new decimal(new int[] {
            990,
            0,
            0,
            0});
            this.numSmartEraseYEnd.Minimum = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.numSmartEraseYEnd.Name = "numSmartEraseYEnd";
            this.numSmartEraseYEnd.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.numSmartEraseYEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // numSmartEraseXEnd
            // 
            resources.ApplyResources(this.numSmartEraseXEnd, "numSmartEraseXEnd");
            this.numSmartEraseXEnd.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.numSmartEraseXEnd.Name = "numSmartEraseXEnd";
            this.numSmartEraseXEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numSmartEraseYStart
            // 
            resources.ApplyResources(this.numSmartEraseYStart, "numSmartEraseYStart");
            this.numSmartEraseYStart.Maximum = new decimal(new int[] {
            990,
            0,
            0,
            0});
            this.numSmartEraseYStart.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numSmartEraseYStart.Name = "numSmartEraseYStart";
            this.numSmartEraseYStart.Value = new decimal(new int[] {
            130,
            0,
            0,
            0});
            this.numSmartEraseYStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // openImageFileDialog
            // 
            this.openImageFileDialog.FileName = "openFileDialog1";
            resources.ApplyResources(this.openImageFileDialog, "openImageFileDialog");
            // 
            // SmartTextControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpSmartPrinter);
            this.Name = "SmartTextControl";
            this.grpSmartPrinter.ResumeLayout(false);
            this.grpSmartPrinter.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.panImageFragment.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numImgHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgYPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numImgXPos)).EndInit();
            this.panTextFragment.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartChipreaderPosition)).EndInit();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD5Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD4Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD3Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD2Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD1Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD5Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD4Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD3Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD2Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartDD1Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseXStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseYEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseXEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSmartEraseYStart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpSmartPrinter;
        private CardCoordinates cardCoordinatesSmart;
        private System.Windows.Forms.ComboBox cmbSmartBaudrate;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.ComboBox cmbSmartComNr;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox cmbFieldSelection;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.NumericUpDown numSmartChipreaderPosition;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.NumericUpDown numSmartDD5Max;
        private System.Windows.Forms.NumericUpDown numSmartDD4Max;
        private System.Windows.Forms.NumericUpDown numSmartDD3Max;
        private System.Windows.Forms.NumericUpDown numSmartDD2Max;
        private System.Windows.Forms.NumericUpDown numSmartDD1Max;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.NumericUpDown numSmartDD5Min;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.NumericUpDown numSmartDD4Min;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.NumericUpDown numSmartDD3Min;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.NumericUpDown numSmartDD2Min;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.NumericUpDown numSmartDD1Min;
        private System.Windows.Forms.CheckBox chkSmartUseDD;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown numSmartEraseXStart;
        private System.Windows.Forms.NumericUpDown numSmartEraseYEnd;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.NumericUpDown numSmartEraseXEnd;
        private System.Windows.Forms.NumericUpDown numSmartEraseYStart;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Panel panTextFragment;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtPrintCondition;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtFixtext;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkTextFromDatabase;
        private System.Windows.Forms.ComboBox cmbFontSize;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox chkRotate180Degrees;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown numYPos;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown numXPos;
        private System.Windows.Forms.CheckBox chkLandscape;
        private System.Windows.Forms.Panel panImageFragment;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnImgFilename;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numImgHeight;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numImgWidth;
        private System.Windows.Forms.TextBox txtImgFilename;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkImgDatabase;
        private System.Windows.Forms.ComboBox cmbImgRotation;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numImgYPos;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numImgXPos;
        private System.Windows.Forms.OpenFileDialog openImageFileDialog;
        private System.Windows.Forms.TextBox txtImgPrintCondition;
        private System.Windows.Forms.Label label12;
    }
}
