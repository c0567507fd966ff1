using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Briradex.TouchScreen.Controls
{
    /// <summary>
    /// One page of a touch screen layout: a grid of equal cells, gridSize.Width columns by
    /// gridSize.Height rows, with a TouchButton for each button of the page info placed on its
    /// cells. A page stays collapsed until ShowPage brings it up.
    /// </summary>
    public class TouchPage : Grid
    {
        /// <summary>
        /// Milliseconds the fade of PageEffect.Fade takes.
        /// </summary>
        private const int FadeDuration = 300;

        /// <summary>
        /// Raised when a button of the page is clicked; the sender is the TouchButton.
        /// </summary>
        public event EventHandler OnTouchButtonClick;

        public TouchPageInfo TouchPageInfo { get; private set; }

        public TouchPage(TouchPageInfo info, System.Drawing.Size gridSize)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            this.TouchPageInfo = info;
            for (int i = 0; i < Math.Max(1, gridSize.Width); i++)
                this.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < Math.Max(1, gridSize.Height); i++)
                this.RowDefinitions.Add(new RowDefinition());
            this.Background = info.BackgroundBrush;
            this.Visibility = Visibility.Collapsed;

            foreach (TouchButtonInfo bInfo in info.Buttons)
            {
                TouchButton button = new TouchButton();
                button.Index = bInfo.Index;
                button.PageIndex = info.Index;
                button.Content = bInfo.Caption;
                button.Left = bInfo.Left;
                button.YPos = bInfo.Top;
                button.GridWidth = bInfo.Width;
                button.GridHeight = bInfo.Height;
                button.Visibility = (bInfo.Visible ? Visibility.Visible : Visibility.Hidden);
                if (!bInfo.UseDefaultAppearance)
                {
                    button.Background = bInfo.BackgroundBrush;
                    button.Foreground = bInfo.ForegroundBrush;
                    button.BorderThickness = bInfo.BorderThickness;
                    button.FontFamily = new FontFamily(bInfo.FontName);
                    if (bInfo.FontSize > 0)
                        button.FontSize = bInfo.FontSize;
                    button.FontWeight = (bInfo.Bold ? FontWeights.Bold : FontWeights.Normal);
                    button.FontStyle = (bInfo.Italic ? FontStyles.Italic : FontStyles.Normal);
                }
                button.Click += new RoutedEventHandler(TouchButtonClick);
                this.Children.Add(button);
            }
        }

        public int Index
        {
            get { return this.TouchPageInfo.Index; }
        }

        public int ZIndex
        {
            get { return GetZIndex(this); }
            set { SetZIndex(this, value); }
        }

        public void SetSize(System.Windows.Size newSize)
        {
            this.Width = newSize.Width;
            this.Height = newSize.Height;
        }

        /// <summary>
        /// The mouse position relative to the page.
        /// </summary>
        public Point MousePosition
        {
            get { return Mouse.GetPosition(this); }
        }

        /// <summary>
        /// The grid cell (X column, Y row) holding the given point of the page; points outside
        /// the page give the nearest cell on its edge.
        /// </summary>
        public static Point CalculateGridCell(TouchPage page, Point position)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            return new Point(
                CellOf(position.X, page.ActualWidth, page.ColumnDefinitions.Count),
                CellOf(position.Y, page.ActualHeight, page.RowDefinitions.Count));
        }

        public static Point GetMouseGridCell(TouchPage page)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            return CalculateGridCell(page, page.MousePosition);
        }

        private static double CellOf(double position, double length, int cells)
        {
            if (length <= 0)
                return 0;
            double cell = Math.Floor(position * cells / length);
            return Math.Max(0, Math.Min(cells - 1, cell));
        }

        /// <summary>
        /// Brings up page and hides fromPage (when given and another page), fading both when the
        /// effect is Fade, at once otherwise. Other pages still shown beside page are hidden at
        /// once.
        /// </summary>
        public static void ShowPage(TouchPage page, TouchPage fromPage, PageEffect effect)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            Panel parent = page.Parent as Panel;
            if (parent != null)
                foreach (UIElement sibling in parent.Children)
                    if (sibling is TouchPage && sibling != page && sibling != fromPage && sibling.Visibility == Visibility.Visible)
                        sibling.FadeOut(0);

            int duration = (effect == PageEffect.Fade ? FadeDuration : 0);
            if (fromPage != null && fromPage != page)
                fromPage.FadeOut(duration);
            page.FadeIn(duration);
        }

        private void TouchButtonClick(object sender, RoutedEventArgs e)
        {
            if (OnTouchButtonClick != null)
                OnTouchButtonClick(sender, e);
        }
    }
}
