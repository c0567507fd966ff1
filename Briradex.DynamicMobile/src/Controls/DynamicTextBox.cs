namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using NavigateEventArgs = Briradex.DynamicMobile.NavigateEventArgs;
    using EvreRex.Common.Drawing;
    using EvreRex.RoundComboBox;
    using EvreRex.RoundTextBox;
    using Briradex.DynamicMobile.ControlInfo;

    /// <summary>
    /// A rounded text box that treats navigation and enter keys as input keys.
    /// </summary>
    [CLSCompliant(false)]
    public class DynamicTextBoxBase : RoundTextBox
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicTextBoxBase"/> class.
        /// </summary>
        public DynamicTextBoxBase()
            : base()
        {
            this.Radius = 3;
        }
        #endregion
        /// <summary>
        /// Answers whether the given keys are acceptable in a device navigation/selection context.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given keys is a navigation key.</returns>
        public static bool IsNavigationKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Return:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Answers whether the given keys are recognized as an enter key.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given is recognized as an enter key.</returns>
        public static bool IsEnterKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Return:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Answers whether the given keys are registered as an input key.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given is an input key.</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Keys are compared with their modifiers included, so Shift+Tab does not match
            // Keys.Tab here. Returning true makes the box receive arrows, Tab and Return in
            // KeyDown instead of letting the form use them to move focus.
            if (DynamicTextBoxBase.IsNavigationKey(keyData) || DynamicTextBoxBase.IsEnterKey(keyData))
                return true;
            return base.IsInputKey(keyData);
        }
    }
    /// <summary>
    /// A rounded combo box that treats navigation and enter keys as input keys.
    /// </summary>
    [CLSCompliant(false)]
    public class DynamicAssistBoxBase : RoundComboBox
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicAssistBoxBase"/> class.
        /// </summary>
        public DynamicAssistBoxBase()
            : base()
        {
            this.Radius = 3;
        }
        #endregion
        /// <summary>
        /// Answers whether the given keys are acceptable in a device navigation/selection context.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given keys is a navigation key.</returns>
        public static bool IsNavigationKey(Keys keyData)
        {

            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Return:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Answers whether the given keys are recognized as an enter key.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given is recognized as an enter key.</returns>
        public static bool IsEnterKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Return:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Answers whether the given keys are registered as an input key.
        /// </summary>
        /// <param name="keyData">The key code associated with the now (pressed) key.</param>
        /// <returns>Returns a value indicating whether the given is an input key.</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Keys are compared with their modifiers included, so Shift+Tab does not match
            // Keys.Tab here. Returning true makes the combo box receive arrows, Tab and Return in
            // KeyDown.
            if (DynamicAssistBoxBase.IsNavigationKey(keyData) || DynamicAssistBoxBase.IsEnterKey(keyData))
                return true;
            return base.IsInputKey(keyData);
        }
    }
    /// <summary>
    /// A user control that provides a window or box where user can enter a character/text.
    /// </summary>
    public class DynamicTextBox : DynamicUserControl
    {
        private string OldText = "";
        private bool _Changed;
        private bool _SendOnValidate = false;
        private bool _DefaultControl = false;
        private DynamicTextBoxBase _TextBox = new DynamicTextBoxBase();
        private DynamicAssistBoxBase _AssistBox = new DynamicAssistBoxBase();
        private void AssistBoxMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Intercept the MouseUp because if the dropped down list has focus it is not possible to close it in response to picking the assistEdit but by changing the text box.
                Rectangle clickArea = this.Bounds;
                // The mouse position is relative to the assist box, which sits at this control's
                // origin. Offsetting it by Bounds puts it in the parent's coordinates, and
                // clickArea becomes the arrow strip at the right edge. With Bounds of
                // (10,40,200,24) and ArrowRegionWidth 20, a click at (190,5) becomes (200,45),
                // which falls inside x 190 to 209 and y 40 to 63.
                Point eventArea = new Point(e.X, e.Y);
                eventArea.Offset(clickArea.X, clickArea.Y);

                clickArea.Width = _AssistBox.ArrowRegionWidth;
                clickArea.X += this.Width - _AssistBox.ArrowRegionWidth;

                if (clickArea.Contains(eventArea))
                {
                    // The list is collapsed first, so the assist edit raised next does not run
                    // with the list still dropped down.
                    _AssistBox.IsExpanded = false;

                    this.CallAssistEditClick(this, e);
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicTextBox"/> class.
        /// </summary>
        public DynamicTextBox() : this(new MobileControlInfo())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicTextBox"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DynamicTextBox(MobileControlInfo control)
        {
            base.ControlInfo = control;
            // Only one of the two inner boxes is parented, wired and shown, chosen by
            // HasAssistEdit. Text, ReadOnly, focus and change tracking all branch on the same
            // flag, so it must stay fixed after construction.
            if (control.HasAssistEdit)
            {
                this._AssistBox.Parent = this;
                this._AssistBox.DataBindings.Add(new Binding("Size", this, "Size"));
                this._AssistBox.ForeColor = Color.Black;

                this._AssistBox.KeyPress += new KeyPressEventHandler(TextBoxKeyPress);
                this._AssistBox.GotFocus += new EventHandler(TextBoxGotFocus);
                this._AssistBox.LostFocus += new EventHandler(TextBoxLostFocus);
                this._AssistBox.TextChanged += new EventHandler(TextBoxTextChanged);
                this._AssistBox.MouseUp += new MouseEventHandler(AssistBoxMouseUp);

                this._AssistBox.BackColor = Theme.ControlBackColor;
                this._AssistBox.BottomColorFocused = this.Theme.FocusedBackColor;
                this._AssistBox.TopColorFocused = this.Theme.FocusedBackColor;
                this._AssistBox.FocusedBorderColor = this.Theme.FocusedBorderColor;
                this._AssistBox.OpacityPercent = Theme.ControlBackgroundOpacityPercent;

                this._AssistBox.BorderColor = Theme.BorderColor;
                
                this._AssistBox.Radius = this.Theme.Radius;
                this._AssistBox.Font = this.Theme.Font;
                this._AssistBox.KeyDown += new KeyEventHandler(TextBoxKeyDown);
            }
            else
            {
                this._TextBox.Parent = this;
                this._TextBox.DataBindings.Add(new Binding("Size", this, "Size"));
                this._TextBox.ForeColor = Color.Black;

                this._TextBox.KeyPress += new KeyPressEventHandler(TextBoxKeyPress);
                this._TextBox.GotFocus += new EventHandler(TextBoxGotFocus);
                this._TextBox.LostFocus += new EventHandler(TextBoxLostFocus);
                this._TextBox.TextChanged += new EventHandler(TextBoxTextChanged);

                this._TextBox.BackColor = Color.Transparent;
                this._TextBox.OpacityPercent = 100;
                this._TextBox.BackColorFocused = this.Theme.FocusedBackColor;
                if (control.ReadOnly)
                {
                    // On a read-only box, the selection and caret take the focused background
                    // colour.
                    this._TextBox.SelectionColor = this.Theme.FocusedBackColor;
                    this._TextBox.CursorColor = this.Theme.FocusedBackColor;
                }

                this.BackgroundOpacityPercent = 100;
                // The gradient behind the plain text box takes its start and end colours from the
                // assist box's defaults.
                this.GradientBackground.Color1 = _AssistBox.BackgroundStartColor;
                this.GradientBackground.Color2 = Color.Empty;
                this.GradientBackground.Color3 = Color.Empty;
                this.GradientBackground.Color4 = _AssistBox.BackgroundEndColor;
                this.GradientDirection = GradientFillDirection.TopToBottom;
                this.Radius = this.Theme.Radius;
                this._AssistBox.BackgroundFillDirection = GradientFill.FillDirection.TopToBottom;
                this._TextBox.BorderColor = Theme.BorderColor;
                this._TextBox.BorderColorFocused = this.Theme.FocusedBorderColor;
                this._TextBox.Radius = this.Theme.Radius;

                // Password boxes use the bold theme font.
                if (control.ControlType == ControlType.PasswordBox)
                    this._TextBox.Font = this.Theme.FontBold;
                else
                    this._TextBox.Font = this.Theme.Font;

                this._TextBox.BackColor = Color.Transparent;
                this._TextBox.ShadowText = control.HintText;
                this._TextBox.KeyDown += new KeyEventHandler(TextBoxKeyDown);
            }
            this.ControlType = ControlType.TextBox;
            this.ConfirmText = control.Confirm;
            this.ReadOnly = control.ReadOnly;
            this.SendOnValidate = control.SendControl;
            this.DefaultControl = control.DefaultControl;
            // This must follow the ReadOnly assignment, which it reads. Read-only controls are
            // skipped by tabbing.
            this.TabStop = !this.ReadOnly;
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Tab asks CallNavigate to move on, and its result decides whether the key counts as
            // handled. This control's KeyDown, which navigates on arrows and Return, is raised
            // either way.
            if (IsEnterKey(e.KeyData))
                e.Handled = CallNavigate(new NavigateEventArgs(e.KeyData, this.DataSequenceId));

            base.OnKeyDown(e);
        }
        private void TextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            // A carriage return's key-down has navigated already; it is marked
            // handled, so the box does not insert it.
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
            }
            else
                base.OnKeyPress(e);
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> representing the current instance of this type.
        /// </returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Text=\"{2}\"",
                                this.GetType().ToString(), this.Id, this.Text);
        }
        #region "Properties"
        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="Control"/> has changed.
        /// </summary>
        /// <value><c>true</c> if changed; otherwise, <c>false</c>.</value>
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
        /// <summary>
        /// While the active box has focus, a text change is a user edit compared with OldText.
        /// Without focus, the change is programmatic and becomes the new baseline.
        /// </summary>
        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            if (this.ControlInfo.HasAssistEdit)
            {
                if (_AssistBox.Focused)
                    this.Changed = OldText != this.Text;
                else
                    OldText = this.Text;
            }
            else
            {
                if (_TextBox.Focused)
                    this.Changed = OldText != this.Text;
                else
                    OldText = this.Text;
            }
        }
        
        private void TextBoxLostFocus(object sender, EventArgs e)
        {
            this.OnLostFocus(e);
        }
        private void TextBoxGotFocus(object sender, EventArgs e)
        {
            this.Changed = OldText != this.Text;
            if (this.ControlInfo.HasAssistEdit)
                _AssistBox.SelectAll();
            else
                _TextBox.SelectAll();
            this.OnGotFocus(e);
        }
        /// <summary>
        /// Gets or sets the character used to mask characters of a password in a single-line <see cref="TextBox"/> control.
        /// </summary>
        /// <value>The PasswordChar or '\x00' if none is set.</value>
        public char PasswordChar { get { return _TextBox.PasswordChar; } set { _TextBox.PasswordChar = value; } }
        /// <summary>
        /// Gets or sets the Text.
        /// </summary>
        /// <value>The Text.</value>
        public string Text
        {
            get { return this.ControlInfo.HasAssistEdit ? _AssistBox.Text : _TextBox.Text; }
            set
            {
                // The box is written and redrawn only when the text really differs, so an
                // identical assignment raises no TextChanged.
                if (this.Text != value)
                {
                    if (this.ControlInfo.HasAssistEdit)
                    {
                        this._AssistBox.Text = value;
                        _AssistBox.RedrawBackground();
                    }
                    else
                    {
                        this._TextBox.Text = value;
                        this._TextBox.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Gets the length of the text.
        /// </summary>
        /// <value>The length of the text.</value>
        public int TextLength
        {
            get { return this.ControlInfo.HasAssistEdit ? _AssistBox.Text.Length : _TextBox.Text.Length; }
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
            }
        }
        #endregion
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "For future use")]
        private void AssistEditClick(Object sender, EventArgs e)
        {
            this.CallAssistEditClick(this, e);
        }
        /// <summary>
        /// Gets called when the control gets the focus.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            if (this.ControlInfo.HasAssistEdit)
            {
                _AssistBox.Focus();
                _AssistBox.SelectAll();
            }
            else
            {
                _TextBox.Focus();
                // Read-only boxes are focused without selecting their text.
                if (!ReadOnly)
                    _TextBox.SelectAll();
            }

            base.OnGotFocus(e);
        }
        /// <summary>
        /// Gets called when the control loses focus.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Leaving the control commits the current text as the baseline that UndoChange returns
            // to.
            this.OldText = this.Text;
        }
        /// <summary>
        /// Sets the focus to this control.
        /// </summary>
        /// <returns></returns>
        public bool Focus()
        {
            bool result = false;
            if (this.ControlInfo.HasAssistEdit)
            {
                result = _AssistBox.Focus();
                _AssistBox.SelectAll();
            }
            else
            {
                result = _TextBox.Focus();
                _TextBox.SelectAll();
            }
            return result;
        }
        /// <summary>
        /// Undoes the change.
        /// </summary>
        /// <returns><see langword="true"/> if the value was changed.</returns>
        public bool UndoChange()
        {
            this.Text = OldText;
            Changed = false;
            return true;
        }
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="valueSource">The value source.</param>
        public void SetValue(object value, ValueSource valueSource)
        {
            // A null value clears the text, and any other value is shown through its ToString.
            if (value != null)
            {
                string currentValue = this.Text;
                string proposedValue = value.ToString();
                if (currentValue != proposedValue)
                    this.Text = proposedValue;
            }
            else
            {
                this.Text = string.Empty;
            }
            // A lookup result is compared with an empty baseline. A lookup returning "A12" leaves
            // Changed true, and an empty result leaves it false.
            if (valueSource == ValueSource.LookupReturnValue)
            {
                OldText = string.Empty;
            }
            else
                OldText = this.Text;
            this.Changed = this.Text != OldText;

        }

        /// <summary>
        /// Gets or sets a value indicating whether a value is read only.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly
        {
            get { return this.ControlInfo.HasAssistEdit ? this._AssistBox.DropDownStyle == ComboBoxStyle.DropDownList : this._TextBox.ReadOnly; }
            set
            {
                if (this.ControlInfo.HasAssistEdit)
                {
                    // In read-only state the assist box switches to DropDownList style rather than
                    // being disabled.
                    this._AssistBox.DropDownStyle = (!value ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList);
                }
                else
                    this._TextBox.ReadOnly = value;
                // Read-only state is dimmed to 70 percent opacity and given a light grey
                // background.
                this._TextBox.OpacityPercent = (value ? (byte)70 : (byte)100);
                this.BackColor = value ? System.Drawing.Color.LightGray : System.Drawing.Color.White;
            }
        }
    }
}
