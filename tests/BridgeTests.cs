using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Contracts;
using B;
using Bridge;
using ClientPackets;
using LorvaVikWebSocketClientHandling.DAOs;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

namespace Parking.Tests
{
    // The bridge (ServerService) started once on a temp data folder: its front end, its app server and the
    // access-control stand-in's operators (WebHost is made once per process).
    public class BridgeFixture : IDisposable
    {
        /// <summary>
        /// Both ports are fixed before settings.cfg is written, so the file can name them before
        /// Start reads it.
        /// </summary>
        public readonly int FrontPort = FreePort(), AppPort = FreePort();
        /// <summary>
        /// A new Guid per fixture gives each run its own data folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bridge" + Guid.NewGuid().ToString("N"));
        readonly ServerService service = new ServerService();

        public BridgeFixture()
        {
            Directory.CreateDirectory(Folder);
            // The front end's archive holds a single index.html. It is written before Start, into
            // the folder the service is started on.
            Zip(Path.Combine(Folder, "webapp.zip"), "<html>login</html>");
            File.WriteAllLines(Path.Combine(Folder, "settings.cfg"), new[] {
                "frontendPort=" + FrontPort, "backendPort=" + AppPort, "useSSLFrontend=False", "useSSLBackend=False",
                "documentRoot=" + Folder + Path.DirectorySeparatorChar, "manualUserName=parking",
                "backendPassword=" + A.PasswordCipher.A("secret", true) });
            // Start comes last, so every file it reads is already in the folder.
            service.Start(Folder);
        }

        public void Dispose()
        {
            service.Stop();
        }

