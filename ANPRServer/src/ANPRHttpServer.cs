using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Net;
using System.IO;
using log4net;
using System.Threading;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using ANPRServer.ClientWorkers;
using ANPRServer.DOAs;

namespace ANPRServer
{
    /// <summary>
    /// Custom HTTP server to receive data from ANPR camera's.
    /// Main class for the ANPRServer package.
    /// </summary>
    public class ANPRHttpServer : IWorkerCommon
    {
        private static readonly ILog m_logger = LogManager.GetLogger("ANPRHttpServer");
        private static readonly RandomNumberGenerator m_random = RandomNumberGenerator.Create();
        private const string REALM = "ANPRServer";
        private const string NONCE_CHARS = "0123456789abcdef";

        private ServerTypeEnum m_serverType;

        // Http listener
        private HttpListener m_listener;
        private Thread m_listenerThread;

        // Authentication
        private string m_userName;
        private string m_password;
        private ServerAuthEnum m_auth;
        private readonly Dictionary<string, long> m_issuedNonces = new Dictionary<string, long>();

        // Other features
        private bool m_isDebug;
        public OnNewANPRDataType OnNewANPRData;  // Use delegate invoke instead to guarantee a copy (https://www.codemag.com/Article/0712041)

        /// <param name="serverType">Type of server to create</param>
        /// <param name="port">Port to use</param>
        /// <param name="localOnly">Only listen to this computer or also remote computers</param>
        public ANPRHttpServer(ServerTypeEnum serverType, int port, bool localOnly = false)
        {
            m_serverType = serverType;

            m_listener = new HttpListener();
            if (localOnly)
            {
                m_listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
                m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            }
            else
            {
                // See https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistenerprefixcollection.add for constraints
                // or https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistenerprefixcollection.item
                m_listener.Prefixes.Add(string.Format("http://+:{0}/", port));
            }
        }

        /// <summary>
        /// Set basic or digest authentication.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void SetAuthentication(string userName, string password)
        {
            m_userName = userName;
            m_password = password;
            if (m_serverType == ServerTypeEnum.DAHUA)
            {
                m_auth = ServerAuthEnum.DIGEST;
            }
            else
            {
                m_auth = ServerAuthEnum.BASIC;
            }
        }

        /// <summary>
        /// Set debug parameter to get more extensive debug logging.
        /// Should not be enabled by default for (IIS) production machines
        /// as this will slow down the server.
        /// </summary>
        /// <param name="value"></param>
        public void SetDebug(bool value)
        {
            m_isDebug = value;
            m_logger.DebugFormat("Extensive debug set to {0}", m_isDebug);
        }

        /// <summary>
        /// Start / stop the server listener.
        /// </summary>
        public void Start()
        {
            m_listener.Start();

            // debug logging
            foreach (string prefix in m_listener.Prefixes)
            {
                m_logger.Info("Server prefix: " + prefix);
            }

            // start listener thread
            m_listenerThread = new Thread(HttpListen);
            m_listenerThread.Start();
        }

