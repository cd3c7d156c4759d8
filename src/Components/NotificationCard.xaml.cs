/*
 * Implements one notification card with a title, text, an icon and tint chosen by
 * NotificationType, and a progress bar for Progress cards. The constructor sets content and look;
 * the Loaded handler fades and scales the card in from zero. SetProgress and Remove run through
 * the card's Dispatcher, so background work can call them. Remove works in two stages: fade and
 * shrink, then collapse height and margin to zero before taking the card out of its parent
 * StackPanel, with IsRemoving blocking a second removal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenreVo.Components
{
    public partial class NotificationCard : UserControl
    {
        /// <summary>
        /// Read by Notifications so that overflow trimming skips Progress cards.
        /// </summary>
        public NotificationType Type;
        /// <summary>
        /// Set once removal starts and never cleared; overflow trimming skips cards where it is
        /// true.
        /// </summary>
        public bool IsRemoving { get; private set; }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(NotificationCard),
            new PropertyMetadata(null)
        );

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(NotificationCard),
            new PropertyMetadata(null)
        );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Pack URIs into the application's resources, created once and shared by all cards.
        /// </summary>
        private static BitmapImage infoIcon = new BitmapImage(new Uri("/OBVIRIO Launcher;component/Images/info-icon.png", UriKind.Relative));
        private static BitmapImage alertIcon = new BitmapImage(new Uri("/OBVIRIO Launcher;component/Images/alert-icon.png", UriKind.Relative));
        private static BitmapImage downloadIcon = new BitmapImage(new Uri("/OBVIRIO Launcher;component/Images/download-icon.png", UriKind.Relative));
        private static BitmapImage checkIcon = new BitmapImage(new Uri("/OBVIRIO Launcher;component/Images/check-icon.png", UriKind.Relative));

        /// <summary>
        /// Icon tints, parsed once and shared by all cards.
        /// </summary>
        private static Color infoColor = (Color)ColorConverter.ConvertFromString("White");
        private static Color warningColor = (Color)ColorConverter.ConvertFromString("#FFF5B14E");
        private static Color errorColor = (Color)ColorConverter.ConvertFromString("#FFF54E4E");
        private static Color downloadColor = (Color)ColorConverter.ConvertFromString("#FF0099FF");
        private static Color checkColor = (Color)ColorConverter.ConvertFromString("#0099FF");

        public NotificationCard(string title, string text, NotificationType type)
        {
            InitializeComponent();

            // The 15-unit top margin spaces stacked cards; Remove later animates it to zero so the
            // cards below close the gap smoothly.
            Margin = new Thickness(0, 15, 0, 0);

            Title = title;
            Text = text;
            Type = type;

            // Warning and Error share the alert icon and differ only by tint; Progress reuses the
            // download look but hides the close button and shows the bar, so only a call to Remove
            // dismisses it. An unmatched type keeps the XAML defaults.
            switch (type)
            {
                case NotificationType.Info:
                    IconTint.Color = infoColor;
                    ImageIcon.Source = infoIcon;
                    break;
                case NotificationType.Warning:
                    IconTint.Color = warningColor;
                    ImageIcon.Source = alertIcon;
                    break;
                case NotificationType.Error:
                    IconTint.Color = errorColor;
                    ImageIcon.Source = alertIcon;
                    break;
                case NotificationType.Download:
                    IconTint.Color = downloadColor;
                    ImageIcon.Source = downloadIcon;
                    break;
                case NotificationType.Progress:
                    IconTint.Color = downloadColor;
                    ImageIcon.Source = downloadIcon;

                    CloseButton.Visibility = Visibility.Hidden;
                    SetProgressVisible(true);

                    break;
                case NotificationType.Check:
                    IconTint.Color = checkColor;
                    ImageIcon.Source = checkIcon;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collapsed rather than hidden so the bar frees its space; the 25-unit bottom margin
        /// reserves room for the bar while it is shown.
        /// </summary>
        public void SetProgressVisible(bool isVisible)
        {
            BarContainer.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            ContentStackPanel.Margin = new Thickness(0, 0, 0, (isVisible ? 25 : 0));
        }

        public void SetProgress(double progress)
        {
            // Invoke runs synchronously on the UI thread, so a worker-thread caller waits until
            // the animation has started.
            Dispatcher.Invoke(() =>
            {
                // Before the first layout pass ActualWidth is 0, which would make every target
                // width 0; forcing a layout gives the real width.
                if (BarContainer.ActualWidth == 0)
                {
                    BarContainer.UpdateLayout();
                }

                DoubleAnimation anim = new DoubleAnimation();
                // Starting from the bar's current width keeps successive updates continuous;
                // progress is a fraction, e.g. 0.4 on a 300-wide container animates to 120.
                anim.From = Bar.Width;
                anim.To = progress * BarContainer.ActualWidth;
                anim.Duration = TimeSpan.FromSeconds(0.5);
                anim.EasingFunction = new SineEase();

                Bar.BeginAnimation(Border.WidthProperty, anim);
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Remove();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DoubleAnimation anim = new DoubleAnimation();
            anim.From = 0;
            anim.To = 1;
            anim.Duration = TimeSpan.FromSeconds(0.25);
            anim.EasingFunction = new SineEase();

            // The same 0-to-1 animation drives opacity and both scale axes, so the card grows as
            // it fades in.
            BeginAnimation(UserControl.OpacityProperty, anim);

            if (!(RenderTransform is ScaleTransform))
                RenderTransform = new ScaleTransform(0, 0, 0.5, 0.5);
            RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
            RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
        }

        public void Remove()
        {
            Dispatcher.Invoke(() =>
            {
                // Guards against a second removal, e.g. a click on the close button while overflow
                // trimming or a timer also removes the card.
                if (IsRemoving)
                    return;

                IsRemoving = true;

                DoubleAnimation anim = new DoubleAnimation();
                anim.From = 1;
                anim.To = 0;
                anim.Duration = TimeSpan.FromSeconds(0.25);
                anim.EasingFunction = new SineEase();

                // Captured now because the completion handlers need it; the card must sit directly
                // in a StackPanel, or this cast throws.
                StackPanel stackPanel = (StackPanel)Parent;
                // Second stage after the fade: height and margin shrink together so the cards
                // below slide up, and only after that is the card removed from the panel.
                anim.Completed += (s, e) =>
                {
                    ThicknessAnimation marginAnim = new ThicknessAnimation();
                    marginAnim.From = Margin;
                    marginAnim.To = new Thickness();
                    marginAnim.Duration = TimeSpan.FromSeconds(0.25);

                    // Starts from the rendered ActualHeight, since Height may be unset.
                    DoubleAnimation heightAnim = Helper.CreateDoubleAnimation(ActualHeight, 0, 0.25);
                    heightAnim.Completed += (s2, e2) =>
                    {
                        stackPanel.Children.Remove(this);
                    };

                    BeginAnimation(FrameworkElement.HeightProperty, heightAnim);
                    BeginAnimation(FrameworkElement.MarginProperty, marginAnim);
                };

                BeginAnimation(UserControl.OpacityProperty, anim);

                if (!(RenderTransform is ScaleTransform))
                    RenderTransform = new ScaleTransform(1, 1, 0.5, 0.5);
                RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
                RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
            });
        }
    }
}
