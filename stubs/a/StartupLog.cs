// Stand-in for the maker's service framework: the start log, one line per start and end of the program.
namespace a
{
    public static class StartupLog
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("StartupLog");

        public static void A(string text)
        {
            Log.Info(text);
        }
    }
}
