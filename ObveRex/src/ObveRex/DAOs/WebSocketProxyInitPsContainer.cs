/*
 * The client list read from a backend-connected notice by ProxyConnection.
 */
namespace ObveRex.DAOs
{
    class WebSocketProxyInitPsContainer
    {
        public ProxyClient[] clients
        {
            get;
            set;
        }
    }
}
