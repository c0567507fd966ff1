/*
 * Drawing values for mobile forms, selected by a Themes value. Instance properties switch on the
 * selected theme to choose colors and a background bitmap, while static properties return fixed
 * values shared by all themes. A new Theme defaults to Themes.None, radius 3 and Tahoma.
 */
using EvreRex.Common.Drawing;
using System;
using System.Drawing;

namespace Briradex.DynamicMobile
{
    [Serializable]
    public class Theme
    {
        /// <summary>
        /// Every per-theme switch reads this field, so setting SelectedTheme changes all of those
        /// properties at once.
        /// </summary>
        private Themes m_Theme = Themes.None;

        public int Radius { get; set; }
        public String FontFamily { get; set; }

        public Theme() : this(Themes.None)
        { }

        public Theme(Themes theme)
        {
            m_Theme = theme;
            Radius = 3;
            FontFamily = "Tahoma";
        }

        public Themes SelectedTheme
        {
            get { return m_Theme; }
            set { m_Theme = value; }
        }
        /// <summary>
        /// Each access builds a new 8-point Font from FontFamily, which the caller then owns and
        /// should dispose. FontBold differs only in being bold.
        /// </summary>
        public Font Font { get { return new Font(FontFamily, 8, FontStyle.Regular); } }
        public Font FontBold { get { return new Font(FontFamily, 8, FontStyle.Bold); } }

        /// <summary>
        /// None and any value outside the four named themes fall through to white.
        /// </summary>
        public Color BackColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.DarkGray;
                    case Themes.Blue: return Color.DarkBlue;
                    case Themes.Green: return Color.DarkGreen;
                    case Themes.Red: return Color.DarkRed;
                    case Themes.None:
                    default: return Color.White;
                }
            }
        }

        public static Color ControlBackColor => Color.White;
        public static InkColor ControlGradient => new InkColor(Color.Transparent, Color.Empty, Color.Empty, Color.Transparent);
        public static byte ControlBackgroundOpacityPercent => 70;

        public static Color BorderColor => Color.Black;
        /// <summary>
        /// Shadows are dark tints of the theme's hue; for example, Blue gives RGB(0,0,40). None and
        /// unrecognised values give white, the same as BackColor.
        /// </summary>
        public Color ShadowColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.FromArgb(30, 30, 30);
                    case Themes.Blue: return Color.FromArgb(0, 0, 40);
                    case Themes.Green: return Color.FromArgb(0, 40, 0);
                    case Themes.Red: return Color.FromArgb(40, 0, 0);
                    case Themes.None:
                    default: return Color.White;
                }
            }
        }

        /// <summary>
        /// There is no explicit None case, so None takes the default and gets black. This switch
        /// returns the same color as ForeColor for every theme.
        /// </summary>
        public Color LabelForeColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.LightGray;
                    case Themes.Blue: return Color.DarkBlue;
                    case Themes.Green: return Color.White;
                    case Themes.Red: return Color.White;
                    default: return Color.Black;
                }
            }
        }

        /// <summary>
        /// None and unrecognised values use the white background image, in the same way BackColor
        /// falls back to white.
        /// </summary>
        public Bitmap BackgroundImage
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Properties.Resources.background_Mobile_black;
                    case Themes.Blue: return Properties.Resources.background_Mobile_blue;
                    case Themes.Green: return Properties.Resources.background_Mobile_green;
                    case Themes.Red: return Properties.Resources.background_Mobile_red;
                    case Themes.None:
                    default: return Properties.Resources.background_Mobile_white;
                }
            }
        }
        /// <summary>
        /// Green and Red give white text, Black gives light gray, and Blue, None and anything else
        /// give dark blue or black.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.LightGray;
                    case Themes.Blue: return Color.DarkBlue;
                    case Themes.Green: return Color.White;
                    case Themes.Red: return Color.White;
                    default: return Color.Black;
                }
            }
        }

        /// <summary>
        /// The focused foreground is black whatever theme is selected.
        /// </summary>
        public static Color FocusedForeColor { get { return Color.Black; } }

        public static Color NotFocusedBackColor { get { return Color.White; } }
        /// <summary>
        /// Read-only controls are marked by a light gray background when they lack focus, in place
        /// of white.
        /// </summary>
        public static Color NotFocusedReadOnlyBackColor { get { return Color.LightGray; } }
        /// <summary>
        /// Red for every theme except Red, which uses yellow. The default case is also red.
        /// </summary>
        public Color FocusedBorderColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.Red;
                    case Themes.Blue: return Color.Red;
                    case Themes.Green: return Color.Red;
                    case Themes.Red: return Color.Yellow;
                    default: return Color.Red;
                }

            }
        }
        /// <summary>
        /// Light tints per theme: Blue gives RGB(192,224,255) and Green gives RGB(192,255,192).
        /// Black, None and unrecognised values share LemonChiffon.
        /// </summary>
        public Color FocusedBackColor
        {
            get
            {
                switch (m_Theme)
                {
                    case Themes.Black: return Color.LemonChiffon;
                    case Themes.Blue: return Color.FromArgb(192, 224, 255);
                    case Themes.Green: return Color.FromArgb(192, 255, 192);
                    case Themes.Red: return Color.Moccasin;
                    default: return Color.LemonChiffon;
                }
            }
        }
    }
}
