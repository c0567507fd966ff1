/*
 * Lets a user drag and resize a TouchButton on its TouchPage's grid through a WPF adorner. The
 * constructor builds a transparent Move thumb under a dashed outline that covers the element, plus
 * eight small handles at the corners and edge midpoints. Each thumb's DragDelta goes to its own
 * handler, and every DragCompleted goes to MoveDragCompleted. The resize handlers read only the
 * pointer's grid cell, and the move handler uses the drag delta only to find the pointer's
 * previous cell. Each handler writes Left, YPos, GridWidth or GridHeight on the button, so the
 * button snaps cell by cell and resizing never leaves a span below two cells.
 */
namespace Briradex.TouchScreen.Controls {

    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// ControlAdorner defines a selectable adorner which allows the moving and resizing of TouchButtons
    /// on a grid within TouchPages with a specified grid layout.
    /// </summary>
    public class ControlAdorner : Adorner {

        // To store and manage the adorner's visual children.
        VisualCollection visualChildren;

        /// <summary>
        /// Holds the last handle that produced a drag delta. Each delta handler sets it and nothing
        /// in this class resets it, so it keeps its value after the drag ends.
        /// </summary>
        private AdornerSizingMode _SizingMode = AdornerSizingMode.None;
        public AdornerSizingMode SizingMode {
            get { return _SizingMode; }
            set { _SizingMode = value; }
        }

        /// <summary>
        /// Accepts any Control, but every drag handler returns without effect unless the adorned
        /// element is a TouchButton. BuildAdornerRect runs first, so the Move thumb and outline are
        /// the lowest children and the eight handles added after them are drawn on top.
        /// </summary>
        public ControlAdorner(Control adornedElement) : base(adornedElement) {
            visualChildren = new VisualCollection(this);
            this.BuildAdornerRect(ref this.Move, ref this.rect, Cursors.SizeAll);
            this.BuildAdornerThumb(ref this.topLeft, Cursors.SizeNWSE);
            this.BuildAdornerThumb(ref this.topRight, Cursors.SizeNESW);
            this.BuildAdornerThumb(ref this.bottomLeft, Cursors.SizeNESW);
            this.BuildAdornerThumb(ref this.bottomRight, Cursors.SizeNWSE);
            this.BuildAdornerThumb(ref this.Left, Cursors.SizeWE);
            this.BuildAdornerThumb(ref this.Right, Cursors.SizeWE);
            this.BuildAdornerThumb(ref this.Top, Cursors.SizeNS);
            this.BuildAdornerThumb(ref this.Bottom, Cursors.SizeNS);
            // All nine thumbs share MoveDragCompleted, so listeners get one MoveCompleted per
            // finished drag whichever handle was used.
            this.bottomLeft.DragDelta += new DragDeltaEventHandler(this.HandleBottomLeft);
            this.bottomLeft.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.bottomRight.DragDelta += new DragDeltaEventHandler(this.HandleBottomRight);
            this.bottomRight.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.topLeft.DragDelta += new DragDeltaEventHandler(this.HandleTopLeft);
            this.topLeft.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.topRight.DragDelta += new DragDeltaEventHandler(this.HandleTopRight);
            this.topRight.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.Left.DragDelta += new DragDeltaEventHandler(this.HandleLeft);
            this.Left.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.Right.DragDelta += new DragDeltaEventHandler(this.HandleRight);
            this.Right.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.Top.DragDelta += new DragDeltaEventHandler(this.HandleTop);
            this.Top.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.Bottom.DragDelta += new DragDeltaEventHandler(this.HandleBottom);
            this.Bottom.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
            this.Move.DragDelta += new DragDeltaEventHandler(this.HandleMove);
            this.Move.DragCompleted += new DragCompletedEventHandler(this.MoveDragCompleted);
        }

        #region events

        /// <summary>
        /// Raised when a drag on any handle ends, but only if the adorned element is a TouchButton.
        /// The sender is that button rather than the thumb, and the args are the thumb's own
        /// DragCompletedEventArgs.
        /// </summary>
        public event EventHandler<DragCompletedEventArgs> MoveCompleted;

        private void MoveDragCompleted(object sender, DragCompletedEventArgs e) {
            TouchButton button = this.AdornedElement as TouchButton;
            Thumb thumb = sender as Thumb;
            if (button == null || thumb == null) return;

            if (MoveCompleted != null) {
                MoveCompleted(button, e);
            }
        }

        #endregion

