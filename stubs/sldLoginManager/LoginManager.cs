// Stand-in for sldLoginManager, the CAD system's sign-in component, which is not available here.
// The signed-in session is read from environment variables (SLD_CAS_COOKIE, SLD_PASSPORT_URL,
// SLD_TENANT_ID, SLD_SPACE_URL, SLD_MYAPPS_URL, SLD_PLATFORM_URL, SLD_REGISTRY_URL); an unset
// variable means not signed in and reads as an empty string.
using System;
using System.IO;
using System.Net;

namespace sldLoginManager
{
    public class LoginManager
    {
        private static string Setting(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }

        public string getCASCookie() { return Setting("SLD_CAS_COOKIE"); }
        public string getPassportURL() { return Setting("SLD_PASSPORT_URL"); }
        public string getTenantId() { return Setting("SLD_TENANT_ID"); }
        public string getSpaceURL() { return Setting("SLD_SPACE_URL"); }
        public string getMyAppsURL() { return Setting("SLD_MYAPPS_URL"); }
        public string getPlatFormURL() { return Setting("SLD_PLATFORM_URL"); }
        public string getRegistryURL() { return Setting("SLD_REGISTRY_URL"); }

        // Asks the passport service for a transient token for the given service.
        public string getTransientAuthenticationTokenForService(string service)
        {
            string passportURL = getPassportURL();
            if (string.IsNullOrEmpty(getCASCookie()) || string.IsNullOrEmpty(passportURL))
                return string.Empty;
            try
            {
                using (WebClient web = SignedInClient())
                {
                    return web.DownloadString(passportURL + "?service=" + Uri.EscapeDataString(service ?? ""));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // Downloads the preview image at url into the temp folder and returns the file's path.
        public string getDownloadedPreviewImgPath(string url)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (WebClient web = SignedInClient())
                {
                    web.DownloadFile(url, path);
                }
                return path;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private WebClient SignedInClient()
        {
            WebClient web = new WebClient();
            web.Headers[HttpRequestHeader.Cookie] = "CASTGC=" + getCASCookie();
            return web;
        }
    }
}
