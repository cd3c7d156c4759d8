/*
 * Collects static helpers for the launcher: pack URIs, interpolation and clamping, text spacing,
 * WPF animations, HTTP downloads with progress and cancellation, registry and process checks, UDP
 * and ICMP reachability probes and free-space formatting. The download overloads funnel into the
 * three-argument DownloadFile. It runs the transfer on a background task and reports through a
 * Utils.DownloadInstance whose Task ends with true on a finished transfer and false on
 * cancellation or failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace FenreVo
{
    public static class Helper
    {
        public static Uri MakePackUri<T>(string relativeFile)
        {
            var assemblyName = typeof(T).Assembly.ToString().Split(',')[0];
            var uriString = "pack://application:,,,/" + assemblyName + ";component/" + relativeFile;
            return new Uri(uriString);
        }
        /// <summary>
        /// t is not clamped: 0 gives a, 1 gives b, and values outside that range extrapolate; e.g.
        /// Lerp(10, 20, 1.5) is 25.
        /// </summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
        public static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
        public static Vector Lerp(Vector a, Vector b, double t)
        {
            return new Vector(Lerp(a.X, b.X, t), Lerp(a.Y, b.Y, t));
        }
        public static double Clamp(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
        /// <summary>
        /// Puts one space between characters: "abc" becomes "a b c"; the trailing space is cut, and
        /// an empty string stays empty.
        /// </summary>
        public static string AddSpacing(string s)
        {
            string result = string.Empty;
            foreach (var c in s)
                result += c + " ";
            return result.Length == 0 ? result : result.Substring(0, result.Length - 1);
        }

        public static DoubleAnimation CreateDoubleAnimation(double from, double to, double durationSeconds)
        {
            return new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                EasingFunction = new SineEase()
            };
        }

        public static async Task<bool> DownloadFile(string url, string targetFile)
        {
            return await DownloadFile(url, targetFile, null, null);
        }
        public static async Task<bool> DownloadFile(string url, string targetFile, Action<double> onProgress)
        {
            return await DownloadFile(url, targetFile, null, onProgress);
        }
        /// <summary>
        /// Attaches onProgress, which may be null, and awaits the shared download task.
        /// </summary>
        public static async Task<bool> DownloadFile(string url, string targetFile, string jwt, Action<double> onProgress)
        {
            Utils.DownloadInstance instance = DownloadFile(url, targetFile, jwt);
            instance.OnProgress += onProgress;
            return await instance.Task;
        }
        /// <summary>
        /// Returns at once with a handle whose Task completes later: true when the body is fully
        /// written, false when canceled or when the request, status check or file write throws. The
        /// synchronous catch only covers starting the background task.
        /// </summary>
        public static Utils.DownloadInstance DownloadFile(string url, string targetFile, string jwt)
        {
            var instance = new Utils.DownloadInstance();
            var tcs = new TaskCompletionSource<bool>();
            instance.Task = tcs.Task;
            try
            {
                _ = Task.Run(async () =>
                {
                    int bytesRead; bool canceled;
                    using (HttpClient client = new())
                    {
                        canceled = false;
                        // Canceling aborts pending HTTP requests and sets a flag that the read
                        // loop checks before every read.
                        instance.OnCanceled += delegate
                        {
                            client.CancelPendingRequests();
                            canceled = true;
                        };
                        if (jwt != null) client.DefaultRequestHeaders.Add("Authorization", "Bearer " + jwt);
                        Logger.Log("Download " + url + " to " + targetFile);
                        using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                        {
                            var contentLength = response.Content.Headers.ContentLength;
                            Logger.Log("Download response " + response.StatusCode.ToString());
                            Logger.Log("Content Length " + contentLength.ToString());
                            // A non-success status throws before File.Create, so an existing
                            // target file is not truncated by a failed request.
                            response.EnsureSuccessStatusCode();
                            using (Stream downloadStream = await response.Content.ReadAsStreamAsync())
                            {
                                using (Stream writeStream = File.Create(targetFile))
                                {
                                    int bufferSize = 81920;
                                    byte[] buffer = new byte[bufferSize];
                                    long totalBytesRead = 0; double lastProgress = 0;
                                    while (!canceled && (bytesRead = await downloadStream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) != 0)
                                    {
                                        await writeStream.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                                        totalBytesRead += bytesRead;
                                        // Progress is rounded to two decimals and only changes are
                                        // reported, so a large file raises at most about one
                                        // hundred updates; e.g. 40960 of 409600 bytes gives 0.1.
                                        // Without Content-Length it stays 0 and no update is sent.
                                        double progress = contentLength.HasValue ? Math.Round((double)totalBytesRead / contentLength.Value, 2) : 0;
                                        if (Application.Current != null && progress != lastProgress)
                                        {
                                            _ = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                instance.OnProgress?.Invoke(progress);
                                            }));
                                            lastProgress = progress;
                                        }
                                    }
                                }
                            }
                        }
                        // A canceled download leaves the partly written file in place and
                        // completes with false.
                        Logger.Log(canceled ? "Download canceled" : "Download complete");
                        tcs.SetResult(!canceled);
                    }
                }).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Logger.Log("Download failed");
                        Logger.Log(t.Exception.ToString());
                        // Maps any exception thrown in the download body to false.
                        tcs.TrySetResult(false);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Log("Download failed");
                Logger.Log(e.ToString());
                tcs.SetResult(false);
            }
            return instance;
        }
        /// <summary>
        /// Searches the 64-bit uninstall registry view for an entry whose DisplayName equals the
        /// given name exactly, with case-sensitive comparison.
        /// </summary>
        public static bool IsSoftwareInstalled(string softwareName)
        {
            using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
            {
                using (Microsoft.Win32.RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (key is not null)
                    {
                        foreach (var skey in key.GetSubKeyNames())
                        {
                            using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(skey))
                            {
                                if ((string)subKey?.GetValue("DisplayName") == softwareName)
                                    return true;
                            }
                        }
                    }
                    return false;
                }
            }
        }

        public static bool IsProcessRunning(string name)
        {
            return System.Diagnostics.Process.GetProcessesByName(name).Length > 0;
        }

        /// <summary>
        /// Sends a ping datagram to the API host on UDP port 7777 and returns true only if some
        /// reply arrives within the 5-second receive timeout; a timeout or socket error gives
        /// false.
        /// </summary>
        public static async Task<bool> IsUdpPortAvailable()
        {
            var tcs = new TaskCompletionSource<bool>();
            await Task.Run(() =>
            {
                UdpClient udpClient = null;
                try
                {
                    udpClient = new UdpClient();
                    udpClient.Client.SendTimeout = 5000;
                    udpClient.Client.ReceiveTimeout = 5000;
                    udpClient.Connect(new Uri(App.ApiUrl).Host, 7777);
                    byte[] sendBytes = Encoding.ASCII.GetBytes("ping");
                    udpClient.Send(sendBytes, sendBytes.Length);
                    Logger.Log("Sent ping");
                    var remoteEp = new IPEndPoint(IPAddress.Any, 0);
                    byte[] receiveBytes = udpClient.Receive(ref remoteEp);
                    Logger.Log("Received " + Encoding.ASCII.GetString(receiveBytes));
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                    tcs.SetResult(false);
                }
                udpClient?.Close();
            });
            return await tcs.Task;
        }

        /// <summary>
        /// Reports free space on the C: drive only; returns 0 when there is no such drive.
        /// </summary>
        public static long GetAvailableFreeSpace()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.Name == @"C:\")
                    return drive.AvailableFreeSpace;
            }
            return 0;
        }

        /// <summary>
        /// Below 1,024,000,000 bytes, shows whole megabytes by integer division, e.g. 5,000,000
        /// gives 4MB; at or above it, shows gigabytes to two decimals, e.g. 1,050,000,000 gives
        /// 0.98GB.
        /// </summary>
        public static string GetFriendlySpace(long bytes)
        {
            // mb
            if (bytes < 1024000000)
                return (bytes / 1024 / 1024) + "MB";
            // gb
            return Math.Round((double)bytes / 1024 / 1024 / 1024, 2) + "GB";
        }

        /// <summary>
        /// Sends one ICMP echo with a 3-second timeout and returns true only for a successful
        /// reply; a timeout, failed status or synchronous error yields false.
        /// </summary>
        public static async Task<bool> HasInternet()
        {
            var tcs = new TaskCompletionSource<bool>();
            try
            {
                Ping pinger = new();
                byte[] buffer = new byte[32];
                pinger.PingCompleted += new PingCompletedEventHandler((object s, PingCompletedEventArgs e) =>
                {
                    tcs.SetResult(e.Reply != null && e.Reply.Status == IPStatus.Success);
                });
                pinger.SendAsync("8.8.8.8", 3000, buffer, new PingOptions());
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                tcs.SetResult(false);
            }
            return await tcs.Task;
        }
    }
}
