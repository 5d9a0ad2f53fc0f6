/*
 * Abstract websocket client that builds a URL from stored settings, opens a WebSocketSharp socket
 * and routes its events either into a shared event queue or to handlers that subclasses assign. A
 * subclass calls ConfigureConnection and sets openHandler and messageHandler; Connect then wires
 * the socket callbacks, applies credentials and TLS 1.2 when configured, and starts a 70 second
 * watchdog once the socket is alive. Every received frame, pings included, restarts the watchdog,
 * and only non-ping frames reach messageHandler. When the watchdog fires it closes a socket that
 * is no longer alive. Close and error events become packets on messageSink, and sends share one
 * lock.
 */
using System;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using App.Contracts;
using at;
using B;
using log4net;
using WebSocketSharp;

namespace ClientPackets
{
    /// <summary>
    /// Websocket connection to the side of the LorvaVik websocket server. This is a duplex communication way, where server is able
    /// to send requests to the client. The client is normally not able to do this - he only can get questions (in a very broad way).
    /// 
    /// Follow the steps:
    /// 
    /// 1) create an instace of a derived class and pass the configuration and an actionable to it
    /// 
    /// 2) call the connect method.
    /// </summary>
    public abstract class WebSocketClientBase : IDisposable
    {
        /// <summary>
        /// Bit flags tested against loggingFlags: bit 0, bit 16 and bit 17. They combine freely,
        /// e.g. 65537 enables both operation and connection logging.
        /// </summary>
        protected const int LOG_OPERATIONS = 1;
        protected const int LOG_WEBSOCKET_CONNECTION = 65536;
        protected const int LOG_CONTAINER_CONTENT = 131072;

        protected static readonly ILog logger = LogManager.GetLogger(Messages.ClassName);

        /// <summary>
        /// Receives close, error and subclass events. It is set once by the constructor and used by
        /// subclasses too.
        /// </summary>
        protected EventQueue<QueuedEvent> messageSink;

        //-----------------------------
        // configurable items
        //-----------------------------
        private string serverAddress;

        private int port;
        private bool useSecureConnection;

        private string username;
        private string password;
        private bool needsAuthentication;
        private string path;

        /// <summary>
        /// Assigned by subclasses and read when the socket raises its open and message events, so a
        /// null handler just skips the call.
        /// </summary>
        protected EventHandler openHandler;
        protected EventHandler<MessageEventArgs> messageHandler;

        protected WebSocketSharp.WebSocket socket;

        /// <summary>
        /// Mask checked against the LOG_ constants. It stays 0, with all optional logging off,
        /// unless a subclass assigns it.
        /// </summary>
        protected int loggingFlags;

        /// <summary>
        /// Volatile because the watchdog's Elapsed callback and the socket callbacks read and write
        /// it from other threads than the caller of Connect.
        /// </summary>
        private volatile bool isConnected = false;
        /// <summary>
        /// Set true only by the watchdog when it finds the socket dead; Connect resets it to false.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// Watchdog created by PrepareTimer. It is null before a successful connect and after a
        /// close or a failed check.
        /// </summary>
        private System.Timers.Timer _checkTimer;

        /// <summary>
        /// Single lock object so SendText and SendBytes never overlap on the socket.
        /// </summary>
        private object _syncObject = new object();

        public WebSocketClientBase(EventQueue<QueuedEvent> actionable)
        {
            this.path = Messages.WebSocketPath;
            this.messageSink = actionable;
        }

        protected void ConfigureConnection(string serverAddress, int port, bool useSecureConnection, string username, string password)
        {
            this.serverAddress = serverAddress;
            this.port = port;
            this.useSecureConnection = useSecureConnection;
            this.username = username;
            this.password = password;

            // Only a null username turns authentication off; an empty string still sends
            // credentials.
            this.needsAuthentication = this.username != null;
        }

        public bool IsConnected()
        {
            // True only if a socket exists, Connect saw it alive, and the watchdog has not marked
            // it closed.
            return socket != null && isConnected == true && this.isClosed == false;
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

            // Library tracing goes through WriteLog only when the connection-logging bit is set.
            if ((loggingFlags & LOG_WEBSOCKET_CONNECTION) == LOG_WEBSOCKET_CONNECTION)
            { 
                socket.Log.Level = WebSocketSharp.LogLevel.Trace;
                socket.Log.Output = WriteLog;
            }

            if(needsAuthentication)
            {
                // The false argument disables preemptive authentication, so WebSocketSharp sends
                // the credentials only after the server asks for them.
                socket.SetCredentials(username, password, false);
            }
            
            socket.OnOpen += OpenConnection;
            socket.OnError += WebsocketErrors;
            socket.OnClose += ClosedHandler;
            socket.OnMessage += MessageReceivedHandler;
            // Pings are raised as OnMessage events, which lets them restart the watchdog in
            // MessageReceivedHandler.
            socket.EmitOnPing = true;

         
            if(this.useSecureConnection)
            {
                // Only TLS 1.2 is enabled, and ValidateServerCertificate decides whether the
                // certificate is accepted.
                socket.SslConfiguration.EnabledSslProtocols =  SslProtocols.Tls12;
                socket.SslConfiguration.ServerCertificateValidationCallback = ValidateServerCertificate;
            }

            // Connect blocks until the handshake finishes or fails, so IsAlive shows the outcome
            // right after it.
            socket.Connect();

            if (socket.IsAlive)
            {
                logger.Info(Messages.Connected);
                isConnected = true;
                // The timer starts only on success. A failed connect returns false and leaves
                // isConnected unchanged, with no timer.
                PrepareTimer();
                return true;
            }
            
            logger.Warn(Messages.ConnectionError);
            return false;
        }