        /// <summary>
        /// Moves the button by whole grid cells: it finds the cell the pointer was in before this
        /// delta and the cell it is in now, and adds the difference to Left and YPos. Example: the
        /// pointer goes from cell (3,2) to (5,2), so Left grows by 2 and YPos is unchanged; a delta
        /// that stays inside one cell moves nothing.
        /// </summary>
        private void HandleMove(object sender, DragDeltaEventArgs e) {

            TouchButton adornedElement = this.AdornedElement as TouchButton;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            TouchPage page = adornedElement.Parent as TouchPage;
            Point currPos = page.MousePosition;
            // Subtracting this event's delta from the page's pointer position gives where the
            // pointer was at the previous delta.
            currPos.Offset(-e.HorizontalChange, -e.VerticalChange);

            Point oldMouseCell = TouchPage.CalculateGridCell(page, currPos);
            Point newMouseCell = TouchPage.GetMouseGridCell(page);
            adornedElement.Left = Convert.ToInt32(adornedElement.Left + (newMouseCell.X - oldMouseCell.X));
            adornedElement.YPos = Convert.ToInt32(adornedElement.YPos + (newMouseCell.Y - oldMouseCell.Y));

            this.SizingMode = AdornerSizingMode.Move;
        }

        /// <summary>
        /// Drags the bottom edge: the new height is the pointer's grid row minus the top row from
        /// GridRect, with a floor of 2. Example: top 4 and pointer row 9 give height 5; pointer row
        /// 5 would give 1, so the height becomes 2.
        /// </summary>
        private void HandleBottom(object sender, DragDeltaEventArgs e) {

            TouchButton adornedElement = this.AdornedElement as TouchButton;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            TouchPage page = adornedElement.Parent as TouchPage;
            Point gridRow = TouchPage.GetMouseGridCell(page);
            System.Drawing.Rectangle rect = adornedElement.GridRect;
            if (gridRow.Y - rect.Top > 2) adornedElement.GridHeight = Convert.ToInt32(gridRow.Y - rect.Top); else adornedElement.GridHeight = 2;
            this.SizingMode = AdornerSizingMode.Bottom;
        }

        /// <summary>
        /// Drags the top edge while the bottom edge (YPos plus GridHeight) stays fixed. The new top
        /// is the pointer row capped at bottom minus 2, so the height stays at least 2. Example:
        /// YPos 3, height 4, bottom 7; pointer row 1 gives YPos 1, height 6; pointer row 6 is
        /// capped to 5, height 2.
        /// </summary>
        private void HandleTop(object sender, DragDeltaEventArgs e) {

            TouchButton adornedElement = this.AdornedElement as TouchButton;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            TouchPage page = adornedElement.Parent as TouchPage;
            Point gridRow = TouchPage.GetMouseGridCell(page);
            int yPosBottom = adornedElement.GridHeight + adornedElement.YPos;
            int top = Convert.ToInt32(Math.Min(yPosBottom - 2, gridRow.Y));
            adornedElement.GridHeight = yPosBottom - top;
            adornedElement.YPos = top;
            this.SizingMode = AdornerSizingMode.Top;
        }

        /// <summary>
        /// Horizontal counterpart of HandleBottom: the width becomes the pointer column minus
        /// GridRect.Left, at least 2, and the left column does not move.
        /// </summary>
        private void HandleRight(object sender, DragDeltaEventArgs e) {

            TouchButton adornedElement = this.AdornedElement as TouchButton;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            TouchPage page = adornedElement.Parent as TouchPage;
            Point gridColumn = TouchPage.GetMouseGridCell(page);
            System.Drawing.Rectangle rect = adornedElement.GridRect;
            if (gridColumn.X - rect.Left > 2) adornedElement.GridWidth = Convert.ToInt32(gridColumn.X - rect.Left); else adornedElement.GridWidth = 2;
            this.SizingMode = AdornerSizingMode.Right;
        }

        /// <summary>
        /// Horizontal counterpart of HandleTop: the right edge (Left plus GridWidth) is fixed, and
        /// the new left column is the pointer column capped at right minus 2. Example: Left 2,
        /// width 3, right 5; pointer column 4 is capped to 3, giving Left 3 and width 2.
        /// </summary>
        private void HandleLeft(object sender, DragDeltaEventArgs e) {

            TouchButton adornedElement = this.AdornedElement as TouchButton;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;

            TouchPage page = adornedElement.Parent as TouchPage;
            Point gridColumn = TouchPage.GetMouseGridCell(page);
            int xPosRight = adornedElement.GridWidth + adornedElement.Left;
            int left = Convert.ToInt32(Math.Min(xPosRight - 2, gridColumn.X));
            adornedElement.GridWidth = xPosRight - left;
            adornedElement.Left = left;
            this.SizingMode = AdornerSizingMode.Left;
        }

        /// <summary>
        /// Each corner handler runs one vertical and one horizontal edge handler with the same
        /// thumb and args. Both of those set SizingMode, so the corner value is assigned last to
        /// replace them.
        /// </summary>
        private void HandleBottomRight(object sender, DragDeltaEventArgs args) {

            this.HandleBottom(sender, args);
            this.HandleRight(sender, args);
            this.SizingMode = AdornerSizingMode.BottomRight;
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args) {
            this.HandleTop(sender, args);
            this.HandleRight(sender, args);
            this.SizingMode = AdornerSizingMode.TopRight;
        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs args) {
            this.HandleTop(sender, args);
            this.HandleLeft(sender, args);
            this.SizingMode = AdornerSizingMode.TopLeft;
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args) {
            this.HandleBottom(sender, args);
            this.HandleLeft(sender, args);
            this.SizingMode = AdornerSizingMode.BottomLeft;
        }

