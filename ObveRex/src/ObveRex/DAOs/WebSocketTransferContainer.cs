/*
 * A message type string and a JSON payload string, with no logic.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketTransferContainer
    {
        public String MessageType
        {
            get;
            set;
        }

        public String JsonPayLoad
        {
            get;
            set;
        }
    }
}
