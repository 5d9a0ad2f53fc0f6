using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using App.Contracts;
using at;
using B;
using ClientPackets;
using Ionic.Zip;
using LorvaVikWebSocketClientHandling.DAOs;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

namespace Parking.Tests
{
    public class ClientPacketsTests
    {
        class Endpoint : IServerEndpoint
        {
            public int Port;
            /// <summary>
            /// Mutable so one test can set a wrong password.
            /// </summary>
            public string Password = "secret";
            public string Folder;
            public string getServerAddress() { return "127.0.0.1"; }
            public int getServerPort() { return Port; }
            public bool useSecure() { return false; }
            public string getUsername() { return "parking"; }
            public string getPassword() { return Password; }
            public string getWebAppPath() { return Folder; }
            public string getSerialNumber() { return "SN-42"; }
            public int getDebugMode() { return 1; }
            public string getProxyId() { return null; }
        }

        // The bridge's end of the app link: records what the app sends.
        public class AppEnd : WebSocketBehavior
        {
            /// <summary>
            /// websocket-sharp makes a behaviour instance per session, so messages are collected in
            /// a static field.
            /// </summary>
            public static readonly BlockingCollection<string> Received = new BlockingCollection<string>();
            protected override void OnMessage(MessageEventArgs e) { Received.Add(e.Data); }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static WebSocketServer StartServer(int port)
        {
            var server = new WebSocketServer("ws://127.0.0.1:" + port);
            // Basic authentication that knows only parking/secret. A null credential refuses any
            // other user.
            server.AuthenticationSchemes = WebSocketSharp.Net.AuthenticationSchemes.Basic;
            server.Realm = "test";
            server.UserCredentialsFinder = id => id.Name == "parking" ? new WebSocketSharp.Net.NetworkCredential("parking", "secret") : null;
            // The client has to connect on Messages.WebSocketPath to reach this end.
            server.AddWebSocketService<AppEnd>(Messages.WebSocketPath);
            server.Start();
            return server;
        }

        static Endpoint NewEndpoint(int port)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var zip = new ZipFile())
            {
                zip.AddEntry("index.html", Encoding.ASCII.GetBytes("<html>parking</html>"));
                // The archive's index.html is what the "/" request below returns.
                zip.Save(folder + Messages.WebAppPath);
            }
            return new Endpoint { Port = port, Folder = folder };
        }

        static T Next<T>(EventQueue<QueuedEvent> queue) where T : QueuedEvent
        {
            // Unlike the bridge tests' helper, the first queued event must already be of type T.
            var take = Task.Run(() => queue.Dequeue());
            Assert.True(take.Wait(TimeSpan.FromSeconds(10)), "nothing arrived in the queue");
            return Assert.IsType<T>(take.Result);
        }

        static ApplicationNotificationContainer NextNotification()
        {
            Assert.True(AppEnd.Received.TryTake(out string data, TimeSpan.FromSeconds(10)), "the app sent nothing");
            // Messages are nested: a transfer container whose JsonPayLoad is itself JSON.
            var transfer = JsonConvert.DeserializeObject<WebSocketTransferContainer>(data);
            Assert.Equal(Messages.ApplicationNotification, transfer.MessageType);
            return JsonConvert.DeserializeObject<ApplicationNotificationContainer>(transfer.JsonPayLoad);
        }

        static void ToApp(WebSocketServer server, string type, object payload)
        {
            string json = JsonConvert.SerializeObject(new WebSocketTransferContainer { MessageType = type, JsonPayLoad = JsonConvert.SerializeObject(payload) });
            // Broadcast reaches every session, and only one client is connected here.
            server.WebSocketServices[Messages.WebSocketPath].Sessions.Broadcast(json);
        }

        [Fact]
        public void AppAnnouncesItselfAndBrowserMessageArrivesAsRequestPacket()
        {
            int port = FreePort();
            var server = StartServer(port);
            var queue = new EventQueue<QueuedEvent>();
            var client = new ProxyWebSocketClient<InitializationData>(NewEndpoint(port), queue, false);
            // The handler's result is sent as the Initialization notification's parameter.
            client.AddInitializationHandler(() => new InitializationData { net2Language = "en" });
            try
            {
                Assert.True(client.Connect());
                // The first queued event is a heartbeat with type code 2.
                Assert.Equal(2, Next<HeartbeatPacket>(queue).TypeCode());

                // After connecting, the app sends init with its serial number, then
                // initialization, then version, in that order.
                var init = NextNotification();
                Assert.Equal(Messages.NotificationInit, init.Notification);
                Assert.Equal("SN-42", init.Param);
                var initialization = NextNotification();
                Assert.Equal(Messages.NotificationInitialization, initialization.Notification);
                Assert.Equal("en", JsonConvert.DeserializeObject<InitializationData>(initialization.Param).net2Language);
                Assert.Equal(Messages.VersionInit, NextNotification().Notification);

                ToApp(server, Messages.WebSocketMessage, new WebSocketMessageRequestContainer { JsonData = "{\"type\":\"user_list\"}", Originator = "browser-1", OperatorRoleId = 3 });
                var request = Next<MessageRequestPacket>(queue);
                Assert.Equal(100, request.TypeCode());
                Assert.Equal("{\"type\":\"user_list\"}", request.MessageRequest().JsonData);
                Assert.Equal("browser-1", request.MessageRequest().Originator);
                Assert.Equal(3, request.MessageRequest().OperatorRoleId);

                // a web file asked for by the bridge comes back from the app's archive
                ToApp(server, Messages.NotificationQuestion, new WebSocketRequestContainer { Path = "/" });
                Assert.True(AppEnd.Received.TryTake(out string data, TimeSpan.FromSeconds(10)));
                var reply = JsonConvert.DeserializeObject<WebSocketReplyContainer>(JsonConvert.DeserializeObject<WebSocketTransferContainer>(data).JsonPayLoad);
                Assert.Equal(200, reply.HttpStatus);
                Assert.Equal("text/html", reply.MimeType);
                // JsonPayload is a JSON string holding the file's bytes in base64.
                Assert.Equal("<html>parking</html>", Encoding.UTF8.GetString(Convert.FromBase64String(JsonConvert.DeserializeObject<string>(reply.JsonPayload))));
            }
            finally
            {
                // The client is disposed before the server stops, so the client closes its
                // connection first.
                client.Dispose();
                server.Stop();
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            int port = FreePort();
            var server = StartServer(port);
            var queue = new EventQueue<QueuedEvent>();
            var endpoint = NewEndpoint(port);
            endpoint.Password = "wrong";
            var client = new ProxyWebSocketClient<InitializationData>(endpoint, queue, false);
            try
            {
                // Refused credentials make Connect return false instead of throwing.
                Assert.False(client.Connect());
                Assert.False(client.IsConnected());
            }
            finally
            {
                client.Dispose();
                server.Stop();
            }
        }
    }
}
