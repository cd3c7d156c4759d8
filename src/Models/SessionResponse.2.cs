/*
 * Plain data holder for a session's strings and its list of mods.
 */
using System.Collections.Generic;

namespace FenreVo.Models
{
    public class SessionResponse
    {
        public string Id;
        public string Name;
        public string Description;
        public string Content;
        public string Logo;
        public string HeaderImage;
        public string BackgroundImage;
        public string Jwt;
        public string Server;
        public List<Mod> Mods;

        public SessionResponse()
        {
            // Starting Mods as an empty list lets callers add or iterate without a null check.
            this.Mods = new List<Mod>();
        }
    }
}
