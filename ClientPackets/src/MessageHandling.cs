/*
 * Defines the packet classes derived from ServerMessage and a set of plain data containers. Each
 * packet overrides TypeCode with its own numeric code and Description with a string from Messages,
 * and takes its data only through its constructor. The containers in the second namespace are
 * property bags with public get and set; most have no constructor logic. The two halves meet where
 * MessageRequestPacket wraps a WebSocketMessageRequestContainer. RedirectContainer keeps a static
 * counter that all its instances share, so each new one gets the next sequence number.
 */
using at;
using B;
using LorvaVikWebSocketClientHandling.DAOs;
using System.Collections.Generic;

namespace ClientPackets
{
    /// <summary>
    /// The token and authorization flag change only through private setters, which are called only
    /// from the constructor, and timeout and persistence are readonly, so nothing outside the class
    /// can change a packet's state after construction.
    /// </summary>
    public class AuthenticationPacket : ServerMessage
    {
        private bool isAuthorized;

        private string token;

        private readonly bool isPersistent;

        private readonly int timeout;

        public bool IsAuthorized()
        {
            return isAuthorized;
        }

        private void SetIsAuthorized(bool value)
        {
            isAuthorized = value;
        }

        public string Token()
        {
            return token;
        }

        private void SetToken(string value)
        {
            token = value;
        }

        public int Timeout()
        {
            return timeout;
        }

        public bool IsPersistent()
        {
            return isPersistent;
        }

        /// <summary>
        /// Timeout defaults to -1 when the caller leaves it out, so new AuthenticationPacket("t",
        /// true, false) gives Timeout() == -1.
        /// </summary>
        public AuthenticationPacket(string token, bool isAuthorized, bool isPersistent, int timeout = -1)
        {
            SetToken(token);
            SetIsAuthorized(isAuthorized);
            this.timeout = timeout;
            this.isPersistent = isPersistent;
        }

        /// <summary>
        /// The fixed codes returned in this file are 1, 2, 3, 4, 6, 100 and 101, each used once;
        /// SubscriptionPacket returns the inherited Unknown value instead.
        /// </summary>
        public override int TypeCode()
        {
            return 101;
        }

        public override string Description()
        {
            return Messages.ao();
        }
    }

    /// <summary>
    /// Keeps the reference it is given, not a copy, so later changes to the container's settable
    /// properties show through MessageRequest().
    /// </summary>
    public class MessageRequestPacket : ServerMessage
    {
        private readonly WebSocketMessageRequestContainer messageRequest;

        public WebSocketMessageRequestContainer MessageRequest()
        {
            return messageRequest;
        }

        public MessageRequestPacket(WebSocketMessageRequestContainer messageRequest)
        {
            this.messageRequest = messageRequest;
        }

        public override int TypeCode()
        {
            return 100;
        }

        public override string Description()
        {
            return Messages.aP();
        }
    }

    public class SubscriptionPacket : ServerMessage
    {
        /// <summary>
        /// Records which constructor built the packet: Default for the parameterless one, Custom
        /// when caller text was supplied.
        /// </summary>
        public enum SubscriptionMode
        {
            Default = 0,
            Custom = 1
        }

        /// <summary>
        /// This initializer runs before either constructor body, so the parameterless constructor
        /// keeps this text and the string constructor replaces it.
        /// </summary>
        private string text = Messages.ap();

        private SubscriptionMode mode;

        public SubscriptionPacket()
        {
            mode = SubscriptionMode.Default;
        }

        /// <summary>
        /// Mode becomes Custom whenever this constructor is used, even if the argument is null or
        /// equals the default text.
        /// </summary>
        public SubscriptionPacket(string text)
        {
            this.text = text;
            mode = SubscriptionMode.Custom;
        }

        public string Text()
        {
            return text;
        }

        public SubscriptionMode Mode()
        {
            return mode;
        }

        /// <summary>
        /// Returns the inherited Unknown member rather than a fixed number like the other packets.
        /// </summary>
        public override int TypeCode()
        {
            return Unknown;
        }

        public override string Description()
        {
            return Messages.aQ();
        }
    }

    /// <summary>
    /// The constructor stores the caller's array itself, so changes the caller makes to it
    /// afterwards are visible through Payload().
    /// </summary>
    public class BinaryPacket : ServerMessage
    {
        private byte[] payload;

        public byte[] Payload()
        {
            return payload;
        }

        public BinaryPacket(byte[] payload)
        {
            this.payload = payload;
        }

        public override int TypeCode()
        {
            return 4;
        }

        public override string Description()
        {
            return Messages.aq();
        }
    }

    public class ChannelPacket : ServerMessage
    {
        private string channel;

        private int count;

        private bool isEnabled;

        public string Channel()
        {
            return channel;
        }

        private void SetChannel(string value)
        {
            channel = value;
        }

        public int Count()
        {
            return count;
        }

        private void SetCount(int value)
        {
            count = value;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        private void SetIsEnabled(bool value)
        {
            isEnabled = value;
        }

        /// <summary>
        /// Each setter writes a separate field, so the order of the three calls makes no difference
        /// to the result.
        /// </summary>
        public ChannelPacket(string channel, int count, bool isEnabled)
        {
            SetChannel(channel);
            SetIsEnabled(isEnabled);
            SetCount(count);
        }

        public override int TypeCode()
        {
            return 6;
        }

        public override string Description()
        {
            return Messages.aR();
        }
    }

    public class TextPacket : ServerMessage
    {
        private string name2;

        public string Name2()
        {
            return name2;
        }

        public TextPacket(string name2)
        {
            this.name2 = name2;
        }

