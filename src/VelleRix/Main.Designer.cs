namespace VelleRix
{
    partial class Main
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this._Menu = new System.Windows.Forms.MenuStrip();
            this.Datei = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemNew = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.speichernUnterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.HistItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.HistItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.HistItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.HistItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.HistItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblConfigVersion = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.SaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.openImageFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tslblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.timerStatusErase = new System.Windows.Forms.Timer(this.components);
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label32 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.txtTestDate = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtTestMifareID = new System.Windows.Forms.TextBox();
            this.chkWindowBorder = new System.Windows.Forms.CheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.grpOdbc = new System.Windows.Forms.GroupBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.label55 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.txtOdbcUpdateCommand = new System.Windows.Forms.TextBox();
            this.label50 = new System.Windows.Forms.Label();
            this.txtOdbcMensaColumn = new System.Windows.Forms.TextBox();
            this.label49 = new System.Windows.Forms.Label();
            this.txtOdbcCardStateColumn = new System.Windows.Forms.TextBox();
            this.txtOdbcCommand = new System.Windows.Forms.TextBox();
            this.txtOdbcConName = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.grpWebService = new System.Windows.Forms.GroupBox();
            this.chkWsHybridData = new System.Windows.Forms.CheckBox();
            this.cmbWebServiceSearchfield = new System.Windows.Forms.ComboBox();
            this.lblWsSearchfield = new System.Windows.Forms.Label();
            this.cmbWebServiceType = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.chkWebMensa = new System.Windows.Forms.CheckBox();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.cmbCarddataSelect = new System.Windows.Forms.ComboBox();
            this.label33 = new System.Windows.Forms.Label();
            this.grpMifare = new System.Windows.Forms.GroupBox();
            this.txtKeyA1 = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.txtReaderName = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numMifareSektor = new System.Windows.Forms.NumericUpDown();
            this.chkExpireDateToChip = new System.Windows.Forms.CheckBox();
            this.txtKeyB1 = new System.Windows.Forms.TextBox();
            this.txtKeyA4 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.grpContactReaderPCSC = new System.Windows.Forms.GroupBox();
            this.txtContactReaderName = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.grpLegicTwn3 = new System.Windows.Forms.GroupBox();
            this.cmbTwn3ReaderMode = new System.Windows.Forms.ComboBox();
            this.label39 = new System.Windows.Forms.Label();
            this.txtSC = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.txtSSC = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.grpLegic = new System.Windows.Forms.GroupBox();
            this.cmbLegicBaudrate = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.cmbLegicPort = new System.Windows.Forms.ComboBox();
            this.label41 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cxoneCtrl = new VelleRix.CXoneTextControl();
            this.easyCtrl = new VelleRix.EasyTextControl();
            this.marsCtrl = new VelleRix.MarsTextControl();
            this.smartCtrl = new VelleRix.SmartTextControl();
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
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkUseServer = new System.Windows.Forms.CheckBox();
            this.numUdpPort = new System.Windows.Forms.NumericUpDown();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label59 = new System.Windows.Forms.Label();
            this.txtUdpIpAddress = new System.Windows.Forms.TextBox();
            this.label65 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnValidationAdminConfig = new System.Windows.Forms.Button();
            this.chkReverseUID = new System.Windows.Forms.CheckBox();
            this.chkAutoFrontBack = new System.Windows.Forms.CheckBox();
            this.numCardIdLen = new System.Windows.Forms.NumericUpDown();
            this.label37 = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.chkInvisible = new System.Windows.Forms.CheckBox();
            this.btnLog = new System.Windows.Forms.Button();
            this.cmbDatabasetype = new System.Windows.Forms.ComboBox();
            this.label56 = new System.Windows.Forms.Label();
            this.cmbChipReaderType = new System.Windows.Forms.ComboBox();
            this.label43 = new System.Windows.Forms.Label();
            this.cmbValidationPrinterType = new System.Windows.Forms.ComboBox();
            this.label42 = new System.Windows.Forms.Label();
            this.btnImage = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.btnFontColor = new System.Windows.Forms.Button();
            this.txtLogFile = new System.Windows.Forms.TextBox();
            this.txtBackgroundImage = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label34 = new System.Windows.Forms.Label();
            this.txtChipDefektText = new System.Windows.Forms.TextBox();
            this.chkBrinetorMode = new System.Windows.Forms.CheckBox();
            this.cmbDateFormat = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.label45 = new System.Windows.Forms.Label();
            this.txtUnlimitedCardText = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.txtUnlimitedDBText = new System.Windows.Forms.TextBox();
            this.cmbCardType = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtInvalidText = new System.Windows.Forms.TextBox();
            this.txtUniCode = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this._MainTab = new System.Windows.Forms.TabControl();
            this.tabDisplay = new System.Windows.Forms.TabPage();
            this.tftSettings = new VelleRix.TFTSettings();
            this.displaySettings = new VelleRix.DisplaySettings();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this._Menu.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.grpOdbc.SuspendLayout();
            this.grpWebService.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.grpMifare.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMifareSektor)).BeginInit();
            this.grpContactReaderPCSC.SuspendLayout();
            this.grpLegicTwn3.SuspendLayout();
            this.grpLegic.SuspendLayout();
            this.tabPage2.SuspendLayout();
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
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUdpPort)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCardIdLen)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this._MainTab.SuspendLayout();
            this.tabDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // _Menu
            // 
            this._Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Datei});
            this._Menu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this._Menu, "_Menu");
            this._Menu.MdiWindowListItem = this.Datei;
            this._Menu.Name = "_Menu";
            this._Menu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // Datei
            // 
            this.Datei.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemNew,
            this.MenuItemOpen,
            this.MenuItemSave,
            this.speichernUnterToolStripMenuItem,
            this.toolStripSeparator1,
            this.HistItem1,
            this.HistItem2,
            this.HistItem3,
            this.HistItem4,
            this.HistItem5});
            this.Datei.Name = "Datei";
            resources.ApplyResources(this.Datei, "Datei");
            // 
            // MenuItemNew
            // 
            this.MenuItemNew.Name = "MenuItemNew";
            resources.ApplyResources(this.MenuItemNew, "MenuItemNew");
            this.MenuItemNew.Click += new System.EventHandler(this.MenuItemNew_Click);
            // 
            // MenuItemOpen
            // 
            this.MenuItemOpen.Name = "MenuItemOpen";
            resources.ApplyResources(this.MenuItemOpen, "MenuItemOpen");
            this.MenuItemOpen.Click += new System.EventHandler(this.MenuOpen_Click);
            // 
            // MenuItemSave
            // 
            this.MenuItemSave.Name = "MenuItemSave";
            resources.ApplyResources(this.MenuItemSave, "MenuItemSave");
            this.MenuItemSave.Click += new System.EventHandler(this.Save_Click);
            // 
            // speichernUnterToolStripMenuItem
            // 
            this.speichernUnterToolStripMenuItem.Name = "speichernUnterToolStripMenuItem";
            resources.ApplyResources(this.speichernUnterToolStripMenuItem, "speichernUnterToolStripMenuItem");
            this.speichernUnterToolStripMenuItem.Click += new System.EventHandler(this.speichernUnterToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // HistItem1
            // 
            this.HistItem1.Name = "HistItem1";
            resources.ApplyResources(this.HistItem1, "HistItem1");
            this.HistItem1.Click += new System.EventHandler(this.HistItem_Click);
            // 
            // HistItem2
            // 
            this.HistItem2.Name = "HistItem2";
            resources.ApplyResources(this.HistItem2, "HistItem2");
            this.HistItem2.Click += new System.EventHandler(this.HistItem_Click);
            // 
            // HistItem3
            // 
            this.HistItem3.Name = "HistItem3";
            resources.ApplyResources(this.HistItem3, "HistItem3");
            this.HistItem3.Click += new System.EventHandler(this.HistItem_Click);
            // 
            // HistItem4
            // 
            this.HistItem4.Name = "HistItem4";
            resources.ApplyResources(this.HistItem4, "HistItem4");
            this.HistItem4.Click += new System.EventHandler(this.HistItem_Click);
            // 
            // HistItem5
            // 
            this.HistItem5.Name = "HistItem5";
            resources.ApplyResources(this.HistItem5, "HistItem5");
            this.HistItem5.Click += new System.EventHandler(this.HistItem_Click);
            // 
            // OpenDialog
            // 
            this.OpenDialog.FileName = "openFileDialog1";
            // 
            // lblConfigVersion
            // 
            resources.ApplyResources(this.lblConfigVersion, "lblConfigVersion");
            this.lblConfigVersion.Name = "lblConfigVersion";
            // 
            // lblFileName
            // 
            resources.ApplyResources(this.lblFileName, "lblFileName");
            this.lblFileName.Name = "lblFileName";
            // 
            // colorDialog
            // 
            this.colorDialog.AnyColor = true;
            this.colorDialog.FullOpen = true;
            // 
            // openImageFileDialog
            // 
            this.openImageFileDialog.FileName = "screen.jpg";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblStatus});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tslblStatus
            // 
            this.tslblStatus.Name = "tslblStatus";
            resources.ApplyResources(this.tslblStatus, "tslblStatus");
            // 
            // timerStatusErase
            // 
            this.timerStatusErase.Interval = 4000;
            this.timerStatusErase.Tick += new System.EventHandler(this.timerStatusErase_Tick);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPage5, "tabPage5");
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label32);
            this.groupBox1.Controls.Add(this.label31);
            this.groupBox1.Controls.Add(this.label30);
            this.groupBox1.Controls.Add(this.label28);
            this.groupBox1.Controls.Add(this.txtTestDate);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.txtTestMifareID);
            this.groupBox1.Controls.Add(this.chkWindowBorder);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // txtTestDate
            // 
            resources.ApplyResources(this.txtTestDate, "txtTestDate");
            this.txtTestDate.Name = "txtTestDate";
            this.txtTestDate.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // txtTestMifareID
            // 
            resources.ApplyResources(this.txtTestMifareID, "txtTestMifareID");
            this.txtTestMifareID.Name = "txtTestMifareID";
            this.txtTestMifareID.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // chkWindowBorder
            // 
            resources.ApplyResources(this.chkWindowBorder, "chkWindowBorder");
            this.chkWindowBorder.Name = "chkWindowBorder";
            this.chkWindowBorder.UseVisualStyleBackColor = true;
            this.chkWindowBorder.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.grpOdbc);
            this.tabPage3.Controls.Add(this.grpWebService);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // grpOdbc
            // 
            this.grpOdbc.Controls.Add(this.label36);
            this.grpOdbc.Controls.Add(this.label35);
            this.grpOdbc.Controls.Add(this.label55);
            this.grpOdbc.Controls.Add(this.label54);
            this.grpOdbc.Controls.Add(this.label53);
            this.grpOdbc.Controls.Add(this.label52);
            this.grpOdbc.Controls.Add(this.label51);
            this.grpOdbc.Controls.Add(this.txtOdbcUpdateCommand);
            this.grpOdbc.Controls.Add(this.label50);
            this.grpOdbc.Controls.Add(this.txtOdbcMensaColumn);
            this.grpOdbc.Controls.Add(this.label49);
            this.grpOdbc.Controls.Add(this.txtOdbcCardStateColumn);
            this.grpOdbc.Controls.Add(this.txtOdbcCommand);
            this.grpOdbc.Controls.Add(this.txtOdbcConName);
            this.grpOdbc.Controls.Add(this.label46);
            this.grpOdbc.Controls.Add(this.label47);
            this.grpOdbc.Controls.Add(this.label48);
            resources.ApplyResources(this.grpOdbc, "grpOdbc");
            this.grpOdbc.Name = "grpOdbc";
            this.grpOdbc.TabStop = false;
            // 
            // label36
            // 
            resources.ApplyResources(this.label36, "label36");
            this.label36.Name = "label36";
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // label55
            // 
            resources.ApplyResources(this.label55, "label55");
            this.label55.Name = "label55";
            // 
            // label54
            // 
            resources.ApplyResources(this.label54, "label54");
            this.label54.Name = "label54";
            // 
            // label53
            // 
            resources.ApplyResources(this.label53, "label53");
            this.label53.Name = "label53";
            // 
            // label52
            // 
            resources.ApplyResources(this.label52, "label52");
            this.label52.Name = "label52";
            // 
            // label51
            // 
            resources.ApplyResources(this.label51, "label51");
            this.label51.Name = "label51";
            // 
            // txtOdbcUpdateCommand
            // 
            resources.ApplyResources(this.txtOdbcUpdateCommand, "txtOdbcUpdateCommand");
            this.txtOdbcUpdateCommand.Name = "txtOdbcUpdateCommand";
            this.txtOdbcUpdateCommand.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label50
            // 
            resources.ApplyResources(this.label50, "label50");
            this.label50.Name = "label50";
            // 
            // txtOdbcMensaColumn
            // 
            resources.ApplyResources(this.txtOdbcMensaColumn, "txtOdbcMensaColumn");
            this.txtOdbcMensaColumn.Name = "txtOdbcMensaColumn";
            this.txtOdbcMensaColumn.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label49
            // 
            resources.ApplyResources(this.label49, "label49");
            this.label49.Name = "label49";
            // 
            // txtOdbcCardStateColumn
            // 
            resources.ApplyResources(this.txtOdbcCardStateColumn, "txtOdbcCardStateColumn");
            this.txtOdbcCardStateColumn.Name = "txtOdbcCardStateColumn";
            this.txtOdbcCardStateColumn.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtOdbcCommand
            // 
            resources.ApplyResources(this.txtOdbcCommand, "txtOdbcCommand");
            this.txtOdbcCommand.Name = "txtOdbcCommand";
            this.txtOdbcCommand.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtOdbcConName
            // 
            resources.ApplyResources(this.txtOdbcConName, "txtOdbcConName");
            this.txtOdbcConName.Name = "txtOdbcConName";
            this.txtOdbcConName.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            // 
            // label47
            // 
            resources.ApplyResources(this.label47, "label47");
            this.label47.Name = "label47";
            // 
            // label48
            // 
            resources.ApplyResources(this.label48, "label48");
            this.label48.Name = "label48";
            // 
            // grpWebService
            // 
            this.grpWebService.Controls.Add(this.chkWsHybridData);
            this.grpWebService.Controls.Add(this.cmbWebServiceSearchfield);
            this.grpWebService.Controls.Add(this.lblWsSearchfield);
            this.grpWebService.Controls.Add(this.cmbWebServiceType);
            this.grpWebService.Controls.Add(this.label24);
            this.grpWebService.Controls.Add(this.chkWebMensa);
            this.grpWebService.Controls.Add(this.txtPwd);
            this.grpWebService.Controls.Add(this.txtUser);
            this.grpWebService.Controls.Add(this.txtURL);
            this.grpWebService.Controls.Add(this.label3);
            this.grpWebService.Controls.Add(this.label2);
            this.grpWebService.Controls.Add(this.label1);
            resources.ApplyResources(this.grpWebService, "grpWebService");
            this.grpWebService.Name = "grpWebService";
            this.grpWebService.TabStop = false;
            // 
            // chkWsHybridData
            // 
            resources.ApplyResources(this.chkWsHybridData, "chkWsHybridData");
            this.chkWsHybridData.Name = "chkWsHybridData";
            this.chkWsHybridData.UseVisualStyleBackColor = true;
            this.chkWsHybridData.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // cmbWebServiceSearchfield
            // 
            this.cmbWebServiceSearchfield.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebServiceSearchfield.FormattingEnabled = true;
            resources.ApplyResources(this.cmbWebServiceSearchfield, "cmbWebServiceSearchfield");
            this.cmbWebServiceSearchfield.Name = "cmbWebServiceSearchfield";
            this.cmbWebServiceSearchfield.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // lblWsSearchfield
            // 
            resources.ApplyResources(this.lblWsSearchfield, "lblWsSearchfield");
            this.lblWsSearchfield.Name = "lblWsSearchfield";
            // 
            // cmbWebServiceType
            // 
            this.cmbWebServiceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebServiceType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbWebServiceType, "cmbWebServiceType");
            this.cmbWebServiceType.Name = "cmbWebServiceType";
            this.cmbWebServiceType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // chkWebMensa
            // 
            resources.ApplyResources(this.chkWebMensa, "chkWebMensa");
            this.chkWebMensa.Name = "chkWebMensa";
            this.chkWebMensa.UseVisualStyleBackColor = true;
            this.chkWebMensa.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // txtPwd
            // 
            resources.ApplyResources(this.txtPwd, "txtPwd");
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtUser
            // 
            resources.ApplyResources(this.txtUser, "txtUser");
            this.txtUser.Name = "txtUser";
            this.txtUser.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtURL
            // 
            resources.ApplyResources(this.txtURL, "txtURL");
            this.txtURL.Name = "txtURL";
            this.txtURL.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.cmbCarddataSelect);
            this.tabPage4.Controls.Add(this.label33);
            this.tabPage4.Controls.Add(this.grpMifare);
            this.tabPage4.Controls.Add(this.grpContactReaderPCSC);
            this.tabPage4.Controls.Add(this.grpLegicTwn3);
            this.tabPage4.Controls.Add(this.grpLegic);
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // cmbCarddataSelect
            // 
            this.cmbCarddataSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCarddataSelect.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCarddataSelect, "cmbCarddataSelect");
            this.cmbCarddataSelect.Name = "cmbCarddataSelect";
            this.cmbCarddataSelect.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // grpMifare
            // 
            this.grpMifare.Controls.Add(this.txtKeyA1);
            this.grpMifare.Controls.Add(this.label23);
            this.grpMifare.Controls.Add(this.txtReaderName);
            this.grpMifare.Controls.Add(this.label15);
            this.grpMifare.Controls.Add(this.label4);
            this.grpMifare.Controls.Add(this.numMifareSektor);
            this.grpMifare.Controls.Add(this.chkExpireDateToChip);
            this.grpMifare.Controls.Add(this.txtKeyB1);
            this.grpMifare.Controls.Add(this.txtKeyA4);
            this.grpMifare.Controls.Add(this.label5);
            this.grpMifare.Controls.Add(this.label6);
            resources.ApplyResources(this.grpMifare, "grpMifare");
            this.grpMifare.Name = "grpMifare";
            this.grpMifare.TabStop = false;
            // 
            // txtKeyA1
            // 
            resources.ApplyResources(this.txtKeyA1, "txtKeyA1");
            this.txtKeyA1.Name = "txtKeyA1";
            this.txtKeyA1.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // txtReaderName
            // 
            resources.ApplyResources(this.txtReaderName, "txtReaderName");
            this.txtReaderName.Name = "txtReaderName";
            this.txtReaderName.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numMifareSektor
            // 
            resources.ApplyResources(this.numMifareSektor, "numMifareSektor");
            this.numMifareSektor.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numMifareSektor.Name = "numMifareSektor";
            this.numMifareSektor.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // chkExpireDateToChip
            // 
            resources.ApplyResources(this.chkExpireDateToChip, "chkExpireDateToChip");
            this.chkExpireDateToChip.Name = "chkExpireDateToChip";
            this.chkExpireDateToChip.UseVisualStyleBackColor = true;
            this.chkExpireDateToChip.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // txtKeyB1
            // 
            resources.ApplyResources(this.txtKeyB1, "txtKeyB1");
            this.txtKeyB1.Name = "txtKeyB1";
            this.txtKeyB1.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtKeyA4
            // 
            resources.ApplyResources(this.txtKeyA4, "txtKeyA4");
            this.txtKeyA4.Name = "txtKeyA4";
            this.txtKeyA4.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // grpContactReaderPCSC
            // 
            this.grpContactReaderPCSC.Controls.Add(this.txtContactReaderName);
            this.grpContactReaderPCSC.Controls.Add(this.label29);
            resources.ApplyResources(this.grpContactReaderPCSC, "grpContactReaderPCSC");
            this.grpContactReaderPCSC.Name = "grpContactReaderPCSC";
            this.grpContactReaderPCSC.TabStop = false;
            // 
            // txtContactReaderName
            // 
            resources.ApplyResources(this.txtContactReaderName, "txtContactReaderName");
            this.txtContactReaderName.Name = "txtContactReaderName";
            this.txtContactReaderName.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // grpLegicTwn3
            // 
            this.grpLegicTwn3.Controls.Add(this.cmbTwn3ReaderMode);
            this.grpLegicTwn3.Controls.Add(this.label39);
            this.grpLegicTwn3.Controls.Add(this.txtSC);
            this.grpLegicTwn3.Controls.Add(this.label27);
            this.grpLegicTwn3.Controls.Add(this.txtSSC);
            this.grpLegicTwn3.Controls.Add(this.label26);
            resources.ApplyResources(this.grpLegicTwn3, "grpLegicTwn3");
            this.grpLegicTwn3.Name = "grpLegicTwn3";
            this.grpLegicTwn3.TabStop = false;
            // 
            // cmbTwn3ReaderMode
            // 
            this.cmbTwn3ReaderMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTwn3ReaderMode.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTwn3ReaderMode, "cmbTwn3ReaderMode");
            this.cmbTwn3ReaderMode.Name = "cmbTwn3ReaderMode";
            this.cmbTwn3ReaderMode.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // txtSC
            // 
            resources.ApplyResources(this.txtSC, "txtSC");
            this.txtSC.Name = "txtSC";
            this.txtSC.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // txtSSC
            // 
            resources.ApplyResources(this.txtSSC, "txtSSC");
            this.txtSSC.Name = "txtSSC";
            this.txtSSC.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // grpLegic
            // 
            this.grpLegic.Controls.Add(this.cmbLegicBaudrate);
            this.grpLegic.Controls.Add(this.label40);
            this.grpLegic.Controls.Add(this.cmbLegicPort);
            this.grpLegic.Controls.Add(this.label41);
            resources.ApplyResources(this.grpLegic, "grpLegic");
            this.grpLegic.Name = "grpLegic";
            this.grpLegic.TabStop = false;
            // 
            // cmbLegicBaudrate
            // 
            this.cmbLegicBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLegicBaudrate.FormattingEnabled = true;
            this.cmbLegicBaudrate.Items.AddRange(new object[] {
            resources.GetString("cmbLegicBaudrate.Items"),
            resources.GetString("cmbLegicBaudrate.Items1"),
            resources.GetString("cmbLegicBaudrate.Items2"),
            resources.GetString("cmbLegicBaudrate.Items3")});
            resources.ApplyResources(this.cmbLegicBaudrate, "cmbLegicBaudrate");
            this.cmbLegicBaudrate.Name = "cmbLegicBaudrate";
            this.cmbLegicBaudrate.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label40
            // 
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            // 
            // cmbLegicPort
            // 
            this.cmbLegicPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLegicPort.FormattingEnabled = true;
            resources.ApplyResources(this.cmbLegicPort, "cmbLegicPort");
            this.cmbLegicPort.Name = "cmbLegicPort";
            this.cmbLegicPort.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label41
            // 
            resources.ApplyResources(this.label41, "label41");
            this.label41.Name = "label41";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.cxoneCtrl);
            this.tabPage2.Controls.Add(this.easyCtrl);
            this.tabPage2.Controls.Add(this.marsCtrl);
            this.tabPage2.Controls.Add(this.smartCtrl);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // cxoneCtrl
            // 
            this.cxoneCtrl.AusweisConfig = null;
            resources.ApplyResources(this.cxoneCtrl, "cxoneCtrl");
            this.cxoneCtrl.Name = "cxoneCtrl";
            // 
            // easyCtrl
            // 
            this.easyCtrl.AusweisConfig = null;
            resources.ApplyResources(this.easyCtrl, "easyCtrl");
            this.easyCtrl.Name = "easyCtrl";
            // 
            // marsCtrl
            // 
            this.marsCtrl.AusweisConfig = null;
            resources.ApplyResources(this.marsCtrl, "marsCtrl");
            this.marsCtrl.Name = "marsCtrl";
            // 
            // smartCtrl
            // 
            this.smartCtrl.AusweisConfig = null;
            resources.ApplyResources(this.smartCtrl, "smartCtrl");
            this.smartCtrl.Name = "smartCtrl";
            // 
            // groupBox12
            // 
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
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // btnMarsDeleteTxtFragment
            // 
            resources.ApplyResources(this.btnMarsDeleteTxtFragment, "btnMarsDeleteTxtFragment");
            this.btnMarsDeleteTxtFragment.Name = "btnMarsDeleteTxtFragment";
            // 
            // btnMarsAddTxtFragment
            // 
            resources.ApplyResources(this.btnMarsAddTxtFragment, "btnMarsAddTxtFragment");
            this.btnMarsAddTxtFragment.Name = "btnMarsAddTxtFragment";
            // 
            // cmbMarsFieldSelection
            // 
            resources.ApplyResources(this.cmbMarsFieldSelection, "cmbMarsFieldSelection");
            this.cmbMarsFieldSelection.Name = "cmbMarsFieldSelection";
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
            this.numYZoom.Minimum = new decimal(new int[] {
            1,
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
            this.numXZoom.Minimum = new decimal(new int[] {
            1,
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
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox4);
            this.tabPage1.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkUseServer);
            this.groupBox2.Controls.Add(this.numUdpPort);
            this.groupBox2.Controls.Add(this.comboBox1);
            this.groupBox2.Controls.Add(this.label59);
            this.groupBox2.Controls.Add(this.txtUdpIpAddress);
            this.groupBox2.Controls.Add(this.label65);
            this.groupBox2.Controls.Add(this.label66);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // chkUseServer
            // 
            resources.ApplyResources(this.chkUseServer, "chkUseServer");
            this.chkUseServer.Name = "chkUseServer";
            this.chkUseServer.UseVisualStyleBackColor = true;
            this.chkUseServer.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // numUdpPort
            // 
            resources.ApplyResources(this.numUdpPort, "numUdpPort");
            this.numUdpPort.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numUdpPort.Name = "numUdpPort";
            this.numUdpPort.Value = new decimal(new int[] {
            58020,
            0,
            0,
            0});
            this.numUdpPort.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // label59
            // 
            resources.ApplyResources(this.label59, "label59");
            this.label59.Name = "label59";
            // 
            // txtUdpIpAddress
            // 
            resources.ApplyResources(this.txtUdpIpAddress, "txtUdpIpAddress");
            this.txtUdpIpAddress.Name = "txtUdpIpAddress";
            this.txtUdpIpAddress.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label65
            // 
            resources.ApplyResources(this.label65, "label65");
            this.label65.Name = "label65";
            // 
            // label66
            // 
            resources.ApplyResources(this.label66, "label66");
            this.label66.Name = "label66";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnValidationAdminConfig);
            this.groupBox4.Controls.Add(this.chkReverseUID);
            this.groupBox4.Controls.Add(this.chkAutoFrontBack);
            this.groupBox4.Controls.Add(this.numCardIdLen);
            this.groupBox4.Controls.Add(this.label37);
            this.groupBox4.Controls.Add(this.cmbLanguage);
            this.groupBox4.Controls.Add(this.label25);
            this.groupBox4.Controls.Add(this.chkInvisible);
            this.groupBox4.Controls.Add(this.btnLog);
            this.groupBox4.Controls.Add(this.cmbDatabasetype);
            this.groupBox4.Controls.Add(this.label56);
            this.groupBox4.Controls.Add(this.cmbChipReaderType);
            this.groupBox4.Controls.Add(this.label43);
            this.groupBox4.Controls.Add(this.cmbValidationPrinterType);
            this.groupBox4.Controls.Add(this.label42);
            this.groupBox4.Controls.Add(this.btnImage);
            this.groupBox4.Controls.Add(this.label22);
            this.groupBox4.Controls.Add(this.btnFontColor);
            this.groupBox4.Controls.Add(this.txtLogFile);
            this.groupBox4.Controls.Add(this.txtBackgroundImage);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // btnValidationAdminConfig
            // 
            resources.ApplyResources(this.btnValidationAdminConfig, "btnValidationAdminConfig");
            this.btnValidationAdminConfig.Name = "btnValidationAdminConfig";
            this.btnValidationAdminConfig.UseVisualStyleBackColor = true;
            this.btnValidationAdminConfig.Click += new System.EventHandler(this.btnValidationAdminConfig_Click);
            // 
            // chkReverseUID
            // 
            resources.ApplyResources(this.chkReverseUID, "chkReverseUID");
            this.chkReverseUID.Name = "chkReverseUID";
            this.chkReverseUID.UseVisualStyleBackColor = true;
            this.chkReverseUID.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // chkAutoFrontBack
            // 
            resources.ApplyResources(this.chkAutoFrontBack, "chkAutoFrontBack");
            this.chkAutoFrontBack.Name = "chkAutoFrontBack";
            this.chkAutoFrontBack.UseVisualStyleBackColor = true;
            this.chkAutoFrontBack.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // numCardIdLen
            // 
            resources.ApplyResources(this.numCardIdLen, "numCardIdLen");
            this.numCardIdLen.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numCardIdLen.Name = "numCardIdLen";
            this.numCardIdLen.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numCardIdLen.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Items.AddRange(new object[] {
            resources.GetString("cmbLanguage.Items"),
            resources.GetString("cmbLanguage.Items1")});
            resources.ApplyResources(this.cmbLanguage, "cmbLanguage");
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // chkInvisible
            // 
            resources.ApplyResources(this.chkInvisible, "chkInvisible");
            this.chkInvisible.Name = "chkInvisible";
            this.chkInvisible.UseVisualStyleBackColor = true;
            this.chkInvisible.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // btnLog
            // 
            resources.ApplyResources(this.btnLog, "btnLog");
            this.btnLog.Name = "btnLog";
            this.btnLog.UseVisualStyleBackColor = true;
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // cmbDatabasetype
            // 
            this.cmbDatabasetype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDatabasetype.FormattingEnabled = true;
            resources.ApplyResources(this.cmbDatabasetype, "cmbDatabasetype");
            this.cmbDatabasetype.Name = "cmbDatabasetype";
            this.cmbDatabasetype.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label56
            // 
            resources.ApplyResources(this.label56, "label56");
            this.label56.Name = "label56";
            // 
            // cmbChipReaderType
            // 
            this.cmbChipReaderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbChipReaderType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbChipReaderType, "cmbChipReaderType");
            this.cmbChipReaderType.Name = "cmbChipReaderType";
            this.cmbChipReaderType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // cmbValidationPrinterType
            // 
            this.cmbValidationPrinterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbValidationPrinterType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbValidationPrinterType, "cmbValidationPrinterType");
            this.cmbValidationPrinterType.Name = "cmbValidationPrinterType";
            this.cmbValidationPrinterType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label42
            // 
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            // 
            // btnImage
            // 
            resources.ApplyResources(this.btnImage, "btnImage");
            this.btnImage.Name = "btnImage";
            this.btnImage.UseVisualStyleBackColor = true;
            this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // btnFontColor
            // 
            resources.ApplyResources(this.btnFontColor, "btnFontColor");
            this.btnFontColor.Name = "btnFontColor";
            this.btnFontColor.UseVisualStyleBackColor = true;
            this.btnFontColor.Click += new System.EventHandler(this.btnFontColor_Click);
            // 
            // txtLogFile
            // 
            resources.ApplyResources(this.txtLogFile, "txtLogFile");
            this.txtLogFile.Name = "txtLogFile";
            this.txtLogFile.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtBackgroundImage
            // 
            resources.ApplyResources(this.txtBackgroundImage, "txtBackgroundImage");
            this.txtBackgroundImage.Name = "txtBackgroundImage";
            this.txtBackgroundImage.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label34);
            this.groupBox3.Controls.Add(this.txtChipDefektText);
            this.groupBox3.Controls.Add(this.chkBrinetorMode);
            this.groupBox3.Controls.Add(this.cmbDateFormat);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.groupBox10);
            this.groupBox3.Controls.Add(this.cmbCardType);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.txtInvalidText);
            this.groupBox3.Controls.Add(this.txtUniCode);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label9);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // txtChipDefektText
            // 
            resources.ApplyResources(this.txtChipDefektText, "txtChipDefektText");
            this.txtChipDefektText.Name = "txtChipDefektText";
            this.txtChipDefektText.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // chkBrinetorMode
            // 
            resources.ApplyResources(this.chkBrinetorMode, "chkBrinetorMode");
            this.chkBrinetorMode.Name = "chkBrinetorMode";
            this.chkBrinetorMode.UseVisualStyleBackColor = true;
            this.chkBrinetorMode.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // cmbDateFormat
            // 
            this.cmbDateFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDateFormat.FormattingEnabled = true;
            this.cmbDateFormat.Items.AddRange(new object[] {
            resources.GetString("cmbDateFormat.Items"),
            resources.GetString("cmbDateFormat.Items1")});
            resources.ApplyResources(this.cmbDateFormat, "cmbDateFormat");
            this.cmbDateFormat.Name = "cmbDateFormat";
            this.cmbDateFormat.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.label45);
            this.groupBox10.Controls.Add(this.txtUnlimitedCardText);
            this.groupBox10.Controls.Add(this.label44);
            this.groupBox10.Controls.Add(this.txtUnlimitedDBText);
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // label45
            // 
            resources.ApplyResources(this.label45, "label45");
            this.label45.Name = "label45";
            // 
            // txtUnlimitedCardText
            // 
            resources.ApplyResources(this.txtUnlimitedCardText, "txtUnlimitedCardText");
            this.txtUnlimitedCardText.Name = "txtUnlimitedCardText";
            this.txtUnlimitedCardText.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label44
            // 
            resources.ApplyResources(this.label44, "label44");
            this.label44.Name = "label44";
            // 
            // txtUnlimitedDBText
            // 
            resources.ApplyResources(this.txtUnlimitedDBText, "txtUnlimitedDBText");
            this.txtUnlimitedDBText.Name = "txtUnlimitedDBText";
            this.txtUnlimitedDBText.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // cmbCardType
            // 
            this.cmbCardType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCardType.FormattingEnabled = true;
            this.cmbCardType.Items.AddRange(new object[] {
            resources.GetString("cmbCardType.Items"),
            resources.GetString("cmbCardType.Items1"),
            resources.GetString("cmbCardType.Items2")});
            resources.ApplyResources(this.cmbCardType, "cmbCardType");
            this.cmbCardType.Name = "cmbCardType";
            this.cmbCardType.SelectedIndexChanged += new System.EventHandler(this.ComboChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // txtInvalidText
            // 
            resources.ApplyResources(this.txtInvalidText, "txtInvalidText");
            this.txtInvalidText.Name = "txtInvalidText";
            this.txtInvalidText.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // txtUniCode
            // 
            resources.ApplyResources(this.txtUniCode, "txtUniCode");
            this.txtUniCode.Name = "txtUniCode";
            this.txtUniCode.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // _MainTab
            // 
            resources.ApplyResources(this._MainTab, "_MainTab");
            this._MainTab.Controls.Add(this.tabPage1);
            this._MainTab.Controls.Add(this.tabPage2);
            this._MainTab.Controls.Add(this.tabPage4);
            this._MainTab.Controls.Add(this.tabPage3);
            this._MainTab.Controls.Add(this.tabPage5);
            this._MainTab.Controls.Add(this.tabDisplay);
            this._MainTab.Name = "_MainTab";
            this._MainTab.SelectedIndex = 0;
            this._MainTab.SelectedIndexChanged += new System.EventHandler(this._MainTab_SelectedIndexChanged);
            // 
            // tabDisplay
            // 
            this.tabDisplay.Controls.Add(this.tftSettings);
            this.tabDisplay.Controls.Add(this.displaySettings);
            resources.ApplyResources(this.tabDisplay, "tabDisplay");
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.UseVisualStyleBackColor = true;
            this.tabDisplay.Validating += new System.ComponentModel.CancelEventHandler(this.tabDisplay_Validating);
            // 
            // tftSettings
            // 
            this.tftSettings.AusweisConfig = null;
            resources.ApplyResources(this.tftSettings, "tftSettings");
            this.tftSettings.Name = "tftSettings";
            // 
            // displaySettings
            // 
            this.displaySettings.AusweisConfig = null;
            resources.ApplyResources(this.displaySettings, "displaySettings");
            this.displaySettings.Name = "displaySettings";
            // 
            // fontDialog
            // 
            this.fontDialog.FontMustExist = true;
            // 
            // Main
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.lblConfigVersion);
            this.Controls.Add(this._MainTab);
            this.Controls.Add(this._Menu);
            this.MainMenuStrip = this._Menu;
            this.Name = "Main";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Main_FormClosed);
            this.Load += new System.EventHandler(this.Main_Load);
            this._Menu.ResumeLayout(false);
            this._Menu.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.grpOdbc.ResumeLayout(false);
            this.grpOdbc.PerformLayout();
            this.grpWebService.ResumeLayout(false);
            this.grpWebService.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.grpMifare.ResumeLayout(false);
            this.grpMifare.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMifareSektor)).EndInit();
            this.grpContactReaderPCSC.ResumeLayout(false);
            this.grpContactReaderPCSC.PerformLayout();
            this.grpLegicTwn3.ResumeLayout(false);
            this.grpLegicTwn3.PerformLayout();
            this.grpLegic.ResumeLayout(false);
            this.grpLegic.PerformLayout();
            this.tabPage2.ResumeLayout(false);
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
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUdpPort)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCardIdLen)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            this._MainTab.ResumeLayout(false);
            this.tabDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip _Menu;
        private System.Windows.Forms.ToolStripMenuItem Datei;
        private System.Windows.Forms.ToolStripMenuItem MenuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem MenuItemSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem HistItem1;
        private System.Windows.Forms.ToolStripMenuItem HistItem2;
        private System.Windows.Forms.ToolStripMenuItem HistItem3;
        private System.Windows.Forms.ToolStripMenuItem HistItem4;
        private System.Windows.Forms.ToolStripMenuItem HistItem5;
        private System.Windows.Forms.OpenFileDialog OpenDialog;
        private System.Windows.Forms.Label lblConfigVersion;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.ToolStripMenuItem MenuItemNew;
        private System.Windows.Forms.SaveFileDialog SaveDialog;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.OpenFileDialog openImageFileDialog;
        private System.Windows.Forms.ToolStripMenuItem speichernUnterToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tslblStatus;
        private System.Windows.Forms.Timer timerStatusErase;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtTestMifareID;
        private System.Windows.Forms.CheckBox chkWindowBorder;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.GroupBox grpOdbc;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.TextBox txtOdbcUpdateCommand;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.TextBox txtOdbcMensaColumn;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.TextBox txtOdbcCardStateColumn;
        private System.Windows.Forms.TextBox txtOdbcCommand;
        private System.Windows.Forms.TextBox txtOdbcConName;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.GroupBox grpWebService;
        private System.Windows.Forms.CheckBox chkWebMensa;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtURL;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.GroupBox grpLegic;
        private System.Windows.Forms.ComboBox cmbLegicBaudrate;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.ComboBox cmbLegicPort;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.GroupBox grpMifare;
        private System.Windows.Forms.TextBox txtReaderName;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numMifareSektor;
        private System.Windows.Forms.CheckBox chkExpireDateToChip;
        private System.Windows.Forms.TextBox txtKeyB1;
        private System.Windows.Forms.TextBox txtKeyA4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabPage tabPage2;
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
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox chkInvisible;
        private System.Windows.Forms.Button btnLog;
        private System.Windows.Forms.ComboBox cmbDatabasetype;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.ComboBox cmbChipReaderType;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.ComboBox cmbValidationPrinterType;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Button btnImage;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Button btnFontColor;
        private System.Windows.Forms.TextBox txtLogFile;
        private System.Windows.Forms.TextBox txtBackgroundImage;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox cmbDateFormat;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.TextBox txtUnlimitedCardText;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.TextBox txtUnlimitedDBText;
        private System.Windows.Forms.ComboBox cmbCardType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtInvalidText;
        private System.Windows.Forms.TextBox txtUniCode;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TabControl _MainTab;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown numUdpPort;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.TextBox txtUdpIpAddress;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.CheckBox chkUseServer;
        private System.Windows.Forms.CheckBox chkBrinetorMode;
        private SmartTextControl smartCtrl;
        private MarsTextControl marsCtrl;
        private EasyTextControl easyCtrl;
        private System.Windows.Forms.TextBox txtKeyA1;
        private System.Windows.Forms.Label label23;
        private CXoneTextControl cxoneCtrl;
        private System.Windows.Forms.ComboBox cmbWebServiceType;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox cmbLanguage;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.GroupBox grpLegicTwn3;
        private System.Windows.Forms.TextBox txtSC;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox txtSSC;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TabPage tabDisplay;
        private DisplaySettings displaySettings;
        private System.Windows.Forms.GroupBox grpContactReaderPCSC;
        private System.Windows.Forms.TextBox txtContactReaderName;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox txtTestDate;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.ComboBox cmbWebServiceSearchfield;
        private System.Windows.Forms.Label lblWsSearchfield;
        private System.Windows.Forms.ComboBox cmbCarddataSelect;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.NumericUpDown numCardIdLen;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.CheckBox chkAutoFrontBack;
        private System.Windows.Forms.ComboBox cmbTwn3ReaderMode;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.FontDialog fontDialog;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox txtChipDefektText;
        private System.Windows.Forms.CheckBox chkWsHybridData;
        private System.Windows.Forms.CheckBox chkReverseUID;
        private System.Windows.Forms.Button btnValidationAdminConfig;
        private TFTSettings tftSettings;
    }
}
