/*
 * Defines authentication messages: AuthenticationContainer wraps a user and password in a typed,
 * sequenced envelope, and AuthTokenContainer wraps a token with its expiry. Only
 * AuthTokenContainer sets its own type and numbers itself, from a private static counter, so its
 * sequence starts at 2 and runs apart from other containers.
 */
#nullable enable
using Newtonsoft.Json;
using System.Net.WebSockets;

namespace ObveRex.DAOs
{
    class AuthTokenData
    {
        public string token { get; set; }
        public string expires { get; set; }
    }

    class AuthTokenContainer
    {
        private static int lastSeq = 1;
        public string type { get; set; }
        public int seq { get; set; }
        public AuthTokenData payLoad { get; set; }
        public AuthTokenContainer()
        {
            type = "auth_token";
            this.seq = ++lastSeq;
        }
    }

    class AuthenticationData
    {
        public string user { get; set; }
        public string password { get; set; }
    }

    /// <summary>
    /// No constructor defaults, so type and seq hold whatever is assigned.
    /// </summary>
    class AuthenticationContainer
    {
        public string type { get; set; }
        public int seq { get; set; }
        public AuthenticationData payLoad { get; set; }
    }
}
