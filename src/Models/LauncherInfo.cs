/*
 * Holds a launcher version string, initialised to empty rather than null.
 */
namespace FenreVo.Models
{
    internal class LauncherInfo
    {
        public string Version = "";
    }
}
