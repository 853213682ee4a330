/*
 * Builds an HttpClient that connects without a proxy and asks the server to close each connection
 * after its response. The client also sends a User-Agent assembled from the process file name,
 * assembly version, OS name, processor architecture and the assembly file's creation date. The
 * agent text lives in a static field, so every instance shares it and it keeps its default when
 * building fails.
 */
using System;
using System.IO;
using System.Net.Http;

using Microsoft.VisualBasic.Devices;
using System.Diagnostics;
using System.Reflection;

namespace Http_Client
{
    /// <summary>
    /// Connection kinds accepted by InitSession through its clientType argument.
    /// </summary>
    public enum ClientType
    {
       DIRECT, PROXY
    }

    class directClient:IClient
    {
        HttpClient _httpClient;
        static String userAgentStr = "Default user agent";

        /// <summary>
        /// Takes the creation time of the executing assembly's file. If Location is empty, as for
        /// an assembly loaded from bytes, it uses the entry assembly instead. Any exception gives
        /// an empty string.
        /// </summary>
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
                // Result has the form "name/version (os; arch) Direct | day-month-year", with
                // ".exe" removed from the process name; a missing PROCESSOR_ARCHITECTURE variable
                // throws on ToString and yields an empty string.
                return String.Format("{0}/{1} ({2}; {3}) Direct | {4}",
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
        public directClient()
        {
            try
            {
                _httpClient = new HttpClient();
                // The shared agent text is replaced only when a non-empty string could be built.
                if (!String.IsNullOrEmpty(buildUserAgentStr()))
                {
                    userAgentStr = buildUserAgentStr();
                }

                // Sends "Connection: close", so each request opens a new connection rather than
                // reusing one.
                _httpClient.DefaultRequestHeaders.ConnectionClose = true;
                _httpClient.DefaultRequestHeaders.Add("User-Agent", userAgentStr);

            }catch(Exception ex)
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
