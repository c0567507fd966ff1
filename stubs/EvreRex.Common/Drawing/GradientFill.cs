// Stand-in for EvreRex.Common.Drawing.GradientFill and GradientFillDirection (EvreRex WinForms
// control suite): fills a rectangle with a linear two-colour gradient.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreRex.Common.Drawing
{
    /// <summary>Gradient direction of a control's background; same values as GradientFill.FillDirection.</summary>
    public enum GradientFillDirection
    {
        TopToBottom,
        LeftToRight
    }

    public static class GradientFill
    {
        public enum FillDirection
        {
            TopToBottom,
            LeftToRight
        }

        public static void Fill(Graphics g, Rectangle rc, Color startColor, Color endColor, FillDirection direction)
        {
            if (rc.Width <= 0 || rc.Height <= 0)
                return;
            var mode = direction == FillDirection.LeftToRight ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;
            using (var brush = new LinearGradientBrush(rc, startColor, endColor, mode))
            {
                // Flipped tiling keeps the last row/column at the end colour instead of wrapping
                // back to the start colour.
                brush.WrapMode = WrapMode.TileFlipXY;
                g.FillRectangle(brush, rc);
            }
        }
    }
}
