// Stand-in for the maker's framework: the application log of the report worker (warnings and errors).
namespace B
{
    public static class AppLog
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("AppLog");

        public static void A(string format, params object[] args)
        {
            Log.WarnFormat(format, args);
        }

        public static void B(string text)
        {
            Log.Error(text);
        }
    }
}
