/*
 * Checks JSONUtils' readers against small inline samples, each shaped like one service response,
 * and asserts the values extracted. The last test feeds empty, malformed or mismatched input and
 * expects empty strings, false, null or empty collections, with no exception escaping. Samples are
 * written with single quotes and pass through J before parsing. One test also writes a CSV to the
 * temp folder and reads back the newest matching file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SldWebAPIUtils.JSONHandling;
using Xunit;

namespace SldWebAPIUtils.Tests
{
    public class JSONUtilsTests
    {
        // JSON written with single quotes for readability.
        private static string J(string json) => json.Replace('\'', '"');

        [Fact]
        public void ServiceUrlsAreReadForTheTenant()
        {
            // The tenant holds the first and third requested names, and the second exists only
            // under "R1". The result shows that only the tenant's own entries are read and that
            // missing names are skipped, in the requested order.
            string json = J("{'OI000':{'3DSpace':{'url':'https://space'},'3DSwym':{'url':'https://swym'}},'R1':{'3DDrive':{'url':'https://other'}}}");
            Assert.Equal(new[] { "https://space", "https://swym" },
                JSONUtils.GetServiceUrlfromJOSNContent(json, "OI000", new[] { "3DSpace", "3DDrive", "3DSwym" }));

            var root = new Dictionary<string, Dictionary<string, UrlContainer>>
            {
                ["OI000"] = new Dictionary<string, UrlContainer> { ["3DSpace"] = new UrlContainer { url = "https://space" } }
            };
            // Unlike the JSON overload, this helper keeps a name that is missing from the tenant
            // and maps it to the text "Service not found".
            var urls = ServiceUrlHelper.GetServiceUrls(root, "OI000", "3DSpace", "3DDrive");
            Assert.Equal("https://space", urls["3DSpace"]);
            Assert.Equal("Service not found", urls["3DDrive"]);
        }

        [Fact]
        public void MousePreferenceRoundTripsAndLockStateLocks()
        {
            // The string built for setting a preference is parsed back to the same value, with
            // locked false.
            JSONUtils.GetMousePreferenceFromJSONString(JSONUtils.GetJSONStringToSetMousePref("CATIA"), out string pref, out bool locked);
            Assert.Equal("CATIA", pref);
            Assert.False(locked);

            // The sample has 'locked' false and 'lockState' true; the asserted true shows that the
            // out flag follows lockState.
            JSONUtils.GetMousePreferenceFromJSONString(J("{'repositories':[{'preferences':[{'value':'SolidWorks','locked':false,'lockState':true}]}]}"), out pref, out locked);
            Assert.Equal("SolidWorks", pref);
            Assert.True(locked);
        }

        [Fact]
        public void TokensAreRead()
        {
            Assert.Equal("ctx::Owner", JSONUtils.GetSecurityContext(J("{'SecurityContext':'ctx::Owner'}")));
            Assert.Equal("abc", JSONUtils.GetAccessToken(J("{'token_type':'Bearer','access_token':'abc'}")));
            // The second argument names the field to read inside the csrf object.
            Assert.Equal("tok", JSONUtils.GetCSRFToken(J("{'success':true,'csrf':{'name':'ENO_CSRF_TOKEN','value':'tok'}}"), "value"));
            Assert.Equal("s1", JSONUtils.Get3DSwymResultContent(J("{'result':{'ServerToken':'s1'}}"), "ServerToken"));
        }

        [Fact]
        public void RedirectShareByLinkAndDictionaryAreRead()
        {
            Assert.Equal("https://redirect", JSONUtils.ExtractRedirectUrl(J("{'x3ds_service_redirect_url':'https://redirect'}")));
            // sharebylink is a JSON string "true" or "false", not a boolean, and is read into a
            // bool.
            Assert.True(JSONUtils.GetShareByLinkValue(J("{'sharebylink':'true'}")));
            Assert.False(JSONUtils.GetShareByLinkValue(J("{'sharebylink':'false'}")));
            var dict = JSONUtils.ConvertJSONToDirectory(J("{'a':'1','b':'2'}"));
            Assert.Equal("1", dict["a"]);
            Assert.Equal("2", dict["b"]);
        }

        [Fact]
        public void DriveFolderContentAndIdAreRead()
        {
            var titles = new List<string>();
            var types = new List<string>();
            var ids = new List<string>();
            // The three lists are filled side by side, one entry per item in document order; an
            // empty items array returns false, as tested further down.
            Assert.True(JSONUtils.Get3DDriveFolderContentValue(
                J("{'items':[{'title':'a.SLDPRT','type':'file','id':'1'},{'title':'Sub','type':'folder','id':'2'}]}"), ref titles, ref types, ref ids));
            Assert.Equal(new[] { "a.SLDPRT", "Sub" }, titles);
            Assert.Equal(new[] { "file", "folder" }, types);
            Assert.Equal(new[] { "1", "2" }, ids);
            Assert.Equal("F9", JSONUtils.GetId(J("{'id':'F9','title':'New'}")));
        }

        [Fact]
        public void ConversionTicketsStatusRepresentationAndRuleAreRead()
        {
            string ticket = "", jobTicket = "", actionUrl = "";
            JSONUtils.GetJobTicket(J("{'ticket':'t','jobticket':'jt','actionurl':'https://fcs'}"), ref ticket, ref jobTicket, ref actionUrl);
            Assert.Equal(new[] { "t", "jt", "https://fcs" }, new[] { ticket, jobTicket, actionUrl });

            string ticketUrl = "";
            Assert.True(JSONUtils.GetDownloadTicketValue(J("{'tickets':[{'ticket':'d1','ticketUrl':'https://fcs/d'}]}"), ref ticket, ref ticketUrl));
            Assert.Equal("d1", ticket);
            Assert.Equal("https://fcs/d", ticketUrl);

            string jobId = "";
            // Status and id come from the first member. Empty input and an object without member
            // both give "FAILED" rather than an empty string.
            Assert.Equal("SUCCEEDED", JSONUtils.GetConversionRequestStatus(J("{'member':[{'id':'J1','status':'SUCCEEDED'}]}"), ref jobId));
            Assert.Equal("J1", jobId);
            Assert.Equal("FAILED", JSONUtils.GetConversionRequestStatus("", ref jobId));
            Assert.Equal("FAILED", JSONUtils.GetConversionRequestStatus("{}", ref jobId));

            string repId = "", type = "";
            Assert.True(JSONUtils.GetRepresentationId(
                J("{'member':[{'id':'R1','type':'Drawing'},{'id':'R2','type':'3DShape'},{'id':'R3','type':'Other'}]}"), ref repId, ref type));
            // R2 is neither first nor last, so the choice is made by type rather than by position.
            Assert.Equal("R2", repId);

            string ruleId = "";
            // Both rules match on category, stream and ruleType; only target differs. Passing
            // "glb" against "GLB" in the data shows the target match ignores case.
            string rules = J("{'member':[" +
                "{'derivedOutputRule':{'category':'3D','inputStreamId':'SW','ruleType':'Auto','target':'STEP','ruleId':'wrong'}}," +
                "{'derivedOutputRule':{'category':'3D','inputStreamId':'SW','ruleType':'Auto','target':'GLB','ruleId':'rule2'}}]}");
            Assert.True(JSONUtils.GetConversionRuleId(rules, ref ruleId, "3D", "SW", "Auto", "glb"));
            Assert.Equal("rule2", ruleId);
        }

        [Fact]
        public void DuplicateTitlesAreMappedAndDumpedToCsv()
        {
            var workContext = JSONUtils.GetWorkContext(J(
                "{'policies':[{'policyName':'VPLM_SMB','states':[{'stateSysName':'IN_WORK','stateUserName':'In Work'}]}]}"));
            // Keys join policyName and stateSysName with a dot and map to stateUserName, so
            // "VPLM_SMB.IN_WORK" gives "In Work".
            Assert.Equal("In Work", workContext["VPLM_SMB.IN_WORK"]);

            string search = J("{'infos':{'nresults':1},'results':[{'attributes':[" +
                "{'name':'ds6wg:XCADItemExtension.V_ModelName','type':'string','value':'Bracket'}," +
                "{'name':'resourceid','value':'PID1'},{'name':'ds6wg:revision','value':'A.1'}," +
                "{'name':'ds6w:what/ds6w:status','value':'VPLM_SMB.IN_WORK'}," +
                "{'name':'ds6w:where/ds6w:context/ds6w:project','value':'Common Space'}," +
                "{'name':'preview_url','value':'https://host/preview?a=1,2'}]}]}");
            var titles = new List<string>();
            Assert.True(JSONUtils.GetDuplicateTitlesFromJSON(search, ref titles, workContext));
            // Each result becomes one comma-joined line: model name, resourceid, revision,
            // maturity translated through workContext, project, and preview URL. The URL's own
            // comma is left as it is.
            Assert.Equal(new[] { "Bracket,PID1,A.1,In Work,Common Space,https://host/preview?a=1,2" }, titles);

            // Starting a second early allows for coarse file timestamps; the newest
            // TitlesInfo_*.csv written since then is taken as this run's output.
            DateTime start = DateTime.Now.AddSeconds(-1);
            JSONUtils.DumpTitlesInfoToCsv(titles);
            string csv = new DirectoryInfo(Path.GetTempPath()).GetFiles("TitlesInfo_*.csv")
                .Where(f => f.LastWriteTime >= start).OrderBy(f => f.LastWriteTime).Last().FullName;
            // A header row comes first, and only the preview field is quoted, because of its
            // comma, so the row keeps six columns.
            Assert.Equal(new[] { "Title,PLMID,Revision,Maturity,CollabSpace,PreviewPath",
                "Bracket,PID1,A.1,In Work,Common Space,\"https://host/preview?a=1,2\"" }, File.ReadAllLines(csv));
        }

        [Fact]
        public void HasAssistantFindsOnlyListedAssistants()
        {
            string list = J("[{'assistant__id':'1','assistant__name':'Mechanical Designer'},{'assistant__id':'2','assistant__name':'Collaborative Designer'}]");
            // The list is a top-level array, matched on assistant__name; a name not in it gives
            // false.
            Assert.True(JSONUtils.HasAssistant("Collaborative Designer", list));
            Assert.False(JSONUtils.HasAssistant("Simulation Designer", list));
        }

        [Fact]
        public void EmptyOrMalformedJsonGivesEmptyResults()
        {
            Assert.Empty(JSONUtils.GetServiceUrlfromJOSNContent("{not json", "OI000", new[] { "3DSpace" }));
            Assert.Empty(JSONUtils.GetServiceUrlfromJOSNContent("", "OI000", new[] { "3DSpace" }));
            JSONUtils.GetMousePreferenceFromJSONString("", out string pref, out bool locked);
            Assert.Equal("", pref);
            Assert.False(locked);
            // A missing key gives an empty string, not null.
            Assert.Equal("", JSONUtils.GetAccessToken(J("{'SecurityContext':'ctx'}")));
            Assert.Equal("", JSONUtils.GetCSRFToken("[1,", "value"));
            Assert.Equal("", JSONUtils.ExtractRedirectUrl("<html>"));
            // Unlike the other readers, non-JSON input here gives null.
            Assert.Null(JSONUtils.ConvertJSONToDirectory("<html>"));

            var titles = new List<string>();
            var types = new List<string>();
            var ids = new List<string>();
            Assert.False(JSONUtils.Get3DDriveFolderContentValue(J("{'items':[]}"), ref titles, ref types, ref ids));
            string ruleId = "";
            Assert.False(JSONUtils.GetConversionRuleId("{bad", ref ruleId, "3D", "SW", "Auto", "GLB"));
            // An object without results returns false even with an empty workContext.
            Assert.False(JSONUtils.GetDuplicateTitlesFromJSON("{}", ref titles, new Dictionary<string, string>()));
            Assert.Empty(JSONUtils.GetWorkContext("{bad"));
            Assert.False(JSONUtils.HasAssistant("Mechanical Designer", "{bad"));
        }
    }
}
