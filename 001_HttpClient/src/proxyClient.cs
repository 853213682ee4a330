/*
 * Builds an HttpClient that routes every request through a WebProxy at the given host and optional
 * port, with credentials attached only when both name and password are supplied. Like the direct
 * client, it asks the server to close each connection after its response. It also sends a
 * User-Agent that differs from the direct one only by the word Proxy. The handler carrying the
 * proxy is kept in a field for the client's lifetime, and the agent text is static, so all
 * instances share it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Microsoft.VisualBasic.Devices;
using System.Diagnostics;
using System.Reflection;

namespace Http_Client
{
    class proxyClient:IClient
    {
        HttpClient _httpClient;
        static String userAgentStr = "Default user agent";

        /// <summary>
        /// Passed to the HttpClient constructor, which by default also disposes it when the client
        /// is disposed.
        /// </summary>
        HttpClientHandler httpClientHandler;

        private static String GetBuildDate()
        {
            try
            {
                if (!String.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location))
                {
                    return new FileInfo(Assembly.GetExecutingAssembly().Location).CreationTime.ToString("dd-MM-yyyy");
                }

                return new FileInfo(Assembly.GetEntryAssembly().Location).CreationTime.ToString("dd-MM-yyyy");
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static String buildUserAgentStr()
        {
            try
            {
                return String.Format("{0}/{1} ({2}; {3}) Proxy | {4}",
                    System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", ""),
                    Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    new ComputerInfo().OSFullName,
                    Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString(),
                    GetBuildDate());
            }
            catch (Exception)
            {
                return "";
            }
        }
        
        public proxyClient(String hostName, Int32 port, String uName, String pwd)
        {
            try
            {
                WebProxy proxy = null;

                // Port 0 means no port was given; the one-argument WebProxy constructor treats
                // hostName as an address, which may carry its own port.
                if (port != 0)
                {
                    proxy = new WebProxy(hostName, port);
                }
                else
                {
                    proxy = new WebProxy(hostName);
                }

                // If either value is null or empty, the proxy is used without credentials.
                if (!String.IsNullOrEmpty(uName) && !String.IsNullOrEmpty(pwd))
                {
                    proxy.Credentials = new NetworkCredential(uName, pwd);
                }


                // An explicit Proxy with UseProxy set replaces the system proxy settings for this
                // client.
                httpClientHandler = new HttpClientHandler()
                {
                    UseProxy = true,
                    Proxy = proxy
                };


                _httpClient = new HttpClient(httpClientHandler);
                // The shared agent text is replaced only when a non-empty string could be built;
                // otherwise the default text is sent.
                if (!String.IsNullOrEmpty(buildUserAgentStr()))
                {
                    userAgentStr = buildUserAgentStr();
                }

                // Sends "Connection: close", so each request opens a new connection, through the
                // proxy, instead of reusing one.
                _httpClient.DefaultRequestHeaders.ConnectionClose = true;
                _httpClient.DefaultRequestHeaders.Add("User-Agent", userAgentStr);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public HttpClient getClient()
        {
            return _httpClient;
        }
    }
}
