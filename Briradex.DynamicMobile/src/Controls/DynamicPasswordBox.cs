/*
 * A text box that masks typed characters with asterisks and reports itself as a password box.
 */
namespace Briradex.DynamicMobile.Controls
{
    public class DynamicPasswordBox : DynamicTextBox
    {
        public DynamicPasswordBox(ControlInfo.MobileControlInfo control)
            : base(control)
        {
            this.PasswordChar = '*';
            this.ControlType = Briradex.DynamicMobile.ControlInfo.ControlType.PasswordBox;
        }

        /// <summary>
        /// Builds the box from a new default control description.
        /// </summary>
        public DynamicPasswordBox()
            : this(new ControlInfo.MobileControlInfo())
        {
        }
    }
}
