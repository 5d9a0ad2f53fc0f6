/*
 * Carries a path, a token and a list of query parameters for a new proxy client.
 */
#nullable enable
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Collections.Generic;
using ObveRex;

namespace ObveRex.DAOs
{
    class WebSocketProxyNewClientContainer 
    {
        public string path { get; set; }
        public string token { get; set; }
        public List<KeyValue> queryParam { get; set; }
    }
}
