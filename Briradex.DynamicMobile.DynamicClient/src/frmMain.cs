using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlData;
using EvreRex.TransparentControls;

namespace Briradex.DynamicMobile.DynamicClient
{
    /// <summary>
    /// Main window of the client: runs the mobile application that the Dynamics NAV server
    /// defines for the device in the chosen company.
    /// </summary>
    internal class frmMain : TForm
    {
        private readonly Settings settings = new Settings();
        private ServerConnection connection;
        private MobileAppPanel app;
        private readonly NavigationToolBar toolBar = new NavigationToolBar();

        /// <summary>
        /// Only Windows CE devices have a soft input panel.
        /// </summary>
        public static bool CanHaveInputPanel
        {
            get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
        }

        public frmMain()
        {
            this.Text = "Dynamic Mobile";
            this.ClientSize = new Size(240, 294);
            this.Menu = new MainMenu();
            this.Menu.MenuItems.Add("Settings", (sender, e) => ShowSettings());
            this.Menu.MenuItems.Add("Exit", (sender, e) => Close());
            // Paging of the application's lists: the buttons are shown as the form allows.
            toolBar.GripStyle = ToolStripGripStyle.Hidden;
            toolBar.Dock = DockStyle.Bottom;
            toolBar.ItemClicked += (sender, e) => app.ClickToolBar(e.ClickedItem.Tag as string);
            this.Controls.Add(toolBar);
        }

        /// <summary>
        /// Starts the application, or asks for the connection settings first while they are incomplete.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (settings.ConnectionSettingsComplete)
                StartApplication();
            else
                ShowSettings();
        }

        private void ShowSettings()
        {
            using (frmSettings form = new frmSettings(settings))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    StartApplication();
            }
        }

        /// <summary>
        /// Gets the application from the server, shows it and asks the server for its first form.
        /// </summary>
        private void StartApplication()
        {
            if (app != null)
            {
                this.Controls.Remove(app);
                app.Dispose();
                app = null;
            }
            Briradex.DynamicMobile.Controls.Settings.VerticalOffset = settings.VerticalOffset;
            Theme theme = new Theme(settings.Theme);
            theme.FontFamily = settings.FontFamily;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(settings.LanguageId);
                connection = new ServerConnection(settings);
                app = new MobileAppPanel(connection.GetApplication(settings.CompanyName, settings.DeviceId), settings.DeviceId, theme);
                app.OnSendBack += AppSendBack;
                app.OnRequestCloseApp += (sender, e) => Close();
                app.OnEnableNavigation += (sender, e) => toolBar.NavigationEnabled = e.Navigation;
                this.Controls.Add(app);
                app.BringToFront();
                app.RefreshContent();
            }
            catch (Exception ex)
            {
                General.Error(app, ex.Message);
            }
        }

        /// <summary>
        /// Sends the form data to the server; an error goes back to the panel, which shows it.
        /// The answer is shown after the panel's send has returned, so that a confirmation
        /// answered there can be sent in turn.
        /// </summary>
        private void AppSendBack(object sender, CommunicationEventArgs e)
        {
            MobileFormDataInfo answer = connection.SendFormData(settings.CompanyName, e.DeviceId, e.Form);
            SendBackReason reason = e.Reason;
            if (reason != SendBackReason.LogOff)
                BeginInvoke(new Action(() => ShowAnswer(answer, reason)));
        }

        private void ShowAnswer(MobileFormDataInfo answer, SendBackReason reason)
        {
            try
            {
                app.UpdateForm(answer, reason);
            }
            catch (Exception ex)
            {
                General.Error(app, ex.Message);
            }
        }
    }
}
