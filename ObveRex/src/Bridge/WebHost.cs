/*
 * Runs a single HTTP front end on WebSocketSharp's HttpServer. It serves static files from a zip
 * archive under the document root, authenticates operators, tracks sessions through SessionManager
 * cookies, and relays GET and POST requests to backend services that register over WebSocket
 * connections. Start wires HandleGet and HandlePost. Each request resolves a session from its
 * cookie, sends unauthenticated callers to a fixed route, and maps the first URL segment to a
 * registered service. ForwardGet or ForwardPost then turns that service's reply into the HTTP
 * response. Only one instance may be constructed. RegisterService needs Start to have run first,
 * because it adds paths to the running server. The Services and sessions maps are guarded by
 * locking on the maps themselves.
 */
using ClientPackets;
using ObveRex.DAOs;
using WebSocketSharp;
using WebSocketSharp.Net;
using WebSocketSharp.Server;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

namespace Bridge
{
    class WebHost
    {
        private static readonly ILog log = LogManager.GetLogger(Resources.Strings.StringTable.StringSlot195());
        /// <summary>
        /// Singleton reference returned by GetInstance. The constructor sets it and refuses to run
        /// a second time once it is set.
        /// </summary>
        private static WebHost instance = null;
        internal const string DefaultDocument = "index.html";
        internal const string GuestUser = "_guest_";
        /// <summary>
        /// Initial operator id. It is negative, so RefreshOperator and HasSession treat the host as
        /// having no operator until SetOperatorId stores a real one.
        /// </summary>
        internal const int Uninitialized = -999;
        internal const int LoginFailed = -1;
        /// <summary>
        /// Has the same value as LoginFailed, so a role of -1 and a failed login cannot be told
        /// apart by value.
        /// </summary>
        internal const int Unauthorized = -1;
        /// <summary>
        /// Returned by GetSessionOperatorId when a cookie looks like an auth token but no live
        /// session matches it.
        /// </summary>
        internal const int SessionExpired = -2;

        internal const string ServerName = "ObveRex";
        internal const string AppPathSetting = "AppPath";

        internal const string LoginPath = "login/";
        internal const string LoginPathWithSlashes = "/login/";
        internal const string LoginRoute = "/login";
        private int port;
        private HttpServer httpServer;
        private string documentRoot;
        private X509Certificate2 certificate;
        private SslProtocols sslProtocols;
        private IOperatorSource operatorSource;
        /// <summary>
        /// Lazily filled cache of operators. Authenticate loads it and appends to it, and
        /// FindRoleId reads the role ids Authenticate stores on its entries.
        /// </summary>
        private List<Operator> operators;
        /// <summary>
        /// Registered backend services keyed by route name. Every read or write outside the
        /// handlers locks on this dictionary.
        /// </summary>
        internal Dictionary<string, WebSocketSession> Services;
        /// <summary>
        /// Client sessions grouped first by project, then by session id. An inner map is removed as
        /// soon as it becomes empty.
        /// </summary>
        private Dictionary<string, Dictionary<string, ClientSession>> sessions;

        private ZipArchiveReader archive;
        /// <summary>
        /// Entry names read from the archive by Start. ReadFileBytes and ReadFileText serve only
        /// names found in this list.
        /// </summary>
        private List<string> archiveEntries;
        /// <summary>
        /// Host-wide operator and role ids. Guest tokens, CreateCurrentToken and Logout build
        /// sessions from these rather than from any request.
        /// </summary>
        private int operatorId;
        private int roleId;
        private bool hideOperatorNames = false;
        /// <summary>
        /// Time of the last login attempt that was actually checked against the operator source. It
        /// drives the five-second gate in Authenticate.
        /// </summary>
        private DateTime lastLoginAttempt = DateTime.MinValue;
        private List<int> excludedOperatorIds;
        /// <summary>
        /// Unix time of the previous failed login. Login compares it with the current time to
        /// decide whether failures are arriving in quick succession.
        /// </summary>
        private int lastFailedLogin;
        private uint failedLoginCount;
        internal int GetOperatorId()
        {
            return operatorId;
        }
        internal void SetOperatorId(int value)
        {
            operatorId = value;
        }
        internal int GetRoleId()
        {
            return roleId;
        }
        internal void SetRoleId(int value)
        {
            roleId = value;
        }
        internal delegate void ServiceNameHandler(string serviceName);
        /// <summary>
        /// Invoked with the registered name after RegisterService adds a service.
        /// </summary>
        private ServiceNameHandler serviceAdded = null;
        /// <summary>
        /// Invoked with the service's SessionKey after UnregisterService runs, whether or not the
        /// service was found.
        /// </summary>
        private ServiceNameHandler serviceRemoved = null;

        /// <summary>
        /// execute when additional projects are added to the webserver
        /// 
        /// </summary>
        /// <param name="handler">object containing the function</param>
        public void AddServiceAdded(ServiceNameHandler handler)
        {
            serviceAdded += handler;
        }

        /// <summary>
        /// execute when additional projects are added to the webserver
        /// 
        /// </summary>
        /// <param name="handler">object containing the function</param>
        public void RemoveServiceAdded(ServiceNameHandler handler)
        {
            serviceAdded -= handler;
        }

        /// <summary>
        /// execute when a project is removed from the webserver
        /// </summary>
        /// <param name="handler">object containing the function</param>
        public void AddServiceRemoved(ServiceNameHandler handler)
        {
            serviceRemoved += handler;
        }

