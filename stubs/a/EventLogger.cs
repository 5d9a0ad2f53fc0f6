// Stand-in for the maker's framework helper that writes to the system's event log. There is no Windows event log
// here: the entry goes to the log (log4net) under the source's name, as an error.
using log4net;

namespace a
{
    public static class EventLogger
    {
        public static void A(string source, string message)
        {
            LogManager.GetLogger(source).Error(message);
        }
    }
}
