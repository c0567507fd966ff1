/*
 * Builds a WPF Canvas holding one TouchPage per page of a touch screen layout and switches which
 * page is shown. The constructor stamps each page with the layout code, creates it at the layout's
 * stored size and routes its button clicks to PageTouchButtonClick, which re-raises them as
 * OnTouchButtonClick. ShowPage puts the target page on top and the outgoing page just below it,
 * hands both to TouchPage.ShowPage with the form's page effect, and records the target as
 * ActivePage. Size changes on the canvas are pushed down to the pages.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Briradex.TouchScreen.Controls
{
    public class TouchScreenLayout : System.Windows.Controls.Canvas
    {
        public event EventHandler<TouchButtonEventArgs> OnTouchButtonClick;

        public String Code { get; private set; }
        public int StartPage { get; set; }
        public TouchScreenLayoutUsage Usage { get; set; }
        private PageEffect PageEffect;

        public TouchScreenLayout(TouchScreenLayoutInfo info, PosFormLayoutInfo layoutInfo)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            if (layoutInfo == null)
                throw new ArgumentNullException("layoutInfo");

            Code = info.Code;
            PageEffect = layoutInfo.Effect;
            this.StartPage = info.StartPage;
            Usage = info.LayoutUsage;

            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            foreach (TouchPageInfo pInfo in info.Pages.Values)
            {
                // Each page carries the layout code so that ShowPage can compare the source page's
                // layout with the active page's.
                pInfo.TouchScreenLayoutCode = Code;
                TouchPage page = new TouchPage(pInfo, new System.Drawing.Size(info.Width, info.Height));
                page.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                page.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                page.OnTouchButtonClick += new EventHandler(PageTouchButtonClick);
                this.Children.Add(page);
            }
        }

        /// <summary>
        /// Setting MaxHeight and MaxWidth as well keeps the canvas from growing past the given
        /// size. The resulting render size change then resizes the pages.
        /// </summary>
        public void SetSize(System.Windows.Size newSize)
        {
            this.Height = newSize.Height;
            this.Width = newSize.Width;
            this.MaxHeight = newSize.Height;
            this.MaxWidth = newSize.Width;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            SetChildSizes(sizeInfo);
        }

        private void SetChildSizes(SizeChangedInfo sizeInfo)
        {
            foreach (System.Windows.FrameworkElement child in this.Children)
            {
                var page = child as TouchPage;
                if (page != null)
                {
                    page.SetSize(sizeInfo.NewSize);
                }
            }
        }

        public int ShowStartPage(TouchPage fromPage)
        {
            return ShowPage(StartPage, fromPage);
        }

        public int ShowPage(int pageIndex, TouchPage fromPage)
        {
            // Returns -1 without changing anything when the requested page is already active and
            // the request comes from a page of the same layout. With a null fromPage this check is
            // skipped.
            if (fromPage != null)
                if (ActivePage != null)
                    if (ActivePage.Index == pageIndex && fromPage.TouchPageInfo.TouchScreenLayoutCode == ActivePage.TouchPageInfo.TouchScreenLayoutCode)
                        return -1;

            TouchPage page = null;
            // Example: with pages 0, 1 and 2, active page 0 and a call of ShowPage(2, page 0),
            // page 2 gets ZIndex 2, page 0 ends at 1 and page 1 at 0, so the incoming page is on
            // top and the outgoing page is next below it. The cast assumes every child is a
            // TouchPage, which holds for the children the constructor adds.
            foreach (TouchPage p in this.Children)
            {
                if (p.Index == pageIndex)
                {
                    page = p;
                    page.ZIndex = 2;
                }
                else
                    p.ZIndex = 0;
            }
            if (fromPage != null)
                fromPage.ZIndex = 1;

            // This check comes after the restacking, so when it throws the ZIndex values have
            // already been changed.
            if (page == null)
                throw new Tools.ApplicationFailureException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Page {0} does not exist in Layout {1}", pageIndex, Code));

            TouchPage.ShowPage(page, fromPage, this.PageEffect);
            ActivePage = page;
            return ActivePage.Index;
        }

        public TouchPage GetPage(int pageIndex)
        {
            foreach (TouchPage page in this.Children)
            {
                if (page.Index == pageIndex)
                    return page;
            }
            return null;
        }

        public TouchPage ActivePage { get; private set; }

        /// <summary>
        /// Rebuilds the click info from the button and adds this layout's code before raising the
        /// event, when it has a handler.
        /// </summary>
        void PageTouchButtonClick(object sender, EventArgs e)
        {
            var tb = sender as TouchButton;
            var info = new TouchButtonInfo();
            info.Index = tb.Index;
            info.PageIndex = tb.PageIndex;
            info.TouchScreenLayoutCode = Code;
            if (OnTouchButtonClick != null)
                OnTouchButtonClick(sender, new TouchButtonEventArgs(info));
        }

        /// <summary>
        /// These wrap the Panel and Canvas attached properties on this element. Left, Top, Right
        /// and Bottom take effect only when the layout sits in a parent Canvas, and ZIndex only
        /// when it sits in a Panel.
        /// </summary>
        public new int ZIndex
        {
            get { return GetZIndex(this); }
            set { SetZIndex(this, value); }
        }

        public new double Left
        {
            get { return GetLeft(this); }
            set { SetLeft(this, value); }
        }
        public new double Top
        {
            get { return GetTop(this); }
            set { SetTop(this, value); }
        }

        public new double Right
        {
            get { return GetRight(this); }
            set { SetRight(this, value); }
        }

        public new double Bottom
        {
            get { return GetBottom(this); }
            set { SetBottom(this, value); }
        }
    }
}
