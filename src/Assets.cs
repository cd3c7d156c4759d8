/*
 * Loads images by id through an in-memory dictionary, a local Assets folder and the API's asset
 * endpoint. A cache miss with no local file downloads the file first. With a local file, the image
 * is returned at once while CheckForUpdate runs unawaited: it compares the server's Last-Modified
 * header with the file's write time, re-downloads if the server copy is newer and hands the new
 * bitmap to the imageUpdated callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace FenreVo
{
    public class Assets
    {
        private static readonly string assetPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        private static Dictionary<string, BitmapImage> images = new Dictionary<string, BitmapImage>();

        public static async Task<BitmapImage> GetImage(string id, Action<BitmapImage> imageUpdated)
        {
            // Null, empty or whitespace ids return null without touching the cache.
            if (id is null || id.Trim().Length == 0) return null;
            if (images.ContainsKey(id))
            {
                Logger.Log("Load cached image: " + id);
                return images[id];
            }

            string filePath = Path.Combine(assetPath, id);
            try
            {
                // The null placeholder added below makes a second call for the same id during the
                // download return null from the cache instead of downloading again.
                if (!File.Exists(filePath))
                {
                    // reserve slot
                    images.Add(id, null);

                    Directory.CreateDirectory(assetPath);
                    bool download = await Helper.DownloadFile(App.ApiUrl + "/asset/" + id, filePath);
                    if (download)
                    {
                        BitmapImage image = BitmapFromUri(new Uri(filePath));
                        images[id] = image;
                        Logger.Log("Load downloaded image: " + id);
                        return image;
                    }
                }
                else
                {
                    BitmapImage image = BitmapFromUri(new Uri(filePath));
                    images[id] = image;
                    Logger.Log("Load image: " + id);
                    _ = CheckForUpdate(id, imageUpdated);
                    return image;
                }
            }
            catch (Exception e)
            {
                Logger.Log("Failed to load image " + id);
                Logger.Log(e.Message);
            }

            // Reached after a failed download or any exception; dropping the entry lets the next
            // call try again.
            images.Remove(id);
            return null;
        }

        private static BitmapImage BitmapFromUri(Uri source)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            // OnLoad decodes the whole file now and releases it, so CheckForUpdate can overwrite
            // it; IgnoreImageCache makes the same file URI read fresh content after such an
            // update.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.EndInit();
            return bitmap;
        }

        private static async Task CheckForUpdate(string id, Action<BitmapImage> imageUpdated)
        {
            string file = Path.Combine(assetPath, id);
            var request = WebRequest.Create(App.ApiUrl + "/asset/" + id);
            request.Method = "HEAD";
            using var response = await request.GetResponseAsync();
            string lastModifiedHeader = response.Headers.Get("Last-Modified");
            FileInfo fileInfo = new FileInfo(file);
            // Only a server time later than the local write time triggers a download.
            if (DateTime.Parse(lastModifiedHeader) > fileInfo.LastWriteTime)
            {
                bool download = await Helper.DownloadFile(App.ApiUrl + "/asset/" + id, file);
                if (download)
                {
                    BitmapImage image = BitmapFromUri(new Uri(file));
                    images[id] = image;
                    imageUpdated?.Invoke(image);
                    Logger.Log("Load downloaded image: " + id);
                }
            }
        }
    }
}
