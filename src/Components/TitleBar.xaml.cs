/*
 * A title bar that lets the user drag the window, shows development and offline markers, and holds
 * a back button. The constructor stores itself in a static field so that the static
 * SetBackButtonVisible reaches the most recently created instance. When App raises an offline
 * change, the same margin and visibility rules as in the constructor run again.
 */
using FenreVo.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenreVo.Components
{
	/// <summary>
	/// Interaction logic for TitleBar.xaml
	/// </summary>
	public partial class TitleBar : UserControl
	{
		private static TitleBar _instance;
		public TitleBar()
		{
			_instance = this;
			InitializeComponent();

			if(App.IsDevelopment)
				DevText.Visibility = Visibility.Visible;

			// The 10 px right margin is added only when the development text is also visible.
			StatusText.Margin = new Thickness(0, 0, (App.IsOffline && App.IsDevelopment) ? 10 : 0, 0);
			StatusText.Visibility = App.IsOffline ? Visibility.Visible : Visibility.Collapsed;
			App.OfflineChanged += offlineChanged;
		}

		private void offlineChanged(object sender, EventArgs args)
		{
			StatusText.Margin = new Thickness(0, 0, (App.IsOffline && App.IsDevelopment) ? 10 : 0, 0);
			StatusText.Visibility = App.IsOffline ? Visibility.Visible : Visibility.Collapsed;
		}

		private bool isMouseDown = false;
		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			isMouseDown = true;
			Window.GetWindow(this).DragMove();
		}

		private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			isMouseDown = false;
		}

		/// <summary>
		/// A move while the press flag is set switches the window back to Normal state once, then
		/// clears the flag.
		/// </summary>
		private void Grid_MouseMove(object sender, MouseEventArgs e)
		{
			if(isMouseDown)
			{
				isMouseDown = false;
				Window mainWindow = Window.GetWindow(this);
				mainWindow.WindowState = WindowState.Normal;
			}
		}

		private void BtnBack_Click(object sender, RoutedEventArgs e)
		{
			// Returns to the session list and hides the back button.
			Menu.NavigateTo(PageType.SessionList, true, 1.0);
			SetBackButtonVisible(false);
		}

		public static void SetBackButtonVisible(bool visible)
		{
			_instance.BtnBack.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
		}

		private void BtnBack_MouseEnter(object sender, MouseEventArgs e)
		{
			var imgBrush = new ImageBrush();
			imgBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OBVIRIO Launcher;component/Images/back-icon-glow.png"));
			BtnBack.Background = imgBrush;
		}

		private void BtnBack_MouseLeave(object sender, MouseEventArgs e)
		{
			var imgBrush = new ImageBrush();
			imgBrush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/OBVIRIO Launcher;component/Images/back-icon.png"));
			BtnBack.Background = imgBrush;
		}
	}
}
