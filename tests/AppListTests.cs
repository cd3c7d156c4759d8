/*
 * Checks three behaviours: ClientInfo.Set replaces the app stored under an existing id and appends
 * otherwise, OBVIRIOApp.Update copies the new values into the client and server objects it already
 * holds while keeping its own id and Jwt, and Helper.GetFriendlySpace switches from megabytes to
 * gigabytes at 1024000000 bytes. The app helper builds each app with the same fixed client and
 * server values.
 */
using System.Globalization;
using FenreVo;
using Xunit;

namespace FenreVo.Tests
{
    public class AppListTests
    {
        private static OBVIRIOApp app(string id, string name)
        {
            return new OBVIRIOApp
            {
                _Id = id,
                Name = name,
                Client = new OBVIRIOClient { Version = "1.0", Checksum = "a", Size = 1, CompressedSize = 1 },
                Server = new OBVIRIOServer { Address = "old.example" },
            };
        }

        [Fact]
        public void SetReplacesTheAppWithThatIdElseAppends()
        {
            var info = new ClientInfo();
            info.Set("1", app("1", "First"));
            info.Set("2", app("2", "Second"));
            // Id "1" is already stored, so its slot is reused and the order stays Renamed, Second
            // with no third entry.
            info.Set("1", app("1", "Renamed"));

            Assert.Equal(new[] { "Renamed", "Second" }, info.Apps.ConvertAll(a => a.Name));
        }

        [Fact]
        public void UpdateCopiesNewValuesAndKeepsIdAndJwt()
        {
            var existing = app("1", "Old");
            existing.Jwt = "token";
            // These references let Assert.Same prove that Update writes into the existing client
            // and server objects instead of swapping them.
            var client = existing.Client;
            var server = existing.Server;

            // A different id shows that Update leaves _Id alone.
            var newApp = app("other", "New");
            newApp.FriendlyName = "Neu";
            newApp.Offline = true;
            newApp.Client = new OBVIRIOClient { Version = "2.0", Checksum = "b", Size = 20, CompressedSize = 10 };
            newApp.Server = new OBVIRIOServer { Address = "new.example" };

            existing.Update(newApp);

            Assert.Equal(("1", "token"), (existing._Id, existing.Jwt));
            Assert.Equal(("New", "Neu", true), (existing.Name, existing.FriendlyName, existing.Offline));
            Assert.Same(client, existing.Client);
            Assert.Same(server, existing.Server);
            Assert.Equal(("2.0", "b", 20L, 10L), (client.Version, client.Checksum, client.Size, client.CompressedSize));
            Assert.Equal("new.example", server.Address);
        }

        [Fact]
        public void FriendlySpaceSwitchesFromMegabytesToGigabytesAt1024000000Bytes()
        {
            // Invariant culture makes the decimal separator a dot, so "0.95GB" compares exactly.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("976MB", Helper.GetFriendlySpace(1023999999));
            Assert.Equal("0.95GB", Helper.GetFriendlySpace(1024000000));
        }
    }
}
