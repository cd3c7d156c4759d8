/*
 * A page showing one app's header, description, logo, background, and a loading bar with a start
 * button. Load binds the page to the app's shared state from OBVIRIOApps.States. It subscribes to
 * install, progress and running changes, which refresh the bar and button, and Unloaded detaches
 * those handlers. When the page loads, the header bar slides in from the left after a short delay.
 * The start button closes the app if it is running and starts it otherwise.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace FenreVo.Components
{
	/// <summary>
	/// Interaction logic for SessionPage.xaml
	/// </summary>
	public partial class SessionPage : UserControl
	{
		public SessionPage()
		{
			InitializeComponent();
			Loaded += SessionPage_Loaded;

			Logo.Source = null;
			BackgroundImage.Source = null;
		}

		public SessionPage(string header, string subHeader, ImageSource logo, ImageSource background, string infoText, bool showGuestbook = false)
		{
			InitializeComponent();
			SessionHeader.SessionHeader = header;
			SessionHeader.SessionSubHeader = subHeader;
			Infobox.Text = infoText;
			Logo.Source = logo;
			BackgroundImage.Source = background;
			Loaded += SessionPage_Loaded;
			Guestbook.Visibility = showGuestbook ? Visibility.Visible : Visibility.Collapsed;
			Infobox.SetValue(Grid.ColumnSpanProperty, showGuestbook ? 1 : 3);
		}

		private void SessionPage_Loaded(object sender, RoutedEventArgs e)
		{
			// The bar is moved off-screen right away, so it does not sit at its resting place
			// during the 200 ms delay.
			SessionHeaderBarTransform.X = -700.0;

			var animation = new DoubleAnimation()
			{
				From = -700.0,
				To = 0.0,
				Duration = TimeSpan.FromSeconds(0.75),
				EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut },
			};

			Storyboard.SetTargetName(animation, "SessionHeaderBarTransform");
			Storyboard.SetTargetProperty(animation, new PropertyPath(TranslateTransform.XProperty));

			var animSb = new Storyboard();
			animSb.Children.Add(animation);

			// The delay's continuation runs off the UI thread, so the storyboard is started
			// through the dispatcher.
			Task.Delay(200).ContinueWith((t) =>
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					animSb.Begin(this);
				});
			});
		}

		private OBVIRIOApp app;
		private OBVIRIOAppState state;
		public async void Load(OBVIRIOApp app)
		{
			this.app = app;
			state = OBVIRIOApps.States[this.app._Id];
			state.InstallStateChanged += onInstallStateChanged;
			state.ProgressChanged += onProgressChanged;
			state.RunningChanged += onRunningChanged;

			// Initial values are set without animation so the bar shows the current state at once;
			// later progress events animate.
			LoadingBar.SetBarVisible(state.InstallState == InstallState.Installing);
			LoadingBar.SetBarValue(state.Progress, false);
			updateStartButton();

			SessionHeader.SessionHeader = app.FriendlyName;
			SessionHeader.SessionSubHeader = app.Description;

			Infobox.Text = app.Content;
			// The callback passed in assigns any image it receives to the same target, so the
			// source can still change after this await returns.
			Logo.Source = await Assets.GetImage(app.LogoImage, updatedImage => Logo.Source = updatedImage);
			BackgroundImage.Source = await Assets.GetImage(app.BackgroundImage, updatedImage => BackgroundImage.Source = updatedImage);

			TitleBar.SetBackButtonVisible(true);


			bool showGuestbook = false;
			Guestbook.Visibility = showGuestbook ? Visibility.Visible : Visibility.Collapsed;
			Infobox.SetValue(Grid.ColumnSpanProperty, showGuestbook ? 1 : 3);

			LoadingBar.StartButtonClicked += LoadingBar_StartButtonClicked;
		}

		private void LoadingBar_StartButtonClicked(object sender, EventArgs e)
		{
			if(state.IsRunning)
				OBVIRIOApps.CloseCurrentApp();
			else
				OBVIRIOApps.Start(app);
		}

		private void onProgressChanged(object sender, double progress)
		{
			LoadingBar.SetBarValue(progress, true);
		}

		private void onRunningChanged(object sender, bool running)
		{
			updateStartButton();
		}

		private void onInstallStateChanged(object sender, InstallState e)
		{
			updateStartButton();
			LoadingBar.SetBarVisible(e == InstallState.Installing);
		}

		private void SessionPageName_Unloaded(object sender, RoutedEventArgs e)
		{
			TitleBar.SetBackButtonVisible(false);

			if(state != null)
			{
				state.InstallStateChanged -= onInstallStateChanged;
				state.ProgressChanged -= onProgressChanged;
				state.RunningChanged -= onRunningChanged;
			}
		}


		private void updateStartButton()
		{
			// Anything other than Ready, including None, counts as installing here, which keeps
			// the start button inactive.
			LoadingBar.SetStartButtonState(state.InstallState != InstallState.Ready, state.IsRunning);
		}
	}
}
