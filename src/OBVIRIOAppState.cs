/*
 * Tracks one app's local installation in a folder under App.AppsPath named by its _Id, with
 * app.json recording the installed version and checksum. InstallAvailableUpdate refreshes the app
 * from the API. When the server checksum differs, it downloads the zip, replaces the folder,
 * extracts the zip and verifies a folder MD5 before saving app.json. Install state, progress and
 * running changes are raised as events. Delete cancels an install, removes the app's files and
 * sets a flag that stops a pending update at its next check.
 */
using FenreVo.Components;
using FenreVo.Utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace FenreVo
{
    public class OBVIRIOAppState
    {
        public OBVIRIOAppInfo AppInfo;
        private string appInfoFile;

        public OBVIRIOApp OBVIRIOApp;
        public InstallState InstallState;
        public double Progress = 0;

        public EventHandler<InstallState> InstallStateChanged;
        public EventHandler<double> ProgressChanged;
        public EventHandler<bool> RunningChanged;

        public bool IsRunning
        {
            get;
            private set;
        }

        private DownloadInstance currentDownload;
        private string path;
        
        private bool isDeleted;

        public OBVIRIOAppState (OBVIRIOApp app)
        {
            OBVIRIOApp = app;
            // For example, an _Id of "abc" gives the folder App.AppsPath\abc. Creating it up front
            // lets app.json be written there later.
            path = Path.Combine(App.AppsPath, OBVIRIOApp._Id);
            appInfoFile = Path.Combine(path, "app.json");
            Directory.CreateDirectory(path);
             
            // A new AppInfo has a null Checksum, so any non-null server checksum differs from it
            // and triggers a full install.
            if (!File.Exists(appInfoFile))
            {
                AppInfo = new OBVIRIOAppInfo();
            }
            else
            {
                AppInfo = JsonConvert.DeserializeObject<OBVIRIOAppInfo>(File.ReadAllText(appInfoFile));
            }
        }

        /// <summary>
        /// Returns true if an update was installed
        /// </summary>
        public async Task<bool> InstallAvailableUpdate ()
        {
            // Offline with the executable present: marks the app Ready without contacting the API.
            // Offline without the executable still makes the request.
            if (App.IsOffline && InstallState != InstallState.Ready && IsInstalled())
            {
                setState(InstallState.Ready);
                Logger.Log("'" + OBVIRIOApp.Name + "' is ready");
                return false;
            }

            // The token is kept aside because OBVIRIOApp is replaced by the response object, and
            // the token is copied back onto it afterwards.
            var jwt = OBVIRIOApp.Jwt;

            var res = await Api.Get<OBVIRIOApp>("app/" + OBVIRIOApp._Id, OBVIRIOApp.Jwt);
            // The isDeleted checks after each await stop the work if Delete ran in the meantime.
            if (isDeleted) return false;
            
            if (res.Status == 200)
            {
                OBVIRIOApp = res.JsonObject;
                OBVIRIOApp.Jwt = jwt;
                // Replaces the stored entry with this same instance and persists it. Delete later
                // relies on that instance to remove the entry from ClientInfo.
                App.ClientInfo.Set(OBVIRIOApp._Id, OBVIRIOApp);
                App.SaveClientInfo();
                
                if (OBVIRIOApp.Client.Checksum != AppInfo.Checksum)
                {
                    Logger.Log("Update for '" + OBVIRIOApp.Name + "' available");
                    setState(InstallState.Installing);

                    try
                    {
                        // Values are bytes. For example, a Size of 500 MB with 450 MB free gives
                        // 50 MB plus the 100 MB margin, 150 MB, which is above zero, so the dialog
                        // shows.
                        var spaceLeftNeeded = (OBVIRIOApp.Client.Size - Helper.GetAvailableFreeSpace()) + 100000000;
                        if (spaceLeftNeeded > 0)
                        {
                            var dialog = new Dialog("Nicht genug Speicher", "Auf Datenträger C ist nicht genug Speicherplatz verfügbar. Es werden " + Helper.GetFriendlySpace(spaceLeftNeeded) + " benötigt.");
                            // Submitting the dialog reruns the whole check. Until then the state
                            // stays Installing.
                            dialog.OnSubmit += async delegate (object sender, EventArgs args) {
                                await InstallAvailableUpdate();
                            };
                            dialog.Show();
                            return false;
                        }

                        var compressedFile = Path.Combine(App.DownloadPath, OBVIRIOApp.Name + ".zip");
                        File.Delete(compressedFile);
                        currentDownload = Helper.DownloadFile(App.ApiUrl + @"/download/app/" + OBVIRIOApp._Id, compressedFile, jwt);
                        currentDownload.OnProgress += progress => {
                            // The download covers the first third of the progress range: half the
                            // download reports 0.165.
                            setProgress(progress * 0.33);
                        };

                        await currentDownload.Task;
                        if (isDeleted) return false;

                        // Deleting the folder also removes app.json. The in-memory AppInfo keeps
                        // the old values until SaveAppInfo rewrites the file.
                        Directory.Delete(path, true);
                        Directory.CreateDirectory(path);
                        
                        await Task.Run(() => ZipFile.ExtractToDirectory(compressedFile, path));
                        File.Delete(compressedFile);
                        // About 0.66 once extraction is done. Verification fills the last third.
                        setProgress(2 * 0.33);

                        if (isDeleted) return false;

                        // Leaves the Name\Saved folder and app.json out of the hash, so local
                        // saves and the local record do not affect the comparison.
                        var newChecksum = await ChecksumGenerator.CreateDirectoryMd5(path, new[] { Path.Combine(OBVIRIOApp.Name, "Saved"), "app.json" });

                        if (newChecksum == OBVIRIOApp.Client.Checksum)
                        {
                            if (isDeleted) return false;

                            setProgress(1);
                            AppInfo.Checksum = OBVIRIOApp.Client.Checksum;
                            AppInfo.Version = OBVIRIOApp.Client.Version;
                            SaveAppInfo();

                            setState(InstallState.Ready);
                            Notifications.Show(NotificationType.Check, "OBVIRIO App bereit", "Die OBVIRIO App " + OBVIRIOApp.FriendlyName + " ist bereit.", 8);
                            Logger.Log("'" + OBVIRIOApp.Name + "' update complete");

                            return true;
                        }
                        else
                        {
                            // The checksum still differs afterwards, so the retry downloads again.
                            // These retries continue until an install verifies or the app is
                            // deleted.
                            Logger.Log("New checksum for '" + OBVIRIOApp.Name + "' invalid " + newChecksum + " not equel with " + OBVIRIOApp.Client.Checksum);
                            await showErrorDialog();
                            await InstallAvailableUpdate();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex.Message);
                        await showErrorDialog();
                        await InstallAvailableUpdate();
                    }
                }
                else
                {
                    setState(InstallState.Ready);
                    Logger.Log("'" + OBVIRIOApp.Name + "' is up to date");
                }
            }
            // Also reached when the API returns anything other than 200. In that case the state is
            // left unchanged.
            return false;
        }

        private void setProgress (double progress)
        {
            Progress = progress;
            // Subscribers receive a null sender, and the same holds for InstallStateChanged.
            ProgressChanged?.Invoke(null, Progress);
        }

        private void setState (InstallState state)
        {
            InstallState = state;
            InstallStateChanged?.Invoke(null, InstallState);
        }

        /// <summary>
        /// The task completes only when the user submits the dialog. The retry in
        /// InstallAvailableUpdate waits on it.
        /// </summary>
        private async Task<bool> showErrorDialog ()
        {
            var tcs = new TaskCompletionSource<bool>();
            var dialog = new Dialog("Installation fehlgeschlagen", OBVIRIOApp.FriendlyName + " wurde nicht vollständig installiert. Bitte versuchen Sie es erneut.");
            dialog.OnSubmit += (s, e) => tcs.SetResult(true);
            dialog.SubmitButton.Content = "Erneut versuchen";
            dialog.Show();
            return await tcs.Task;
        }

        private void cancelDownload ()
        {
            // Acts only while Installing. It cancels any active download and resets the state to
            // None.
            if (InstallState == InstallState.Installing)
            {
                currentDownload?.Cancel();
                setState(InstallState.None);
            }
        }

        public bool IsInstalled ()
        {
            // The app counts as installed only if Name.exe exists in its folder.
            return File.Exists(Path.Combine(App.AppsPath, OBVIRIOApp._Id, OBVIRIOApp.Name + ".exe"));
        }

        public void SetRunning (bool running)
        {
            // Raises RunningChanged only when the value actually changes.
            if (IsRunning != running)
            {
                IsRunning = running;
                RunningChanged?.Invoke(this, IsRunning);
            }
        }

        /// <summary>
        /// Returns false if any step throws. Steps done before the failure are not undone, and
        /// isDeleted stays false.
        /// </summary>
        public bool Delete ()
        {
            if (InstallState == InstallState.Installing)
            {
                cancelDownload();
            }

            try
            {
                Directory.Delete(path, true);
                File.Delete(Path.Combine(App.Path, "Assets", OBVIRIOApp._Id + "_logo.png"));
                File.Delete(Path.Combine(App.Path, "Assets", OBVIRIOApp._Id + "_header.png"));
                File.Delete(Path.Combine(App.Path, "Assets", OBVIRIOApp._Id + "_background.png"));
                // Remove matches by reference, so it only finds the entry if the list holds this
                // same instance.
                App.ClientInfo.Apps.Remove(OBVIRIOApp);
                App.SaveClientInfo();
                isDeleted = true;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void SaveAppInfo()
        {
            File.WriteAllText(appInfoFile, JsonConvert.SerializeObject(AppInfo));
        }
    }
}
