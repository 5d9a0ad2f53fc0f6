/*
 * Websocket client that lets a server push post requests over an outbound connection and receives
 * the answers on the same socket. The constructor reads the endpoint settings and a proxy id from
 * IServerEndpoint. Connect opens the socket, and the open event queues a ConnectedMessage and
 * sends an init notification that carries the proxy id. Incoming non-ping frames are parsed as
 * transfer containers: post requests go to the registered ProxyRequestHandler delegates, and their
 * answer, or a 400 or 500 fallback, is sent back. Connection state, the 70 second watchdog and the
 * send lock repeat the logic of WebSocketClientBase without deriving from it.
 */
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using App.Contracts;
using at;
using B;
using LorvaVikWebSocketClientHandling.DAOs;
using log4net;
using Newtonsoft.Json;
using WebSocketSharp;


namespace ClientPackets
{
    /// <summary>
    /// Takes one decoded post request and returns the answer to send back. A null return is
    /// answered with status 500.
    /// </summary>
    public delegate WebSocketProxyM2MPostAnswerContainer ProxyRequestHandler(WebSocketProxyPostRequestContainer request);

    /// <summary>
    /// Handles the websocket communication from the client side.
    /// 
    /// Because of the firewall ports are not reachable from the internet the websocket stream
    /// is used as a request stream: post requests from the server are passed to the registered handlers
    /// and their answers are sent back.
    /// </summary>
    public class WebSocketConnection : IDisposable
    {
        /// <summary>
        /// Same bit as in WebSocketClientBase. It is tested against loggingFlags, which this class
        /// never assigns, so it stays 0 unless a subclass sets it.
        /// </summary>
        private const int LOG_WEBSOCKET_CONNECTION = 65536;

        #region Variables and Events defintion

        private string path;
        private string serverAddress;
        private string username;
        private string password;
        private int port;
        private bool useSecureConnection;
        private bool needsAuthentication;
        /// <summary>
        /// Sent to the server as the parameter of the init notification once the socket opens.
        /// </summary>
        private string _proxyId;

        protected WebSocketSharp.WebSocket socket;

        protected EventQueue<QueuedEvent> messageSink;

        protected int loggingFlags;

        /// <summary>
        /// Volatile because the watchdog callback and the socket callbacks touch it from other
        /// threads.
        /// </summary>
        private volatile bool isConnected;
        /// <summary>
        /// Set true only by the watchdog when it finds the socket dead; Connect clears it.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// Watchdog restarted by every frame. It is null before a successful connect and after a
        /// close or a failed check.
        /// </summary>
        private System.Timers.Timer _checkTimer;

        /// <summary>
        /// Multicast event: invoking it runs every handler but returns only the last handler's
        /// answer.
        /// </summary>
        private event ProxyRequestHandler requestHandlers;

        /// <summary>
        /// Single lock so that concurrent SendText and SendBytes calls never overlap on the socket.
        /// </summary>
        private object _syncObject = new object();
        #endregion

        /// <summary>
        /// Registers a handler for post requests sent by the server.
        /// </summary>
        public void AddRequestHandler(ProxyRequestHandler handler)
        {
            // Handlers may be added before or after Connect, because the event is read again for
            // each request.
            requestHandlers += handler;
        }

        public void RemoveRequestHandler(ProxyRequestHandler handler)
        {
            requestHandlers -= handler;
        }

        /// <summary>
        /// A) default constructor for web server handling.
        /// </summary>
        /// <param name="config">The configuration class</param>
        /// <param name="actionable">Results and events are sent via actionable</param>
        public WebSocketConnection(IServerEndpoint config, EventQueue<QueuedEvent> actionable)
        {
            this.path = Messages.WebSocketPath;
            this.messageSink = actionable;
            this._proxyId = config.getProxyId();
            // A null username from the config turns authentication off in ConfigureConnection.
            ConfigureConnection(config.getServerAddress(), config.getServerPort(), config.useSecure(), config.getUsername(), config.getPassword());
        }

