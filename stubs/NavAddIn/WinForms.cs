// Stand-in for the Dynamics NAV control add-in framework (Microsoft.Dynamics.Framework.UI.Extensibility.WinForms):
// the WinForms add-in base classes; the host takes the add-in's control from Control.
using System.Windows.Forms;

namespace Microsoft.Dynamics.Framework.UI.Extensibility.WinForms
{
    /// <summary>
    /// Base of a WinForms control add-in: the host places the control that CreateControl makes.
    /// </summary>
    public abstract class WinFormsControlAddInBase
    {
        private Control _Control;

        /// <summary>
        /// Makes the control once, on first use.
        /// </summary>
        public Control Control
        {
            get
            {
                if (_Control == null)
                    _Control = CreateControl();
                return _Control;
            }
        }

        /// <summary>
        /// True lets the host show the field caption beside the control.
        /// </summary>
        public virtual bool AllowCaptionControl
        {
            get { return true; }
        }

        protected abstract Control CreateControl();
    }

    /// <summary>
    /// Base of an add-in bound to a text field: the host writes the field into Value and reads it
    /// back when HasValueChanged is true.
    /// </summary>
    public abstract class StringControlAddInBase : WinFormsControlAddInBase
    {
        private string _Value;

        public virtual string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// The add-in tells when its control changed the value; the base control never does.
        /// </summary>
        public virtual bool HasValueChanged
        {
            get { return false; }
        }
    }
}
