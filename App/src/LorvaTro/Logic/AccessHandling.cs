/*
 * Decides whether a vehicle may enter or leave a parking at a reader, and keeps occupancy counters
 * for each department of each parking. At construction it loads the counters from m_net2 and
 * builds one ParkingCounterLookupInfo per configured entrance or exit controller. Each of those
 * entries references the same ParkingCounterInfo objects held in m_dictPCI, so a change made
 * through a lookup entry changes the stored counters. The Handle* methods only compute an
 * AccessRequestResult and write logs. Counters move only through the Administer* methods,
 * AdjustAndGetParkingCounterInfo and ResetParkingLotCounters, and each of them saves the whole
 * dictionary through m_net2. Methods that touch counters hold m_lock and hand out the result of
 * Clone() instead of the held instance.
 */
using App.Configuration;
using log4net;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using LorvaTro.LocalDatabase.DAOs;

namespace LorvaTro.Logic
{
    /// <summary>
    /// An instance is usable once the constructor has loaded the counters and built the reader
    /// list; no later method rebuilds either of them.
    /// </summary>
    public class AccessHandling
    {
        /// <summary>
        /// Logger for file logging; it is separate from the local database log written through
        /// m_localDb.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger("AH");
        /// <summary>
        /// Event type used both when writing access events with LogAccessEvent and when reading a
        /// user's recent accesses with GetUserLastAccessAcus, so the block-time and multiple-exit
        /// checks query by the same value the Administer* methods write.
        /// </summary>
        private int m_accessEventType = 110;
        private IDepartmentQueries m_net2;
        /// <summary>
        /// Guards m_dictPCI and the counter objects it holds; every method that reads or changes a
        /// counter takes it. m_lstPCLI is filled only in the constructor, so the methods that only
        /// read that list do so without the lock.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// Counters keyed by parking index, each a list with one entry per department; this whole
        /// object is what gets passed to SaveParkingCounter on every change.
        /// </summary>
        private DictParkingCounterInfo m_dictPCI;
        /// <summary>
        /// One entry per controller serial and direction in each parking; each entry's
        /// LstParkingCounterInfo references the objects in m_dictPCI rather than separate ones.
        /// </summary>
        private List<ParkingCounterLookupInfo> m_lstPCLI;
        private Dictionary<int, bool> m_dictUnregAccessPerParking;
        private Dictionary<int, string> m_dictParkingNameByIdx;
        /// <summary>
        /// Every use goes through ?. or a null check, so without a local log the already-present,
        /// anti-passback and presence-time checks all fall through to their permissive result.
        /// </summary>
        private LocalDatabase.I_LocalLog m_localDb; // Can be null!
        /// <summary>
        /// Reports whether the vehicle loop at a controller and direction is occupied; each access
        /// decision gives ACCESS_DENIED_LOOP_NOT_OCCUPIED when it is not.
        /// </summary>
        private I_LoopHandling m_loopHandler;

        // SETTINGS
        private bool m_blockAccessAfterLeaving;
        /// <summary>
        /// When set, a known user's exit is refused if their most recent listed access was a
        /// parking exit within m_prohibitMultipleExitsExpireTimeInMin.
        /// </summary>
        private bool m_prohibitMultipleExits;
        private bool m_addAdditionalLogging;
        private bool m_suppressNet2EntryWarning;
        /// <summary>
        /// With a basic licence the maximum presence time is never enforced at an exit.
        /// </summary>
        private bool m_isBasicLicence;

        // Settings about block of reentrance
        private int m_blockTimeInMinutes; // The time from exit that a new entry must be blocked.
        /// <summary>
        /// Window for the multiple-exit check; 0 means since midnight today rather than zero
        /// minutes.
        /// </summary>
        private int m_prohibitMultipleExitsExpireTimeInMin;
        /// <summary>
        /// When set, a user the local log already shows as present is refused at an entrance
        /// instead of being let in again.
        /// </summary>
        private bool m_antiPassBackEntranceEnabled;
        /// <summary>
        /// When set, a known user the local log does not show as present is refused at an exit.
        /// </summary>
        private bool m_antiPassBackExitEnabled;

        //*********************************************************
        //******************** PUBLIC METHODS *********************
        //*********************************************************
        #region PUBLIC
        public AccessHandling(IParkingSettings settings, IDepartmentQueries net2R2, I_LocalLog localDb, I_LoopHandling loopHandler, bool isBasicLicence)
        {
            // Dependencies are stored before the Get* calls below, because GetParkingLookupInfo
            // reads counters, department names and peripheral data through m_net2.
            m_net2 = net2R2;
            m_localDb = localDb;
            m_loopHandler = loopHandler;
            //Some Props from settings
            m_prohibitMultipleExits = settings.AutoCloseEnabled();
            m_blockAccessAfterLeaving = settings.FireDoorHandlingDisabled();
            m_isBasicLicence = isBasicLicence;
            m_prohibitMultipleExitsExpireTimeInMin = settings.ExitCount();
            m_blockTimeInMinutes = settings.ParkingFloorCount();
            // When set, Net2EntryACUSubAddress keeps the first subAddress silently instead of
            // warning and forcing 1.
            m_suppressNet2EntryWarning = settings.Net2EntryEnabled();
            m_antiPassBackEntranceEnabled = settings.MultipleExitsProhibited();
            m_antiPassBackExitEnabled = settings.AutoAddGuests();

            //Read Parking Names into internal Dictionary
            GetParkingNames(settings);
            // Loads the counters, migrating the legacy store if needed, and builds m_lstPCLI;
            // every access request depends on this list.
            GetParkingLookupInfo(settings);
            GetUnregulatedAccessHandlingPerParking(settings);
            // Extra local-log entries are written only when ConnectTimeoutSeconds is positive.
            m_addAdditionalLogging = settings.ConnectTimeoutSeconds() > 0;
        }

        /// <summary>
        /// Returns the number present for one department in one parking, or -1 when the parking or
        /// the department has no counter.
        /// </summary>
        public int GetDepartmentCounterValue(int parkingId, int departmentId)
        {
            lock (m_lock)
            {
                if (m_dictPCI.ContainsKey(parkingId))
                {
                    ParkingCounterInfo pci = m_dictPCI[parkingId]
                        .FirstOrDefault(x => x.DepartmentId == departmentId);
                    if (pci != null)
                    {
                        return pci.CurrentlyPresent;
                    }
                }
            }
            // Reached both for an unknown parking and for a known parking without that department;
            // the error is logged after the lock is released.
            m_logger.Error($"Could not find Department counter info for parking idx: {parkingId} and departmentId: {departmentId}.");
            return -1;
        }

