using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LorvaTro.DAO;
using LorvaTro.Logic;
using LorvaVikWebSocketClientHandling.DAOs;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

namespace Parking.Tests
{
    // The service's logic on a copy of the demo data (its floor plan FP_1: parking A's entrance barrier 1000001 and the
    // office door 1000005), at the Pro level set by the test, its web client on an app endpoint played here.
    public class FloorPlanFixture : IDisposable
    {
        public class AppEndpoint : WebSocketBehavior
        {
            public static readonly BlockingCollection<JObject> Received = new BlockingCollection<JObject>();
            public static AppEndpoint Current;

            protected override void OnOpen() { Current = this; }

            protected override void OnMessage(MessageEventArgs e)
            {
                JObject container = JObject.Parse(e.Data);
                if ((string)container["MessageType"] == "WebSocketMessage")
                    Received.Add(JObject.Parse((string)container["JsonPayLoad"]));
            }

            public void SendContainer(string type, object payLoad)
            {
                Send(JsonConvert.SerializeObject(new WebSocketTransferContainer { MessageType = type, JsonPayLoad = JsonConvert.SerializeObject(payLoad) }));
            }
        }

        public readonly string Folder = LedTests.CopyOfDemoData();
        readonly HttpServer server;
        readonly MainLogic logic;

        public FloorPlanFixture()
        {
            int port = BridgeFixture.FreePort();
            server = new HttpServer("http://127.0.0.1:" + port);
            server.AddWebSocketService<AppEndpoint>("/apps");
            server.Start();
            File.AppendAllText(Path.Combine(Folder, "settings.cfg"), "\nDefaultPortSetting=" + port + "\nServerPort=" + BridgeFixture.FreePort() + "\nNetworkEnabled=true\nBaseFolder=" + Path.Combine(Folder, "FloorPlans") + "\n");
            logic = LedTests.StartService(Folder);
            for (int i = 0; i < 300 && AppEndpoint.Current == null; i++)
                System.Threading.Thread.Sleep(100);
        }

        public void Dispose()
        {
            logic.Stop();
            server.Stop();
        }

        // A browser attached by the bridge (admin, operator 1): its backend initialisation.
        public JObject Attach(out string uuid)
        {
            uuid = Guid.NewGuid().ToString();
            AppEndpoint.Current.SendContainer("ApplicationNotification", new ApplicationNotificationContainer { Notification = "NotificationServerInitalized", Param = uuid, UserID = 1 });
            return Next(uuid, "backend_initialize");
        }

        // The next message of that type sent to the uuid ("" = every browser), skipping others.
        public JObject Next(string originator, string type)
        {
            while (true)
            {
                Assert.True(AppEndpoint.Received.TryTake(out JObject answer, TimeSpan.FromSeconds(15)), "the service sent no " + type);
                JObject message = JObject.Parse((string)answer["JsonData"]);
                if ((string)answer["Originator"] == originator && (string)message["type"] == type)
                    return message;
            }
        }

        // The state in the next widget_state broadcast of that ACU.
        public JObject NextWidgetState(int serial)
        {
            JObject payLoad;
            do payLoad = (JObject)Next("", "widget_state")["payLoad"];
            while ((string)payLoad["id"] != serial.ToString());
            return (JObject)payLoad["state"];
        }

        public object Sql(string sql)
        {
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(Folder, "accesscontrol.db") + ";Pooling=False"))
            {
                db.Open();
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }
    }

    public class FloorPlanTests : IClassFixture<FloorPlanFixture>
    {
        readonly FloorPlanFixture service;

        public FloorPlanTests(FloorPlanFixture service)
        {
            this.service = service;
        }

        // The demo plan (size on the root <svg line) reaches the browser with its widgets; a plan whose size is on the
        // lines after <svg is read too, one whose height only comes after the next tag is rejected.
        [Fact]
        public void FloorPlanIsReadWithItsSizeAndWidgets()
        {
            JObject plan = (JObject)service.Attach(out _)["payLoad"]["floorPlans"].Single();
            Assert.Equal("Parking A", (string)plan["name"]);
            Assert.Equal(800, (int)plan["width"]);
            Assert.Equal(400, (int)plan["height"]);
            Assert.StartsWith("<svg ", Encoding.ASCII.GetString(Convert.FromBase64String((string)plan["backgroundSvg"])));
            Assert.Equal(new[] { "1000001", "1000005" }, plan["widgets"].Select(w => (string)w["attributes"]["id"]));

            string folder = Path.Combine(Path.GetTempPath(), "fp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "FP_1"));
            File.WriteAllText(Path.Combine(folder, "FP_1", "Widgets.json"), "[{\"attributes\":{\"id\":\"7\"}}]");
            File.WriteAllText(Path.Combine(folder, "FP_1", "Floor.svg"), "<svg\n  width=\"30\"\n  height=\"20\">\n</svg>");
            var plans = new List<FloorPlan>();
            Assert.True(FloorPlanUtils.ReadWidgetCacheInformation(plans, folder));
            Assert.Equal(30, plans.Single().width);
            Assert.Equal(20, plans.Single().height);
            File.WriteAllText(Path.Combine(folder, "FP_1", "Floor.svg"), "<svg width=\"30\">\n<rect x=\"0\"/>\n  height=\"20\"\n</svg>");
            Assert.False(FloorPlanUtils.ReadWidgetCacheInformation(plans, folder));
        }

        // The office door (its widget's state from the door contacts) opened and closed in the stand-in.
        [Fact]
        public void DoorOpenedInTheStandInChangesItsWidgetStateInTheNextBroadcast()
        {
            service.Sql("INSERT INTO PendingEvents (EventType, SerialNumber, SubAddress, UserID, CardNumber) VALUES (47, 1000005, 1, 0, 0)");
            JObject state = service.NextWidgetState(1000005);
            Assert.True((bool)state["opened"]);
            Assert.False((bool)state["closed"]);

            service.Sql("INSERT INTO PendingEvents (EventType, SerialNumber, SubAddress, UserID, CardNumber) VALUES (48, 1000005, 1, 0, 0)");
            Assert.True((bool)service.NextWidgetState(1000005)["closed"]);
        }

        // control_door from an administrator: hold (2) holds relay 2 of the barrier open and is kept for a restart,
        // close (0) closes it again.
        [Fact]
        public void ControlDoorHoldSetsTheRelayInTheStandIn()
        {
            service.Attach(out string uuid);
            Action<int> controlDoor = function =>
            {
                string json = JsonConvert.SerializeObject(new { type = "control_door", seq = 3, payLoad = JsonConvert.SerializeObject(new { address = 1000001, function }) });
                FloorPlanFixture.AppEndpoint.Current.SendContainer("WebSocketMessage", new WebSocketMessageRequestContainer { JsonData = json, Originator = uuid, OperatorRoleId = 0 });
            };

            controlDoor(2);
            Assert.True((bool)service.NextWidgetState(1000001)["heldOpen"]);
            Assert.Equal(2L, service.Sql("SELECT State FROM Relays WHERE SerialNumber = 1000001 AND RelayIndex = 1"));
            Assert.Contains("\"IsHoldOpen\":true", (string)service.Sql("SELECT group_concat(Data) FROM PersistentItems"));

            controlDoor(0);
            Assert.False((bool)service.NextWidgetState(1000001)["heldOpen"]);
            Assert.Equal(0L, service.Sql("SELECT State FROM Relays WHERE SerialNumber = 1000001 AND RelayIndex = 1"));
        }
    }
}
