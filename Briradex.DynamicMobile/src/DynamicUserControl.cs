/*
 * Base class for the dynamic controls: a transparent panel that treats Controls[0] as its inner
 * control and carries the MobileControlInfo it was built from, a Theme, a ControlType and a
 * DataSequenceId. Arrow keys and Return on key down, and Tab on key up, are turned into Navigate
 * events that carry the key and the DataSequenceId; Validating and Validated from added inner
 * controls are raised again here. Value and ScaleControl switch on ControlInfo.ControlType, while
 * Selectable and Editable switch on the ControlType property, and most cases cast this to the
 * subclass for that type. ControlInfo must therefore be set, and must match the concrete class,
 * before these members are used.
 */
#define CODE_ANALYSIS
using System;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;
using System.ComponentModel;
using System.Drawing;
using ControlData = Briradex.DynamicMobile.ControlData;
using Briradex.Tools;
using EvreRex.TransparentControls;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Briradex.DynamicMobile.Controls;

namespace Briradex.DynamicMobile
{
    public abstract class DynamicUserControl : TransparentPanel
    {
        public Theme Theme { get; set; }

        /// <summary>
        /// The type starts as None until a subclass constructor sets its own; Selectable and
        /// Editable switch on this value.
        /// </summary>
        ControlType _ControlType = ControlType.None;

        /// <summary>
        /// Used as general Identification
        /// </summary>
        public string Id
        {
            get
            {
                // The Id is read from ControlInfo, so it is only available once ControlInfo has
                // been assigned.
                return ControlInfo.Id;
            }
        }

