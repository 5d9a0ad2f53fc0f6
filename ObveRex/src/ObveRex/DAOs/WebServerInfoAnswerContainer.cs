/*
 * A location, port, protocol string and backend count, held as plain settable properties.
 */
using System;

namespace ObveRex.DAOs
{
    public class WebServerInfoAnswerContainer
    {
        public String ObveRexLocation { get; set; }
        public int ObveRexPort { get; set; }
        public int numBackends { get; set; }
        public String ObveRexProtocol { get; set; }
    }
}
