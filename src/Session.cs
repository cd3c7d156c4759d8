/*
 * Client-side session that takes its values from a SessionResponse, reducing mod objects to their
 * _Id strings. Update leaves Jwt untouched, so a token set on the session survives updates.
 */
using FenreVo.Models;
using System.Collections.Generic;
using System.Linq;

namespace FenreVo
{
    public class Session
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
        public List<string> Mods;

        public Session ()
        {
            // Keeps Mods non-null before the first Update.
            Mods = new List<string>();
        }

        public void Update (SessionResponse newSession)
        {
            Id = newSession.Id;
            Name = newSession.Name;
            Description = newSession.Description;
            Content = newSession.Content;
            Logo = newSession.Logo;
            HeaderImage = newSession.HeaderImage;
            BackgroundImage = newSession.BackgroundImage;
            Server = newSession.Server;
            // Select throws ArgumentNullException if the response has no Mods list. It replaces
            // the old list rather than merging with it.
            Mods = newSession.Mods.Select(mod => mod._Id).ToList();
        }
    }
}
