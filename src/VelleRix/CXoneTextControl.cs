/*
 * Edits the card printer settings held in a VELSATO_GlobalConfig: the erase rectangle, five
 * min/max tuning pairs, partial erase, the serial or TCP/IP port, and the placement and font of
 * the validity text, the invalid text and a list of additional texts. The owner assigns
 * AusweisConfig and then calls SetData, which copies the config into the controls while a guard
 * flag blocks write-back. After that, a change on any numeric box, check box, text box, font or
 * baud combo, or port combo runs CopyFormToTmpConfig. It writes all fields back into the same
 * config object and redraws the card preview. The text fields show one entry at a time, chosen in
 * cmbFieldSelection. Add and Delete change the AdditionalText list and reload the whole form
 * through SetData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Data;
using System.Windows.Forms;
using VELSATO.Files;
using System.IO.Ports;
using VELSATO.Printer;
using System.Resources;

namespace VelleRix
{
    /// <summary>
    /// Settings panel for the printer's erase area, erase tuning values, text placement and port.
    /// Every edit is written straight into the config object set through AusweisConfig.
    /// </summary>
    public class CXoneTextControl : UserControl
    {
        #region Controls

        /// <summary>
        /// Container for designer components. Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Outer box holding every input of the panel. Its VisibleChanged event redraws the
        /// preview.
        /// </summary>
        private System.Windows.Forms.GroupBox grpPrinter;
        /// <summary>
        /// Preview surface. The constructor loads the printer borders into it, and ShowAreas clears
        /// it and draws the print and erase rectangles on it.
        /// </summary>
        private CardCoordinates cardCoordinates;
        /// <summary>
        /// Holds the baud rates filled in by the constructor. It is shown only while the selected
        /// port is not "TCP/IP".
        /// </summary>
        private System.Windows.Forms.ComboBox cmbBaudrate;
        /// <summary>
        /// Its text is switched between the IP and baud rate captions by
        /// cmbComNr_SelectedIndexChanged.
        /// </summary>
        private System.Windows.Forms.Label lblPortConfig;
        /// <summary>
        /// Port list filled from the system's serial port names. Its selection decides which
        /// PortConfig input is visible.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbComNr;
        private System.Windows.Forms.Label label38;

        #endregion

        /// <summary>
        /// Standard dispose pattern: the managed components are released only when disposing is
        /// true, and the base class always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Komponenten Designer

        /// <summary>
        /// Builds the child controls, applies the localized texts and layout from the resources,
        /// sets the numeric ranges and wires the change events. Nearly every edit control is routed
        /// to a handler that ends in CopyFormToTmpConfig. The BeginInit/EndInit pairs delay the
        /// numeric boxes' value checks until all properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CXoneTextControl));
            this.grpPrinter = new System.Windows.Forms.GroupBox();
            this.chkPartialErase = new System.Windows.Forms.CheckBox();
            this.ipPrinter = new System.Windows.Forms.MaskedTextBox();
            this.cmbBaudrate = new System.Windows.Forms.ComboBox();
            this.lblPortConfig = new System.Windows.Forms.Label();
            this.cmbComNr = new System.Windows.Forms.ComboBox();
            this.label38 = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cmbFieldSelection = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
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
            this.groupBox7 = new System.Windows.Forms.GroupBox();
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
            this.cardCoordinates = new VelleRix.CardCoordinates();
            this.grpPrinter.SuspendLayout();
            this.groupBox8.SuspendLayout();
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
            resources.ApplyResources(this.grpPrinter, "grpPrinter");
            this.grpPrinter.Controls.Add(this.chkPartialErase);
            this.grpPrinter.Controls.Add(this.ipPrinter);
            this.grpPrinter.Controls.Add(this.cardCoordinates);
            this.grpPrinter.Controls.Add(this.cmbBaudrate);
            this.grpPrinter.Controls.Add(this.lblPortConfig);
            this.grpPrinter.Controls.Add(this.cmbComNr);
            this.grpPrinter.Controls.Add(this.label38);
            this.grpPrinter.Controls.Add(this.groupBox8);
            this.grpPrinter.Controls.Add(this.groupBox7);
            this.grpPrinter.Controls.Add(this.label23);
            this.grpPrinter.Controls.Add(this.numEraseXStart);
            this.grpPrinter.Controls.Add(this.numEraseYEnd);
            this.grpPrinter.Controls.Add(this.label26);
            this.grpPrinter.Controls.Add(this.label24);
            this.grpPrinter.Controls.Add(this.numEraseXEnd);
            this.grpPrinter.Controls.Add(this.numEraseYStart);
            this.grpPrinter.Controls.Add(this.label25);
            this.grpPrinter.Name = "grpPrinter";
            this.grpPrinter.TabStop = false;
            this.grpPrinter.VisibleChanged += new System.EventHandler(this.grpPrinter_VisibleChanged);
            // 
            // chkPartialErase
            // 
            resources.ApplyResources(this.chkPartialErase, "chkPartialErase");
            this.chkPartialErase.Name = "chkPartialErase";
            this.chkPartialErase.UseVisualStyleBackColor = true;
            this.chkPartialErase.CheckedChanged += new System.EventHandler(this.CheckChanged);
            // 
            // ipPrinter
            // 
            resources.ApplyResources(this.ipPrinter, "ipPrinter");
            this.ipPrinter.Name = "ipPrinter";
            this.ipPrinter.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            this.ipPrinter.TextChanged += new System.EventHandler(this.TextEditChanged);
            // 
            // cmbBaudrate
            // 
            resources.ApplyResources(this.cmbBaudrate, "cmbBaudrate");
            this.cmbBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudrate.FormattingEnabled = true;
            this.cmbBaudrate.Items.AddRange(new object[] {
            resources.GetString("cmbBaudrate.Items"),
            resources.GetString("cmbBaudrate.Items1"),
            resources.GetString("cmbBaudrate.Items2"),
            resources.GetString("cmbBaudrate.Items3")});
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
            resources.ApplyResources(this.cmbComNr, "cmbComNr");
            this.cmbComNr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbComNr.FormattingEnabled = true;
            this.cmbComNr.Name = "cmbComNr";
            this.cmbComNr.SelectedIndexChanged += new System.EventHandler(this.cmbComNr_SelectedIndexChanged);
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // groupBox8
            // 
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Controls.Add(this.btnDelete);
            this.groupBox8.Controls.Add(this.btnAdd);
            this.groupBox8.Controls.Add(this.cmbFieldSelection);
            this.groupBox8.Controls.Add(this.label28);
            this.groupBox8.Controls.Add(this.txtFixtext);
            this.groupBox8.Controls.Add(this.label27);
            this.groupBox8.Controls.Add(this.chkTextFromDatabase);
            this.groupBox8.Controls.Add(this.cmbFontSize);
            this.groupBox8.Controls.Add(this.label29);
            this.groupBox8.Controls.Add(this.chkRotate180Degrees);
            this.groupBox8.Controls.Add(this.label30);
            this.groupBox8.Controls.Add(this.numYPos);
            this.groupBox8.Controls.Add(this.label31);
            this.groupBox8.Controls.Add(this.numXPos);
            this.groupBox8.Controls.Add(this.chkLandscape);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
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
            this.cmbFieldSelection.SelectedIndexChanged += new System.EventHandler(this.cmbFieldSelection_SelectedIndexChanged);
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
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
            resources.ApplyResources(this.cmbFontSize, "cmbFontSize");
            this.cmbFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFontSize.FormattingEnabled = true;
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
            this.numYPos.Maximum = new decimal(new int[] {
            999,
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
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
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
            // groupBox7
            // 
            resources.ApplyResources(this.groupBox7, "groupBox7");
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
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // numDD5Max
            // 
            resources.ApplyResources(this.numDD5Max, "numDD5Max");
            this.numDD5Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numDD5Max.Name = "numDD5Max";
            this.numDD5Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD4Max
            // 
            resources.ApplyResources(this.numDD4Max, "numDD4Max");
            this.numDD4Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numDD4Max.Name = "numDD4Max";
            this.numDD4Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD3Max
            // 
            resources.ApplyResources(this.numDD3Max, "numDD3Max");
            this.numDD3Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numDD3Max.Name = "numDD3Max";
            this.numDD3Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD2Max
            // 
            resources.ApplyResources(this.numDD2Max, "numDD2Max");
            this.numDD2Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numDD2Max.Name = "numDD2Max";
            this.numDD2Max.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numDD1Max
            // 
            resources.ApplyResources(this.numDD1Max, "numDD1Max");
            this.numDD1Max.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numDD5Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numDD4Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numDD3Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numDD2Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numDD1Min.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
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
            this.numEraseXStart.Maximum = new decimal(new int[] {
            72,
            0,
            0,
            0});
            this.numEraseXStart.Name = "numEraseXStart";
            this.numEraseXStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numEraseYEnd
            // 
            resources.ApplyResources(this.numEraseYEnd, "numEraseYEnd");
            this.numEraseYEnd.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numEraseYEnd.Name = "numEraseYEnd";
            this.numEraseYEnd.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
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
            this.numEraseXEnd.Maximum = new decimal(new int[] {
            72,
            0,
            0,
            0});
            this.numEraseXEnd.Name = "numEraseXEnd";
            this.numEraseXEnd.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // numEraseYStart
            // 
            resources.ApplyResources(this.numEraseYStart, "numEraseYStart");
            this.numEraseYStart.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numEraseYStart.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numEraseYStart.Name = "numEraseYStart";
            this.numEraseYStart.Value = new decimal(new int[] {
            130,
            0,
            0,
            0});
            this.numEraseYStart.ValueChanged += new System.EventHandler(this.NumValuChanged);
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // cardCoordinates
            // 
            resources.ApplyResources(this.cardCoordinates, "cardCoordinates");
            this.cardCoordinates.BackColor = System.Drawing.Color.White;
            this.cardCoordinates.Name = "cardCoordinates";
            // 
            // CXoneTextControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpPrinter);
            this.Name = "CXoneTextControl";
            this.Load += new System.EventHandler(this.EasyTextControl_Load);
            this.grpPrinter.ResumeLayout(false);
            this.grpPrinter.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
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

        public CXoneTextControl()
        {
            // Stays set until the constructor ends. The designer code and the combo setup below
            // fire change events, and CopyFormToTmpConfig must ignore them while no config is
            // attached yet.
            _InInitialisation = true;

            // Runs while _InInitialisation is true. The default values set here, such as numYPos
            // 120, fire ValueChanged, which CopyFormToTmpConfig ignores.
            InitializeComponent();

            // Replaces any items the designer or resources put into the port list.
            this.cmbComNr.Items.Clear();
            // Only serial port names are listed here, in the order the system returns them. With
            // no ports the list is empty and the selection stays -1.
            this.cmbComNr.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // Selects the first name starting with "COM1", otherwise the first port. With no ports
            // the selection is -1. A changed selection fires cmbComNr_SelectedIndexChanged, which
            // toggles the port inputs but saves nothing yet.
            SetComPortNrToComboBox(cmbComNr, 1);

            // Drops the four resource items added in InitializeComponent, so only the three rates
            // below remain.
            this.cmbBaudrate.Items.Clear();
            this.cmbBaudrate.Items.Add("9600");
            this.cmbBaudrate.Items.Add("38400");
            this.cmbBaudrate.Items.Add("57600");
            // Index 2 is 57600 in this list. The call below selects the same entry by text.
            this.cmbBaudrate.SelectedIndex = 2;

            // Matches "57600" by prefix and selects index 2 again. Any other rate missing from the
            // list falls back to index 0.
            SetBaudrateToComboBox(cmbBaudrate, 57600);

            // Fills the font list from PrinterFonts and selects its first name.
            InitCmbFontSize();

            // Loads the card borders before any area is drawn on the preview.
            this.cardCoordinates.LoadCXonePrinterBorders();

            // From here on, change events write into _AusweisConfigTmp. Until AusweisConfig is
            // assigned, CopyFormToTmpConfig finds null and writes nothing.
            _InInitialisation = false;
        }

        /// <summary>
        /// The object must be an VELSATO_GlobalConfig, because every access casts it with "as".
        /// Setting it does not refresh the fields; call SetData afterwards.
        /// </summary>
        public XMLConfig AusweisConfig
        {
            // Returns the same object that was assigned. Edits go into it directly, with no copy
            // made here.
            get { return _AusweisConfigTmp; }
            set { this._AusweisConfigTmp = value; }
        }

        /// <summary>
        /// Werte aus dem übergebenen System in die Edit-Felder speichern
        /// </summary>
        public void SetData()
        {
            // Each field set below fires a change event. This flag stops CopyFormToTmpConfig from
            // writing a half-loaded form back into the config, e.g. a new X start stored together
            // with the old Y end.
            _InSetData = true;

            // Values are clamped to the control's range because NumericUpDown.Value rejects values
            // outside Minimum..Maximum. A stored EraseYStart of 50 is shown as 100. The clamped
            // value reaches the config only with the next edit.
            ProtectMinMaxNumBoxValue(((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseXStart), this.numEraseXStart);
            ProtectMinMaxNumBoxValue(((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseXEnd), this.numEraseXEnd);
            ProtectMinMaxNumBoxValue(((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseYStart), this.numEraseYStart);
            ProtectMinMaxNumBoxValue(((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseYEnd), this.numEraseYEnd);

            // Setting Checked fires CheckChanged, which the _InSetData guard turns into a no-op.
            this.chkUseDD.Checked = ((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.UseDD);
            // The stored values are int and are cast to uint. A negative value such as -1 becomes
            // 4294967295 and is then shown as the maximum, 99.
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val1_Min), this.numDD1Min);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val1_Max), this.numDD1Max);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val2_Min), this.numDD2Min);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val2_Max), this.numDD2Max);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val3_Min), this.numDD3Min);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val3_Max), this.numDD3Max);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val4_Min), this.numDD4Min);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val4_Max), this.numDD4Max);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val5_Min), this.numDD5Min);
            ProtectMinMaxNumBoxValue((uint)((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val5_Max), this.numDD5Max);

            // Loads the partial erase flag. It is written back by the next CopyFormToTmpConfig.
            this.chkPartialErase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.UsePartialErase;

            // Shows the baud rate or IP address from PortConfig. PortNameToView then picks the
            // port entry, and that selection switches which of the two inputs is visible.
            PortConfigToView();
            PortNameToView();

            // Rebuilds the text list and selects its first entry. That also reloads the position
            // and font fields for that entry.
            InitCmbFieldSelection();
            // Draws the preview from the values just loaded, because the guarded change events did
            // not redraw it.
            ShowAreas();

            // From here on, each edit is written straight into the config.
            _InSetData = false;
        }

        /// <summary>
        /// Writes every field of the form into the config, then redraws the preview. Every change
        /// handler calls it.
        /// </summary>
        public void CopyFormToTmpConfig()
        {
            // Returns during construction and SetData, so loading values never writes them back.
            if ((_InInitialisation) || (_InSetData)) return;

            // Without an attached config, neither the config nor the preview is updated.
            if (_AusweisConfigTmp != null)
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseXStart = (uint)this.numEraseXStart.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseXEnd = (uint)this.numEraseXEnd.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseYStart = (uint)this.numEraseYStart.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.EraseYEnd = (uint)this.numEraseYEnd.Value;

                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.UseDD = this.chkUseDD.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val1_Min = (int)this.numDD1Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val1_Max = (int)this.numDD1Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val2_Min = (int)this.numDD2Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val2_Max = (int)this.numDD2Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val3_Min = (int)this.numDD3Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val3_Max = (int)this.numDD3Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val4_Min = (int)this.numDD4Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val4_Max = (int)this.numDD4Max.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val5_Min = (int)this.numDD5Min.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.DD_Settings.DD_Val5_Max = (int)this.numDD5Max.Value;

                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.UsePartialErase = this.chkPartialErase.Checked;

                // Stores the port before the text fields. An exception while reading the port
                // combos is caught inside and replaced with COM1 / 57600.
                SaveBaudrateAndComNr();

                // Only the entry currently selected in cmbFieldSelection receives the position,
                // orientation, source and font fields.
                SaveDataFromSelectedTextToTempConfig();                
                // Redraws after every saved edit, so the preview always matches the form.
                ShowAreas();
            }
        }

        /// <summary>
        /// Compares the uint value with the control's decimal limits, so the cast to uint is always
        /// within 0..Maximum. Setting Value fires ValueChanged only when the value actually
        /// changes.
        /// </summary>
        private void ProtectMinMaxNumBoxValue(uint SollValue, NumericUpDown ctrl)
        {
            // Clamps to Maximum first, then to Minimum. For numYPos, 1000 becomes 999. For
            // numEraseYStart, 20 becomes 100.
            uint value = (SollValue > ctrl.Maximum) ? ((uint)ctrl.Maximum) : SollValue;
            // Applies the lower bound after the upper one. A control whose Minimum exceeds the
            // incoming value ends up at Minimum.
            value = (value < ctrl.Minimum) ? ((uint)ctrl.Minimum) : value;
            ctrl.Value = value;
        }

        private void SelectFontSizeByName(string s)
        {
            // The name must match an item exactly; the comparison is case-sensitive. The loop
            // count at the match is that item's index.
            if (this.cmbFontSize.Items.Count == 0) return;

            // Counts items until the match. Example: for items A, B, C and name "B", the loop
            // breaks at count 1 and index 1 is selected.
            int iLoopCount = 0;
            foreach (string it in this.cmbFontSize.Items)
            {
                if (it == s) break;
                iLoopCount++;
            }
            this.cmbFontSize.SelectedIndex = iLoopCount;
        }

        private void InitCmbFontSize()
        {
            this.cmbFontSize.Items.Clear();
            // The items are the PrinterFonts names. A stored FontSize.ToString() therefore finds
            // its item, and SaveFontSizeByName parses it back.
            foreach (string s in Enum.GetNames(typeof(PrinterFonts)))
            {
                this.cmbFontSize.Items.Add(s);
            }
            // Fires ComboChanged. During construction the guard ignores it.
            this.cmbFontSize.SelectedIndex = 0;
        }

        private void InitCmbFieldSelection()
        {
            this.cmbFieldSelection.Items.Clear();
            // Index 0 and 1 are always these two fixed texts. AdditionalText[i] appears at index i
            // + 2, and every "- 2" in this class depends on that order.
            this.cmbFieldSelection.Items.Add("Gueltig Bis");
            this.cmbFieldSelection.Items.Add("Ungueltig");         

            // Adds the entries in list order, so combo index i + 2 and AdditionalText[i] always
            // refer to the same text.
            foreach (CXoneTextFragment tc in (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText)
            {
                this.cmbFieldSelection.Items.Add(tc.Name);
            }
            // After Clear the selection is -1, so this fires
            // cmbFieldSelection_SelectedIndexChanged. The explicit call below makes sure the
            // fields are loaded either way.
            this.cmbFieldSelection.SelectedIndex = 0;
            ShowDataFromSelectedText();
        }

        /// <summary>
        /// Copies the stored values of the selected text into the shared position, orientation,
        /// source, text and font controls. The same controls serve every text entry.
        /// </summary>
        private void ShowDataFromSelectedText()
        {
            // While set, SaveDataFromSelectedTextToTempConfig does nothing. Loading the newly
            // selected text fires change events, and these must not write a mix of old and new
            // values into it.
            _InShowData = true;
            if (this.cmbFieldSelection.SelectedIndex == 0)  // Gueltig Bis 
            {
                // The two fixed texts cannot be deleted. Only additional texts enable the button.
                this.btnDelete.Enabled = false;
                // numXPos allows 0..48 and numYPos allows 0..999, so a stored XPos of 60 is shown
                // as 48.
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.XPos, this.numXPos);
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.YPos, this.numYPos);
                this.chkLandscape.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.Landscape;
                this.chkRotate180Degrees.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.Rotate180Degrees;
                this.chkTextFromDatabase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.SourceDB;
                this.txtFixtext.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.FixText;
                // Matches the enum member name against the font combo items. This works because
                // InitCmbFontSize filled them from the same enum.
                SelectFontSizeByName((((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.FontSize).ToString()));
            }
            else if (this.cmbFieldSelection.SelectedIndex == 1)  // Ungueltig
            {
                this.btnDelete.Enabled = false;
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.XPos, this.numXPos);
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.YPos, this.numYPos);
                this.chkLandscape.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.Landscape;
                this.chkRotate180Degrees.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.Rotate180Degrees;
                this.chkTextFromDatabase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.SourceDB;
                this.txtFixtext.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.FixText;
                SelectFontSizeByName((((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.FontSize).ToString()));
            }
            else
            {
                // Additional texts can be removed, so Delete is enabled only here.
                this.btnDelete.Enabled = true;
                // Maps the combo index to the list. Example: index 3 reads AdditionalText[1].
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].XPos, this.numXPos);
                ProtectMinMaxNumBoxValue((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].YPos, this.numYPos);                
                this.chkLandscape.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].Landscape;
                this.chkRotate180Degrees.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].Rotate180Degrees;
                this.chkTextFromDatabase.Checked = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].SourceDB;
                this.txtFixtext.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].FixText;
                SelectFontSizeByName((((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[
                    cmbFieldSelection.SelectedIndex - 2].FontSize).ToString()));
            }
            // Cleared only at the end, after all fields of the selected text are loaded.
            _InShowData = false;
        }

        private void ShowAreas()
        {
            // Clears the old rectangles before drawing the current ones.
            this.cardCoordinates.Cleanup();
            // The preview shows the position of the text currently selected. The erase area is
            // drawn with that text's rotation and orientation flags.
            this.cardCoordinates.ShowPrintAreaCXone((int)this.numXPos.Value, (int)this.numYPos.Value, this.chkRotate180Degrees.Checked, this.chkLandscape.Checked);
            // Passes the erase rectangle as two X and two Y values. The preview draws it with the
            // same rotation flags as the selected text.
            this.cardCoordinates.ShowEraseAreaCXone((int)this.numEraseXStart.Value, (int)this.numEraseXEnd.Value, (int)this.numEraseYStart.Value, (int)this.numEraseYEnd.Value,
                this.chkRotate180Degrees.Checked, this.chkLandscape.Checked);
        }

        /// <summary>
        /// Copies the selected port name, and either the baud rate or the IP text, into the config.
        /// </summary>
        private void SaveBaudrateAndComNr()
        {
            // Any exception is caught and the port resets to COM1 with 57600. Examples are a null
            // stored PortName, or a baud selection of -1 when Items[-1] is read.
            try
            {
                // With no port selected, for example on a machine without serial ports, the stored
                // port settings stay unchanged.
                if (cmbComNr.SelectedIndex < 0) return;
                string szOldPortName = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortName;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortName = cmbComNr.Items[cmbComNr.SelectedIndex].ToString();

                // Chooses the branch by the port name stored before this call. Example: if COM3 is
                // stored and TCP/IP is now selected, PortName becomes "TCP/IP" but PortConfig gets
                // the baud rate. ipPrinter.Text is stored on the next edit.
                if (szOldPortName.Contains("COM"))
                {
                    (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortConfig = cmbBaudrate.Items[cmbBaudrate.SelectedIndex].ToString();
                }
                else if (szOldPortName.Contains("TCP/IP"))
                {
                    (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortConfig = ipPrinter.Text;
                }
            }
            catch
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortName = "COM1";
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortConfig = "57600";
            }
        }

        /// <summary>
        /// Writes the shared text controls into the entry selected in cmbFieldSelection: the
        /// validity text, the invalid text, or AdditionalText[index - 2].
        /// </summary>
        private void SaveDataFromSelectedTextToTempConfig()
        {
            // Skips the write while ShowDataFromSelectedText is loading another entry into the
            // controls.
            if (_InShowData) return;

            // Reads the font through its combo item text and parses it back into PrinterFonts.
            if (this.cmbFieldSelection.SelectedIndex == 0)  // Gueltig Bis 
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.XPos = (uint)this.numXPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.YPos = (uint)this.numYPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.Landscape = this.chkLandscape.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.Rotate180Degrees = this.chkRotate180Degrees.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.SourceDB = this.chkTextFromDatabase.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.FixText = this.txtFixtext.Text;                
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.ValidityText.FontSize = SaveFontSizeByName(this.cmbFontSize.Items[this.cmbFontSize.SelectedIndex].ToString());
            }
            else if (this.cmbFieldSelection.SelectedIndex == 1)  // Ungueltig
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.XPos = (uint)this.numXPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.YPos = (uint)this.numYPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.Landscape = this.chkLandscape.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.Rotate180Degrees = this.chkRotate180Degrees.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.SourceDB = this.chkTextFromDatabase.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.FixText = this.txtFixtext.Text;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.InvalidText.FontSize = SaveFontSizeByName(this.cmbFontSize.Items[this.cmbFontSize.SelectedIndex].ToString());
            }
            else
            {
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].XPos = (uint)this.numXPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].YPos = (uint)this.numYPos.Value;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].Landscape = this.chkLandscape.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].Rotate180Degrees = this.chkRotate180Degrees.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].SourceDB = this.chkTextFromDatabase.Checked;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].FixText = this.txtFixtext.Text;
                (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText[this.cmbFieldSelection.SelectedIndex - 2].FontSize = SaveFontSizeByName(this.cmbFontSize.Items[this.cmbFontSize.SelectedIndex].ToString());
            }
        }

        private PrinterFonts SaveFontSizeByName(string Name)
        {
            // Parsing ignores case. The names come from InitCmbFontSize, so they match a
            // PrinterFonts member.
            return (PrinterFonts)Enum.Parse(typeof(PrinterFonts), Name, true);
        }

        #region Events

        private void cmbFieldSelection_SelectedIndexChanged(object sender, EventArgs e)
        {            
            // Only loads the selected text. Nothing needs saving first, because each edit was
            // already written when it was made.
            ShowDataFromSelectedText();
        }

        /// <summary>
        /// Removes the additional text matching the current selection. The button is enabled only
        /// for index 2 and above, so index 4 removes AdditionalText[2].
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            (this._AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText.RemoveAt(this.cmbFieldSelection.SelectedIndex-2);
            // Rebuilds the whole form, including the text list, and selects the first entry.
            SetData();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The combo box is editable, and the typed text becomes the new name.
            string NewItemName = this.cmbFieldSelection.Text;

            // Rejects a name already in the list, including the two fixed entries. The comparison
            // is exact and case-sensitive.
            if (this.cmbFieldSelection.Items.Contains(NewItemName))
            {
                // Both messages come from the owner-supplied resource manager. Nothing is added
                // when the name already exists.
                MessageBox.Show(_ResMan.GetString("NewElementError"), _ResMan.GetString("WarningElement"));
                return;
            }

            // The new text starts with the default values of CXoneTextFragment. After SetData the
            // first entry is selected, not the new one.
            CXoneTextFragment NewItem = new CXoneTextFragment();
            // Only the name is set here. Position, flags and font stay at the CXoneTextFragment
            // defaults until the user selects and edits the entry.
            NewItem.Name = NewItemName;

            (this._AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.AdditionalText.Add(NewItem);
            // Reloads the list so the new name appears at the end, at index AdditionalText.Count +
            // 1.
            SetData();
        }

        /// <summary>
        /// Selects a baud rate by text. The constructor and PortConfigToView both use it.
        /// </summary>
        private void SetBaudrateToComboBox(ComboBox cmb, int Baudrate)
        {
            // An empty list cannot hold a selection, so it is cleared to -1.
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            // FindString matches the start of an item's text, without regard to case. If no item
            // matches, the first item is selected.
            int Index = cmb.FindString(Baudrate.ToString());
            // Example: 38400 matches "38400" at index 1. 0 matches nothing and falls through to
            // index 0.
            if (Index >= 0)
            {
                cmb.SelectedIndex = Index;
                return;
            }

            cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects a port by number, using the same fallback rules as SetBaudrateToComboBox.
        /// </summary>
        private void SetComPortNrToComboBox(ComboBox cmb, int ComNr)
        {
            if (cmb.Items.Count == 0)
            {
                cmb.SelectedIndex = -1;
                return;
            }

            // Because the match is by prefix, "COM1" also matches "COM10" when that item comes
            // first in the list.
            int Index = cmb.FindString("COM" + ComNr.ToString());
            if (Index >= 0)
            {
                cmb.SelectedIndex = Index;
                return;
            }

            cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the stored port in cmbComNr. This fires its change handler, which switches the
        /// visible inputs.
        /// </summary>
        private void PortNameToView()
        {
            string szKomm = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortName;
            // The name is expected to start with "COM" and be followed by digits. For example,
            // "COM12" gives 12.
            if (szKomm.Contains("COM"))
            {
                // Drops the three letters "COM". Example: "COM12" leaves "12", and Convert.ToInt16
                // gives 12.
                szKomm = szKomm.Substring(3);
                int KommNr = Convert.ToInt16(szKomm);
                SetComPortNrToComboBox(cmbComNr, KommNr);
            }
            else if (szKomm.Contains("TCP/IP"))
            {
                // IndexOf gives -1 when the list has no "TCP/IP" item, and that leaves nothing
                // selected.
                this.cmbComNr.SelectedIndex = this.cmbComNr.Items.IndexOf("TCP/IP");
            }
        }

        /// <summary>
        /// Loads PortConfig into the input that fits the stored port name: the baud list for COM
        /// ports, or the IP box for TCP/IP.
        /// </summary>
        private void PortConfigToView()
        {
            string szKomm = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortName;
            if (szKomm.Contains("COM"))
            {
                // If the stored config is not a number, ConvertStringToBaudrate returns 57600. If
                // it is null, Convert.ToInt32 returns 0, no item matches "0", and the first entry
                // is selected.
                int Baudrate = ConvertStringToBaudrate((_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortConfig);
                SetBaudrateToComboBox(cmbBaudrate, Baudrate);
            }
            else if (szKomm.Contains("TCP/IP"))
            {
                // The mask applies to the text assigned here. Because TextMaskFormat includes
                // prompts and literals, ipPrinter.Text later returns them as well.
                this.ipPrinter.Text = (_AusweisConfigTmp as VELSATO_GlobalConfig).CXoneConfig.PortConfig;
            }
        }

        /// <summary>
        /// Example: "38400" gives 38400. A value that is not a number, such as "abc", or one that
        /// overflows int falls back to 57600.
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

        /// <summary>
        /// Whichever control changed, the whole form is written back, not just that control.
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
        /// Tests the visibility of this user control, not of grpPrinter, whose event triggered the
        /// call.
        /// </summary>
        private void grpPrinter_VisibleChanged(object sender, EventArgs e)
        {
            // Redraws the preview whenever the panel is shown again.
            if (this.Visible)
            {
                ShowAreas();
            }
        }

        private void EasyTextControl_Load(object sender, EventArgs e)
        {

        }

        private void cmbComNr_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switches the input between the IP address box and the baud rate list.
            if ((this.cmbComNr.SelectedItem as string) == "TCP/IP")
            {
                // With TCP/IP selected, PortConfig is taken from the masked IP box.
                this.lblPortConfig.Text = "IP-Adresse:";
                this.ipPrinter.Visible = true;
                this.cmbBaudrate.Visible = false;
            }
            else
            {
                this.lblPortConfig.Text = "Baudrate:";
                this.ipPrinter.Visible = false;
                this.cmbBaudrate.Visible = true;
            }

            // Saves the new port. During construction and SetData the guard in CopyFormToTmpConfig
            // skips this.
            ComboChanged(sender, e);
        }

        #endregion

        #region private Variables
        /// <summary>
        /// True while SetData loads the config into the controls, and read by CopyFormToTmpConfig.
        /// </summary>
        private bool _InSetData = false;
        /// <summary>
        /// True while ShowDataFromSelectedText loads one text entry, and read by
        /// SaveDataFromSelectedTextToTempConfig.
        /// </summary>
        private bool _InShowData = false;
        /// <summary>
        /// True only inside the constructor, so that designer defaults are not written to the
        /// config.
        /// </summary>
        private bool _InInitialisation = false;
        #endregion
        /// <summary>
        /// Must be set by the owner before a duplicate name can be reported in btnAdd_Click.
        /// </summary>
        public ResourceManager _ResMan;

        private CheckBox chkPartialErase;
        private Label label23;
        /// <summary>
        /// Range 0..72, the same as numEraseXEnd. No check keeps the start below the end.
        /// </summary>
        private NumericUpDown numEraseXStart;
        private NumericUpDown numEraseYEnd;
        private Label label26;
        private Label label24;
        private NumericUpDown numEraseXEnd;
        /// <summary>
        /// Range 100..999 with a designer default of 130. It is the only numeric box here with a
        /// minimum above 0.
        /// </summary>
        private NumericUpDown numEraseYStart;
        private Label label25;
        private GroupBox groupBox7;
        /// <summary>
        /// The ten DD boxes each allow 0..99. CopyFormToTmpConfig stores them as int.
        /// </summary>
        private NumericUpDown numDD5Max;
        private NumericUpDown numDD4Max;
        private NumericUpDown numDD3Max;
        private NumericUpDown numDD2Max;
        private NumericUpDown numDD1Max;
        private Label label36;
        private NumericUpDown numDD5Min;
        private Label label35;
        private NumericUpDown numDD4Min;
        private Label label34;
        private NumericUpDown numDD3Min;
        private Label label33;
        private NumericUpDown numDD2Min;
        private Label label32;
        private NumericUpDown numDD1Min;
        private CheckBox chkUseDD;
        private GroupBox groupBox8;
        private Button btnDelete;
        private Button btnAdd;
        /// <summary>
        /// Editable drop-down. Index 0 is the validity text, 1 the invalid text, and 2 onward the
        /// AdditionalText entries. Its typed text is the name that btnAdd_Click uses.
        /// </summary>
        private ComboBox cmbFieldSelection;
        private Label label28;
        private TextBox txtFixtext;
        private Label label27;
        private CheckBox chkTextFromDatabase;
        /// <summary>
        /// Drop-down list of PrinterFonts names, so only enum members can be chosen.
        /// </summary>
        private ComboBox cmbFontSize;
        private Label label29;
        private CheckBox chkRotate180Degrees;
        private Label label30;
        /// <summary>
        /// Range 0..999 with a designer default of 120. It is shared by all text entries.
        /// </summary>
        private NumericUpDown numYPos;
        private Label label31;
        /// <summary>
        /// Range 0..48. It is shared by all text entries.
        /// </summary>
        private NumericUpDown numXPos;
        private CheckBox chkLandscape;
        /// <summary>
        /// The edited config. Every access casts it to VELSATO_GlobalConfig, so edits reach the
        /// object the owner handed in.
        /// </summary>
        private VELSATO.Files.XMLConfig _AusweisConfigTmp;
        /// <summary>
        /// Visible only when the port is "TCP/IP". Its TextChanged also runs CopyFormToTmpConfig.
        /// </summary>
        private MaskedTextBox ipPrinter;
    }
}
