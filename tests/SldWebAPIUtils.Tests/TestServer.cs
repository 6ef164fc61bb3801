/*
 * Runs an HttpListener on a loopback port and records each request in Requests, then answers it
 * with the current Status and Answer. Tests set the reply before a call and inspect what was sent
 * afterwards. Dispose closes the listener, which makes the waiting GetContext throw and ends the
 * background loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SldWebAPIUtils.Tests
{
    // An HttpListener on 127.0.0.1 that records each request and answers with Status and Answer.
    public sealed class TestServer : IDisposable
    {
        public class Received
        {
            public string Method, RawUrl, ContentType, Cookie, Body;
        }

        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The trailing '/' is needed by HttpListener prefixes, and tests append paths directly to
        /// it.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        public readonly List<Received> Requests = new List<Received>();
        public int Status = 200;
        public byte[] Answer = new byte[0];

        public TestServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // After Dispose closes the listener, GetContext throws and the loop returns.
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    var request = context.Request;
                    // The request is recorded before the reply is sent, so by the time a client
                    // has its answer the entry is already in Requests.
                    lock (Requests)
                        Requests.Add(new Received
                        {
                            Method = request.HttpMethod,
                            RawUrl = request.RawUrl,
                            ContentType = request.ContentType,
                            Cookie = request.Headers["Cookie"],
                            Body = new StreamReader(request.InputStream).ReadToEnd()
                        });
                    // Status and Answer are read for each request, so changing them between calls
                    // changes the later replies.
                    context.Response.StatusCode = Status;
                    context.Response.OutputStream.Write(Answer, 0, Answer.Length);
                    context.Response.Close();
                }
            });
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is released right away so the
            // listener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
