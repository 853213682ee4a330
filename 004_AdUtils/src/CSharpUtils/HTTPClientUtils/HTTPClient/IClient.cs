/*
 * Lets each connection type hand out its own configured HttpClient.
 */
using System.Net.Http;

namespace CSharpUtils.HTTPClientUtils.HTTPClient
{
    internal interface IClient
    {
        HttpClient getClient();
    }
}
