/*
 * Builds MD5 fingerprints of a directory tree or a single file, and removes a fixed set of files
 * and folders from a given directory. CreateDirectoryMd5 walks all files in a stable order, skips
 * excluded relative paths, and feeds each path and content-derived bytes into one running hash,
 * returned as lowercase hex. GetRelativePath supplies the relative paths that both the ordering
 * and the exclusion checks use.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace FenreVo
{
    public class ChecksumGenerator
    {
        public static async Task<string> CreateDirectoryMd5(string srcPath, string[] exclude)
        {
            return await Task.Run(() =>
            {
                Console.WriteLine("Creating MD5 Hash for: " + srcPath);
                var files = Directory.GetFiles(srcPath, "*", SearchOption.AllDirectories)
                .OrderBy(p => GetRelativePath(srcPath, p), StringComparer.Ordinal).ToArray();
                using var hasher = MD5.Create();
                for (int i = 0; i < files.Length; i++)
                {
                    var file = files[i];

                    // hash path
                    string relativePath = GetRelativePath(srcPath, file);
                    bool excluded = false;
                    // Exclusions are plain culture-sensitive prefixes of the relative path:
                    // "Saved" excludes "Saved\a.txt" but also "SavedGames\b.txt".
                    foreach (string ex in exclude)
                    {
                        if (relativePath.StartsWith(ex))
                        {
                            excluded = true;
                            Console.WriteLine("- " + relativePath + " - EXCLUDED");
                            break;
                        }
                    }
                    if (excluded) continue;

                    byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath);
                    hasher.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                    // hash contents
                    using var contentStream = File.OpenRead(file);
                    byte[] contentBytes = hasher.ComputeHash(contentStream);
                    hasher.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);

                    Console.WriteLine("- " + relativePath);
                }

                // return hash
                hasher.TransformFinalBlock(new byte[0], 0, 0);
                // Sixteen hash bytes become 32 lowercase hex digits once the dashes from
                // BitConverter are removed.
                string hash = BitConverter.ToString(hasher.Hash).Replace("-", "").ToLower();
                Console.WriteLine("MD5 Hash: " + hash);
                return hash;
            });
        }

        /// <summary>
        /// Each deletion has its own try, so a missing or locked item is logged and the remaining
        /// items are still attempted.
        /// </summary>
        public static async Task<bool> RemoveCoreFiles(string srcPath)
        {
            return await Task.Run(() =>
            {
                try
                {
                    File.Delete(srcPath + "\\icon.ico");
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
                try
                {
                    File.Delete(srcPath + "\\MultiVr.exe");
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
                try
                {
                    Directory.Delete(srcPath + "\\Engine", true);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
                try
                {
                    Directory.Delete(srcPath + "\\MultiVr\\Binaries", true);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
                try
                {
                    Directory.Delete(srcPath + "\\MultiVr\\Content", true);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
                return false;
            });
        }

        /// <summary>
        /// Same as the two-argument overload with nothing excluded.
        /// </summary>
        public static async Task<string> CreateDirectoryMd5(string srcPath)
        {
            return await CreateDirectoryMd5(srcPath, new String[] { });
        }

        /// <summary>
        /// Only the file name, not its folder, is hashed with the contents, so the same file under
        /// two folders gives the same value.
        /// </summary>
        public static async Task<string> CreateFileMD5(string filePath)
        {
            return await Task.Run(() =>
            {
                using var hasher = MD5.Create();

                // hash path
                string relativePath = Path.GetFileName(filePath);
                byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath);
                hasher.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                // hash contents
                using var contentStream = File.OpenRead(filePath);
                byte[] contentBytes = hasher.ComputeHash(contentStream);
                hasher.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);

                hasher.TransformFinalBlock(new byte[0], 0, 0);
                string hash = BitConverter.ToString(hasher.Hash).Replace("-", "").ToLower();
                return hash;
            });
        }

        /// <summary>
        /// Turns both paths into URIs and lets MakeRelativeUri compute the difference. For example,
        /// from C:\game to C:\game\bin\run.exe, the first gains a trailing separator and the result
        /// bin/run.exe has its slashes turned back, giving bin\run.exe. A target without an
        /// extension, such as bin\LICENSE, also gains a separator and comes back as bin\LICENSE\.
        /// Escapes such as %20 are undone, and empty or null inputs throw.
        /// </summary>
        public static string GetRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");

            if (string.IsNullOrEmpty(toPath))
                throw new ArgumentNullException("toPath");

            var fromUri = new Uri(AppendDirectorySeparatorChar(fromPath));
            var toUri = new Uri(AppendDirectorySeparatorChar(toPath));

            // Different schemes have no relative form, so the target is returned unchanged.
            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            var relativeUri = fromUri.MakeRelativeUri(toUri);
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (string.Equals(toUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        private static string AppendDirectorySeparatorChar(string path)
        {
            // A path with an extension is taken as a file and left alone; anything else is treated
            // as a folder, so MakeRelativeUri resolves against its contents rather than its
            // parent.
            if (!Path.HasExtension(path) && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path + Path.DirectorySeparatorChar;
            }

            return path;
        }
    }
}
