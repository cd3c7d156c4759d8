/*
 * Shows one SessionCard per stored app and keeps the list in step with the static OBVIRIOApps
 * AppAdded and AppRemoved events until the control unloads. An add form slides in over the list
 * when the add button is clicked and slides out after a session is added or the backdrop rectangle
 * is clicked; formVisible records which state it is in.
 */
using FenreVo.Components;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenreVo.Views
{
    public partial class SessionListPage : UserControl
    {
        /// <summary>
        /// The handlers are kept as fields so Unloaded can remove the very same delegate instances
        /// from the static events.
        /// </summary>
        private EventHandler<OBVIRIOApp> appAdded;
        private EventHandler<OBVIRIOApp> appRemoved;
        private bool formVisible = false;

        public SessionListPage()
        {
            InitializeComponent();

            foreach (var app in App.ClientInfo.Apps)
            {
                var card = new SessionCard();
                card.Load(app);
                SessionList.Children.Add(card);
            }

            appAdded = new EventHandler<OBVIRIOApp>(onAppAdded);
            appRemoved = new EventHandler<OBVIRIOApp>(onAppRemoved);
            OBVIRIOApps.AppAdded += appAdded;
            OBVIRIOApps.AppRemoved += appRemoved;

            SessionForm.OnSessionAdd += () =>
            {
                setFormVisible(false);
            };
        }

        private void onAppAdded(object? sender, OBVIRIOApp app)
        {
            var card = new SessionCard();
            card.Load(app);
            SessionList.Children.Add(card);
        }

        private void onAppRemoved(object? sender, OBVIRIOApp app)
        {
            foreach (var child in SessionList.Children)
            {
                // Cards are matched by _Id, so only the first card with that id is removed.
                if (child is SessionCard card && card.OBVIRIOApp._Id == app._Id)
                {
                    SessionList.Children.Remove(card);
                    // Leaving the loop right after Remove avoids iterating a collection that has
                    // just changed.
                    break;
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Without unsubscribing, the static events would keep this page alive and keep adding
            // cards to it.
            OBVIRIOApps.AppAdded -= appAdded;
            OBVIRIOApps.AppRemoved -= appRemoved;
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (App.IsOffline)
            {
                var dialog = new Dialog("Keine Internetverbindung", "Bitte überpüfen sie Ihre Internetverbindung.");
                dialog.Show();
                return;
            }

            // YProperty can only be animated on a TranslateTransform, so any other render
            // transform is replaced first.
            if (!(SessionForm.RenderTransform is TranslateTransform))
            {
                SessionForm.RenderTransform = new TranslateTransform();
            }

            setFormVisible(true);
        }

        private void Rectangle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (formVisible)
            {
                setFormVisible(false);
            }
        }
        /// <summary>
        /// The hide call passes the show call's numbers in reverse order; the add button is
        /// disabled while the form is shown, so a second click cannot start it again.
        /// </summary>
        private void setFormVisible(bool visible)
        {
            if (visible)
            {
                SessionForm.RenderTransform.BeginAnimation(TranslateTransform.YProperty, Helper.CreateDoubleAnimation(80, 3, 0.3));
                BtnAdd.BeginAnimation(Button.OpacityProperty, Helper.CreateDoubleAnimation(1, 0, 0.3));
                BtnAdd.IsEnabled = false;
            }
            else
            {
                SessionForm.RenderTransform.BeginAnimation(TranslateTransform.YProperty, Helper.CreateDoubleAnimation(3, 80, 0.3));
                BtnAdd.BeginAnimation(Button.OpacityProperty, Helper.CreateDoubleAnimation(0, 1, 0.3));
                BtnAdd.IsEnabled = true;
            }
            formVisible = visible;
        }
    }
}
