/*
 * Runs a dedicated worker thread that takes events from a report queue, builds CSV or PDF report
 * files through exporter classes, and posts the result to a web client queue. The constructor only
 * stores its collaborators and creates the thread. Start launches the thread, and Stop clears the
 * run flag, enqueues a StopEvent and joins. Each event is dispatched by its type code, and report
 * requests are dispatched again by report id to one Create method. A built file is answered with a
 * FilteredReport (CSV) or HistoryReport (PDF) carrying its path; a failed build is answered with a
 * NamedReport carrying only the client uuid and a file name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using B;
using App.Contracts;
using App.Configuration;
using Exporters;
using log4net;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;

// the tests drive the report worker and the ticker box poller directly
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Parking.Tests")]

namespace LorvaTro.Logic {
    /// <summary>
    /// Owns one worker thread; every handler below runs on that thread, one event at a time, so a
    /// slow report delays all events queued behind it.
    /// </summary>
    internal class ReportHandling {

        /// <summary>
        /// The report queue is consumed here and the web client queue is only written to;
        /// lstParkingNames is indexed by the parking ids found in requests.
        /// </summary>
        public ReportHandling(EventQueue<QueuedEvent> reportEventQueue, EventQueue<QueuedEvent> webClientEventQueue,
                              LocalParkingDB localDB, IEventQueries net2, List<string> lstParkingNames) {
            m_eventQueue = reportEventQueue;
            m_webClientEventQueue = webClientEventQueue;
            m_localDB = localDB;
            m_net2 = net2;
            m_lstParkingNames = lstParkingNames;

            // The thread is created but not started, so Start must be called exactly once; a
            // second Thread.Start call throws ThreadStateException. It is a foreground thread, so
            // the process cannot exit until the loop ends.
            m_mainThread = new Thread(MainReportHandlingLoop);
        }

        public void Start() {
            m_mainThread.Start();
        }

        public void Stop() {
            m_logger.InfoFormat("Start of Stop(), thread state: {0}", m_mainThread.ThreadState);

            // If the thread is still Unstarted or has already Stopped, none of these states match,
            // and Stop only logs without enqueuing or joining.
            if (m_mainThread.ThreadState == ThreadState.Running ||
                m_mainThread.ThreadState == ThreadState.WaitSleepJoin ||
                m_mainThread.ThreadState == ThreadState.Suspended) {

                // The flag is cleared before the StopEvent is queued, so after the loop handles
                // that event, or any event still ahead of it, the while condition ends the loop.
                m_running = false;
                m_eventQueue.Enqueue(new StopEvent());

                m_logger.Info("Waiting for the MainReportHandlingLoop to finish..");
                // Blocks the caller until the worker returns, which includes waiting for any
                // report that is being built at that moment.
                m_mainThread.Join();
            }
            m_logger.Info("ReportHandling is joined..");
        }

        private void MainReportHandlingLoop() {
            m_logger.Info("Report handler worker thread started..");
            try {
                // Counts consecutive failed events only, because it is reset after every event
                // that is handled without an exception.
                int swallowedExceptions = 0;
                m_running = true;
                while (m_running) {
                    try {
                        QueuedEvent rEvent = m_eventQueue.Dequeue();

                        m_logger.DebugFormat("(ReportHandler) event: '{0}' seen.", rEvent.Description());

                        // Type codes other than these three fall through the switch and are
                        // dropped without any reply.
                        switch (rEvent.TypeCode()) {
                            case B.bb.reportRequestEvent:
                                HandleReportRequest((ReportRequest)rEvent);
                                break;
                            case B.bb.tickerBoxReportRequestEvent:
                                HandleTickerBoxReportRequest((FullReport)rEvent);
                                break;
                            case B.bb.reportServerStop:
                                m_logger.Info("(WebClient)STOP event seen..");
                                m_running = false;
                                break;
                        }

                        // Reached only when the event was handled without throwing, so one good
                        // event clears the failure streak.
                        swallowedExceptions = 0;
                    }
                    catch (Exception e) {
                        m_logger.ErrorFormat("An exception occurred in the MainReportHandlingLoop(). E: {0}", e);
                        swallowedExceptions++;

                        // With three failures the count is 3 and the loop continues; a fourth
                        // consecutive failure makes it 4, and the rethrow leaves the loop for the
                        // outer catch, which ends the thread.
                        if (swallowedExceptions > 3) {
                            throw;
                        }
                    }
                }
            }
            catch (Exception e) {
                // After this the thread has ended, no more queued events are processed, and a
                // later Stop finds the thread Stopped and does not join.
                m_logger.FatalFormat("An FATAL exception occurred in the MainReportHandlingLoop(). E: {0}", e);
            }
        }

        /// <summary>
        /// The request payload and the client uuid come from two different Title methods: the one
        /// on ReportRequest yields the CreateReportRequest_t, and the base class one yields the
        /// uuid string.
        /// </summary>
        private void HandleReportRequest(ReportRequest rre) {
            CreateReportRequest_t crr = rre.Title();
            string clientUuid = ((TitledReportBase)rre).Title();

            // A null payload gets only a warning, and nothing is posted to the web client queue.
            if (crr == null) {
                m_logger.WarnFormat("Empty report received from Uuid: '{0}'.", clientUuid);
                return;
            }
            try {
                m_logger.DebugFormat("Report request for reportType: {0} seen..", crr.reportId);
                // Ids 1 and 2 are occupancy (CSV, PDF), 3 and 4 are parking duration (CSV, PDF), 5
                // is CSV user events and 8 is CSV presence; any other id is only logged and gets
                // no reply.
                switch (crr.reportId) {
                    case 1:
                        CreateCSVOccupancyReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    case 2:
                        CreatePDFOccupancyReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    case 3:
                        CreateCSVParkingDurationReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    case 4:
                        CreatePDFParkingDurationReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    case 5:
                        CreateCSVUserEventsReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    case 8:
                        CreateCSVPresenceReport(crr, ((TitledReportBase)rre).Title());
                        break;
                    default:
                        AppLog.A("Unsupported report id: {0} received.", crr.reportId);
                        break;
                }
            }
            catch (Exception e) {
                // Any exception from a Create method ends up here, and the client gets a
                // NamedReport whose name is built from the id; for example, reportId 3 yields
                // "Report_with_ID_3.err".
                AppLog.B("A create report caused an exception!. The error message was: '" + e.Message + "'");
                m_webClientEventQueue.Enqueue(new NamedReport(clientUuid, $"Report_with_ID_{crr.reportId}.err"));

                m_logger.Error(e);
            }
        }

        /// <summary>
        /// IncludeArchived decides the output format: true selects the PDF path and false selects
        /// the CSV path.
        /// </summary>
        private void HandleTickerBoxReportRequest(FullReport rtbEvent) {
            if (rtbEvent.IncludeArchived()) {
                HandlePdfTickerBoxReportRequest(rtbEvent);
            }
            else {
                HandleCsvTickerBoxRequestEvent(rtbEvent);
            }
        }

        private void HandlePdfTickerBoxReportRequest(FullReport rtbEvent) {
            // Built from the event's title, date range and FromLabel, with null as the last
            // argument; FromLabel is passed again to Export.
            TickerBoxReport ptbr = new TickerBoxReport(rtbEvent.Title(), rtbEvent.FromDate(), rtbEvent.ToDate(), rtbEvent.FromLabel(), null);

            // The normalized ToLabel becomes a composite format pattern; for example, a pattern of
            // yyyyMMdd gives "_{0:yyyyMMdd}", which formats the time as an underscore followed by
            // eight digits.
            string dateFormat = "_{0:" + FileLogBase.NormalizeText(rtbEvent.ToLabel()) + "}";

            // The name's time suffix comes from DateTime.Now, the moment the file is built, and
            // not from the requested date range.
            string reportName = LanguageHandling.PdfTickerBoxReportName(rtbEvent.FromLabel()) + string.Format(dateFormat, DateTime.Now) + ".pdf";

            // A null path means the export failed; a non-null path is handed on to the web client
            // in a HistoryReport.
            string path = ptbr.Export(rtbEvent.FromLabel());
            if (path != null) {
                m_webClientEventQueue.Enqueue(new HistoryReport(path, ((TitledReportBase)rtbEvent).Title(), reportName));
            }
            else {
                AppLog.B("The application failed to create report: '" + reportName + "' with "
                                + string.Format("dates between: {0} and {1}",
                                    rtbEvent.FromDate(), rtbEvent.ToDate()));
                // The failure reply carries the same report name but no path.
                m_webClientEventQueue.Enqueue(new NamedReport(((TitledReportBase)rtbEvent).Title(), reportName));
            }
        }

        /// <summary>
        /// Follows the same steps as the PDF handler, but builds a TickerBoxExporter and replies
        /// with a FilteredReport.
        /// </summary>
        private void HandleCsvTickerBoxRequestEvent(FullReport rtbEvent) {
            TickerBoxExporter ctbr = new TickerBoxExporter(rtbEvent.Title(), rtbEvent.FromDate(), rtbEvent.ToDate(), null);
            string dateFormat = "_{0:" + FileLogBase.NormalizeText(rtbEvent.ToLabel()) + "}";

            string reportName = LanguageHandling.PdfTickerBoxReportName(rtbEvent.FromLabel()) + string.Format(dateFormat, DateTime.Now) + ".csv";

            string path = ctbr.Export(rtbEvent.FromLabel());
            if (path != null) {
                m_webClientEventQueue.Enqueue(new FilteredReport(path, ((TitledReportBase)rtbEvent).Title(), reportName));
            }
            else {
                AppLog.B("The application failed to create report: '" + reportName + "' with "
                                + string.Format("dates between: {0} and {1}", 
                                    rtbEvent.FromDate(), rtbEvent.ToDate()));
                m_webClientEventQueue.Enqueue(new NamedReport(((TitledReportBase)rtbEvent).Title(), reportName));
            }
        }

        /// <summary>
        /// crr cannot be null here because HandleReportRequest returns early on null. Requests
        /// without a time period, or with a null or empty user list, are only logged and get no
        /// reply.
        /// </summary>
        private void CreateCSVUserEventsReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null && crr.timePeriod != null && crr.user != null && crr.user.Count > 0) {
                GridReportExporter cuer = new GridReportExporter(m_localDB, m_net2, null);
                // Here ".csv" is part of the format string, and the timestamp is formatted from
                // crr.time, the time given in the request.
                string dateFormat = "_{0:" + FileLogBase.NormalizeText(crr.dateFormat) + "}.csv";

                string reportName = LanguageHandling.CsvUserEventsReport(crr.language) + string.Format(dateFormat, crr.time);
                // The exporter receives the requested start and end, the language and the full
                // user list, and returns the file path or null.
                string path = cuer.BuildReport(crr.timePeriod.start, crr.timePeriod.end, crr.language, crr.user);
                if (path != null) {
                    m_webClientEventQueue.Enqueue(new FilteredReport(path, uuid, reportName));
                }
                else {
                    AppLog.B("The application failed to create report: " + reportName + "' with " +
                            string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                    m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                }
            }
            else {
                AppLog.B("CreateCSVUserEventsReport received invalid request: '" + crr.ToString() + "'");
            }
        }

        /// <summary>
        /// Only the department and parking lists are checked here, not timePeriod; if timePeriod is
        /// null, the Render call throws, and HandleReportRequest replies with the .err name.
        /// </summary>
        private void CreateCSVPresenceReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null) {
                DateTime time = crr.time;
                if (crr.department != null && crr.parking != null && crr.parking.Count > 0 && crr.department.Count > 0) {
                    PlainTextExporter crpr = new PlainTextExporter(m_localDB, m_net2, null);
                    // The first parking id is used as a list index. For example, with three names
                    // an id of 1 gives the second name, and an id of 3 gives "*[Unknown
                    // Parking]*"; a negative id would throw and end in the .err reply.
                    string parkingName = crr.parking[0] < m_lstParkingNames.Count ? m_lstParkingNames[crr.parking[0]] : "*[Unknown Parking]*";

                    string dateFormat = "_{0:" + FileLogBase.NormalizeText(crr.dateFormat) + "}.csv";
                    string reportName = LanguageHandling.CsvOccupancyReportName(crr.language) + string.Format(dateFormat, time);

                    // Only the first parking id is used, while the whole department list is passed
                    // on.
                    string path = crpr.Render(crr.timePeriod.start, crr.timePeriod.end, crr.parking[0], parkingName, crr.department, crr.dateFormat, crr.language);
                    if (path != null) {
                        m_webClientEventQueue.Enqueue(new FilteredReport(path, uuid, reportName));
                    }
                    else {
                        AppLog.B("The application failed to create report: '" + reportName + "' for parking: '" + parkingName + "' with " +
                                string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                        m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                    }
                }
                else {
                    AppLog.B("CreateCSVPresenceReport received invalid request: '" + crr.ToString() + "'");
                }
            }
            else {
                AppLog.B("CreateCSVPresenceReport received invalid request: '" + crr.ToString() + "'");
            }
        }

        /// <summary>
        /// Renders at the single point in time crr.time, with no start and end range.
        /// </summary>
        private void CreateCSVOccupancyReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null) {
                DateTime time = crr.time;
                if (crr.department != null && crr.parking != null && crr.parking.Count > 0 && crr.department.Count > 0) {
                    TextExporter cor = new TextExporter(m_localDB, m_net2, null);
                    string parkingName = crr.parking[0] < m_lstParkingNames.Count ? m_lstParkingNames[crr.parking[0]] : "*[Unknown Parking]*";

                    string dateFormat = "_{0:" + FileLogBase.NormalizeText(crr.dateFormat) + "}.csv";
                    string reportName = LanguageHandling.CsvOccupancyReportName(crr.language) + string.Format(dateFormat, time);

                    // The date format string is passed unchanged to the exporter, and it is also
                    // the pattern used for the file name suffix above.
                    string path = cor.Render(crr.time, crr.parking[0], parkingName, crr.department, crr.dateFormat, crr.language);
                    if (path != null) {
                        m_webClientEventQueue.Enqueue(new FilteredReport(path, uuid, reportName));
                    }
                    else {
                        AppLog.B("The application failed to create report: '" + reportName + "' for parking: '" + parkingName + "' with " +
                                string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                        m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                    }
                }
                else {
                    AppLog.B("CreateCSVOccupancyReport received invalid request: '" + crr.ToString() + "'");
                }
            }
            else {
                AppLog.B("CreateCSVOccupancyReport received invalid request: '" + crr.ToString() + "'");
            }
        }
        /// <summary>
        /// The PDF reply is a HistoryReport, and the report name is the language specific name
        /// alone, with no time suffix.
        /// </summary>
        private void CreatePDFOccupancyReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null) {
                DateTime time = crr.time;
                if (crr.department != null && crr.parking != null && crr.parking.Count > 0 && crr.department.Count > 0) {
                    OccupancyReport por = new OccupancyReport(m_localDB, m_net2, null);
                    string parkingName = crr.parking[0] < m_lstParkingNames.Count ? m_lstParkingNames[crr.parking[0]] : "*[Unknown Parking]*";

                    // The file is rendered before the name is looked up, so a Render that throws
                    // leaves no reportName, and only the .err reply from HandleReportRequest is
                    // sent.
                    string path = por.Render(crr.time, crr.parking[0], parkingName, crr.department, crr.dateFormat, crr.language);
                    string reportName = LanguageHandling.PdfOccupancyReportName(crr.language);

                    if (path != null) {
                        m_webClientEventQueue.Enqueue(new HistoryReport(path, uuid, reportName));
                    }
                    else {
                        AppLog.B("The application failed to create report: '" + reportName + "' for parking: '" + parkingName + "' with " +
                                string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                        m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                    }
                }
                else {
                    AppLog.B("CreatePDFOccupancyReport received invalid request: '" + crr.ToString() + "'");
                }
            }
            else {
                AppLog.B("CreatePDFOccupancyReport received invalid request: '" + crr.ToString() + "'");
            }
        }

        /// <summary>
        /// Every field is checked up front, including timePeriod, so the range access below cannot
        /// meet a null period; an invalid request is only logged and gets no reply.
        /// </summary>
        private void CreateCSVParkingDurationReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null && crr.timePeriod != null && crr.department != null && crr.parking != null && crr.parking.Count > 0 && crr.department.Count > 0) {
                CsvExporter cpdr = new CsvExporter(m_localDB, m_net2, null);
                string parkingName = crr.parking[0] < m_lstParkingNames.Count ? m_lstParkingNames[crr.parking[0]] : "*[Unknown Parking]*";

                string path = cpdr.Render(crr.timePeriod.start, crr.timePeriod.end, crr.parking[0], parkingName, crr.department, crr.dateFormat, crr.language);

                // The file name comes from the language alone, so every duration CSV has the same
                // name apart from what the web client does with it.
                string reportName = LanguageHandling.CsvDurationReportName(crr.language);
                if (path != null) {
                    m_webClientEventQueue.Enqueue(new FilteredReport(path, uuid, reportName));
                }
                else {
                    AppLog.B("The application failed to create report: '" + reportName + "' for parking: '" + parkingName + "' with " +
                            string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                    m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                }
            }
            else {
                AppLog.B("CreateCSVParkingDurationReport received invalid request: '" + crr.ToString() + "'");
            }
        }

        /// <summary>
        /// This is the PDF twin of the CSV duration report: it uses the same checks and the same
        /// range, but builds a DurationReport and replies with a HistoryReport.
        /// </summary>
        private void CreatePDFParkingDurationReport(CreateReportRequest_t crr, string uuid) {
            if (crr != null && crr.timePeriod != null && crr.department != null && crr.parking != null && crr.parking.Count > 0 && crr.department.Count > 0) {
                DurationReport pdpdr = new DurationReport(m_localDB, m_net2, null);
                string parkingName = crr.parking[0] < m_lstParkingNames.Count ? m_lstParkingNames[crr.parking[0]] : "*[Unknown Parking]*";

                string path = pdpdr.Render(crr.timePeriod.start, crr.timePeriod.end, crr.parking[0], parkingName, crr.department, crr.dateFormat, crr.language);
                string reportName = LanguageHandling.PdfDurationReportName(crr.language);

                if (path != null) {
                    m_webClientEventQueue.Enqueue(new HistoryReport(path, uuid, reportName));
                }
                else {
                    AppLog.B("The application failed to create report: '" + reportName + "' for parking: '" + parkingName + "' with " +
                            string.Format("the dates between: {0} and {1}", crr.timePeriod.start, crr.timePeriod.end));

                    m_webClientEventQueue.Enqueue(new NamedReport(uuid, reportName));
                }
            }
            else {
                AppLog.B("CreatePDFParkingDurationReport received invalid request: '" + crr.ToString() + "'");
            }
        }

        /// <summary>
        /// Input queue, read only by the worker thread; Stop also writes its StopEvent here.
        /// </summary>
        private EventQueue<QueuedEvent> m_eventQueue;
        /// <summary>
        /// Output queue for every reply, whether success or failure, addressed by client uuid.
        /// </summary>
        private EventQueue<QueuedEvent> m_webClientEventQueue;
        private static readonly ILog m_logger = log4net.LogManager.GetLogger("RH");
        private LocalParkingDB m_localDB;
        private Thread m_mainThread;
        private IEventQueries m_net2;
        /// <summary>
        /// Maps a parking id, used as an index, to a display name; ids beyond its end are shown as
        /// unknown.
        /// </summary>
        private List<string> m_lstParkingNames;
        /// <summary>
        /// Volatile because Stop writes it on the caller's thread while the worker reads it in the
        /// loop condition.
        /// </summary>
        private volatile bool m_running;
    }
}
