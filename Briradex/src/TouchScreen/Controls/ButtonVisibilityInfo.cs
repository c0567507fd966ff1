/*
 * Holds the display state of one touch button: its visibility, text, selected flag and appearance.
 * It is marked Serializable so it can travel inside serialized page data. Each constructor fills
 * every property, using the given arguments and defaulting the rest to visible, null content, not
 * selected and the default appearance.
 */
using System;
using System.Windows;

namespace Briradex.TouchScreen.Controls
{
    [Serializable()]
    public class ButtonVisibilityInfo
    {
        public ButtonAppearance Appearance { get; set; }
        public Visibility Visibility { get; set; }
        public bool Selected { get; set; }
        public String Content { get; set; }

        public ButtonVisibilityInfo()
        {
            Visibility = Visibility.Visible;
            Content = null;
            Selected = false;
            Appearance = ButtonAppearance.Default;
        }

        /// <summary>
        /// A false argument maps to Hidden rather than Collapsed, so the hidden button still keeps
        /// its place in layout. The same rule holds in every overload below.
        /// </summary>
        public ButtonVisibilityInfo(bool visible)
        {
            Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
            Content = null;
            Selected = false;
            Appearance = ButtonAppearance.Default;
        }

        public ButtonVisibilityInfo(bool visible, String content)
        {
            Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
            Content = content;
            Selected = false;
            Appearance = ButtonAppearance.Default;
        }

        public ButtonVisibilityInfo(bool visible, String content, bool selected)
        {
            Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
            Content = content;
            Selected = selected;
            Appearance = ButtonAppearance.Default;
        }

        public ButtonVisibilityInfo(bool visible, String content, bool selected, ButtonAppearance appearance)
        {
            Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
            Content = content;
            Selected = selected;
            Appearance = appearance;
        }
    }
}
