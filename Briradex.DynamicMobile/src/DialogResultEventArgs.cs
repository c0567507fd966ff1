using System;
using System.Windows.Forms;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Carries a message box result together with the position string that names which box produced
    /// it; both are fixed once constructed.
    /// </summary>
    [Serializable]
    public class DialogResultEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// Gets the position where the message box is shown.
        /// </summary>
        public String Position { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogResultEventArgs"/> class.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        /// <param name="position">The position of the message box.</param>
        public DialogResultEventArgs(DialogResult dialogResult, String position)
        {
            DialogResult = dialogResult;
            // The position is stored as given and may be null.
            Position = position;
        }
    }
}
