/*
 * Fades WPF elements in and out by animating Opacity, optionally making them visible at the start
 * or collapsing them at the end through a Visibility animation. FadeIn and FadeOut pass fixed
 * opacities and flags to FadeFromTo, which returns the element so calls can be chained.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;

namespace Briradex.TouchScreen.Controls {

    public static class UIExtensions {

        /// <summary>
        /// Converts milliseconds to a Duration and defers to the Duration overload.
        /// </summary>
        public static T FadeFromTo<T>(this T uiElement, double fromOpacity, double toOpacity, int durationInMilliseconds, bool loopAnimation, bool showOnStart, bool collapseOnFinish) where T : UIElement {

            return UIExtensions.FadeFromTo<T>(uiElement, fromOpacity, toOpacity, new Duration(TimeSpan.FromMilliseconds(durationInMilliseconds)), loopAnimation, showOnStart, collapseOnFinish);
        }

        public static T FadeFromTo<T>(this T uiElement, double fromOpacity, double toOpacity, Duration duration, bool loopAnimation, bool showOnStart, bool collapseOnFinish) where T : UIElement {

            DoubleAnimation da = new DoubleAnimation(fromOpacity, toOpacity, duration);
            if (loopAnimation) da.RepeatBehavior = RepeatBehavior.Forever;
            // BeginAnimation replaces any opacity animation already running on the element.
            uiElement.BeginAnimation(UIElement.OpacityProperty, da);

            if (showOnStart) {
                // An earlier collapse animation would keep overriding Visibility, so it is cleared
                // first; only then does setting Visible show the element.
                uiElement.ApplyAnimationClock(UIElement.VisibilityProperty, null);
                uiElement.Visibility = Visibility.Visible;
            }

            if (collapseOnFinish) {
                ObjectAnimationUsingKeyFrames collapseAnimation = new ObjectAnimationUsingKeyFrames() {
                    Duration = duration
                };

                // A single key frame at 100% switches to Collapsed when the duration ends, and the
                // default HoldEnd fill keeps it collapsed. This animation has no repeat, so with
                // loopAnimation the element still collapses after one cycle.
                collapseAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromPercent(1.0)));

                uiElement.BeginAnimation(UIElement.VisibilityProperty, collapseAnimation);

            }

            return uiElement;
        }

        public static void FadeIn(this UIElement uiElement, int durationInMilliseconds) {
            uiElement.FadeFromTo<UIElement>(0.0, 1.0, durationInMilliseconds, false, true, false);
        }

        public static void FadeIn(this UIElement uiElement, Duration duration) {

            uiElement.FadeFromTo<UIElement>(0.0, 1.0, duration, false, true, false);
        }

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", Justification = "FadeOut is the opposite to FadeIn, therefore I'm happy with it, and you should as well.")]
        public static void FadeOut(this UIElement uiElement, int durationInMilliseconds) {

            uiElement.FadeFromTo<UIElement>(1.0, 0.0, durationInMilliseconds, false, false, true);
        }

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", Justification = "FadeOut is the opposite to FadeIn, therefore I'm happy with it, and you should as well.")]
        public static void FadeOut(this UIElement uiElement, Duration duration) {

            uiElement.FadeFromTo<UIElement>(1.0, 0.0, duration, false, false, true);
        }

    }
}
