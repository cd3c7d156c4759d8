/*
 * Asks the API for the current launcher version and reports whether it is newer than App.Version.
 * StartUpdate downloads the launcher MSI while a progress notification shows. It then offers a
 * dialog whose submit button starts the installer and shuts the application down.
 */
using FenreVo.Components;
using FenreVo.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace FenreVo
{
    public class LauncherInstaller
    {
        public static async Task<bool> IsUpdateAvailable ()
        {
            try
            {
                var res = await Api.Get<LauncherInfo>("launcher");
                
                // For example, App.Version 1.2.0 compared with a server version of 1.3.0 gives a
                // negative result, so an update is reported. A malformed version string throws and
                // ends in the catch, which returns false.
                if (res.Status == 200 && App.Version.CompareTo(new Version(res.JsonObject.Version)) < 0)
                {
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                Logger.Log("Launcher update check failed");

                return false;
            }
        }

        public static async Task StartUpdate ()
        {
            var notification = Notifications.Show(NotificationType.Progress, "Launcher Update", "Ein Update für den Launcher wird heruntergeladen.");

            var file = App.DownloadPath + @"\Launcher.msi";
            await Task.Delay(500);

            // Progress values from the download are passed straight to the notification.
            bool success = await Helper.DownloadFile(App.ApiUrl + @"\download\launcher", file, new Action<double>(progress =>
            {
                notification.SetProgress(progress);
            }));

            await Task.Delay(3500);

            // When the download fails, no dialog appears and the method simply returns.
            if (success)
            {
                var dialog = new Dialog("Update bereit zur Installation", "Klicken Sie auf \"Installieren\" um mit der Installation zu beginnen.")
                {
                    SubmitButton =
                    {
                        Content = "Installieren",
                    }
                };

                dialog.OnSubmit += (s, e) =>
                {
                    // UseShellExecute lets Windows open the .msi through its registered handler.
                    // The application then shuts down.
                    Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                    System.Windows.Application.Current.Shutdown();
                };
                dialog.Show();
            }
        }
    }
}
