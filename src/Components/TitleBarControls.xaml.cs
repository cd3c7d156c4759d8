/*
 * Window title bar with close, minimize and refresh buttons. Close and minimize swap their images
 * on hover, and the refresh button is shown only while the app is offline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FenreVo.Components
{
    public partial class TitleBarControls : UserControl
    {
        public TitleBarControls()
        {
            this.InitializeComponent();

            // Sets the initial visibility here, then keeps it in sync through the OfflineChanged
            // handler.
            this.RefreshButton.Visibility = App.IsOffline ? Visibility.Visible : Visibility.Collapsed;
            App.OfflineChanged += this.offlineChanged;
        }

        void offlineChanged(object sender, EventArgs e)
        {
            this.RefreshButton.Visibility = App.IsOffline ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CloseButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.CloseButton.Source = new BitmapImage(new Uri("/Images/_ionicons_svg_md-closeH.png", UriKind.Relative));
        }

        private void CloseButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.CloseButton.Source = new BitmapImage(new Uri("/Images/_ionicons_svg_md-close.png", UriKind.Relative));
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this window.
            Application.Current.Shutdown();
        }

        private void MinimizeButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.MinimizeButton.Source = new BitmapImage(new Uri("/Images/_ionicons_svg_md-removeH.png", UriKind.Relative));
        }

        private void MinimizeButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            this.MinimizeButton.Source = new BitmapImage(new Uri("/Images/_ionicons_svg_md-remove.png", UriKind.Relative));
        }

        private void MinimizeButton_OnClick(object sender, MouseButtonEventArgs e)
        {
            // Minimizes the first window in the application's window collection.
            Application.Current.Windows[0].WindowState = WindowState.Minimized;
        }

        private async void RefreshButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The online status is checked again first; the app list is refreshed only if it is
            // now online.
            await App.UpdateOnlineStatus();

            if (!App.IsOffline)
            {
                OBVIRIOApps.Refresh();
            }
        }
    }
}
