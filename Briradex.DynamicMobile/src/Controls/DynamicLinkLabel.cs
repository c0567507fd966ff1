/*
 * Reuses DynamicLabel's bound inner label as a link label. It changes ControlType to LinkLabel
 * and, when built from control info, takes the location and a width and height that fall back to
 * 100 and 20 when they are not positive. It also takes an 8 point bold underlined font in the
 * info's family and the info's text colour.
 */
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;
using System.Drawing;
using Briradex.Tools;

namespace Briradex.DynamicMobile.Controls
{
    public class DynamicLinkLabel : DynamicLabel
    {
        public DynamicLinkLabel()
        {
            ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.LinkLabel;
        }

        public DynamicLinkLabel(MobileControlInfo control)
            : this()
        {
            ControlInfo = control;
            this.Location = control.Location;
            Width = control.Width > 0 ? control.Width : 100;
            Height = control.Height > 0 ? control.Height : 20;
            // set location, font, caption and other standard tagins
            Font = new Font(control.FontFamily, 8, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            this.ForeColor = control.ForeColor;
        }

    }
}
