/*
 * Static registry of OBVIRIOAppState objects keyed by app _Id. Init fills it from the saved
 * ClientInfo, and TryAdd adds to it once the API accepts an id and passcode. Refresh runs
 * InstallAvailableUpdate on each app in turn and repeats while an update was installed or the list
 * was marked dirty. Start runs an app's executable on a background task and tracks the process, so
 * CloseCurrentApp can kill it before the next launch.
 */
using FenreVo.Components;
using FenreVo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FenreVo
{
    public struct AddAppResult
    {
        public OBVIRIOAppState AppState;
        public string Error;
        /// <summary>
        /// Derived from AppState alone. When it is false, Error holds a message for the user.
        /// </summary>
        public bool Success { get => AppState != null; }
    }

    public class OBVIRIOApps
    {
        public static Dictionary<string, OBVIRIOAppState> States = new Dictionary<string, OBVIRIOAppState>();

        public static EventHandler<OBVIRIOApp> AppAdded;
        public static EventHandler<OBVIRIOApp> AppRemoved;

        /// <summary>
        /// isRefreshing keeps Refresh passes from overlapping. isStateListDirty records an app
        /// added during a pass, so another pass follows.
        /// </summary>
        static bool isRefreshing;
        static bool isStateListDirty;

        static Process runningApp;

        public async static System.Threading.Tasks.Task<AddAppResult> TryAdd(string id, string passcode)
        {
            var result = new AddAppResult();
            var res = await Api.Post<OBVIRIOApp>("app/auth", new
            {
                Id = id,
                Passcode = passcode,
            });

            if (res.Status == 200)
            {
                var appObj = res.JsonObject;

                // An app whose _Id is already stored gets the "already exists" error, and nothing
                // is saved.
                if (App.ClientInfo.Apps.Find(item => item._Id == appObj._Id) == null)
                {
                    App.ClientInfo.Apps.Add(appObj);
                    App.SaveClientInfo();

                    var state = new OBVIRIOAppState(appObj);
                    States.Add(appObj._Id, state);

                    // A refresh starts at once only when none is running and App.IsReady.
                    // Otherwise the running pass repeats once it ends.
                    if (!isRefreshing && App.IsReady)
                    {
                        Refresh();
                    }
                    else
                    {
                        isStateListDirty = true;
                    }

                    AppAdded?.Invoke(null, appObj);

                    result.AppState = state;
                }
                else
                {
                    result.Error = "OBVIRIO App existiert bereits.";
                }
            }
            else if (res.Status == 401 || res.Status == 400)
            {
                result.Error = "App-Id oder Kennwort ungültig.";
            }
            else
            {
                result.Error = "OBVIRIO App konnte nicht hinzugefügt werden. Bitte probieren Sie es erneut";
            }

            return result;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate _Id, so this must run only once per load of
        /// ClientInfo.
        /// </summary>
        public static void Init()
        {
            foreach (var app in App.ClientInfo.Apps)
            {
                States.Add(app._Id, new OBVIRIOAppState(app));
            }
        }

        /// <summary>
        /// As async void, it returns to the caller at its first await, and the pass continues in
        /// the background.
        /// </summary>
        public async static void Refresh()
        {
            if (isRefreshing) return;

            isRefreshing = true;
            bool anyAppChanged = false;
            
            // ToList takes a snapshot, so apps added or removed during the awaits do not disturb
            // the loop.
            foreach (var app in App.ClientInfo.Apps.ToList())
            {
                if (States.TryGetValue(app._Id, out var state) && await state.InstallAvailableUpdate())
                {
                    anyAppChanged = true;
                }
            }
            
            isRefreshing = false;

            // update states
            if (anyAppChanged || isStateListDirty)
            {
                isStateListDirty = false;
                // For example, if one app installed an update, another full pass checks every app
                // again. The passes stop once no app installs anything and nothing was added
                // meanwhile.
                Refresh();
            }
        }
        
        public static bool Delete (string appId)
        {
            var state = States[appId];
            if (state != null)
            {
                if (state.Delete())
                {
                    States.Remove(appId);
                    AppRemoved.Invoke(null, state.OBVIRIOApp);
                    Logger.Log(state.OBVIRIOApp.FriendlyName + " deleted");
                    return true;
                }
                else
                {
                    var dialog = new Dialog("OBVIRIO App konnte nicht gelöscht werden", "Fehler beim Löschen von '" + state.OBVIRIOApp.FriendlyName + "'. Bitte versuchen Sie es erneut.");
                    dialog.Show();
                }
            }
            return false;
        }

        public static void Start(OBVIRIOApp app)
        {
            // Only one app is tracked at a time: the previous process tree is killed first.
            CloseCurrentApp();
            App.ClientInfo.LastAppId = app._Id;
            App.SaveClientInfo();

            string executable = Path.Combine(App.AppsPath, app._Id, app.Name + ".exe");

            if (File.Exists(executable))
            {
                States[app._Id].SetRunning(true);
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Produces arguments such as -server=host:7777 -name="user1" -location="lab"
                    // -offline=False. The bool prints as True or False.
                    using (var process = Process.Start(new ProcessStartInfo(executable, " -server=" + app.Server.Address + " -name=\"" + App.ClientInfo.UserName + "\" -location=\"" + App.ClientInfo.Location + "\" -offline=" + (App.IsOffline || app.Offline))))
                    {
                        runningApp = process;
                        process.WaitForExit();
                        // Clears runningApp only if it still refers to this process, so a newer
                        // launch stays tracked.
                        System.Threading.Interlocked.CompareExchange(ref runningApp, null, process);
                    }
                    // The running flag is reset on the UI dispatcher thread after the process
                    // exits.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        States[app._Id]?.SetRunning(false);
                    }));
                });
            }
            else
            {
                Logger.Log(executable + " not found");
                var dialog = new Dialog("App konnte nicht gestartet werden", app.FriendlyName + " wurde nicht gefunden.");
                dialog.Show();
            }
        }

        public static void CloseCurrentApp ()
        {
            if (runningApp != null)
            {
                ProcessUtils.KillProcessTree(runningApp.Id);
            }
        }
    }
}
