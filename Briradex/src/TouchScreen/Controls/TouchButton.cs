using System;
using System.Windows.Controls;

namespace Briradex.TouchScreen.Controls
{
    /// <summary>
    /// A button of a TouchPage. Its place and size are grid cells of the page (Grid column, row
    /// and spans), so ControlAdorner moves and resizes it by whole cells.
    /// </summary>
    public class TouchButton : Button
    {
        public int Index { get; set; }
        public int PageIndex { get; set; }

        /// <summary>
        /// The grid column of the left edge; values below 0 give 0.
        /// </summary>
        public int Left
        {
            get { return Grid.GetColumn(this); }
            set { Grid.SetColumn(this, Math.Max(0, value)); }
        }

        /// <summary>
        /// The grid row of the top edge; values below 0 give 0.
        /// </summary>
        public int YPos
        {
            get { return Grid.GetRow(this); }
            set { Grid.SetRow(this, Math.Max(0, value)); }
        }

        /// <summary>
        /// Width in grid columns, at least 1.
        /// </summary>
        public int GridWidth
        {
            get { return Grid.GetColumnSpan(this); }
            set { Grid.SetColumnSpan(this, Math.Max(1, value)); }
        }

        /// <summary>
        /// Height in grid rows, at least 1.
        /// </summary>
        public int GridHeight
        {
            get { return Grid.GetRowSpan(this); }
            set { Grid.SetRowSpan(this, Math.Max(1, value)); }
        }

        /// <summary>
        /// Column, row, width and height in grid cells.
        /// </summary>
        public System.Drawing.Rectangle GridRect
        {
            get { return new System.Drawing.Rectangle(this.Left, this.YPos, this.GridWidth, this.GridHeight); }
        }
    }
}