        /// <summary>
        /// execute when a project is removed from the webserver
        /// </summary>
        /// <param name="handler">object containing the function</param>
        public void RemoveServiceRemoved(ServiceNameHandler handler)
        {
            serviceRemoved -= handler;
        }
        public bool HasSession()
        {
            // True once a role other than -1 has been set or an operator id is non-negative. Right
            // after construction (-999 and -1) it is false, so guest sign-in in HandleGet and
            // DefaultRedirect stays off until an operator or role is set.
            return GetRoleId() != LoginFailed || GetOperatorId() >= 0;
        }

        public WebHost(int port, string documentRoot, IOperatorSource operatorSource) {
            // Guards the singleton. A second construction throws instead of replacing the instance
            // that GetInstance hands out.
            if (instance != null) {
                throw new Exception(Resources.Strings.StringTable.StringSlot144());
            }
            SetOperatorId(Uninitialized);
            SetRoleId(Unauthorized);

            this.port = port;
            this.documentRoot = documentRoot;
            this.operatorSource = operatorSource;

            // The archive is only opened for reading here. Its existence is checked and its
            // entries listed in Start.
            archive = new ZipArchiveReader(this.documentRoot + Resources.Strings.StringTable.StringSlot145());

            instance = this;
            excludedOperatorIds = new List<int>();
            lastFailedLogin = 0;
            failedLoginCount = 0;
            Services = new Dictionary<string, WebSocketSession>();
            sessions = new Dictionary<string, Dictionary<string, ClientSession>>();
        }

        public WebHost(int port, string documentRoot, IOperatorSource operatorSource, X509Certificate2 certificate, SslProtocols sslProtocols, int reserved = 0, string reservedText = null, string reservedPath = null) : this(port, documentRoot, operatorSource) {
            // A non-null certificate makes Start pick the secure scheme and apply these TLS
            // settings to the server.
            this.certificate = certificate;
            this.sslProtocols = sslProtocols;
        }

        public void SetHideOperatorNames(bool hide)
        {
            hideOperatorNames = hide;
        }
        /// <summary>
        /// Replaces the whole exclusion list. Parts that do not parse are skipped, so "3, x,7"
        /// yields 3 and 7, since int.TryParse accepts surrounding whitespace.
        /// </summary>
        public void SetExcludedOperatorIds(string ids)
        {
            excludedOperatorIds.Clear();
            string[] parts = ids.Split(',');
            foreach (string part in parts)
            {
                int id;
                if (int.TryParse(part, out id))
                {
                    excludedOperatorIds.Add(id);
                }
            }
        }

        public bool Start() {
            string scheme = certificate != null ? Resources.Strings.StringTable.StringSlot122() : Resources.Strings.StringTable.StringSlot121();
            httpServer = new HttpServer(string.Format(Resources.Strings.StringTable.StringSlot146(), scheme, port));

            // Bit 0x20 of the debug flags turns on trace-level server logging, routed into log4net
            // through OnServerLog.
            if ((RequestHelper.DebugFlags & 0x20) == 0x20)
            {
                httpServer.Log.Level = WebSocketSharp.LogLevel.Trace;
                httpServer.Log.Output = OnServerLog;
            }

            httpServer.DocumentRootPath = documentRoot;
            if (certificate != null) {
                httpServer.SslConfiguration.EnabledSslProtocols = sslProtocols;
                httpServer.SslConfiguration.ServerCertificate = certificate;

            }
            // The handlers are attached before Start so that no request arrives unhandled.
            httpServer.OnGet += HandleGet;
            httpServer.OnPost += HandlePost;

            httpServer.Start();
            // The client socket behaviour is added after the server is started, at the same path
            // prefix that ServeFile strips from raw URLs.
            httpServer.AddWebSocketService<ClientSocketBehavior>(Resources.Strings.StringTable.StringSlot147());

            // When the archive is missing, this returns false even though the server is already
            // listening, and archiveEntries stays unset.
            bool bresult = archive.ArchiveExists();
            if (bresult)
            {
                archiveEntries = archive.ListEntries();
                return httpServer.IsListening;
            }
            return false;
        }

        public void Stop()
        {
            // Guards against Stop being called before Start has created the server.
            if (httpServer != null)
            {
                httpServer.Stop();
            }
        }

        private void OnServerLog(WebSocketSharp.LogData data, string message)
        {
            if (data != null)
            {
                string messageData = Resources.Strings.StringTable.StringSlot056() + data.Message;
                // Maps WebSocketSharp levels onto log4net. Trace, Debug and any other level fall
                // through to Debug.
                switch (data.Level)
                {
                    case WebSocketSharp.LogLevel.Info:
                        log.Info(messageData);
                        break;
                    case WebSocketSharp.LogLevel.Warn:
                        log.Warn(messageData);
                        break;
                    case WebSocketSharp.LogLevel.Error:
                        log.Error(messageData);
                        break;
                    case WebSocketSharp.LogLevel.Fatal:
                        log.Fatal(messageData);
                        break;
                    default:
                        log.Debug(messageData);
                        break;
                }
            }
        }

