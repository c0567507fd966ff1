// Stand-in for EvreRex.RoundComboBox (EvreRex WinForms control suite): a combo box with settable
// items, a SelectedItemChanged event and focused colours.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvreRex.Common.Drawing;

namespace EvreRex.RoundComboBox
{
    public class RoundComboBox : ComboBox, ISupportInitialize
    {
        private Color _BackColor = Color.White;
        private bool _Initializing;

        /// <summary>Raised when another item is selected (not while initializing).</summary>
        public event EventHandler SelectedItemChanged;

        public RoundComboBox()
        {
            ArrowRegionWidth = 20;
            BorderColor = Color.Black;
            BackgroundStartColor = Color.White;
            BackgroundEndColor = Color.Gainsboro;
            BackgroundFillDirection = GradientFill.FillDirection.TopToBottom;
            OpacityPercent = 100;
        }

        public int Radius { get; set; }
        /// <summary>Width of the drop-down arrow at the right edge.</summary>
        public int ArrowRegionWidth { get; set; }
        public Color BorderColor { get; set; }
        public Color FocusedBorderColor { get; set; }
        public Color TopColorFocused { get; set; }
        public Color BottomColorFocused { get; set; }
        public byte OpacityPercent { get; set; }
        public Color BackgroundStartColor { get; set; }
        public Color BackgroundEndColor { get; set; }
        public GradientFill.FillDirection BackgroundFillDirection { get; set; }

        /// <summary>Gets or sets the items; setting replaces the list.</summary>
        public new object[] Items
        {
            get { return base.Items.Cast<object>().ToArray(); }
            set
            {
                base.Items.Clear();
                if (value != null)
                    base.Items.AddRange(value);
            }
        }

        /// <summary>Gets or sets the selected value; with items set directly (no DataSource) it is the selected item.</summary>
        public new object SelectedValue
        {
            get { return DataSource == null ? SelectedItem : base.SelectedValue; }
            set
            {
                if (DataSource == null)
                    SelectedItem = value;
                else
                    base.SelectedValue = value;
            }
        }

        /// <summary>Gets or sets whether the list is dropped down.</summary>
        public bool IsExpanded
        {
            get { return DroppedDown; }
            set { DroppedDown = value; }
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

        public void RedrawBackground()
        {
            ApplyBackColor(Focused);
            Invalidate();
        }

        public void BeginInit()
        {
            _Initializing = true;
        }

        public void EndInit()
        {
            _Initializing = false;
        }

        private void ApplyBackColor(bool focused)
        {
            Color color = focused && !TopColorFocused.IsEmpty ? TopColorFocused : _BackColor;
            base.BackColor = color.A < 255 ? Color.White : color;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_Initializing && SelectedItemChanged != null)
                SelectedItemChanged(this, e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ApplyBackColor(true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            ApplyBackColor(false);
            base.OnLostFocus(e);
        }
    }
}
