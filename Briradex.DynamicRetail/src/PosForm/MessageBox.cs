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
        /// A bare control kept so Screen.FromControl can locate the monitor the add-in is hosted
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
            // Every assignment reports the error: to OnError subscribers if any, otherwise to
            // General.Error, never both. The value is stored afterwards.
            set
            {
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
            PosMessageBox WinForm = new PosMessageBox();
            // The dialog opens at the top-left corner of the screen holding the host control, so
            // on multi-monitor tills it appears beside the POS window rather than on the primary
            // display.
            var Screen = System.Windows.Forms.Screen.FromControl(_Control);
            // Manual startup is required, otherwise WPF ignores the Top and Left set below.
            WinForm.WindowStartupLocation = WindowStartupLocation.Manual;
            WinForm.Top = Screen.Bounds.Top;
            WinForm.Left = Screen.Bounds.Left;
            WinForm.SetLeftButtonContent(yesButtonContent);
            WinForm.SetRightButtonContent(noButtonContent);
            WinForm.SetMessageContent(content);
            // ShowDialog returns a nullable bool; closing the window without a button yields null,
            // which counts as "no" here, same as false.
            return WinForm.ShowDialog() == true;
        }

        [ApplicationVisibleAttribute()]
        public void Message(string content, string okButtonContent)
        {
            PosMessageBox WinForm = new PosMessageBox();
            var Screen = System.Windows.Forms.Screen.FromControl(_Control);
            WinForm.WindowStartupLocation = WindowStartupLocation.Manual;
            WinForm.Top = Screen.Bounds.Top;
            WinForm.Left = Screen.Bounds.Left;
            WinForm.SetLeftButtonContent(okButtonContent);
            WinForm.SetRightButtonContent("");
            WinForm.SetMessageContent(content);
            WinForm.ShowDialog();
        }

    }

}
