using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Briradex.DynamicMobile.Designer
{
    /// <summary>
    /// InitializeComponents are changed by designer, changes made here will be lost if designer gets used again
    /// </summary>
    public partial class MobileFormToolbox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "This is code created by a designer. We are not allowed to change that code.")]
        private void InitializeComponent()
        {
            System.Windows.Forms.Panel panel2;
            System.Windows.Forms.Panel panel3;
            System.Windows.Forms.Panel panel4;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MobileFormToolbox));
            this.panel1 = new System.Windows.Forms.Panel();
            this.ButtonSubForm = new System.Windows.Forms.RadioButton();
            this.ButtonPictureBox = new System.Windows.Forms.RadioButton();
            this.ButtonLabel = new System.Windows.Forms.RadioButton();
            this.ButtonNumericUpDown = new System.Windows.Forms.RadioButton();
            this.ButtonRadioButton = new System.Windows.Forms.RadioButton();
            this.ButtonCheckBox = new System.Windows.Forms.RadioButton();
            this.ButtonListBox = new System.Windows.Forms.RadioButton();
            this.ButtonDatePicker = new System.Windows.Forms.RadioButton();
            this.ButtonScanBox = new System.Windows.Forms.RadioButton();
            this.ButtonCodeBox = new System.Windows.Forms.RadioButton();
            this.ButtonTextBox = new System.Windows.Forms.RadioButton();
            this.ButtonLinkLabel = new System.Windows.Forms.RadioButton();
            this.ButtonButton = new System.Windows.Forms.RadioButton();
            panel2 = new System.Windows.Forms.Panel();
            panel3 = new System.Windows.Forms.Panel();
            panel4 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            panel2.Dock = System.Windows.Forms.DockStyle.Top;
            panel2.Location = new System.Drawing.Point(0, 46);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(120, 10);
            panel2.TabIndex = 13;
            // 
            // panel3
            // 
            panel3.Dock = System.Windows.Forms.DockStyle.Top;
            panel3.Location = new System.Drawing.Point(0, 240);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(120, 10);
            panel3.TabIndex = 19;
            // 
            // panel4
            // 
            panel4.Dock = System.Windows.Forms.DockStyle.Top;
            panel4.Location = new System.Drawing.Point(0, 273);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(120, 10);
            panel4.TabIndex = 21;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ButtonSubForm);
            this.panel1.Controls.Add(this.ButtonPictureBox);
            this.panel1.Controls.Add(panel4);
            this.panel1.Controls.Add(this.ButtonLabel);
            this.panel1.Controls.Add(panel3);
            this.panel1.Controls.Add(this.ButtonNumericUpDown);
            this.panel1.Controls.Add(this.ButtonRadioButton);
            this.panel1.Controls.Add(this.ButtonCheckBox);
            this.panel1.Controls.Add(this.ButtonListBox);
            this.panel1.Controls.Add(this.ButtonDatePicker);
            this.panel1.Controls.Add(this.ButtonScanBox);
            this.panel1.Controls.Add(this.ButtonCodeBox);
            this.panel1.Controls.Add(this.ButtonTextBox);
            this.panel1.Controls.Add(panel2);
            this.panel1.Controls.Add(this.ButtonLinkLabel);
            this.panel1.Controls.Add(this.ButtonButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(120, 534);
            this.panel1.TabIndex = 2;
            // 
            // ButtonSubForm
            // 
            this.ButtonSubForm.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonSubForm.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonSubForm.Enabled = false;
            this.ButtonSubForm.Image = ((System.Drawing.Image)(resources.GetObject("ButtonSubForm.Image")));
            this.ButtonSubForm.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonSubForm.Location = new System.Drawing.Point(0, 306);
            this.ButtonSubForm.Name = "ButtonSubForm";
            this.ButtonSubForm.Size = new System.Drawing.Size(120, 23);
            this.ButtonSubForm.TabIndex = 23;
            this.ButtonSubForm.Text = "SubForm";
            this.ButtonSubForm.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonSubForm.UseVisualStyleBackColor = true;
            this.ButtonSubForm.Click += new System.EventHandler(this.ButtonSubFormClick);
            // 
            // ButtonPictureBox
            // 
            this.ButtonPictureBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonPictureBox.Image = global::Briradex.DynamicMobile.Properties.Resources.Picturebox;
            this.ButtonPictureBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonPictureBox.Location = new System.Drawing.Point(0, 283);
            this.ButtonPictureBox.Name = "ButtonPictureBox";
            this.ButtonPictureBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonPictureBox.TabIndex = 22;
            this.ButtonPictureBox.Text = "PictureBox";
            this.ButtonPictureBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonPictureBox.UseVisualStyleBackColor = true;
            this.ButtonPictureBox.Click += new System.EventHandler(this.ButtonPictureBoxClick);
            // 
            // ButtonLabel
            // 
            this.ButtonLabel.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonLabel.Image = global::Briradex.DynamicMobile.Properties.Resources.Label;
            this.ButtonLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonLabel.Location = new System.Drawing.Point(0, 250);
            this.ButtonLabel.Name = "ButtonLabel";
            this.ButtonLabel.Size = new System.Drawing.Size(120, 23);
            this.ButtonLabel.TabIndex = 20;
            this.ButtonLabel.Text = "Label";
            this.ButtonLabel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonLabel.UseVisualStyleBackColor = true;
            this.ButtonLabel.Click += new System.EventHandler(this.ButtonLabelClick);
            // 
            // ButtonNumericUpDown
            // 
            this.ButtonNumericUpDown.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonNumericUpDown.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonNumericUpDown.Image = global::Briradex.DynamicMobile.Properties.Resources.NumericUpDown;
            this.ButtonNumericUpDown.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonNumericUpDown.Location = new System.Drawing.Point(0, 217);
            this.ButtonNumericUpDown.Name = "ButtonNumericUpDown";
            this.ButtonNumericUpDown.Size = new System.Drawing.Size(120, 23);
            this.ButtonNumericUpDown.TabIndex = 18;
            this.ButtonNumericUpDown.Text = "UpDown";
            this.ButtonNumericUpDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonNumericUpDown.UseVisualStyleBackColor = true;
            this.ButtonNumericUpDown.Click += new System.EventHandler(this.ButtonNumericUpDownClick);
            // 
            // ButtonRadioButton
            // 
            this.ButtonRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonRadioButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonRadioButton.Image = global::Briradex.DynamicMobile.Properties.Resources.RadioButton;
            this.ButtonRadioButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonRadioButton.Location = new System.Drawing.Point(0, 194);
            this.ButtonRadioButton.Name = "ButtonRadioButton";
            this.ButtonRadioButton.Size = new System.Drawing.Size(120, 23);
            this.ButtonRadioButton.TabIndex = 11;
            this.ButtonRadioButton.Text = "RadioButton";
            this.ButtonRadioButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonRadioButton.UseVisualStyleBackColor = true;
            this.ButtonRadioButton.Click += new System.EventHandler(this.ButtonRadioButtonClick);
            // 
            // ButtonCheckBox
            // 
            this.ButtonCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonCheckBox.Image = global::Briradex.DynamicMobile.Properties.Resources.Checkbox;
            this.ButtonCheckBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonCheckBox.Location = new System.Drawing.Point(0, 171);
            this.ButtonCheckBox.Name = "ButtonCheckBox";
            this.ButtonCheckBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonCheckBox.TabIndex = 18;
            this.ButtonCheckBox.Text = "CheckBox";
            this.ButtonCheckBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonCheckBox.UseVisualStyleBackColor = true;
            this.ButtonCheckBox.Click += new System.EventHandler(this.ButtonCheckBoxClick);
            // 
            // ButtonListBox
            // 
            this.ButtonListBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonListBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonListBox.Enabled = false;
            this.ButtonListBox.Image = ((System.Drawing.Image)(resources.GetObject("ButtonListBox.Image")));
            this.ButtonListBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonListBox.Location = new System.Drawing.Point(0, 148);
            this.ButtonListBox.Name = "ButtonListBox";
            this.ButtonListBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonListBox.TabIndex = 24;
            this.ButtonListBox.Text = "ListBox";
            this.ButtonListBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonListBox.UseVisualStyleBackColor = true;
            this.ButtonListBox.Click += new System.EventHandler(this.ButtonListBoxClick);
            // 
            // ButtonDatePicker
            // 
            this.ButtonDatePicker.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonDatePicker.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonDatePicker.Image = global::Briradex.DynamicMobile.Properties.Resources.DatePicker;
            this.ButtonDatePicker.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonDatePicker.Location = new System.Drawing.Point(0, 125);
            this.ButtonDatePicker.Name = "ButtonDatePicker";
            this.ButtonDatePicker.Size = new System.Drawing.Size(120, 23);
            this.ButtonDatePicker.TabIndex = 17;
            this.ButtonDatePicker.Text = "DatePicker";
            this.ButtonDatePicker.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonDatePicker.UseVisualStyleBackColor = true;
            this.ButtonDatePicker.Click += new System.EventHandler(this.ButtonDatePickerClick);
            // 
            // ButtonScanBox
            // 
            this.ButtonScanBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonScanBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonScanBox.Image = global::Briradex.DynamicMobile.Properties.Resources.Scanbox;
            this.ButtonScanBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonScanBox.Location = new System.Drawing.Point(0, 102);
            this.ButtonScanBox.Name = "ButtonScanBox";
            this.ButtonScanBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonScanBox.TabIndex = 16;
            this.ButtonScanBox.Text = "ScanBox";
            this.ButtonScanBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonScanBox.UseVisualStyleBackColor = true;
            this.ButtonScanBox.Click += new System.EventHandler(this.ButtonScanBoxClick);
            // 
            // ButtonCodeBox
            // 
            this.ButtonCodeBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonCodeBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonCodeBox.Image = global::Briradex.DynamicMobile.Properties.Resources.Codebox;
            this.ButtonCodeBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonCodeBox.Location = new System.Drawing.Point(0, 79);
            this.ButtonCodeBox.Name = "ButtonCodeBox";
            this.ButtonCodeBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonCodeBox.TabIndex = 15;
            this.ButtonCodeBox.Text = "CodeBox";
            this.ButtonCodeBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonCodeBox.UseVisualStyleBackColor = true;
            this.ButtonCodeBox.Click += new System.EventHandler(this.ButtonCodeBoxClick);
            // 
            // ButtonTextBox
            // 
            this.ButtonTextBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonTextBox.Image = global::Briradex.DynamicMobile.Properties.Resources.Textbox;
            this.ButtonTextBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonTextBox.Location = new System.Drawing.Point(0, 56);
            this.ButtonTextBox.Name = "ButtonTextBox";
            this.ButtonTextBox.Size = new System.Drawing.Size(120, 23);
            this.ButtonTextBox.TabIndex = 14;
            this.ButtonTextBox.Text = "TextBox";
            this.ButtonTextBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonTextBox.UseVisualStyleBackColor = true;
            this.ButtonTextBox.Click += new System.EventHandler(this.ButtonTextBoxClick);
            // 
            // ButtonLinkLabel
            // 
            this.ButtonLinkLabel.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonLinkLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonLinkLabel.Image = global::Briradex.DynamicMobile.Properties.Resources.LinkLabel;
            this.ButtonLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonLinkLabel.Location = new System.Drawing.Point(0, 23);
            this.ButtonLinkLabel.Name = "ButtonLinkLabel";
            this.ButtonLinkLabel.Size = new System.Drawing.Size(120, 23);
            this.ButtonLinkLabel.TabIndex = 12;
            this.ButtonLinkLabel.Text = "LinkLabel";
            this.ButtonLinkLabel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonLinkLabel.UseVisualStyleBackColor = true;
            this.ButtonLinkLabel.Click += new System.EventHandler(this.ButtonLinkLabelClick);
            // 
            // ButtonButton
            // 
            this.ButtonButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.ButtonButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.ButtonButton.Image = global::Briradex.DynamicMobile.Properties.Resources.Button;
            this.ButtonButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonButton.Location = new System.Drawing.Point(0, 0);
            this.ButtonButton.Name = "ButtonButton";
            this.ButtonButton.Size = new System.Drawing.Size(120, 23);
            this.ButtonButton.TabIndex = 11;
            this.ButtonButton.Text = "Button";
            this.ButtonButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ButtonButton.UseVisualStyleBackColor = true;
            this.ButtonButton.Click += new System.EventHandler(this.ButtonButtonClick);
            // 
            // MobileFormToolbox
            // 
            this.Controls.Add(this.panel1);
            this.Name = "MobileFormToolbox";
            this.Size = new System.Drawing.Size(120, 534);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton ButtonSubForm;
        private System.Windows.Forms.RadioButton ButtonPictureBox;
        private System.Windows.Forms.RadioButton ButtonLabel;
        private System.Windows.Forms.RadioButton ButtonNumericUpDown;
        private System.Windows.Forms.RadioButton ButtonCheckBox;
        private System.Windows.Forms.RadioButton ButtonDatePicker;
        private System.Windows.Forms.RadioButton ButtonScanBox;
        private System.Windows.Forms.RadioButton ButtonCodeBox;
        private System.Windows.Forms.RadioButton ButtonTextBox;
        private System.Windows.Forms.RadioButton ButtonLinkLabel;
        private System.Windows.Forms.RadioButton ButtonButton;
        private System.Windows.Forms.RadioButton ButtonRadioButton;
        private System.Windows.Forms.RadioButton ButtonListBox;
    }
}
