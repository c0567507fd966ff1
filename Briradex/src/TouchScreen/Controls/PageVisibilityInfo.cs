/*
 * Collects the per-button visibility entries for one page of a named layout, keyed by an integer,
 * and serializes along with the ButtonVisibilityInfo values it holds.
 */
using System;
using System.Collections.Generic;

namespace Briradex.TouchScreen.Controls
{
    [Serializable()]
    public class PageVisibilityInfo
    {
        public String Layout { get; set; }
        public int PageIndex { get; set; }
        public TouchScreenLayoutUsage Usage { get; set; }
        public Dictionary<Int32, ButtonVisibilityInfo> ButtonVisibility { get; private set; }

        public PageVisibilityInfo(string layout, int pageIndex, TouchScreenLayoutUsage usage)
        {
            this.Layout = layout;
            this.PageIndex = pageIndex;
            this.Usage = usage;
            ButtonVisibility = new Dictionary<int, ButtonVisibilityInfo>(20);
        }

        public void ClearButtonVisibility()
        {
            ButtonVisibility.Clear();
        }

        /// <summary>
        /// Uses Dictionary.Add, so a key that is already present throws ArgumentException; call
        /// ClearButtonVisibility first when rebuilding a page.
        /// </summary>
        public void AddButtonVisibility(Int32 key, ButtonVisibilityInfo info)
        {
            ButtonVisibility.Add(key, info);
        }

        /// <summary>
        /// Usage is left at its enum default here.
        /// </summary>
        public PageVisibilityInfo()
        {
            Layout = "";
            PageIndex = 0;
            ButtonVisibility = new Dictionary<int, ButtonVisibilityInfo>(20);
        }
    }
}
