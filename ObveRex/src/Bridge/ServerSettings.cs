/*
 * Exposes the bridge server's configuration as typed properties over the string settings store
 * inherited from CustomizationsBase. Most getters fetch an entry with GetSetting, using a key from
 * StringTable. They convert it with bool.Parse, int.Parse or a cast, and on any exception return a
 * fallback instead of throwing. Setters turn the value back into text and call SetSetting. Secrets
 * go through PasswordCipher on both paths, so values written here reach the store in transformed
 * form. IsProxyReady and UseSslFrontendFallback are built by reading other properties, so each
 * access calls GetSetting again.
 */
using Newtonsoft.Json;
using Net2;
using ObveRex;
using log4net;
using Microsoft.Win32;
using System.Security.Authentication;
using A;
using B;
using a;
using Resources.Strings;

namespace Bridge
{
    /// <summary>
    /// Holds no instance fields of its own; every value lives behind the GetSetting, SetSetting and
    /// timeout accessors of CustomizationsBase.
    /// </summary>
    public class ServerSettings : CustomizationsBase
    {
        public const string ApplicationName = "ObveRex";
        public const string ServiceName = "ObveRex";

        /// <summary>
        /// Key names for the persisted settings; the protected ones are also visible to subclasses.
        /// </summary>
        private const string Net2OperatorNameKey = "net2OperatorName";
        private const string UseSslFrontendKey = "useSSLFrontend";
        private const string UseSslBackendKey = "useSSLBackend";
        private const string UseCertificateFileKey = "useCertificateFile";
        private const string BackendSslFileKey = "backendSSLFile";
        private const string FrontendSslFileKey = "frontendSSLFile";
        private const string FrontendSslProtoKey = "frontendSSLProto";
        private const string BackendPortKey = "backendPort";
        private const string FrontendCertificateDomainKey = "frontendCertificateDomain";
        private const string FrontendCertificatePasswordKey = "frontendCertificatePassword";
        private const string BackendCertificatePasswordKey = "backendCertificatePassword";
        private const string DocumentRootKey = "documentRoot";
        private const string ProxyM2mDisabledKey = "proxyM2mDisabled";
        private const string ProxyLoginDisabledKey = "proxyLoginDisabled";
        private const string GuestAllowedKey = "guestAllowed";
        protected const string GuestOperatorKey = "guestOperator";
        protected const string GuestRoleKey = "guestRole";
        private const string RemoteGuestAllowedKey = "remoteGuestAllowed";
        private const string ManualUserNameKey = "manualUserName";
        protected const string DisabledOperatorsKey = "disabledOperators";
        private const string ProxyEnabledKey = "proxyEnabled";
        private const string ProxyAddressKey = "proxyAddress";
        private const string ProxyPortKey = "proxyPort";
        private const string ProxySecretKey = "proxySecret";
        private const string ProxySecureKey = "proxySecure";
        protected const string WebSocketIgnoreExtensionsKey = "webSocketIgnoreExtensions";
        /// <summary>
        /// Default values; DefaultFrontendPort, DefaultBackendPort and DefaultConnectionLimit are
        /// what the matching getters return when reading or parsing fails.
        /// </summary>
        private const bool DefaultUseSslFrontend = false;
        private const bool DefaultUseSslBackend = false;
        private const bool DefaultUseCertificateFile = true;
        private const string DefaultBackendSslFile = "./LorvaVik.pfx";
        private const string DefaultFrontendSslFile = "";
        /// <summary>
        /// Flag combination Tls (192) | Tls11 (768) | Tls12 (3072) = 4032, the same value
        /// FrontendSslProto falls back to.
        /// </summary>
        private const SslProtocols DefaultFrontendSslProto = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
        private const int DefaultBackendPort = 55580;
        private const string DefaultFrontendCertificateDomain = "";
        private const string DefaultFrontendCertificatePassword = "";
        private const string DefaultBackendCertificatePassword = "CERTIFICATE_PASSWORD";
        private const string DefaultNet2OperatorName = "System engineer";
        private const string DefaultDocumentRoot = "../../DocumentRoot";
        private const bool DefaultProxyM2mDisabled = false;
        protected const int DefaultGuestOperator = -1;
        private const int DefaultConnectionLimit = 40;
        private const bool DefaultProxyLoginDisabled = false;
        private const bool DefaultRemoteGuestAllowed = false;
        private const int DefaultFrontendPort = 443;
        private const bool DefaultProxySecure = true;
        private const string DefaultProxySecret = "";
        protected const bool DefaultWebSocketIgnoreExtensions = false;

