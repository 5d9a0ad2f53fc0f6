/*
 * Concrete client on top of WebSocketClientBase that serves files from a local zip archive and
 * relays application notifications over the websocket. The constructor configures the connection,
 * requires the archive to exist, caches its entry names and installs this class's open and message
 * callbacks in the base. On open it queues a HeartbeatPacket and sends three notifications in a
 * fixed order: serial-number init, the init object from a registered provider or a default, and
 * the executable's version. Incoming frames are dispatched by message type: file questions are
 * answered from the archive with a status and a MIME type, and class questions get 400. Message
 * requests and server authentication notices become queued packets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Contracts;
using at;
using B;
using LorvaVikWebSocketClientHandling.DAOs;
using Newtonsoft.Json;
using System.Windows.Forms;
using WebSocketSharp;

namespace ClientPackets
{
    /// <summary>
    /// Provider of the init object; its result is serialized and sent once for each opened
    /// connection.
    /// </summary>
    public delegate T PrepareInitialization<T>() where T : InitializationData;

    /// <summary>
    /// T fixes the concrete init object type. Without a provider, a plain InitializationData is
    /// converted to T.
    /// </summary>
    public class ProxyWebSocketClient<T> : WebSocketClientBase where T: InitializationData
    {
        #region Variables and Events defintion

        private string _serialNumber;
        private string _webAppPath;
        private bool _isServerless;

        /// <summary>
        /// Snapshot of the archive's entry names taken once in the constructor; file questions are
        /// checked against it before any read.
        /// </summary>
        private List<string> _fileList;

        //-----------------------------
        // zipped file container
        //-----------------------------
        private ZipArchiveReader _container;

        /// <summary>
        /// Multicast: when several providers are registered, all run and only the last result is
        /// used.
        /// </summary>
        private event PrepareInitialization<T> _initializationProviders;
        #endregion

        /// <summary>
        /// Registers a provider for the custom init object.
        /// </summary>
        public void AddInitializationHandler(PrepareInitialization<T> handler)
        {
            _initializationProviders += handler;
        }

        public void RemoveInitializationHandler(PrepareInitialization<T> handler)
        {
            _initializationProviders -= handler;
        }


        /// <summary>
        /// A) default constructor for web server handling.
        /// </summary>
        /// <param name="config">The configuration class</param>
        /// <param name="actionable">Results and events are sent via actionable</param>
        /// <param name="isServerless">Stored option of the connection</param>
        public ProxyWebSocketClient(IServerEndpoint config, EventQueue<QueuedEvent> actionable, bool isServerless) : base(actionable)
        {
            ConfigureConnection(config.getServerAddress(), config.getServerPort(), config.useSecure(), config.getUsername(), config.getPassword());

            this._webAppPath = config.getWebAppPath();
            this._serialNumber = config.getSerialNumber();
            this._isServerless = isServerless;

            // These replace the base's null handlers; the base reads them when the socket raises
            // its open and message events.
            openHandler = OpenConnection;
            messageHandler = OnMessage;

            // The debug mode bits become loggingFlags, which drive the LOG_ checks here and in the
            // base.
            this.loggingFlags = config.getDebugMode();

            // Setup internal file communication
            this._container = new ZipArchiveReader(this._webAppPath + Messages.WebAppPath);

            // A missing archive aborts construction with an exception, so no instance exists
            // without its archive.
            if (!this._container.ArchiveExists())
            {
                throw new Exception(Messages.ContainerMissing);
            }

            //Load all filenames from zip-file
            this._fileList = this._container.ListEntries();
            logger.Info(Messages.ServerInit);
        }

        public void SendMessageAnswer(WebSocketMessageAnswerContainer bean)
        {
            WebSocketTransferContainer container = new WebSocketTransferContainer();
            container.MessageType = Messages.WebSocketMessage;
            // The answer is serialized into the payload, and the container is serialized again
            // when sent.
            container.JsonPayLoad = JsonConvert.SerializeObject(bean);

            if(IsConnected())
            {
                // The full container is logged only when the container-content bit (bit 17) is
                // set.
                if((loggingFlags & LOG_CONTAINER_CONTENT) == LOG_CONTAINER_CONTENT)
                {
                    logger.Debug(Messages.SendContainer + JsonConvert.SerializeObject(container));
                }

                { 
                    try
                    { 
                        // Send failures are logged, not rethrown, so the caller gets no signal of
                        // them.
                        base.SendText(JsonConvert.SerializeObject(container));
                    }
                    catch (Exception e)
                    {
                        logger.ErrorFormat(Messages.QuestionSend, e);
                    }
                } 
            }
            else
            {
                // Not connected: nothing is sent, and the queue gets a ChannelPacket with code 0
                // and wasClean false instead.
                logger.Warn(Messages.MessageNoAnswer);

                messageSink.Enqueue(new ChannelPacket(Messages.ProxyError, 0, false));
            }
        }

        private void OpenConnection(object sender, EventArgs e)
        {
            // The queue is told first, then three notifications go out in this order, each sent
            // directly on the socket without the send lock.
            messageSink.Enqueue(new HeartbeatPacket());
            sendInitMessage();
            sendInitialization();
            sendAppVersion();
        }

        /// <summary>
        /// After handshake is done and websocket is upgraded send an init message containing the serial number.
        /// 
        /// Later this message will be detected by the server and assign these two websockets (old and this) together.
        /// </summary>
        private void sendInitMessage()
        {
            ApplicationNotificationContainer notification = new ApplicationNotificationContainer();
            notification.Notification = Messages.NotificationInit;
            // The serial number from the configuration is the notification's parameter.
            notification.Param = this._serialNumber;

            WebSocketTransferContainer transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.ApplicationNotification;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(notification);

            string transferContainerJson = JsonConvert.SerializeObject(transferContainer);

            logger.InfoFormat(Messages.IDSending, this._serialNumber, transferContainerJson);
            this.socket.Send(transferContainerJson);
        }

        /// <summary>
        /// Sends the custom init object to the server.
        /// </summary>
        private void sendInitialization()
        {
            // A provider must return a non-null object, because ToString is called on it below.
            T initializationContainer = GetInitializationContainer();

            ApplicationNotificationContainer notification = new ApplicationNotificationContainer();
            notification.Notification = Messages.NotificationInitialization;
            // The init object is serialized into Param, Param's notification into the payload, and
            // the container on send, giving JSON nested two levels deep as strings.
            notification.Param = JsonConvert.SerializeObject(initializationContainer);

            WebSocketTransferContainer transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.ApplicationNotification;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(notification);

            logger.InfoFormat(Messages.InitObject, initializationContainer.ToString());
            socket.Send(JsonConvert.SerializeObject(transferContainer));
        }

        /// <summary>
        /// If no provider is registered, the default is used as T, or copied into a new T via JSON
        /// when T is a subclass of InitializationData.
        /// </summary>
        private T GetInitializationContainer()
        {
            if (this._initializationProviders != null)
            {
                // With several providers registered, the multicast call runs all of them and
                // returns the last result.
                return this._initializationProviders();
            }

            InitializationData defaults = GetDefaultInitializationContainer();
            // When T is InitializationData itself, the as-cast succeeds. For a subclass it yields
            // null, so the defaults round-trip through JSON into a new T whose extra members keep
            // their default values.
            return (defaults as T) ?? JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(defaults));
        }

        /// <summary>
        /// Default init object, used when no provider is registered.
        /// </summary>
        /// <returns></returns>
        private InitializationData GetDefaultInitializationContainer()
        {
            return new InitializationData();
        }

        private void sendAppVersion()
        {
            string myVersionStr = Assembly.LoadFile(Application.ExecutablePath).GetName().Version.ToString();

            // The serial field is a fixed value from Messages, not _serialNumber.
            string serial = Messages.LorvaVikSerialBlank;
            

            ApplicationNotificationContainer notification = new ApplicationNotificationContainer();
            notification.Notification = Messages.VersionInit;
            notification.Param = myVersionStr + Messages.InitSep + serial;

            WebSocketTransferContainer transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.ApplicationNotification;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(notification);

            logger.InfoFormat(Messages.InitVersion, notification.Param);
            this.socket.Send(JsonConvert.SerializeObject(transferContainer));
        }

        private void OnMessage(object sender, MessageEventArgs e)
        {
            if (e.IsPing)
                return;

            try
            {
                // Parse errors, a null container and exceptions escaping the handlers all end in
                // the catch and are only logged.
                WebSocketTransferContainer container = JsonConvert.DeserializeObject<WebSocketTransferContainer>(e.Data);

                if((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
                {
                    // Logs at most the first 200 characters, e.g. a 350-character frame logs 350
                    // and characters 0 to 199.
                    logger.DebugFormat(Messages.LongLog,
                                         e.Data.Length,
                             container.MessageType, (e.Data.Length < 200) ? e.Data : e.Data.Substring(0,200));
                }

                string messageType = container.MessageType;
                // Dispatch compares the message type by exact string equality; unknown types are
                // logged and ignored.
                if (messageType == Messages.NotificationQuestion)
                {
                    handleWebsiteQuestion(container.JsonPayLoad);
                }
                else if (messageType == Messages.ContainerRequestClientApplicationWebsiteClass)
                {
                    handleClassQuestion(container.JsonPayLoad);
                }
                else if (messageType == Messages.WebSocketMessage)
                {
                    handleWebSocketRequestCommand(container.JsonPayLoad);
                }
                else if (messageType == Messages.ApplicationNotification)
                {
                    handleApplicationNotification(container.JsonPayLoad);
                }
                else
                {
                    logger.WarnFormat(Messages.UnknownContainer, container.MessageType);
                }
            }
            catch (Exception ex)
            {
                logger.WarnFormat(Messages.InvalidJson, ex.Message);
            }
        }

        private void handleWebsiteQuestion(string jsonPayLoad)
        {
            // A payload that fails to parse throws here, before the try, and is handled by
            // OnMessage's catch with no reply.
            WebSocketRequestContainer request = JsonConvert.DeserializeObject<WebSocketRequestContainer>(jsonPayLoad);

            WebSocketReplyContainer container = new WebSocketReplyContainer();
            string path = Messages.DefaultPath;

            WebSocketTransferContainer transferContainer;

            try
            {
                if(request == null)
                {
                    container.HttpStatus = 400;
                    logger.Warn(Messages.EmptyWebsiteQuestion);
                }
                else
                {
                    // Leading slashes are removed so that request paths match archive entry names,
                    // e.g. /lib/index.js becomes lib/index.js. A null Path throws and ends as 400
                    // in the catch.
                    path = request.Path.TrimStart('/');
                    // Starts at 404 and becomes 200 only when the entry is listed and reads
                    // successfully.
                    container.HttpStatus = 404;

                    if (String.IsNullOrEmpty(path))
                    {
                        // An empty path, e.g. a single slash after trimming, is served as the
                        // default page named in Messages.
                        path = Messages.WebpageInit;
                    }
                    

                    if ((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
                    {
                        logger.DebugFormat(Messages.OperationSearch, path);
                    }

                    byte[] file;
                    // The cached list is checked first, so only names present at construction are
                    // read. TryReadEntry's argument checks can still throw, and the catch turns
                    // that into 400.
                    if ((_fileList.Contains(path)) && TryReadEntry(path, out file))
                    {
                        container.HttpStatus = 200;

                        // FileInfo is used only to take the extension for the MIME lookup.
                        FileInfo fileInfo = new FileInfo(path);
                        container.MimeType = MimeTypes.GetMimeType(fileInfo.Extension);

                        if((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
                        {
                            logger.DebugFormat(Messages.OperationFile, path, container.MimeType);
                        }

                        // The file bytes are encoded by BinaryEncoder and then serialized as JSON
                        // into the reply payload.
                        container.JsonPayload = JsonConvert.SerializeObject(BinaryEncoder.Encode(file));
                    }
                    else
                    {
                        logger.WarnFormat(Messages.NotFound, path);
                    }

                }

            }
            catch(Exception ex)
            {
                logger.WarnFormat(Messages.OnMessageParseError, ex.Message);
                container.HttpStatus = 400;
            }

            // The reply uses the question's message type, whatever the status.
            transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.NotificationQuestion;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(container);

            if(IsConnected())
            {
                // Sent through the base's locked SendText, unlike the init notifications.
                this.SendText(JsonConvert.SerializeObject(transferContainer));

                if((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
                {
                    logger.DebugFormat(Messages.FileAnswer, path);
                }
            }
            else
            {
                logger.Warn(Messages.PathNotSend);
            }
                
        }

        private void handleClassQuestion(string jsonPayLoad)
        {
            WebSocketRequestContainer request = JsonConvert.DeserializeObject<WebSocketRequestContainer>(jsonPayLoad);
            
            // Class questions are never served: each is logged and answered with 400 under the
            // same message type.
            logger.WarnFormat(Messages.WSUnsupportedContainer, request.Path);
            
            
            WebSocketReplyContainer container = new WebSocketReplyContainer();
            container.HttpStatus = 400;

            WebSocketTransferContainer transferContainer;

            transferContainer = new WebSocketTransferContainer();
            transferContainer.MessageType = Messages.ContainerRequestClientApplicationWebsiteClass;
            transferContainer.JsonPayLoad = JsonConvert.SerializeObject(container);



            if (IsConnected())
            {
                this.SendText(JsonConvert.SerializeObject(transferContainer));
                logger.Debug(Messages.ReplyUnsupportedContainer);
            }
            else
            {
                logger.Warn(Messages.ReplyUnsupportedContainerFail);
            }
            
        }

        private void handleWebSocketRequestCommand(string jsonPayLoad)
        {
            WebSocketMessageRequestContainer request = JsonConvert.DeserializeObject<WebSocketMessageRequestContainer>(jsonPayLoad);

            // A payload that deserializes to null is logged and dropped with no reply.
            if(request == null)
            {
                logger.WarnFormat(Messages.WSMessageContentInvalid, jsonPayLoad);
                return;
            }

            if ((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
            {
                // Logs at most the first 50 characters of JsonData, e.g. a 120-character body logs
                // characters 0 to 49.
                logger.DebugFormat(Messages.WSMessageContent, request.JsonData.Length < 50 ? request.JsonData : request.JsonData.Substring(0, 50));
            }
            
            // The decoded request goes to the queue as a MessageRequestPacket.
            messageSink.Enqueue(new MessageRequestPacket(request));
        }

        private void handleApplicationNotification(string jsonPayLoad)
        {

            if ((this.loggingFlags & LOG_OPERATIONS) == LOG_OPERATIONS)
            {
                logger.DebugFormat(Messages.ApplicationNotificationContent, jsonPayLoad);
            }

            ApplicationNotificationContainer container = JsonConvert.DeserializeObject<ApplicationNotificationContainer>(jsonPayLoad);

            // An empty or literal null payload is logged and ignored.
            if (container == null)
            {
                logger.Warn(Messages.NotificationError);
                return;
            }

            string notification = container.Notification;
            if (notification == Messages.NotificationServerInitalized)
            {
                // Server init notices carry the guest flag and user id into an
                // AuthenticationPacket marked true; deinit notices below use false, false and user
                // id -1.
                messageSink.Enqueue(new AuthenticationPacket(container.Param, true, container.IsGuest, container.UserID));
            }
            else if (notification == Messages.NotificationServerDeinitalized)
            {
                messageSink.Enqueue(new AuthenticationPacket(container.Param, false, false, -1));
            }
            else
            {
                logger.InfoFormat(Messages.NotificationUnknown, container.Notification);
            }
        }

        

        /// <summary>
        /// Reading a file from zip container.
        /// </summary>
        /// <param name="path">The correct internal path to the file (relative to webapp folder) to get</param>
        /// <param name="file">The bytearray in case of success, null otherwise</param>
        /// <returns></returns>
        public bool TryReadEntry(string path, out byte[] file)
        {
            // Checks the argument before reading: a null path, an empty path or one containing the
            // traversal marker from Messages throws; otherwise the archive read decides the
            // result.
            if (path == null)
                throw new ArgumentNullException(Messages.ArgPath);
            if (path.Length == 0)
                throw new ArgumentException(Messages.ArgEmpty, Messages.ArgPath);

            if(path.IndexOf(Messages.Traversal) > -1)
                throw new ArgumentException(Messages.ArgTraversal, Messages.ArgPath);

            // ReadEntry returns null both when no entry matches and when extraction fails, so
            // false covers both cases.
            file = _container.ReadEntry(path);
            return (file != null);
        }
    }
}
