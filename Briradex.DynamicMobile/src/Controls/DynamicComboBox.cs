using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;

namespace Briradex.DynamicMobile.Controls
{
    /// <summary>
    /// Lets the user choose one of the selection items; its value is the chosen item's text.
    /// </summary>
    public class DynamicComboBox : DynamicUserControl
    {
        private DynamicAssistBoxBase _ComboBox = new DynamicAssistBoxBase();

        public DynamicComboBox(MobileControlInfo control)
        {
            ControlInfo = control;
            ControlType = ControlType.ComboBox;
            ConfirmText = control.Confirm;
            // Setting Parent adds the combo box as Controls[0], which Focused reads.
            _ComboBox.Parent = this;
            _ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _ComboBox.DataBindings.Add(new Binding("Size", this, "Size"));
            _ComboBox.BackColor = Theme.ControlBackColor;
            _ComboBox.TopColorFocused = Theme.FocusedBackColor;
            _ComboBox.BottomColorFocused = Theme.FocusedBackColor;
            _ComboBox.FocusedBorderColor = Theme.FocusedBorderColor;
            _ComboBox.BorderColor = Theme.BorderColor;
            _ComboBox.Radius = Theme.Radius;
            _ComboBox.Font = Theme.Font;
            // Arrow keys and Enter move between the fields, as in the text boxes.
            _ComboBox.KeyDown += new KeyEventHandler(ComboBoxKeyDown);
            Bounds = control.Bounds;
            Enabled = !control.ReadOnly;
        }

        private void ComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Gets the text of the selected item, or null when none is selected.
        /// </summary>
        public string SelectedValue
        {
            get { return _ComboBox.SelectedItem as string; }
        }

        /// <summary>
        /// Selects the item whose text is the value; a value not in the list clears the selection.
        /// </summary>
        public void SetValue(object value, ValueSource valueSource)
        {
            string text = value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
            _ComboBox.SelectedIndex = _ComboBox.FindStringExact(text);
        }

        /// <summary>
        /// Replaces the items (null keeps them) and selects selectedValue, or else the item selected
        /// before if it is still in the list.
        /// </summary>
        public void SetItems(IList<string> items, string selectedValue)
        {
            string current = selectedValue ?? SelectedValue;
            if (items != null)
            {
                string[] list = new string[items.Count];
                items.CopyTo(list, 0);
                _ComboBox.Items = list;
            }
            _ComboBox.SelectedIndex = current == null ? -1 : _ComboBox.FindStringExact(current);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            _ComboBox.Focus();
            base.OnGotFocus(e);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Value=\"{2}\"", this.GetType(), this.Id, this.SelectedValue);
        }
    }

    /// <summary>
    /// A DynamicComboBox whose list is always shown.
    /// </summary>
    public class DynamicListBox : DynamicComboBox
    {
        public DynamicListBox(MobileControlInfo control)
            : base(control)
        {
            ControlType = ControlType.ListBox;
            ((ComboBox)Controls[0]).DropDownStyle = ComboBoxStyle.Simple;
        }
    }
}
