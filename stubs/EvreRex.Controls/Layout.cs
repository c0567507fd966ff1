// Stand-in for EvreRex.Common.Layout and EvreRex.Common.TextRenderer (EvreRex WinForms control
// suite): where a control places its image or text, and how it wraps text.
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.Common.Layout
{
    public enum Alignment
    {
        MiddleLeft,
        MiddleCenter,
        MiddleRight
    }
}

namespace EvreRex.Common.TextRenderer
{
    public enum TextWrappingModes
    {
        /// <summary>One line, cut off with an ellipsis.</summary>
        NoWrap,
        /// <summary>One line, words are not wrapped.</summary>
        NoWordWrapping
    }
}

namespace EvreRex.TransparentControls
{
    using EvreRex.Common.Layout;
    using EvreRex.Common.TextRenderer;

    /// <summary>Drawing shared by the stand-in controls.</summary>
    internal static class Painter
    {
        public static TextFormatFlags Flags(Alignment alignment, TextWrappingModes wrapping)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
            if (wrapping == TextWrappingModes.NoWrap)
                flags |= TextFormatFlags.EndEllipsis;
            switch (alignment)
            {
                case Alignment.MiddleCenter: return flags | TextFormatFlags.HorizontalCenter;
                case Alignment.MiddleRight: return flags | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.Left;
            }
        }

        /// <summary>Places a box of the given size in the bounds as the alignment says.</summary>
        public static Rectangle Place(Rectangle bounds, Size size, Alignment alignment)
        {
            int y = bounds.Top + (bounds.Height - size.Height) / 2;
            int x;
            switch (alignment)
            {
                case Alignment.MiddleCenter: x = bounds.Left + (bounds.Width - size.Width) / 2; break;
                case Alignment.MiddleRight: x = bounds.Right - size.Width; break;
                default: x = bounds.Left; break;
            }
            return new Rectangle(x, y, size.Width, size.Height);
        }

        public static System.Drawing.Drawing2D.GraphicsPath RoundRect(Rectangle r, float radius)
        {
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            float d = radius * 2;
            if (d <= 0 || r.Width <= d || r.Height <= d)
            {
                path.AddRectangle(r);
                return path;
            }
            path.AddArc(r.Left, r.Top, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Top, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.Left, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>Paints what lies behind the control: its parent's background.</summary>
        public static void PaintBehind(Control control, PaintEventArgs e, System.Action<Control, PaintEventArgs> invokePaintBackground)
        {
            Control parent = control.Parent;
            if (parent == null)
                return;
            var state = e.Graphics.Save();
            e.Graphics.TranslateTransform(-control.Left, -control.Top);
            var args = new PaintEventArgs(e.Graphics, new Rectangle(control.Left, control.Top, control.Width, control.Height));
            invokePaintBackground(parent, args);
            e.Graphics.Restore(state);
        }

        public static Color Fade(Color color, int percent)
        {
            if (color.IsEmpty)
                return color;
            percent = System.Math.Max(0, System.Math.Min(100, percent));
            return Color.FromArgb(color.A * percent / 100, color);
        }

        /// <summary>
        /// Fills the rounded rectangle with the InkColor gradient (Color1 to Color4, or Color1 to
        /// Color2 and Color3 to Color4 on the two halves when those are set) at the given opacity.
        /// </summary>
        public static void FillInk(Graphics g, Rectangle r, EvreRex.Common.Drawing.InkColor ink, bool leftToRight, int opacityPercent, float radius)
        {
            if (ink == null || opacityPercent <= 0 || r.Width <= 0 || r.Height <= 0)
                return;
            var direction = leftToRight ? EvreRex.Common.Drawing.GradientFill.FillDirection.LeftToRight : EvreRex.Common.Drawing.GradientFill.FillDirection.TopToBottom;
            Color c1 = Fade(ink.Color1, opacityPercent), c2 = Fade(ink.Color2, opacityPercent);
            Color c3 = Fade(ink.Color3, opacityPercent), c4 = Fade(ink.Color4, opacityPercent);
            if (c1.IsEmpty && c4.IsEmpty)
                return;
            if (c1.IsEmpty) c1 = c4;
            if (c4.IsEmpty) c4 = c1;
            var state = g.Save();
            using (var path = RoundRect(r, radius))
            {
                g.SetClip(path);
                if (c2.IsEmpty || c3.IsEmpty)
                    EvreRex.Common.Drawing.GradientFill.Fill(g, r, c1, c4, direction);
                else if (leftToRight)
                {
                    int half = r.Width / 2;
                    EvreRex.Common.Drawing.GradientFill.Fill(g, new Rectangle(r.Left, r.Top, half, r.Height), c1, c2, direction);
                    EvreRex.Common.Drawing.GradientFill.Fill(g, new Rectangle(r.Left + half, r.Top, r.Width - half, r.Height), c3, c4, direction);
                }
                else
                {
                    int half = r.Height / 2;
                    EvreRex.Common.Drawing.GradientFill.Fill(g, new Rectangle(r.Left, r.Top, r.Width, half), c1, c2, direction);
                    EvreRex.Common.Drawing.GradientFill.Fill(g, new Rectangle(r.Left, r.Top + half, r.Width, r.Height - half), c3, c4, direction);
                }
            }
            g.Restore(state);
        }

        public static void Border(Graphics g, Rectangle r, Color color, float radius)
        {
            if (color.IsEmpty || color.A == 0)
                return;
            r.Width -= 1;
            r.Height -= 1;
            using (var path = RoundRect(r, radius))
            using (var pen = new Pen(color))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawPath(pen, path);
            }
        }
    }
}
