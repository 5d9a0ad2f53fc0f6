/*
 * The envelope used in both directions on the proxy socket: target client id, message type, and a
 * payload that is itself a JSON string.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketProxyTransferContainer
    {
        public String clientId
        {
            get;
            set;
        }

        public String type
        {
            get;
            set;
        }

        public String payLoad
        {
            get;
            set;
        }
    }
}
