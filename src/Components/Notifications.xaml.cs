/*
 * Keeps a static host for notification cards so any code can raise one through Show. Cards raised
 * before a host exists are queued and added when it loads. Once it exists, each new card first
 * trims the oldest removable card if the panel already holds more than three.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;

namespace FenreVo.Components
{
    public partial class Notifications : UserControl
    {
        /// <summary>
        /// Set by the constructor; the most recently created host wins.
        /// </summary>
        public static Notifications Instance;
        private static Queue<NotificationCard> queue = new Queue<NotificationCard>();

        public Notifications()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Returns null while no host exists, so a queued card cannot be updated through the
        /// result.
        /// </summary>
        public static NotificationCard Show(NotificationType type, string title, string text)
        {
            NotificationCard notification = new NotificationCard(title, text, type);

            if (Instance == null)
            {
                queue.Enqueue(notification);
                return null;
            }

            RemoveOverflow();
            Instance.stackPanel.Children.Add(notification);

            return notification;
        }

        /// <summary>
        /// Timed variant without a close button, built on the host's Dispatcher so it can be called
        /// from any thread, and removed after durationSeconds; unlike the other overload it needs
        /// Instance to be set.
        /// </summary>
        public static async void Show(NotificationType type, string title, string text, double durationSeconds)
        {
            await Instance.Dispatcher.BeginInvoke(new Action(async () =>
            {
                RemoveOverflow();
                NotificationCard notification = new NotificationCard(title, text, type);
                notification.CloseButton.Visibility = Visibility.Hidden;
                Instance.stackPanel.Children.Add(notification);

                await Task.Delay(TimeSpan.FromSeconds(durationSeconds));
                notification?.Remove();
            }));
        }

        private static void RemoveOverflow()
        {
            // With four or more children, the first (oldest) card that is neither leaving nor a
            // Progress card is removed; cards still fading out count toward the total.
            if (Instance.stackPanel.Children.Count > 3)
            {
                NotificationCard card = Instance.stackPanel.Children.OfType<NotificationCard>().Where(c => !c.IsRemoving && c.Type != NotificationType.Progress).FirstOrDefault();
                card?.Remove();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            while (queue.Count > 0)
            {
                Instance.stackPanel.Children.Add(queue.Dequeue());
            }
        }
    }
}