        /// <summary>
        /// Adjust the parking counter, will return a clone of the new info
        /// </summary>
        /// <param name="parkingIdx"></param>
        /// <param name="departmentId"></param>
        /// <param name="newValue"></param>
        /// <returns>A clone of the info</returns>
        public ParkingCounterInfo AdjustAndGetParkingCounterInfo(int parkingIdx, int departmentId, int last, int newValue)
        {
            // last is used only in the log text. The counter is overwritten with newValue whatever
            // its current value, with none of the 0 to MaxAllowed limits that AdministerAccess
            // applies.
            m_logger.Debug($"Adjusting counter for parkingIdx: {parkingIdx}, departmentId: {departmentId}, new value: {newValue}.");

            // Writes a COUNTER_VALUES_MODIFIED entry to the local log, but only when extra logging
            // is on and a local log exists.
            void AddAdditionalLog(string departmentName)
            {
                if (m_addAdditionalLogging)
                {
                    //add additional log entry in local db
                    string text = LanguageHandling.AdjustCounterText(last, newValue);
                    m_localDb?.AddAdditionalLogMessage(parkingIdx,
                        DbParkingLog.LOG_EVENT_TYPE_IDS.COUNTER_VALUES_MODIFIED, departmentId, text, true);
                }
            }
            lock (m_lock)
            {
                if (!m_dictPCI.ContainsKey(parkingIdx))
                {
                    m_logger.Error($"Could not find Parking info at all for parkingIdx: {parkingIdx}.");
                    return null;
                }
                ParkingCounterInfo pci = m_dictPCI[parkingIdx]
                    .FirstOrDefault(x => x.DepartmentId == departmentId);
                if (pci == null)
                {
                    m_logger.Error($"Could not find Parking counter info for parkingIdx: {parkingIdx}, departmentId: {departmentId}.");
                    return null;
                }
                //Change the counter
                pci.CurrentlyPresent = newValue;

                // pci is the object held in m_dictPCI, so the assignment above is part of what is
                // saved; the whole dictionary is written, not just this parking.
                m_net2.SaveParkingCounter(m_dictPCI);

                AddAdditionalLog(departmentName: pci.DepartmentName);

                // Callers get the result of Clone() instead of the instance that m_lock protects.
                return pci.Clone();
            }
        }

        /// <summary>
        /// Reset all the parkinglot counters for a given parking idx. 
        /// </summary>
        /// <param name="parkingIdx"></param>
        /// <returns></returns>
        public List<ParkingCounterInfo> ResetParkingLotCounters(int parkingIdx)
        {
            // Zeroes every department counter of one parking and returns their clones. An unknown
            // parking index yields an empty list, but the save below still runs.
            m_logger.InfoFormat($"Reseting all counters for Parking idx: {parkingIdx}.");

            void AddResetLog(int departmentId)
            {
                //add additional log entry in local db
                if (m_addAdditionalLogging)
                {
                    string text = LanguageHandling.ResetCountersText();
                    m_localDb?.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.COUNTER_VALUES_RESET, departmentId, text, true);
                }
            }
            List<ParkingCounterInfo> lstPCI = new List<ParkingCounterInfo>(); //The list to return
            lock (m_lock)
            {
                if (m_dictPCI.ContainsKey(parkingIdx))
                {
                    foreach (ParkingCounterInfo pci in m_dictPCI[parkingIdx])
                    {
                        pci.CurrentlyPresent = 0;
                        // One COUNTER_VALUES_RESET local-log entry is written per department.
                        AddResetLog(departmentId: pci.DepartmentId);
                        lstPCI.Add(pci.Clone());
                    }
                }
                // Saved once after all departments are zeroed, inside the lock, so no access
                // change can land between the reset and the save.
                m_net2.SaveParkingCounter(m_dictPCI);
            }

            return lstPCI;
        }

        /// <summary>
        /// Get all the current counter info.
        /// </summary>
        /// <returns></returns>
        public List<ParkingCounterInfo> GetAllCounterInfo()
        {
            // Flattens all parkings into one list; the parking is then known only from each
            // entry's own data.
            m_logger.Info("Fetching all counters.");
            List<ParkingCounterInfo> lstPCI = new List<ParkingCounterInfo>();
            lock (m_lock)
            {
                foreach (KeyValuePair<int, List<ParkingCounterInfo>> kv in m_dictPCI)
                {
                    foreach (ParkingCounterInfo pci in kv.Value)
                    {
                        lstPCI.Add(pci.Clone());
                    }
                }
            }
            return lstPCI;
        }

        /// <summary>
        /// Get all the current counter info.
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, List<ParkingCounterInfo>> GetAllCounterInfoPerParking()
        {
            // Same data as GetAllCounterInfo but grouped by parking index; a parking with no
            // departments still appears, with an empty list.
            Dictionary<int, List<ParkingCounterInfo>> dictPci = new Dictionary<int, List<ParkingCounterInfo>>();
            lock (m_lock)
            {
                foreach (KeyValuePair<int, List<ParkingCounterInfo>> kv in m_dictPCI)
                {
                    List<ParkingCounterInfo> lstPci = new List<ParkingCounterInfo>();
                    foreach (ParkingCounterInfo pci in kv.Value)
                    {
                        lstPci.Add(pci.Clone());
                    }
                    dictPci.Add(kv.Key, lstPci);
                }
            }
            return dictPci;
        }

        /// <summary>
        /// Determine if the userId is present in our internal database for this parking lot, for which we have seen and entrance, 
        /// but not yet seen him pass the exit. 
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serial"></param>
        /// <param name="subAddress"></param>        
        /// <returns></returns>
        public Tuple<ParkingCounterInfo, bool, bool, bool> DetirmineUserAlreadyPresent_OtherDepartment(int userId, int serial, int subAddress, int? localDBdepId = null, int? depaId = null)
        {
            // Evaluates the user at the reader as if they belonged to localDBdepId and reports
            // only the already-present case; nothing is logged and no counter changes.
            lock (m_lock)
            {
                int departmentId = 0;
                //Get current StatusReplyDepartmentId
                if (localDBdepId.HasValue)
                {
                    // Now this is exactly the actual departmentID of the user..
                    departmentId = (int)localDBdepId;
                }
                else
                {
                    // Without localDBdepId there is no department to check, so the all-false tuple
                    // is returned.
                    return new Tuple<ParkingCounterInfo, bool, bool, bool>(null, false, false, false);
                }

                ParkingCounterLookupInfo pcli = GetParkingCounterLookupInfo(serial, subAddress, "HandleUserAlreadyPresent_OtherDepartment");
                // An unknown reader returns null rather than the all-false tuple, so callers must
                // handle both.
                if (pcli == null) return null;
                //Default depends on the unregulated access setting of this parking
                AccessRequestResult arr = m_dictUnregAccessPerParking[pcli.ParkingIndex] ? AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER : AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER;
                // If the department has no counter at this parking, arr keeps the unregulated
                // default. That default is never ACCESS_ALLOWED_ALREADY_PRESENT, so the all-false
                // tuple follows.
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pcli, source: "HandleUserAlreadyPresent_OtherDepartment");
                if (pci != null)
                {
                    // Runs the full user decision, including the m_net2 history query for block
                    // time when the reader is an entrance.
                    arr = DetermineUserAccessRequestResult(pcli, pci, userId);
                    pci = pci.Clone();
                }

                // ACCESS_ALLOWED_ALREADY_PRESENT comes only from the entrance branch of
                // DetermineUserAccessRequestResult, so the fourth item is true whenever this tuple
                // is returned.
                if (arr == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
                {
                    bool zoneCheck = false;

                    // zoneCheck is true only when the department from the local log equals the
                    // user's current department in m_net2.
                    if(localDBdepId == m_net2.GetDepartmentIdForUser(userId))
                    {
                        zoneCheck = true;
                    }

                    // Items: clone of the counter for localDBdepId, already present, department
                    // match, reader is an entrance.
                    return new Tuple<ParkingCounterInfo, bool, bool, bool>(pci, true, zoneCheck, pcli.IsEntrance);
                }
            }

            return new Tuple<ParkingCounterInfo, bool, bool, bool>(null, false, false, false);
        }


