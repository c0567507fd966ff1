/*
 * Tool strip with first, previous, next and last page buttons and a search button, all hidden
 * until configured. NavigationEnabled enables each side of the paging buttons and shows or hides
 * the whole group. SearchEnabled shows or hides the search button. Each button carries a command
 * string in its Tag and takes its image from one list shared by every instance.
 */
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace Briradex.DynamicMobile
{
    public class NavigationToolBar : ToolStrip
    {
        /// <summary>
        /// Built once by the first toolbar constructed and reused by every later one.
        /// </summary>
        private static ImageList _ImageList = null;
        private NavigationEnabled _NavigationEnabled = NavigationEnabled.None;

        private ToolStripSeparator ButtonSeparator1 = null;
        private ToolStripButton ButtonFirstPage = null;
        private ToolStripButton ButtonPreviousPage = null;
        private ToolStripButton ButtonNextPage = null;
        private ToolStripButton ButtonLastPage = null;
        private ToolStripSeparator ButtonSeparator2 = null;
        private ToolStripButton ButtonSearch = null;

        public NavigationToolBar()
        {
            if (_ImageList == null)
            {
                _ImageList = new ImageList();
                // Images are scaled to 34 by 34. The order they are added fixes the indices used
                // below: 0 First, 1 Previous, 2 Next, 3 Last, and 4 Filter for the search button.
                _ImageList.ImageSize = new Size(34, 34);
                _ImageList.Images.Add(Resources.First);
                _ImageList.Images.Add(Resources.Previous);
                _ImageList.Images.Add(Resources.Next);
                _ImageList.Images.Add(Resources.Last);
                _ImageList.Images.Add(Resources.Filter);
            }

            ImageList = _ImageList;

            // Items are added in display order: a separator, the four paging buttons, a separator,
            // then search. Every item starts hidden.
            ButtonSeparator1 = new ToolStripSeparator();
            ButtonSeparator1.Visible = false;
            Items.Add(ButtonSeparator1);

            ButtonFirstPage = new ToolStripButton();
            ButtonFirstPage.ImageIndex = 0;
            ButtonFirstPage.Visible = false;
            ButtonFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // The Tag string names the command the button stands for, and every button here
            // follows the same pattern.
            ButtonFirstPage.Tag = "NAV_FIRST";
            Items.Add(ButtonFirstPage);

            ButtonPreviousPage = new ToolStripButton();
            ButtonPreviousPage.ImageIndex = 1;
            ButtonPreviousPage.Visible = false;
            ButtonPreviousPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ButtonPreviousPage.Tag = "NAV_PREV";
            Items.Add(ButtonPreviousPage);

            ButtonNextPage = new ToolStripButton();
            ButtonNextPage.ImageIndex = 2;
            ButtonNextPage.Visible = false;
            ButtonNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ButtonNextPage.Tag = "NAV_NEXT";
            Items.Add(ButtonNextPage);

            ButtonLastPage = new ToolStripButton();
            ButtonLastPage.ImageIndex = 3;
            ButtonLastPage.Visible = false;
            ButtonLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ButtonLastPage.Tag = "NAV_LAST";
            Items.Add(ButtonLastPage);

            ButtonSeparator2 = new ToolStripSeparator();
            ButtonSeparator2.Visible = false;
            Items.Add(ButtonSeparator2);
            ButtonSearch = new ToolStripButton();
            ButtonSearch.ImageIndex = 4;
            ButtonSearch.Visible = false;
            ButtonSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ButtonSearch.Tag = "SEARCH";
            Items.Add(ButtonSearch);

            // Lets ToolStripManager merge these items into another tool strip.
            AllowMerge = true;
        }

        /// <summary>
        /// Previous enables First and Previous, Next enables Next and Last, Both enables all four,
        /// and None hides them. Example: with Previous, the Next and Last buttons stay visible but
        /// disabled.
        /// </summary>
        public NavigationEnabled NavigationEnabled
        {
            get { return _NavigationEnabled; }
            set
            {
                _NavigationEnabled = value;
                // First and Previous are always enabled together, and so are Next and Last.
                ButtonFirstPage.Enabled = (_NavigationEnabled == NavigationEnabled.Both || _NavigationEnabled == NavigationEnabled.Previous);
                ButtonPreviousPage.Enabled = ButtonFirstPage.Enabled;
                ButtonNextPage.Enabled = (_NavigationEnabled == NavigationEnabled.Both || _NavigationEnabled == NavigationEnabled.Next);
                ButtonLastPage.Enabled = ButtonNextPage.Enabled;
                //Do hide buttons is application does not support navigation at all (Value NavigationEnabled.None)
                ButtonFirstPage.Visible = (value != NavigationEnabled.None);
                ButtonLastPage.Visible = ButtonFirstPage.Visible;
                ButtonNextPage.Visible = ButtonFirstPage.Visible;
                ButtonPreviousPage.Visible = ButtonFirstPage.Visible;
                ButtonSeparator1.Visible = ButtonFirstPage.Visible;
            }
        }

        /// <summary>
        /// The search button and its separator are shown or hidden together. The getter reports the
        /// button's Visible value.
        /// </summary>
        public bool SearchEnabled
        {
            get { return ButtonSearch.Visible; }
            set
            {
                ButtonSearch.Visible = value;
                ButtonSeparator2.Visible = value;
            }
        }
    }
}