        private void HandlePost(object sender, HttpRequestEventArgs e)
        {
            try
            {
                // A negative result means either no session (-1) or an expired one (-2). Unlike
                // GET, POST never falls back to a guest sign-in, and the redirect drops the
                // original query.
                int sessionOperatorId = GetSessionOperatorId(e.Request.Cookies);
                if (sessionOperatorId < 0)
                {
                    RedirectTo(e, Resources.Strings.StringTable.StringSlot148(), null);
                    return;
                }

                string project;
                // HandleProjectRoot answers bare or unknown roots with a redirect. Only a request
                // inside a known service falls through to forwarding, with any trailing slash
                // trimmed from the raw URL.
                if (!HandleProjectRoot(e, out project))
                {
                    log.DebugFormat(Resources.Strings.StringTable.StringSlot149(), e.Request.RawUrl);
                    ForwardPost(e.Request.RawUrl.TrimEnd('/'), project, e, sessionOperatorId);
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot150(), ex.Message);
                // Any failure while resolving or forwarding becomes a generic 500 status page.
                WriteStatusPage(e.Response, 500);
            }
        }

        private void HandleGet(object sender, HttpRequestEventArgs e) {
            log.DebugFormat(Resources.Strings.StringTable.StringSlot151(), e.Request.RawUrl);
            var query = e.Request.QueryString;
            string projectName = GetFirstSegment(e.Request.Url);

            try
            {
                int sessionOperatorId = GetSessionOperatorId(e.Request.Cookies);
                // An expired cookie is swapped for a guest session when the host has an operator
                // or role set. The guest's role id is then used as the value checked below, and
                // the new cookie goes out on this same response.
                if (sessionOperatorId == SessionExpired && HasSession())
                {
                    SignInGuest(e);
                    sessionOperatorId = GetRoleId();
                }

                if (projectName.Equals(Resources.Strings.StringTable.StringSlot148()))
                {
                    // signedIn is true for every value except -1. A -2 that was not replaced by a
                    // guest session therefore also counts as signed in here.
                    DefaultRedirect(e, query, sessionOperatorId != LoginFailed);
                    return;
                }

                if (sessionOperatorId < 0)
                {
                    // When the caller is not signed in but asked for a registered service, the
                    // service name is carried in the query. DefaultRedirect reads that key to send
                    // the user back into the project once signed in. For example, "/app/" with a
                    // registered key matching "app" adds the value "app".
                    if (!query.AllKeys.Contains(Resources.Strings.StringTable.StringSlot069()))
                    {
                        string route = RequestHelper.NormalizeRoutePath(projectName);
                        if (Services.Keys.Contains(route))
                        {
                            query.Add(Resources.Strings.StringTable.StringSlot069(), projectName.Trim('/'));
                        }
                    }
                    RedirectTo(e, Resources.Strings.StringTable.StringSlot148(), query);
                    return;
                }

                string project;
                if (!HandleProjectRoot(e, out project))
                {
                    log.DebugFormat(Resources.Strings.StringTable.StringSlot152(), e.Request.RawUrl);
                    string file = e.Request.Url.LocalPath.TrimEnd('/');
                    ForwardGet(file, project, e, sessionOperatorId);
                }
            }
            catch (IOException)
            {
                log.InfoFormat(Resources.Strings.StringTable.StringSlot153(), projectName);
            }
            catch (Exception ex)
            {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot154(), ex);
                // A 500 page can only be written if the output stream still accepts data.
                // Otherwise the failure is just logged.
                if (e.Response.OutputStream.CanWrite)
                {
                    log.Debug(Resources.Strings.StringTable.StringSlot155());
                    WriteStatusPage(e.Response, 500);
                }
                else
                {
                    log.Debug(Resources.Strings.StringTable.StringSlot156());
                }
            }
        }

        private bool HandleProjectRoot(HttpRequestEventArgs e, out string project)
        {
            HttpListenerRequest request = e.Request;
            // Resolves only an exact first-segment match against the registered keys.
            string service = ResolveServiceFromUri(request.Url);

            log.DebugFormat(Resources.Strings.StringTable.StringSlot157(), service);

            bool handled = true;
            // A request whose raw URL is exactly the service name, with no trailing part, is
            // redirected to the canonical URL with the trailing separator that RedirectTo adds.
            if (!string.IsNullOrEmpty(service) && request.RawUrl.Equals(service))
            {
                RedirectTo(e, service, null);
            }
            else if (string.IsNullOrEmpty(service))
            {
                // With no service in the URL, a host serving exactly one service sends the caller
                // straight to it. With zero or several services, the caller goes to the fixed
                // route instead.
                if (Services.Count == 1)
                {
                    service = Services.First().Key;
                    log.DebugFormat(Resources.Strings.StringTable.StringSlot158(), service);
                    RedirectTo(e, service, null);
                }
                else
                {
                    log.DebugFormat(Resources.Strings.StringTable.StringSlot159(), request.RawUrl);
                    RedirectTo(e, Resources.Strings.StringTable.StringSlot148(), null);
                }
            }
            else
            {
                handled = false;
            }

            // project is set on every path, so callers can use it even when handled is true.
            project = service;
            log.DebugFormat(Resources.Strings.StringTable.StringSlot160(), handled);
            return handled;
        }

        private void ForwardPost(string path, string project, HttpRequestEventArgs e, int sessionOperatorId)
        {
            WebSocketSession service = FindService(project);
            // An unknown project gets a bare 501 with no body. Without this check the null service
            // would be dereferenced below.
            if (service == null)
            {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot161(), project);
                e.Response.StatusCode = 501;
                return;
            }
            var body = ReadPostBody(e.Request);
            List<KeyValue> parameters = new List<KeyValue>();
            foreach (string key in body.Keys)
            {
                parameters.Add(new KeyValue(key, body[key]));
            }

            // Strips the project prefix so the service sees its own relative path. For example,
            // path "/sales/report" with project "/sales" becomes "/report".
            if (path.StartsWith(project))
            {
                path = path.Substring(project.Length);
            }

