/*
 * Builds an HttpClient that connects without a proxy, limits TLS to 1.2 and 1.3, and adds a
 * Connection: close header and a User-Agent tagged Direct. The agent string and build date are
 * composed as in the proxy client. Failures there are logged and yield an empty string, which
 * leaves the shared default in place, while constructor failures are logged and rethrown.
 */
using System;
using CSharpUtils.Logger;
using System.Security.Authentication;
using System.Net.Http;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace CSharpUtils.HTTPClientUtils.HTTPClient
{
    internal class directClient : IClient
    {
        /// <summary>
        /// Shared across instances; replaced only when buildUserAgentStr returns a non-empty
        /// string.
        /// </summary>
        private static string userAgentStr = "Default user agent";

        HttpClient _httpClient;

        private static string GetBuildDate()
        {
            try
            {
                DateTime buildDate;
                // The creation time of the assembly file stands in for the build date, formatted
                // as day-month-year.
                if (!string.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location))
                {
                    buildDate = new FileInfo(Assembly.GetExecutingAssembly().Location).CreationTime;
                    return buildDate.ToString("dd-MM-yyyy");
                }
                else
                {
                    buildDate = new FileInfo(Assembly.GetEntryAssembly().Location).CreationTime;
                    return buildDate.ToString("dd-MM-yyyy");
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.Instance?.Error(ex.Message);
                return "";
            }
        }

        public static string buildUserAgentStr()
        {
            try
            {
                // Yields name/version (OS; architecture) Direct | date; any exception, including
                // one from an unset PROCESSOR_ARCHITECTURE, gives an empty string.
                return $"{Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "")}/{Assembly.GetExecutingAssembly().GetName().Version.ToString()} ({RuntimeInformation.OSDescription}; {Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString()}) Direct | {GetBuildDate()}";
            }
            catch (Exception ex)
            {
                Logger.Logger.Instance?.Error(ex.Message);
                return "";
            }
            
        }

        public directClient()
        {
            try
            {
                _httpClient = new HttpClient(new HttpClientHandler
                {
                    SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13
                });
                if(!string.IsNullOrEmpty(buildUserAgentStr()))
                {
                    userAgentStr = buildUserAgentStr();
                }
                // Connection: close asks the server to drop each connection after its response, so
                // connections are not reused.
                _httpClient.DefaultRequestHeaders.ConnectionClose = true;
                _httpClient.DefaultRequestHeaders.Add("User-Agent", userAgentStr);
            }
            catch (Exception ex)
            {
                Logger.Logger.Instance?.Error(ex.Message);
                throw ex;
            }

        }

        public HttpClient getClient()
        {
            return _httpClient;
        }
    }
}
