/*
 * The session's token and the constructor, which starts Mods as an empty list.
 */
using System.Collections.Generic;

namespace FenreVo.Models
{
    public partial class SessionResponse
    {
        public string Jwt;

        public SessionResponse()
        {
            // Starting Mods as an empty list lets callers add or iterate without a null check.
            this.Mods = new List<Mod>();
        }
    }
}
