// Stand-in for EvreRex.TransparentControls (EvreRex WinForms control suite): panels, button,
// label, check box, picture box and form that paint semitransparent rounded gradients.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;

namespace EvreRex.TransparentControls
{
    /// <summary>
    /// A panel with a rounded gradient background at BackgroundOpacityPercent; it can take the
    /// focus, so a control built on it receives keys.
    /// </summary>
    public class TransparentPanel : Panel
    {
        private InkColor _GradientBackground;
        private byte _OpacityPercent = 100;
        private byte _BackgroundOpacityPercent = 100;
        private GradientFillDirection _GradientDirection = GradientFillDirection.TopToBottom;
        private int _Radius;

        public TransparentPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            GradientBackground = new InkColor(Color.Empty, Color.Empty, Color.Empty, Color.Empty);
        }

        public InkColor GradientBackground
        {
            get { return _GradientBackground; }
            set
            {
                if (_GradientBackground != null)
                    _GradientBackground.PropertyChanged -= InkChanged;
                _GradientBackground = value;
                if (value != null)
                    value.PropertyChanged += InkChanged;
                Invalidate();
            }
        }

        /// <summary>Opacity (0..100) of what the panel paints in front.</summary>
        public byte OpacityPercent
        {
            get { return _OpacityPercent; }
            set { _OpacityPercent = value; Invalidate(); }
        }

        /// <summary>Opacity (0..100) of the gradient background; 0 leaves the panel see-through.</summary>
        public byte BackgroundOpacityPercent
        {
            get { return _BackgroundOpacityPercent; }
            set { _BackgroundOpacityPercent = value; Invalidate(); }
        }

        public GradientFillDirection GradientDirection
        {
            get { return _GradientDirection; }
            set { _GradientDirection = value; Invalidate(); }
        }

        public int Radius
        {
            get { return _Radius; }
            set { _Radius = value; Invalidate(); }
        }

