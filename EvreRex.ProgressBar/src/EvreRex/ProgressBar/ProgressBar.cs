using System;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common.Drawing;
using System.ComponentModel;
using EvreRex.Common;

namespace EvreRex.ProgressBar
{
    /// <summary>
    /// Progress bar control
    /// </summary>
    [DesignTimeVisible(true)]
    public class ProgressBar : DoubleBufferingControl
    {
        /// <summary>
        /// Minimum, Maximum and Value are reassigned in the constructor, so these initialisers only
        /// matter to code that runs before it.
        /// </summary>
        private int _maximum = 100;
        private int _minimum = 0;
        private int _value = 0;
        private ThemeManager _themeManager;
        private string _title = "Progress";
        private Bitmap _gradientArea;
        private InkColor _gradient = new InkColor();
        private InkColor _gradientEmpty = new InkColor();
        private ColorThemes _colorTheme;
        /// <summary>
        /// Default theme, also used by ShouldSerializeColorTheme and ResetColorTheme; changing it
        /// changes which theme the designer treats as not worth persisting.
        /// </summary>
        private ColorThemes _defaultColorTheme = ColorThemes.Green;

        private Color _foreColorEmpty = Color.Black;
        private Color _borderColor;
        private Pen _borderPen;
        /// <summary>
        /// Use managed gradient filling if graphics is not GDI+ for WM 6.0
        /// </summary>
        public static bool UseManagedGradient = false;

        /// <summary>
        /// Brushes are created lazily on first draw and dropped whenever their colour changes, so
        /// they are rebuilt with the new colour on the next paint.
        /// </summary>
        private Brush fflBrush;
        private Brush fflBrushEmpty;

        /// <summary>
        /// Create new progress bar control instance
        /// </summary>
        public ProgressBar()
        {
            this._maximum = 100;
            this._minimum = 0;
            this._value = 0;
            this.Height = 20;
            this.Text = this._title;

            this._gradient = new InkColor();
            this._gradientEmpty = new InkColor();
            this._colorTheme = _defaultColorTheme;

            // The theme is applied before the handlers are attached, so the colours it writes into
            // the gradients do not fire ChangeOutOfEnum and switch the theme to Custom.
            this._themeManager = new ThemeManager();
            this._themeManager.SetColorTheme(_colorTheme);
            this._themeManager.ApplyTo(this);
            _gradient.PropertyChanged += new PropertyChangedEventHandler(ChangeOutOfEnum);
            _gradientEmpty.PropertyChanged += new PropertyChangedEventHandler(ChangeOutOfEnum);

            this._foreColorEmpty = Color.Black;
        }

        /// <summary>
        /// Any direct edit to GradientColors or GradientColorsEmpty moves the control to the Custom
        /// theme, so the designer keeps the edited colours.
        /// </summary>
        private void ChangeOutOfEnum(object sender, PropertyChangedEventArgs e)
        {
            ColorTheme = ColorThemes.Custom;
            RedrawBackground();
        }        



