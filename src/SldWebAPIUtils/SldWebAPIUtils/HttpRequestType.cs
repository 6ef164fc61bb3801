namespace SldWebAPIUtils
{
    /**
   * <summary>Types of Http request</summary>
   */
    public enum HttpRequestType
    {
        /**
        * <summary>Request type GET</summary>
        **/
        RT_GET,

        /**
        * <summary>Request type POST</summary>
        **/
        RT_POST,

        /**
         * <summary>Request type PUT</summary>
         **/
        RT_PUT,

        /**
         * <summary>Request type DELETE</summary>
         **/
        RT_DELETE
    }
}
