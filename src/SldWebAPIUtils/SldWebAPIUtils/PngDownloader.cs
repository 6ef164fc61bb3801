using sldLoginManager;

namespace SldWebAPIUtils
{
    /// <summary>
    /// Thin wrapper; the download and the choice of local path happen in LoginManager.
    /// </summary>
    public class PngDownloader
    {
        // This function is used to download the png of the document
        public static string DownloadPng(string url)
        {
            LoginManager loginManager = new LoginManager();

            return loginManager.getDownloadedPreviewImgPath(url);
        }
    }
}
