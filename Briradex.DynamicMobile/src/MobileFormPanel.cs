/*
 * Builds a mobile form's Windows Forms controls from its definition and keeps them in a dictionary
 * by control Id. It turns key navigation, clicks and focus changes into upload requests, and
 * writes each server response back into the controls. Control is created once by CreateControls,
 * shown through the Visible setter, and reacts to user input through ButtonClick, SendOnValidate
 * and the grid handlers. Each upload builds its data in CreateResponseInfo and goes out through
 * CallSendBack, which raises OnSendBack. UpdateForm then stores the response as PreviousRecord,
 * fills the controls and re-arms NeedSendBack. UpdateForm indexes XmlControls by every defined
 * control Id, so CreateControls must have run first.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Globalization;

using Briradex.DynamicMobile.Controls;

using EvreRex.TransparentControls;
using System.Diagnostics.CodeAnalysis;
using Briradex.DynamicMobile.Properties;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.ControlData;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Represents a MobileForm.
    /// A DynamicFormPanel can contain DynamicControls and may have children.
    /// </summary>
    class MobileFormPanel : DynamicPanel
    {
        /// <summary>
        /// OnSendBack is raised when data should be uploaded to the server
        /// </summary>
        public event EventHandler<CommunicationEventArgs> OnSendBack;
        /// <summary>
        /// Raised by the NavigationEnabled setter with the new value; UpdateForm sets that property
        /// on every response.
        /// </summary>
        public event EventHandler<PageNavigationEventArgs> OnEnableNavigation;
        /// <summary>
        /// Raised by LogOffClick once the user has confirmed and the log-off send back has been
        /// attempted.
        /// </summary>
        public event EventHandler OnRequestCloseForm;

        /// <summary>
        /// This is a public delegate field rather than an event; c_GotFocus forwards the GotFocus
        /// of every control built in CreateControls to it.
        /// </summary>
        public EventHandler OnControlGotFocus;

        /// <summary>
        /// Copied into every CommunicationEventArgs this panel builds, so each upload carries the
        /// device that sent it.
        /// </summary>
        public string DeviceId { get; private set; }

        //Flag that marks whether data should be sent back, and a timer that refocuses the active control after an update
        private bool NeedSendBack = false;
        /// <summary>
        /// NeedSendBack is set true after CreateControls and after each UpdateForm, and is cleared
        /// when CallSendBack starts a send. A failed send sets it true again, so only one
        /// non-forced upload goes out per response. The timer is armed by the Visible setter and
        /// disarms itself in FormUpdateTimerTick.
        /// </summary>
        private Timer FormUpdateTimer = new Timer();

        //FormInfo is the definition of the Form.
        private MobileFormInfo _MobileFormInfo = null;
        /// <summary>
        /// FormInfo is the definition of the Form.
        /// </summary>
        public MobileFormInfo FormInfo
        {
            get
            {
                return _MobileFormInfo;
            }
        }

        /// <summary>
        /// Constructor for MobileFormPanel
        /// </summary>
        /// <param name="mobileFormInfo">The definition for the form which will be shown</param>
        [SuppressMessage("Microsoft.Mobility", "CA1601:DoNotUseTimersThatPreventPowerStateChanges", Justification = "This timer just fires once and disables itself after getting fired in the event handler")]
        public MobileFormPanel(MobileFormInfo mobileFormInfo, string deviceId)
        {
            // The definition is kept and changed in place: its Position is overwritten by grid
            // events and responses, and DefaultButton may be set while the controls are built.
            _MobileFormInfo = mobileFormInfo;
            DeviceId = deviceId;
            Dock = DockStyle.Fill;
            // Keyed by control Id and sized to the number of defined controls; CreateControls is
            // what fills it.
            XmlControls = new Dictionary<string, DynamicUserControl>(mobileFormInfo.Controls.Count);
            // A Windows Forms Timer starts disabled, so this 10 ms interval only matters once the
            // Visible setter enables it.
            FormUpdateTimer.Interval = 10;
            FormUpdateTimer.Tick += new EventHandler(FormUpdateTimerTick);
            EvreRex.MessageBox.MessageBoxModal.Init();
        }

        private Theme _Theme;
        public Theme Theme
        {
            get
            {
                return _Theme;
            }
            set
            {
                // Pushes the theme into every control already created; controls built later get it
                // in CreateControls.
                this._Theme = value;
                foreach (var p in XmlControls.Values)
                    p.Theme = value;
            }
        }

        /// <summary>
        /// Builds the controls only on the first call. Later calls do nothing and return true,
        /// because the flag is set before the loop runs.
        /// </summary>
        public bool CreateControls()
        {
            if (!_ControlsCreated)
            {
                // Clears any child controls left on the panel before the controls from the
                // definition are added.
                InitValues();
                _ControlsCreated = true;

                int tabIndex = 0;
                SuspendLayout();
                // i holds the control count and j walks the definition in order, so tab order
                // follows definition order. For example, three defined controls get TabIndex 1, 2
                // and 3.
                for (int i = _MobileFormInfo.Controls.Count, j = 0; j < i; j++)
                {
                    var mobileControlInfo = _MobileFormInfo.Controls[j];
                    tabIndex++;
                    // CreateUserControl hands back the existing control when its Id is already in
                    // XmlControls. In that case, and for a null Id, the Dictionary.Add below
                    // throws, so duplicate or missing Ids in the definition stop the build.
                    var c = CreateUserControl(mobileControlInfo);
                    AddControl(c);
                    c.TabIndex = tabIndex;
                    c.Theme = Theme;
                    XmlControls.Add(c.Id, c);
                    c.GotFocus += new EventHandler(c_GotFocus);
                }
                // With no current control, the base panel's GetClosestControl chooses where focus
                // starts.
                FocusNextControl(null, Navigation.Down);
                ResumeLayout();
                // Arms the first non-forced upload; without this, CallSendBack would drop every
                // send that is not forced until UpdateForm runs.
                NeedSendBack = true;
            }
            return _ControlsCreated;
        }

        void c_GotFocus(object sender, EventArgs e)
        {
            if (OnControlGotFocus != null)
                OnControlGotFocus(sender, e);
        }

        private bool _ControlsCreated = false;
        public bool ControlsCreated
        {
            get
            {
                return _ControlsCreated;
            }
        }

        /// <summary>
        /// Focus the current active control. 
        /// For some reasons focus gets lost after updating the form, so we set it again
        /// </summary>
        private void FormUpdateTimerTick(object sender, EventArgs e)
        {
            //Disable the timer (It is only meant to fire ONCE)
            FormUpdateTimer.Enabled = false;
            // Refocuses only when there is an active control and it has lost focus, so an already
            // focused control is not disturbed.
            if (ActiveControl != null)
                if (!ActiveControl.Focused)
                    ActiveControl.Focus();
        }

        /// <summary>
        /// Remove all controls and dispose them
        /// </summary>
        private void InitValues()
        {
            // Always removes index 0, because each removal shrinks the collection; the loop stops
            // once it is empty.
            while (Controls.Count > 0)
                RemoveControl(Controls[0]);
        }

        /// <summary>
        /// SendOnValidate sets this to the form's default button Id or to the text box Id.
        /// ButtonClick compares it so the same button does not send twice.
        /// </summary>
        private string LastSentBackFromControlID = "";
        /// <summary>
        /// Re-entrancy guard for CallSendBack: a send started from inside an OnSendBack handler
        /// returns at once.
        /// </summary>
        private bool sending = false;

        /// <summary>
        /// ButtonClick is wired to buttons and link labels. ButtonClick first clears
        /// LastSentBackFromControlID and focuses the button. If that focus change makes a changed
        /// SendControl text box lose focus, SendOnValidate runs and sets the Id. If the Id it sets
        /// is this button's (the form default button), the click sends nothing because the
        /// validation has already gone out with that Id. A sender that is none of the three checked
        /// types leaves the reason at None, and nothing is sent.
        /// </summary>
        private void ButtonClick(object sender, EventArgs e)
        {
            string controlid = "";
            SendBackReason SendBackReason = SendBackReason.None;
            var button = sender as DynamicButton;
            if (button != null)
            {
                LastSentBackFromControlID = "";
                button.Focus();
                if (LastSentBackFromControlID != button.Id)
                {
                    bool allowbutton = false;
                    // An empty ConfirmText needs no dialog; otherwise the click goes through only
                    // if the user confirms.
                    allowbutton = String.IsNullOrEmpty(button.ConfirmText) || General.Confirm(this.Parent as MobileAppPanel, button.ConfirmText, false);
                    if (allowbutton)
                    {
                        // Lookup buttons report only the lookup result without a control Id. Every
                        // other button type sends a Submit naming itself.
                        switch (button.ButtonType)
                        {
                            case ButtonType.LookupOk:
                                SendBackReason = SendBackReason.LookupOk;
                                break;
                            case ButtonType.LookupCancel:
                                SendBackReason = SendBackReason.LookupCancel;
                                break;
                            default:
                                controlid = button.Id;
                                SendBackReason = SendBackReason.Submit;
                                break;
                        }
                    }
                }
            }
            else
            {
                // A text box sender is reported as Validate and a picture box sender as
                // AssistEdit, each with its own Id.
                var txtBox = sender as DynamicTextBox;
                if (txtBox != null)
                {
                    controlid = txtBox.Id;
                    SendBackReason = SendBackReason.Validate;
                }
                else
                {
                    var picBox = sender as DynamicPictureBox;
                    if (picBox != null)
                    {
                        controlid = picBox.Id;
                        SendBackReason = SendBackReason.AssistEdit;
                    }
                }
            }
            // These sends pass true as the third argument, as the assist-edit paths do.
            // SendOnValidate, the menu and the toolbar pass false.
            if (SendBackReason != SendBackReason.None)
                CallSendBack(sender, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason, controlid), true));
        }

        /// <summary>
        /// Called when the AssistEdit button is clicked
        /// </summary>
        /// <param name="sender">The User Control</param>
        private void AssistEditClick(object sender, EventArgs e)
        {
            string controlid = "";
            // This cast expects the sender to be a DynamicTextBox, although CreateUserControl
            // attaches this handler to any control whose definition has HasAssistEdit.
            controlid = ((DynamicTextBox)sender).Id;
            CallSendBack(sender, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.AssistEdit, controlid), true));
        }

        /// <summary>
        /// Show() / Hide() Proxy. Because some work needs to be done when this Page gets shown.
        /// </summary>
        public bool Visible
        {
            // This property hides the inherited Visible, so the showing work below runs only when
            // it is set through a MobileFormPanel reference.
            get
            {
                return base.Visible;
            }
            set
            {
                // Setting the current value again does nothing, so the dialogs and focus steps run
                // only on a real change.
                if (value != Visible)
                {
                    if (value)
                    {
                        SuspendLayout();
                        Show();
                        if (Parent != null)
                            Parent.BringToFront();
                        ResumeLayout(true);

                        // Shows any message, error or confirm text still on PreviousRecord. These
                        // texts are cleared once shown, so anything UpdateForm already displayed
                        // is not shown a second time. The result is ignored here.
                        ShowUserDialogs();
                        // A configured ActiveControlOnOpen must name a created control. An unknown
                        // Id throws, as does a control the container refuses to make active.
                        if (!String.IsNullOrEmpty(_MobileFormInfo.ActiveControlOnOpen))
                        {
                            DynamicUserControl userControl;
                            XmlControls.TryGetValue(_MobileFormInfo.ActiveControlOnOpen, out userControl);
                            if (userControl == null)
                                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Control with Id {0} was defined as ActiveControlOnOpen for ProgressForm {1}, but does not exist in the list of controls.", _MobileFormInfo.ActiveControlOnOpen, _MobileFormInfo.Id));
                            ActiveControl = userControl;
                            if (ActiveControl == null)
                                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Control with Id {0} was defined as ActiveControlOnOpen for ProgressForm {1}, exists, but has not been created yet.", _MobileFormInfo.ActiveControlOnOpen, _MobileFormInfo.Id));
                        }
                        else
                        {
                            // Without a configured start control, GetClosestControl picks one
                            // starting from no control with Left as the direction.
                            FocusNextControl(null, Navigation.Left);
                        }
                        BringToFront();
                        // Refocuses the active control about 10 ms later, after the showing and
                        // layout have finished.
                        FormUpdateTimer.Enabled = true;
                    }
                    else
                        Hide();
                }
            }
        }

        /// <summary>
        /// Focus next control on the form, because of arrow keys or after uploading
        /// </summary>
        private void FocusNextControl(DynamicUserControl control, Navigation navigation)
        {
            // GetClosestControl from the base panel chooses the target from the current control
            // and direction.
            ActiveControl = GetClosestControl(control, navigation);
        }

        /// <summary>
        /// Controller for ScanBox/ScanBox/DynamicsTextBox Enter Event
        /// </summary>
        public void ProcessNavigationEvent(object sender, NavigateEventArgs e)
        {
            // Events are ignored until UpdateForm has set PreviousRecord. The event's SequenceId
            // must match the current response's, unless it is -1. For example, after response 7 an
            // event carrying 6 is dropped, while one carrying 7 or -1 is handled.
            if (PreviousRecord != null)
                if ((e.SequenceId == PreviousRecord.SequenceId) || (e.SequenceId == -1))
                {
                    switch (e.Navigation)
                    {
                        case Navigation.Enter:
                            // Compares the exact type, so only a DynamicButton itself, not a
                            // subclass, turns Enter into a click.
                            Type type = ActiveControl.GetType();
                            if (type == typeof(DynamicButton))
                            {
                                ButtonClick(this.ActiveControl, e);
                                e.Handled = true;
                            }
                            else
                            {
                                // Checks the event's sender, not ActiveControl, for an editable
                                // text box with unsent changes.
                                var txtBox = sender as DynamicTextBox;
                                if (txtBox != null)
                                    if (txtBox.Editable && txtBox.Changed)
                                    {
                                        SendOnValidate(sender, e);
                                        e.Handled = true;
                                    }
                                // When no validation was sent, Enter moves focus like an arrow
                                // key, with Enter passed as the direction.
                                if (!e.Handled)
                                    FocusNextControl(ActiveControl, e.Navigation);
                            }
                            break;
                        case Navigation.Escape:
                            // Escape behaves like the Back menu item and sends a Back request.
                            BackClick(ActiveControl, new EventArgs());
                            e.Handled = true;
                            break;
                        case Navigation.Up:
                        case Navigation.Down:
                        case Navigation.Left:
                        case Navigation.Right:
                            FocusNextControl(ActiveControl, e.Navigation);
                            e.Handled = true;
                            break;
                        // Next moves focus the same way the arrow keys do.
                        case Navigation.Next:
                            FocusNextControl(ActiveControl, e.Navigation);
                            e.Handled = true;
                            break;

                    }
                }
        }

        /// <summary>
        /// When a DynamicTextBox loses focus or moves to a next control after pressing Enter
        /// this method will send the information back (if needed).
        /// </summary>
        private void SendOnValidate(object sender, EventArgs e)
        {
            // Runs on LostFocus for controls defined with SendControl and on Enter from
            // ProcessNavigationEvent. It sends only if the text box changed and its parent is
            // visible, so focus lost while the form is hidden sends nothing.
            var txtBox = sender as DynamicTextBox;
            if (txtBox != null)
            {
                if (txtBox.Changed && txtBox.Parent.Visible)
                {
                    bool allowvalidate = false;
                    allowvalidate = String.IsNullOrEmpty(txtBox.ConfirmText);
                    if (!allowvalidate)
                    {
                        allowvalidate = General.Confirm(this.Parent as MobileAppPanel, txtBox.ConfirmText, false);
                    }
                    if (allowvalidate)
                    {
                        // When the form has a default button, the validation is reported as coming
                        // from that button. Its Id is also stored so ButtonClick can skip a
                        // duplicate click.
                        if (!String.IsNullOrEmpty(_MobileFormInfo.DefaultButton))
                            LastSentBackFromControlID = _MobileFormInfo.DefaultButton;
                        else
                            LastSentBackFromControlID = txtBox.Id;
                        // This send is not forced, so it goes out only while NeedSendBack is still
                        // true.
                        CallSendBack(sender, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.Validate, LastSentBackFromControlID), false));
                    }
                }
            }
        }

        /// <summary>
        /// Creates the User Controls (e.g. Button, Table, etc)
        /// </summary>
        private DynamicUserControl CreateUserControl(MobileControlInfo mobileControlInfo)
        {
            // A control whose non-empty Id is already registered is reused rather than built
            // again.
            if (!String.IsNullOrEmpty(mobileControlInfo.Id))
                if (XmlControls.ContainsKey(mobileControlInfo.Id))
                {
                    return XmlControls[mobileControlInfo.Id];
                }
            // control is cleared just before returning, so the finally block disposes it only when
            // an exception left a half-wired control behind.
            DynamicUserControl control = null;
            DynamicUserControl result = null;
            try
            {
                switch (mobileControlInfo.ControlType)
                {
                    case ControlType.Label:
                        control = new DynamicLabel(mobileControlInfo);
                        break;

                    case ControlType.TextBox:
                        control = new DynamicTextBox(mobileControlInfo);
                        break;

                    case ControlType.NumericUpDown:
                        control = new DynamicNumericUpDown(mobileControlInfo);
                        break;

                    case ControlType.LinkLabel:
                        control = new DynamicLinkLabel(mobileControlInfo);
                        control.Click += new EventHandler(ButtonClick);
                        break;

                    // CodeBox and ScanBox both build a DynamicCodeBox.
                    case ControlType.CodeBox:
                        control = new DynamicCodeBox(mobileControlInfo);
                        break;

                    case ControlType.PasswordBox:
                        control = new DynamicPasswordBox(mobileControlInfo);
                        break;

                    case ControlType.CheckBox:
                        control = new DynamicCheckBox(mobileControlInfo);
                        break;

                    // Submit, Cancel and Button share one control type; what a click sends is
                    // decided by ButtonType in ButtonClick.
                    case ControlType.Submit:
                    case ControlType.Cancel:
                    case ControlType.Button:
                        control = new DynamicButton(mobileControlInfo);
                        control.Click += new EventHandler(ButtonClick);
                        break;

                    case ControlType.ScanBox:
                        control = new DynamicCodeBox(mobileControlInfo);
                        break;

                    case ControlType.Image:
                        control = new DynamicPictureBox(mobileControlInfo);
                        break;

                    case ControlType.DatePicker:
                        control = new DynamicDatePicker(mobileControlInfo);
                        break;

                    case ControlType.Table:
                        // The grid starts at the form's current Position and is read-only. Its
                        // record, lookup and assist-edit events feed the handlers below.
                        var dynamicDataGrid = new DynamicDataGrid(mobileControlInfo, _MobileFormInfo.Position);
                        dynamicDataGrid.OnAfterGetRecord += new EventHandler(DataGridOnAfterGetRecord);
                        dynamicDataGrid.LookupFinished += new EventHandler<DialogResultEventArgs>(DataGridLookupFinished);
                        dynamicDataGrid.OnAssistEditClick += new EventHandler(DataGridOnAssistEditClick);
                        dynamicDataGrid.ReadOnly = true;
                        control = dynamicDataGrid;
                        break;

                    case ControlType.ListBox:
                        // The list box is held as a DynamicComboBox, which it derives from, and
                        // gets the selection items from the definition.
                        DynamicComboBox dynamicListBox = new DynamicListBox(mobileControlInfo);
                        dynamicListBox.SetItems(mobileControlInfo.SelectionItems, null);
                        control = dynamicListBox;
                        break;

                    case ControlType.ComboBox:
                        DynamicComboBox dynamicComboBox = new DynamicComboBox(mobileControlInfo);
                        dynamicComboBox.SetItems(mobileControlInfo.SelectionItems, null);
                        control = dynamicComboBox;
                        break;

                    // Any control type not listed is shown as a label.
                    default:
                        control = new DynamicLabel(mobileControlInfo);
                        break;
                }
                if (control != null)
                {
                    // Every created control routes its key navigation through
                    // ProcessNavigationEvent.
                    control.Navigate += new EventHandler<NavigateEventArgs>(ProcessNavigationEvent);
                    if (mobileControlInfo.HasAssistEdit)
                    {
                        control.OnAssistEditClick += new EventHandler(AssistEditClick);
                    }
                    if (mobileControlInfo.SendControl)
                    {
                        // Sends changed data as soon as the control loses focus.
                        control.LostFocus += new EventHandler(SendOnValidate);
                    }

                    control.Visible = true;
                }

                // If several controls are flagged as default, the last one in definition order
                // wins.
                if (mobileControlInfo.DefaultControl)
                    _MobileFormInfo.DefaultButton = mobileControlInfo.Id;

                result = control;
                control = null;
                return result;
            }
            finally
            {
                if (control != null)
                {
                    control.Dispose();
                }
            }
        }

        /// <summary>
        /// Handles only OK and Cancel; any other result sends nothing. The request is built
        /// straight from PreviousRecord with no field values and is forced past NeedSendBack.
        /// PreviousRecord must be set by then.
        /// </summary>
        private void DataGridLookupFinished(object sender, DialogResultEventArgs e)
        {
            switch (e.DialogResult)
            {
                case DialogResult.OK:
                    PreviousRecord.Position = e.Position;
                    var okArg = new CommunicationEventArgs(DeviceId, new MobileFormDataInfo(PreviousRecord, SendBackReason.LookupOk, ""));
                    okArg.ForceSend = true;
                    CallSendBack(sender, okArg);
                    break;
                case DialogResult.Cancel:
                    PreviousRecord.Position = e.Position;
                    var cancelArg = new CommunicationEventArgs(DeviceId, new MobileFormDataInfo(PreviousRecord, SendBackReason.LookupCancel, ""));
                    cancelArg.ForceSend = true;
                    CallSendBack(sender, cancelArg);
                    break;
            }
        }

        /// <summary>
        /// Keeps the form's Position in step with the grid; CreateResponseInfo copies it into every
        /// upload.
        /// </summary>
        private void DataGridOnAfterGetRecord(object sender, System.EventArgs e)
        {
            _MobileFormInfo.Position = ((DynamicDataGrid)sender).Position;
        }

        /// <summary>
        /// The cast throws for a sender that is not a DynamicUserControl, so the null check only
        /// catches a null sender.
        /// </summary>
        private void DataGridOnAssistEditClick(object sender, System.EventArgs e)
        {
            DynamicUserControl userControlSender = (DynamicUserControl)sender;
            if (userControlSender != null)
            {
                CallSendBack(sender, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.AssistEdit, userControlSender.Id), true));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText when upload fails.")]
        public void CallSendBack(object sender, CommunicationEventArgs e)
        {
            // NeedSendBack is cleared before OnSendBack is raised and restored if the handler
            // throws, so the user can retry after the error is shown. For example, after
            // UpdateForm, a Validate send clears the flag, and a second non-forced send before the
            // next response is dropped. Forced sends still go out.
            if (sending)
                return;
            sending = true;
            if (NeedSendBack || e.ForceSend)
            {
                try
                {
                    NeedSendBack = false;
                    ExecutionLog.StartLog("SendBack");
                    OnSendBack(sender, e);
                    ExecutionLog.EndLog("SendBack");
                }
                catch (Exception ex)
                {
                    NeedSendBack = true;
                    Briradex.DynamicMobile.General.Error(this.Parent as MobileAppPanel, ex);
                }
            }
            sending = false;
        }

        /// <summary>
        /// Each set raises OnEnableNavigation, even when the value is unchanged.
        /// </summary>
        private NavigationEnabled _navigation = NavigationEnabled.None;
        public NavigationEnabled NavigationEnabled
        { 
            get 
            {
                return _navigation;
            }
            set
            {
                _navigation = value;
                OnEnableNavigation(this, new PageNavigationEventArgs(_navigation));
            }
        }

        private void ShowMessage()
        {
            // The message is cleared after being shown, so each message appears once.
            if (!String.IsNullOrEmpty(PreviousRecord.MessageText))
            {
                General.Message(this.Parent as MobileAppPanel, PreviousRecord.MessageText);
                PreviousRecord.MessageText = "";
            }
        }

        private void ShowError()
        {
            if (!String.IsNullOrEmpty(PreviousRecord.ErrorText))
            {
                // Cleared after display, like the message, so a later ShowUserDialogs call does
                // not repeat it.
                General.Error(this.Parent as MobileAppPanel, PreviousRecord.ErrorText);
                PreviousRecord.ErrorText = "";

            }
        }

        public void ShowHelp()
        {
            if (!String.IsNullOrEmpty(_MobileFormInfo.HelpText))
            {
                // Shown modally and disposed when closed.
                using (HelpForm helpForm = new HelpForm(_MobileFormInfo.HelpText))
                {
                    helpForm.ShowDialog();
                }
            }
        }

        private UpdateFormResult ShowConfirm()
        {
            if (!String.IsNullOrEmpty(PreviousRecord.ConfirmText))
            {
                // The text is cleared before the dialog opens, so a second call made while it is
                // open or afterwards does not ask again.
                string confirmText = PreviousRecord.ConfirmText;
                PreviousRecord.ConfirmText = "";
                if (General.Confirm(this.Parent as MobileAppPanel, confirmText))
                    return UpdateFormResult.ConfirmOk;
                else
                    return UpdateFormResult.ConfirmCancel;
            }
            else
                return UpdateFormResult.ShowForm;
        }

        /// <summary>
        /// Shows the message, then the error, then the confirm; only the confirm outcome is
        /// returned, and ShowForm is returned when there is nothing to confirm.
        /// </summary>
        private UpdateFormResult ShowUserDialogs()
        {
            if (PreviousRecord != null)
            {

                ShowMessage();
                ShowError();
                return ShowConfirm();
            }
            else
                return UpdateFormResult.ShowForm;
        }

        /// <summary>
        /// Maps each control Id to its control; filled only by CreateControls.
        /// </summary>
        private Dictionary<string, DynamicUserControl> XmlControls { get; set; }

        public override string ToString()
        {
            // Gives the runtime type name, the definition Id (empty when there is no definition)
            // and the panel text.
            return string.Format(CultureInfo.CurrentCulture,
                "{0}:Id={1}:Text=\"{2}\"",
                GetType().ToString(),
                _MobileFormInfo == null ? null : _MobileFormInfo.Id,
                this.Text);
        }

        /// <summary>
        /// The last response passed to UpdateForm. It is the baseline for change detection and the
        /// source of the form identity in uploads.
        /// </summary>
        public MobileFormDataInfo PreviousRecord { get; set; }

        /// <summary>
        /// Creates an response based on the supplied reason
        /// </summary>
        /// <param name="reason">The reason why the data will be sent.</param>
        MobileFormDataInfo CreateResponseInfo(SendBackReason reason, string sentByControl)
        {
            // Builds on PreviousRecord and adds one row at the form's Position. With no previous
            // record, the application code is taken from the parent, which must be a
            // MobileAppPanel, and the form Id from the definition. Field values are collected only
            // for None, Submit and Validate.
            MobileAppPanel mobileApp = this.Parent as MobileAppPanel;
            MobileFormDataInfo mobileFormDataInfo = new MobileFormDataInfo(PreviousRecord, reason, sentByControl);
            mobileFormDataInfo.Table.AddRow(new MobileDataRow(_MobileFormInfo.Position));
            mobileFormDataInfo.Position = _MobileFormInfo.Position;

            if (PreviousRecord == null)
            {
                mobileFormDataInfo.ApplicationCode = mobileApp.ApplicationCode;
                mobileFormDataInfo.Id = this.FormInfo.Id;
            }

            if ((reason == SendBackReason.None) ||
                (reason == SendBackReason.Submit) ||
                (reason == SendBackReason.Validate))
            {
                foreach (DynamicUserControl control in XmlControls.Values.Where(xc => xc.Editable))
                {
                    if (control.Editable)
                    {
                        object value = control.Value;
                        // A null value is never sent, so clearing a field to null is not reported.
                        if (value != null)
                        {
                            object previousValue = null;
                            // Without a previous response every non-null value counts as changed;
                            // otherwise it is compared with the previous value for that control
                            // Id.
                            bool changed = PreviousRecord == null;
                            if (!changed)
                            {
                                MobileControlDataInfo previousControlInfo = PreviousRecord.Record.GetControl(control.Id);
                                if (previousControlInfo == null)
                                    changed = true;
                                else
                                {
                                    // object.Equals compares by value and handles nulls. For
                                    // example, "B" against a previous "A" is sent as the pair
                                    // ("B", "A"), while "A" against "A" is left out.
                                    changed = !Equals(value, previousControlInfo.Value);
                                    previousValue = previousControlInfo.Value;
                                }
                            }
                            if (changed)
                            {
                                mobileFormDataInfo.Record.AddControl(control.ControlInfo.CreateDataInfo(value, previousValue));
                            }
                            // For a grid, the lookup target from PreviousRecord and the grid's own
                            // position replace the form Position set above.
                            if (control.ControlType == ControlType.Table)
                            {
                                mobileFormDataInfo.LookupForControl = PreviousRecord.LookupForControl;
                                mobileFormDataInfo.Position = ((DynamicDataGrid)control).Position;
                            }
                        }
                    }
                }
            }
            return mobileFormDataInfo;
        }

        /// <summary>
        /// Use this method to update the form with given data. 
        /// </summary>
        /// <param name="info">Information from the server, containing what needs to be updated on this form.</param>
        public UpdateFormResult UpdateForm(MobileFormDataInfo info)
        {
            // The old response is kept only to recover its record below; from here on, the new
            // response is the baseline for change detection.
            MobileFormDataInfo previous = PreviousRecord;
            PreviousRecord = info;
            _MobileFormInfo.Position = info.Position;
            MobileDataRow record = info.Record;
            // A response without a record keeps the record of the previous response.
            if (record == null)
            {
                if (previous != null && previous.Id == info.Id)
                    if (previous.Record != null)
                        record = info.Record = previous.Record;
            }
            // A response without its own record throws here unless the previous response was for
            // the same form Id and had one.
            if (record == null)
                throw new InvalidOperationException("Record must be set.");
            // Walks every control in the definition and looks each up in XmlControls by Id. An Id
            // missing from the dictionary throws KeyNotFoundException.
            foreach (MobileControlInfo mci in this.FormInfo.Controls)
            {
                if (mci.ControlType == ControlType.Table)
                {
                    // A table without its own position takes the response's position.
                    if (String.IsNullOrEmpty(info.Table.Position))
                        info.Table.Position = info.Position;
                    XmlControls[mci.Id].Value = info.Table;
                    ((DynamicDataGrid)XmlControls[mci.Id]).LookupMode = info.LookupMode;
                }
                else
                {
                    MobileControlDataInfo controlInfo = record.GetControl(mci.Id);
                    // Stamped with the response's SequenceId even when no data came for it, the
                    // same value ProcessNavigationEvent compares with PreviousRecord.SequenceId.
                    XmlControls[mci.Id].DataSequenceId = info.SequenceId;
                    if (controlInfo != null)
                    {
                        XmlControls[mci.Id].ValueSource = controlInfo.ValueSource;
                        // New selection items replace the old ones before the value is assigned
                        // below.
                        if (controlInfo.SelectionItems != null)
                        {
                            switch (XmlControls[mci.Id].ControlInfo.ControlType)
                            {
                                case ControlType.ListBox:
                                    var dynamicListBox = XmlControls[mci.Id] as DynamicListBox;
                                    if (dynamicListBox != null)
                                    {
                                        dynamicListBox.SetItems(controlInfo.SelectionItems, null);
                                    }
                                    break;
                                case ControlType.ComboBox:
                                    var dynamicComboBox = XmlControls[mci.Id] as DynamicComboBox;
                                    if (dynamicComboBox != null)
                                    {
                                        dynamicComboBox.SetItems(controlInfo.SelectionItems, null);
                                    }
                                    break;
                            }
                        }
                        XmlControls[mci.Id].Value = controlInfo.ValueNotNull;
                    }
                    else
                    {
                        // Fields missing from the response are cleared.
                        XmlControls[mci.Id].Value = null;
                        XmlControls[mci.Id].ValueSource = Briradex.DynamicMobile.ControlInfo.ValueSource.Empty;
                    }
                }
            }
            // Dialogs run after all values are written, and their outcome is returned to the
            // caller.
            UpdateFormResult updateFormResult = ShowUserDialogs();
            NavigationEnabled = info.Navigation;
            // Re-arms uploads so the next non-forced send for this response goes out, then
            // repaints.
            NeedSendBack = true;
            this.Refresh();
            return updateFormResult;
        }

        /// <summary>
        /// Focus the initial control based on the mobile definition
        /// </summary>
        public void FocusInitialControl()
        {
            // An ActiveControlOnOpen Id missing from XmlControls throws KeyNotFoundException here,
            // unlike the ArgumentException in the Visible setter.
            if (!String.IsNullOrEmpty(FormInfo.ActiveControlOnOpen))
                ActiveControl = XmlControls[FormInfo.ActiveControlOnOpen];
            else
                ActiveControl = GetClosestControl(null, Navigation.Enter);
        }

        private MainMenu _MainMenu;
        public MainMenu Menu
        {
            get
            {
                // Each read builds a new menu with new items and handlers and replaces the item
                // fields. Log off is always present; Back and Help depend on the definition.
                _MainMenu = new MainMenu();
                menuItem_LogOff = new System.Windows.Forms.MenuItem();
                menuItem_Back = new System.Windows.Forms.MenuItem();
                menuItem_Help = new System.Windows.Forms.MenuItem();

                menuItem_LogOff.Text = Briradex.DynamicMobile.Properties.Resources.MenuItemLogoff;
                menuItem_LogOff.Click += new EventHandler(LogOffClick);

                menuItem_Back.Text = Briradex.DynamicMobile.Properties.Resources.MenuItemBack;
                menuItem_Back.Click += new EventHandler(BackClick);

                menuItem_Help.Text = Briradex.DynamicMobile.Properties.Resources.MenuItemHelp;
                menuItem_Help.Click += new EventHandler(HelpClick);

                _MainMenu.MenuItems.Add(menuItem_LogOff);
                if (FormInfo.HasBackButton)
                    _MainMenu.MenuItems.Add(menuItem_Back);

                if (FormInfo.HasHelpText)
                    _MainMenu.MenuItems.Add(menuItem_Help);

                return _MainMenu;
            }
        }

        private System.Windows.Forms.MenuItem menuItem_LogOff;
        private System.Windows.Forms.MenuItem menuItem_Back;
        private System.Windows.Forms.MenuItem menuItem_Help;

        public void CallSendBack(object sender, SendBackReason reason, bool force)
        {
            // Sends with no control Id and wraps the call in a log entry named after the reason.
            ExecutionLog.StartLog(string.Format(CultureInfo.InvariantCulture, "SendBack {0}", reason));
            CallSendBack(sender, new CommunicationEventArgs(DeviceId, CreateResponseInfo(reason, ""), force));
            ExecutionLog.EndLog(string.Format(CultureInfo.InvariantCulture, "SendBack {0}", reason));
        }

        public void LogOffClick(object sender, System.EventArgs e)
        {
            // After confirmation, the non-forced LogOff send is attempted and OnRequestCloseForm
            // is raised, whether or not the send went out.
            if (General.Confirm(this.Parent as MobileAppPanel, Resources.LogOffConfirm, true))
            {
                CallSendBack(sender, SendBackReason.LogOff, false);
                OnRequestCloseForm(this, new EventArgs());
            }
        }

        public void BackClick(object sender, System.EventArgs e)
        {
            // Not forced, so it is dropped if this response has already been sent back.
            CallSendBack(sender, SendBackReason.Back, false);
        }

        public void RefreshClick(object sender, System.EventArgs e)
        {
            CallSendBack(sender, SendBackReason.Refresh, false);
        }

        public void ClickToolBar(string command)
        {
            // Only the four page commands are handled, each as a non-forced send; any other
            // command string does nothing.
            switch (command)
            {
                case "NAV_NEXT":
                    
                    CallSendBack(this, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.NextPage, ""), false));
                    break;
                case "NAV_LAST":
                    CallSendBack(this, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.LastPage, ""), false));
                    break;
                case "NAV_FIRST":
                    CallSendBack(this, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.FirstPage, ""), false));
                    break;
                case "NAV_PREV":
                    CallSendBack(this, new CommunicationEventArgs(DeviceId, CreateResponseInfo(SendBackReason.PreviousPage, ""), false));
                    break;
            }
        }

        public void HelpClick(object sender, System.EventArgs e)
        {
            // Shows nothing when the form has no help text.
            ShowHelp();
        }

    }
}
