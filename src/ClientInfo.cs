/*
 * Persisted client data: the user's details and token, the last app used, and the list of added
 * apps. Set replaces an app that has the same _Id or appends it when there is none.
 */
using System.Collections.Generic;

namespace FenreVo
{
    public class ClientInfo
    {
        public List<OBVIRIOApp> Apps;
        public string LastAppId;
        public string Jwt;
        public string Email;
        public string UserName;
        public string Location;

        public ClientInfo()
        {
            Apps = new List<OBVIRIOApp>();
        }

        public void Set(string id, OBVIRIOApp app)
        {
            // Find returns null when no app matches, and IndexOf(null) then yields -1, so the new
            // app is appended.
            var index = Apps.IndexOf(Apps.Find(item => item._Id == id));
            if (index != -1)
            {
                Apps[index] = app;
            }
            else
            {
                Apps.Add(app);
            }
        }
    }
}
