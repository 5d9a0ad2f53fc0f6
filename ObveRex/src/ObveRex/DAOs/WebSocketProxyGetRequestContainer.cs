/*
 * Describes a proxied GET request as a path plus lists of query parameters and cookies.
 */
using System.Collections.Generic;

// Server -> Client
namespace ObveRex.DAOs
{
    class WebSocketProxyGetRequestContainer
    {
        public List<WebProxyCookie> cookie { get; set; }
        public string path { get; set; }
        public List<KeyValue> queryParam { get; set; }
    }
}
