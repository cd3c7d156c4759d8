/*
 * Gives a ScrollViewer eased wheel scrolling. A wheel turn sets a target offset and restarts a
 * three-second animation of Temp, whose value is never read. Each animated change of Temp calls
 * OnTempChanged, which moves the offset toward the target through Helper.Lerp with Speed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FenreVo.Components
{
    class CustomScrollView: ScrollViewer
    {
        private static void OnTempChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            CustomScrollView scroll = dependencyObject as CustomScrollView;
            scroll.ScrollToVerticalOffset(
                Helper.Lerp(scroll.VerticalOffset, scroll.VerticalOffsetTarget, scroll.Speed)
            );
        }

        public static DependencyProperty TempProperty = DependencyProperty.Register(
            nameof(Temp), typeof(double),
            typeof(CustomScrollView), new PropertyMetadata(OnTempChanged)
        );
        public double Temp
        {
            get { return (double)GetValue(TempProperty); }
            set { SetValue(TempProperty, value); }
        }

        public double VerticalOffsetTarget = 0;
        public double Speed = 0.2f;

		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
            base.OnPreviewMouseWheel(e);

            BeginAnimation(TempProperty, null);
            DoubleAnimation scrollAnimation = new DoubleAnimation();
            scrollAnimation.From = 0;
            scrollAnimation.To = 1;
            scrollAnimation.Duration = TimeSpan.FromSeconds(3);

            // Delta is positive for a wheel turn away from the user, so subtracting it scrolls up:
            // an offset of 300 and a Delta of 120 give 180 before Helper.Clamp bounds it by 0 and
            // ScrollableHeight.
            VerticalOffsetTarget = Helper.Clamp(VerticalOffset - e.Delta, 0, ScrollableHeight);

            BeginAnimation(TempProperty, scrollAnimation);

            // Handled stops the base ScrollViewer's own wheel scroll.
            e.Handled = true;
		}
	}
}
