/*
 * Drives a loading bar control: a bar whose width follows a fraction between 0 and 1, a gradient
 * stop that tracks the bar's right end, a percentage label, and a start button whose look and
 * clickability depend on install state. SetBarValue first measures the container, then either sets
 * the width and gradient at once or hands both to animateBar, which runs them together in one
 * storyboard. SetStartButtonState decides whether the mouse handlers react, and only an active
 * button raises StartButtonClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FenreVo.Components
{
	public partial class LoadingBar : UserControl
	{
		public static readonly DependencyProperty BarTextProperty = DependencyProperty.Register(
			"BarText", typeof(string), typeof(LoadingBar)
		);

		public static readonly DependencyProperty BarProgressTextProperty = DependencyProperty.Register(
			"BarProgressText", typeof(string), typeof(LoadingBar)
		);


		public string BarText
		{
			get => (string)GetValue(BarTextProperty);
			set => SetValue(BarTextProperty, value);
		}

		public string BarProgressText
		{
			get => (string)GetValue(BarProgressTextProperty);
			set => SetValue(BarProgressTextProperty, value);
		}



		public LoadingBar()
		{
			InitializeComponent();
			BarText = "App wird vorbereitet: ";
			BarProgressText = "0%";
		}

		/// <summary>
		/// Usable bar width in pixels; every SetBarValue call recomputes it from the container, so
		/// this starting value only matters before the first call.
		/// </summary>
		private double barMaxWidth = 778.0;
		public void SetBarValue(double value, bool animate)
		{
			// A zero ActualWidth means layout has not run yet, so layout is forced to get a real
			// width to scale against; 6 px are then taken off the container's width.
			if(LoadingBarContainer.ActualWidth == 0)
				LoadingBarContainer.UpdateLayout();

			barMaxWidth = LoadingBarContainer.ActualWidth - 6;
			if(animate)
			{
				animateBar(value);
			}
			else
			{
				Bar.Width = barMaxWidth * value;
				// Puts the gradient start 40 px in from the bar's right end: at width 200 the
				// offset is 1 - 40/200 = 0.8. The tiny addend keeps a zero width from dividing by
				// zero.
				BarGradientStart.Offset = 1.0 - 40.0 / (barMaxWidth * value + 0.00001);
			}

			// value is a fraction, so 0.456 shows as 46%.
			BarProgressText = Math.Round(value * 100.0) + "%";
		}

		public void SetBarVisible(bool visible)
		{
			LoadingBarContainer.BeginAnimation(OpacityProperty, Helper.CreateDoubleAnimation(LoadingBarContainer.Opacity,  visible ? 1 : 0, 0.25));
			BarTextContainer.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
		}

		public event EventHandler StartButtonClicked;

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			float randomPercent = (float)new Random().NextDouble();
			Console.WriteLine("click! " + randomPercent);

			SetBarValue(randomPercent, true);
		}

		private void animateBar(double target)
		{
			// Duration scales with distance, 4 s for the full bar, so moving from 0.25 to 0.75
			// takes 2 s. The gradient animation is a clone with the same timing and easing, so the
			// gradient stays at the bar's end throughout. Begin(this) resolves both target names
			// in this control's name scope.
			var animation = new DoubleAnimation()
			{
				From = Bar.Width,
				To = barMaxWidth * target,
				Duration = TimeSpan.FromSeconds(4 * Math.Abs(Bar.Width / barMaxWidth - target)),
				EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut },
			};
			Storyboard.SetTargetName(animation, "Bar");
			Storyboard.SetTargetProperty(animation, new PropertyPath(WidthProperty));

			var gradientAnimation = animation.Clone();
			gradientAnimation.From = BarGradientStart.Offset;
			gradientAnimation.To = 1.0 - 40.0 / ((barMaxWidth * target) + 0.00001);
			Storyboard.SetTargetName(gradientAnimation, "BarGradientStart");
			Storyboard.SetTargetProperty(gradientAnimation, new PropertyPath(GradientStop.OffsetProperty));

			var sb = new Storyboard
			{
				Children = { animation, gradientAnimation }
			};
			sb.Begin(this);
		}

		private void StartButton_MouseEnter(object sender, MouseEventArgs e)
		{
			if(startButtonActive)
			{
				var animation = new DoubleAnimation()
				{
					From = 20,
					To = 50,
					Duration = TimeSpan.FromSeconds(0.1),
				};
				Storyboard.SetTargetName(animation, "StartButtonShadow");
				Storyboard.SetTargetProperty(animation, new PropertyPath("BlurRadius"));

				var sb = new Storyboard
				{
					Children = { animation }
				};
				sb.Begin(this);
			}
		}

		private void StartButton_MouseLeave(object sender, MouseEventArgs e)
		{
			if(startButtonActive)
			{
				var animation = new DoubleAnimation()
				{
					From = 50,
					To = 20,
					Duration = TimeSpan.FromSeconds(0.2),
				};
				Storyboard.SetTargetName(animation, "StartButtonShadow");
				Storyboard.SetTargetProperty(animation, new PropertyPath("BlurRadius"));

				var sb = new Storyboard
				{
					Children = { animation }
				};
				sb.Begin(this);
			}
		}

		private void StartButton_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(startButtonActive)
			{
				StartButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF007ED2"));
			}
		}

		private void StartButton_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if(startButtonActive)
			{
				StartButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0099FF"));
				StartButtonClicked?.Invoke(this, new EventArgs());
			}
		}

		private bool startButtonActive = false;
		/// <summary>
		/// The button is usable whenever no install is running; IsRunning only picks the label. The
		/// inactive state gets a translucent colour and no shadow, and startButtonActive gates
		/// every mouse handler above.
		/// </summary>
		public void SetStartButtonState(bool IsInstalling, bool IsRunning)
		{
			StartButtonLabel.Content = IsRunning ? "Stoppen" : "Starten";
			var active = !IsInstalling;
			startButtonActive = active;
			StartButton.Cursor = active ? Cursors.Hand : Cursors.Arrow;

			StartButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(active ? "#FF0099FF" : "#4C0099FF"));

			StartButtonShadow.BlurRadius = active ? 20 : 0;
		}

	}
}
