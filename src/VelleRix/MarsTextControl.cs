/*
 * Edits the Mars section of the configuration: four erase bounds that belong to the whole section,
 * plus print settings (position, orientation, zoom, pitch, fixed text, database-source flag) for
 * one selected text entry. Combo index 0 maps to ValidityText, index 1 to InvalidText, and index n
 * from 2 up to AdditionalText[n-2]. Data flows in through SetData, InitCmbFieldSelectionMars and
 * ShowDataFromSelectedMarsText, and flows out on every control event through CopyFormToTmpConfig
 * and SaveDataFromSelectedMarsTextToTempConfig. The _InSetData and _InShowData flags stop the
 * control writes made during loading from being written back, and after either direction the card
 * preview is redrawn while the group is visible.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Resources;

using VELSATO.Files;

namespace VelleRix
{
    public partial class MarsTextControl : UserControl
    {
        /// <summary>
        /// True only while SetData runs, so CopyFormToTmpConfig ignores the change events that
        /// SetData's own control writes raise.
        /// </summary>
        private bool _InSetData;
        /// <summary>
        /// True while ShowDataFromSelectedMarsText fills the controls; during that time
        /// SaveDataFromSelectedMarsTextToTempConfig returns at once.
        /// </summary>
        private bool _InShowData;
        /// <summary>
        /// Supplies the caption and text of the duplicate-name warning in
        /// btnMarsAddTxtFragment_Click, so it must be assigned before that handler can reach the
        /// warning.
        /// </summary>
        public ResourceManager _ResMan;

        /// <summary>
        /// Working copy that every edit writes into. It must be an VELSATO_GlobalConfig and must be
        /// assigned before SetData or any control event runs.
        /// </summary>
        private XMLConfig _AusweisConfigTmp;
        /// <summary>
        /// Hands out and replaces the same working-copy reference; assigning does not refresh the
        /// controls, so call SetData afterwards.
        /// </summary>
        public XMLConfig AusweisConfig
        {
            get { return _AusweisConfigTmp; }
            set { _AusweisConfigTmp = value; }
        }


        public MarsTextControl()
        {
            // Must run first, because it creates cardCoordinatesMars, which the next line uses.
            InitializeComponent();
            cardCoordinatesMars.LoadMarsBorders();
        }


        /// <summary>
        /// Loads the erase bounds, rebuilds the entry list, shows the first entry and redraws. The
        /// add and delete handlers also call it, so after either one the selection is back at index
        /// 0.
        /// </summary>
        public void SetData()
        {
            _InSetData = true;
            // Only the box is limited. If EraseYEnd holds 600, the box shows 575 while the config
            // keeps 600 until the next edit writes all four boxes back.
            ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseXStart, numEraseXStart);
            ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseXEnd, numEraseXEnd);
            ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseYStart, numEraseYStart);
            ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseYEnd, numEraseYEnd);

            InitCmbFieldSelectionMars();

            // Visible is also false while any parent is hidden; drawing is then left to
            // MarsTextControl_VisibleChanged.
            if (grpMarsPrinter.Visible)
            {
                MarsShowAreas();
            }
            _InSetData = false;
        }


        /// <summary>
        /// Writes every control back, not only the one that changed: first the four erase bounds,
        /// then the per-text fields of the selected entry, then the preview.
        /// </summary>
        public void CopyFormToTmpConfig()
        {
            // Without this guard, each erase box set in SetData would write half-loaded bounds,
            // and the per-text controls would be saved into whatever entry the combo selected
            // before the list was rebuilt.
            if (_InSetData) return;

            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseXStart = (uint)numEraseXStart.Value;
            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseXEnd = (uint)numEraseXEnd.Value;
            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseYStart = (uint)numEraseYStart.Value;
            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.EraseYEnd = (uint)numEraseYEnd.Value;

            SaveDataFromSelectedMarsTextToTempConfig();

            if (grpMarsPrinter.Visible)
            {
                MarsShowAreas();
            }
        }


        /// <summary>
        /// Sets the box to SollValue limited to its range. For example, 600 on a
        /// Y box with Maximum 575 becomes 575, and an X position of 50 becomes 38.
        /// </summary>
        private void ProtectMinMaxNumBoxValue(uint SollValue, NumericUpDown ctrl)
        {
            // Caps at Maximum. The next line tests the original SollValue, not temp, so a value
            // below Minimum always ends as Minimum.
            uint temp = (SollValue > ctrl.Maximum) ? (uint)ctrl.Maximum : SollValue;
            // These boxes keep the default Minimum of 0, and a uint is never below 0, so this line
            // only changes the result if a Minimum is raised.
            temp = (SollValue < ctrl.Minimum) ? (uint)ctrl.Minimum : temp;
            ctrl.Value = temp;
        }


        /// <summary>
        /// Uses the same index-to-entry mapping as ShowDataFromSelectedMarsText; the two must stay
        /// in step.
        /// </summary>
        private void SaveDataFromSelectedMarsTextToTempConfig()
        {
            // While an entry is being loaded, the controls hold a mix of old and new values.
            // Saving then would write that mix into the newly selected entry.
            if (_InShowData) return;

            if (cmbMarsFieldSelection.SelectedIndex == 0)
            {
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.XPos = (uint)numXPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.YPos = (uint)numYPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.Landscape = chkLandscape.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.Rotate180Degrees = chkRotate180.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.SourceDB = chkMarsTextFromDb.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.FixText = txtMarsFixtext.Text;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextXZoom = (uint)numXZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextYZoom = (uint)numYZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextPitch = (uint)numPitch.Value;
            }
            else if (cmbMarsFieldSelection.SelectedIndex == 1)
            {
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.XPos = (uint)numXPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.YPos = (uint)numYPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.Landscape = chkLandscape.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.Rotate180Degrees = chkRotate180.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.SourceDB = chkMarsTextFromDb.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.FixText = txtMarsFixtext.Text;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextXZoom = (uint)numXZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextYZoom = (uint)numYZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextPitch = (uint)numPitch.Value;
            }
            else
            {
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].XPos = (uint)numXPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].YPos = (uint)numYPos.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].Landscape = chkLandscape.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].Rotate180Degrees = chkRotate180.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].SourceDB = chkMarsTextFromDb.Checked;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].FixText = txtMarsFixtext.Text;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextXZoom = (uint)numXZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextYZoom = (uint)numYZoom.Value;
                ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextPitch = (uint)numPitch.Value;
            }
        }


        /// <summary>
        /// Cleanup clears the earlier drawing, so the preview shows only the selected entry's print
        /// area and the erase area. The 180-degree flag applies to both areas, and the landscape
        /// flag only to the print area.
        /// </summary>
        private void MarsShowAreas()
        {
            cardCoordinatesMars.Cleanup();
            cardCoordinatesMars.ShowPrintAreaMars((int)numXPos.Value, (int)numYPos.Value, chkRotate180.Checked, chkLandscape.Checked);
            cardCoordinatesMars.ShowEraseAreaMars((int)numEraseXStart.Value, (int)numEraseXEnd.Value, (int)numEraseYStart.Value, (int)numEraseYEnd.Value, chkRotate180.Checked);
        }



        private void btnMarsAddTxtFragment_Click(object sender, EventArgs e)
        {
            // The name is whatever was typed into the combo's edit field.
            string txt = cmbMarsFieldSelection.Text;

            // Items.Contains compares the strings exactly, so a name differing only in case is
            // accepted, and the two fixed names are rejected too.
            if (cmbMarsFieldSelection.Items.Contains(txt))
            {
                MessageBox.Show(_ResMan.GetString("NewElementError"), _ResMan.GetString("WarningElement"));
                return;
            }

            MarsTextFragment tempFragment = new MarsTextFragment();
            tempFragment.Name = txt;

            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText.Add(tempFragment);

            // Rebuilds the list with the new name at the end but selects index 0, so the new entry
            // must be picked before it can be edited.
            SetData();
        }


        /// <summary>
        /// ShowDataFromSelectedMarsText enables this button only for index 2 or more, so
        /// SelectedIndex-2 is an AdditionalText position; for example, index 3 removes
        /// AdditionalText[1].
        /// </summary>
        private void btnMarsDeleteTxtFragment_Click(object sender, EventArgs e)
        {
            ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText.RemoveAt(cmbMarsFieldSelection.SelectedIndex-2);
            SetData();
        }


        /// <summary>
        /// Only loads the newly selected entry. The previous entry needs no save here, because
        /// every edit event already wrote it.
        /// </summary>
        private void cmbMarsFieldSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowDataFromSelectedMarsText();
        }


        /// <summary>
        /// The numeric, text and check handlers all take the same path: CopyFormToTmpConfig
        /// rewrites all settings from the controls.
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
        /// The two fixed entries come first, so AdditionalText[i] always sits at combo index i+2,
        /// which is what both the save and show mappings rely on.
        /// </summary>
        private void InitCmbFieldSelectionMars()
        {
            cmbMarsFieldSelection.Items.Clear();

            cmbMarsFieldSelection.Items.Add("Gueltig Bis");
            cmbMarsFieldSelection.Items.Add("Ungueltig");

            foreach (MarsTextFragment elem in ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText)
            {
                cmbMarsFieldSelection.Items.Add(elem.Name);
            }

            // Items.Clear leaves no selection, so this selects the first fixed entry.
            cmbMarsFieldSelection.SelectedIndex = 0;
            ShowDataFromSelectedMarsText();
        }


        /// <summary>
        /// Fills the shared controls from the selected entry, limited to each box's range. The
        /// delete button is disabled for the two fixed entries.
        /// </summary>
        private void ShowDataFromSelectedMarsText()
        {
            _InShowData = true;
            if (cmbMarsFieldSelection.SelectedIndex == 0)
            {
                btnMarsDeleteTxtFragment.Enabled = false;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.XPos, numXPos);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.YPos, numYPos);
                chkLandscape.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.Landscape;
                chkRotate180.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.Rotate180Degrees;
                chkMarsTextFromDb.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.SourceDB;
                txtMarsFixtext.Text = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.FixText;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextXZoom, numXZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextYZoom, numYZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.ValidityText.TextPitch, numPitch);
            }
            else if (cmbMarsFieldSelection.SelectedIndex == 1)
            {
                btnMarsDeleteTxtFragment.Enabled = false;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.XPos, numXPos);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.YPos, numYPos);
                chkLandscape.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.Landscape;
                chkRotate180.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.Rotate180Degrees;
                chkMarsTextFromDb.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.SourceDB;
                txtMarsFixtext.Text = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.FixText;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextXZoom, numXZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextYZoom, numYZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.InvalidText.TextPitch, numPitch);
            }
            else
            {
                // Only entries from AdditionalText can be removed.
                btnMarsDeleteTxtFragment.Enabled = true;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].XPos, numXPos);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].YPos, numYPos);
                chkLandscape.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].Landscape;
                chkRotate180.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].Rotate180Degrees;
                chkMarsTextFromDb.Checked = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].SourceDB;
                txtMarsFixtext.Text = ((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].FixText;
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextXZoom, numXZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextYZoom, numYZoom);
                ProtectMinMaxNumBoxValue(((VELSATO_GlobalConfig)_AusweisConfigTmp).MarsConfig.AdditionalText[cmbMarsFieldSelection.SelectedIndex - 2].TextPitch, numPitch);
            }
            _InShowData = false;
        }


        /// <summary>
        /// Drawing is skipped while the group is hidden, so the preview is redrawn from the current
        /// controls each time the control becomes visible.
        /// </summary>
        private void MarsTextControl_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                MarsShowAreas();
            }
        }
    }
}
