/*
 * A Windows Forms button that cannot take focus, stretches its background image, centers its text
 * and has no flat border. It also carries an integer Id and handles a lone ampersand in its text.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Briradex.Controls
{
    public class NonFocusButton : Button
    {
        public int Id 
        {
            get { return _ID; }
            set { _ID = value; }
        }
        /// <summary>
        /// Defaults to -1 until a caller assigns an Id.
        /// </summary>
        private int _ID = -1;

        private bool _selectable = false;

        public NonFocusButton()
        {
            // With Selectable off, clicking the button does not move keyboard focus to it.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.FlatAppearance.BorderSize = 0;

        }

        public bool Selectable
        {
            get { return _selectable; }
            set { _selectable = value; }
        }

        new public string Text
        {
            get
            {
                if (base.Text == "&&") return "&";
                else return base.Text;
            }
            set
            {
                // Setting "&" stores "&&", which Windows Forms shows as one literal ampersand; the
                // getter maps "&&" back to "&".
                if (value == "&") base.Text = "&&";// bug in WindowsFormIntegration
                else base.Text = value;
            }
        }

    }
}
