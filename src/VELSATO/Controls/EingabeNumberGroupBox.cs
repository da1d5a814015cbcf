using System;
using System.Linq;
using System.Windows.Forms;

namespace VELSATO.Controls
{
    public partial class EingabeNumberGroupBox : UserControl
    {
        // Private variablen
        private bool _ShowReadButton = true;
        /// <summary>
        /// MinValue and MaxValue both default to 0, so until they are set, every Value set is
        /// clamped to 0.
        /// </summary>
        private bool _ShowSaveButton = true;
        private short _MinValue;
        private short _MaxValue;

        
        // c'tor
        public EingabeNumberGroupBox()
        {
            InitializeComponent();
            grpBox.Text = "No ValueName set!";
        }

        #region properties
        /*! <summary>property for group box name string</summary> 
         */
        public string ValueName
        {
            get
            {
                 
                return grpBox.Text;
            }
            set
            {
                grpBox.Text = value;

            }
        }

        /*! <summary>property for actual value</summary> 
         */
        public Int16 Value
        {
            set
            {
                // The value is clamped to MinValue..MaxValue, which numValue takes as its range.
                numValue.Value = CheckValue(value);
            }
            get
            {
                // numValue's range (designer -100..100, then MinValue..MaxValue) lies within Int16.
                return (Int16)numValue.Value;
            }
        }
        
        /*! <summary>property for minimum value</summary> 
         */
        public Int16 MinValue
        {
            get
            {
                return _MinValue;
            }
            // numValue clamps the current value to a changed limit without the dialog.
            set
            {
                // save min value
                _MinValue = value;
                numValue.Minimum = value;
            }
        }
        
        /*! <summary>property for maximum value</summary> 
         */
        public Int16 MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set
            {
                // save max value
                _MaxValue = value;
                numValue.Maximum = value;
            }
        }

        /*! <summary>property to enable/disable readbutton</summary> 
         */
        public bool ShowReadButton
        {
            get
            {
                return _ShowReadButton;
            }
            set
            {
                _ShowReadButton = value;
                // The layout is rebuilt at once, so the change shows both in the designer and at
                // run time.
                RepositionItems();
            }
        }

        /*! <summary>property to enable/disable save button</summary> 
         */
        public bool ShowSaveButton
        {
            get
            {
                return _ShowSaveButton;
            }
            set
            {
                _ShowSaveButton = value;
                RepositionItems();
            }
        }
        #endregion

        // my events to handle with fonts of button events
        public event EventHandler Save_Click; // event for save button
        public event EventHandler Read_Click; // event for read button

        // events of events
        private void ParameterEditor_Load(object sender, EventArgs e)
        {
            RepositionItems();
        }

        // private methods
        private short CheckValue(Int16 Value)
        {
            // limit to maximum value
            if (Value > _MaxValue)
            {
                Value = _MaxValue;
                // The dialog comes from the setter, so setting Value from code can also show it.
                MessageBox.Show("Number between " + _MinValue.ToString() + " and " + _MaxValue.ToString() + " required!", "Input Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // limit to minimum value
            else if (Value < _MinValue)
            {
                Value = _MinValue;
                MessageBox.Show("Number between " + _MinValue.ToString() + " and " + _MaxValue.ToString() + " required!", "Input Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return Value;
        }

        // button events
        private void btnRead_Click(object sender, EventArgs e)
        {
            // call who want the read event from outer
            if (Read_Click != null)
            {
                // sender is the inner button, not this control.
                Read_Click(sender, e);
            }
        }
        
        private void btnSave_Click(object sender, EventArgs e)
        {
            // call who want the save event from outer
            if (Save_Click != null)
            {
                Save_Click(sender, e);
            }
        }

        #region repositionong items
        /*! <summary>method to reposition all items of control</summary> 
         */
        private void RepositionItems()
        {
            grpBox.Width  = this.Width - 5;       // minus some pixels for borders
            grpBox.Height = this.Height - 5;      // minus some pixels for borders

            btnRead.Visible = _ShowReadButton;
            btnSave.Visible = _ShowSaveButton;

            // Positions are computed from btnSave, which is anchored to the right. With the
            // designer values (numValue.Left 6, btnSave.Left 253, button width 75), save only
            // gives numValue.Width 242; both buttons give btnRead.Left 173 and numValue.Width 162.
            // With both buttons hidden, numValue keeps its width.
            if (!btnRead.Visible && btnSave.Visible)    // save button only
            {
                numValue.Width = btnSave.Left - numValue.Left - 5;
            }
            else if (btnRead.Visible && !btnSave.Visible) // read button only
            {
                // A lone read button takes the save button's place.
                btnRead.Left = btnSave.Left;
                numValue.Width = btnSave.Left - numValue.Left - 5;
            }
            else if (btnRead.Visible && btnSave.Visible)  // read and save button
            {
                btnRead.Left = btnSave.Left - btnRead.Width - 5;
                numValue.Width = btnRead.Left - numValue.Left - 5;
            }
        }
        #endregion
    }
}