        public override string ReadApplicationName
        {
            get { return StringTable.StringSlot001(); }
        }

        public override string ReadApplicationVersion
        {
            get { return StringTable.StringSlot001(); }
        }

        public override LicenceType GetLogLevel
        {
            get { return LicenceType.WebServer; }
        }

        /// <summary>
        /// Boolean settings are written as bool.ToString() text, "True" or "False", which
        /// bool.Parse reads back case-insensitively. A failed read, a null entry or text such as
        /// "yes" throws and lands in the catch. Like UseCertificateFile, this one then returns
        /// true.
        /// </summary>
        public bool UseSslFrontend
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot328()));
                }
                catch
                {
                    return true;
                }
            }
            set { SetSetting(StringTable.StringSlot328(), value.ToString()); }
        }

        /// <summary>
        /// Same boolean pattern; a missing or unparsable entry reads as false.
        /// </summary>
        public bool ProxyM2mDisabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot329()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot329(), value.ToString()); }
        }

        public bool ProxyLoginDisabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot330()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot330(), value.ToString()); }
        }

        /// <summary>
        /// Example: stored "8443" gives 8443, while "abc" or "99999999999" (overflow) makes
        /// int.Parse throw and gives 443. Zero or negative numbers parse fine and are returned
        /// unchanged.
        /// </summary>
        public int FrontendPort
        {
            get
            {
                try
                {
                    return int.Parse(GetSetting(StringTable.StringSlot331()));
                }
                catch
                {
                    return DefaultFrontendPort;
                }
            }
            set { SetSetting(StringTable.StringSlot331(), value.ToString()); }
        }

        /// <summary>
        /// Text settings are returned exactly as stored, so a null or empty result passes straight
        /// through. The StringTable fallback is used only when GetSetting itself throws.
        /// </summary>
        public string DocumentRoot
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot332());
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot332(), value);
            }
        }

        /// <summary>
        /// Written through PasswordCipher.A with true as second argument and read through
        /// PasswordCipher.a. An exception from reading the entry or from PasswordCipher.a is
        /// caught, and the fallback is returned.
        /// </summary>
        public string ProxySecret
        {
            get
            {
                try
                {
                    return PasswordCipher.a(GetSetting(StringTable.StringSlot333()));
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot333(), PasswordCipher.A(value, true));
            }
        }

        public bool GuestAllowed
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot334()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot334(), value.ToString()); }
        }

        /// <summary>
        /// True only when guests are allowed, FrontendPort is above zero, and both DocumentRoot and
        /// ProxySecret are non-empty. &amp;&amp; stops at the first false, so later settings are
        /// not read. Example: guests allowed, port stored as "abc" (read as 443), DocumentRoot set,
        /// empty secret gives false.
        /// </summary>
        public bool IsProxyReady
        {
            get
            {
                return GuestAllowed && FrontendPort > 0 && !string.IsNullOrEmpty(DocumentRoot) && !string.IsNullOrEmpty(ProxySecret);
            }
        }

        /// <summary>
        /// Its fallback comes from its own StringTable slot rather than the slot shared by
        /// DocumentRoot and the other text settings.
        /// </summary>
        public string ProxyAddress
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot335());
                }
                catch
                {
                    return StringTable.StringSlot336();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot335(), value);
            }
        }

        public bool RemoteGuestAllowed
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot337()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot337(), value.ToString()); }
        }

        /// <summary>
        /// Like UseSslFrontend, falls back to true when the entry is missing or unparsable.
        /// </summary>
        public bool UseCertificateFile
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot338()));
                }
                catch
                {
                    return true;
                }
            }
            set { SetSetting(StringTable.StringSlot338(), value.ToString()); }
        }

        /// <summary>
        /// String pattern as DocumentRoot, with its own fallback slot.
        /// </summary>
        public string FrontendCertificateDomain
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot339());
                }
                catch
                {
                    return StringTable.StringSlot340();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot339(), value);
            }
        }

        public bool UseSslBackend
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot341()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot341(), value.ToString()); }
        }

        public string FrontendSslFile
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot342());
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot342(), value);
            }
        }

        /// <summary>
        /// Persisted as the enum's integer value, not its name: the setter passes (int)value and
        /// the getter parses an int and casts it. Example: Tls12 alone is stored as 3072, while a
        /// stored name such as "Tls12" fails int.Parse and yields 4032. The cast accepts any
        /// integer, defined flag or not.
        /// </summary>
        public SslProtocols FrontendSslProto
        {
            get
            {
                try
                {
                    return (SslProtocols)int.Parse(GetSetting(StringTable.StringSlot343()));
                }
                catch
                {
                    return SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
                }
            }
            set { SetSetting(StringTable.StringSlot343(), (int)value); }
        }

        /// <summary>
        /// String pattern with its own fallback slot; null or empty stored text is returned
        /// unchanged.
        /// </summary>
        public string BackendSslFile
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot344());
                }
                catch
                {
                    return StringTable.StringSlot345();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot344(), value);
            }
        }

        /// <summary>
        /// Same PasswordCipher round trip as ProxySecret.
        /// </summary>
        public string FrontendCertificatePassword
        {
            get
            {
                try
                {
                    return PasswordCipher.a(GetSetting(StringTable.StringSlot346()));
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set { SetSetting(StringTable.StringSlot346(), PasswordCipher.A(value, true)); }
        }

        /// <summary>
        /// Same PasswordCipher round trip; its fallback comes from a different StringTable slot
        /// than the other two secrets.
        /// </summary>
        public string BackendCertificatePassword
        {
            get
            {
                try
                {
                    return PasswordCipher.a(GetSetting(StringTable.StringSlot347()));
                }
                catch
                {
                    return StringTable.StringSlot348();
                }
            }
            set { SetSetting(StringTable.StringSlot347(), PasswordCipher.A(value, true)); }
        }

        public string ManualUserName
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot349());
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot349(), value);
            }
        }

        /// <summary>
        /// Bypasses GetSetting entirely: reads and writes go to the base class timeout accessors,
        /// so there is no parse step or fallback here.
        /// </summary>
        public int ConnectionTimeout
        {
            get { return base.GetTimeout(); }
            set { base.SetTimeout(value); }
        }

        /// <summary>
        /// Falls back to 55580 when the entry can't be read or parsed.
        /// </summary>
        public int BackendPort
        {
            get
            {
                try
                {
                    return int.Parse(GetSetting(StringTable.StringSlot350()));
                }
                catch
                {
                    return DefaultBackendPort;
                }
            }
            set { SetSetting(StringTable.StringSlot350(), value.ToString()); }
        }

        /// <summary>
        /// Falls back to false; it also serves as the fallback for UseSslFrontendFallback.
        /// </summary>
        public bool UseCertificateFile2
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot351()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot351(), value.ToString()); }
        }

        /// <summary>
        /// When its own entry fails, returns whatever UseCertificateFile2 gives, which falls back
        /// to false itself. With neither entry set the result is false. With only
        /// UseCertificateFile2 stored as "True", the result is true.
        /// </summary>
        public bool UseSslFrontendFallback
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot352()));
                }
                catch
                {
                    return UseCertificateFile2;
                }
            }
            set { SetSetting(StringTable.StringSlot352(), value.ToString()); }
        }

        /// <summary>
        /// Returns -1 when the entry is missing or unparsable, so callers get -1 rather than an
        /// exception.
        /// </summary>
        public int MaxOperators
        {
            get
            {
                try
                {
                    return int.Parse(GetSetting(StringTable.StringSlot353()));
                }
                catch
                {
                    return -1;
                }
            }
            set { SetSetting(StringTable.StringSlot353(), value.ToString()); }
        }

        /// <summary>
        /// Falls back to 40 on a read or parse failure.
        /// </summary>
        public int ConnectionLimit
        {
            get
            {
                try
                {
                    return int.Parse(GetSetting(StringTable.StringSlot354()));
                }
                catch
                {
                    return DefaultConnectionLimit;
                }
            }
            set { SetSetting(StringTable.StringSlot354(), value.ToString()); }
        }

        /// <summary>
        /// Independent of IsProxyReady, which does not read this flag.
        /// </summary>
        public bool ProxyEnabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot355()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot355(), value.ToString()); }
        }

        public string Net2OperatorName
        {
            get
            {
                try
                {
                    return GetSetting(StringTable.StringSlot356());
                }
                catch
                {
                    return StringTable.StringSlot040();
                }
            }
            set
            {
                SetSetting(StringTable.StringSlot356(), value);
            }
        }

        /// <summary>
        /// Boolean pattern; a missing or unparsable entry reads as false.
        /// </summary>
        public bool GuestRoleEnabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetSetting(StringTable.StringSlot357()));
                }
                catch
                {
                    return false;
                }
            }
            set { SetSetting(StringTable.StringSlot357(), value.ToString()); }
        }
    }
}
