/*
 * A greeting with type fixed to "init"; ProxyConnection fills in its uuid and application id and
 * sends it on each new connection.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketProxyInitWsContainer
    {
        public String type
        {
            get;
            set;
        }

        public String uuid
        {
            get;
            set;
        }

        public String application
        {
            get;
            set;
        }

        public WebSocketProxyInitWsContainer()
        {
            this.type = "init";
        }
    }
}
