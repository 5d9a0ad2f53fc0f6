/*
 * Envelope of type "redirect" carrying a string payload and a sequence number.
 */
namespace ObveRex.DAOs
{
    class WebClientRequestContainer
    {
        /// <summary>
        /// Shared by all instances and pre-incremented, so the first instance gets seq 2, the next
        /// 3.
        /// </summary>
        private static int lastSeq = 1;
        public string type { get; set; }
        public int seq { get; set; }
        public string payLoad { get; set; }
        public WebClientRequestContainer()
        {
            type = "redirect";
            this.seq = ++lastSeq;
        }
    }
}