        /// <summary>
        /// Handle the user access request for a given ID
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serial"></param>
        /// <param name="subAddress"></param>
        /// <returns>bool: allow or deny, PCI: The matching PCI</returns>
        public Tuple<AccessRequestResult, ParkingCounterInfo, bool> HandleUserAccessRequest(int userId, int serial, int subAddress, int? depaId = null)
        {
            // Maps the result to a local-log event type and text when extra logging is on. Denials
            // are flagged as errors and take their text from GetAccessDeniedText.
            void AddAdditionalAccessLogging(bool isEntrance, AccessRequestResult arr, int parkingIdx, int depId)
            {
                if (m_addAdditionalLogging)
                {
                    string text = "";
                    bool isError = false;
                    //Set message                    
                    DbParkingLog.LOG_EVENT_TYPE_IDS eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.NONE;
                    if (arr == AccessRequestResult.ACCESS_DENIED_ERROR)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ERROR_ENCOUNTERED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED)
                    {
                        isError = true;
                        eventType = isEntrance ? DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_LOOP_NOT_OCCUPIED
                            : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_LOOP_NOT_OCCUPIED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_PARKING_FULL)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER)
                    {
                        isError = true;
                        eventType = isEntrance ?
                            DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_UNKNOWN_USER : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_UNKNOWN_USER;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_TOO_MANY_EXITS)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_TOO_MANY_EXITS;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_WITHIN_BLOCK_TIME;
                    }
                    else if (arr == AccessRequestResult.EXIT_DENIED_TOO_LATE)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_TOO_LONG_PRESENT;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_ANTIPASSBACK)
                    {
                        isError = true; // the local log has no event type of its own for it
                    }
                    else if (arr == AccessRequestResult.ACCESS_ALLOWED
                        || arr == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL
                        || arr == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER
                        || arr == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL)
                    {
                        // All granted results except ALREADY_PRESENT get the NET2ACU event type;
                        // ALREADY_PRESENT stays NONE here and is given its own type further down.
                        eventType = isEntrance ?
                            DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_NET2ACU : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_NET2ACU;
                    }

                    if (isError)
                    {
                        text = GetAccessDeniedText(arr);
                    }
                    else if (arr == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
                    {
                        // The text for a re-entering user includes the full name, looked up from
                        // m_net2 when the entry is written.
                        text = LanguageHandling.AlreadyPresentUserEnteredAgain(m_net2.GetShortUserInfo(userId).GetFullName());
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_USER_ALREADY_PRESENT;
                    }
                    else
                    {
                        text = LanguageHandling.AccessGrantedText(isEntrance);
                    }
                    // This overload carries userId, unlike the Net2Entry one, so the local entry
                    // can be tied to the user.
                    m_localDb?.AddAdditionalLogMessage(parkingIdx, eventType,
                        depId, text, userId, serial, subAddress, isEntrance, isError);
                }
            }

            // Writes to the file log only. The level depends on the result, and full lookup and
            // counter details appear only on the debug path.
            void LogUserAccessRequestResult(AccessRequestResult arResult, int depId ,
                ParkingCounterLookupInfo pclInfo, ParkingCounterInfo pcInfo)
            {
                //Debug logging of the Access result
                if (arResult == AccessRequestResult.ACCESS_DENIED_ERROR)
                {
                    m_logger.Warn($"HandleAccessRequest: Could not find a valid ParkingCounterLookupInfo for userId: {userId}, departmentId: {depId}, serial: {serial} and subAddress: {subAddress}.");
                }
                else if (arResult == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER || arResult == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER)
                {
                    m_logger.InfoFormat($"HandleAccessRequest: encountered an *unregulated* user: {userId} from departmentId: {depId}, serial: {serial} and subAddress: {subAddress}. Access is: {(arResult == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER ? "* DENIED *" : "* GRANTED *")}.");
                }
                else if (arResult == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
                {
                    m_logger.Warn($"User with ID: {userId} from departmentID: {depId} seen at ACU: {serial} and subAddress: {subAddress} seems to be **already** present.");
                }
                else if (arResult == AccessRequestResult.ACCESS_DENIED_ANTIPASSBACK)
                {
                    m_logger.Warn($"HandleAccessRequest: Anti-passback violation for userId: {userId}, departmentId: {depId}, serial: {serial} and subAddress: {subAddress}.");
                }
                else
                {
                    m_logger.Debug($"HandleAccessRequest: *{AccessRequestResultToString(arResult)}*, UserId: {userId}, DepartmentId: {depId}, Serial: {serial}, SubAddress: {subAddress}.\n{pclInfo}\n{pcInfo}.");
                }
            }
            lock (m_lock)
            {
                // The reader is found by serial and subAddress, so one physical reader maps to a
                // single parking and direction.
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, subAddress, "HandleUserAccessRequest");
                int departmentId = 0;
                //Get current StatusReplyDepartmentId
                if (depaId.HasValue)
                {
                    // Now this is exactly the actual departmentID of the user..
                    departmentId = (int)depaId;
                }
                else
                {
                    // Without an explicit department, the user's current department is read from
                    // m_net2. This happens before the reader check, so it runs even for an unknown
                    // reader.
                    departmentId = m_net2.GetDepartmentIdForUser(userId);
                }
                
                // An unknown reader gives null instead of a tuple.
                if (pclInfo == null) return null;
                //Default depends on the unregulated access setting of this parking
                AccessRequestResult arr = m_dictUnregAccessPerParking[pclInfo.ParkingIndex] 
                    ? AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER : AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER;
                
                // With no counter for the department at this parking, the unregulated default is
                // returned as is, with no logging and a null counter.
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "HandleUserAccessRequest");
                if (pci != null)
                {
                    // Both logs are written from the held counter before a clone is taken for the
                    // caller.
                    arr = DetermineUserAccessRequestResult(pclInfo, pci, userId);
                    LogUserAccessRequestResult(arr, departmentId, pclInfo, pci);
                    AddAdditionalAccessLogging(pclInfo.IsEntrance, arr, pclInfo.ParkingIndex, departmentId);
                    pci = pci.Clone();
                }
                // Items: decision, counter clone or null, reader is an entrance. No counter
                // changes here; counters change only through the Administer* methods.
                return new Tuple<AccessRequestResult, ParkingCounterInfo, bool>(arr, pci, pclInfo.IsEntrance);                                //Clone info
            }
        }


        /// <summary>
        /// Same flow as HandleUserAccessRequest for a controller known only by serial. With no
        /// user, it uses the remote decision (alarm, loop, capacity), and the department comes from
        /// the caller.
        /// </summary>
        public Tuple<AccessRequestResult, ParkingCounterInfo, bool> HandleNet2EntryAccessRequest(int departmentId, int serial)
        {
            void LogNet2EntryAccessResult(AccessRequestResult arResult, ParkingCounterLookupInfo pclInfo, ParkingCounterInfo pcInfo)
            {
                //Debug logging of the Access result
                if (arResult == AccessRequestResult.ACCESS_DENIED_ERROR)
                {
                    m_logger.Warn($"HandleNet2EntryAccessRequest: Could not find a valid ParkingCounterLookupInfo departmentId: {departmentId}, serial: {serial}.");
                }
                else
                {
                    m_logger.Debug($"HandleNet2EntryAccessRequest: *{AccessRequestResultToString(arResult)}*, DepartmentId: {departmentId}, Serial: {serial}.\n{pclInfo}\n{pcInfo}.");
                }
            }

            // subAddress is the matched lookup entry's, passed in because the request carries only
            // a serial.
            void AddAdditionalNet2EntryAccessLogging(bool isEntrance, AccessRequestResult arr, int parkingIdx, int subAddress)
            {
                if (m_addAdditionalLogging)
                {
                    string text = "";
                    bool isError = false;
                    //Set message                    
                    DbParkingLog.LOG_EVENT_TYPE_IDS eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.NONE;
                    if (arr == AccessRequestResult.ACCESS_DENIED_ERROR)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ERROR_ENCOUNTERED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED)
                    {
                        isError = true;
                        eventType = isEntrance ? DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_LOOP_NOT_OCCUPIED
                            : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_LOOP_NOT_OCCUPIED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_PARKING_FULL)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL;
                    }
                    else if (arr == AccessRequestResult.ACCESS_ALLOWED
                        || arr == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL
                        || arr == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL)
                    {
                        eventType = isEntrance ? DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_NET2ENTRY : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_NET2ENTRY;
                    }
                    if (isError)
                    {
                        text = GetAccessDeniedText(arr);
                    }
                    else
                    {
                        text = LanguageHandling.Net2EntryAccessGrantedText(isEntrance);
                    }
                    m_localDb?.AddAdditionalLogMessage(parkingIdx, eventType,
                        departmentId, text, serial, subAddress, isEntrance, isError);
                }
            }

            lock (m_lock)
            {
                // Matches the first lookup entry with this serial in either direction. Entries are
                // built with entrances first within each parking, so a controller on both sides of
                // one parking resolves to its entrance entry.
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, source: "HandleNet2EntryAccessRequest");
                if (pclInfo == null) return null;
                //Default depends on the unregulated access setting of this parking
                AccessRequestResult arr = m_dictUnregAccessPerParking[pclInfo.ParkingIndex] ? AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER : AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER;
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "HandleNet2EntryAccessRequest");
                if (pci != null)
                {
                    // No user checks apply; the decision depends only on alarm state, loop
                    // occupancy and capacity.
                    arr = DetermineRemoteAccessRequestResult(pclInfo, pci);
                    LogNet2EntryAccessResult(arr, pclInfo, pci);
                    AddAdditionalNet2EntryAccessLogging(pclInfo.IsEntrance, arr, pclInfo.ParkingIndex, pclInfo.SubAddress);
                    pci = pci.Clone();
                }
                return new Tuple<AccessRequestResult, ParkingCounterInfo, bool>(arr, pci, pclInfo.IsEntrance);
            }
        }

        /// <summary>
        /// Handle an Access Request
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="subAddress"></param>
        /// <param name="departmentId"></param>
        /// <returns></returns>
        public Tuple<AccessRequestResult, ParkingCounterInfo> HandleRemoteAccessRequest(int departmentId, int serial, 
            int zallerenUserId, bool isEntrance, bool viaWebInterface)
        {
            // Same mapping as the user logging, except granted passages are tagged web or remote
            // IO by viaWebInterface, and isEntrance comes from the request rather than from the
            // reader.
            void AddAdditionalRemoteAccessLogging(AccessRequestResult arr, int parkingIdx, int subAddress)
            {
                if (m_addAdditionalLogging)
                {
                    string text = "";
                    bool isError = false;
                    //Set message                    
                    DbParkingLog.LOG_EVENT_TYPE_IDS eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.NONE;
                    if (arr == AccessRequestResult.ACCESS_DENIED_ERROR)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ERROR_ENCOUNTERED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED)
                    {
                        isError = true;
                        eventType = isEntrance ? DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_LOOP_NOT_OCCUPIED
                            : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_LOOP_NOT_OCCUPIED;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_PARKING_FULL)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER)
                    {
                        isError = true;
                        eventType = isEntrance ?
                            DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_UNKNOWN_USER : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_UNKNOWN_USER;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_TOO_MANY_EXITS)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_TOO_MANY_EXITS;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME)
                    {
                        isError = true;
                        eventType = DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_WITHIN_BLOCK_TIME;
                    }
                    else if (arr == AccessRequestResult.ACCESS_DENIED_ALARM_STATUS)
                    {
                        isError = true; // the local log has no event type of its own for it
                    }
                    else if (arr == AccessRequestResult.ACCESS_ALLOWED
                        || arr == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL
                        || arr == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER
                        || arr == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL)
                    {
                        if (isEntrance)
                        {
                            eventType = viaWebInterface ? DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_WEBINER
                                : DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_REMOTEIO;
                        }
                        else
                        {
                            eventType = viaWebInterface ? DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_WEBINTER
                                : DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_REMOTEIO;
                        }
                    }
                    if (isError)
                    {
                        text = GetAccessDeniedText(arr);
                    }
                    else
                    {
                        text = viaWebInterface ? LanguageHandling.RemoteWebAccessGrantedText(isEntrance)
                            : LanguageHandling.RemoteIOAccessGrantedText(isEntrance);
                    }
                    // zallerenUserId is only recorded in the local log; it plays no part in the
                    // decision.
                    m_localDb?.AddAdditionalLogMessage(parkingIdx, eventType,
                        departmentId, text, zallerenUserId, serial, subAddress, isEntrance, isError);
                }
            }

            // File-log lines are prefixed HandleWebAccessRequest or HandleRemoteAccessRequest
            // depending on viaWebInterface.
            void LogRemoteIOAccessResult(AccessRequestResult arResult, ParkingCounterLookupInfo pclInfo, ParkingCounterInfo pcInfo)
            {
                //Debug logging of the Access result
                if (arResult == AccessRequestResult.ACCESS_DENIED_ERROR)
                {
                    m_logger.Warn($"{(viaWebInterface ? "HandleWebAccessRequest" : "HandleRemoteAccessRequest")}: Could not find a valid ParkingCounterLookupInfo departmentId: {departmentId}, serial: {serial} and isEntrance: {isEntrance}.");
                }
                else if (arResult == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER || arResult == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER)
                {
                    m_logger.Warn($"{(viaWebInterface ? "HandleWebAccessRequest" : "HandleRemoteAccessRequest")}: encountered an *unregulated* user from departmentId: {departmentId}, serial: {serial} and isEntrance: {isEntrance}. Access is: {(arResult == AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER ? "* DENIED *" : "* GRANTED *")}.");
                }
                else
                {
                    m_logger.Debug($"{(viaWebInterface ? "HandleWebAccessRequest" : "HandleRemoteAccessRequest")}: *{AccessRequestResultToString(arResult)}*, DepartmentId: {departmentId}, Serial: {serial}, isEntrance: {isEntrance}.\n{pclInfo}\n{pcInfo}.");
                }
            }
            lock (m_lock)
            {
                // Found by serial and the requested direction, so one controller can serve both an
                // entrance and an exit.
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, isEntrance, "HandleRemoteAccessRequest");
                if (pclInfo == null) return null;
                //Default depends on the unregulated access setting of this parking
                AccessRequestResult arr = m_dictUnregAccessPerParking[pclInfo.ParkingIndex] ?
                    AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER : AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER;
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "HandleRemoteAccessRequest");
                if (pci != null)
                {
                    arr = DetermineRemoteAccessRequestResult(pclInfo, pci);
                    LogRemoteIOAccessResult(arr, pclInfo, pci);
                    AddAdditionalRemoteAccessLogging(arr, pclInfo.ParkingIndex, pclInfo.SubAddress);
                    pci = pci.Clone();
                }
                // Unlike the other Handle methods, the tuple has no entrance flag, because the
                // caller supplied the direction.
                return new Tuple<AccessRequestResult, ParkingCounterInfo>(arr, pci);
            }
        }

        //ADMIN: Change Access in the parking database, for a newly registered userId
        public ParkingCounterInfo AdministerUserAccess(int userId, int serial, int subAddress, int departmentId)
        {
            // Applies one passage at a user-operated reader: it resolves the department, moves the
            // counter, and records an access event in m_net2.
            lock (m_lock)
            {
                // A departmentId of 0 means unknown, so the user's current department is fetched
                // instead.
                if (departmentId == 0)
                {
                    departmentId = m_net2.GetDepartmentIdForUser(userId);
                }
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, subAddress, "AdministerUserAccess");
                if (pclInfo == null) return null;
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "AdministerUserAccess");
                // No counter for the department, as for an unregulated user, means nothing is
                // counted and null is returned.
                if (pci == null) return null;

                //Administer the entrane/exit
                AdministerAccess(pclInfo, pci);

                //Logging
                m_logger.Debug($"AdministerUserAccess: UserId: {userId}, DepartmentId: {departmentId}, Serial: {serial}, subAddress: {subAddress}.\n{pclInfo}\n{pci}.");
                // The logged text uses the counter values after the change.
                string details = LanguageHandling.LogCounterAccessText(pci.DepartmentName, pclInfo.IsEntrance, pci.CurrentlyPresent, pci.MaxAllowed);
                // Uses the same event type that UserWantAccessWithinBlockTime and
                // UserHasLeftWithinExpireTime pass to GetUserLastAccessAcus.
                m_net2.LogAccessEvent(m_accessEventType, serial, subAddress, userId, 0, details);

                return pci.Clone();
            }
        }
        /// <summary>
        /// Remote counterpart: the reader is chosen by serial and direction, and the event is
        /// logged with user 0.
        /// </summary>
        public ParkingCounterInfo AdministerRemoteAccess(int departmentId, int serial, bool isEntrance)
        {
            lock (m_lock)
            {
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, isEntrance, "AdministerRemoteAccess");
                if (pclInfo == null) return null;
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "AdministerRemoteAccess");
                if (pci == null) return null;
                AdministerAccess(pclInfo, pci);
                m_logger.Debug($"AdministerRemoteAccess: DepartmentId: {departmentId}, Serial: {serial}.\n{pclInfo}\n{pci}.");
                string details = LanguageHandling.LogCounterRemoteWebText(pci.DepartmentName, pclInfo.IsEntrance, pci.CurrentlyPresent, pci.MaxAllowed);
                m_net2.LogAccessEvent(m_accessEventType, serial, pclInfo.SubAddress, 0, 0, details);

                return pci.Clone();
            }
        }
        public ParkingCounterInfo AdministerNet2EntryAccess(int departmentId, int serial)
        {
            lock (m_lock)
            {
                // Net2Entry counterpart; it matches the first lookup entry with this serial, as
                // HandleNet2EntryAccessRequest does.
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, source: "AdministerNet2EntryAccess");
                if (pclInfo == null) return null;
                ParkingCounterInfo pci = GetParkingCounterInfo(departmentId, pclInfo, source: "AdministerNet2EntryAccess");
                if (pci == null) return null;
                AdministerAccess(pclInfo, pci);
                m_logger.Debug($"AdministerNet2EntryAccess: DepartmentId: {departmentId}, Serial: {serial}.\n{pclInfo}\n{pci}.");
                string details = LanguageHandling.LogCounterNet2EntryText(pci.DepartmentName, pclInfo.IsEntrance, pci.CurrentlyPresent, pci.MaxAllowed);
                m_net2.LogAccessEvent(m_accessEventType, serial, pclInfo.SubAddress, 0, 0, details);
                return pci.Clone();
            }
        }

        /// <summary>
        /// A zero is returned if no subAddress is found!
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="isEntrance"></param>
        /// <returns></returns>
        public int GetSubAddressBySerialAndDirection(int serial, bool isEntrance)
        {
            // Returns 0 when no reader has this serial and direction; the helper also logs a
            // warning in that case.
            lock (m_lock)
            {
                ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, isEntrance, "GetPeripheralIdBySerialAndDirection");
                if (pclInfo == null) return 0;
                return pclInfo.SubAddress;
            }
        }

        /// <summary>
        /// Try to get a sub address of a readers that is defined in all the parkings 
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public int Net2EntryACUSubAddress(int serial)
        {
            // Runs without the lock, since m_lstPCLI is fixed after construction. The first match
            // gives the subAddress, and any further match for the same serial forces 1 with a
            // warning unless m_suppressNet2EntryWarning is set. Example: entries (serial 5, sub 2)
            // then (serial 5, sub 1) return 1, or 2 when suppressed; no match returns 0.
            int subAddress = 0;
            bool foundOne = false;
            foreach (ParkingCounterLookupInfo pclInfo in m_lstPCLI)
            {
                if (pclInfo.Serial == serial)
                {
                    if (foundOne)
                    {
                        if (!m_suppressNet2EntryWarning)
                        {
                            m_logger.Warn($"ACU: {serial} has readers defined on both side! This can NOT be a valid Net2Entry ACU.\nSubAddress 1 is assumed.");
                            subAddress = 1; //Make an assumption!!!
                        }
                    }
                    else
                    {
                        subAddress = pclInfo.SubAddress;
                        foundOne = true;
                    }
                }
            }
            return subAddress;
        }

        public int AcuSubAddress(int serial, bool isEntrance)
        {
            // Same lookup as GetSubAddressBySerialAndDirection but without the lock or the
            // helper's warning; it logs its own warning and returns 0 when nothing is found.
            ParkingCounterLookupInfo pclInfo = m_lstPCLI.FirstOrDefault(x => x.Serial == serial && x.IsEntrance == isEntrance);
            if (pclInfo != null)
            {
                return pclInfo.SubAddress;
            }
            m_logger.WarnFormat($"Could not find a subAddress where IsEntry == '{isEntrance}' and ACU == {serial}.");
            return 0;
        }

        /// <summary>
        /// Add the ACUs of the parkings to the list to monitor
        /// </summary>
        /// <param name="lstACUs"></param>
        public void AddParkingACUsToMonitor(List<MonitoredACU> lstACUs)
        {
            // Adds one MonitoredACU per serial not already in the list. Find also sees entries
            // added in this loop, so a controller serving both directions is added once. Existing
            // entries are left unchanged.
            foreach (ParkingCounterLookupInfo pcli in m_lstPCLI)
            {
                MonitoredACU acu = lstACUs.Find(x => x.Serial == pcli.Serial);
                if (acu == null)
                {
                    //Add new ACU
                    MonitoredACU monACU = new MonitoredACU()
                    {
                        Serial = pcli.Serial,
                        IsParkingAccessACU = true
                    };
                    lstACUs.Add(monACU);
                }
            }
        }

        public int GetParkingIndexBySerial(int serial, int subAddress)
        {
            // Returns -1 when no reader has this serial and subAddress.
            ParkingCounterLookupInfo pcli = m_lstPCLI
                .FirstOrDefault(x => x.Serial == serial && x.SubAddress == subAddress);
            if (pcli != null)
            {
                return pcli.ParkingIndex;
            }
            return -1;
        }

        public Dictionary<int, List<int>> GetACUsPerParking()
        {
            // Groups the distinct controller serials by parking index.
            Dictionary<int, List<int>> dictACUsPerParking = new Dictionary<int, List<int>>();
            //NOTE: We also include interlock/Net2entry ACUs
            foreach (ParkingCounterLookupInfo pcli in m_lstPCLI)
            {
                int parkIdx = pcli.ParkingIndex;
                int serial = pcli.Serial;
                List<int> lstACus;
                if (!dictACUsPerParking.ContainsKey(parkIdx))
                {
                    lstACus = new List<int>();
                    dictACUsPerParking.Add(parkIdx, lstACus);
                }
                else
                {
                    lstACus = dictACUsPerParking[parkIdx];
                }
                //Add if not there, i.d. we might encounter twice because it is both an in and an out
                if (!lstACus.Contains(serial))
                {
                    lstACus.Add(serial);
                }
            }
            return dictACUsPerParking;
        }
        #endregion PUBLIC

        //*********************************************************
        //******************** PRIVATE METHODS ********************
        //*********************************************************
        #region PRIVATE
        private string GetAccessDeniedText(AccessRequestResult arr)
        {
            // Gives the local-log text for denied results. Any result without a case here,
            // ACCESS_DENIED_ANTIPASSBACK included, gets the fallback string.
            switch (arr)
            {
                case AccessRequestResult.ACCESS_DENIED_ERROR:
                    return LanguageHandling.AccessDeniedDueToErrorText();
                case AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED:
                    return LanguageHandling.AccesDeniedLoopNotOccupiedText();
                case AccessRequestResult.ACCESS_DENIED_PARKING_FULL:
                    return LanguageHandling.AccessDeniedParkingFullText();
                case AccessRequestResult.ACCESS_DENIED_TOO_MANY_EXITS:
                    return LanguageHandling.AccessDeniedTooManyExits();
                case AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER:
                    return LanguageHandling.AccessDeniedUnknownUser();
                case AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME:
                    return LanguageHandling.AccessDeniedWithinBlockTime();
                case AccessRequestResult.ACCESS_DENIED_ALARM_STATUS:
                    return LanguageHandling.AccessDeniedAlarmStatus();
                case AccessRequestResult.EXIT_DENIED_TOO_LATE:
                    return LanguageHandling.ExitDeniedTooLongPresent();
            }
            return "<unknown access denied reason>";
        }

        /// <summary>
        /// Populates an internal Dictionary with the parking names
        /// </summary>
        /// <param name="settings"></param>
        private void GetParkingNames(IParkingSettings settings)
        {            
            // Keys run from 0 to EntranceCount()-1, with one name per index from AreaNameFor.
            m_dictParkingNameByIdx = new Dictionary<int, string>();
            
            int noParks = settings.EntranceCount();

            for (int i = 0; i < noParks; i++)
            {
                m_dictParkingNameByIdx.Add(i, settings.AreaNameFor(i));
            }
            
        }

        /// <summary>
        /// Setup internal storage on how to treat unregulated user with respect to each parking
        /// </summary>
        /// <param name="settings"></param>
        private void GetUnregulatedAccessHandlingPerParking(IParkingSettings settings)
        {
            // Index i of AreaNames() holds the value for parking i, parsed with Boolean.TryParse,
            // which accepts true or false in any letter case. Example: values 'True' and 'x' with
            // three parkings give 0 true, 1 false, 2 false.
            m_dictUnregAccessPerParking = new Dictionary<int, bool>();
            List<string> letUnregulatedUsersPass = settings.AreaNames();
            bool defaultValue = false; //By default unregulated users are denied to pass!!! This is the SAFE option        
            //Parkings
            int parkings = settings.EntranceCount();
            for (int i = 0; i < parkings; i++)
            {
                if (i < letUnregulatedUsersPass.Count)
                {
                    if (Boolean.TryParse(letUnregulatedUsersPass[i], out bool letPass))
                    {
                        m_dictUnregAccessPerParking.Add(i, letPass);
                    }
                    else
                    {
                        m_dictUnregAccessPerParking.Add(i, false);  //default to false!! The SAFE OPTION!!! 
                    }
                }
                else
                {
                    m_dictUnregAccessPerParking.Add(i, defaultValue); //We have not read this value so we have to add it unconditionally!
                }
            }
        }

        private string AccessRequestResultToString(AccessRequestResult arRes)
        {
            // Labels used only inside debug log lines.
            switch (arRes)
            {
                case AccessRequestResult.ACCESS_ALLOWED:
                    return "-Access allowed-";
                case AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT:
                    return "Access allowed, already present-";
                case AccessRequestResult.ACCESS_ALLOWED_NOW_FULL:
                    return "-Access allowed, now full-";
                case AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER:
                    return "-Access allowed, unknown user-";
                case AccessRequestResult.ACCESS_ALLOWED_WAS_FULL:
                    return "-Access allowed, was full-";
                case AccessRequestResult.ACCESS_DENIED_ERROR:
                    return "-ACCESS DENIED ERROR-";
                case AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED:
                    return "-Access denied, loop not occupied-";
                case AccessRequestResult.ACCESS_DENIED_PARKING_FULL:
                    return "-Access denied, parking is full-";
                case AccessRequestResult.ACCESS_DENIED_TOO_MANY_EXITS:
                    return "-Access denied, too many exits-";
                case AccessRequestResult.ACCESS_DENIED_UNKNOWN_USER:
                    return "-Access denied, unknown user-";
                case AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME:
                    return "-Access denied, exit within block time-";
                case AccessRequestResult.ACCESS_DENIED_ALARM_STATUS:
                    return "-Access denied, alarm status-";
                case AccessRequestResult.EXIT_DENIED_TOO_LATE:
                    return "-Exit denied, user is too long present-";
            }
            return "-Unknown AccessRequestResult-";
        }

        //ADMINISTER ACCESS IN THE PARKING DATABASE
        private void AdministerAccess(ParkingCounterLookupInfo pcli, ParkingCounterInfo pci)
        {
            // An entrance adds one unless the department is at MaxAllowed, and an exit removes one
            // unless it is at 0, so passages at the limits change nothing. Example: MaxAllowed 10
            // and present 10 stays 10 on entrance.
            if (pcli.IsEntrance)
            {
                if (pci.CurrentlyPresent < pci.MaxAllowed)
                {
                    pci.CurrentlyPresent++;
                }
            }
            else
            {
                if (pci.CurrentlyPresent > 0)
                {
                    pci.CurrentlyPresent--;
                }
            }
            // pci is the object held in m_dictPCI, so saving the dictionary keeps this change. The
            // save runs even when the count did not move.
            m_net2.SaveParkingCounter(m_dictPCI);
        }

        //DETERMINE REMOTE ACCESS IS ALLOWED FROM PARKING DATABASE
        private AccessRequestResult DetermineRemoteAccessRequestResult(ParkingCounterLookupInfo pcli, ParkingCounterInfo pci)
        {
            // Starts as ACCESS_DENIED_ERROR, which is kept only when either argument is null. The
            // alarm check runs before the loop check, so an alarmed controller is refused even
            // with a vehicle waiting.
            AccessRequestResult arResult = AccessRequestResult.ACCESS_DENIED_ERROR;
            if (pcli != null && pci != null)
            {
                if (HasAlarmStatus(pcli.Serial))
                {
                    arResult = AccessRequestResult.ACCESS_DENIED_ALARM_STATUS;
                }
                else if (m_loopHandler.IsLoopOccupied(pcli.Serial, pcli.IsEntrance))
                {
                    if (pcli.IsEntrance)
                    {
                        // restPresent is the number of free places before this vehicle. Example
                        // with MaxAllowed 10: present 8 gives 2 and ACCESS_ALLOWED, present 9
                        // gives 1 and ACCESS_ALLOWED_NOW_FULL, present 10 gives 0 and
                        // ACCESS_DENIED_PARKING_FULL, and any count above 10 is also denied.
                        int restPresent = pci.MaxAllowed - pci.CurrentlyPresent;
                        arResult = restPresent > 1 ? AccessRequestResult.ACCESS_ALLOWED : restPresent == 1 ? AccessRequestResult.ACCESS_ALLOWED_NOW_FULL : AccessRequestResult.ACCESS_DENIED_PARKING_FULL;
                    }
                    else
                    {
                        // An exit is allowed whenever the loop is occupied; WAS_FULL only marks
                        // that the parking was at its maximum before this vehicle left.
                        arResult = pci.CurrentlyPresent == pci.MaxAllowed ? AccessRequestResult.ACCESS_ALLOWED_WAS_FULL : AccessRequestResult.ACCESS_ALLOWED;
                    }
                }
                else
                {
                    arResult = AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED;
                }
            }
            return arResult;
        }

        /// <summary>
        /// userId - set to 0 if the user is not known.
        /// </summary>
        /// <param name="pcli"></param>
        /// <param name="pci"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private AccessRequestResult DetermineUserAccessRequestResult(ParkingCounterLookupInfo pcli, ParkingCounterInfo pci, int userId = 0)
        {
            // Checks run in a fixed order and the first hit decides: missing info, then the loop,
            // then the direction-specific checks.
            if (pci == null || pcli == null) return AccessRequestResult.ACCESS_DENIED_ERROR;
            if (!m_loopHandler.IsLoopOccupied(pcli.Serial, pcli.IsEntrance))
            {
                return AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED;
            }
            else
            {
                // At an entrance the block-time check runs first, only for known users and only
                // with m_blockAccessAfterLeaving set; it queries m_net2 for the user's recent
                // accesses.
                if (pcli.IsEntrance)
                {
                    //Check if entering is allowed
                    if (userId > 0 && m_blockAccessAfterLeaving && UserWantAccessWithinBlockTime())
                    {
                        return AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME;
                    }
                    // An already-present user skips the capacity check below, so re-entry is
                    // allowed even when the parking is full, unless entrance anti-passback is on.
                    if (m_localDb != null && userId > 0 && m_localDb.IsUserAlreadyPresent(userId, pci.ParkingIdx))
                    {
                        if (m_antiPassBackEntranceEnabled) return AccessRequestResult.ACCESS_DENIED_ANTIPASSBACK;
                        return AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT;
                    }
                    // Same capacity calculation as in DetermineRemoteAccessRequestResult.
                    int restPresent = pci.MaxAllowed - pci.CurrentlyPresent;
                    return restPresent > 1 ? AccessRequestResult.ACCESS_ALLOWED : restPresent == 1 ? AccessRequestResult.ACCESS_ALLOWED_NOW_FULL : AccessRequestResult.ACCESS_DENIED_PARKING_FULL;
                }
                else
                {

                    // All exit restrictions apply only to known users; a userId of 0 or below goes
                    // straight to the allowed result.
                    if (userId > 0)
                    {
                        // Order at the exit: multiple exits, then presence time, then
                        // anti-passback; the first one that hits decides.
                        if (m_prohibitMultipleExits && UserHasLeftWithinExpireTime(pci.ParkingIdx, userId))
                        {
                            return AccessRequestResult.ACCESS_DENIED_TOO_MANY_EXITS;
                        }
                        if (UserExitIsTooLate(userId, pci.ParkingIdx, pci.MaxAllowedPresenceTimeInMinutes))
                        {
                            return AccessRequestResult.EXIT_DENIED_TOO_LATE;
                        }
                        // Refuses the exit when the local log has no record of the user being
                        // inside this parking.
                        if (m_antiPassBackExitEnabled && m_localDb != null && !m_localDb.IsUserAlreadyPresent(userId, pci.ParkingIdx))
                        {
                            return AccessRequestResult.ACCESS_DENIED_ANTIPASSBACK;
                        }
                    }
                    return pci.CurrentlyPresent == pci.MaxAllowed ? AccessRequestResult.ACCESS_ALLOWED_WAS_FULL : AccessRequestResult.ACCESS_ALLOWED;
                }
            }
            //Local Defines...
            bool UserWantAccessWithinBlockTime()
            {
                // Walks the user's accesses in the order m_net2 returns them and stops at the
                // first one older than the cutoff; entries at readers that are not parking exits
                // are passed over. Example: block time 15 minutes at 10:00 gives a cutoff of
                // 09:45, so an exit at 09:50 blocks and one at 09:40 does not.
                List<UsersLastAccessACUs> lstLastACUs = m_net2.GetUserLastAccessAcus(userId, m_accessEventType);
                DateTime dt = DateTime.Now;
                DateTime blockTime = dt.AddMinutes(-m_blockTimeInMinutes);
                foreach (UsersLastAccessACUs ula in lstLastACUs)
                {
                    if (ula.EventTime < blockTime)
                    {
                        return false;
                    }
                    if (IsParkingExit(ula.SerialNumber, ula.SubAddress))
                    {
                        m_logger.Debug($"Access refused for userId: {userId}, the last exit was seen at: {ula.EventTime:dd-MM-yyyy HH:mm:ss}, the 'block time' is: {m_blockTimeInMinutes} minutes");
                        return true;
                    }
                }
                return false;
            }
        }

        private bool UserExitIsTooLate(int userId, int parkingIdx, int maxAllowedTime)
        {
            // No limit is enforced when the maximum is 0 or negative, or with a basic licence.
            if (maxAllowedTime <= 0 || m_isBasicLicence)  // maks allowed 
            {
                return false;
            }

            // Without a local log the entrance time is null, so the check passes with a warning.
            DateTime? dtEntrance = m_localDb?.GetUsersEntranceTime(userId, parkingIdx);
            if (!dtEntrance.HasValue)
            {
                m_logger.Warn($"No entrance dt found for userID: {userId} and parkingIdx: {parkingIdx}");
                return false;
            }

            // Example: entered at 08:00, maximum 120 minutes, now 10:30 gives 150 > 120, so the
            // exit is refused.
            return (DateTime.Now - (DateTime)dtEntrance).TotalMinutes > maxAllowedTime;
        }

        /// <summary>
        /// True if the userId has left the parking lot within the m_prohibitMultipleExitsExpireTimeInMin
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private bool UserHasLeftWithinExpireTime(int parkingIndex, int userId)
        {
            // Example: with the setting at 30 minutes and now 14:00 the cutoff is 13:30; with the
            // setting at 0 the cutoff is 00:00 today.
            List<UsersLastAccessACUs> lstLastACUs = m_net2.GetUserLastAccessAcus(userId, m_accessEventType);
            DateTime dt = DateTime.Now;
            DateTime expireTime = m_prohibitMultipleExitsExpireTimeInMin == 0 ? 
                new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0) : dt.AddMinutes(-m_prohibitMultipleExitsExpireTimeInMin);

            // Decides on the first entry of the list: true only if it is at a parking exit and not
            // older than the cutoff. An empty list gives false.
            foreach (UsersLastAccessACUs ula in lstLastACUs)
            {
                if (ula.EventTime < expireTime)
                {
                    return false;
                }
                if (IsParkingExit(ula.SerialNumber, ula.SubAddress))
                {
                    m_logger.Debug($"Exit refused for userId: {userId}, the last exit was seen at: {ula.EventTime:dd-MM-yyyy HH:mm:ss}, the 'multiple exits expire time' is: {m_prohibitMultipleExitsExpireTimeInMin} minutes");
                    return true;
                }
                return false;
            }
            return false;
        }

        private bool IsParkingExit(int serial, int subAddress)
        {
            return IsParkingPassthrough(serial, subAddress, false);
        }

        private bool IsParkingEntrance(int serial, int subAddress)
        {
            return IsParkingPassthrough(serial, subAddress, true);
        }

        /// <summary>
        /// A reader not in m_lstPCLI counts as neither entrance nor exit, and the lookup logs a
        /// warning for it, so history entries from other readers add warnings.
        /// </summary>
        private bool IsParkingPassthrough(int serial, int subAddress, bool isEntrance)
        {
            ParkingCounterLookupInfo pclInfo = GetParkingCounterLookupInfo(serial, subAddress, "IsParkingPassthrough");
            return pclInfo != null && pclInfo.IsEntrance == isEntrance;
        }

        private void GetParkingLookupInfo(IParkingSettings settings)
        {
            // Counters are read from the current store first; the legacy store is read only when
            // that comes back empty.
            m_dictPCI = m_net2.LoadParkingCounterByStoreKey();

            //Handle legacy == only required if there is something in the old db location
            if (m_dictPCI.Count == 0)
            {
                // If the legacy store holds data, it is written to the current store and the
                // legacy one is overwritten with an empty dictionary, so the migration happens
                // once.
                m_dictPCI = m_net2.LoadParkingCounter();
                if (m_dictPCI.Count != 0)
                {
                    m_logger.Info("**** Found obsolete Parking Counter Info **** Using the updated name from now on..");
                    //Save the info in the new format:
                    m_net2.SaveParkingCounter(m_dictPCI);

                    //Finally clear the old dictPCI!
                    DictParkingCounterInfo dpci = new DictParkingCounterInfo();
                    m_net2.SaveDefaultParkingCounter(dpci);
                }
            }

            // A department unknown to m_net2 is left out of the lookup entries but stays in
            // m_dictPCI. A renamed one is updated on the shared object, so the new name is saved
            // with the next SaveParkingCounter. This runs per reader, so warnings repeat for each
            // controller of the parking.
            bool CheckDepartment(ParkingCounterInfo pci, Dictionary<int, string> dictDepInfoDI)
            {
                if (!dictDepInfoDI.ContainsKey(pci.DepartmentId))
                {
                    m_logger.WarnFormat($"Department: {pci.DepartmentName} with ID: {pci.DepartmentId} does no longer exists!!");
                    return false;
                }
                if (dictDepInfoDI[pci.DepartmentId] != pci.DepartmentName)
                {
                    m_logger.InfoFormat($"Department: '{pci.DepartmentName}' with ID: {pci.DepartmentId} is renamed to: '{dictDepInfoDI[pci.DepartmentId]}'.");
                    pci.DepartmentName = dictDepInfoDI[pci.DepartmentId];
                }
                return true;
            }
            //Build list
            m_lstPCLI = new List<ParkingCounterLookupInfo>();
            //Get the department info
            Dictionary<int, string> dictDepInfoDI = m_net2.GetDepartmentNames();
            // Only parkings present in m_dictPCI get lookup entries; a configured controller of a
            // parking without counters is unknown to every lookup.
            foreach (KeyValuePair<int, List<ParkingCounterInfo>> kv in m_dictPCI)
            {
                int parkingIndex = kv.Key;
                List<int> lstEntrances = settings.AreaEntranceControllers(parkingIndex);
                List<int> lstExits = settings.AreaExitControllers(parkingIndex);
                foreach (int serial in lstEntrances)
                {
                    // Entrances are added before exits for each parking, which decides which entry
                    // a serial-only lookup finds first.
                    ParkingCounterLookupInfo pcli = CreateParkingCounterLookupInfo(parkingIndex, serial, true);
                    m_lstPCLI.Add(pcli);
                    m_logger.Debug($"Entrance: {pcli}");
                    //Copy references
                    foreach (ParkingCounterInfo pci in kv.Value)
                    {
                        // The lists hold references to the m_dictPCI objects, so all readers of a
                        // parking share one counter per department.
                        if (CheckDepartment(pci, dictDepInfoDI))
                        {
                            pcli.LstParkingCounterInfo.Add(pci);
                        }
                    }
                }
                foreach (int serial in lstExits)
                {
                    ParkingCounterLookupInfo pcli = CreateParkingCounterLookupInfo(parkingIndex, serial, false);
                    m_lstPCLI.Add(pcli);
                    m_logger.Debug($"Exit: {pcli}");
                    //Copy references
                    foreach (ParkingCounterInfo pci in kv.Value)
                    {
                        if (CheckDepartment(pci, dictDepInfoDI))
                        {
                            pcli.LstParkingCounterInfo.Add(pci);
                        }
                    }
                }
            }
        }

        private bool HasAlarmStatus(int serial)
        {
            // A set intruder alarm makes the remote decision return ACCESS_DENIED_ALARM_STATUS.
            return m_net2.IsIntruderAlarmSet(serial);
        }
        private ParkingCounterLookupInfo GetParkingCounterLookupInfo(int serial, string source)
        {
            // Serial-only match: the first entry with this serial, whatever its direction or
            // parking.
            ParkingCounterLookupInfo pcli = m_lstPCLI.FirstOrDefault(x => x.Serial == serial);
            if (pcli == null)
            {
                m_logger.Warn($"Can't find ParkingCounterLookupInfo for serial: {serial} in ''{source}()'.");
            }
            return pcli;
        }

        private ParkingCounterLookupInfo GetParkingCounterLookupInfo(int serial, bool isEntrance, string source)
        {
            // Match by serial and direction, used where the caller knows the direction but not the
            // reader's subAddress.
            ParkingCounterLookupInfo pcli = m_lstPCLI.FirstOrDefault(x => x.Serial == serial && x.IsEntrance == isEntrance);
            if (pcli == null)
            {
                m_logger.Warn($"Can't find ParkingCounterLookupInfo for serial: {serial} and isEntrance: '{isEntrance}, in '{source}()'.");
            }
            return pcli;
        }

        private ParkingCounterLookupInfo GetParkingCounterLookupInfo(int serial, int subAddress, string source)
        {
            // Match by serial and subAddress; every miss logs a warning naming the calling method.
            ParkingCounterLookupInfo pcli = m_lstPCLI
                .FirstOrDefault(x => x.Serial == serial && x.SubAddress == subAddress);
            if (pcli == null)
            {
                m_logger.Warn($"Can't find ParkingCounterLookupInfo for serial: {serial} and subAddress: {subAddress}, in '{source}()'.");
            }
            return pcli;
        }

        private ParkingCounterInfo GetParkingCounterInfo(int departmentId, ParkingCounterLookupInfo pcli, string source)
        {
            // A missing department is logged at Info where the parking lets unregulated users
            // through and at Warn otherwise; null is returned either way. The ContainsKey check
            // sends a parking index with no unregulated-access entry down the Warn path.
            var queryResult = pcli.LstParkingCounterInfo
                .FirstOrDefault(x => x.DepartmentId == departmentId);
            if (queryResult == null)
            {
                if (m_dictUnregAccessPerParking.ContainsKey(pcli.ParkingIndex) && m_dictUnregAccessPerParking[pcli.ParkingIndex])
                {
                    m_logger.Info($"No Parking counter info available for departmentId: {departmentId} and parking idx: {pcli.ParkingIndex} at: '{source}()'.");
                    return queryResult;
                }
                m_logger.Warn($"Could not find Parking counter info for departmentId: {departmentId} and parking idx: {pcli.ParkingIndex} at: '{source}()'.");
            }
            return queryResult;
        }

        private ParkingCounterLookupInfo CreateParkingCounterLookupInfo(int parkingIdx, int peripheralId, bool isEntrance)
        {
            // Serial and SubAddress, which every lookup matches on, are not set in this
            // initializer; FillPeripheralInfo is given the entry to fill from the peripheral id.
            ParkingCounterLookupInfo pcli = new ParkingCounterLookupInfo()
            {
                ParkingIndex = parkingIdx, IsEntrance = isEntrance, PeripheralId = peripheralId
            };
            m_net2.FillPeripheralInfo(pcli);
            return pcli;
        }

        #endregion PRIVATE

    }
}