        public int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        public int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        /// <summary>
        /// Size and Location of the whole controls
        /// </summary>
        public new Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                base.Bounds = value;
            }
        }

        /// <summary>
        /// Type of the Navision Control to differentiate between rendering and behavios
        /// </summary>
        public ControlType ControlType
        {
            get
            {
                return _ControlType;
            }
            set
            {
                _ControlType = value;
            }
        }
        /// <summary>
        /// Starts as an empty string; DynamicButton fills it from MobileControlInfo.Confirm.
        /// </summary>
        string _ConfirmText = "";
        public string ConfirmText
        {
            get
            {
                return _ConfirmText;
            }
            set
            {
                _ConfirmText = value;
            }
        }

        public event EventHandler Validated;
        /// <summary>
        /// Raised only through CallAssistEditClick, with whatever sender and args the caller
        /// passes.
        /// </summary>
        public event EventHandler OnAssistEditClick;
        public event CancelEventHandler Validating;

        int _DataSequenceId;

        /// <summary>
        /// If the control is used in a Datapending form, then it needs to know if
        /// all controls are filld out. This provides a Sequence Id which is established by 
        /// the Form class based on the Navision Layout.
        /// </summary>
        public int DataSequenceId
        {
            get
            {
                return _DataSequenceId;
            }
            set
            {
                _DataSequenceId = value;
            }
        }

        /// <summary>
        /// Control Info which contains all properties
        /// as they come from the Navision service
        /// </summary>
        public MobileControlInfo ControlInfo { get; set; }

        /// <summary>
        /// Passed on to the SetValue calls of the text box, combo box and date picker subclasses
        /// when Value is set.
        /// </summary>
        public ValueSource ValueSource { get; set; }

        /// <summary>
        /// Arrow keys and Return count as navigation keys. IsInputKey reports them as input keys so
        /// that they reach OnKeyDown, which turns them into Navigate events. Because KeyData
        /// includes modifiers, a combination such as Shift+Left does not match.
        /// </summary>
        public virtual bool IsNavigationKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Return: return true;
                default: return false;
            }
        }
        /// <summary>
        /// Only Tab: Return navigates on key down (IsNavigationKey), so that one Return press
        /// raises Navigate once.
        /// </summary>
        public static bool IsEnterKey(Keys keyData)
        {
            switch (keyData)
            {
                // Shift+Tab carries a modifier in KeyData and so does not match.
                case Keys.Tab: return true;
                default: return false;
            }
        }
        /// <summary>
        /// Backing field for the Font property declared below; Font reads null until a font is
        /// assigned.
        /// </summary>
        private Font _Font;
        protected DynamicUserControl()
        {
            // The base constructor runs before any subclass constructor, so subclasses can read
            // this Theme for their colours and fonts.
            Theme = new Theme(Themes.None);
            BackColor = Color.Transparent;
            OpacityPercent = 0;
            BackgroundOpacityPercent = 0;
        }

        /// <summary>
        /// Enter and Space count as click keys; Keys.Enter has the same value as Keys.Return, so
        /// Enter is also a navigation key for IsNavigationKey.
        /// </summary>
        public static bool IsClickEquivalentKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Enter: return true;
                case Keys.Space: return true;
                default: return false;
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (IsNavigationKey(keyData))
                return true;
            else
                return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Raised through CallNavigate; subclasses may override the event.
        /// </summary>
        public virtual event EventHandler<NavigateEventArgs> Navigate;


        /// <summary>
        /// A navigation key raises Navigate with the key and this control's DataSequenceId, and the
        /// key is then marked handled whatever CallNavigate returned; base.OnKeyDown still runs
        /// afterwards, so KeyDown subscribers see the key as well.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            if (IsNavigationKey(e.KeyData))
            {
                e.Handled = CallNavigate(new NavigateEventArgs(e.KeyData, DataSequenceId));
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Returns true when at least one handler is subscribed, after calling the handlers, and
        /// false when there are none.
        /// </summary>
        public virtual bool CallNavigate(NavigateEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            bool handled;
            if (Navigate != null)
            {
                Navigate(this, e);
                handled = true;
            }
            else
                handled = false;
            return handled;
        }

        /// <summary>
        /// Tab is reported as Keys.Enter on key up.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            if (IsEnterKey(e.KeyData))
            {
                // For example, pressing Tab raises Navigate with Keys.Enter, the same key value a
                // Return press reports on key down, so listeners can treat both the same way.
                e.Handled = CallNavigate(new NavigateEventArgs(Keys.Enter, DataSequenceId));
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This method is being used from the derived classes calling base.Method()")]
        void OnLostFocus(object sender, EventArgs e)
        {
            base.OnLostFocus(e);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This method is being used from the derived classes calling base.Method()")]
        void OnGotFocus(object sender, EventArgs e)
        {
            base.OnGotFocus(e);
        }


        public bool Focused
        {
            get
            {
                // True only when the first inner control has focus; the panel's own focus does not
                // count, and a control with no children reports false.
                return Controls.Count > 0 && Controls[0].Focused;
            }
        }
        
        /// <summary>
        /// Relays the Validating and Validated events of the inner controls.
        /// </summary>
        protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Validating += OnValidating;
            e.Control.Validated += OnValidated;
        }

        /// <summary>
        /// Raises Validating again with the inner control as sender, so handlers can change the
        /// text it holds.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This method is being used from the derived classes calling base.Method()")]
        void OnValidating(object sender, CancelEventArgs e)
        {
            if (Validating != null)
                Validating(sender, e);
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This method is being used from the derived classes calling base.Method()")]
        void OnValidated(object sender, EventArgs e)
        {
            // Unlike Validating, Validated is raised with this wrapper as sender rather than the
            // inner control.
            if (Validated != null)
                Validated(this, e);
        }

        /// <summary>
        /// After the panel paints, each inner control whose bounds meet the clip rectangle is
        /// invalidated so that it is repainted too. For example, a clip of (0,0,10,10) meets a
        /// control at (0,0,100,20), so that control is invalidated.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");
            base.OnPaint(e);
            int size = Controls.Count;
            for (int lv_Idx = 0; lv_Idx < size; lv_Idx++)
                if (e.ClipRectangle.IntersectsWith(Controls[lv_Idx].Bounds))
                    Controls[lv_Idx].Invalidate();
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This method is being used from the derived classes calling base.Method()")]
        public void CallAssistEditClick(object sender, EventArgs e)
        {
            // With no subscribers the call does nothing.
            if (OnAssistEditClick != null)
                OnAssistEditClick(sender, e);
        }

        public string FontName
        {
            get
            {
                return Font.Name;
            }
            set
            {
                // Builds a new Font that keeps the current size and style, so Font must already be
                // set; the new font then passes through the Font setter to the inner controls.
                Font = new Font(value, Font.Size, Font.Style);
            }
        }

        /// <summary>
        /// Hides Control.Font: the value is stored in _Font and copied to each inner control except
        /// PictureBox instances, while the panel's own inherited Font is left unchanged. The type
        /// check is exact, so a subclass of PictureBox still receives the font.
        /// </summary>
        public new Font Font
        {
            get
            {
                return _Font;
            }
            set
            {
                _Font = value;
                int size = Controls.Count;
                for (int i = 0; i < size; i++)
                {
                    if (Controls[i].GetType() != typeof(PictureBox))
                        Controls[i].Font = value;
                }
            }
        }
        /// <summary>
        /// Scales the layout rectangle from ControlInfo: left and width are multiplied by
        /// scalingSize.Width, top and height by scalingSize.Height, and each is rounded by
        /// Convert.ToInt32, which rounds halves to even. For example, Left 10 and Width 45 with a
        /// factor of 1.5 give X 15 and a width of 68, since 67.5 rounds to 68. The rectangle is
        /// applied as Bounds and also returned.
        /// </summary>
        public Rectangle ScaleControl(SizeF scalingSize)
        {
            System.Drawing.Rectangle r = new Rectangle(Convert.ToInt32(ControlInfo.Left * scalingSize.Width),
                    Convert.ToInt32(ControlInfo.Top * scalingSize.Height),
                    Convert.ToInt32(ControlInfo.Width * scalingSize.Width),
                    Convert.ToInt32(ControlInfo.Height * scalingSize.Height));
            switch (ControlInfo.ControlType)
            {
                case ControlType.Submit:
                case ControlType.Cancel:
                case ControlType.Button:
                    Bounds = r;
                    break;
                case ControlType.NumericUpDown:

                    Bounds = r;
                    break;
                case ControlType.Label:
                case ControlType.LinkLabel:
                    Bounds = r;
                    break;
                case ControlType.CheckBox:
                    Bounds = r;
                    break;
                case ControlType.TextBox:
                case ControlType.CodeBox:
                case ControlType.ScanBox:
                case ControlType.PasswordBox:
                    Bounds = r;
                    break;
                case ControlType.ComboBox:
                    Bounds = r;
                    break;
                case ControlType.Table:
                    // For tables, Bounds is set through a DynamicDataGrid reference, so the
                    // control must be a DynamicDataGrid; every other type sets this control's
                    // Bounds.
                    DynamicDataGrid grid = this as DynamicDataGrid;
                    grid.Bounds = r;
                    break;
                default:
                    Bounds = r;
                    break;
            }
            return r;
        }

        /// <summary>
        /// Value of every control handled in a Rendering Container based on DynamicControl
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "The method contains a huge switch statement which increases the complexity. This is required and code cannot be rewritten to reduce complexity.")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "False detect, that all happens in value case construct, so it is in fact NOT casting multiple times.")]
        public object Value
        {
            get
            {
                // An empty string is returned when the first inner control is null or disposed,
                // and for types that are not listed.
                if (Controls[0] == null)
                    return "";
                if (Controls[0].IsDisposed)
                    return "";
                switch (ControlInfo.ControlType)
                {
                    case ControlType.Submit: case ControlType.Cancel: case ControlType.Button:
                        return ((DynamicButton)(this)).Text;
                    case ControlType.NumericUpDown:
                        return ((DynamicNumericUpDown)(this)).Value.Value;
                    case ControlType.Label:
                    case ControlType.LinkLabel:
                        return ((DynamicLabel)(this)).Text;
                    case ControlType.CheckBox:
                        return ((DynamicCheckBox)(this)).Checked;
                    case ControlType.DatePicker:
                        return ((DynamicDatePicker)(this)).Value;
                    case ControlType.ListBox:
                        // ListBox is read through DynamicComboBox in the same way as ComboBox, and
                        // a null selection becomes an empty string.
                        string list_value = ((DynamicComboBox)(this)).SelectedValue;
                        return (list_value == null ? "" : list_value);
                    case ControlType.ComboBox:
                        string cbitem = ((DynamicComboBox)(this)).SelectedValue;
                        return (cbitem == null ? "" : cbitem);
                    case ControlType.Image:
                        return ((DynamicPictureBox)(this)).Image;
                    case ControlType.TextBox:
                    case ControlType.CodeBox:
                    case ControlType.ScanBox:
                    case ControlType.PasswordBox:
                        // Text box input is converted by ControlInfo.NavFieldType using the
                        // current culture, and empty text gives that type's default. Text that
                        // does not parse throws from the Convert or Parse call. For example,
                        // Decimal with the text 12,5 under a German culture returns 12.5.
                        string tmpValue  = ((DynamicTextBox)(this)).Text;
                        switch (ControlInfo.NavFieldType)
                        {
                            case NavFieldType.BigInteger:
                                // BigInteger yields a boxed long (0L when empty), whereas Integer
                                // below yields a boxed int.
                                return string.IsNullOrEmpty(tmpValue) ? 0L : Convert.ToInt64(tmpValue, CultureInfo.CurrentCulture);
                            case NavFieldType.Boolean:
                                return string.IsNullOrEmpty(tmpValue) ? false : Convert.ToBoolean(tmpValue, CultureInfo.CurrentCulture);
                            case NavFieldType.Date:
                            case NavFieldType.DateTime:
                                return string.IsNullOrEmpty(tmpValue) ? new DateTime(1753, 1, 1) : Convert.ToDateTime(tmpValue, CultureInfo.CurrentCulture);
                            case NavFieldType.Decimal:
                                return string.IsNullOrEmpty(tmpValue) ? decimal.Zero : Convert.ToDecimal(tmpValue, CultureInfo.CurrentCulture);
                            case NavFieldType.Duration:
                                return string.IsNullOrEmpty(tmpValue) ? TimeSpan.Zero : TimeSpan.Parse(tmpValue, CultureInfo.CurrentCulture);
                            case NavFieldType.Guid:
                                // Guid parsing ignores the culture, and new Guid throws on text
                                // that is not in a Guid format.
                                return string.IsNullOrEmpty(tmpValue) ? Guid.Empty : new Guid(tmpValue);
                            case NavFieldType.Integer:
                                return string.IsNullOrEmpty(tmpValue) ? 0 : Convert.ToInt32(tmpValue, CultureInfo.CurrentCulture);
                            default:
                                return tmpValue;
                        }
                    case ControlType.Table:
                        DynamicDataGrid grid = this as DynamicDataGrid;
                        // A table returns the grid's Position, not its data.
                        return grid.Position;
                    default:
                        return "";
                }
            }
            set
            {
                switch (ControlInfo.ControlType)
                {
                    case ControlType.Table:
                        // A null value returns at once and skips the Invalidate at the end; other
                        // values are cast with as, so only a MobileDataTable arrives at
                        // SetTableData as non-null.
                        if (value == null)
                            return;

                        ControlData.MobileDataTable table = value as ControlData.MobileDataTable;
                        DynamicDataGrid grid = this as DynamicDataGrid;
                        grid.SetTableData(table);
                        break;
                    case ControlType.Image:

                        DynamicPictureBox imgBox = (DynamicPictureBox)this;
                        // Null clears the image; other values are cast with as, so only a byte
                        // array is passed as image data.
                        if (value != null)
                        {
                            imgBox.Image = value as byte[];
                        }
                        else
                        {
                            imgBox.ClearImage();
                        }
                        break;
                    case ControlType.TextBox:
                    case ControlType.CodeBox:
                    case ControlType.ScanBox:
                    case ControlType.PasswordBox:
                        ((DynamicTextBox)(this)).SetValue(value, ValueSource);
                        break;
                    // ListBox values go to DynamicComboBox.SetValue, the same as ComboBox values.
                    case ControlType.ListBox:
                        ((DynamicComboBox)(this)).SetValue(value, ValueSource);
                        break;
                    case ControlType.ComboBox:
                        ((DynamicComboBox)(this)).SetValue(value, ValueSource);
                        break;
                    // For NumericUpDown, only a decimal or a NumericUpDownData is applied. Other
                    // types and null are ignored.
                    case ControlType.NumericUpDown:
                        DynamicNumericUpDown numUpDown = (DynamicNumericUpDown)this;
                        if (value is decimal)
                        {
                            numUpDown.Value = (ControlData.NumericUpDownData)(decimal)value;
                        }
                        else if (value is ControlData.NumericUpDownData)
                            numUpDown.Value = ((ControlData.NumericUpDownData)value);
                        break;
                    case ControlType.Label:
                        // A label shows any non-null value through ToString, whereas LinkLabel
                        // below uses as string, so a non-string value is passed on as null.
                        if (value != null)
                            ((DynamicLabel)(this)).Text = value.ToString();
                        break;
                    case ControlType.LinkLabel:
                        if (value != null)
                            ((DynamicLinkLabel)(this)).Text = value as string;
                        break;
                    // A CheckBox and a DatePicker take only a value of their own type.
                    case ControlType.CheckBox:
                        if (value is bool)
                            ((DynamicCheckBox)(this)).Checked = (bool)value;
                        break;
                    case ControlType.DatePicker:
                        if (value is DateTime)
                            ((DynamicDatePicker)(this)).SetValue((DateTime)value, ValueSource);
                        break;
                    default:
                        // Other types write a string value to Text; a non-null value that is not a
                        // string is written as null through as.
                        if (value != null)
                            this.Text = value as string;
                        break;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Checks if UserControl is selectable based on it's ControlType
        /// </summary>
        public bool Selectable
        {
            get
            {
                // None, Label and SubForm are not selectable; every other type, LinkLabel
                // included, is selectable.
                switch (ControlType)
                {
                    case ControlType.None:
                    case ControlType.Label:
                    case ControlType.SubForm:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Checks if UserControl is in edit mode based on it's ControlType
        /// </summary>
        public bool Editable
        {
            get
            {
                // Reflects the current state of the concrete control: read-only flags for text,
                // date and numeric controls, Enabled for check, combo and list boxes, and false
                // for display-only types, buttons and tables. Types not listed default to true.
                switch (ControlType)
                {
                    case ControlType.None:
                    case ControlType.Submit:
                    case ControlType.Cancel:
                    case ControlType.Button:
                    case ControlType.Label:
                    case ControlType.Image:
                    case ControlType.LinkLabel:
                    case ControlType.SubForm:
                        return false;
                    case ControlType.TextBox:
                    case ControlType.CodeBox:
                    case ControlType.ScanBox:
                    case ControlType.PasswordBox:
                        return !((DynamicTextBox)this).ReadOnly;
                    case ControlType.CheckBox:
                        // This reads DynamicCheckBox.Enabled, which reflects the inner check box
                        // rather than the panel.
                        return ((DynamicCheckBox)(this)).Enabled;
                    case ControlType.ComboBox:
                        return ((DynamicComboBox)(this)).Enabled;
                    case ControlType.DatePicker:
                        return !((DynamicDatePicker)(this)).ReadOnly;
                    case ControlType.ListBox:
                        return ((DynamicListBox)(this)).Enabled;
                    case ControlType.NumericUpDown:
                        return !((DynamicNumericUpDown)(this)).ReadOnly;
                    case ControlType.RadioButtonGroup:
                        return false;
                    case ControlType.Table:
                        //since Table is an editable control always return false
                        //editing will be on the grid level
                        return false;
                    case ControlType.TableBox:
                        return false;
                    default:
                        return true;
                }
            }
        }
    }
}
