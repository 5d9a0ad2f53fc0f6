// Stand-in for the maker's framework trace recorder: each record goes to the log (log4net, logger "TraceLog").
using log4net;

namespace a
{
    public static class TraceLog
    {
        private static readonly ILog Log = LogManager.GetLogger("TraceLog");

        public static void Record(string text)
        {
            Log.Debug(text);
        }
    }
}
