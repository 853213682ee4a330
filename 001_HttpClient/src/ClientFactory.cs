/*
 * Picks an IClient by connection type, so callers get a proxyClient only when they ask for proxy
 * mode.
 */
namespace Http_Client
{
    #region Using Directives


    #endregion

    internal class ClientFactory
    {
        /// <summary>
        /// Only the proxy case passes on the host, port, user name and password.
        /// </summary>
        public IClient CreateClient(ClientType clientType, string hostName, int port, string uName, string pwd)
        {
            IClient client;
            switch (clientType)
            {
                case ClientType.DIRECT:
                    client = new directClient();
                    break;
                case ClientType.PROXY:
                    client = new proxyClient(hostName, port, uName, pwd);
                    break;
                // Any other enum value also gets a directClient rather than an error.
                default:
                    client = new directClient();
                    break;
            }
            return client;
        }
    }
}
