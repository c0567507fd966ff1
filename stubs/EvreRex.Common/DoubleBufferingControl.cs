// Stand-in for EvreRex.Common.DoubleBufferingControl (EvreRex WinForms control suite): a Control
// that paints through two off-screen layers, the background (DrawBackGround) and the foreground
// (Draw) drawn on a copy of it, and redraws a layer only when it is marked dirty.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.Common
{
    public class DoubleBufferingControl : Control
    {
        private Bitmap _background;
        private Bitmap _foreground;
        private byte _opacityPercent = 50;

        public DoubleBufferingControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw, true);
            DirtyBackground = true;
            DirtyForeground = true;
        }

        /// <summary>Opacity in percent (0..100) of the semitransparent parts a control paints.</summary>
        public virtual byte OpacityPercent
        {
            get { return _opacityPercent; }
            set
            {
                _opacityPercent = value;
                RedrawBackground();
            }
        }

        /// <summary>OpacityPercent as an alpha value 0..255.</summary>
        protected byte Opacity
        {
            get { return (byte)(Math.Min((int)_opacityPercent, 100) * 255 / 100); }
        }

        /// <summary>The background layer is painted again on the next paint.</summary>
        protected bool DirtyBackground { get; set; }

        /// <summary>The foreground layer is painted again on the next paint.</summary>
        protected bool DirtyForeground { get; set; }

        public void RedrawBackground()
        {
            DirtyBackground = true;
            DirtyForeground = true;
            Invalidate();
        }

        public void RedrawForeground()
        {
            DirtyForeground = true;
            Invalidate();
        }

        protected virtual void DrawBackGround(Graphics gxOff)
        {
        }

        protected virtual void Draw(Graphics gxOff)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Width <= 0 || Height <= 0)
                return;
            if (_background == null || _background.Size != Size)
            {
                DisposeBuffers();
                _background = new Bitmap(Width, Height);
                _foreground = new Bitmap(Width, Height);
                DirtyBackground = true;
            }
            if (DirtyBackground)
            {
                using (Graphics g = Graphics.FromImage(_background))
                {
                    g.Clear(BackColor);
                    DrawBackGround(g);
                }
                DirtyBackground = false;
                DirtyForeground = true;
            }
            if (DirtyForeground)
            {
                using (Graphics g = Graphics.FromImage(_foreground))
                {
                    g.DrawImageUnscaled(_background, 0, 0);
                    Draw(g);
                }
                DirtyForeground = false;
            }
            e.Graphics.DrawImageUnscaled(_foreground, 0, 0);
            base.OnPaint(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            RedrawBackground();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            RedrawForeground();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RedrawForeground();
        }

        private void DisposeBuffers()
        {
            if (_background != null)
                _background.Dispose();
            if (_foreground != null)
                _foreground.Dispose();
            _background = null;
            _foreground = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DisposeBuffers();
            base.Dispose(disposing);
        }
    }
}
