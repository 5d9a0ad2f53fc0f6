// Stand-in for the maker's framework: the alert to the administrator of a fatal program state
// (title and text); here it goes to the log.
namespace B
{
    public static class ApplicationMessenger
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("ApplicationMessenger");

        public static void Show(string title, string text)
        {
            Log.ErrorFormat("ALERT '{0}': {1}", title, text);
        }
    }
}
