/*
 * Edits one global configuration file through a tabbed form, keeping two configuration objects:
 * _AusweisConfig holds the state last loaded or saved, and _AusweisConfigTmp is the working copy
 * the form edits. Every change event from a control calls CopyFormToTmpConfig, which writes all
 * controls into the working copy. SetData does the reverse, and the _InInitialisation and
 * _InSetData flags keep the two from feeding each other while controls are being filled.
 * DataChanged compares the two objects, and SaveDataAndGetClose uses that result to ask, save or
 * abort whenever the user opens, creates, saves or closes. A separate application config stores
 * the recent-file list in AppConfig.xml.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Threading;
using System.Drawing;

using VELSATO;
using VELSATO.Printer;
using VELSATO.WebService;
using VELSATO.RFID;
using VELSATO.Files;


namespace VelleRix
{
    public partial class Main : Form
    {
        // ReSharper disable once InconsistentNaming
        private VELSATO.Files.XMLConfig _AppConfig;
        // ReSharper disable once InconsistentNaming
        private VELSATO.Files.XMLConfig _AusweisConfig;
        // ReSharper disable once InconsistentNaming
        private VELSATO.Files.XMLConfig _AusweisConfigTmp;

        /// <summary>
        /// The second entry accepts the older format; any chosen path that contains "exe.config" is
        /// converted by LoadOldConfig instead of being read as XML.
        /// </summary>
        private const string OpenFileFilter = "XML-Configuration|*.xml|Old-Configuration|*.exe.config";
        private const string SaveFileFilter = "XML-Configuration|*.xml";
        private const string OpenImageFileFilter = "Windows Bitmap|*.bmp|JPEG Image|*.jpg|All Files|*.*";
        /// <summary>
        /// Used only by btnLog_Click, which picks a log file path with the save dialog and never
        /// writes the file itself.
        /// </summary>
        private const string SaveLogFileFilter = "Log-Datei|*.log|All Files|*.*";

        /// <summary>
        /// When true, the next save asks for a file name through SaveDialog instead of writing to
        /// OpenDialog.FileName. SaveDataAndGetClose recomputes it after every call.
        /// </summary>
        private bool _ShowSaveDialog;

        /// <summary>
        /// When true, SaveDataAndGetClose asks Yes/No/Cancel before saving; when false it proceeds
        /// as if Yes had been chosen.
        /// </summary>
        private bool _ShowSaveQuestion;
        /// <summary>
        /// True from construction until Main_Load or RetrieveFileData finishes; while set,
        /// CopyFormToTmpConfig returns at once, so events raised while the form is built do not
        /// overwrite the working copy.
        /// </summary>
        private bool _InInitialisation;
        /// <summary>
        /// True only while SetData fills the controls; it blocks CopyFormToTmpConfig for the same
        /// reason as the flag above.
        /// </summary>
        private bool _InSetData;
        /// <summary>
        /// Culture name taken from the user settings; it decides the thread cultures and which
        /// message table is loaded.
        /// </summary>
        private string _Language;

        /// <summary>
        /// Message table handed to every child control and dialog, so all of them show text in the
        /// same language.
        /// </summary>
        private ResourceManager _ResMan;

        /// <summary>
        /// Status bar text when there is nothing to report; the status timer restores it after a
        /// message.
        /// </summary>
        private const string STD_TXT_IDLE = "-";

        /// <summary>
        /// Created once and kept for the life of the form, so its Position survives between
        /// openings; it is used only when ClassVersion is above 12.
        /// </summary>
        private dlgPositioning _PositionDlg;

	    public Main()
	    {
	        // Set before anything else, so change events raised by InitializeComponent and by the
	        // combo box setup below reach CopyFormToTmpConfig only to be ignored.
	        _InInitialisation = true;
            Properties.Settings settings = new Properties.Settings();
            _Language = settings.Language;

            // Both cultures are set before InitializeComponent, so the ComponentResourceManager
            // there applies the resources for this culture to every control.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_Language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_Language);

	        // Only "en-GB" selects the English message table; every other culture name, including
	        // an empty one, gets the German table.
	        switch (_Language)
	        {
	            case "en-GB":
	                _ResMan = new ResourceManager(this.GetType().Namespace + ".Properties.Messages_en-GB", this.GetType().Assembly);
	                break;

                default:
	                _ResMan = new ResourceManager(this.GetType().Namespace + ".Properties.Messages_de-DE", this.GetType().Assembly);
                    break;
	        }

            // Must come before the lines below, because they fill and wire the combo boxes and
            // child controls that the designer code creates.
            InitializeComponent();
            // The field is declared as XMLConfig but holds an XMLAppConfig; the later casts to
            // XMLAppConfig depend on this.
            _AppConfig = new XMLAppConfig();
            _AusweisConfig = new VELSATO.Files.VELSATO_GlobalConfig();
            // A second, separate instance is needed, because comparing the working copy with
            // _AusweisConfig is how unsaved edits are detected.
            _AusweisConfigTmp = new VELSATO.Files.VELSATO_GlobalConfig();
            _PositionDlg = new dlgPositioning();
            _ShowSaveDialog = false;
            _ShowSaveQuestion = false;
            // A non-zero result from ReadFromFile counts as failure; the current in-memory
            // application config is then written to the same path.
            if (_AppConfig.ReadFromFile(GetAppConfigPath()) != 0)
            {
                _AppConfig.WriteToFile(GetAppConfigPath());
            }
            // The port list comes from the serial ports present when the form is built; with none
            // present, SetComPortNrToComboBox leaves the box without a selection.
            cmbLegicPort.Items.Clear();
            cmbLegicPort.Items.AddRange(SerialPort.GetPortNames());
            // Preselects COM1, or the first listed port if no entry starts with "COM1".
            SetComPortNrToComboBox(cmbLegicPort, 1);

            // The designer items are replaced by three fixed rates, so index 2 is "57600".
            cmbLegicBaudrate.Items.Clear();
            cmbLegicBaudrate.Items.Add("9600");
            cmbLegicBaudrate.Items.Add("38400");
            cmbLegicBaudrate.Items.Add("57600");
            cmbLegicBaudrate.SelectedIndex = 2;
            // Looks up the same entry that index 2 already selected, so both lines end on "57600".
            SetBaudrateToComboBox(cmbLegicBaudrate, 57600);
            // Each Init call fills a combo box from a fixed list or an enum and selects index 0.
            // Every combo box thus has a selection before SetData runs, and CopyFormToTmpConfig
            // needs that for its Items[SelectedIndex] lookups.
            InitPrinterTypesToComboBox();
            InitChipReaderTypesToComboBox();
            InitDatabaseTypesToComboBox();
            InitWebServiceTypesToComboBox();
            InitReaderDataSelectFieldsToComboBox(cmbCarddataSelect);
            InitTwn3ReaderModeComboBox();
            InitWebServiceSelectFieldsToComboBox();
            InitLanguagesToComboBox();
            // All child editors get the same working copy object, so their edits land in the
            // config that DataChanged compares and SaveDataAndGetClose writes.
            smartCtrl.AusweisConfig = _AusweisConfigTmp;
            marsCtrl.AusweisConfig = _AusweisConfigTmp;
            easyCtrl.AusweisConfig = _AusweisConfigTmp;
            cxoneCtrl.AusweisConfig = _AusweisConfigTmp;
            displaySettings.AusweisConfig = _AusweisConfigTmp;
            tftSettings.AusweisConfig = _AusweisConfigTmp;
            // Child controls show their messages from the same table as the main form.
            smartCtrl._ResMan = _ResMan;
            marsCtrl._ResMan = _ResMan;
            cxoneCtrl._ResMan = _ResMan;
            easyCtrl._ResMan = _ResMan;
            displaySettings._ResMan = _ResMan;
            tftSettings._ResMan = _ResMan;
        }

        /// <summary>
        /// The order of the four entries carries meaning: SetData selects ReaderMode &amp; 0xFF as
        /// an index and CopyFormToTmpConfig stores SelectedIndex. Reordering them changes what a
        /// stored ReaderMode means, and only 0 to 3 are valid.
        /// </summary>
        private void InitTwn3ReaderModeComboBox()
        {
            cmbTwn3ReaderMode.Items.Clear();
            cmbTwn3ReaderMode.Items.Add("FW >= v1.5");
            cmbTwn3ReaderMode.Items.Add("FW >= v2.1");
            cmbTwn3ReaderMode.Items.Add("FW >= v2.1 - UID");
            cmbTwn3ReaderMode.Items.Add("TWN4-UID only (Nur Befehl T,C)");
        }


        private void Main_Load(object sender, EventArgs e)
        {
            // Adds the product version to the localized caption.
            Text = Text + " v" + System.Windows.Forms.Application.ProductVersion;
            tslblStatus.Text = STD_TXT_IDLE;
            // Directory of the running executable.
            string Path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            // A second GetDirectoryName moves one level up. For an executable in C:\App\bin the
            // lookup folder is C:\App, where GlobalConfig.Xml is expected.
            Path = System.IO.Path.GetDirectoryName(Path);
            // If the file exists it is loaded as if opened through the menu; otherwise only its
            // path is remembered.
            if (File.Exists(System.IO.Path.Combine(Path, "GlobalConfig.Xml")))
            {
                OpenDialog.FileName = System.IO.Path.Combine(Path, "GlobalConfig.Xml");
                RetrieveFileData();
            }
            else
            {
                // The path is kept even though no file exists yet. _ShowSaveDialog stays false, so
                // a later save writes a new file here without asking for a name.
                OpenDialog.FileName = System.IO.Path.Combine(Path, "GlobalConfig.Xml");
                // Shows the default working copy created in the constructor.
                SetData();
            }

            // Fills the recent-file entries from the application config read in the constructor.
            UpdateFileHistory();
            // From here on, control changes are copied into the working copy.
            _InInitialisation = false;
        }

        /// <summary>
        /// The question is forced on for closing; SaveDataAndGetClose returns true when the user
        /// cancels the question or the file dialog, and that keeps the form open.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            _ShowSaveQuestion = true;
            e.Cancel = SaveDataAndGetClose();
        }

        /// <summary>
        /// Writing the application config on close keeps the recent-file list; any exception from
        /// the write is caught, so closing always completes.
        /// </summary>
        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _AppConfig.WriteToFile(GetAppConfigPath());
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not the write succeeded.
                _AppConfig = null;
                _AusweisConfig = null;
            }
        }

        /// <summary>
        /// Copies every setting from the working copy into the controls, then lets each child
        /// control do the same. Each assignment raises a change event that calls
        /// CopyFormToTmpConfig, and _InSetData makes those calls return at once. Without it, a
        /// half-filled form would be written back over the config it is being filled from.
        /// </summary>
        private void SetData()
        {
            _InSetData = true;
            String File = _ResMan.GetString("File");
            String FileVersion = _ResMan.GetString("FileVersion");

            // Prefixes the path with the localized "File" text; "-" shows when no file is
            // attached.
            lblFileName.Text = File + OpenDialog.FileName;
            if (_AusweisConfigTmp != null)
            {
                // Each read casts the working copy to VELSATO_GlobalConfig with as; on any other
                // type the cast gives null and the member access throws.
                lblConfigVersion.Text = FileVersion + (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ConfigVersion.ToString();

                txtURL.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebUrl;
                txtUser.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebUser;
                txtPwd.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebPwd;
                chkWebMensa.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.UseMensa;
                chkWsHybridData.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.UseHybridData;

                txtOdbcConName.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.ODBC_ConnectionName;
                txtOdbcCommand.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.ODBC_Command;
                txtOdbcCardStateColumn.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.CardStateColumnName;
                txtOdbcMensaColumn.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.MensaColumnName;
                txtOdbcUpdateCommand.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.SetDbData;
                // Selects "ODBC" or "Webservice" in the database type box from UseOdbc.
                SetSelectedDatabaseType();

                txtContactReaderName.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ContactChipConfig.ReaderName;
                txtReaderName.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.ReaderName;
                txtKeyA1.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyA1;
                txtKeyA4.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyA4;
                txtKeyB1.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyB1;
                chkExpireDateToChip.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.WriteExpireDateToChip;
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside its range,
                // which the designer sets to 0 to 15 for this box.
                numMifareSektor.Value = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.ValidDataInSector;
                // A baud rate that is not one of the three listed values selects the first entry,
                // "9600".
                SetBaudrateToComboBox(cmbLegicBaudrate, (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.Baudrate);
                // Port number N is looked up as the text "COMN", for example 3 becomes "COM3".
                SetComPortNrToComboBox(cmbLegicPort, (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.PortNr);
                txtSC.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.SC;
                txtSSC.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.SSC;
                // Only the low byte is used as the index; a stored 0x0102 gives 2, the "FW >= v2.1
                // - UID" entry. A result above 3 is outside the four entries and throws.
                cmbTwn3ReaderMode.SelectedIndex = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.ReaderMode & 0xFF;

                txtUniCode.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UniCode;
                // FindString matches by prefix and ignores case. A card type that matches no entry
                // gives -1, which clears the selection; CopyFormToTmpConfig then keeps the type.
                cmbCardType.SelectedIndex = cmbCardType.FindString((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.CardType);
                txtInvalidText.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.TextInvalid;
                txtChipDefektText.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.ChipDefekt;
                chkReverseUID.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.ReverseUID;
                // UseShortDate true selects index 0, false selects index 1; CopyFormToTmpConfig
                // maps back with SelectedIndex == 0.
                cmbDateFormat.SelectedIndex = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UseShortDate ? 0 : 1;
                chkBrinetorMode.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.BrinetorMode;
                txtUnlimitedDBText.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UnlimitedCard.DatabaseValidityText;
                txtUnlimitedCardText.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UnlimitedCard.ConvertedCardText;

                txtBackgroundImage.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage;
                txtLogFile.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.LogfileName;

                txtTestMifareID.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.TestId;
                txtTestDate.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.TestDatum;
                // The checkbox means hidden while the config stores ShowWindow, hence the negation
                // here and in CopyFormToTmpConfig.
                chkInvisible.Checked = !(_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ShowWindow;
                chkAutoFrontBack.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.AutoFrontBack;
                chkWindowBorder.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ShowWindowBorder;

                chkUseServer.Checked = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.SendUdpStatus;
                // The designer allows 0 to 999999, so a port outside that range throws on
                // assignment.
                numUdpPort.Value = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.UdpServerPort;
                txtUdpIpAddress.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.UdpServerAddress;
                // The ClassVersion of the loaded config picks the layout. Above 12, the button
                // shows the font name, drawn in that font with the font color as text color, and
                // the position dialog is loaded. Otherwise the button only shows the color as its
                // background, and its width is set to 46.
                if (_AusweisConfig.ClassVersion > 12)
                {
                    btnFontColor.Text = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontName;
                    btnFontColor.ForeColor = StringUtils.ConvertStringToColor((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontColor);
                    Font ft = null;
                    // A font that cannot be built, for example with a stored size of 0, which
                    // makes the Font constructor throw ArgumentException, falls back to Arial 10
                    // regular.
                    try
                    {
                        ft = new Font((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontName, (float)((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontSize), (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontStyle);
                    }
                    catch
                    {
                        ft = new Font("Arial", 10, System.Drawing.FontStyle.Regular);
                    }
                    btnFontColor.Font = ft;
                    // The position lives in the dialog until CopyFormToTmpConfig reads it back.
                    _PositionDlg.Position = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.Position;
                }
                else
                {
                    btnFontColor.BackColor = StringUtils.ConvertStringToColor((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.FontColor);
                    btnFontColor.Width = 46;
                }
                // The Select methods look for an exact match and select index 0 when the stored
                // name is not listed.
                SelectPrinterTypeByName((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType);
                SelectChipReaderTypeByName((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType);
                // The designer sets the range of this box to -1 up to the default maximum of 100;
                // a value outside it throws.
                numCardIdLen.Value = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderCardNrDigits;

                // The enum value is turned into its name, because the combo box holds the names
                // from Enum.GetNames.
                SelectWebServiceTypeByName((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebServiceType.ToString());
                SelectLanguagesByName((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.Language);
                SelectSelectFieldByName((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ValidationDataLink.DatabaseField.ToString());
                SelectSelectCardFieldByName(cmbCarddataSelect, (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ValidationDataLink.CardMemory.ToString());
                // Enables the search field only when the web service type in the working copy is
                // UniCardServiceV2.
                ViewWsSearchFieldCombo();

                // Child editors refresh their own controls from the same working copy.
                smartCtrl.SetData();
                easyCtrl.SetData();
                marsCtrl.SetData();
                cxoneCtrl.SetData();
                displaySettings.SetData();
                tftSettings.SetData();
            }
            // Cleared only after the child controls are filled, so their events are ignored too.
            _InSetData = false;
        }

        /// <summary>
        /// Overwrites every setting of the working copy with the current control values, then lets
        /// each child control copy its own. All change handlers call it, so after every edit the
        /// working copy mirrors the form, and DataChanged can compare it with _AusweisConfig.
        /// </summary>
        private void CopyFormToTmpConfig()
        {
            // Events raised while the form is built must not store default control values.
            if (_InInitialisation)
            {
                return;
            }

            // Events raised by SetData carry values that came from the config already.
            if (_InSetData)
            {
                return;
            }

            if (_AusweisConfigTmp != null)
            {
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebUrl = txtURL.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebUser = txtUser.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebPwd = txtPwd.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.UseMensa = chkWebMensa.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.UseHybridData = chkWsHybridData.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebServiceType = SaveWebServiceTypeByName(cmbWebServiceType.Items[cmbWebServiceType.SelectedIndex].ToString());

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.ODBC_ConnectionName = txtOdbcConName.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.ODBC_Command = txtOdbcCommand.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.CardStateColumnName = txtOdbcCardStateColumn.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.MensaColumnName = txtOdbcMensaColumn.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.SetDbData = txtOdbcUpdateCommand.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.UseOdbc = GetUseOdbc();

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.ReaderName = txtReaderName.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyA1 = txtKeyA1.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyA4 = txtKeyA4.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.MifareKeyB1 = txtKeyB1.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.WriteExpireDateToChip = chkExpireDateToChip.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).MifareConfig.ValidDataInSector = (uint)numMifareSektor.Value;

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ContactChipConfig.ReaderName = txtContactReaderName.Text;

                // Port and baud rate are parsed from the combo texts, and fall back to COM1 and
                // 57600 if parsing fails.
                SaveLegicBaudrateAndComNr();
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.SC = txtSC.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.SSC = txtSSC.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.ReaderMode = cmbTwn3ReaderMode.SelectedIndex;

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UniCode = txtUniCode.Text;
                // A card type that matches no entry has no selection and is kept as loaded.
                if (cmbCardType.SelectedIndex >= 0)
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.CardType = cmbCardType.Items[cmbCardType.SelectedIndex].ToString();
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.TextInvalid = txtInvalidText.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.ChipDefekt = txtChipDefektText.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.ReverseUID = chkReverseUID.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UseShortDate = (cmbDateFormat.SelectedIndex == 0);
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.BrinetorMode = chkBrinetorMode.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UnlimitedCard.DatabaseValidityText = txtUnlimitedDBText.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).CustomerConfig.UnlimitedCard.ConvertedCardText = txtUnlimitedCardText.Text;

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.BackgroundImage = txtBackgroundImage.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.LogfileName = txtLogFile.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.TestId = txtTestMifareID.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.TestDatum = txtTestDate.Text;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ShowWindow = !chkInvisible.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.AutoFrontBack = chkAutoFrontBack.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ShowWindowBorder = chkWindowBorder.Checked;

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.SendUdpStatus = chkUseServer.Checked;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.UdpServerPort = (int)numUdpPort.Value;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).NetworkConfig.UdpServerAddress = txtUdpIpAddress.Text;

                // The same version split as in SetData. Above 12, the old FontColor field gets a
                // fixed "000000" and the font, color and position come from the button and the
                // position dialog. Older versions store only the button background color.
                if (_AusweisConfig.ClassVersion > 12)
                {
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.FontColor = "000000";
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontColor = StringUtils.ConvertColorToString(btnFontColor.ForeColor);
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontName = btnFontColor.Font.Name;
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontSize = (int)btnFontColor.Font.Size;
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.FontStyle = btnFontColor.Font.Style;
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ScreenDesign.Position = _PositionDlg.Position;
                }
                else
                {
                    (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.FontColor = StringUtils.ConvertColorToString(btnFontColor.BackColor);
                    btnFontColor.Width = 46;
                }

                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType = SavePrinterTypeByName(cmbValidationPrinterType.Items[cmbValidationPrinterType.SelectedIndex].ToString()).ToString();
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType = SaveChipReaderTypeByName(cmbChipReaderType.Items[cmbChipReaderType.SelectedIndex].ToString()).ToString();
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderCardNrDigits = (int)numCardIdLen.Value;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.Language = SaveLanguagesByName(cmbLanguage.Items[cmbLanguage.SelectedIndex].ToString()).ToString();
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ValidationDataLink.DatabaseField = SaveSelectFieldByName(cmbWebServiceSearchfield.Items[cmbWebServiceSearchfield.SelectedIndex].ToString());
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ValidationDataLink.CardMemory = SaveSelectCardFieldByName(cmbCarddataSelect.Items[cmbCarddataSelect.SelectedIndex].ToString());
                // The web service type may have just changed, so the search field's enabled state
                // is updated from the new value.
                ViewWsSearchFieldCombo();

                // Child editors copy their controls last, into the same working copy.
                smartCtrl.CopyFormToTmpConfig();
                easyCtrl.CopyFormToTmpConfig();
                marsCtrl.CopyFormToTmpConfig();
                cxoneCtrl.CopyFormToTmpConfig();
                displaySettings.CopyFormToTmpConfig();
                tftSettings.CopyFormToTmpConfig();
            }
        }

        /// <summary>
        /// Reads the web service type from the working copy, not from the combo box, so it shows
        /// the right state only after the config has been updated.
        /// </summary>
        private void ViewWsSearchFieldCombo()
        {
            if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).WebServiceConfig.WebServiceType == VELSATO.WebService.WebServiceTypes.UniCardServiceV2)
            {
                cmbWebServiceSearchfield.Enabled = true;
                lblWsSearchfield.Enabled = true;
            }
            else
            {
                cmbWebServiceSearchfield.Enabled = false;
                lblWsSearchfield.Enabled = false;
            }
        }

        /// <summary>
        /// Shows each non-empty entry of the recent-file list as the text of the menu item
        /// "HistItem" plus its 1-based position, and hides items whose entry is empty. Find returns
        /// an empty array for a name that does not exist, so every list slot needs a matching menu
        /// item; the designer defines five.
        /// </summary>
        private void UpdateFileHistory()
        {
            ToolStripItem[] SearchItem;
            for (int i = 0; i < (_AppConfig as XMLAppConfig).FileManager.LastFiles.Length; i++)
            {
                // The search is recursive, but the items sit directly in the Datei menu.
                SearchItem = Datei.DropDownItems.Find("HistItem" + (i + 1).ToString(), true);
                if (SearchItem[0] != null)
                {
                    if ((_AppConfig as XMLAppConfig).FileManager.LastFiles[i] != "")
                    {
                        SearchItem[0].Text = (_AppConfig as XMLAppConfig).FileManager.LastFiles[i];
                        SearchItem[0].Visible = true;
                    }
                    else
                    {
                        SearchItem[0].Text = "";
                        SearchItem[0].Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the question flag so the user is asked about unsaved edits first; a true result
        /// means the user cancelled, and nothing is opened.
        /// </summary>
        private void MenuOpen_Click(object sender, EventArgs e)
        {
            _ShowSaveQuestion = true;
            if (SaveDataAndGetClose())
            {
                return;
            }
            OpenDialog.Filter = OpenFileFilter;

            if (OpenDialog.ShowDialog() == DialogResult.OK)
            {
                // The test runs on the whole path, so a folder name containing "exe.config" also
                // routes to the converter.
                if (OpenDialog.FileName.Contains("exe.config"))
                {
                    LoadOldConfig();
                }
                else
                {
                    RetrieveFileData();
                    // Reading the file adds it to the recent list, so the menu is rebuilt.
                    UpdateFileHistory();
                }
            }
        }


        /// <summary>
        /// The menu item's text is the stored path, which the designer wires all five history items
        /// to use.
        /// </summary>
        private void HistItem_Click(object sender, EventArgs e)
        {
            _ShowSaveQuestion = true;
            if (SaveDataAndGetClose())
            {
                return;
            }

            ToolStripMenuItem sender_item = (ToolStripMenuItem)(sender);
            OpenDialog.FileName = sender_item.Text;
            // A path that no longer exists shows a localized error and leaves the current config
            // and form unchanged.
            if (File.Exists(OpenDialog.FileName))
            {
                if (OpenDialog.FileName.Contains("exe.config"))
                {
                    LoadOldConfig();
                }
                else
                {
                    RetrieveFileData();
                    UpdateFileHistory();
                }
            }
            else
            {
                MessageBox.Show(_ResMan.GetString("FileNotFoundError"));
            }
        }

        /// <summary>
        /// Creates an empty config after the user has decided about unsaved edits.
        /// </summary>
        private void MenuItemNew_Click(object sender, EventArgs e)
        {
            _ShowSaveQuestion = true;
            if (SaveDataAndGetClose())
            {
                return;
            }

            // "-" marks that no file is attached yet. The question flag stays set until the next
            // SaveDataAndGetClose, the file dialog until a file is saved, so a Save asks first and
            // offers a file dialog instead of writing to "-".
            OpenDialog.FileName = "-";
            _ShowSaveDialog = true;
            _ShowSaveQuestion = true;

            if (_AusweisConfig != null)
            {
                _AusweisConfig = null;
            }
            // A fresh default config becomes the reference, and the working copy is copied from
            // it, so DataChanged reports no change until the user edits something.
            _AusweisConfig = new VELSATO.Files.VELSATO_GlobalConfig();
            _AusweisConfigTmp.CopyData(_AusweisConfig);
            SetData();
        }

        /// <summary>
        /// Save As skips the question and forces the file dialog; AlwaysSave sends even an
        /// unchanged config through the save path.
        /// </summary>
        private void speichernUnterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _ShowSaveQuestion = false;
            _ShowSaveDialog = true;
            // The result is ignored, because there is no following action to abort.
            SaveDataAndGetClose(true);
        }

        /// <summary>
        /// Shows only the controls that fit the current config when a tab is entered. The indices
        /// follow the page order in _MainTab: 1 is the printer page, 2 the chip reader page, 3 the
        /// database page and 5 the display page. The layout is applied only on a tab change, so a
        /// new printer or reader type shows on the next visit to that tab.
        /// </summary>
        private void _MainTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (_MainTab.SelectedIndex)
            {
                case 1:         // ausweis
                    // The stored type is compared as a string with the enum name, which matches
                    // because CopyFormToTmpConfig stores the enum's ToString.
                    if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType == PrinterDispatcher.PrinterType.MARS.ToString())
                    {
                        // Moves whichever printer control is shown to the same top-left spot of
                        // the page.
                        marsCtrl.Left = 3;
                        marsCtrl.Top = 3;

                        easyCtrl.Visible = false;
                        marsCtrl.Visible = true;
                        smartCtrl.Visible = false;
                        cxoneCtrl.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType == PrinterDispatcher.PrinterType.SMART.ToString())
                    {
                        smartCtrl.Left = 3;
                        smartCtrl.Top = 3;

                        easyCtrl.Visible = false;
                        marsCtrl.Visible = false;
                        smartCtrl.Visible = true;
                        cxoneCtrl.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType == PrinterDispatcher.PrinterType.EasyPrinter.ToString())
                    {
                        easyCtrl.Left = 3;
                        easyCtrl.Top = 3;

                        easyCtrl.Visible = true;
                        marsCtrl.Visible = false;
                        smartCtrl.Visible = false;
                        cxoneCtrl.Visible = false;
                    }

                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType == PrinterDispatcher.PrinterType.CXone.ToString())
                    {
                        cxoneCtrl.Left = 3;
                        cxoneCtrl.Top = 3;

                        easyCtrl.Visible = false;
                        marsCtrl.Visible = false;
                        smartCtrl.Visible = false;
                        cxoneCtrl.Visible = true;
                    }
                    else
                    {
                        marsCtrl.Visible = false;
                        smartCtrl.Visible = false;
                        cxoneCtrl.Visible = false;
                    }
                    break;

                case 2:         // chipreader
                    // Each reader type shows its own combination of group boxes.
                    if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.TwnImitat.ToString())
                    {
                        // All tops are reset to 45 first, so the visible groups start from the
                        // same origin whatever the previous layout was.
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = true;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = false;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.TWN3ASK.ToString())
                    {
                        // The Legic group sits on top with the TWN3 group 5 pixels below it; with
                        // a Legic group 80 high, the TWN3 group's top becomes 45 + 80 + 5 = 130.
                        grpLegicTwn3.Top = 45 + grpLegic.Height + 5;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = true;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = true;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.TWN4MasterLegicPrime.ToString())
                    {
                        grpLegicTwn3.Top = 45 + grpLegic.Height + 5;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = true;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = true;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.LogITLegicPrime.ToString())
                    {
                        grpLegicTwn3.Top = 45 + grpLegic.Height + 5;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = true;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = true;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.LogITLegicASK.ToString())
                    {
                        grpLegicTwn3.Top = 45 + grpLegic.Height + 5;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = true;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = true;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.MIFARE.ToString())
                    {
                        // Mifare readers use only the Mifare group.
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = false;
                        grpMifare.Visible = true;
                        grpLegicTwn3.Visible = false;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.MIFAREASK.ToString())
                    {
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = false;
                        grpMifare.Visible = true;
                        grpLegicTwn3.Visible = false;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.LogITPassive.ToString())
                    {
                        // Only the TWN3 group is shown, at the top position.
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegicTwn3.Visible = true;
                        grpLegic.Visible = false;
                        grpMifare.Visible = false;
                        grpContactReaderPCSC.Visible = false;
                    }
                    else if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.ChipReaderType == ChipReaderTypes.ContactChip.ToString())
                    {
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegicTwn3.Visible = false;
                        grpLegic.Visible = false;
                        grpMifare.Visible = false;
                        grpContactReaderPCSC.Visible = true;
                    }
                    else
                    {
                        // An unknown reader type shows no reader group at all.
                        grpLegicTwn3.Top = 45;
                        grpLegic.Top = 45;
                        grpMifare.Top = 45;
                        grpContactReaderPCSC.Top = 45;

                        grpLegic.Visible = false;
                        grpMifare.Visible = false;
                        grpLegicTwn3.Visible = false;
                        grpContactReaderPCSC.Visible = false;
                    }
                    break;

                case 3:         // Datenbank/Mensa
                    // UseOdbc comes from the database type box through GetUseOdbc, so only the
                    // settings group for the chosen source is shown.
                    if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.UseOdbc)
                    {
                        grpOdbc.Visible = true;
                        grpWebService.Visible = false;
                        grpOdbc.Top = 10;
                    }
                    else
                    {
                        grpOdbc.Visible = false;
                        grpWebService.Visible = true;
                        grpWebService.Top = 10;
                    }
                    break;

                case 5:         // Display
                    // The TFT settings show only for an EasyPrinter with a user display of type
                    // TFT640x480x16. The is check comes first and short-circuits, so the casts
                    // after it never see null.
                    tftSettings.Visible = (_AusweisConfigTmp is VELSATO.Files.VELSATO_GlobalConfig)
                        && (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.PrinterType == PrinterDispatcher.PrinterType.EasyPrinter.ToString()
                        && (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).EasyConfig.UserDisplay
                        && (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).EasyConfig.UserDisplayType == PrinterDisplayTypes.TFT640x480x16;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Compares the selected text with the fixed entry "ODBC"; a box without a selection makes
        /// Items[-1] throw, which InitDatabaseTypesToComboBox prevents by selecting index 0.
        /// </summary>
        private bool GetUseOdbc()
        {
            return cmbDatabasetype.Items[cmbDatabasetype.SelectedIndex].ToString() == "ODBC";
        }

        /// <summary>
        /// For ClassVersion above 12, opens the font, color and position dialogs one after another.
        /// Each can be cancelled on its own, and the config is updated afterwards in any case, so
        /// the position dialog's result is kept. Older versions only pick a background color.
        /// </summary>
        private void btnFontColor_Click(object sender, EventArgs e)
        {
            if (_AusweisConfig.ClassVersion > 12)
            {
                if (fontDialog.ShowDialog() == DialogResult.OK)
                {
                    btnFontColor.Text = fontDialog.Font.Name;
                    btnFontColor.Font = fontDialog.Font;
                }

                // The color dialog starts from the FontColor field of the loaded config.
                Color FontColor = StringUtils.ConvertStringToColor((_AusweisConfig as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.FontColor);
                colorDialog.Color = FontColor;
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    btnFontColor.ForeColor = colorDialog.Color;
                }
                // The dialog keeps its Position, which CopyFormToTmpConfig reads next.
                _PositionDlg.ShowDialog();
                CopyFormToTmpConfig();
            }
            else
            {
                // ReSharper disable once UnusedVariable
                Color FontColor = StringUtils.ConvertStringToColor((_AusweisConfig as VELSATO.Files.VELSATO_GlobalConfig).ValidationAppConfig.FontColor);
                // Older configs keep only the color, shown as the button background.
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    btnFontColor.BackColor = colorDialog.Color;
                    CopyFormToTmpConfig();
                }
            }
        }

        /// <summary>
        /// Opens the image picker in the folder of the current path, with that file preselected.
        /// </summary>
        private void btnImage_Click(object sender, EventArgs e)
        {
            if (txtBackgroundImage.Text.Length == 0)
            {
                openImageFileDialog.InitialDirectory = "";
            }
            else
            {
                // GetFullPath resolves a relative path against the current directory first, so a
                // bare "bg.jpg" opens in that directory.
                openImageFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(txtBackgroundImage.Text));
            }
            openImageFileDialog.FileName = Path.GetFileName(txtBackgroundImage.Text);
            openImageFileDialog.Filter = OpenImageFileFilter;
            // Only OK changes the text; the TextChanged handler then copies it into the working
            // copy.
            if (openImageFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtBackgroundImage.Text = openImageFileDialog.FileName;
            }
        }

        /// <summary>
        /// This handler and the three below do the same thing; the designer wires them to every
        /// editable control, so every edit reaches the working copy at once.
        /// </summary>
        private void NumValuChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        private void TextEditChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        private void CheckChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        private void ComboChanged(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
        }

        /// <summary>
        /// Selects the entry that starts with the rate's digits, ignoring case. For 57600 that is
        /// "57600" at index 2; a rate that is not listed, such as 115200, selects index 0. An empty
        /// box gets no selection.
        /// </summary>
        private void SetBaudrateToComboBox(ComboBox cmb, Int32 Baudrate)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            int intIndex = cmb.FindString(Baudrate.ToString());
            if (intIndex >= 0)
            {
                cmb.SelectedIndex = intIndex;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Looks up "COM" plus the number, such as "COM4" for 4, by prefix; if it is not found the
        /// first port is selected, and an empty box gets no selection.
        /// </summary>
        private void SetComPortNrToComboBox(ComboBox cmb, int ComNr)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            int intIndex = cmb.FindString("COM" + ComNr);
            if (intIndex >= 0)
            {
                cmb.SelectedIndex = intIndex;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists the enum names in the order Enum.GetNames returns them and selects the first, so a
        /// selection always exists.
        /// </summary>
        private void InitPrinterTypesToComboBox()
        {
            cmbValidationPrinterType.Items.Clear();
            foreach (string PrinterType in Enum.GetNames(typeof(PrinterDispatcher.PrinterType)))
            {
                cmbValidationPrinterType.Items.Add(PrinterType);
            }
            cmbValidationPrinterType.SelectedIndex = 0;
        }

        /// <summary>
        /// Same pattern for web service types; the names must match what SaveWebServiceTypeByName
        /// parses.
        /// </summary>
        private void InitWebServiceTypesToComboBox()
        {
            cmbWebServiceType.Items.Clear();
            foreach (string WebServiceType in Enum.GetNames(typeof(WebServiceTypes)))
            {
                cmbWebServiceType.Items.Add(WebServiceType);
            }
            cmbWebServiceType.SelectedIndex = 0;
        }

        /// <summary>
        /// Takes the box as a parameter but is called only for the card data box.
        /// </summary>
        private void InitReaderDataSelectFieldsToComboBox(ComboBox cmb)
        {
            cmb.Items.Clear();
            foreach (string Desc in Enum.GetNames(typeof(ValidationDataField)))
            {
                cmb.Items.Add(Desc);
            }
            cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the search field box used for UniCardServiceV2 lookups.
        /// </summary>
        private void InitWebServiceSelectFieldsToComboBox()
        {
            cmbWebServiceSearchfield.Items.Clear();
            foreach (string WebServiceSearchfield in Enum.GetNames(typeof(CardByIDRequestType)))
            {
                cmbWebServiceSearchfield.Items.Add(WebServiceSearchfield);
            }
            cmbWebServiceSearchfield.SelectedIndex = 0;
        }


        /// <summary>
        /// Lists the Languages enum names; this is the validation app's language, not the culture
        /// of this form.
        /// </summary>
        private void InitLanguagesToComboBox()
        {
            cmbLanguage.Items.Clear();
            foreach (string Language in Enum.GetNames(typeof(Languages)))
            {
                cmbLanguage.Items.Add(Language);
            }
            cmbLanguage.SelectedIndex = 0;
        }


        /// <summary>
        /// Finds the index of the first item equal to the name, with case counting, by walking the
        /// list; a name that is not listed selects index 0, and an empty box is left as it is.
        /// </summary>
        private void SelectPrinterTypeByName(string Name)
        {
            if (cmbValidationPrinterType.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string PrinterType in cmbValidationPrinterType.Items)
            {
                if (PrinterType == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmbValidationPrinterType.SelectedIndex = intIndex;
            }
            else
            {
                cmbValidationPrinterType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enum.Parse ignores case but throws for any text that is not a member name; the combo
        /// items come from Enum.GetNames, so the selected text always parses.
        /// </summary>
        private PrinterDispatcher.PrinterType SavePrinterTypeByName(string Name)
        {
            return (PrinterDispatcher.PrinterType)Enum.Parse(typeof(PrinterDispatcher.PrinterType), Name, true);
        }

        /// <summary>
        /// Same parsing rule for the web service type.
        /// </summary>
        private WebServiceTypes SaveWebServiceTypeByName(string Name)
        {
            return (WebServiceTypes)Enum.Parse(typeof(WebServiceTypes), Name, true);
        }

        /// <summary>
        /// Same search as for printer types, falling back to index 0.
        /// </summary>
        private void SelectWebServiceTypeByName(string Name)
        {
            if (cmbWebServiceType.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string WebServiceType in cmbWebServiceType.Items)
            {
                if (WebServiceType == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmbWebServiceType.SelectedIndex = intIndex;
            }
            else
            {
                cmbWebServiceType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Parses a card memory field name; it throws on a name outside the enum.
        /// </summary>
        private ValidationDataField SaveSelectCardFieldByName(string Name)
        {
            return (ValidationDataField)Enum.Parse(typeof(ValidationDataField), Name, true);
        }


        /// <summary>
        /// Works on any combo box passed in; a name that is not listed selects index 0.
        /// </summary>
        private void SelectSelectCardFieldByName(ComboBox cmb, string Name)
        {
            if (cmb.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string CardField in cmb.Items)
            {
                if (CardField == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmb.SelectedIndex = intIndex;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Parses a search field name from the CardByIDRequestType enum.
        /// </summary>
        private CardByIDRequestType SaveSelectFieldByName(string Name)
        {
            return (CardByIDRequestType)Enum.Parse(typeof(CardByIDRequestType), Name, true);
        }

        /// <summary>
        /// Exact-match search in the search field box, falling back to index 0.
        /// </summary>
        private void SelectSelectFieldByName(string Name)
        {
            if (cmbWebServiceSearchfield.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string WebServiceSearchfield in cmbWebServiceSearchfield.Items)
            {
                if (WebServiceSearchfield == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmbWebServiceSearchfield.SelectedIndex = intIndex;
            }
            else
            {
                cmbWebServiceSearchfield.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Parses a language name from the Languages enum, ignoring case.
        /// </summary>
        private Languages SaveLanguagesByName(string Name)
        {
            return (Languages)Enum.Parse(typeof(Languages), Name, true);
        }

        /// <summary>
        /// Exact-match search in the language box, falling back to index 0.
        /// </summary>
        private void SelectLanguagesByName(string Name)
        {
            if (cmbLanguage.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string Language in cmbLanguage.Items)
            {
                if (Language == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmbLanguage.SelectedIndex = intIndex;
            }
            else
            {
                cmbLanguage.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The ChipReaderTypes names listed here are the strings that _MainTab_SelectedIndexChanged
        /// compares against.
        /// </summary>
        private void InitChipReaderTypesToComboBox()
        {
            cmbChipReaderType.Items.Clear();
            foreach (string Desc in Enum.GetNames(typeof(ChipReaderTypes)))
            {
                cmbChipReaderType.Items.Add(Desc);
            }
            cmbChipReaderType.SelectedIndex = 0;
        }

        /// <summary>
        /// Exact-match search in the reader type box, falling back to index 0.
        /// </summary>
        private void SelectChipReaderTypeByName(string Name)
        {
            if (cmbChipReaderType.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            bool found = false;
            foreach (string Desc in cmbChipReaderType.Items)
            {
                if (Desc == Name)
                {
                    found = true;
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            if (found)
            {
                cmbChipReaderType.SelectedIndex = intIndex;
            }
            else
            {
                cmbChipReaderType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Parses the reader type name; CopyFormToTmpConfig stores it back as a string through
        /// ToString.
        /// </summary>
        private ChipReaderTypes SaveChipReaderTypeByName(string Name)
        {
            return (ChipReaderTypes)Enum.Parse(typeof(ChipReaderTypes), Name, true);
        }


        /// <summary>
        /// The "ODBC" text is also what GetUseOdbc compares against, so both places must keep the
        /// same spelling.
        /// </summary>
        private void InitDatabaseTypesToComboBox()
        {
            cmbDatabasetype.Items.Clear();
            cmbDatabasetype.Items.Add("ODBC");
            cmbDatabasetype.Items.Add("Webservice");
            cmbDatabasetype.SelectedIndex = 0;
        }

        /// <summary>
        /// Counts items until the first exact match; it is called only with "ODBC" or "Webservice",
        /// which select index 0 or 1.
        /// </summary>
        private void SelectDatabaseTypeByName(string Name)
        {
            if (cmbDatabasetype.Items.Count == 0)
            {
                return;
            }

            int intIndex = 0;
            foreach (string Desc in cmbDatabasetype.Items)
            {
                if (Desc == Name)
                {
                    break;
                }
                else
                {
                    intIndex++;
                }
            }
            cmbDatabasetype.SelectedIndex = intIndex;
        }


        /// <summary>
        /// Uses the save dialog only to choose a log file path; nothing is written here.
        /// </summary>
        private void btnLog_Click(object sender, EventArgs e)
        {
            if (txtLogFile.Text.Length == 0)
            {
                SaveDialog.InitialDirectory = "";
            }
            else
            {
                // For a bare name such as "app.log", GetDirectoryName gives an empty string, so
                // the dialog opens in its default folder.
                SaveDialog.InitialDirectory = Path.GetDirectoryName(txtLogFile.Text);
            }
            SaveDialog.FileName = Path.GetFileName(txtLogFile.Text);
            SaveDialog.Filter = SaveLogFileFilter;
            if (SaveDialog.ShowDialog() == DialogResult.OK)
            {
                txtLogFile.Text = SaveDialog.FileName;
            }
        }


        /// <summary>
        /// Maps the UseOdbc flag onto the two entries of the database type box.
        /// </summary>
        private void SetSelectedDatabaseType()
        {
            if ((_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).OdbcConfig.UseOdbc)
            {
                SelectDatabaseTypeByName("ODBC");
            }
            else
            {
                SelectDatabaseTypeByName("Webservice");
            }
        }


        /// <summary>
        /// Stores the selected port and baud rate, for example "COM4" becomes 4 once the "COM" text
        /// is removed. Any exception, such as Items[-1] with no port selected or a port name that
        /// is not numeric, stores COM1 and 57600 instead.
        /// </summary>
        private void SaveLegicBaudrateAndComNr()
        {
            try
            {
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.PortNr = Convert.ToInt32(cmbLegicPort.Items[cmbLegicPort.SelectedIndex].ToString().Replace("COM", ""));
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.Baudrate = Convert.ToInt32(cmbLegicBaudrate.Items[cmbLegicBaudrate.SelectedIndex].ToString());
            }
            catch
            {
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.PortNr = 1;
                (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig).LegicConfig.Baudrate = 57600;
            }
        }

        // ReSharper disable once InconsistentNaming
        private string GetAppConfigPath()
        {
            // CommonAppDataPath ends with the product version folder; GetDirectoryName drops it,
            // so AppConfig.xml sits in the product folder and is shared by all versions.
            string Path = System.Windows.Forms.Application.CommonAppDataPath;
            Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), "AppConfig.xml");
            return Path;
        }

        /// <summary>
        /// Reads OpenDialog.FileName into the reference config and turns a non-zero result into an
        /// IOException for the shared catch. On success it adds the path to the recent list, copies
        /// the data into the working copy and refreshes the form. Any exception along the way shows
        /// a single localized error message.
        /// </summary>
        private void RetrieveFileData()
        {
            try
            {
                if (_AusweisConfig.ReadFromFile(OpenDialog.FileName) != 0)
                {
                    throw new IOException(OpenDialog.FileName);
                }
                (_AppConfig as XMLAppConfig).FileManager.AddFile(OpenDialog.FileName);
                _AusweisConfigTmp.CopyData(_AusweisConfig);
                SetData();
            }
            catch
            {
                MessageBox.Show(_ResMan.GetString("FileOpenError"));
            }
            // Cleared on success and on failure, because Main_Load can reach here at startup.
            _InInitialisation = false;
        }

        /// <summary>
        /// Sets the box to the value clamped to its range, for example 20 with a maximum of 15
        /// becomes 15.
        /// </summary>
        private void ProtectMinMaxNumBoxValue(UInt32 SollValue, NumericUpDown ctrl)
        {
            UInt32 Help = ((decimal)SollValue > ctrl.Maximum) ? (UInt32)ctrl.Maximum : SollValue;
            Help = ((decimal)Help < ctrl.Minimum) ? (UInt32)ctrl.Minimum : Help;
            ctrl.Value = Help;
        }

        /// <summary>
        /// True when the working copy differs from the config last loaded or saved.
        /// </summary>
        private bool DataChanged()
        {
            return _AusweisConfig.ConfigDifferent(_AusweisConfigTmp);
        }


        /// <summary>
        /// Converts an old-format file into the reference config and marks the form as having no
        /// file ("-"). The next save then asks for a new XML name instead of overwriting the old
        /// file, which stays in the recent list.
        /// </summary>
        private void LoadOldConfig()
        {
            (_AppConfig as XMLAppConfig).FileManager.AddFile(OpenDialog.FileName);
            ExeConfigConverter cnvt = new ExeConfigConverter();
            // Passed by ref, so the converter may replace the _AusweisConfig instance itself.
            cnvt.ConvertToGlobalConfig(OpenDialog.FileName, ref _AusweisConfig);
            cnvt = null;
            // The working copy follows the converted data, so DataChanged starts out false.
            _AusweisConfigTmp.CopyData(_AusweisConfig);
            OpenDialog.FileName = "-";
            _ShowSaveDialog = true;
            _ShowSaveQuestion = true;
            SetData();
            UpdateFileHistory();
        }

        /// <summary>
        /// Returns true when the caller's action, such as closing, opening or creating, must stop.
        /// With no change and no forced save it does nothing and returns false. Otherwise the
        /// answer is asked for, or taken as Yes. Yes saves through the file dialog or straight to
        /// the current path, No carries on without saving, and Cancel aborts.
        /// </summary>
        private bool SaveDataAndGetClose(bool AlwaysSave = false)
        {
            bool Abort = false;
            if (DataChanged() || AlwaysSave)
            {
                DialogResult dlgResult;
                if (_ShowSaveQuestion)
                {
                    dlgResult = MessageBox.Show(_ResMan.GetString("SaveSettings"), _ResMan.GetString("SettingsChanged"), MessageBoxButtons.YesNoCancel);
                }
                else
                {
                    dlgResult = DialogResult.Yes;
                }
                if (dlgResult == DialogResult.Yes)
                {
                    Abort = false;
                    if (_ShowSaveDialog)
                    {
                        // Starts the dialog without a preset folder.
                        SaveDialog.InitialDirectory = Path.GetFileName("");
                        SaveDialog.Filter = SaveFileFilter;
                        // Proposes the standard file name even when another file is open.
                        SaveDialog.FileName = "GlobalConfig.xml";
                        if (SaveDialog.ShowDialog() == DialogResult.OK)
                        {
                            // The chosen path becomes the current file, so later saves go there
                            // without a dialog.
                            OpenDialog.FileName = SaveDialog.FileName;
                            // Copies once more before writing, so control values are included even
                            // if a guard flag suppressed an earlier copy.
                            CopyFormToTmpConfig();
                            _AusweisConfigTmp.WriteToFile(OpenDialog.FileName);
                            // After the write the reference equals the working copy, so
                            // DataChanged is false until the next edit.
                            _AusweisConfig.CopyData(_AusweisConfigTmp);
                            SavedEvent();
                            // Updates the file name label to the new path.
                            SetData();
                        }
                        else
                        {
                            // Cancelling the file dialog counts as cancelling the caller's action.
                            Abort = true;
                        }
                    }
                    else
                    {
                        // Writes straight to the current path, which can be the GlobalConfig.Xml
                        // path remembered at startup even if that file did not exist.
                        CopyFormToTmpConfig();
                        _AusweisConfigTmp.WriteToFile(OpenDialog.FileName);
                        _AusweisConfig.CopyData(_AusweisConfigTmp);
                        SavedEvent();
                    }
                }
                else if (dlgResult == DialogResult.No)
                {
                    // Continues without saving; the caller's next load or close replaces the
                    // working copy's edits.
                    Abort = false;
                }
                else if (dlgResult == DialogResult.Cancel)
                {
                    Abort = true;
                }
            }
            // The question flag is cleared after every call, the save-dialog flag too unless no file
            // is attached ("-"): what New, Save As, closing or an old-format import request applies
            // to one save round only, but a file not yet saved keeps its dialog.
            _ShowSaveDialog = OpenDialog.FileName == "-";
            _ShowSaveQuestion = false;
            return Abort;
        }

        /// <summary>
        /// Shows the localized saved message and starts the timer that clears it.
        /// </summary>
        private void SavedEvent()
        {
            tslblStatus.Text = _ResMan.GetString("SettingsSaved");
            StartStatusErase();
        }

        /// <summary>
        /// The status message is cleared by the timer after 4000 ms, that is 4 seconds.
        /// </summary>
        private void StartStatusErase()
        {
            timerStatusErase.Interval = 4000;
            timerStatusErase.Enabled = true;
        }

        /// <summary>
        /// Uses the flags as they stand: the question appears only if an earlier New or import set
        /// it, and the return value is ignored.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            SaveDataAndGetClose();
        }

        /// <summary>
        /// Turns itself off on the first tick, so each message disappears once, 4 seconds after it
        /// was shown.
        /// </summary>
        private void timerStatusErase_Tick(object sender, EventArgs e)
        {
            timerStatusErase.Enabled = false;
            tslblStatus.Text = STD_TXT_IDLE;
        }

        /// <summary>
        /// The dialog edits the working copy directly, so its changes are picked up by DataChanged
        /// and saved with everything else.
        /// </summary>
        private void btnValidationAdminConfig_Click(object sender, EventArgs e)
        {
            dlgErrorManagement dlg = new dlgErrorManagement();
            dlg._ResMan = _ResMan;
            dlg.AusweisConfig = (_AusweisConfigTmp as VELSATO.Files.VELSATO_GlobalConfig);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Wired to the display tab's Validating event; it leaves e.Cancel unchanged, so leaving
        /// the tab is never blocked.
        /// </summary>
        private void tabDisplay_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
    }
}
