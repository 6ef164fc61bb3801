/*
 * Exercises SldHttpClient and PngDownloader against a local TestServer. Each test sets the
 * server's Status and Answer, makes one or more calls, then checks the returned values and what
 * the server recorded in Requests. The constructor stores the session in process-wide SLD_*
 * environment variables and points the passport URL at the server, so token requests land on the
 * server too. xUnit builds a new instance per test, so each test gets its own server, closed in
 * Dispose.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace SldWebAPIUtils.Tests
{
    // The session comes from the SLD_* settings that the sldLoginManager stand-in reads.
    public class HttpTests : IDisposable
    {
        /// <summary>
        /// One server per test instance, so Requests[0] in a test is always that test's first
        /// request.
        /// </summary>
        private readonly TestServer server = new TestServer();

        public HttpTests()
        {
            // Environment variables are process-wide and stay set after the test; only the
            // passport URL changes between instances, following each new server.
            Environment.SetEnvironmentVariable("SLD_CAS_COOKIE", "cas1");
            Environment.SetEnvironmentVariable("SLD_TENANT_ID", "OI000");
            // Pointing the passport URL at the server is what lets the token request for option 18
            // be recorded and answered.
            Environment.SetEnvironmentVariable("SLD_PASSPORT_URL", server.Url);
            Environment.SetEnvironmentVariable("SLD_PLATFORM_URL", "https://platform");
            Environment.SetEnvironmentVariable("SLD_SPACE_URL", "https://space");
            Environment.SetEnvironmentVariable("SLD_REGISTRY_URL", "https://registry");
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void MakeRequestPostsTheBody()
        {
            // 201 rather than 200 lets the test check that the status code is passed back as the
            // server sent it.
            server.Status = 201;
            server.Answer = Encoding.UTF8.GetBytes("{'id':'1'}");
            var request = new SldHttpRequest { methodType = HttpRequestType.RT_POST, body = "{'title':'a'}", contentType = "application/json" };

            // The server URL ends in '/', so appending "items" gives the RawUrl "/items" checked
            // below.
            string answer = new SldHttpClient(server.Url + "items").makeRequest(request, out int code, out string errInfo);

            Assert.Equal("{'id':'1'}", answer);
            Assert.Equal(201, code);
            Assert.Equal("", errInfo);
            var received = server.Requests[0];
            Assert.Equal(new[] { "POST", "/items", "application/json", "{'title':'a'}" },
                new[] { received.Method, received.RawUrl, received.ContentType, received.Body });
        }

        [Fact]
        public void MakeRequestReportsAnUnreachableEndpoint()
        {
            var request = new SldHttpRequest { methodType = HttpRequestType.RT_POST, body = "{}", contentType = "application/json" };

            // FreePort hands back a port that nothing is listening on, so the connection fails.
            // Only a non-empty errInfo and an empty answer are required; the text and the code are
            // not checked.
            string answer = new SldHttpClient("http://127.0.0.1:" + TestServer.FreePort() + "/").makeRequest(request, out int code, out string errInfo);

            Assert.Equal("", answer);
            Assert.NotEqual("", errInfo);
        }

        [Fact]
        public void LoginInformationComesFromTheSession()
        {
            // Answer is used only by the token lookup for option 18; the other options read the
            // environment variables.
            server.Answer = Encoding.UTF8.GetBytes("ST-token");
            var client = new SldHttpClient(server.Url);

            // Option numbers of eLoginInfoOptions, as the add-in passes them.
            Assert.Equal("cas1", client.GetLoginInformation(0));
            Assert.Equal("https://platform", client.GetLoginInformation(1));
            Assert.Equal(server.Url, client.GetLoginInformation(2));
            Assert.Equal("OI000", client.GetLoginInformation(4));
            Assert.Equal("https://space", client.GetLoginInformation(10));
            Assert.Equal("https://registry", client.GetLoginInformation(11));
            Assert.Equal("ST-token", client.GetLoginInformation(18, "https://space"));
            Assert.Equal("/?service=https%3A%2F%2Fspace", server.Requests[0].RawUrl);
            // An option number the client does not handle returns the literal text "InvalidOption"
            // rather than an empty string.
            Assert.Equal("InvalidOption", client.GetLoginInformation(3));
        }

        [Fact]
        public void Download3dScriptPostsTheTicketAndSavesTheAnswer()
        {
            server.Answer = Encoding.UTF8.GetBytes("{'script':1}");
            var client = new SldHttpClient(server.Url);
            // A random name keeps the saved .json file in the temp folder from matching one left
            // by an earlier run.
            string fileName = "script_" + Guid.NewGuid().ToString("N");
            string output = "";

            Assert.True(client.Download3dScript(server.Url + "fcs", "T1", fileName, ref output));

            Assert.Equal("{'script':1}", output);
            Assert.Equal("{'script':1}", File.ReadAllText(Path.Combine(Path.GetTempPath(), fileName + ".json")));
            var received = server.Requests[0];
            Assert.Equal("/fcs", received.RawUrl);
            // The ticket travels as a form body. The cookie is checked with Contains, so other
            // cookie values may also be present.
            Assert.Equal("__fcs__jobTicket=T1&attachment=true", received.Body);
            Assert.Contains("CASTGC=cas1", received.Cookie);

            // A 500 reply and an unreachable port must both return false; output is not checked in
            // either case.
            server.Status = 500;
            Assert.False(client.Download3dScript(server.Url + "fcs", "T1", fileName, ref output));
            Assert.False(client.Download3dScript("http://127.0.0.1:" + TestServer.FreePort() + "/fcs", "T1", fileName, ref output));
        }

        [Fact]
        public void DownloadPngSavesThePreview()
        {
            // These bytes include values that are not printable text, and the saved file must
            // match them byte for byte.
            byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 1 };
            server.Answer = png;

            string path = PngDownloader.DownloadPng(server.Url + "preview.png");

            Assert.Equal(png, File.ReadAllBytes(path));
        }
    }
}
