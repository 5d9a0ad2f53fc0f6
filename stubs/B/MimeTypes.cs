// Stand-in for the maker's MIME type helper: maps a file extension (".css" or "html") to its MIME type.
using System.Web;

namespace B
{
    public static class MimeTypes
    {
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file." + (extension ?? "").TrimStart('.'));
        }
    }
}
