/*
 * Wraps a TextBox with a placeholder label and a bottom line whose color animates on focus. The
 * inner box's Text is bound two-way in XAML to this control's Text and updates on every keystroke.
 * Setting Text from outside therefore also fills the box and fires TextChanged, which keeps the
 * placeholder in step.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace FenreVo.Components
{
    /// <summary>
    /// Interaction logic for CustomTextBox.xaml
    /// </summary>
    public partial class CustomTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomTextBox));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty PlaceholderProperty =
          DependencyProperty.Register("Placeholder", typeof(string), typeof(CustomTextBox));
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// Taken from the XAML rectangle after InitializeComponent; the focus handlers animate this
        /// instance's Color.
        /// </summary>
        private SolidColorBrush BottomBrush;
        /// <summary>
        /// The unfocused color, read once at construction and restored when focus leaves.
        /// </summary>
        private Color BottomColor;
        private Color BottomFocusColor = (Color)ColorConverter.ConvertFromString("#FF0099FF");

        public CustomTextBox()
        {
            
            InitializeComponent();
            BottomBrush = (SolidColorBrush)BottomLine.Fill;
            BottomColor = BottomBrush.Color;
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Hidden keeps the label's layout space, so the control does not change size when text
            // appears or is cleared.
            if (textBox.Text.Length > 0)
            {
                placeholder.Visibility = Visibility.Hidden;
            } else
            {
                placeholder.Visibility = Visibility.Visible;
            }
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ColorAnimation animation = new ColorAnimation();
            // From uses the brush's current, possibly mid-animation, color, so a quick focus
            // change continues smoothly instead of jumping; the new animation replaces the old
            // one.
            animation.From = BottomBrush.Color;
            animation.To = BottomFocusColor;
            animation.Duration = TimeSpan.FromSeconds(0.2);
            BottomBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ColorAnimation animation = new ColorAnimation();
            animation.From = BottomBrush.Color;
            animation.To = BottomColor;
            animation.Duration = TimeSpan.FromSeconds(0.2);
            BottomBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }
    }
}
