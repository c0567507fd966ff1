namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Briradex.DynamicMobile.ControlInfo;

    /// <summary>
    /// A user control that allows the user to pick a date.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedpublicClasses", Justification = "These types are being instantiated by reflection only, therefore the warning.")]
    public class DynamicDatePicker : DynamicUserControl
    {
        private DateTime OldValue = DateTime.MinValue;
        private DateTimePicker _Control;
        private bool _SendOnValidate = false;
        private bool _DefaultControl = false;
        #region "Properties"

        /// <summary>
        /// Gets or sets a value indicating whether this instance is Changed.
        /// </summary>
        /// <value><c>true</c> if Changed; otherwise, <c>false</c>.</value>
        public bool Changed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value's changes are to be send to the backend server.
        /// </summary>
        /// <value>
        /// <c>true</c> if to be send to backend server; otherwise, <c>false</c>.
        /// </value>
        public bool SendOnValidate
        {
            get { return _SendOnValidate; }
            set { _SendOnValidate = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control is the default control in the UI.
        /// </summary>
        /// <value>
        /// <c>true</c> if it is the default control; otherwise, <c>false</c>.
        /// </value>
        public bool DefaultControl
        {
            get { return _DefaultControl; }
            set { _DefaultControl = value; }
        }

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicDatePicker"/> class.
        /// </summary>
        public DynamicDatePicker()
        {
            this._Control = new DateTimePicker();
            this.ControlType = ControlType.DatePicker;
            this._Control.KeyDown += new KeyEventHandler(ControlKeyDown);
            this._Control.GotFocus += new EventHandler(ControlGotFocus);
            this._Control.LostFocus += new EventHandler(ControlLostFocus);
            this._Control.TextChanged += new EventHandler(ControlTextChanged);
            this._Control.ShowUpDown = true;
            this._Control.Format = DateTimePickerFormat.Custom;
            // The display pattern is taken from the current culture once, at construction.
            this._Control.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Any Value outside MinDate and MaxDate makes DateTimePicker throw
            // ArgumentOutOfRangeException.
            this._Control.MinDate = new DateTime(1865, 01, 01);
            this._Control.MaxDate = new DateTime(2164, 12, 31);
            this._Control.ValueChanged += new EventHandler(ControlValueChanged);
            ((Control)this).Controls.Add(this._Control);
        }
        #endregion

        /// <summary>
        /// This relays the inner picker's change with this control as the sender.
        /// </summary>
        void ControlValueChanged(object sender, EventArgs e)
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, e);
            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicDatePicker"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DynamicDatePicker(MobileControlInfo control)
            : this()
        {
            this.ControlInfo = control;
            this.ConfirmText = control.Confirm;
            this.ReadOnly = control.ReadOnly;
            this.SendOnValidate = control.SendControl;
            this.DefaultControl = control.DefaultControl;
            this.Bounds = control.Bounds;
            // Zero sizes from the control info fall back to 100 by 20. The height is normally
            // already set by the Bounds setter.
            if (this.Width == 0)
                this.Width = 100;
            if (this.Height == 0)
                this.Height = 20;
            ((Control)this).TabStop = !this.ReadOnly;
        }

        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>A <see cref="System.String"/> representing the current instance of this type.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Value=\"{2}\"",
                                this.GetType().ToString(), this.Id, this.Value);
        }
        /// <summary>
        /// While the picker has focus, a change is a user edit compared with OldValue. Without
        /// focus, the change becomes the new baseline.
        /// </summary>
        private void ControlTextChanged(object sender, EventArgs e)
        {
            if (this._Control.Focused)
                this.Changed = OldValue != this.Value;
            else
                this.OldValue = this.Value;
        }

        private void ControlLostFocus(object sender, EventArgs e)
        {
            this.OnLostFocus(e);
        }
        private void ControlGotFocus(object sender, EventArgs e)
        {
            this.Changed = OldValue != this.Value;
            this.OnGotFocus(e);
        }

        #region "Properties"
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public DateTime Value
        {
            // The time of day is dropped both when reading and when writing. Changes are therefore
            // tracked per day, and 14:30 on a date compares equal to midnight on that date.
            get { return this._Control.Value.Date; }
            set { this._Control.Value = value.Date; }
        }

        /// <summary>
        /// Gets or sets the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        public new Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;
                // The height always follows the picker's own height, and only the width is taken
                // from the requested bounds.
                this.Height = this._Control.Height;
                this._Control.Bounds = new Rectangle(0, 0, value.Width, this._Control.Height);
            }
        }
        #endregion

        /// <summary>
        /// Gets called when the control gets the focus.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _Control.Focus();
        }
        /// <summary>
        /// Gets called when the control loses focus.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.OldValue = Value;
        }
        /// <summary>
        /// Sets the focus to the desired control.
        /// </summary>
        /// <returns></returns>
        public bool Focus()
        {
            return _Control.Focus();
        }
        /// <summary>
        /// Undoes the change.
        /// </summary>
        /// <returns><see langword="true"/> if the value was changed.</returns>
        public bool UndoChange()
        {
            // OldValue starts at DateTime.MinValue, which lies below MinDate. Assigning it throws
            // ArgumentOutOfRangeException, so a baseline must already have been recorded.
            Value = this.OldValue;
            Changed = false;
            return true;
        }
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="valueSource">The value source.</param>
        public void SetValue(DateTime value, ValueSource valueSource)
        {
            this.Value = value;
            if (valueSource == ValueSource.LookupReturnValue)
            {
                // A lookup result is compared with today's date, so it is flagged as changed
                // unless the lookup returned today.
                this.OldValue = DateTime.Today;
            }
            else
                this.OldValue = this.Value;
            this.Changed = this.Value != OldValue;
        }
        /// <summary>
        /// Gets or sets a value indicating whether a value is read only.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly
        {
            get { return !_Control.Enabled; }
            set
            {
                _Control.Enabled = !value;
                // This reads ReadOnly back from Enabled, so the colour matches the state actually
                // applied.
                this.BackColor = ReadOnly ? System.Drawing.Color.LightGray : System.Drawing.Color.White;
            }
        }
    }
}
