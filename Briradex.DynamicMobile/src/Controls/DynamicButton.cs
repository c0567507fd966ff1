/*
 * Wraps a TVistaButton in a dynamic control, styles it with grey gradients and the control's
 * Theme, and binds the inner button's Text and Size to this control so that values set on the
 * wrapper reach the drawn button. The inner button's Click and KeyDown are raised again as this
 * control's own events, so the key navigation in DynamicUserControl still works while the inner
 * button has focus. The MobileControlInfo constructor first runs the parameterless one. It then
 * copies location, caption, confirm text, font, read-only state, send and default flags and colour
 * from the info, and maps Submit and Cancel to the matching ButtonType, with every other type
 * becoming a plain button.
 */
using System;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;
using System.Globalization;
using System.Drawing;
using EvreRex.TransparentControls;
using Briradex.Tools;
using Briradex.DynamicMobile.Controls;
using Briradex.DynamicMobile;

namespace Briradex.DynamicMobile.Controls
{
    public class DynamicButton : DynamicUserControl
    {
        /// <summary>
        /// Inner button that does the drawing; adding it to Controls at the end of the constructor
        /// makes DynamicUserControl.OnControlAdded hook its Validating and Validated events.
        /// </summary>
        private TVistaButton _Button = new TVistaButton();
        public ButtonType ButtonType { get; set; }
        /// <summary>
        /// SendOnValidate and DefaultControl start false and are copied from the info's SendControl
        /// and DefaultControl flags; this class only stores them.
        /// </summary>
        public bool SendOnValidate { get; set; }
        public bool DefaultControl { get; set; }

        public DynamicButton()
        {
            DefaultControl = false;
            SendOnValidate = false;
            _Button.GradientBackground.Color1 = System.Drawing.Color.FromArgb(149, 149, 149);
            _Button.GradientBackground.Color2 = System.Drawing.Color.FromArgb(92, 92, 92);
            _Button.GradientBackground.Color3 = System.Drawing.Color.FromArgb(92, 92, 92);
            _Button.GradientBackground.Color4 = System.Drawing.Color.FromArgb(36, 36, 36);
            // The pressed gradient uses the same four colours in reverse order, so the shading
            // flips while the button is held down.
            _Button.GradientBackgroundPressed.Color1 = System.Drawing.Color.FromArgb(36, 36, 36);
            _Button.GradientBackgroundPressed.Color2 = System.Drawing.Color.FromArgb(92, 92, 92);
            _Button.GradientBackgroundPressed.Color3 = System.Drawing.Color.FromArgb(92, 92, 92);
            _Button.GradientBackgroundPressed.Color4 = System.Drawing.Color.FromArgb(149, 149, 149);
            _Button.WrapperMode = EvreRex.Common.TextRenderer.TextWrappingModes.NoWordWrapping;
            _Button.FocusIndicationEnabled = true;
            ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.Button;

            // set location, font, caption and other standard tagins
            _Button.Location = new Point(0, 0);
            _Button.Click += ButtonClick;
            // Forwarding KeyDown lets DynamicUserControl.OnKeyDown turn arrow and Return keys into
            // Navigate events, even though the keys arrive at the inner button.
            _Button.KeyDown += ButtonKeyDown;
            // These bindings keep the inner button's caption and size in step with the wrapper, so
            // a later Text or Bounds change on the wrapper (for example from ScaleControl) reaches
            // the drawn button.
            _Button.DataBindings.Add("Text", this, "Text");
            _Button.DataBindings.Add("Size", this, "Size");
            _Button.BackColor = Theme.ControlBackColor;
            _Button.BorderColorFocused = Theme.FocusedBorderColor;
            _Button.BackgroundOpacityPercent = 0;
            _Button.BorderColor = Theme.BorderColor;
            _Button.Radius = Theme.Radius;
            _Button.Font = Theme.FontBold;
            _Button.FocusIndicationEnabled = true;
            Controls.Add(_Button);
        }

        private void ButtonKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        private void ButtonClick(object sender, EventArgs e)
        {
            OnClick(e);
        }

        public DynamicButton(MobileControlInfo control)
            : this()
        {
            ControlInfo = control;

            // set location, font, caption and other standard tagins
            this.Location = control.Location;
            // The caption is taken from language index 0 of the control info.
            this.Text = control.GetLanguageCaption(0);
            ConfirmText = control.Confirm;
            // Only the family comes from the info; the size is fixed at 9 point bold. The
            // assignment goes through DynamicUserControl.Font, which copies the font to the inner
            // button.
            this.Font = new Font(control.FontFamily, 9, System.Drawing.FontStyle.Bold);
            this.Enabled = !control.ReadOnly; // not readonly and Control should be enabled
            SendOnValidate = control.SendControl;
            DefaultControl = control.DefaultControl;
            this.ForeColor = control.ForeColor;

            this.TabIndex = 0;
            // Only the wrapper is taken out of the tab order; the inner button's own tab settings
            // are not changed here.
            this.TabStop = false;
            switch (control.ControlType)
            {
                case ControlType.Submit: ButtonType = ButtonType.Submit; break;
                case ControlType.Cancel: ButtonType = ButtonType.Cancel; break;
                default: ButtonType = ButtonType.Button; break;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The inner button is redrawn on each focus change so that its focus indication is
            // repainted.
            _Button.Refresh();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            _Button.Refresh();
            base.OnLostFocus(e);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Text=\"{2}\"", this.GetType(), this.Id, this.Text);
        }
    }
}
