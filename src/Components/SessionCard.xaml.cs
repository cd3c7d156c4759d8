/*
 * Shows one app as a card with its title, description and header image, plus a thin progress bar
 * strip that slides open while the app installs. Load stores the app and looks up its shared state
 * object from OBVIRIOApps.States by id, then subscribes to that object's install-state and
 * progress events; Unloaded detaches them again. The state field is only set in Load, so the
 * Loaded, Unloaded and delete handlers rely on Load having run first. Hovering zooms the
 * background and reveals the delete button, a click elsewhere opens the session page, and the
 * card's height tracks its width at a 979:300 ratio.
 */
using FenreVo.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FenreVo.Components
{
    public partial class SessionCard : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local first, so a subscriber detaching between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public OBVIRIOApp OBVIRIOApp { get; private set; }

        private OBVIRIOAppState state;

        public SessionCard()
        {
            this.InitializeComponent();

            // Starts with the bar collapsed and without animation; Load or Loaded opens it again
            // only if an install is already running.
            this.setInstalling(false, false);
        }

        public async void Load(OBVIRIOApp app)
        {
            this.OBVIRIOApp = app;
            // This same state object raises the events subscribed below, so every card for one id
            // follows the same install.
            this.state = OBVIRIOApps.States[this.OBVIRIOApp._Id];

            this.state.InstallStateChanged += this.onInstallStateChanged;
            this.state.ProgressChanged += this.onProgressChanged;

            this.Title.Text = app.FriendlyName;
            this.Text.Text = app.Description;

            if (this.state.InstallState ==  InstallState.Installing)
            {
                this.setInstalling(true, false);
            }

            // GetImage is awaited for the first image, and its callback assigns any image it is
            // passed later, replacing the brush image after the card is shown.
            this.BackgroundBrush.ImageSource = await Assets.GetImage(app.HeaderImage, updatedImage =>
            {
                this.BackgroundBrush.ImageSource = updatedImage;
            });

            // With no image, the border gets a dark gray fill of RGB 25,25,25.
            if (this.BackgroundBrush.ImageSource == null)
            {
                this.OuterBorder.Background = new SolidColorBrush(Color.FromRgb(25,25,25));
            }
        }

        private void onProgressChanged(object sender, double progress)
        {
            // Progress is used as a fraction of the container width: 0.5 on a 400 pixel container
            // animates the bar to 200.
            this.setProgress(progress, true);
        }

        private void onInstallStateChanged(object sender, InstallState e)
        {
            // Any state other than Installing closes the bar.
            this.setInstalling(e ==  InstallState.Installing, true);
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the bar to zero width, then restores the current progress without animation
            // when an install is already running, so a card created mid-install shows the right
            // width.
            this.setProgress(0, false);

            if (this.state.InstallState == InstallState.Installing)
            {
                this.setInstalling(true, false);
                this.setProgress(this.state.Progress, false);
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.scaleBackground(1.1, 0.3);
            this.DeleteButton.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.scaleBackground(1, 0.3);
            this.DeleteButton.Visibility = Visibility.Collapsed;
        }

        private void scaleBackground(double value, double time)
        {
            // The transform is created on the first hover and reused, centred at 0.5, 0.5 so the
            // zoom grows from the middle.
            ScaleTransform transform = this.BackgroundBrush.RelativeTransform as ScaleTransform;

            if (transform == null)
            {
                transform = new ScaleTransform(1, 1, 0.5, 0.5);
                this.BackgroundBrush.RelativeTransform = transform;
            }

            // Starting from the current ScaleX lets an interrupted hover continue smoothly, and
            // using one animation for both axes keeps the image's proportions.
            var animation = Helper.CreateDoubleAnimation(transform.ScaleX, value, time);
            transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
        }

        private void setProgress(double value, bool animate)
        {
            if (animate)
            {
                var animation = Helper.CreateDoubleAnimation(this.Bar.Width, this.BarContainer.ActualWidth * value, 0.5);
                this.Bar.BeginAnimation(FrameworkElement.WidthProperty, animation);
            }
            else
            {
                // Before the first layout pass ActualWidth is 0, which would give a zero-width
                // bar, so a layout pass is forced first.
                if (this.BarContainer.ActualWidth == 0)
                {
                    this.BarContainer.UpdateLayout();
                }

                this.Bar.Width = this.BarContainer.ActualWidth * value;
            }
        }

        /// <summary>
        /// Read by the Completed handler below to decide, at the end of the animation, whether to
        /// hide the bar.
        /// </summary>
        private bool isInstalling = true;

        private void setInstalling(bool installing, bool animate)
        {
            this.isInstalling = installing;

            // 1 opens the strip to height 9 with top margin 38; 0 shrinks both to 0.
            var value = installing ? 1 : 0;

            if (animate)
            {
                // The strip is made visible before it grows so the opening can be seen; hiding
                // waits until the closing animation has finished.
                if (installing == true)
                {
                    this.BarContainer.Visibility = Visibility.Visible;
                }

                DoubleAnimation heightAnimation = new DoubleAnimation();
                heightAnimation.From = this.BarContainer.Height;
                heightAnimation.To = 9 * value;
                heightAnimation.Duration = TimeSpan.FromSeconds(0.25);
                heightAnimation.EasingFunction = new SineEase();

                ThicknessAnimation marginAnimation = new ThicknessAnimation();
                marginAnimation.From = new Thickness(0, this.BarContainer.Margin.Top, 0, 0);
                marginAnimation.To = new Thickness(0, 38 * value, 0, 0);
                marginAnimation.Duration = TimeSpan.FromSeconds(0.25);
                marginAnimation.EasingFunction = new SineEase();
                // Checks the field rather than the argument, so if installing starts again during
                // the 0.25 second close, the bar is not collapsed.
                marginAnimation.Completed += (s, e) =>
                {
                    if (!this.isInstalling)
                    {
                        this.BarContainer.Visibility = Visibility.Collapsed;
                    }
                };

                this.BarContainer.BeginAnimation(FrameworkElement.MarginProperty, marginAnimation);
                this.BarContainer.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
            } else
            {
                this.BarContainer.Visibility = this.isInstalling ? Visibility.Visible : Visibility.Collapsed;
                this.BarContainer.Margin = new Thickness(0, 38 * value, 0, 0);
                this.BarContainer.Height = 9 * value;
            }
        }

        void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the delete button, or while a navigation is in progress, do not open the
            // page.
            if (!this.DeleteButton.IsMouseOver && !Menu.IsNavigating)
            {
                var page = Menu.NavigateTo(PageType.Session) as SessionPage;
                page.Load(this.OBVIRIOApp);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching keeps the shared state from holding this card and updating it after it is
            // removed.
            this.state.InstallStateChanged -= this.onInstallStateChanged;
            this.state.ProgressChanged -= this.onProgressChanged;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the 979:300 aspect: a width of 489.5 gives a height of 150.
            var ratio = this.ActualWidth / 979;
            this.Height = 300 * ratio;
        }

        private void DeleteButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An app that is still running cannot be deleted; only an information dialog is shown.
            if (this.state.IsRunning)
            {
                var dialog = new Dialog("OBVIRIO App wird noch ausgeführt", "Bitte schließen Sie die OBVIRIO App und versuchen Sie es erneut.");
                dialog.Show();
            }
            else
            {
                var dialog = new Dialog("OBVIRIO App löschen", $"Möchten Sie '{this.Title.Text}' wirklich löschen?");

                dialog.AbortButton.Visibility = Visibility.Visible;
                dialog.SubmitButton.Content = "Löschen";

                // Deletion happens only if the user confirms in this dialog.
                dialog.OnSubmit += (s, args) =>
                {
                    OBVIRIOApps.Delete(this.OBVIRIOApp._Id);
                };

                dialog.Show();
            }
        }
    }
}
