/*
 * Edits the smart printer part of a configuration that is held as XMLConfig but always read
 * through a cast to VELSATO_GlobalConfig. The owner assigns AusweisConfig and calls SetData, which
 * pushes the stored values into the controls, rebuilds the field list and redraws the card
 * preview. Every later edit raises a change event that ends in CopyFormToTmpConfig, which writes
 * the whole form back into the same config object and redraws the preview. Two flags, _InSetData
 * and _InShowData, stop that write-back while values are being loaded into the controls. The field
 * combo always lists two fixed text entries first, then the additional text fragments, then the
 * image fragments, and the add and delete code relies on that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Resources;
using System.Windows.Forms;
using VELSATO.Files;
using VELSATO.Printer;


namespace VelleRix
{
    public partial class SmartTextControl : UserControl
    {

        #region "Constants"
        /// <summary>
        /// Pairs of description and pattern separated by '|', assigned to the open dialog each time
        /// the image file button is clicked.
        /// </summary>
        private const string OpenImageFileFilter = "Windows Bitmap|*.bmp|JPEG Image|*.jpg|All Files|*.*";
        #endregion

        #region "vars"
        /// <summary>
        /// controls data to form and is true when not user input
        /// </summary>
        private bool _InSetData = false;

        /// <summary>
        /// managed resource strings
        /// </summary>
        public ResourceManager _ResMan;

        /// <summary>
        /// true while data is loaded from datastruc
        /// </summary>
        private bool _InShowData = false;

        /// <summary>
        /// conig to edit
        /// </summary>
        private XMLConfig _AusweisConfigTmp;
        #endregion

        #region "Constructor"

        /// <summary>
        /// When this runs no config is assigned yet, so the change events raised below reach
        /// CopyFormToTmpConfig and stop at its null check.
        /// </summary>
        public SmartTextControl()
        {
            InitializeComponent();

            // The port list holds only the ports present on this machine, in the order
            // SerialPort.GetPortNames returns them, replacing any designer items; COM1 is
            // preselected if it exists, otherwise the first port, or no selection when the machine
            // has no ports.
            cmbSmartComNr.Items.Clear();
            cmbSmartComNr.Items.AddRange(SerialPort.GetPortNames());
            SetComPortNrToComboBox(cmbSmartComNr, 1);

            // The four resource items from the designer are replaced by three fixed rates, and
            // 57600 is preselected.
            cmbSmartBaudrate.Items.Clear();
            cmbSmartBaudrate.Items.Add("9600");
            cmbSmartBaudrate.Items.Add("38400");
            cmbSmartBaudrate.Items.Add("57600");
            cmbSmartBaudrate.SelectedIndex = 2;
            SetBaudrateToComboBox(cmbSmartBaudrate, 57600);

            // The item texts of both combos are enum member names, and they must stay so because
            // the save path turns them back into enum values with Enum.Parse.
            InitCmbFontSizeSmart();
            InitCmbImgRotation();

            cardCoordinatesSmart.LoadSmartBorders();
        }
        #endregion
        #region "properties"
        /// <summary>
        /// Setting this only stores the reference and does not touch the controls; call SetData
        /// afterwards. All edits are then written straight into the object the caller passed in.
        /// </summary>
        public XMLConfig AusweisConfig
        {
            get
            {
                return _AusweisConfigTmp;
            }
            set
            {
                _AusweisConfigTmp = value;
            }
        }

        #endregion

        #region "Control data"
        /// <summary>
        /// Copy data from structs to the controls in the form
        /// </summary>
        public void SetData()
        {
            // Assigning control values raises their change events; while this flag is true
            // CopyFormToTmpConfig returns at once, so half loaded controls are not written back
            // over the config. It is cleared again at the end of this method.
            _InSetData = true;
            // Values are clamped into each control's range because NumericUpDown throws when Value
            // is outside Minimum..Maximum. Example: a stored EraseYStart of 50 shows as 100; the
            // config keeps 50 until the next write-back.
            ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseXStart, numSmartEraseXStart);
            ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseXEnd, numSmartEraseXEnd);
            ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseYStart, numSmartEraseYStart);
            ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseYEnd, numSmartEraseYEnd);
            chkSmartUseDD.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.UseDD;
            // The DD values are int in the config and are cast to uint here, so a negative value
            // wraps to a large number and then clamps to the maximum: -1 becomes 4294967295 and is
            // shown as 99.
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val1_Min, numSmartDD1Min);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val1_Max, numSmartDD1Max);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val2_Min, numSmartDD2Min);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val2_Max, numSmartDD2Max);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val3_Min, numSmartDD3Min);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val3_Max, numSmartDD3Max);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val4_Min, numSmartDD4Min);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val4_Max, numSmartDD4Max);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val5_Min, numSmartDD5Min);
            ProtectMinMaxNumBoxValue((uint)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val5_Max, numSmartDD5Max);
            // Clamped inline in decimal, so a negative ChipReaderPos shows as the minimum 0
            // instead of wrapping, and anything above 999 shows as 999.
            numSmartChipreaderPosition.Value = Math.Min(numSmartChipreaderPosition.Maximum, Math.Max(numSmartChipreaderPosition.Minimum, (decimal)(_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ChipReaderPos));

            // Stored rates or ports that are not in the combos fall back to the first entry.
            SetBaudrateToComboBox(cmbSmartBaudrate, (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.Baudrate);
            SetComPortNrToComboBox(cmbSmartComNr, (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.PortNr);

            // Rebuilding the list always reselects the first fixed entry, so after adding or
            // deleting a fragment the editor shows that entry again.
            InitCmbFieldSelectionSmart();
            // When the group is hidden the drawing is left to grpSmartPrinter_VisibleChanged.
            if (grpSmartPrinter.Visible)
            {
                ShowAreas();
            }
            _InSetData = false;
        }
        /// <summary>
        /// copy from the controls of the form data to the structs
        /// </summary>
        public void CopyFormToTmpConfig()
        {
            // Returns while SetData is loading the controls, and the null check covers the events
            // raised before a config is assigned.
            if (_InSetData) { return; }
            // The casts below require the config to be an VELSATO_GlobalConfig. For any other type
            // as gives null and the property access throws.
            if (_AusweisConfigTmp != null)
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseXStart = (uint)numSmartEraseXStart.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseXEnd = (uint)numSmartEraseXEnd.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseYStart = (uint)numSmartEraseYStart.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.EraseYEnd = (uint)numSmartEraseYEnd.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.UseDD = chkSmartUseDD.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val1_Min = (int)numSmartDD1Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val1_Max = (int)numSmartDD1Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val2_Min = (int)numSmartDD2Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val2_Max = (int)numSmartDD2Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val3_Min = (int)numSmartDD3Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val3_Max = (int)numSmartDD3Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val4_Min = (int)numSmartDD4Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val4_Max = (int)numSmartDD4Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val5_Min = (int)numSmartDD5Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.DD_Settings.DD_Val5_Max = (int)numSmartDD5Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ChipReaderPos = (int)numSmartChipreaderPosition.Value;
                // Port and rate are written on every change, not only when a combo changes.
                SaveBaudrateAndComNr();
                // Only the fields of the entry currently selected in the field combo are written;
                // that method returns on its own while a field is being loaded.
                SaveDataFromSelectedSmartTextToTempConfig();
                if (grpSmartPrinter.Visible)
                {
                    ShowAreas();
                }
            }
        }

        /// <summary>
        /// The uint is compared with the decimal bounds, and the result is always inside the
        /// control's range. Example: 1000 with Maximum 990 gives 990; 20 with Minimum 100 gives
        /// 100.
        /// </summary>
        private void ProtectMinMaxNumBoxValue(uint SollValue, NumericUpDown ctrl)
        {
            uint SetVal = SollValue > ctrl.Maximum ? (uint)ctrl.Maximum : SollValue;
            SetVal = SetVal < ctrl.Minimum ? (uint)ctrl.Minimum : SetVal;
            ctrl.Value = SetVal;

        }

        /// <summary>
        /// s must equal one of the items exactly; when none matches, Index ends at Items.Count,
        /// which is out of range for SelectedIndex.
        /// </summary>
        private void SelectFontSizeByName(string s)
        {
            // With an empty combo the current selection is left untouched.
            if (cmbFontSize.Items.Count == 0)
            { return; }
            int Index = 0;
            foreach (string Name in cmbFontSize.Items)
            {
                if (Name == s)
                {
                    break;
                }
                Index++;
            }
            cmbFontSize.SelectedIndex = Index;
        }

        /// <summary>
        /// One item per PrinterFonts name, in the order Enum.GetNames returns them; the first one
        /// is the default selection.
        /// </summary>
        private void InitCmbFontSizeSmart()
        {
            cmbFontSize.Items.Clear();
            foreach (string s in Enum.GetNames(typeof(PrinterFonts)))
            {
                cmbFontSize.Items.Add(s);
            }
            cmbFontSize.SelectedIndex = 0;
        }

        /// <summary>
        /// init combo box for field to edit
        /// </summary>
        private void InitCmbFieldSelectionSmart()
        {
            // The two fixed entries are plain strings and map to ValidityText and InvalidText; the
            // fragments are added as the objects themselves, so the save code edits those
            // instances in place.
            cmbFieldSelection.Items.Clear();
            cmbFieldSelection.Items.Add("Gueltig Bis");
            cmbFieldSelection.Items.Add("Ungueltig");
            // Any exception while reading the lists is swallowed, leaving only the two fixed
            // entries.
            try
            {
                // Text fragments must come before image fragments; btnDelete_Click derives list
                // positions from this order.
                foreach (SmartTextFragment fragment in (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.AdditionalText)
                {
                    cmbFieldSelection.Items.Add(fragment);
                }
                foreach (SmartPrinterImageFragmet fragment in (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ImagesToPrint)
                {
                    cmbFieldSelection.Items.Add(fragment);
                }
            }
            catch { }
            // Clear resets the selection to -1, so choosing index 0 here raises
            // SelectedIndexChanged; the call below also loads that entry's values.
            cmbFieldSelection.SelectedIndex = 0;

            ShowDataFromSelectedSmartText();
        }

        private void InitCmbImgRotation()
        {
            cmbImgRotation.Items.Clear();
            foreach (string s in Enum.GetNames(typeof(System.Drawing.RotateFlipType)))
            {
                cmbImgRotation.Items.Add(s);
            }
            cmbImgRotation.SelectedIndex = 0;
        }

        /// <summary>
        /// Show the the data of the selected print field, depends on internal structs
        /// </summary>
        private void ShowDataFromSelectedSmartText()
        {
            // Loading a field sets several controls one after another, and each raises a change
            // event. Without this flag the first event would save every control into the new field
            // while the rest still hold the previous field's values.
            _InShowData = true;
            // Index 0 edits ValidityText and index 1 edits InvalidText. For these two the print
            // condition box is neither loaded nor saved, so it keeps whatever was shown before.
            if (cmbFieldSelection.SelectedIndex == 0)
            {
                panTextFragment.Visible = true;
                panImageFragment.Visible = false;
                //Gueltig Bis
                btnDelete.Enabled = false;
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.XPos, numXPos);
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.YPos, numYPos);
                chkLandscape.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.Landscape;
                chkRotate180Degrees.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.Rotate180Degrees;
                chkTextFromDatabase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.SourceDB;
                txtFixtext.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.FixText;
                SelectFontSizeByName((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.FontSize.ToString());
            }
            else if (cmbFieldSelection.SelectedIndex == 1)
            {
                panTextFragment.Visible = true;
                panImageFragment.Visible = false;
                //ungueltig
                btnDelete.Enabled = false;
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.XPos, numXPos);
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.YPos, numYPos);
                chkLandscape.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.Landscape;
                chkRotate180Degrees.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.Rotate180Degrees;
                chkTextFromDatabase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.SourceDB;
                txtFixtext.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.FixText;
                SelectFontSizeByName((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.FontSize.ToString());
            }
            else
            {
                // Only fragment entries can be deleted; the two fixed entries disable the button.
                btnDelete.Enabled = true;
                // Entries after the two fixed ones are fragment objects, and their type decides
                // which panel is shown.
                if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartTextFragment)
                {
                    // a additional text field is selected
                    panTextFragment.Visible = true;
                    panImageFragment.Visible = false;

                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).XPos, numXPos);
                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).YPos, numYPos);
                    chkLandscape.Checked = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).Landscape;
                    chkRotate180Degrees.Checked = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).Rotate180Degrees;
                    chkTextFromDatabase.Checked = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).SourceDB;
                    txtFixtext.Text = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).FixText;
                    SelectFontSizeByName((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).FontSize.ToString());
                    txtPrintCondition.Text = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).PrintCondition;
                }
                else if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartPrinterImageFragmet)
                {
                    //image part of the card 
                    panTextFragment.Visible = false;
                    panImageFragment.Visible = true;
                    // The image panel is moved onto the text panel's position so both editors
                    // appear in the same place.
                    panImageFragment.Left = panTextFragment.Left;
                    panImageFragment.Top = panTextFragment.Top;

                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).XPos, numImgXPos);
                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).YPos, numImgYPos);
                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Width, numImgWidth);
                    ProtectMinMaxNumBoxValue((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Height, numImgHeight);
                    chkImgDatabase.Checked = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).SourceDB;
                    txtImgFilename.Text = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Filename;
                    SelectImgRotationByName((cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Rotation.ToString());
                    txtImgPrintCondition.Text = (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).PrintCondition;
                }
            }
            // Redraws the preview from the values just loaded.
            ShowAreas();
            _InShowData = false;
        }

        /// <summary>
        /// Same lookup as SelectFontSizeByName. Several RotateFlipType names share a value and
        /// ToString yields only one of them, so the combo may show a different name than the one
        /// picked, for the same rotation.
        /// </summary>
        private void SelectImgRotationByName(string s)
        {
            if (cmbImgRotation.Items.Count == 0)
            { return; }
            int Index = 0;
            foreach (string Name in cmbImgRotation.Items)
            {
                if (Name == s)
                {
                    break;
                }
                Index++;
            }
            cmbImgRotation.SelectedIndex = Index;
        }

        /// <summary>
        /// Clears the preview and draws the area of the selected field, then the erase area on top
        /// of it.
        /// </summary>
        private void ShowAreas()
        {
            cardCoordinatesSmart.Cleanup();
            // The index check covers a combo with no selection, where Items[-1] would throw.
            if (cmbFieldSelection.SelectedIndex >= 0 && cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartPrinterImageFragmet)
            {
                // The image preview is turned when any text on the card is turned: the validity
                // text, the invalid text or any additional text fragment.
                bool rotate180 = false;
                if ((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.Rotate180Degrees) { rotate180 = true; }
                if ((_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.Rotate180Degrees) { rotate180 = true; }
                foreach (SmartTextFragment fragment in (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.AdditionalText)
                {
                    if (fragment.Rotate180Degrees) { rotate180 = true; }
                }
                // Needs a selection in the rotation combo; the constructor selects its first item.
                cardCoordinatesSmart.ShowImageAreaSmart((int)numImgXPos.Value,
                                                        (int)numImgYPos.Value,
                                                        (int)numImgWidth.Value,
                                                        (int)numImgHeight.Value,
                                                        GetImageRotationByName(cmbImgRotation.Items[cmbImgRotation.SelectedIndex].ToString()),
                                                        rotate180);
            }
            else
            {
                // Used for the two fixed entries and the text fragments, read from the text
                // panel's controls.
                cardCoordinatesSmart.ShowPrintAreaSmart((int)numXPos.Value, (int)numYPos.Value, chkRotate180Degrees.Checked, chkLandscape.Checked);
            }
            // Always drawn with the text panel's rotate and landscape boxes, even when an image
            // field is selected and those boxes still hold the values of the last text shown.
            cardCoordinatesSmart.ShowEraseAreaSmart((int)numSmartEraseXStart.Value,
                                                    (int)numSmartEraseXEnd.Value,
                                                    (int)numSmartEraseYStart.Value,
                                                    (int)numSmartEraseYEnd.Value,
                                                    chkRotate180Degrees.Checked,
                                                    chkLandscape.Checked);
        }
        #endregion
        #region "data save"
        /// <summary>
        /// Saves the baudrate and the com number at the structs
        /// </summary>
        private void SaveBaudrateAndComNr()
        {
            // The port number is the item text without "COM", so "COM3" becomes 3. If anything
            // fails, for example no port is selected so Items[-1] throws, or the text is not a
            // number, both values are reset to port 1 and 57600.
            try
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.PortNr = Convert.ToInt32(cmbSmartComNr.Items[cmbSmartComNr.SelectedIndex].ToString().Replace("COM", ""));
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.Baudrate = Convert.ToInt32(cmbSmartBaudrate.Items[cmbSmartBaudrate.SelectedIndex].ToString());
            }
            catch
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.PortNr = 1;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.Baudrate = 57600;
            }
        }

        /// <summary>
        /// save the data of the visible common fields to the structs
        /// </summary>
        private void SaveDataFromSelectedSmartTextToTempConfig()
        {
            // Returns while a field is being loaded into the controls.
            if (_InShowData) { return; }
            // Writes the shared text controls into ValidityText, InvalidText or the selected
            // fragment, matching the index mapping used when loading.
            if (cmbFieldSelection.SelectedIndex == 0)
            {
                //Gueltig Bis
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.XPos = (uint)numXPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.YPos = (uint)numYPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.Landscape = chkLandscape.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.Rotate180Degrees = chkRotate180Degrees.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.SourceDB = chkTextFromDatabase.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.FixText = txtFixtext.Text;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ValidityText.FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
            }
            else if (cmbFieldSelection.SelectedIndex == 1)
            {
                //ungueltig
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.XPos = (uint)numXPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.YPos = (uint)numYPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.Landscape = chkLandscape.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.Rotate180Degrees = chkRotate180Degrees.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.SourceDB = chkTextFromDatabase.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.FixText = txtFixtext.Text;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.InvalidText.FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
            }
            else
            {
                // an additional text fragment
                if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartTextFragment)
                {
                    //textfragment
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).XPos = (uint)numXPos.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).YPos = (uint)numYPos.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).Landscape = chkLandscape.Checked;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).Rotate180Degrees = chkRotate180Degrees.Checked;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).SourceDB = chkTextFromDatabase.Checked;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).FixText = txtFixtext.Text;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).FontSize = SaveFontSizeByName(cmbFontSize.Items[cmbFontSize.SelectedIndex].ToString());
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartTextFragment).PrintCondition = txtPrintCondition.Text;
                }
                else if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartPrinterImageFragmet)
                {
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).XPos = (uint)numImgXPos.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).YPos = (uint)numImgYPos.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Width = (uint)numImgWidth.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Height = (uint)numImgHeight.Value;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).SourceDB = chkImgDatabase.Checked;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Filename = txtImgFilename.Text;
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).Rotation = GetImageRotationByName(cmbImgRotation.Items[cmbImgRotation.SelectedIndex].ToString());
                    (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] as SmartPrinterImageFragmet).PrintCondition = txtImgPrintCondition.Text;
                }
            }
        }
        #endregion

        /// <summary>
        /// Case-insensitive parse of a rotation combo item; a name that is not a RotateFlipType
        /// member throws.
        /// </summary>
        private System.Drawing.RotateFlipType GetImageRotationByName(string Name)
        {
            return (System.Drawing.RotateFlipType)Enum.Parse(typeof(System.Drawing.RotateFlipType), Name, true);
        }

        /// <summary>
        /// Case-insensitive parse of a font combo item back into PrinterFonts; an unknown name
        /// throws.
        /// </summary>
        private PrinterFonts SaveFontSizeByName(string Name)
        {
            return (PrinterFonts)Enum.Parse(typeof(PrinterFonts), Name, true);
        }

        /// <summary>
        /// Loads the newly selected entry into the controls and redraws the preview.
        /// </summary>
        private void cmbSmartFieldSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowDataFromSelectedSmartText();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Combo positions map to list indexes by skipping the two fixed entries and then the
            // text fragments. Example: with 3 text fragments, combo index 6 removes
            // ImagesToPrint[1] and combo index 3 removes AdditionalText[1].
            if (cmbFieldSelection.Items[cmbFieldSelection.SelectedIndex] is SmartPrinterImageFragmet)
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ImagesToPrint.RemoveAt(cmbFieldSelection.SelectedIndex - 2 - (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.AdditionalText.Count);
            }
            else
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.AdditionalText.RemoveAt(cmbFieldSelection.SelectedIndex - 2);
            }
            // Rebuilds the combo from the changed lists and reselects the first fixed entry.
            SetData();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The dialog only chooses whether a text field or an image field is created.
            FragmentTypDlg FragDlg = new FragmentTypDlg();
            if (FragDlg.ShowDialog() == DialogResult.OK)
            {
                // The new name is whatever stands in the editable field combo, typed or the
                // currently shown entry.
                string FieldName = cmbFieldSelection.Text;
                // Contains compares with each item through Equals; the fixed entries are strings,
                // so typing one of their names is rejected. _ResMan must have been set by the
                // owner before this runs.
                if (cmbFieldSelection.Items.Contains(FieldName))
                {
                    MessageBox.Show(_ResMan.GetString("NewElementError"),
                              _ResMan.GetString("WarningElement"));
                }
                else if (FragDlg.Type == FragmentTypDlg.Fragmentype.Imagefield)
                {
                    // The new fragment starts with its default values; SetData clamps them into
                    // the controls' ranges when it is shown.
                    SmartPrinterImageFragmet NewFieldImage = new SmartPrinterImageFragmet();
                    NewFieldImage.Name = FieldName;
                    (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.ImagesToPrint.Add(NewFieldImage);
                    SetData();
                }
                else if (FragDlg.Type == FragmentTypDlg.Fragmentype.Textfield)
                {
                    SmartTextFragment NewText = new SmartTextFragment();
                    NewText.Name = FieldName;
                    (_AusweisConfigTmp as VELSATO_GlobalConfig).SmartConfig.AdditionalText.Add(NewText);
                    SetData();
                }
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            FragDlg.Dispose();
        }

        /// <summary>
        /// set the baudrate to the combo box from the structs
        /// </summary>
        /// <param name="cmb">combobox to show the baudrate</param>
        /// <param name="Baudrate">baudrate to show in the combo box</param>
        private void SetBaudrateToComboBox(ComboBox cmb, int Baudrate)
        {
            // An empty combo ends with no selection.
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }
            // FindString finds the first item that starts with the text, ignoring case. Example:
            // 38400 selects index 1; a rate such as 115200 is not found and selects 9600.
            int Index = cmb.FindString(Baudrate.ToString());
            if (Index >= 0)
            {
                cmb.SelectedIndex = Index;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// set the com port number to the combo box from the structs
        /// </summary>
        /// <param name="cmb">combobox to show the com port</param>
        /// <param name="ComNr">com port number ( without com )</param>
        private void SetComPortNrToComboBox(ComboBox cmb, int ComNr)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }
            // Ports are matched by the text "COM" plus the number, so 3 searches "COM3"; an
            // unknown port selects the first entry.
            int Index = cmb.FindString("COM" + ComNr.ToString());
            if (Index >= 0)
            {
                cmb.SelectedIndex = Index;
            }
            else
            {
                cmb.SelectedIndex = 0;
            }
        }
        #region "change events"
        /// <summary>
        /// Every change event ends here, so each keystroke or click writes the whole form back into
        /// the config and redraws the preview.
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
        #endregion
        #region "chipreader page"
        private void btnImgFilename_Click(object sender, EventArgs e)
        {
            // With no file name the dialog opens in its default folder; otherwise in the folder of
            // the current file, a relative name being resolved against the current working
            // directory.
            if (txtImgFilename.Text.Length == 0)
            {
                openImageFileDialog.InitialDirectory = "";
            }
            else
            {
                openImageFileDialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(txtImgFilename.Text));
            }
            openImageFileDialog.FileName = Path.GetFileName(txtImgFilename.Text);
            openImageFileDialog.Filter = OpenImageFileFilter;
            // Setting the text raises TextChanged, which stores the new file name in the selected
            // image fragment.
            if (openImageFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtImgFilename.Text = openImageFileDialog.FileName;
            }
        }
        #endregion
        #region "event handling"
        /// <summary>
        /// Fires on the group's visibility change but tests this control's own Visible property
        /// before redrawing the preview.
        /// </summary>
        private void grpSmartPrinter_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                ShowAreas();
            }
        }
        #endregion
    }
}
