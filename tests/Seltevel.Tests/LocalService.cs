/*
 * Runs an HTTP listener on a free loopback port, records each request and answers it with whatever
 * status and body the test's function returns. The constructor starts listening and a background
 * loop and sets the variable; Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

// The tests' services are named in one environment variable of the process, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Seltevel.Tests
{
    /// <summary>
    /// A web service on this machine that answers as a test tells it, keeps the requests it got, and is the
    /// service the program's clients call (SELTEVEL_TEST_SERVICE, which the tests' App.config names).
    /// </summary>
    public sealed class LocalService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Called once per request after the request is recorded; it gets the parsed request and
        /// returns a status and a body, and a null body is sent empty.
        /// </summary>
        private readonly Func<Request, (int status, string body)> answer;

        public LocalService(Func<Request, (int status, string body)> answer)
        {
            this.answer = answer;
            // Port 0 makes the system pick a free port; the probe is then stopped so the
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://localhost:{port}";
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Environment.SetEnvironmentVariable("SELTEVEL_TEST_SERVICE", BaseUrl);
            // Not awaited: the loop runs on the thread pool and the constructor returns at once.
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public List<Request> Requests { get; } = new List<Request>();

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            // Requests are handled one at a time: each is answered before the next one is awaited.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Closing the listener makes the pending wait throw, and that is how the loop
                    // stops.
                    return;
                }

                // The body is read before the answer function runs, so a test can match on it.
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    var request = new Request
                    {
                        Method = context.Request.HttpMethod,
                        Path = context.Request.Url.AbsolutePath,
                        Query = context.Request.Url.Query,
                        Headers = context.Request.Headers,
                        Body = reader.ReadToEnd()
                    };
                    lock (Requests)
                    {
                        Requests.Add(request);
                    }

                    var (status, body) = answer(request);
                    var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    // The length is the UTF-8 byte count, which differs from the string length for
                    // non-ASCII text.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response sends it to the client.
                    context.Response.Close();
                }
            }
        }

        public class Request
        {
            public string Method { get; set; }

            public string Path { get; set; }

            public string Query { get; set; }

            public System.Collections.Specialized.NameValueCollection Headers { get; set; }

            public string Body { get; set; }
        }
    }
}