        // Arrange the Adorners.
        protected override Size ArrangeOverride(Size finalSize) {
            // Arrange the Adorner.
            double dw = this.AdornedElement.RenderSize.Width;
            double dh = this.AdornedElement.RenderSize.Height;
            // The adorner's own render size serves as the arrange box for every handle.
            double elementWidth = this.RenderSize.Width;
            double elementHeight = this.RenderSize.Height;

            this.rect.Width = dw;
            this.rect.Height = dh;
            this.rect.Arrange(new Rect(0, 0, dw, dh));

            // Each handle box is centered on a corner or edge midpoint, so its origin is that
            // point minus half the box size. Example: with an element 100 wide and a box 10 wide,
            // topRight starts at x 95 and Top at x 45.
            this.topLeft.Arrange(new Rect(-elementWidth / 2, -elementHeight / 2, elementWidth, elementHeight));
            this.Top.Arrange(new Rect((dw - elementWidth) / 2, -elementHeight / 2, elementWidth, elementHeight));
            this.topRight.Arrange(new Rect(dw - elementWidth / 2, -elementHeight / 2, elementWidth, elementHeight));
            this.Right.Arrange(new Rect(dw - elementWidth / 2, (dh - elementHeight) / 2, elementWidth, elementHeight));
            this.bottomRight.Arrange(new Rect(dw - elementWidth / 2, dh - elementHeight / 2, elementWidth, elementHeight));
            this.Bottom.Arrange(new Rect((dw - elementWidth) / 2, dh - elementHeight / 2, elementWidth, elementHeight));
            this.bottomLeft.Arrange(new Rect(-elementWidth / 2, dh - elementHeight / 2, elementWidth, elementHeight));
            this.Left.Arrange(new Rect(-elementWidth / 2, (dh - elementHeight) / 2, elementWidth, elementHeight));


            // The Move thumb is sized and placed exactly over the adorned element, so the whole
            // element area acts as the drag target for moving.
            this.Move.Width = dw;
            this.Move.Height = dh;
            this.Move.Arrange(new Rect(0, 0, dw, dh));

            return finalSize;
        }

        /// <summary>
        /// Builds a sizing thumb for the adorner.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "Building the adorner creates structs and the thumb, therefore the overhead is smaller than creating a separate class to just hold these two variables.")]
        private void BuildAdornerThumb(ref Thumb cornerThumb, Cursor customizedCursor) {
            // The null check makes a repeat call on an already built field do nothing, so a thumb
            // is never added to visualChildren twice. Passing the field by ref stores the new
            // thumb directly in it.
            if (cornerThumb != null) return;
            cornerThumb = new Thumb();
            // Set some arbitrary visual characteristics.
            cornerThumb.Cursor = customizedCursor;
            cornerThumb.Height = cornerThumb.Width = 10;
            cornerThumb.Opacity = 0.4;
            cornerThumb.Background = new SolidColorBrush(Colors.Black);
            this.visualChildren.Add(cornerThumb);
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "Building the adorner creates structs and the thumb, therefore the overhead is smaller than creating a separate class to just hold these two variables.")]
        private void BuildAdornerRect(ref Thumb move, ref Rectangle forRect, Cursor customizedCursor) {
            // Only the outline field is checked here; the Move thumb is built through
            // BuildAdornerThumb, which has its own guard.
            if (forRect != null) return;
            forRect = new Rectangle();
            // Set some arbitrary visual characteristics.
            forRect.Cursor = customizedCursor;
            forRect.Height = forRect.Width = 10;
            forRect.StrokeThickness = 2;
            forRect.Stroke = Brushes.Black;
            // Dash lengths are multiples of the stroke thickness, so this draws dashes 4 units
            // long with gaps of 2 units.
            forRect.StrokeDashArray = new DoubleCollection() { 2, 1 };
            // This adds the Move thumb to visualChildren before the outline, which places the
            // thumb underneath it.
            this.BuildAdornerThumb(ref move, customizedCursor);
            // A Transparent rather than null background keeps the whole thumb hit-testable while
            // showing nothing over the button.
            move.Background = Brushes.Transparent;
            this.visualChildren.Add(forRect);
        }

        // Override the VisualChildrenCount and GetVisualChild properties to interface with 
        // the adorner's visual collection.
        protected override int VisualChildrenCount {
            // WPF walks these two members for rendering and hit testing, and indexes follow
            // insertion order in visualChildren.
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index) {
            return visualChildren[index];
        }

        // To store and manage the adorner's visual children.
        private Rectangle rect;
        private Thumb topLeft, topRight, bottomLeft, bottomRight;
        private Thumb Left, Right, Top, Bottom;
        private Thumb Move;
    }
}