        private void ClosedHandler(object sender, CloseEventArgs e)
        {
            // Runs on the socket's close event. It marks the link down and drops the watchdog so
            // it does not tick on a closed socket, then posts the close details to the queue.
            isConnected = false;

            if (_checkTimer != null)
            {
                _checkTimer.Dispose();
                _checkTimer = null;
            }

            isClosed = false;

            messageSink.Enqueue(new ChannelPacket(e.Reason, e.Code, e.WasClean));
        }


        /// <summary>
        /// Handling incoming messages.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageReceivedHandler(object sender, MessageEventArgs e)
        {
            // Any frame, ping or data, proves the link is alive, so the 70 second countdown
            // restarts from zero.
            if(_checkTimer != null)
            {
                _checkTimer.Stop();
                _checkTimer.Start();
                if ((loggingFlags & LOG_WEBSOCKET_CONNECTION) == LOG_WEBSOCKET_CONNECTION)
                {
                    logger.DebugFormat(Messages.TimerReset, e.IsPing ? Messages.TimerResetPing : Messages.TimerResetMessage);   
                }
            }
            else
            {
                // A frame arrived while no watchdog exists, e.g. after a close or a failed check
                // removed it, so a new one is started.
                logger.Warn(Messages.ServerWithoutTimer);
                PrepareTimer();
            }

            if (!e.IsPing)
            {
                // Pings only feed the watchdog; data frames go to the subclass handler if one is
                // set.
                messageHandler?.Invoke(sender, e);
            }

        }

        private void PrepareTimer()
        {
            // The previous timer is disposed first so that only one watchdog keeps ticking.
            if(_checkTimer != null)
            {
                _checkTimer.Dispose();
            }

            // 70000 ms is 70 s. System.Timers.Timer repeats by default and raises Elapsed on a
            // thread-pool thread.
            _checkTimer = new System.Timers.Timer(70000);
            _checkTimer.Elapsed += OnCheckTimerEvent;
            _checkTimer.Enabled = true;
        }

        /// <summary>
        /// Send answers from client -> server. Thread safe.
        /// </summary>
        /// <param name="json">The container sent by the server.</param>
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
                // Uses the same lock as SendText, so text and binary sends are serialized against
                // each other.
                socket.Send(raw);
            }
        }


        public void Dispose()
        {
            // The null check makes repeated calls harmless; the field is cleared so that
            // IsConnected turns false.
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
                // Adds a prefix to library output and maps WebSocketSharp levels onto log4net.
                // Trace and Debug both fall through to Debug.
                string message = Messages.Lib + data.Message;
                switch (data.Level)
                {
                    case LogLevel.Info:
                        logger.Info(message);
                        break;
                    case LogLevel.Warn:
                        logger.Warn(message);
                        break;
                    case LogLevel.Error:
                        logger.Error(message);
                        break;
                    case LogLevel.Fatal:
                        logger.Fatal(message);
                        break;
                    default:
                        logger.Debug(message);
                        break;
                }
            }
        }



        //------------------------------------------
        // Some callback functions
        //------------------------------------------


        private void OpenConnection(object sender, EventArgs e)
        {
            // Passes the open event on to the subclass with this client, not the socket, as
            // sender.
            openHandler?.Invoke(this, e);
        }

        private void WebsocketErrors(object sender, ErrorEventArgs e)
        {
            // Socket errors are not thrown here; only their message text is queued as a
            // TextPacket.
            messageSink.Enqueue(new TextPacket(e.Message));
        }


        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The certificate is logged through the socket's own log, which shows debug entries
            // only when Connect raised its level to Trace.
            socket.Log.Debug(string.Format(Messages.Certificate, certificate.Issuer, certificate.Subject));
            // The certificate is accepted only when the platform reports no name, chain or
            // availability error.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Fires after 70 s without traffic. On the first tick that finds the socket dead it sets
        /// isClosed and closes the socket. If a later tick still finds isConnected and isClosed
        /// both true, it stops and posts a ChannelPacket with code 0 and wasClean false.
        /// </summary>
        private void OnCheckTimerEvent(object sender, ElapsedEventArgs e)
        {
            if(isConnected)
            {
                // Only reached when no close event has run since isClosed was set below, because
                // ClosedHandler would have cleared isConnected.
                if (isClosed)
                {
                    isConnected = false;
                    _checkTimer?.Dispose();
                    _checkTimer = null;

                    logger.Warn(Messages.CheckUnexpClosed);

                    messageSink.Enqueue(new ChannelPacket(Messages.CheckOnServerError, 0, false));
                    return;
                }

                if (socket != null)
                {
                    if(!socket.IsAlive)
                    {
                        logger.Warn(Messages.CheckUnexpDisconnect);
                        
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
                logger.Warn(Messages.ServerWithoutCheck);
                _checkTimer?.Dispose();
                _checkTimer = null;
            }
        }
    }
}
