using ObveRex.DAOs;
using log4net;
using Newtonsoft.Json;
using Resources.Strings;
using System;
using System.Collections.Generic;

namespace Bridge
{
	/// <summary>
	///     /webclients backend processing
	/// </summary>
	internal class ClientSocketBehavior : WebSocketSharp.Server.WebSocketBehavior
    {
        /// <summary>
        ///     Global logger
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(StringTable.StringSlot198());

        /// <summary>
        ///     are websocket extensions (deflate) ignored?
        /// </summary>
        private static bool sm_web_socket_connection_deflate_enabled;

        /// <summary>
        ///     backend logic
        /// </summary>
        private RequestHandler m_webclient_processing = new RequestHandler();

        /// <summary>
        ///     constructor
        /// </summary>
		public ClientSocketBehavior() : base()
        {
            // The flag is static and read only here, so SetIgnoreExtensions must run before the
            // server builds its first behavior. Connections opened earlier keep the old value.
            IgnoreExtensions = GetIgnoreExtensions();
        }

        /// <summary>
        ///     property IgnoreExtensions
        /// </summary>
        /// <returns></returns>
        public static bool GetIgnoreExtensions()
        {
            // Returns the value last passed to SetIgnoreExtensions, false until then. The
            // constructor assigns it to IgnoreExtensions.
            return sm_web_socket_connection_deflate_enabled;
        }

        /// <summary>
        ///     property IgnoreExtensions
        /// </summary>
        /// <param name="enabled"></param>
        public static void SetIgnoreExtensions(bool enabled)
        {
            sm_web_socket_connection_deflate_enabled = enabled;
        }

        /// <summary>
        ///     for async messages to client, send via socket
        /// </summary>
        private void SendToGui(string sendData, string connectionId)
        {
            _log.DebugFormat(StringTable.StringSlot196(), sendData);
			Send(sendData);
        }

        /// <summary>
        ///     incoming requests
        /// </summary>
        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            // Pings carry no request, so they never reach the handler and get no reply.
            if (e.IsPing)
            {
                return;
            }

            // The query string is normalized once per message, so the handler only sees key/value
            // pairs.
            var query_string = RequestHelper.ToKeyValues(Context.QueryString);

            m_webclient_processing.HandleRequest(SendToGui, e.Data, Context.Host, query_string, Context.CookieCollection);
        }

        /// <summary>
        ///     connection receipt
        /// </summary>
        protected override void OnOpen()
        {
            // A fresh id per socket, used only for logging and the send callback. It has no link
            // to the session cookie.
            var connection_id = Guid.NewGuid().ToString();
            m_webclient_processing.RegisterClient(connection_id);
        }

