/*
 * Wraps one HttpClient in a COM-visible class so native callers can send GET, POST and PUT
 * requests and download files synchronously, with results returned through ref parameters instead
 * of exceptions. InitSession gets the client from ClientFactory, passing it the proxy settings,
 * and must run before any request. InitializeLogger, AddHeader and RemoveHeader change state that
 * every later call uses. Each public request method loops over the private async SendRequestTask,
 * blocks on its result and sleeps between attempts when the status is 429, 500, 503 or 504. Errors
 * are not thrown to the caller: their message is stored in HttpReqExceptionMessageString, which
 * getHttpExceptionMsgStr returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;


namespace Http_Client
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this class only through the
    /// HttpClientComInterface it implements; ProgId and Guid are the identities under which it is
    /// registered for COM.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    [ProgId("HttpClientComInterface.HttpClientWrapper")]
    [Guid("FDCE65DA-E977-4907-9A2E-B68CEBDFC76C")]
    public class HttpClientWrapper : HttpClientComInterface
    {
        /// <summary>
        /// Null until InitSession succeeds. SendRequestTask uses it without a null check, so a
        /// request sent before then fails with an exception that the public method catches and
        /// stores.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Static, so InitializeLogger calls on different instances are serialized by this one
        /// lock, even though each instance has its own logger.
        /// </summary>
        private static readonly object LogLock = new object();
        private Logger logger;

        /// <summary>
        /// Set by SetCallback from a native function pointer and invoked by DownloadProgress.
        /// Passing a zero pointer to DownloadFile does not clear it, so a callback from an earlier
        /// download stays active.
        /// </summary>
        private DownloadPercentageHandler downloadPercentage;

        /// <summary>
        /// Holds the message of the most recent caught exception. It is not reset when a later call
        /// succeeds, so callers should read it only after a call has failed.
        /// </summary>
        public string HttpReqExceptionMessageString { get; private set; }

        /// <summary>
        /// These are counts of attempts, not of extra retries. The do-while loops send once, then
        /// stop when count reaches this value, so the default 5 gives at most 5 GET/POST/PUT
        /// attempts and 2 download attempts.
        /// </summary>
        private int HttpreqMaxRetries = 5;
        private int DownloadMaxRetries = 2;
        /// <summary>
        /// Only these statuses and 429 cause a retry; any other status ends the loop after the
        /// first attempt. The ints are boxed, and Contains compares them by value.
        /// </summary>
        ArrayList retryStatusCodes = new ArrayList() { 500, 503, 504};


        /// <summary>
        /// Matches a native callback that takes one double, the download percentage;
        /// Marshal.GetDelegateForFunctionPointer builds it from that signature.
        /// </summary>
        private delegate void DownloadPercentageHandler(double percentage);

        public HttpClientWrapper()
        {
            HttpReqExceptionMessageString = "Exception unknown";
        }

        public bool isHttpClientInstanceCreated
        {
            get
            {
                if (this.httpClient == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True once InitSession has stored a client, even if that client was later disposed by the
        /// finalizer.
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
        /// Sets both caps at once. A value of 0 or 1 still allows one attempt, because the loops
        /// test the count only after the first send.
        /// </summary>
        public void setRetryCount(int retryCount)
        {
            HttpreqMaxRetries = DownloadMaxRetries = retryCount;
        }

        private string CheckvalidHostname(string urladdress)
        {
            string hostname = "";
            try
            {
                if (!String.IsNullOrWhiteSpace(urladdress))
                {
                    // A bare host or IP is accepted as it stands. Anything else is parsed as a
                    // URI (host:port without a scheme as http://host:port) and reduced to its
                    // host, so a scheme or port in the proxy string is dropped. An empty or
                    // unparseable value yields "" and records the exception message.
                    if (Uri.CheckHostName(urladdress) != UriHostNameType.Unknown)
                        hostname = urladdress;
                    else
                    {
                        Uri uriadress = new Uri(urladdress.Contains("://") ? urladdress : "http://" + urladdress);
                        hostname = uriadress.Host;
                    }
                }
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error(ex.Message);
            }
            return hostname;

        }

        /// <summary>
        /// Initialization of HttpClient
        /// </summary>
        public void InitSession(ClientType clientType, string proxyhostname = "", int proxyport = 0,
        string proxyusername = "", string proxypassword = "")
        {
            // The factory call and getClient run before the old client is touched, so if
            // CreateClient throws, the previous httpClient stays in use and only the error message
            // changes.
            try
            {
                ClientFactory factory = new ClientFactory();
                // The proxy string is reduced to a bare host first. If it cannot be parsed, an
                // empty host is passed, and HttpReqExceptionMessageString holds the parse error
                // even if the factory then succeeds.
                IClient client = factory.CreateClient(clientType, CheckvalidHostname(proxyhostname), proxyport, proxyusername, proxypassword);
                // Headers added with AddHeader belong to the disposed client's
                // DefaultRequestHeaders, so they must be added again after each InitSession.
                httpClient?.Dispose();
                httpClient = client.getClient();
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred because it usually holds the specific
                // cause.
                if(ex.InnerException != null)
                {
                    HttpReqExceptionMessageString = ex.InnerException.Message;
                }
                else
                {
                    HttpReqExceptionMessageString = ex.Message;
                }
                logger?.Error("Exception occured while getting Client from client factory :: Exception Message : " + HttpReqExceptionMessageString);
            }
        }


        /// <summary>
        /// Creates the log instance based on the file name        
        /// </summary>
        public void InitializeLogger(string Filename)
        {
            // The logger is created once per instance and then reused; each call only points it at
            // a new file name. For example, "app" gives "app_HttpClientDLL.log".
            lock (LogLock)
            {
                if (logger == null)
                {
                    logger = new Logger();
                }
                string File_Name = Filename + "_HttpClientDLL.log";
                logger?.SetFileName(File_Name, true);
                logger?.Info("New Log instance created " + File_Name);
            }
        }

        private void SetCallback(IntPtr funcPtr)
        {
            downloadPercentage = (DownloadPercentageHandler)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(DownloadPercentageHandler));
        }

        /// <summary>
        /// Copies the response stream to outputPath in 8192-byte chunks and reports progress after
        /// each chunk. It is called only when the Content-Length header is present and non-zero, so
        /// the division below never uses a null or zero total.
        /// </summary>
        private async Task DownloadProgress(long? totalDownloadSize, Stream contentStream, string outputPath)
        {
            long totalBytesRead = 0;
            byte[] buffer = new byte[8192];
            bool isMoreToRead = true;
            double percentage = 0;
            logger?.Info(string.Format("Total file size : {0}", totalDownloadSize));
            try
            {
                // FileMode.Create truncates an existing file at the same path; the final true
                // opens it for asynchronous writes.
                using (FileStream fileStream = new FileStream(
                    outputPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    do
                    {
                        var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            isMoreToRead = false;
                            continue;
                        }

                        await fileStream.WriteAsync(buffer, 0, bytesRead);

                        totalBytesRead += bytesRead;
                        // For example, with a total of 409600 bytes, 40960 bytes read gives 10.0
                        // and 49152 gives 12.0.
                        percentage = ((double)totalBytesRead / totalDownloadSize.Value) * 100;
                        // The callback fires for each chunk whose whole-number percentage is a
                        // multiple of 10, so in the example above 10.0 fires and 12.0 does not.
                        // Several chunks in the same range can each fire, and a range can be
                        // skipped when one read crosses it.
                        if ((int)percentage % 10 == 0 && downloadPercentage != null)
                        {
                            downloadPercentage?.Invoke(percentage);

                        }
                    }
                    while (isMoreToRead);
                }


            }

            catch (Exception ex)
            {
                logger?.Error("Exception while download file in DownloadProcess() :: Exception Message : " + ex.Message);
                // Rethrown so SendRequestTask's catch unwraps it and the public caller stores the
                // message. Bytes already written stay in the file at outputPath.
                throw ex;
            }
        }

        private string GetContentType(string filenameWithExtension)
        {
            // MimeMapping maps the file extension to a MIME type and falls back to
            // application/octet-stream for unknown extensions. The result is used as the
            // Content-Type of uploaded files.
            return MimeMapping.GetMimeMapping(filenameWithExtension);
        }

        /// <summary>
        /// Returns the pause for one retry step: 1 second for 429, 5 seconds for 500, 503 and 504,
        /// and zero for any other status. The callers add the 5-second steps together but reset the
        /// pause on 429.
        /// </summary>
        private TimeSpan GetDelayTime(int statusCode)
        {
            TimeSpan delaytime = TimeSpan.FromSeconds(0);
            if (statusCode == 429)
            {
                delaytime = TimeSpan.FromSeconds(1);
                
            }
            else if (retryStatusCodes.Contains(statusCode))
            {
                delaytime = TimeSpan.FromSeconds( 5 );
            }
            return delaytime;
        }

        private async Task<HttpResponse> SendRequestTask(string urlAdd, HTTP_METHODS http_method = HTTP_METHODS.HTTP_GET, string content = "", POST_TYPE post_type = POST_TYPE.URL_ENCODED, string DownloadFileFullPath = "")
        {
            // Replaced by the real response in every branch that sends a request. It is created
            // here so the Dispose at the end has an object even when no request is sent.
            HttpResponseMessage response = new HttpResponseMessage();
            HttpResponse Httpresult = new HttpResponse();
            // Status 0 tells the public callers that no HTTP status was received, so they leave
            // their ref outputs unchanged.
            Httpresult.statusCode = 0;
            Httpresult.response = "Http request failed - Unknown";
            try
            {
                //Set the security protocol to TLS 1.2
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Tls12;

                // An HTTP_METHODS value not handled below sends nothing and returns status 0 with
                // the default message.
                switch (http_method)
                {

                    case HTTP_METHODS.HTTP_GET:
                    case HTTP_METHODS.HTTP_PUT:
                        
                        // Only PUT uses this type; GET sends no body. MULTIPART_FORMDATA and
                        // FILE_UPLOAD are not special here, so for PUT the content string is sent
                        // as text/plain.
                        var MediaType =
                        post_type == POST_TYPE.URL_ENCODED ? "application/x-www-form-urlencoded" :
                        post_type == POST_TYPE.JSON ? "application/json" : "text/plain";

                        if (http_method == HTTP_METHODS.HTTP_GET)
                        {
                            // GetAsync with the default completion option buffers the whole body
                            // before returning, so the read below does not touch the network.
                            response = await httpClient.GetAsync(urlAdd).ConfigureAwait(false);
                        }
                        else if (http_method == HTTP_METHODS.HTTP_PUT)
                        {
                            response = await httpClient.PutAsync(urlAdd, new StringContent(content, Encoding.UTF8, MediaType)).ConfigureAwait(false);
                        }

                        using (response)
                        using (var readBodyTask = response.Content.ReadAsStringAsync())
                        {
                            

                            // Just need to ensure it is fully read before trying to close
                            // Reading just the Headers is not enough
                            Httpresult.response = await readBodyTask;
                            // The status is recorded whatever its value, including 4xx and 5xx;
                            // the retry decision is made by the caller.
                            Httpresult.statusCode = (int)response.StatusCode;
                           
                            logger?.Info(string.Format("{0} Request Send : Status Code : {1} \n Response : {2}",
                                http_method.ToString(),
                                Httpresult.statusCode.ToString(),
                                Httpresult.response));
                            GC.Collect();
                        }

                        break;

                    case HTTP_METHODS.HTTP_POST:
                        // For MULTIPART_FORMDATA and FILE_UPLOAD the body type comes from the file
                        // extension below, so only the string posts use this value.
                        var PostMediaType =
                        post_type == POST_TYPE.URL_ENCODED ? "application/x-www-form-urlencoded" :
                        post_type == POST_TYPE.JSON ? "application/json" :
                        post_type == POST_TYPE.MULTIPART_FORMDATA ? "multipart/form-data" : "text/plain";

                        // For MULTIPART_FORMDATA and FILE_UPLOAD, content is a path to a local
                        // file, not body text. A missing file makes File.OpenRead throw, and that
                        // error reaches the caller's catch.
                        if (post_type == POST_TYPE.MULTIPART_FORMDATA)
                        {
                            using (var content_data = new MultipartFormDataContent())
                            {
                                using (StreamContent fileContent = new StreamContent(File.OpenRead(content)))
                                {
                                    // The whole file is read into memory before it is sent, so the
                                    // upload size is limited by available memory.
                                    byte[] result = await fileContent.ReadAsByteArrayAsync().ConfigureAwait(false);
                                    using (var byteContent = new ByteArrayContent(result))
                                    {
                                        byteContent.Headers.ContentType = MediaTypeHeaderValue.Parse(GetContentType(Path.GetFileName(content)));
                                        // The form part gets the file name without extension as
                                        // its field name and the full file name as its filename.
                                        // For example, "C:\data\report.pdf" gives name "report",
                                        // filename "report.pdf" and type application/pdf.
                                        content_data.Add(byteContent,Path.GetFileNameWithoutExtension(content), Path.GetFileName(content));
                                        response = await httpClient.PostAsync(urlAdd, content_data).ConfigureAwait(false);
                                    }
                                }
                            }
                        }

                        else if (post_type == POST_TYPE.FILE_UPLOAD)
                        {
                            using (StreamContent fileContent = new StreamContent(File.OpenRead(content)))
                            {
                                byte[] result = await fileContent.ReadAsByteArrayAsync().ConfigureAwait(false);
                                using (var byteContent = new ByteArrayContent(result))
                                {
                                    string fileType = GetContentType(System.IO.Path.GetFileName(content));
                                    byteContent.Headers.ContentType = MediaTypeHeaderValue.Parse(fileType);
                                    // The raw file bytes are the entire request body, with no
                                    // multipart wrapping.
                                    response = await httpClient.PostAsync(urlAdd, byteContent).ConfigureAwait(false);
                                }
                            }
                        }
                        else if (post_type == POST_TYPE.JSON || post_type == POST_TYPE.PLAINTEXT || post_type == POST_TYPE.URL_ENCODED)
                        {
                            // For these three types, content is sent as a UTF-8 string body with
                            // the matching media type.
                            response = await httpClient.PostAsync(urlAdd, new StringContent(content, Encoding.UTF8, PostMediaType)).ConfigureAwait(false);
                        }

                        // The POST response is not wrapped in a using block here; the Dispose call
                        // after the switch releases it.
                        using (var readBodyTask = response.Content.ReadAsStringAsync())
                        {
                            Httpresult.response = await readBodyTask;
                            Httpresult.statusCode = (int)response.StatusCode;

                            logger?.Info(string.Format("{0} Request Send : Status Code : {1} \n Response : {2}",
                                http_method.ToString(),
                                Httpresult.statusCode.ToString(),
                                Httpresult.response));
                        }
                        GC.Collect();

                        break;

                    case HTTP_METHODS.DOWNLOAD:
                        // ResponseHeadersRead returns as soon as the headers arrive, so a large
                        // body is streamed to disk and not buffered in memory.
                        response = await httpClient.GetAsync(urlAdd, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

                        long? totalDownloadSize;
                        using (response)
                        {
                            totalDownloadSize = response.Content.Headers.ContentLength;
                            Httpresult.statusCode = (int)response.StatusCode;
                            // Only status 200 writes a file. Any other status returns without
                            // reading the body, and Httpresult.response keeps its default text.
                            if (Httpresult.statusCode == 200)
                            {
                                using (System.IO.Stream contentStream = await response.Content.ReadAsStreamAsync())
                                {
                                    // When the size is unknown or zero, the body is copied without
                                    // progress reports, so the callback never fires for that
                                    // download.
                                    if (totalDownloadSize != null && totalDownloadSize != 0)
                                    {
                                        await DownloadProgress(totalDownloadSize, contentStream, DownloadFileFullPath);
                                    }
                                    else
                                    {
                                        using (var fileStream = File.Create(DownloadFileFullPath))
                                        {
                                            await contentStream.CopyToAsync(fileStream);
                                        }

                                    }

                                }

                                logger?.Info(string.Format("Response : {0} \n File Downloaded Successfully | Path : {1}",
                                  response.ToString(),
                                  DownloadFileFullPath));
                            }
                        }
                        break;
                }
            }
            catch (System.Net.Http.HttpRequestException HttpEx)
            {
                // The inner exception, such as the underlying WebException, is thrown in place of
                // the wrapper, so the message stored by the public caller names the actual network
                // cause.
                if(HttpEx.InnerException != null)
                {
                    throw HttpEx.InnerException;
                }
                throw ;
            }
            catch (Exception ex)
            {
                if(ex.InnerException != null)
                {
                    throw ex.InnerException;
                }
                throw;
            }
            // For GET, PUT and DOWNLOAD the response was already disposed by its using block; this
            // call releases the POST response.
            response?.Dispose();
            return Httpresult;
        }

        /// <summary>
        /// Blocks the calling thread until the GET completes, including retry sleeps. The final
        /// status and body are written to the ref parameters, and any exception is stored, not
        /// thrown.
        /// </summary>
        public void SendRequestForGet(string url, ref int statusCode, ref string response)
        {
            try
            {
                HttpResponse Httpresult;
                int count = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);
                do
                {
                    using (var resultTask = SendRequestTask(url, HTTP_METHODS.HTTP_GET))
                    {
                        Httpresult = resultTask.GetAwaiter().GetResult();
                        // A status of 0 would mean no status was received; the ref outputs then
                        // keep the values from the previous attempt or from the caller.
                        if (Httpresult.statusCode != 0)
                        {
                            statusCode = Httpresult.statusCode;
                            response = Httpresult.response;
                        }
                    }

                    // Ends the loop for 200 and for any status outside 500, 503 and 504, except
                    // 429. Only 429 and those three 5xx codes reach the sleep below.
                    if (statusCode == 200 || !retryStatusCodes.Contains(statusCode))
                    {
                        if (statusCode != 429)
                            break;
                    }
                    // The 429 pause is reset to 1 second each time and does not grow.
                    if (statusCode == 429)
                    {
                        delayTime = GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                       
                    }
                    else
                    {
                        // The 5xx pause grows by 5 seconds per attempt. Five 503 responses in a
                        // row sleep 5, 10, 15, 20 and 25 seconds, 75 in total, and the last sleep
                        // comes after the final attempt. A 429 between them resets the pause to 1,
                        // so the next 5xx sleeps 6 seconds.
                        delayTime += GetDelayTime(statusCode);
                        System.Threading.Thread.Sleep(delayTime);
                        
                    }
                    
                    count++;
                    logger?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..",
                                    count, delayTime.ToString()));

                } while (statusCode != 200 && count < HttpreqMaxRetries);

            }
            catch (HttpRequestException ex)
            {
                // When an exception escapes, statusCode and response keep whatever the last
                // successful attempt, or the caller, put there.
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Request Exception : " + ex.Message);
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Request Exception : " + ex.Message);

            }
        }

        /// <summary>
        /// Uses the same retry loop as SendRequestForGet. The meaning of content depends on
        /// post_type: body text for URL_ENCODED, JSON and PLAINTEXT, and a local file path for
        /// MULTIPART_FORMDATA and FILE_UPLOAD.
        /// </summary>
        public void SendRequestForPost(string urlAdd, string content, ref int statusCode, ref string response, POST_TYPE post_type = POST_TYPE.URL_ENCODED)
        {
            try
            {
                int count = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);
                HttpResponse Httpresult;
                do
                {
                    using (var resultTask = SendRequestTask(urlAdd, HTTP_METHODS.HTTP_POST, content, post_type))
                    {
                        Httpresult = resultTask.GetAwaiter().GetResult();
                        if (Httpresult.statusCode != 0)
                        {
                            statusCode = Httpresult.statusCode;
                            response = Httpresult.response;
                        }
                    }
                    if (statusCode == 200 || !retryStatusCodes.Contains(statusCode))
                    {
                        if (statusCode != 429)
                            break;
                    }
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
                    count++;
                    logger?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..",
                                    count, delayTime.ToString()));
                } while (statusCode != 200 && count < HttpreqMaxRetries);

            }
            catch (HttpRequestException ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Request Exception : " + ex.Message);
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Request Exception : " + ex.Message); 
            }

        }


        /// <summary>
        /// Uses the same retry loop as SendRequestForGet. content is always sent as a string body,
        /// with the media type chosen from post_type as in SendRequestTask's GET/PUT branch.
        /// </summary>
        public void SendRequestForPut(string urlAdd, string content, ref int statusCode, ref string response, POST_TYPE post_type = POST_TYPE.URL_ENCODED)
        {
            try
            {
                int count = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);
                HttpResponse Httpresult;
                do
                {
                    using (var resultTask = SendRequestTask(urlAdd, HTTP_METHODS.HTTP_PUT, content, post_type))
                    {
                        Httpresult = resultTask.GetAwaiter().GetResult();
                        if (Httpresult.statusCode != 0)
                        {
                            statusCode = Httpresult.statusCode;
                            response = Httpresult.response;
                        }
                    }
                    if (statusCode == 200 || !retryStatusCodes.Contains(statusCode))
                    {
                        if (statusCode != 429)
                            break;
                    }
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
                    count++;
                    logger?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..",
                                    count, delayTime.ToString()));

                } while (statusCode != 200 && count < HttpreqMaxRetries);
            }
            catch (HttpRequestException ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Request Exception : " + ex.Message);
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message; 
                logger?.Error("Request Exception : " + ex.Message);
            }

        }

        /// <summary>
        /// Saves the body of a 200 response to a file and reports the HTTP status through
        /// statusCode. A non-zero downloadProgressCallbackFnPtr must point to a native function
        /// taking one double, because it is called with the percentage while the file is written.
        /// </summary>
        public void DownloadFile(string url, ref int statusCode, IntPtr downloadProgressCallbackFnPtr, string DestinationDir = "", string OutputFileNameWithExtension = "")
        {
            try
            {
                HttpResponse Httpresult;
                int count = 0;
                TimeSpan delayTime = TimeSpan.FromSeconds(0);
                do
                {
                    if (downloadProgressCallbackFnPtr != IntPtr.Zero)
                    {
                        // Called again on every attempt with the same pointer, so each retry
                        // reports progress to the same callback.
                        SetCallback(downloadProgressCallbackFnPtr);
                    }
                    // The default file name is the last path segment of the URL, without its query
                    // string or fragment. OutputFileNameWithExtension overrides it when non-empty.
                    string OutputFileName = System.IO.Path.GetFileName(url.Split('?', '#')[0]);

                    if (!String.IsNullOrEmpty(OutputFileNameWithExtension))
                    {
                        OutputFileName = OutputFileNameWithExtension;
                    }

                    string DownloadFileFullPath;
                    if (String.IsNullOrEmpty(DestinationDir))
                    {
                        DownloadFileFullPath = Path.Combine(Environment.CurrentDirectory, OutputFileName);
                    }
                    else
                    {
                        DownloadFileFullPath = Path.Combine(DestinationDir, OutputFileName);
                    }

                    using (var resultTask = SendRequestTask(url, HTTP_METHODS.DOWNLOAD, "", POST_TYPE.URL_ENCODED, DownloadFileFullPath))
                    {
                        Httpresult = resultTask.GetAwaiter().GetResult();
                        if (Httpresult.statusCode != 0)
                        {
                            // Downloads ignore the body text in Httpresult.response; only the
                            // status is returned.
                            statusCode = Httpresult.statusCode;
                        }
                    }

                    if (statusCode == 200 || !retryStatusCodes.Contains(statusCode))
                    {
                        if (statusCode != 429)
                            break;
                    }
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
                    
                    count++;
                    logger?.Info(string.Format("Retry Attempt  : {0} | Waiting for {1} seconds..",
                                    count, delayTime.ToString()));

                } while (statusCode != 200 && count < DownloadMaxRetries);
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Exception occured while download file : " + ex.Message);

            }
        }

        /// <summary>
        /// Adds a header sent with every later request on the current client. Adding a name that is
        /// already present appends the value and does not replace it. Content headers such as
        /// Content-Type are not allowed in DefaultRequestHeaders, so that error is caught and its
        /// message stored.
        /// </summary>
        public void AddHeader(string name, string values)
        {

            try
            {
                if (httpClient != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(values))
                {
                    httpClient.DefaultRequestHeaders.Add(name, values);
                }
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Errror occured while adding Header" + ex.Message);
            }
        }

        /// <summary>
        /// Removing a header that is not present does nothing and records no error.
        /// </summary>
        public void RemoveHeader(string name)
        {
            try
            {
                if (httpClient != null && !string.IsNullOrEmpty(name))
                {
                    httpClient.DefaultRequestHeaders.Remove(name);
                }
            }
            catch (Exception ex)
            {
                HttpReqExceptionMessageString = ex.Message;
                logger?.Error("Errror occured while removing Header" + ex.Message);
            }
        }
        /// <summary>
        /// Runs on the finalizer thread at an unpredictable time. The logger may already be
        /// finalized by then, so the final log line may not be written.
        /// </summary>
        ~HttpClientWrapper()
        {
            httpClient?.Dispose();
            GC.Collect();
            logger?.Info("HttpClientWrapper Instance Destroyed");
        }
    }

}
