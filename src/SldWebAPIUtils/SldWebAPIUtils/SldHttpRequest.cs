namespace SldWebAPIUtils
{
    /**
   * <summary>An Http request to send to an endpoint</summary>
   */
    public class SldHttpRequest
    {
        /**
        * <summary>Request type</summary>
        **/
        public HttpRequestType methodType { get; set; }

        /**
        * <summary>Request body</summary>
        **/
        public string body { get; set; }

        /**
        * <summary>Content type of the body</summary>
        **/
        public string contentType { get; set; }
    }
}
