/*
 * Holds a launcher version string, initialised to empty rather than null.
 */
using System;

namespace FenreVo.Models
{
    internal class LauncherInfo
    {
        public string Version = "";
    }
}
