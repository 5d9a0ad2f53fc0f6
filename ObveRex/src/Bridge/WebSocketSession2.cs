/*
 * Binds each WebSocketSharp connection to its own ClientSession. The constructor creates that
 * session with SendReply as its outgoing callback. OnOpen attaches it using the request path and
 * cookies, OnMessage passes each text frame together with query-string pairs and cookies, and
 * OnClose closes it. The static ignoreExtensions value is copied into every new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using a;
using ObveRex.DAOs;
using WebSocketSharp.Net;
using log4net;
using WebSocketSharp;
using WebSocketSharp.Server;
using Newtonsoft.Json;
using Resources.Strings;
using System.Net.Security;

namespace Bridge
{
    internal class WebSocketSession2 : WebSocketBehavior
    {
        private ClientSession session;
        
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot136());
        
        /// <summary>
        /// Shared by all instances but read only in the constructor, so a change affects only
        /// connections created afterwards.
        /// </summary>
        private static bool ignoreExtensions;
        public static Boolean GetIgnoreExtensions() => ignoreExtensions;
        public static void SetIgnoreExtensions(Boolean value) => ignoreExtensions = value;
        /// <summary>
        ///     Initializes a new instance of the <see cref="WebSocketSession2" /> class.
        /// </summary>
        public WebSocketSession2() : base()
        {
            // With this off, pings are not raised as messages. The IsPing check in OnMessage
            // covers the case where it is switched on.
            EmitOnPing = false; // send automatically the ping response
            IgnoreExtensions = WebSocketSession2.GetIgnoreExtensions();
            session = new ClientSession(SendReply);
        }

        private void SendReply(string message, string clientName)
        {
            // Messages longer than 180 characters are logged as their first 180 characters plus
            // the slot-132 marker. The full text is still sent.
            Logger.DebugFormat(StringTable.StringSlot131(), message.Length > 180 ? message.Substring(0, 180) + StringTable.StringSlot132() : message);
            Send(message);
        }

        // On Error Event : Called whenever a WebSocket has an error.
        protected override void OnError(ErrorEventArgs e)
        {
            Logger.Error(string.Format(StringTable.StringSlot133(), e.Message, e.Exception));
        }

        // On Message Event: Called whenever this WebSocket receives a message from the client.
        protected override void OnMessage(MessageEventArgs e)
        {
            // Pings return silently and binary frames are warned about and dropped, so only text
            // reaches the session.
            if (e.IsPing)
            {
                return;
            }
            if (e.IsBinary)
            {
                Logger.Warn(StringTable.StringSlot134());
                return;
            }
            // The query-string pairs, not the HTTP headers, are passed as the headers list.
            List<KeyValue> headers = RequestHelper.ToKeyValues(Context.QueryString);
            session.HandleClientRequest(e.Data, headers, Context.CookieCollection);
            
            // Bit 4 of DebugFlags records a trace entry after each handled text message.
            if ((RequestHelper.DebugFlags & 4) == 4)
            {
                TraceLog.Record(StringTable.StringSlot135());
            }
        }

        // On Open Event: Called whenever a WebSocket connection is opened.
        protected override void OnOpen()
        {
            // LocalPath excludes the query string, so only the path is used for Attach.
            string qq = Context.RequestUri.LocalPath;
            session.Attach(qq, Context.CookieCollection, null);

            // Bit 8 turns on trace logging for this connection only, after the session has been
            // attached.
            if ((RequestHelper.DebugFlags & 8) == 8)
            {
                Log.Level = LogLevel.Trace;
                Log.Output = OnLogEntry;
            }
        }
        
        // On Closing Event : Called whenever a WebSocket connection is closed.
        protected override void OnClose(CloseEventArgs e)
        {
            session.Close();
        }

        /// <summary>
        /// Uses the same level mapping and prefix as WebServerHost.OnLogEntry, but writes to this
        /// class's logger.
        /// </summary>
        private void OnLogEntry(LogData entry, string text) {
            if (entry != null) {
                string line = StringTable.StringSlot056() + entry.Message;
                switch (entry.Level) {
                    case LogLevel.Info:
                        Logger.Info(line); break;
                    case LogLevel.Warn:
                        Logger.Warn(line); break;
                    case LogLevel.Error:
                        Logger.Error(line); break;
                    case LogLevel.Fatal:
                        Logger.Fatal(line); break;
                    default:
                        Logger.Debug(line);
                        break;
                }
            }
        }
    }
}
