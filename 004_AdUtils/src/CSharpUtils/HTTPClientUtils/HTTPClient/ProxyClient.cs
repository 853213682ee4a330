/*
 * Builds an HttpClient that sends every request through a web proxy, limits TLS to 1.2 and 1.3,
 * and adds a Connection: close header and a User-Agent. The User-Agent joins the process file
 * name, the assembly version, the OS description, the processor architecture, the tag Proxy and
 * the assembly file's creation date. GetBuildDate and buildUserAgentStr log any failure and return
 * an empty string, while the constructor logs its failures and rethrows them.
 */
using System;
using CSharpUtils.Logger;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

using System.Net;
using System.Net.Http;
using System.Security.Authentication;

namespace CSharpUtils.HTTPClientUtils.HTTPClient
{
    internal class proxyClient : IClient
    {
        /// <summary>
        /// Static, so one value is shared by every instance and overwritten whenever a constructor
        /// builds a non-empty agent string.
        /// </summary>
        private static string userAgentStr = "Default user agent";

        HttpClient _httpClient;

        HttpClientHandler httpClientHandler;

        private static string GetBuildDate()
        {
            try
            {
                DateTime buildDate;
                // When the executing assembly has no file location, the entry assembly's file
                // supplies the creation date instead.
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
                // The .exe suffix is stripped, so app.exe becomes app; if PROCESSOR_ARCHITECTURE
                // is unset, ToString throws and the catch returns an empty string.
                return $"{Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(".exe", "")}/{Assembly.GetExecutingAssembly().GetName().Version.ToString()} ({RuntimeInformation.OSDescription}; {Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString()}) Proxy | {GetBuildDate()}";
            }
            catch (Exception ex)
            {
                Logger.Logger.Instance?.Error(ex.Message);
                return "";
            }
            
        }

        public proxyClient(string hostName, int port, string uName, string pwd)
        {
            try
            {
                WebProxy webProxy;
                // A port of 0 builds the proxy from hostName alone.
                if(port != 0)
                    webProxy = new WebProxy(hostName, port);
                else
                    webProxy = new WebProxy(hostName);
                // Credentials are set only when both the user name and the password are non-empty.
                if (!string.IsNullOrEmpty(uName) && !string.IsNullOrEmpty(pwd))
                {
                    webProxy.Credentials = new NetworkCredential(uName, pwd);
                }
                httpClientHandler = new HttpClientHandler
                {
                    UseProxy = true,
                    Proxy = webProxy,
                    SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13
                };

                _httpClient = new HttpClient(httpClientHandler);
                if(!string.IsNullOrEmpty(buildUserAgentStr()))
                {
                    userAgentStr = buildUserAgentStr();
                }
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
