/*
 * Declares the dual COM contract for an HTTP helper. A caller picks a direct or proxy session,
 * sends GET, POST, PUT and DELETE requests or downloads a file, and manages headers and the retry
 * count. Each request hands back its status code and body through ref parameters instead of a
 * return value. POST and PUT take a POST_TYPE that chooses how the content is encoded.
 */
using System;
using System.Runtime.InteropServices;

namespace CSharpUtils.HTTPClientUtils.HTTPClient
{
    public enum HTTP_METHODS
    {
        HTTP_GET = 1,
        HTTP_POST = 2,
        HTTP_PUT = 3,
        DOWNLOAD = 4,
        HTTP_DELETE = 5
    }

    public enum ClientType
    {
        DIRECT,
        PROXY
    }

    /// <summary>
    /// Numbering starts at 1, so JSON is 2 and FILE_UPLOAD is 5; no member has the value 0.
    /// </summary>
    public enum POST_TYPE
    {
        URL_ENCODED = 1,
        JSON,
        PLAINTEXT,
        MULTIPART_FORMDATA,
        FILE_UPLOAD
    }

    [Guid("11DA07B1-DED7-42F7-9AF3-3F8CCD049542")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface HttpClientComInterface
    {
        void InitSession(ClientType clientType, string hostname = "", int port = 0, string userName = "", string password = "");
        void SendRequestForGet(string url, ref int statusCode, ref string response);
        void SendRequestForPost(string urlAdd, string content, ref int statusCode, ref string response, POST_TYPE post_type);
        void SendRequestForPut(string urlAdd, string content, ref int statusCode, ref string response, POST_TYPE post_type);
        void SendRequestForDelete(string url, ref int statusCode, ref string response);
        void DownloadFile(string url, ref int statusCode, IntPtr downloadProgressCallbackFnPtr, ref string DestinationDir, ref string OutputFileNameWithExtension);
        void AddHeader(string name, string values);
        void RemoveHeader(string name);
        string getHttpExceptionMsgStr();
        void setRetryCount(int retryCount);
        bool IsHttpClientInitialized();
    }
}
