/*
 * Contract for getting a ready-configured HttpClient, whatever the connection kind.
 */
using System.Net.Http;

namespace Http_Client
{
    interface IClient
    {
        HttpClient getClient();
    }
}
