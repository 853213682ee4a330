/*
 * Serves HTTP on the loopback address for tests. The constructor picks a free port, starts an
 * HttpListener and starts a background thread that handles requests one at a time. For each
 * request, it copies the method, raw path, content type, headers and body into a Request, appends
 * that Request to Requests, then passes it with the live response to the handler, whose returned
 * string becomes the UTF-8 body. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>An in-process HTTP listener on 127.0.0.1 that answers each request through a handler and records it.</summary>
    public sealed class LocalHttpServer : IDisposable
    {
        public class Request
        {
            public string Method, Path, Body, ContentType;
            public WebHeaderCollection Headers;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, HttpListenerResponse, string> _handler;
        public readonly List<Request> Requests = new List<Request>();
        public readonly int Port;
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        public static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port. The port is read back and
            // released so that HttpListener can bind to it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public LocalHttpServer(Func<Request, HttpListenerResponse, string> handler)
        {
            _handler = handler;
            Port = FreePort();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            // A background thread does not keep the test process alive after the tests finish.
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, and the loop then ends
                // quietly.
                try { ctx = _listener.GetContext(); } catch { return; }
                var req = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.RawUrl,
                    ContentType = ctx.Request.ContentType,
                    Headers = new WebHeaderCollection { ctx.Request.Headers },
                    Body = new StreamReader(ctx.Request.InputStream).ReadToEnd()
                };
                // The list is filled on this thread while tests read it on theirs. Readers can
                // lock on the same list.
                lock (Requests) Requests.Add(req);
                // The handler may set the status or headers on the response first. A null result
                // is sent as an empty body, and the length is set before anything is written.
                byte[] body = Encoding.UTF8.GetBytes(_handler(req, ctx.Response) ?? "");
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
