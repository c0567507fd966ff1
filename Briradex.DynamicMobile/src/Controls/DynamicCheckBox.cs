/*
 * Shows a TCheckBox inside a transparent dynamic control. The check box is drawn from four
 * resource images, checked and unchecked, each with a focused variant, and its Size is bound to
 * the wrapper's. Enabled and Checked read and write straight through to the inner check box, so
 * the wrapper holds no check state of its own. The MobileControlInfo constructor runs the
 * parameterless one first. It then applies the location, a 9 point font in the info's style, and
 * the read-only flag, and sets a width and height that fall back to 100 and 20 when the info gives
 * zero or less.
 */
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile;
using System.Drawing;
using System.Globalization;
using EvreRex.TransparentControls;
using EvreRex.Common.Layout;
using Briradex.Tools;

namespace Briradex.DynamicMobile.Controls
{
    public class DynamicCheckBox : DynamicUserControl
    {
        private TCheckBox _CheckBox = new TCheckBox();

        public DynamicCheckBox()
        {
            _CheckBox.BackColor = Color.Transparent;
            _CheckBox.ImageAlignment = Alignment.MiddleRight;
            _CheckBox.Size = new Size(17, 17);
            _CheckBox.StaticImageResxChecked = "03checked.png";
            _CheckBox.StaticImageResxCheckedFocused = "03checkedFocused.png";
            _CheckBox.StaticImageResxUnchecked = "03unchecked.png";
            _CheckBox.StaticImageResxUncheckedFocused = "03uncheckedFocused.png";
            _CheckBox.Text = "";
            _CheckBox.TextAlignment = Alignment.MiddleLeft;
            _CheckBox.DataBindings.Add("Size", this, "Size");
            ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.CheckBox;
            Controls.Add(_CheckBox);
        }

        /// <summary>
        /// When it is used through a DynamicCheckBox reference, this changes only the inner check
        /// box and not the wrapper panel; DynamicUserControl.Editable reads it for CheckBox
        /// controls.
        /// </summary>
        public bool Enabled
        {
            get { return _CheckBox.Enabled; }
            set { _CheckBox.Enabled = value; }
        }

        public DynamicCheckBox(MobileControlInfo control)
            : this()
        {
            ControlInfo = control;

            // set location, font, caption and other standard tagins
            this.Location = control.Location;
            // The font goes through DynamicUserControl.Font, which copies it to the inner check
            // box.
            this.Font = new Font(control.FontFamily, 9, control.Style);
            _CheckBox.Location = new Point(0, 0);
            Enabled = !control.ReadOnly; // not readonly and Control should be enabled
            // For example, an info Width of 0 gives a 100 pixel wide control, while a Width of 150
            // is kept as it is.
            Width = control.Width > 0 ? control.Width : 100;
            Height = control.Height > 0 ? control.Height : 20;
            BackColor = Color.Transparent;
        }

        public bool Checked
        {
            get { return _CheckBox.Checked; }
            set { _CheckBox.Checked = value; }
        }
        public override string ToString()
        {
            // The text form reports the check state instead of a caption, for example ending in
            // :Checked="True".
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Checked=\"{2}\"", this.GetType(), this.Id, this.Checked);
        }

    }
}
