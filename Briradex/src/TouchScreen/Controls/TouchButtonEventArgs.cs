/*
 * Carries a TouchButtonInfo together with its page and button indexes in event notifications.
 */
namespace Briradex.TouchScreen.Controls {
    using System;

    /// <summary>
    /// Stores the event arguments that are received in a touch button event.
    /// </summary>
    [Serializable()]
    public class TouchButtonEventArgs : EventArgs {

        public TouchButtonInfo PropertyBag { get; private set; }
        public int PageIndex { get; private set; }
        public int ButtonIndex { get; private set; }

        /// <summary>
        /// The indexes are copied from the bag when the args are built. A null bag, like the
        /// parameterless constructor, gives 0 for both.
        /// </summary>
        public TouchButtonEventArgs(TouchButtonInfo propertyBag) {
            this.PropertyBag = propertyBag;
            if (propertyBag == null) {
                this.PageIndex = 0;
                this.ButtonIndex = 0;
            } else {
                this.PageIndex = propertyBag.PageIndex;
                this.ButtonIndex = propertyBag.Index;
            }
        }

        public TouchButtonEventArgs() {
            this.PropertyBag = null;
            this.PageIndex = 0;
            this.ButtonIndex = 0;
        }
    }
}
