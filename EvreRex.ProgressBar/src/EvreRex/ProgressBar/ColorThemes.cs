namespace EvreRex.ProgressBar
{
    /// <summary>
    /// Set of color themes can be passed progress bar control
    /// </summary>
    public enum ColorThemes
    {
        /// <summary>
        /// Theme depends of system, if possible, otherwise one of predefined colors
        /// </summary>
        System,
        /// <summary>
        /// Blue theme
        /// </summary>
        Blue,
        /// <summary>
        /// Red theme
        /// </summary>
        Red,
        /// <summary>
        /// Green theme
        /// </summary>
        Green,
        /// <summary>
        /// Custom theme. Setting separate colors is preferable
        /// </summary>
        Custom
    }
}
