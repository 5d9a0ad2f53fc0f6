/*
 * Polls Net2 and an optional local parking database for new log records and keeps a time-limited
 * cache of them. It forwards each new batch, newest first, to a web-client event queue. Start
 * loads the first records and schedules HandleTimer, which reschedules itself after every run and
 * advances two event-id cursors so each poll fetches only newer rows. Records are filtered to
 * known event types and to the readers configured for the parking areas. The Create methods turn
 * records into ticker box entries, showing only those a given web user has rights to see. m_lock
 * guards the cache and cursors between the timer and callers asking for the initial entries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using System.Text;
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;
using LorvaTro.LocalDatabase;
using App.Configuration;
using App.Contracts;
using B;
using Exporters;

namespace LorvaTro.Logic
{
    internal class TickerBoxHandling
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("TBH");
        private IPresenceQueries m_net2;
        private ScheduledActions m_scheduler;
        /// <summary>
        /// Age limit, in seconds, for the cached records and for how far back the initial loads
        /// reach; it comes from ConnectTimeoutSeconds.
        /// </summary>
        private int m_keepTimeInSeconds;
        /// <summary>
        /// Set after the "no Net2 connection" message is logged, so that message appears once per
        /// outage rather than on every tick.
        /// </summary>
        private bool m_errGiven;
        private System.Timers.Timer m_timer;
        private EventQueue<QueuedEvent> m_webClientHandleEventQueue;
        /// <summary>
        /// Cursor into the Net2 log: -1 means the initial load has not yet found any records;
        /// otherwise it holds the EventID of the last record fetched, and later polls ask for
        /// records after it.
        /// </summary>
        private int m_lastNet2EventId = -1;
        /// <summary>
        /// Same cursor scheme as m_lastNet2EventId, but for the local parking database.
        /// </summary>
        private int m_lastLocalDbEventId = -1;
        /// <summary>
        /// Cache of recent records, trimmed from the front by age in HandleTimer; read and replaced
        /// only under m_lock.
        /// </summary>
        private List<Net2LogRecord> m_lstNet2Log;
        private WebClientRightsHandling m_rightsHandler;
        private Dictionary<int, int> m_dictUserDepartment;
        private Dictionary<int, string> m_dictParkingNames;
        private Dictionary<int, string> m_dictDepartmentNames;
        private Dictionary<int, string> m_dictACUNames;
        private ParkingR2Settings m_settings;
        /// <summary>
        /// Serial numbers of the entrance and exit controllers; records from any other controller
        /// are dropped by RemoveIrrelevantDoorControllerMessages.
        /// </summary>
        private List<int> m_lstPassThroughControllers;
        /// <summary>
        /// Maps an event type id to a ticker box type; a key missing from this map also makes the
        /// record be filtered out.
        /// </summary>
        private Dictionary<int, int> m_dictEventTypeId2TickerBoxType;
        private I_LocalLog m_localDB;
        /// <summary>
        /// Volatile because it is written by SetWaitForNet2 and by the timer's exception handler,
        /// and read on the timer thread.
        /// </summary>
        private volatile bool m_waitForNet2 = false;
        private object m_lock = new object();

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_logger.InfoFormat("m_waitForNet2 is set to {0} by an external source", waitForNet2);
            m_waitForNet2 = waitForNet2;
        }

        /// <summary>
        /// Returns true while polling should pause; the flag is cleared only once m_net2.IsReady()
        /// reports a usable connection.
        /// </summary>
        private bool WaitForNet2()
        {
            if (m_waitForNet2 && m_net2.IsReady())
            {
                m_logger.Info("m_waitForNet2 is set to false, the connection seems to be OK");
                m_waitForNet2 = false;
            }
            return m_waitForNet2;
        }

        public TickerBoxHandling(IPresenceQueries net2, ScheduledActions scheduler, ParkingR2Settings settings, WebClientRightsHandling rightsHandler, 
            EventQueue<QueuedEvent> eventQueue, I_LocalLog localDB)
        {
            m_net2 = net2;
            m_keepTimeInSeconds = settings.ConnectTimeoutSeconds();
            m_scheduler = scheduler;
            m_rightsHandler = rightsHandler;
            m_lstPassThroughControllers = new List<int>();
            m_settings = settings;
            m_webClientHandleEventQueue = eventQueue;
            m_localDB = localDB;
            InitDictionary();
        }

        private void InitDictionary()
        {
            // Several event type ids share one ticker box type; the last two keys come from
            // ParkingDataService, not from Net2.
            m_dictEventTypeId2TickerBoxType = new Dictionary<int, int>
            {
                { 28, 1 },
                { 16, 2 },
                { 17, 2 },
                { 23, 2 },
                { 24, 2 },
                { 25, 2 },
                { 31, 2 },
                { 111, 2 },
                { 112, 2 },
                { 114, 2 },
                { 110, 4 },
                { 61, 6 },
                { 92, 6 },
                { 93, 6 },
                { 94, 6 },
                { 103, 4 },
                { 120, 8 },
                { 121, 8 },
                { 300, 8 },
                { 301, 8 },
                { 590, 8 },
                { 591, 8 },
                { 75, 7 },
                { 76, 7 },
                { 83, 7 },
                { 551, 8 },
                { 50, 6 },
                { 726, 6 },
                { 727, 6 },
                { 500, 6 },
                { 722, 6 },
                { 723, 6 },
                { ParkingDataService.EventTypeGrant, 4 },
                { ParkingDataService.EventTypeDeny, 6 }
            };
        }
        
        /// <summary>
        /// Loads names, the initial Net2 and local records, the user-to-department map and the
        /// reader serial list, then schedules the first timer run.
        /// </summary>
        public void Start()
        {
            SetInitialData();
            GetInitialNet2Log();
            GetInitialLocalLog();
            m_dictUserDepartment = m_net2.GetUserDepartmentIds();
            GetExitAndEntranceReadersFromSettings();

            m_timer = m_scheduler.Schedule(2500, HandleTimer, null);
        }

        private void SetInitialData()
        {
            m_dictDepartmentNames = m_net2.GetDepartmentNames();
            m_dictACUNames = m_net2.GetAcuNames();
            m_dictParkingNames = new Dictionary<int, string>();
            // Parking names are keyed by area index 0..EntranceCount-1, matching
            // DbParkingLog.ParkingIndex used in AddLocalDbLoggingToNet2Logging.
            for (int i = 0; i < m_settings.EntranceCount(); i++)
                m_dictParkingNames.Add(i, m_settings.AreaNameFor(i));
            LanguageHandling.LanguageStr = m_net2.GetProxyAddress();
        }

        /// <summary>
        /// Collects the serial numbers of every entrance and exit controller of all areas;
        /// non-positive serials are skipped and each serial is stored once.
        /// </summary>
        private void GetExitAndEntranceReadersFromSettings()
        {
            // Get any card reader for which to get info about allowed and denied access
            for (int i = 0; i < m_settings.EntranceCount(); i++)
            {
                foreach (int deviceNo in m_settings.AreaEntranceControllers(i))
                {
                    int controllerId = m_net2.GetSerialNumber(deviceNo);
                    if (controllerId > 0 && !m_lstPassThroughControllers.Contains(controllerId))
                        m_lstPassThroughControllers.Add(controllerId);
                }
                foreach (int deviceNo in m_settings.AreaExitControllers(i))
                {
                    int controllerId = m_net2.GetSerialNumber(deviceNo);
                    if (controllerId > 0 && !m_lstPassThroughControllers.Contains(controllerId))
                        m_lstPassThroughControllers.Add(controllerId);
                }
            }
        }

        public void Stop()
        {
            m_scheduler.Remove(m_timer);
        }

        /// <summary>
        /// Builds a new list of GetClone results under m_lock, so the timer cannot change
        /// m_lstNet2Log while it is being read.
        /// </summary>
        private List<Net2LogRecord> GetInitialLogRecords()
        {
            lock (m_lock)
            {
                List<Net2LogRecord> lst = new List<Net2LogRecord>();
                foreach (Net2LogRecord nlr in m_lstNet2Log)
                    lst.Add(nlr.GetClone());
                return lst;
            }
        }
        
        public List<TickerBoxEntry> GetAnonymizedInitialTickerBoxEntries(int webUserId)
        {
            List<Net2LogRecord> lst = GetInitialLogRecords();
            return CreateTickerBoxEntries(lst, webUserId);
        }
        
        /// <summary>
        /// The caller's list is sorted in place by CreateTickerBoxEntries.
        /// </summary>
        public List<TickerBoxEntry> GetAnonymizedTickerBoxEntries(int webUserId, List<Net2LogRecord> lstLnr)
        {
            return CreateTickerBoxEntries(lstLnr, webUserId);
        }

        private List<Net2LogRecord> GetLogRecordsByStartAndEndTime(DateTime dtStart, DateTime dtEnd)
        {
            List<Net2LogRecord> lstNLR = m_net2.GetLogRecords(dtStart, dtEnd);
            RemoveIrrelevantDoorControllerMessages(lstNLR);
            return lstNLR;
        }
        
        /// <summary>
        /// Net2 records in the range are filtered first; local rows are appended afterwards, so
        /// they skip RemoveIrrelevantDoorControllerMessages and are checked only against the event
        /// type map in CreateTickerBoxEntries.
        /// </summary>
        public List<TickerBoxEntry> GetReportAnonymizedTickerBoxEntries(int webUserId, DateTime dtStart, DateTime dtEnd)
        {
            List<Net2LogRecord> lstNLR = GetLogRecordsByStartAndEndTime(dtStart, dtEnd);
            List<DbParkingLog> lstLocalLR = m_localDB.GetLogRecordByStartAndEndTime(dtStart, dtEnd);
            AddLocalDbLoggingToNet2Logging(lstLocalLR, lstNLR);
            return CreateTickerBoxEntries(lstNLR, webUserId);
        }
        
        /// <summary>
        /// Returns an empty list when the web user lacks ticker box rights. Otherwise it sorts the
        /// given list in place, newest first, and drops records whose text is empty because the
        /// user may not view them. It also drops, with a warning, records whose event type has no
        /// ticker box type.
        /// </summary>
        private List<TickerBoxEntry> CreateTickerBoxEntries(List<Net2LogRecord> lstNlr, int webUserId)
        {
            List<TickerBoxEntry> lst = new List<TickerBoxEntry>();
            if (m_rightsHandler.UserHasTickerBoxRights(webUserId))
            {
                lstNlr.Sort(DescLogDateTimeComparer);
                foreach (Net2LogRecord nlr in lstNlr)
                {
                    string anonymized = CreateAnonimyzedEntry(nlr, webUserId);
                    if (!string.IsNullOrWhiteSpace(anonymized))
                    {
                        // Records without an EventTypeID use -1, which is not a key in the map, so
                        // they are logged and skipped.
                        int eventTypeId = nlr.EventTypeID.HasValue ? nlr.EventTypeID.Value : -1;
                        if (m_dictEventTypeId2TickerBoxType.ContainsKey(eventTypeId))
                        {
                            var tickerBoxEntry = new TickerBoxEntry(eventTypeId)
                            {
                                type = m_dictEventTypeId2TickerBoxType[eventTypeId],
                                time = nlr.EventTime.HasValue ? nlr.EventTime.Value : DateTime.MinValue,
                                msg = anonymized
                            };
                            lst.Add(tickerBoxEntry);
                        }
                        else
                        {
                            m_logger.WarnFormat("** EventID: {0} is not defined!!", nlr.EventID);
                        }
                    }
                        
                }
            }
            m_logger.Debug(String.Format("Sending {0} tickerbox events", lst.Count));
            return lst;
        }

        /// <summary>
        /// Descending order by EventTime. With nullable comparison, a record without a time against
        /// one with a time gives 1, so untimed records sort last; two untimed records compare
        /// equal.
        /// </summary>
        private int DescLogDateTimeComparer(Net2LogRecord nlr1, Net2LogRecord nlr2)
        {
            if (nlr1.EventTime == nlr2.EventTime)
                return 0;
            if (nlr1.EventTime > nlr2.EventTime)
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// Type 9 records carry their own DepartmentID and are rights-checked on it. All other
        /// records are checked on the department of their user, and records without a user are
        /// always shown. An empty string means the web user may not see the record.
        /// </summary>
        private string CreateAnonimyzedEntry(Net2LogRecord nlr, int webUserId)
        {

            string GetParkingR2LogLine()
            {
                StringBuilder sb = new StringBuilder();
                int departmentId=nlr.DepartmentID.HasValue?nlr.DepartmentID.Value:-1;
                // A missing department is passed on as -1, and the rights check decides what that
                // means.
                if (departmentId==-1)
                    m_logger.Warn(String.Format("Local log line with ID: {0} doesn't contain a department number!", nlr.EventID));
                if (m_rightsHandler.UserHasViewRights(webUserId, departmentId))
                {
                    sb.Append("[Parking R2]");
                    AddEventDetails(sb);
                }
                return sb.ToString();
            }

            string GetNet2LogLine()
            {
                StringBuilder sb = new StringBuilder();
                if (nlr.UserID.HasValue)
                {
                    int userId = nlr.UserID.Value;
                    // Department lookups are cached in m_dictUserDepartment. A failed query yields
                    // -1 and is not cached, so it is retried the next time this user appears.
                    int departmentId = GetDepartmentIdByUserId(userId);
                    if (m_rightsHandler.UserHasViewRights(webUserId, departmentId))
                    {
                        AddEventDetails(sb);
                    }
                }
                else
                {
                    AddEventDetails(sb);
                }
                return sb.ToString();
            }

            int GetDepartmentIdByUserId(int userId)
            {
                int depId = 0;
                if (!m_dictUserDepartment.ContainsKey(userId))
                {
                    try
                    {
                        depId = m_net2.GetDepartmentIdForUser(userId);
                        m_dictUserDepartment.Add(userId, depId);
                    }
                    catch (Exception)
                    {
                        depId = -1;
                    }
                }
                else
                {
                    depId = m_dictUserDepartment[userId];
                }
                return depId;
            }

            // Pieces are separated by " # ", except the user name text, which is appended
            // directly. An unknown serial shows as "Unknown ACU", and the peripheral name is added
            // only for sub-addresses 1 and 2.
            void AddEventDetails(StringBuilder sb)
            {
                sb.Append(nlr.EventTypeDescription);
                if (!string.IsNullOrWhiteSpace(nlr.EventSubTypeDescription))
                    sb.Append(" # ").Append(nlr.EventSubTypeDescription);
                if (!string.IsNullOrWhiteSpace(nlr.FirstName) || !string.IsNullOrWhiteSpace(nlr.MiddleName)
                    || !string.IsNullOrWhiteSpace(nlr.Surname))
                    sb.Append(LanguageHandling.GetUserNameText(nlr, null));
                if (nlr.EventDetails != null)
                    sb.Append(" # ").Append(nlr.EventDetails);
                if (nlr.SerialNumber != null && nlr.SerialNumber > 0)
                {
                    string sDev = m_dictACUNames.ContainsKey(nlr.SerialNumber.Value) ? m_dictACUNames[nlr.SerialNumber.Value] : "Unknown ACU";
                    sb.Append(" # ").Append(LanguageHandling.GetACUName(sDev, null));
                    if (nlr.PeripheralName != null && (nlr.SubAddress == 1 || nlr.SubAddress == 2))
                        sb.Append(" # ").Append(LanguageHandling.GetPeripheralNameText(nlr, null));
                }
            }

            if ((nlr.EventTypeID.HasValue ? nlr.EventTypeID.Value : 0) == 9)
                return GetParkingR2LogLine();
            else
                return GetNet2LogLine();
        }
        
        /// <summary>
        /// Runs on the scheduler. It skips work while waiting for Net2 and retries any initial load
        /// whose cursor is still -1. Under m_lock, it then fetches newer records, adds them to the
        /// cache and queues them for the web clients.
        /// </summary>
        private void HandleTimer(object nullObject)
        {
            
            List<Net2LogRecord> GetAllLogRecords()
            {
                List<Net2LogRecord> lstAll = null;
                if (m_lastNet2EventId > 0)
                {
                    // The cursor is taken from the last record before filtering, so records
                    // removed by the filter are not fetched again.
                    lstAll = m_net2.GetLogRecordsForUser(m_lastNet2EventId);
                    if (lstAll.Count > 0)
                    {
                        m_lastNet2EventId = lstAll[lstAll.Count - 1].EventID;
                        RemoveIrrelevantDoorControllerMessages(lstAll);
                    }
                }
                if (m_lastLocalDbEventId > 0 && m_localDB != null)
                {
                    List<DbParkingLog> lstLL = m_localDB.GetLogRecordById(m_lastLocalDbEventId);
                    // Local rows are merged only when a Net2 list exists. If m_lastNet2EventId is
                    // still not positive, the local cursor stays put and the same rows are fetched
                    // again on a later tick.
                    if (lstLL.Count > 0 && lstAll!=null)
                    {
                        m_lastLocalDbEventId = lstLL[lstLL.Count - 1].GetEventId();
                        AddLocalDbLoggingToNet2Logging(lstLL, lstAll);
                    }
                }
                return lstAll;
            }

            // Appends the new batch and removes records from the front while they are at or before
            // the cutoff. Trimming stops at the first newer record, so it relies on the oldest
            // records being at the front.
            void UpdateNet2LogCache(List<Net2LogRecord> lstNewCache)
            {
                m_lstNet2Log.AddRange(lstNewCache);
                DateTime dtKeep = DateTime.Now.AddSeconds(-m_keepTimeInSeconds);
                int removed = 0;
                while (m_lstNet2Log.Count > 0)
                {
                    if (m_lstNet2Log[0].EventTime > dtKeep)
                        break;
                    m_lstNet2Log.RemoveAt(0);
                    removed += 1;
                }
                if (removed > 0)
                    m_logger.Debug(String.Format("Removed: {0} log entries from cache", removed));
            }

            // The queued report receives its own list of GetClone results, sorted newest first,
            // while the cache keeps its order.
            void SendNewNet2LoggingToWebClientHandler(List<Net2LogRecord> lstToSend)
            {
                List<Net2LogRecord> lstClones = new List<Net2LogRecord>();
                foreach (Net2LogRecord nlr in lstToSend)
                    lstClones.Add(nlr.GetClone());
                lstClones.Sort(DescLogDateTimeComparer);
                m_webClientHandleEventQueue.Enqueue(new EventLogReport(lstClones));
            }

            try
            {
                if (WaitForNet2())
                {
                    if (!m_errGiven)
                    {
                        m_logger.Info("Skipping TickerboxHandling, because there is no Net2 connection.");
                        m_errGiven = true;
                    }
                    return;
                }
                m_errGiven = false;
                lock (m_lock)
                {
                    if (m_lastNet2EventId == -1)
                    {
                        // An initial load that finds records here sends the whole cache at once,
                        // because these records never passed through GetAllLogRecords.
                        if (GetInitialNet2Log())
                            SendNewNet2LoggingToWebClientHandler(m_lstNet2Log);
                    }
                    if (m_lastLocalDbEventId == -1)
                    {
                        if (GetInitialLocalLog())
                        {
                            m_logger.Debug(String.Format("Sending {0} rows of initial log lines.", m_lstNet2Log.Count));
                            SendNewNet2LoggingToWebClientHandler(m_lstNet2Log);
                        }
                    }
                    List<Net2LogRecord> lstNew = GetAllLogRecords();
                    if (lstNew != null && lstNew.Count > 0)
                    {
                        UpdateNet2LogCache(lstNew);
                        SendNewNet2LoggingToWebClientHandler(lstNew);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.WarnFormat("An Exception intercepted: {0}", ex.Message);
                // Any failure pauses polling until WaitForNet2 sees m_net2.IsReady() return true.
                m_waitForNet2 = true;
            }
            finally
            {
                // Runs in finally, so the next tick is scheduled after every outcome, including
                // the early return while waiting for Net2 and any exception.
                m_timer = m_scheduler.Schedule(2500, HandleTimer, null);
            }
        }

        /// <summary>
        /// Replaces the cache with the records from the last m_keepTimeInSeconds. If none are
        /// found, the cursor stays -1 and HandleTimer tries again on its next run.
        /// </summary>
        private bool GetInitialNet2Log()
        {
            if (m_lastNet2EventId == -1)
            {
                DateTime dt = DateTime.Now.AddSeconds(-m_keepTimeInSeconds);
                m_lstNet2Log = m_net2.GetLogRecordsSince(dt);
                if (m_lstNet2Log.Count > 0)
                {
                    m_lastNet2EventId = m_lstNet2Log[m_lstNet2Log.Count - 1].EventID;
                    RemoveIrrelevantDoorControllerMessages(m_lstNet2Log);
                    m_logger.DebugFormat("{0} lines of initial net2 log lines seen.", m_lstNet2Log.Count);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends local rows from the same time window to the Net2 cache. It relies on
        /// m_lstNet2Log having been assigned by GetInitialNet2Log, and does nothing when no local
        /// database was given.
        /// </summary>
        private bool GetInitialLocalLog()
        {
            if (m_lastLocalDbEventId == -1 && m_localDB!=null)
            {
                DateTime dt = DateTime.Now.AddSeconds(-m_keepTimeInSeconds);
                List<DbParkingLog> lstLL = m_localDB.GetLogRecordByDateTime(dt);
                if (lstLL.Count > 0)
                {
                    m_lastLocalDbEventId = lstLL[lstLL.Count - 1].GetEventId();
                    AddLocalDbLoggingToNet2Logging(lstLL, m_lstNet2Log);
                    m_logger.DebugFormat("{0} lines of initial LOCAL log lines seen.", lstLL.Count);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns each local row into a Net2LogRecord and appends it to logNet2, putting the parking
        /// name into EventSubTypeDescription. With two areas named P1 and P2 and department D, a
        /// row for area 1 gets "[P2]; [D]". With a single area it gets "[D]", and if the index or
        /// department is unknown it gets an empty string.
        /// </summary>
        private void AddLocalDbLoggingToNet2Logging(List<DbParkingLog> logLocal, List<Net2LogRecord> logNet2)
        {
            foreach (DbParkingLog pl in logLocal)
            {
                string parkingName = "";
                if (pl.ParkingIndex < m_dictParkingNames.Count && m_dictDepartmentNames.Keys.Contains(pl.DepartmentId))
                {
                    if (m_dictParkingNames.Count > 1)
                        parkingName = string.Format("[{0}]; [{1}]", m_dictParkingNames[pl.ParkingIndex], m_dictDepartmentNames[pl.DepartmentId]);
                    else
                        parkingName = string.Format("[{0}]", m_dictDepartmentNames[pl.DepartmentId]);
                }
                Net2LogRecord nlr = new Net2LogRecord() {
                    EventID = pl.GetEventId(),
                    EventDetails = pl.Details,
                    EventTime = pl.EventTime,
                    EventTypeID = pl.EventTypeId,
                    SerialNumber = pl.Serial,
                    SubAddress = pl.SubAddress,
                    UserID = pl.ZallerenUserId,
                    DepartmentID = pl.DepartmentId,
                    EventSubTypeDescription = parkingName
                };
                logNet2.Add(nlr);
            }
        }

        
        /// <summary>
        /// Collects records to drop and removes them after the loop, so the list is not changed
        /// while it is enumerated. Records with a known type but no serial number are kept.
        /// </summary>
        private void RemoveIrrelevantDoorControllerMessages(List<Net2LogRecord> lstLogRec)
        {
            Net2LogRecord prevNlr = null;
            List<Net2LogRecord> lstToRemove = new List<Net2LogRecord>();
            foreach (Net2LogRecord nlr in lstLogRec)
            {
                if (! m_dictEventTypeId2TickerBoxType.ContainsKey(nlr.EventTypeID.Value))
                {
                    // Not in our list, dont send to tickerbox client
                    lstToRemove.Add(nlr);
                }
                else if (nlr.SerialNumber != null)
                {
                    if (!m_lstPassThroughControllers.Contains(nlr.SerialNumber.Value))
                    {
                        // Not an entrance or exit reader of a parking, dont send to tickerbox client
                        lstToRemove.Add(nlr);
                    }
                    else if (prevNlr != null && prevNlr.EventTypeID == 28 && prevNlr.EventSubTypeID == 61 &&
                        prevNlr.EventTypeID == nlr.EventTypeID && prevNlr.SerialNumber == nlr.SerialNumber && prevNlr.SubAddress == nlr.SubAddress)
                    {
                        // Repeats the previous access granted message of the same reader
                        // => Remove this
                        lstToRemove.Add(nlr);
                    }
                }
                // prevNlr moves on for every record, removed ones included, so each record is
                // compared only with the record directly before it.
                prevNlr = nlr;
            }
            m_logger.Debug(String.Format("Removing: {0} irrelevant messages", lstToRemove.Count));
            foreach(Net2LogRecord nlr in lstToRemove)
                lstLogRec.Remove(nlr);
        }
    }
}