        private void InkChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// What lies behind is the parent's background only: a parent's OnPaint is not run again
        /// for each child (a parent that invalidates its children there would repaint forever).
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Painter.PaintBehind(this, e, InvokePaintBackground);
            if (BackColor.A > 0)
                using (var brush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
            Painter.FillInk(e.Graphics, ClientRectangle, _GradientBackground, _GradientDirection == GradientFillDirection.LeftToRight, _BackgroundOpacityPercent, _Radius);
        }
    }

    /// <summary>
    /// A panel with a top to bottom gradient background at Opacity percent.
    /// </summary>
    public class TPanelVista : Panel
    {
        private InkColor _GradientBackground;
        private byte _Opacity = 100;

        public TPanelVista()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            GradientBackground = new InkColor(Color.White, Color.Empty, Color.Empty, Color.Gray);
        }

        public InkColor GradientBackground
        {
            get { return _GradientBackground; }
            set
            {
                if (_GradientBackground != null)
                    _GradientBackground.PropertyChanged -= InkChanged;
                _GradientBackground = value;
                if (value != null)
                    value.PropertyChanged += InkChanged;
                Invalidate();
            }
        }

        /// <summary>Opacity (0..100) of the gradient background.</summary>
        public byte Opacity
        {
            get { return _Opacity; }
            set { _Opacity = value; Invalidate(); }
        }

        private void InkChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Painter.FillInk(e.Graphics, ClientRectangle, _GradientBackground, false, _Opacity, 0);
        }
    }

    /// <summary>
    /// A push button painted as a rounded gradient (reversed while pressed), with a focus border.
    /// </summary>
    public class TVistaButton : Control
    {
        private bool _Pressed;
        private float _Radius;
        private Color _BorderColor = Color.Black;
        private Color _BorderColorFocused = Color.Red;
        private byte _BackgroundOpacityPercent = 100;

        public TVistaButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            GradientBackground = new InkColor(Color.Silver, Color.Empty, Color.Empty, Color.Gray);
            GradientBackgroundPressed = new InkColor(Color.Gray, Color.Empty, Color.Empty, Color.Silver);
            GradientBackground.PropertyChanged += delegate { Invalidate(); };
            GradientBackgroundPressed.PropertyChanged += delegate { Invalidate(); };
            ForeColor = Color.White;
            Size = new Size(80, 24);
        }

        public InkColor GradientBackground { get; private set; }
        public InkColor GradientBackgroundPressed { get; private set; }
        public TextWrappingModes WrapperMode { get; set; }
        public bool FocusIndicationEnabled { get; set; }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; Invalidate(); }
        }

        public Color BorderColorFocused
        {
            get { return _BorderColorFocused; }
            set { _BorderColorFocused = value; Invalidate(); }
        }

        /// <summary>Opacity (0..100) of the area around the rounded button.</summary>
        public byte BackgroundOpacityPercent
        {
            get { return _BackgroundOpacityPercent; }
            set { _BackgroundOpacityPercent = value; Invalidate(); }
        }

        public float Radius
        {
            get { return _Radius; }
            set { _Radius = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Painter.PaintBehind(this, e, InvokePaintBackground);
            using (var brush = new SolidBrush(Painter.Fade(BackColor, _BackgroundOpacityPercent)))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            Painter.FillInk(e.Graphics, r, _Pressed ? GradientBackgroundPressed : GradientBackground, false, 100, _Radius);
            bool focused = FocusIndicationEnabled && (Focused || (Parent != null && Parent.Focused));
            Painter.Border(e.Graphics, r, focused ? _BorderColorFocused : _BorderColor, _Radius);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText,
                Painter.Flags(Alignment.MiddleCenter, WrapperMode));
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _Pressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _Pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Space && !e.Handled)
                OnClick(EventArgs.Empty);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }
    }

    /// <summary>
    /// A text label over an optional rounded background.
    /// </summary>
    public class TLabel : Control
    {
        private byte _BackgroundOpacityPercent = 100;
        private int _BackgroundRadius;
        private Alignment _TextAlignment = Alignment.MiddleLeft;
        private TextWrappingModes _WrapperMode;

        public TLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Color.Transparent;
        }

        public byte BackgroundOpacityPercent
        {
            get { return _BackgroundOpacityPercent; }
            set { _BackgroundOpacityPercent = value; Invalidate(); }
        }

        public int BackgroundRadius
        {
            get { return _BackgroundRadius; }
            set { _BackgroundRadius = value; Invalidate(); }
        }

        public Alignment TextAlignment
        {
            get { return _TextAlignment; }
            set { _TextAlignment = value; Invalidate(); }
        }

        public TextWrappingModes WrapperMode
        {
            get { return _WrapperMode; }
            set { _WrapperMode = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color back = BackColor;
            Painter.PaintBehind(this, e, InvokePaintBackground);
            if (back.A > 0 && _BackgroundOpacityPercent > 0)
            {
                using (var brush = new SolidBrush(Painter.Fade(back, _BackgroundOpacityPercent)))
                using (var path = Painter.RoundRect(ClientRectangle, _BackgroundRadius))
                    e.Graphics.FillPath(brush, path);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                Painter.Flags(_TextAlignment, _WrapperMode));
            base.OnPaint(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }
    }

    /// <summary>
    /// A check box whose box sits at ImageAlignment and its text at TextAlignment. The
    /// StaticImageResx* names select pictures of the suite that are not here: a plain check box
    /// glyph is drawn instead.
    /// </summary>
    public class TCheckBox : Control
    {
        private bool _Checked;
        private Alignment _ImageAlignment = Alignment.MiddleLeft;
        private Alignment _TextAlignment = Alignment.MiddleLeft;

        public TCheckBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public bool Checked
        {
            get { return _Checked; }
            set
            {
                if (_Checked == value)
                    return;
                _Checked = value;
                Invalidate();
            }
        }

        public Alignment ImageAlignment
        {
            get { return _ImageAlignment; }
            set { _ImageAlignment = value; Invalidate(); }
        }

        public Alignment TextAlignment
        {
            get { return _TextAlignment; }
            set { _TextAlignment = value; Invalidate(); }
        }

        public string StaticImageResxChecked { get; set; }
        public string StaticImageResxCheckedFocused { get; set; }
        public string StaticImageResxUnchecked { get; set; }
        public string StaticImageResxUncheckedFocused { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Painter.PaintBehind(this, e, InvokePaintBackground);
            using (var brush = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle box = Painter.Place(ClientRectangle, new Size(13, 13), _ImageAlignment);
            ControlPaint.DrawCheckBox(e.Graphics, box, (_Checked ? ButtonState.Checked : ButtonState.Normal) | (Enabled ? 0 : ButtonState.Inactive));
            if (Focused)
                ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(box, 1, 1));
            Rectangle text = ClientRectangle;
            if (_ImageAlignment == Alignment.MiddleRight)
                text.Width = box.Left - text.Left - 2;
            else
            {
                text.Width -= box.Right + 2 - text.Left;
                text.X = box.Right + 2;
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, text, Enabled ? ForeColor : SystemColors.GrayText,
                Painter.Flags(_TextAlignment, TextWrappingModes.NoWrap));
            base.OnPaint(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (Enabled)
                Checked = !Checked;
            base.OnClick(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Space && Enabled)
                Checked = !Checked;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }
    }

    /// <summary>
    /// Shows a picture (from bytes) stretched or placed at ImageAlignment, drawn at OpacityPercent.
    /// ImageResx names a picture of the suite that is not here: it shows as a blank placeholder.
    /// </summary>
    public class TPictureBox : Control
    {
        private Image _Image;
        private string _ImageResx;
        private Alignment _ImageAlignment = Alignment.MiddleCenter;
        private bool _StretchImage;
        private byte _OpacityPercent = 100;
        private byte _BackgroundOpacityPercent = 100;

        public TPictureBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        /// <summary>Shows the picture held in the bytes (any format GDI+ reads); null or empty shows none.</summary>
        public void LoadImageFromArray(byte[] data)
        {
            Image image = null;
            if (data != null && data.Length > 0)
            {
                using (var stream = new MemoryStream(data))
                using (var loaded = Image.FromStream(stream))
                    image = new Bitmap(loaded);
            }
            SetImage(image);
        }

        public string ImageResx
        {
            get { return _ImageResx; }
            set
            {
                _ImageResx = value;
                SetImage(null);
            }
        }

        public Image Image
        {
            get { return _Image; }
        }

        public Alignment ImageAlignment
        {
            get { return _ImageAlignment; }
            set { _ImageAlignment = value; Invalidate(); }
        }

        public bool StretchImage
        {
            get { return _StretchImage; }
            set { _StretchImage = value; Invalidate(); }
        }

        public byte OpacityPercent
        {
            get { return _OpacityPercent; }
            set { _OpacityPercent = value; Invalidate(); }
        }

        public byte BackgroundOpacityPercent
        {
            get { return _BackgroundOpacityPercent; }
            set { _BackgroundOpacityPercent = value; Invalidate(); }
        }

        private void SetImage(Image image)
        {
            if (_Image != null)
                _Image.Dispose();
            _Image = image;
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Painter.PaintBehind(this, e, InvokePaintBackground);
            using (var brush = new SolidBrush(Painter.Fade(BackColor, _BackgroundOpacityPercent)))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_Image != null && Width > 0 && Height > 0)
            {
                Rectangle target = _StretchImage ? ClientRectangle : Painter.Place(ClientRectangle, _Image.Size, _ImageAlignment);
                using (var bitmap = new Bitmap(_Image, target.Size))
                    BmGraphics.DrawAlpha(e.Graphics, bitmap, (byte)(Math.Min((int)_OpacityPercent, 100) * 255 / 100), target.X, target.Y);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                SetImage(null);
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A form that paints the background picture all its instances share.
    /// </summary>
    public class TForm : Form
    {
        private static Image _StaticBackgroundImage;

        public static Image StaticBackgroundImage
        {
            get { return _StaticBackgroundImage; }
            set
            {
                _StaticBackgroundImage = value;
                foreach (Form form in Application.OpenForms)
                    if (form is TForm)
                        form.Invalidate(true);
            }
        }

        public TForm()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (_StaticBackgroundImage != null)
                e.Graphics.DrawImage(_StaticBackgroundImage, ClientRectangle);
        }
    }
}
