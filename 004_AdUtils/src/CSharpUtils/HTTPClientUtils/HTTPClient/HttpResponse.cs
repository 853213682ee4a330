/*
 * Pairs a response body with the HTTP status code that came with it.
 */
namespace CSharpUtils.HTTPClientUtils.HTTPClient
{
    internal struct HttpResponse
    {
        public string response;

        public int statusCode;
    }
}
