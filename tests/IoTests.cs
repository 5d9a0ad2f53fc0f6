using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using App.Configuration;
using App.Keys;
using LorvaTro.DAO;
using LorvaTro.Logic;
using Microsoft.Data.Sqlite;
using Modbus.Icpcon;
using Xunit;

namespace Parking.Tests
{
    public class IoTests
    {
        /// <summary>
        /// Serial numbers of parking A's entrance and exit barriers in the demo data.
        /// </summary>
        private const int EntranceA = 1000001, ExitA = 1000002;

        /// <summary>
        /// Polls every 50 ms. The condition is checked once more after the deadline, so one met at
        /// the last moment still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int seconds = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        private static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The demo data is located from the solution folder, whatever output folder the tests
            // run from.
            while (!File.Exists(Path.Combine(dir, "Parking.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        // The demo data folder (without the files a run makes), parking A's Staff limited to one place, the I/O keys added as the setup program stores them.
        private static string DataFolder(Dictionary<string, string> ioKeys)
        {
            string demo = Path.Combine(RepoRoot(), "stubs", "demo");
            string folder = Path.Combine(Path.GetTempPath(), "io-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(demo, "*", SearchOption.AllDirectories))
            {
                // Keeps the path relative to the demo folder; the + 1 drops the separator.
                string target = Path.Combine(folder, file.Substring(demo.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The database and .sdf files are left out, so every run starts without earlier
                // state. Their directories are still created.
                if (Path.GetFileName(file) != "accesscontrol.db" && Path.GetExtension(file) != ".sdf")
                    File.Copy(file, target);
            }
            ParkingR2Settings settings = new ParkingR2Settings();
            settings.Load(Path.Combine(folder, "settings.cfg"));
            settings.RelayOpenSeconds(0);
            foreach (KeyValuePair<string, string> key in ioKeys)
                settings.A(key.Key, key.Value);
            settings.AntiPassbackExit(ioKeys.Keys.Any(k => k.StartsWith("ICP")));
            settings.Save();
            var counters = new DictParkingCounterInfo();
            // Parking 0's Staff is limited to one place, so a single car fills it. Parking 1
            // allows 10.
            counters.Add(0, new List<ParkingCounterInfo> { new ParkingCounterInfo(0, 1, 0, "Staff", 1, 0, 0) });
            counters.Add(1, new List<ParkingCounterInfo> { new ParkingCounterInfo(1, 1, 0, "Staff", 10, 0, 0) });
            var proxy = new B.ControllerProxy(Path.Combine(folder, "accesscontrol.db"));
            proxy.SetPersistentItem(settings.ApplicationName(), DictParkingCounterInfo.ClassName, counters);
            proxy.Close();
            return folder;
        }

        private static int Sql(string folder, string sql)
        {
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(folder, "accesscontrol.db")))
            {
                db.Open();
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // A query that returns no row yields 0.
                    return Convert.ToInt32(cmd.ExecuteScalar() ?? 0);
                }
            }
        }

        private static int Relays(string folder, int serial)
        {
            // The space after the serial in the pattern keeps 1000001 from also matching longer
            // serials that start with it.
            return Sql(folder, "SELECT COUNT(*) FROM CommandLog WHERE Command = 'ControlRelay' AND Details LIKE 'serial=" + serial + " %'");
        }

        private static int Present(string folder)
        {
            var proxy = new B.ControllerProxy(Path.Combine(folder, "accesscontrol.db"));
            var counters = (DictParkingCounterInfo)proxy.b(new ParkingR2Settings().ApplicationName(), DictParkingCounterInfo.ClassName);
            proxy.Close();
            // Reads the count the service stored for parking 0's Staff, not one held in the
            // running logic.
            return counters[0].First(c => c.DepartmentId == 1).CurrentlyPresent;
        }

        private static MainLogic Start(string folder)
        {
            var logic = new MainLogic();
            logic.SetPluginHandler(new Client.ServiceHandler());
            logic.Start(folder);
            return logic;
        }

        // A rising input on a built-in I/O board (remote opening: parking A, Staff, entrance) opens the entrance barrier and counts the car in.
        [Fact]
        public void BuiltInBoardRemoteOpeningOpensBarrierAndCounts()
        {
            string folder = DataFolder(new Dictionary<string, string> { { StringTable.GetEntry162() + "_0_00:1E:C0:00:00:01_0_1_IN_1", EntranceA.ToString() } });
            MainLogic logic = Start(folder);
            try
            {
                // Lets the service finish starting before the input changes.
                Thread.Sleep(1500);
                // The board's input is changed directly in the database table it is read from.
                Sql(folder, "UPDATE IOBoardPoints SET State = 1 WHERE BoardID = 1100001 AND IsOutput = 0 AND PointIndex = 0");
                Assert.True(WaitFor(() => Relays(folder, EntranceA) > 0, 10));
                Assert.True(WaitFor(() => Present(folder) == 1));
            }
            finally
            {
                logic.Stop();
            }
        }

        // ICP CON module: the entrance's outside loop gates the remote opening, and the parking's "full" lamp follows the count.
        [Fact]
        public void IcpconLoopGatesOpeningAndFullLampFollowsCount()
        {
            using (IcpconModuleSlave module = new IcpconModuleSlave(IcpconModuleTypes.ET7060, 0))
            {
                module.Start();
                string host = "127.0.0.1";
                string type = ((int)IcpconModuleTypes.ET7060).ToString();
                string folder = DataFolder(new Dictionary<string, string>
                {
                    // loop: input 0 is parking A entrance's outside loop
                    { string.Join("_", StringTable.GetEntry165(), type, host, 0, "OUT", 0, module.Port), EntranceA.ToString() },
                    // remote opening: input 1 at the entrance, input 2 at the exit, Staff
                    { string.Join("_", StringTable.GetEntry160(), type, 0, host, 1, 1, "IN", 0, module.Port), EntranceA.ToString() },
                    { string.Join("_", StringTable.GetEntry160(), type, 0, host, 2, 1, "OUT", 0, module.Port), ExitA.ToString() },
                    // lamp: coil 5 when Staff of parking A is full
                    { string.Join("_", StringTable.GetEntry159(), type, 0, host, 5, module.Port), "1" }
                });
                MainLogic logic = Start(folder);
                try
                {
                    Thread.Sleep(1500);
                    // An opening request while the outside loop is free must not produce a relay
                    // command.
                    module.SetInput(1, true);
                    Thread.Sleep(1000);
                    module.SetInput(1, false);
                    Assert.Equal(0, Relays(folder, EntranceA));

                    // With the loop occupied, the opening input rises again and must now open the
                    // barrier.
                    module.SetInput(0, true);
                    Thread.Sleep(500);
                    module.SetInput(1, true);
                    Assert.True(WaitFor(() => Relays(folder, EntranceA) > 0));
                    // That one car fills Staff (limit 1), so coil 5 lights up. The exit below
                    // empties it, and the coil goes off.
                    Assert.True(WaitFor(() => module.GetCoil(5)));

                    module.SetInput(2, true);
                    Assert.True(WaitFor(() => Relays(folder, ExitA) > 0));
                    Assert.True(WaitFor(() => !module.GetCoil(5)));
                }
                finally
                {
                    logic.Stop();
                }
            }
        }

        // A module that goes away ends the polling and reports the connection error (IOHandling reconnects on it).
        [Fact]
        public void IcpconBoardReportsLostModule()
        {
            // No using block: the module is stopped partway through to simulate its loss.
            IcpconModuleSlave module = new IcpconModuleSlave(IcpconModuleTypes.ET7060, 0);
            module.Start();
            ModbusIoBoard board = new ModbusIoBoard("127.0.0.1", module.Info.CountIn, module.Info.CountOut, module.Port);
            bool inError = false;
            board.ConnectionChanged += (sender, error) => inError = error;
            board.Connect();
            module.Stop();
            // Both must hold: the error was reported and polling has ended.
            Assert.True(WaitFor(() => inError && !board.IsPolling));
            board.Disconnect();
        }
    }
}
