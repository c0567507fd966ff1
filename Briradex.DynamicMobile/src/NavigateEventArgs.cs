/*
 * Event data for moving through a form: the navigation direction, a record sequence id and a
 * Handled flag that receivers can set.
 */
using System;
using System.Windows.Forms;

namespace Briradex.DynamicMobile
{
    [Serializable]
    public class NavigateEventArgs : EventArgs
    {
        public Navigation Navigation { get; private set; }
        public bool Handled { get; set; }
        public int SequenceId { get; set; }

        /// <summary>
        /// Maps only the exact key values listed, with Tab meaning Next and Return meaning Enter.
        /// Any other key leaves Navigation.None, including a key combined with a modifier such as
        /// Shift+Tab.
        /// </summary>
        public NavigateEventArgs(Keys keyData, int sequenceId)
        {
            SequenceId = sequenceId;
            this.Navigation = Navigation.None;
            switch (keyData)
            {
                case Keys.Up:
                    this.Navigation = Navigation.Up;
                    break;
                case Keys.Down:
                    this.Navigation = Navigation.Down;
                    break;
                case Keys.Left:
                    this.Navigation = Navigation.Left;
                    break;
                case Keys.Right:
                    this.Navigation = Navigation.Right;
                    break;
                case Keys.Escape:
                    this.Navigation = Navigation.Escape;
                    break;
                case Keys.Tab:
                    this.Navigation = Navigation.Next;
                    break;
                case Keys.Return:
                    this.Navigation = Navigation.Enter;
                    break;
            }
            Handled = false;
        }

        /// <summary>
        /// SequenceId keeps its default of 0 with this constructor.
        /// </summary>
        public NavigateEventArgs(Navigation navigation)
        {
            this.Navigation = navigation;
            Handled = false;
        }
    }
}
