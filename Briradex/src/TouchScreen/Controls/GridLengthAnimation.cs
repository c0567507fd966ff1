/*
 * Animates a GridLength property, such as a row or column size, by interpolating linearly between
 * From and To. Every value it produces is star-sized.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Briradex.TouchScreen.Controls
{
    public class GridLengthAnimation : AnimationTimeline
    {
        public override Type TargetPropertyType 
        { 
            get { return typeof(GridLength); } 
        }

        /// <summary>
        /// Freezable needs this factory to create copies of the animation.
        /// </summary>
        protected override Freezable CreateInstanceCore() 
        { 
            return new GridLengthAnimation(); 
        }

        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof (GridLength), typeof (GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof (GridLength), typeof (GridLengthAnimation));

        public GridLength From
        {
            get { return (GridLength) 
                    GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength) 
                    GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Both branches compute the same straight line, from + progress × (to − from). Example:
        /// From 2 and To 5 at progress 0.4 give 3.2, and From 5 and To 2 give 3.8. The unit types
        /// of From and To are dropped.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, 
            object defaultDestinationValue, AnimationClock animationClock)
        {
            if (animationClock == null)
                throw new ArgumentNullException("animationClock");

            double fromValue = ((GridLength) GetValue(FromProperty)).Value;
            // A From of exactly 1 takes its start from defaultDestinationValue instead.
            if(fromValue == 1)
                fromValue = ((GridLength) defaultDestinationValue).Value;
            
            double toValue = ((GridLength) GetValue(ToProperty)).Value;

            if(fromValue>toValue) // Gridlength value decreases while progressing
            return new GridLength((1-animationClock.CurrentProgress.Value)
                    *(fromValue-toValue)+toValue , GridUnitType.Star);
            else //Gridlength value increases while progressing
               return new GridLength(animationClock.CurrentProgress.Value
                    * (toValue - fromValue) + fromValue  , GridUnitType.Star);
        }
    }
}
