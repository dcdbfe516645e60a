/*
 * Exercises a generic web API client by pointing it at a real HttpListener on the loopback
 * address, so every request crosses an actual socket. Each test builds a Server whose handler
 * decides the status and body, then drives an Api subclass and asserts on the returned status
 * code, on the parsed output and on what the handler recorded. Because the handler runs on the
 * listener's background task, the counts and captured strings it writes are read by the test
 * thread only after the call returns. Download tests also check what is left on disk at a fresh
 * temporary path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DortaZa.Tests
{
    /// <summary>
    /// Covers each JSON kind the serializer is expected to round-trip: int, string, bool, float,
    /// double and a long too large for an int.
    /// </summary>
    public class Fields
    {
        public int Count { get; set; }
        public string Name { get; set; }
        public bool Flag { get; set; }
        public float Ratio { get; set; }
        public double Amount { get; set; }
        public long Big { get; set; }
    }

    /// <summary>
    /// Its setter throws, so any attempt to fill this type from a response fails; its getter
    /// returns null.
    /// </summary>
    public class BrokenFields
    {
        public string Name { get { return null; } set { throw new InvalidOperationException(); } }
    }

    /// <summary>
    /// Minimal concrete subclass that records the hooks the base class calls, so tests can see
    /// whether a retry was asked for and how many times a call completed.
    /// </summary>
    class Api<TO> : WebApiBase<Fields, TO> where TO : new()
    {
        readonly string url;
        /// <summary>
        /// Answer given to ShouldRetryOnAuthFailure; false unless a test sets it.
        /// </summary>
        public bool Retry;
        /// <summary>
        /// Counts OnCallCompleted calls, so a test can tell a retried call, which should still
        /// complete once, from two separate calls.
        /// </summary>
        public int Completed;

        public Api(string url, Fields input = null) : base("test")
        {
            this.url = url;
            Input = input;
            Output = new TO();
        }

        public override string GetApiUrl() { return url; }

        public override bool ShouldRetryOnAuthFailure() { return Retry; }

        public override void OnCallCompleted() { Completed++; }
    }

    /// <summary>
    /// A web server on 127.0.0.1 and a free port; each request goes to the handler.
    /// </summary>
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public int Requests;

        /// <summary>
        /// The listener is started before the loop task begins, so the URL accepts requests as soon
        /// as the constructor returns.
        /// </summary>
        public Server(Action<HttpListenerContext> handle)
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // Interlocked is used because this background task writes the count while the
                    // test thread reads it.
                    Interlocked.Increment(ref Requests);
                    // The response is closed in finally, so the client gets its reply even if the
                    // handler throws or writes nothing, and only after the handler has stored what
                    // it captured.
                    try { handle(context); } finally { context.Response.Close(); }
                }
            });
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port; the listener is stopped at once so
        /// the port can be reused by the caller.
        /// </summary>
        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public static void Reply(HttpListenerContext context, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            // Setting the length before writing lets the client know where the body ends, and an
            // empty body gives a length of 0.
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Closing the listener stops the request loop by making GetContext fail on the background
        /// task.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }

    public class WebApiTests
    {
        [Fact]
        public void ExecutePostsInputAsJsonAndFillsOutputFromTheResponse()
        {
            string sent = null;
            using (var server = new Server(c =>
            {
                // Records the verb and the raw body, for example "POST {...}", which the test
                // splits apart after Execute returns.
                sent = c.Request.HttpMethod + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                Server.Reply(c, 200, "{\"count\":7,\"name\":\"out\",\"flag\":true,\"ratio\":0.5,\"amount\":2.25,\"big\":9000000000}");
            }))
            {
                var api = new Api<Fields>(server.Url, new Fields { Count = 3, Name = "in", Flag = true, Ratio = 1.5f, Amount = 0.25, Big = 5000000000 });
                Assert.Equal(200, api.Execute());

                // The first 5 characters are "POST " (four letters and a space), so what remains
                // is the JSON body alone.
                var json = (System.Json.JsonObject)System.Json.JsonValue.Parse(sent.Substring(5));
                Assert.StartsWith("POST", sent);
                Assert.Equal(3, (int)json["count"]);
                Assert.Equal("in", (string)json["name"]);
                Assert.True((bool)json["flag"]);
                Assert.Equal(1.5, (double)json["ratio"]);
                Assert.Equal(0.25, (double)json["amount"]);
                Assert.Equal(5000000000, (long)json["big"]);
                Assert.Equal(7, api.Out.Count);
                Assert.Equal("out", api.Out.Name);
                Assert.True(api.Out.Flag);
                Assert.Equal(0.5f, api.Out.Ratio);
                Assert.Equal(2.25, api.Out.Amount);
                Assert.Equal(9000000000, api.Out.Big);
                // One successful call should fire the completion hook exactly once.
                Assert.Equal(1, api.Completed);
            }
        }

        [Fact]
        public async Task ExecuteAsyncGetsAndLeavesMissingOrOtherKindsUnset()
        {
            string method = null;
            using (var server = new Server(c => { method = c.Request.HttpMethod; Server.Reply(c, 200, "{\"count\":\"seven\",\"flag\":null}"); }))
            {
                var api = new Api<Fields>(server.Url) { Method = WebApiRequestMethod.Get };
                // Output is pre-filled so the test can tell which fields the response overwrote.
                api.Out.Count = 4;
                api.Out.Name = "before";

                Assert.Equal(200, await api.ExecuteAsync());
                Assert.Equal("GET", method);
                // The response sends "seven" as a string for an int field, so Count is expected to
                // keep its earlier value of 4.
                Assert.Equal(4, api.Out.Count);
                // Name is absent from the response yet is expected to end up null rather than keep
                // "before".
                Assert.Null(api.Out.Name);
                Assert.False(api.Out.Flag);
            }
        }

        [Fact]
        public void ExecuteGivesTheErrorCodes()
        {
            // Only the "/missing" path gets 404; every other path gets 500 with an empty body.
            using (var server = new Server(c => Server.Reply(c, c.Request.Url.AbsolutePath == "/missing" ? 404 : 500, "")))
            {
                var missing = new Api<Fields>(server.Url + "missing");
                Assert.Equal(404, missing.Execute());
                // A 404 is expected to cost a single request.
                Assert.Equal(1, server.Requests);
                Assert.Equal(1, missing.Completed);

                var failing = new Api<Fields>(server.Url + "fail");
                Assert.Equal(500, failing.Execute());
                // The count moves from 1 to 3, so the 500 call is expected to make two requests
                // while still completing only once.
                Assert.Equal(3, server.Requests);
                Assert.Equal(1, failing.Completed);
            }
            // A string that is not a URL never reaches the server and is expected to yield 10001.
            Assert.Equal(10001, new Api<Fields>("not a url").Execute());
            // Nothing listens on a port just released by FreePort, and that case is expected to
            // yield 10061.
            Assert.Equal(10061, new Api<Fields>("http://127.0.0.1:" + Server.FreePort() + "/").Execute());
            using (var server = new Server(c => Server.Reply(c, 200, "{\"name\":\"x\"}")))
            {
                // The body parses, but filling BrokenFields throws in its setter, and that failure
                // is expected to yield 10004.
                Assert.Equal(10004, new Api<BrokenFields>(server.Url).Execute());
            }
        }

        [Fact]
        public void ExecuteRetriesAnAuthFailureOnlyWhenTheSubclassSaysSo()
        {
            var calls = 0;
            // Odd-numbered requests get 401 and even ones get 200, so a single retry after the
            // first 401 succeeds.
            using (var server = new Server(c => Server.Reply(c, Interlocked.Increment(ref calls) % 2 == 1 ? 401 : 200, "{\"name\":\"ok\"}")))
            {
                var retried = new Api<Fields>(server.Url) { Retry = true };
                Assert.Equal(200, retried.Execute());
                Assert.Equal("ok", retried.Out.Name);
                // Calls 1 (401) and 2 (200) make two requests for one Execute.
                Assert.Equal(2, server.Requests);
                Assert.Equal(1, retried.Completed);

                var declined = new Api<Fields>(server.Url);
                Assert.Equal(401, declined.Execute());
                // Call 3 is odd and returns 401; with Retry false no further request is made.
                Assert.Equal(3, server.Requests);
            }
        }

        /// <summary>
        /// Built from the same 20000 'd' characters the servers send; for ASCII text the UTF-8 and
        /// ASCII bytes match, so this can be compared byte for byte with the downloaded file.
        /// </summary>
        static readonly byte[] Body = Encoding.ASCII.GetBytes(new string('d', 20000));

        static string NewPath()
        {
            // A new GUID directory on each call gives every download a path with no earlier file
            // or sibling files.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");
        }

        [Fact]
        public async Task DownloadFileLandsTheBodyAtThePathAndReportsProgress()
        {
            using (var server = new Server(c => Server.Reply(c, 200, new string('d', 20000))))
            {
                var path = NewPath();
                var progress = new System.Collections.Generic.List<int>();
                var api = new Api<Fields>(server.Url);

                Assert.Equal(200, await api.DownloadFileAsync(server.Url, path, "t1", (id, percentage) => progress.Add(percentage)));
                Assert.Equal(Body, File.ReadAllBytes(path));
                // The download is expected to go through a ".pending" file and leave none behind
                // once it finishes.
                Assert.False(File.Exists(path + ".pending"));
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(path), ".nomedia")));
                Assert.NotEmpty(progress);
            }
        }

        [Fact]
        public void DownloadFileChecksTheChecksumAlsoAfterARetry()
        {
            var path = NewPath();
            using (var server = new Server(c => c.Response.OutputStream.Write(Body, 0, Body.Length)))
            {
                var api = new Api<Fields>(server.Url);
                // The expected checksum comes from FileUtils over the same bytes, so the test
                // holds whatever hash algorithm it uses.
                File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "body.bin"), Body);
                var checksum = FileUtils.GetFileChecksum(Path.Combine(Path.GetTempPath(), "body.bin"));
                Assert.Equal(200, api.DownloadFile(server.Url, path, fileChksm: checksum));
                path = NewPath();
                // A checksum that does not match is expected to yield 10005 and leave neither the
                // file nor its pending copy.
                Assert.Equal(10005, api.DownloadFile(server.Url, path, fileChksm: "00"));
                Assert.False(File.Exists(path) || File.Exists(path + ".pending"));
            }
            var calls = 0;
            using (var server = new Server(c =>
            {
                // The first request answers 503 with no body and later ones send the full body, so
                // the download only succeeds on a second attempt.
                if (Interlocked.Increment(ref calls) == 1) c.Response.StatusCode = 503;
                else c.Response.OutputStream.Write(Body, 0, Body.Length);
            }))
            {
                // With resetConnectionOnError the first 503 leads to a second request, and the bad
                // checksum still has to be rejected on that retried body.
                Assert.Equal(10005, new Api<Fields>(server.Url).DownloadFile(server.Url, path, resetConnectionOnError: true, fileChksm: "00"));
                Assert.Equal(2, server.Requests);
            }
        }

        [Fact]
        public void DownloadFileLeavesNoPartialFileAndKeepsAnEarlierCopyAfterANetworkFailure()
        {
            var path = NewPath();
            // The server stalls mid-body until the download's 20 second read timeout has passed.
            using (var server = new Server(c =>
            {
                // The declared length is 20000 but only 100 bytes are sent before the stall, so
                // the body can never be complete.
                c.Response.ContentLength64 = Body.Length;
                c.Response.OutputStream.Write(Body, 0, 100);
                c.Response.OutputStream.Flush();
                Thread.Sleep(21000);
            }))
            {
                Assert.NotEqual(200, new Api<Fields>(server.Url).DownloadFile(server.Url, path));
            }
            // After a failed transfer neither the target nor its pending file may exist.
            Assert.False(File.Exists(path) || File.Exists(path + ".pending"));
            File.WriteAllText(path, "earlier");
            // The download to a refused port fails before any data arrives, and the file written
            // just before must stay untouched.
            Assert.Equal(10001, new Api<Fields>("").DownloadFile("http://127.0.0.1:" + Server.FreePort() + "/", path, resetConnectionOnError: true));
            Assert.Equal("earlier", File.ReadAllText(path));
        }

        [Fact]
        public void DownloadStringReadsTheBody()
        {
            using (var server = new Server(c => Server.Reply(c, 200, "text body")))
            {
                string content = null;
                // Static call that needs no instance and returns the body through the ref
                // argument.
                Assert.Equal(200, WebApiBase<Fields, Fields>.DownloadString(server.Url, ref content, null));
                Assert.Equal("text body", content);
            }
        }

        [Fact]
        public void IgnoreSslErrorAcceptsACertificateWithErrors()
        {
            WebCallSettings.IgnoreSslError();
            try
            {
                // The callback is called with null sender, certificate and chain, so only its
                // handling of the policy error flag is checked.
                Assert.True(ServicePointManager.ServerCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            }
            finally
            {
                // The callback is process-wide, so it is reset to keep other tests from running
                // with certificate checks turned off.
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }
    }
}
