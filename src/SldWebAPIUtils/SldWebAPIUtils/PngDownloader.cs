using sldLoginManager;

namespace SldWebAPIUtils
{
    public class PngDownloader
    {
        // This function is used to download the png of the document
        public static string DownloadPng(string url)
        {
            string responseStr = string.Empty;         
            LoginManager loginManager = new LoginManager();

            responseStr = loginManager.getDownloadedPreviewImgPath(url);

            return responseStr;
        }
    }
}
