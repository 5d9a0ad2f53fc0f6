using System;
using System.IO;
using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Core;
using LorvaTro.Logic;
using Xunit;

namespace Parking.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Walks up from the test output folder to the folder that holds Parking.sln.
        /// </summary>
        static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Parking.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        // A copy of the demo data folder without the files a run makes (the stand-in seeds its file anew).
        static string CopyOfDemoData()
        {
            string demo = Path.Combine(RepoRoot(), "stubs", "demo");
            string folder = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(demo, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, file.Substring(demo.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The folders of skipped files are still created, so the run can write its own
                // files there.
                if (Path.GetFileName(file) != "accesscontrol.db" && Path.GetExtension(file) != ".sdf")
                    File.Copy(file, target);
            }
            return folder;
        }

        /// <summary>
        /// Polls the in-memory log every 100 ms and returns false on timeout, so the caller's
        /// assertion reports the failure.
        /// </summary>
        static bool WaitForLog(MemoryAppender log, string text, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (log.GetEvents().Any(e => e.RenderedMessage.Contains(text)))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void ServiceStartsOnDemoDataHandlesItsFirstEventsAndStopsOnRequest()
        {
            string folder = CopyOfDemoData();
            var log = new MemoryAppender();
            // The memory appender is attached at the root, so every logger's events are captured,
            // "ML" included.
            log4net.Config.BasicConfigurator.Configure(log);
            var logic = new MainLogic();
            logic.SetPluginHandler(new Client.ServiceHandler());
            try
            {
                logic.Start(folder);
                // Start creates the local database before returning, so the file can be checked
                // before any log wait.
                Assert.True(File.Exists(Path.Combine(folder, "LocalParking.sdf")));
                // 201: access and I/O handling set up; 212: web, monitoring and counters, then the start is done.
                Assert.True(WaitForLog(log, "ICP Con support is", 30));
                Assert.True(WaitForLog(log, "**Startup code finished.**", 30));
                Assert.DoesNotContain(log.GetEvents(), e => e.LoggerName == "ML" && e.Level >= Level.Error);
            }
            finally
            {
                logic.Stop();
            }
            // Stop may return before the main thread ends, so the thread's final message is
            // awaited.
            Assert.True(WaitForLog(log, "MainThread is stopped!", 10));
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage.Contains("End of CustomStop()"));
        }
    }
}
