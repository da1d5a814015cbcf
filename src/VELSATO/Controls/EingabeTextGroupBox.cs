/*
 * A group box whose caption is ValueName, holding a text box and optional Read and Save buttons.
 * Clicks on the buttons are passed on through the Read_Click and Save_Click events.
 * RepositionItems resizes the box, hides buttons and recalculates the text box width and Read
 * button position. It runs on Load and whenever a Show flag changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VELSATO.Controls
{
   public class EingabeTextGroupBox : UserControl
   {
#region Members

      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.GroupBox grpBox;
      private System.Windows.Forms.Button btnSave;
      private System.Windows.Forms.TextBox txtValue;
      private System.Windows.Forms.Button btnRead;

      private bool _ShowReadButton = true;
      private bool _ShowSaveButton = true;
      
#endregion//Members


#region Constructors
      public EingabeTextGroupBox()
         :base()
      {
         InitializeComponent();
         // Replaces the designer caption so that a control left without ValueName shows this text.
         grpBox.Text = "No ValueName set!";
      }
#endregion//Constructors

#region Component Designer generated code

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
         this.grpBox = new System.Windows.Forms.GroupBox();
         this.txtValue = new System.Windows.Forms.TextBox();
         this.btnRead = new System.Windows.Forms.Button();
         this.btnSave = new System.Windows.Forms.Button();
         this.grpBox.SuspendLayout();
         this.SuspendLayout();
         // 
         // grpBox
         // 
         this.grpBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.grpBox.Controls.Add(this.txtValue);
         this.grpBox.Controls.Add(this.btnRead);
         this.grpBox.Controls.Add(this.btnSave);
         this.grpBox.Location = new System.Drawing.Point(4, 3);
         this.grpBox.Name = "grpBox";
         this.grpBox.Size = new System.Drawing.Size(336, 43);
         this.grpBox.TabIndex = 0;
         this.grpBox.TabStop = false;
         this.grpBox.Text = "groupBox1";
         // 
         // txtValue
         // 
         this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.txtValue.Location = new System.Drawing.Point(6, 16);
         this.txtValue.Name = "txtValue";
         this.txtValue.Size = new System.Drawing.Size(160, 20);
         this.txtValue.TabIndex = 3;
         // 
         // btnRead
         // 
         this.btnRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnRead.Location = new System.Drawing.Point(172, 14);
         this.btnRead.Name = "btnRead";
         this.btnRead.Size = new System.Drawing.Size(75, 23);
         this.btnRead.TabIndex = 1;
         this.btnRead.Text = "Read";
         this.btnRead.UseVisualStyleBackColor = true;
         this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
         // 
         // btnSave
         // 
         this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnSave.Location = new System.Drawing.Point(253, 14);
         this.btnSave.Name = "btnSave";
         this.btnSave.Size = new System.Drawing.Size(75, 23);
         this.btnSave.TabIndex = 0;
         this.btnSave.Text = "Save";
         this.btnSave.UseVisualStyleBackColor = true;
         this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
         // 
         // EingabeTextGroupBox
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.grpBox);
         this.Name = "EingabeTextGroupBox";
         this.Size = new System.Drawing.Size(343, 51);
         this.Load += new System.EventHandler(this.EingabeTextGroupBox_Load);
         this.grpBox.ResumeLayout(false);
         this.grpBox.PerformLayout();
         this.ResumeLayout(false);
      }

#endregion//Component Designer generated code

#region Property Handling

      public string ValueName
      {
         get { return grpBox.Text; }
         set { grpBox.Text = value; }
      }

      public string ValueText
      {
         get { return txtValue.Text; }
         set { txtValue.Text = value; }
      }

      /// <summary>
      /// The setter lays out again at once, so the change shows without waiting for Load.
      /// </summary>
      public bool ShowReadButton
      {
         get { return _ShowReadButton; }
         set 
         { 
            _ShowReadButton = value;
            RepositionItems();
         }
      }

      public bool ShowSaveButton
      {
         get { return _ShowSaveButton; }
         set 
         { 
            _ShowSaveButton = value;
            RepositionItems();
         }
      }

      public string ButtonReadText
      {
         get { return btnRead.Text; }
         set { btnRead.Text = value; }
      }

      public string ButtonSaveText
      {
         get { return btnSave.Text; }
         set { btnSave.Text = value; }
      }

      public event System.EventHandler Save_Click;

      public event System.EventHandler Read_Click;

#endregion//Property Handling

      #region Click-Handling

      /// <summary>
      /// Passes the inner button as sender, not this control, and does nothing when no handler is
      /// attached.
      /// </summary>
      private void btnRead_Click(object sender, System.EventArgs e)
      {
         if (Read_Click != null)
            Read_Click(sender, e);
      }

      private void btnSave_Click(object sender, System.EventArgs e)
      {
         if (Save_Click != null)
            Save_Click(sender, e);
      }

      #endregion//Click-Handling

      /// <summary>
      /// With the designer layout and both buttons shown, btnRead.Left becomes 253 - 75 - 5 = 173
      /// and the text box width 173 - 6 - 5 = 162. With only Save shown the width is 253 - 6 - 5 =
      /// 242. With neither shown, no branch runs and the widths stay as they were.
      /// </summary>
      private void RepositionItems()
      {
         // Keeps a 5-pixel margin between the group box and the control's edges.
         grpBox.Width = this.Width - 5;
         grpBox.Height = this.Height - 5;

         btnRead.Visible = this._ShowReadButton;
         btnSave.Visible = this._ShowSaveButton;

         if( false == btnRead.Visible && true == btnSave.Visible)
         {// nur der Save-Button zu sehen
            txtValue.Width = btnSave.Left - txtValue.Left - 5;
         }
         else if (true == btnRead.Visible && false == btnSave.Visible)
         {// nur der Read-Button ist zu sehen
            // The Read button moves into the Save button's slot at the right edge. The
            // both-visible branch later measures again from btnSave.Left.
            btnRead.Left = btnSave.Left;
            txtValue.Width = btnSave.Left - txtValue.Left - 5;
         }
         else if (true == btnRead.Visible && true == btnSave.Visible)
         {// beide Buttons sind da
            btnRead.Left = btnSave.Left - btnRead.Width - 5;
            txtValue.Width = btnRead.Left - txtValue.Left - 5;
         }

      }

      private void EingabeTextGroupBox_Load(object sender, System.EventArgs e)
      {
         RepositionItems();
      }
   }
}
