/*
 * Form for adding an app by id and password. Button_Click disables the button, awaits
 * OBVIRIOApps.TryAdd and, on success, shows a download notification that cannot be closed by hand,
 * stores it under the app id and calls OnSessionAdd. The notification is removed when that app's
 * state reaches Ready or when the app is removed. Failures show an eight-second warning, and the
 * Enter key runs the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenreVo.Components
{
    public partial class SessionForm : UserControl
    {
        public Action OnSessionAdd;

        public SessionForm()
        {
            this.InitializeComponent();

            // Subscribed once in the constructor to a static event, so the form gets every removal
            // for as long as it lives.
            OBVIRIOApps.AppRemoved += this.appRemoved;
        }

        private void appRemoved(object sender, OBVIRIOApp app)
        {
            // Iterates over a copy because entries are removed from the dictionary inside the
            // loop.
            foreach (var pair in this.notifications.ToList())
            {
                if (pair.Key == app._Id)
                {
                    pair.Value.Remove();
                    this.notifications.Remove(pair.Key);
                }
            }
        }

        Dictionary<string, NotificationCard> notifications = new Dictionary<string, NotificationCard>();

        async void Button_Click(object sender, RoutedEventArgs e)
        {
            this.BtnAdd.IsEnabled = false;

            // The id is trimmed, and a null Text stays null through the ?. operator.
            var result = await OBVIRIOApps.TryAdd(this.InputId.Text?.Trim(), this.InputPwd.Password);

            if (result.Success)
            {
                var app = result.AppState.OBVIRIOApp;
                var notification = Notifications.Show(NotificationType.Download, "OBVIRIO App wurde hinzugefügt", $"Die OBVIRIO App {app.FriendlyName} wird vorbereitet.");
                notification.CloseButton.Visibility = Visibility.Collapsed;

                result.AppState.InstallStateChanged += (s, state) =>
                {
                    if (state == InstallState.Ready)
                    {
                        notification.Remove();
                        this.notifications.Remove(app._Id);
                    }
                };

                this.InputId.Text = "";
                this.InputPwd.Password = "";

                this.OnSessionAdd();

                // Dictionary.Add throws if this id already has an entry.
                this.notifications.Add(app._Id, notification);
            }
            else
            {
                Notifications.Show(NotificationType.Warning, "Fehler", result.Error, 8);
            }

            // Re-enabled after both success and failure.
            this.BtnAdd.IsEnabled = true;
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter only acts while the button is enabled, so a second add cannot start while one
            // is pending.
            if (e.Key == Key.Return && this.BtnAdd.IsEnabled)
            {
                this.Button_Click(null, null);
            }
        }
    }
}
