/*
 * Holds static helpers for the bridge: normalizing root and route paths, rewriting one JSON body,
 * looking up and removing entries in key/value lists, filtering cookies, building query strings,
 * giving Unix time and checking backend names. DebugFlags is a shared bit mask that other classes
 * test: bits 4 and 8 in WebSocketSession2 and bit 16 in WebServerHost.
 */
using ObveRex.DAOs;
using log4net;
using Newtonsoft.Json;
using Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Bridge
{
    public class RequestHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot095());
        public static int DebugFlags = 0;

        /// <summary>
        /// Returns null and logs a warning when the search marker is absent or the parsed object
        /// lacks the slot-090 member. Otherwise that member is serialized twice, giving a JSON
        /// string literal that holds JSON. The result keeps the input up to and including the
        /// marker, then that literal, then the slot-091 suffix. Everything after the marker in the
        /// input is dropped.
        /// </summary>
        public static string RewriteJsonBody(string tmp)
        {
            string workData = StringTable.StringSlot040();
            string search = StringTable.StringSlot087();
            int poz = tmp.IndexOf(search);
            if (poz >= 0)
            {
                if (tmp.EndsWith(StringTable.StringSlot088()))
                {
                    // Replace substitutes every occurrence in tmp, not only the one at the end.
                    tmp = tmp.Replace(StringTable.StringSlot088(), StringTable.StringSlot089());
                }
                dynamic obj = JsonConvert.DeserializeObject(tmp);
                if (obj[StringTable.StringSlot090()] != null)
                {
                    workData = JsonConvert.SerializeObject(JsonConvert.SerializeObject(obj[StringTable.StringSlot090()]));
                    return tmp.Substring(0, poz + search.Length) + workData + StringTable.StringSlot091();
                }
            }
            Logger.WarnFormat(StringTable.StringSlot092(), tmp);
            return null;
        }

        /// <summary>
        /// Reduces a path to its first segment with the slot-093 prefix. For "api/x" without the
        /// prefix, the text is cut at the first '/' to "api" and the prefix is prepended. With the
        /// prefix present, the search for '/' starts at index 1 so a leading character is not taken
        /// as the cut point. Trailing '/' are trimmed, and a result containing slot-094 text is
        /// rejected with null.
        /// </summary>
        public static string NormalizeRootPath(string v)
        {
            if (!v.StartsWith(StringTable.StringSlot093()))
            {
                int i = v.IndexOf('/');
                if (i > 0)
                {
                    v = v.Substring(0, i);
                }
                v = StringTable.StringSlot093() + v;
            }
            else
            {
                int i = v.IndexOf('/', 1);
                if (i > 0)
                {
                    v = v.Substring(0, i); // should start with '/' anyway
            }
            }
            v = v.TrimEnd('/');
            if (v.Contains(StringTable.StringSlot094()))
            {
                return null;
            }

            return v;
        }
        
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC, with the fraction truncated by the int cast.
        /// </summary>
        public static int GetUnixTime()
        {
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        
        /// <summary>
        /// Exact, case-sensitive match against the keys of the host's Services collection.
        /// </summary>
        public static bool HasBackend(string v)
        {
            return WebHost.GetInstance().Services.Keys.Contains(v);
        }

        /// <summary>
        /// Adds the prefix if it is missing and removes one trailing prefix, except when the value
        /// is the prefix alone, which is kept.
        /// </summary>
        public static string NormalizeRoutePath(string v)
        {
            if (!v.StartsWith(StringTable.StringSlot093()))
            {
                v = StringTable.StringSlot093() + v;
            }
            if (v.Length > 1 && v.EndsWith(StringTable.StringSlot093()))
            {
                v = v.Substring(0, v.Length - 1);
            }
            return v;
        }

        /// <summary>
        /// The first entry whose key matches with case-sensitive Equals wins. On a miss, s is null
        /// and the result is false.
        /// </summary>
        internal static bool TryGetKeyValue(List<KeyValue> rq, String v, out string s)
        {
            foreach (KeyValue rp in rq)
            {
                if (rp.key.Equals(v))
                {
                    s = rp.value;
                    return true;
                }
            }

            s = null;
            return false;
        }

        /// <summary>
        /// Only the first matching entry is removed. The match is found first and removed after the
        /// loop because changing a List while enumerating it throws.
        /// </summary>
        internal static void RemoveKey(List<KeyValue> rq, string v)
        {
            KeyValue keyValue = null;

            foreach (KeyValue rp in rq)
            {
                if (rp.key.Equals(v))
                {
                    keyValue = rp;
                    break;
                }
            }
            if (keyValue != null)
            {
                rq.Remove(keyValue);
            }
        }

        /// <summary>
        /// Keeps only cookies whose key equals proto. A null list yields an empty collection.
        /// </summary>
        internal static WebSocketSharp.Net.CookieCollection GetCookies(List<WebProxyCookie> s, string proto)
        {
            WebSocketSharp.Net.CookieCollection coll = new WebSocketSharp.Net.CookieCollection();
            if (s != null)
            {
                foreach (var cookie in s)
                {
                    if (proto.Equals(cookie.key))
                    {
                        coll.Add(new WebSocketSharp.Net.Cookie(cookie.key, cookie.value));
                    }
                }
            }
            return coll;
        }

        /// <summary>
        /// The NameValueCollection indexer joins repeated values for one key with commas, so each
        /// key appears once. A null collection gives an empty list.
        /// </summary>
        internal static List<KeyValue> ToKeyValues(System.Collections.Specialized.NameValueCollection c)
        {
            List<KeyValue> ret = new List<KeyValue>();
            if (c != null)
            {
                foreach (var key in c.Keys)
                {
                    ret.Add(new KeyValue((string)key, c[(string)key]));
                }
            }
            return ret;
        }

        /// <summary>
        /// Example: "a" with pairs (x,1),(y,2) becomes "/a", then the slot-093 suffix if missing,
        /// then "?x=1&amp;y=2". Keys and values are appended without escaping.
        /// </summary>
        internal static string BuildQueryString(string str, List<KeyValue> list)
        {
            StringBuilder sb = new StringBuilder();
            if (!str.StartsWith(StringTable.StringSlot093()))
            {
                sb.Append('/');
            }
            sb.Append(str);
            if (!str.EndsWith(StringTable.StringSlot093()))
            {
                sb.Append(StringTable.StringSlot093());
            }
            // Despite its name, this flag becomes true after the first pair is written, so '?'
            // precedes the first pair and '&' precedes each later pair.
            bool first = false;
            foreach (KeyValue kv in list)
            {
                if (first)
                {
                    sb.Append('&');
                }
                else
                {
                    first = true;
                    sb.Append('?');
                }
                sb.Append(kv.key).Append('=').Append(kv.value);
            }
            return sb.ToString();
        }
    }
}
