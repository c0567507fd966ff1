/*
 * Holds one set of colors: gradients for the filled and empty areas, plus a border color.
 */
using System.Drawing;
using EvreRex.Common.Drawing;

internal struct ThemeColors
{
    public InkColor GradientColors;
    public InkColor GradientColorsEmpty;
    public Color BorderColor;
}
