using System.IO;
using log4net;
using Resources.Strings;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Bridge
{
    /// <summary>
    /// The notification web server: serves the files of its web root to the web clients, over
    /// https with the certificate of the given thumbprint when the secure channel is on.
    /// </summary>
    internal class DatabaseLink
    {
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot053());

        private readonly string ip;
        private readonly int port;
        private readonly string webroot;
        private readonly string certificateThumbprint;
        private readonly string appMgrIP;
        private readonly bool verbose;
        private readonly bool useSecureChannel;
        private HttpServer server;

        /// <summary>
        /// Only stores the settings; nothing listens until a() is called.
        /// </summary>
        public DatabaseLink(string ip, int port, string webroot, string certificateThumbprint, string appMgrIP, bool verbose, bool useSecureChannel)
        {
            this.ip = ip;
            this.port = port;
            this.webroot = webroot;
            this.certificateThumbprint = certificateThumbprint;
            this.appMgrIP = appMgrIP;
            this.verbose = verbose;
            this.useSecureChannel = useSecureChannel;
        }

        /// <summary>
        /// starts the server; false when it does not listen
        /// </summary>
        public bool a()
        {
            string scheme = useSecureChannel ? StringTable.StringSlot122() : StringTable.StringSlot121();
            server = new HttpServer(string.Format(StringTable.StringSlot057(), scheme, ip, port));
            if (useSecureChannel)
            {
                // The certificate is set before Start so the secure listener has it when it begins
                // listening.
                server.SslConfiguration.ServerCertificate = global::B.CertificateLoader.A(certificateThumbprint, null);
            }
            // Only GET requests are wired to Serve.
            server.OnGet += Serve;
            server.Start();
            Logger.InfoFormat(StringTable.StringSlot054(), port);
            // Returns the real listening state rather than assuming that Start succeeded.
            return server.IsListening;
        }

        /// <summary>
        /// Does nothing when a() never ran.
        /// </summary>
        public void E()
        {
            if (server != null)
            {
                server.Stop();
            }
        }

        private void Serve(object sender, HttpRequestEventArgs e)
        {
            // The leading slash is removed so that Path.Combine treats the path as relative; a
            // rooted second argument would replace the web root.
            string path = e.Request.Url.LocalPath.TrimStart('/');
            if (path.Length == 0)
            {
                // An empty path, the site root, serves the default file.
                path = StringTable.StringSlot177();
            }
            string file = Path.Combine(webroot, path);
            // A path containing the StringSlot094 text is reported as not found even when the file
            // exists.
            bool found = !path.Contains(StringTable.StringSlot094()) && File.Exists(file);
            if (verbose)
            {
                Logger.DebugFormat(StringTable.StringSlot058(), path, found);
            }
            if (!found)
            {
                // Missing files get only a 404 status, with no body.
                e.Response.StatusCode = 404;
                return;
            }
            e.Response.ContentType = global::B.MimeTypes.GetMimeType(Path.GetExtension(file));
            // The whole file is read into memory on every request.
            e.Response.WriteContent(File.ReadAllBytes(file));
        }
    }
}
