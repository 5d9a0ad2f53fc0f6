/*
 * Pairs an optional user ID with an optional user name.
 */
#nullable enable

using Newtonsoft.Json;

namespace ObveRex.DAOs
{
    public class QueryGetAllOperators
    {
        public int? UserID { get; set; }
        public string? UserName { get; set; }

  
    }
}
