// Stand-in for EvreRex.RoundTextBox (EvreRex WinForms control suite): a text box that takes its
// focused background colour while it has the focus and shows a grey hint (ShadowText) while empty.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.RoundTextBox
{
    public class RoundTextBox : TextBox
    {
        private readonly Label _Shadow = new Label();
        private Color _BackColor = Color.White;
        private Color _BackColorFocused = Color.Empty;

        public RoundTextBox()
        {
            BorderStyle = BorderStyle.FixedSingle;
            _Shadow.ForeColor = Color.Gray;
            _Shadow.AutoSize = true;
            _Shadow.Location = new Point(1, 1);
            _Shadow.Visible = false;
            _Shadow.Click += delegate { Focus(); };
            Controls.Add(_Shadow);
        }

        public int Radius { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderColorFocused { get; set; }
        public Color CursorColor { get; set; }
        public Color SelectionColor { get; set; }
        public byte OpacityPercent { get; set; }
        public byte BackgroundOpacityPercent { get; set; }

        /// <summary>Hint shown while the box is empty and has no focus.</summary>
        public string ShadowText
        {
            get { return _Shadow.Text; }
            set
            {
                _Shadow.Text = value;
                UpdateShadow();
            }
        }

        /// <summary>A see-through background is drawn white.</summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                _BackColor = value;
                ApplyBackColor(Focused);
            }
        }

        public Color BackColorFocused
        {
            get { return _BackColorFocused; }
            set
            {
                _BackColorFocused = value;
                ApplyBackColor(Focused);
            }
        }

        private void ApplyBackColor(bool focused)
        {
            Color color = focused && !_BackColorFocused.IsEmpty ? _BackColorFocused : _BackColor;
            base.BackColor = color.A < 255 ? Color.White : color;
            _Shadow.BackColor = base.BackColor;
        }

        private void UpdateShadow()
        {
            _Shadow.Visible = !Focused && TextLength == 0 && !String.IsNullOrEmpty(_Shadow.Text);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ApplyBackColor(true);
            UpdateShadow();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            ApplyBackColor(false);
            UpdateShadow();
            base.OnLostFocus(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            UpdateShadow();
            base.OnTextChanged(e);
        }
    }
}
