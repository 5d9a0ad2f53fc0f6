/*
 * Reply holding an HTTP status, a MIME type and an optional raw byte payload.
 */
#nullable enable
using System.Net.WebSockets;

namespace ObveRex.DAOs
{

    /// <summary>
    ///  Reply Container
    /// </summary>
    class WebSocketReply
    {
        public int HttpStatus { get; set; }
        public string MimeType { get; set; }
        public byte[]? Payload { get; set; }

    }

}
