// Stand-in for the maker's framework helper that turns report bytes into text for the web client (base64).
using System;

namespace B
{
    public static class BinaryEncoder
    {
        public static string Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }
}
