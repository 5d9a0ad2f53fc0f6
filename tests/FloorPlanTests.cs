using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LorvaTro.DAO;
using LorvaTro.Logic;
using LorvaVikWebSocketClientHandling.DAOs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Parking.Tests
{
    // The service's logic on a copy of the demo data (its floor plan FP_1: parking A's entrance barrier 1000001 and the
    // office door 1000005), at the Pro level set by the test, its web client on an app endpoint played here.
    public class FloorPlanFixture : WebFixture
    {
        public FloorPlanFixture()
            : base(folder => "ServerPort=" + BridgeFixture.FreePort() + "\nNetworkEnabled=true\nBaseFolder=" + Path.Combine(folder, "FloorPlans"))
        {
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
            string svg = "<svg\n  width=\"30mm\"\n  height=\"19.6\">\n<text>Étage</text>\n</svg>";
            File.WriteAllText(Path.Combine(folder, "FP_1", "Floor.svg"), svg);
            var plans = new List<FloorPlan>();
            Assert.True(FloorPlanUtils.ReadWidgetCacheInformation(plans, folder));
            Assert.Equal(30, plans.Single().width);
            Assert.Equal(20, plans.Single().height);
            Assert.Equal(svg, Encoding.UTF8.GetString(Convert.FromBase64String(plans.Single().backgroundSvg)));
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
            Action<int> controlDoor = function => service.Request(uuid, "control_door", new { address = 1000001, function });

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
