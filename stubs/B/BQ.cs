// Stand-in for the maker's framework: a user picture sent by a browser client (base64, with or without its
// "data:image/...;base64," prefix) read into an image; none when blank.
using System;
using System.Drawing;
using System.IO;

namespace B
{
    public static class BQ
    {
        public static Image A(string base64)
        {
            if (string.IsNullOrWhiteSpace(base64))
                return null;
            int comma = base64.IndexOf(',');
            byte[] bytes = Convert.FromBase64String(comma >= 0 ? base64.Substring(comma + 1) : base64);
            return Image.FromStream(new MemoryStream(bytes));
        }
    }
}
