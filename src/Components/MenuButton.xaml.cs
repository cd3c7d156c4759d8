/*
 * A menu entry that highlights by animating two gradient stops in step, one on the button fill and
 * one on its shadow. Hovering raises the highlight to 0.5 and leaving drops it to 0, except on the
 * button Menu reports as selected. Pressing it asks Menu to navigate to its Page unless that page
 * is already current.
 */
using FenreVo.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FenreVo.Components
{
	/// <summary>
	/// Interaction logic for MenuButton.xaml
	/// </summary>
	public partial class MenuButton : UserControl
	{
		public static readonly System.Windows.DependencyProperty TitleProperty = System.Windows.DependencyProperty.Register(
			"Title", typeof(string), typeof(MenuButton)
		);

		public static readonly System.Windows.DependencyProperty PageProperty = System.Windows.DependencyProperty.Register(
			"Page", typeof(PageType), typeof(MenuButton)
		);


		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public PageType Page
		{
			get => (PageType)GetValue(PageProperty);
			set => SetValue(PageProperty, value);
		}


		public MenuButton()
		{
			InitializeComponent();

			// Both stops start at 0, so the button first appears unhighlighted.
			ShadowEndStop.Offset = 0.0;
			ButtonEndStop.Offset = 0.0;
		}

		public void FadeTo(double target, double time)
		{
			// Duration is time scaled by distance: from 0 to 0.5 with time 0.2 takes 0.1 s, and a
			// target already reached gives zero duration. The shadow animation is a clone, so both
			// stops share timing and easing.
			double diff = Math.Abs(ButtonEndStop.Offset - target);

			var ButtonEndStopAnim = new DoubleAnimation()
			{
				From = ButtonEndStop.Offset,
				To = target,
				Duration = TimeSpan.FromSeconds(time * diff),
				EasingFunction = new SineEase(),
			};
			Storyboard.SetTargetName(ButtonEndStopAnim, "ButtonEndStop");
			Storyboard.SetTargetProperty(ButtonEndStopAnim, new PropertyPath(GradientStop.OffsetProperty));
			var ShadowEndStopAnim = ButtonEndStopAnim.Clone();
			Storyboard.SetTargetName(ShadowEndStopAnim, "ShadowEndStop");
			Storyboard.SetTargetProperty(ShadowEndStopAnim, new PropertyPath(GradientStop.OffsetProperty));

			new Storyboard
			{
				Children = { ButtonEndStopAnim, ShadowEndStopAnim }
			}.Begin(this);
		}


		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			if(Menu.SelectedButton != this)
			{
				FadeTo(0.5, 0.2);

				Cursor = Cursors.Hand;
			}
		}

		private void Button_MouseLeave(object sender, MouseEventArgs e)
		{
			if(Menu.SelectedButton != this)
			{
				FadeTo(0.0, 0.2);
			}

			Cursor = Cursors.Arrow;
		}

		private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if(Menu.CurrentPageType != Page)
			{
				Cursor = Cursors.Arrow;
				Menu.NavigateTo(Page, true);
			}
		}
	}
}
