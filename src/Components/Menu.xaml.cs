/*
 * Hosts the side menu and drives page navigation through static state shared across the app. The
 * constructor records the single instance and the MenuButton children, and the Loaded handler
 * captures the owning MainWindow, so NavigateTo needs the menu to have loaded first. NavigateTo
 * builds the requested page and adds it to the window's PageView. It then moves the highlight to
 * the matching button and, unless transitions are off, slides the new page in while the old one
 * slides out and is removed once its animation completes.
 */
using FenreVo.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenreVo.Components
{
    public partial class Menu : UserControl
    {
        /// <summary>
        /// Set when a slide transition starts, and cleared when the outgoing page's animation
        /// completes.
        /// </summary>
        public static bool IsNavigating { get; private set; }
        public static UserControl CurrentPage { get; private set; }
        public static PageType CurrentPageType { get; private set; }

        /// <summary>
        /// Filled from ButtonList's children in the constructor; a child that is not a MenuButton
        /// is stored as null, which the lookup in SetSelectedButton tolerates through btn?.Page.
        /// </summary>
        private static List<MenuButton> buttons = new List<MenuButton>();
        public static MenuButton SelectedButton = null;

        private static Menu instance;
        private static MainWindow mainWindow;

        public Menu()
        {
            InitializeComponent();

            instance = this;

            foreach (UIElement element in ButtonList.Children)
            {
                buttons.Add(element as MenuButton);
            }

            // Shows only the first three version parts, e.g. "v1.4.2" for version 1.4.2.0.
            VersionText.Text = $"v{App.Version.Major}.{App.Version.Minor}.{App.Version.Build}";
            VersionText.Visibility = Visibility.Visible;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindow = Window.GetWindow(this) as MainWindow;
        }

        public static UserControl NavigateTo(PageType Page)
        {
            return NavigateTo(Page, true);
        }

        public static UserControl NavigateTo(PageType Page, bool UseTransition)
        {
            return NavigateTo(Page, UseTransition, 0);
        }

        public static UserControl NavigateTo(PageType Page, bool UseTransition, double TransitionDirection)
        {
            // Without a transition the current page is dropped at once; with one, PlayTransition
            // removes it after it has slid out.
            if (!UseTransition && CurrentPage != null)
                mainWindow.PageView.Children.Remove(CurrentPage);

            UserControl newPage = null;
            // Each navigation builds a fresh page, so page state is not kept between visits; an
            // unmatched type leaves newPage null and the call returns null without touching the
            // view.
            switch (Page)
            {
                case PageType.Home:
                    newPage = new HomePage();
                    break;
                case PageType.Guide:
                    newPage = new SessionPage("Einführung in OBVIRIO", "Eine Einführung in die Benutzung der OBVIRIO Anwendung",
                                              new BitmapImage(new Uri("../Images/torrerel.png", UriKind.Relative)),
                                              new BitmapImage(new Uri("../Images/vr-landing-page_hero.png", UriKind.Relative)),
                                              "In dieser Einführungs-Umgebung wird Ihnen die Benutzung der OBVIRIO Anwendung in VR und/oder am PC nähergebracht.\nDie Einführungsumgebung befindet sich aktuell noch im Bau. Sobald diese Umgebung verfügbar ist, wird der Launcher sie installieren.", false);
                    break;
                case PageType.Session:
                    newPage = new SessionPage();
                    break;
                case PageType.SessionList:
                    newPage = new SessionListPage();
                    break;
                case PageType.Settings:
                    newPage = new SettingsPage();
                    break;
                default:
                    break;
            }

            if (newPage != null)
            {
                mainWindow.PageView.Children.Add(newPage);

                // Captured before SetSelectedButton replaces SelectedButton, so the slide
                // direction can compare old and new positions.
                MenuButton previousButton = SelectedButton;
                MenuButton nextButton = SetSelectedButton(Page);

                // A nonzero explicit direction wins; otherwise the sign comes from button order.
                // Going from index 3 to index 1 gives 1, so the new page starts at X = -width
                // (left) and the old page leaves to +width (right).
                double direction = (Math.Abs(TransitionDirection) > 0) ? TransitionDirection :
                    (buttons.IndexOf(previousButton) > buttons.IndexOf(nextButton) ? 1 : -1);

                if (UseTransition)
                {
                    PlayTransition(newPage, CurrentPage, direction);
                }
                CurrentPage = newPage;
                CurrentPageType = Page;

                return newPage;
            }
            return null;
        }

        /// <summary>
        /// Fades the old highlight out over 0.2 s and the new one in over 0.4 s; a page with no
        /// button leaves the highlight unchanged and returns null.
        /// </summary>
        private static MenuButton SetSelectedButton(PageType Page)
        {
            MenuButton selected = buttons.Find(btn => btn?.Page == Page);
            if (selected != null)
            {
                if (SelectedButton != null)
                    SelectedButton.FadeTo(0, 0.2);

                SelectedButton = selected;
                selected.FadeTo(1, 0.4);
            }
            return selected;
        }

        /// <summary>
        /// Slides both pages horizontally by the PageView's current rendered width over 0.5 s with
        /// sine easing; direction 1 brings the new page in from the left and pushes the old one
        /// right, -1 does the reverse.
        /// </summary>
        private static void PlayTransition(UserControl elementIn, UserControl elementOut, double direction)
        {
            double pageWidth = mainWindow.PageView.RenderSize.Width;

            if (!(elementIn.RenderTransform is TranslateTransform))
                elementIn.RenderTransform = new TranslateTransform(-pageWidth * direction, 0);

            DoubleAnimation animationIn = new DoubleAnimation();
            animationIn.From = ((TranslateTransform)elementIn.RenderTransform).X;
            animationIn.To = 0;
            animationIn.Duration = TimeSpan.FromSeconds(0.5);
            animationIn.EasingFunction = new SineEase();

            // The start offset is already copied into From, so the animation runs on a new
            // transform.
            elementIn.RenderTransform = new TranslateTransform();
            ((TranslateTransform)elementIn.RenderTransform).BeginAnimation(TranslateTransform.XProperty, animationIn);

            IsNavigating = true;
            if (elementOut != null)
            {
                if (!(elementOut.RenderTransform is TranslateTransform))
                    elementOut.RenderTransform = new TranslateTransform(0, 0);

                // Cloned so the outgoing page shares duration and easing but gets its own From, To
                // and Completed handler.
                DoubleAnimation animationOut = animationIn.Clone();
                animationOut.From = ((TranslateTransform)elementOut.RenderTransform).X;
                animationOut.To = pageWidth * direction;
                animationOut.Completed += (s, e) =>
                {
                    // Keeps the page in the view if it has become the current page again.
                    if (CurrentPage != elementOut)
                        mainWindow.PageView.Children.Remove(elementOut);
                    IsNavigating = false;
                };

                elementOut.RenderTransform = new TranslateTransform();
                ((TranslateTransform)elementOut.RenderTransform).BeginAnimation(TranslateTransform.XProperty, animationOut);
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the shell open the web address in the default browser.
            Process.Start(new ProcessStartInfo("https://torrerel.de/") { UseShellExecute = true });
        }
    }
}
