/*
 * Application, SDK and web server version strings; ToString puts all three, each quoted, on one
 * line.
 */
namespace ObveRex.DAOs
{
    class Versions
    {
        public string app
        {
            get;
            set;
        }
        public string sdk
        {
            get;
            set;
        }

        public string web
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("Versions: App: '{0}', SDK: '{1}', Web Server: '{2}'.", app, sdk, web);
        }

    }
}
