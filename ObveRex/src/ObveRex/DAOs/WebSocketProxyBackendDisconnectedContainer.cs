/*
 * A message with type "disconnect" and an empty payload by default. Its seq comes from a
 * class-wide counter, so the first instance is numbered 2.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketProxyBackendDisconnectedContainer
    {
        public String type
        {
            get;
            set;
        }

        public int seq
        {
            get;
            set;
        }

        public String payLoad
        {
            get;
            set;
        }

        static int lastSeq = 1;

        public WebSocketProxyBackendDisconnectedContainer()
        {
            this.type = "disconnect";
            this.seq = lastSeq = lastSeq + 1;
            this.payLoad = "";
        }

    }
}
