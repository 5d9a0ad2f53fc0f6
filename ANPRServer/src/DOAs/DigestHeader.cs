/*
 * Holds the fields ANPRHttpServer parses from a Digest Authorization header; each is null when its
 * attribute is absent, except QualityOfProtection, which falls back to auth.
 */
using System;

namespace ANPRServer.DOAs
{
    /// <summary>
    /// Digest authorization header class.
    /// </summary>
    public class DigestHeader
    {
        public string Username { get; set; }
        public string Realm { get; set; }
        public string Nonce { get; set; }
        public string Uri { get; set; }
        public string Response { get; set; }
        public string QualityOfProtection { get; set; }
        public string NonceCount { get; set; }
        public string ClientNonce { get; set; }
        public string Opaque { get; set; }
    }
}
