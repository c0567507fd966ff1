using System;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Contains event data for navigation
    /// </summary>
    [Serializable]
    public class PageNavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets which navigation directions are enabled
        /// </summary>
        public ControlInfo.NavigationEnabled Navigation { get; set; }

        /// <summary>
        /// Gets or sets the page number of current page
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Gets or sets the maximum page number of the form
        /// </summary>
        public int MaxPage { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentPageNumber">Current page number</param>
        /// <param name="maxPageNumber">Maximum page number</param>
        public PageNavigationEventArgs(int currentPageNumber, int maxPageNumber)
        {
            CurrentPage = currentPageNumber;
            MaxPage = maxPageNumber;

            // Flags are summed: 1 when a previous page exists, 2 when a next page exists. Example:
            // page 0 of max 2 gives 2, page 1 of max 2 gives 3, page 2 of max 2 gives 1.
            int navigationEnabled = 0;
            navigationEnabled += ((currentPageNumber > 0) ? (int)ControlInfo.NavigationEnabled.Previous : 0);
            // Pages count from zero and MaxPage is the last valid page number, not a page count; a
            // single page (0 of 0) gives 0.
            navigationEnabled += ((currentPageNumber < maxPageNumber) ? (int)ControlInfo.NavigationEnabled.Next : 0);

            // The integer sum is cast straight to NavigationEnabled, so the enum values must keep
            // matching these 1 and 2 bits.
            Navigation = (ControlInfo.NavigationEnabled)navigationEnabled;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigation">Navigation is enabled</param>
        public PageNavigationEventArgs(ControlInfo.NavigationEnabled navigation)
        {
            // Page numbers are left at zero here; only the navigation flags carry meaning.
            Navigation = navigation;
            CurrentPage = 0;
            MaxPage = 0;
        }
    }
}
