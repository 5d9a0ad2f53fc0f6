/*
 * Builds the "initialize" message: InitializationData bundles user and role IDs, a pro flag,
 * optional company info, marker images, Net2 version and language. InitializationContainer wraps
 * it with a sequence number from its own static counter, first value 2.
 */
#nullable enable
using Newtonsoft.Json;
using System.Net.WebSockets;

using System.Collections.Generic;
using ObveRex;

namespace ObveRex.DAOs
{
    class InitializationData
    {
        public int userId { get; set; }
        public int roleId { get; set; }
        public bool isPro { get; set; }
        public ComanyInfo? companyInfo { get; set; }
        public List<string>? markerImages { get; set; }
        public Net2Version? net2Version { get; set; }
        public string? net2Language { get; set; }

   }

    class InitializationContainer
    {
        private static int lastSeq = 1;
        public string type { get; set; }
        public int seq { get; set; }
        public InitializationData? payLoad { get; set; }
        public InitializationContainer()
        {
            type = "initialize";
            this.seq = ++lastSeq;
        }
    }
}
