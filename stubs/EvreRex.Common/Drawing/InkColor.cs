// Stand-in for EvreRex.Common.Drawing.InkColor (EvreRex WinForms control suite): the four colours
// of a two-part gradient (Color1 to Color2 on the first half, Color3 to Color4 on the second),
// with defaults and change notification.
using System.ComponentModel;
using System.Drawing;

namespace EvreRex.Common.Drawing
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InkColor : INotifyPropertyChanged
    {
        private readonly Color[] _colors = new Color[4];
        private readonly Color[] _defaults = new Color[4];

        public event PropertyChangedEventHandler PropertyChanged;

        public InkColor()
        {
        }

        public InkColor(Color color1, Color color2, Color color3, Color color4)
        {
            SetDefaultValues(color1, color2, color3, color4);
            _defaults.CopyTo(_colors, 0);
        }

        public Color Color1 { get { return _colors[0]; } set { Set(0, value, "Color1"); } }
        public Color Color2 { get { return _colors[1]; } set { Set(1, value, "Color2"); } }
        public Color Color3 { get { return _colors[2]; } set { Set(2, value, "Color3"); } }
        public Color Color4 { get { return _colors[3]; } set { Set(3, value, "Color4"); } }

        /// <summary>Colours the designer treats as defaults (not persisted, restored by Reset).</summary>
        public void SetDefaultValues(Color color1, Color color2, Color color3, Color color4)
        {
            _defaults[0] = color1;
            _defaults[1] = color2;
            _defaults[2] = color3;
            _defaults[3] = color4;
        }

        private bool ShouldSerializeColor1() { return _colors[0] != _defaults[0]; }
        private bool ShouldSerializeColor2() { return _colors[1] != _defaults[1]; }
        private bool ShouldSerializeColor3() { return _colors[2] != _defaults[2]; }
        private bool ShouldSerializeColor4() { return _colors[3] != _defaults[3]; }
        private void ResetColor1() { Color1 = _defaults[0]; }
        private void ResetColor2() { Color2 = _defaults[1]; }
        private void ResetColor3() { Color3 = _defaults[2]; }
        private void ResetColor4() { Color4 = _defaults[3]; }

        private void Set(int index, Color value, string name)
        {
            if (_colors[index] == value)
                return;
            _colors[index] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
