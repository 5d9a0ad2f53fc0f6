using System.Security.Authentication;
using A;
using Resources.Strings;

namespace Bridge
{
    /// <summary>
    /// The settings of the bridge as its service logic reads them: the stored options of
    /// ServerSettings, and the few that only the service reads (start, app server login, guest
    /// identity, login page, notification server). Every getter falls back to a fixed value.
    /// </summary>
    internal class ServiceSettings : ServerSettings
    {
        /// <summary>start enabled</summary>
        public bool R() { return ReadBool(StringTable.StringSlot041(), true); }
        public void D(bool value) { SetSetting(StringTable.StringSlot041(), value.ToString()); }
        public void X() { Save(); }

        // front end (browsers)
        public int v() { return FrontendPort; }
        public string ae() { return DocumentRoot; }
        public bool ad() { return UseSslFrontend; }
        public bool aF() { return UseCertificateFile; }
        public string af() { return FrontendSslFile; }
        public string aH() { return FrontendCertificatePassword; }
        public string aI() { return FrontendCertificateDomain; }
        public SslProtocols aG() { return FrontendSslProto; }

        // app server (the apps' websocket endpoint, Basic login)
        public int aJ() { return BackendPort; }
        public bool aE() { return UseSslBackend; }
        public string ag() { return BackendSslFile; }
        public string ah() { return BackendCertificatePassword; }
        public string aD() { return ManualUserName; }
        public string o()
        {
            try
            {
                return PasswordCipher.a(GetSetting(StringTable.StringSlot043()));
            }
            catch
            {
                return StringTable.StringSlot040();
            }
        }

        // guests and the login page
        public bool aj() { return GuestAllowed; }
        public int ak() { return ReadInt(GuestOperatorKey, DefaultGuestOperator); }
        public int aL() { return ReadInt(GuestRoleKey, -1); }
        public bool aK() { return RemoteGuestAllowed; }
        public bool al() { return ReadBool(StringTable.StringSlot044(), false); }
        public string aM() { return ReadText(DisabledOperatorsKey); }
        public bool am() { return ReadBool(WebSocketIgnoreExtensionsKey, DefaultWebSocketIgnoreExtensions); }
        public int C() { return DebugFlags(); }

        // notification server
        public bool ac() { return ReadBool(StringTable.StringSlot046(), false); }
        public int aa() { return ReadInt(StringTable.StringSlot047(), 0); }
        public string aB() { return ReadText(StringTable.StringSlot048()); }
        public string ab() { return ReadText(StringTable.StringSlot049()); }
        public string Z() { return ReadText(StringTable.StringSlot050()); }
        public string z() { return ReadText(StringTable.StringSlot051()); }
        public bool aA() { return ReadBool(StringTable.StringSlot052(), false); }

        private bool ReadBool(string key, bool fallback)
        {
            bool value;
            return bool.TryParse(ReadText(key), out value) ? value : fallback;
        }

        private int ReadInt(string key, int fallback)
        {
            int value;
            return int.TryParse(ReadText(key), out value) ? value : fallback;
        }

        private string ReadText(string key)
        {
            try
            {
                return GetSetting(key);
            }
            catch
            {
                return StringTable.StringSlot040();
            }
        }
    }
}
