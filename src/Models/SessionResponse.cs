/*
 * Session as the API returns it, with Mods as full objects that Session.Update reduces to their
 * ids.
 */
using System.Collections.Generic;

namespace FenreVo.Models
{
    public partial class SessionResponse
    {
        public string Id;
        public string Name;
        public string Description;
        public string Content;
        public string Logo;
        public string HeaderImage;
        public string BackgroundImage;
        public string Server;
        public List<Mod> Mods;
    }
}