        /// <summary>
        ///     connection death
        /// </summary>
        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            m_webclient_processing.UnregisterClient();
        }

        /// <summary>
        ///     error reporting
        /// </summary>
        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {
            _log.Error(string.Format(StringTable.StringSlot197(), e.Message, e.Exception));
        }
    }

	/// <summary>
	///     /webclients backend processing
	/// </summary>
	internal class RequestHandler
	{
        /// <summary>
        ///     sends a message to the client of the connection
        /// </summary>
        internal delegate void SendHandler(string messageToGui, string session_id);

		/// <summary>
		///     Global logger
		/// </summary>
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(StringTable.StringSlot212());

		/// <summary>
		///     messages to GUI-Client
		/// </summary>
		private SendHandler m_dispatchMessageToGui;

		/// <summary>
		///     connection id of the client, set when the connection is opened
		/// </summary>
		private string _sessionId;

		/// <summary>
		///     identity (certificate) of the client, set from outside
		/// </summary>
		private string _identity;

		/// <summary>
		///     property to identity
		/// </summary>
		/// <returns></returns>
		public string GetIdentity()
		{
			return _identity;
		}

		/// <summary>
		///     property to identity
		/// </summary>
		/// <returns></returns>
		public void SetIdentity(string a)
		{
			this._identity = a;
		}

		/// <summary>
		///     processing of GUI and display messages
		/// </summary>
		/// <param name="dispatchMessageToGui">Methode for message to displayGUI</param>
		/// <param name="data">Eingang: JSON key:authenticate or check value:password</param>
		/// <param name="clientFQDN">client host name as fqdn from which requests are received, null if the fdqn is not available</param>
		/// <param name="query_string">value of query_string of request</param>
		/// <param name="cookieCollection">the cookies of the message, they do have - according to rfc6265 - unique names</param>
		internal void HandleRequest(SendHandler dispatchMessageToGui, string data, string clientFQDN, List<KeyValue> query_string, WebSocketSharp.Net.CookieCollection cookieCollection)
		{
			// Bit 2 of connectionFlags turns on logging of every incoming request. The data goes
			// through ForLog, so password-bearing requests are masked.
			if ((RequestHelper.DebugFlags & 2) == 2)
			{
				_log.DebugFormat(StringTable.StringSlot199(), ForLog(data));
			}

			// Every Send* method below uses this callback, so it must be set before any of them
			// can run.
			m_dispatchMessageToGui = dispatchMessageToGui;

			try
			{
				// A null result means the data cannot be parsed. It and a null deserialization end
				// the request silently, and the client gets no answer.
				string normalized_data = RequestHelper.RewriteJsonBody(data);

				WebClientRequestContainer webClientRequestObj = null;
				if (normalized_data != null)
				{
					webClientRequestObj = JsonConvert.DeserializeObject<WebClientRequestContainer>(normalized_data);
				}
				if (webClientRequestObj == null)
				{
					return;
				}

				string queryStringCertificate = null;
				// A certificate from the query string is kept only if it passes the check.
				// Otherwise it is reset to null, so SendRepository falls back to the list of all
				// unblocked accesses.
				if (query_string != null && RequestHelper.TryGetKeyValue(query_string, StringTable.StringSlot069(), out queryStringCertificate))
				{
					queryStringCertificate = RequestHelper.NormalizeRoutePath(queryStringCertificate);
					if (!RequestHelper.HasBackend(queryStringCertificate))
					{
						_log.InfoFormat(StringTable.StringSlot200(), queryStringCertificate);
						queryStringCertificate = null;
					}
				}

				string request_type = webClientRequestObj.type;

				// client sends authentication details
				if (request_type == StringTable.StringSlot201())
				{
					// Cookies are handed to the service before the login itself.
					if (cookieCollection != null)
					{
						WebHost.GetInstance().ClearSession(cookieCollection);
					}

					AuthenticationContainer authenticationObj = JsonConvert.DeserializeObject<AuthenticationContainer>(data);
					// An empty token means the login failed. It is still sent, so the client
					// always learns the outcome.
					string responseToken = WebHost.GetInstance().Login(authenticationObj.payLoad.user, authenticationObj.payLoad.password);

					// send authenticated message to gui.
					SendAuthToken(responseToken);

					// if login succeeded, than immediately provide the repo
					if (!string.IsNullOrEmpty(responseToken))
					{
						// The repository goes out only after a successful login, and after the
						// token message.
						SendRepository(queryStringCertificate);
					}
				}
				// client wants the app repo
				else if (request_type == StringTable.StringSlot202())
				{
					// the repo is only provided to a webclient authenticated through the cookie
					if (WebHost.GetInstance().HasValidOperator(cookieCollection))
					{
						SendRepository(queryStringCertificate);
					}
					// else ask for user and passwort
					else
					{
						SendNotAuthenticated();
					}
				}
				// heartbeat; reauthentication
				else if (request_type == StringTable.StringSlot203())
				{
					// if webclient authenticated through the cookie, we provide the repo!
					if (WebHost.GetInstance().HasValidOperator(cookieCollection))
					{
						SendRepository(queryStringCertificate);
					}
					// else ask for user and passwort
					else
					{
						SendNotAuthenticated();
					}
				}
			}
			catch (Exception exception1)
			{
				var exception = exception1;
				_log.ErrorFormat(StringTable.StringSlot027(), ForLog(data), exception.Message);
			}
		}

		/// <summary>
		///     hides request data carrying a password from the log
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		private static string ForLog(string data)
		{
			// Any case-insensitive "password" anywhere masks the whole message. For example, a
			// request with "Password" in it is logged as "***".
			if (data != null && data.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return "***";
			}
			return data;
		}

		/// <summary>
		///     setter sessionId, called when the connection is opened
		/// </summary>
		/// <param name="sId"></param>
		internal void RegisterClient(string sId)
		{
			_sessionId = sId;

			_log.InfoFormat(StringTable.StringSlot204(), _sessionId);
		}

		/// <summary>
		///     called if the websocket is closed
		/// </summary>
		internal void UnregisterClient()
		{
			_log.InfoFormat(StringTable.StringSlot205(), _sessionId);
		}

		/// <summary>
		///     send Repo to GUI
		/// </summary>
		private void SendRepository(string certificateId)
		{
			// create list of permissible accesses
			StringListContainer allowedAccesses = new StringListContainer(StringTable.StringSlot202()){payLoad = new List<string>()};

			// if an explicit identity is here: provide ONLY this cert and no other!
			if (!string.IsNullOrEmpty(GetIdentity()))
			{
				// An identity that is set but fails the check sends an empty list. It never falls
				// back to the other accesses.
				if (RequestHelper.HasBackend(GetIdentity()))
				{
					_log.DebugFormat(StringTable.StringSlot209(), GetIdentity());
					allowedAccesses.payLoad.Add(GetIdentity());
				}
				_log.DebugFormat(StringTable.StringSlot210(), GetIdentity());
            }
			// no valid certificate of the query string: provide all accesses that are not blocked
			else if ((string.IsNullOrEmpty(certificateId) || !RequestHelper.HasBackend(certificateId)))
			{
				// Only entries whose state reports A() as false are offered.
				foreach (KeyValuePair<string, WebSocketSession> keyValuePair in WebHost.GetInstance().Services)
				{
					if (!keyValuePair.Value.A())
					{
						allowedAccesses.payLoad.Add(keyValuePair.Key);
					}
				}
            }
			// acces/certificate allowed:
			else
            {
                allowedAccesses.payLoad.Add(certificateId);
			}

            string messageToGui = JsonConvert.SerializeObject(allowedAccesses);
            // The message is sent before the per-entry debug log, so logging cannot delay or block
            // delivery.
            m_dispatchMessageToGui(messageToGui, _sessionId);
			foreach (string allowed_access in allowedAccesses.payLoad)
			{
				_log.DebugFormat(StringTable.StringSlot211(), allowed_access, _sessionId);
			}
        }

		/// <summary>
		///     send auth token to client via JSON
		/// </summary>
		/// <param name="authToken"></param>
		private void SendAuthToken(string authToken)
		{
			AuthTokenContainer authToken_Container = new AuthTokenContainer
			{
				payLoad = new AuthTokenData
				{
					token = authToken,
					expires = null
				}
			};

			string messageToGui = JsonConvert.SerializeObject(authToken_Container);
			m_dispatchMessageToGui(messageToGui, _sessionId);
			_log.DebugFormat(StringTable.StringSlot208(), _sessionId);
		}

		/// <summary>
		///     send not authenticated message
		/// </summary>
		private void SendNotAuthenticated()
		{
			StringListContainer webClientResponseObj = new StringListContainer(StringTable.StringSlot206())
			{
				payLoad = new List<string>()
			};

			// The reply lists every entry returned by d(). An empty sequence still sends a message
			// with an empty payload.
			foreach (string entry in WebHost.GetInstance().GetOperatorNames())
			{
				webClientResponseObj.payLoad.Add(entry);
			}

			string messageToGui = JsonConvert.SerializeObject(webClientResponseObj);
			m_dispatchMessageToGui(messageToGui, _sessionId);
			_log.DebugFormat(StringTable.StringSlot207(), webClientResponseObj.payLoad.Count, _sessionId);
		}
	}
}
