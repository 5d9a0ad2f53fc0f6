/*
 * One relayed client as listed in WebSocketProxyInitPsContainer.clients: its id, its path, its
 * cookies, and its query parameters as key and value pairs.
 */
using System;
using System.Collections.Generic;

namespace ObveRex.DAOs
{
    class ProxyClient
    {
        public String clientId
        {
            get;
            set;
        }

        public String path
        {
            get;
            set;
        }

        public List<WebProxyCookie> cookie
        {
            get;
            set;
        }

        public List<KeyValue> queryString
        {
            get;
            set;
        }
    }
}
