/*
 * Runs the parking server's core logic. It reads the application settings and connects to the
 * access-control server through ParkingDataService. Controller events, plate reads, Net2Entry
 * presses, timers and web access requests are put on one EventQueue, which a single MainLoop
 * thread drains, so queued work that changes counters runs one item at a time. Startup queues a
 * SummaryReport, which builds IO and access handling, and then a DefaultReport, which builds the
 * web, floor plan and ACU monitoring parts that depend on them. A disconnect callback puts every
 * handler into a waiting state until the next SummaryReport. Access results drive the relays,
 * reader LEDs, parking-full lamps, LED screens, auto export and web broadcasts.
 */
using LorvaVikWebSocketClientHandling.DAOs;
using ANPRServer;
using App.Configuration;
using App.Contracts;
using A;
using B;
using Exporters;
using Net2Base;
using Net2Base.DAO;
using Net2Base.Net2Proxy;
using Net2SrvBase;
using Newtonsoft.Json;
using LorvaTro.AutoExport;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Owns every parking handler from start to stop. The base class drives CustomStart and
    /// CustomStop. WebClientHandling receives this object (see ShowAndStartWebClientRelatedClasses)
    /// and calls back into the public Handle and Get methods. SetPluginHandler has to be called
    /// before the start, because the plugin handler is used without a null check.
    /// </summary>
    public class MainLogic : BaseLogic<ParkingR2Settings>, I_AccessHandling, IDisposable
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("ML");

        /// <summary>
        /// Must run before CustomStart, because both CustomStart and the disconnect callback call
        /// m_pluginHandler directly, without a null check.
        /// </summary>
        public void SetPluginHandler(PluginHandler pluginHandler)
        {
            m_pluginHandler = pluginHandler;
        }

        /// <summary>
        /// Builds the runtime in a fixed order and starts the main loop. The connection check comes
        /// first, then the data service and the event queue. Settings are read before the
        /// auto-clear and cleanup timers, because those timers use the lists and values that
        /// GetAndShowSettings fills. Any exception in these steps is logged as fatal and rethrown,
        /// so the start fails as a whole.
        /// </summary>
        protected override void CustomStart()
        {
            m_logger.Info("Custom start begin");
            try
            {
                // m_net2XS is provided by the base class. Without a valid connection nothing else
                // is built, and the thrown exception reaches the catch below.
                if (!m_net2XS.IsValid())
                    throw new Exception("Could not start because the application could not setup a connection with the Zalleren Server..");

                // Starts empty. AccessHandling fills it while the first SummaryReport is handled.
                // After that, the raw event filter in HandleNet2AcuEvent and SetupAcuMonitoring
                // read it.
                m_lstMonitoredACUs = new List<MonitoredACU>();
                // Setting the process's current directory here makes every later relative file
                // path resolve against the folder of the executing assembly.
                SetCurrentFolder();

                // The service passes raw controller events to HandleNet2AcuEvent. The reconnect
                // callback queues a SummaryReport, so the main loop rebuilds its setup and clears
                // the waiting flags. The disconnect callback marks the IO, floor plan, plugin, web
                // and camera handlers as waiting and sets m_waitForNet2Connection, which makes
                // MainLoop drop most events.
                m_net2 = new ParkingDataService(m_net2XS, HandleNet2AcuEvent,
                    // reconnect event
                    () =>
                    {
                        m_logger.Debug("Net2 Reconnect event handling");
                        m_eventQueue.Enqueue(new SummaryReport());
                    },
                    // disconnect event
                    () =>
                    {
                        m_logger.Warn("** Net2 connection is lost.. **");
                        m_ioHandler?.SetWaitForNet2(true);
                        m_floorPlanHandler?.SetWaitForNet2(true);
                        m_pluginHandler.SetWaitForNet2(true);
                        m_webClientHandler?.SetWaitForNet2(true);
                        m_anprCameraHandler?.SetWaitForNet2(true);
                        // Read by MainLoop for each event. Only ReportNet2Connection inside
                        // InitAfterNet2Reconnect clears it again.
                        m_waitForNet2Connection = true;
                    }
                    );
                m_net2.StoreKey = m_settings.ApplicationName();
                // The queue has to exist before GetAndShowSettings runs, because the ANPR camera
                // handler created during the settings pass receives it in its constructor.
                m_eventQueue = new EventQueue<QueuedEvent>();

                // Must come before the two scheduling calls below. ScheduleResetParkingLotCounters
                // uses m_lstAutoClearTimes, and StartCleanupLocalDBTimer uses the retention time
                // and cleanup time, and all three are set here.
                GetAndShowSettings();
                ScheduleResetParkingLotCounters();
                OpenLocalDatabase();
                // Schedules nothing when the retention time is zero or negative. Without a Pro or
                // Ultimate licence it is set to -1, so no cleanup is scheduled.
                StartCleanupLocalDBTimer();

                // The plugin handler shares the main event queue and the controller proxy. It also
                // gets the relay 2 time that was just read from the settings.
                m_pluginHandler.SetEventQueue(m_eventQueue);
                m_pluginHandler.SetControllerProxy(m_net2XS);
                m_pluginHandler.SetRelay2EnergizationTime(m_relay2EnergizeTimeInMs);

                // MainLoop sets m_running itself once the thread runs. The SummaryReport and
                // DefaultReport queued right after this are handled in that order: IO and access
                // handling first, then the parts that depend on them.
                m_mainThread = new Thread(MainLoop);
                m_mainThread.Start();

                // schedule reconnect event to start processing as soon as possible
                m_eventQueue.Enqueue(new SummaryReport());
                // schedule local events to start processing as soon as possible
                m_eventQueue.Enqueue(new DefaultReport());
            }
            catch (Exception exc)
            {
                // The exception is rethrown after logging, so the caller sees that the start
                // failed.
                m_logger.Fatal("Net2ParkingServer Fatal error", exc);
                throw;
            }

            void OpenLocalDatabase()
            {
                // The database name or path comes from ScheduleText(). It is resolved after
                // SetCurrentFolder has changed the working directory.
                m_localParkingDB = new LocalParkingDB(m_settings.ScheduleText());
                m_logger.InfoFormat("Local database: '{0}' opened!", m_settings.ScheduleText());
            }

            void ScheduleResetParkingLotCounters()
            {
                // Only enabled entries get a first timer. Disabled entries still show up in the
                // log written by GetAndShowAutoClearParkings, but they are never scheduled.
                foreach (ParkingAutoClearInfo autoClearInfo in m_lstAutoClearTimes)
                {
                    if (autoClearInfo.Enabled)
                    {
                        DateTime nextEvent = autoClearInfo.AutoClearTime.GetNextEventDT();
                        m_logger.InfoFormat("Auto clear for parking idx: {0} is scheduled for: {1:yyyy-MM-dd HH:mm:ss}",
                            autoClearInfo.ParkingIndex, nextEvent);
                        m_scheduler.Add(nextEvent, HandleResetParkingLotCountersTimer, autoClearInfo);
                    }
                }
            }

            // Scheduler callback for one parking. It queues a CountReport so that the reset itself
            // runs on the main loop thread, then schedules itself again for the next time from
            // GetNextEventDT. This makes the reset repeat for as long as the entry is enabled.
            void HandleResetParkingLotCountersTimer(object paciObj)
            {
                // The scheduler hands back, as a plain object, the same ParkingAutoClearInfo that
                // was passed to m_scheduler.Add.
                ParkingAutoClearInfo aci = paciObj as ParkingAutoClearInfo;
                if (aci.Enabled)
                {
                    m_eventQueue.Enqueue(new CountReport(aci.ParkingIndex));
                    DateTime nextEvent = aci.AutoClearTime.GetNextEventDT();
                    m_logger.DebugFormat("Auto clear for parking idx: {0} is re-scheduled for: {1:yyyy-MM-dd HH:mm:ss}",
                        aci.ParkingIndex, nextEvent);
                    m_scheduler.Add(nextEvent,
                        HandleResetParkingLotCountersTimer, paciObj);
                }

            }

            void SetCurrentFolder()
            {
                string currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                System.IO.Directory.SetCurrentDirectory(currentFolder);
                m_logger.InfoFormat("Current folder set to: '{0}'.", currentFolder);
            }


        }

        /// <summary>
        /// Override hook for a failed start. It shows the reason to the operator through
        /// ApplicationMessenger, because a service has no other visible way to report it.
        /// </summary>
        protected override void OnFailedToStart(string reason)
        {
            ApplicationMessenger.Show("Fatal program error", $"The Parking_R2 application could not start due to: '{reason}'.");
        }


        /// <summary>
        /// Turns OverrideSettings() into a map from parking index to lamp on-time in seconds. The
        /// index is the second '_'-separated part of each key, and the value must be an integer.
        /// For example, key parts 'x' and '3' with value '30' give parking 3 an on-time of 30
        /// seconds. A non-numeric part makes int.Parse throw, and a repeated index makes
        /// Dictionary.Add throw; either one aborts CustomStart.
        /// </summary>
        private Dictionary<int, int> LampOnTimesPerParking()
        {
            Dictionary<string, string> dictLampOnTimeStr = m_settings.OverrideSettings();
            Dictionary<int, int> dic = new Dictionary<int, int>();
            foreach (KeyValuePair<string, string> pair in dictLampOnTimeStr)
            {
                int parkingId = int.Parse(pair.Key.Split('_')[1]);
                int lampOnTime = int.Parse(pair.Value);
                dic.Add(parkingId, lampOnTime);
            }
            return dic;
        }

        /// <summary>
        /// Reads and logs each group of settings. Parking names run first, because they set
        /// m_numParkings and m_lstParkingNames, which the lamp and LED parts loop over. The ANPR
        /// part needs m_net2 and m_eventQueue, which CustomStart creates before calling this.
        /// </summary>
        private void GetAndShowSettings()
        {
            GetAndShowParkingNames();
            GetAndShowLampOnTimesPerParking();
            ShowUnregulatedAccessHandlingPerParking();
            GetAndShowRelaisEnergizeTime();
            GetAndShowHoldOffTimes();
            GetAndShowMultipleExitsHandling();
            GetAndShowAccessAfterLeavingHandling();
            GetAndShowAutoClearParkings();
            GetAndShowNet2EntrySupport();
            GetAndShowLogSettings();
            GetAndShowLocalDbRetentionTime();
            GetAndShowFireDoorHandling();
            GetAndShowANPRCameraSupport();
            GetAndShowLedScreenSupport();
            GetAndShowWidgetSupport();
            GetAndShowAutoExport();

            void GetAndShowParkingNames()
            {
                m_lstParkingNames = new List<string>();

                // EntranceCount() gives the number of parkings. Parking indexes 0 through count-1
                // are used everywhere else in this class, including the lamp lookup in
                // SetParkingFullLights.
                m_numParkings = m_settings.EntranceCount();
                // get the parking names for each parking index:
                for (int parkingIdx = 0; parkingIdx < m_numParkings; parkingIdx++)
                {
                    string parkingName = m_settings.AreaNameFor(parkingIdx);
                    m_logger.InfoFormat("Parking index: {0} is named: {1}", parkingIdx, parkingName);
                    m_lstParkingNames.Add(parkingName);
                }
            }

            void GetAndShowLampOnTimesPerParking()
            {
                // Every parking index below m_numParkings gets an entry, with 0 when the setting
                // has none. Because of that, the lookup in SetParkingFullLights cannot miss for a
                // valid index. Settings for indexes outside that range are silently dropped.
                Dictionary<int, int> dictLampOnTimePerLampId = LampOnTimesPerParking();

                m_dictLampOnTimePerParking = new Dictionary<int, int>();
                for (int parkingIdx = 0; parkingIdx < m_numParkings; parkingIdx++)
                {
                    int lampOnTimeInSec = 0;
                    if (dictLampOnTimePerLampId.ContainsKey(parkingIdx))
                    {
                        lampOnTimeInSec = dictLampOnTimePerLampId[parkingIdx];
                    }
                    if (lampOnTimeInSec > 0)
                    {
                        m_logger.InfoFormat("-Lamp on time for parking: '{0}' is {1} seconds.", m_lstParkingNames[parkingIdx], lampOnTimeInSec);
                    }
                    m_dictLampOnTimePerParking.Add(parkingIdx, lampOnTimeInSec);
                }
            }

            void ShowUnregulatedAccessHandlingPerParking()
            {
                // Only logs the unregulated-access choice for each parking; nothing is stored
                // here. A missing list entry, or a value that bool.TryParse rejects, is reported
                // as prohibited.
                List<string> lstUnregulated = m_settings.AreaNames();
                for (int parkingIdx = 0; parkingIdx < m_numParkings; parkingIdx++)
                {
                    // An area without an entry in the list is prohibited by default.
                    if (parkingIdx < lstUnregulated.Count)
                    {
                        if (Boolean.TryParse(lstUnregulated[parkingIdx], out bool bUnregulatedAccessIsPermitted))
                        {
                            m_logger.InfoFormat("Unregulated access to parking: {0} is: '{1}'.", parkingIdx,
                                bUnregulatedAccessIsPermitted ? "*Allowed*" : "*Prohibited*");
                        }
                        else
                        {
                            m_logger.InfoFormat("Unregulated access to parking: {0} is: *Prohibited* by default!", parkingIdx);
                        }
                    }
                    else
                    {
                        m_logger.InfoFormat("Unregulated access to parking: {0} is: *Prohibited* by default!", parkingIdx);
                    }
                }
            }

            void GetAndShowRelaisEnergizeTime()
            {
                // The relay 2 time comes from LoadTimeoutMs() and the relay 1 time from
                // ImageRetentionLimit(); both are treated as milliseconds. The log uses integer
                // division by 1000, so 2500 ms is shown as 2.
                m_relay2EnergizeTimeInMs = m_settings.LoadTimeoutMs();
                m_relay1EnergizeTimeInMs = m_settings.ImageRetentionLimit();
                m_logger.InfoFormat($"Relay 1 energize time: {m_relay1EnergizeTimeInMs / 1000}, and relay 2 energize time: {m_relay2EnergizeTimeInMs / 1000} Sec.");
            }

            void GetAndShowHoldOffTimes()
            {
                // Both values are in seconds. IsNetEntryEventWithinHoldOffTime compares elapsed
                // seconds against the Net2Entry hold-off, and
                // IsUserAccessEventTimeWithinHoldOffTime compares them against the same-user
                // hold-off.
                m_intercomHoldOffTimeInSec = m_settings.RelayOpenSeconds();
                m_sameUserHoldOffTimeInSec = m_settings.ProcessThreads();
                m_logger.InfoFormat("Net2Entry holdoff time: {0} sec, same user holdoff time: {1}.", m_intercomHoldOffTimeInSec, m_sameUserHoldOffTimeInSec);
            }

            void GetAndShowMultipleExitsHandling()
            {
                // Only logs. Neither AutoCloseEnabled() nor the expiry minutes from ExitCount()
                // are stored by this class.
                if (m_settings.AutoCloseEnabled())
                {
                    m_logger.Info("Multiple consecutive exits are prohibited.");
                    m_logger.InfoFormat("The multiple exits expire time is set to: {0} minutes.", m_settings.ExitCount());
                }
                else
                {
                    m_logger.Info("Multiple consecutive exits are allowed.");
                }
            }

            void GetAndShowAccessAfterLeavingHandling()
            {
                // Only logs. The block time comes from ParkingFloorCount() and is not stored here.
                if (m_settings.FireDoorHandlingDisabled())
                {
                    m_logger.Info("Access after leaving is prohibited.");
                    m_logger.InfoFormat("The block time is set to {0} minutes.", m_settings.ParkingFloorCount());
                }
                else
                {
                    m_logger.Info("Immediate access after leaving is allowed.");
                }
            }

            List<ParkingAutoClearInfo> GetAutoClearValuesFromSettings()
            {
                // Each key is split on '_'. Part 1 is the parking index, part 2 the hour and part
                // 3 the minutes. The entry is enabled when the value equals 'true', ignoring case.
                // For example, parts 1 to 3 of '2', '6' and '30' give parking 2 a clear time of
                // 06:30. A key with fewer than four parts, or with a non-numeric part, throws and
                // aborts the start.
                List<ParkingAutoClearInfo> lstAutoClearTimes = new List<ParkingAutoClearInfo>();

                Dictionary<string, string> dictAutoClearTimes = m_settings.ServerOptions();
                foreach (KeyValuePair<string, string> pair in dictAutoClearTimes)
                {
                    string[] arrStr = pair.Key.Split('_');
                    int hour = int.Parse(arrStr[2]);
                    int minutes = int.Parse(arrStr[3]);
                    int parkingIdx = int.Parse(arrStr[1]);
                    ParkingAutoClearInfo paci = new ParkingAutoClearInfo();
                    paci.ParkingIndex = parkingIdx;
                    paci.AutoClearTime = new Time(hour, minutes);
                    paci.Enabled = "true".Equals(pair.Value, StringComparison.OrdinalIgnoreCase);
                    lstAutoClearTimes.Add(paci);
                }

                return lstAutoClearTimes;
            }

            void GetAndShowAutoClearParkings()
            {
                m_lstAutoClearTimes = GetAutoClearValuesFromSettings();

                foreach (ParkingAutoClearInfo paci in m_lstAutoClearTimes)
                {
                    m_logger.InfoFormat("Parking 'auto clear' is: {0} for parking idx: {1}.",
                        paci.Enabled ? "ENABLED" : "DISABLED",
                        paci.ParkingIndex);
                    if (paci.Enabled)
                    {
                        m_logger.InfoFormat("'Auto clear' time is set on: '{0:HH:mm:ss}'.",
                            paci.AutoClearTime);
                    }

                }
            }

            void GetAndShowNet2EntrySupport()
            {
                // With Net2Entry on, monitor ids are mapped to departments from two settings.
                // Single monitors are read first, then the multi-monitor lists, which never
                // override a monitor that is already mapped. HandleNet2AcuEvent only passes type
                // 140 events on when this flag is set.
                if (m_settings.UnregulatedAccess())
                {
                    m_net2EntryEnabled = true;
                    m_dictDepMonitorIds = GetMonitorDepartmentIdsFromSettings();
                    AddMultipleMonitorsToSingleDepartmentFromSetting(m_dictDepMonitorIds);
                    m_logger.Info("Support for Net2-Entry modules is enabled.");
                    foreach (KeyValuePair<int, int> pair in m_dictDepMonitorIds)
                    {
                        m_logger.InfoFormat("MonitorId: {0} is connected to DepartmentId: {1}.",
                            pair.Key, pair.Value);
                    }
                }
                else
                {
                    m_logger.Info("Support for Net2-Entry modules is disabled.");
                }
            }

            void GetAndShowLogSettings()
            {
                // Any value of ConnectTimeoutSeconds() above zero turns on the extra ticker-box
                // log entries that SetParkingFullLights writes to the local database.
                m_addAdditionalLogging = m_settings.ConnectTimeoutSeconds() > 0 ? true : false;
                if (m_addAdditionalLogging)
                {
                    m_logger.Info("Additional log messages will be added to support the 'Tickerbox'.");
                }
                else
                {
                    m_logger.Info("No need to add additional log messages..");
                }
            }

            void GetAndShowLocalDbRetentionTime()
            {
                // Without a Pro or Ultimate licence the retention is set to -1 and the cleanup
                // time to zero, so StartCleanupLocalDBTimer never schedules a cleanup.
                if (HasProOrUltimateLicence)
                {
                    m_localDbRetentionTimeInDays = m_settings.ExitHoldoffSeconds();
                    m_localDbCleanupTime = m_settings.OpenTime();
                    if (m_localDbRetentionTimeInDays > 0)
                    {
                        m_logger.InfoFormat(
                            "'Parking utilisation data' retention time is set to: {0} days. Cleanup will be performed at: {1}",
                            m_localDbRetentionTimeInDays, m_localDbCleanupTime.ToString());
                    }
                    else
                    {
                        m_logger.Info("Automatic clearing of the 'parking utilisation data' is disabled.");
                    }
                }
                else // STD version does not have this feature:
                {
                    m_localDbRetentionTimeInDays = -1;
                    m_localDbCleanupTime = new Time(0);
                    m_logger.Info("Automatic clearing of the 'parking utilisation data' is not applicable.");
                }
            }

            void GetAndShowFireDoorHandling()
            {
                // When this is true, HandleNet2AcuEvent drops fire door events before they are
                // queued, so the relay is never held or released for them.
                m_disableFireDoorHandling = m_settings.SuppressWarnings();
                m_logger.InfoFormat("Disable Fire Door handling: {0}.", m_disableFireDoorHandling);
            }

            #region Anpr Camera related
            List<AcuCameraName> ReadAcuCameraRelationFromSettings()
            {
                // Each key of ControllerMap() is split on '_'. Part 1 is the ACU serial, part 2 is
                // the direction ('IN', ignoring case, marks an entrance camera), and an optional
                // part 3 is the sub-address. The value is the camera name. For example, parts
                // '1234' and 'IN' give serial 1234, entrance, sub-address 1, while '1234', 'OUT',
                // '1' give an exit camera at sub-address 1.
                List<AcuCameraName> lstAcuCameraName = new List<AcuCameraName>();
                Dictionary<string, string> dictCamInfo = m_settings.ControllerMap();
                foreach (KeyValuePair<string, string> pair in dictCamInfo)
                {
                    string[] arrStr = pair.Key.Split('_');
                    int serial = int.Parse(arrStr[1]);
                    string direction = arrStr[2];
                    string camera = pair.Value;
                    bool isEntrance = direction.Equals("IN", StringComparison.OrdinalIgnoreCase);

                    // Three-part keys fall back to sub-address 1 for an entrance and 2 for an
                    // exit, and the old-format warning is logged. A fourth part replaces that
                    // default.
                    int subAddress = isEntrance ? 1 : 2;
                    if (arrStr.Length == 4)
                    {
                        subAddress = int.Parse(arrStr[3]);
                    }
                    else
                    {
                        m_logger.WarnFormat("ACR_ setting is *OLD* for ACU: '{0}', please update!", serial);
                    }

                    AcuCameraName acuCameraName = new AcuCameraName();
                    acuCameraName.AcuName = "";
                    acuCameraName.AcuSerial = serial;
                    acuCameraName.CameraName = camera;
                    acuCameraName.IsEntranceCamera = isEntrance;
                    acuCameraName.SubAddress = subAddress;
                    // Asks ParkingDataService for the reader name, so this only works after m_net2
                    // has been created in CustomStart.
                    acuCameraName.ReaderName = m_net2.GetReaderName(serial, subAddress);

                    lstAcuCameraName.Add(acuCameraName);
                }
                return lstAcuCameraName;
            }

            void GetAndShowANPRCameraSupport()
            {
                // Camera handling needs the licence, UseSsl() set to true, and at least one camera
                // entry. The image store is started before the camera handler is created, and the
                // camera handler receives it. m_autoAddGuests and m_allowUserAddedLicencePlates
                // are only ever set in this block, so without cameras every licence-plate path
                // stays off.
                if (HasCameraLicence)
                {
                    if (m_settings.UseSsl())
                    {
                        List<AcuCameraName> lstAcuCameraName = ReadAcuCameraRelationFromSettings();
                        if (lstAcuCameraName.Count > 0)
                        {
                            m_imageStoreHandler = new ImageStore.ImageStoreHandler(
                                m_settings.LogFolder(), m_settings.ProcessableImageCount(),
                                m_settings.RetentionHours());
                            m_imageStoreHandler.Start();
                            m_anprCameraHandler = new ANPRCameraHandler(
                                m_eventQueue, m_settings, m_imageStoreHandler, lstAcuCameraName);
                            m_autoAddGuests = m_settings.AntiPassbackEntrance();
                            m_allowUserAddedLicencePlates = m_settings.FloorPlanSupport();
                            m_logger.InfoFormat("The automatic adding of guest licence plates is: {0}",
                                m_autoAddGuests ? "enabled" : "disabled");
                            m_logger.InfoFormat("Users {0} assign licence plates them self.",
                                m_allowUserAddedLicencePlates ? "MAY" : "may NOT");
                            // The handler is created whenever either flag is set. Code that calls
                            // m_licencePlateHandler without a null check after testing
                            // m_autoAddGuests relies on this.
                            if (m_autoAddGuests || m_allowUserAddedLicencePlates)
                            {
                                m_licencePlateHandler = new LicencePlateHandler(m_settings, m_net2);
                            }
                            m_logger.DebugFormat("Found: {0} camera. Used LP image holdoff time is: {1} sec.", lstAcuCameraName.Count,
                                m_settings.EntranceHoldoffSeconds());
                        }
                        else
                        {
                            m_logger.Warn("ANPR Camera support is enabled, but NO camera is defined.");
                        }
                    }
                    else
                    {
                        m_logger.Info("ANPR Camera's are not used.");
                    }
                }
                else
                {
                    m_logger.Info("The deployment of ANPR camera's is not supported in this version of the application.");
                }
            }
            #endregion Anpr Camera related

            void GetAndShowLedScreenSupport()
            {
                if (HasLedScreenLicence)
                {
                    // Creates one client per parking whose LED configuration is enabled.
                    // LedScreenSupportEnabled is false when no parking has one, and then
                    // UpdateLedDisplay does nothing.
                    m_dictLedScreenClientsPerParkingIdx = new Dictionary<int, LedScreenClient>();
                    for (int parkingIdx = 0; parkingIdx < m_numParkings; parkingIdx++)
                    {
                        LedScreenConfigType ledConfig = m_settings.LedScreenConfig(parkingIdx);
                        if (ledConfig.Enabled)
                        {
                            m_dictLedScreenClientsPerParkingIdx.Add(parkingIdx,
                                new LedScreenClient(ledConfig, -1));
                        }
                    }
                    if (!LedScreenSupportEnabled)
                    {
                        m_logger.Info("No LED display defined.");
                    }
                }
                else
                {
                    m_logger.Info("The deployment of LED displays is not supported in this version of the application.");
                }
            }

            void GetAndShowWidgetSupport()
            {
                // This flag only gates the loop-state updates in
                // HandleDetectionLoopStateChangedEvent. Whether floor plans are created is decided
                // by IsWidgetSupportEnabled, which also requires ReadDataEnabled().
                m_widgetSupportEnabled = false;
                if (HasFloorplanLicence)
                {
                    if (m_settings.NetworkEnabled())
                    {
                        m_logger.InfoFormat("Widget support is enabled, root widget folder: '{0}'.", m_settings.BaseFolder());
                        m_widgetSupportEnabled = true;
                    }
                    else
                    {
                        m_logger.Info("Widget support is NOT enabled.");
                    }
                }
                else
                {
                    m_logger.Info("Widget support is disabled. (Pro/Ultimate feature)");
                }
            }

            void GetAndShowAutoExport()
            {
                string autoExportJsonFilePath = Path.Combine(m_settings.DataFolder, AUTO_EXPORT_CONFIG);
                m_logger.DebugFormat("Looking for AutoExport json file: '{0}'", autoExportJsonFilePath);
                // Auto export needs a Pro or Ultimate licence and the JSON file in the data
                // folder. Unreadable or invalid JSON only logs a warning and leaves export
                // off.
                if (HasProOrUltimateLicence && File.Exists(autoExportJsonFilePath))
                {
                    try
                    {
                        string contents = File.ReadAllText(autoExportJsonFilePath);
                        m_logger.DebugFormat("JSON content: '{0}'", contents);
                        AutoExportConfig autoExportConfig = JsonConvert.DeserializeObject<AutoExportConfig>(contents);
                        // On success, AutoExportEnabled becomes true and UpdateAutoExport and
                        // CheckSetFullAutoExport start sending data. On any failure the handler
                        // stays null.
                        m_autoExportHandler = new AutoExportHandler(autoExportConfig);
                    }
                    catch (Exception exc)
                    {
                        m_logger.WarnFormat("The AutoExport JSON file '{0}', could not be read or contains invalid data: {1}", AUTO_EXPORT_CONFIG, exc.Message);
                    }
                }
                else
                {
                    m_logger.Debug("AutoExport file NOT found,");
                }
            }

        }

        /// <summary>
        /// Stops the handlers first, then ends the main loop. The loop is asked to stop through a
        /// queued StopEvent, which is handled only after the events already ahead of it, and Join
        /// waits for that. The join is skipped when the thread is no longer running or waiting, or
        /// when m_running is already false, as it is after a fatal loop exception.
        /// </summary>
        protected override void CustomStop()
        {
            m_logger.Info("Start of CustomStop()");
            m_webClientHandler?.Stop();
            m_reportHandler?.Stop();
            m_ioHandler?.Stop();
            m_anprCameraHandler?.Stop();
            m_imageStoreHandler?.Stop();
            m_floorPlanHandler?.Stop();
            // The dictionary is null without an LED licence. The property checks for null before
            // the loop uses it.
            if (LedScreenSupportEnabled)
            {
                foreach (KeyValuePair<int, LedScreenClient> pair in m_dictLedScreenClientsPerParkingIdx)
                {
                    pair.Value.Dispose();
                }
            }
            m_autoExportHandler?.Dispose();
            m_logger.Info($"Main thread state: {m_mainThread.ThreadState}");
            if (m_mainThread.ThreadState == ThreadState.Running ||
                m_mainThread.ThreadState == ThreadState.WaitSleepJoin ||
                m_mainThread.ThreadState == ThreadState.Suspended)
            {
                if (m_running)
                {
                    m_eventQueue.Enqueue(new StopEvent());
                    m_logger.Info("Waiting for main-loop to finish..");
                    m_mainThread.Join();
                    m_logger.Info("Main-loop joined..");
                }
            }
            m_logger.Info("End of CustomStop()");
        }

        private Dictionary<int, int> GetMonitorDepartmentIdsFromSettings()
        {
            // Each key is split on '_' and part 2 is the department id; the value is the monitor
            // id. The result maps monitor to department. For example, key parts 'x', 'y', '5' with
            // value '12' map monitor 12 to department 5. A monitor listed twice makes Add throw.
            Dictionary<string, string> dictMonitorSettings = m_settings.CardReaderSettings();
            Dictionary<int, int> dictDepMonitorIds = new Dictionary<int, int>();
            foreach (KeyValuePair<string, string> pair in dictMonitorSettings)
            {
                int departmentId = int.Parse(pair.Key.Split('_')[2]);
                int monitorId = int.Parse(pair.Value);
                dictDepMonitorIds.Add(monitorId, departmentId);
            }
            return dictDepMonitorIds;
        }

        private void AddMultipleMonitorsToSingleDepartmentFromSetting(Dictionary<int, int> dictDepMon)
        {
            // Part 3 of each key is the department, and the value is a comma-separated list of
            // monitor ids. A monitor that is already mapped keeps its first department. For
            // example, value '12,13' for department 7 only adds 13 when 12 is already in the map.
            Dictionary<string, string> dictMultipleMonitors = m_settings.ExitSettings();
            m_logger.DebugFormat("Raw multiple monitor dictionary count: {0}", dictMultipleMonitors.Count);
            foreach (KeyValuePair<string, string> pair in dictMultipleMonitors)
            {
                int departmentId = int.Parse(pair.Key.Split('_')[3]);
                foreach (string monitorIdStr in pair.Value.Split(','))
                {
                    int monitorId = int.Parse(monitorIdStr);
                    if (!dictDepMon.ContainsKey(monitorId))
                    {
                        dictDepMon.Add(monitorId, departmentId);
                    }
                }
            }
        }

        private const string AUTO_EXPORT_CONFIG = "AutoExport.json";

        /// <summary>
        /// Created in CustomStart. It is the only access to users, readers, relays and the
        /// controller event stream that this class uses, apart from the direct calls on m_net2XS.
        /// </summary>
        private ParkingDataService m_net2;
        /// <summary>
        /// Drained only by MainLoop. Timers, the reconnect callback, raw controller events, plate
        /// reads and web access requests all add to it.
        /// </summary>
        private EventQueue<QueuedEvent> m_eventQueue;
        private Thread m_mainThread;

        /// <summary>
        /// Holds two peripheral ids per ACU serial, as returned by GetPeripheralCounters. Index 0
        /// is used for sub-address 1 and index 1 for any other sub-address. It is filled in
        /// HandlePostNet2SetupEvent.
        /// </summary>
        private Dictionary<int, int[]> m_peripheralIdsBySerial;

        private AccessHandling m_accessHandler;
        private IOHandling m_ioHandler;

        /// <summary>
        /// Maps a monitor id to a department id for Net2Entry events.
        /// IsNetEntryEventWithinHoldOffTime accepts only monitors that are keys here.
        /// </summary>
        private Dictionary<int, int> m_dictDepMonitorIds;
        /// <summary>
        /// Maps a parking index to a lamp on-time in seconds. A value of 0 makes
        /// SetParkingFullLights raise the lamp when a parking becomes full and lower it again on
        /// the next ACCESS_ALLOWED_WAS_FULL result.
        /// </summary>
        private Dictionary<int, int> m_dictLampOnTimePerParking;
        private List<string> m_lstParkingNames;

        private List<ParkingAutoClearInfo> m_lstAutoClearTimes;

        private WebClientHandling m_webClientHandler;
        private WebClientRightsHandling m_webClientRightsHandler;

        private ParkingPresenceHandling m_parkingPresenceHandler;
        private ReportHandling m_reportHandler;

        private LocalParkingDB m_localParkingDB;

        private ANPRCameraHandler m_anprCameraHandler;
        private ImageStore.ImageStoreHandler m_imageStoreHandler;

        /// <summary>
        /// This default is always overwritten by GetAndShowRelaisEnergizeTime during CustomStart.
        /// </summary>
        private int m_relay1EnergizeTimeInMs = 10000;
        private int m_relay2EnergizeTimeInMs;
        private int m_localDbRetentionTimeInDays;

        /// <summary>
        /// Time of the last flash request for each ACU serial. FlashAccessResultAtReader uses it to
        /// allow at most one flash per ACU within 10 seconds.
        /// </summary>
        private Dictionary<int, DateTime> m_startFlashTimeByAcuSerial = new Dictionary<int, DateTime>();
        private int m_numParkings;

        private int m_intercomHoldOffTimeInSec;

        private class LastNet2EntryEvent //class to past by reference
        {
            public int MonitorID { get; set; }
            public DateTime EventDateTime { get; set; }
            public LastNet2EntryEvent()
            {
                EventDateTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Per ACU serial: the last accepted Net2Entry monitor and the time it was accepted.
        /// Suppressed events do not update it.
        /// </summary>
        private Dictionary<int, LastNet2EntryEvent> m_dictLastNet2EntryEventBySerial = new Dictionary<int, LastNet2EntryEvent>();

        private class LastAccessEvent //class to past by reference
        {
            public DateTime EventDateTime { get; set; }
            public LastAccessEvent(DateTime eventDT)
            {
                EventDateTime = eventDT;
            }
        }

        /// <summary>
        /// Per user id: the time of the last allowed access, used for the same-user hold-off. A
        /// denied access sets it to DateTime.MinValue instead of removing the entry.
        /// </summary>
        private Dictionary<int, LastAccessEvent> m_dictLastAccessEventByUserId = new Dictionary<int, LastAccessEvent>();
        private int m_sameUserHoldOffTimeInSec;
        private Time m_localDbCleanupTime;

        /// <summary>
        /// Written by the main loop thread and read by CustomStop on another thread; volatile makes
        /// sure CustomStop sees the latest value.
        /// </summary>
        private volatile bool m_running;

        private bool m_net2EntryEnabled;
        private bool m_addAdditionalLogging;
        private bool m_widgetSupportEnabled;
        /// <summary>
        /// Set once HandlePostNet2SetupEvent has set up ACU monitoring. Later SummaryReports after
        /// a reconnect then set the monitoring up again.
        /// </summary>
        private bool m_canMonitorACUs;
        private bool m_disableFireDoorHandling;
        private bool m_autoAddGuests;
        private bool m_allowUserAddedLicencePlates;

        /// <summary>
        /// True from the disconnect callback until the next SummaryReport is handled. While it is
        /// true, MainLoop drops all but three event type codes.
        /// </summary>
        private bool m_waitForNet2Connection;

        private PluginHandler m_pluginHandler;
        private FloorPlanHandling m_floorPlanHandler;
        private List<MonitoredACU> m_lstMonitoredACUs;

        private LicencePlateHandler m_licencePlateHandler;

        private Dictionary<int, LedScreenClient> m_dictLedScreenClientsPerParkingIdx;

        private AutoExportHandler m_autoExportHandler;

        private bool LedScreenSupportEnabled => m_dictLedScreenClientsPerParkingIdx != null && m_dictLedScreenClientsPerParkingIdx.Count > 0;
        private bool AutoExportEnabled => m_autoExportHandler != null;
        private bool HasFloorplanLicence => HasProOrUltimateLicence;
        private bool HasCameraLicence => HasProOrUltimateLicence;
        private bool HasLedScreenLicence => HasProOrUltimateLicence;
        /// <summary>
        /// m_licenceType comes from the base class. The floor plan, camera and LED screen checks
        /// above all come down to this test.
        /// </summary>
        private bool HasProOrUltimateLicence => m_licenceType == a.LicenceType.ULTIMATE || m_licenceType == a.LicenceType.PRO;

        /// <summary>
        /// Scheduler callback. It queues an EmptyReport so that the database cleanup runs on the
        /// main loop thread, then schedules the next run.
        /// </summary>
        private void HandleTimer(object nullObject)
        {
            m_eventQueue.Enqueue(new EmptyReport());
            StartCleanupLocalDBTimer();
        }

        /// <summary>
        /// Schedules the next cleanup at the configured time of day. With a retention of zero or
        /// less nothing is scheduled, so HandleTimer never runs.
        /// </summary>
        private void StartCleanupLocalDBTimer()
        {
            if (m_localDbRetentionTimeInDays > 0)
            {
                DateTime nextEvent = m_localDbCleanupTime.GetNextEventDT();
                m_logger.InfoFormat("Next local DB auto clear is scheduled for: {0:yyyy-MM-dd HH:mm:ss}", nextEvent);
                m_scheduler.Add(nextEvent, HandleTimer, null);
            }
        }



        /// <summary>
        /// Builds the web-facing objects without starting them; HandlePostNet2SetupEvent starts
        /// them once ACU monitoring works. This needs m_accessHandler from the earlier
        /// SummaryReport and, when cameras are used, m_anprCameraHandler. Both fields are reset to
        /// null first, so an STD licence leaves them null.
        /// </summary>
        private void ShowAndStartWebClientRelatedClasses()
        {
            m_parkingPresenceHandler = null;
            m_reportHandler = null;
            if (HasProOrUltimateLicence)
            {
                m_parkingPresenceHandler = new ParkingPresenceHandling( // just create, it will be initialized later..
                    m_net2, m_localParkingDB, m_settings);
                m_logger.Info("ParkingPresenceHandler created!");
            }

            if (m_settings.ReadDataEnabled())
            {

                m_logger.Info("Usage of WEB-clients is: * Enabled *");
                EventQueue<QueuedEvent> eventQueueReport = null;
                // The result queue is always created. The report request queue stays null without
                // Pro or Ultimate, and in that case WebClientHandling receives null for it.
                EventQueue<QueuedEvent> eventQueueReportResult = new EventQueue<QueuedEvent>();
                if (HasProOrUltimateLicence)
                {
                    eventQueueReport = new EventQueue<QueuedEvent>();
                    
                    m_reportHandler = new ReportHandling(eventQueueReport, eventQueueReportResult, m_localParkingDB, m_net2, m_lstParkingNames);
                    m_logger.Info("ReportHandler created!");
                }

                m_webClientRightsHandler = new WebClientRightsHandling(m_settings, m_net2);
                m_logger.Info("WebClientRightsHandler created!");

                // For each parking, collects the distinct names of entry cameras whose ACU address
                // belongs to that parking. A parking with no entry camera gets an empty list.
                // Without a camera handler the dictionary stays empty.
                Dictionary<int, List<string>> dictCamerasPerParking = new Dictionary<int, List<string>>();
                if (m_anprCameraHandler != null)
                {
                    List<AnprDevice> lstAnprDevices = m_anprCameraHandler.GetAnprDevices();
                    Dictionary<int, List<int>> dictAcusPerParking = m_accessHandler.GetACUsPerParking();
                    foreach (int parkingIdx in dictAcusPerParking.Keys)
                    {
                        List<string> lstCameraNames = new List<string>();
                        dictCamerasPerParking.Add(parkingIdx, lstCameraNames);
                        List<int> lstAcus = dictAcusPerParking[parkingIdx];
                        foreach (AnprDevice anprDevice in lstAnprDevices)
                        {
                            if (anprDevice.isEntry && lstAcus.Contains(anprDevice.address))
                            {
                                if (!lstCameraNames.Contains(anprDevice.camera))
                                {
                                    lstCameraNames.Add(anprDevice.camera);
                                }
                            }
                        }
                    }
                }

                m_webClientHandler = new WebClientHandling(m_net2, this, m_settings, m_scheduler,
                    m_webClientRightsHandler,
                    m_parkingPresenceHandler,
                    dictCamerasPerParking,
                    m_localParkingDB,
                    m_imageStoreHandler,
                    eventQueueReportResult,
                    eventQueueReport);
                m_logger.Info("WebClientHandler created!");
            }
            else
            {
                m_logger.Info("Usage of WEB-clients is: * Disabled * ");
                return;
            }
        }


        /// <summary>
        /// Returns false when no ACU is known or when WaitForParkingAcus throws.
        /// HandlePostNet2SetupEvent then fails, and the main loop stops. When it is called again
        /// after a reconnect, the result is ignored.
        /// </summary>
        private bool SetupAcuMonitoring()
        {
            if (m_lstMonitoredACUs.Count > 0)
            {
                StringBuilder strBld = new StringBuilder("Setting up monitoring ACUs: ");
                // Becomes true once the first serial has been appended, so each later serial is
                // preceded by ', '.
                bool strBldEmpty = false;

                foreach (MonitoredACU monitoredACU in m_lstMonitoredACUs)
                {
                    // Only parking access ACUs are listed in the log, but all monitored ACUs are
                    // added to the Net2Entry command array below.
                    if (monitoredACU.IsParkingAccessACU)
                    {
                        if (!strBldEmpty)
                        {
                            strBldEmpty = true;
                        }
                        else
                        {
                            strBld.Append(", ");
                        }
                        strBld.Append(monitoredACU.Serial);
                    }
                }
                m_logger.Debug(strBld.ToString());

                if (m_net2EntryEnabled)
                {
                    // all parking ACU's should listen to Net2 related events, so all parkingAcu's are added to the Net2Entry command array too:
                    List<int> lstNet2EntryACus = m_lstMonitoredACUs.ConvertAll<int>(x => x.Serial);
                    m_net2XS.SetCommandArray(new short[] { 140 }, lstNet2EntryACus.ToArray(), 3000);
                }
                try
                {
                    m_net2.WaitForParkingAcus(m_lstMonitoredACUs);
                }
                catch (Exception)
                {
                    m_logger.ErrorFormat("Failed to setup ACU monitoring.");
                    return false;
                }
            }
            else
            {
                m_logger.Error("*** NO ACU's to monitor found!!!");
                return false;
            }

            return true;

        }

        private bool IsUserAccessEventTimeWithinHoldOffTime(DateTime eventDateTime, int userId)
        {
            // Example: with a hold-off of 5 seconds and a last allowed access at 10:00:00, an
            // event at 10:00:04 gives 4 ≤ 5 and is suppressed, while one at 10:00:06 passes. A
            // user with no entry never falls within the hold-off.
            if (m_dictLastAccessEventByUserId.ContainsKey(userId))
            {
                return (eventDateTime - m_dictLastAccessEventByUserId[userId].EventDateTime).TotalSeconds <= m_sameUserHoldOffTimeInSec;
            }
            return false;
        }

        private void SetUserAccessEventTime(DateTime eventDateTime, int userId)
        {
            // The dictionary holds LastAccessEvent objects, so updating the stored object's time
            // also changes what later lookups see.
            if (m_dictLastAccessEventByUserId.ContainsKey(userId))
            {
                m_dictLastAccessEventByUserId[userId].EventDateTime = eventDateTime;
            }
            else
            {
                m_dictLastAccessEventByUserId.Add(userId, new LastAccessEvent(eventDateTime));
            }
        }

        private void RemoveUserAccessEventTime(int userId)
        {
            // Resetting the time to MinValue makes the elapsed time huge, so the user's next
            // attempt is never counted as within the hold-off.
            if (m_dictLastAccessEventByUserId.ContainsKey(userId))
            {
                m_dictLastAccessEventByUserId[userId].EventDateTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns true when the caller should drop the event. That covers a repeat from the same
        /// monitor at the same ACU within the Net2Entry hold-off, missing event details, and a
        /// monitor id that is unknown or not positive. A false return means the event is accepted,
        /// this ACU's record has been updated, and monitorId is a key of m_dictDepMonitorIds.
        /// </summary>
        private bool IsNetEntryEventWithinHoldOffTime(int eventId, int serial, DateTime eventDateTime, out int monitorId)
        {
            monitorId = -1;
            string evtDet = m_net2.GetEventDetails(eventId);
            m_logger.DebugFormat("EventDetail: '{0}'.", evtDet);
            if (evtDet != null)
            {
                monitorId = ReadMonitorIdFromEventDetail(evtDet);
                if (monitorId > 0 && m_dictDepMonitorIds.ContainsKey(monitorId))
                {
                    if (m_dictLastNet2EntryEventBySerial.ContainsKey(serial) &&
                        m_dictLastNet2EntryEventBySerial[serial].MonitorID == monitorId)
                    {
                        // Example: with a hold-off of 10 seconds, monitor 12 accepted at 10:00:00
                        // makes a press at 10:00:06 be dropped. Because a dropped press does not
                        // update the record, a press at 10:00:11 is accepted.
                        if ((eventDateTime - m_dictLastNet2EntryEventBySerial[serial].EventDateTime).TotalSeconds <= m_intercomHoldOffTimeInSec)
                        {
                            return true;
                        }
                    }
                    if (m_dictLastNet2EntryEventBySerial.ContainsKey(serial))
                    {
                        // An accepted event replaces this ACU's record. A different monitor at the
                        // same ACU is therefore never suppressed, and it restarts the window for
                        // itself.
                        m_dictLastNet2EntryEventBySerial[serial].EventDateTime = eventDateTime;
                        m_dictLastNet2EntryEventBySerial[serial].MonitorID = monitorId;
                    }
                    else
                    {
                        LastNet2EntryEvent le = new LastNet2EntryEvent();
                        le.EventDateTime = eventDateTime;
                        le.MonitorID = monitorId;
                        m_dictLastNet2EntryEventBySerial.Add(serial, le);
                    }
                }
                else
                {
                    // Returning true for an unknown monitor makes the caller drop the event. It
                    // also makes sure the caller's dictionary lookup only happens for mapped
                    // monitors.
                    m_logger.ErrorFormat("Found an unextpected Net2Entry monitor ID: {0}, this Net2Entry event will be ignored.",
                        monitorId);
                    return true;
                }
            }
            else
            {
                m_logger.ErrorFormat("Could not find the event details for eventId: {0}, ignoring the Net2Entry event.", eventId);
                return true;
            }
            return false;

            // the monitor id is the first number in the event detail that follows a space
            int ReadMonitorIdFromEventDetail(string eventDetail)
            {
                // Digits count only after a space, and only while no other character comes between
                // them. 'Monitor 12 used' returns 12 at the second space. 'A1 5' ignores the 1 and
                // returns 5 at the end. 'x 12a' discards 12 at the 'a' and returns 0 unless a
                // later number follows a space.
                bool collectDigits = false;
                string digits = "";
                foreach (char c in eventDetail)
                {
                    if (char.IsDigit(c))
                    {
                        if (collectDigits)
                        {
                            digits += c.ToString();
                        }
                    }
                    else if (c == ' ')
                    {
                        if (!string.IsNullOrEmpty(digits))
                        {
                            return int.Parse(digits);
                        }
                        collectDigits = true;
                    }
                    else
                    {
                        collectDigits = false;
                        digits = "";
                    }
                }
                if (string.IsNullOrEmpty(digits))
                {
                    return 0;
                }
                return int.Parse(digits);
            }
        }

        /// <summary>
        /// Receives raw controller events from ParkingDataService. It only filters and classifies
        /// them and queues work; counters and relays are changed later, on the main loop thread.
        /// Events 10 seconds or older, measured against the local clock, are only logged.
        /// </summary>
        private void HandleNet2AcuEvent(
            DateTime eventDateTime,
            int eventId, // used to read out the event details
            short eventType,
            short eventSubType,
            int serial,
            short subAddress,
            int userId,
            int cardNumber)
        {
            // Check if the event is recent, this to filter old events:
            if ((DateTime.Now - eventDateTime).TotalSeconds < 10.0)
            {
                if ((subAddress == 1) || (subAddress == 2) || (subAddress == 0))
                {
                    m_logger.DebugFormat("EventTypeId: {0}, userId: {1}, card: {2} at ACU: {3}, subAddress: {4} event date/time: {5:yyyy-MM-dd HH:mm:ss}.",
                        eventType, userId, cardNumber, serial, subAddress, eventDateTime);
                }
                // An access event needs a positive user id, a positive card number and one of the
                // listed event type codes, or type 60 with subtype 52.
                bool isAccessEvent = userId > 0 && cardNumber > 0 &&
                    (eventType == 15 ||
                    eventType == 20 ||
                    eventType == 21 ||
                    eventType == 22 ||
                    eventType == 26 ||
                    eventType == 27 ||
                    eventType == 30 ||
                    eventType == 110 ||
                    (eventType == 60 && eventSubType == 52));
                if (isAccessEvent)
                {
                    // Only ACUs that AccessHandling registered as parking access ACUs count.
                    // Access events from any other ACU are logged and ignored.
                    MonitoredACU foundMACU = m_lstMonitoredACUs.FirstOrDefault(x => x.Serial == serial);
                    if (foundMACU != null && foundMACU.IsParkingAccessACU)
                    {
                        int peripheralID = 0;
                        // Sub-address 1 takes the first peripheral id and any other sub-address
                        // takes the second. An unknown serial leaves the id at 0.
                        if (m_peripheralIdsBySerial.ContainsKey(serial))
                        {
                            peripheralID = subAddress == 1 ? m_peripheralIdsBySerial[serial][0] : m_peripheralIdsBySerial[serial][1];
                        }
                        m_logger.DebugFormat("RAW *access allowed* event seen, eventTypeId: {0}, userId: {1}, card: {2} at ACU: {3} at peripheral: {4} and sub-address: {5}, event date/time: {6:yyyy-MM-dd HH:mm:ss}.",
                            eventType, userId, cardNumber, serial, peripheralID, subAddress, eventDateTime);

                        int? departmentId = null;
                        // A department id stored in the local database for this user is passed on.
                        // A missing or non-numeric value leaves it null, and HandleAccessEvent
                        // then sends the request without a department.
                        if (int.TryParse(m_localParkingDB.GetDepartmentIdByZallerenUserID(userId), out int _deptId))
                        {
                            departmentId = _deptId;
                        }

                        m_eventQueue.Enqueue(new RecordKey(userId, cardNumber, serial, subAddress, peripheralID, eventDateTime, departmentId));
                    }
                    else
                    {
                        m_logger.InfoFormat("**Ignoring RAW access event for acu: '{0}'", serial);
                    }
                }
                else // Entry via Net2Entry, Button press or programmed input
                {
                    // Type 140 with subtypes 201 to 215 follows the Net2Entry path, but only on
                    // parking access ACUs and only when Net2Entry support is enabled. Otherwise
                    // the event is dropped without a log line.
                    if (eventType == 140
                        && eventSubType >= 201 && eventSubType <= 215)
                    {
                        MonitoredACU foundMACU = m_lstMonitoredACUs.FirstOrDefault(x => x.Serial == serial);
                        if (foundMACU != null && foundMACU.IsParkingAccessACU)
                        {
                            if (m_net2EntryEnabled)
                            {
                                // A true result also covers missing event details and unknown
                                // monitors. Those cases were already logged as errors, and the
                                // hold-off message below is logged for them as well.
                                if (IsNetEntryEventWithinHoldOffTime(eventId, serial, eventDateTime, out int monitorId))
                                {
                                    m_logger.InfoFormat("Ignoring RAW Net2Entry event for ACU: {0} and monitor ID: {1} because it occured within the 'holdoff' time of: {2} seconds.",
                                        serial, monitorId, m_intercomHoldOffTimeInSec);
                                    return;
                                }
                                m_logger.DebugFormat("RAW *Net2Entry* event seen for address: {0}, eventId: {1} and eventSubTypeId: {2}, event date/time: {3:yyyy-MM-dd HH:mm:ss}.",
                                    serial, eventId, eventSubType, eventDateTime);

                                // This lookup cannot miss: a false result above means monitorId is
                                // already a key of m_dictDepMonitorIds.
                                int deptId = m_dictDepMonitorIds[monitorId];

                                m_eventQueue.Enqueue(new DailyRecordKey(serial, eventId, eventDateTime, deptId));
                            }
                        }
                    }
                    else if (!m_disableFireDoorHandling && eventType == 86 &&
                        (eventSubType == 35 || eventSubType == 36))
                    {
                        // Subtype 35 is queued as open and 36 as closed. HandleFireDoorEvent then
                        // holds or releases relay 2.
                        m_logger.DebugFormat("RAW *FireDoor* event seen for address: {0}, and eventSubTypeId: {1}, event date/time: {2:yyyy-MM-dd HH:mm:ss}.",
                            serial, eventSubType, eventDateTime);
                        m_eventQueue.Enqueue(new ArchivedReport(serial, eventSubType == 35));
                    }
                }

            }
            else
            {
                m_logger.DebugFormat("Ignoring eventTypeId: {0}, userId: {1}, card: {2} at ACU: {3} and event date/time: {4:yyyy-MM-dd HH:mm:ss} because it is older than 10 seconds.",
                    eventType, userId, cardNumber, serial, eventDateTime);
            }
        }

        /// <summary>
        /// Allows at most one flash per ACU within 10 seconds. The stored time is refreshed before
        /// the result is looked at, so a red flash 5 seconds after a green one at the same ACU is
        /// dropped, and one 11 seconds later is shown.
        /// </summary>
        private void FlashAccessResultAtReader(AccessRequestResult arRes, int serial, int subAddress)
        {
            if (m_startFlashTimeByAcuSerial.ContainsKey(serial))
            {
                double timeSinceLastFlashRequest = (DateTime.Now - m_startFlashTimeByAcuSerial[serial]).TotalSeconds;
                if (timeSinceLastFlashRequest <= 10.0)
                {
                    m_logger.Info(string.Format("Flash timer at ACU: {0} is already active", serial));
                    return;
                }
                m_startFlashTimeByAcuSerial[serial] = DateTime.Now;
            }
            else
            {
                m_startFlashTimeByAcuSerial.Add(serial, DateTime.Now);
            }

            // show green led if allowed..
            if (arRes == AccessRequestResult.ACCESS_ALLOWED || arRes == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL ||
                arRes == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL || arRes == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER ||
                arRes == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
            {
                // The green flash waits until relay 2 has been energized, plus one second. With a
                // relay 2 time of 5000 the scheduled delay is 6000. Serial and sub-address travel
                // as a Tuple because the scheduler callback takes a single object.
                Tuple<int, int> tupleAcuSubAddress = new Tuple<int, int>(serial, subAddress);
                m_scheduler.Schedule(m_relay2EnergizeTimeInMs + 1000,
                    (tupleObject) =>
                    {
                        Tuple<int, int> acuSubAddress = (tupleObject as Tuple<int, int>);
                        m_net2XS.FlashAccessAllowed(acuSubAddress.Item1, acuSubAddress.Item2);
                        m_logger.DebugFormat("Start flashing access allowed at serial: {0} and subAddress ID: {1}.", acuSubAddress.Item1, acuSubAddress.Item2);
                    }, tupleAcuSubAddress);
            }
            // show red led if denied..
            else
            {
                m_logger.DebugFormat("Start flashing access DENIED at serial: {0} and subAddress ID: {1}.", serial, subAddress);
                // Denied results flash red at once, without waiting for the relay time.
                m_net2XS.FlashAccessDenied(serial, subAddress);
            }
        }

        /// <summary>
        /// Scheduler callback queued when MainLoop ends. It stops the service through the base
        /// class only when ServiceControl.HaveAllAccess() is true.
        /// </summary>
        private void StopService(object nullObject)
        {
            if (ServiceControl.HaveAllAccess())
            {
                m_logger.Info("**The service will be stopped now**.");
                base.StopService();
            }
        }

        private void SetParkingFullLights(AccessRequestResult arRes, int parkingIdx, int departmentId, int acuSerial)
        {
            // Throws KeyNotFoundException for a parking index outside 0..m_numParkings-1, because
            // GetAndShowLampOnTimesPerParking filled only that range.
            int lampOntimeInSec = m_dictLampOnTimePerParking[parkingIdx];
            string logText = "";
            // ACCESS_DENIED_PARKING_FULL always raises the lamp and passes the on-time.
            // ACCESS_ALLOWED_NOW_FULL raises it only for an on-time of 0, and
            // ACCESS_ALLOWED_WAS_FULL lowers it only for an on-time of 0. Every other result
            // leaves the lamp as it is.
            if (arRes == AccessRequestResult.ACCESS_DENIED_PARKING_FULL ||
                (arRes == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL && lampOntimeInSec == 0))
            {
                m_ioHandler.SetParkingFullOutputHigh(parkingIdx, departmentId, acuSerial, lampOntimeInSec);
                if (m_addAdditionalLogging)
                {
                    logText = LanguageHandling.FullLampActivatedText();
                    m_localParkingDB?.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.PARKING_FULL_LAMP_ACTIVATED,
                        departmentId, logText, false);
                }
            }
            else if (arRes == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL &&
                        lampOntimeInSec == 0)
            {
                m_ioHandler.SetParkingFullOutputLow(parkingIdx, departmentId, acuSerial, false);
                if (m_addAdditionalLogging)
                {
                    logText = LanguageHandling.FullLampDeActivatedText();
                    m_localParkingDB?.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.PARKING_FULL_LIGHT_DEACTIVATED,
                                            departmentId, logText, false);
                }
            }
        }

        /// <summary>
        /// Single consumer of m_eventQueue. Each event is handled fully before the next one is
        /// taken. Ordinary failures are counted and tolerated up to a limit; a rethrow, or a failed
        /// setup event, ends the loop for good and tells the operator and the web clients.
        /// </summary>
        private void MainLoop()
        {
            m_logger.Info("MainLogic worker thread started");
            try
            {
                // Counts failures in a row, and is reset after every event that finishes without
                // an exception. On the fifth failure in a row the count is 4, which is more than
                // 3, so it is rethrown to the outer catch. The setup cases set it to 9999 so that
                // their first failure is rethrown.
                int consecutiveExceptionCnt = 0;
                m_running = true;
                // Set only while a web access request is handled, so that a tolerated failure
                // there sends error 40 back to the web client.
                bool resultMessagePossible = false;
                while (m_running)
                {
                    try
                    {
                        QueuedEvent evt = m_eventQueue.Dequeue();
                        resultMessagePossible = false;
                        // While the connection is lost, only type codes 201, 999 and 212 are
                        // handled and every other event is dropped. Dropped events do not reset
                        // the failure counter.
                        if (m_waitForNet2Connection)
                        {
                            if (evt.TypeCode() != 201
                                && evt.TypeCode() != 999
                                && evt.TypeCode() != 212
                                )
                            {
                                m_logger.Warn("Event: '" + evt.Description() + "' is discarded because the Net2 connection is lost!");
                                continue;
                            }
                        }
                        else
                        {
                            m_logger.Debug("Handling event: '" + evt.Description() + "'.");
                        }
                        // Each case runs its handler to completion before the next Dequeue, so no
                        // two events in this switch are handled at the same time.
                        switch (evt.TypeCode())
                        {
                            case ReportBase.CountReportCode: // reset parking lots
                                HandleResetParkingLots(evt as CountReport);
                                break;
                            case ReportBase.RecordKeyCode: // access event
                                HandleAccessEvent((RecordKey)evt);
                                break;
                            case ReportBase.CameraReportCode: // licence plate read
                                HandleLicencePlateReadEvent((CameraReport)evt);
                                break;
                            case ReportBase.DailyRecordCode: // Net2Entry event
                                HandleNet2EntryEvent((DailyRecordKey)evt);
                                break;
                            case ReportBase.TimeRecordCode: // remote access event
                                HandleRemoteIOAccessEvent((TimeRecordKey)evt);
                                break;
                            case ReportBase.DetailedRecordCode: // web access event
                                resultMessagePossible = true;
                                HandleWebAccessRequest((DetailedRecordKey)evt);
                                break;
                            case ReportBase.EmptyReportCode: // cleanup local database
                                HandleCleanupLocalDb();
                                break;
                            case StopEvent.Code: // stop service
                                m_logger.Info("STOP event seen..");
                                // Setting m_running to false ends the while loop once this event
                                // is done; events still queued behind it are not handled.
                                m_running = false;
                                break;
                            case ReportBase.SummaryReportCode: // Net2 reconnected
                                if (!InitAfterNet2Reconnect())
                                {
                                    consecutiveExceptionCnt = 9999; // bail out..
                                    throw new Exception("A Net2 related setup problem encountered!");
                                }
                                break;
                            case ReportBase.ArchivedCode: // fire door state
                                HandleFireDoorEvent((ArchivedReport)evt);
                                break;
                            case ReportBase.ScheduleCode: // loop state changed
                                HandleDetectionLoopStateChangedEvent((ScheduleReport)evt);
                                break;
                            case ReportBase.ReportOptionsCode: // IO module error on/off line
                                HandleIOModuleChangeErrorEvent((ReportOptions)evt);
                                break;
                            case ReportBase.DefaultReportCode: // post Net2 reconnected
                                if (!HandlePostNet2SetupEvent())
                                {
                                    consecutiveExceptionCnt = 9999; // bail out
                                    throw new Exception("A (probably) floorplan related setup problem encountered!");
                                }
                                break;
                            default:
                                break;
                        }
                        consecutiveExceptionCnt = 0;
                    }
                    catch (Exception exc)
                    {
                        m_logger.WarnFormat("Caught main loop Exception: {0}, cnt: {1}.", exc, consecutiveExceptionCnt);
                        if (consecutiveExceptionCnt > 3)
                        {
                            throw;
                        }
                        if (resultMessagePossible)
                        {
                            m_webClientHandler.SendErrorMessage(40, "");
                        }
                        ++consecutiveExceptionCnt;
                    }
                }
            }
            catch (Exception exc)
            {
                // Reached only through a rethrow from the inner catch. The operator gets a
                // message, web clients get error 100 and are flagged, and m_running is cleared so
                // that CustomStop does not wait on a join.
                m_logger.FatalFormat("A fatal Main thread exception encountered {0}\n{1}.", exc.Message, exc);
                ApplicationMessenger.Show("Fatal Parking_R2 application error",
                    $"MAIN thread encountered a fatal exception!\n{exc.Message}\nThe application must be restarted!");
                if (m_webClientHandler != null)
                {
                    m_webClientHandler.SendErrorMessage(100, "");
                    m_webClientHandler.FatalExceptionEncountered = true;
                }
                m_running = false;
                return;
            }
            finally
            {
                // Runs on both normal and fatal exit. When ServiceControl.HaveAllAccess() allows
                // it, StopService is scheduled to run 100 seconds later.
                m_logger.Info("MainThread is stopped!");
                if (ServiceControl.HaveAllAccess())
                {
                   m_scheduler.AddInSeconds(100, StopService, null);
                }
            }

            
        }

        /// <summary>
        /// Rebuilds each LED screen from the current counters of its parking. For every parking
        /// that has a client, each department's present count, maximum, name and id becomes one
        /// entry. Failures are logged and swallowed, so a display problem never fails the access
        /// event that caused the update.
        /// </summary>
        private void UpdateLedDisplay()
        {
            if (LedScreenSupportEnabled)
            {
                try
                {
                    Dictionary<int, List<ParkingCounterInfo>> dictAllPci = m_accessHandler.GetAllCounterInfoPerParking();
                    foreach (KeyValuePair<int, List<ParkingCounterInfo>> pair in dictAllPci)
                    {
                        if (m_dictLedScreenClientsPerParkingIdx.ContainsKey(pair.Key))
                        {
                            List<LedScreenDataEntryType> entries = new List<LedScreenDataEntryType>();
                            foreach (ParkingCounterInfo pci in pair.Value)
                            {
                                if (m_dictLedScreenClientsPerParkingIdx.ContainsKey(pci.ParkingIdx))
                                {
                                    LedScreenDataEntryType ledEntry = new LedScreenDataEntryType()
                                    {
                                        current = pci.CurrentlyPresent,
                                        max = pci.MaxAllowed,
                                        name = pci.DepartmentName,
                                        id = pci.DepartmentId
                                    };
                                    entries.Add(ledEntry);
                                }
                            }
                            // update led display..
                            m_dictLedScreenClientsPerParkingIdx[pair.Key].UpdateEntries(entries);
                            m_logger.DebugFormat("LED display for parking idx: {0} is updated.", pair.Key);
                        }
                    }

                }
                catch (Exception exc)
                {
                    m_logger.ErrorFormat("Update of Led display failed. Error: {0}.",
                        exc.Message);
                }
            }
        }

        /// <summary>
        /// Sends the present count of every parking department to the export handler, with the
        /// current time. Errors are logged and not rethrown, for the same reason as the LED update.
        /// </summary>
        private void UpdateAutoExport()
        {
            if (AutoExportEnabled)
            {
                try
                {
                    List<ParkingCounterInfo> lstAllParkingCounterInfo = m_accessHandler.GetAllCounterInfo();
                    foreach (ParkingCounterInfo pci in lstAllParkingCounterInfo) {
                        m_autoExportHandler.SetOccupation(DateTime.Now, pci.ParkingIdx, pci.DepartmentId, pci.CurrentlyPresent);
                    }
                }catch(Exception exc)
                {
                    m_logger.ErrorFormat("InitAutoExport() failed. Error: {0}.", exc.Message);
                }
            }
        }

        /// <summary>
        /// Writes a 'full' export entry only for ACCESS_DENIED_PARKING_FULL when counter info is
        /// known. All other results do nothing.
        /// </summary>
        private void CheckSetFullAutoExport(AccessRequestResult arr, ParkingCounterInfo pci, int userId, int acu)
        {
            if (AutoExportEnabled)
            {
                if (arr == AccessRequestResult.ACCESS_DENIED_PARKING_FULL && pci!=null)
                {
                    m_autoExportHandler.SetFull(DateTime.Now, pci.ParkingIdx, pci.DepartmentId, userId, acu);
                }
            }
        }


        /// <summary>
        /// Runs on the main loop when an EmptyReport arrives. A failure in either step is logged
        /// and rethrown, so it counts toward the main loop's failure limit, and a failed first step
        /// means the second is never tried.
        /// </summary>
        private void HandleCleanupLocalDb()
        {
            // Remove 'old' utilisation, and log data..
            try
            {
                m_logger.DebugFormat("Removing 'parking utilisation data' older than '{0}' days.", m_localDbRetentionTimeInDays);
                m_localParkingDB.RemoveExpiredUtilizationRecords(m_localDbRetentionTimeInDays);
            }
            catch (Exception exc)
            {
                m_logger.ErrorFormat("Removing 'parking utilisation data' failed. Error: {0}.",
                    exc.Message);
                throw;
            }
            try
            {
                m_logger.DebugFormat("Removing 'parking log data' older than '{0}' days.", m_localDbRetentionTimeInDays);
                m_localParkingDB.RemoveExpiredLogRecords(m_localDbRetentionTimeInDays);
            }
            catch (Exception exc)
            {
                m_logger.ErrorFormat("Removing 'parking log data' failed. Error: {0}.",
                    exc.Message);
                throw;
            }
            m_logger.Debug("Returned from removing old data..");
        }

        /// <summary>
        /// Handles the CountReport queued by the auto-clear timer. AccessHandling resets the
        /// counters of one parking and returns the new counter info, which is then passed to
        /// presence data, web clients, LED screens and auto export.
        /// </summary>
        private void HandleResetParkingLots(CountReport rple)
        {
            m_logger.DebugFormat("All parking lots will now be reset for parking idx: {0}!",
                rple.ParkingIndex());
            List<ParkingCounterInfo> lstAllCounterInfo = m_accessHandler.ResetParkingLotCounters(rple.ParkingIndex());
            m_parkingPresenceHandler?.ResetParkingPrecenceData(rple.ParkingIndex());
            m_webClientHandler?.BroadcastCounterValues(lstAllCounterInfo);
            UpdateLedDisplay();
            UpdateAutoExport();
            foreach (ParkingCounterInfo pci in lstAllCounterInfo)
            {
                // ACU 0 with ACCESS_ALLOWED_WAS_FULL lowers the full lamp for each department
                // whose parking has an on-time of 0. Parkings with a timed lamp are not affected.
                SetParkingFullLights(AccessRequestResult.ACCESS_ALLOWED_WAS_FULL, pci.ParkingIdx, pci.DepartmentId, 0);
            }
        }

        /// <summary>
        /// ControllerProxy.GetMaxDateTimeValue() marks a user with no expiry. Otherwise the user
        /// expires once the local time is past 23:59:50 on the expiry day, so access at 23:59:49
        /// that day is still allowed and at 23:59:51 it is refused.
        /// </summary>
        private bool UserIsExpired(DateTime dt)
        {
            if (dt == ControllerProxy.GetMaxDateTimeValue())
            {
                return false;
            }

            DateTime dtNow = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 50);
            if (DateTime.Now > dtNow) // date time is expired
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a plate read into either a queued access event or a direct refusal. The user is
        /// looked up by plate, the ACU's parking and the user's rights are checked first, and only
        /// a permitted read is queued, as a CameraRecordKey. Unknown plates at an entrance go to
        /// the plate handler when guests or user-added plates are allowed. Unknown plates at an
        /// exit are ignored.
        /// </summary>
        private void HandleLicencePlateReadEvent(CameraReport lpre)
        {
            UserNameDepartmentInfo uni = m_net2.GetUserNameDepartment(lpre.LicencePlate());
            // Use the departmentId from the Parking database if it is present..
            if (!lpre.Camera().IsEntranceCamera && uni != null)
            {
                // Only exit reads switch to the department stored in the local database, and only
                // when it parses to a positive number. Entrance reads keep the department returned
                // with the user.
                int _deptId = 0;
                int.TryParse(m_localParkingDB.GetDepartmentIdByZallerenUserID(uni.UserId), out _deptId);
                if (_deptId > 0)
                {
                    uni.DepartmentId = _deptId;
                }
            }
            if (uni == null) // unknown licence plate found
            {
                if (lpre.Camera().IsEntranceCamera)
                {
                    // Check if the auto add option is activated, or adding licence plates is allowed:
                    if (m_autoAddGuests || m_allowUserAddedLicencePlates)
                    {
                        // Both flags are set only together with creating m_licencePlateHandler, so
                        // the null-conditional call here always reaches the handler.
                        m_licencePlateHandler?.HandleLicencePlate(lpre.LicencePlate(), lpre.Camera().AcuSerial, lpre.Camera().SubAddress);
                    }
                    else
                    {
                        m_logger.Info("No (Zalleren) user found with licence plate: '" + lpre.LicencePlate() + "' " +
                        string.Format("at ACU: {0} and subaddress: {1}.", lpre.Camera().AcuSerial, lpre.Camera().SubAddress));

                        //show 'red' warning text at Anpr reader..
                        m_net2.LogEventWithType(lpre.Camera().AcuSerial, lpre.Camera().SubAddress, 0, LanguageHandling.LicencePlateText(lpre.LicencePlate()), true);
                    }
                }
            }
            else // known user found..
            {
                if (m_autoAddGuests || m_allowUserAddedLicencePlates)
                {
                    // For a known user at an entrance, any plate the handler buffered for that
                    // reader is discarded, so it is not later linked to someone else.
                    if (lpre.Camera().IsEntranceCamera)
                    {
                        m_licencePlateHandler?.RemoveBufferedLicencePlate(lpre.Camera().AcuSerial, lpre.Camera().SubAddress);
                    }
                }

                m_logger.Debug(string.Format("User: [{0}] with ID: {1} found by licence plate: '{2}' at ACU: {3}.",
                    uni.GetFullName(), uni.UserId, lpre.LicencePlate(), lpre.Camera().AcuSerial));

                // Check if it is known which parking the ACU controls
                int parkingIdx = m_accessHandler.GetParkingIndexBySerial(lpre.Camera().AcuSerial, lpre.Camera().SubAddress);
                // A negative index means this ACU and sub-address belong to no parking, so the
                // read is dropped without any feedback at the reader.
                if (parkingIdx < 0)
                {
                    m_logger.Error(string.Format("ACU: {0} with subAddress: {1} is NOT assigned to a parking!",
                        lpre.Camera().AcuSerial, lpre.Camera().SubAddress));
                    return;
                }

                // Check if the user has sufficient rights (to gain access)
                // Do this before queuing 'AccessEvent' because if we let the user into the parking without access rights
                // the parking presence status quickly become complicated..
                bool isExpired = UserIsExpired(uni.ExpiryDate);
                if (isExpired ||
                    !m_net2.IsAccessPermitted(uni.UserId, lpre.Camera().AcuSerial, lpre.Camera().SubAddress))
                {
                    // A denied read writes a no-rights entry to the local log and shows the plate
                    // at the reader with the warning flag. Nothing is queued, so counters and
                    // relays are not touched.
                    string msg = LanguageHandling.AccessDeniedNoRightsText(uni.GetFullName());
                    string infoText = isExpired ?
                        string.Format("User: '{0}' has no longer access due to its 'Expiry date': '{1:yyyy-MM-dd}'",
                            uni.GetFullName(), uni.ExpiryDate) :
                            "User has no access rights";

                    m_logger.Info(infoText +
                        string.Format(", parkingIdx: {0}, departmentId: {1}, userId: {2}, ", parkingIdx, uni.DepartmentId, uni.UserId) +
                        string.Format("ACU: {0}, is Entrance camera: {1}",
                        lpre.Camera().AcuName, lpre.Camera().IsEntranceCamera));
                    m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_NO_RIGHTS,
                        uni.DepartmentId, msg, uni.UserId, lpre.Camera().AcuSerial, lpre.Camera().SubAddress, lpre.Camera().IsEntranceCamera,
                        true);

                    m_net2.LogEventWithType(lpre.Camera().AcuSerial, lpre.Camera().SubAddress, uni.UserId, LanguageHandling.LicencePlateText(lpre.LicencePlate()), true);

                }
                else
                {
                    CameraRecordKey acEvent = new CameraRecordKey(uni.UserId, lpre.Camera().AcuSerial, lpre.Camera().SubAddress, lpre.LicencePlate(),
                        lpre.CapturedAt(), uni.DepartmentId);
                    // HandleAccessEvent recognises this event as a camera event by its exact type
                    // and uses its plate for reader messages and the plate handler.
                    m_eventQueue.Enqueue(acEvent);
                }
            }

        }

        /// <summary>
        /// Handles one card or camera access request. After the same-user hold-off check, the
        /// department may be switched to the one stored in the local database. AccessHandling then
        /// decides the result: allowed results drive relays, presence data and counters; denied
        /// results return plates, clear the hold-off and call ResetCounter. Lamps and export follow
        /// whenever counter info is known and the event is relevant. The finally block removes
        /// guests after a camera exit.
        /// </summary>
        private void HandleAccessEvent(RecordKey accessEvent)
        {
            // A repeat within the same-user hold-off is dropped before any counter, relay or
            // presence data is touched.
            if (IsUserAccessEventTimeWithinHoldOffTime(accessEvent.Timestamp(), accessEvent.UserId()))
            {
                m_logger.Info(string.Format("Ignoring access event for userId: {0} and eventDateTime: {1:yyyy-MM-dd HH:mm:ss} because it occurred within the 'same user hold off' time: {2}.",
                        accessEvent.UserId(), accessEvent.Timestamp(), m_sameUserHoldOffTimeInSec));
                return;
            }

            // This is an exact type test, so a class derived from CameraRecordKey would not count
            // as a camera event.
            bool isLPCameraAccessEvent = accessEvent.GetType() == typeof(CameraRecordKey);
            string licencePlate = isLPCameraAccessEvent ? ((CameraRecordKey)accessEvent).LicencePlate() : null;
            // Camera events take their department from Reference(), card events from DepartmentId().
            // The value is null when the local database had no department.
            int? depId = isLPCameraAccessEvent ? accessEvent.Reference() : accessEvent.DepartmentId();
            string assignedLicencePlate = null;
            // For card events of users who may add plates, the handler can link a buffered plate
            // to this user. That plate goes back to the handler if access is then denied.
            if (m_allowUserAddedLicencePlates && !isLPCameraAccessEvent)
            {
                assignedLicencePlate = m_licencePlateHandler?.AssignLicencePlateToUserIfPresent(accessEvent);
            }


            Tuple<AccessRequestResult, ParkingCounterInfo, bool> arr = null;

            // In case of a 'access event' we must check if it is for the main or other department:
            if (depId != null)
            {
                string userDepIdString = m_localParkingDB.GetDepartmentIdByZallerenUserID(accessEvent.UserId());      // In the local database we have the department in which the user is activated by the operator
                if (!String.IsNullOrEmpty(userDepIdString))                                                             // In case this occured we must activate the one in the local database
                {
                    // Asks AccessHandling whether the user is already counted in the department
                    // stored in the local database, while passing at the event's department.
                    var dataAdj = m_accessHandler.DetirmineUserAlreadyPresent_OtherDepartment(accessEvent.UserId(), accessEvent.AcuSerial(), accessEvent.SubAddress(), Int32.Parse(userDepIdString), (int)depId);
                    if (dataAdj != null && dataAdj.Item1 != null)
                    {
                        ParkingCounterInfo parkingCntInfo = dataAdj.Item1;
                        bool isUserAlreadyPresentInOtherDepartment = dataAdj.Item2;                                     // The person is already in another department
                        bool isLastDoorExit = dataAdj.Item3;                                                            // This is the last door of the parking department
                        bool parkingHasOnlyOneDepartment = dataAdj.Item4;                                               // There is just one Department in the parking object

                        if (isUserAlreadyPresentInOtherDepartment && !isLastDoorExit && parkingHasOnlyOneDepartment)    // As we are in the one and only parking from which one can leave we need to adjust the count back to the database department
                        {
                            // With a single-department parking and a passage that is not the last
                            // door, the stored department's count is lowered by one and broadcast,
                            // for example from 8 to 7.
                            string uuid = m_localParkingDB.GetUUIDByZallerenUserID(accessEvent.UserId());
                            m_parkingPresenceHandler?.AdjustParkingPresenceData(parkingCntInfo.ParkingIdx, Int32.Parse(userDepIdString), 0, parkingCntInfo.CurrentlyPresent - 1, uuid);
                            ParkingCounterInfo pci = m_accessHandler.AdjustAndGetParkingCounterInfo(parkingCntInfo.ParkingIdx, Int32.Parse(userDepIdString), parkingCntInfo.CurrentlyPresent, parkingCntInfo.CurrentlyPresent - 1);
                            m_webClientHandler?.BroadcastCounterAndOccupanceValues(pci);

                        }
                        if (isUserAlreadyPresentInOtherDepartment && !isLastDoorExit)                                    // Just go on as the access needs no manipulation
                        {
                            // From here on the request uses the department from the local database
                            // instead of the one the event carried.
                            depId = Int32.Parse(userDepIdString);
                        }
                    }
                }
                // depId has a value in this branch, so the cast to int cannot fail.
                arr = m_accessHandler.HandleUserAccessRequest(accessEvent.UserId(), accessEvent.AcuSerial(), accessEvent.SubAddress(), (int)depId);
            }
            else
            {
                arr = m_accessHandler.HandleUserAccessRequest(accessEvent.UserId(), accessEvent.AcuSerial(), accessEvent.SubAddress());
            }
            // With a null result the event ends here: no relay, flash, lamp or hold-off change.
            if (arr == null)
            {
                return;
            }
            AccessRequestResult requestResult = arr.Item1;
            ParkingCounterInfo parkingCounterInfo = arr.Item2;
            bool isEntryAccessEvent = arr.Item3;
            bool accessEventHandled = false;
            // Missing counter info falls back to parking 0, department 0 and presence 0, so that
            // the values below are always defined.
            int parkingIdx = (parkingCounterInfo == null) ? 0 : parkingCounterInfo.ParkingIdx;
            string departmentName = (parkingCounterInfo == null) ? "*Unknown*" : parkingCounterInfo.DepartmentName;
            int departmentId = (parkingCounterInfo == null) ? 0 : parkingCounterInfo.DepartmentId;
            int departmentPresence = (parkingCounterInfo == null) ? 0 : parkingCounterInfo.CurrentlyPresent;
            try
            {
                bool isRelevantEvent = true;
                if (requestResult == AccessRequestResult.ACCESS_ALLOWED || requestResult == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL ||
                    requestResult == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL ||
                    requestResult == AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER ||
                    requestResult == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
                {
                    if (!String.IsNullOrEmpty(licencePlate))
                    {
                        m_net2.LogEventWithType(accessEvent.AcuSerial(), accessEvent.SubAddress(), 0, LanguageHandling.LicencePlateText(licencePlate), false);
                    }

                    // Only allowed accesses start the same-user hold-off window.
                    SetUserAccessEventTime(accessEvent.Timestamp(), accessEvent.UserId());
                    if (requestResult == AccessRequestResult.ACCESS_ALLOWED_ALREADY_PRESENT)
                    {
                        // The user was already counted, so the department presence is lowered by
                        // one before AdministerUserAccess below handles this passage; 5 present
                        // becomes 4.
                        int newCount = departmentPresence - 1;
                        string uuid = m_localParkingDB.GetUUIDByZallerenUserID(accessEvent.UserId());

                        if (uuid != null)
                        {
                            m_accessHandler.AdjustAndGetParkingCounterInfo(parkingIdx, departmentId, departmentPresence, newCount);
                            m_parkingPresenceHandler?.AdjustParkingPresenceData(parkingIdx, departmentId, 0, newCount, uuid);
                            UserNameDepartmentInfo uni = m_net2.GetShortUserInfo(accessEvent.UserId());
                            if (uni != null)
                            {
                                string msg = LanguageHandling.AlreadyPresentUserEnteredAgain(uni.GetFullName());
                                m_localParkingDB?.AddAdditionalLogMessage(parkingIdx,
                                    DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_UNKNOWN_USER,
                                    departmentId, msg, accessEvent.UserId(), accessEvent.AcuSerial(),
                                    accessEvent.SubAddress(), false, false);
                            }
                            else
                            {
                                m_logger.Warn(string.Format("User ID: {0}. no longer existing in Zalleren. Bail out!", accessEvent.UserId()));
                                // The user no longer exists: the count is set one below the
                                // presence, but not below 0, and broadcast. The plate goes back to
                                // the plate handler, and the event ends without opening the
                                // barrier.
                                m_webClientHandler?.BroadcastCounterAndOccupanceValues(
                                    m_accessHandler.AdjustAndGetParkingCounterInfo(parkingIdx, departmentId,
                                        departmentPresence, departmentPresence > 0 ? departmentPresence - 1 : 0));
                                if (!String.IsNullOrEmpty(licencePlate))
                                {
                                    m_licencePlateHandler?.HandleLicencePlate(licencePlate, accessEvent.AcuSerial(), accessEvent.SubAddress());
                                }
                                return;
                            }
                        }
                        else
                        {
                            // Without a UUID the counters are left unchanged, the unchanged info
                            // is broadcast, and the barrier stays closed.
                            m_logger.Warn(string.Format("Unable to find the UUID belonging to Zalleren user ID: {0}. Bail out!", accessEvent.UserId()));
                            m_webClientHandler?.BroadcastCounterAndOccupanceValues(parkingCounterInfo);
                            return;
                        }
                    }

                    if (parkingCounterInfo != null)
                    {
                        // The presence handler decides whether this passage is relevant. Without a
                        // presence handler isRelevantEvent stays true, so counters are still
                        // administered.
                        m_parkingPresenceHandler?.StoreGateAccessParkingPresenceData(parkingIdx, departmentId, accessEvent.UserId(),
                            isEntryAccessEvent, out isRelevantEvent, accessEvent.AcuSerial(), accessEvent.SubAddress(),
                            licencePlate);
                    }
                    m_logger.DebugFormat("A->Energizing relay 2 at serial: {0}, readerID: {1}, departmentName: {2} for: {3} seconds, for userId: {4}, with licence plate: '{5}'.",
                        accessEvent.AcuSerial(), accessEvent.PeripheralId(), departmentName, m_relay2EnergizeTimeInMs / 1000, accessEvent.UserId(), licencePlate);
                    // Camera events also call ClearAccessEvent with the relay 1 time when it is
                    // positive. Card events only get TriggerAccessEvent with the relay 2 time.
                    if (isLPCameraAccessEvent)
                    {
                        if (m_relay1EnergizeTimeInMs > 0)
                        {
                            m_net2.ClearAccessEvent(accessEvent.AcuSerial(), m_relay1EnergizeTimeInMs);
                        }
                        else
                        {
                            m_logger.Info("Relay 1 is *NOT* energized due to the set relay 1 energize time! (HAE)");
                        }
                    }
                    m_net2.TriggerAccessEvent(accessEvent.AcuSerial(), m_relay2EnergizeTimeInMs);
                    m_floorPlanHandler?.MarkBarrierAsOpenForAccess(accessEvent.AcuSerial());


                    accessEventHandled = true;
                    if (isRelevantEvent)
                    {
                        // Unknown users are not counted; only a log entry records that one left.
                        if (requestResult != AccessRequestResult.ACCESS_ALLOWED_UNKNOWN_USER)
                        {
                            ParkingCounterInfo pciOC = m_accessHandler.AdministerUserAccess(accessEvent.UserId(),
                                accessEvent.AcuSerial(), accessEvent.SubAddress(), departmentId);
                            m_webClientHandler?.BroadcastCounterAndOccupanceValues(pciOC);
                            UpdateLedDisplay();
                            UpdateAutoExport();
                        }
                        else
                        {
                            string msg = LanguageHandling.UnknownUserLeftTheParking();
                            m_localParkingDB?.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_UNKNOWN_USER, departmentId,
                                msg, accessEvent.UserId(), accessEvent.AcuSerial(), accessEvent.SubAddress(), false, false);
                        }
                    }
                }
                else if (requestResult == AccessRequestResult.ACCESS_DENIED_ERROR || requestResult == AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED ||
                    requestResult == AccessRequestResult.ACCESS_DENIED_PARKING_FULL || requestResult == AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME ||
                    requestResult == AccessRequestResult.EXIT_DENIED_TOO_LATE)
                {
                    // request result was: Access denied
                    if (assignedLicencePlate != null)
                    {
                        // Access was denied. A plate linked by this event goes back to the
                        // handler, and a camera plate is shown as a warning. The user's hold-off
                        // is cleared so the next attempt is not suppressed, and ResetCounter is
                        // called for the user.
                        m_licencePlateHandler?.HandleLicencePlate(assignedLicencePlate, accessEvent.AcuSerial(), accessEvent.SubAddress());
                    }

                    if (!String.IsNullOrEmpty(licencePlate))
                    {
                        m_net2.LogEventWithType(accessEvent.AcuSerial(), accessEvent.SubAddress(), accessEvent.UserId(), LanguageHandling.LicencePlateText(licencePlate), true);
                    }
                    RemoveUserAccessEventTime(accessEvent.UserId());
                    m_logger.DebugFormat("Reset antipassback called for 'denied' user: {0}.", accessEvent.UserId());
                    m_net2.ResetCounter(accessEvent.UserId());
                }
                else if (requestResult == AccessRequestResult.ACCESS_DENIED_ANTIPASSBACK)
                {
                    // Anti-passback denials only log the direction of the violation. No relay,
                    // reset or hold-off change is made.
                    if (isEntryAccessEvent)
                    {
                        m_logger.WarnFormat("AntiPassBack violation detected for userId: {0} at parking idx: {1}. User attempted to gain access while already present in the parking.",
                            accessEvent.UserId(), parkingCounterInfo.ParkingIdx);
                    }
                    else
                    {
                        m_logger.WarnFormat("AntiPassBack violation detected for userId: {0} at parking idx: {1}. User attempted to exit while not present in the parking.",
                            accessEvent.UserId(), parkingCounterInfo.ParkingIdx);
                    }
                }

                // Camera events never flash the reader. Card events flash the result, subject to
                // the 10-second limit per ACU.
                if (!isLPCameraAccessEvent)
                {
                    FlashAccessResultAtReader(requestResult, accessEvent.AcuSerial(), accessEvent.SubAddress());
                }
                // Denied results also get here, because isRelevantEvent only changes on the
                // allowed path. A denied-full result therefore raises the lamp and writes a full
                // export entry.
                if (parkingCounterInfo != null && isRelevantEvent)
                {
                    SetParkingFullLights(requestResult, parkingCounterInfo.ParkingIdx, parkingCounterInfo.DepartmentId, accessEvent.AcuSerial());
                    CheckSetFullAutoExport(requestResult, parkingCounterInfo, accessEvent.UserId(), accessEvent.AcuSerial());
                }
                if (isLPCameraAccessEvent &&
                    (requestResult == AccessRequestResult.ACCESS_DENIED_WITHIN_BLOCK_TIME || requestResult == AccessRequestResult.ACCESS_DENIED_PARKING_FULL))
                {
                    // A camera read that was refused because of the block time or a full parking
                    // hands its plate to the plate handler.
                    m_licencePlateHandler?.HandleLicencePlate(licencePlate, accessEvent.AcuSerial(), accessEvent.SubAddress());
                }
            }
            finally
            {
                // Runs even when the try block returns early. After an allowed exit read by a
                // camera, with guest auto-add on, the handler may delete the guest; a deletion is
                // written to the local log.
                if (accessEventHandled && m_autoAddGuests && !isEntryAccessEvent && isLPCameraAccessEvent)
                {
                    // remove guest as they have already exited
                    bool? removed = m_licencePlateHandler?.HandleFinalizeAccessEvent(accessEvent as CameraRecordKey, isEntryAccessEvent);
                    if (removed == true)
                    {
                        string guestRemovedText = LanguageHandling.GuestRemovedText(licencePlate);
                        m_localParkingDB.AddAdditionalLogMessage(
                            parkingIdx,
                            DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_DELETED,
                            departmentId,
                            guestRemovedText,
                            accessEvent.UserId(),
                            accessEvent.AcuSerial(),
                            accessEvent.SubAddress(),
                            false,
                            false);
                    }
                }
            }
        }

        /// <summary>
        /// Handling a Net2Entry event.
        /// </summary>
        /// <param name="net2EntryEvent"></param>
        private void HandleNet2EntryEvent(DailyRecordKey net2EntryEvent)
        {
            // Starts false, and only the presence handler can set it. Without a Pro or Ultimate
            // licence there is no presence handler, so Net2Entry passages open the barrier but
            // never change counters, lamps or export. Denied results do nothing at all.
            bool bIsRelevantEvent = false;
            int acuSerial = net2EntryEvent.AcuSerial();
            int parkingDepartmentIdFromMonitor = net2EntryEvent.DepartmentId();
            // The sub-address comes from AccessHandling's Net2Entry setup for this ACU, not from
            // the event itself.
            int acuSubAddress = m_accessHandler.Net2EntryACUSubAddress(acuSerial);
            Tuple<AccessRequestResult, ParkingCounterInfo, bool> req = m_accessHandler.HandleNet2EntryAccessRequest(parkingDepartmentIdFromMonitor, acuSerial);
            // Missing result or missing counter info ends the event without opening anything.
            if (req == null || req.Item2 == null)
            {
                return;
            }

            AccessRequestResult requestResult = req.Item1;
            ParkingCounterInfo parkingCounterInfo = req.Item2;
            bool isEntryEvent = req.Item3;

            if (requestResult == AccessRequestResult.ACCESS_ALLOWED || requestResult == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL ||
                requestResult == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL
                )
            {
                int userId = 0;
                bool isUuidRelevant = true;
                if (m_autoAddGuests)
                {
                    // m_autoAddGuests implies m_licencePlateHandler exists. The handler returns a
                    // user id, a plate and whether the UUID matters. A non-zero id together with a
                    // plate means a guest was created, which is logged and shown at the reader.
                    Tuple<int, string, bool> res = m_licencePlateHandler.HandleNet2EntryOrWebAccessEvent(acuSerial, parkingDepartmentIdFromMonitor, acuSubAddress, isEntryEvent);
                    userId = res.Item1;
                    string licencePlate = res.Item2;
                    isUuidRelevant = res.Item3;
                    if (userId != 0 && !String.IsNullOrEmpty(licencePlate))
                    {
                        string visitorCreated = LanguageHandling.GuestCreatedText(licencePlate);
                        m_localParkingDB.AddAdditionalLogMessage(
                            parkingCounterInfo.ParkingIdx,
                            DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_CREATED,
                            parkingDepartmentIdFromMonitor,
                            visitorCreated,
                            userId,
                            acuSerial,
                            acuSubAddress,
                            isEntryEvent,
                            false);
                        m_net2.LogEventWithType(acuSerial, acuSubAddress, 0, LanguageHandling.LicencePlateText(licencePlate), false);
                    }
                }
                m_parkingPresenceHandler?.StoreNet2EntryProvenanceParkingPresenceData(parkingCounterInfo.ParkingIdx, parkingDepartmentIdFromMonitor, userId,
                    isEntryEvent, out bIsRelevantEvent, acuSerial, acuSubAddress, isUuidRelevant);
                m_logger.DebugFormat("NE->Energizing relay 2 at serial: {0}, departmentName {1} for: {2} seconds.", acuSerial, parkingCounterInfo.DepartmentName, m_relay2EnergizeTimeInMs / 1000);
                m_net2.TriggerAccessEvent(acuSerial, m_relay2EnergizeTimeInMs);
                m_floorPlanHandler?.MarkBarrierAsOpenForAccess(acuSerial);
                if (bIsRelevantEvent)
                {
                    // reflect changes to ticker box
                    ParkingCounterInfo pci = m_accessHandler.AdministerNet2EntryAccess(parkingDepartmentIdFromMonitor, acuSerial);
                    m_webClientHandler?.BroadcastCounterAndOccupanceValues(pci);
                    UpdateLedDisplay();
                    UpdateAutoExport();
                }
            }
            if (bIsRelevantEvent)
            {
                SetParkingFullLights(requestResult, parkingCounterInfo.ParkingIdx, parkingDepartmentIdFromMonitor, net2EntryEvent.AcuSerial());
                CheckSetFullAutoExport(requestResult, parkingCounterInfo, 0, acuSerial);
            }

        }

        /// <summary>
        /// Handles a remote IO passage: the request goes to AccessHandling with user id 0 and false
        /// as the last argument. Unlike Net2Entry, relevance starts true, so without a presence
        /// handler counters are still administered, and denied results still flash and set lamps.
        /// </summary>
        private void HandleRemoteIOAccessEvent(TimeRecordKey remoteIOAccessEvent)
        {
            bool bIsRelevantEvent = true;

            int acuSerial = remoteIOAccessEvent.AcuSerial();
            int parkingDepartmentId = remoteIOAccessEvent.DepartmentId();
            bool isEntryAccess = remoteIOAccessEvent.IsEntrance();
            Tuple<AccessRequestResult, ParkingCounterInfo> tupleRes =
                m_accessHandler.HandleRemoteAccessRequest(parkingDepartmentId, acuSerial, 0,
                    isEntryAccess, false);
            if (tupleRes == null || tupleRes.Item2 == null)
            {
                return;
            }
            // The sub-address is derived from the ACU serial and the direction, because the event
            // does not carry one.
            int acuSubAddress = m_accessHandler.AcuSubAddress(acuSerial, isEntryAccess);
            AccessRequestResult arRes = tupleRes.Item1;
            if (arRes == AccessRequestResult.ACCESS_ALLOWED || arRes == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL ||
                arRes == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL)
            {
                int userId = 0;
                if (m_autoAddGuests)
                {
                    Tuple<int, string, bool> res = m_licencePlateHandler.HandleNet2EntryOrWebAccessEvent(acuSerial, parkingDepartmentId, acuSubAddress, isEntryAccess);
                    userId = res.Item1;
                    string licencePlate = res.Item2;
                    if (userId != 0 && !String.IsNullOrEmpty(licencePlate))
                    {
                        string visitorCreated = LanguageHandling.GuestCreatedText(licencePlate);
                        m_localParkingDB.AddAdditionalLogMessage(
                            tupleRes.Item2.ParkingIdx,
                            DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_CREATED,
                            parkingDepartmentId,
                            visitorCreated,
                            userId,
                            acuSerial,
                            acuSubAddress,
                            isEntryAccess,
                            false);
                        m_net2.LogEventWithType(acuSerial, acuSubAddress, 0, LanguageHandling.LicencePlateText(licencePlate), false);
                    }
                }
                m_parkingPresenceHandler?.StoreRemoteIOProvenanceParkingPresenceData(tupleRes.Item2.ParkingIdx, parkingDepartmentId, userId,
                    isEntryAccess, out bIsRelevantEvent, acuSerial, acuSubAddress);
                m_logger.DebugFormat("Energizing relay 1 & 2 at serial: {0}, departmentName {1} for: {2} seconds. (HRAR)", acuSerial, tupleRes.Item2.DepartmentName, m_relay2EnergizeTimeInMs / 1000);
                if (m_relay1EnergizeTimeInMs > 0)
                {
                    m_net2.ClearAccessEvent(acuSerial, m_relay1EnergizeTimeInMs);
                }
                else
                {
                    m_logger.Info("Relay 1 is *NOT* energized due to the set relay 1 energize time! (HRIOAV)");
                }
                m_net2.TriggerAccessEvent(acuSerial, m_relay2EnergizeTimeInMs);
                m_floorPlanHandler?.MarkBarrierAsOpenForAccess(acuSerial);
                if (bIsRelevantEvent)
                {
                    ParkingCounterInfo pciOC = m_accessHandler.AdministerRemoteAccess(parkingDepartmentId, acuSerial, isEntryAccess);
                    m_webClientHandler?.BroadcastCounterAndOccupanceValues(pciOC);
                    UpdateLedDisplay();
                    UpdateAutoExport();
                }
            }
            if (bIsRelevantEvent)
            {
                FlashAccessResultAtReader(arRes, acuSerial, acuSubAddress);

                SetParkingFullLights(arRes, tupleRes.Item2.ParkingIdx,
                    parkingDepartmentId, acuSerial);
                CheckSetFullAutoExport(arRes, tupleRes.Item2, 0, acuSerial);
            }
        }

        private void HandleDetectionLoopStateChangedEvent(ScheduleReport lcEvent)
        {
            m_logger.DebugFormat("A loop changed event received for ACU: {0}, loop is located at the: '{1}', loop state: '{2}'. Widget support enabled: {3}.",
                lcEvent.AcuSerial(), lcEvent.IsInsideLoop() ? "Inside" : "Outside", lcEvent.IsOccupied() ? "Occupied" : "NOT occupied", m_widgetSupportEnabled);
            // Loop-state changes reach the floor plan only when widget support was enabled in the
            // settings.
            if (m_widgetSupportEnabled)
            {
                m_floorPlanHandler?.UpdateWidgetLoopState(lcEvent.AcuSerial(), lcEvent.IsInsideLoop(), lcEvent.IsOccupied());
            }
        }

        private void HandleIOModuleChangeErrorEvent(ReportOptions errChangeEvent)
        {
            m_floorPlanHandler?.SetWidgetIOBoardError(errChangeEvent.AcuSerial(), errChangeEvent.IsInError(), errChangeEvent.IsZallerenIoBoard());
        }

        /// <summary>
        /// Uses m_webClientHandler without a null check. IsWidgetSupportEnabled makes sure it
        /// exists by requiring ReadDataEnabled(). A failed Init throws, and
        /// HandlePostNet2SetupEvent turns that into false. Afterwards the IO handler queues the
        /// initial loop states so widgets start with current values.
        /// </summary>
        private void SetupFloorPlanHandling()
        {
            if (IsWidgetSupportEnabled())
            {
                m_floorPlanHandler = new FloorPlanHandling(m_net2, m_settings.BaseFolder(),
                    m_webClientHandler.BroadcastBarrierState, m_settings.CameraPollSeconds());
                if (!m_floorPlanHandler.Init())
                {
                    throw new Exception("Floorplan handler could not be initialized!");
                }
                m_floorPlanHandler.AddControllableBarrierACUs(m_lstMonitoredACUs);
                m_ioHandler.QueueInitialLoopInfo();
            }
        }

        /// <summary>
        /// Sets only parkings whose lamp on-time is 0. A department with a maximum of 20 and 20
        /// present gets the lamp raised; with 19 present the lamp is lowered.
        /// </summary>
        private void SetInitialLightStates(List<ParkingCounterInfo> lstAllPCI)
        {
            foreach (ParkingCounterInfo pci in lstAllPCI)
            {
                if (m_dictLampOnTimePerParking.ContainsKey(pci.ParkingIdx) &&
                        m_dictLampOnTimePerParking[pci.ParkingIdx] == 0)
                {
                    if (pci.MaxAllowed > pci.CurrentlyPresent)
                    {
                        SetParkingFullLights(AccessRequestResult.ACCESS_ALLOWED_WAS_FULL,
                            pci.ParkingIdx, pci.DepartmentId, 0);
                    }
                    else
                    {
                        SetParkingFullLights(AccessRequestResult.ACCESS_DENIED_PARKING_FULL,
                            pci.ParkingIdx, pci.DepartmentId, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Handles DefaultReport after the SummaryReport has built IO and access handling. Web
        /// objects are built first, then the floor plan is hooked to the web handler. ACU
        /// monitoring must succeed before m_canMonitorACUs is set. Counters are broadcast and used
        /// for LED screens, export, presence and lamps only after the handlers have started. Any
        /// failure returns false, which stops the main loop.
        /// </summary>
        private bool HandlePostNet2SetupEvent()
        {
            try
            {
                ShowAndStartWebClientRelatedClasses();
                SetupFloorPlanHandling();
                if (!SetupAcuMonitoring())
                {
                    return false;
                }
                m_canMonitorACUs = true;
                m_peripheralIdsBySerial = m_net2.GetPeripheralCounters();
                m_webClientHandler?.Start();
                m_reportHandler?.Start();
                List<ParkingCounterInfo> lstAllCounterInfo = m_accessHandler.GetAllCounterInfo();
                m_webClientHandler?.BroadcastCounterValues(lstAllCounterInfo);
                UpdateLedDisplay();
                UpdateAutoExport();

                m_parkingPresenceHandler?.Init(lstAllCounterInfo);

                SetInitialLightStates(lstAllCounterInfo);

                CheckUserGUIDs();

                m_logger.Info("**Startup code finished.**\n");
                return true;
            }
            catch (Exception exc)
            {
                m_logger.ErrorFormat("Startup exception: {0}.", exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Compares the GUID stored in the local database for the newest user with the GUID the
        /// server now reports for that user's id, from GetFirst(). If they differ, every local
        /// user's GUID is rewritten. An empty local database, or a user the server does not know,
        /// skips the check.
        /// </summary>
        private void CheckUserGUIDs()
        {
            DepartmentEntry lastKnownUser = m_localParkingDB.GetGUIDOfLatestZallerenUser();
            if (lastKnownUser == null)
            {
                m_logger.Info("**NO** users found in the local database");
                return;
            }

            string guid = m_net2.GetUserGuid(lastKnownUser.GetFirst());
            if (guid == null)
            {
                m_logger.Info($"Unable to find the GUID of user: {lastKnownUser.GetFirst()}");
                return;
            }
            if (guid != lastKnownUser.Get())
            {
                m_logger.Warn($"GUID of user: {lastKnownUser.GetFirst()} is CHANGED. Localdatabase will be updated now!!");
                UpdateLocalDatabase();
            }
        }

        private void UpdateLocalDatabase()
        {
            List<DepartmentEntry> guidList = m_net2.GetAllUserIdentities();
            m_localParkingDB.UpdateGUIDs(guidList);
            m_logger.Debug($"Finished updating: {guidList.Count} users in the local database");
        }

        private void HandleFireDoorEvent(ArchivedReport fireDoorEvent)
        {
            if (fireDoorEvent.IsOpen())
            {
                m_logger.DebugFormat("FireDoor Opened event on ACU {0}: Hold relay 2", fireDoorEvent.AcuSerial());
                // The log lines describe these calls: the open state holds relay 2 and the closed
                // state releases it.
                m_net2XS.ControlRelay(fireDoorEvent.AcuSerial(), 1, 2, 0, 0);
                return;
            }
            m_logger.DebugFormat("FireDoor Closed event on ACU {0}: Release relay 2", fireDoorEvent.AcuSerial());
            m_net2XS.ControlRelay(fireDoorEvent.AcuSerial(), 1, 0, 0, 0);
        }

        /**
         * Called after the reconnection with the net2 server was successful.
         */
        private bool InitAfterNet2Reconnect()
        {
            // IO handling is set up before access handling because AccessHandling takes
            // m_ioHandler. Both are created only the first time, and later reconnects reuse them.
            SetupIOHandling();
            SetupAccessHandling();
            ReportNet2Connection();

            // False on the first run, because the initial monitoring is set up by
            // HandlePostNet2SetupEvent. After a reconnect this path repeats the setup, and its
            // result is ignored here.
            if (m_canMonitorACUs)
            {
                SetupAcuMonitoring();
            }

            return true;

            void ReportNet2Connection()
            {
                m_pluginHandler.SetWaitForNet2(false);
                m_webClientHandler?.SetWaitForNet2(false);
                m_ioHandler?.SetWaitForNet2(false);
                m_floorPlanHandler?.SetWaitForNet2(false);
                m_anprCameraHandler?.SetWaitForNet2(false);
                m_waitForNet2Connection = false;
            }

            void SetupIOHandling()
            {
                // Open IO Module Information..
                string conEnabledValue = m_settings.AntiPassbackExit() ? "Enabled" : "Disabled";
                m_logger.Info("ICP Con support is " + conEnabledValue);
                if (m_ioHandler == null)
                {
                    m_ioHandler = new IOHandling(m_settings, m_net2, m_pluginHandler, m_eventQueue);
                    m_ioHandler.Start();
                }
            }

            void SetupAccessHandling()
            {
                if (m_accessHandler == null)
                {
                    m_accessHandler = new AccessHandling(m_settings, m_net2, m_localParkingDB, m_ioHandler,
                        m_licenceType == a.LicenceType.STD);
                    // Fills m_lstMonitoredACUs, which the raw event filter and SetupAcuMonitoring
                    // read.
                    m_accessHandler.AddParkingACUsToMonitor(m_lstMonitoredACUs);
                }
            }

        }

        private bool IsWidgetSupportEnabled()
        {
            // Floor plans need the licence, web client support and the network setting together.
            // The web client requirement makes sure there is a handler to broadcast barrier states
            // to.
            return HasFloorplanLicence && m_settings.ReadDataEnabled() && m_settings.NetworkEnabled();
        }

        // Invoked from webClientHandling
        public void HandleControlDoorRequest(int address, int function)
        {
            m_floorPlanHandler?.ControlACU(address, function);
        }

        /// <summary>
        /// Called by WebClientHandling. It only queues a DetailedRecordKey, so the request is
        /// handled later on the main loop thread, in order with controller events.
        /// </summary>
        public void HandleWebAccessRequest(int departmentId, int serial, int webUserId,
            int zallerenUserId, bool isEntrance, int peripheralID, string uuid, //this uuid is used in reporting
            string userUuid) // this one is used in the web client (the parking log)
        {
            DetailedRecordKey webAccessRequestEvent = new DetailedRecordKey(
                departmentId, serial, webUserId, zallerenUserId, isEntrance, peripheralID, uuid, userUuid);
            m_eventQueue.Enqueue(webAccessRequestEvent);
        }

        /// <summary>
        /// Maps denied results to message numbers for the web client: ACCESS_DENIED_ERROR gives 4,
        /// LOOP_NOT_OCCUPIED 3, PARKING_FULL 1 and ALARM_STATUS 6. Allowed results and every other
        /// denial give 0.
        /// </summary>
        private int GetAccessDeniedMessageNr(AccessRequestResult _arr)
        {
            int msgNr = 0;
            switch (_arr)
            {
                case AccessRequestResult.ACCESS_DENIED_ERROR:
                    msgNr = 4;
                    break;
                case AccessRequestResult.ACCESS_DENIED_LOOP_NOT_OCCUPIED:
                    msgNr = 3;
                    break;
                case AccessRequestResult.ACCESS_DENIED_PARKING_FULL:
                    msgNr = 1;
                    break;
                case AccessRequestResult.ACCESS_DENIED_ALARM_STATUS:
                    msgNr = 6;
                    break;
            }
            return msgNr;
        }

        /// <summary>
        /// Handles a queued web access request. The request goes to AccessHandling together with
        /// the user id; allowed results may create or remove guests, store presence, energize
        /// relays and update counters. Relevant results then flash the reader, answer the web
        /// client and set lamps and export. Missing counter info ends the request without any
        /// answer.
        /// </summary>
        public void HandleWebAccessRequest(DetailedRecordKey wae)
        {
            int acuSubAddress;
            acuSubAddress = m_accessHandler.AcuSubAddress(wae.AcuSerial(), wae.IsEntrance());
            Tuple<AccessRequestResult, ParkingCounterInfo> tupleRes =
                m_accessHandler.HandleRemoteAccessRequest(wae.DepartmentId(), wae.AcuSerial(),
                    wae.ZallerenUserId(), wae.IsEntrance(), true);
            if (tupleRes == null || tupleRes.Item2 == null)
            {
                return;
            }
            bool bIsRelevantEvent = true;
            int zallerenUserId = wae.ZallerenUserId();
            AccessRequestResult _arr = tupleRes.Item1;

            if (_arr == AccessRequestResult.ACCESS_ALLOWED || _arr == AccessRequestResult.ACCESS_ALLOWED_WAS_FULL ||
                _arr == AccessRequestResult.ACCESS_ALLOWED_NOW_FULL)
            {
                bool isUuidRelevant = true;
                if (m_autoAddGuests)
                {
                    // A guest is created only for an entrance request without a Zalleren user. A
                    // guest is removed only on an exit request for an existing user.
                    if (wae.IsEntrance() && wae.ZallerenUserId() == 0)
                    {
                        // Same guest creation as for Net2Entry. The created user id replaces 0 in
                        // the presence record.
                        Tuple<int, string, bool> res = m_licencePlateHandler.HandleNet2EntryOrWebAccessEvent(wae.AcuSerial(), tupleRes.Item2.DepartmentId, acuSubAddress, wae.IsEntrance());
                        zallerenUserId = res.Item1;
                        string guestLicencePlate = res.Item2;
                        isUuidRelevant = res.Item3;
                        if (zallerenUserId != 0 && !String.IsNullOrEmpty(guestLicencePlate))
                        {
                            string visitorCreated = LanguageHandling.GuestCreatedText(guestLicencePlate);
                            m_localParkingDB.AddAdditionalLogMessage(
                                tupleRes.Item2.ParkingIdx,
                                DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_CREATED,
                                tupleRes.Item2.DepartmentId,
                                visitorCreated,
                                zallerenUserId,
                                wae.AcuSerial(),
                                acuSubAddress,
                                wae.IsEntrance(),
                                false);
                            m_net2.LogEventWithType(wae.AcuSerial(), acuSubAddress, 0, LanguageHandling.LicencePlateText(guestLicencePlate), false);
                        }
                    }
                    else if (!wae.IsEntrance() && wae.ZallerenUserId() != 0)
                    {
                        // The plate is read before the guest is removed, so that the log text can
                        // still name it.
                        string licencePlate = m_licencePlateHandler?.GetUsersLicencePlate(wae.ZallerenUserId());
                        bool? removed = m_licencePlateHandler?.RemoveWhenGuestUser(wae.ZallerenUserId());
                        if (removed == true)
                        {
                            string guestRemovedText = LanguageHandling.GuestRemovedText(licencePlate);
                            m_localParkingDB.AddAdditionalLogMessage(
                                tupleRes.Item2.ParkingIdx,
                                DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_DELETED,
                                tupleRes.Item2.DepartmentId,
                                guestRemovedText,
                                false);
                        }
                    }
                }
                m_parkingPresenceHandler?.StoreParkingWebProvenancePresenceData(tupleRes.Item2.ParkingIdx,
                    tupleRes.Item2.DepartmentId, zallerenUserId, wae.WebUserId(), wae.IsEntrance(), wae.UserUuid(),
                    out bIsRelevantEvent, wae.AcuSerial(), acuSubAddress, isUuidRelevant);
                m_logger.DebugFormat("Energizing relay 1 & 2 at serial: {0}, readerID: {1}, departmentName: {2} for: {3} seconds. (AP)",
                    wae.AcuSerial(), wae.PeripheralId(), tupleRes.Item2.DepartmentName, (m_relay2EnergizeTimeInMs / 1000));
                if (m_relay1EnergizeTimeInMs > 0)
                {
                    m_net2.ClearAccessEvent(wae.AcuSerial(), m_relay1EnergizeTimeInMs);
                }
                else
                {
                    m_logger.Info("Relay 1 is *NOT* energized due to the set relay 1 energize time! (HWAR)");
                }
                m_net2.TriggerAccessEvent(wae.AcuSerial(), m_relay2EnergizeTimeInMs);
                m_floorPlanHandler?.MarkBarrierAsOpenForAccess(wae.AcuSerial());
                if (bIsRelevantEvent)
                {
                    ParkingCounterInfo pciOC = m_accessHandler.AdministerRemoteAccess(wae.DepartmentId(), wae.AcuSerial(), wae.IsEntrance());
                    m_webClientHandler?.BroadcastCounterAndOccupanceValues(pciOC);
                    UpdateLedDisplay();
                    UpdateAutoExport();
                }
            }

            // Relevance starts true, so denied web requests still flash, send a message and set
            // lamps.
            if (bIsRelevantEvent)
            {
                // Flash reader..
                HandleWebAccessResult(_arr);

                SetParkingFullLights(_arr, tupleRes.Item2.ParkingIdx,
                    tupleRes.Item2.DepartmentId, wae.AcuSerial());
                CheckSetFullAutoExport(_arr, tupleRes.Item2, wae.ZallerenUserId(), wae.AcuSerial());
            }

            // local method..
            void HandleWebAccessResult(AccessRequestResult arr)
            {
                // For sub-address 1 or 2 the reader flashes and the mapped message number is sent
                // to the requesting client. Any other sub-address sends message 4 and does not
                // flash.
                int subAddressId = m_accessHandler.GetSubAddressBySerialAndDirection(
                    wae.AcuSerial(), wae.IsEntrance());

                if (subAddressId == 1 || subAddressId == 2)
                {
                    FlashAccessResultAtReader(arr, wae.AcuSerial(), subAddressId);

                    int messageNr = GetAccessDeniedMessageNr(arr);
                    m_webClientHandler?.SendErrorMessage(messageNr, wae.Uuid());
                }
                else
                {
                    m_webClientHandler?.SendErrorMessage(4, wae.Uuid());
                }
            }
        }

        /// <summary>
        /// Invoked from webClientHandling
        /// </summary>
        public void HandleSetUserStateRequest(bool isPresent, int parkingIdx, int departmentId, int webUserId, string userUuid)
        {
            // Called directly by WebClientHandling, without the queue. It moves the department
            // count up or down by one: 7 present becomes 8 when a user is marked present and 6
            // when marked absent. A null counter info ends the call before presence, broadcast or
            // lamps are touched.
            int currentPresent = m_accessHandler.GetDepartmentCounterValue(parkingIdx, departmentId);
            int newCount = isPresent ? currentPresent + 1 : currentPresent - 1;
            ParkingCounterInfo pciOC = m_accessHandler.AdjustAndGetParkingCounterInfo(parkingIdx,
                departmentId, currentPresent,
                newCount);
            if (pciOC == null)
            {
                return;
            }
            m_parkingPresenceHandler?.AdjustParkingPresenceData(parkingIdx, departmentId, webUserId, newCount,
                userUuid);
            m_webClientHandler?.BroadcastCounterAndOccupanceValues(pciOC);
            UpdateLedDisplay();
            UpdateAutoExport();

            // Chooses the lamp result. If the old count was at the maximum the result is WAS_FULL;
            // if the new count reaches the maximum it is NOW_FULL; otherwise it is
            // ACCESS_DENIED_ERROR, which SetParkingFullLights ignores. With a maximum of 10, going
            // from 10 to 9 lowers the lamp and from 9 to 10 raises it, when the on-time is 0.
            AccessRequestResult arr = (currentPresent == pciOC.MaxAllowed) ? AccessRequestResult.ACCESS_ALLOWED_WAS_FULL :
                (newCount == pciOC.MaxAllowed) ? AccessRequestResult.ACCESS_ALLOWED_NOW_FULL :
                AccessRequestResult.ACCESS_DENIED_ERROR;
            SetParkingFullLights(arr, pciOC.ParkingIdx,
                pciOC.DepartmentId, 0);
        }

        /// <summary>
        /// Invoked from webClientHandling
        /// </summary>
        public void HandleAdjustCounterRequest(int parkingIdx, int departmentId, int webUserId, int currentNumber)
        {
            // Sets the department count directly to the number the web user entered, for example
            // from 7 to 12. The same lamp rule is applied to the old and new values, and the
            // presence data gets no user UUID.
            int currentPresent = m_accessHandler.GetDepartmentCounterValue(parkingIdx, departmentId);
            ParkingCounterInfo pciOC = m_accessHandler.AdjustAndGetParkingCounterInfo(parkingIdx,
                departmentId, currentPresent,
                currentNumber);
            if (pciOC == null)
            {
                return;
            }
            m_parkingPresenceHandler?.AdjustParkingPresenceData(parkingIdx, departmentId, webUserId, currentNumber, null);
            m_webClientHandler?.BroadcastCounterAndOccupanceValues(pciOC);
            UpdateLedDisplay();
            UpdateAutoExport();
            AccessRequestResult arr = (currentPresent == pciOC.MaxAllowed) ? AccessRequestResult.ACCESS_ALLOWED_WAS_FULL :
                (currentNumber == pciOC.MaxAllowed) ? AccessRequestResult.ACCESS_ALLOWED_NOW_FULL :
                AccessRequestResult.ACCESS_DENIED_ERROR;
            SetParkingFullLights(arr, pciOC.ParkingIdx,
                pciOC.DepartmentId, 0);
        }

        /// <summary>
        /// Invoked from webClientHandling
        /// </summary>
        public BackEndInitializeAnswer GetBackendInitializeMessage(int webUserId, string uuid, int seq)
        {
            // Builds the initial answer for a web client directly, without the event queue, from
            // settings, server queries, the client's rights and the floor plans.
            CompanyInfo companyInfo = new CompanyInfo()
            {
                text = m_settings.ServiceToken(),
                logo = String.IsNullOrEmpty(m_settings.CertificateName()) ? null : m_settings.CertificateName(),
            };
            BackEndInitializePayLoad beipl = new BackEndInitializePayLoad()
            {
                appName = m_settings.ServerAddress(),
                companyInfo = companyInfo,
                pinLength = m_net2.GetTotalUserCount(),
                hasAlarm = m_net2.HasAlarmAcus(),
                hasAntiPassback = m_net2.IsParkingEnabled(),
                hasLockdown = false,
                parkings = m_webClientRightsHandler.GetParkingsByUserId(webUserId),
                userFields = m_net2.GetUserCustomFields(),
                tickerBox = null,
                reporting = null,
                floorPlans = m_floorPlanHandler?.FloorPlans
            };
            // Ticker box, report list and ANPR devices are added only with a Pro or Ultimate
            // licence; otherwise they stay null.
            if (HasProOrUltimateLicence)
            {
                beipl.tickerBox = new TickerBox_t(m_settings.ConnectTimeoutSeconds());
                beipl.reporting = GetReporting();
                // The image right is checked against the Zalleren user linked to the web user.
                int zallerenUserId = m_net2.ReadCounterValue(webUserId);
                if (m_webClientRightsHandler.UserHasShowLicencePlateImagesRight(webUserId, zallerenUserId))
                {
                    // GetAnprDevices returns null when there is no camera handler, so anprDevices
                    // can stay null even when the right is granted.
                    beipl.anprDevices = GetAnprDevices();
                }
            }

            BackEndInitializeAnswer initMessage = new BackEndInitializeAnswer(seq)
            {
                payLoad = beipl
            };
            return initMessage;
        }

        private List<AnprDevice> GetAnprDevices()
        {
            return m_anprCameraHandler?.GetAnprDevices();
        }

        /// <summary>
        /// Describes eight reports, ids 1 to 8, added in the order 1, 2, 3, 4, 5, 7, 6, 8, each
        /// named in four languages. Pairs of CSV and PDF share a name: 1/2 occupation, 3/4
        /// duration, 7/6 ticker box events. Reports 5 and 8 are CSV only. Ids 1 and 2 take a time
        /// selection, and the rest take a time period.
        /// </summary>
        private Reporting GetReporting()
        {
            Reporting reporting = new Reporting()
            {
                parkingDetails = true
            };
            ReportDescription rd1 = new ReportDescription();
            rd1.id = 1;
            rd1.name.en = LanguageHandling.ParkingOcupation("en");
            rd1.name.nl = LanguageHandling.ParkingOcupation("nl");
            rd1.name.fr = LanguageHandling.ParkingOcupation("fr");
            rd1.name.de = LanguageHandling.ParkingOcupation("de");
            rd1.type = "csv";
            rd1.parameters.Add(new ReportParkingMultiSelectionType(false));
            rd1.parameters.Add(new ReportDepartmentMultiSelectionType(true));
            rd1.parameters.Add(new ReportTimeSelectionType());
            reporting.reports.Add(rd1);

            ReportDescription rd2 = new ReportDescription();
            rd2.id = 2;
            rd2.name.en = LanguageHandling.ParkingOcupation("en");
            rd2.name.nl = LanguageHandling.ParkingOcupation("nl");
            rd2.name.fr = LanguageHandling.ParkingOcupation("fr");
            rd2.name.de = LanguageHandling.ParkingOcupation("de");
            rd2.type = "pdf";
            rd2.parameters.Add(new ReportParkingMultiSelectionType(false));
            rd2.parameters.Add(new ReportDepartmentMultiSelectionType(true));
            rd2.parameters.Add(new ReportTimeSelectionType());
            reporting.reports.Add(rd2);

            ReportDescription rd3 = new ReportDescription();
            rd3.id = 3;
            rd3.name.en = LanguageHandling.ParkingDuration("en");
            rd3.name.fr = LanguageHandling.ParkingDuration("fr");
            rd3.name.de = LanguageHandling.ParkingDuration("de");
            rd3.name.nl = LanguageHandling.ParkingDuration("nl");
            rd3.type = "csv";
            rd3.parameters.Add(new ReportParkingMultiSelectionType(false));
            rd3.parameters.Add(new ReportDepartmentMultiSelectionType(true));
            rd3.parameters.Add(new ReportTimePeriodSelectionType());
            reporting.reports.Add(rd3);

            ReportDescription rd4 = new ReportDescription();
            rd4.id = 4;
            rd4.name.en = LanguageHandling.ParkingDuration("en");
            rd4.name.fr = LanguageHandling.ParkingDuration("fr");
            rd4.name.de = LanguageHandling.ParkingDuration("de");
            rd4.name.nl = LanguageHandling.ParkingDuration("nl");
            rd4.type = "pdf";
            rd4.parameters.Add(new ReportParkingMultiSelectionType(false));
            rd4.parameters.Add(new ReportDepartmentMultiSelectionType(true));
            rd4.parameters.Add(new ReportTimePeriodSelectionType());
            reporting.reports.Add(rd4);


            ReportDescription rd5 = new ReportDescription();
            rd5.id = 5;
            rd5.name.en = LanguageHandling.UserEvents("en");
            rd5.name.fr = LanguageHandling.UserEvents("fr");
            rd5.name.de = LanguageHandling.UserEvents("de");
            rd5.name.nl = LanguageHandling.UserEvents("nl");
            rd5.type = "csv";
            rd5.parameters.Add(new ReportUserMultiSelectionType(false));
            rd5.parameters.Add(new ReportTimePeriodSelectionType());
            reporting.reports.Add(rd5);


            ReportDescription rd7 = new ReportDescription();
            rd7.id = 7;
            rd7.name.en = LanguageHandling.TickerBoxEvents("en");
            rd7.name.fr = LanguageHandling.TickerBoxEvents("fr");
            rd7.name.de = LanguageHandling.TickerBoxEvents("de");
            rd7.name.nl = LanguageHandling.TickerBoxEvents("nl");
            rd7.type = "csv";
            rd7.parameters.Add(new ReportTimePeriodSelectionType());
            reporting.reports.Add(rd7);

            ReportDescription rd6 = new ReportDescription();
            rd6.id = 6;
            rd6.name.en = LanguageHandling.TickerBoxEvents("en");
            rd6.name.fr = LanguageHandling.TickerBoxEvents("fr");
            rd6.name.de = LanguageHandling.TickerBoxEvents("de");
            rd6.name.nl = LanguageHandling.TickerBoxEvents("nl");
            rd6.type = "pdf";
            rd6.parameters.Add(new ReportTimePeriodSelectionType());
            reporting.reports.Add(rd6);

            ReportDescription rd8 = new ReportDescription();
            rd8.id = 8;
            rd8.name.en = LanguageHandling.ParkingPresence("en");
            rd8.name.fr = LanguageHandling.ParkingPresence("fr");
            rd8.name.de = LanguageHandling.ParkingPresence("de");
            rd8.name.nl = LanguageHandling.ParkingPresence("nl");
            rd8.parameters.Add(new ReportParkingMultiSelectionType(false));
            rd8.parameters.Add(new ReportDepartmentMultiSelectionType(true));
            rd8.parameters.Add(new ReportTimePeriodSelectionType());
            rd8.type = "csv";
            reporting.reports.Add(rd8);

            return reporting;
        }

        /// <summary>
        /// Releases only the local database and the web client handler. The other handlers are
        /// stopped in CustomStop.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                m_localParkingDB?.Dispose();
                m_webClientHandler?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
