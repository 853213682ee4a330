/*
 * Declares the COM-facing contract of the HTTP client: enums for the request method and body
 * encoding, a small response holder, and a dual interface. The interface covers session setup,
 * GET/POST/PUT, file download with a native progress callback pointer, header management, logging,
 * retry count and error text. Status codes and bodies come back through ref parameters rather than
 * return values.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;


namespace Http_Client
{
    /// <summary>
    /// Numbering starts at 1, so a zero value matches no member.
    /// </summary>
    public enum HTTP_METHODS
    {
        HTTP_GET = 1,
        HTTP_POST,
        HTTP_PUT,
        DOWNLOAD
    }

    public enum POST_TYPE
    {
        URL_ENCODED=1,
        JSON,
        PLAINTEXT,
        MULTIPART_FORMDATA,
        FILE_UPLOAD
    }

    struct HttpResponse
    {
        public String response;
        public Int32 statusCode;
    }

    /// <summary>
    /// The fixed GUID identifies the interface to COM clients; dual means it can be called both
    /// through its vtable and through IDispatch.
    /// </summary>
    [Guid("11DA07B1-DED7-42F7-9AF3-3F8CCD049542")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface HttpClientComInterface
    {
        void InitSession(ClientType clientType, String hostname = "", Int32 port = 0, String userName = "", String password = "");

        void SendRequestForGet(String url, ref Int32 statusCode, ref String response);
        void SendRequestForPost(String urlAdd, String content, ref Int32 statusCode, ref String response, POST_TYPE post_type);

        void SendRequestForPut(String urlAdd, String content, ref Int32 statusCode, ref String response, POST_TYPE post_type);

        void DownloadFile(String url, ref Int32 statusCode,IntPtr downloadProgressCallbackFnPtr, String DestinationDir = "",String OutputFileNameWithExtension = "");

        void AddHeader(String name, String values);

        void RemoveHeader(String name);

        void InitializeLogger(String Filename);

        String getHttpExceptionMsgStr();

        void setRetryCount(Int32 retryCount);

        Boolean IsHttpClientInitialized();

     }
}