        #region Visual properties
        /// <summary>
        /// Gets or sets the foreground color of the control (first color in the gradient, when tyhe title is within solid bar
        /// and second color in gradient when the title is within empty part of prpogress bar). Overrides <see cref="Control.ForeColor" />.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                // The cached brush still holds the old colour, so it is dropped here and rebuilt
                // by _getFFLBrush on the next draw.
                _fflBrushDispose();
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Gets or sets the foreground color (second color in the gradient, when tyhe title is within solid bar 
        /// and first color in gradient when the title is within empty part of prpogress bar) of the control.
        /// </summary>
        public Color ForeColorEmpty
        {
            get
            {
                return this._foreColorEmpty; ;
            }
            set
            {
                this._foreColorEmpty = value;
                _fflBrushEmptyDispose();
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Gets a value indicating whether the foreground BorderColor should be 
        /// persisted at design time
        /// </summary>
        /// <returns>true if the BorderColor should be persisted, false if it should not</returns>
        protected virtual bool ShouldSerializeBorderColor()
        {
            // Compared with the palette of the current theme, so a border colour that matches the
            // theme is not written out by the designer.
            return this.BorderColor != this._themeManager.GetPalette().BorderColor;
        }
        /// <summary>
        /// Resets the progressbar border color to its default.
        /// </summary>
        protected virtual void ResetBorderColor()
        {
            this.BorderColor = this._themeManager.GetPalette().BorderColor;
        }
        /// <summary>
        /// Gets a value indicating whether the foreground ColorTheme should be 
        /// persisted at design time
        /// </summary>
        /// <returns>true if the ColorTheme should be persisted, false if not</returns>
        protected virtual bool ShouldSerializeColorTheme()
        {
            return this.ColorTheme != _defaultColorTheme;
        }
        /// <summary>
        /// Resets the ColorTheme to its default.
        /// </summary>
        protected virtual void ResetColorTheme()
        {
            this.ColorTheme = _defaultColorTheme;
        }

        /// <summary>
        /// Gets or sets the opacity of semitransparent area of 3D highlight within progress bar.
        /// </summary>
        public override byte OpacityPercent
        {
            get
            {
                return base.OpacityPercent;
            }
            set
            {
                base.OpacityPercent = value;
                // The highlight bitmap is dropped so it is recreated on the next background draw.
                _gradientAreaDispose();
                RedrawBackground();
            }
        }
        /// <summary>
        /// Returns the value of OpacityPercent
        /// </summary>
        public byte Opacity
        {
            get
            {
                return this.OpacityPercent;
            }
            set
            {
                this.OpacityPercent = value;
            }
        }
        /// <summary>
        /// Gets the gradient colors of solid area of progress bar.
        /// </summary>
        public InkColor GradientColors
        {
            get
            {
                return this._gradient;
            }
        }
        /// <summary>
        /// Gets the gradient colors of empty area of progress bar.
        /// </summary>
        public InkColor GradientColorsEmpty
        {
            get
            {
                return this._gradientEmpty;
            }
        }
        /// <summary>
        /// Gets or sets the title of progress bar.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Color theme of progress bar
        /// </summary>
        public ColorThemes ColorTheme
        {
            get
            {
                return this._colorTheme;
            }
            set
            {
                // Setting the same theme again is ignored, so reapplying a theme does not
                // overwrite custom colours.
                if (this._colorTheme != value)
                {
                    this._colorTheme = value;
                    ColorThemeChanged();
                }
            }
        }
        private void ColorThemeChanged()
        {
            // Handlers are detached while the theme manager writes the palette colours; otherwise
            // each write would call ChangeOutOfEnum and reset the theme to Custom straight after
            // it was chosen.
            _gradient.PropertyChanged -= new PropertyChangedEventHandler(ChangeOutOfEnum);
            _gradientEmpty.PropertyChanged -= new PropertyChangedEventHandler(ChangeOutOfEnum);

            this._themeManager.SetColorTheme(_colorTheme);
            this._themeManager.ApplyTo(this);

            _gradient.PropertyChanged += new PropertyChangedEventHandler(ChangeOutOfEnum);
            _gradientEmpty.PropertyChanged += new PropertyChangedEventHandler(ChangeOutOfEnum);
            RedrawBackground();
        }
        /// <summary>
        /// Handle resize
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The highlight bitmap is sized to the control minus the one-pixel border on each
            // side, so after a resize it must be rebuilt at the new size.
            this._gradientAreaDispose();
        }



        /// <summary>
        /// Obsolete. Use <see cref="GradientColors" /> property.
        /// </summary>
        [Obsolete("Please use GradientColors property")]
        public Color GradientColor1
        {
            get
            {
                return this._gradient.Color1;
            }
            set
            {
                this._gradient.Color1 = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColors" /> property.
        /// </summary>

        [Obsolete("Please use GradientColors property")]
        public Color GradientColor2
        {
            get
            {
                return this._gradient.Color2;
            }
            set
            {
                this._gradient.Color2 = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColors" /> property.
        /// </summary>

        [Obsolete("Please use GradientColors property")]
        public Color GradientColor3
        {
            get
            {
                return this._gradient.Color3;
            }
            set
            {
                this._gradient.Color3 = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColors" /> property.
        /// </summary>

        [Obsolete("Please use GradientColors property")]
        public Color GradientColor4
        {
            get
            {
                return this._gradient.Color4;
            }
            set
            {
                this._gradient.Color4 = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColorsEmpty" /> property.
        /// </summary>

        [Obsolete("Please use GradientColorEmpty")]
        public Color GradientColorEmpty1
        {
            get
            {
                return this._gradientEmpty.Color1;
            }
            set
            {
                this._gradientEmpty.Color1 = value;
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColorsEmpty" /> property.
        /// </summary>

        [Obsolete("Please use GradientColorEmpty")]
        public Color GradientColorEmpty2
        {
            get
            {
                return this._gradientEmpty.Color2;
            }
            set
            {
                this._gradientEmpty.Color2 = value;
                // This and the next two setters mark only the foreground for redraw, although
                // these colours are painted in the background pass.
                this.RedrawForeground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColorsEmpty" /> property.
        /// </summary>

        [Obsolete("Please use GradientColorEmpty property")]
        public Color GradientColorEmpty3
        {
            get
            {
                return this._gradientEmpty.Color3;
            }
            set
            {
                this._gradientEmpty.Color3 = value;
                this.RedrawForeground();
            }
        }
        /// <summary>
        /// Obsolete. Use <see cref="GradientColorsEmpty" /> property.
        /// </summary>

        [Obsolete("Please use GradientColorEmpty property")]
        public Color GradientColorEmpty4
        {
            get
            {
                return this._gradientEmpty.Color4;
            }
            set
            {
                this._gradientEmpty.Color4 = value;
                this.RedrawForeground();
            }
        }

        /// <summary>
        /// Gets or sets border color of progress bar.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this._borderColor;
            }
            set
            {
                this._borderColor = value;
                _borderPenDispose();
                this.RedrawBackground();
            }
        }
        /// <summary>
        /// Gets or sets a minimal value that can be assigned to Value property.
        /// </summary>
        public int Minimum
        {
            get
            {
                return this._minimum;
            }
            set
            {
                // Negative minimums are rejected silently. Nothing here checks the new minimum
                // against Maximum or Value.
                if (this._minimum != value && value >= 0)
                {
                    this._minimum = value;
                    this._value_changed();
                }
            }
        }
        /// <summary>
        /// Gets or sets a maximal value that can be assigned to Value property.
        /// </summary>
        public int Maximum
        {
            get
            {
                return this._maximum;
            }
            set
            {
                // Maximum must stay strictly above Minimum, otherwise the assignment is ignored.
                // Value is not clamped to the new range.
                if (this._maximum != value && this._minimum < value)
                {
                    this._maximum = value;
                    this._value_changed();
                }
            }
        }
        /// <summary>
        /// Gets or sets the value of progress bar. The darck colored bar is normalized to represent a value relative
        /// between minimum and maximum.
        /// </summary>
        public int Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Value is not clamped. _barWidthMain maps values below Minimum to an empty bar,
                // while values above Maximum give a width beyond the inner area.
                if (this._value != value)
                {
                    this._value = value;
                    this._value_changed();
                }
            }
        }

        #endregion
        #region Private/Protected methods/properties
        private int _barWidthMain
        {
            get
            {
                float relative;
                // Example: Width 102, Minimum 0, Maximum 100, Value 25 gives relative 0.25 and a
                // bar of round(100 * 0.25) = 25 pixels.
                if (this.Value < this.Minimum)
                {
                    relative = 0.0f;
                }
                else if (this.Minimum >= this.Maximum)
                {
                    relative = 1.0f;
                }
                else
                {
                    relative = ((float)(this.Value - this.Minimum)) / (this.Maximum - this.Minimum);
                }
                // Width - 2 leaves out the one-pixel border on the left and right.
                return (int)Math.Round(((this.Width - 2) * relative));
            }
        }
        private Rectangle _barRectMain
        {
            get
            {
                // Starts at (1,1), inside the border drawn by _draw_cadre.
                return new Rectangle(1, 1, this._barWidthMain, this.Height - 2);
            }
        }
        private Rectangle _barRectEmpty
        {
            get
            {
                int w = this._barWidthMain;
                // The empty part starts right after the filled part and takes the rest of the
                // inner width, so the two together cover Width - 2 pixels.
                return new Rectangle(w + 1, 1, this.Width - 2 - w, this.Height - 2);
            }
        }
        /// <summary>
        /// Draw the background of progressbar
        /// </summary>
        /// <param name="gxOff"></param>
        protected override void DrawBackGround(Graphics gxOff)
        {
            this._draw_background(gxOff);
        }
        /// <summary>
        /// Draw the progressbar
        /// </summary>
        /// <param name="gxOff"></param>
        protected override void Draw(Graphics gxOff)
        {
            this._draw_progress(gxOff, this._barRectMain, this._barRectEmpty);
        }
        private void _draw_background(Graphics g)
        {
            // The empty part is painted first, then the filled part, then the highlight on top of
            // both, and the border last so nothing covers it.
            _draw_part(g, _barRectEmpty, this.GradientColorsEmpty, GradientFill.FillDirection.TopToBottom);
            _draw_part(g, _barRectMain, this.GradientColors, GradientFill.FillDirection.TopToBottom);
            _draw_gradientArea(g);

            this._draw_cadre(g);
        }
        private void _draw_part(Graphics g, Rectangle rGlobal, InkColor gradient, GradientFill.FillDirection direction)
        {
            Rectangle rs = rGlobal;
            // Each part is split into an upper half (Color1 to Color2) and a lower half (Color3 to
            // Color4). For height 18 that gives 9 and 9; for an odd height the lower half takes
            // the extra pixel.
            rs.Height /= 2;
            GradientFill.Fill(g, rs, gradient.Color1, gradient.Color2, direction);
            Rectangle rb = rs;
            rb.Y = rs.Bottom;
            rb.Height = rGlobal.Height - rs.Height;
            GradientFill.Fill(g, rb, gradient.Color3, gradient.Color4, direction);
        }

        private Bitmap _createGradientArea()
        {
            if (this._gradientArea == null)
            {
                // Throws if the control is 2 pixels or less in width or height, because the bitmap
                // size would be zero or negative.
                this._gradientArea = new Bitmap(this.Width - 2, this.Height - 2);
                using (Graphics bg = Graphics.FromImage(this._gradientArea))
                {
                    // A horizontal ramp from black at the edges to white in the middle. It is
                    // blended over the bar as a semitransparent 3D highlight.
                    Rectangle left = new Rectangle(0, 0, this._gradientArea.Width / 2, this._gradientArea.Height);
                    Rectangle right = new Rectangle(left.Right, 0, this._gradientArea.Width - left.Right, this._gradientArea.Height);
                    GradientFill.Fill(bg, left, Color.Black, Color.White, GradientFill.FillDirection.LeftToRight);
                    GradientFill.Fill(bg, right, Color.White, Color.Black, GradientFill.FillDirection.LeftToRight);
                }
            }
            return this._gradientArea;
        }
        private void _draw_gradientArea(Graphics g)
        {
            // The alpha passed is half of the base Opacity, and the bitmap is placed at (1,1)
            // inside the border.
            BmGraphics.DrawAlpha(g, _createGradientArea(), (byte)(base.Opacity / 2), 1, 1);
        }
        private Pen _getBorderPen()
        {
            if (this._borderPen == null)
            {
                this._borderPen = new Pen(this.BorderColor);
            }
            return this._borderPen;
        }
        private void _draw_cadre(Graphics g)
        {
            // Four separate lines that leave the corner pixels undrawn, so the corners look
            // rounded.
            g.DrawLine(this._getBorderPen(), 1, 0, this.Width - 2, 0);
            g.DrawLine(this._getBorderPen(), 1, this.Height - 1, this.Width - 2, this.Height - 1);

            g.DrawLine(this._getBorderPen(), 0, 1, 0, this.Height - 2);
            g.DrawLine(this._getBorderPen(), this.Width - 1, 1, this.Width - 1, this.Height - 2);
        }
        private void _draw_progress(Graphics g, Rectangle mainBar, Rectangle emptyBar)
        {
            // With an empty title no text is drawn, and the brushes are never created.
            if (string.IsNullOrEmpty(this.Text))
            {
                return;
            }
            // The title is drawn twice, each time clipped to one part of the bar in that part's
            // colour, so where the bar edge crosses the text the letters change colour.
            this._draw_string(g, mainBar, this._getFFLBrush());
            this._draw_string(g, emptyBar, this._getFFLBrushEmpty());
        }
        private Brush _getFFLBrush()
        {
            if (this.fflBrush == null)
            {
                this.fflBrush = new SolidBrush(this.ForeColor);
            }
            return this.fflBrush;
        }
        private Brush _getFFLBrushEmpty()
        {
            if (this.fflBrushEmpty == null)
            {
                this.fflBrushEmpty = new SolidBrush(this.ForeColorEmpty);
            }
            return this.fflBrushEmpty;
        }
        private void _draw_string(Graphics g, Rectangle r, Brush brush)
        {
            using (Region old = new Region(r))
            using (StringFormat fmt = new StringFormat())
            {
                g.Clip = old;
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;
                // The text is centred on the whole control rather than on the clipping rectangle,
                // so both passes line up exactly.
                g.DrawString(this.Text, this.Font, brush, this.ClientRectangle, fmt);
                // The clip is reset so later drawing on the same Graphics is not cut to the
                // rectangle.
                g.ResetClip();
            }
        }
        private void _value_changed()
        {
            // Both layers are marked dirty because the bar width depends on the value, and the
            // background holds the filled and empty parts.
            this.DirtyForeground = true;
            this.DirtyBackground = true;
            this.Refresh();
        }
        private void _gradientAreaDispose()
        {
            if (this._gradientArea != null)
            {
                this._gradientArea.Dispose();
                this._gradientArea = null;
            }
        }
        private void _borderPenDispose()
        {
            if (this._borderPen != null)
            {
                this._borderPen.Dispose();
                this._borderPen = null;
            }
        }
        private void _fflBrushDispose()
        {
            if (this.fflBrush != null)
            {
                this.fflBrush.Dispose();
                this.fflBrush = null;
            }
        }
        private void _fflBrushEmptyDispose()
        {
            if (this.fflBrushEmpty != null)
            {
                this.fflBrushEmpty.Dispose();
                this.fflBrushEmpty = null;
            }
        }
        /// <summary>
        /// Free up objects
        /// </summary>
        /// <param name="disposing">true if disposing otherwise false</param>
        protected override void Dispose(bool disposing)
        {
            // Cached GDI objects are released only on explicit disposal. Each helper sets its
            // field to null, so calling it twice does nothing.
            if (disposing)
            {
                this._gradientAreaDispose();
                this._borderPenDispose();
                this._fflBrushDispose();
                this._fflBrushEmptyDispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
