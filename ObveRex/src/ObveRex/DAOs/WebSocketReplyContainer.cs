/*
 * An HTTP status, a MIME type and a JSON payload string, held as plain settable properties.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketReplyContainer
    {
        public int HttpStatus
        {
            get;
            set;
        }

        public String MimeType
        {
            get;
            set;
        }

        public String JsonPayload
        {
            get;
            set;
        }
    }
}
