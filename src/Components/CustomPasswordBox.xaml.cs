/*
 * Wraps a PasswordBox with a placeholder label and a bottom line whose color animates on focus.
 * The inner box's Password is not bindable, so each change is copied into this control's Password
 * dependency property, where outside code can read or bind it. Nothing here copies a value back
 * into the box.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace FenreVo.Components
{
    /// <summary>
    /// Interaction logic for CustomPasswordBox.xaml
    /// </summary>
    public partial class CustomPasswordBox : UserControl
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(CustomPasswordBox));
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly DependencyProperty PlaceholderProperty =
          DependencyProperty.Register("Placeholder", typeof(string), typeof(CustomPasswordBox));
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// Cached after InitializeComponent; the focus handlers animate this brush's Color, so it
        /// must be the same instance the XAML rectangle draws with.
        /// </summary>
        private SolidColorBrush BottomBrush;
        private Color BottomColor;
        private Color BottomFocusColor = (Color)ColorConverter.ConvertFromString("#FF0099FF");


        public CustomPasswordBox()
        {
            InitializeComponent();
            BottomBrush = (SolidColorBrush)BottomLine.Fill;
            BottomColor = BottomBrush.Color;
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the label's layout space, so the control does not
            // resize when typing starts.
            if (passwordBox.Password.Length > 0)
            {
                placeholder.Visibility = Visibility.Hidden;
            }
            else
            {
                placeholder.Visibility = Visibility.Visible;
            }
            Password = passwordBox.Password;
        }

        private void passwordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ColorAnimation animation = new ColorAnimation();
            // Starting From at the brush's current, possibly mid-animation, color means quickly
            // moving focus in and out causes no jump; BeginAnimation replaces the running
            // animation.
            animation.From = BottomBrush.Color;
            animation.To = BottomFocusColor;
            animation.Duration = TimeSpan.FromSeconds(0.2);
            BottomBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }

        private void passwordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ColorAnimation animation = new ColorAnimation();
            animation.From = BottomBrush.Color;
            animation.To = BottomColor;
            animation.Duration = TimeSpan.FromSeconds(0.2);
            BottomBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }
    }
}
