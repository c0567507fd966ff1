namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Briradex.DynamicMobile.ControlData;
    using Briradex.DynamicMobile.ControlInfo;

    /// <summary>
    /// A user control that allows the user to enter a number.
    /// </summary>
    public class DynamicNumericUpDown : DynamicUserControl
    {
        private decimal OldNumber = Decimal.Zero;
        private bool _Changed = false;
        private bool _SendOnValidate = false;
        private NumericUpDown _TextBox;
        private bool _DefaultControl = false;
        #region "Properties"

        /// <summary>
        /// Gets or sets a value indicating whether this instance is Changed.
        /// </summary>
        /// <value><c>true</c> if Changed; otherwise, <c>false</c>.</value>
        public bool Changed
        {
            get { return _Changed; }
            set { _Changed = value; }
        }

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
        #endregion
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicNumericUpDown"/> class.
        /// </summary>
        public DynamicNumericUpDown()
        {
            this._TextBox = new NumericUpDown();
            this.ControlType = ControlType.NumericUpDown;
            this._TextBox.ForeColor = Color.Black;
            this._TextBox.KeyDown += new KeyEventHandler(TextBoxKeyDown);
            this._TextBox.GotFocus += new EventHandler(TextBoxGotFocus);
            this._TextBox.LostFocus += new EventHandler(TextBoxLostFocus);
            this._TextBox.ValueChanged += new EventHandler(TextBoxTextChanged);
            this._TextBox.DataBindings.Add(new Binding("Size", this, "Size"));
            this._TextBox.Font = this.Theme.Font;
            ((Control)this).Controls.Add(this._TextBox);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicNumericUpDown"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DynamicNumericUpDown(MobileControlInfo control) : this()
        {
            this.ControlInfo = control;
            this.ConfirmText = control.Confirm;
            this.ReadOnly = control.ReadOnly;
            this.SendOnValidate = control.SendControl;
            this.DefaultControl = control.DefaultControl;
            this.Bounds = control.Bounds;
            ((Control)this).TabStop = !this.ReadOnly;
        }
        #endregion

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // This raises this control's KeyDown for keys typed in the inner box, so the
            // surrounding form sees them.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Gets the Text box.
        /// </summary>
        /// <value>The text box.</value>
        public NumericUpDown TextBox
        {
            get { return this._TextBox; }
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>A <see cref="System.String"/> representing the current instance of this type.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Text=\"{2}\"",
                                this.GetType().ToString(), this.Id, this.Text);
        }
        /// <summary>
        /// While the inner box has focus, a value change is a user edit and is compared with the
        /// OldNumber baseline. Without focus, the change is programmatic and the new value becomes
        /// the baseline, so it never counts as an edit.
        /// </summary>
        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            if (this._TextBox.Focused)
                this.Changed = OldNumber != this.Value.Value;
            else
                OldNumber = this.Value.Value;
        }

        private void TextBoxLostFocus(object sender, EventArgs e)
        {
            this.OnLostFocus(e);
        }
        private void TextBoxGotFocus(object sender, EventArgs e)
        {
            // This recomputes Changed on entry, so a nonzero value from a lookup is still flagged
            // when the user tabs into the box.
            this.Changed = OldNumber != this.Value.Value;
            // The whole number is selected so that typing replaces it rather than appending to it.
            DynamicNumericUpDown.NumericUpDownSelectAll(_TextBox);
            this.OnGotFocus(e);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "The specific type is required as there is a conditional compile (code share between different platforms)")]
        private static void NumericUpDownSelectAll(NumericUpDown numericUpDown)
        {
            numericUpDown.Select(0, numericUpDown.Text.Length);
        }

        #region "Properties"
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public NumericUpDownData Value
        {
            get { return new NumericUpDownData(this._TextBox.Value, this._TextBox.DecimalPlaces, this._TextBox.Minimum, this._TextBox.Maximum); }
            // Minimum and Maximum are set before Value because NumericUpDown throws
            // ArgumentOutOfRangeException when Value falls outside the current range. For example,
            // moving from a range of 0 to 10 to a range of 100 to 200 with a value of 150 works
            // only in this order. DecimalPlaces is set last and changes only the display. Each is
            // set only when it differs: after an assignment that leaves the text as it is, Mono's
            // NumericUpDown does not count the next typing as an edit.
            set
            {
                if (this._TextBox.Minimum != value.Minimum) this._TextBox.Minimum = value.Minimum;
                if (this._TextBox.Maximum != value.Maximum) this._TextBox.Maximum = value.Maximum;
                if (this._TextBox.Value != value.Value) this._TextBox.Value = value.Value;
                if (this._TextBox.DecimalPlaces != value.DecimalPlaces) this._TextBox.DecimalPlaces = value.DecimalPlaces;
            }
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
                // The height always follows the inner box's own height, and only the width is
                // taken from the requested bounds. Requesting 120 by 50 gives a width of 120 and
                // the box's natural height.
                this.Height = this._TextBox.Height;
                this._TextBox.Bounds = new Rectangle(0, 0, value.Width, this._TextBox.Height);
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
            _TextBox.Focus();
        }
        /// <summary>
        /// Gets called when the control loses focus.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Leaving the control commits the current value as the baseline. UndoChange can
            // therefore only revert edits made since the last focus loss.
            this.OldNumber = Value.Value;
        }
        /// <summary>
        /// Sets the focus.
        /// </summary>
        /// <returns></returns>
        public bool Focus()
        {
            return _TextBox.Focus();
        }
        /// <summary>
        /// Undoes the change.
        /// </summary>
        /// <returns><see langword="true"/> if the value was changed.</returns>
        public bool UndoChange()
        {
            // After a lookup OldNumber holds zero, which may lie outside Minimum and Maximum, where
            // NumericUpDown throws ArgumentOutOfRangeException; it is brought into the range.
            _TextBox.Value = Math.Min(Math.Max(OldNumber, _TextBox.Minimum), _TextBox.Maximum);
            Changed = false;
            return true;
        }
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="valueSource">The value source.</param>
        public void SetValue(NumericUpDownData value, ValueSource valueSource)
        {
            this.Value = value;
            // A value from a lookup is compared with a zero baseline. A lookup returning 42 leaves
            // Changed true, and a lookup returning 0 leaves it false.
            if (valueSource == ValueSource.LookupReturnValue)
            {
                OldNumber = Decimal.Zero;
            }
            else
                OldNumber = value.Value;
            Changed = _TextBox.Value != OldNumber;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a value is read only.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly
        {
            get { return _TextBox.ReadOnly; }
            set
            {
                _TextBox.ReadOnly = value;
                // Read-only state is shown with a light grey background, and editable state with
                // white.
                base.BackColor = value ? System.Drawing.Color.LightGray : System.Drawing.Color.White;
            }
        }
    }
}
