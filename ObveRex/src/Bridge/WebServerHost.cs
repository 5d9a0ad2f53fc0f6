/*
 * Wraps a WebSocketSharp HttpServer that requires Basic authentication for a single configured
 * user name and password, in a plain or TLS form chosen by the constructor. Start builds the
 * listen URL from the port, optionally routes the library log into log4net, registers one
 * WebSocket service path and reports whether the server is listening. Stop shuts the server down
 * and drops it.
 */
using a;
using log4net;
using WebSocketSharp;
using WebSocketSharp.Net;
using WebSocketSharp.Server;
using Resources.Strings;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Bridge
{
    internal class WebServerHost
    {
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot142());

        private WebSocketSharp.Server.HttpServer server;
        private System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;
        private string address;
        private string userName;
        private string password;

        private bool secure;
        private int port;

        // for HTTP
        public WebServerHost(int port, string address, string userName, string password)
        {
            this.secure = false;
            this.port = port;
            this.address = address;
            this.userName = userName;
            this.password = password;
        }

        // for HTTPS
        public WebServerHost(int port, string address, X509Certificate2 certificate, string userName, string password) : this(port, address, userName, password)
        {
            this.certificate = certificate;
            this.secure = true;
        }

        public bool Start()
        {
            // The URL format depends on secure, and only the port is substituted into it.
            string socket =
                secure ?
                    string.Format(StringTable.StringSlot138(), port) : // wss - secure
                    string.Format(StringTable.StringSlot137(), port);
            // Start the HTTP server
            server = new WebSocketSharp.Server.HttpServer(socket);

            // Library trace output is redirected to OnLogEntry only when bit 16 of the shared
            // DebugFlags is set.
            if ((RequestHelper.DebugFlags & 16) == 16) {
                server.Log.Level = LogLevel.Trace;
                server.Log.Output = OnLogEntry;
            }

            Logger.DebugFormat(StringTable.StringSlot139(), socket);
            // enables authentication
            server.AuthenticationSchemes = AuthenticationSchemes.Basic;
            server.Realm = StringTable.StringSlot140();
            // Basic authentication asks FindCredentials for the stored credential, and the library
            // compares the supplied password with it.
            server.UserCredentialsFinder = FindCredentials;

            if (secure) {
                // With TLS, only TLS 1.2 is enabled and the certificate from the constructor is
                // presented.
                server.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
                server.SslConfiguration.ServerCertificate = certificate;
            }
     
            server.AddWebSocketService<WebSocketSession>(StringTable.StringSlot141());
    
            // Start the WebSocket server listening for client connections.
            server.Start();

            // The result is the listening state after Start, so callers can treat false as a
            // failed start.
            return server.IsListening;
        }

        public void Stop()
        {
            // The null check and reset make Stop safe to call before Start or more than once.
            if (server != null) {
                server.Stop();
                server = null;
            }
        }

        // we get logging
        private void OnLogEntry(LogData c, string d)
        {
            // Info, Warn, Error and Fatal map to the log4net level of the same name. Trace, Debug
            // and any other level go to Debug, and each line carries the slot-056 prefix.
            if (c != null) {
                string e = StringTable.StringSlot056() + c.Message;
                switch (c.Level) {
                    case LogLevel.Info:
                        Logger.Info(e);
                        break;
                    case LogLevel.Warn:
                        Logger.Warn(e);
                        break;
                    case LogLevel.Error:
                        Logger.Error(e);
                        break;
                    case LogLevel.Fatal:
                        Logger.Fatal(e);
                        break;
                    default:
                        Logger.Debug(e);
                        break;
                }
            }
        }

        /// <summary>
        /// A credential is returned only when the identity name equals the configured user name.
        /// Any other name gets null, so no credential is found for it.
        /// </summary>
        private NetworkCredential FindCredentials(IIdentity c)
        {
            string name = c.Name;
            NetworkCredential credentials = null;
            if (name == userName)
                credentials = new NetworkCredential(name, password, StringTable.StringSlot143());

            return credentials;
        }
    }
}
