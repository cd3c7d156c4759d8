/*
 * Shows every open dialog in one overlay, reached through the static Instance set by the last
 * viewer constructed. Dialogs shown before any viewer exists wait in a static queue until it
 * loads. Show fades the overlay in. Hide shrinks and fades one dialog, removes it when its fade
 * ends, and fades the overlay out after the last dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace FenreVo.Components
{
    /// <summary>
    /// Interaction logic for DialogViewer.xaml
    /// </summary>
    public partial class DialogViewer : UserControl
    {
        public static DialogViewer Instance;
        private static List<Dialog> DialogQueue = new List<Dialog>();
        private static HashSet<Dialog> HidingDialogs = new HashSet<Dialog>();

        public DialogViewer()
        {
            InitializeComponent();
            this.Opacity = 0;
            this.Visibility = Visibility.Hidden;
            Instance = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Iterating a copy allows removal inside the loop; with Instance set, Show now adds
            // each dialog directly.
            foreach(Dialog dialog in DialogQueue.ToList()) {
                DialogQueue.Remove(dialog);
                Show(dialog);
            }
        }

        public static void Show(Dialog dialog)
        {
            if (Instance == null)
            {
                DialogQueue.Add(dialog);
                return;
            }

            Instance.DialogContainer.Children.Add(dialog);
            Instance.BeginAnimation(UserControl.OpacityProperty, null);
            Instance.Visibility = Visibility.Visible;

            DoubleAnimation opacityAnimation = Helper.CreateDoubleAnimation(0, 1, 0.25);
            Instance.BeginAnimation(UserControl.OpacityProperty, opacityAnimation);

        }

        public static void Hide(Dialog dialog)
        {
            DoubleAnimation scaleAnimation = Helper.CreateDoubleAnimation(1, 0.7, 0.25);
            DoubleAnimation opacityAnimation = Helper.CreateDoubleAnimation(1, 0, 0.25);

            dialog.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation);
            dialog.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation);

            HidingDialogs.Add(dialog);
            opacityAnimation.Completed += (s, f) =>
            {
                HidingDialogs.Remove(dialog);
                Instance.DialogContainer.Children.Remove(dialog);
            };
            dialog.BeginAnimation(UserControl.OpacityProperty, opacityAnimation);

            // Leaving dialogs are still children until their fades complete, so the overlay fades
            // out once every child is leaving.
            if (Instance.DialogContainer.Children.Count - HidingDialogs.Count == 0)
            {
                DoubleAnimation overlayAnimation = Helper.CreateDoubleAnimation(1, 0, 0.30);
                overlayAnimation.Completed += (s, f) =>
                {
                    // Hides the overlay only if no dialog remains, so a dialog shown while this
                    // fade ran stays visible.
                    if (Instance.DialogContainer.Children.Count == 0) Instance.Visibility = Visibility.Hidden;
                };
                Instance.BeginAnimation(UserControl.OpacityProperty, overlayAnimation);
            }
        }

    }
}
