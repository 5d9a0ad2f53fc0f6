/*
 * Keeps one outgoing WebSocket to a relay server open and answers the requests it relays for
 * remote clients over that same socket. Each incoming frame is a JSON transfer envelope holding a
 * client id, a type and a payload string. WebSocket_OnMessage dispatches it by type to GET or POST
 * handling, client-session creation, message forwarding or teardown. Every reply goes back through
 * SendTransferMessage in the same envelope, under one send lock. Server pings reset a one-shot
 * keep-alive timer, and a socket silent for three intervals is closed. On close all client
 * sessions are dropped and, unless Stop was called, a reconnect is scheduled with a doubling
 * delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Net2Base.WebSocket;
using ObveRex.DAOs;
using System.IO;
using Newtonsoft.Json;
using Net2Base.WebSocket.Net;
using Resources.Strings;
using B;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Authentication;
using System.Windows.Forms;

namespace Bridge
{
    class ProxyConnection
    {
        /// <summary>
        /// Bits tested against RequestHelper.DebugFlags: value 1 turns on logging of each incoming
        /// envelope, and 64 routes the socket library's own log into this class's logger.
        /// </summary>
        private const int DEBUG_BIT_SERVER = 1;
        private const int DEBUG_BIT_WEBSOCKET = 64;
        /// <summary>
        /// Debug logs cut incoming frames to 500 characters and outgoing payloads to
        /// MAX_LEN_SEND_LOG. For example, a 300-character outgoing payload logs its first 180
        /// characters plus the StringSlot132 suffix.
        /// </summary>
        private const int MAX_LEN_DEBUG_MESSAGE = 500;
        private const int MAX_LEN_SEND_LOG = 180;

        private string serverLocation = null;
        private string uuid = null;
        private int serverPort = 0;
        /// <summary>
        /// Set by ScheduleRetry and cleared when a socket opens or a retry gives up. While it is
        /// set, OnClose events are ignored and further ScheduleRetry calls only log, so only one
        /// retry chain runs at a time.
        /// </summary>
        private bool reconnectInProgress = false;
        /// <summary>
        /// Set by Stop and cleared by Connect. It is checked before each retry so that a deliberate
        /// close does not reconnect.
        /// </summary>
        private bool stopped = false;
        private WebSocket webSocket = null;
        private bool useSsl = false;
        private bool noFileServing = false;
        private bool onlyFileServingLocalhost = false;
        private bool onlyLorvaVikClientEnabled = false;
        private System.Timers.Timer keepAliveTimer;
        /// <summary>
        /// Number of keep-alive intervals that have elapsed since the last ping; OnOpen and each
        /// ping set it back to zero.
        /// </summary>
        private int keepAliveTimeOutCounter = 0;
        /// <summary>
        /// Delay before the next reconnect attempt. It doubles after each failed attempt, up to 64,
        /// and goes back to 1 after a successful Connect.
        /// </summary>
        private int connectRetrySeconds = 1;

        private DelayedTaskRunner initialWsConnectTimer = new DelayedTaskRunner();

        /// <summary>
        /// Relayed client sessions keyed by the envelope's clientId. CreateClient adds entries,
        /// RemoveClient removes them, and ForwardClientMessage looks them up.
        /// </summary>
        private Dictionary<String, ProxyClientSession> WSProxyServerClients = new Dictionary<string, ProxyClientSession>();

        readonly Object keepAliverTimerResetLock = new Object();

        /// <summary>
        /// Serializes socket Send calls and the keep-alive CloseAsync, so a close never interleaves
        /// with a frame being written.
        /// </summary>
        private object webSocketSendLock = new object();

        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(StringTable.StringSlot326());

        public ProxyConnection(string serverLocation, int serverPort, string uuid,
                             bool useSsl,
                             bool noFileServing,
                             bool onlyFileServingLocalhost,
                             bool onlyLorvaVikClientEnabled)
        {
            this.serverLocation = serverLocation;
            this.serverPort = serverPort;
            this.uuid = uuid;
            this.useSsl = useSsl;
            // A 62-second one-shot timer: AutoReset is false, so it fires once per arming. The
            // elapsed handler, OnOpen and each ping re-arm it.
            keepAliveTimer = new System.Timers.Timer();
            keepAliveTimer.Interval = 62000;
            keepAliveTimer.Elapsed += keepAliveTimer_Elapsed;
            keepAliveTimer.AutoReset = false;

            this.noFileServing = noFileServing;
            this.onlyFileServingLocalhost = onlyFileServingLocalhost;
            this.onlyLorvaVikClientEnabled = onlyLorvaVikClientEnabled;
        }

        public bool IsConnected
        {
            get
            {
                return webSocket != null && webSocket.IsAlive;
            }
        }

        /// <summary>
        /// Builds the URL from StringSlot263 using the scheme chosen by useSsl, the host and the
        /// port. It replaces any previous socket with a new one wired to this class's handlers,
        /// then connects synchronously. Returns true only if the socket reports alive after Connect
        /// returns. A failed handshake or any exception gives false, which Initial_WS_Connect turns
        /// into another scheduled retry.
        /// </summary>
        public bool Connect()
        {
            stopped = false;

            try
            {

                String protocol = useSsl ? StringTable.StringSlot265() : StringTable.StringSlot264();

                string connectStr = String.Format(StringTable.StringSlot263(), protocol, serverLocation, serverPort);

                // stop previous
                if (webSocket != null)
                {
                    webSocket.Close();
                }

                webSocket = new WebSocket(connectStr);
                // The library's trace output is forwarded only when debug bit 64 is set.
                if ((RequestHelper.DebugFlags & DEBUG_BIT_WEBSOCKET) == DEBUG_BIT_WEBSOCKET)
                {
                    webSocket.Log.Level = Net2Base.WebSocket.LogLevel.Trace;
                    webSocket.Log.Output = WebSocket_Log;
                }
                webSocket.OnOpen += WebSocket_OnOpen;
                webSocket.OnError += WebSocket_OnError;
                webSocket.OnMessage += WebSocket_OnMessage;
                webSocket.OnClose += WebSocket_OnClose;

                // Makes pings arrive as OnMessage events, where e.IsPing resets the keep-alive
                // timer; without this the timer would close an idle but healthy connection.
                webSocket.EmitOnPing = true;

                // Allows TLS 1.1 and 1.2 only, and the certificate is judged by
                // ServerCertificateValidationCallback.
                if (useSsl)
                {
                    webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
                    webSocket.SslConfiguration.ServerCertificateValidationCallback = ServerCertificateValidationCallback;
                }

                Log.Debug(StringTable.StringSlot266());
                webSocket.Connect();

                if (webSocket.IsAlive)
                {
                    Log.Debug(StringTable.StringSlot267());
                    return true;
                }
                else
                {
                    Log.Warn(StringTable.StringSlot268());
                    return false;
                }



            }
            catch (Exception ex)
            {
                Log.Error(StringTable.StringSlot269() + ex.Message + StringTable.StringSlot250());
                return false;
            }
        }

        /// <summary>
        /// Logs the issuer and subject, then accepts the certificate only when SslPolicyErrors is
        /// None. Any name mismatch or chain error fails the TLS handshake.
        /// </summary>
        private bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            webSocket.Log.Debug(string.Format(StringTable.StringSlot327(), certificate.Issuer, certificate.Subject));
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Maps each library log level to the matching log4net call; Trace and any unknown level go
        /// to Debug. Null data is ignored.
        /// </summary>
        private void WebSocket_Log(Net2Base.WebSocket.LogData data, string output)
        {
            if (data != null)
            {
                string msg = StringTable.StringSlot056() + data.Message;
                switch (data.Level)
                {
                    case LogLevel.Trace:
                        Log.Debug(msg);
                        break;
                    case LogLevel.Debug:
                        Log.Debug(msg);
                        break;
                    case LogLevel.Info:
                        Log.Info(msg);
                        break;
                    case LogLevel.Warn:
                        Log.Warn(msg);
                        break;
                    case LogLevel.Error:
                        Log.Error(msg);
                        break;
                    case LogLevel.Fatal:
                        Log.Fatal(msg);
                        break;
                    default:
                        Log.Debug(msg);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after each 62-second interval without a ping. By the counter value before the
        /// increment: 0 logs nothing, 1 warns, and 2 or more warns and closes the socket
        /// asynchronously. With no pings at all, the close therefore starts on the third elapse,
        /// about 186 seconds after the last ping. OnClose then disables the timer and schedules a
        /// reconnect.
        /// </summary>
        void keepAliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (keepAliveTimeOutCounter > 0)
            {
                Log.WarnFormat(StringTable.StringSlot270(), keepAliveTimeOutCounter);
            }

            if (keepAliveTimeOutCounter > 1)
            {
                Log.Warn(StringTable.StringSlot271());
                lock (webSocketSendLock)
                {
                    webSocket.CloseAsync();
                }
            }
            keepAliveTimeOutCounter++;
            keepAliveTimer.Enabled = true;
        }

        /// <summary>
        /// A new connection clears the reconnect guard, restarts keep-alive counting from zero and
        /// announces this instance to the server with SendWsInit.
        /// </summary>
        private void WebSocket_OnOpen(object sender, EventArgs e)
        {
            reconnectInProgress = false;
            keepAliveTimer.Enabled = true;
            keepAliveTimeOutCounter = 0;
            SendWsInit();

        }

        /// <summary>
        /// Called on each ping. It zeroes the missed-interval counter and restarts the 62-second
        /// interval from now, first logging how many intervals were missed if the count was above
        /// zero.
        /// </summary>
        private void ResetKeepAliveTimer()
        {
            if (keepAliveTimeOutCounter > 0)
            {
                Log.InfoFormat(StringTable.StringSlot272(), keepAliveTimeOutCounter);
            }

            lock (keepAliverTimerResetLock)
            {
                keepAliveTimeOutCounter = 0;
            }

            // Stopping and then starting restarts the countdown at the full interval instead of
            // continuing the running one.
            keepAliveTimer.Stop();
            keepAliveTimer.Start();
        }
        /// <summary>
        /// Pings only reset the keep-alive timer. Any other frame is deserialized into a transfer
        /// envelope and routed by its type string, and unknown types are answered with
        /// NotImplemented. If handling throws after the envelope's clientId was read, that client
        /// receives an InternalServerError answer instead of no reply.
        /// </summary>
        private void WebSocket_OnMessage(object sender, MessageEventArgs e)
        {
            if (e.IsPing)
            {
                ResetKeepAliveTimer();

                // Timer reset is enough
                return;
            }

            string clientId = null;

            try
            {
                
                WebSocketProxyTransferContainer container = JsonConvert.DeserializeObject<WebSocketProxyTransferContainer>(e.Data);

                // Frames of the forward type whose payload contains the StringSlot273 marker are
                // dropped before any further handling.
                if (StringTable.StringSlot028().Equals(container.type) &&
                    container.payLoad.Contains(StringTable.StringSlot273()))
                {
                    // Nothing to do;
                    return;
                }

                clientId = container.clientId;

                // With debug bit 1 set, logs the frame length, type and client id, plus at most
                // the first 500 characters of the raw frame.
                if ((RequestHelper.DebugFlags & DEBUG_BIT_SERVER) == DEBUG_BIT_SERVER)
                {
                    Log.DebugFormat(StringTable.StringSlot274(),
                                        e.Data.Length,
                                        container.type,
                                        container.clientId,
                                        (e.Data.Length < MAX_LEN_DEBUG_MESSAGE) ? e.Data : e.Data.Substring(0, MAX_LEN_DEBUG_MESSAGE));
                }

                // Backend connect and disconnect notices are handled here and return before the
                // per-request dispatch below.
                if (StringTable.StringSlot275().Equals(container.type))
                {
                    BackendConnected(container.payLoad);
                    return;
                }

                if (StringTable.StringSlot276().Equals(container.type))
                {
                    BackendDisconnected(container.payLoad);
                    return;
                }

                string type = container.type;
                if (type == StringTable.StringSlot015())
                {
                    GetRequest(container.clientId, container.payLoad);
                }
                else if (type == StringTable.StringSlot016())
                {
                    PostRequest(container.clientId, container.payLoad);
                }
                else if (type == StringTable.StringSlot028())
                {
                    ForwardClientMessage(container.clientId, container.payLoad);
                }
                else if (type == StringTable.StringSlot277())
                {
                    StartNewClient(container.clientId, container.payLoad);
                }
                else
                {
                    Log.WarnFormat(StringTable.StringSlot030(), container.type);
                    SendNotImplemented(container.clientId);
                }

            }
            catch (Exception ex)
            {
                Log.ErrorFormat(StringTable.StringSlot278(), ex);
                if (!String.IsNullOrWhiteSpace(clientId))
                {
                    SendInternalError(clientId);
                }
            }

        }

        /// <summary>
        /// Prefixes the StringSlot279 base to the path and inserts the StringSlot093 separator only
        /// when the path lacks it, so both forms of a path give the same Uri.
        /// </summary>
        private Uri GetUriForPath(string path)
        {
            string baseUriStr = StringTable.StringSlot279();

            if (path.StartsWith(StringTable.StringSlot093()))
            {
                return new Uri(baseUriStr + path);
            }
            else
            {
                return new Uri(baseUriStr + StringTable.StringSlot093() + path);
            }
        }

        /// <summary>
        /// Answers a relayed POST with one POST-type envelope. With onlyFileServingLocalhost set,
        /// it forwards nothing and answers 404. Otherwise it forwards only to an authenticated
        /// backend matched by a non-null path. Any outcome that leaves no answer (no backend, not
        /// authenticated, an exception) becomes 500.
        /// </summary>
        private void PostRequest(string clientId, string payload)
        {
            // This call sits outside the try block. A malformed payload therefore throws into
            // WebSocket_OnMessage, which sends InternalServerError as a GET-type envelope rather
            // than a POST answer.
            WebSocketProxyPostRequestContainer request = JsonConvert.DeserializeObject<WebSocketProxyPostRequestContainer>(payload);
            WebSocketProxyM2MPostAnswerContainer answer = null;
            try
            {
                if (onlyFileServingLocalhost)
                {
                    Log.InfoFormat(StringTable.StringSlot280(), request.path);
                }
                else
                {
                    string rootPath;
                    WebSocketSession backend;
                    if (request.path != null && TryFindBackend(request.path, out rootPath, out backend))
                    {
                        if (backend.Authenticated)
                        {
                            Log.DebugFormat(StringTable.StringSlot281(), rootPath);
                            answer = backend.SendProxyPost(rootPath, request);
                        }
                        else
                        {
                            Log.WarnFormat(StringTable.StringSlot282(), rootPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(StringTable.StringSlot283(), ex);
            }
            finally
            {
                // The finally block runs on every path, so the client always gets a reply; a
                // missing answer becomes 404 in localhost-only mode and 500 otherwise.
                if (answer == null)
                {
                    answer = new WebSocketProxyM2MPostAnswerContainer();
                    answer.httpCode = onlyFileServingLocalhost ? 404 : 500;
                    Log.ErrorFormat(StringTable.StringSlot284(), request.path, onlyFileServingLocalhost ? StringTable.StringSlot286() : StringTable.StringSlot285());
                }
                SendTransferMessage(JsonConvert.SerializeObject(answer), StringTable.StringSlot016(), clientId);
            }
        }

        /// <summary>
        /// Answers a relayed GET with one GET-type envelope, which the finally block sends. The
        /// answer starts as 200 with empty content, and the steps below fill it in or override it.
        /// In order, the steps: forward to a backend when the cookie maps to an operator;
        /// optionally refresh the operator; refuse the single-segment start page; treat the
        /// StringSlot148 path as a file request; otherwise redirect to StringSlot148 with a route
        /// parameter added. Exceptions set 500.
        /// </summary>
        private void GetRequest(string clientId, string payload)
        {
            WebSocketProxyGetRequestContainer request = JsonConvert.DeserializeObject<WebSocketProxyGetRequestContainer>(payload);
            WebSocketProxyGetAnswerContainer answer = new WebSocketProxyGetAnswerContainer();
            try
            {
                // The session cookie is read under the same name, StringSlot001, that
                // AddNewTokenCookie and CreateClient use. A negative operator id means there is no
                // session.
                CookieCollection cookies = RequestHelper.GetCookies(request.cookie, StringTable.StringSlot001());
                int opId = WebHost.GetInstance().GetSessionOperatorId(cookies);
                bool isDyna = IsDynaRequest(request.queryParam);
                string rootPath;
                WebSocketSession backend;
                // A request with a session and a matching backend is forwarded and returns here;
                // the finally block still sends the answer.
                if (opId >= 0 && TryFindBackend(request.path, out rootPath, out backend))
                {
                    Log.DebugFormat(StringTable.StringSlot287(), rootPath, opId);
                    ForwardToBackend(request, answer, backend, opId, rootPath);
                    return;
                }

                // Without a session cookie, a request flagged by IsDynaRequest reuses the host's
                // current session when onlyLorvaVikClientEnabled is set. The operator is
                // refreshed, a fresh token cookie is added to the answer, and the role id takes
                // the place of the operator id.
                if (opId < 0 && isDyna && WebHost.GetInstance().HasSession() && onlyLorvaVikClientEnabled)
                {
                    WebHost.GetInstance().RefreshOperator();
                    AddNewTokenCookie(answer);
                    opId = WebHost.GetInstance().GetRoleId();
                    RequestHelper.GetCookies(request.queryParam, StringTable.StringSlot066());
                    Log.DebugFormat(StringTable.StringSlot288(), opId);
                }

                Uri uri = GetUriForPath(request.path);
                string filePath = WebHost.GetInstance().GetFirstSegment(uri);

                // Uri.Segments has two entries when the path has one segment after the root; for
                // example, the path "/x" gives "/" and "x". Such a page whose segment contains
                // StringSlot094 is answered 404.
                if (uri.Segments.Length == 2 && filePath.Contains(StringTable.StringSlot094()))
                {
                    // This is the application startpage
                    Log.InfoFormat(StringTable.StringSlot289(), filePath);
                    answer.httpCode = 404;
                    return;
                }

                Log.DebugFormat(StringTable.StringSlot290(), filePath, opId);

                // Requests for the StringSlot148 path end here. They get 404 when file serving is
                // off, and 401 with the StringSlot293 HTML body when IsDynaRequest is true and
                // onlyLorvaVikClientEnabled is off. Otherwise the static file is served.
                if (filePath.Equals(StringTable.StringSlot148()))
                {
                    if (noFileServing)
                    {
                        Log.Info(StringTable.StringSlot291());
                        answer.httpCode = 404;
                    }
                    else if (!onlyLorvaVikClientEnabled && isDyna)
                    {
                        Log.Info(StringTable.StringSlot292());
                        answer.httpCode = 401;

                        string htmlLogin = StringTable.StringSlot293();

                        answer.base64Content = Base64Encoder.Encode(Encoding.ASCII.GetBytes(htmlLogin));
                    }
                    else
                    {
                        ServeStaticFile(answer, uri);
                    }
                    return;
                }

                if (noFileServing)
                {
                    Log.Info(StringTable.StringSlot294());
                }
                else
                {
                    Log.DebugFormat(StringTable.StringSlot295(), opId < 0 ? StringTable.StringSlot297() : StringTable.StringSlot296());
                }

                string routePath;
                // When the query has no route parameter (StringSlot069), one is derived from the
                // first segment. It is added only if RequestHelper knows a backend for that route,
                // so the redirect below carries it.
                if (!RequestHelper.TryGetKeyValue(request.queryParam, StringTable.StringSlot069(), out routePath))
                {
                    routePath = RequestHelper.NormalizeRoutePath(filePath);
                    if (RequestHelper.HasBackend(routePath))
                    {
                        // Handcraft a query into WS
                        routePath = routePath.Trim(new char[] { '/' });

                        request.queryParam.Add(new KeyValue(StringTable.StringSlot069(), routePath));
                        Log.DebugFormat(StringTable.StringSlot298(), routePath);
                    }
                }

                // With file serving off, the request still ends as 404 after the route was
                // derived. Otherwise it becomes a 302 to StringSlot148 that keeps the query.
                if (noFileServing)
                {
                    answer.httpCode = 404;
                }
                else
                {
                    PreserveRedirect(answer, StringTable.StringSlot148(), request.queryParam);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(StringTable.StringSlot299(), ex);
                answer.httpCode = 500;
            }
            finally
            {
                SendTransferMessage(JsonConvert.SerializeObject(answer), StringTable.StringSlot015(), clientId);
            }
        }

        /// <summary>
        /// True only when the query holds the StringSlot066 key and its value equals StringSlot067
        /// exactly, case included; a missing key gives false.
        /// </summary>
        private bool IsDynaRequest(List<KeyValue> queryParams)
        {
            string value;
            if (RequestHelper.TryGetKeyValue(queryParams, StringTable.StringSlot066(), out value) && StringTable.StringSlot067().Equals(value))
            {
                return true;
            }
            return false;
        }

        private void AddNewTokenCookie(WebSocketProxyGetAnswerContainer answer)
        {
            string token = WebHost.GetInstance().CreateCurrentToken();
            Log.DebugFormat(StringTable.StringSlot300(), A.PasswordMasker.Obfuscate(token, true));
            answer.cookie.Add(new WebProxyCookie(StringTable.StringSlot001(), token));
        }

        /// <summary>
        /// A single-segment path gets the default file StringSlot177. Deeper paths drop their first
        /// segment and use the rest as the file path.
        /// </summary>
        private void ServeStaticFile(WebSocketProxyGetAnswerContainer answer, Uri uri)
        {
            string filePath = uri.Segments.Length == 2 ? StringTable.StringSlot177() : GetPathAfterRoot(uri);
            Log.DebugFormat(StringTable.StringSlot301(), filePath);
            LoadFile(filePath, answer);
        }

        /// <summary>
        /// Joins Uri.Segments from index 2 on, skipping the root and the first segment. For
        /// example, "/a/b/c.js" has the segments "/", "a/", "b/" and "c.js", and gives "b/c.js".
        /// </summary>
        private string GetPathAfterRoot(Uri uri)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 2; i < uri.Segments.Length; i++)
            {
                sb.Append(uri.Segments[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gives path and rootPath the same leading StringSlot093 separator by adding it to
        /// whichever lacks it, and trims any trailing '/' from rootPath. If path starts with
        /// rootPath, the prefix is removed and the rest is made to start with the separator. Any
        /// other path comes back with only the separator adjustment.
        /// </summary>
        private string StripRootPath(string path, string rootPath)
        {
            string slash = StringTable.StringSlot093();
            if (path.StartsWith(slash) && !rootPath.StartsWith(slash))
            {
                rootPath = slash + rootPath;
            }
            else if (rootPath.StartsWith(slash) && !path.StartsWith(slash))
            {
                path = slash + path;
            }

            rootPath = rootPath.TrimEnd(new char[] { '/' });
            if (path.StartsWith(rootPath))
            {
                path = path.Substring(rootPath.Length);
                if (!path.StartsWith(slash))
                {
                    path = slash + path;
                }
            }
            return path;
        }

        /// <summary>
        /// The content type comes from the file extension and is set before the null check, so a
        /// missing file is answered 404 with that type; found bytes are sent base64-encoded.
        /// </summary>
        private void LoadFile(string filePath, WebSocketProxyGetAnswerContainer answer)
        {
            byte[] content = WebHost.GetInstance().ReadFileBytes(filePath);
            FileInfo fileInfo = new FileInfo(filePath);
            answer.contentType = MimeTypes.GetMimeType(fileInfo.Extension);

            if (content == null)
            {
                answer.httpCode = 404;
                return;
            }

            answer.base64Content = Base64Encoder.Encode(content);
        }

        /// <summary>
        /// The redirect target is built from filePath plus the query parameters. It is placed in
        /// the body of the 302 answer, ASCII- and base64-encoded, rather than in a header.
        /// </summary>
        private void PreserveRedirect(WebSocketProxyGetAnswerContainer answer, string filePath, List<KeyValue> queryParams)
        {
            String redirect = RequestHelper.BuildQueryString(filePath, queryParams);

            answer.httpCode = 302;
            Log.DebugFormat(StringTable.StringSlot302(), redirect);

            answer.base64Content = Base64Encoder.Encode(Encoding.ASCII.GetBytes(redirect));
        }

        /// <summary>
        /// Sends the path relative to rootPath and the query to the backend under the given
        /// operator id. Only status 200 carries the payload, base64-encoded; any other status
        /// passes through with empty content. The content type falls back to StringSlot040 when the
        /// backend supplies none.
        /// </summary>
        private void ForwardToBackend(WebSocketProxyGetRequestContainer request, WebSocketProxyGetAnswerContainer answer, WebSocketSession backend, int opId, string rootPath)
        {
            string relativePath = StripRootPath(request.path, rootPath);
            // A second strip is applied when the result still starts with rootPath and the first
            // '.' is not right after it. With rootPath "app", "app.js" has '.' at index 3, which
            // equals the length, so it stays. "appdata" has no '.' (index -1), so it becomes
            // "data".
            if (relativePath.StartsWith(rootPath) && relativePath.IndexOf('.') != rootPath.Length)
            {
                relativePath = relativePath.Substring(rootPath.Length);
            }

            Log.DebugFormat(StringTable.StringSlot164(), relativePath, rootPath);
            WebSocketReply reply = backend.SendRequest(relativePath, request.queryParam, opId);

            if (reply.HttpStatus != 200)
            {
                Log.WarnFormat(StringTable.StringSlot303(), reply.HttpStatus);
            }

            answer.contentType = string.IsNullOrEmpty(reply.MimeType) ? StringTable.StringSlot040() : reply.MimeType;
            if (reply.HttpStatus == 200)
            {
                answer.httpCode = 200;
                answer.base64Content = Base64Encoder.Encode(reply.Payload);
                return;
            }
            answer.httpCode = reply.HttpStatus;
        }

        /// <summary>
        /// Normalizes the path to its root and asks WebHost for a backend registered there; an
        /// empty root skips the lookup. Returns true only when a backend was found, and sets
        /// rootPath in either case.
        /// </summary>
        private bool TryFindBackend(string path, out string rootPath, out WebSocketSession backend)
        {
            backend = null;
            rootPath = RequestHelper.NormalizeRootPath(path);
            Log.DebugFormat(StringTable.StringSlot304(), rootPath, path);
            if (!String.IsNullOrEmpty(rootPath))
            {
                backend = WebHost.GetInstance().FindService(rootPath);
            }

            if (backend == null)
            {
                // Misses for the StringSlot068 root are not logged.
                if (!StringTable.StringSlot068().Equals(rootPath))
                {
                    Log.DebugFormat(StringTable.StringSlot305(), rootPath);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Routes a client's message by the path stored when the session was created. Sessions on
        /// the StringSlot068 path go to their RequestHandler, with SendToClient as the reply
        /// callback; all others go to their ClientSession. Messages for unknown client ids are
        /// logged and dropped.
        /// </summary>
        private void ForwardClientMessage(string clientId, string payload)
        {
            if (WSProxyServerClients.ContainsKey(clientId))
            {
                string path = WSProxyServerClients[clientId].Path;
                if (StringTable.StringSlot068().Equals(path))
                {
                    if (WSProxyServerClients[clientId].HttpHandler != null)
                    {
                        WSProxyServerClients[clientId].HttpHandler.HandleRequest(new RequestHandler.SendHandler(SendToClient), payload, StringTable.StringSlot306(), null, WSProxyServerClients[clientId].Cookies);
                        return;
                    }
                }
                else
                {
                    if (WSProxyServerClients[clientId].RemoteHandler != null)
                    {
                        WSProxyServerClients[clientId].RemoteHandler.HandleClientRequest(payload, null, WSProxyServerClients[clientId].Cookies);
                        return;
                    }
                    Log.WarnFormat(StringTable.StringSlot307(), path);
                    return;
                }
            }
            else
            {
                Log.WarnFormat(StringTable.StringSlot308(), clientId);
            }
        }

        private void BackendDisconnected(string payload)
        {
            // The payload is itself a JSON string; for example, "\"abc\"" gives the client id abc.
            string clientId = JsonConvert.DeserializeObject<string>(payload);
            RemoveClient(clientId);
        }

        /// <summary>
        /// Closes the client's ClientSession if it has one, only logs a RequestHandler, then
        /// removes the entry. Unknown ids are logged and otherwise ignored.
        /// </summary>
        private void RemoveClient(string clientId)
        {
            if (WSProxyServerClients.ContainsKey(clientId))
            {
                if (WSProxyServerClients[clientId].RemoteHandler != null)
                {
                    Log.DebugFormat(StringTable.StringSlot309(), clientId);
                    WSProxyServerClients[clientId].RemoteHandler.Close();
                }
                if (WSProxyServerClients[clientId].HttpHandler != null)
                {
                    Log.DebugFormat(StringTable.StringSlot310(), clientId);
                }
                WSProxyServerClients.Remove(clientId);
                return;
            }
            Log.WarnFormat(StringTable.StringSlot311(), clientId);
        }

        /// <summary>
        /// A new client id creates a session. For a known id, only the stored path is replaced; the
        /// handlers made for the old path are kept.
        /// </summary>
        private void StartNewClient(string clientId, string payload)
        {
            WebSocketProxyNewClientContainer newClient = JsonConvert.DeserializeObject<WebSocketProxyNewClientContainer>(payload);
            string path = RequestHelper.NormalizeRootPath(newClient.path);
            if (!WSProxyServerClients.ContainsKey(clientId))
            {
                CreateClient(clientId, path, newClient.token, newClient.queryParam);
                return;
            }
            Log.WarnFormat(StringTable.StringSlot312(), clientId, WSProxyServerClients[clientId].Path, path);
            WSProxyServerClients[clientId].Path = path;
        }

        /// <summary>
        /// Stores a session whose handler depends on the normalized path. StringSlot068 gets a
        /// RequestHandler; StringSlot040 and StringSlot093 are rejected and not stored; any other
        /// path gets a ClientSession attached to that path. StartNewClient checks for the id first,
        /// so the Dictionary.Add below never meets a duplicate key.
        /// </summary>
        private void CreateClient(string clientId, string path, string token, List<KeyValue> queryParams)
        {
            ProxyClientSession session = new ProxyClientSession(clientId, path, null);

            bool isRetryConnection = false;
            bool rejected;

            // A token with the auth suffix, while WebHost has a session, marks a retry connection,
            // and if that token is no longer active it is logged out. The cookie is stored in
            // every case.
            if (token != null)
            {
                WebProxyCookie cookie = new WebProxyCookie(StringTable.StringSlot001(), token);

                if (SessionManager.HasAuthSuffix(token) && WebHost.GetInstance().HasSession())
                {
                    isRetryConnection = true;
                    if (!WebHost.GetInstance().IsTokenActive(token))
                    {
                        Log.InfoFormat(StringTable.StringSlot313(), clientId);
                        WebHost.GetInstance().Logout(token);
                    }
                    else
                    {
                        Log.InfoFormat(StringTable.StringSlot314(), clientId);
                    }
                }

                // Must run before the handlers are created, because SetCookie replaces the Cookies
                // collection that Attach receives below.
                session.SetCookie(cookie);
            }

            rejected = false;

            if (StringTable.StringSlot068().Equals(path))
            {
                Log.DebugFormat(StringTable.StringSlot315(), clientId, isRetryConnection, path);
                // The optional route parameter (StringSlot069) sets the handler's identity, unless
                // it normalizes to the StringSlot068 root.
                session.HttpHandler = new RequestHandler();
                string identity;
                if (RequestHelper.TryGetKeyValue(queryParams, StringTable.StringSlot069(), out identity))
                {
                    string routePath = RequestHelper.NormalizeRoutePath(identity);
                    if (!StringTable.StringSlot068().Equals(routePath))
                    {
                        session.HttpHandler.SetIdentity(routePath);
                    }
                }
                session.HttpHandler.RegisterClient(clientId);
            }
            else if (StringTable.StringSlot040().Equals(path) || StringTable.StringSlot093().Equals(path))
            {
                Log.WarnFormat(StringTable.StringSlot316(), path);
                rejected = true;
            }
            else
            {
                Log.DebugFormat(StringTable.StringSlot317(), clientId, path);
                // With SendToClient as the callback, whatever this session emits returns over the
                // socket as a forward-type envelope.
                session.RemoteHandler = new ClientSession(new ClientSession.MessageHandler(SendToClient));
                session.RemoteHandler.Attach(path, session.Cookies, clientId);
            }

            if (!rejected)
            {
                WSProxyServerClients.Add(clientId, session);
            }
        }

        private void BackendConnected(string payload)
        {
            Log.DebugFormat(StringTable.StringSlot318(), payload);
            foreach (ProxyClient client in JsonConvert.DeserializeObject<WebSocketProxyInitPsContainer>(payload).clients)
            {
                Post_QuerySent(client.clientId, client.path, client.queryString);
            }
        }

        private void SendWebsocket(string message)
        {
            lock (webSocketSendLock)
            {
                webSocket.Send(message);
            }
        }

        private void SendNotImplemented(string clientId)
        {
            SendHttpStatusCode(clientId, HttpStatusCode.NotImplemented);
        }

        private void SendInternalError(string clientId)
        {
            SendHttpStatusCode(clientId, HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// Sends a GET-type answer holding only the status code, with the default content type and
        /// an empty body. It is used for unknown message types and for failures in
        /// WebSocket_OnMessage.
        /// </summary>
        private void SendHttpStatusCode(string clientId, HttpStatusCode statusCode)
        {
            WebSocketProxyGetAnswerContainer answer = new WebSocketProxyGetAnswerContainer()
            {
                httpCode = (int)statusCode
            };
            SendTransferMessage(JsonConvert.SerializeObject(answer), StringTable.StringSlot015(), clientId);
        }

        private void SendToClient(string payload, string clientId)
        {
            SendTransferMessage(payload, StringTable.StringSlot028(), clientId);
        }

        /// <summary>
        /// Wraps an already-serialized payload in an envelope carrying the type and client id, then
        /// serializes again, so the payload travels as an escaped JSON string inside the outer
        /// JSON.
        /// </summary>
        private void SendTransferMessage(string payload, string messageType, string clientId)
        {
            Log.DebugFormat(StringTable.StringSlot319(), messageType, payload.Length > MAX_LEN_SEND_LOG ? payload.Substring(0, MAX_LEN_SEND_LOG) + StringTable.StringSlot132() : payload);
            WebSocketProxyTransferContainer replyContainer = new WebSocketProxyTransferContainer()
            {
                clientId = clientId,
                type = messageType,
                payLoad = payload
            };

            SendWebsocket(JsonConvert.SerializeObject(replyContainer));

        }

        /// <summary>
        /// Sent on each open with the uuid and application id. It uses type StringSlot275, the same
        /// type that is routed to BackendConnected when received, and client id StringSlot040.
        /// </summary>
        private void SendWsInit()
        {
            WebSocketProxyInitWsContainer replyContainer = new WebSocketProxyInitWsContainer()
            {
                uuid = uuid,
                application = GetApplicationId(),
            };

            SendTransferMessage(JsonConvert.SerializeObject(replyContainer), StringTable.StringSlot275(), StringTable.StringSlot040());

        }

        /// <summary>
        /// Closes synchronously and drops the reference, after which IsConnected reports false.
        /// </summary>
        public void CloseSocket()
        {
            if (webSocket != null)
            {
                webSocket.Close();
                webSocket = null;
            }
        }

        private void WebSocket_OnError(object sender, Net2Base.WebSocket.ErrorEventArgs e)
        {
            Log.Error(StringTable.StringSlot320(), e.Exception);
        }

        /// <summary>
        /// Schedules one Initial_WS_Connect after connectRetrySeconds. A call made while a retry is
        /// pending only logs, so overlapping closes cannot start parallel retry chains.
        /// </summary>
        private void ScheduleRetry()
        {
            if (reconnectInProgress)
            {
                Log.WarnFormat(StringTable.StringSlot321(), connectRetrySeconds);
                return;
            }

            reconnectInProgress = true;
            initialWsConnectTimer.Schedule(
                connectRetrySeconds * 1000,
                new DelayedTaskRunner.TaskCallback(Initial_WS_Connect),
                null);
        }

        /// <summary>
        /// Ignored while a reconnect is in progress, which covers the Close of the old socket
        /// inside Connect. Otherwise it stops the keep-alive timer and removes all client sessions,
        /// then schedules a retry unless Stop was called.
        /// </summary>
        private void WebSocket_OnClose(object sender, CloseEventArgs e)
        {
            if (!reconnectInProgress)
            {
                Log.Error(StringTable.StringSlot322());

                keepAliveTimer.Enabled = false;

                CloseConnectedClients();
                if (!stopped)
                {
                    ScheduleRetry();
                }
            }

        }

        /// <summary>
        /// Removes the first remaining entry until none are left. Removing inside a foreach over
        /// the dictionary would throw, and each RemoveClient call removes the key it was given, so
        /// the loop ends.
        /// </summary>
        private void CloseConnectedClients()
        {
            Log.Info(StringTable.StringSlot323());
            while (WSProxyServerClients.Count > 0)
            {
                string clientId = WSProxyServerClients.ElementAt(0).Key;
                RemoveClient(clientId);
            }
        }

        /// <summary>
        /// Joins ProductName, the StringSlot324 separator and ProductVersion of the running Windows
        /// Forms application.
        /// </summary>
        private string GetApplicationId()
        {
            return Application.ProductName + StringTable.StringSlot324() + Application.ProductVersion;
        }

        private void Post_QuerySent(string lastError, string path, List<KeyValue> queryParams)
        {
            Log.Error(StringTable.StringSlot325());
        }

        /// <summary>
        /// stopped is set before the close, so the resulting OnClose schedules nothing and any
        /// pending retry returns without connecting.
        /// </summary>
        public void Stop()
        {
            stopped = true;
            CloseSocket();
        }

        /// <summary>
        /// Retry callback. When stopped, it clears the guard and gives up. On failure it clears the
        /// guard, doubles the delay and schedules again, so the waits run 1, 2, 4, 8, 16, 32, 64,
        /// 64 seconds. On success the delay returns to 1, and OnOpen clears the guard.
        /// </summary>
        private void Initial_WS_Connect(object state)
        {
            if (stopped)
            {
                reconnectInProgress = false;
                return;
            }
            if (!Connect())
            {
                reconnectInProgress = false;
                // At 32 the delay doubles to 64; from 64 on it stays there.
                if (connectRetrySeconds < 64)
                {
                    connectRetrySeconds *= 2;
                }
                ScheduleRetry();
                return;
            }

            connectRetrySeconds = 1;
        }

        /// <summary>
        /// Per-client state held in WSProxyServerClients: the stored path, a cookie collection with
        /// at most one cookie, and whichever handler CreateClient chose for the path.
        /// </summary>
        private class ProxyClientSession
        {
            public ProxyClientSession(string clientId, string path, WebProxyCookie cookie)
            {
                this.ClientId = clientId;
                this.Path = path;
                SetCookie(cookie);
            }

            /// <summary>
            /// Replaces the collection instead of adding to it, so earlier cookies are dropped; a
            /// null cookie gives an empty collection.
            /// </summary>
            public void SetCookie(WebProxyCookie cookie)
            {
                this.Cookies = CreateCookie(cookie);
            }

            private CookieCollection CreateCookie(WebProxyCookie cookie)
            {
                CookieCollection cc = new CookieCollection();
                if (cookie != null)
                {
                    cc.Add(new Cookie(cookie.key, cookie.value));
                }
                return cc;
            }

            internal string ClientId { get; set; }
            internal string Path { get; set; }

            internal CookieCollection Cookies { get; private set; }

            internal RequestHandler HttpHandler { get; set; }

            internal ClientSession RemoteHandler { get; set; }
        }
    }
}
