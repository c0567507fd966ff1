// Stand-in for EvreRex.Common.Drawing.BmGraphics (EvreRex WinForms control suite): draws a bitmap
// blended over what is already painted.
using System.Drawing;
using System.Drawing.Imaging;

namespace EvreRex.Common.Drawing
{
    public static class BmGraphics
    {
        /// <summary>Draws the bitmap at (x, y) with the given alpha (0 transparent .. 255 opaque).</summary>
        public static void DrawAlpha(Graphics g, Bitmap bitmap, byte alpha, int x, int y)
        {
            var matrix = new ColorMatrix { Matrix33 = alpha / 255f };
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                g.DrawImage(bitmap, new Rectangle(x, y, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
