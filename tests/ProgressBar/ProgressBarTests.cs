/*
 * Paints the ProgressBar control into a bitmap and checks its pixels. The tests cover which part
 * is filled, the border and title colours, how out-of-range Minimum and Maximum values are
 * handled, and how editing gradient colours changes the theme. Every bar is 202 by 20, so an x
 * position maps straight to a value.
 */
using System.Drawing;
using System.Windows.Forms;
using EvreRex.ProgressBar;
using Xunit;

namespace Tests.ProgressBar
{
    public class ProgressBarTests
    {
        // Width 202 leaves an inner width of 200, so the bar ends at x = 1 + 200 * relative value.
        static EvreRex.ProgressBar.ProgressBar Bar(string title = "")
        {
            return new EvreRex.ProgressBar.ProgressBar { Width = 202, Height = 20, Title = title };
        }

        static Bitmap Paint(Control bar)
        {
            var bmp = new Bitmap(bar.Width, bar.Height);
            bar.DrawToBitmap(bmp, new Rectangle(0, 0, bar.Width, bar.Height));
            return bmp;
        }

        /// <summary>
        /// Grey means the three channels lie within 11 of each other, which the themed gradient
        /// colours do not.
        /// </summary>
        static bool IsGray(Color c) => System.Math.Abs(c.R - c.G) < 12 && System.Math.Abs(c.G - c.B) < 12;

        // A red themed bar at 25% paints the filled part red, the rest grey, the border in the
        // theme colour, and the title on top.
        [Fact]
        public void PaintsThemedGradientBarWithTitle()
        {
            using (var bar = Bar("Laden"))
            {
                // Range 10..110 with value 35 is 25%, so the bar ends at 1 + 200 * 0.25 = 51. That
                // makes x = 20 filled and x = 70 unfilled.
                bar.Minimum = 10;
                bar.Maximum = 110;
                bar.Value = 35;
                bar.ColorTheme = ColorThemes.Red;
                using (var bmp = Paint(bar))
                using (var blank = Bar())
                {
                    // The same bar without a title, painted to find the pixels the title changed.
                    blank.Minimum = 10; blank.Maximum = 110; blank.Value = 35; blank.ColorTheme = ColorThemes.Red;
                    var filled = bmp.GetPixel(20, 12);
                    Assert.True(filled.R > filled.G + 40 && filled.R > filled.B + 40, filled.ToString());
                    Assert.True(IsGray(bmp.GetPixel(70, 12)), bmp.GetPixel(70, 12).ToString());
                    // The top row at x = 100 is the border, drawn in DarkRed for the red theme.
                    Assert.Equal(Color.DarkRed.ToArgb(), bmp.GetPixel(100, 0).ToArgb());
                    using (var noTitle = Paint(blank))
                    {
                        int differ = 0;
                        for (int x = 60; x < 140; x++)
                            for (int y = 2; y < 18; y++)
                                if (bmp.GetPixel(x, y) != noTitle.GetPixel(x, y)) differ++;
                        // More than 20 differing pixels in the middle show that text was drawn
                        // there.
                        Assert.True(differ > 20, "title pixels: " + differ);
                    }
                }
            }
        }

        [Fact]
        public void RangeRulesDecideTheBarWidth()
        {
            using (var bar = Bar())
            {
                bar.Value = 50;
                bar.Maximum = 0;   // not above Minimum: ignored
                bar.Minimum = -5;  // negative: ignored
                Assert.Equal(100, bar.Maximum);
                Assert.Equal(0, bar.Minimum);
                // With the rejected values the range stays 0..100, so value 50 ends the bar at 1 +
                // 200 * 0.5 = 101. That makes x = 95 filled and x = 106 grey.
                using (var bmp = Paint(bar))
                {
                    Assert.False(IsGray(bmp.GetPixel(95, 10)));
                    Assert.True(IsGray(bmp.GetPixel(106, 10)));
                }
                bar.Minimum = 60;  // Value now below Minimum: empty bar
                using (var bmp = Paint(bar))
                    Assert.True(IsGray(bmp.GetPixel(5, 10)));
            }
        }

        [Fact]
        public void EditingGradientColorsSwitchesToCustomThemeButThemeChoiceDoesNot()
        {
            using (var bar = Bar())
            {
                bar.Value = 100;
                bar.ColorTheme = ColorThemes.Blue;
                Assert.Equal(ColorThemes.Blue, bar.ColorTheme);
                // Choosing the Blue theme loads that theme's colours into GradientColors.
                Assert.Equal(Color.FromArgb(0x74, 0x90, 0xb5).ToArgb(), bar.GradientColors.Color1.ToArgb());
                // Setting one colour on the gradient object is enough for the bar to switch its
                // theme to Custom.
                bar.GradientColors.Color1 = Color.Yellow;
                Assert.Equal(ColorThemes.Custom, bar.ColorTheme);
                Assert.Equal(Color.Yellow, bar.GradientColors.Color1);
                using (var bmp = Paint(bar))
                {
                    var top = bmp.GetPixel(100, 1);
                    // The top row now shows the yellow Color1.
                    Assert.True(top.R > 200 && top.G > 200 && top.B < 120, top.ToString());
                }
            }
        }
    }
}
