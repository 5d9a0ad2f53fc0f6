using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using B;
using log4net.Appender;
using LorvaTro.DAO;
using LorvaTro.Logic;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Parking.Tests
{
    /// <summary>
    /// Cards at parking readers, through MainLogic and AccessHandling on the access-control stand-in: a pending-event row
    /// is the card, the stand-in's command log and stored counters and the local database show the result.
    /// Parking 0: entrance ACU 1000001 (reader peripheral 1), exit ACU 1000002 (peripheral 3); parking 1: 1000003 / 1000004.
    /// </summary>
    public class CardTests
    {
        const string StoreKey = "Parking_R2";
        static readonly MemoryAppender Log = new MemoryAppender();

        static CardTests()
        {
            log4net.Config.BasicConfigurator.Configure(Log);
        }

        // Counters as the setup program stores them: parking -> (department, name, max, present).
        static DictParkingCounterInfo Counters(params (int parking, int dept, string name, int max, int present)[] rows)
        {
            DictParkingCounterInfo dict = new DictParkingCounterInfo();
            foreach (var r in rows)
            {
                if (!dict.ContainsKey(r.parking))
                    dict.Add(r.parking, new List<ParkingCounterInfo>());
                dict[r.parking].Add(new ParkingCounterInfo(r.parking, r.dept, 0, r.name, r.max, 0, r.present));
            }
            return dict;
        }

        sealed class Service : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "cards-" + Guid.NewGuid().ToString("N"));
            readonly MainLogic logic = new MainLogic();
            public string Db => Path.Combine(Folder, "accesscontrol.db");

            public Service(DictParkingCounterInfo counters, params string[] extraSettings)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllLines(Path.Combine(Folder, "settings.cfg"), new[]
                {
                    "PN_0=Parking A", "PN_1=Parking B",
                    "ENT_0_0=1", "EXT_0_0=3", "ENT_1_0=5", "EXT_1_0=7",
                    "ProcessThreads=6", "LoadTimeoutMs=2000", "ConnectTimeoutSeconds=600", "ReadDataEnabled=false",
                    // the guest user field and its marker, as the setup program's guest page sets them (read at Pro level)
                    "GuestMarker=Field11_50", "GuestField=GUEST",
                }.Concat(extraSettings));
                ControllerProxy proxy = new ControllerProxy(Db); // made from the seed, with its department limits
                if (counters != null)
                    proxy.A(StoreKey, DictParkingCounterInfo.ClassName, counters);
                proxy.Close();
                // The service's threads carry the data folder in their log lines, so each test reads its own service's log.
                log4net.LogicalThreadContext.Properties["folder"] = Folder;
                logic.SetPluginHandler(new Client.ServiceHandler());
                logic.Start(Folder);
                Assert.True(Wait(() => Logged("**Startup code finished.**"), 30), "service start");
            }

            public void Card(int type, int serial, int subAddress, int user, int card)
            {
                Sql(Db, "INSERT INTO PendingEvents (EventType, SerialNumber, SubAddress, UserID, CardNumber) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    type, serial, subAddress, user, card);
            }

            public bool Logged(string text)
            {
                return Log.GetEvents().Any(e => e.RenderedMessage.Contains(text) && Folder.Equals(e.LookupProperty("folder")));
            }

            public List<string> Commands(string command)
            {
                return Rows(Db, "SELECT Details FROM CommandLog WHERE Command = @p0 ORDER BY ID", command).Select(r => (string)r[0]).ToList();
            }

            public int Present(int parking, int dept)
            {
                ControllerProxy proxy = new ControllerProxy(Db);
                DictParkingCounterInfo dict = (DictParkingCounterInfo)proxy.b(StoreKey, DictParkingCounterInfo.ClassName);
                proxy.Close();
                return dict[parking].First(p => p.DepartmentId == dept).CurrentlyPresent;
            }

            public void Dispose()
            {
                logic.Stop();
            }
        }

        static bool Wait(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        static List<object[]> Rows(string file, string sql, params object[] args)
        {
            List<object[]> rows = new List<object[]>();
            if (!File.Exists(file))
                return rows;
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        object[] row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        static void Sql(string file, string sql, params object[] args)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                cmd.ExecuteNonQuery();
            }
        }

        // The local log's rows (ParkingLog.LogEventType) of a user at an ACU, in the data folder's local database.
        static List<long> LocalLogTypes(Service s, int user, int serial)
        {
            return Rows(Path.Combine(s.Folder, "LocalParking.sdf"), "SELECT LogEventType FROM ParkingLog WHERE ZallerenUserId = @p0 AND SerialNumber = @p1 ORDER BY EventId",
                user, serial).Select(r => Convert.ToInt64(r[0])).ToList();
        }

        [Fact]
        public void AllowedEntranceOpensTheBarrierAndCountsTheCarInAndTheExitCountsItOut()
        {
            using (Service s = new Service(null)) // the seed's limits: parking 0 Staff 10, nobody present
            {
                s.Card(20, 1000001, 1, 1, 1001); // Anna (Staff) at the entrance of parking A

                Assert.True(Wait(() => s.Commands("ControlRelay").Count > 0, 10), "barrier relay");
                // The card's barrier is relay 2 of the ACU (relay 1 is for camera reads), opened for the relay time.
                Assert.Equal("serial=1000001 relay=2 function=1 timeMs=2000", s.Commands("ControlRelay").Single());
                Assert.True(Wait(() => s.Present(0, 1) == 1, 5), "counter up");
                Assert.True(Wait(() => LocalLogTypes(s, 1, 1000001).Contains(7), 5), "local log ENTRANCE_ALLOWED_ACU");
                Assert.True(Wait(() => s.Commands("FlashAccessAllowed").Contains("serial=1000001 subAddress=1"), 10), "green flash");

                Thread.Sleep(6500); // past the same-user hold-off
                s.Card(20, 1000002, 1, 1, 1001); // and out through the exit
                Assert.True(Wait(() => s.Commands("ControlRelay").Any(c => c.StartsWith("serial=1000002 relay=2 function=1")), 10), "exit barrier");
                Assert.True(Wait(() => s.Present(0, 1) == 0, 5), "counter down");
                Assert.True(Wait(() => LocalLogTypes(s, 1, 1000002).Contains(1), 5), "local log EXIT_ALLOWED_ACU");
            }
        }

        [Fact]
        public void EntranceIsRefusedAndFlashedRedWhenTheDepartmentIsFull()
        {
            using (Service s = new Service(Counters((0, 1, "Staff", 5, 0), (0, 2, "Visitors", 1, 1))))
            {
                s.Card(20, 1000001, 1, 4, 1004); // David (Visitors, 1 of 1 present)

                Assert.True(Wait(() => s.Commands("FlashAccessDenied").Contains("serial=1000001 subAddress=1"), 10), "red flash");
                Assert.True(Wait(() => LocalLogTypes(s, 4, 1000001).Contains(11), 5), "local log ENTRANCE_DENIED_FULL");
                Assert.Empty(s.Commands("ControlRelay"));
                Assert.Equal(1, s.Present(0, 2));
            }
        }

        [Fact]
        public void ASecondSwipeWithinTheSameUserHoldOffIsIgnored()
        {
            using (Service s = new Service(Counters((0, 1, "Staff", 5, 0))))
            {
                s.Card(20, 1000001, 1, 2, 1002);
                s.Card(20, 1000001, 1, 2, 1002);

                Assert.True(Wait(() => s.Logged("Ignoring access event for userId: 2 "), 10), "second swipe ignored");
                Assert.Single(s.Commands("ControlRelay"));
                Assert.Equal(1, s.Present(0, 1));
            }
        }

        // Only parking A lets unregulated users in (UNREG_0): parking B, without a setting of its own, refuses them.
        // With anti-passback on exit, an exit of a user who never entered is refused and logged as a refusal (a warning).
        [Fact]
        public void UnregulatedUserIsRefusedWhereItsParkingHasNoSettingAndAnAntiPassbackRefusalIsLoggedAsOne()
        {
            using (Service s = new Service(null, "UNREG_0=true", "AutoAddGuests=true"))
            {
                s.Card(20, 1000003, 1, 4, 1004); // David (Visitors, not counted at parking B)
                Assert.True(Wait(() => s.Commands("FlashAccessDenied").Contains("serial=1000003 subAddress=1"), 10), "red flash at parking B");

                s.Card(20, 1000002, 1, 1, 1001); // Anna at parking A's exit, never entered
                Assert.True(Wait(() => s.Commands("FlashAccessDenied").Contains("serial=1000002 subAddress=1"), 10), "red flash at the exit");
                Assert.Empty(s.Commands("ControlRelay"));
                Func<List<long>> rows = () => Rows(Path.Combine(s.Folder, "LocalParking.sdf"), "SELECT EventTypeID FROM ParkingLog WHERE ZallerenUserId = 1 AND SerialNumber = 1000002")
                    .Select(r => Convert.ToInt64(r[0])).ToList();
                Assert.True(Wait(() => rows().Count > 0, 5), "local log row");
                Assert.All(rows(), id => Assert.Equal(560L, id));
            }
        }

        [Fact]
        public void TheAutoClearResetsTheCountersOfItsParkingAtItsTime()
        {
            DateTime at = DateTime.Now.AddSeconds(70); // its minute begins 10 to 70 s from now
            using (Service s = new Service(Counters((0, 1, "Staff", 5, 3), (0, 2, "Visitors", 2, 2), (1, 1, "Staff", 5, 4)),
                $"C_0_{at.Hour}_{at.Minute}=true"))
            {
                Assert.Equal(3, s.Present(0, 1));
                Assert.True(Wait(() => s.Present(0, 1) == 0 && s.Present(0, 2) == 0, 80), "parking 0 cleared");
                Assert.Equal(4, s.Present(1, 1));
            }
        }
    }
}
