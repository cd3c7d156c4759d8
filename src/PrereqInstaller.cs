/*
 * Downloads a prerequisite installer into App.DownloadPath, runs it silently, and reports progress
 * and a success flag. IsInstalled checks whether a fixed uninstall registry key exists.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace FenreVo
{
    public class PrereqInstaller
    {
        static string file = App.DownloadPath + @"\Multi-VR_Prereq_Installer.exe";

        /// <summary>
        /// The work runs on a thread-pool task. The returned task completes through the
        /// TaskCompletionSource in every branch, including after an exception.
        /// </summary>
        public static async Task<bool> Install(EventHandler<double> OnProgress)
        {
            var tcs = new TaskCompletionSource<bool>();

            Task.Run(async () => {
                try
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }

                    if (await Helper.DownloadFile(App.ApiUrl + @"/download/prereq", file, progress =>
                    {
                        // The download fills progress from 0 to 0.5. Progress is 0.75 once the
                        // installer starts and 1 after the result is set. A failed download or an
                        // exception does not report 1.
                        OnProgress.Invoke(null, progress * 0.5);
                    }))
                    {
                        
                        // Runs the installer with /install /norestart /quiet from the download
                        // folder.
                        using var process = Process.Start(new ProcessStartInfo(file, @"/install /norestart /quiet") { WorkingDirectory = App.DownloadPath });
                        OnProgress.Invoke(null, 0.75);

                        // Polls every 100 ms and counts nominal time rather than measured time.
                        // After 2401 polls the counter reaches 240100, which is above 240000, so
                        // the wait ends and the result is false.
                        var timeout = TimeSpan.FromSeconds(240);
                        int elapsed = 0;
                        while (!process.HasExited)
                        {
                            process.WaitForExit(100);
                            elapsed += 100;
                            if (elapsed > timeout.TotalMilliseconds)
                            {
                                break;
                            }
                        }

                        // On timeout the installer is not stopped, and only the result reports
                        // failure.
                        if (!process.HasExited)
                        {
                            Logger.Log("Exceeded DirectX install timeout");
                            tcs.SetResult(false);
                        }
                        else if (process.ExitCode == 0)
                        {
                            tcs.SetResult(true);
                        }
                        else
                        {
                            Logger.Log("PrereqInstall exited with code: " + process.ExitCode);
                            tcs.SetResult(false);
                        }

                        OnProgress.Invoke(null, 1);
                    }
                    else
                    {
                        Logger.Log("Prereq Installer not found: " + file);
                        tcs.SetResult(false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.Message);
                    tcs.SetResult(false);
                }
            });

            return await tcs.Task;
        }

        public static bool IsInstalled ()
        {
            try
            {
                // The 64-bit registry view is used, so the same key is read whether this process
                // is 32-bit or 64-bit.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0AE39060-F209-4D05-ABC7-54B8F9CFA32E}"))
                    {
                        bool installed = key != null;
                        Logger.Log("Prereqs installed: " + installed);
                        return installed;
                    }
                }
            }
            catch (Exception)
            {
                // Any registry error counts as not installed.
                return false;
            }
        }
    }
}