        /// <summary>
        /// Port 0 lets the OS choose a free port. The listener is stopped so the service can bind
        /// that port itself.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Zip(string file, string indexHtml)
        {
            // The writer is disposed before the archive, so the entry is flushed before the
            // archive is finished.
            using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("index.html").Open()))
                writer.Write(indexHtml);
        }
    }

    public class BridgeTests : IClassFixture<BridgeFixture>
    {
        readonly BridgeFixture bridge;

        public BridgeTests(BridgeFixture bridge)
        {
            this.bridge = bridge;
        }

        // A browser's websocket on the bridge's front end; what it receives is queued.
        class Browser : IDisposable
        {
            /// <summary>
            /// OnMessage runs on the websocket's own thread. The blocking collection lets the test
            /// thread wait for what arrives.
            /// </summary>
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
            readonly WebSocket socket;

            public Browser(int port, string path, string token = null)
            {
                socket = new WebSocket("ws://127.0.0.1:" + port + path);
                // The session cookie is sent only when a token is given. The login socket is
                // opened without one.
                if (token != null)
                    socket.SetCookie(new WebSocketSharp.Net.Cookie("sessionId", token));
                socket.OnMessage += (s, e) => Received.Add(e.Data);
                socket.Connect();
                // Connect is synchronous, so IsAlive is false at once if the handshake was
                // refused.
                Assert.True(socket.IsAlive, "the browser's websocket did not open");
            }

            public void Send(string data) { socket.Send(data); }

            public JObject Next()
            {
                Assert.True(Received.TryTake(out string data, TimeSpan.FromSeconds(10)), "the browser got nothing");
                return JObject.Parse(data);
            }

            public void Dispose() { socket.Close(); }
        }

        class Endpoint : IServerEndpoint
        {
            public int Port;
            public string Folder;
            public string getServerAddress() { return "127.0.0.1"; }
            public int getServerPort() { return Port; }
            public bool useSecure() { return false; }
            public string getUsername() { return "parking"; }
            public string getPassword() { return "secret"; }
            public string getWebAppPath() { return Folder; }
            public string getSerialNumber() { return "SN-7"; }
            public int getDebugMode() { return 0; }
            public string getProxyId() { return null; }
        }

        /// <summary>
        /// Events of other types are dequeued and dropped until one of type T arrives. Each wait is
        /// bounded to 10 s so the test fails instead of hanging.
        /// </summary>
        static T Next<T>(EventQueue<QueuedEvent> queue) where T : QueuedEvent
        {
            while (true)
            {
                var take = Task.Run(() => queue.Dequeue());
                Assert.True(take.Wait(TimeSpan.FromSeconds(10)), "nothing reached the app");
                if (take.Result is T found)
                    return found;
            }
        }

        static JObject Login(Browser browser, string user, string password)
        {
            // User and password are put into the JSON as they are, so they must not contain quotes
            // or backslashes.
            browser.Send("{\"type\":\"authenticate\",\"seq\":1,\"payLoad\":{\"user\":\"" + user + "\",\"password\":\"" + password + "\"}}");
            JObject answer = browser.Next();
            Assert.Equal("auth_token", (string)answer["type"]);
            return answer;
        }

        [Fact]
        public void LoginOverTheLoginSocketGivesATokenAndTheAppsOnlyForTheRightPassword()
        {
            using (var browser = new Browser(bridge.FrontPort, "/login/"))
            {
                // A refused login still answers auth_token, with an empty token and nothing after
                // it.
                Assert.Equal("", (string)Login(browser, "admin", "wrong")["payLoad"]["token"]);
                Assert.False(browser.Received.TryTake(out _, 500), "a refused login got more than its empty token");

                Thread.Sleep(5100); // the front end refuses logins within 5 s of the last one
                Assert.NotEmpty((string)Login(browser, "admin", "admin")["payLoad"]["token"]);
                // A successful login is followed by a repository message.
                Assert.Equal("repository", (string)browser.Next()["type"]);
            }
        }

        [Fact]
        public void TheParkingServicesClientConnectsAndABrowserMessageReachesIt()
        {
            // The app's archive sits in its own folder with different content, so the page served
            // at /SN-7/ can only have come from the app.
            string folder = Path.Combine(bridge.Folder, "app") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            BridgeFixture.Zip(folder + "webapp.zip", "<html>parking app</html>");
            var queue = new EventQueue<QueuedEvent>();
            var app = new ProxyWebSocketClient<InitializationData>(new Endpoint { Port = bridge.AppPort, Folder = folder }, queue, false);
            try
            {
                Assert.True(app.Connect());
                // Polls for up to 100 × 100 ms = 10 s. The path comes from the endpoint's serial
                // number "SN-7".
                for (int i = 0; i < 100 && !RequestHelper.HasBackend("/SN-7"); i++)
                    Thread.Sleep(100);
                Assert.True(RequestHelper.HasBackend("/SN-7"), "the app was not registered at the front end");

                // a signed-in browser gets the app's page from the app through the front end
                string token = WebHost.GetInstance().BuildSessionToken("admin", 1, 0);
                using (var web = new WebClient())
                {
                    web.Headers.Add(HttpRequestHeader.Cookie, "sessionId=" + token);
                    Assert.Equal("<html>parking app</html>", web.DownloadString("http://127.0.0.1:" + bridge.FrontPort + "/SN-7/"));
                    // a form posted below the app goes to the app, which answers class requests with 400
                    var posted = Assert.Throws<WebException>(() => web.UploadString("http://127.0.0.1:" + bridge.FrontPort + "/SN-7/form", "a=b"));
                    // WebClient throws on a 4xx answer, so the status is read from the exception's
                    // response.
                    Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)posted.Response).StatusCode);
                }

                using (var browser = new Browser(bridge.FrontPort, "/SN-7", token))
                {
                    // Opening the browser's socket with a valid token shows up in the app's queue
                    // as an authorized AuthenticationPacket.
                    var attached = Next<AuthenticationPacket>(queue);
                    Assert.True(attached.IsAuthorized());
                    Assert.Equal(1, attached.Timeout()); // the operator id

                    browser.Send("{\"type\":\"user_list\"}");
                    var request = Next<MessageRequestPacket>(queue).MessageRequest();
                    Assert.Equal("{\"type\":\"user_list\"}", request.JsonData);
                    // The originator is the attach packet's token, and it is what routes an answer
                    // back to this browser.
                    Assert.Equal(attached.Token(), request.Originator);
                    Assert.Equal(0, request.OperatorRoleId);

                    app.SendMessageAnswer(new WebSocketMessageAnswerContainer { JsonData = "{\"users\":[]}", Originator = request.Originator });
                    // Compared in compact form, because the reply is reparsed into a JObject.
                    Assert.Equal("{\"users\":[]}", browser.Next().ToString(Newtonsoft.Json.Formatting.None));
                }
                // Closing the browser at the end of the using block reaches the app as an
                // unauthorized AuthenticationPacket.
                Assert.False(Next<AuthenticationPacket>(queue).IsAuthorized());
            }
            finally
            {
                // Disposed in finally, so a failed assertion does not leave the app connected to
                // the shared fixture's bridge.
                app.Dispose();
            }
        }
    }
}
