/*
 * Data classes for apps as the API returns them and as ClientInfo stores them, plus small records
 * for auth, core packages, mods and launch parameters. OBVIRIOApp.Update copies fresh server
 * values into an existing instance, so references held elsewhere see the new data.
 */
namespace FenreVo
{
    public class Auth
    {
        public string Tenant { get; set; }
        public string Jwt { get; set; }
    }

    public class Core
    {
        public string _Id;

        public string Version;
        public string Checksum;
        public long Size;
        public long CompressedSize;
    }

    public class LaunchParameters
    {
        public string Name;
        public string AppShortId;
        public string AppPwd;
    }

    public class Mod
    {
        public string _Id;
        public string Name;
        public string FriendlyName;
        public string Version;
        public string Checksum;
        public long Size;
        public long CompressedSize;
    }

    /// <summary>
    /// Local record of the installed package, which OBVIRIOAppState keeps in app.json. Its Checksum
    /// is compared with Client.Checksum to decide whether an update is needed.
    /// </summary>
    public class OBVIRIOAppInfo
    {
        public string Version { get; set; }
        public string Checksum { get; set; }
    }

    /// <summary>
    /// Details of the downloadable client package. OBVIRIOAppState checks Size against free disk
    /// space and Checksum against the extracted files.
    /// </summary>
    public class OBVIRIOClient
    {
        public string Version { get; set; }
        public string Checksum { get; set; }
        public long Size { get; set; }
        public long CompressedSize { get; set; }
    }

    public class OBVIRIOServer
    {
        public string Version { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// Persisted in ClientInfo.Apps. _Id names the install folder, and Name names both the
    /// executable and the download zip.
    /// </summary>
    public class OBVIRIOApp
    {
        public string _Id { get; set; }
        public string ShortId { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
        public string LogoImage { get; set; }
        public string HeaderImage { get; set; }
        public string BackgroundImage { get; set; }
        public bool Offline { get; set; }
        public OBVIRIOClient Client { get; set; }
        public OBVIRIOServer Server { get; set; }
        public string Jwt { get; set; }

        /// <summary>
        /// Overwrites the descriptive fields and the client package details in place. _Id, Jwt and
        /// Server.Version keep their old values. Client and Server must be non-null on both
        /// objects, otherwise a NullReferenceException is thrown.
        /// </summary>
        public void Update(OBVIRIOApp newApp)
        {
            ShortId = newApp.ShortId;
            Name = newApp.Name;
            FriendlyName = newApp.FriendlyName;
            Description = newApp.Description;
            Content = newApp.Content;
            LogoImage = newApp.LogoImage;
            HeaderImage = newApp.HeaderImage;
            BackgroundImage = newApp.BackgroundImage;
            Offline = newApp.Offline;

            Client.Version = newApp.Client.Version;
            Client.Checksum = newApp.Client.Checksum;
            Client.Size = newApp.Client.Size;
            Client.CompressedSize = newApp.Client.CompressedSize;

            Server.Address = newApp.Server.Address;
        }
    }
}
