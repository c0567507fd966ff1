/*
 * Upper-cases and trims a code box's text when it is validated: the constructor subscribes the
 * handler and sets the control type, and the handler rewrites the sender's text in place.
 */
using System;
using Briradex.DynamicMobile.ControlInfo;
using System.ComponentModel;
using Briradex.DynamicMobile.Forms;
using System.Globalization;

namespace Briradex.DynamicMobile.Controls
{
    public class DynamicCodeBox : DynamicTextBox
    {

        public DynamicCodeBox(ControlInfo.MobileControlInfo control)
            : base(control)
        {
            this.Validating += new CancelEventHandler(this.TextBoxValidating);
            this.ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.CodeBox;
        }

        private void TextBoxValidating(object sender, CancelEventArgs e)
        {
            DynamicTextBoxBase textBox = sender as DynamicTextBoxBase;
            if (textBox != null)
            {
                // Invariant culture keeps the casing the same whatever the device locale, so " ab1
                // " becomes "AB1".
                textBox.Text = textBox.Text.ToUpper(CultureInfo.InvariantCulture).Trim();
            }
            else
            {
                // A sender of neither type is left unchanged.
                DynamicAssistBoxBase assistBox = sender as DynamicAssistBoxBase;
                if (assistBox != null)
                {
                    assistBox.Text = assistBox.Text.ToUpper(CultureInfo.InvariantCulture).Trim();
                }
            }
        }

    }
}
