/*
 * Both report workers run against a seeded local database and a ControllerProxy-backed
 * ParkingDataService. Each report test puts a request on the report queue and reads one result
 * from the web-client queue. That result is a base64 CSV or PDF, which Csv and Pdf unpack and
 * check against the requesting client. The ticker is built in the constructor but started only by
 * the ticker test, so report tests see no ticker batches on the shared output queue. The Pro-level
 * test runs a whole MainLogic on a copy of the demo data instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Configuration;
using App.Contracts;
using B;
using Exporters;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;
using LorvaTro.Logic;
using Microsoft.Data.Sqlite;
using Net2Base.DAO;
using Xunit;

namespace Parking.Tests
{
    /// <summary>
    /// Reports and the ticker box as the service joins them: ReportHandling's worker on the report queue and
    /// TickerBoxHandling's poller, over a seeded local database and the access-control stand-in (demo settings).
    /// </summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, which Dispose
        /// deletes.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
        private readonly ControllerProxy m_proxy;
        private readonly ParkingDataService m_net2;
        private readonly LocalParkingDB m_db;
        private readonly ParkingR2Settings m_settings = new ParkingR2Settings();
        private readonly ScheduledActions m_scheduler = new ScheduledActions();
        private readonly EventQueue<QueuedEvent> m_reportQueue = new EventQueue<QueuedEvent>();
        /// <summary>
        /// ReportHandling and TickerBoxHandling both post their output to this one queue, so a test
        /// expects only results from the worker it drives.
        /// </summary>
        private readonly EventQueue<QueuedEvent> m_webClientQueue = new EventQueue<QueuedEvent>();
        private readonly ReportHandling m_reports;
        private readonly TickerBoxHandling m_ticker;

        public ReportTests()
        {
            Directory.CreateDirectory(m_folder);
            string settings = Path.Combine(m_folder, "settings.cfg");
            // the ticker keeps two days of events, so the seeded event log is its first batch
            File.WriteAllText(settings, File.ReadAllText(Path.Combine(LedTests.RepoRoot(), "stubs", "demo", "settings.cfg")) + "\nConnectTimeoutSeconds=172800\n");
            // Loaded before the ticker and the rights handling are built, as both take these
            // settings.
            m_settings.Load(settings);
            m_proxy = new ControllerProxy(Path.Combine(m_folder, "accesscontrol.db"));
            m_net2 = new ParkingDataService(m_proxy, (time, id, type, sub, serial, address, user, card) => { }, () => { }, () => { });
            m_db = new LocalParkingDB(Path.Combine(m_folder, "local.sdf"));
            // Anna Bergström (user 1, Staff) is in parking A since two hours; Björn van Dijk (user 2, Staff) stayed 90 minutes
            m_db.AddEntranceRecord(0, 1, 0, new UserPresenceInfo(1, (int)UserEntranceProvenance.USER_ENTRANCE, "uuid-1", "Anna", null, "Bergström", "AB123CD", "", "", DateTime.Now.AddHours(-2)));
            m_db.AddEntranceRecord(0, 1, 0, new UserPresenceInfo(2, (int)UserEntranceProvenance.USER_ENTRANCE, "uuid-2", "Björn", "van", "Dijk", "BD456EF", "", "", DateTime.Now.AddMinutes(-90)));
            // Björn's 90-minute stay ends now, giving the 1:30 duration row; Anna stays present,
            // so occupancy lists her but not Dijk.
            m_db.MarkUserAsLeft(0, 0, (int)UserExitProvenance.USER_EXIT, 1, "uuid-2");
            // This is the first of user 1's local log rows counted in the user-events test.
            m_db.AddAdditionalLogMessage(0, DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_ACU, 1, "Anna entered", 1, 1000001, 1, true);

            m_reports = new ReportHandling(m_reportQueue, m_webClientQueue, m_db, m_net2, new List<string> { "Parking A", "Parking B" });
            // Started here because every report test needs the worker; the ticker is only
            // constructed.
            m_reports.Start();
            m_ticker = new TickerBoxHandling(m_net2, m_scheduler, m_settings, new WebClientRightsHandling(m_settings, m_net2), m_webClientQueue, m_db);
        }

        public void Dispose()
        {
            // Consumers stop before the database and proxy they read are disposed and closed.
            m_ticker.Stop();
            m_reports.Stop();
            m_scheduler.Dispose();
            m_db.Dispose();
            m_proxy.Close();
            // Pooled SQLite connections keep the files open; clearing them lets the folder be
            // deleted, and a remaining lock is swallowed so cleanup never fails a test.
            SqliteConnection.ClearAllPools();
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        private QueuedEvent Request(int reportId, List<int> users = null, string language = "en")
        {
            CreateReportRequest_t request = new CreateReportRequest_t
            {
                reportId = reportId, language = language, dateFormat = "yyyy-MM-dd", time = DateTime.Now,
                timePeriod = new TimePeriod { start = DateTime.Now.AddDays(-2), end = DateTime.Now.AddHours(1) },
                parking = new List<int> { 0 }, department = new List<int> { 1 }, user = users
            };
            m_reportQueue.Enqueue(new ReportRequest(request, "client-1"));
            // Relies on one result per request arriving in order, read right after enqueuing.
            return Next<QueuedEvent>(m_webClientQueue);
        }

        private static T Next<T>(EventQueue<QueuedEvent> queue) where T : QueuedEvent
        {
            // The dequeue runs on a pool task so the wait can be bounded: after 30 s with no event
            // the assertion fails instead of the test hanging.
            Task<QueuedEvent> next = Task.Run(() => queue.Dequeue());
            Assert.True(next.Wait(30000), "no event on the web client queue");
            // IsAssignableFrom returns the value as T, so a result of another type fails here.
            return Assert.IsAssignableFrom<T>(next.Result);
        }

        /// <summary>The CSV text of a CSV result (2002) for the requesting client.</summary>
        private static string Csv(QueuedEvent result)
        {
            FilteredReport csv = Assert.IsType<FilteredReport>(result);
            // Through the base-type cast, Title returns the client id, while FilteredReport's own
            // Title returns the base64 CSV. Two different results from one call name mean the
            // subclass hides the method rather than overriding it.
            Assert.Equal("client-1", ((TitledReportBase)csv).Title());
            return Encoding.UTF8.GetString(Convert.FromBase64String(csv.Title()));
        }

        /// <summary>The first page's drawing text of a PDF result (2003) for the requesting client.</summary>
        private static string Pdf(QueuedEvent result)
        {
            HistoryReport pdf = Assert.IsType<HistoryReport>(result);
            Assert.Equal("client-1", ((TitledReportBase)pdf).Title());
            byte[] bytes = Convert.FromBase64String(pdf.Title());
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(bytes, 0, 4));
            // Only the raw content stream of page 1 is decoded, so checks match text fragments as
            // drawn.
            return Encoding.GetEncoding(1252).GetString(new iTextSharp.text.pdf.PdfReader(bytes).GetPageContent(1));
        }

        [Fact]
        public void OccupancyReportsListWhoIsParkedAsCsvAndPdf()
        {
            string csv = Csv(Request(1));
            Assert.Contains("Staff", csv);
            Assert.Contains("Bergström", csv);
            Assert.Contains("AB123CD", csv);
            Assert.DoesNotContain("Dijk", csv);
            Assert.Contains("Berg", Pdf(Request(2)));
        }

        [Fact]
        public void DurationReportsListTheFinishedStayAsCsvAndPdf()
        {
            string csv = Csv(Request(3));
            Assert.Contains("Björn", csv);
            // 1:30 is the 90 minutes between Björn's entrance and his exit in the constructor.
            Assert.Contains("1:30", csv);
            Assert.Contains("Dijk", Pdf(Request(4)));
        }

        [Fact]
        public void UserEventsReportListsTheUsersLocalAndAccessControlLogAsCsvInTheRequestedLanguage()
        {
            // This adds user 1's second local log row, after the constructor's.
            m_db.AddAdditionalLogMessage(0, DbParkingLog.LOG_EVENT_TYPE_IDS.MODIFY_VISITOR, 1, "visitor modified", 1, 0, 0, false);
            // Blank lines are dropped so a trailing newline doesn't count as a row.
            string[] rows = Csv(Request(5, new List<int> { 1 }, "fr")).Split('\n').Where(l => l.Trim().Length > 0).ToArray();
            // the header, the local log's two rows and the two access-control events of the seed
            Assert.Equal(5, rows.Length);
            Assert.All(rows.Skip(1), row => Assert.Contains("Berg", row));
            // ACU 1000001 appears in the seed's access-control events and in the constructor's log
            // row.
            Assert.Contains(rows, row => row.Contains("1000001"));
            // the local log's texts in the report's language, the modified visitor's row too
            Assert.Contains(rows, row => row.Contains("Visiteur: '") && row.Contains("modifié"));
        }

        [Fact]
        public void PresenceReportListsTheStaysAsCsv()
        {
            string csv = Csv(Request(8));
            Assert.Contains("Bergström", csv);
            Assert.Contains("Dijk", csv);
        }

        [Fact]
        public void ProServiceWritesItsAutomaticExportAndOffersEveryReport()
        {
            string folder = LedTests.CopyOfDemoData();
            string exports = Path.Combine(folder, "exports");
            Directory.CreateDirectory(exports);
            // The export directory is serialized with JsonConvert.ToString so backslashes in the
            // temp path stay valid JSON.
            File.WriteAllText(Path.Combine(folder, "AutoExport.json"), "{ \"Occupation\": [ { \"ParkingId\": 0, \"DepartmentId\": 1, \"Directory\": "
                + Newtonsoft.Json.JsonConvert.ToString(exports) + ", \"FileType\": \"csv\", \"IncludeHeader\": true, \"Interval\": 60 } ] }");
            MainLogic logic = LedTests.StartService(folder);
            try
            {
                string file = Path.Combine(exports, "occupation.csv");
                DateTime end = DateTime.Now.AddSeconds(30);
                // Polls every 200 ms for up to 30 s until the file holds more than its header
                // line.
                while (!(File.Exists(file) && File.ReadAllLines(file).Length > 1) && DateTime.Now < end)
                    Thread.Sleep(200);
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("time;occupation", lines[0]);
                // The first data row's occupation, after the time and separator, is 0.
                Assert.EndsWith(";0", lines[1]);
                // and a browser is offered every report kind, the ticker-box PDF (6) too
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, logic.GetBackendInitializeMessage(3, "client-1", 1).payLoad.reporting.reports.Select(r => (int)r.id).OrderBy(id => id));
            }
            finally
            {
                logic.Stop();
            }
        }

        [Fact]
        public void NewEventLogRowAppearsInTheNextTickerBatch()
        {
            // the start reads what is there (the seed's access-control log and the local log); batches bring what is new
            m_ticker.Start();
            m_db.AddAdditionalLogMessage(0, DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL, 1, "Parking A full", 2, 1000001, 1, true);
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(m_folder, "accesscontrol.db")))
            {
                db.Open();
                SqliteCommand insert = db.CreateCommand();
                insert.CommandText = "INSERT INTO PendingEvents (EventType, SerialNumber, SubAddress, UserID, CardNumber) VALUES (23, 1000001, 1, 2, 1002)";
                insert.ExecuteNonQuery();
            }
            List<Net2LogRecord> batch = new List<Net2LogRecord>();
            DateTime end = DateTime.Now.AddSeconds(20);
            // The access-control row and the local log text may come in different batches, so
            // batches are gathered until both are seen. The 20 s deadline is checked only between
            // batches, each of which may wait up to 30 s.
            while (!(batch.Any(r => r.EventTypeID == 23) && batch.Any(r => r.EventDetails == "Parking A full")) && DateTime.Now < end)
            {
                batch.AddRange(Next<EventLogReport>(m_webClientQueue).Records());
            }
            Assert.Contains(batch, r => r.EventTypeID == 23 && r.UserID == 2);
            Assert.Contains(batch, r => r.EventDetails == "Parking A full");
        }
    }
}
