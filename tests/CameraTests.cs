using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using log4net.Appender;
using LorvaTro.Logic;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Parking.Tests
{
    /// <summary>
    /// Licence-plate cameras through the parking service as it starts: behind the Pro/Ultimate check (the level set
    /// by this test's own call), a camera read sent to the service's camera port reaches the access decision.
    /// </summary>
    public class CameraTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, port and
        /// service.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "cameras-" + Guid.NewGuid().ToString("N"));
        readonly string m_images;
        readonly int m_port;
        readonly MemoryAppender m_log = new MemoryAppender();
        MainLogic m_logic;

        /// <summary>
        /// Walks up from the test binaries to the folder holding Parking.sln. If no parent holds
        /// it, dir becomes null and Path.Combine throws.
        /// </summary>
        static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Parking.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public CameraTests()
        {
            Directory.CreateDirectory(m_folder);
            m_images = Path.Combine(m_folder, "images");
            // The OS picks a free port, which is released so the service can take it as its camera
            // port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            m_port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
        }

        public void Dispose()
        {
            // m_logic is null when the test failed before StartService created it.
            m_logic?.Stop();
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        /// <summary>The demo settings with the camera port, image folder and the given keys; the service started at Pro.</summary>
        void StartService(params string[] keys)
        {
            string demo = Path.Combine(RepoRoot(), "stubs", "demo");
            foreach (string file in Directory.GetFiles(demo, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(m_folder, file.Substring(demo.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The demo's databases are not copied, so no run starts from a previous run's
                // data.
                if (Path.GetFileName(file) != "accesscontrol.db" && Path.GetExtension(file) != ".sdf")
                    File.Copy(file, target);
            }
            var lines = File.ReadAllLines(Path.Combine(demo, "settings.cfg")).ToList();
            // Each override drops any line with the same "key=" prefix and is then appended.
            // Caller keys come after the defaults, so they replace them. "ServerPort=" + m_port
            // replaces the demo's ServerPort line.
            foreach (string kv in new[] { "UseSsl=True", "ServerPort=" + m_port, "LogFolder=" + m_images }.Concat(keys))
            {
                lines.RemoveAll(x => x.StartsWith(kv.Substring(0, kv.IndexOf('=') + 1)));
                lines.Add(kv);
            }
            File.WriteAllLines(Path.Combine(m_folder, "settings.cfg"), lines);
            // The memory appender collects every log event, so WaitForLog can search them.
            log4net.Config.BasicConfigurator.Configure(m_log);
            m_logic = new MainLogic();
            m_logic.SetPluginHandler(new Client.ServiceHandler());
            // Pro is set only around Start. The finally puts STD back even if Start throws, so no
            // other test runs at Pro.
            B.ControllerProxy.SetLicenceForTest(a.LicenceType.PRO);
            try
            {
                m_logic.Start(m_folder);
            }
            finally
            {
                B.ControllerProxy.SetLicenceForTest(a.LicenceType.STD);
            }
            Assert.True(WaitForLog("**Startup code finished.**"));
        }

        static bool WaitFor(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (done())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        bool WaitForLog(string text)
        {
            return WaitFor(() => m_log.GetEvents().Any(e => e.RenderedMessage.Contains(text)));
        }

        /// <summary>The relay commands the stand-in was given (its CommandLog).</summary>
        string RelayCommands()
        {
            // IFNULL turns "no relay commands" into "" instead of a null result.
            return (string)Sql("SELECT IFNULL(group_concat(Details, ';'), '') FROM CommandLog WHERE Command = 'ControlRelay'");
        }

        /// <summary>The Nedap Lumo sample (the demo's camera make), its plate and confidence lines replaced when given.</summary>
        void SendNedapRead(string plate = null, string confidence = null, string camera = null)
        {
            string[] fields = File.ReadAllText(Path.Combine(RepoRoot(), "stubs", "cameras", "nedap-lumo.txt")).Split('\n');
            fields[0] = camera ?? fields[0];
            fields[2] = plate ?? fields[2];
            fields[3] = confidence ?? fields[3];
            using (var client = new WebClient())
                client.UploadData("http://127.0.0.1:" + m_port + "/", Encoding.ASCII.GetBytes(string.Join("\n", fields)));
        }

        object Sql(string sql)
        {
            // Pooling=False releases the file after each query, so the database file is not kept
            // open afterwards.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(m_folder, "accesscontrol.db") + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        string[] StoredImages()
        {
            // No images folder yet means no images.
            return Directory.Exists(m_images) ? Directory.GetFiles(m_images, "*.jpg", SearchOption.AllDirectories) : new string[0];
        }

        [Fact]
        public void KnownPlateAtTheEntranceCamera_OpensTheMappedReadersBarrier_AndStoresTheOverview()
        {
            StartService();
            SendNedapRead();
            // The trailing space stops relay=1 from also matching a relay number that begins with
            // 1.
            Assert.True(WaitFor(() => RelayCommands().Contains("serial=1000001 relay=1 ")));
            // Single requires exactly one overview image for Camera1.
            string overview = StoredImages().Single(f => f.Contains(Path.Combine("overview", "Camera1")));
            Assert.StartsWith("Camera1_AB123CD_", Path.GetFileName(overview));
            Assert.Equal(File.ReadAllBytes(Path.Combine(RepoRoot(), "stubs", "cameras", "overview.jpg")), File.ReadAllBytes(overview));
        }

        [Fact]
        public void UnknownPlateWithAutomaticGuests_CreatesAGuestUserAtTheIntercomOpening()
        {
            // Intercom monitor 7 calls for department 2 (Visitors); guests carry GUEST in user field 11 (the demo's guest keys).
            // Camera3 watches the same ACU's other reader: its later plate must not take the place of the first lane's.
            StartService("AntiPassbackEntrance=True", "UnregulatedAccess=True", "MON_0_2=7", "ACR_1000001_IN_2=Camera3");
            SendNedapRead("XY999Z");
            Assert.True(WaitForLog("Storing LP: 'XY999Z' @ACU: 1000001"));
            SendNedapRead("ZZ111Z", camera: "Camera3");
            Assert.True(WaitForLog("Storing LP: 'ZZ111Z' @ACU: 1000001"));
            // This row is the intercom opening at ACU 1000001, reader 1, for Monitor 7. The guest
            // is expected for the first plate, XY999Z.
            Sql("INSERT INTO PendingEvents (EventType, EventSubType, SerialNumber, SubAddress, EventDetails) VALUES (140, 201, 1000001, 1, 'Monitor 7')");
            Assert.True(WaitForLog("Created guest user: 'Visitor_XY999Z'"));
            Assert.Equal("GUEST", Sql("SELECT u.Field11_50 FROM Users u JOIN Cards c ON c.UserID = u.UserID WHERE c.CardNumber = 'XY999Z' AND c.TokenType = 7"));
        }

        [Fact]
        public void ReadBelowTheConfidenceSetting_IsDropped()
        {
            StartService();
            SendNedapRead(confidence: "40");
            Assert.True(WaitForLog("is ignored because the confidence: 40"));
            // Gives a late image or relay command time to appear before asserting there is none.
            Thread.Sleep(500);
            Assert.Empty(StoredImages());
            Assert.Equal("", RelayCommands());
        }
    }
}
