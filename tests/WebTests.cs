using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using App.Configuration;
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
    // The service's logic started on a copy of the demo data (Pro level, set by the test) whose web client connects to
    // the bridge's app endpoint, played here: a browser's request goes in as the bridge sends it, the answers come out.
    public class WebFixture : IDisposable
    {
        // The app endpoint "/apps": what the service sends is queued, Send hands a container to the service.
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

        // cameras off (their server's fixed port is for the README's start)
        public WebFixture() : this(folder => "UseSsl=False") { }

        // settings: more settings of the copy (given its folder), appended after the app endpoint's port
        protected WebFixture(Func<string, string> settings)
        {
            int port = BridgeFixture.FreePort();
            AppEndpoint.Current = null;
            while (AppEndpoint.Received.TryTake(out _)) { }
            server = new HttpServer("http://127.0.0.1:" + port);
            server.AddWebSocketService<AppEndpoint>("/apps");
            server.Start();
            File.AppendAllText(Path.Combine(Folder, "settings.cfg"), "\nDefaultPortSetting=" + port + "\n" + settings(Folder) + "\n");
            logic = LedTests.StartService(Folder);
            for (int i = 0; i < 300 && AppEndpoint.Current == null; i++)
                System.Threading.Thread.Sleep(100);
        }

        public void Dispose()
        {
            logic.Stop();
            server.Stop();
        }

        // A browser attached by the bridge (operator id, its uuid): the service answers with its backend initialisation.
        public string Attach(int operatorId)
        {
            string uuid = Guid.NewGuid().ToString();
            AppEndpoint.Current.SendContainer("ApplicationNotification", new ApplicationNotificationContainer { Notification = "NotificationServerInitalized", Param = uuid, UserID = operatorId });
            JObject init = Next(uuid);
            Assert.Equal("backend_initialize", (string)init["type"]);
            return uuid;
        }

        // A browser's JSON ({type, seq, payLoad as a JSON string}) as the bridge hands it on.
        public void Request(string uuid, string type, object payLoad, int role = 0)
        {
            string json = JsonConvert.SerializeObject(new { type, seq = 7, payLoad = JsonConvert.SerializeObject(payLoad) });
            AppEndpoint.Current.SendContainer("WebSocketMessage", new WebSocketMessageRequestContainer { JsonData = json, Originator = uuid, OperatorRoleId = role });
        }

        // The next answer sent to the uuid ("" = to every browser), skipping others.
        public JObject Next(string originator)
        {
            while (true)
            {
                Assert.True(AppEndpoint.Received.TryTake(out JObject answer, TimeSpan.FromSeconds(15)), "the service sent no answer");
                if ((string)answer["Originator"] == originator)
                    return JObject.Parse((string)answer["JsonData"]);
            }
        }

        // On the access-control stand-in's database, or another database file of the data folder.
        public object Sql(string sql, string file = "accesscontrol.db")
        {
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(Folder, file) + ";Pooling=False"))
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

    public class WebTests : IClassFixture<WebFixture>
    {
        readonly WebFixture web;

        public WebTests(WebFixture web)
        {
            this.web = web;
        }

        static readonly string[] NoFields = new string[14];

        // adjust_counter sets the department's counter, stored by the access-control server, and is broadcast to every browser.
        [Fact]
        public void AdjustCounterChangesTheCounterAndBroadcastsIt()
        {
            string uuid = web.Attach(1);
            web.Request(uuid, "adjust_counter", new { parkingId = 1, departmentId = 1, current = 6 });
            JObject broadcast;
            do broadcast = web.Next("");
            while (!broadcast.ToString().Contains("\"parkingId\": 1"));
            Assert.Equal("counter_values", (string)broadcast["type"]);
            Assert.Equal(6, (int)broadcast["payLoad"].Single(c => (int)c["departmentId"] == 1)["current"]);
            var proxy = new B.ControllerProxy(Path.Combine(web.Folder, "accesscontrol.db"));
            var counters = (DictParkingCounterInfo)proxy.b(new ParkingR2Settings().ApplicationName(), DictParkingCounterInfo.ClassName);
            proxy.Close();
            Assert.Equal(6, counters[1].Single(c => c.DepartmentId == 1).CurrentlyPresent);
        }

        // allow_passing at parking A's entrance reader (peripheral 1) opens relay 1 of its ACU.
        [Fact]
        public void AllowPassingOpensTheReadersRelay()
        {
            string uuid = web.Attach(1);
            web.Request(uuid, "allow_passing", new { address = "1", direction = "in", departmentId = 1, uuid = "" });
            for (int i = 0; i < 100 && Convert.ToInt32(web.Sql("SELECT COUNT(*) FROM CommandLog WHERE Command = 'ControlRelay' AND Details LIKE 'serial=1000001 relay=1 function=1%'")) == 0; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(1L, web.Sql("SELECT COUNT(*) FROM CommandLog WHERE Command = 'ControlRelay' AND Details LIKE 'serial=1000001 relay=1 function=1%'"));
        }

        // add_user creates the user in the access-control server; user_list and user_info then return it from there.
        [Fact]
        public void AddedUserIsReturnedByUserInfo()
        {
            string uuid = web.Attach(1);
            web.Request(uuid, "add_user", new { departmentId = 1, accessLevelId = 2, firstName = "Web", surName = "Added", pin = 4711, fields = NoFields,
                tokens = new[] { new { type = 0, value = "7001", isLost = false } } });
            JObject added = web.Next(uuid);
            Assert.Equal("error", (string)added["type"]);
            Assert.Equal(0, (int)added["payLoad"]["errorNo"]);

            web.Request(uuid, "user_list", new { departmentId = 1 });
            string list = web.Next(uuid).ToString();
            int userId = Convert.ToInt32(web.Sql("SELECT UserID FROM Users WHERE FirstName = 'Web' AND Surname = 'Added'"));
            Assert.Contains("Added", list);

            web.Request(uuid, "user_info", new { userId });
            JObject info = web.Next(uuid);
            Assert.Equal("Web", (string)info["payLoad"]["firstName"]);
            Assert.Equal(2, (int)info["payLoad"]["accessLevelId"]);
            Assert.Equal(4711, (int)info["payLoad"]["pin"]);
            Assert.Equal("7001", (string)info["payLoad"]["tokens"].Single()["value"]);
        }

        // A browser's report 7 (CSV) and 6 (PDF) of the ticker-box events: a refused card of Anna (Staff, a department of
        // operator 1) at parking A's entrance comes back as the report answer's data.
        [Fact]
        public void TickerBoxReportsComeBackToTheBrowserAsCsvAndPdf()
        {
            string uuid = web.Attach(1);
            web.Sql("UPDATE Users SET Surname = 'Bergström' WHERE UserID = 1");
            web.Sql("INSERT INTO PendingEvents (EventType, SerialNumber, SubAddress, UserID, CardNumber) VALUES (23, 1000001, 1, 1, 1001)");
            for (int i = 0; i < 100 && Convert.ToInt32(web.Sql("SELECT COUNT(*) FROM PendingEvents")) > 0; i++)
                System.Threading.Thread.Sleep(100);
            foreach (int reportId in new[] { 7, 6 })
            {
                web.Request(uuid, "report", new { reportId, language = "en", dateFormat = "yyyy-MM-dd", parking = new[] { 0 },
                    timePeriod = new { start = DateTime.Now.AddDays(-2), end = DateTime.Now.AddHours(1) } });
                JObject answer;
                do answer = web.Next(uuid);
                while ((string)answer["type"] != "report");
                string data = (string)answer["payLoad"]["data"];
                byte[] file = Convert.FromBase64String(data.Substring(data.IndexOf(',') + 1));
                string text = reportId == 7 ? Encoding.UTF8.GetString(file)
                    : Encoding.GetEncoding(1252).GetString(new iTextSharp.text.pdf.PdfReader(file).GetPageContent(1));
                Assert.Contains(reportId == 7 ? "Bergström" : "Berg", text);
            }
        }

        // Requests that can not be read are dropped, however many come in a row: the next request is answered.
        [Fact]
        public void UnreadableRequestsAreDroppedAndTheNextIsAnswered()
        {
            string uuid = web.Attach(1);
            foreach (string body in new[] { "", "{", "", "{" })
                WebFixture.AppEndpoint.Current.SendContainer("WebSocketMessage", new WebSocketMessageRequestContainer { JsonData = body, Originator = uuid });
            web.Request(uuid, "user_info", new { userId = 1 });
            Assert.Equal("Anna", (string)web.Next(uuid)["payLoad"]["firstName"]);
        }

        // allow_passing at parking B's entrance (peripheral 5) while its ACU's intruder alarm is set: refused, and the
        // local log's row of it is a refusal (a warning).
        [Fact]
        public void AllowPassingRefusedForTheIntruderAlarmIsLoggedAsARefusal()
        {
            string uuid = web.Attach(1);
            web.Sql("UPDATE Doors SET IntruderAlarm = 1 WHERE SerialNumber = 1000003");
            try
            {
                web.Request(uuid, "allow_passing", new { address = "5", direction = "in", departmentId = 1, uuid = "" });
                const string Refusal = "SELECT EventTypeID FROM ParkingLog WHERE SerialNumber = 1000003";
                for (int i = 0; i < 100 && web.Sql(Refusal, "LocalParking.sdf") == null; i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal(560L, web.Sql(Refusal, "LocalParking.sdf"));
                Assert.Equal(0L, web.Sql("SELECT COUNT(*) FROM CommandLog WHERE Command = 'ControlRelay' AND Details LIKE 'serial=1000003 %'"));
            }
            finally
            {
                web.Sql("UPDATE Doors SET IntruderAlarm = 0 WHERE SerialNumber = 1000003");
            }
        }

        // Rights come from the settings' operator entries (R_<operator>_<adjust>_<pass>_<manage>=<department>): admin may not
        // manage Visitors' users, and the supervisor has no entry at all.
        [Fact]
        public void RequestWithoutTheOperatorsDepartmentRightGetsTheErrorAnswer()
        {
            string admin = web.Attach(1);
            web.Request(admin, "add_user", new { departmentId = 2, accessLevelId = 2, firstName = "Not", surName = "Added", fields = NoFields, tokens = new object[0] });
            Assert.Equal(21, (int)web.Next(admin)["payLoad"]["errorNo"]); // NO_USER_UPDATE_NR
            Assert.Equal(0L, web.Sql("SELECT COUNT(*) FROM Users WHERE FirstName = 'Not'"));

            string supervisor = web.Attach(2);
            web.Request(supervisor, "adjust_counter", new { parkingId = 0, departmentId = 2, current = 1 }, 10);
            Assert.Equal(10, (int)web.Next(supervisor)["payLoad"]["errorNo"]); // NO_ADJUSTMENT_NO_OPERATOR_RIGHTS
        }
    }
}