            log.DebugFormat(Resources.Strings.StringTable.StringSlot162(), project);
            WebSocketReply reply = service.SendTypedRequest(path, parameters, sessionOperatorId);
            log.DebugFormat(Resources.Strings.StringTable.StringSlot163(), project);

            if (!string.IsNullOrEmpty(reply.MimeType))
            {
                e.Response.ContentType = reply.MimeType;
            }
            // 0xC8 is 200. Only a 200 reply copies the payload; any other status produces an HTML
            // status page, so a service's own error body is never passed through.
            if (reply.HttpStatus == 0xC8)
            {
                e.Response.StatusCode = 200;
                e.Response.WriteContent(reply.Payload);
            }
            else
            {
                WriteStatusPage(e.Response, reply.HttpStatus);
            }
        }

        private void ForwardGet(string path, string project, HttpRequestEventArgs e, int sessionOperatorId) {
            WebSocketSession service = FindService(project);
            if (service == null) {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot161(), project);
                e.Response.StatusCode = 501;
                return;
            }
            NameValueCollection query = e.Request.QueryString;
            List<KeyValue> parameters = new List<KeyValue>();
            // Multi-valued query keys become repeated pairs. For example, "?a=1&a=2" yields two
            // KeyValue entries named a, in the order the query returned them.
            foreach (string key in query.Keys)
            {
                foreach (string value in query.GetValues(key))
                {
                    parameters.Add(new KeyValue(key, value));
                }
            }

            if(path.StartsWith(project))
            {
                path = path.Substring(project.Length);
            }
            log.DebugFormat(Resources.Strings.StringTable.StringSlot164(), path, project);
            WebSocketReply reply = service.SendRequest(path, parameters, sessionOperatorId);
            string message = string.Format(Resources.Strings.StringTable.StringSlot165(), path, project, GetStatusText(reply.HttpStatus), reply.MimeType);
            // Non-200 replies are logged as errors and successful ones at debug, using the same
            // formatted message.
            if (reply.HttpStatus != 0xC8)
            {
                log.Error(message);
            }
            else
            {
                log.Debug(message);
            }
            if (!string.IsNullOrEmpty(reply.MimeType)) {
                e.Response.ContentType = reply.MimeType;
            }
            if (reply.HttpStatus == 0xC8) {
                e.Response.StatusCode = 200;
                try
                {
                    e.Response.WriteContent(reply.Payload);
                } catch (IOException)
                {
                    log.InfoFormat(Resources.Strings.StringTable.StringSlot166(), path);
                }
                
            } else {
                WriteStatusPage(e.Response, reply.HttpStatus);
            }
        }
        internal byte[] ReadFileBytes(string name) {
            // Only names found in Start's entry list are read. Anything else, including
            // traversal-style names, returns null with a warning.
            if (!archiveEntries.Contains(name)) {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot167(), name);
                return null;
            }
            return archive.ReadEntry(name);
        }

        internal string ReadFileText(string name)
        {
            if (!archiveEntries.Contains(name))
            {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot167(), name);
                return null;
            }
            // Decodes with the platform's default code page, not UTF-8.
            return Encoding.Default.GetString(archive.ReadEntry(name));
        }
        private void ServeFile(string fileName, HttpRequestEventArgs e) {
            HttpListenerResponse response = e.Response;

            string path = e.Request.RawUrl;
            // An explicit file name wins. Otherwise the raw URL is used with the socket path
            // prefix removed when present.
            if (fileName != null) {
                path = fileName;
            }
            else if (path.StartsWith(Resources.Strings.StringTable.StringSlot147())) {
                path = path.Substring(Resources.Strings.StringTable.StringSlot147().Length);
            }
            byte[] content = ReadFileBytes(path);
            // A missing entry gets a bare 404 with no body.
            if (content == null) {
                response.StatusCode = 404;
            }
            else {
                // FileInfo is only used to take the extension that picks the MIME type. The file
                // system itself is not read.
                FileInfo info = new FileInfo(path);
                response.ContentType = global::B.MimeTypes.GetMimeType(info.Extension);
                response.WriteContent(content);
            }
        }

        private void WriteStatusPage(HttpListenerResponse response, int status)
        {
            string statusText = GetStatusText(status);
            log.DebugFormat(Resources.Strings.StringTable.StringSlot168(), status, statusText);
            // The status text is placed between two fixed string-table fragments and sent as UTF-8
            // with the status code that was passed in.
            StringBuilder page = new StringBuilder(Resources.Strings.StringTable.StringSlot169()).Append(statusText).Append(Resources.Strings.StringTable.StringSlot170());
            response.ContentType = Resources.Strings.StringTable.StringSlot171();
            response.StatusCode = status;
            response.ContentEncoding = Encoding.UTF8;
            response.WriteContent(Encoding.UTF8.GetBytes(page.ToString()));
        }

        private int Authenticate(LoginInfo login)
        {
            log.DebugFormat(Resources.Strings.StringTable.StringSlot172(), login.ToString());

            // Empty credentials fail before any operator lookup or throttling, so they neither
            // load operators nor reset the five-second window.
            if (string.IsNullOrEmpty(login.UserName) || string.IsNullOrEmpty(login.PassWord))
            {
                return -1;
            }

            // The first call loads the whole operator list. Later calls for a name not yet cached
            // reload the list but append only the matching operator, so operators added at the
            // source become known lazily.
            if (operators == null || operators.FindIndex(o => o.OperatorName.Equals(login.UserName)) < 0)
            {
                var loaded = operatorSource.GetOperators();
                if (operators == null)
                {
                    operators = loaded;
                }
                else
                {
                    int index = loaded.FindIndex(o => o.OperatorName.Equals(login.UserName));
                    if (index >= 0)
                    {
                        operators.Add(loaded[index]);
                    }
                }
            }

            // Only one login attempt is checked against the source per five seconds, across all
            // users. For example, an attempt at t=0 is checked, one at t=3 is rejected without a
            // password check and without moving the window, and one at t=6 is checked.
            if (DateTime.Now.AddSeconds(-5) > lastLoginAttempt)
            {
                lastLoginAttempt = DateTime.Now;
                foreach (var candidate in operators)
                {
                    if (candidate.OperatorName.Equals(login.UserName))
                    {
                        // The source returns a non-negative role on a correct password. The role
                        // is stored on the cached operator so FindRoleId can return it later.
                        int role = operatorSource.FindOperatorId(candidate.OperatorName, login.PassWord);
                        if (role >= 0)
                        {
                            candidate.OperatorRoleId = role;
                            log.DebugFormat(Resources.Strings.StringTable.StringSlot173(), login.UserName, candidate.OperatorId, candidate.OperatorRoleId);
                            return candidate.OperatorId;
                        }
                    }
                }
                log.InfoFormat(Resources.Strings.StringTable.StringSlot174(), login.UserName);
            }
            else
            {
                log.WarnFormat(Resources.Strings.StringTable.StringSlot175(), login.UserName);
            }
            return -1;
        }

        private int FindRoleId(int id)
        {
            // Returns -1 for ids not in the cache. Only operators that Authenticate cached, and
            // whose role it stored, give a meaningful role here.
            if (operators == null || operators.FindIndex(o => o.OperatorId == id) < 0)
            {
                return -1;
            }
            int index = operators.FindIndex(o => o.OperatorId == id);
            int role = operators[index].OperatorRoleId;
            log.DebugFormat(Resources.Strings.StringTable.StringSlot176(), id, role);
            return role;
        }

        /***
        * Method: DefaultRedirect(e,query,signedIn)
        * 
        * A request coming in the root url (default request)
        * identifies the request based on cookies.
        * The cookies indicates whether the request is coming from client request
        * or ADO 
        * 
        * client request - default browser (GET/POST)
        * In case of client request all initial requests are default request 
        * with no project in the url
        * this is trialed on to the response the client retrieves
        * the project name and constructs requests url with the specified project names 
        * 
        * ADO request - ADO web-projects (GET/POST)
        * In case of ADO request the request comes with query parameter specified 
        * by the documentation, p (project name parameter),
        * the immediaite default requests are immediately redirected to the project default 
        * sub directory
        * subsequent query requests are routed to the specified project 
        */
        private void DefaultRedirect(HttpRequestEventArgs e, NameValueCollection query, bool signedIn)
        {
            // First branch: an unauthenticated request carrying a particular query flag gets a
            // guest session. Its cookie is set on the redirect response, so the repeated request
            // arrives signed in with the same query.
            if (!signedIn && query[Resources.Strings.StringTable.StringSlot066()] == Resources.Strings.StringTable.StringSlot067() && HasSession())
            {
                SignInGuest(e);
                RedirectTo(e, Resources.Strings.StringTable.StringSlot148(), query);
                return;
            }

            // Second branch: a signed-in request naming a registered project in its query loses
            // both control keys and is redirected into that project with the rest of its query.
            if (signedIn && query.AllKeys.Contains(Resources.Strings.StringTable.StringSlot069()))
            {
                string project = RequestHelper.NormalizeRoutePath(query.Get(Resources.Strings.StringTable.StringSlot069()));
                if (Services.ContainsKey(project))
                {
                    query.Remove(Resources.Strings.StringTable.StringSlot066());
                    query.Remove(Resources.Strings.StringTable.StringSlot069());
                    RedirectTo(e, project, query);
                    return;
                }
            }

            // Third branch: a URL with exactly two segments, such as "/" and "name/", gets a fixed
            // archive file. Deeper paths are served from the archive by raw URL.
            if (e.Request.Url.Segments.Length == 2)
            {
                ServeFile(Resources.Strings.StringTable.StringSlot177(), e);
            }
            else if (!ServeDefaultDocument(e))
            {
                RedirectTo(e, Resources.Strings.StringTable.StringSlot148());
            }
        }

        public string Login(string userName, string password)
        {
            LoginInfo login = new LoginInfo
            {
                Validated = false,
                UserName = userName,
                PassWord = password
            };
            int id = Authenticate(login);

            // A correct password for an excluded operator counts as a failure, exactly like a
            // wrong one.
            if (id == -1 || excludedOperatorIds.Contains(id))
            {
                // if the user has tried to login in quick succession
                // introduce a sleep of 2 seconds to hold down the web server
                // and stop the incoming request spam
                int now = RequestHelper.GetUnixTime();
                // Failures less than ten seconds apart add to the count. With the count reset by
                // the first failure, the twelfth rapid failure is the first to push it above 10
                // and sleep two seconds on the handling thread. A gap longer than ten seconds
                // resets the count to zero.
                if (now - lastFailedLogin <= 10)
                {
                    failedLoginCount++;
                    if (failedLoginCount > 10)
                        Thread.Sleep(2000);
                }
                else
                {
                    failedLoginCount = 0;
                }
                lastFailedLogin = now;
                return Resources.Strings.StringTable.StringSlot040();
            }

            /** reset the counter if there is success */
            failedLoginCount = 0;

            // The role comes from the cache entry that Authenticate just updated for this id.
            int role = FindRoleId(id);
            return BuildSessionToken(login.UserName, id, role);
        }

        internal string BuildSessionToken(string userName, int id, int role) {
            // The final flag is true only when the user name equals the guest name from the string
            // table.
            return SessionManager.GetInstance().CreateSession(userName, id, role, userName.Equals(Resources.Strings.StringTable.StringSlot178()));
        }
        private void SignInGuest(HttpRequestEventArgs e)
        {
            // Updates the host-wide role from the source before the guest token is built. The
            // guest therefore takes on the host's current operator and role, not any per-request
            // identity.
            RefreshOperator();
            string token = BuildSessionToken(Resources.Strings.StringTable.StringSlot178(), GetOperatorId(), GetRoleId());
            e.Response.AppendCookie(new Cookie(Resources.Strings.StringTable.StringSlot001(), token, Resources.Strings.StringTable.StringSlot093()));
        }
        private string GetBaseUrl(Uri uri) {
            // Uses scheme and authority (host plus port) only, dropping path and query from the
            // incoming URL.
            return string.Format(Resources.Strings.StringTable.StringSlot179(), uri.Scheme, uri.Authority);
        }
        internal string GetStatusText(int status) {
            // Produces the enum member name, for example 404 becomes "NotFound". A code with no
            // member prints as its digits, so 0 gives "0".
            return ((HttpStatusCode)status).ToString();
        }

        /// <summary>
        /// Uses the first non-empty value of the project key, normalised, and then matched as a
        /// prefix of a registered service name.
        /// </summary>
        private string GetProjectFromQuery(HttpListenerRequest request) {
            NameValueCollection query = request.QueryString;
            foreach (string key in query.Keys) {
                if (key.Equals(Resources.Strings.StringTable.StringSlot069())) {
                    string[] values = query.GetValues(key);
                    foreach (string value in values) {
                        if (!string.IsNullOrEmpty(value)) {
                            string route = RequestHelper.NormalizeRoutePath(value);
                            return MatchServicePrefix(route);
                        }
                    }
                }
            }
            return null;

        }

        private Dictionary<string, string> ReadPostBody(HttpListenerRequest request) {
            StreamReader reader = new StreamReader(
                request.InputStream, request.ContentEncoding);
            string body = reader.ReadToEnd();

            var values = new Dictionary<string, string>();

            // Applies a string-table replacement to the raw body before splitting into pairs on
            // '&' and '='.
            string[] pairs = body.Replace(Resources.Strings.StringTable.StringSlot180(), Resources.Strings.StringTable.StringSlot181()).Split('&');
            foreach (string pair in pairs) {
                string[] parts = pair.Split('=');
                // Pairs without '=' are dropped. Keys are unescaped and lower-cased, and a
                // repeated key keeps its last value. With "a=b=c", only "b" is kept as the value.
                if (parts.Length >= 2)
                {
                    values[Uri.UnescapeDataString(parts[0]).ToLower()] = Uri.UnescapeDataString(parts[1]);
                }
            }
            return values;
        }

        internal string ResolveServiceFromUri(Uri uri)
        {
            if (uri.Segments.Length > 1)
            {
                // Only the first path segment, without its trailing slash and with the
                // string-table prefix added, is compared with the service keys. For example,
                // "/app/page" compares the form built from "app".
                string path = Resources.Strings.StringTable.StringSlot093() + uri.Segments[1].TrimEnd(new char[] { '/' });
                foreach (var kvPair in Services)
                {
                    if (path.Equals(kvPair.Key))
                    {
                        return kvPair.Key;
                    }
                }
            }
            return Resources.Strings.StringTable.StringSlot040();
        }

        /// <summary>
        /// Trim the sub-directory from the url 
        /// Applicaable in msaccess context (eg. 127.0.0.1/225/D155)
        /// the sub-directory maps to an internal project for that directory 
        /// </summary>
        /// <param name="path">The project name to be extracted from the URL</param>
        /// <returns>Returned as a string representing the project name</returns>
        private string MatchServicePrefix(string path)
        {
            foreach (var kvPair in Services)
            {
                // The first key that the path starts with wins. When several keys are prefixes of
                // the same path, the result depends on dictionary enumeration order.
                if (path.StartsWith(kvPair.Key))
                {
                    return kvPair.Key;
                }
            }
            return Resources.Strings.StringTable.StringSlot040();
        }

        internal string GetFirstSegment(Uri uri)
        {
            if (uri.Segments.Length > 1)
            {
                return uri.Segments[1];
            }
            return Resources.Strings.StringTable.StringSlot040();
        }

        private void RedirectTo(HttpRequestEventArgs e, string target, NameValueCollection query = null) {
            // The target's own slashes are trimmed and fresh separators are added, so "app",
            // "/app" and "app/" all give the same URL.
            string url = GetBaseUrl(e.Request.Url) + Resources.Strings.StringTable.StringSlot093() + target.Trim(new char[] { '/' }) + Resources.Strings.StringTable.StringSlot093();

            if (query != null && query.Count > 0) {
                // Each key and value is URL-encoded again, and multi-valued keys expand into
                // repeated pairs.
                string[] pairs = query.AllKeys.SelectMany(key => query.GetValues(key), (key, value) => string.Format(Resources.Strings.StringTable.StringSlot360(), HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(value))).ToArray();
                url = url + Resources.Strings.StringTable.StringSlot182() + string.Join(Resources.Strings.StringTable.StringSlot183(), pairs);
            }
            e.Response.Redirect(url);
        }

        private bool ServeDefaultDocument(HttpRequestEventArgs e) {
            ServeFile(null, e);
            return true;
        }

        internal string CreateCurrentToken()
        {
            // Builds a guest-named token from the host-wide operator and role, independent of any
            // request.
            return BuildSessionToken(Resources.Strings.StringTable.StringSlot178(), GetOperatorId(), GetRoleId());
        }

        public void Logout(string token)
        {
            RefreshOperator();
            // The given token is re-registered under the guest name with the host's current
            // operator and role. It is not removed; ClearSession is the method that removes
            // sessions.
            SessionManager.GetInstance().RegisterSession(token, Resources.Strings.StringTable.StringSlot178(), GetOperatorId(), GetRoleId());
        }

        public static WebHost GetInstance()
        {
            return instance;
        }

        public List<string> GetOperatorNames()
        {
            List<string> names = new List<string>();
            // Hidden names return an empty list. Otherwise the list is loaded fresh from the
            // source, not from the login cache, and excluded ids are left out.
            if (!hideOperatorNames)
            {
                var all = operatorSource.GetOperators();
                foreach (Operator op in all)
                {
                    if (!excludedOperatorIds.Contains(op.OperatorId))
                    {
                        names.Add(op.OperatorName);
                    }
                }
            }
            return names;
        }

        public int GetSessionOperatorId(CookieCollection cookies)
        {
            SessionManager manager = SessionManager.GetInstance();
            bool expired = false;
            // The first session cookie that maps to a live session wins: it is refreshed and its
            // access level returned. A cookie with an auth suffix but no live session marks the
            // request expired unless a later cookie is live.
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name.Equals(Resources.Strings.StringTable.StringSlot001()))
                {
                    string token = cookie.Value;
                    string sessionId = manager.GetSessionId(token);
                    if (string.IsNullOrEmpty(sessionId))
                    {
                        if (SessionManager.HasAuthSuffix(token))
                        {
                            expired = true;
                            log.Debug(Resources.Strings.StringTable.StringSlot184());
                        }
                    }
                    else
                    {
                        manager.RefreshSession(sessionId);
                        return manager.GetAccessLevel(sessionId);
                    }
                }
            }
            // No matching cookie gives -1. Only stale auth-looking cookies give -2.
            if (!expired)
            {
                return -1;
            }
            return -2;
        }
        public bool HasSessionCookie(CookieCollection cookies)
        {
            foreach (Cookie cookie in cookies)
            {
                // Checks only the token's suffix, not whether a live session still exists.
                if (cookie.Name.Equals(Resources.Strings.StringTable.StringSlot001()) && SessionManager.HasAuthSuffix(cookie.Value))
                {
                    return true;
                }
            }
            return false;
        }
        public void ClearSession(CookieCollection cookies)
        {
            SessionManager manager = SessionManager.GetInstance();
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name.Equals(Resources.Strings.StringTable.StringSlot001()))
                {
                    string token = cookie.Value;
                    string sessionId = manager.GetSessionId(token);
                    // Every cookie with the session name that maps to a live session is removed
                    // from the manager. The response's cookies are left untouched.
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        manager.RemoveSession(sessionId);
                    }
                }
            }
        }
        public int GetSessionRoleId(CookieCollection cookies)
        {
            // A null collection is allowed here and yields -1, unlike the other cookie readers,
            // which enumerate it directly.
            if (cookies != null)
            {
                SessionManager manager = SessionManager.GetInstance();
                foreach (Cookie cookie in cookies)
                {
                    if (cookie.Name.Equals(Resources.Strings.StringTable.StringSlot001()))
                    {
                        string token = cookie.Value;
                        string sessionId = manager.GetSessionId(token);
                        if (!string.IsNullOrEmpty(sessionId))
                        {
                            // Reading the role also refreshes the session, so every check extends
                            // its lifetime.
                            manager.RefreshSession(sessionId);
                            return manager.GetPermissions(sessionId);
                        }
                    }
                }
            }
            return -1;
        }
        public void LoadSavedParameters(List<KeyValue> parameters, string project, CookieCollection cookies)
        {
            if (project != null)
            {
                // The project's slashes are trimmed first, so "/app/" and "app" look up the same
                // cookie name.
                project = project.Trim(new char[] { '/' });
            }
            if (string.IsNullOrEmpty(project) || parameters == null || cookies == null)
            {
                return;
            }
            string cookieName = project + Resources.Strings.StringTable.StringSlot185();
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name.Equals(cookieName))
                {
                    try
                    {
                        // The cookie holds a URL-encoded JSON list. Its entries are appended
                        // without de-duplication, and a cookie that fails to parse is logged and
                        // skipped.
                        foreach (KeyValue saved in JsonConvert.DeserializeObject<List<KeyValue>>(HttpUtility.UrlDecode(cookie.Value)))
                        {
                            parameters.Add(saved);
                        }
                    }
                    catch (Exception)
                    {
                        log.Warn(Resources.Strings.StringTable.StringSlot186() + cookieName + Resources.Strings.StringTable.StringSlot187());
                    }
                }
            }
        }

        public string ReadUrlCookie(CookieCollection cookies)
        {
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name.Equals(Resources.Strings.StringTable.StringSlot188()))
                {
                    try
                    {
                        // Returns the decoded value of the first cookie with this name. A decode
                        // failure moves on to later cookies, and null means none was found.
                        return HttpUtility.UrlDecode(cookie.Value);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return null;
        }

        public bool HasValidOperator(CookieCollection cookies)
        {
            // Goes through GetSessionRoleId, so a successful check also refreshes the session.
            return GetSessionRoleId(cookies) != -1;
        }

        public bool IsTokenActive(string token)
        {
            // A lookup only: unlike ValidateToken, it does not refresh the session.
            return !string.IsNullOrEmpty(SessionManager.GetInstance().GetSessionId(token));
        }
        public bool ValidateToken(string token) {
            SessionManager manager = SessionManager.GetInstance();
            string sessionId = manager.GetSessionId(token);

            if (string.IsNullOrEmpty(sessionId)) {
                return false;
            }

            manager.RefreshSession(sessionId);
            // Refreshes the session before checking that its permissions are not -1.
            return manager.GetPermissions(sessionId) != -1;
        }

        public void RegisterService(string name, WebSocketSession service)
        {
            lock (Services)
            {
                // A duplicate name replaces the old service. It is unregistered first, which
                // removes its dictionary entry and socket path. The nested lock in
                // UnregisterService is the same monitor on this thread, so the call does not
                // block.
                if (Services.ContainsKey(name))
                {
                    log.WarnFormat(Resources.Strings.StringTable.StringSlot189(), name, Services[name].ID, service.ID);
                    UnregisterService(Services[name]);
                }

                Services.Add(name, service);
                // The name becomes a WebSocket path on the running server. This is why httpServer
                // must exist, that is, Start must have run.
                httpServer.AddWebSocketService<WebSocketSession2>(name);

                log.DebugFormat(Resources.Strings.StringTable.StringSlot190(), name);
            }
            // The added callback runs outside the lock, so handlers can call back into the host
            // without waiting on it.
            if (serviceAdded != null)
            {
                serviceAdded(name);
            }
        }

        public void UnregisterService(WebSocketSession service)
        {
            // The socket path removed below is the service's own SessionKey, not the dictionary
            // key it was stored under.
            string key = service.SessionKey();
            lock (Services)
            {
                bool found = false;
                foreach (KeyValuePair<string, WebSocketSession> kvPair in Services)
                {
                    if (kvPair.Value == service)
                    {
                        Services.Remove(kvPair.Key);
                        httpServer.RemoveWebSocketService(key);
                        log.DebugFormat(Resources.Strings.StringTable.StringSlot191(), kvPair.Key);
                        found = true;
                        // Removing an entry while enumerating the dictionary would make the next
                        // step throw, so the loop stops right after the first match.
                        break;
                    }
                }
                if (!found)
                {
                    log.WarnFormat(Resources.Strings.StringTable.StringSlot192(), key, Services.Count);
                }
            }
            // The removed callback fires even when the service was not found in the map.
            if (serviceRemoved != null)
            {
                serviceRemoved(service.SessionKey());
            }
        }

        public void AddSession(string project, ClientSession session)
        {
            lock (sessions)
            {
                log.DebugFormat(Resources.Strings.StringTable.StringSlot193(), session.Id(), project);

                if (sessions.ContainsKey(project))
                {
                    // Dictionary.Add throws when the same session id is added twice to one
                    // project.
                    sessions[project].Add(session.Id(), session);
                }
                else
                {
                    Dictionary<string, ClientSession> dic = new Dictionary<string, ClientSession>();
                    dic.Add(session.Id(), session);
                    sessions.Add(project, dic);
                }
            }
        }

        public void RemoveSession(string project, ClientSession session)
        {
            lock (sessions)
            {
                log.DebugFormat(Resources.Strings.StringTable.StringSlot194(), session.Id(), project);

                if (sessions.ContainsKey(project) && sessions[project].ContainsKey(session.Id()))
                {
                    sessions[project].Remove(session.Id());
                    // Empty project maps are dropped, so the presence of a project key implies at
                    // least one session.
                    if (sessions[project].Count == 0)
                    {
                        sessions.Remove(project);
                    }
                }
            }
        }

        public WebSocketSession FindService(string name) {
            lock (Services) {
                // A null name returns null instead of letting ContainsKey throw.
                if (name != null && Services.ContainsKey(name)) {
                    return Services[name];
                }
            }
            return null;
        }

        public int GetServiceCount()
        {
            lock (Services)
            {
                return Services.Count;
            }
        }

        public IEnumerable<ClientSession> EnumerateSessions(string project) {
            // As an iterator, the method holds this lock from the first MoveNext until enumeration
            // ends or is disposed. AddSession and RemoveSession on other threads wait for it. An
            // unknown project yields a single null item rather than an empty sequence.
            lock (sessions) {
                if (sessions.ContainsKey(project)) {
                    foreach (KeyValuePair<string, ClientSession> kvPair in sessions[project]) {
                        yield return kvPair.Value;
                    }
                } else {
                    yield return null;
                }
            }
        }

        public ClientSession FindSession(string project, string sessionId)
        {
            lock (sessions)
            {
                // Returns null for a null project, an unknown project or an unknown id.
                if (project != null && sessions.ContainsKey(project) && sessions[project].ContainsKey(sessionId))
                {
                    return sessions[project][sessionId];
                }
            }
            return null;
        }

        public void RefreshOperator()
        {
            // With the initial id of -999 nothing changes. Once an operator id is set, the host
            // role is reloaded from the source each time this runs.
            if (GetOperatorId() >= 0)
            {
                SetRoleId(operatorSource.GetOperatorCode(GetOperatorId()));
            }
        }
    }
}
