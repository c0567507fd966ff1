/*
 * A WinForms button painted flat over a transparent background, framed by an etched 3D border and
 * optionally a thin rounded border. OnPaint lets the base class paint first, then draws the etched
 * frame, then the rounded border when enabled. The rounded border is a ring: a rounded shape is
 * filled in the border colour, a smaller one is filled in green inside it, and the bitmap is drawn
 * with green keyed out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Briradex.Controls;

namespace Briradex.Controls
{
  public class FlatButton : NonFocusButton
  {
    /// <summary>
    /// When true, OnPaint adds the rounded ring on top of the etched border.
    /// </summary>
    private bool UseRoundedBorders = false;

    public FlatButton() : base()
    {
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.Opaque, true);
      SetStyle(ControlStyles.UserPaint, true);

      this.BackColor = Color.Transparent;
      this.FlatStyle = FlatStyle.Popup;
      this.FlatAppearance.MouseOverBackColor = Color.FromArgb(128, Color.White);
      this.BackgroundImageLayout = ImageLayout.Stretch;
    }
    
    protected override void OnPaint(PaintEventArgs e)
    {
      if (e == null) throw new ArgumentNullException("e");

      var rectangle = ClientRectangle;

      // Base painting runs first so the borders drawn next sit on top of the button face.
      base.OnPaint(e);
      ControlPaint.DrawBorder3D(e.Graphics, rectangle, Border3DStyle.Etched);

      if (UseRoundedBorders)
        DrawRoundedBorder(e.Graphics, SystemColors.ControlDark, rectangle, 3, 1, RoundedCorners.All);
    }

    private static void DrawRoundedBorder(Graphics graphics, Color color, Rectangle rect, int radius, int borderWidth, RoundedCorners corners)
    {
      using (var bmp = new Bitmap(rect.Width, rect.Height))
      {
        using (var bmpGraphics = Graphics.FromImage(bmp))
        {
          var ellipseRect = new Rectangle(0, 0, rect.Width, rect.Height);

          // Green is the key colour: whatever is still green after both fills is left out when the
          // bitmap is drawn.
          bmpGraphics.Clear(Color.Green);

          DrawRoundedRectangle(bmpGraphics, color, ellipseRect, radius, corners);

          // Shrinks the shape by borderWidth on every side. For a 100x30 rect with width 1, the
          // inner shape is 98x28 at (1,1) with radius 3-1=2, leaving a 1-pixel ring.
          ellipseRect.Height -= borderWidth << 1;
          ellipseRect.Width -= borderWidth << 1;
          ellipseRect.X += borderWidth;
          ellipseRect.Y += borderWidth;

          DrawRoundedRectangle(bmpGraphics, Color.Green, ellipseRect, radius - borderWidth, corners);

          var imageAttr = new ImageAttributes();
          imageAttr.SetColorKey(Color.Green, Color.Green);

          graphics.DrawImage(bmp, rect, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imageAttr);
          imageAttr.Dispose();
        }
      }
    }

    /// <summary>
    /// Fills two overlapping bands, one inset vertically by the radius and one inset horizontally,
    /// then fills each corner with a circle or a square depending on the flags.
    /// </summary>
    private static void DrawRoundedRectangle(Graphics graphics, Color color, Rectangle rect, int radius, RoundedCorners corners)
    {
      using (var brush = new SolidBrush(color))
      {
        var x = rect.X;
        var y = rect.Y;
        
        // Clamping keeps the diameter and the band sizes from going negative.
        if (radius < 0) radius = 0;
        int diameter = radius * 2;
        var middleHorizontal = new Rectangle(x, y + radius, rect.Width, rect.Height - diameter);
        var middleVertical = new Rectangle(x + radius, y, rect.Width - diameter, rect.Height);

        graphics.FillRectangle(brush, middleHorizontal);
        graphics.FillRectangle(brush, middleVertical);

        if ((corners & RoundedCorners.TopLeft) == RoundedCorners.TopLeft)
          graphics.FillEllipse(brush, x, y, diameter, diameter);
        else
          graphics.FillRectangle(brush, x, y, diameter, diameter);
        // With radius 3 and width 100, the diameter is 6 and right-hand corners start at x+93.
        if ((corners & RoundedCorners.TopRight) == RoundedCorners.TopRight)
          graphics.FillEllipse(brush, x + rect.Width - (diameter + 1), y, diameter, diameter);
        else
          graphics.FillRectangle(brush, x + rect.Width - (diameter + 1), y, diameter, diameter);
        if ((corners & RoundedCorners.BottomLeft) == RoundedCorners.BottomLeft)
          graphics.FillEllipse(brush, x, y + rect.Height - (diameter + 1), diameter, diameter);
        else
          graphics.FillRectangle(brush, x, y + rect.Height - (diameter + 1), diameter, diameter);
        if ((corners & RoundedCorners.BottomRight) == RoundedCorners.BottomRight)
          graphics.FillEllipse(brush, x + rect.Width - (diameter + 1), y + rect.Height - (diameter + 1), diameter, diameter);
        else
          graphics.FillRectangle(brush, x + rect.Width - (diameter + 1), y + rect.Height - (diameter + 1), diameter, diameter);
      }
    }

    /// <summary>
    /// Corner flags combine bitwise; All sets all four bits.
    /// </summary>
    [Flags]
    private enum RoundedCorners
    {
      None = 0x0,
      TopLeft = 0x1,
      TopRight = 0x2,
      BottomLeft = 0x4,
      BottomRight = 0x8,
      All = TopLeft | TopRight | BottomLeft | BottomRight,
    }
  }
}