        public void Stop()
        {
            // stop the server
            m_logger.Debug("Stop request");
            try
            {
                if (m_listenerThread != null && m_listenerThread.IsAlive)
                {
                    m_logger.Debug("Stopping http listener thread...");
                    m_listener.Close();
                    m_listenerThread.Join();
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Error in custom stop: " + e.Message);
            }

            m_logger.Debug("Stop end");
        }

        /// <summary>
        /// Common functionality for the worker threads.
        /// </summary>
        /// <param name="data"></param>
        public void PublishNewANPRData(ANPRData data)
        {
            m_logger.Debug("NewANPRData: " + data.ToString());
            OnNewANPRData?.Invoke(data);
        }

        public void CheckAuthentication(HttpListenerContext context)
        {
            // check if authentication should be checked
            if (!IsAuthenticationRequired)
            {
                return;
            }

            // check if authentication parameters are ok
            switch (m_auth)
            {
                case ServerAuthEnum.BASIC:
                    HandleBasicAuth(context);
                    break;
                case ServerAuthEnum.DIGEST:
                    HandleDigestAuth(context);
                    break;
                default:
                    m_logger.WarnFormat("Unsupported auth type '{0}' defined; ignore authentication!", m_auth);
                    break;
            }
        }

        public bool IsDebug()
        {
            return m_isDebug;
        }

        #region Private methods

        /// <summary>
        /// Test server only uses the authentication of the webserver outside of
        /// the application itself.
        /// </summary>
        private bool IsAuthenticationRequired
        {
            get {
                return !string.IsNullOrEmpty(m_userName) 
                    && m_serverType != ServerTypeEnum.TEST;
            }
        }

        /// <summary>
        /// Http listener thread.
        /// </summary>
        private void HttpListen()
        {
            m_logger.DebugFormat("'{0}' HTTP listener thread ({1} authentication required): started",
                m_serverType, IsAuthenticationRequired ? string.Format("'{0}'", m_auth) : "NO");
            
            try
            {
                while (true)
                {
                    // Wait for http request (http listener thread is blocked while waiting for new context)
                    HttpListenerContext context = m_listener.GetContext();

                    // Simple inefficient way to create the correct client worker for the right camera server
                    BaseHttpClientWorker worker;
                    switch (m_serverType)
                    {
                        case ServerTypeEnum.AVUTEC:
                            worker = new AvutecHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.AXIS:
                            worker = new AxisHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.DAHUA:
                            worker = new DahuaHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.HIKVISION:
                            worker = new HikvisionHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.HIKVISION2:
                            worker = new Hikvision2HttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.NEDAP_LUMO:
                            worker = new NedapLumoHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.TATTILE:
                            worker = new TattileHttpClientWorker(context, this);
                            break;
                        case ServerTypeEnum.TEST:
                            worker = new TestHttpClientWorker(context, this);
                            break;
                        default:
                            throw new Exception("Unknown server type: " + m_serverType.ToString());
                    }

                    // Start new thread worker for this http client
                    new Thread(worker.ProcessRequest).Start();
                }
            }
            catch (Exception e)
            {
                m_logger.Error(e.Message);
            }

            m_logger.Debug("HTTP listener thread: ended");
        }

        private void HandleBasicAuth(HttpListenerContext context)
        {
            // Look for authorization header
            foreach (String s in context.Request.Headers)
            {
                if (s.ToLower().Equals("authorization"))
                {
                    // Header found - check validity
                    string[] authvals = context.Request.Headers[s].Split(' ');
                    if (authvals.Length == 2)
                    {
                        if (authvals[0].StartsWith("Basic"))
                        {
                            string[] userpass = Encoding.GetEncoding("utf-8").GetString(Convert.FromBase64String(authvals[1])).Split(new[] { ':' }, 2);
                            if (userpass.Length == 2)
                            {
                                if (userpass[0].Equals(m_userName) && userpass[1].Equals(m_password))
                                {
                                    return;    // user/pass is correct
                                }
                            }
                        }
                    }

                    throw new HttpException(HttpStatusCode.Forbidden, "Forbidden");
                }
            }

            // No authorization header - return challenge request
            m_logger.Debug("No (basic) authorization header found");
            throw new HttpUnauthorizedException(HttpStatusCode.Unauthorized, "Unauthorized",
                string.Format("Basic realm=\"{0}\"", REALM));
        }

        /// <summary>
        /// Handle Dahua's digest authentication as per the HTTP_Event_Management.pdf protocol
        /// </summary>
        /// <param name="context"></param>
        private void HandleDigestAuth(HttpListenerContext context)
        {
            // Look for authorization header
            foreach (String s in context.Request.Headers)
            {
                if (s.ToLower().Equals("authorization"))
                {
                    // Header found - check validity
                    string auth = context.Request.Headers[s];
                    if (auth.StartsWith("Digest"))
                    {
                        // Check data correctness and verify hash with user hash
                        DigestHeader h = this.GetHeaderValues(auth);
                        if (m_userName.Equals(h.Username))
                        {
                            // Client verification hash
                            string ha1 = this.GenerateMD5Hash(h.Username + ":" + h.Realm + ":" + m_password);
                            string ha2 = this.GenerateMD5Hash(context.Request.HttpMethod + ":" + h.Uri);

                            string hash = this.GenerateMD5Hash(ha1 + ":" + h.Nonce + ":" + h.NonceCount + ":" + h.ClientNonce + ":" + h.QualityOfProtection + ":" + ha2);
                            if (hash.Equals(h.Response))
                            {
                                if (IsNonceValid(h.Nonce, h.NonceCount))
                                {
                                    return; // Hash match - ok
                                }
                                break; // Unknown or reused nonce - send new challenge
                            }
                        }
                    }

                    throw new HttpException(HttpStatusCode.Forbidden, "Forbidden");
                }
            }

            // No authorization header or unknown nonce - return challenge request
            m_logger.Debug("No (digest) authorization header found");
            string nonce = GetNonce(32);
            lock (m_issuedNonces)
            {
                m_issuedNonces[nonce] = 0;
            }
            string wwwVal = string.Format("Digest realm=\"{0}\", qop=\"auth\"," +
                " nonce=\"{1}\", opaque=\"{2}\"", REALM, nonce, GetNonce(32));
            throw new HttpUnauthorizedException(HttpStatusCode.Unauthorized, "Unauthorized", wwwVal);
        }

        private bool IsNonceValid(string nonce, string nonceCount)
        {
            long count;
            if (nonce == null || nonceCount == null
                || !long.TryParse(nonceCount, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out count))
            {
                return false;
            }
            lock (m_issuedNonces)
            {
                long last;
                if (!m_issuedNonces.TryGetValue(nonce, out last) || count <= last)
                {
                    return false;
                }
                m_issuedNonces[nonce] = count;
                return true;
            }
        }

        private string GetNonce(int length)
        {
            var stringBuilder = new StringBuilder();

            byte[] randomBytes = new byte[Math.Max(length, 0)];
            m_random.GetBytes(randomBytes);

            for (int i = 0; i < length; i++)
                stringBuilder.Append(NONCE_CHARS[randomBytes[i] % NONCE_CHARS.Length]);

            return stringBuilder.ToString();
        }

        private DigestHeader GetHeaderValues(string header)
        {
            DigestHeader dh = new DigestHeader();

            // Get required values
            dh.Username = GetAttrVal(header, "username");
            dh.Realm = GetAttrVal(header, "realm");
            dh.Nonce = GetAttrVal(header, "nonce");
            dh.Uri = GetAttrVal(header, "uri");
            dh.Response = GetAttrVal(header, "response");

            // The qop directive may be unquoted or quoted; defaults to 'auth'
            dh.QualityOfProtection = GetAttrVal(header, "qop", false);
            if (dh.QualityOfProtection == null)
            {
                dh.QualityOfProtection = GetAttrVal(header, "qop");
            }
            if (dh.QualityOfProtection == null)
            {
                dh.QualityOfProtection = "auth";
            }

            // The nonce count MUST be specified if a qop directive is sent
            dh.NonceCount = GetAttrVal(header, "nc", false);
            dh.ClientNonce = GetAttrVal(header, "cnonce");

            // The opaque value is optional
            dh.Opaque = GetAttrVal(header, "opaque");

            return dh;
        }

        private string GetAttrVal(string header, string attrib, bool isQuoted = true)
        {
            // Compile the needed value extraction regular-expression (quoted or unquoted)
            Regex expr;
            if (isQuoted)
            {
                expr = new Regex("[ ,]" + attrib + "=\"([^\"]*)\"");
            }
            else
            {
                expr = new Regex("[ ,]" + attrib + "=([a-zA-Z0-9]+)");
            }

            Match m = expr.Match(header);
            if (m != null && m.Success)
            {
                return m.Groups[1].Value;
            }
            else
            {
                return null; // not found
            }
        }

        private string GenerateMD5Hash(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                return string.Join("", Array.ConvertAll(hashBytes, x => x.ToString("x2")));
            }
        }

        #endregion
    }

    /// <summary>
    /// Generic HTTP exception
    /// </summary>
    public class HttpException : Exception
    {
        private HttpStatusCode m_code; 
        public HttpStatusCode Code { get { return m_code; } }

        public HttpException(HttpStatusCode code, string message)
            : base(message)
        {
            m_code = code;
        }
    }

    /// <summary>
    /// HTTP Unauthorized Exception (HTTP Status Code 401)
    /// </summary>
    public class HttpUnauthorizedException : HttpException
    {
        private string m_wwwAuthHeaderVal;
        public string WWWAuthHeaderVal { get { return m_wwwAuthHeaderVal; } }

        public HttpUnauthorizedException(HttpStatusCode code, string message, string wwwAuthHeaderVal)
            : base(code, message)
        {
            m_wwwAuthHeaderVal = wwwAuthHeaderVal;
        }
    }
}
