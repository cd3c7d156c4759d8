/*
 * Each test gets its own temp folder holding an exe and a dll, and Dispose deletes it. The tests
 * check that CreateDirectoryMd5 skips the Demo/Saved folder and app.json. They also check that
 * changing a file's content or name changes the sum.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FenreVo;
using Xunit;

namespace FenreVo.Tests
{
    public class ChecksumGeneratorTests : IDisposable
    {
        /// <summary>
        /// A Guid in the name gives every test instance its own folder, so tests cannot touch each
        /// other's files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fenrevo-" + Guid.NewGuid());

        public ChecksumGeneratorTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Demo", "Binaries"));
            File.WriteAllText(Path.Combine(dir, "Demo.exe"), "exe");
            File.WriteAllText(Path.Combine(dir, "Demo", "Binaries", "core.dll"), "core");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // the same call as OBVIRIOAppState makes after extracting an app named "Demo"
        private Task<string> checksum()
        {
            // The skipped paths are relative to dir, and Path.Combine uses the platform's
            // separator.
            return ChecksumGenerator.CreateDirectoryMd5(dir, new[] { Path.Combine("Demo", "Saved"), "app.json" });
        }

        [Fact]
        public async Task SavedGamesAndAppInfoDoNotChangeTheSum()
        {
            var before = await checksum();

            Directory.CreateDirectory(Path.Combine(dir, "Demo", "Saved"));
            File.WriteAllText(Path.Combine(dir, "Demo", "Saved", "save.sav"), "progress");
            File.WriteAllText(Path.Combine(dir, "app.json"), "{\"Version\":\"1.0\"}");

            Assert.Equal(before, await checksum());
        }

        [Fact]
        public async Task ContentAndNameOfOtherFilesChangeTheSum()
        {
            var original = await checksum();

            File.WriteAllText(Path.Combine(dir, "Demo", "Binaries", "core.dll"), "corrupt");
            var changedContent = await checksum();
            Assert.NotEqual(original, changedContent);

            // Restoring the content first means only the rename differs. The last assertion then
            // shows that the rename gives a sum unlike the corrupted one.
            File.WriteAllText(Path.Combine(dir, "Demo", "Binaries", "core.dll"), "core");
            File.Move(Path.Combine(dir, "Demo.exe"), Path.Combine(dir, "Other.exe"));
            var changedName = await checksum();
            Assert.NotEqual(original, changedName);
            Assert.NotEqual(changedContent, changedName);
        }
    }
}
