/*
 * Carries a dialog's result and the chosen brush color to event handlers.
 */
using System;
using System.Windows.Forms;
using System.Windows.Media;

namespace Briradex.Controls
{
    [Serializable]
    public class DialogEventArgs : EventArgs
    {
        public DialogResult DialogResult { get; set; }
        public SolidColorBrush SelectedColor { get; set; }
    }
}
