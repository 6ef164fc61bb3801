/*
 * Parses JSON responses from web services into strings, flags, lists and dictionaries, and builds
 * one preference payload. Most parsers walk JavaScriptSerializer's untyped output as nested
 * Dictionary<string, object> and object[] values, checking each step with TryGetValue and a type
 * test. When they catch an exception they log it and return an empty string, false, null or an
 * unchanged ref. The assistant list and mouse preference go through DataContractJsonSerializer
 * with the attributed classes here, while search results and policies bind to typed classes. For
 * the duplicate-title report, GetWorkContext builds the status map that GetDuplicateTitlesFromJSON
 * uses to produce six-field lines, which DumpTitlesInfoToCsv escapes and writes.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

//This structure will hold Companion Info
namespace SldWebAPIUtils.JSONHandling
{
    /// <summary>
    /// One entry of the assistant list read by HasAssistant. Each DataMember Name is the JSON key
    /// its property binds to, so renaming a property is harmless but changing a Name breaks the
    /// mapping; keys absent from the JSON leave the property null.
    /// </summary>
    [DataContract]
    public class Assistant
    {
        [DataMember(Name = "assistant__id")]
        public string AssistantId { get; set; }
        [DataMember(Name = "assistant__name")]
        public string AssistantName { get; set; }
        [DataMember(Name = "assistant__namespace")]
        public string AssistantNamespace { get; set; }
        [DataMember(Name = "assistant__description")]
        public string AssistantDescription { get; set; }
        [DataMember(Name = "assistant__version")]
        public string AssistantVersion { get; set; }
        [DataMember(Name = "assistant__packaging__name")]
        public string AssistantPackagingName { get; set; }
        [DataMember(Name = "assistant__packaging__description")]
        public string AssistantPackagingDescription { get; set; }
        [DataMember(Name = "assistant__packaging__companion")]
        public string[] AssistantPackagingCompanion { get; set; }
        [DataMember(Name = "companion__user_login")]
        public string CompanionUserLogin { get; set; }
        [DataMember(Name = "assistant__packaging__icon")]
        public string AssistantPackagingIcon { get; set; }
    }

    public class JSONUtils
    {
        /// <summary>
        /// JSON property names shared by the lookups below, so editing one changes what every
        /// method using it reads.
        /// </summary>
        private static class Keys
        {
            public const string SecurityContext = "SecurityContext";
            public const string AccessToken = "access_token";
            public const string Tickets = "tickets";
            public const string Ticket = "ticket";
            public const string TicketUrl = "ticketUrl";
            public const string Member = "member";
            public const string Ids = "ids";
            public const string Id = "id";
            public const string Status = "status";
            public const string CSRF = "csrf";
            public const string Url = "url";
            public const string Title = "title";
            public const string Type = "type";
            public const string JobTicket = "jobticket";
            public const string ActionUrl = "actionurl";
            public const string Result = "result";
            public const string DerivedOutputRule = "derivedOutputRule";
            public const string Category = "category";
            public const string InputStreamId = "inputStreamId";
            public const string RuleType = "ruleType";
            public const string Target = "target";
            public const string RuleId = "ruleId";
        }
        /// <summary>
        /// One shared instance used by GetToken, TryGetValueFromResponse and GetConversionRuleId;
        /// the other methods create their own serializer on each call.
        /// </summary>
        private static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer();

        /// <summary>
        /// Expects a root object keyed by tenant id, each tenant an object keyed by service name,
        /// and each service an object holding a string url. URLs are appended in serviceNames order
        /// but only for services found, so the result can be shorter than serviceNames and an index
        /// does not identify a name: asking for A, B and C where only A and C exist returns two
        /// URLs and logs B. Empty arguments or a parse exception return an empty array.
        /// </summary>
        public static string[] GetServiceUrlfromJOSNContent(string jsonContent, string tenantId, string[] serviceNames)
        {
            List<string> servicesEndpoint = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(jsonContent) && !string.IsNullOrEmpty(tenantId) && serviceNames != null && serviceNames.Length > 0)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(jsonContent) as Dictionary<string, object>;

                    object tenantObj;
                    // A missing tenant, or a tenant value that is not an object, logs nothing and
                    // yields an empty array.
                    if (root != null && root.TryGetValue(tenantId, out tenantObj))
                    {
                        Dictionary<string, object> tenant = tenantObj as Dictionary<string, object>;
                        if (tenant != null)
                        {
                            foreach (var serviceName in serviceNames)
                            {
                                object serviceObj;
                                if (tenant.TryGetValue(serviceName, out serviceObj))
                                {
                                    Dictionary<string, object> service = serviceObj as Dictionary<string, object>;
                                    object urlObj;
                                    if (service != null && service.TryGetValue(Keys.Url, out urlObj))
                                    {
                                        string urlStr = urlObj as string;
                                        if (urlStr != null)
                                        {
                                            servicesEndpoint.Add(urlStr);
                                            // continue skips the not-found log below, which every
                                            // other path through the loop body reaches.
                                            continue;
                                        }
                                    }
                                }
                                // If either condition fails, log it
                                Logger.Log("Requested " + serviceName + " url not found");
                            }
                        }
                    }
                }
                else
                {
                    Logger.Log("No valid content found.");
                }
            }
            catch
            {
                Logger.Log("Exception in GetServiceUrlfromJOSNString");
            }

            return servicesEndpoint.ToArray();
        }

        /// <summary>
        /// Reads only the first preference of the first repository: its value becomes mousePref,
        /// and it counts as locked if either locked or lockState is true. The outs are set to empty
        /// and false first, so an empty input, missing repositories or missing preferences leave
        /// those defaults. There is no catch here, so malformed JSON makes ReadObject throw to the
        /// caller.
        /// </summary>
        public static void GetMousePreferenceFromJSONString(string jsonContent, out string mousePref, out bool isLocked)
        {
            mousePref = String.Empty;
            isLocked = false;

            if (String.IsNullOrEmpty(jsonContent))
            {
                return;
            }

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(MySessionPreference));
            // The string is turned into UTF-16 bytes with Encoding.Unicode to feed the
            // stream-based serializer.
            MemoryStream memStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(jsonContent));
            MySessionPreference sessionPref = ser.ReadObject(memStream) as MySessionPreference;

            // ?.Count() > 0 is false when the array is null, because a null int? compares false,
            // so both null and empty arrays are skipped.
            if (sessionPref != null && (sessionPref.repositories?.Count() > 0))
            {
                if (sessionPref.repositories[0].preferences?.Count() > 0)
                {
                    MSPreference pref = sessionPref.repositories[0].preferences[0];
                    mousePref = pref.value;
                    isLocked = pref.locked || pref.lockState;
                }
            }

        }

        /// <summary>
        /// Builds the one-repository, one-preference shape that GetMousePreferenceFromJSONString
        /// reads back. JavaScriptSerializer ignores the DataMember attributes and uses property
        /// names, which here equal the DataMember names, so the output carries the keys
        /// repositories, name, preferences, value, locked, lockState and datatype, with lockState
        /// written as false as well.
        /// </summary>
        public static string GetJSONStringToSetMousePref(string mousePref)
        {
            MSPreference pref = new MSPreference();
            pref.name = "SWNavigationMode";
            pref.value = mousePref;
            pref.locked = false;
            pref.datatype = "enum";
            MSRepository repository = new MSRepository();
            repository.name = "VisualizationRepository";
            repository.preferences = new MSPreference[] { pref };
            MySessionPreference sessionPref = new MySessionPreference();
            sessionPref.repositories = new MSRepository[] { repository };
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(sessionPref);
        }

        /// <summary>
        /// Returns the top-level redirect URL string, or empty when the input is empty, is not an
        /// object, lacks the key, holds a non-string there or fails to parse.
        /// </summary>
        public static string ExtractRedirectUrl(string responseJSON)
        {
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(responseJSON) as Dictionary<string, object>;

                    // Look for the url
                    object urlObj;
                    if (root != null && root.TryGetValue("x3ds_service_redirect_url", out urlObj))
                    {
                        string urlStr = urlObj as string;

                        if (urlStr != null)
                        {
                            return urlStr;
                        }
                    }

                }
                catch
                {
                    Logger.Log("\nException in ExtractRedirectUrl");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when the top-level sharebylink value is the string "true" in that exact case.
        /// A JSON boolean deserializes as bool, fails the string test and gives false, as do a
        /// missing key and parse errors.
        /// </summary>
        public static bool GetShareByLinkValue(string responseJSON)
        {
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(responseJSON) as Dictionary<string, object>;

                    // Look for the sharebylink value
                    object shareByLinkObj;
                    if (root != null && root.TryGetValue("sharebylink", out shareByLinkObj))
                    {
                        string boolStr = shareByLinkObj as string;

                        if (boolStr != null)
                        {
                            return boolStr.CompareTo("true") == 0;
                        }
                    }
                }
                catch
                {
                    Logger.Log("\nException in GetShareByLinkValue");
                }
            }
            return false;
        }

        /// <summary>
        /// Appends one entry per element of the top-level items array to each of the three caller
        /// lists, so the same index in titles, types and ids refers to the same item. A missing or
        /// non-string field adds null rather than being skipped, which keeps the lists aligned.
        /// Returns true only for a non-empty items array; the lists are appended to, never cleared.
        /// </summary>
        public static bool Get3DDriveFolderContentValue(string responseJSON, ref List<string> titles, ref List<string> types, ref List<string> ids)
        {
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(responseJSON) as Dictionary<string, object>;

                    // Look for the items
                    object itemsObj;
                    if (root != null && root.TryGetValue("items", out itemsObj))
                    {
                        var itemsArr = itemsObj as object[];

                        if (itemsArr != null && itemsArr.Length > 0)
                        {
                            // The foreach casts every element to a dictionary, so an element that
                            // is not an object throws, and the catch returns false with earlier
                            // entries already appended.
                            foreach (Dictionary<string, object> item in itemsArr)
                            {
                                object title;
                                item.TryGetValue(Keys.Title, out title);
                                titles.Add(title as string);

                                object type;
                                item.TryGetValue(Keys.Type, out type);
                                types.Add(type as string);

                                object id;
                                item.TryGetValue(Keys.Id, out id);
                                ids.Add(id as string);
                            }
                            return true;
                        }
                    }
                }
                catch
                {
                    Logger.Log("\nException in GetFolderContentValue");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the top-level id only when it is a string; a numeric id and every failure give
        /// an empty string.
        /// </summary>
        public static string GetId(string responseJSON)
        {
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(responseJSON) as Dictionary<string, object>;

                    // Look for the id
                    object idObj;
                    if (root != null && root.TryGetValue(Keys.Id, out idObj))
                    {
                        string idStr = idObj as string;

                        if (idStr != null)
                        {
                            return idStr;
                        }
                    }

                }
                catch
                {
                    Logger.Log("\nException in GetFolderContentValue");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the three refs only when all three top-level keys hold strings, so a partial
        /// response leaves every ref at its incoming value rather than mixing old and new values.
        /// </summary>
        public static void GetJobTicket(string responseJSON, ref string ticket, ref string jobTicket, ref string actionUrl)
        {
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, object> root = js.DeserializeObject(responseJSON) as Dictionary<string, object>;

                    // Look for the tickets and the action url
                    object ticketObj;
                    object jobTicketObj;
                    object actionObj;
                    if (root != null && root.TryGetValue(Keys.Ticket, out ticketObj) && ticketObj is string && root.TryGetValue(Keys.JobTicket, out jobTicketObj) && jobTicketObj is string && root.TryGetValue(Keys.ActionUrl, out actionObj) && actionObj is string)
                    {
                        ticket = ticketObj as string;
                        jobTicket = jobTicketObj as string;
                        actionUrl = actionObj as string;
                    }

                }
                catch
                {
                    Logger.Log("\nException in GetFolderContentValue");
                }
            }
        }

        /// <summary>
        /// This method converts JavaScript object notation into its String equivalent object 
        /// using the JavaScriptSerializer class.
        /// This function is used to get the KeyValue pair for the Preference Json.
        /// </summary>

        public static Dictionary<string, string> ConvertJSONToDirectory(string json)
        {
            // Expects a flat JSON object; any failure is caught and returns null, so callers must
            // test for null rather than for an empty dictionary.
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                return serializer.Deserialize<Dictionary<string, string>>(json);
            }
            catch
            {
                Logger.Log("\nException in ConvertJSONToDirectory");
                return null;
            }
        }

        /// <summary>
        /// This method converts JavaScript object notation and gives the swym Result keyvalue.
        /// This function is used to get the KeyValue pair for the swym Result Key.
        /// </summary>
        public static string Get3DSwymResultContent(string swymResponseJSON, string contentName)
        {
            // Reads root.result[contentName] and converts it with ToString, so 42 comes back as
            // "42" and true as "True". A missing key or a non-object result gives empty, and a
            // null value throws inside the try and also gives empty.
            string result = string.Empty;

            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                Dictionary<string, object> root = js.DeserializeObject(swymResponseJSON) as Dictionary<string, object>;

                // Look for the result
                object resultObj;
                if (root != null && root.TryGetValue(Keys.Result, out resultObj))
                {
                    Dictionary<string, object> resultDict = resultObj as Dictionary<string, object>;

                    object tokenVal;
                    if (resultDict != null && resultDict.TryGetValue(contentName, out tokenVal))
                    {
                        result = tokenVal.ToString();
                    }

                }
            }
            catch
            {
                Logger.Log("\nException in GetServerToken");
            }

            return result;
        }

        public static string GetCSRFToken(string json, string contentName)
        {
            // Same walk as Get3DSwymResultContent but under the top-level csrf object:
            // root.csrf[contentName] as text, or empty on any miss or caught exception.
            string csrfToken = string.Empty;
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                Dictionary<string, object> root = js.DeserializeObject(json) as Dictionary<string, object>;
                // Look for the csrf token
                object csrfObj;
                if (root != null && root.TryGetValue(Keys.CSRF, out csrfObj))
                {
                    Dictionary<string, object> csrf = csrfObj as Dictionary<string, object>;

                    object tokenVal;
                    if (csrf != null && csrf.TryGetValue(contentName, out tokenVal))
                    {
                        csrfToken = tokenVal.ToString();
                    }

                }
            }
            catch
            {
                Logger.Log("\nException in GetCSRFToken");
            }
            return csrfToken;
        }

        public static string GetSecurityContext(string json)
        {
            return GetToken(json, Keys.SecurityContext);
        }

        public static string GetAccessToken(string json)
        {
            return GetToken(json, Keys.AccessToken);
        }

        /// <summary>
        /// Binds the whole JSON to a string-to-string dictionary, so it expects a flat object. A
        /// missing key makes the indexer throw KeyNotFoundException, which is logged with its
        /// message and leaves the empty default.
        /// </summary>
        private static string GetToken(string json, string tokenKey)
        {
            var token = string.Empty;
            try
            {
                Dictionary<string, string> dictionaryRoot = Serializer.Deserialize<Dictionary<string, string>>(json);
                token = dictionaryRoot[tokenKey];
            }
            catch (Exception e)
            {
                Logger.Log($"\nException in GetToken: {e.Message}");
            }
            return token;
        }

        public static bool GetDownloadTicketValue(string responseJSON, ref string strTicket, ref string strTicketUrl)
        {
            // Reads ticket and ticketUrl from the tickets array. The refs are passed as out, so
            // they are overwritten with null even when nothing is found.
            return TryGetValueFromResponse(responseJSON, Keys.Tickets, Keys.Ticket, Keys.TicketUrl, out strTicket, out strTicketUrl);
        }

        public static string GetConversionRequestStatus(string responseJSON, ref string strJobId)
        {
            // Initialize to "FAILED".
            string strResultStatus = "FAILED";
            // status stays null when the member array is missing or empty, and the null-coalesce
            // then returns "FAILED"; strJobId is overwritten through out either way.
            TryGetValueFromResponse(responseJSON, Keys.Member, Keys.Id, Keys.Status, out strJobId, out string status);
            return status ?? strResultStatus;
        }

        public static bool GetRepresentationId(string responseJSON, ref string strRepId, ref string strType)
        {
            // The id and type come from whichever member TryGetValueFromResponse settles on under
            // its 3DShape rule.
            return TryGetValueFromResponse(responseJSON, Keys.Member, Keys.Id, Keys.Type, out strRepId, out strType);
        }

        /// <summary>
        /// Walks root[key] as an array and reads valueKey1 and valueKey2 from each element,
        /// overwriting both outs every time. It stops at the first element whose second value
        /// equals "3DShape" ignoring case, and otherwise ends holding the last element's values.
        /// For example, members typed Part, 3DShape and Drawing yield the second member's pair.
        /// Returns true once a non-empty array is walked; an empty input, missing key, empty array
        /// or caught exception returns false.
        /// </summary>
        private static bool TryGetValueFromResponse(string responseJSON, string key, string valueKey1, string valueKey2, out string value1, out string value2)
        {
            // The outs are nulled first so every early return leaves them with a defined value.
            value1 = null;
            value2 = null;

            if (string.IsNullOrEmpty(responseJSON))
            {
                return false;
            }

            try
            {
                Dictionary<string, object> root = Serializer.DeserializeObject(responseJSON) as Dictionary<string, object>;
                if (root != null && root.TryGetValue(key, out var itemsObj))
                {
                    if (itemsObj is object[] items && items.Length > 0)
                    {
                        foreach (var item in items)
                        {
                            var member = item as Dictionary<string, object>;

                            member.TryGetValue(valueKey1, out var val1);
                            value1 = val1 as string;

                            member.TryGetValue(valueKey2, out var val2);
                            value2 = val2 as string;

                            if (value2.Equals("3DShape", StringComparison.OrdinalIgnoreCase))
                            {
                                break;
                            }
                        }
                        return true;
                    }
                }
            }
            catch
            {
                Logger.Log($"\nException in TryGetValueFromResponse for key: {key}");
            }
            return false;
        }

        /// <summary>
        /// Scans every member's derivedOutputRule object and compares category, inputStreamId,
        /// ruleType and target with the arguments, ignoring case; missing or null fields read as
        /// empty. The loop does not stop at a match, so with several matches the last one's ruleId
        /// is kept. strConversionRuleId is left untouched when nothing matches, and the method
        /// returns true only if some member matched.
        /// </summary>
        public static bool GetConversionRuleId(string responseJSON, ref string strConversionRuleId, string category, string inputStreamId, string ruleType, string target)
        {
            bool result = false;

            if (string.IsNullOrEmpty(responseJSON))
            {
                return result;
            }

            try
            {
                Dictionary<string, object> root = Serializer.DeserializeObject(responseJSON) as Dictionary<string, object>;
                if (root != null && root.TryGetValue(Keys.Member, out var membersObj))
                {
                    if (membersObj is object[] members && members.Length > 0)
                    {
                        foreach (var item in members)
                        {
                            var member = item as Dictionary<string, object>;
                            if (member.TryGetValue(Keys.DerivedOutputRule, out var derivedOutputRuleObj))
                            {
                                if (derivedOutputRuleObj is Dictionary<string, object> derivedOutputRule)
                                {
                                    // Local helper that turns a missing key or null value into an
                                    // empty string and anything else into its ToString text, so
                                    // numeric fields compare as text.
                                    string GetString(Dictionary<string, object> dict, string key)
                                    {
                                        if (!dict.TryGetValue(key, out var obj))
                                            return string.Empty;

                                        return obj?.ToString() ?? string.Empty;
                                    }

                                    if (string.Equals(GetString(derivedOutputRule, Keys.Category), category, StringComparison.OrdinalIgnoreCase) &&
                                        string.Equals(GetString(derivedOutputRule, Keys.InputStreamId), inputStreamId, StringComparison.OrdinalIgnoreCase) &&
                                        string.Equals(GetString(derivedOutputRule, Keys.RuleType), ruleType, StringComparison.OrdinalIgnoreCase) &&
                                        string.Equals(GetString(derivedOutputRule, Keys.Target), target, StringComparison.OrdinalIgnoreCase))
                                    {
                                        strConversionRuleId = GetString(derivedOutputRule, Keys.RuleId);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Logger.Log("\nException in GetConversionRuleId");
            }

            return result;
        }

        /// <summary>
        /// Parses duplicate title objects from JSON and adds one comma-separated line per result to titlesInfo.
        /// </summary>
        /// <returns>True if the JSON content was not empty and was processed.</returns>
        public static bool GetDuplicateTitlesFromJSON(string responseJSON, ref List<string> titlesInfo, Dictionary<string, string> workCtxDict)
        {
            // Each search result becomes one line of six comma-joined fields: model name, resource
            // id, revision, status, project and preview URL, in the order of the header
            // DumpTitlesInfoToCsv writes. Attributes that are absent leave their field empty, and
            // results with null Attributes are skipped. A caught exception still returns true and
            // keeps the lines added so far.
            if (!string.IsNullOrEmpty(responseJSON))
            {
                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    RootObject root = serializer.Deserialize<RootObject>(responseJSON);

                    if (root == null || root.Results == null)
                    {
                        Logger.Log("\nRootObject or Results is null");
                        return false;
                    }

                    foreach (var result in root.Results)
                    {
                        string d6wResourceId = "";
                        string d6wVersion = "";
                        string d6wStatus = "";
                        string d6wContext = "";
                        string v_mdlName = "";                        
                        string previewUrl = "";                        

                        if (result.Attributes == null)
                        {
                            Logger.Log("\nAttributes is null for a result");
                            continue;
                        }

                        foreach (var attr in result.Attributes)
                        {
                            // Attribute names are matched exactly; any other name is ignored, and
                            // a repeated name overwrites the earlier value.
                            switch (attr.Name)
                            {
                                case "resourceid":
                                    d6wResourceId = attr.Value;
                                    break;
                                case "ds6w:where/ds6w:context/ds6w:project":
                                    d6wContext = attr.Value;
                                    break;
                                // workCtxDict is expected to come from GetWorkContext, whose keys
                                // take the form policy.state, so a raw status such as "P.S" is
                                // replaced by that state's user name.
                                case "ds6w:what/ds6w:status":
                                    // Fill status with the found value if available
                                    if (!string.IsNullOrEmpty(attr.Value) &&
                                        workCtxDict.TryGetValue(attr.Value, out var mapped))
                                    {
                                        d6wStatus = mapped;
                                    }
                                    else
                                    {
                                        // Fallback: keep the raw value
                                        d6wStatus = attr.Value;
                                    }
                                    break;
                                case "ds6wg:XCADItemExtension.V_ModelName":
                                    v_mdlName = attr.Value;
                                    break;
                                case "ds6wg:revision":
                                    d6wVersion = attr.Value;
                                    break;
                                case "preview_url":
                                    previewUrl = attr.Value;
                                    break;
                            }
                        }

                        // Fields are joined unescaped here; DumpTitlesInfoToCsv splits the line at
                        // most six ways and escapes each part before writing it.
                        titlesInfo.Add($"{v_mdlName},{d6wResourceId},{d6wVersion},{d6wStatus},{d6wContext},{previewUrl}");
                    }
                }
                catch
                {
                    Logger.Log("\nException in GetDuplicateTitlesInfo");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dumps the titles information to a CSV file in the temp folder.
        /// </summary>
        /// <param name="titlesInfo">List of titles info strings to dump.</param>
        public static void DumpTitlesInfoToCsv(List<string> titlesInfo)
        {
            // Writes a new UTF-8 file in the temp folder, named from the local time in
            // yyyyMMdd_HHmmss form, so two dumps within the same second replace one file because
            // append is false. A null or empty list writes nothing, and the split limit of 6
            // leaves any extra commas inside the sixth part, which CsvEscape then quotes.
            if (titlesInfo == null || titlesInfo.Count == 0)
                return;
            try
            {
                string tempPath = System.IO.Path.GetTempPath();
                string fileName = $"TitlesInfo_{DateTime.Now:yyyyMMdd_HHmmss}.csv";
                string fullFilePath = System.IO.Path.Combine(tempPath, fileName);
                using (var writer = new StreamWriter(fullFilePath, false, System.Text.Encoding.UTF8))
                {
                    // Write header
                    writer.WriteLine("Title,PLMID,Revision,Maturity,CollabSpace,PreviewPath");
                    foreach (var title in titlesInfo)
                    {
                        // Split the title string into its components
                        var parts = title.Split(new[] { ',' }, 6);
                        // Lines with fewer than six parts, meaning fewer than five commas, are
                        // dropped without a log.
                        if (parts.Length >= 6)
                        {
                            for (int i = 0; i < parts.Length; i++)
                            {
                                parts[i] = CsvEscape(parts[i]);
                            }
                            writer.WriteLine(string.Join(",", parts));
                        }
                    }
                }
                Logger.Log($"TitlesInfo CSV dumped to temp folder: {fullFilePath}");
            }
            catch (Exception ex)
            {
                Logger.Log($"Error dumping TitlesInfo CSV: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses the workflow policy JSON and returns a dictionary mapping policy.state to stateUserName.
        /// </summary>
        public static Dictionary<string, string> GetWorkContext(string responseJson)
        {
            // Maps "policyName.stateSysName" to stateUserName across all policies; for example,
            // policy P with state S named Shown gives the key P.S with the value Shown. The first
            // pair for a repeated key wins. Empty input or null policies return an empty
            // dictionary, and a caught exception returns whatever was added before it, never null.
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(responseJson))
                return result;

            try
            {
                var serializer = new JavaScriptSerializer();
                var workObj = serializer.Deserialize<WorkObject>(responseJson);

                if (workObj == null || workObj.policies == null)
                    return result;

                foreach (var policy in workObj.policies)
                {
                    if (policy.states != null)
                    {
                        foreach (var state in policy.states)
                        {
                            string key = $"{policy.policyName}.{state.stateSysName}";
                            string value = state.stateUserName;
                            if (!result.ContainsKey(key))
                                result.Add(key, value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error parsing policy JSON: {ex.Message}");
            }
            return result;
        }

        /// <summary>
        /// Doubles every quote and wraps the value in quotes when it holds a comma, quote, CR or
        /// LF, so a"b becomes "a""b" and x,y becomes "x,y", while plain text is returned as is.
        /// Null becomes a quoted empty field.
        /// </summary>
        private static string CsvEscape(string value)
        {
            if (value == null) return "\"\"";
            bool needsQuotes = value.Contains(",") || value.Contains("\"") || value.Contains("\n") || value.Contains("\r");
            if (value.Contains("\""))
                value = value.Replace("\"", "\"\"");
            return needsQuotes ? $"\"{value}\"" : value;
        }

        /// <summary>
        /// Deserializes the JSON as an array of Assistant and looks for an exact, case-sensitive
        /// AssistantName match. First throws when nothing matches, so a missing assistant ends in
        /// the catch, which logs and returns false. Empty input and an empty array also return
        /// false.
        /// </summary>
        public static bool HasAssistant(String assistantName, string assistantListJson)
        {
            try
            {
                if (!String.IsNullOrEmpty(assistantListJson))
                {
                    // First deserialize compass _api JSON data
                    DataContractJsonSerializer assistantsSerializer = new DataContractJsonSerializer(typeof(Assistant[]));
                    MemoryStream memAssistantsStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(assistantListJson));
                    Assistant[] assistants = assistantsSerializer.ReadObject(memAssistantsStream) as Assistant[];
                    if ((assistants != null) && (assistants.Count() > 0))
                    {
                        Assistant assistantItem = assistants.First(assistant => assistant.AssistantName == assistantName);
                        return assistantItem != null;
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.Log("\nException in HasMechanicalDesigner: " + e.Message);
            }
            return false;
        }
    }

    //This structure will hold Mouse preference
    [DataContract]
    public class MySessionPreference
    {
        /// <summary>
        /// Root of the preference JSON; GetMousePreferenceFromJSONString reads only
        /// repositories[0].
        /// </summary>
        [DataMember(Name = "repositories")]
        public MSRepository[] repositories { get; set; }
    }

    [DataContract]
    public class MSRepository
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "preferences")]
        public MSPreference[] preferences { get; set; }
    }

    [DataContract]
    public class MSPreference
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "value")]
        public string value { get; set; }
        /// <summary>
        /// Both locked and lockState are read, and either being true marks the preference as
        /// locked.
        /// </summary>
        [DataMember(Name = "locked")]
        public bool locked { get; set; }
        [DataMember(Name = "lockState")]
        public bool lockState { get; set; }
        [DataMember(Name = "datatype")]
        public string datatype { get; set; }
    }

    /// <summary>
    /// Typed form of one service entry for ServiceUrlHelper; only url is bound.
    /// </summary>
    public class UrlContainer
    {
        public string url { get; set; }
    }

    public class ServiceUrlHelper
    {
        /// <summary>
        /// Looks up userKey, then each requested service, and returns one entry per distinct name.
        /// A missing service gets the text "Service not found" as its value rather than being left
        /// out, and a repeated name overwrites its own entry. A missing userKey prints to the
        /// console and returns an empty dictionary. There is no catch, so a null root throws to the
        /// caller.
        /// </summary>
        public static Dictionary<string, string> GetServiceUrls(Dictionary<string, Dictionary<string, UrlContainer>> root, string userKey, params string[] serviceNames)
        {
            var serviceUrls = new Dictionary<string, string>();
            if (!root.ContainsKey(userKey))
            {
                Console.WriteLine($"User key '{userKey}' not found.");
                return serviceUrls;
            }

            Dictionary<string, UrlContainer> services = root[userKey];
            foreach (var serviceName in serviceNames)
            {
                if (services.ContainsKey(serviceName))
                {
                    serviceUrls[serviceName] = services[serviceName].url;
                }
                else
                {
                    serviceUrls[serviceName] = "Service not found";
                }
            }
            return serviceUrls;
        }
    }

}
