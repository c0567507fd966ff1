namespace Briradex.DynamicMobile.Controls
{
    /// <summary>
    /// Contains all settings of Briradex.DynamicMobile
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Boolen value indicating whether the value was used to set its data
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// Offset in pixels: the panel adds it to each control's Top when rescaling, and the grid
        /// subtracts it from its height.
        /// </summary>
        private static int _VerticalOffset = 0;
        /// <summary>
        /// Integer value used to shrink the forms vertically       
        /// </summary>
        public static int VerticalOffset
        {
            get
            {
                if (!initialized)
                {
                }
                return _VerticalOffset;
            }
            set
            {
                initialized = true;
                _VerticalOffset = value;
            }
        }
    }
}
