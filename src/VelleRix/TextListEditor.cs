/*
 * Edits a list of strings as stacked label and text box rows, one for each non-empty entry plus a
 * trailing empty row for a new entry. Setting Lines, construction and UpdateView rebuild all rows
 * from _Lines through ShowData. When a box is left or validated, CheckNewLine adds an empty row if
 * none is free, then copies the non-blank box texts back into _Lines in control order. Lines
 * therefore reflects edits only after focus leaves a box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace VelleRix
{
    public partial class TextListEditor : UserControl
    {
        private string[] _Lines;

        public string[] Lines
        {
            get { return _Lines; }
            // Assigning rebuilds all rows; the getter returns the last built array, not the live
            // box text.
            set { _Lines = value; ShowData(); }
        }

        public string LineDescription = "";

        public TextListEditor()
        {
            InitializeComponent();
            _Lines = new string[1];
            _Lines[0] = "";
            ShowData();
        }

        private void ShowData()
        {
            // Clearing is needed because ShowNewLine places each row below the last existing
            // control.
            this.Controls.Clear();
            foreach (string l in _Lines)
            {
                if (l != "")
                {
                    ShowNewLine(LineDescription, l);
                }
            }
            ShowNewLine(LineDescription, "");
        }

        private void ShowNewLine(string Description, string Data)
        {
            int y = 2;

            if (Controls.Count > 0)
            {
                // The last control is the previous row's text box, so rows are spaced 2 pixels
                // apart.
                y = Controls[Controls.Count - 1].Bottom + 2;
            }

            Label lbl = new Label();
            lbl.Text = Description;
            lbl.AutoSize = true;
            lbl.Top = y;
            lbl.Left = 5;
            lbl.Invalidate();
            Controls.Add(lbl);

            TextBox txt = new TextBox();
            Controls.Add(txt);
            txt.Top = y;
            txt.Text = Data;
            txt.Left = lbl.Right + 5;
            // With Width 448 and a 40-pixel label at Left 5, the box gets 448-30-40-5 = 373
            // pixels.
            txt.Width = Width - 30 - lbl.Width - lbl.Left;
            txt.Leave += new EventHandler(txt_Leave);
            txt.Validated += new EventHandler(txt_Validated);
            txt.Focus();
        }

        private void txt_Validated(object sender, EventArgs e)
        {
            CheckNewLine(sender);
        }

        private void txt_Leave(object sender, EventArgs e)
        {
            CheckNewLine(sender);
        }

        private void CheckNewLine(object sender)
        {
            TextBox txt = ((TextBox)sender);

            // Leave and Validated both call this; the free-line check keeps the second call from
            // adding another empty row.
            if ((txt.Text.Trim() != "") && (!IsFreeLineAvailable()))
            {
                ShowNewLine(LineDescription, "");
            }

            GetStringArray();
        }

        public bool IsFreeLineAvailable()
        {
            bool result = false;

            foreach (Control C in Controls)
            {
                if (C is TextBox)
                {
                    if (C.Text.Trim() == "")
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        public int GetTextCount()
        {
            int result = 0;

            foreach (Control C in Controls)
            {
                if (C is TextBox)
                {
                    if (C.Text.Trim() != "")
                    {
                        result++;

                    }
                }
            }

            return result;
        }

        public void GetStringArray()
        {
            List<string> tmp = new List<string>();

            foreach (Control C in Controls)
            {
                if (C is TextBox)
                {
                    // Whitespace-only boxes are skipped, but kept text is stored untrimmed.
                    if (C.Text.Trim() != "")
                    {
                        tmp.Add(C.Text);
                    }
                }
            }

            _Lines = tmp.ToArray();
        }

        public void UpdateView()
        {
            ShowData();
        }
    }
}
