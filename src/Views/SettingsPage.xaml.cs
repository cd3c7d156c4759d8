/*
 * Lets the user edit a display name and a location, log in with email and password, and save these
 * values to App.ClientInfo. On load the inputs are filled from the stored values, a stored token
 * is checked against the user endpoint, and only then are the sanitising TextChanged handlers and
 * 24-character limits attached. Login and save buttons are drawn elements that get hover shadow
 * animations and a darker pressed color; the login flow writes or clears the stored token and
 * email depending on the response.
 */
using FenreVo.Components;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace FenreVo.Views
{
    public partial class SettingsPage : UserControl
    {
        /// <summary>
        /// Set only by its initializer here; every login-button handler checks it before doing
        /// anything.
        /// </summary>
        private bool loginButtonActive = true;

        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored values are put into the inputs before the TextChanged handlers are attached, so
        /// they are shown without being sanitised.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(App.ClientInfo.UserName))
                InputUsername.Text = App.ClientInfo.UserName;
            if (!string.IsNullOrEmpty(App.ClientInfo.Location))
                InputLocation.Text = App.ClientInfo.Location;
            if (!string.IsNullOrEmpty(App.ClientInfo.Email))
                InputEmail.Text = App.ClientInfo.Email;

            if (!string.IsNullOrEmpty(App.ClientInfo.Jwt))
            {
                // Any status other than 200 counts as an expired login: the check mark is hidden
                // and the stored token is cleared and saved.
                var result = await Api.Get<Auth>("user", App.ClientInfo.Jwt);

                // login still valid
                if (result.Status == 200)
                {
                    ImgAccountCheck.Visibility = Visibility.Visible;
                }

                // something went wrong
                else
                {
                    ImgAccountCheck.Visibility = Visibility.Collapsed;
                    App.ClientInfo.Jwt = string.Empty;
                    App.SaveClientInfo();
                }
            }

            // These run only after the token check above has finished, since the method awaits it
            // first.
            InputUsername.textBox.TextChanged += UsernameTextBox_TextChanged;
            InputUsername.textBox.MaxLength = 24;
            InputLocation.textBox.TextChanged += LocationTextBox_TextChanged;
            InputLocation.textBox.MaxLength = 24;
        }

        /// <summary>
        /// Collapses runs of two or more whitespace characters into one space, trims leading
        /// spaces, then removes anything but ASCII letters, digits and spaces: "  ab!  c" becomes
        /// "ab! c", then "ab c". A single tab passes the first step and is removed by the second;
        /// umlauts are removed as well.
        /// </summary>
        private void LocationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputLocation.textBox.Text = new Regex(@"\s\s+").Replace(InputLocation.textBox.Text, " ").TrimStart(' ');
            InputLocation.textBox.Text = new Regex("[^a-zA-Z0-9 ]").Replace(InputLocation.textBox.Text, "");
            // Replacing Text resets the caret, so it is put back at the end; an edit in the middle
            // of the text therefore moves the cursor to the end.
            InputLocation.textBox.CaretIndex = InputLocation.textBox.Text.Length;    // move cursor to end
        }

        private void UsernameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputUsername.textBox.Text = new Regex(@"\s\s+").Replace(InputUsername.textBox.Text, " ").TrimStart(' ');
            InputUsername.textBox.Text = new Regex("[^a-zA-Z0-9 ]").Replace(InputUsername.textBox.Text, "");
            InputUsername.textBox.CaretIndex = InputUsername.textBox.Text.Length;    // move cursor to end
        }

        /// <summary>
        /// Grows the shadow's blur from 15 to 20 over 0.1 s; Begin(this) looks up the target name
        /// in this control's names.
        /// </summary>
        private void LoginButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (loginButtonActive)
            {
                var d = new DoubleAnimation();
                d.From = 15;
                d.To = 20;
                d.Duration = TimeSpan.FromSeconds(0.1);

                Storyboard.SetTargetName(d, "LoginButtonShadow");
                Storyboard.SetTargetProperty(d, new PropertyPath(DropShadowEffect.BlurRadiusProperty));

                var storyboard = new Storyboard
                {
                    Children = { d }
                };
                storyboard.Begin(this);
            }
        }

        /// <summary>
        /// Shrinks the blur back from 20 to 15, a little slower than it grew.
        /// </summary>
        private void LoginButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (loginButtonActive)
            {
                var d = new DoubleAnimation();
                d.From = 20;
                d.To = 15;
                d.Duration = TimeSpan.FromSeconds(0.2);

                Storyboard.SetTargetName(d, "LoginButtonShadow");
                Storyboard.SetTargetProperty(d, new PropertyPath(DropShadowEffect.BlurRadiusProperty));

                var storyboard = new Storyboard
                {
                    Children = { d }
                };
                storyboard.Begin(this);
            }
        }

        /// <summary>
        /// Darker color while pressed; MouseUp puts back the normal color.
        /// </summary>
        private void LoginButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (loginButtonActive)
            {
                LoginButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF007ED2"));
            }
        }

        private async void LoginButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (loginButtonActive)
            {
                LoginButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0099FF"));

                // Empty email or password stops here, and the stored token stays as it was.
                if (string.IsNullOrEmpty(InputEmail.Text) || string.IsNullOrEmpty(InputPw.Password))
                {
                    Notifications.Show(NotificationType.Warning, "Login fehlgeschlagen", "Bitte geben Sie eine Email-Adresse und ein Passwort an.", 8);
                    return;
                }

                // The check mark is hidden while the request runs and comes back only on success.
                ImgAccountCheck.Visibility = Visibility.Collapsed;

                var result = await Api.Post<Auth>("login", new { email = InputEmail.Text, password = InputPw.Password });
                if (result.Status == 200)
                {
                    var auth = result.JsonObject;
                    // The email is stored only together with a token that was returned for it.
                    App.ClientInfo.Jwt = auth.Jwt;
                    App.ClientInfo.Email = InputEmail.Text;
                    App.SaveClientInfo();

                    Notifications.Show(NotificationType.Check, "Login erfolgreich", "Sie wurden erfolgreich eingeloggt.", 8);
                    ImgAccountCheck.Visibility = Visibility.Visible;

                }
                else if (result.Status == 403)
                {
                    // A 403 means wrong credentials, so both the stored token and the stored email
                    // are cleared.
                    Notifications.Show(NotificationType.Error, "Login fehlgeschlagen", "Die Email-Adresse oder das Passwort ist falsch.", 8);

                    ImgAccountCheck.Visibility = Visibility.Collapsed;
                    App.ClientInfo.Jwt = string.Empty;
                    App.ClientInfo.Email = string.Empty;
                    App.SaveClientInfo();
                }
                else
                {
                    // Other statuses leave the stored token and email unchanged.
                    Notifications.Show(NotificationType.Error, "Login Fehler", "Bei der Anmeldung ist ein unerwarteter Fehler aufgetreten. Bitte versuchen Sie es erneut.", 8);
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the username handler is removed here.
            InputUsername.textBox.TextChanged -= UsernameTextBox_TextChanged;
        }

        /// <summary>
        /// Same hover and press behaviour as the login button, but always active.
        /// </summary>
        private void SaveButton_MouseEnter(object sender, MouseEventArgs e)
        {
            var d = new DoubleAnimation();
            d.From = 15;
            d.To = 20;
            d.Duration = TimeSpan.FromSeconds(0.1);

            Storyboard.SetTargetName(d, "SaveButtonShadow");
            Storyboard.SetTargetProperty(d, new PropertyPath(DropShadowEffect.BlurRadiusProperty));

            var storyboard = new Storyboard
            {
                Children = { d }
            };
            storyboard.Begin(this);
        }

        private void SaveButton_MouseLeave(object sender, MouseEventArgs e)
        {
            var d = new DoubleAnimation();
            d.From = 20;
            d.To = 15;
            d.Duration = TimeSpan.FromSeconds(0.2);

            Storyboard.SetTargetName(d, "SaveButtonShadow");
            Storyboard.SetTargetProperty(d, new PropertyPath(DropShadowEffect.BlurRadiusProperty));

            var storyboard = new Storyboard
            {
                Children = { d }
            };
            storyboard.Begin(this);
        }

        private void SaveButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SaveButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF007ED2"));
        }

        private void SaveButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SaveButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0099FF"));

            // Takes whatever the sanitised text boxes hold, empty text included; the email field
            // is stored only by a successful login.
            App.ClientInfo.UserName = InputUsername.textBox.Text;
            App.ClientInfo.Location = InputLocation.textBox.Text;
            App.SaveClientInfo();

            Notifications.Show(NotificationType.Check, "Erfolgreich", "Einstellungen wurden gespeichert.", 5);
        }

        private void ButtonAccount_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the account panel between shown and collapsed.
            AccountPanel.Visibility = AccountPanel.Visibility == Visibility.Visible
                ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
