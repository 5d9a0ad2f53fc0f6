using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LedScreen;
using LorvaTro.Logic;
using Xunit;

namespace Parking.Tests
{
    public class LedTests
    {
        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Parking.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>A copy of the demo data folder without the files a run makes (the stand-in seeds its file anew:
        /// parking 0 counts Staff up to 10 and Visitors up to 5).</summary>
        public static string CopyOfDemoData()
        {
            string demo = Path.Combine(RepoRoot(), "stubs", "demo");
            string folder = Path.Combine(Path.GetTempPath(), "leds-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(demo, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, file.Substring(demo.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (Path.GetFileName(file) != "accesscontrol.db" && Path.GetExtension(file) != ".sdf" && Path.GetExtension(file) != ".csv")
                    File.Copy(file, target);
            }
            // the cameras' port of the demo (8090) is taken by any other run: a free one
            File.AppendAllText(Path.Combine(folder, "settings.cfg"), "\nServerPort=" + FreePort() + "\n");
            return folder;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so the caller can
            // bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>Starts the service's logic on the folder behind the licence check, at the Pro level set here.</summary>
        public static MainLogic StartService(string folder)
        {
            MainLogic logic = new MainLogic();
            logic.SetPluginHandler(new Client.ServiceHandler());
            // The Pro level applies only while Start runs. The finally restores the standard level
            // even if Start throws, so other tests are not affected.
            B.ControllerProxy.SetLicenceForTest(a.LicenceType.PRO);
            try
            {
                logic.Start(folder);
            }
            finally
            {
                B.ControllerProxy.SetLicenceForTest(a.LicenceType.STD);
            }
            return logic;
        }

        [Fact]
        public void CounterChangeSendsTheParkingsNewValuesToItsLedScreen()
        {
            int port = FreePort();
            List<string> received = new List<string>();
            LedScreenStandIn screen = new LedScreenStandIn(port);
            screen.RequestLogged += line => { lock (received) received.Add(line); };
            screen.Start();

            string folder = CopyOfDemoData();
            File.AppendAllText(Path.Combine(folder, "settings.cfg"), string.Format("\nLED_0_URL=http://127.0.0.1:{0}/led\n", port));
            MainLogic logic = StartService(folder);
            try
            {
                Func<string, bool> sent = text =>
                {
                    // Waits up to 30 s for a logged request containing the text.
                    DateTime end = DateTime.Now.AddSeconds(30);
                    while (DateTime.Now < end)
                    {
                        lock (received)
                            if (received.Any(line => line.Contains(text)))
                                return true;
                        Thread.Sleep(100);
                    }
                    return false;
                };
                // the start sends the counters once; an operator's adjustment sends the new value
                Assert.True(sent("POST /led user 'led' [{\"id\":1,\"name\":\"Staff\",\"max\":10,\"current\":0},{\"id\":2,\"name\":\"Visitors\",\"max\":5,\"current\":0}]"));
                // Staff (id 1) of parking 0 set to 4. The next request must carry current 4, with
                // Visitors unchanged.
                logic.HandleAdjustCounterRequest(0, 1, 0, 4);
                Assert.True(sent("[{\"id\":1,\"name\":\"Staff\",\"max\":10,\"current\":4},{\"id\":2,\"name\":\"Visitors\",\"max\":5,\"current\":0}]"));
            }
            finally
            {
                logic.Stop();
                screen.Stop();
            }
        }
    }
}
