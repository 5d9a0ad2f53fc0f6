using System;
using log4net;
using Resources.Strings;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Bridge
{
	/// <summary>
	///     session of a participant (webclient)
	/// </summary>
	internal class SessionEntry
	{
		public DateTime Expires;

		public string SessionId;
		public string Token;
		public string UserName;
		public int AccessLevel;
		public int Permissions;
	}

	/// <summary>
	///     Singleton!
	///     session identifier for participants (webclients)
	/// </summary>
	public sealed class SessionManager
	{
		/// <summary>
		///     cookie key
		/// </summary>
		public const string SessionIdKey = "sessionId";

		/// <summary>
		///     name of the guest user
		/// </summary>
		public const string GuestUserName = "guest";

		/// <summary>
		///     default invalidation after 1h
		/// </summary>
		private const int DefaultExpirationSeconds = 3600;

		/// <summary>
		///     Global logger
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(SessionManager));

		/// <summary>
		///     handle one session identifier
		/// </summary>
		private static SessionManager sm_instance = null;

		/// <summary>
		///     session list
		/// </summary>
		private Dictionary<string, SessionEntry> m_dic = new Dictionary<string, SessionEntry>();

		/// <summary>
		///     expiration time of session in seconds
		/// </summary>
		private int m_sessionExpirationTimeInSec;

		/// <summary>
		/// Guards only creation of the singleton. Session data uses m_lockObject.
		/// </summary>
		private static readonly object sm_instanceLock = new object();

		/// <summary>
		///     Lock object for thread synchronization
		/// </summary>
		private object m_lockObject = new object();

		/// <summary>
		///     Thread and process save Singelton
		/// </summary>
		/// <returns></returns>
		public static SessionManager GetInstance()
		{
			lock (sm_instanceLock)
			{
				if (sm_instance == null)
				{
					sm_instance = new SessionManager();
				}
				return sm_instance;
			}
		}

		public int GetTimeoutSeconds()
		{
			return m_sessionExpirationTimeInSec;
		}

		public void SetTimeoutSeconds(int value)
		{
			m_sessionExpirationTimeInSec = value;
		}

		/// <summary>
		///     private default constructor
		/// </summary>
		private SessionManager()
		{
			m_dic = new Dictionary<string, SessionEntry>();
			m_sessionExpirationTimeInSec = DefaultExpirationSeconds;
		}

		/// <summary>
		///     default location of invalidation time of session
		/// </summary>
		/// <returns></returns>
		private DateTime GetNextExpiration()
		{
			// A timeout of zero or less still stamps now + 3600 s. The lookups then skip the
			// expiry check, while GetSessionId and RemoveExpired still compare Expires.
			if(m_sessionExpirationTimeInSec > 0)
			{
				return DateTime.Now.AddSeconds(m_sessionExpirationTimeInSec);
			}
			return DateTime.Now.AddSeconds(3600d);
		}

		/// <summary>
		///     generates a new Session Identifier
		/// </summary>
		/// <returns>cookie token of the session</returns>
		public string CreateSession(string infobGUIId, int userId, int useradmin, bool createCookieContent)
		{
			// The dictionary is keyed by this id. Callers get only the token, so GetSessionId maps
			// a token back by a linear scan.
			string sessionId = Guid.NewGuid().ToString();

			SessionEntry sI = new SessionEntry();
			{
				sI.SessionId = sessionId;
				sI.Expires = GetNextExpiration();
				sI.Token = HashSessionId(sessionId);
				if(createCookieContent)
				{
					// The suffix marks tokens created for cookies. HasAuthSuffix tests for it.
					sI.Token += StringTable.StringSlot066();
				}
				sI.UserName = infobGUIId;
				sI.AccessLevel = useradmin;
				sI.Permissions = userId;
			}
			;

			lock(m_lockObject)
			{
				// Add throws on a duplicate key. Each call makes a new GUID key.
				m_dic.Add(sessionId, sI);
			}

			_log.Debug(string.Format(StringTable.StringSlot256(), sessionId, sI.Expires.ToString()));

			return sI.Token;
		}

		/// <summary>
		///     registers a session for a given cookie token
		/// </summary>
		public void RegisterSession(string cookieId, string infobGUIId, int userId, int useradmin)
		{
			string sessionId = Guid.NewGuid().ToString();

			SessionEntry sI = new SessionEntry();
			{
				sI.SessionId = sessionId;
				sI.Expires = GetNextExpiration();
				// The token is stored as given, without hashing or suffix, so GetSessionId matches
				// it exactly.
				sI.Token = cookieId;
				sI.UserName = infobGUIId;
				sI.AccessLevel = useradmin;
				sI.Permissions = userId;
			}
			;

			lock(m_lockObject)
			{
				m_dic.Add(sessionId, sI);
			}

			_log.Debug(string.Format(StringTable.StringSlot257(), cookieId, sI.Expires.ToString()));
		}

		/// <summary>
		///     pruefe ob-session-id gu-ltig ist, also in der Ticktime steht
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns>-1 or the permissions</returns>
		public int GetPermissions(string sessionID)
		{
			SessionEntry value = FindValidSession(sessionID);
			if(value == null)
			{
				return -1;
			}
			return value.Permissions;
		}

		/// <summary>
		///     pruefe ob-session-id gu-ltig ist, also in der Ticktime steht
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns>the session or null</returns>
		private SessionEntry FindValidSession(string sessionID)
		{
			lock(m_lockObject)
			{
				if(!m_dic.ContainsKey(sessionID))
				{
					_log.DebugFormat(StringTable.StringSlot258(), sessionID);
					// RemoveExpired does not lock, so it is only called while m_lockObject is
					// held.
					RemoveExpired();
					return null;
				}
				// With a positive timeout, an entry counts as expired once now >= Expires. Expiry
				// also purges all other expired entries.
				if(m_sessionExpirationTimeInSec > 0)
				{
					DateTime value = DateTime.Now;
					if(value >= m_dic[sessionID].Expires)
					{
						_log.DebugFormat(StringTable.StringSlot259(), sessionID);
						RemoveExpired();
						return null;
					}
				}
				else
				{
					_log.DebugFormat(StringTable.StringSlot260(), m_dic.Count);
				}

				return m_dic[sessionID];
			}
		}

		/// <summary>
		///     pruefe ob-session-id gu-ltig ist, also in der Ticktime steht
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns>-1 or the useradmin</returns>
		public int GetAccessLevel(string sessionID)
		{
			SessionEntry value = FindValidSession(sessionID);
			if(value == null)
			{
				return -1;
			}
			return value.AccessLevel;
		}

		/// <summary>
		///     pruefe ob-session-id gu-ltig ist, also in der Ticktime steht
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns>true:false</returns>
		public bool IsValid(string sessionID)
		{
			lock(m_lockObject)
			{
				if(!m_dic.ContainsKey(sessionID))
				{
					_log.DebugFormat(StringTable.StringSlot258(), sessionID);
					RemoveExpired();
					return false;
				}
				if(m_sessionExpirationTimeInSec > 0)
				{
					DateTime value = DateTime.Now;
					if(value >= m_dic[sessionID].Expires)
					{
						_log.DebugFormat(StringTable.StringSlot259(), sessionID);
						RemoveExpired();
						return false;
					}
				}
				else
				{
					_log.DebugFormat(StringTable.StringSlot260(), m_dic.Count);
				}
			}

			return true;
		}

		/// <summary>
		///     session id of a valid session with the given cookie token
		/// </summary>
		/// <param name="cookieId"></param>
		/// <returns>session id or "" if not found</returns>
		public string GetSessionId(string cookieId)
		{
			lock(m_lockObject)
			{
				if(string.IsNullOrEmpty(cookieId))
				{
					return StringTable.StringSlot040();
				}
				foreach(SessionEntry value in m_dic.Values)
				{
					// Expired entries are skipped here but not removed.
					if(!(DateTime.Now >= value.Expires) && cookieId.Equals(value.Token))
					{
						return value.SessionId;
					}
				}
			}

			return StringTable.StringSlot040();
		}

		/// <summary>
		///     generates the SHA512 hash of the session id as lower case hex string
		/// </summary>
		/// <param name="ssid">Unique string SessionID</param>
		/// <returns>Hashcode</returns>
		private static string HashSessionId(string ssid)
		{
			ASCIIEncoding aSCII = new ASCIIEncoding();
			using(SHA512 sHA = new SHA512Managed())
			{
				// SHA-512 yields 64 bytes. BitConverter renders them as separated hex pairs, which
				// are rewritten and lower-cased.
				return BitConverter.ToString(sHA.ComputeHash(aSCII.GetBytes(ssid))).Replace(StringTable.StringSlot261(), StringTable.StringSlot040()).ToLower();
			}
		}

		/// <summary>
		///     checks if the cookie id ends with the suffix added on creation
		/// </summary>
		/// <param name="cookieId"></param>
		/// <returns>true: suffix present, false: empty or without suffix</returns>
		public static bool HasAuthSuffix(string cookieId)
		{
			if(string.IsNullOrEmpty(cookieId))
			{
				return false;
			}
			return cookieId.EndsWith(StringTable.StringSlot066());
		}

		/// <summary>
		///     extends the valid time of session
		/// </summary>
		/// <param name="sessionID"></param>
		public void RefreshSession(string sessionID)
		{
			lock(m_lockObject)
			{
				if(m_dic.ContainsKey(sessionID))
				{
					// Extends from now, not from the old expiry, and even if the session has
					// already expired but was not purged.
					m_dic[sessionID].Expires = GetNextExpiration();
				}
			}
		}

		/// <summary>
		///     abmelden
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns></returns>
		public bool RemoveSession(string sessionID)
		{
			// Expired or unknown ids return false, so removal never reports success for them.
			if(!IsValid(sessionID))
			{
				return false;
			}
			lock(m_lockObject)
			{
				m_dic.Remove(sessionID);
			}

			return true;
		}

		/// <summary>
		///     removes the expired sessions
		/// </summary>
		private void RemoveExpired()
		{
			// Keys are gathered first because a Dictionary cannot be changed while it is being
			// enumerated.
			List<string> list = new List<string>();
			foreach(string key in m_dic.Keys)
			{
				DateTime value = DateTime.Now;
				if(value >= m_dic[key].Expires)
				{
					list.Add(key);
				}
			}
			for(int i = 0; i < list.Count; i++)
			{
				m_dic.Remove(list[i]);
			}
		}

		/// <summary>
		///     user name from dictionary via session id
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns>user name of the session or an empty string</returns>
		public string GetUserName(string sessionID)
		{
			lock(m_lockObject)
			{
				// No expiry check here, so an expired but not yet purged session still yields its
				// user name.
				if(!m_dic.ContainsKey(sessionID))
				{
					_log.WarnFormat(StringTable.StringSlot262(), sessionID);
					return StringTable.StringSlot040();
				}
				return m_dic[sessionID].UserName;
			}
		}
	}
}
