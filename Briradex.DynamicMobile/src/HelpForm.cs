using System;
using System.Drawing;
using System.Windows.Forms;
using Briradex.DynamicMobile.Properties;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Shows the help text of a mobile form until it is closed with OK.
    /// </summary>
    public class HelpForm : Form
    {
        private TextBox _HelpText;
        private Button _ButtonOk;

        public HelpForm(string helpText)
        {
            _HelpText = new TextBox();
            _ButtonOk = new Button();
            SuspendLayout();

            _HelpText.Multiline = true;
            _HelpText.ReadOnly = true;
            _HelpText.ScrollBars = ScrollBars.Vertical;
            _HelpText.Dock = DockStyle.Fill;
            _HelpText.BackColor = Color.White;
            // Backslashes in the text from the server are line breaks, as in the message boxes.
            _HelpText.Text = (helpText ?? "").Replace(@"\", Environment.NewLine);

            _ButtonOk.Text = Resources.OK;
            _ButtonOk.Dock = DockStyle.Bottom;
            _ButtonOk.DialogResult = DialogResult.OK;

            Controls.Add(_HelpText);
            Controls.Add(_ButtonOk);
            AcceptButton = _ButtonOk;
            CancelButton = _ButtonOk;
            Text = Resources.MenuItemHelp;
            ClientSize = new Size(240, 296);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ResumeLayout(false);
        }
    }
}
