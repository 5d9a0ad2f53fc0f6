using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using ObveRex.DAOs;
using Resources.Strings;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Bridge
{
    /// <summary>
    /// One app (the parking service's websocket client) connected to the app server. It registers
    /// itself at the front end under "/" + the serial the app announces, answers the front end's
    /// requests for the app's web files, and relays messages between the app and its browsers.
    /// </summary>
    internal class WebSocketSession : WebSocketBehavior
    {
        /// <summary>
        /// Logger named "WebSocketSession" (slot 013).
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot013());

        /// <summary>
        /// the app's client closes the link after 70 s without a frame, so it is pinged more often
        /// </summary>
        private const int PingInterval = 30000;

        /// <summary>
        /// Ten seconds. A request that waits longer gets 504. The lock holds other requests to this
        /// app for up to this long.
        /// </summary>
        private const int ReplyTimeout = 10000;

        /// <summary>
        /// Null until the app's first init notification. Until then log lines show no name, and
        /// OnClose does not unregister.
        /// </summary>
        private string name;
        /// <summary>
        /// Set again by every init notification, so a plain init after a proxy init clears it.
        /// </summary>
        private bool hidden;
        private Timer pingTimer;

        // one request to the app at a time: its answers carry no request id
        private readonly object requestLock = new object();
        private readonly AutoResetEvent replyReceived = new AutoResetEvent(false);
        private string awaitedType;
        /// <summary>
        /// Written by OnMessage on the socket's thread, read by Request after replyReceived is set.
        /// </summary>
        private WebSocketReplyContainer reply;

        public WebSocketSession() : base()
        {
            // Takes the shared static setting from WebSocketSession2, so both kinds of socket
            // follow one switch.
            IgnoreExtensions = WebSocketSession2.GetIgnoreExtensions();
        }

        /// <summary>
        /// the name under which the app is registered at the front end
        /// </summary>
        public string SessionKey()
        {
            return name;
        }

        /// <summary>
        /// true: not offered to browsers (a machine-to-machine app)
        /// </summary>
        public bool A()
        {
            return hidden;
        }

        /// <summary>
        /// asks the app for one of its web files
        /// </summary>
        public WebSocketReply SendRequest(string path, List<KeyValue> q, int role)
        {
            return Request(StringTable.StringSlot004(), path, q, role);
        }

        /// <summary>
        /// a form posted to the app
        /// </summary>
        public WebSocketReply SendTypedRequest(string path, List<KeyValue> form, int role)
        {
            return Request(StringTable.StringSlot012(), path, form, role);
        }

        private WebSocketReply Request(string type, string path, List<KeyValue> parameters, int role)
        {
            // parameters must not be null. Each pair becomes a two-element array [key, value].
            List<string[]> keyValues = new List<string[]>();
            foreach (KeyValue kv in parameters)
            {
                keyValues.Add(new string[] { kv.key, kv.value });
            }
            // Each request carries the browser's role, so the app can answer differently per role.
            WebSocketRequestContainer request = new WebSocketRequestContainer { Path = path, KeyValueParams = keyValues, OperatorLevel = role };

            lock (requestLock)
            {
                // Cleared before sending, so if the app does not answer, this request gets 504 and
                // not an older answer.
                reply = null;
                awaitedType = type;
                // An AutoResetEvent stays signalled if it was set with no waiter. Resetting it
                // stops an earlier, late answer from releasing this wait at once.
                replyReceived.Reset();
                SendContainer(type, request);
                // reply can also be null when the app's reply payload deserializes to null. That
                // is treated like a timeout.
                if (!replyReceived.WaitOne(ReplyTimeout) || reply == null)
                {
                    Logger.WarnFormat(StringTable.StringSlot021(), name, path, ReplyTimeout);
                    return new WebSocketReply { HttpStatus = 504 };
                }
                // Status and MIME type are copied even when there is no body. Payload then stays
                // unset.
                WebSocketReply answer = new WebSocketReply { HttpStatus = reply.HttpStatus, MimeType = reply.MimeType };
                if (!string.IsNullOrEmpty(reply.JsonPayload))
                {
                    // The payload is a JSON string holding base64. For example "\"aGk=\"" becomes
                    // the two bytes of "hi".
                    answer.Payload = Convert.FromBase64String(JsonConvert.DeserializeObject<string>(reply.JsonPayload));
                }
                return answer;
            }
        }

        /// <summary>
        /// sends one container to the app
        /// </summary>
        internal void SendContainer(string type, object payload)
        {
            // Serialized twice: the payload goes into JsonPayLoad as a JSON string, then the whole
            // container is serialized. The app must parse both layers.
            WebSocketTransferContainer container = new WebSocketTransferContainer { MessageType = type, JsonPayLoad = JsonConvert.SerializeObject(payload) };
            try
            {
                Send(JsonConvert.SerializeObject(container));
            }
            catch (Exception ex)
            {
                // Send failures are only logged. A waiting Request then runs into its timeout.
                Logger.ErrorFormat(StringTable.StringSlot026(), name, ex.Message);
            }
        }

        protected override void OnOpen()
        {
            Logger.InfoFormat(StringTable.StringSlot014(), ID, Context.UserEndPoint);
            // First ping 30 s after opening, then every 30 s, on a thread-pool thread.
            pingTimer = new Timer(state => Context.WebSocket.Ping(), null, PingInterval, PingInterval);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsPing)
            {
                return;
            }
            WebSocketTransferContainer container;
            try
            {
                // An unreadable frame is logged and dropped. The connection stays open.
                container = JsonConvert.DeserializeObject<WebSocketTransferContainer>(e.Data);
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(StringTable.StringSlot020(), name, ex.Message);
                return;
            }
            string type = container.MessageType;
            if (type == StringTable.StringSlot002())
            {
                HandleNotification(JsonConvert.DeserializeObject<ApplicationNotificationContainer>(container.JsonPayLoad));
            }
            else if (type == StringTable.StringSlot003())
            {
                WebSocketMessageAnswerContainer answer = JsonConvert.DeserializeObject<WebSocketMessageAnswerContainer>(container.JsonPayLoad);
                // With no originator the answer goes to every browser attached under this app's
                // name.
                if (string.IsNullOrEmpty(answer.Originator))
                {
                    foreach (ClientSession session in WebHost.GetInstance().EnumerateSessions(name))
                    {
                        if (session != null)
                        {
                            session.Send(answer.JsonData);
                        }
                    }
                }
                else
                {
                    ClientSession session = WebHost.GetInstance().FindSession(name, answer.Originator);
                    if (session != null)
                    {
                        session.Send(answer.JsonData);
                    }
                    else
                    {
                        Logger.WarnFormat(StringTable.StringSlot022(), name, answer.Originator);
                    }
                }
            }
            else if (type == awaitedType)
            {
                // Checked after the notification and message types, so a request type equal to one
                // of them would never be treated as a reply.
                reply = JsonConvert.DeserializeObject<WebSocketReplyContainer>(container.JsonPayLoad);
                replyReceived.Set();
            }
            else
            {
                Logger.WarnFormat(StringTable.StringSlot019(), name, type);
            }
        }

        private void HandleNotification(ApplicationNotificationContainer notification)
        {
            string kind = notification.Notification;
            // Both init kinds register the app. Only the proxy init marks it hidden.
            if (kind == StringTable.StringSlot006() || kind == StringTable.StringSlot011())
            {
                // the app's serial (or the proxy id of a machine-to-machine app) names it
                hidden = kind == StringTable.StringSlot011();
                // Registered under the normalized form, so SessionKey returns that form and not
                // the raw Param.
                name = RequestHelper.NormalizeRoutePath(notification.Param);
                WebHost.GetInstance().RegisterService(name, this);
                Logger.InfoFormat(StringTable.StringSlot018(), ID, name);
            }
            else if (kind == StringTable.StringSlot007())
            {
                Logger.InfoFormat(StringTable.StringSlot023(), name, notification.Param);
            }
            else if (kind == StringTable.StringSlot008())
            {
                Logger.InfoFormat(StringTable.StringSlot024(), name, notification.Param);
            }
            else
            {
                Logger.WarnFormat(StringTable.StringSlot025(), name, kind);
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            Logger.InfoFormat(StringTable.StringSlot017(), name, e.Reason);
            // Null if OnOpen never ran for this connection.
            if (pingTimer != null)
            {
                pingTimer.Dispose();
            }
            // Unregisters only if the registry still maps the name to this instance. A newer
            // connection under the same name keeps its entry.
            if (name != null && WebHost.GetInstance().FindService(name) == this)
            {
                WebHost.GetInstance().UnregisterService(this);
            }
        }

        protected override void OnError(ErrorEventArgs e)
        {
            Logger.ErrorFormat(StringTable.StringSlot026(), name, e.Message);
        }
    }
}