        private void ConfigureConnection(string serverAddress, int port, bool useSecureConnection, string username, string password)
        {
            this.serverAddress = serverAddress;
            this.port = port;
            this.useSecureConnection = useSecureConnection;
            this.username = username;
            this.password = password;

            this.needsAuthentication = this.username != null;
        }

        public bool IsConnected()
        {
            // True only if a socket exists, Connect saw it alive, and the watchdog has not marked
            // it closed.
            return socket != null && isConnected && !isClosed;
        }

        public bool Connect()
        {
            string protocol = this.useSecureConnection ? Messages.SecureProtocol : Messages.UnsecureProtocol;

            string url = string.Format(Messages.AccessUrlTemplate, protocol, serverAddress, port, path);

            // Cleared so that a reconnect after a watchdog-detected failure can report connected
            // again.
            isClosed = false;

            // Each call builds a fresh socket and registers all handlers on it.
            socket = new WebSocketSharp.WebSocket(url);

            if ((loggingFlags & LOG_WEBSOCKET_CONNECTION) == LOG_WEBSOCKET_CONNECTION)
            {
                socket.Log.Level = WebSocketSharp.LogLevel.Trace;
                socket.Log.Output = WriteLog;
            }

            if (needsAuthentication)
            {
                // The false argument disables preemptive authentication, so credentials are sent
                // only after the server asks for them.
                socket.SetCredentials(username, password, false);
            }

            socket.OnOpen += OpenConnection;
            socket.OnError += WebsocketErrors;
            socket.OnClose += ClosedHandler;
            socket.OnMessage += MessageReceivedHandler;
            // Pings are raised as message events so that they restart the watchdog.
            socket.EmitOnPing = true;

            if (this.useSecureConnection)
            {
                // Only TLS 1.2 is enabled, and the certificate check goes through
                // ValidateServerCertificate.
                socket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
                socket.SslConfiguration.ServerCertificateValidationCallback = ValidateServerCertificate;
            }

            // Blocks until the handshake succeeds or fails, so IsAlive below shows the result.
            socket.Connect();

            if (socket.IsAlive)
            {
                sessionLogger.Info(Messages.ProxyConnected);
                isConnected = true;
                // The watchdog exists only after a successful connect; a failed connect returns
                // false without one.
                PrepareTimer();
                return true;
            }

            sessionLogger.Warn(Messages.ProxyConnectionError);
            return false;
        }

        /// <summary>
        /// After handshake is done and websocket is upgraded send an init message containing the id.
        /// </summary>
        private void sendInitMessage()
        {
            // The proxy id goes into a notification, the notification is serialized into the
            // container's payload, and then the container is serialized, giving JSON nested as a
            // string inside JSON.
            ApplicationNotificationContainer notification = new ApplicationNotificationContainer();
            notification.Notification = Messages.NotificationProxyInit;
            notification.Param = this._proxyId;

            WebSocketTransferContainer transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.ApplicationNotification;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(notification);

            string transferContainerJson = JsonConvert.SerializeObject(transferContainer);

            sessionLogger.InfoFormat(Messages.IDSending, this._proxyId, transferContainerJson);
            // Sent straight on the socket, without the lock that SendText takes.
            this.socket.Send(transferContainerJson);
        }

        private void OpenConnection(object sender, EventArgs e)
        {
            // The queue learns of the connection before the init notification is sent.
            messageSink.Enqueue(new ConnectedMessage());
            sendInitMessage();
        }

        private void ClosedHandler(object sender, CloseEventArgs e)
        {
            // Runs on the socket's close event: it marks the link down and disposes the watchdog
            // so it does not tick on a closed socket.
            isConnected = false;

            if (_checkTimer != null)
            {
                _checkTimer.Dispose();
                _checkTimer = null;
            }

            isClosed = false;

            // The close reason, code and clean flag reach the queue as a CloseMessage with type
            // code 8.
            messageSink.Enqueue(new CloseMessage(e.Reason, e.Code, e.WasClean));
        }

