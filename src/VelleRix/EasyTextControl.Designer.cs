namespace VelleRix
{
    partial class EasyTextControl
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EasyTextControl));
            this.grpPrinter = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cmbDisplayType = new System.Windows.Forms.ComboBox();
            this.grpPrinterAdjust = new System.Windows.Forms.GroupBox();
            this.chkEdgeErase = new System.Windows.Forms.CheckBox();
            this.chkWatchdogEnabled = new System.Windows.Forms.CheckBox();
            this.chkWatchdogEnabledSpec = new System.Windows.Forms.CheckBox();
            this.chkTrwMaterialType = new System.Windows.Forms.CheckBox();
            this.cmbTrwMaterialType = new System.Windows.Forms.ComboBox();
            this.numPrintEnergyOffset = new System.Windows.Forms.NumericUpDown();
            this.chkPrintEnergyOffset = new System.Windows.Forms.CheckBox();
            this.chkCardReaderInPeripherialPos = new System.Windows.Forms.CheckBox();
            this.chkCardFromHopper = new System.Windows.Forms.CheckBox();
            this.ipPrinter = new System.Windows.Forms.TextBox();
            this.cmbBaudrate = new System.Windows.Forms.ComboBox();
            this.lblPortConfig = new System.Windows.Forms.Label();
            this.cmbComNr = new System.Windows.Forms.ComboBox();
            this.label38 = new System.Windows.Forms.Label();
            this.grpPrintAreas = new System.Windows.Forms.GroupBox();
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
            this.panTextFragment = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtPrintCondition = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtFixtext = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.chkTextFromDatabase = new System.Windows.Forms.CheckBox();
            this.cmbFontSize = new System.Windows.Forms.ComboBox();
            this.label29 = new System.Windows.Forms.Label();
            this.chkRotate180Degrees = new System.Windows.Forms.CheckBox();
            this.label30 = new System.Windows.Forms.Label();
            this.numYPos = new System.Windows.Forms.NumericUpDown();
            this.label31 = new System.Windows.Forms.Label();
            this.numXPos = new System.Windows.Forms.NumericUpDown();
            this.chkLandscape = new System.Windows.Forms.CheckBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cmbFieldSelection = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.cmbDDType = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.numDD5Max = new System.Windows.Forms.NumericUpDown();
            this.numDD4Max = new System.Windows.Forms.NumericUpDown();
            this.numDD3Max = new System.Windows.Forms.NumericUpDown();
            this.numDD2Max = new System.Windows.Forms.NumericUpDown();
            this.numDD1Max = new System.Windows.Forms.NumericUpDown();
            this.label36 = new System.Windows.Forms.Label();
            this.numDD5Min = new System.Windows.Forms.NumericUpDown();
            this.label35 = new System.Windows.Forms.Label();
            this.numDD4Min = new System.Windows.Forms.NumericUpDown();
            this.label34 = new System.Windows.Forms.Label();
            this.numDD3Min = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.numDD2Min = new System.Windows.Forms.NumericUpDown();
            this.label32 = new System.Windows.Forms.Label();
            this.numDD1Min = new System.Windows.Forms.NumericUpDown();
            this.chkUseDD = new System.Windows.Forms.CheckBox();
            this.label23 = new System.Windows.Forms.Label();
            this.numEraseXStart = new System.Windows.Forms.NumericUpDown();
            this.numEraseYEnd = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.numEraseXEnd = new System.Windows.Forms.NumericUpDown();
            this.numEraseYStart = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.openImageFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkWindowsFonts = new System.Windows.Forms.CheckBox();
            this.cardCoordinates = new CardCoordinates();
            this.grpPrinter.SuspendLayout();
            this.grpPrinterAdjust.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPrintEnergyOffset)).BeginInit();
            this.grpPrintAreas.SuspendLayout();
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
            this.groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDD5Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD4Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD3Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD2Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD1Max)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD5Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD4Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD3Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD2Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD1Min)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYStart)).BeginInit();
            this.SuspendLayout();
            // 
            // grpPrinter
            // 
            this.grpPrinter.Controls.Add(this.chkWindowsFonts);
            this.grpPrinter.Controls.Add(this.label9);
            this.grpPrinter.Controls.Add(this.cmbDisplayType);
            this.grpPrinter.Controls.Add(this.grpPrinterAdjust);
            this.grpPrinter.Controls.Add(this.chkCardReaderInPeripherialPos);
            this.grpPrinter.Controls.Add(this.chkCardFromHopper);
            this.grpPrinter.Controls.Add(this.ipPrinter);
            this.grpPrinter.Controls.Add(this.cardCoordinates);
            this.grpPrinter.Controls.Add(this.cmbBaudrate);
            this.grpPrinter.Controls.Add(this.lblPortConfig);
            this.grpPrinter.Controls.Add(this.cmbComNr);
            this.grpPrinter.Controls.Add(this.label38);
            this.grpPrinter.Controls.Add(this.grpPrintAreas);
            this.grpPrinter.Controls.Add(this.groupBox7);
            this.grpPrinter.Controls.Add(this.label23);
            this.grpPrinter.Controls.Add(this.numEraseXStart);
            this.grpPrinter.Controls.Add(this.numEraseYEnd);
            this.grpPrinter.Controls.Add(this.label26);
            this.grpPrinter.Controls.Add(this.label24);
            this.grpPrinter.Controls.Add(this.numEraseXEnd);
            this.grpPrinter.Controls.Add(this.numEraseYStart);
            this.grpPrinter.Controls.Add(this.label25);
            resources.ApplyResources(this.grpPrinter, "grpPrinter");
            this.grpPrinter.Name = "grpPrinter";
            this.grpPrinter.TabStop = false;
            this.grpPrinter.VisibleChanged += new System.EventHandler(this.grpPrinter_VisibleChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cmbDisplayType
            // 
            this.cmbDisplayType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDisplayType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbDisplayType, "cmbDisplayType");
            this.cmbDisplayType.Name = "cmbDisplayType";
            this.cmbDisplayType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // grpPrinterAdjust
            // 
            this.grpPrinterAdjust.Controls.Add(this.chkEdgeErase);
            this.grpPrinterAdjust.Controls.Add(this.chkWatchdogEnabled);
            this.grpPrinterAdjust.Controls.Add(this.chkWatchdogEnabledSpec);
            this.grpPrinterAdjust.Controls.Add(this.chkTrwMaterialType);
            this.grpPrinterAdjust.Controls.Add(this.cmbTrwMaterialType);
            this.grpPrinterAdjust.Controls.Add(this.numPrintEnergyOffset);
            this.grpPrinterAdjust.Controls.Add(this.chkPrintEnergyOffset);
            resources.ApplyResources(this.grpPrinterAdjust, "grpPrinterAdjust");
            this.grpPrinterAdjust.Name = "grpPrinterAdjust";
            this.grpPrinterAdjust.TabStop = false;
            // 
            // chkEdgeErase
            // 
            resources.ApplyResources(this.chkEdgeErase, "chkEdgeErase");
            this.chkEdgeErase.Name = "chkEdgeErase";
            this.chkEdgeErase.UseVisualStyleBackColor = true;
            this.chkEdgeErase.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkWatchdogEnabled
            // 
            resources.ApplyResources(this.chkWatchdogEnabled, "chkWatchdogEnabled");
            this.chkWatchdogEnabled.Name = "chkWatchdogEnabled";
            this.chkWatchdogEnabled.UseVisualStyleBackColor = true;
            this.chkWatchdogEnabled.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkWatchdogEnabledSpec
            // 
            resources.ApplyResources(this.chkWatchdogEnabledSpec, "chkWatchdogEnabledSpec");
            this.chkWatchdogEnabledSpec.Name = "chkWatchdogEnabledSpec";
            this.chkWatchdogEnabledSpec.UseVisualStyleBackColor = true;
            this.chkWatchdogEnabledSpec.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkTrwMaterialType
            // 
            resources.ApplyResources(this.chkTrwMaterialType, "chkTrwMaterialType");
            this.chkTrwMaterialType.Name = "chkTrwMaterialType";
            this.chkTrwMaterialType.UseVisualStyleBackColor = true;
            this.chkTrwMaterialType.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // cmbTrwMaterialType
            // 
            this.cmbTrwMaterialType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTrwMaterialType, "cmbTrwMaterialType");
            this.cmbTrwMaterialType.Name = "cmbTrwMaterialType";
            this.cmbTrwMaterialType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // numPrintEnergyOffset
            // 
            resources.ApplyResources(this.numPrintEnergyOffset, "numPrintEnergyOffset");
            this.numPrintEnergyOffset.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numPrintEnergyOffset.Minimum = new decimal(new int[] { 50, 0, 0, -2147483648 });
            this.numPrintEnergyOffset.Name = "numPrintEnergyOffset";
            this.numPrintEnergyOffset.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkPrintEnergyOffset
            // 
            resources.ApplyResources(this.chkPrintEnergyOffset, "chkPrintEnergyOffset");
            this.chkPrintEnergyOffset.Name = "chkPrintEnergyOffset";
            this.chkPrintEnergyOffset.UseVisualStyleBackColor = true;
            this.chkPrintEnergyOffset.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkCardReaderInPeripherialPos
            // 
            resources.ApplyResources(this.chkCardReaderInPeripherialPos, "chkCardReaderInPeripherialPos");
            this.chkCardReaderInPeripherialPos.Name = "chkCardReaderInPeripherialPos";
            this.chkCardReaderInPeripherialPos.UseVisualStyleBackColor = true;
            this.chkCardReaderInPeripherialPos.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkCardFromHopper
            // 
            resources.ApplyResources(this.chkCardFromHopper, "chkCardFromHopper");
            this.chkCardFromHopper.Name = "chkCardFromHopper";
            this.chkCardFromHopper.UseVisualStyleBackColor = true;
            this.chkCardFromHopper.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // ipPrinter
            // 
            resources.ApplyResources(this.ipPrinter, "ipPrinter");
            this.ipPrinter.Name = "ipPrinter";
            this.ipPrinter.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // cmbBaudrate
            // 
            this.cmbBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudrate.FormattingEnabled = true;
            this.cmbBaudrate.Items.AddRange(new object[] {
            resources.GetString("cmbBaudrate.Items"),
            resources.GetString("cmbBaudrate.Items1"),
            resources.GetString("cmbBaudrate.Items2"),
            resources.GetString("cmbBaudrate.Items3")});
            resources.ApplyResources(this.cmbBaudrate, "cmbBaudrate");
            this.cmbBaudrate.Name = "cmbBaudrate";
            this.cmbBaudrate.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // lblPortConfig
            // 
            resources.ApplyResources(this.lblPortConfig, "lblPortConfig");
            this.lblPortConfig.Name = "lblPortConfig";
            // 
            // cmbComNr
            // 
            this.cmbComNr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbComNr.FormattingEnabled = true;
            resources.ApplyResources(this.cmbComNr, "cmbComNr");
            this.cmbComNr.Name = "cmbComNr";
            this.cmbComNr.SelectedIndexChanged += new System.EventHandler(this.cmbComNr_SelectedIndexChanged);
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // grpPrintAreas
            // 
            this.grpPrintAreas.Controls.Add(this.panImageFragment);
            this.grpPrintAreas.Controls.Add(this.panTextFragment);
            this.grpPrintAreas.Controls.Add(this.btnDelete);
            this.grpPrintAreas.Controls.Add(this.btnAdd);
            this.grpPrintAreas.Controls.Add(this.cmbFieldSelection);
            this.grpPrintAreas.Controls.Add(this.label28);
            resources.ApplyResources(this.grpPrintAreas, "grpPrintAreas");
            this.grpPrintAreas.Name = "grpPrintAreas";
            this.grpPrintAreas.TabStop = false;
            // 
            // panImageFragment
            // 
            this.panImageFragment.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panImageFragment, "panImageFragment");
            this.panImageFragment.Name = "panImageFragment";
            this.panImageFragment.Tag = "Bild";
            // 
            // groupBox1
            // 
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
            resources.ApplyResources(this.groupBox1, "groupBox1");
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
            this.numImgHeight.Maximum = new decimal(new int[] { 1150, 0, 0, 0 });
            this.numImgHeight.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numImgHeight.Name = "numImgHeight";
            this.numImgHeight.Value = new decimal(new int[] { 120, 0, 0, 0 });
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
            this.numImgWidth.Maximum = new decimal(new int[] { 86, 0, 0, 0 });
            this.numImgWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numImgWidth.Name = "numImgWidth";
            this.numImgWidth.Value = new decimal(new int[] { 1, 0, 0, 0 });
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
            this.cmbImgRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbImgRotation.FormattingEnabled = true;
            resources.ApplyResources(this.cmbImgRotation, "cmbImgRotation");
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
            this.numImgYPos.Maximum = new decimal(new int[] { 1150, 0, 0, 0 });
            this.numImgYPos.Minimum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numImgYPos.Name = "numImgYPos";
            this.numImgYPos.Value = new decimal(new int[] { 120, 0, 0, 0 });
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
            this.numImgXPos.Maximum = new decimal(new int[] { 86, 0, 0, 0 });
            this.numImgXPos.Name = "numImgXPos";
            this.numImgXPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // panTextFragment
            // 
            this.panTextFragment.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.panTextFragment, "panTextFragment");
            this.panTextFragment.Name = "panTextFragment";
            this.panTextFragment.Tag = "Text";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtPrintCondition);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txtFixtext);
            this.groupBox2.Controls.Add(this.label27);
            this.groupBox2.Controls.Add(this.chkTextFromDatabase);
            this.groupBox2.Controls.Add(this.cmbFontSize);
            this.groupBox2.Controls.Add(this.label29);
            this.groupBox2.Controls.Add(this.chkRotate180Degrees);
            this.groupBox2.Controls.Add(this.label30);
            this.groupBox2.Controls.Add(this.numYPos);
            this.groupBox2.Controls.Add(this.label31);
            this.groupBox2.Controls.Add(this.numXPos);
            this.groupBox2.Controls.Add(this.chkLandscape);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtPrintCondition
            // 
            resources.ApplyResources(this.txtPrintCondition, "txtPrintCondition");
            this.txtPrintCondition.Name = "txtPrintCondition";
            this.txtPrintCondition.TextChanged += new System.EventHandler(this.TextEditChanged);
            this.txtPrintCondition.MouseLeave += new System.EventHandler(this.txtPrintCondition_MouseLeave);
            this.txtPrintCondition.MouseHover += new System.EventHandler(this.txtPrintCondition_MouseHover);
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
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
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
            this.cmbFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFontSize.FormattingEnabled = true;
            resources.ApplyResources(this.cmbFontSize, "cmbFontSize");
            this.cmbFontSize.Name = "cmbFontSize";
            this.cmbFontSize.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // chkRotate180Degrees
            // 
            resources.ApplyResources(this.chkRotate180Degrees, "chkRotate180Degrees");
            this.chkRotate180Degrees.Name = "chkRotate180Degrees";
            this.chkRotate180Degrees.UseVisualStyleBackColor = true;
            this.chkRotate180Degrees.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // numYPos
            // 
            resources.ApplyResources(this.numYPos, "numYPos");
            this.numYPos.Maximum = new decimal(new int[] { 1150, 0, 0, 0 });
            this.numYPos.Minimum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numYPos.Name = "numYPos";
            this.numYPos.Value = new decimal(new int[] { 120, 0, 0, 0 });
            this.numYPos.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // numXPos
            // 
            resources.ApplyResources(this.numXPos, "numXPos");
            this.numXPos.Maximum = new decimal(new int[] { 86, 0, 0, 0 });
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
            this.cmbFieldSelection.FormattingEnabled = true;
            resources.ApplyResources(this.cmbFieldSelection, "cmbFieldSelection");
            this.cmbFieldSelection.Name = "cmbFieldSelection";
            this.cmbFieldSelection.SelectedIndexChanged += new System.EventHandler(this.cmbFieldSelection_SelectedIndexChanged);
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.cmbDDType);
            this.groupBox7.Controls.Add(this.label7);
            this.groupBox7.Controls.Add(this.numDD5Max);
            this.groupBox7.Controls.Add(this.numDD4Max);
            this.groupBox7.Controls.Add(this.numDD3Max);
            this.groupBox7.Controls.Add(this.numDD2Max);
            this.groupBox7.Controls.Add(this.numDD1Max);
            this.groupBox7.Controls.Add(this.label36);
            this.groupBox7.Controls.Add(this.numDD5Min);
            this.groupBox7.Controls.Add(this.label35);
            this.groupBox7.Controls.Add(this.numDD4Min);
            this.groupBox7.Controls.Add(this.label34);
            this.groupBox7.Controls.Add(this.numDD3Min);
            this.groupBox7.Controls.Add(this.label33);
            this.groupBox7.Controls.Add(this.numDD2Min);
            this.groupBox7.Controls.Add(this.label32);
            this.groupBox7.Controls.Add(this.numDD1Min);
            this.groupBox7.Controls.Add(this.chkUseDD);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // cmbDDType
            // 
            this.cmbDDType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDDType.FormattingEnabled = true;
            this.cmbDDType.Items.AddRange(new object[] {
            resources.GetString("cmbDDType.Items"),
            resources.GetString("cmbDDType.Items1"),
            resources.GetString("cmbDDType.Items2")});
            resources.ApplyResources(this.cmbDDType, "cmbDDType");
            this.cmbDDType.Name = "cmbDDType";
            this.cmbDDType.SelectedIndexChanged += new System.EventHandler(this.cmbDDType_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // numDD5Max
            // 
            resources.ApplyResources(this.numDD5Max, "numDD5Max");
            this.numDD5Max.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD5Max.Name = "numDD5Max";
            this.numDD5Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD4Max
            // 
            resources.ApplyResources(this.numDD4Max, "numDD4Max");
            this.numDD4Max.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD4Max.Name = "numDD4Max";
            this.numDD4Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD3Max
            // 
            resources.ApplyResources(this.numDD3Max, "numDD3Max");
            this.numDD3Max.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD3Max.Name = "numDD3Max";
            this.numDD3Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD2Max
            // 
            resources.ApplyResources(this.numDD2Max, "numDD2Max");
            this.numDD2Max.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD2Max.Name = "numDD2Max";
            this.numDD2Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD1Max
            // 
            resources.ApplyResources(this.numDD1Max, "numDD1Max");
            this.numDD1Max.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD1Max.Name = "numDD1Max";
            this.numDD1Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label36
            // 
            resources.ApplyResources(this.label36, "label36");
            this.label36.Name = "label36";
            // 
            // numDD5Min
            // 
            resources.ApplyResources(this.numDD5Min, "numDD5Min");
            this.numDD5Min.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD5Min.Name = "numDD5Min";
            this.numDD5Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // numDD4Min
            // 
            resources.ApplyResources(this.numDD4Min, "numDD4Min");
            this.numDD4Min.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD4Min.Name = "numDD4Min";
            this.numDD4Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // numDD3Min
            // 
            resources.ApplyResources(this.numDD3Min, "numDD3Min");
            this.numDD3Min.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD3Min.Name = "numDD3Min";
            this.numDD3Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // numDD2Min
            // 
            resources.ApplyResources(this.numDD2Min, "numDD2Min");
            this.numDD2Min.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD2Min.Name = "numDD2Min";
            this.numDD2Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // numDD1Min
            // 
            resources.ApplyResources(this.numDD1Min, "numDD1Min");
            this.numDD1Min.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.numDD1Min.Name = "numDD1Min";
            this.numDD1Min.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkUseDD
            // 
            resources.ApplyResources(this.chkUseDD, "chkUseDD");
            this.chkUseDD.Name = "chkUseDD";
            this.chkUseDD.UseVisualStyleBackColor = true;
            this.chkUseDD.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // numEraseXStart
            // 
            resources.ApplyResources(this.numEraseXStart, "numEraseXStart");
            this.numEraseXStart.Maximum = new decimal(new int[] { 86, 0, 0, 0 });
            this.numEraseXStart.Name = "numEraseXStart";
            this.numEraseXStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numEraseYEnd
            // 
            resources.ApplyResources(this.numEraseYEnd, "numEraseYEnd");
            this.numEraseYEnd.Maximum = new decimal(new int[] { 1150, 0, 0, 0 });
            this.numEraseYEnd.Minimum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numEraseYEnd.Name = "numEraseYEnd";
            this.numEraseYEnd.Value = new decimal(new int[] { 120, 0, 0, 0 });
            this.numEraseYEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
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
            // numEraseXEnd
            // 
            resources.ApplyResources(this.numEraseXEnd, "numEraseXEnd");
            this.numEraseXEnd.Maximum = new decimal(new int[] { 86, 0, 0, 0 });
            this.numEraseXEnd.Name = "numEraseXEnd";
            this.numEraseXEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numEraseYStart
            // 
            resources.ApplyResources(this.numEraseYStart, "numEraseYStart");
            this.numEraseYStart.Maximum = new decimal(new int[] { 1150, 0, 0, 0 });
            this.numEraseYStart.Minimum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numEraseYStart.Name = "numEraseYStart";
            this.numEraseYStart.Value = new decimal(new int[] { 130, 0, 0, 0 });
            this.numEraseYStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // openImageFileDialog
            // 
            this.openImageFileDialog.FileName = "openFileDialog1";
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 8000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            // 
            // chkWindowsFonts
            // 
            resources.ApplyResources(this.chkWindowsFonts, "chkWindowsFonts");
            this.chkWindowsFonts.Name = "chkWindowsFonts";
            this.chkWindowsFonts.UseVisualStyleBackColor = true;
            this.chkWindowsFonts.CheckedChanged += new System.EventHandler(this.CheckInternalFont);
            // 
            // cardCoordinates
            // 
            this.cardCoordinates.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.cardCoordinates, "cardCoordinates");
            this.cardCoordinates.Name = "cardCoordinates";
            // 
            // EasyTextControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpPrinter);
            this.Name = "EasyTextControl";
            this.Load += new System.EventHandler(this.EasyTextControl_Load);
            this.grpPrinter.ResumeLayout(false);
            this.grpPrinter.PerformLayout();
            this.grpPrinterAdjust.ResumeLayout(false);
            this.grpPrinterAdjust.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPrintEnergyOffset)).EndInit();
            this.grpPrintAreas.ResumeLayout(false);
            this.grpPrintAreas.PerformLayout();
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
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDD5Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD4Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD3Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD2Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD1Max)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD5Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD4Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD3Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD2Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDD1Min)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseXEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numEraseYStart)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox grpPrinter;
        private CardCoordinates cardCoordinates;
        private System.Windows.Forms.ComboBox cmbBaudrate;
        private System.Windows.Forms.Label lblPortConfig;
        private System.Windows.Forms.ComboBox cmbComNr;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.GroupBox grpPrintAreas;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox cmbFieldSelection;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox txtFixtext;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.CheckBox chkTextFromDatabase;
        private System.Windows.Forms.ComboBox cmbFontSize;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.CheckBox chkRotate180Degrees;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.NumericUpDown numYPos;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.NumericUpDown numXPos;
        private System.Windows.Forms.CheckBox chkLandscape;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.NumericUpDown numDD5Max;
        private System.Windows.Forms.NumericUpDown numDD4Max;
        private System.Windows.Forms.NumericUpDown numDD3Max;
        private System.Windows.Forms.NumericUpDown numDD2Max;
        private System.Windows.Forms.NumericUpDown numDD1Max;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.NumericUpDown numDD5Min;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.NumericUpDown numDD4Min;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.NumericUpDown numDD3Min;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.NumericUpDown numDD2Min;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.NumericUpDown numDD1Min;
        private System.Windows.Forms.CheckBox chkUseDD;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown numEraseXStart;
        private System.Windows.Forms.NumericUpDown numEraseYEnd;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.NumericUpDown numEraseXEnd;
        private System.Windows.Forms.NumericUpDown numEraseYStart;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox ipPrinter;
        private System.Windows.Forms.Panel panImageFragment;
        private System.Windows.Forms.TextBox txtImgFilename;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkImgDatabase;
        private System.Windows.Forms.ComboBox cmbImgRotation;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numImgYPos;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numImgXPos;
        private System.Windows.Forms.Panel panTextFragment;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numImgHeight;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numImgWidth;
        private System.Windows.Forms.Button btnImgFilename;
        private System.Windows.Forms.OpenFileDialog openImageFileDialog;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cmbDDType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkCardFromHopper;
        private System.Windows.Forms.CheckBox chkCardReaderInPeripherialPos;
        private System.Windows.Forms.TextBox txtPrintCondition;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox txtImgPrintCondition;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.GroupBox grpPrinterAdjust;
        private System.Windows.Forms.CheckBox chkTrwMaterialType;
        private System.Windows.Forms.ComboBox cmbTrwMaterialType;
        private System.Windows.Forms.NumericUpDown numPrintEnergyOffset;
        private System.Windows.Forms.CheckBox chkPrintEnergyOffset;
        private System.Windows.Forms.CheckBox chkWatchdogEnabled;
        private System.Windows.Forms.CheckBox chkWatchdogEnabledSpec;
        private System.Windows.Forms.CheckBox chkEdgeErase;
        private System.Windows.Forms.ComboBox cmbDisplayType;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox chkWindowsFonts;
    }
}
