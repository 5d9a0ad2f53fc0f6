// Stands in for the maker's network helper library (NetworkUtils): checks a typed IP address.
using System.Net;

namespace NetworkUtils
{
    public static class IPValidator
    {
        public static bool IsValidIP(string address)
        {
            return IPAddress.TryParse(address, out _);
        }
    }
}
