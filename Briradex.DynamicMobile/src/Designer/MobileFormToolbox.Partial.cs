/*
 * A strip of push-style radio buttons lets the user pick which kind of control to place on a
 * mobile form. Each button's Click handler assigns a type to ControlType. That setter toggles the
 * choice, syncs the buttons' Checked states to it and raises OnControlTypeChanged so listeners can
 * read the new value. FormType is set to Card on construction and decides which buttons are
 * enabled; List forms disable every button its setter handles except TextBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;


namespace Briradex.DynamicMobile.Designer
{
    /// <summary>
    /// Part of MobileFormToolbox that is not changed by designer
    /// </summary>
    public partial class MobileFormToolbox : System.Windows.Forms.UserControl
    {
        private FormType _formType;

        public event EventHandler OnControlTypeChanged;

        public MobileFormToolbox()
        {
            // InitializeComponent must run first because the FormType setter writes to the buttons
            // it creates.
            InitializeComponent();
            this.FormType = FormType.Card;
        }


        /// <summary>
        /// Gets or sets the type of the form.
        /// </summary>
        /// <value>
        /// The type of the form.
        /// </value>
        public FormType FormType
        {
            get
            {
                return _formType;
            }
            set
            {
                // NumericUpDown is not set here and keeps whatever Enabled state it already has.
                // SubForm and RadioButton are disabled and TextBox is enabled for every form type.
                _formType = value;

                ButtonButton.Enabled = (_formType != FormType.List);
                ButtonCheckBox.Enabled = (_formType != FormType.List);
                ButtonCodeBox.Enabled = (_formType != FormType.List);
                ButtonDatePicker.Enabled = false;
                ButtonLabel.Enabled = (_formType != FormType.List);
                ButtonLinkLabel.Enabled = (_formType != FormType.List);
                
                ButtonPictureBox.Enabled = (_formType != FormType.List);
                ButtonScanBox.Enabled = (_formType != FormType.List);
                ButtonSubForm.Enabled = false;
                ButtonRadioButton.Enabled = false;
                ButtonTextBox.Enabled = true;
                ButtonListBox.Enabled = (_formType != FormType.List);

                // This final assignment replaces the earlier false, so DatePicker ends up enabled
                // except on List forms.
                ButtonDatePicker.Enabled = (_formType != FormType.List);
            }
        }



        public ControlType ControlType
        {
            get
            {
                return _ControlType;

            }
            set
            {
                // Assigning the type already selected clears it to None: clicking Label twice goes
                // Label, then None, leaving every listed button unchecked.
                if (_ControlType == value) _ControlType = ControlType.None;
                else _ControlType = value;
                
                // Each listed button is checked only when its type matches the current selection.
                ButtonButton.Checked = (_ControlType == ControlType.Button);
                ButtonCheckBox.Checked = (_ControlType == ControlType.CheckBox);
                ButtonCodeBox.Checked = (_ControlType == ControlType.CodeBox);
                ButtonDatePicker.Checked = (_ControlType == ControlType.DatePicker);
                ButtonLabel.Checked = (_ControlType == ControlType.Label);
                ButtonLinkLabel.Checked = (_ControlType == ControlType.LinkLabel);
                ButtonListBox.Checked = (_ControlType == ControlType.ListBox);
                ButtonNumericUpDown.Checked = (_ControlType == ControlType.NumericUpDown);
                ButtonPictureBox.Checked = (_ControlType == ControlType.Image);
                ButtonScanBox.Checked = (_ControlType == ControlType.ScanBox);
                ButtonSubForm.Checked = (_ControlType == ControlType.SubForm);
                ButtonTextBox.Checked = (_ControlType == ControlType.TextBox);


                // Raised on every assignment, including one that clears to None. The plain
                // EventArgs carries no data, so handlers read ControlType.
                if (OnControlTypeChanged != null) OnControlTypeChanged(this, new EventArgs());

            }
        }


        /// <summary>
        /// None means no control type is selected in the toolbox.
        /// </summary>
        private ControlType _ControlType = ControlType.None;

        /// <summary>
        /// Each Click handler routes through the ControlType setter, so a second click on the
        /// selected button deselects it.
        /// </summary>
        private void ButtonButtonClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.Button;
        }

        private void ButtonRadioButtonClick(object sender, EventArgs e)
        {
            // The RadioButton button maps to ControlType.RadioButtonGroup.
            this.ControlType = ControlType.RadioButtonGroup;
        }

        private void ButtonLinkLabelClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.LinkLabel;
        }

        private void ButtonTextBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.TextBox;
        }

        private void ButtonCodeBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.CodeBox;
        }

        private void ButtonScanBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.ScanBox;
        }


        private void ButtonDatePickerClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.DatePicker;
        }

        private void ButtonCheckBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.CheckBox;
        }

        private void ButtonLabelClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.Label;
        }

        /// <summary>
        /// The PictureBox button maps to ControlType.Image.
        /// </summary>
        private void ButtonPictureBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.Image;
        }

        private void ButtonNumericUpDownClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.NumericUpDown;
        }

        private void ButtonSubFormClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.SubForm;
        }

        private void ButtonListBoxClick(object sender, EventArgs e)
        {
            this.ControlType = ControlType.ListBox;
        }
    }
}
