/*
 * Describes a proxied POST request: content type, cookies, optional path, query parameters, Base64
 * body and Autorization credentials.
 */
using System.Collections.Generic;

#nullable enable
// Server -> Client
namespace ObveRex.DAOs
{
    class WebSocketProxyPostRequestContainer
    {
        public string contentType { get; set; }
        public List<WebProxyCookie> cookie { get; set; }
        public string? path { get; set; }
        public List<KeyValue>? queryParam { get; set; }
        public string? base64Content{ get; set; }
        public Autorization? authorization { get; set; }
    }
}
