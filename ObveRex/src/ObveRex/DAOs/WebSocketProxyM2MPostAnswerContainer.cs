/*
 * Answer to an "m2m_post" request, holding HTTP status, content type, cookies, headers and a
 * Base64 body.
 */
using System.Collections.Generic;

#nullable enable
// Client -> Server
namespace ObveRex.DAOs
{

    class WebSocketProxyM2MPostAnswerContainer
    {
        public string type { get; set; }
        public string contentType { get; set; }
        public List<WebProxyCookie> cookie { get; set; }
        public int httpCode { get; set; }
        public string base64Content { get; set; }
        public Dictionary<string, string> header { get; set; }
        /// <summary>
        /// Defaults form an empty HTML answer with status 200, and empty collections so entries can
        /// be added without null checks.
        /// </summary>
        public WebSocketProxyM2MPostAnswerContainer()
        {
            type = "m2m_post";
            contentType = B.MimeTypes.GetMimeType("html");
            cookie = new List<WebProxyCookie>();
            httpCode = 200;
            base64Content = "";
            header = new Dictionary<string, string>();
        }
    }
}
