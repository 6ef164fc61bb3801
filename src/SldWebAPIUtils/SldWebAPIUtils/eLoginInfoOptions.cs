namespace SldWebAPIUtils
{
    /// <summary>
    /// Enum for getting information from a particular realm.
    /// </summary>
    enum eLoginInfoOptions : long
    {
        /// <summary>
        /// This is the morsel of information obtained after successful login. The cookie should be stored in the HttpContext 
        /// and passed as a header to service calls. 'CASTGC=' must be prepended to the returned value when using this as
        /// header in any request.
        /// </summary>
        CASCookies = 0,
        PlatformURL = 1,

        /// <summary>
        /// Passport Service URL obtained from cas-config.xml, related to the user.
        /// </summary>
        PassportURL = 2,

        /// <summary>
        /// MyApps URL obtained from cas-config.xml, related to the user
        /// </summary>
        MyAppsURL = 3,
        TenantID = 4,
        DSDriveSync = 5,
        /// <summary>
        /// Value 6 is skipped and numbering runs from 5 to 7. Each member has an explicit long
        /// value. Renaming or reordering keeps its number, but changing a number changes which
        /// option it selects wherever that number is passed.
        /// </summary>
        TenantIDs = 7,
        SwymURL = 8,
        PlatformLogout = 9,
        SpaceURL = 10,
        RegistryURL = 11,
        UserFullName = 12,
        LoginUserName = 13,
        TenantIDList = 14,


        /// <summary>
        /// Numbering goes on at 15. By name, 15 and 16 pair with 2 and 3.
        /// </summary>
        PassportURLForTenant = 15,

        /// <summary>
        /// MyApps URL obtained from cas-config.xml, related to the user.
        /// </summary>
        MyAppsURLForTenant = 16,

        /// <summary>
        /// Retrieve the list of roles assigned to the user.
        /// </summary>
        Roles = 17,
        TransientAuthForService = 18,

        /// <summary>
        /// service URL obtained from cas-config.xml, related to the user
        /// </summary>
        ServiceURL = 19,
    }
}
