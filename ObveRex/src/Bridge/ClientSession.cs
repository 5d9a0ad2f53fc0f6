using System;
using System.Collections.Generic;
using log4net;
using ObveRex.DAOs;
using Resources.Strings;
using WebSocketSharp.Net;

namespace Bridge
{
    /// <summary>
    /// One browser attached to an app: what the browser sends goes to the app with the browser's
    /// id and role, what the app answers to that id (or to all) comes back through the handler.
    /// </summary>
    internal class ClientSession
    {
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot029());

        /// <summary>
        /// sends a message to the browser (clientId: the relay's id of the browser, or null)
        /// </summary>
        internal delegate void MessageHandler(string message, string clientId);

        private readonly MessageHandler handler;
        private readonly string id = Guid.NewGuid().ToString();
        private string clientId;
        private string project;
        private WebSocketSession service;

        public ClientSession(MessageHandler handler)
        {
            this.handler = handler;
        }

        public string Id()
        {
            return id;
        }

        /// <summary>
        /// attaches the browser to the app named by the path's first segment, if it has a session
        /// </summary>
        public void Attach(string path, CookieCollection cookies, string clientId)
        {
            this.clientId = clientId;
            WebHost host = WebHost.GetInstance();
            string name = RequestHelper.NormalizeRootPath(path);
            WebSocketSession app = host.FindService(name);
            // GetSessionOperatorId answers the role, GetSessionRoleId the operator id (SessionManager)
            int role = host.GetSessionOperatorId(cookies);
            if (app == null || role < 0)
            {
                Logger.WarnFormat(StringTable.StringSlot031(), id, path);
                return;
            }
            project = name;
            service = app;
            host.AddSession(project, this);
            service.SendContainer(StringTable.StringSlot002(), new ApplicationNotificationContainer
            {
                Notification = StringTable.StringSlot009(),
                Param = id,
                UserID = host.GetSessionRoleId(cookies),
                IsGuest = host.HasSessionCookie(cookies)
            });
            Logger.DebugFormat(StringTable.StringSlot032(), id, project);
        }

        /// <summary>
        /// a message of the browser to the app
        /// </summary>
        public void HandleClientRequest(string data, List<KeyValue> headers, CookieCollection cookies)
        {
            if (service == null || WebHost.GetInstance().FindService(project) != service)
            {
                Logger.WarnFormat(StringTable.StringSlot034(), id, project);
                return;
            }
            service.SendContainer(StringTable.StringSlot003(), new WebSocketMessageRequestContainer
            {
                JsonData = data,
                Originator = id,
                OperatorRoleId = WebHost.GetInstance().GetSessionOperatorId(cookies)
            });
        }

        /// <summary>
        /// a message of the app to the browser
        /// </summary>
        public void Send(string message)
        {
            handler(message, clientId);
        }

        public void Close()
        {
            if (service == null)
            {
                return;
            }
            WebHost.GetInstance().RemoveSession(project, this);
            service.SendContainer(StringTable.StringSlot002(), new ApplicationNotificationContainer { Notification = StringTable.StringSlot010(), Param = id });
            Logger.DebugFormat(StringTable.StringSlot033(), id, project);
            service = null;
        }
    }
}
