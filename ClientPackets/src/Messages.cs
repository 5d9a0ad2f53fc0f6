// The part's string table, written plainly: one member per entry the code calls.
//
// Wire words shared with the web bridge (ObveRex Resources.Strings.StringTable, same values):
//   WebSocketPath "/apps" (slot 141); container types ApplicationNotification, WebSocketMessage,
//   NotificationQuestion, ContainerRequestWithPost, ContainerRequestClientApplicationWebsiteClass (slots 002-005, 012);
//   notifications NotificationInit, NotificationInitialization, VersionInit, NotificationServerInitalized,
//   NotificationServerDeinitalized, NotificationProxyInit (slots 006-011), each word equal to its member name;
//   VersionInit's Param = version + InitSep ";" + LorvaVikSerialBlank ""; WebpageInit "index.html" (slot 177);
//   WebAppPath "/webapp.zip" (appended to the web app folder; the bridge names its own archive "webapp.zip", slot 145); ZipArchiveReader's WebAppSelector and ZipExtractionKey serve both ends.
namespace at
{
    /// <summary>
    /// Every text the two clients send or log. The container types and notifications travel on the
    /// wire, so changing one changes what the server receives.
    /// </summary>
    public static class Messages
    {
        // endpoint and URL
        public const string WebSocketPath = "/apps";
        public const string AccessUrlTemplate = "{0}://{1}:{2}{3}";
        public const string SecureProtocol = "wss";
        public const string UnsecureProtocol = "ws";

        // container types
        public const string ApplicationNotification = "ApplicationNotification";
        public const string WebSocketMessage = "WebSocketMessage";
        public const string NotificationQuestion = "NotificationQuestion";
        public const string ContainerRequestClientApplicationWebsiteClass = "ContainerRequestClientApplicationWebsiteClass";
        /// <summary>
        /// Incoming containers are compared with this using ==, which is ordinal and
        /// case-sensitive. Post replies carry it as their type, so any change in spelling or case
        /// stops post requests from being handled.
        /// </summary>
        public const string ContainerRequestWithPost = "ContainerRequestWithPost";

        // notifications
        public const string NotificationInit = "NotificationInit";
        public const string NotificationInitialization = "NotificationInitialization";
        public const string VersionInit = "VersionInit";
        /// <summary>
        /// Sent as the Notification of the first message after the socket opens, with the proxy id
        /// as its Param.
        /// </summary>
        public const string NotificationProxyInit = "NotificationProxyInit";
        public const string NotificationServerInitalized = "NotificationServerInitalized";
        public const string NotificationServerDeinitalized = "NotificationServerDeinitalized";
        public const string InitSep = ";";
        public const string LorvaVikSerialBlank = "";

        // web app archive
        public const string WebAppPath = "/webapp.zip";
        public const string WebAppSelector = "name = *.*";
        public const string ZipExtractionKey = "webapp";
        public const string WebpageInit = "index.html";
        public const string DefaultPath = "";
        public const string Traversal = "..";
        public const string ArgPath = "path";
        public const string ArgEmpty = "The path is empty.";
        public const string ArgTraversal = "The path leaves the web app folder.";

        // packet names
        public static string ao() { return "AuthenticationPacket"; }
        public static string aP() { return "MessageRequestPacket"; }
        /// <summary>
        /// aP and ap are separate members, since C# names are case-sensitive.
        /// </summary>
        public static string ap() { return "subscription"; }
        public static string aQ() { return "SubscriptionPacket"; }
        public static string aq() { return "BinaryPacket"; }
        public static string aR() { return "ChannelPacket"; }
        public static string ar() { return "TextPacket"; }
        public static string aS() { return "HeartbeatPacket"; }
        /// <summary>
        /// as is a C# keyword, so the @ prefix is needed to use it as a member name.
        /// </summary>
        public static string @as() { return "HelloPacket"; }
        public const string ClosedMessage = "CloseMessage";
        public const string ConnectedMessageText = "ConnectedMessage";

        // channel reasons
        public const string ProxyError = "not connected to the web server";
        /// <summary>
        /// The 70 s here matches the 70000 ms watchdog interval of both clients, so change them
        /// together.
        /// </summary>
        public const string CheckOnServerError = "no message from the web server within 70 s";

        // logger names
        public const string ClassName = "ClientPackets";
        public const string ZipLogName = "ZipArchiveReader";

        // log texts
        public const string Lib = "websocket: ";
        public const string Connected = "connected to the web server";
        public const string ConnectionError = "cannot connect to the web server";
        public const string ProxyConnected = "proxy connection established";
        public const string ProxyConnectionError = "cannot establish the proxy connection";
        /// <summary>
        /// {0} is the certificate issuer and {1} its subject.
        /// </summary>
        public const string Certificate = "server certificate issuer {0}, subject {1}";
        public const string TimerReset = "watchdog reset by {0}";
        public const string TimerResetPing = "ping";
        public const string TimerResetMessage = "message";
        public const string TimerPingReset = "watchdog reset";
        public const string ServerWithoutTimer = "message received without a watchdog; starting one";
        public const string ServerWithoutCheck = "watchdog fired while not connected";
        public const string CheckUnexpClosed = "connection closed unexpectedly";
        public const string CheckUnexpDisconnect = "connection lost; closing the socket";
        public const string ServerInit = "web app archive loaded";
        public const string ContainerMissing = "web app archive missing";
        public const string FileNotFound = "file not found: {0}";
        public const string FileContentLoadError = "cannot read from archive {0}";
        public const string IDSending = "sending id {0}: {1}";
        public const string InitObject = "sending initialization {0}";
        public const string InitVersion = "sending version {0}";
        public const string SendContainer = "sending: ";
        public const string QuestionSend = "sending failed: {0}";
        public const string MessageNoAnswer = "not connected: answer dropped";
        /// <summary>
        /// {0} is the full frame length, {1} the container type, and {2} at most the first 200
        /// characters of the frame.
        /// </summary>
        public const string LongLog = "received {0} characters, type {1}: {2}";
        public const string UnknownContainer = "unknown container type {0}";
        public const string InvalidJson = "invalid message: {0}";
        public const string EmptyWebsiteQuestion = "empty web file request";
        public const string OperationSearch = "looking up {0}";
        public const string OperationFile = "serving {0} as {1}";
        public const string NotFound = "not found: {0}";
        public const string OnMessageParseError = "web file request failed: {0}";
        public const string FileAnswer = "answered {0}";
        public const string PathNotSend = "not connected: web file answer dropped";
        public const string WSUnsupportedContainer = "unsupported class request {0}";
        public const string ReplyUnsupportedContainer = "class request refused";
        public const string ReplyUnsupportedContainerFail = "not connected: class request refusal dropped";
        public const string WSMessageContentInvalid = "invalid browser message: {0}";
        public const string WSMessageContent = "browser message: {0}";
        public const string ApplicationNotificationContent = "notification: {0}";
        public const string NotificationError = "invalid notification";
        public const string NotificationUnknown = "unknown notification {0}";
        public const string PostEmpty = "empty post request";
        public const string M2MNull = "no answer to the post request";
        public const string PostError = "post request failed: {0}";
        /// <summary>
        /// {0} is Replied or NotReplied. {1} is the request path, which stays DefaultPath when the
        /// request was null.
        /// </summary>
        public const string PostReplyLog = "post {0}: {1}";
        public const string Replied = "answered";
        public const string NotReplied = "refused";
        public const string PostNoAnswer = "not connected: post answer dropped";
    }
}
