// The bridge's string table: the words, formats, settings keys and log texts its files call by slot.
// Written plainly from what each caller needs; the app-link words are the same as ClientPackets' at.Messages.
namespace Resources.Strings
{
    /// <summary>
    /// Callers reach a text by slot number. Changing the words in a slot changes every place that
    /// calls it.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Slot numbers have gaps. Callers use the number, so renumbering breaks them.
        /// </summary>
        internal static string StringSlot001() { return "sessionId"; }
        /// <summary>
        /// Slots 002 and 003 are compared exactly, case-sensitively, with the MessageType of each
        /// app frame. The app must send the same words.
        /// </summary>
        internal static string StringSlot002() { return "ApplicationNotification"; }
        internal static string StringSlot003() { return "WebSocketMessage"; }
        /// <summary>
        /// Slot 004 is both the type sent for a file request and the type a reply must carry to be
        /// accepted.
        /// </summary>
        internal static string StringSlot004() { return "NotificationQuestion"; }
        /// <summary>
        /// Slots 006 and 011 both register the app. Only 011 marks it hidden.
        /// </summary>
        internal static string StringSlot006() { return "NotificationInit"; }
        /// <summary>
        /// Slots 007 and 008 are only logged, with their Param.
        /// </summary>
        internal static string StringSlot007() { return "NotificationInitialization"; }
        internal static string StringSlot008() { return "VersionInit"; }
        internal static string StringSlot009() { return "NotificationServerInitalized"; }
        internal static string StringSlot010() { return "NotificationServerDeinitalized"; }
        internal static string StringSlot011() { return "NotificationProxyInit"; }
        /// <summary>
        /// Slot 012 is the type for posted forms. The app's reply must carry the same type.
        /// </summary>
        internal static string StringSlot012() { return "ContainerRequestClientApplicationWebsiteClass"; }
        /// <summary>
        /// Used as a log4net logger name, like slots 136 and 142.
        /// </summary>
        internal static string StringSlot013() { return "WebSocketSession"; }
        /// <summary>
        /// Format with {0} the connection ID and {1} the remote end point.
        /// </summary>
        internal static string StringSlot014() { return "app {0} connected from {1}"; }
        internal static string StringSlot017() { return "app {0} closed: {1}"; }
        internal static string StringSlot018() { return "app {0} registered as {1}"; }
        internal static string StringSlot019() { return "app {0}: unknown message type {1}"; }
        internal static string StringSlot020() { return "app {0}: message not readable: {1}"; }
        /// <summary>
        /// {2} is the timeout in ms, e.g. "app X: no answer to /index.html within 10000 ms".
        /// </summary>
        internal static string StringSlot021() { return "app {0}: no answer to {1} within {2} ms"; }
        internal static string StringSlot022() { return "app {0}: answer for unknown browser {1}"; }
        internal static string StringSlot023() { return "app {0} initialization: {1}"; }
        internal static string StringSlot024() { return "app {0} version: {1}"; }
        internal static string StringSlot025() { return "app {0}: notification {1}"; }
        /// <summary>
        /// Shared by send failures and socket errors, so both look alike in the log.
        /// </summary>
        internal static string StringSlot026() { return "app {0} error: {1}"; }
        internal static string StringSlot027() { return "Request {0} failed: {1}"; }
        internal static string StringSlot029() { return "ClientSession"; }
        internal static string StringSlot031() { return "browser {0}: no app at {1}"; }
        internal static string StringSlot032() { return "browser {0} attached to app {1}"; }
        internal static string StringSlot033() { return "browser {0} detached from app {1}"; }
        internal static string StringSlot034() { return "browser {0}: app {1} is gone"; }
        internal static string StringSlot040() { return ""; }
        internal static string StringSlot041() { return "startEnabled"; }
        internal static string StringSlot043() { return "backendPassword"; }
        internal static string StringSlot044() { return "hideOperatorNames"; }
        internal static string StringSlot046() { return "notificationServer"; }
        internal static string StringSlot047() { return "notificationPort"; }
        internal static string StringSlot048() { return "notificationAddress"; }
        internal static string StringSlot049() { return "notificationWebRoot"; }
        internal static string StringSlot050() { return "notificationCertificate"; }
        internal static string StringSlot051() { return "appManagerAddress"; }
        internal static string StringSlot052() { return "notificationVerbose"; }
        internal static string StringSlot053() { return "NotificationServer"; }
        internal static string StringSlot054() { return "notification server on {0}"; }
        /// <summary>
        /// Prefix for relayed library log lines, e.g. "websocket: " + message.
        /// </summary>
        internal static string StringSlot056() { return "websocket: "; }
        internal static string StringSlot057() { return "{0}://{1}:{2}"; }
        internal static string StringSlot058() { return "notification GET {0}: {1}"; }
        /// <summary>
        /// Same text as slot 178. Changing one leaves the other unchanged.
        /// </summary>
        internal static string StringSlot066() { return "guest"; }
        internal static string StringSlot067() { return "true"; }
        internal static string StringSlot069() { return "p"; }
        /// <summary>
        /// Holds the quotes and colon, matching the JSON property name payLoad of the containers
        /// exactly.
        /// </summary>
        internal static string StringSlot087() { return "\"payLoad\":"; }
        internal static string StringSlot088() { return "\n"; }
        internal static string StringSlot089() { return ""; }
        /// <summary>
        /// Spells the same property name as the payLoad members of the DAO containers. Renaming
        /// those members breaks the match.
        /// </summary>
        internal static string StringSlot090() { return "payLoad"; }
        internal static string StringSlot091() { return "}"; }
        internal static string StringSlot092() { return "request without payload: {0}"; }
        internal static string StringSlot093() { return "/"; }
        internal static string StringSlot094() { return ".."; }
        internal static string StringSlot095() { return "RequestHelper"; }
        internal static string StringSlot121() { return "http"; }
        internal static string StringSlot122() { return "https"; }
        /// <summary>
        /// Slot 131 logs browser replies. Slot 132 marks a cut, e.g. a 200-character message logs
        /// its first 180 characters plus "...".
        /// </summary>
        internal static string StringSlot131() { return "to browser: {0}"; }
        internal static string StringSlot132() { return "..."; }
        /// <summary>
        /// {0} is the error message, {1} the exception.
        /// </summary>
        internal static string StringSlot133() { return "browser socket error: {0} {1}"; }
        internal static string StringSlot134() { return "binary messages are not relayed"; }
        internal static string StringSlot135() { return "message relayed"; }
        internal static string StringSlot136() { return "WebSocketSession2"; }
        internal static string StringSlot137() { return "http://0.0.0.0:{0}"; }
        internal static string StringSlot138() { return "https://0.0.0.0:{0}"; }
        internal static string StringSlot139() { return "app server on {0}"; }
        /// <summary>
        /// Basic realm of the app server. Slot 238 holds the same text separately.
        /// </summary>
        internal static string StringSlot140() { return "ObveRex"; }
        /// <summary>
        /// Path the apps connect on. The app side must use the same path.
        /// </summary>
        internal static string StringSlot141() { return "/apps"; }
        internal static string StringSlot142() { return "WebServerHost"; }
        internal static string StringSlot143() { return ""; }
        internal static string StringSlot144() { return "WebHost is created once"; }
        internal static string StringSlot145() { return "webapp.zip"; }
        internal static string StringSlot146() { return "{0}://0.0.0.0:{1}"; }
        /// <summary>
        /// Slots 147 and 148 differ only by the leading slash.
        /// </summary>
        internal static string StringSlot147() { return "/login/"; }
        internal static string StringSlot148() { return "login/"; }
        internal static string StringSlot149() { return "POST {0}"; }
        internal static string StringSlot150() { return "POST failed: {0}"; }
        internal static string StringSlot151() { return "GET {0}"; }
        internal static string StringSlot152() { return "GET for an app: {0}"; }
        internal static string StringSlot153() { return "connection closed while serving {0}"; }
        internal static string StringSlot154() { return "GET failed: {0}"; }
        internal static string StringSlot155() { return "sending an error page"; }
        internal static string StringSlot156() { return "response already gone"; }
        internal static string StringSlot157() { return "app of the request: '{0}'"; }
        internal static string StringSlot158() { return "redirect to the only app {0}"; }
        internal static string StringSlot159() { return "no app in {0}, redirect to login"; }
        internal static string StringSlot160() { return "handled here: {0}"; }
        internal static string StringSlot161() { return "no app {0}"; }
        internal static string StringSlot162() { return "POST to app {0}"; }
        internal static string StringSlot163() { return "POST answered by app {0}"; }
        internal static string StringSlot164() { return "GET {0} from app {1}"; }
        internal static string StringSlot165() { return "GET {0} from app {1}: {2} {3}"; }
        internal static string StringSlot166() { return "browser went away while {0} was sent"; }
        internal static string StringSlot167() { return "not in the web app: {0}"; }
        internal static string StringSlot168() { return "status page {0} {1}"; }
        /// <summary>
        /// Slots 169 and 170 wrap a text as a minimal page, e.g. "404" gives
        /// "&lt;html&gt;&lt;body&gt;&lt;h1&gt;404&lt;/h1&gt;&lt;/body&gt;&lt;/html&gt;".
        /// </summary>
        internal static string StringSlot169() { return "<html><body><h1>"; }
        internal static string StringSlot170() { return "</h1></body></html>"; }
        internal static string StringSlot171() { return "text/html"; }
        internal static string StringSlot172() { return "login: {0}"; }
        internal static string StringSlot173() { return "operator {0} logged in, id {1}, role {2}"; }
        internal static string StringSlot174() { return "login of {0} refused"; }
        internal static string StringSlot175() { return "login of {0} too soon after the last try"; }
        internal static string StringSlot176() { return "role of operator {0}: {1}"; }
        internal static string StringSlot177() { return "index.html"; }
        internal static string StringSlot178() { return "guest"; }
        internal static string StringSlot179() { return "{0}://{1}"; }
        internal static string StringSlot180() { return "+"; }
        internal static string StringSlot181() { return " "; }
        internal static string StringSlot182() { return "?"; }
        internal static string StringSlot183() { return "&"; }
        internal static string StringSlot184() { return "guest session expired"; }
        internal static string StringSlot185() { return "_params"; }
        /// <summary>
        /// Slots 186 and 187 carry their own spaces so that a value placed between them stays
        /// separate.
        /// </summary>
        internal static string StringSlot186() { return "cookie "; }
        internal static string StringSlot187() { return " is not readable"; }
        internal static string StringSlot188() { return "url"; }
        internal static string StringSlot189() { return "app {0} registered again: old {1}, new {2}"; }
        internal static string StringSlot190() { return "app {0} registered"; }
        internal static string StringSlot191() { return "app {0} removed"; }
        internal static string StringSlot192() { return "app {0} not registered ({1} apps)"; }
        internal static string StringSlot193() { return "browser {0} attached to {1}"; }
        internal static string StringSlot194() { return "browser {0} detached from {1}"; }
        internal static string StringSlot195() { return "WebHost"; }
        internal static string StringSlot196() { return "to login page: {0}"; }
        internal static string StringSlot197() { return "login socket error: {0} {1}"; }
        internal static string StringSlot198() { return "ClientSocketBehavior"; }
        internal static string StringSlot199() { return "login page request: {0}"; }
        internal static string StringSlot200() { return "unknown app {0}"; }
        internal static string StringSlot201() { return "authenticate"; }
        internal static string StringSlot202() { return "repository"; }
        internal static string StringSlot203() { return "heartbeat"; }
        internal static string StringSlot204() { return "login socket {0} opened"; }
        internal static string StringSlot205() { return "login socket {0} closed"; }
        internal static string StringSlot206() { return "operators"; }
        internal static string StringSlot207() { return "{0} operator names sent to {1}"; }
        internal static string StringSlot208() { return "token sent to {0}"; }
        internal static string StringSlot209() { return "identity {0} allowed"; }
        internal static string StringSlot210() { return "identity {0}"; }
        internal static string StringSlot211() { return "app {0} offered to {1}"; }
        internal static string StringSlot212() { return "RequestHandler"; }
        internal static string StringSlot213() { return "working directory {0}"; }
        internal static string StringSlot214() { return "certificate"; }
        internal static string StringSlot215() { return "start disabled in the settings"; }
        internal static string StringSlot216() { return "starting"; }
        internal static string StringSlot217() { return "--------"; }
        internal static string StringSlot218() { return "start is disabled in the settings"; }
        internal static string StringSlot219() { return "operator source ready"; }
        internal static string StringSlot220() { return "starting the servers"; }
        internal static string StringSlot221() { return "front-end port {0}"; }
        internal static string StringSlot222() { return "app port {0}"; }
        internal static string StringSlot223() { return "front-end SSL {0}"; }
        internal static string StringSlot224() { return "guest operator {0}"; }
        internal static string StringSlot225() { return "guest role {0}"; }
        internal static string StringSlot226() { return "local only, "; }
        /// <summary>
        /// Ends with a space so that text appended after it stays separate.
        /// </summary>
        internal static string StringSlot227() { return "guest login "; }
        internal static string StringSlot228() { return "on"; }
        internal static string StringSlot229() { return "guest login off"; }
        internal static string StringSlot230() { return "hide operator names {0}"; }
        internal static string StringSlot231() { return "excluded operators {0}"; }
        internal static string StringSlot232() { return "app server SSL {0}"; }
        internal static string StringSlot233() { return "front-end certificate file {0}"; }
        internal static string StringSlot234() { return "front-end certificate from the store"; }
        internal static string StringSlot235() { return "front-end certificate name {0}"; }
        internal static string StringSlot236() { return "ignore websocket extensions {0}"; }
        internal static string StringSlot237() { return "settings read"; }
        internal static string StringSlot238() { return "ObveRex"; }
        internal static string StringSlot239() { return "start failed: "; }
        internal static string StringSlot240() { return "start disabled after a failure"; }
        internal static string StringSlot241() { return "start failed"; }
        internal static string StringSlot242() { return "started"; }
        internal static string StringSlot243() { return "stopping"; }
        internal static string StringSlot244() { return "stop failed: "; }
        internal static string StringSlot245() { return "stopped"; }
        internal static string StringSlot246() { return "notification server port {0} address {1} certificate {2} app manager {3} verbose {4}"; }
        internal static string StringSlot247() { return "notification server did not start"; }
        internal static string StringSlot248() { return "notification server off"; }
        /// <summary>
        /// Slots 249 and 250 carry their own spaces so that a name placed between them stays
        /// separate.
        /// </summary>
        internal static string StringSlot249() { return "certificate "; }
        internal static string StringSlot250() { return " not found"; }
        internal static string StringSlot251() { return "listening with SSL on port {0}"; }
        internal static string StringSlot252() { return "listening on port {0}"; }
        internal static string StringSlot253() { return "front-end server did not start"; }
        internal static string StringSlot254() { return "app server did not start"; }
        internal static string StringSlot255() { return "ServerService"; }
        internal static string StringSlot256() { return "session {0} created, expires {1}"; }
        internal static string StringSlot257() { return "session {0} registered, expires {1}"; }
        internal static string StringSlot258() { return "session {0} unknown"; }
        internal static string StringSlot259() { return "session {0} expired"; }
        internal static string StringSlot260() { return "{0} sessions, no expiry"; }
        internal static string StringSlot261() { return "-"; }
        internal static string StringSlot262() { return "no session {0}"; }
        internal static string StringSlot328() { return "useSSLFrontend"; }
        internal static string StringSlot329() { return "proxyM2mDisabled"; }
        internal static string StringSlot330() { return "proxyLoginDisabled"; }
        internal static string StringSlot331() { return "frontendPort"; }
        internal static string StringSlot332() { return "documentRoot"; }
        internal static string StringSlot333() { return "proxySecret"; }
        internal static string StringSlot334() { return "guestAllowed"; }
        internal static string StringSlot335() { return "proxyAddress"; }
        internal static string StringSlot336() { return ""; }
        internal static string StringSlot337() { return "remoteGuestAllowed"; }
        internal static string StringSlot338() { return "useCertificateFile"; }
        internal static string StringSlot339() { return "frontendCertificateDomain"; }
        internal static string StringSlot340() { return ""; }
        internal static string StringSlot341() { return "useSSLBackend"; }
        internal static string StringSlot342() { return "frontendSSLFile"; }
        internal static string StringSlot343() { return "frontendSSLProto"; }
        internal static string StringSlot344() { return "backendSSLFile"; }
        /// <summary>
        /// A relative path, resolved against the process's working directory and not against the
        /// program's folder.
        /// </summary>
        internal static string StringSlot345() { return "./backend.pfx"; }
        internal static string StringSlot346() { return "frontendCertificatePassword"; }
        internal static string StringSlot347() { return "backendCertificatePassword"; }
        internal static string StringSlot348() { return ""; }
        internal static string StringSlot349() { return "manualUserName"; }
        internal static string StringSlot350() { return "backendPort"; }
        internal static string StringSlot351() { return "useCertificateFile2"; }
        internal static string StringSlot352() { return "useSSLFrontendFallback"; }
        internal static string StringSlot353() { return "maxOperators"; }
        internal static string StringSlot354() { return "connectionLimit"; }
        internal static string StringSlot355() { return "proxyEnabled"; }
        internal static string StringSlot356() { return "net2OperatorName"; }
        internal static string StringSlot357() { return "guestRoleEnabled"; }
        /// <summary>
        /// "a", "1" gives "a=1".
        /// </summary>
        internal static string StringSlot360() { return "{0}={1}"; }
    }
}
