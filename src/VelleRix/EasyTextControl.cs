/*
 * Lets the user edit the easy-printer part of a VELSATO_GlobalConfig held by reference: erase
 * area, DD limits, port, display type, printer adjustments, and a list of printed text and image
 * entries. SetData loads the form from the config. Every control change event funnels into
 * CopyFormToTmpConfig, which writes the whole form back into the same object. The flags
 * _InInitialisation, _InSetData and _InShowData stop that write-back while code is filling
 * controls, so half-loaded values never reach the config. After each load or save, ShowAreas
 * redraws the selected area and the erase area on the cardCoordinates preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VELSATO.Interface;

namespace VelleRix
{
    /// <summary>
    /// Formular zur Einstellung der EasyPrinter
    /// </summary>
    public partial class EasyTextControl : UserControl
    {
        /// <summary>
        /// Added as the second-to-last port entry and matched in PortNameToView,
        /// SaveBaudrateAndComNr and cmbComNr_SelectedIndexChanged. For a network printer the stored
        /// PortName is this literal text, and the address goes into PortConfig.
        /// </summary>
        private const string strTCP_IP = "TCP/IP";
        /// <summary>
        /// Added as the last port entry. Selecting it hides both the baud rate list and the IP box,
        /// and saving leaves PortConfig as it was.
        /// </summary>
        private const string strFOLDERNAME = "PATH";

        /// <summary>
        /// True while SetData fills the form. CopyFormToTmpConfig returns at once in that time, so
        /// the control events raised by the load cannot write a mix of old and new values back.
        /// </summary>
        private bool _InSetData = false;
        /// <summary>
        /// True while ShowDataFromSelectedText loads one entry into a panel. Only
        /// SaveDataFromSelectedTextToTempConfig checks it, so all other settings are still written
        /// during that time.
        /// </summary>
        private bool _InShowData = false;
        /// <summary>
        /// Covers InitializeComponent and the list setup in the constructor. Their change events
        /// would otherwise reach CopyFormToTmpConfig before a config is assigned.
        /// </summary>
        private bool _InInitialisation;

        /// <summary>
        /// Only CopyFormToTmpConfig checks this for null. SetData and the add and delete buttons
        /// use it directly, so the owner must assign AusweisConfig before calling SetData.
        /// </summary>
        private VELSATO.Files.XMLConfig _AusweisConfigTmp;

        /// <summary>
        /// Read for the folder-port label, the duplicate-name warning and the print-condition
        /// tooltip, so the owner must assign it before those can run.
        /// </summary>
        public System.Resources.ResourceManager _ResMan;

        /// <summary>
        /// Pairs of display text and file pattern, separated by bars, giving three choices:
        /// bitmaps, JPEG files and all files.
        /// </summary>
        private const string OpenImageFileFilter = "Windows Bitmap|*.bmp|JPEG Image|*.jpg|All Files|*.*";

        /// <summary>
        /// EasyTextControl-Konstruktor
        /// </summary>
        public EasyTextControl()
        {
            // Set before InitializeComponent because the designer code and the list fills below
            // raise SelectedIndexChanged, CheckedChanged and ValueChanged handlers.
            _InInitialisation = true;
            InitializeComponent();

            cmbComNr.Items.Clear();
            // The port list is built in a fixed order: serial ports, then USB printers, then the
            // TCP/IP and PATH entries. The two fixed entries therefore always end the list.
            cmbComNr.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            string[] strUsbPrinters = UsbInterface.GetUsbPrintersArray(); //USB-Drucker hinzufügen
            // A null array adds no USB entries. The list then holds only the serial ports and the
            // two fixed entries.
            if (strUsbPrinters != null)
            {
                cmbComNr.Items.AddRange(strUsbPrinters);
            }
            cmbComNr.Items.Add(strTCP_IP);
            cmbComNr.Items.Add(strFOLDERNAME);
            // Selects the first entry that starts with COM1, or entry 0 if there is none. With no
            // serial or USB ports, entry 0 is TCP/IP.
            SetComPortNrToComboBox(cmbComNr, 1);

            cmbDisplayType.Items.Clear();
            // The display entries are the enum member names, so CopyFormToTmpConfig can parse the
            // selected text straight back with Enum.Parse.
            cmbDisplayType.Items.AddRange(Enum.GetNames(typeof(VELSATO.Printer.PrinterDisplayTypes)));

            // Replaces the designer's resource items with three fixed rates, with 57600 at index 2
            // as the default.
            cmbBaudrate.Items.Clear();
            cmbBaudrate.Items.Add("9600");
            cmbBaudrate.Items.Add("38400");
            cmbBaudrate.Items.Add("57600");
            cmbBaudrate.SelectedIndex = 2;
            // Uses the same lookup as PortConfigToView, which lands on index 2 again.
            SetBaudrateToComboBox(cmbBaudrate, 57600);
            InitCmbFontSize();
            InitCmbImgRotation();
            // Loads the card outline into the preview before any area is drawn on it.
            cardCoordinates.LoadEasyPrinterBorders();
            // Raises cmbDDType_SelectedIndexChanged, which sets the 0..99 ranges and enables all
            // five value pairs.
            cmbDDType.SelectedIndex = 0;
            _InInitialisation = false;
        }

        /// <summary>
        /// Ausweiskonfiguration
        /// </summary>
        public VELSATO.Files.XMLConfig AusweisConfig
        {
            get
            {
                return _AusweisConfigTmp;
            }
            set
            {
                // The config is held by reference, and every form change writes into it directly;
                // SetData loads the form from it. All members cast it to VELSATO_GlobalConfig,
                // so any other XMLConfig type fails with InvalidCastException.
                _AusweisConfigTmp = value;
            }
        }

        /// <summary>Fragt Daten auf dem Formular ab und speichert diese in der temporären Konfigurationsdatei
        /// </summary>
        public void SetData()
        {
            // From here on, CopyFormToTmpConfig returns at once, so the clamped values the
            // controls show are not written back yet. An out-of-range stored value stays in the
            // config until the next user edit saves the whole form.
            _InSetData = true;

            // Erase coordinates are clamped to the designer ranges, X 0..86 and Y 120..1150. A
            // stored EraseYStart of 100, for example, shows as 120.
            ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseXStart, numEraseXStart);
            ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseXEnd, numEraseXEnd);
            ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseYStart, numEraseYStart);
            ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseYEnd, numEraseYEnd);

            chkUseDD.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.UseDD;
            // The DD type is set before the limits because its handler switches numDD1Min and
            // numDD1Max between 0..99 and 0..1023, and the clamping below must use the right
            // range. A stored DD_Val1_Max of 500 stays 500 for a non-zero type but shows as 99
            // under type 0.
            cmbDDType.SelectedIndex = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Type;
            // The int limits are cast to uint before clamping. A negative stored limit becomes a
            // very large uint, so -1 shows as the maximum, 99 or 1023.
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val1_Min, numDD1Min);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val1_Max, numDD1Max);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val2_Min, numDD2Min);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val2_Max, numDD2Max);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val3_Min, numDD3Min);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val3_Max, numDD3Max);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val4_Min, numDD4Min);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val4_Max, numDD4Max);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val5_Min, numDD5Min);
            ProtectMinMaxNumBoxValue((uint)((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val5_Max, numDD5Max);

            //-------------------------------------Port
            PortConfigToView();
            // The port entry is chosen after the baud rate or address is loaded. Selecting it
            // raises cmbComNr_SelectedIndexChanged, which shows the baud rate list, the IP box or
            // neither, to fit that port kind.
            PortNameToView();
            //-------------------------------------
            InitCmbFieldSelection();
            // Mirrors CopyFormToTmpConfig, which stores Modern as UserDisplay false. A config with
            // UserDisplay false therefore always shows Modern, whatever UserDisplayType holds.
            if (((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplay)
            {
                try
                {
                    // The entry is matched by enum name. If the lookup throws, the catch selects
                    // Modern instead.
                    cmbDisplayType.SelectedIndex = cmbDisplayType.FindStringExact(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplayType.ToString());
                }
                catch
                {
                    cmbDisplayType.SelectedIndex = cmbDisplayType.FindStringExact(VELSATO.Printer.PrinterDisplayTypes.Modern.ToString());
                }
            }
            else
            {
                cmbDisplayType.SelectedIndex = cmbDisplayType.FindStringExact(VELSATO.Printer.PrinterDisplayTypes.Modern.ToString());
            }
            chkCardFromHopper.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.CardFromHopper;
            chkCardReaderInPeripherialPos.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ReaderInPeripherialPosition;
            //------------------------------------
            chkPrintEnergyOffset.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset;
            // The signed variant is needed because the energy offset range runs from -50 to 50. A
            // stored -80 shows as -50 and a stored 70 as 50.
            ProtectMinMaxNumBoxValueEx(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.PrintEnergyOffset, numPrintEnergyOffset);
            // Must come before the material selection, because it fills the list that
            // FindStringExact searches below.
            InitCmbMaterialSelection();
            chkTrwMaterialType.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedTRWMaterial;
            cmbTrwMaterialType.SelectedIndex = cmbTrwMaterialType.FindStringExact(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.TRWMaterial.ToString());
            chkWatchdogEnabledSpec.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled;
            chkWatchdogEnabled.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.WatchdogEnabled;
            chkEdgeErase.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.EdgeErase;
            // The check box is the inverse of the stored flag: it is checked when WindowsFont is
            // false, and only then is the print area group shown.
            chkWindowsFonts.Checked = !((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.WindowsFont;
            // Set here directly because CheckInternalFont changes the group only while the control
            // is visible, and SetData may run before that.
            grpPrintAreas.Visible = chkWindowsFonts.Checked;
            //------------------------------------
            ShowAreas();
            _InSetData = false;
        }

        /// <summary>
        /// Form -> TmpConfig
        /// </summary>
        public void CopyFormToTmpConfig()
        {
            // Every change raised by code while the controls are being filled lands here and is
            // dropped.
            if (_InInitialisation || _InSetData)
            {
                return;
            }

            // Nothing is saved until AusweisConfig is assigned. Each call writes the complete
            // form, not just the control that changed. The display and material steps below need a
            // selected item in cmbDisplayType and cmbTrwMaterialType.
            if (_AusweisConfigTmp != null)
            {
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseXStart = (uint)numEraseXStart.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseXEnd = (uint)numEraseXEnd.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseYStart = (uint)numEraseYStart.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.EraseYEnd = (uint)numEraseYEnd.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.UseDD = chkUseDD.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Type = cmbDDType.SelectedIndex;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val1_Min = (int)numDD1Min.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val1_Max = (int)numDD1Max.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val2_Min = (int)numDD2Min.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val2_Max = (int)numDD2Max.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val3_Min = (int)numDD3Min.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val3_Max = (int)numDD3Max.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val4_Min = (int)numDD4Min.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val4_Max = (int)numDD4Max.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val5_Min = (int)numDD5Min.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.DD_Settings.DD_Val5_Max = (int)numDD5Max.Value;
                //------------------------------------Port
                SaveBaudrateAndComNr();
                //------------------------------------Gueltigkeit           
                SaveDataFromSelectedTextToTempConfig();
                //-------------------------------------Display
                if (cmbDisplayType.SelectedItem.ToString() == VELSATO.Printer.PrinterDisplayTypes.Modern.ToString())
                {
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplay = false;
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplayType = VELSATO.Printer.PrinterDisplayTypes.Modern;
                }
                else
                {
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplay = true;
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.UserDisplayType = (VELSATO.Printer.PrinterDisplayTypes)Enum.Parse(typeof(VELSATO.Printer.PrinterDisplayTypes),
                                                                        cmbDisplayType.SelectedItem.ToString());
                }

                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.CardFromHopper = chkCardFromHopper.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ReaderInPeripherialPosition = chkCardReaderInPeripherialPos.Checked;
                // Runs after the selected entry has been saved, so the rotation flags ShowAreas
                // reads from the config already include the latest panel values.
                ShowAreas();
                //------------------------------------
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset = chkPrintEnergyOffset.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.PrintEnergyOffset = (int)numPrintEnergyOffset.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedTRWMaterial = chkTrwMaterialType.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.TRWMaterial = (VELSATO.Printer.TrwMaterialType)Enum.Parse(typeof(VELSATO.Printer.TrwMaterialType),
                                                                                    cmbTrwMaterialType.SelectedItem.ToString());
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled = chkWatchdogEnabledSpec.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.WatchdogEnabled = chkWatchdogEnabled.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.EdgeErase = chkEdgeErase.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PrinterSetting.WindowsFont = !chkWindowsFonts.Checked;
            }
        }

        /// <summary>
        /// Clamps an unsigned stored value into the control's Minimum..Maximum before assigning it,
        /// because a NumericUpDown throws ArgumentOutOfRangeException for a Value outside its
        /// range. With range 120..1150, 1200 becomes 1150 and 50 becomes 120. Assigning Value
        /// raises ValueChanged, so callers depend on the flags to keep that from saving.
        /// </summary>
        private void ProtectMinMaxNumBoxValue(uint SollValue, NumericUpDown ctrl)
        {
            uint TmpUint = SollValue > ctrl.Maximum ? (uint)ctrl.Maximum : SollValue;
            TmpUint = TmpUint < ctrl.Minimum ? (uint)ctrl.Minimum : TmpUint;
            ctrl.Value = TmpUint;
        }

        /// <summary>
        /// Signed form for controls with a negative minimum, such as the energy offset. With range
        /// -50..50, -80 becomes -50.
        /// </summary>
        private void ProtectMinMaxNumBoxValueEx(int SollValue, NumericUpDown ctrl)
        {
            int TmpInt = SollValue > (int)ctrl.Maximum ? (int)ctrl.Maximum : SollValue;
            TmpInt = TmpInt < (int)ctrl.Minimum ? (int)ctrl.Minimum : TmpInt;
            ctrl.Value = TmpInt;
        }

        /// <summary>
        /// Selects the entry equal to s, comparing strings exactly and with case. Callers pass a
        /// PrinterFonts value's ToString, which matches one of the names InitCmbFontSize added. An
        /// empty list leaves the selection as it is.
        /// </summary>
        private void SelectFontSizeByName(string s)
        {
            if (cmbFontSize.Items.Count == 0)
            {
                return;
            }

            int i = 0;
            foreach (string item in cmbFontSize.Items)
            {
                if (item == s)
                {
                    break;
                }

                i++;
            }

            cmbFontSize.SelectedIndex = i;
        }

        /// <summary>
        /// Fills the font list with every PrinterFonts name in enum order, so SaveFontSizeByName
        /// can parse the selection back.
        /// </summary>
        private void InitCmbFontSize()
        {
            cmbFontSize.Items.Clear();
            foreach (string strName in Enum.GetNames(typeof(VELSATO.Printer.PrinterFonts)))
            {
                cmbFontSize.Items.Add(strName);
            }

            cmbFontSize.SelectedIndex = 0;
        }

        /// <summary>
        /// Same search as SelectFontSizeByName, over the rotation names. The list is sorted, so the
        /// index found is the name's alphabetical position, not its enum value.
        /// </summary>
        private void SelectImgRotationByName(string s)
        {
            if (cmbImgRotation.Items.Count == 0)
            {
                return;
            }

            int i = 0;
            foreach (string item in cmbImgRotation.Items)
            {
                if (item == s)
                {
                    break;
                }

                i++;
            }

            cmbImgRotation.SelectedIndex = i;
        }

        /// <summary>
        /// Lists every RotateFlipType name. Several names share one value, for example
        /// RotateNoneFlipNone and Rotate180FlipXY, so a stored rotation reads back under whichever
        /// name ToString returns. The designer sets Sorted, so entry 0 is the alphabetically first
        /// name.
        /// </summary>
        private void InitCmbImgRotation()
        {
            this.cmbImgRotation.Items.Clear();
            foreach (string name in Enum.GetNames(typeof(RotateFlipType)))
            {
                this.cmbImgRotation.Items.Add(name);
            }

            this.cmbImgRotation.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the entry list. Index 0 is the validity text, index 1 the invalid text, then
        /// come the config's additional text fragments and image fragments as objects. These items
        /// are the same objects as in the config lists, so SaveDataFromSelectedTextToTempConfig
        /// edits the config in place.
        /// </summary>
        private void InitCmbFieldSelection()
        {
            cmbFieldSelection.Items.Clear();
            cmbFieldSelection.Items.Add("Gueltig Bis");
            cmbFieldSelection.Items.Add("Ungueltig");
            // If the config or one of its lists cannot be read, the empty catch keeps only the two
            // fixed entries.
            try
            {
                foreach (VELSATO.Files.EasyPrinterTextFragment element in ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.AdditionalText)
                {
                    cmbFieldSelection.Items.Add(element);
                }

                foreach (VELSATO.Files.EasyPrinterImageFragmet element in ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ImagesToPrint)
                {
                    cmbFieldSelection.Items.Add(element);
                }
            }
            catch
            {              
            }
            // Items.Clear reset the selection to -1, so this change raises
            // cmbFieldSelection_SelectedIndexChanged and loads the first entry.
            cmbFieldSelection.SelectedIndex = 0;
            ShowDataFromSelectedText();
        }

        /// <summary>
        /// Leaves the selection empty. SetData selects the stored material right after this call.
        /// </summary>
        private void InitCmbMaterialSelection()
        {
            cmbTrwMaterialType.Items.Clear();
            foreach (string name in Enum.GetNames(typeof(VELSATO.Printer.TrwMaterialType)))
            {
                cmbTrwMaterialType.Items.Add(name);
            }
        }

        /// <summary>
        /// Copies the selected entry into the matching panel. Entries 0 and 1 are read from
        /// ValidityText and InvalidText in the config. Later entries are read from the fragment
        /// object held as the list item.
        /// </summary>
        private void ShowDataFromSelectedText()
        {
            // While this is true, the control events raised below cannot copy the panel into the
            // entry being loaded. Otherwise setting numXPos would save the previous entry's YPos
            // and other fields into the new one.
            _InShowData = true;
            if (cmbFieldSelection.SelectedIndex == 0)
            {
                panTextFragment.Visible = true;
                panImageFragment.Visible = false;
                btnDelete.Enabled = false;
                ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.XPos, numXPos);
                ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.YPos, numYPos);
                chkLandscape.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.Landscape;
                chkRotate180Degrees.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.Rotate180Degrees;
                chkTextFromDatabase.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.SourceDB;
                txtFixtext.Text = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.FixText;
                SelectFontSizeByName(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.FontSize.ToString());
                txtPrintCondition.Text = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.PrintCondition;
            }
            else if (cmbFieldSelection.SelectedIndex == 1)
            {
                panTextFragment.Visible = true;
                panImageFragment.Visible = false;
                btnDelete.Enabled = false;
                ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.XPos, numXPos);
                ProtectMinMaxNumBoxValue(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.YPos, numYPos);
                chkLandscape.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.Landscape;
                chkRotate180Degrees.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.Rotate180Degrees;
                chkTextFromDatabase.Checked = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.SourceDB;
                txtFixtext.Text = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.FixText;
                SelectFontSizeByName(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.FontSize.ToString());
                txtPrintCondition.Text = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.PrintCondition;
            }
            else
            {
                // Only user-added fragments, from index 2 on, can be deleted.
                btnDelete.Enabled = true;
                if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterTextFragment)
                {
                    panTextFragment.Visible = true;
                    panImageFragment.Visible = false;
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).XPos, numXPos);
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).YPos, numYPos);
                    chkLandscape.Checked = ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Landscape;
                    chkRotate180Degrees.Checked = ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Rotate180Degrees;
                    chkTextFromDatabase.Checked = ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).SourceDB;
                    txtFixtext.Text = ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).FixText;
                    SelectFontSizeByName(((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).FontSize.ToString());
                    txtPrintCondition.Text = ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).PrintCondition;
                }
                else if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterImageFragmet)
                {
                    this.panTextFragment.Visible = false;
                    this.panImageFragment.Visible = true;
                    // The image panel takes the text panel's position, so switching between entry
                    // kinds swaps the two panels in the same spot.
                    this.panImageFragment.Left = panTextFragment.Left;
                    this.panImageFragment.Top = panTextFragment.Top;
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).XPos, numImgXPos);
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).YPos, numImgYPos);
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Width, numImgWidth);
                    ProtectMinMaxNumBoxValue(((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Height, numImgHeight);
                    chkImgDatabase.Checked = ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).SourceDB;
                    txtImgFilename.Text = ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Filename;
                    SelectImgRotationByName(((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Rotation.ToString());
                    txtImgPrintCondition.Text = ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).PrintCondition;
                }
            }

            // Redraws the preview for the entry just loaded.
            ShowAreas();
            _InShowData = false;
        }

        /// <summary>
        /// Clears the preview, then draws the selected entry's area and the erase area.
        /// </summary>
        private void ShowAreas()
        {
            // Nothing is selected yet, for example before SetData has filled the list, so nothing
            // is drawn.
            if (cmbFieldSelection.SelectedIndex == -1)
            {
                return;
            }

            cardCoordinates.Cleanup();

            if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterImageFragmet)
            {
                // An image is drawn as rotated if any text entry has Rotate180Degrees set, whether
                // the validity text, the invalid text or an additional fragment. These flags are
                // read from the config, not from the panel.
                bool bRotated = false;
                if (((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.Rotate180Degrees)
                {
                    bRotated = true;
                }

                if (((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.Rotate180Degrees)
                {
                    bRotated = true;
                }

                foreach (VELSATO.Files.EasyPrinterTextFragment item in ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.AdditionalText)
                {
                    if (item.Rotate180Degrees)
                    {
                        bRotated = true;
                    }
                }

                // The image rotation is parsed from the selected rotation name, as
                // SaveDataFromSelectedTextToTempConfig does.
                cardCoordinates.ShowImageAreaEasyPrinter((int)numImgXPos.Value, (int)numImgYPos.Value, (int)numImgWidth.Value, (int)numImgHeight.Value, GetImageRotationByName(cmbImgRotation.Items[cmbImgRotation.SelectedIndex].ToString()), bRotated);
            }
            else
            {
                cardCoordinates.ShowPrintAreaEasyPrinter((int)numXPos.Value, (int)numYPos.Value, chkRotate180Degrees.Checked, chkLandscape.Checked);
            }

            // The erase area takes the text panel's rotate and landscape boxes even while an image
            // entry is shown. It therefore follows the last text values loaded into that panel.
            cardCoordinates.ShowEraseAreaEasyPrinter((int)numEraseXStart.Value, (int)numEraseXEnd.Value, (int)numEraseYStart.Value, (int)numEraseYEnd.Value, chkRotate180Degrees.Checked, chkLandscape.Checked);
        }

        /// <summary>
        /// Called on every change through CopyFormToTmpConfig. The COM test is a substring test, so
        /// any port name that contains COM is treated as serial.
        /// </summary>
        private void SaveBaudrateAndComNr()
        {
            // An empty port selection (Items[-1] throws) ends in the catch below. That resets the
            // port to COM1 at 57600.
            try
            {
                // The kind of PortConfig written follows the port name just selected. A COM name
                // stores the baud rate and a TCP/IP name stores the address. Any other name, such
                // as USB or PATH, leaves PortConfig unchanged.
                // Name (also COM-Port etc.)
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortName = cmbComNr.Items[cmbComNr.SelectedIndex].ToString();
                // Konfiguration (also Baudrate etc.)
                if (cmbComNr.Items[cmbComNr.SelectedIndex].ToString().Contains("COM"))
                {
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortConfig = cmbBaudrate.Items[cmbBaudrate.SelectedIndex].ToString();
                }
                else if (cmbComNr.Items[cmbComNr.SelectedIndex].ToString().Contains(strTCP_IP))
                {
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortConfig = ipPrinter.Text;
                }
            }
            catch
            {
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortName = "COM1";
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortConfig = "57600";
            }
        }

        /// <summary>
        /// Writes the visible panel into the selected entry: indexes 0 and 1 go to ValidityText and
        /// InvalidText, and later entries go to the fragment object itself. Does nothing while an
        /// entry is being loaded or when nothing is selected.
        /// </summary>
        private void SaveDataFromSelectedTextToTempConfig()
        {
            if (_InShowData || cmbFieldSelection.SelectedIndex == -1)
            {
                return;
            }

            if (cmbFieldSelection.SelectedIndex == 0)
            {
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.XPos = (uint)numXPos.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.YPos = (uint)numYPos.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.Landscape = chkLandscape.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.Rotate180Degrees = chkRotate180Degrees.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.SourceDB = chkTextFromDatabase.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.FixText = txtFixtext.Text;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ValidityText.PrintCondition = txtPrintCondition.Text;
                return;
            }

            if (cmbFieldSelection.SelectedIndex == 1)
            {
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.XPos = (uint)numXPos.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.YPos = (uint)numYPos.Value;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.Landscape = chkLandscape.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.Rotate180Degrees = chkRotate180Degrees.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.SourceDB = chkTextFromDatabase.Checked;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.FixText = txtFixtext.Text;
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.InvalidText.PrintCondition = txtPrintCondition.Text;
                return;
            }

            // The list item is the same object as in AdditionalText, so the config changes without
            // any list update.
            if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterTextFragment)
            {
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).XPos = (uint)numXPos.Value;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).YPos = (uint)numYPos.Value;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Landscape = chkLandscape.Checked;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Rotate180Degrees = chkRotate180Degrees.Checked;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).SourceDB = chkTextFromDatabase.Checked;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).FixText = txtFixtext.Text;
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
                ((VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).PrintCondition = txtPrintCondition.Text;
                return;
            }

            // Image entries take their values from the image panel controls, not from numXPos and
            // numYPos.
            if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterImageFragmet)
            {
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).XPos = (uint)numImgXPos.Value;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).YPos = (uint)numImgYPos.Value;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Width = (uint)numImgWidth.Value;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Height = (uint)numImgHeight.Value;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).SourceDB = chkImgDatabase.Checked;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Filename = txtImgFilename.Text;
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).Rotation = GetImageRotationByName(cmbImgRotation.Items[cmbImgRotation.SelectedIndex].ToString());
                ((VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex]).PrintCondition = txtImgPrintCondition.Text;
            }
        }

        /// <summary>
        /// Parses the name without regard to case. A name that is not in PrinterFonts throws
        /// ArgumentException.
        /// </summary>
        private VELSATO.Printer.PrinterFonts SaveFontSizeByName(string Name)
        {
            return (VELSATO.Printer.PrinterFonts)Enum.Parse(typeof(VELSATO.Printer.PrinterFonts), Name, true);
        }

        /// <summary>
        /// Same case-insensitive parse for RotateFlipType. Names that share a value parse to that
        /// same value.
        /// </summary>
        private RotateFlipType GetImageRotationByName(string Name)
        {
            return (RotateFlipType)Enum.Parse(typeof(RotateFlipType), Name, true);
        }

        private void cmbFieldSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only loads the new entry and redraws. The previous entry needs no save here, because
            // each edit already saved it.
            ShowDataFromSelectedText();
        }

        /// <summary>
        /// Removes the selected fragment from its config list. Entries 0 and 1 are strings, so
        /// neither branch matches them, and the button is disabled for them.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterTextFragment)
            {
                VELSATO.Files.EasyPrinterTextFragment el = (VELSATO.Files.EasyPrinterTextFragment)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex];
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.AdditionalText.Remove(el);
            }
            else if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is VELSATO.Files.EasyPrinterImageFragmet)
            {
                VELSATO.Files.EasyPrinterImageFragmet el = (VELSATO.Files.EasyPrinterImageFragmet)cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex];
                ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ImagesToPrint.Remove(el);
            }

            // Reloads the whole form from the config, which rebuilds the list and selects the
            // first entry.
            SetData();
        }

        /// <summary>
        /// Asks for the new entry's kind, then takes the text typed into the entry combo as its
        /// name.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            FragmentTypDlg dlg = new FragmentTypDlg();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string name = cmbFieldSelection.Text;
                // A name equal to an existing entry is refused with a resource message. Typing
                // Ungueltig, for example, matches the fixed second entry.
                if (cmbFieldSelection.Items.Contains(name))
                {
                    MessageBox.Show(_ResMan.GetString("NewElementError"), _ResMan.GetString("WarningElement"));
                }
                else if (dlg.Type == FragmentTypDlg.Fragmentype.Imagefield)
                {
                    VELSATO.Files.EasyPrinterImageFragmet newImgFragment = new VELSATO.Files.EasyPrinterImageFragmet();
                    newImgFragment.Name = name;
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.ImagesToPrint.Add(newImgFragment);
                    // The new fragment keeps its constructor defaults. SetData rebuilds the list
                    // so it appears, with the first entry selected.
                    SetData();
                }
                else if (dlg.Type == FragmentTypDlg.Fragmentype.Textfield)
                {
                    VELSATO.Files.EasyPrinterTextFragment newStrFragment = new VELSATO.Files.EasyPrinterTextFragment();
                    newStrFragment.Name = name;
                    ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.AdditionalText.Add(newStrFragment);
                    SetData();
                }
            }

            // The dialog is disposed on every path, including Cancel.
            dlg.Dispose();
        }

        /// <summary>
        /// Selects the rate entry that starts with the given number. FindString is a
        /// case-insensitive prefix search: 38400 finds index 1, and a rate not in the list, such as
        /// 115200, falls back to index 0, which is 9600. An empty list ends with no selection.
        /// </summary>
        private void SetBaudrateToComboBox(ComboBox cmb, int Baudrate)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            int index = cmb.FindString(Baudrate.ToString());
            if (index >= 0)
            {
                cmb.SelectedIndex = index;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Same prefix search for COM plus the number: 3 finds the first entry that begins with
        /// COM3. Without a match, index 0 is selected.
        /// </summary>
        private void SetComPortNrToComboBox(ComboBox cmb, int ComNr)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            int index = cmb.FindString("COM" + ComNr.ToString());
            if (index >= 0)
            {
                cmb.SelectedIndex = index;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Selects the port entry for the stored PortName. The branches are tried in order, so a
        /// name containing COM anywhere takes the first branch.
        /// </summary>
        private void PortNameToView()
        {
            string strPortName = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortName;
            if (strPortName.Contains("COM"))
            // strPortName = 'COM1', 'COM2' ...            
            {
                // Drops the COM prefix, so COM3 becomes 3. The rest must be a number, or
                // Convert.ToInt16 throws FormatException.
                strPortName = strPortName.Substring(3);
                int i_ComPortNoIs = Convert.ToInt16(strPortName);
                SetComPortNrToComboBox(cmbComNr, i_ComPortNoIs);
            }
            else if (strPortName.Contains("USB"))
            // strPortName = 'USB:ST Micro 27340335343536300000', ...
            {
                // A USB name must match a list entry exactly. If that printer was not listed at
                // construction, index 0 is selected.
                int index = cmbComNr.Items.IndexOf(strPortName);
                if (index >= 0)
                {
                    cmbComNr.SelectedIndex = index;
                }
                else
                {
                    cmbComNr.SelectedIndex = 0;
                }
            }
            else if (strPortName.Contains(strTCP_IP))
            {
                // The constructor always adds this entry, so the lookup finds it.
                cmbComNr.SelectedIndex = cmbComNr.Items.IndexOf(strTCP_IP);
            }
            else if (strPortName.Contains(strFOLDERNAME))
            {
                cmbComNr.SelectedIndex = cmbComNr.Items.IndexOf(strFOLDERNAME);
            }
            //ansonsten nichts auf der GUI ändern!
        }

        /// <summary>
        /// Loads PortConfig into the input that fits the stored port kind: a baud rate for COM
        /// names and an address for TCP/IP. USB and PATH names load nothing.
        /// </summary>
        private void PortConfigToView()
        {
            string strPortName = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortName;
            if (strPortName.Contains("COM"))
            {
                int baud = ConvertStringToBaudrate(((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortConfig);
                SetBaudrateToComboBox(cmbBaudrate, baud);
            }
            else if (strPortName.Contains(strTCP_IP))
            {
                ipPrinter.Text = ((VELSATO.Files.VELSATO_GlobalConfig)_AusweisConfigTmp).EasyConfig.PortConfig;
            }
        }

        /// <summary>
        /// Returns the stored text as a number, or 57600 when the conversion throws, for example
        /// for "fast" or a value too large for int. A null string converts to 0 without throwing,
        /// and SetBaudrateToComboBox then maps that to entry 0.
        /// </summary>
        private int ConvertStringToBaudrate(string szBaudrate)
        {
            try
            {
                return Convert.ToInt32(szBaudrate);
            }
            catch
            {
                return 57600;
            }
        }

        #region FormValueChanged
        /// <summary>
        /// Every value, text, check and combo change on the form goes through these handlers into a
        /// full CopyFormToTmpConfig.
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

        // Nur wenn die grpPrinter-Gruppe aktiv ist - dann Areas zeichen
        private void grpPrinter_VisibleChanged(object sender, EventArgs e)
        {
            // Checks the visibility of the control itself, not of the group, and redraws the
            // preview when it is shown.
            if (this.Visible)
            {
                ShowAreas();
            }
        }
        #endregion

        private void EasyTextControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Switches the second port input to fit the chosen entry, then saves. TCP/IP shows the
        /// address box; PATH shows a resource label and no input; a USB: entry shows neither; every
        /// other name counts as serial and shows the baud rate list.
        /// </summary>
        private void cmbComNr_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbComNr.SelectedItem.ToString() == strTCP_IP)
            {
                lblPortConfig.Text = "IP-Adresse:";
                ipPrinter.Visible = true;
                cmbBaudrate.Visible = false;
            }
            else if (cmbComNr.SelectedItem.ToString() == strFOLDERNAME)
            {
                lblPortConfig.Text = _ResMan.GetString("AppFolderProperty");
                ipPrinter.Visible = false;
                cmbBaudrate.Visible = false;
            }
            else if (cmbComNr.SelectedItem.ToString().StartsWith("USB:"))
            {
                lblPortConfig.Text = "";
                ipPrinter.Visible = false;
                cmbBaudrate.Visible = false;
            }
            else
            {
                lblPortConfig.Text = "Baudrate:";
                ipPrinter.Visible = false;
                cmbBaudrate.Visible = true;
            }
            // Saves through the same path as other combo changes. During a load, the flags make
            // this call do nothing.
            this.ComboChanged(sender, e);
        }

        /// <summary>
        /// Opens the file dialog at the folder of the current file name. GetFullPath resolves a
        /// relative name against the process's current directory.
        /// </summary>
        private void btnImgFilename_Click(object sender, EventArgs e)
        {
            // Try setting the initial directory and filename based on what's currently in the textbox's Text property
            if (txtImgFilename.Text.Length == 0)
            {
                openImageFileDialog.InitialDirectory = "";
            }
            else
            {
                openImageFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(txtImgFilename.Text));
            }

            // An empty text gives an empty file name. Setting the text on OK raises
            // TextEditChanged, which saves the file name into the selected image fragment.
            openImageFileDialog.FileName = Path.GetFileName(txtImgFilename.Text);
            openImageFileDialog.Filter = OpenImageFileFilter;

            // show the dialog
            if (openImageFileDialog.ShowDialog() == DialogResult.OK)
            {
                // set the textbox's text to the selected path
                txtImgFilename.Text = openImageFileDialog.FileName;
            }
        }

        /// <summary>
        /// Type 0 uses all five value pairs, limited to 0..99. Any other type uses only pair 1,
        /// limited to 0..1023, and disables pairs 2 to 5. Lowering Maximum to 99 also lowers a
        /// larger current value, so switching back to type 0 turns 500 into 99.
        /// </summary>
        private void cmbDDType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbDDType.SelectedIndex == 0)
            {
                numDD1Min.Minimum = 0;
                numDD1Min.Maximum = 99;
                numDD1Max.Minimum = 0;
                numDD1Max.Maximum = 99;
                numDD2Max.Enabled = true;
                numDD3Max.Enabled = true;
                numDD4Max.Enabled = true;
                numDD5Max.Enabled = true;
                numDD2Min.Enabled = true;
                numDD3Min.Enabled = true;
                numDD4Min.Enabled = true;
                numDD5Min.Enabled = true;
            }
            else
            {
                numDD1Min.Minimum = 0;
                numDD1Min.Maximum = 1023;
                numDD1Max.Minimum = 0;
                numDD1Max.Maximum = 1023;
                numDD2Max.Enabled = false;
                numDD3Max.Enabled = false;
                numDD4Max.Enabled = false;
                numDD5Max.Enabled = false;
                numDD2Min.Enabled = false;
                numDD3Min.Enabled = false;
                numDD4Min.Enabled = false;
                numDD5Min.Enabled = false;
            }
            // Saves the new type together with any values the range change clamped.
            ComboChanged(sender, e);
        }

        private void txtPrintCondition_MouseHover(object sender, EventArgs e)
        {
            // Shows the help text from the resources on hover, using the designer's tooltip
            // timings of 500 ms delay and 8000 ms display.
            toolTip.Show(_ResMan.GetString("HelpPrintCondition"), txtPrintCondition);
        }

        private void txtPrintCondition_MouseLeave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Saves first, so WindowsFont is stored as the inverse of the box even while the control
        /// is hidden. The print area group is switched only while the control is visible; SetData
        /// sets the group itself.
        /// </summary>
        private void CheckInternalFont(object sender, EventArgs e)
        {
            CopyFormToTmpConfig();
            if (this.Visible)
            {
                grpPrintAreas.Visible = chkWindowsFonts.Checked;
            }
        }
    }
}
