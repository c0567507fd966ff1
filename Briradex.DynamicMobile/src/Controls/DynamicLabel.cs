/*
 * Shows read-only text through a transparent TLabel that fills the control. The label uses the
 * theme's bold font and label colour and draws on one line without wrapping. The label's Size and
 * Text are bound to this control's, so text set on the wrapper (for example through
 * DynamicUserControl.Value) is what the label draws.
 */
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;
using System.Globalization;
using System.Drawing;
using EvreRex.TransparentControls;
using EvreRex.Common.TextRenderer;
using EvreRex.Common.Layout;
using Briradex.Tools;
using Briradex.DynamicMobile.Controls;
using Briradex.DynamicMobile;

namespace Briradex.DynamicMobile.Controls
{
    public class DynamicLabel : DynamicUserControl
    {
        TLabel _Label = new TLabel();

        public DynamicLabel()
        {
            ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.Label;
            _Label.Location = new Point(0, 0);
            _Label.DataBindings.Add("Size", this, "Size");
            _Label.DataBindings.Add("Text", this, "Text");
            _Label.Font = Theme.FontBold;
            _Label.ForeColor = Theme.LabelForeColor;
            _Label.BackgroundOpacityPercent = 0;
            _Label.TextAlignment = Alignment.MiddleLeft;
            _Label.WrapperMode = TextWrappingModes.NoWordWrapping;
            // Setting Parent adds the label to this control's Controls, which also runs
            // OnControlAdded in DynamicUserControl and hooks the label's validation events.
            _Label.Parent = this;
        }

        public DynamicLabel(MobileControlInfo control)
            : this()
        {
            ControlInfo = control;
            Bounds = control.Bounds;
            // The info value is converted with ToString, so a non-string value is shown in its
            // default text form.
            Text = control.Value.ToString();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Text=\"{2}\"", this.GetType(), this.Id, this.Text);
        }

        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // An equal string is not assigned again; any other value goes to base.Text, which
                // the inner label is bound to.
                if (base.Text != value)
                {
                    base.Text = value;
                }
            }
        }


    }
}
