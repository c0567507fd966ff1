/*
 * Holds the text, button set and icon for a Windows Forms message box in one mutable object, so a
 * caller can gather the three values once and read them back through matching properties.
 */
namespace Briradex.DynamicRetail.Bankomat.AddIn
{
    using System.Windows.Forms;

    internal class MessageArgs
    {
        string text;
        MessageBoxButtons buttons;
        MessageBoxIcon icon;

        /// <summary>
        /// Stores the arguments exactly as given; nothing is checked, so a null text stays null.
        /// </summary>
        public MessageArgs(string Text, System.Windows.Forms.MessageBoxButtons Buttons, System.Windows.Forms.MessageBoxIcon Icon)
        {
            text = Text;
            buttons = Buttons;
            icon = Icon;
        }

        public string MessageText
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public MessageBoxButtons MessageButtons
        {
            get
            {
                return buttons;
            }
            set
            {
                buttons = value;
            }
        }

        public MessageBoxIcon MessageIcon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }
    }
}
