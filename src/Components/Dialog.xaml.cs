/*
 * A modal message panel that animates in when constructed and is shown and removed through the
 * static DialogViewer. Submit raises OnSubmit and then hides unless HideOnSubmit is false. Cancel
 * raises OnCancel and always hides, though its button starts hidden.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace FenreVo.Components
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog : UserControl
    {
        public EventHandler OnSubmit;
        public EventHandler OnCancel;
        public bool HideOnSubmit = true;

        public Dialog()
        {
            InitializeComponent();

            AbortButton.Visibility = Visibility.Hidden;

            // Hide in DialogViewer animates ScaleX and ScaleY on this transform, so a
            // ScaleTransform must be in place.
            if (!(this.RenderTransform is ScaleTransform))
            {
                this.RenderTransform = new ScaleTransform(1, 1);
            }

            // The entrance animation starts here, at construction, not when Show adds the dialog
            // to the viewer.
            DoubleAnimation scaleAnimation = Helper.CreateDoubleAnimation(0.7, 1, 0.30);
            DoubleAnimation opacityAnimation = Helper.CreateDoubleAnimation(0.0, 1, 0.30);

            this.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation);
            this.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation);
            this.BeginAnimation(UserControl.OpacityProperty, opacityAnimation);
        }

        public void Show()
        {
            DialogViewer.Show(this);
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so Title and Text exist before they
        /// are set.
        /// </summary>
        public Dialog(string title, string text) : this()
        {
            Title.Text = title;
            Text.Text = text;
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            OnSubmit?.Invoke(this, EventArgs.Empty);
            if (HideOnSubmit) Hide();
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancel?.Invoke(this, EventArgs.Empty);
            Hide();
        }

        public void Hide()
        {
            DialogViewer.Hide(this);
        }
    }
}
