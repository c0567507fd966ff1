/*
 * A modal Windows Forms dialog for entering credit card data by hand: card number, expiry as
 * MM/YY, verification code and approval number. The caller fills it through a SetValues overload,
 * shows it, and on an OK result reads the fields back through GetValues. The Enabled state of the
 * approval-number box is the shared switch. When the box is disabled, the OK handler requires a
 * complete number and a parsable, unexpired expiry before it closes. When it is enabled, OK closes
 * at once. Cancel always closes with a Cancel result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Briradex.DynamicRetail.Bankomat.AddIn
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ManualCardData : Form
    {
        private MaskedTextBox CreditCardNo;
        private MaskedTextBox CreditCardExpiration;
        /// <summary>
        /// Its Enabled flag, set by the SetValues overloads, decides whether ButtonOkClick
        /// validates the number and expiry.
        /// </summary>
        private TextBox ValidationNumber;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button ButtonCancel;
        private Button ButtonOk;
        private GroupBox GroupBox1;
        private Label Label5;
        private TextBox VerificationCode;
        private ToolTip ToolTip1;

        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ManualCardData()
        {
            InitializeComponent();
        }

        public void SetValues(string No, string Expires, string Validation)
        {
            // This call disables the approval-number box, so the enabling line must come after it.
            SetValues(No, Expires);
            ValidationNumber.Text = Validation;
            ValidationNumber.Enabled = true;
        }
        
        /// <summary>
        /// Disabling the approval-number box here puts the OK handler into checking mode.
        /// </summary>
        public void SetValues(string No, string Expires)
        {
            CreditCardNo.Text = No;
            CreditCardExpiration.Text = Expires;
            ValidationNumber.Enabled = false;
        }

        /// <summary>
        /// The verification code is returned as typed. The OK handler never checks it.
        /// </summary>
        public void GetValues(ref string No, ref string CVC, ref string Expires)
        {
            No = CreditCardNo.Text;
            Expires = CreditCardExpiration.Text;
            CVC = VerificationCode.Text;
        }

        /// <summary>
        /// Fills the first three values through the three-argument overload, then adds the approval
        /// number.
        /// </summary>
        public void GetValues(ref string No, ref string CVC, ref string Expires, ref string Validation)
        {
            GetValues(ref No, ref CVC, ref Expires);
            Validation = ValidationNumber.Text;
        }

        /// <summary>
        /// Each failing check shows a message and returns without setting DialogResult, so the
        /// dialog stays open for correction. The checks run in order: number, expiry format, expiry
        /// parse, expiry date. Only the first failure is reported.
        /// </summary>
        private void ButtonOkClick(object sender, EventArgs e)
        {
            // An enabled approval-number box skips every check, so number and expiry may be
            // incomplete or expired. Only the three-argument SetValues enables it.
            if (!ValidationNumber.Enabled)
            {
                // In the mask, "0" is a required digit and "9" an optional one, so 13 to 16 digits
                // complete the number.
                if (CreditCardNo.Text.Trim() == "" || !CreditCardNo.MaskCompleted)
                {
                    ERROR("Sie müssen eine Kreditkartennummer eingeben");
                    return;
                }
                if (CreditCardExpiration.Text.Trim() == "" || !CreditCardExpiration.MaskCompleted)
                {
                    ERROR("Sie müssen ein gültiges Ablaufdatum eingeben");
                    return;
                }
                DateTime Expires;
                try
                {
                    // The mask keeps the slash, so "12/25" becomes "12/2025/01 00:00 AM" and parses
                    // to 1 December 2025 (a two-digit year from 30 on would read as 19xx). A month
                    // outside 01–12 throws, and the catch below reports it.
                    Expires = DateTime.ParseExact(CreditCardExpiration.Text.Insert(3, "20") + "/01 00:00 AM", "MM/yyyy/dd hh:mm tt", 
                                                  System.Globalization.DateTimeFormatInfo.InvariantInfo);
                }
                catch
                {
                    ERROR("Sie müssen ein gültiges Ablaufdatum eingeben");
                    return;
                }
                // A card stays valid through its whole expiry month. "12/25" passes until 1
                // January 2026.
                if (Expires.AddMonths(1) < DateTime.Now)
                {
                    ERROR("Kreditkarte abgelaufen");                    
                    return;
                }
            }
            // DialogResult is set before Close, so a ShowDialog caller receives OK as the result.
            DialogResult = DialogResult.OK;
            Close();
        }
        
        private void ButtonCancelClick(object sender, EventArgs e)
        {
            // No check runs on this path, so Cancel closes whatever the fields contain.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shows a blocking error box with an OK button. Each caller returns right after it, so the
        /// form stays open.
        /// </summary>
        private void ERROR(string Text)
        {
            MessageBox.Show(Text, "Dynamic Retail Bankomat", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Tooltips are attached on Load, so the German help texts appear once the form is shown.
        /// </summary>
        private void ManualCardData_Load(object sender, EventArgs e)
        {
            ToolTip1.SetToolTip(VerificationCode, @"Bei der Kartenprüfnummer (CVC2 — Card Verification Code) handelt es sich um die letzten drei oder vier Ziffern im Unterschriftsfeld auf der Kartenrückseite.");
            ToolTip1.SetToolTip(ValidationNumber, "Die Genehmigungsnummer wird Ihnen bei überschreiten des Kartenlimits von der Kreditkartengesellschaft auf telefonische Anfrage mitgeteilt.");
            ToolTip1.SetToolTip(CreditCardNo, "Geben Sie die Nummer auf der Vorderseite der Kreditkarte ein.");
            ToolTip1.SetToolTip(CreditCardExpiration, "Geben Sie bitte das Ablaufdatum auf der Vorderseite der Kreditkarte im Format MM/JJ ein.");
        }

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns ToolTip1, so disposing the container also disposes the
            // tooltip.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and places them in GroupBox1. ToolTip1 is created with the
        /// components container, which ties its disposal to Dispose. Layout is suspended while the
        /// properties are set and resumed at the end. The form opens centred over its parent,
        /// always on top and at 80 percent opacity.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ManualCardData));
            CreditCardNo = new MaskedTextBox();
            CreditCardExpiration = new MaskedTextBox();
            ValidationNumber = new TextBox();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            ButtonCancel = new Button();
            ButtonOk = new Button();
            GroupBox1 = new GroupBox();
            Label5 = new Label();
            VerificationCode = new TextBox();
            ToolTip1 = new ToolTip(components);
            GroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CreditCardNo
            // 
            CreditCardNo.Location = new Point(140, 17);
            CreditCardNo.Mask = "0000 0000 0000 0999";
            CreditCardNo.Name = "CreditCardNo";
            CreditCardNo.Size = new Size(134, 20);
            CreditCardNo.TabIndex = 2;
            // 
            // CreditCardExpiration
            // 
            CreditCardExpiration.Location = new Point(140, 43);
            CreditCardExpiration.Mask = "00\\/00";
            CreditCardExpiration.Name = "CreditCardExpiration";
            CreditCardExpiration.Size = new Size(71, 20);
            CreditCardExpiration.TabIndex = 3;
            // 
            // ValidationNumber
            // 
            ValidationNumber.Location = new Point(140, 95);
            ValidationNumber.Name = "ValidationNumber";
            ValidationNumber.Size = new Size(71, 20);
            ValidationNumber.TabIndex = 4;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(6, 20);
            label2.Name = "label2";
            label2.Size = new Size(101, 13);
            label2.TabIndex = 0;
            label2.Text = "Kreditkartennummer";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(6, 46);
            label3.Name = "label3";
            label3.Size = new Size(66, 13);
            label3.TabIndex = 0;
            label3.Text = "Ablaufdatum";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(6, 72);
            label4.Name = "label4";
            label4.Size = new Size(112, 13);
            label4.TabIndex = 0;
            label4.Text = "Card Verification Code";
            // 
            // ButtonCancel
            // 
            ButtonCancel.Location = new Point(232, 141);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 23);
            ButtonCancel.TabIndex = 6;
            ButtonCancel.Text = "Abbrechen";
            ButtonCancel.UseVisualStyleBackColor = true;
            ButtonCancel.Click += new EventHandler(ButtonCancelClick);
            // 
            // ButtonOk
            // 
            ButtonOk.Location = new Point(152, 141);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 23);
            ButtonOk.TabIndex = 5;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            ButtonOk.Click += new EventHandler(ButtonOkClick);
            // 
            // GroupBox1
            // 
            GroupBox1.BackgroundImageLayout = ImageLayout.Zoom;
            GroupBox1.Controls.Add(Label5);
            GroupBox1.Controls.Add(VerificationCode);
            GroupBox1.Controls.Add(CreditCardNo);
            GroupBox1.Controls.Add(CreditCardExpiration);
            GroupBox1.Controls.Add(label4);
            GroupBox1.Controls.Add(ValidationNumber);
            GroupBox1.Controls.Add(label3);
            GroupBox1.Controls.Add(label2);
            GroupBox1.Location = new Point(11, 12);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new Size(295, 123);
            GroupBox1.TabIndex = 7;
            GroupBox1.TabStop = false;
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            Label5.Location = new Point(6, 98);
            Label5.Name = "Label5";
            Label5.Size = new Size(115, 13);
            Label5.TabIndex = 5;
            Label5.Text = "Genehmigungsnummer";
            // 
            // VerificationCode
            // 
            VerificationCode.Location = new Point(140, 69);
            VerificationCode.Name = "VerificationCode";
            VerificationCode.Size = new Size(71, 20);
            VerificationCode.TabIndex = 6;
            // 
            // ToolTip1
            // 
            ToolTip1.IsBalloon = true;
            // 
            // ManualCardData
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(316, 172);
            this.Controls.Add(GroupBox1);
            this.Controls.Add(ButtonOk);
            this.Controls.Add(ButtonCancel);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManualCardData";
            this.Opacity = 0.8;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manuelle Kartendaten";
            this.TopMost = true;
            this.Load += new EventHandler(ManualCardData_Load);
            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