        public override int TypeCode()
        {
            return 3;
        }

        public override string Description()
        {
            return Messages.ar();
        }
    }

    /// <summary>
    /// Carries no data; only its type code 2 and its description set it apart.
    /// </summary>
    public class HeartbeatPacket : ServerMessage
    {
        public override int TypeCode()
        {
            return 2;
        }

        public override string Description()
        {
            return Messages.aS();
        }
    }

    public class HelloPacket : ServerMessage
    {
        private string label;

        public string Label()
        {
            return label;
        }

        public HelloPacket(string label)
        {
            this.label = label;
        }

        public override int TypeCode()
        {
            return 1;
        }

        public override string Description()
        {
            return Messages.@as();
        }
    }
}
namespace LorvaVikWebSocketClientHandling.DAOs
{

    /// <summary>
    /// The constructor requires only seq; type and payLoad stay null until assigned.
    /// </summary>
    public class WebSocketData
    {
        public string type { get; set; }
        public  int seq { get; set; }
        public List<string> payLoad { get; set; }

        public WebSocketData(int seq)
        {
            this.seq = seq;
        }
    }

    /// <summary>
    /// Same property names as WebSocketData, but payLoad is a single string and there is no
    /// constructor, so seq starts at 0.
    /// </summary>
    public class WebClientRequestContainer
    {
        public string type { get; set; }
        public int seq { get; set; }
        public string payLoad { get; set; }

    }

    public class WebSocketTransferContainer
    {
        public string MessageType { get; set; }
        public string JsonPayLoad { get; set; }
    }

    public class WebSocketMessageRequestContainer
    {
        public string JsonData { get; set; }
        public string Originator { get; set; }
        public int OperatorRoleId { get; set; }
    }

    public class WebSocketMessageAnswerContainer
    {
        public string JsonData { get; set; }
        public string Originator { get; set; }
    }

    public class WebSocketRequestContainer
    {
        public string Path { get; set; }
        /// <summary>
        /// Each entry is a string array whose length is not checked here.
        /// </summary>
        public List<string[]> KeyValueParams { get; set; }
        public int OperatorLevel { get; set; }
    }

    public class WebSocketReplyContainer
    {
        public int HttpStatus { get; set; }
        public string MimeType { get; set; }
        public string JsonPayload { get; set; }
    }

    public class ApplicationNotificationContainer
    {
        public string Notification { get; set; }
        public string Param { get; set; }
        public int UserID { get; set; }
        public bool IsGuest { get; set; }
    }

    public class Net2Version
    {
        public int major { get; set; }
        public int minor { get; set; }
        public int build { get; set; }

        public Net2Version()
        {
        }

        /// <summary>
        /// Values are copied only when the array has at least three elements; with fewer, major,
        /// minor and build all stay 0, and elements past the third are ignored. For example {2, 5,
        /// 1, 9} gives 2.5.1, while {2, 5} gives 0.0.0. A null array throws when Length is read.
        /// </summary>
        public Net2Version(int[] versions)
        {
            if (versions.Length >= 3)
            {
                this.major = versions[0];
                this.minor = versions[1];
                this.build = versions[2];
            }
        }
    }

    public class InitializationData
    {
        public Net2Version net2Version { get; set; }
        public string net2Language { get; set; }
    }

    public class CompanyInfo
    {
        public string logo { get; set; }
        public string text { get; set; }
    }

    public class RedirectContainer
    {
        /// <summary>
        /// Static, so one counter is shared by every RedirectContainer; it starts at 1 and is
        /// incremented before use.
        /// </summary>
        static int lastSeq =1;
        public string type { get; set; }
        public int seq { get; set; }
        public string payLoad { get; set; }
        public RedirectContainer()
        {
            type = "redirect";
            // Because of the pre-increment the first instance gets seq 2, the second 3, and so on.
            seq = ++lastSeq;


        }
    }
    public class Autorization
    {
        public string user { get; set; }
        public string password { get; set; }
    }

    public class KeyValue
    {
        public string key { get; set; }
        public string value { get; set; }
        public KeyValue() { }
        public KeyValue(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }

    public class WebProxyCookie : KeyValue
    {
        /// <summary>
        /// The cookie name is stored in the inherited key property.
        /// </summary>
        public WebProxyCookie(string name, string value) : base(name, value)
        {

        }
    }

    /// <summary>
    /// No constructor, so the lists, the authorization and the strings are all null until a caller
    /// sets them.
    /// </summary>
    public class WebSocketProxyPostRequestContainer
    {
        public string contentType { get; set; }
        public List<WebProxyCookie> cookie { get; set; }
        public string path { get; set; }
        public List<KeyValue> queryParam { get; set; }
        public string base64Content { get; set; }
        public Autorization authorization { get; set; }
    }

    public class WebSocketProxyM2MPostAnswerContainer
    {
        public string type { get; set; }
        public string contentType { get; set; }
        public List<WebProxyCookie> cookie { get; set; }
        public int httpCode { get; set; }
        public string base64Content { get; set; }
        public Dictionary<string, string> header { get; set; }

        /// <summary>
        /// Starts as a 200 answer of type "m2m_post" with an empty body. The content type comes
        /// from MimeTypes.GetMimeType("html"), and the cookie list and header dictionary start
        /// empty, so callers can add entries without creating them first.
        /// </summary>
        public WebSocketProxyM2MPostAnswerContainer()
        {
            this.type = "m2m_post";
            this.contentType = MimeTypes.GetMimeType("html");
            this.cookie = new List<WebProxyCookie>();
            this.httpCode = 200;
            this.base64Content = "";
            this.header = new Dictionary<string, string>();
        }
    }
}
