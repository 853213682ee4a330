/*
 * Wraps one HttpClient in a COM-visible class so native callers can send GET, POST, PUT and DELETE
 * requests and download files through blocking methods with ref outputs. InitSession must run
 * first: it builds a direct or proxy client through ClientFactory, and AddHeader and RemoveHeader
 * then change that client's default headers. Each public request method loops over the private
 * SendRequestTask, which performs one HTTP exchange and returns a status code and body text, or
 * for downloads the saved file name. Retries happen on 429, 500, 503 and 504, waiting 1 second for
 * 429 and 5, 10, 15 seconds and so on for server errors. Failures are caught and logged, and their
 * message is kept in HttpReqExceptionMessageString instead of being thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using CSharpUtils.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CSharpUtils.HTTPClientUtils.HTTPClient
{

    /// <summary>
    /// The fixed Guid and ProgId let native clients create the class by identity or by name.
    /// ClassInterfaceType.None means no class interface is generated, so COM callers reach members
    /// only through HttpClientComInterface.
    /// </summary>
    [Guid("FDCE65DA-E977-4907-9A2E-B68CEBDFC76C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("HttpClientComInterface.HttpClientWrapper")]
    public class HttpClientWrapper : HttpClientComInterface
    {
        /// <summary>
        /// This is the one client that every request uses. It is null until InitSession succeeds,
        /// is replaced on each later InitSession after the old one is disposed, and is disposed in
        /// the finalizer.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// The native progress callback set by SetCallback. It is never cleared, so a later
        /// download that passes IntPtr.Zero still reports through the callback set earlier.
        /// </summary>
        private DownloadPercentageHandler downloadPercentage = null;
        /// <summary>
        /// Total number of sends for the GET, POST, PUT and DELETE loops, counting the first send.
        /// With 5, a server that answers 503 every time is asked five times.
        /// </summary>
        private int HttpreqMaxRetries = 5;
        /// <summary>
        /// The same limit for DownloadFile, where 2 means at most one retry. setRetryCount
        /// overwrites both limits.
        /// </summary>
        private int DownloadMaxRetries = 2;
        /// <summary>
        /// Server-error codes that trigger a retry with a growing wait; 429 is handled separately.
        /// ArrayList.Contains compares with Equals, so a boxed int status matches these entries.
        /// </summary>
        private ArrayList retryStatusCodes = new ArrayList(
            new int[] { 500, 503, 504 });
        /// <summary>
        /// Starts with a placeholder message. Every caught failure overwrites it and a success
        /// never resets it, so it holds the most recent error text.
        /// </summary>
        public HttpClientWrapper()
        {
            HttpReqExceptionMessageString = "Exception unknown";
        }
        public string HttpReqExceptionMessageString { get; private set; }
        /// <summary>
        /// True once InitSession has stored a client.
        /// </summary>
        public bool isHttpClientInstanceCreated
        {
            get
            {
                if (httpClient != null)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Method form of isHttpClientInstanceCreated.
        /// </summary>
        public bool IsHttpClientInitialized()
        {

            return isHttpClientInstanceCreated;
        }
        public string getHttpExceptionMsgStr()
        {
            return HttpReqExceptionMessageString;
        }

        /// <summary>
        /// Applies one count to both retry loops. Values below 1 still give one send, because each
        /// do-while runs once before it checks attempt.
        /// </summary>
        public void setRetryCount(int retryCount)
        {
            HttpreqMaxRetries = DownloadMaxRetries = retryCount;
        }

        // HELPER FUNCTIONS 
        private string CheckvalidHostname(string urladdress)
        {
            // Accepts either a bare host name or address, which is returned unchanged, or a URI
            // (host:port without a scheme as http://host:port), which is reduced to its Host. Any
            // port in the URI is dropped, so the port must come through proxyport. Null or
            // whitespace gives "". A parse failure stores its message and also returns "".
            string hostname = "";
            try
            {
                if (!string.IsNullOrWhiteSpace(urladdress))
                {
                    if (Uri.CheckHostName(urladdress) != UriHostNameType.Unknown)
                    {
                        hostname = urladdress;
                    }
                    else
                    {
                        // Example: name:8080 fails CheckHostName because of the colon, gets the
                        // http scheme prefix, and Host yields name with 8080 dropped.
                        Uri uri = new Uri(urladdress.Contains("://") ? urladdress : "http://" + urladdress);
                        hostname = uri.Host;
                    }
                }
            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error(e.Message, nameof(CheckvalidHostname));
            }
            return hostname;
        }
        /// <summary>
        /// Call this before any request or header change. Without it, the request methods fail with
        /// a null-reference error that lands in HttpReqExceptionMessageString, and AddHeader does
        /// nothing. Headers added earlier belong to the old client and are lost when it is
        /// replaced.
        /// </summary>
        public void InitSession(ClientType clientType, string proxyhostname = "", int proxyport = 0, string proxyusername = "", string proxypassword = "")
        {
            try
            {
                ClientFactory clientfactory = new ClientFactory();
                // The proxy host is normalized before use. With ClientType.DIRECT the factory
                // ignores all of the proxy arguments.
                IClient client = clientfactory.CreateClient(clientType, CheckvalidHostname(proxyhostname), proxyport, proxyusername, proxypassword);
                // The new client is created before the old one is disposed, so if CreateClient
                // throws, the previous client stays in place.
                httpClient?.Dispose();
                httpClient = client.getClient();


                Logger.Logger.Instance?.Info("Http client created successfully", nameof(InitSession));

            }
            catch (Exception e)
            {
                // Prefers the inner exception's message when there is one, so the stored text
                // names the wrapped cause rather than the wrapper.
                if (e.InnerException != null)
                {
                    HttpReqExceptionMessageString = e.InnerException.Message;
                }
                else
                {
                    HttpReqExceptionMessageString = e.Message;
                }
                Logger.Logger.Instance?.Error("Exception occured while getting Client from client factory :: Exception Message : " + HttpReqExceptionMessageString, nameof(InitSession));

            }
        }
        /// <summary>
        /// Turns a native function pointer into a managed delegate stored in downloadPercentage.
        /// The native function must stay callable for as long as downloads may report progress.
        /// </summary>
        private void SetCallback(IntPtr funcPtr)
        {
            downloadPercentage = (DownloadPercentageHandler)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(DownloadPercentageHandler));
        }
        /// <summary>
        /// Streams contentStream into outputPath in chunks of up to 8192 bytes and reports
        /// progress. Callers pass a non-null, non-zero totalDownloadSize, because it is read
        /// through .Value and used as a divisor.
        /// </summary>
        private async Task DownloadProgress(Nullable<long> totalDownloadSize, Stream contentStream, string outputPath)
        {
            long totalBytesRead = 0;
            var buffer = new byte[8192];
            bool isMoreToRead = true;
            double progressPercentage = 0;

            Logger.Logger.Instance?.Info(string.Format("Total file size : {0}", totalDownloadSize), nameof(DownloadProgress));
            try
            {
                // FileMode.Create overwrites an existing file, and FileShare.None blocks other
                // opens until the copy finishes. useAsync pairs with the WriteAsync calls below.
                using (var fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true))
                {
                    do
                    {
                        int bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        // ReadAsync returns 0 only at the end of the stream, which ends the loop.
                        // Reads shorter than 8192 bytes are normal and are written as they are.
                        if (bytesRead == 0)
                        {
                            isMoreToRead = false;
                        }
                        else
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;
                            // Example: 40,960 of 409,600 bytes read gives exactly 10.0 percent.
                            progressPercentage = ((double)totalBytesRead / totalDownloadSize.Value) * 100;

                            // The callback fires whenever the truncated percentage is a multiple
                            // of ten. It can therefore fire on several chunks in one band, such as
                            // 10.0 to 10.99, and can skip a band when one chunk jumps over it.
                            // With full 8192-byte reads of a 1,000,000-byte file, each chunk adds
                            // about 0.82 percent. That gives one or two calls per band, including
                            // a first call near 0 percent.
                            if ((int)progressPercentage % 10 == 0 && downloadPercentage != null)
                            {
                                downloadPercentage(progressPercentage);
                            }
                        }

                    } while (isMoreToRead);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.Instance?.Error("Exception while download file in DownloadProcess() :: Exception Message : " + e.Message, nameof(DownloadProgress));
                // The error is logged here and rethrown, so SendRequestTask and then DownloadFile
                // see the failure and record its message. Any partially written file stays on
                // disk.
                throw e;
            }

        }

        /// <summary>
        /// Maps a file name's extension to a MIME type through System.Web's MimeMapping, which
        /// gives application/octet-stream for unknown extensions. FILE_UPLOAD bodies use this type.
        /// </summary>
        private string GetContentType(string filenameWithExtension)
        {
            return MimeMapping.GetMimeMapping(filenameWithExtension);
        }

        /// <summary>
        /// Takes the server's suggested name from Content-Disposition, trying filename before
        /// filename*. It returns an empty string when neither gives a usable leaf name, which sends
        /// DetermineDownloadFileName on to the URL.
        /// </summary>
        private string GetFileNameFromContentDisposition(ContentDispositionHeaderValue contentDisposition)
        {
            try
            {
                if (contentDisposition == null)
                    return string.Empty;

                // Try to get filename parameter
                string filename = contentDisposition.FileName;
                if (!string.IsNullOrEmpty(filename))
                {
                    // Remove quotes if present
                    filename = GetLeafFileName(filename.Trim('"'));
                    // An empty result, for example from a name that was only a directory path or
                    // had invalid characters, falls through to the filename* value.
                    if (!string.IsNullOrEmpty(filename))
                        return filename;
                }

                // Try to get filename* parameter (extended format)
                filename = contentDisposition.FileNameStar;
                if (!string.IsNullOrEmpty(filename))
                {
                    // Remove quotes if present
                    filename = GetLeafFileName(filename.Trim('"'));
                    if (!string.IsNullOrEmpty(filename))
                        return filename;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.Instance?.Error($"Error extracting filename from Content-Disposition: {e.Message}", nameof(GetFileNameFromContentDisposition));
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps both slash kinds to the platform separator and keeps only the last path segment. So
        /// a/b/report.txt and a\b\report.txt both become report.txt, and the file lands in the
        /// requested directory. Dot names, and names with invalid file-name characters, return an
        /// empty string.
        /// </summary>
        private static string GetLeafFileName(string name)
        {
            string leaf = Path.GetFileName(name.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar)).Trim();
            if (leaf == "." || leaf == ".." || leaf.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return string.Empty;
            return leaf;
        }

        /// <summary>
        /// Maps a media type to an extension for the listed common types. Parameters after ';' are
        /// dropped and case is ignored, so Text/Plain; charset=utf-8 gives .txt. Unlisted types
        /// give an empty string.
        /// </summary>
        private string GetExtensionFromContentType(string contentType)
        {
            try
            {
                if (string.IsNullOrEmpty(contentType))
                    return string.Empty;

                // Remove parameters from content type (e.g., "text/plain; charset=utf-8")
                string mediaType = contentType.Split(';')[0].Trim().ToLower();

                // Map common MIME types to extensions
                switch (mediaType)
                {
                    case "text/plain":
                        return ".txt";
                    case "text/html":
                        return ".html";
                    case "text/css":
                        return ".css";
                    case "text/javascript":
                    case "application/javascript":
                        return ".js";
                    case "application/json":
                        return ".json";
                    case "application/xml":
                    case "text/xml":
                        return ".xml";
                    case "application/pdf":
                        return ".pdf";
                    case "application/zip":
                        return ".zip";
                    case "image/jpeg":
                        return ".jpg";
                    case "image/png":
                        return ".png";
                    case "image/gif":
                        return ".gif";
                    case "image/svg+xml":
                        return ".svg";
                    default:
                        return string.Empty;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.Instance?.Error($"Error extracting extension from Content-Type: {e.Message}", nameof(GetExtensionFromContentType));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false only when both values are present, the content type is in the known list,
        /// and the file's extension differs from it. Example: photo.jpeg with image/jpeg compares
        /// .jpeg against .jpg and fails. DATA.JSON with application/json matches, because the
        /// extension is lowercased first.
        /// </summary>
        private bool ValidateFileNameWithContentType(string fileName, string contentType)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(contentType))
                    return true;

                string fileExtension = Path.GetExtension(fileName).ToLower();
                string contentTypeExtension = GetExtensionFromContentType(contentType);

                // If we can't determine content type extension, accept the filename
                if (string.IsNullOrEmpty(contentTypeExtension))
                    return true;

                return string.Equals(fileExtension, contentTypeExtension);
            }
            catch (Exception e)
            {
                Logger.Logger.Instance?.Error($"Error validating filename with content type: {e.Message}", nameof(ValidateFileNameWithContentType));
                return true; // Default to accepting filename if validation fails
            }
        }

        /// <summary>
        /// Chooses the saved file's name in this order: the caller's name, Content-Disposition, the
        /// URL's last path segment if its extension agrees with the content type, the URL base name
        /// with the content type's extension, and finally download plus that extension. Example: a
        /// path ending in /files/report served as application/pdf has no extension, fails the
        /// check, and becomes report.pdf. A path ending in / becomes download.json for
        /// application/json, or just download for an unlisted type. Any exception, such as an
        /// unparsable URL, gives download.dat.
        /// </summary>
        private string DetermineDownloadFileName(string providedFileName, string url, ContentDispositionHeaderValue contentDisposition, string contentType)
        {
            try
            {
                // Priority 1: User provided filename
                if (!string.IsNullOrEmpty(providedFileName))
                    return providedFileName;

                // Priority 2: Server provided filename from Content-Disposition
                string serverFileName = GetFileNameFromContentDisposition(contentDisposition);
                if (!string.IsNullOrEmpty(serverFileName))
                    return serverFileName;

                // Priority 3: Extract from URL
                string urlFileName = Path.GetFileName(new Uri(url).LocalPath);
                if (!string.IsNullOrEmpty(urlFileName) && ValidateFileNameWithContentType(urlFileName, contentType))
                    return urlFileName;

                // Priority 4: Use URL filename with correct extension based on content type
                if (!string.IsNullOrEmpty(urlFileName))
                {
                    string baseFileName = Path.GetFileNameWithoutExtension(urlFileName);
                    string correctExtension = GetExtensionFromContentType(contentType);

                    if (!string.IsNullOrEmpty(correctExtension))
                        return baseFileName + correctExtension;
                }

                // Priority 5: Generate filename with correct extension
                Logger.Logger.Instance?.Warning("Could not determine filename from any source, using default", nameof(DetermineDownloadFileName));
                return "download" + GetExtensionFromContentType(contentType);
            }
            catch (Exception e)
            {
                Logger.Logger.Instance?.Error($"Error determining download filename: {e.Message}", nameof(DetermineDownloadFileName));
                return "download.dat";
            }
        }

        /// <summary>
        /// Wait for one attempt: 1 second for 429, 5 seconds for 500, 503 or 504, and zero
        /// otherwise. The retry loops add up the 5-second values across attempts but reset the wait
        /// to 1 second on 429.
        /// </summary>
        private TimeSpan GetDelayTime(int statusCode)
        {
            TimeSpan retryDelayTime = TimeSpan.FromSeconds(0);
            if (statusCode == 429)
            {
                retryDelayTime = TimeSpan.FromSeconds(1);
            }
            else if (retryStatusCodes.Contains(statusCode))
            {
                retryDelayTime = TimeSpan.FromSeconds(5);
            }
            return retryDelayTime;
        }
        /// <summary>
        /// Performs one HTTP exchange on httpClient and returns the status and body text, or for
        /// DOWNLOAD the chosen file name. Exceptions are not handled here; they are rethrown,
        /// replaced by their inner exception when there is one.
        /// </summary>
        private async Task<HttpResponse> SendRequestTask(string urlAdd, HTTP_METHODS http_method = HTTP_METHODS.HTTP_GET, string content = "", POST_TYPE post_type = POST_TYPE.URL_ENCODED, string DownloadFileFullPath = "")
        {
            // Placeholder that each branch replaces. The POST branch relies on the Dispose call
            // after the switch instead of a using block.
            HttpResponseMessage reqResponse = new HttpResponseMessage();
            // A statusCode of 0 means no response was recorded, as happens for an unhandled
            // http_method. Callers then keep the ref values they had before the call.
            HttpResponse httpResponseObj = new HttpResponse() { statusCode = 0, response = "Http request failed - Unknown" };
            try
            {
                // Sets a process-wide static that limits ServicePointManager-based connections to
                // TLS 1.2 and 1.3. It is reassigned on every request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                switch (http_method)
                {
                    // HTTP GET REQUEST
                    case HTTP_METHODS.HTTP_GET:
                    case HTTP_METHODS.HTTP_PUT:
                    case HTTP_METHODS.HTTP_DELETE:
                        {
                            // Only the PUT body uses this type. Any post_type other than
                            // URL_ENCODED or JSON, including MULTIPART_FORMDATA and FILE_UPLOAD,
                            // sends the content as a text/plain string.
                            string mediaType = post_type == POST_TYPE.URL_ENCODED ? "application/x-www-form-urlencoded" :
                                                (post_type == POST_TYPE.JSON ? "application/json" : "text/plain");
                            if (http_method == HTTP_METHODS.HTTP_GET)
                            {
                                reqResponse = await httpClient.GetAsync(urlAdd).ConfigureAwait(false);
                            }
                            else if (http_method == HTTP_METHODS.HTTP_PUT)
                            {
                                reqResponse = await httpClient.PutAsync(urlAdd, new StringContent(content, Encoding.UTF8, mediaType)).ConfigureAwait(false);
                            }
                            else if (http_method == HTTP_METHODS.HTTP_DELETE)
                            {
                                reqResponse = await httpClient.DeleteAsync(urlAdd).ConfigureAwait(false);
                            }
                            else
                            {
                                reqResponse = await httpClient.GetAsync(urlAdd).ConfigureAwait(false);
                            }
                            // Disposing the response releases its connection once the body has
                            // been read into the string.
                            using (reqResponse)
                            {
                                var response = reqResponse.Content.ReadAsStringAsync();
                                try
                                {
                                    // The body is buffered whole as a string. If the read fails,
                                    // the placeholder values stay and the exception propagates.
                                    httpResponseObj.response = await response;
                                    httpResponseObj.statusCode = (int)reqResponse.StatusCode;
                                }
                                finally
                                {
                                    response?.Dispose();
                                }
                                Logger.Logger.Instance?.Debug(string.Format("{0} Request Send : Status Code : {1}", http_method.ToString(), httpResponseObj.statusCode), nameof(SendRequestTask));
                            }

                            // Forces a full garbage collection after every GET, PUT or DELETE.
                            GC.Collect();
                            break;
                        }
                    // HTTP POST REQUEST
                    case HTTP_METHODS.HTTP_POST:
                        {
                            // multipart/form-data is used here only when MULTIPART_FORMDATA comes
                            // with empty content, which posts an empty string body under that
                            // type. The multipart branches below set their own content type,
                            // including the boundary.
                            string mediaType = post_type == POST_TYPE.URL_ENCODED ? "application/x-www-form-urlencoded" :
                                                (post_type == POST_TYPE.JSON ? "application/json" :
                                                (post_type == POST_TYPE.MULTIPART_FORMDATA ? "multipart/form-data" : "text/plain"));
                            if (post_type == POST_TYPE.MULTIPART_FORMDATA)
                            {
                                if (!string.IsNullOrEmpty(content))
                                {
                                    // Content that names an existing file is uploaded as one part
                                    // called file, with the file's own name and a MIME type from
                                    // its extension. Any other content is treated as form data.
                                    if (File.Exists(content))
                                    {
                                        using (var multipartFormData = new MultipartFormDataContent())
                                        {
                                            using (var filestream = File.OpenRead(content))
                                            using (var fileContent = new StreamContent(filestream))
                                            {
                                                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(MimeMapping.GetMimeMapping(content));
                                                multipartFormData.Add(fileContent, "file", Path.GetFileName(content));
                                                // The post is awaited inside the using blocks, so
                                                // the file stream stays open until the whole body
                                                // has been sent.
                                                reqResponse = await httpClient.PostAsync(urlAdd, multipartFormData).ConfigureAwait(false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (var multipartFormData = new MultipartFormDataContent())
                                        {
                                            // Try to parse content as JSON and add each property as a field
                                            try
                                            {
                                                // Example: {"name":"x","count":5,"tags":[1,2]} gives
                                                // the fields name=x (without quotes), count=5 and
                                                // tags=[1,2], the last as compact JSON text.
                                                JObject dataObj = JObject.Parse(content);
                                                foreach (JProperty prop in dataObj.Properties())
                                                {
                                                    // Get string value without JSON encoding
                                                    string propValue = prop.Value.Type == JTokenType.String
                                                        ? prop.Value.ToString()  // Don't re-encode, use the raw string value
                                                        : JsonConvert.SerializeObject(prop.Value);

                                                    multipartFormData.Add(new StringContent(propValue, Encoding.UTF8), prop.Name);
                                                }
                                            }
                                            catch
                                            {
                                                // Content is not JSON, add it directly
                                                multipartFormData.Add(new StringContent(content, Encoding.UTF8), "data");
                                            }

                                            // A JSON array, or any text that is not a JSON object,
                                            // fails at JObject.Parse before any field is added. So
                                            // the form holds either the parsed properties or the
                                            // single data field, never a mix of both.
                                            reqResponse = await httpClient.PostAsync(urlAdd, multipartFormData).ConfigureAwait(false);
                                        }
                                    }
                                }
                                else
                                {
                                    reqResponse = await httpClient.PostAsync(urlAdd, new StringContent(content, Encoding.UTF8, mediaType)).ConfigureAwait(false);
                                }
                            }
                            else if (post_type == POST_TYPE.FILE_UPLOAD)
                            {
                                // FILE_UPLOAD treats content as a file path and sends the whole
                                // file as the raw body. File.OpenRead throws for a missing file,
                                // and the exception propagates to the caller's catch.
                                using (StreamContent fileContent = new StreamContent(File.OpenRead(content)))
                                {
                                    // The file is read fully into memory before sending, so memory
                                    // use grows with file size.
                                    var fileData = await fileContent.ReadAsByteArrayAsync().ConfigureAwait(false);
                                    using (var sendFileData = new ByteArrayContent(fileData))
                                    {
                                        string filecontentType = GetContentType(Path.GetFileName(content));
                                        sendFileData.Headers.ContentType = MediaTypeHeaderValue.Parse(filecontentType);
                                        reqResponse = await httpClient.PostAsync(urlAdd, sendFileData).ConfigureAwait(false);
                                    }
                                }
                            }
                            else if (post_type == POST_TYPE.JSON || post_type == POST_TYPE.PLAINTEXT || post_type == POST_TYPE.URL_ENCODED)
                            {
                                reqResponse = await httpClient.PostAsync(urlAdd, new StringContent(content, Encoding.UTF8, mediaType)).ConfigureAwait(false);
                            }
                            // Reads the POST body the same way as the GET branch. reqResponse is
                            // disposed after the switch, not here.
                            var response = reqResponse.Content.ReadAsStringAsync();
                            try
                            {
                                httpResponseObj.response = await response;
                                httpResponseObj.statusCode = (int)reqResponse.StatusCode;
                            }
                            finally
                            {
                                response?.Dispose();
                            }
                            Logger.Logger.Instance?.Debug(string.Format("{0} Request Send : Status Code : {1}", http_method.ToString(), httpResponseObj.statusCode), nameof(SendRequestTask));

                            GC.Collect();

                            break;
                        }
                    // HTTP DOWNLOAD
                    case HTTP_METHODS.DOWNLOAD:
                        {
                            // ResponseHeadersRead returns as soon as the headers arrive, so the
                            // body can be streamed to disk instead of being buffered in memory.
                            reqResponse = await httpClient.GetAsync(urlAdd, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                            using (HttpResponseMessage response = reqResponse)
                            {
                                // Null when the server sends no Content-Length header, as with
                                // chunked transfer.
                                var contentLength = response.Content.Headers.ContentLength;

                                httpResponseObj.statusCode = (int)response.StatusCode;
                                // Only a 200 writes a file. Any other code returns with the
                                // placeholder text and no file, and the caller decides whether to
                                // retry.
                                if (httpResponseObj.statusCode == (int)System.Net.HttpStatusCode.OK)
                                {
                                    // Get directory and default filename from the provided path
                                    string directory = Path.GetDirectoryName(DownloadFileFullPath);
                                    string providedFileName = Path.GetFileName(DownloadFileFullPath);
                                    // MediaType holds only the type, without charset or other
                                    // parameters.
                                    string contentType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;

                                    // Determine the correct filename following the priority order
                                    string FileName = DetermineDownloadFileName(providedFileName, urlAdd, response.Content.Headers.ContentDisposition, contentType);

                                    // Combine directory with determined filename
                                    string FilePath = string.IsNullOrEmpty(directory) ? FileName : Path.Combine(directory, FileName);

                                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                                    {
                                        // With an unknown or zero length no percentage can be
                                        // computed, so the body is copied without progress
                                        // callbacks.
                                        if (contentLength != 0 && contentLength != null)
                                        {
                                            await DownloadProgress(contentLength, stream, FilePath);
                                        }
                                        else
                                        {
                                            // File.Create overwrites any existing file with that
                                            // name.
                                            using (FileStream fs = File.Create(FilePath))
                                            {
                                                await stream.CopyToAsync(fs);
                                            }
                                        }
                                    }
                                    // Returns only the chosen name, not the full path.
                                    // DownloadFile writes it back to OutputFileNameWithExtension.
                                    httpResponseObj.response = FileName;
                                    Logger.Logger.Instance?.Debug(string.Format("File Downloaded Successfully | Path : {0}, StatusCode : {1}", FilePath, response.StatusCode), nameof(SendRequestTask));
                                }
                                break;
                            }
                        }
                    default:
                        break;
                }
            }
            catch (HttpRequestException e)
            {
                // Because of this unwrapping, callers usually see the underlying exception. Only
                // an exception with no inner one arrives as itself.
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                throw e;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                throw e;
            }
            // Reached only when no exception occurred. It disposes whichever response object the
            // branch left here.
            reqResponse?.Dispose();
            return httpResponseObj;
        }

        /// <summary>
        /// Sends a GET with retries and blocks until done. statusCode and response are written only
        /// when a response arrives, so after an exception they keep their earlier values or those
        /// of the last retryable response. The error text goes to HttpReqExceptionMessageString.
        /// The loop stops at once on 200 or on any status other than 429, 500, 503 and 504.
        /// </summary>
        public void SendRequestForGet(
                string url,
                ref int statusCode,
                ref string response)
        {

            try
            {
                int attempt = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);

                do
                {
                    using (var task = SendRequestTask(url))
                    {
                        // GetResult blocks the calling thread and rethrows the task's own
                        // exception rather than an AggregateException, so the catches below see
                        // the original type.
                        HttpResponse tempRes = task.GetAwaiter().GetResult();

                        if (tempRes.statusCode != 0)
                        {
                            statusCode = tempRes.statusCode;
                            response = tempRes.response;
                        }

                    }

                    // This is to immediately return without retrying when valid response is obtained
                    if (statusCode == (int)System.Net.HttpStatusCode.OK || (!retryStatusCodes.Contains(statusCode) && statusCode != 429))
                        break;

                    // Waits for a repeated 503 are 5, 10, 15 and 20 seconds as delayTime
                    // accumulates. A 429 resets the wait to 1 second, so the sequence 503, 429,
                    // 503 waits 5, then 1, then 6 seconds.
                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }
                    else
                    {
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }

                    attempt++;
                    // delayTime is logged in TimeSpan form, such as 00:00:05.
                    Logger.Logger.Instance?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..", attempt, delayTime), nameof(SendRequestForGet));

                }
                while (statusCode != (int)System.Net.HttpStatusCode.OK && attempt < HttpreqMaxRetries);

            }
            catch (HttpRequestException e)
            {
                // An HttpRequestException reaches here only when it had no inner exception,
                // because SendRequestTask rethrows inner ones. Both catches store and log the
                // message in the same way.
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForGet));

            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForGet));
            }
        }

        /// <summary>
        /// Same retry loop as SendRequestForGet, posting content under post_type. Depending on
        /// post_type, content is a body string, a JSON object for form fields, or a file path, as
        /// handled in SendRequestTask.
        /// </summary>
        public void SendRequestForPost(
                        string urlAdd,
                        string content,
                        ref int statusCode,
                        ref string response,
                        POST_TYPE post_type = POST_TYPE.URL_ENCODED)
        {
            try
            {
                int attempt = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);

                do
                {
                    // A retry resends the same content. For file-based types, the file is reopened
                    // and read again on each attempt.
                    using (var task = SendRequestTask(urlAdd, HTTP_METHODS.HTTP_POST, content, post_type))
                    {
                        HttpResponse tempRes = task.GetAwaiter().GetResult();

                        if (tempRes.statusCode != 0)
                        {
                            statusCode = tempRes.statusCode;
                            response = tempRes.response;
                        }

                    }

                    // This is to immediately return without retrying when valid response is obtained
                    if (statusCode == (int)System.Net.HttpStatusCode.OK || (!retryStatusCodes.Contains(statusCode) && statusCode != 429))
                        break;

                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }
                    else
                    {
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }

                    attempt++;
                    Logger.Logger.Instance?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..", attempt, delayTime), nameof(SendRequestForPost));
                }
                while (statusCode != (int)System.Net.HttpStatusCode.OK && attempt < HttpreqMaxRetries);
            }
            catch (HttpRequestException e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForPost));

            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForPost));
            }
        }

        /// <summary>
        /// PUT with the same retry loop. Only URL_ENCODED and JSON change the body's content type;
        /// every other post_type sends the content as text/plain.
        /// </summary>
        public void SendRequestForPut(
                string urlAdd,
                string content,
                ref int statusCode,
                ref string response,
                POST_TYPE post_type = POST_TYPE.URL_ENCODED)
        {

            try
            {
                int attempt = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);

                do
                {
                    using (var task = SendRequestTask(urlAdd, HTTP_METHODS.HTTP_PUT, content, post_type))
                    {
                        HttpResponse tempRes = task.GetAwaiter().GetResult();

                        if (tempRes.statusCode != 0)
                        {
                            statusCode = tempRes.statusCode;
                            response = tempRes.response;
                        }

                    }

                    // This is to immediately return without retrying when valid response is obtained
                    if (statusCode == (int)System.Net.HttpStatusCode.OK || (!retryStatusCodes.Contains(statusCode) && statusCode != 429))
                        break;

                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }
                    else
                    {
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }

                    attempt++;
                    Logger.Logger.Instance?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..", attempt, delayTime), nameof(SendRequestForPut));
                }
                while (statusCode != (int)System.Net.HttpStatusCode.OK && attempt < HttpreqMaxRetries);

            }
            catch (HttpRequestException e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForPut));

            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForPut));
            }
        }

        /// <summary>
        /// DELETE with the same retry loop; no body is sent.
        /// </summary>
        public void SendRequestForDelete(
                                string url,
                                ref int statusCode,
                                ref string response)
        {

            try
            {
                int attempt = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);

                do
                {
                    using (var task = SendRequestTask(url, HTTP_METHODS.HTTP_DELETE))
                    {
                        HttpResponse tempRes = task.GetAwaiter().GetResult();

                        if (tempRes.statusCode != 0)
                        {
                            statusCode = tempRes.statusCode;
                            response = tempRes.response;
                        }

                    }

                    // Example: 204 or 404 ends the loop at once with that code stored, since
                    // neither is retryable.
                    if (statusCode == (int)System.Net.HttpStatusCode.OK || (!retryStatusCodes.Contains(statusCode) && statusCode != 429))
                        break;

                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }
                    else
                    {
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }

                    attempt++;
                    Logger.Logger.Instance?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..", attempt, delayTime), nameof(SendRequestForDelete));
                }
                while (statusCode != (int)System.Net.HttpStatusCode.OK && attempt < HttpreqMaxRetries);

            }
            catch (HttpRequestException e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForDelete));

            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Request Exception : " + e.Message, nameof(SendRequestForDelete));
            }
        }

        /// <summary>
        /// Downloads url into DestinationDir, making at most DownloadMaxRetries sends. When
        /// OutputFileNameWithExtension is empty, SendRequestTask chooses the name and it is written
        /// back on a 200. DestinationDir is written back too when it defaulted to the current
        /// directory. statusCode changes only when a response arrives.
        /// </summary>
        public void DownloadFile(string url, ref int statusCode, IntPtr downloadProgressCallbackFnPtr, ref string DestinationDir, ref string OutputFileNameWithExtension)
        {
            try
            {
                int attempt = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);

                do
                {
                    // The callback is set again on each attempt from the same pointer. With
                    // IntPtr.Zero, the previous callback stays.
                    if (downloadProgressCallbackFnPtr != IntPtr.Zero)
                    {
                        SetCallback(downloadProgressCallbackFnPtr);
                    }
                    // Handle cases where DestinationDir is null or empty by defaulting to the current directory
                    if (string.IsNullOrEmpty(DestinationDir))
                    {
                        DestinationDir = Environment.CurrentDirectory;
                    }

                    // Handle cases where OutputFileNameWithExtension is null or empty by setting the destination directory only
                    string DestinationFileFullPath = string.IsNullOrEmpty(OutputFileNameWithExtension) ? DestinationDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar : Path.Combine(DestinationDir, OutputFileNameWithExtension);

                    using (var task = SendRequestTask(url, HTTP_METHODS.DOWNLOAD, "", POST_TYPE.URL_ENCODED, DestinationFileFullPath))
                    {
                        HttpResponse tempRes = task.GetAwaiter().GetResult();

                        if (tempRes.statusCode != 0)
                        {
                            statusCode = tempRes.statusCode;
                        }

                        // On a 200 the chosen name replaces OutputFileNameWithExtension. A name
                        // the caller supplied comes back unchanged, because it takes priority in
                        // DetermineDownloadFileName.
                        if (statusCode == (int)System.Net.HttpStatusCode.OK && !string.IsNullOrEmpty(tempRes.response))
                        {
                            // This occurs when the user does not provide an output file name & also if the future files contain dynamic file-names. 
                            OutputFileNameWithExtension = tempRes.response;
                        }
                    }

                    if (statusCode == (int)System.Net.HttpStatusCode.OK || (!retryStatusCodes.Contains(statusCode) && statusCode != 429))
                        break;

                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }
                    else
                    {
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                    }

                    attempt++;
                    Logger.Logger.Instance?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..", attempt, delayTime), nameof(DownloadFile));
                }
                while (statusCode != (int)System.Net.HttpStatusCode.OK && attempt < DownloadMaxRetries);
            }
            catch (Exception e)
            {
                // Download failures of every kind, file-system errors included, are stored here. A
                // partial file may remain at the target path.
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Exception occured while download file : " + e.Message, nameof(DownloadFile));
            }
        }

        // Method to add a request header
        public void AddHeader(string name, string values)
        {
            try
            {
                // Headers go on DefaultRequestHeaders, so they apply to every later request from
                // this client until they are removed or InitSession replaces the client. Add
                // appends a value when the name already exists. Headers the library validates, or
                // reserves for content, can throw, and that exception is caught below.
                if (httpClient != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(values))
                {
                    httpClient.DefaultRequestHeaders.Add(name, values);
                }
            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Errror occured while adding Header" + e.Message, nameof(AddHeader));
            }
        }

        // Method to remove a request header
        public void RemoveHeader(string name)
        {
            try
            {
                if (httpClient != null && !string.IsNullOrEmpty(name))
                {
                    // The bool result of Remove is ignored, so removing an absent header does
                    // nothing.
                    httpClient.DefaultRequestHeaders.Remove(name);
                }
            }
            catch (Exception e)
            {
                HttpReqExceptionMessageString = e.Message;
                Logger.Logger.Instance?.Error("Errror occured while removing Header" + e.Message, nameof(RemoveHeader));
            }
        }

        /// <summary>
        /// Runs on the finalizer thread when the wrapper is collected. It disposes the client,
        /// forces a collection and logs, so InitSession's client lives as long as the wrapper.
        /// </summary>
        ~HttpClientWrapper()
        {
            httpClient?.Dispose();
            GC.Collect();
            Logger.Logger.Instance?.Info("HttpClientWrapper Instance Destroyed", nameof(Finalize));
        }

        /// <summary>
        /// Signature that native progress functions must match; it receives the computed percentage
        /// as a double.
        /// </summary>
        public delegate void DownloadPercentageHandler(double percentage);
    }
    /// <summary>
    /// Maps ClientType to a client implementation. PROXY gets the host, port and credentials;
    /// DIRECT and any unrecognized value get directClient with no arguments.
    /// </summary>
    internal class ClientFactory
    {
        public IClient CreateClient(ClientType clientType, string hostName, int port, string uName, string pwd)
        {
            IClient Client;
            switch (clientType)
            {
                case ClientType.DIRECT:
                    Client = new directClient();
                    break;
                case ClientType.PROXY:
                    Client = new proxyClient(hostName, port, uName, pwd);
                    break;
                default:
                    Client = new directClient();
                    break;

            }
            return Client;
        }
    }
}
