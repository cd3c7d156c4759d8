/*
 * Runs the launcher's startup sequence and keeps process-wide state in static members.
 * Application_Startup hooks exception logging, applies -dev, loads client info, clears the
 * download cache and parses a launch URL. It then checks connectivity, a second instance, a remote
 * session, the stored token, a launcher update and prerequisites before setting IsReady and
 * refreshing the app list. ReadClientInfo and SaveClientInfo share one JSON file whose name
 * depends on IsDevelopment.
 */
using FenreVo.Components;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace FenreVo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static EventHandler ReadyChanged;
        public static EventHandler OfflineChanged;

        public static readonly string Path = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DownloadPath = Path + "Download-Cache";
        public static readonly string AppsPath = System.IO.Path.Combine(Path, "Apps");
        /// <summary>
        /// Swapped for the development endpoint at startup when -dev is passed; Assets and Helper
        /// read it at call time.
        /// </summary>
        public static string ApiUrl { get; private set; } = "https://obvirio.example/api";
        /// <summary>
        /// True if the application is ready to start OBVIRIO
        /// </summary>
        public static bool IsReady { get; private set; }
        /// <summary>
        /// True if the application was started with the -dev parameter
        /// </summary>
        public static bool IsDevelopment { get; private set; }
        /// <summary>
        /// True if the application has no connection to the internet
        /// </summary>
        public static bool IsOffline { get; private set; }
        /// <summary>
        /// Stores the OBVIRIO client information
        /// </summary>
        public static ClientInfo ClientInfo { get; private set; }
        /// <summary>
        /// The launch parameters provided in the obvirio:// URL
        /// </summary>
        public static LaunchParameters LaunchParameters { get; private set; }
        /// <summary>
        /// Launcher version
        /// </summary>
        public static readonly Version Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Async void event handler, so no caller awaits it. Each early return below leaves IsReady
        /// false and the app list unrefreshed.
        /// </summary>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // log first in application
            AppDomain.CurrentDomain.FirstChanceException += new EventHandler<FirstChanceExceptionEventArgs>
            (delegate (object source, FirstChanceExceptionEventArgs eventArgs)
            {
                // Runs for every thrown exception, even ones caught later, on any thread; logging
                // is posted to the UI dispatcher and skipped once Application.Current is gone.
                if (Application.Current is not null)
                    _ = Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Logger.Log(eventArgs.Exception.ToString());
                    }));
            });
            if (!Directory.Exists(DownloadPath)) Directory.CreateDirectory(DownloadPath);
            // Must precede ReadClientInfo, which picks the -dev or normal client info file from
            // IsDevelopment.
            if (Array.Exists(e.Args, arg => arg == "-dev"))
            {
                IsDevelopment = true;
                ApiUrl = "https://obvirio-dev.example/api";
            }
            ClientInfo = ReadClientInfo();
            deleteUnusedFiles(); // remove files from update/installation
            parseLaunchParameters(e.Args);
            Logger.Log("Version: " + Version.ToString());
            // init OBVIRIOApps handling
            OBVIRIOApps.Init();
            // update internet indicator
            await App.UpdateOnlineStatus();
            // Offline only shows a notice; startup continues and the token and update checks still
            // run.
            if (App.IsOffline)
            {
                Dialog dialog = new Dialog(Resources["NoInternet"].ToString(), Resources["CheckInternet"].ToString());
                dialog.Show();
            }
            // check client is already running
            if (System.Diagnostics.Process.GetProcessesByName("OBVIRIO Launcher").Length > 1)
            {
                // Reached when more than one process has this name; the current process is one of
                // them, so another instance is running.
                Dialog dialog = new Dialog("Anwendung läuft bereits", "Bitte beenden Sie die laufende Anwendung, bevor Sie OBVIRIO starten.");
                dialog.SubmitButton.Click += delegate
                {
                    Application.Current.Shutdown();
                };
                // The dialog appears after one second and its submit shuts the application down.
                await Task.Delay(1000);
                dialog.Show();
                return; // exit when already running
            }
            if (System.Windows.Forms.SystemInformation.TerminalServerSession)
            {
                new Dialog("Remote Verbindung erkannt", "Es wurde erkannt, dass Sie sich in einer Remote-Desktop Verbindung befinden.\nDies kann zu Problemen mit der Steuerung der Anwendung und dem Sprach-Chat führen.").Show();
            }

            // check JWT validity
            if (!string.IsNullOrEmpty(ClientInfo.Jwt))
            {
                var auth = await Api.Get<Auth>("user", ClientInfo.Jwt);
                // Only 400 and 401 discard the stored token and save the cleared value; other
                // statuses keep it.
                if (auth.Status == 401 || auth.Status == 400)
                {
                    ClientInfo.Jwt = string.Empty;
                    SaveClientInfo();
                }
            }

            if (await LauncherInstaller.IsUpdateAvailable())
            {
                // start update
                await LauncherInstaller.StartUpdate();
                return;
            }

            if (!PrereqInstaller.IsInstalled())
            {
                // installPrereqs completes only after an install attempt reports success.
                await installPrereqs();
            }

            // start selection screen
            IsReady = true;
            OBVIRIOApps.Refresh();
        }

        /// <summary>
        /// Shows a progress notification while PrereqInstaller runs. On failure a retry dialog
        /// appears, and its submit starts a new recursive attempt whose result completes this
        /// call's tcs. The returned task therefore waits through any number of retries and can only
        /// yield true.
        /// </summary>
        private static async Task<bool> installPrereqs()
        {
            TaskCompletionSource<bool> tcs = new();
            var notification = Notifications.Show(NotificationType.Progress, "OBVIRIO Installation", "OBVIRIO wird vorbereitet.");
            bool prereqsInstalled = await PrereqInstaller.Install((object o, double progress) =>
            {
                notification.SetProgress(progress);
            });
            // Keeps the finished progress bar visible for 2.5 seconds before showing the outcome.
            await Task.Delay(2500);
            notification.Remove();
            if (prereqsInstalled)
            {
                Notifications.Show(NotificationType.Check, "OBVIRIO Installation", "Die OBVIRIO Installation wurde erfolgreich abgeschlossen.", 8);
                tcs.SetResult(true);
            }
            else
            {
                var dialog = new Dialog(
                    "Installation fehlgeschlagen",
                    "Die OBVIRIO Installation wurde nicht vollständig abgeschlossen."
                );
                dialog.OnSubmit += async delegate
                {
                    tcs.SetResult(await installPrereqs());
                };
                dialog.SubmitButton.Content = "Erneut versuchen";
                dialog.Show();
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Deletes only top-level files in the download cache, not subfolders; the first failing
        /// delete ends the loop and is written to the console, not the log.
        /// </summary>
        private static void deleteUnusedFiles()
        {
            try
            {
                var files = Directory.EnumerateFiles(DownloadPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                    Logger.Log("Delete " + file);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>
        /// Reads ClientInfo.Json from the Launcher directory
        /// </summary>
        /// <returns>the stored instance if read was successful, a new one otherwise</returns>
        public static ClientInfo ReadClientInfo()
        {
            try
            {
                string clientinfoPath = Path + (IsDevelopment ? "//ClientInfo-dev.json" : "//ClientInfo.json");
                if (File.Exists(clientinfoPath))
                {
                    string jsonString = File.ReadAllText(clientinfoPath);
                    // A file holding the JSON literal null yields a fresh, unsaved instance.
                    return JsonConvert.DeserializeObject<ClientInfo>(jsonString) ?? new ClientInfo();
                }
                // With no file, a default instance is assigned, saved at once and returned; the
                // caller assigns the same object again.
                ClientInfo = new ClientInfo();
                SaveClientInfo();
                return ClientInfo;
            }
            catch (Exception e)
            {
                // Any read or parse failure returns an unsaved default and leaves the file as it
                // is.
                Logger.Log(e.Message);
                return new ClientInfo();
            }
        }

        /// <summary>
        /// Checks if there is a connection to the internet and updates IsOffline
        /// </summary>
        public static async Task UpdateOnlineStatus()
        {
            bool hasInternet = await Helper.HasInternet();
            // Fires OfflineChanged only on a flip: with IsOffline false and a failed ping,
            // !hasInternet is true, the two differ and IsOffline becomes true; equal results raise
            // nothing.
            if (IsOffline != !hasInternet)
            {
                IsOffline = !IsOffline;
                OfflineChanged?.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Saves the client information to the ClientInfo.Json file to the Launcher directory
        /// </summary>
        /// <returns>true or false</returns>
        public static bool SaveClientInfo()
        {
            try
            {
                // Writes the current ClientInfo to the file ReadClientInfo reads; any error
                // returns false without logging.
                string clientinfoPath = Path + (IsDevelopment ? "//ClientInfo-dev.json" : "//ClientInfo.json");
                var json = JsonConvert.SerializeObject(ClientInfo, Formatting.Indented);
                File.WriteAllText(clientinfoPath, json);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void parseLaunchParameters(string[] args)
        {
            // Replaced on every call, so it is never null after startup; each URL argument that
            // parses overwrites all three fields.
            LaunchParameters = new LaunchParameters();
            foreach (var arg in args)
            {
                if (arg.StartsWith("obvirio://"))
                {
                    try
                    {
                        // The three-slash prefix is removed first so no leading slash survives,
                        // then a trailing slash is trimmed. For example, prefix + base64 of
                        // "appShortId=a1&appPwd=x&name=Guest" + "/" leaves just the base64 text.
                        string params64 = arg
                            .Replace("obvirio:///", string.Empty)
                            .Replace("obvirio://", string.Empty)
                            .TrimEnd('/');
                        // Bad base64 throws here, before any field is set, so an invalid URL
                        // leaves the fresh instance untouched and shows an error notification.
                        NameValueCollection nvc = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(System.Convert.FromBase64String(params64)));
                        // new format
                        var appShortId = nvc["appShortId"];
                        // Newer keys win; the older sessionId and sessionPwd are read only when
                        // the newer ones are missing or empty.
                        if (string.IsNullOrEmpty(appShortId))
                            appShortId = nvc["sessionId"]; // old format fallback
                        var appPwd = nvc["appPwd"];
                        if (string.IsNullOrEmpty(appPwd))
                            appPwd = nvc["sessionPwd"]; // old format fallback
                        LaunchParameters.Name = nvc["name"];
                        LaunchParameters.AppShortId = appShortId;
                        LaunchParameters.AppPwd = appPwd;
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e.Message);
                        Notifications.Show(NotificationType.Error, "URL Fehler", "Der Launcher wurde über eine ungültige URL gestartet.");
                    }
                }
            }
        }
    }
}