        /// <summary>
        /// Handling incoming messages.
        /// </summary>
        private void MessageReceivedHandler(object sender, MessageEventArgs e)
        {
            if (_checkTimer != null)
            {
                // Any frame, ping or data, restarts the 70 second countdown from zero.
                _checkTimer.Stop();
                _checkTimer.Start();
                if ((loggingFlags & LOG_WEBSOCKET_CONNECTION) == LOG_WEBSOCKET_CONNECTION)
                {
                    sessionLogger.Debug(Messages.TimerPingReset);
                }
            }
            else
            {
                // A frame arrived while no watchdog exists, e.g. after a close or a failed check
                // removed it, so a new one is started.
                sessionLogger.Warn(Messages.ServerWithoutTimer);
                PrepareTimer();
            }

            // Pings only feed the watchdog; data frames go on to parsing.
            if (!e.IsPing)
            {
                OnMessage(e);
            }
        }

        private void OnMessage(MessageEventArgs e)
        {
            if (e.IsPing)
                return;

            try
            {
                // A parse failure, a null container or missing Data ends in the catch below, where
                // it is only logged and no reply is sent.
                WebSocketTransferContainer container = JsonConvert.DeserializeObject<WebSocketTransferContainer>(e.Data);

                // Logs the length, the type and at most 200 characters, e.g. a 350-character frame
                // logs 350 and its first 200 characters.
                sessionLogger.DebugFormat(Messages.LongLog,
                                     e.Data.Length,
                         container.MessageType, (e.Data.Length < 200) ? e.Data : e.Data.Substring(0, 200));

                // Only post-request containers are handled; any other message type is logged and
                // dropped.
                if (container.MessageType == Messages.ContainerRequestWithPost)
                {
                    handleRequestWithPostData(container.JsonPayLoad);
                }
                else
                {
                    sessionLogger.WarnFormat(Messages.UnknownContainer, container.MessageType);
                }
            }
            catch (Exception ex)
            {
                sessionLogger.WarnFormat(Messages.InvalidJson, ex.Message);
            }
        }

        /// <summary>
        /// Passes a post request of the server to the registered handlers and sends their answer back.
        /// </summary>
        /// <param name="jsonPayLoad"></param>
        private void handleRequestWithPostData(string jsonPayLoad)
        {
            // Stays false for the 400 and 500 fallbacks, so the reply log shows whether a handler
            // answered. A payload that fails to parse throws on the next line, before the try, and
            // ends in OnMessage's catch with no reply.
            bool showLogMessage = false;
            // parse the payload to our container.
            WebSocketProxyPostRequestContainer request = JsonConvert.DeserializeObject<WebSocketProxyPostRequestContainer>(jsonPayLoad);
            WebSocketProxyM2MPostAnswerContainer container = null;
            // The reply reuses the request's message type.
            WebSocketTransferContainer transferContainer = new WebSocketTransferContainer() { MessageType = Messages.ContainerRequestWithPost };

            // This path is logged when the request is null; otherwise request.path replaces it.
            string path = Messages.DefaultPath;

            try
            {
                // An empty or literal null payload deserializes to null and is answered with
                // status 400.
                if (request == null)
                {
                    container = new WebSocketProxyM2MPostAnswerContainer { httpCode = 400 };
                    sessionLogger.Warn(Messages.PostEmpty);
                    
                }
                else
                {
                    path = request.path;
                    // With no handler registered this also yields null, which the next check turns
                    // into a 500 answer.
                    container = requestHandlers?.Invoke(request);
                    if (container == null)
                    {
                        // Throwing sends both a null answer and any handler exception into the
                        // same 500 fallback.
                        throw new Exception(Messages.M2MNull);
                    }

                    showLogMessage = true;
                }
            }
            catch (Exception ex)
            {
                sessionLogger.WarnFormat(Messages.PostError, ex.Message);
                container = new WebSocketProxyM2MPostAnswerContainer { httpCode = 500 };
            }

            // Once the payload has parsed, the answer is the handler's result, 400 or 500.
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(container);

            // The socket may have closed while the handler ran; in that case the answer is dropped
            // with a warning.
            if (IsConnected())
            {
                SendText(JsonConvert.SerializeObject(transferContainer));
                sessionLogger.DebugFormat(Messages.PostReplyLog, showLogMessage ? Messages.Replied : Messages.NotReplied, path);
            }
            else
            {
                sessionLogger.Warn(Messages.PostNoAnswer);
            }
        }

