/*
 * Command-line demo that sends a GET, a JSON POST and a URL-encoded PUT to the root of the base
 * URL, then downloads one file into a temp folder, printing each status and body. The logger is
 * set up and the session opened before any request is made. When a proxy host and port are given,
 * the session goes through the proxy. Status and response are passed by ref to each call, so they
 * are reset before each new request.
 */
using System;
using System.IO;
using Http_Client;

// Usage: HttpClientExample.exe <baseUrl> <fileToDownload> [proxyHost proxyPort [proxyUser proxyPassword]]
class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: HttpClientExample <baseUrl> <fileToDownload> [proxyHost proxyPort [user password]]");
            return;
        }
        // Trailing slashes are trimmed so that appending "/" gives exactly one separator. For
        // example, a base of "x//" becomes "x", and then "x/".
        string baseUrl = args[0].TrimEnd('/');
        var client = new HttpClientWrapper();
        client.InitializeLogger(Path.Combine(Path.GetTempPath(), "HttpClientExample"));
        // Four or more arguments select the proxy. User and password default to empty strings, so
        // four arguments give a proxy without credentials. int.Parse throws on a port that is not
        // a number.
        if (args.Length >= 4)
            client.InitSession(ClientType.PROXY, args[2], int.Parse(args[3]), args.Length > 4 ? args[4] : "", args.Length > 5 ? args[5] : "");
        else
            client.InitSession(ClientType.DIRECT);
        client.setRetryCount(1);

        int status = 0;
        string response = "";
        client.SendRequestForGet(baseUrl + "/", ref status, ref response);
        Console.WriteLine("GET {0}\n{1}", status, response);

        status = 0; response = "";
        client.SendRequestForPost(baseUrl + "/", "{\"hello\":\"post\"}", ref status, ref response, POST_TYPE.JSON);
        Console.WriteLine("POST {0}\n{1}", status, response);

        status = 0; response = "";
        client.SendRequestForPut(baseUrl + "/", "hello=put", ref status, ref response, POST_TYPE.URL_ENCODED);
        Console.WriteLine("PUT {0}\n{1}", status, response);

        status = 0;
        string dir = Path.Combine(Path.GetTempPath(), "HttpClientExample.downloads");
        Directory.CreateDirectory(dir);
        client.DownloadFile(baseUrl + "/" + args[1], ref status, IntPtr.Zero, dir);
        Console.WriteLine("DOWNLOAD {0} -> {1}", status, dir);
        Console.WriteLine("Last error: {0}", client.getHttpExceptionMsgStr());
    }
}
