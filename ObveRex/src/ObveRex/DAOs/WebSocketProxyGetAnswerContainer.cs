/*
 * The answer to a relayed GET, serialized by ProxyConnection. The constructor sets status 200, the
 * html MIME type, an empty cookie list and empty base64 content, so handlers set only what differs
 * and can add cookies without a null check.
 */
using System;
using System.Collections.Generic;

namespace ObveRex.DAOs
{
    class WebSocketProxyGetAnswerContainer
    {
        public String type
        {
            get;
            set;
        }

        public String contentType
        {
            get;
            set;
        }

        public List<WebProxyCookie> cookie
        {
            get;
            set;
        }

        public int httpCode
        {
            get;
            set;
        }

        public String base64Content
        {
            get;
            set;
        }

        public WebSocketProxyGetAnswerContainer()
        {
            this.type = "get";
            this.contentType = B.MimeTypes.GetMimeType("html");
            this.cookie = new List<WebProxyCookie>();
            this.httpCode = 200;
            this.base64Content = "";
        }
    }
}
