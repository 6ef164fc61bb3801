/*
 * Sends HTTP requests to platform services using session data held by LoginManager. The
 * constructor copies the session URLs, tenant id and CAS cookie into fields. When a cookie and
 * passport URL exist, it also builds a static handler and client that send that cookie; these
 * static fields are shared by every instance, and each such construction replaces them.
 * makeRequest handles POST only, through a fresh client without those cookies. Download3dScript
 * uses the shared cookie client, so a constructor must have built it first.
 */
using System;
using System.Net;
using System.Net.Http;
using sldLoginManager;
using System.IO;
using System.Collections.Generic;


namespace SldWebAPIUtils
{
    public class SldHttpClient
    {
        /// <summary>
        /// Timeout in seconds for both the shared and the per-call clients: 300 seconds, or five
        /// minutes.
        /// </summary>
        private const int WEBTIMEOUT = 300;
        private sldLoginManager.LoginManager loginManager = new sldLoginManager.LoginManager();
        protected string spaceURL = "";
        protected string passportURL = "";
        protected string CasCookie = "";
        protected string tenantId = "";
        protected string compassURL = "";
        protected string securityContext = "";
        /// <summary>
        /// Static, so the last constructor that found a cookie decides which client every instance
        /// uses.
        /// </summary>
        private static HttpClientHandler m_handler;
        private static System.Net.Http.HttpClient m_client;
        protected string m_endPoint;

        public SldHttpClient(string endPointIn)
        {
            m_endPoint = endPointIn;
            
            spaceURL = loginManager.getSpaceURL();
            passportURL = loginManager.getPassportURL();
            CasCookie = loginManager.getCASCookie();
            tenantId = loginManager.getTenantId();
            compassURL = loginManager.getMyAppsURL();

            if (!String.IsNullOrEmpty(CasCookie) && !String.IsNullOrEmpty(passportURL))
            {
                // Workaround to enable TLS in 4.8.1 framework
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // Strip out the portion that tells the CAS Cookie name
                CasCookie = CasCookie.Replace("CASTGC=", "");

                // After stripping, "CASTGC=abc" leaves "abc"; a cookie that was only the prefix
                // leaves an empty string, and then no client is built.
                if (!String.IsNullOrEmpty(CasCookie))
                {
                    // Create the request with the necessary cookies
                    Uri casUri = new Uri(passportURL);

                    m_handler = new System.Net.Http.HttpClientHandler();
                    m_handler.CookieContainer = new CookieContainer(20);
                    // The same value is sent under both the plain name and the tenant-suffixed
                    // name, scoped to the passport URL's host.
                    m_handler.CookieContainer.Add(casUri, new Cookie("CASTGC", CasCookie));
                    m_handler.CookieContainer.Add(casUri, new Cookie("CASTGC_" + tenantId, CasCookie));

                    m_client = new System.Net.Http.HttpClient(m_handler);
                    m_client.Timeout = TimeSpan.FromSeconds(WEBTIMEOUT);
                }
            }            
        }

        /// <summary>
        /// Only RT_POST is dispatched. Any other method type returns an empty string with code 0
        /// and an empty errInfo, without sending anything.
        /// </summary>
        public string makeRequest(SldHttpRequest sldHttpRequest, out int responseCode, out string errInfo)
        {
            responseCode = 0;
            errInfo = string.Empty;

            if (sldHttpRequest.methodType == HttpRequestType.RT_POST)
            {
                return makePostRequest(sldHttpRequest, out responseCode, out errInfo);
            }
            return string.Empty;
        }

        /// <summary>
        /// Posts the body to m_endPoint with a new client per call and blocks on .Result. The
        /// status code is recorded for any response, success or not, and the body is returned
        /// either way. Exceptions, including a content type the header parser rejects, go to
        /// errInfo and leave an empty response with code 0.
        /// </summary>
        protected string makePostRequest(SldHttpRequest sldHttpRequest, out int responseCode, out string errInfo)
        {
            string responseStr = string.Empty;
            responseCode = 0;
            errInfo = string.Empty;

            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
            client.Timeout = TimeSpan.FromSeconds(WEBTIMEOUT);

            try
            {
                var content = new StringContent(sldHttpRequest.body);
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(sldHttpRequest.contentType);

                using (HttpResponseMessage response = client.PostAsync(m_endPoint, content).Result)
                {
                    responseCode = (int)response.StatusCode;
                    using (HttpContent strResponse = response.Content)
                    {
                        responseStr = strResponse.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                errInfo = e.Message;
            }

            return responseStr;
        }

        /// <summary>
        /// Casts the numeric option to eLoginInfoOptions and asks LoginManager again rather than
        /// using the fields cached by the constructor. A number with no matching case returns
        /// "InvalidOption", and paramIn is used only for the transient service token.
        /// </summary>
        public string GetLoginInformation(long lOption, string paramIn = "")
        {
            string val = "";
            eLoginInfoOptions option = (eLoginInfoOptions)lOption;

            switch (option)
            {
                case eLoginInfoOptions.CASCookies:
                    val = loginManager.getCASCookie();
                    break;
                case eLoginInfoOptions.PlatformURL:
                    val = loginManager.getPlatFormURL();
                    break;
                case eLoginInfoOptions.PassportURL:
                    val = loginManager.getPassportURL();
                    break;
                case eLoginInfoOptions.TenantID:
                    val = loginManager.getTenantId();
                    break;
                case eLoginInfoOptions.SpaceURL:
                    val = loginManager.getSpaceURL();
                    break;
                case eLoginInfoOptions.RegistryURL:
                    val = loginManager.getRegistryURL();
                    break;
                case eLoginInfoOptions.TransientAuthForService:
                    val = loginManager.getTransientAuthenticationTokenForService(paramIn);
                    break;
                default:
                    val = "InvalidOption";
                    break;
            }

            return val;
        }

        /// <summary>
        /// Posts the job ticket as a form, with __fcs__jobTicket and attachment=true, to
        /// strTicketUrl through the shared cookie client. It returns the body through strOutputJson
        /// and also saves it as strFileName.json in the temp folder, or in LocalApplicationData
        /// when the temp path is empty. Returns true on a success status even if the file write
        /// then fails. A bad URL, a missing shared client or any other exception prints to the
        /// console and returns false.
        /// </summary>
        public bool Download3dScript(string strTicketUrl, string strTicket, string strFileName, ref string strOutputJson)
        {
            bool bOut = false;
            try
            {
                string finalPath = "";
                string sTargetfolder = System.IO.Path.GetTempPath();
                if (string.IsNullOrEmpty(sTargetfolder))
                    finalPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), strFileName + ".json");
                else
                    finalPath = System.IO.Path.Combine(sTargetfolder, strFileName + ".json");

                Uri url = new Uri(strTicketUrl);
                var dict = new Dictionary<string, string>
                {
                    { "__fcs__jobTicket", strTicket },
                    { "attachment", "true" }
                };

                var formContent = new FormUrlEncodedContent(dict);
                var response = m_client.PostAsync(url, formContent).Result;

                if (response != null && response.IsSuccessStatusCode)
                {
                    strOutputJson = response.Content.ReadAsStringAsync().Result;
                    bOut = true;
                    //write in the file
                    try
                    {
                        // The file receives the raw bytes of the body, and FileMode.Create
                        // replaces any existing file of the same name.
                        using (FileStream fs = new FileStream(finalPath, FileMode.Create))
                        {
                            byte[] apiResult = response.Content.ReadAsByteArrayAsync().Result;
                            fs.Write(apiResult, 0, apiResult.Length);
                            fs.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error in downloading the file. " + e.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return bOut;

        }
    }
}
