/*
 * Hosts the form panels of one mobile application, creates them lazily and switches which one is
 * shown as server data arrives. InitializeXmlApplication supplies the application description. The
 * first read of CurrentForm builds a MobileFormPanel for every form that has an id and opens the
 * application's start form. UpdateForm selects the form named by incoming data and lets it apply
 * the data; then it either sends a confirmation back, or shows that form and hides the one it
 * replaced. Events raised by the form panels are relayed through this panel's own events, and a
 * theme set here is passed on to every panel.
 */
using EvreRex.TButtons;
using EvreRex.TLabels;
using EvreRex.TouchList;
using Briradex.DynamicMobile.ControlData;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using EvreRex.TransparentControls;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Manages a set of MobileFormPanel's and allows setting a theme to all MobileFormPanel's
    /// </summary>
    public sealed class MobileAppPanel : TransparentPanel
    {
        #region Win 7 Phone Apps
        /// <summary>
        /// Application description set by InitializeXmlApplication. OpenForm, ApplicationCode and
        /// LastChanged read through it, so it must be set before they are used.
        /// </summary>
        private MobileApplicationInfo _AppNode;
        #endregion
        public event EventHandler<CommunicationEventArgs> OnSendBack;

        public event EventHandler<PageNavigationEventArgs> OnEnableNavigation;

        public event EventHandler OnRequestCloseApp;
        public event EventHandler FormUpdated;

        #region Win7 Properties
        /// <summary>
        /// Form panels keyed by form id. LoadForms fills it all at once the first time CurrentForm
        /// finds it empty.
        /// </summary>
        private Dictionary<string, MobileFormPanel> Forms { get; set; }
        public string OpenForm { get { return _AppNode.OpenForm; } }
        /// <summary>
        /// Id of the form being shown. It stays empty until CurrentForm defaults it to OpenForm or
        /// UpdateForm sets it.
        /// </summary>
        private string CurrentFormId { get; set; }
        public string ApplicationCode { get { return _AppNode.ApplicationCode; } }
        
        public DateTime LastChanged { get { return _AppNode.LastChanged; } }
        public MobileApplicationInfo AppNode { get { return _AppNode; } }

        public string DeviceId { get; private set; }

        private Theme _Theme = new Theme(Themes.None);

        /// <summary>
        /// Chains to the parameterless constructor first, because the Theme setter enumerates
        /// Forms, which only exists after that constructor runs.
        /// </summary>
        public MobileAppPanel(Theme theme) : this()
        {
            this.Theme = theme;
        }

        public Theme Theme
        {
            get { return _Theme; }
            set
            {
                // Null is stored, but nothing is applied.
                _Theme = value;
                if (value == null)
                    return;
                
                // StaticBackgroundImage is set through the TForm type rather than an instance, so
                // it is shared state and not this panel's own.
                TForm.StaticBackgroundImage = _Theme.BackgroundImage;
                base.BackColor = _Theme.BackColor;

                _Theme = value;
                // Apply Theme to all known forms
                foreach (var form in this.Forms.Values)
                    form.Theme = _Theme;
            }
        }

        /// <summary>
        /// Simulates a user click on the ToolBar with name command.
        /// </summary>
        /// <param name="command"></param>
        public void ClickToolBar(string command)
        {
            // Forwards to CurrentForm, so the first call also loads the forms and creates controls
            // as that property does.
            CurrentForm.ClickToolBar(command);
        }

        public void RefreshContent()
        {
            CurrentForm.RefreshClick(this.CurrentForm, new EventArgs());
        }
        public void ProcessNavigationEvent(object sender, NavigateEventArgs e)
        {
            CurrentForm.ProcessNavigationEvent(sender, e);
        }
        #endregion
        #region Win 7 Phone Apps
        public MobileAppPanel(MobileApplicationInfo mobileApp, string deviceId, Theme theme) : this()
        {
            this.InitializeXmlApplication(mobileApp, deviceId, theme);
        }
        /// <summary>
        /// Creates the form map before anything else can touch it. The capacity of 20 only presizes
        /// the dictionary.
        /// </summary>
        public MobileAppPanel()
        {
            Forms = new Dictionary<string, MobileFormPanel>(20);

            this.BackgroundOpacityPercent = 0;
        }
        
        /// <summary>
        /// Stores the device id, application and theme, and docks the panel to fill its parent. A
        /// description without forms is rejected only after all of this is stored, so the panel
        /// still holds it when ArgumentException is thrown.
        /// </summary>
        public void InitializeXmlApplication(MobileApplicationInfo app, string deviceId, Theme theme)
        {
            if (app == null)
                throw new ArgumentNullException("app");

            DeviceId = deviceId;
            
            this.Dock = DockStyle.Fill;
            _AppNode = app;
            this.Theme = theme;
            this.Name = app.Name;

            if (_AppNode.FormsCount == 0)
            {
                throw new ArgumentException("Application does not contain any Forms");
            }
        }
        #endregion Win 7 Phone Apps

        /// <summary>
        /// Re-raises a form panel's send-back with this panel as sender, so subscribers see the
        /// application panel rather than the form.
        /// </summary>
        private void FormPanelOnSendBack(object sender, CommunicationEventArgs e)
        {
            if (OnSendBack != null)
            {
                OnSendBack(this, e);
            }
        }

        /// <summary>
        /// Pushes the current and maximum page into the grid that raised the event. It then resumes
        /// layout and invalidates the grid's parent so the new paging state is painted. A sender
        /// that is not a DynamicDataGrid only resumes layout.
        /// </summary>
        public void SetPagingInfo(object sender, PageNavigationEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            DynamicDataGrid grid = sender as DynamicDataGrid;
            if (grid != null)
            {
                grid.SetPagingInfo(e.CurrentPage, e.MaxPage);
            }
            this.ResumeLayout(true);
            if (grid != null) grid.Parent.Invalidate();
        }

        public void CallSendBack(object sender, CommunicationEventArgs e)
        {
            CurrentForm.CallSendBack(sender, e);
        }
        public void FocusInitialControl()
        {
            CurrentForm.FocusInitialControl();
        }
        /// <summary>
        /// Sequence id of the current form's PreviousRecord, or -1 when there is none.
        /// </summary>
        public int CurrentSequenceId
        {
            get
            {
                return CurrentForm.PreviousRecord != null
                           ? CurrentForm.PreviousRecord.SequenceId
                           : -1;
            }
        }
        /// <summary>
        /// True only when an application is set and it lists at least one form.
        /// </summary>
        public bool Initialized
        {
            get
            {
                if (_AppNode != null)
                    return (_AppNode.FormsCount > 0);
                return false;
            }
        }

        /// <summary>
        /// Prepares the form to show on demand. It loads all forms when the map is empty and
        /// defaults the id to OpenForm. On a form's first access it creates the form's controls and
        /// parents the panel to this one, filling it and taking this theme. It returns null when
        /// the id is not among the loaded forms.
        /// </summary>
        internal MobileFormPanel CurrentForm
        {
            get
            {
                if (Forms.Count == 0)
                    LoadForms();
                if (string.IsNullOrEmpty(CurrentFormId))
                    CurrentFormId = OpenForm;
                if (Forms.ContainsKey(CurrentFormId))
                {
                    if (!Forms[CurrentFormId].ControlsCreated)
                    {
                        var formPanel = Forms[CurrentFormId];
                        // Parenting, sizing and theming happen only when CreateControls reports
                        // success. Otherwise the panel is returned without a parent.
                        if (formPanel.CreateControls())
                        {
                            formPanel.Parent = this;
                            formPanel.Size = this.ClientSize;
                            formPanel.Dock = DockStyle.Fill;
                            formPanel.AutoScroll = false;
                            formPanel.Theme = this.Theme;
                        }
                    }
                    return Forms[CurrentFormId];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Builds a panel for each form with a non-empty id. Without InitializeXmlApplication there
        /// is no description to load, so it throws.
        /// </summary>
        private void LoadForms()
        {
            if (_AppNode == null)
                throw new MobileApplicationException("MobileAppPanel not initialized properly");
            foreach (var formInfo in _AppNode.Forms)
            {
                if (!string.IsNullOrEmpty(formInfo.Id))
                    LoadForm(formInfo);
            }
        }

        private void LoadForm(MobileFormInfo mfi)
        {
            // Handlers are wired only the first time an id is seen. Loading an id again replaces
            // its panel without attaching handlers to the new one.
            bool attachEvents = false;
            if (!Forms.ContainsKey(mfi.Id))
            {
                // The placeholder reserves the key, so the next line can assign the panel whether
                // or not the id was new.
                Forms.Add(mfi.Id, null);
                attachEvents = true;
            }
            Forms[mfi.Id] = CreateForm(mfi, attachEvents);
        }

        /// <summary>
        /// Builds and themes a panel and optionally wires its events. The panel moves into
        /// formPanel, and form is cleared, only after setup succeeds, so finally disposes it only
        /// when setup threw.
        /// </summary>
        private MobileFormPanel CreateForm(MobileFormInfo mfi, bool attachEvents)
        {
            MobileFormPanel form = null;
            MobileFormPanel formPanel = null;
            try
            {
                form = new MobileFormPanel(mfi, this.DeviceId);
                form.Theme = this.Theme;
                if (attachEvents)
                {
                    form.OnEnableNavigation += FormPanelOnEnableNavigation;
                    form.OnSendBack += FormPanelOnSendBack;
                    form.OnRequestCloseForm += FormPanelOnRequestCloseForm;
                    form.OnControlGotFocus += this.ControlGotFocus;
                }
                formPanel = form;
                form = null;
            }
            finally
            {
                if (form != null)
                    form.Dispose();
            }
            return formPanel;
        }

        /// <summary>
        /// Whenever a control gets focus, the host form settings are applied again and the current
        /// form is shown.
        /// </summary>
        private void ControlGotFocus(object sender, EventArgs e)
        {
            RefreshForm();
        }

        /// <summary>
        /// A subscriber to OnRequestCloseApp takes over closing. With none, the panel closes its
        /// parent Form directly, and does nothing if the parent is not a Form.
        /// </summary>
        private void FormPanelOnRequestCloseForm(object sender, EventArgs e)
        {
            if (OnRequestCloseApp != null)
                OnRequestCloseApp(sender, e);
            else
            {
                Form myForm = this.Parent as Form;
                if (myForm != null)
                    myForm.Close();
            }
        }
        private void FormPanelOnEnableNavigation(object sender, PageNavigationEventArgs e)
        {
            if (OnEnableNavigation != null)
                OnEnableNavigation(sender, e);
        }
        /// <summary>
        /// Applies server data to the form it names and reacts to the outcome. A null dataInfo only
        /// raises FormUpdated. Network, timeout and XML failures are wrapped in
        /// MobileApplicationException. During LogOff, XML failures, ApplicationException and other
        /// general failures are swallowed.
        /// </summary>
        public void UpdateForm(MobileFormDataInfo dataInfo, SendBackReason reason)
        {
            UpdateFormResult updateFormResult = UpdateFormResult.ShowForm;
            MobileFormPanel previousForm = null;
            try
            {
                if (dataInfo != null)
                {
                    // CurrentForm is read first: it opens the application's OpenForm the first
                    // time, which must not count as the form being left.
                    if (CurrentForm != null)
                        if (CurrentFormId != dataInfo.Id)
                        {
                            // The old form is recorded only on a switch to a different id, so an
                            // update to the form already shown never hides it.
                            previousForm = CurrentForm;
                        }
                    CurrentFormId = dataInfo.Id;
                    updateFormResult = CurrentForm.UpdateForm(dataInfo);

                    switch (updateFormResult)
                    {
                        // Confirmation results are sent back at once and return early, so
                        // FormUpdated is not raised for them.
                        case UpdateFormResult.ConfirmCancel:
                            CurrentForm.CallSendBack(CurrentForm, SendBackReason.ConfirmCancel, true);
                            return;
                        case UpdateFormResult.ConfirmOk:
                            CurrentForm.CallSendBack(CurrentForm, SendBackReason.ConfirmOk, true);
                            return;
                        // The new form is made visible before the old one is hidden.
                        case UpdateFormResult.ShowForm:
                            RefreshForm();
                            if (previousForm != null)
                                previousForm.Visible = false;
                            break;
                    }
                }
                // Raised for ShowForm, for any other result, and when dataInfo is null.
                if (FormUpdated != null)
                    FormUpdated(this, new EventArgs());
            }
            catch (SocketException ex)
            {
                throw new MobileApplicationException("Could not connect to server.\r\nPlease check the network connectivity and your local settings.",
                    ex);
            }
            catch (IOException ex)
            {
                throw new MobileApplicationException("Timeout while reading ProgressForm Server. The server did not answer in time.\r\n\r\nPlease retry.",
                    ex);
            }
            catch (System.Xml.XmlException ex)
            {
                if (reason != SendBackReason.LogOff)
                    throw new MobileApplicationException(@"The Server Application caused an Error. Please check and confirm at the server", ex);
            }
            catch (NavException)
            {
                // NavException is caught before the broader handlers, so it propagates unchanged
                // whatever the reason.
                throw;
            }
            catch (ApplicationException)
            {
                // Outside LogOff, the ApplicationException is rethrown as is, keeping its stack
                // trace.
                if (reason == SendBackReason.LogOff)
                    return;
                throw;
            }
            catch (Exception ex)
            {
                if (reason == SendBackReason.LogOff)
                {
                    return;
                }
                // Any other failure becomes MobileApplicationException, with the original message
                // after "General Error".
                throw new MobileApplicationException(string.Format(CultureInfo.CurrentCulture, "General Error\n{0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Acts only when the panel has a parent. A parent Form is made maximized and borderless
        /// with no control box and takes the current form's menu. This happens between
        /// SuspendLayout and ResumeLayout, so the Form lays out once. The current form is then made
        /// visible.
        /// </summary>
        private void RefreshForm()
        {
            if (Parent != null)
            {
                Form myForm = Parent as Form;
                if (myForm != null)
                {
                    myForm.SuspendLayout();
                    myForm.Menu = this.CurrentForm.Menu;
                    myForm.WindowState = FormWindowState.Maximized;
                    myForm.ControlBox = false;
                    myForm.MaximizeBox = false;
                    myForm.MinimizeBox = false;
                    myForm.FormBorderStyle = FormBorderStyle.None;
                    myForm.BringToFront();
                    myForm.ResumeLayout();
                }

                this.CurrentForm.Visible = true;
            }
        }
    }
}