        private void PrepareTimer()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Dispose();
            }

            // 70000 ms is 70 s, repeating by default, with Elapsed on a thread-pool thread.
            _checkTimer = new System.Timers.Timer(70000);
            _checkTimer.Elapsed += OnCheckTimerEvent;
            _checkTimer.Enabled = true;
        }

        /// <summary>
        /// Send answers from client -> server. Thread safe.
        /// </summary>
        public void SendText(string json)
        {
            lock (_syncObject)
            {
                // Requires a socket from Connect; after Dispose the field is null.
                socket.Send(json);
            }
        }

        public void SendBytes(byte[] raw)
        {
            lock (_syncObject)
            {
                // Uses the same lock as SendText, so text and binary sends never interleave.
                socket.Send(raw);
            }
        }

        public void Dispose()
        {
            // The null check makes repeated calls harmless; clearing the field makes IsConnected
            // false.
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        protected void WriteLog(LogData data, string str)
        {
            if (data != null)
            {
                // Adds a prefix to library output and maps its levels onto log4net. Trace and
                // Debug fall through to Debug.
                string message = Messages.Lib + data.Message;
                switch (data.Level)
                {
                    case LogLevel.Info:
                        sessionLogger.Info(message);
                        break;
                    case LogLevel.Warn:
                        sessionLogger.Warn(message);
                        break;
                    case LogLevel.Error:
                        sessionLogger.Error(message);
                        break;
                    case LogLevel.Fatal:
                        sessionLogger.Fatal(message);
                        break;
                    default:
                        sessionLogger.Debug(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared by all instances and used by every logging call above.
        /// </summary>
        protected static readonly ILog sessionLogger = LogManager.GetLogger(Messages.ClassName);

        private void WebsocketErrors(object sender, ErrorEventArgs e)
        {
            // Socket errors are not thrown; only their message text is queued as a TextPacket.
            messageSink.Enqueue(new TextPacket(e.Message));
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Shows in the log only when Connect raised the socket's log level to Trace.
            socket.Log.Debug(string.Format(Messages.Certificate, certificate.Issuer, certificate.Subject));
            // The certificate is accepted only when no SSL policy error is reported.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Runs after 70 s of silence. The first tick that finds the socket dead marks it closed
        /// and closes it; a later tick that still sees isConnected and isClosed gives up and
        /// reports the failure.
        /// </summary>
        private void OnCheckTimerEvent(object sender, ElapsedEventArgs e)
        {
            if (isConnected)
            {
                // Only reached when no close event has run since isClosed was set, because
                // ClosedHandler clears isConnected.
                if (isClosed)
                {
                    isConnected = false;
                    _checkTimer?.Dispose();
                    _checkTimer = null;

                    sessionLogger.Warn(Messages.CheckUnexpClosed);

                    // Posts a ChannelPacket with code 0 and wasClean false, not the CloseMessage
                    // that ClosedHandler uses.
                    messageSink.Enqueue(new ChannelPacket(Messages.CheckOnServerError, 0, false));
                    return;
                }

                if (socket != null)
                {
                    if (!socket.IsAlive)
                    {
                        sessionLogger.Warn(Messages.CheckUnexpDisconnect);

                        this.isClosed = true;
                        socket.Close();
                        return;
                    }

                    // The socket is still alive, so the countdown restarts.
                    _checkTimer.Stop();
                    _checkTimer.Start();
                }
            }
            else
            {
                // With no live connection there is nothing to watch, so the watchdog removes
                // itself.
                sessionLogger.Warn(Messages.ServerWithoutCheck);
                _checkTimer?.Dispose();
                _checkTimer = null;
            }
        }
    }
}
