/*
 * Tests the HTTP client wrapper against endpoints on the loopback interface: a LocalHttpServer
 * whose handler sets the status and returns the body and which records each request, a raw
 * TcpListener acting as a proxy that demands credentials, and ports with nothing listening. Most
 * tests open a direct session through Direct, send requests, then check both the status and body
 * the wrapper writes into its ref arguments and the requests the server recorded, in arrival
 * order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Http_Client;
using Xunit;

namespace Tests
{
    public class HttpClientTests
    {
        /// <summary>
        /// Used by every test except the proxy and logger tests, which set up their own sessions.
        /// </summary>
        private static HttpClientWrapper Direct()
        {
            var client = new HttpClientWrapper();
            client.InitSession(ClientType.DIRECT);
            Assert.True(client.IsHttpClientInitialized());
            return client;
        }

        [Fact]
        public void GetPostPutReturnStatusAndBody()
        {
            // The handler answers 201 only for PUT and echoes "method:body", so each assertion
            // sees both the verb and the payload the wrapper sent.
            using (var server = new LocalHttpServer((r, resp) => { resp.StatusCode = r.Method == "PUT" ? 201 : 200; return r.Method + ":" + r.Body; }))
            {
                var client = Direct();
                int status = 0; string body = "";
                client.SendRequestForGet(server.BaseUrl + "/a", ref status, ref body);
                Assert.Equal(200, status);
                Assert.Equal("GET:", body);

                client.SendRequestForPost(server.BaseUrl + "/b", "{\"k\":1}", ref status, ref body, POST_TYPE.JSON);
                Assert.Equal("POST:{\"k\":1}", body);
                Assert.StartsWith("application/json", server.Requests[1].ContentType);

                client.SendRequestForPut(server.BaseUrl + "/c", "x=1", ref status, ref body, POST_TYPE.URL_ENCODED);
                Assert.Equal(201, status);
                Assert.Equal("PUT:x=1", body);
                Assert.StartsWith("application/x-www-form-urlencoded", server.Requests[2].ContentType);
            }
        }

        [Fact]
        public void RetriesOnlyTooManyRequestsAndServerErrorsUpToTheCount()
        {
            int calls = 0;
            // calls counts only requests to /busy: the first two get 429 and the third gets 200,
            // so the GET succeeds with body "n3" after three requests.
            using (var server = new LocalHttpServer((r, resp) => { resp.StatusCode = r.Path == "/missing" ? 404 : (++calls < 3 ? 429 : 200); return "n" + calls; }))
            {
                var client = Direct();
                int status = 0; string body = "";
                client.SendRequestForGet(server.BaseUrl + "/busy", ref status, ref body);
                Assert.Equal(200, status);
                Assert.Equal("n3", body);

                // A 404 is not retried, so the server has seen exactly 3 + 1 = 4 requests.
                client.SendRequestForGet(server.BaseUrl + "/missing", ref status, ref body);
                Assert.Equal(404, status);
                Assert.Equal(4, server.Requests.Count);

                // With calls at -10, ++calls stays below 3, so every answer is 429. With a retry
                // count of 2, the POST is sent twice (6 - 4) and the last 429 is returned.
                calls = -10;
                client.setRetryCount(2);
                client.SendRequestForPost(server.BaseUrl + "/busy", "", ref status, ref body, POST_TYPE.PLAINTEXT);
                Assert.Equal(429, status);
                Assert.Equal(6, server.Requests.Count);
            }
        }

        [Fact]
        public void NetworkFailureIsReportedThroughTheExceptionMessage()
        {
            var client = Direct();
            int status = 0; string body = "unchanged";
            // FreePort gives a port with no listener. The connection failure leaves status at 0
            // and body untouched, and is reported only through the exception message.
            client.SendRequestForGet("http://127.0.0.1:" + LocalHttpServer.FreePort() + "/", ref status, ref body);
            Assert.Equal(0, status);
            Assert.Equal("unchanged", body);
            Assert.NotEqual("Exception unknown", client.getHttpExceptionMsgStr());
        }

        [Fact]
        public void HeadersAreAddedToLaterRequestsAndRemoved()
        {
            using (var server = new LocalHttpServer((r, resp) => "ok"))
            {
                var client = Direct();
                int status = 0; string body = "";
                // The header is added before the first request and removed before the second. The
                // recorded headers give null for a name that was not sent.
                client.AddHeader("X-Token", "abc");
                client.SendRequestForGet(server.BaseUrl + "/", ref status, ref body);
                client.RemoveHeader("X-Token");
                client.SendRequestForGet(server.BaseUrl + "/", ref status, ref body);
                Assert.Equal("abc", server.Requests[0].Headers["X-Token"]);
                Assert.Null(server.Requests[1].Headers["X-Token"]);
            }
        }

        [Fact]
        public void DownloadFileNamesTheFileFromTheUrlUnlessANameIsGiven()
        {
            using (var server = new LocalHttpServer((r, resp) => { resp.StatusCode = r.Path.Contains("gone") ? 404 : 200; return "content of " + r.Path; }))
            {
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(dir);
                var client = Direct();
                int status = 0;
                // The file name comes from the URL's last path segment. The second download shows
                // that the query is dropped, since "?v=2" still writes setup.zip and overwrites
                // the first file.
                client.DownloadFile(server.BaseUrl + "/files/setup.zip", ref status, IntPtr.Zero, dir);
                Assert.Equal(200, status);
                Assert.Equal("content of /files/setup.zip", File.ReadAllText(Path.Combine(dir, "setup.zip")));

                client.DownloadFile(server.BaseUrl + "/files/setup.zip?v=2", ref status, IntPtr.Zero, dir);
                Assert.Equal("content of /files/setup.zip?v=2", File.ReadAllText(Path.Combine(dir, "setup.zip")));

                // An explicit name replaces the one taken from the URL. A 404 response must not
                // leave a file behind.
                client.DownloadFile(server.BaseUrl + "/files/setup.zip", ref status, IntPtr.Zero, dir, "renamed.bin");
                Assert.True(File.Exists(Path.Combine(dir, "renamed.bin")));

                client.DownloadFile(server.BaseUrl + "/gone.txt", ref status, IntPtr.Zero, dir);
                Assert.Equal(404, status);
                Assert.False(File.Exists(Path.Combine(dir, "gone.txt")));
            }
        }

        /// <summary>A UI thread's context: what is posted to it waits for the caller, who is blocked in the call.</summary>
        private sealed class UnpumpedContext : SynchronizationContext
        {
            /// <summary>
            /// Discards every callback, so work continued onto this context never runs. If the
            /// upload waited for such a continuation, the caller thread would block and the
            /// 20-second Join would fail.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { }
        }

        [Fact]
        public void UploadsSendTheFilesTypeAndDoNotWaitOnTheCallersContext()
        {
            using (var server = new LocalHttpServer((r, resp) => "ok"))
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                File.WriteAllText(file, "report");
                var client = Direct();
                int multipart = 0, upload = 0; string body = "";
                // Both uploads run on a separate thread that carries the unpumped context, so a
                // hang shows up as a failed Join instead of a hung test.
                var caller = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new UnpumpedContext());
                    client.SendRequestForPost(server.BaseUrl + "/form", file, ref multipart, ref body, POST_TYPE.MULTIPART_FORMDATA);
                    client.SendRequestForPost(server.BaseUrl + "/raw", file, ref upload, ref body, POST_TYPE.FILE_UPLOAD);
                }) { IsBackground = true };
                caller.Start();
                Assert.True(caller.Join(20000), "the upload waits on the caller's context");
                Assert.Equal(200, multipart);
                Assert.Equal(200, upload);
                // For a .txt file, the multipart part carries text/plain as its own header, while
                // the raw upload sets it as the request's Content-Type.
                Assert.Contains("Content-Type: text/plain", server.Requests[0].Body);
                Assert.Equal("text/plain", server.Requests[1].ContentType);
            }
        }

        [Fact]
        public void ProxySessionSendsTheRequestThroughTheProxyWithCredentials()
        {
            // A raw listener stands for the proxy: it asks for credentials, then answers with what it was sent.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the session.
            proxy.Start();
            var seen = new StringBuilder();
            var thread = new Thread(() =>
            {
                // Two connections are expected: the first request, without credentials, gets 407,
                // and only a retry carrying Basic credentials for user:secret gets 200.
                for (int i = 0; i < 2; i++)
                {
                    using (var conn = proxy.AcceptTcpClient())
                    using (var stream = conn.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        string head = "", line;
                        while (!string.IsNullOrEmpty(line = reader.ReadLine())) head += line + "\n";
                        lock (seen) seen.Append(head);
                        string reply = head.Contains("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:secret")))
                            ? "HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied"
                            : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"p\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
                        byte[] bytes = Encoding.ASCII.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }) { IsBackground = true };
            thread.Start();

            var client = new HttpClientWrapper();
            client.InitSession(ClientType.PROXY, "127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port, "user", "secret");
            int status = 0; string body = "";
            // The .invalid domain never resolves, so a 200 with "proxied" proves that the request
            // went to the proxy. The absolute URL in the request line checked below shows the
            // same.
            client.SendRequestForGet("http://example.invalid/page", ref status, ref body);
            proxy.Stop();
            Assert.Equal(200, status);
            Assert.Equal("proxied", body);
            Assert.Contains("GET http://example.invalid/page HTTP/1.1", seen.ToString());
        }

        [Fact]
        public void LoggerWritesHeaderAndLevelLinesToItsFile()
        {
            string baseName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var client = new HttpClientWrapper();
            // The log file name is the base name plus "_HttpClientDLL.log". The request to a port
            // with no listener produces the ERROR line.
            client.InitializeLogger(baseName);
            client.InitSession(ClientType.DIRECT);
            int status = 0; string body = "";
            client.SendRequestForGet("http://127.0.0.1:" + LocalHttpServer.FreePort() + "/", ref status, ref body);
            string log = File.ReadAllText(baseName + "_HttpClientDLL.log");
            Assert.Contains("is created.", log);
            Assert.Contains("Application: HttpClient", log);
            // Level tags are padded to one width: "[INFO]" plus four spaces and "[ERROR]" plus
            // three are both 10 characters.
            Assert.Contains("[INFO]    Line No", log);
            Assert.Contains("[ERROR]   Line No", log);
            Assert.Contains("SendRequestForGet()", log);
        }
    }
}
