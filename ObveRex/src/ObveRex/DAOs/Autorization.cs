/*
 * Optional user name and password, nested as the authorization of a proxied POST request.
 */
#nullable enable
namespace ObveRex.DAOs
{
    internal class Autorization
    {
        public string? user { get; set; }
        public string? password { get; set; }
    }
}
