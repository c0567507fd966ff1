/*
 * Exposes to the hosting client a control add-in that shows modal WPF dialogs for confirmations
 * and plain notices. Both dialog methods build a new PosMessageBox, place it at the top-left
 * corner of the screen holding the add-in's placeholder control, and block until it closes. Errors
 * assigned to LastError go to OnError subscribers, or to a general error routine when no handler
 * is attached.
 */
using Briradex.DynamicRetail.PosDeviceManager;
using Briradex.Licensing;
using Briradex.Tools;
using Briradex.DynamicRetail.PosForm;
using Briradex.DynamicRetail.Bankomat.AddIn;
using System;
using System.Windows.Forms;
using Microsoft.Dynamics.Framework.UI.Extensibility;
using Microsoft.Dynamics.Framework.UI.Extensibility.WinForms;
using System.Windows;

namespace Briradex.DynamicRetail.PosForm
{
    [ControlAddInExport("Briradex.DynamicRetail.MessageBox")]
    public class MessageBox : WinFormsControlAddInBase
    {
        [ApplicationVisibleAttribute()]
        public event EventHandler<ApplicationExceptionEventArgs> OnError;

        private System.Exception _LastError;

        /// <summary>
        /// The empty control is handed to the host and also tells the dialogs which screen to open
        /// on.
        /// </summary>
        private System.Windows.Forms.Control _Control = new System.Windows.Forms.Control();

        protected override Control CreateControl()
        {

            return _Control;
        }

        public System.Exception LastError
        {
            get { return _LastError; }
            set
            {
                // Subscribers take precedence over the fallback; the value is stored afterwards in
                // either case.
                if (OnError != null)
                    OnError(this, new ApplicationExceptionEventArgs(value));
                else
                    Tools.General.Error(value);
                _LastError = value;
            }
        }

        public override bool AllowCaptionControl { get { return false; } }

        [ApplicationVisibleAttribute()]
        public bool Confirm(string content, string yesButtonContent, string noButtonContent)
        {
            PosMessageBox messageBox = new PosMessageBox();
            var screen = System.Windows.Forms.Screen.FromControl(_Control);
            // Manual startup location lets the Top and Left values below take effect.
            messageBox.WindowStartupLocation = WindowStartupLocation.Manual;
            messageBox.Top = screen.Bounds.Top;
            messageBox.Left = screen.Bounds.Left;
            messageBox.SetLeftButtonContent(yesButtonContent);
            messageBox.SetRightButtonContent(noButtonContent);
            messageBox.SetMessageContent(content);
            // ShowDialog returns a nullable bool, so both null and false count as No.
            return messageBox.ShowDialog() == true;
        }

        [ApplicationVisibleAttribute()]
        public void Message(string content, string okButtonContent)
        {
            PosMessageBox messageBox = new PosMessageBox();
            var screen = System.Windows.Forms.Screen.FromControl(_Control);
            messageBox.WindowStartupLocation = WindowStartupLocation.Manual;
            messageBox.Top = screen.Bounds.Top;
            messageBox.Left = screen.Bounds.Left;
            messageBox.SetLeftButtonContent(okButtonContent);
            // The right button gets empty text, and the dialog result is ignored.
            messageBox.SetRightButtonContent("");
            messageBox.SetMessageContent(content);
            messageBox.ShowDialog();
        }

    }

}
