/*
 * Keeps the live barrier state of every floor-plan widget in step with its access control unit and
 * pushes each change to clients through the Broadcaster delegate. Init fills the floor-plan list
 * from the widget cache, seeds each widget from its door status, re-applies saved hold-open
 * settings and then starts a worker thread that polls all door statuses once a second. Public
 * calls from other threads, the worker loop and the one-shot close timers all change widget state
 * under m_lock. For widgets whose StateIsSimulated is set, opened and closed are derived here from
 * commands, timers and the relay's energized flag instead of being read from the door sensors.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Timers;
using LorvaTro.DAO;
using System.Threading;
using Net2Base.DAO;
using App.Configuration;
using B;


namespace LorvaTro.Logic
{
    public class FloorPlanHandling
    {
        private static readonly ILog m_logger = LogManager.GetLogger("FPH");
        /// <summary>
        /// Guards widget states, m_lstACUsOpenForAccess and m_dictPersistentAcuInfo across the
        /// caller threads, the worker thread and the timer callbacks.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// Serials of simulated barriers inside their timed open-for-access window; while listed,
        /// an energized-off reading does not close the widget.
        /// </summary>
        private List<int> m_lstACUsOpenForAccess = new List<int>();
        private IDoorStatusQueries m_net2;
        /// <summary>
        /// Hold-open settings keyed by ACU serial; loaded in InitStatePersistentACUs and saved
        /// again whenever HandleHoldOpenState changes or touches an entry.
        /// </summary>
        private Dictionary<int, PersistentAcuInfo> m_dictPersistentAcuInfo;
        private string m_widgetBaseFolder;
        /// <summary>
        /// Length of the simulated open-for-access window; for example 5 s from the constructor
        /// becomes 5000 ms.
        /// </summary>
        private int m_openSimulationTimeInMs;
        private Thread m_mainThread;
        /// <summary>
        /// Set to true by the worker thread when it starts, and set to false by Stop or after a
        /// fatal worker exception.
        /// </summary>
        private volatile bool m_running;
        /// <summary>
        /// While true the worker skips polling until m_net2.IsReady() succeeds; set from outside or
        /// after any polling exception.
        /// </summary>
        private volatile bool m_waitForNet2;

        public delegate void ClientBroadcaster(int serial, State state);

        /// <summary>
        /// Before Init has started the worker, and after the worker has ended, this reports true.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return !m_running;
            }
        }

        /// <summary>
        /// Returns the shared list itself under a brief lock, so Init fills m_floorPlans in place
        /// through it.
        /// </summary>
        public List<FloorPlan> FloorPlans
        {
            get
            {
                return GetFloorPlans();
            }
        }

        public ClientBroadcaster Broadcaster { get; set; }

        private List<FloorPlan> m_floorPlans = new List<FloorPlan>();

        /// <summary>
        /// The worker thread is only created here; Init starts it.
        /// </summary>
        public FloorPlanHandling(IDoorStatusQueries net2, string widgetBaseFolder, FloorPlanHandling.ClientBroadcaster bc, int openSimulationTimeInSec)
        {
            this.m_net2 = net2;
            this.m_widgetBaseFolder = widgetBaseFolder;
            this.Broadcaster = bc;
            this.m_openSimulationTimeInMs = 1000 * openSimulationTimeInSec;
            this.m_mainThread = new Thread(MainFloorPlanHandlingLoop);
        }

        /// <summary>
        /// Returns false, without starting the worker, if the cache read fails or any ACU has no
        /// door status. The order matters: widgets must exist before their states are seeded, and
        /// hold-open settings are applied on top of the seeded states before polling begins.
        /// </summary>
        public bool Init()
        {
            if (FloorPlanUtils.ReadWidgetCacheInformation(FloorPlans, m_widgetBaseFolder))
            {
                if (!SetInitialWidgetStates())
                {
                    return false;
                }
                InitStatePersistentACUs();
                m_mainThread.Start();
                // Gives the worker time to set m_running, whose value Init returns as its result.
                Thread.Sleep(50);
            }
            else
            {
                m_logger.Error("** Could not initialize the floor plans. **");
            }
            return m_running;
        }

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_logger.InfoFormat("m_waitForNet2 is set to {0} by an external source", waitForNet2);
            m_waitForNet2 = waitForNet2;
        }

        /// <summary>
        /// The loop sees m_running as false only after its current sleep, so Join can wait up to 1
        /// s, or 5 s after an exception.
        /// </summary>
        public void Stop()
        {
            m_logger.InfoFormat("Start of Stop(), thread state: {0}", m_mainThread.ThreadState);
            if (m_mainThread.ThreadState == ThreadState.Running || m_mainThread.ThreadState == ThreadState.WaitSleepJoin || m_mainThread.ThreadState == ThreadState.Suspended)
            {
                m_running = false;
                m_logger.Info("Waiting for the Floorplan handler thread to finish.");
                m_mainThread.Join();
            }
            m_logger.Info("Floorplan handler thread is joined.");
        }

        /// <summary>
        /// Adds one MonitoredACU per distinct widget serial; because Find searches the list being
        /// filled, a serial used on several floor plans is added once, and entries already in lstMA
        /// are kept as they are.
        /// </summary>
        public void AddControllableBarrierACUs(List<MonitoredACU> lstMA)
        {
            lock (m_lock)
            {
                foreach (FloorPlan fp in FloorPlans)
                {
                    foreach (Widget w in fp.widgets)
                    {
                        if (w.Serial == -1)
                        {
                            m_logger.WarnFormat("Widget id:'{0}' is not an ACU serial", w.attributes.id);
                            continue;
                        }
                        if (lstMA.Find(x => x.Serial == w.Serial) == null) // Don't add already existing ACUs
                        {
                            MonitoredACU ma = new MonitoredACU();
                            ma.Serial = w.Serial;
                            ma.IsParkingAccessACU = w.attributes.isParkingAcu;
                            lstMA.Add(ma);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records whether the inside or outside detection loop of the widget's barrier is occupied
        /// and broadcasts at once; unknown serials are ignored.
        /// </summary>
        public void UpdateWidgetLoopState(int serial, bool isInsideLoop, bool loopIsOccupied)
        {
            lock (m_lock)
            {
                Widget widget = GetWidgetBySerial(serial);
                if (widget != null)
                {
                    int loopNr = isInsideLoop ? widget.InsideLoopIndex : widget.OutsideLoopIndex;
                    widget.state.loops[loopNr] = loopIsOccupied;
                    BroadcastWidgetBarrierState(widget);
                }
            }
        }

        /// <summary>
        /// Only stores the flag; the next poll copies it into the door status, where it becomes
        /// error bit 32 or 64, and broadcasts the changed error value.
        /// </summary>
        public void SetWidgetIOBoardError(int serial, bool inError, bool isZallerenIoBoard)
        {
            m_logger.Info(string.Format("WidgetIOError serial: {0}, isError: {1}, IsZalleren board: {2}", serial, inError, isZallerenIoBoard));

            lock (m_lock)
            {
                Widget widget = GetWidgetBySerial(serial);
                if (widget != null)
                {
                    if (isZallerenIoBoard)
                    {
                        widget.HasZallerenIOBoardProblem = inError;
                    }
                    else
                    {
                        widget.HasICPConModuleProblem = inError;
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point that ignores real-sensor widgets and barriers already held open, so a
        /// timed opening never overrides a hold-open.
        /// </summary>
        public void MarkBarrierAsOpenForAccess(int serial)
        {
            lock (m_lock)
            {
                Widget widget = GetWidgetBySerial(serial);
                if (widget != null)
                {
                    if (widget.StateIsSimulated && widget.state.heldOpen == false)
                    {
                        MarkBarrierAsOpenForAccess(widget);
                    }
                }
            }
        }

        private List<FloorPlan> GetFloorPlans()
        {
            lock (m_lock)
            {
                return this.m_floorPlans;
            }
        }

        /// <summary>
        /// Opens a simulated barrier for one window: it broadcasts opened, lists the serial so
        /// energized-off readings are ignored, and arms a close timer. Each call starts its own
        /// timer, so the earliest pending timer closes the barrier.
        /// </summary>
        private void MarkBarrierAsOpenForAccess(Widget widget)
        {
            if (widget.StateIsSimulated)
            {
                m_logger.DebugFormat("ACU: {0} is marked as 'open for access'.", widget.Serial);
                widget.state.closed = false;
                widget.state.opened = true;
                BroadcastWidgetBarrierState(widget);

                if (!m_lstACUsOpenForAccess.Contains(widget.Serial))
                {
                    m_lstACUsOpenForAccess.Add(widget.Serial);
                }

                StartCloseBarrierTimer(widget);
            }
        }

        /// <summary>
        /// heldOpen is set for every widget, but opened and closed are forced only for simulated
        /// ones, because real ones get those flags from their door status on each poll.
        /// </summary>
        private void MarkBarrierAsHoldOpen(Widget widget)
        {
            widget.state.heldOpen = true;

            if (widget.StateIsSimulated)
            {
                m_logger.DebugFormat("ACU: {0} is marked as 'hold open'", widget.Serial);
                widget.state.opened = true;
                widget.state.closed = false;
            }

            BroadcastWidgetBarrierState(widget);
        }

        /// <summary>
        /// Runs on a timer thread, hence the lock. The serial always leaves the open-for-access
        /// list, but the barrier closes only if it is simulated and has not been switched to
        /// hold-open during the window.
        /// </summary>
        private void MarkBarrierAsClosedIfSimulated(Widget widget)
        {
            lock (m_lock)
            {
                if (m_lstACUsOpenForAccess.Contains(widget.Serial))
                {
                    m_logger.DebugFormat("ACU: {0} is removed from the list of ACU being  'open for access'", widget.Serial);
                    m_lstACUsOpenForAccess.Remove(widget.Serial);
                }

                if (widget.StateIsSimulated && !widget.state.heldOpen)
                {
                    m_logger.DebugFormat("ACU: {0} is now marked as 'closed'", widget.Serial);
                    MarkBarrierAsClosed(widget);
                }
            }
        }

        /// <summary>
        /// Resets all four flags and broadcasts; ControlACU uses it for function 0 on any widget,
        /// simulated or not.
        /// </summary>
        private void MarkBarrierAsClosed(Widget widget)
        {
            widget.state.opened = false;
            widget.state.closed = true;
            widget.state.heldOpen = false;
            widget.state.energized = false;

            Broadcaster(widget.Serial, widget.state);
        }

        private void StartCloseBarrierTimer(Widget widget)
        {
            m_logger.DebugFormat("ACU: {0} is marked as 'open for access' for: {1} mSec", widget.Serial, m_openSimulationTimeInMs);
            // AutoReset is false, so the timer fires once and its callback runs on a thread-pool
            // thread.
            System.Timers.Timer timer = new System.Timers.Timer(m_openSimulationTimeInMs);
            timer.AutoReset = false;
            timer.Elapsed += new ElapsedEventHandler((s, e) => { MarkBarrierAsClosedIfSimulated(widget); });
            timer.Start();
        }

        private void BroadcastWidgetBarrierState(Widget widget)
        {
            Broadcaster(widget.Serial, widget.state);
        }

        /// <summary>
        /// The main loop that will handle the barrier states...
        /// </summary>
        private void MainFloorPlanHandlingLoop()
        {
            m_logger.Debug("Floorplan worker thread started..");
            try
            {
                // Counts consecutive failed iterations; any iteration that finishes resets it to
                // zero.
                int nrSequentialExceptions = 0;
                m_running = true;
                while (m_running)
                {
                    try
                    {
                        if (!WaitForNet2())
                        {
                            GetAndCheckAllACUInfo();
                        }
                        Thread.Sleep(1000);
                        nrSequentialExceptions = 0;
                    }
                    catch (Exception e)
                    {
                        // Forces the next iterations to wait until IsReady succeeds before polling
                        // again.
                        m_waitForNet2 = true;
                        m_logger.ErrorFormat("MainFloorPlan exception: '{0}'.", e.Message);
                        Thread.Sleep(5000);

                        // The check comes before the increment, so the fifth exception in a row
                        // ends the thread. Each failure adds a 5 s pause, so this takes about 25
                        // s. After that the handler reports HasErrors only through m_running,
                        // which is cleared when the thread ends.
                        if (nrSequentialExceptions > 3)
                        {
                            throw;
                        }
                        nrSequentialExceptions++;
                    }
                }
            }
            catch (Exception e)
            {
                // Clearing m_running makes HasErrors report true from here on.
                m_running = false;
                m_logger.FatalFormat("A fatal FPH Exception encountered {0}\n{1}.", e.Message, e);
                ApplicationMessenger.Show("Fatal Parking_R2 application error", string.Format("Floorplan handling thread encountered a fatal exception!\n{0}\nThe application must be restarted!", e.Message));
            }
        }

        /// <summary>
        /// Checks IsReady at most once per call and returns true while polling must still be
        /// skipped.
        /// </summary>
        private bool WaitForNet2()
        {
            if (m_waitForNet2)
            {
                if (m_net2.IsReady())
                {
                    m_logger.Info("m_waitForNet2 is set to false, the connection seems to be OK");
                    m_waitForNet2 = false;
                }
            }
            return m_waitForNet2;
        }

        /// <summary>
        /// Polls every widget's door status under m_lock and merges it into the widget state,
        /// broadcasting each widget at most once per poll. Errors are always taken over. Simulated
        /// non-parking widgets follow the relay's energized flag, simulated parking widgets get
        /// only errors, and real widgets take opened and closed directly; heldOpen and loop states
        /// are never changed here.
        /// </summary>
        private void GetAndCheckAllACUInfo()
        {
            // Logging only; it decides nothing and changes no state.
            void LogStateChange(Widget w, State newState)
            {
                if (w.state.errors != newState.errors)
                {
                    m_logger.DebugFormat("LogStateChange() => Errors changed from: {0} to {1} for ACU: {2}", w.state.errors, newState.errors, w.Serial);
                }

                if (!w.StateIsSimulated)
                {
                    m_logger.DebugFormat("LogStateChange() => Non simulated ACU: {0}, new 'opened state': [{1}], new 'closed state': [{2}], (ignored energized: {3} state)",
                                        w.Serial, newState.opened ? "OPENED" : "not opened", newState.closed ? "CLOSED" : "not closed", newState.energized ? "active" : "idle");
                }
                else
                {
                    if (!w.attributes.isParkingAcu && w.state.energized != newState.energized)
                    {
                        if (newState.energized == false && m_lstACUsOpenForAccess.Contains(w.Serial))
                        {
                            m_logger.InfoFormat("LogStateChange() => Simulated ACU: {0} energize 'off state' ignored for ACU because it is giving access.", w.Serial);
                        }
                        else
                        {
                            m_logger.DebugFormat("LogStateChange() => Simlated ACU: {0} new (energized) state: [{1}]", w.Serial, newState.energized ? "ACTIVE" : "IDLE");
                        }
                    }
                }
            }

            lock (this.m_lock)
            {
                foreach (FloorPlan fp in FloorPlans)
                {
                    foreach (Widget widget in fp.widgets)
                    {
                        DoorStatus doorStatus = m_net2.GetDoorStatus(widget.Serial);
                        if (doorStatus == null)
                        {
                            // Thrown inside the loop's try, so it counts as a failed iteration and
                            // sets m_waitForNet2.
                            throw new Exception($"Could not fetch the door status for ACU: {widget.Serial}.");
                        }

                        // Copying the flags kept from SetWidgetIOBoardError lets
                        // GetAcuStatusAsErrors include them in the error value.
                        doorStatus.HasZallerenIOBoardProblem = widget.HasZallerenIOBoardProblem;
                        doorStatus.HasICPConModuleProblem = widget.HasICPConModuleProblem;

                        State stateIn = GetStateByDoorStatus(doorStatus);
                        bool broadcast = false;
                        if (!stateIn.OpenCloseEnergizedAndErrorStateEquals(widget.state))
                        {
                            LogStateChange(widget, stateIn);
                        }

                        if (widget.state.errors != stateIn.errors)
                        {
                            widget.state.errors = stateIn.errors;
                            broadcast = true;
                        }

                        if (widget.StateIsSimulated)
                        {
                            if (!widget.attributes.isParkingAcu)
                            {
                                // The ACU has has normaly a energized state, even if not applicable for the Parking GUI display
                                if (widget.state.energized != stateIn.energized)
                                {
                                    widget.state.energized = stateIn.energized;
                                    if (stateIn.energized)
                                    {
                                        widget.state.opened = true;
                                        widget.state.closed = false;
                                        broadcast = true;
                                        m_logger.DebugFormat("Widget set [opened] due to the energized state for ACU: {0}", widget.Serial);
                                    }
                                    else
                                    {
                                        // A timed opening keeps the barrier shown as open even
                                        // though the relay has dropped; the close timer closes it
                                        // later.
                                        if (m_lstACUsOpenForAccess.Contains(widget.Serial))
                                        {
                                            m_logger.InfoFormat("Ignoring energize 'off state' for serial: {0} as the ACU is open for access", widget.Serial);
                                        }
                                        else
                                        {
                                            widget.state.opened = false;
                                            widget.state.closed = true;
                                            broadcast = true;
                                            m_logger.DebugFormat("Widget set [closed] due to the (non) energized state for ACU: {0}", widget.Serial);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (widget.state.opened != stateIn.opened || widget.state.closed != stateIn.closed)
                            {
                                widget.state.opened = stateIn.opened;
                                widget.state.closed = stateIn.closed;
                                broadcast = true;
                                m_logger.DebugFormat("Widget 'opened' state set to: [{0}] and the 'closed' state to [{1}] due to the actual state of ACU: {2}",
                                                     stateIn.opened ? "OPENED" : "NOT opened", stateIn.closed ? "CLOSED" : "NOT closed", widget.Serial);
                            }
                        }

                        if (broadcast)
                        {
                            Broadcaster(widget.Serial, widget.state);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores saved hold-open settings at startup: each entry sends function 2 (hold open) or
        /// 0 (close) on its stored relay, and the matching widget's flags are set to agree. Runs
        /// before the worker starts, so no lock is taken.
        /// </summary>
        private void InitStatePersistentACUs()
        {
            void ControlBarrier(int serial, PersistentAcuInfo pai)
            {
                int ctrlFunc = pai.IsHoldOpen ? 2 : 0;
                int relay = pai.RelayNr;
                Widget widget = GetWidgetBySerial(serial);
                if (widget != null)
                {
                    widget.state.opened = pai.IsHoldOpen;
                    widget.state.closed = !pai.IsHoldOpen;
                    widget.state.heldOpen = pai.IsHoldOpen;
                }
                // The command is sent even when no widget has this serial.
                m_net2.SetPeripheralCounter(serial, relay, ctrlFunc);
            }

            m_dictPersistentAcuInfo = m_net2.LoadPersistentAcuInfo();
            foreach (KeyValuePair<int, PersistentAcuInfo> pair in m_dictPersistentAcuInfo)
            {
                ControlBarrier(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Returns the first match, searching floor plans in list order, or null. All other callers
        /// hold m_lock.
        /// </summary>
        private Widget GetWidgetBySerial(int serial)
        {
            Widget retVal = null;
            foreach (FloorPlan fp in FloorPlans)
            {
                retVal = fp.widgets.Find(x => x.Serial == serial);
                if (retVal != null)
                {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Function 2 holds the barrier open, 0 closes it, and any other value opens it for access.
        /// The command goes to the ACU first, then persistence and local state follow. For example,
        /// function 1 on a barrier already held open keeps it held open and persisted, while
        /// function 0 closes it and drops its saved entry.
        /// </summary>
        public void ControlACU(int serial, int function)
        {
            lock (m_lock)
            {
                Widget w = GetWidgetBySerial(serial);
                if (w == null)
                {
                    m_logger.WarnFormat("No widget assigned to ACU: {0}", serial);
                    return;
                }

                if (!w.attributes.allowControl)
                {
                    m_logger.WarnFormat("ACU {0} is NOT controllable!", serial);
                    return;
                }

                // Parking ACUs are switched on relay 1, all others on relay 0.
                int relay = w.attributes.isParkingAcu ? 1 : 0;
                m_logger.DebugFormat("Controlling ACU: {0} relay: {1}, function: [{2}]", serial, relay, function == 2 ? "hold door open" : function == 0 ? "close door" : "open for access");
                m_net2.SetPeripheralCounter(serial, relay, function);

                bool isHoldOpen = (function == 2) || (w.state.heldOpen && function == 1);
                bool isOpenForAccess = function == 2 || function == 1;

                HandleHoldOpenState(serial, isHoldOpen, relay);

                if (isHoldOpen)
                {
                    MarkBarrierAsHoldOpen(w);
                }
                else if (isOpenForAccess)
                {
                    MarkBarrierAsOpenForAccess(w);
                }
                else
                {
                    MarkBarrierAsClosed(w);
                }
            }
        }

        /// <summary>
        /// An existing entry is time-stamped and then kept if hold-open still applies, or removed
        /// if not. A missing entry is created only for hold-open. The dictionary is saved whenever
        /// an entry existed or was created. For example, function 2 on serial 12 adds {relay 0,
        /// hold open} and saves it, and a later function 0 removes it and saves again.
        /// </summary>
        private void HandleHoldOpenState(int serial, bool isHoldOpen, int relay)
        {
            PersistentAcuInfo acuInfo = null;
            if (m_dictPersistentAcuInfo.ContainsKey(serial))
            {
                acuInfo = m_dictPersistentAcuInfo[serial];
                acuInfo.UpdateLastChange();
            }
            else
            {
                if (isHoldOpen)
                {
                    acuInfo = new PersistentAcuInfo();
                    acuInfo.IsHoldOpen = true;
                    acuInfo.RelayNr = relay;
                    m_dictPersistentAcuInfo.Add(serial, acuInfo);
                }
            }

            if (acuInfo != null)
            {
                if (!isHoldOpen)
                {
                    m_logger.DebugFormat("ACU: {0} is no longer persistently marked as 'Hold Open'", serial);
                    m_dictPersistentAcuInfo.Remove(serial);
                }
                else
                {
                    m_logger.DebugFormat("ACU '{0}' is persistently marked as 'Hold Open'", serial);
                }
                m_net2.SavePersistentAcuInfo(m_dictPersistentAcuInfo);
            }
        }

        /// <summary>
        /// Packs the ACU's problems into bit flags; for example, a failed PSU plus an unreachable
        /// ACU gives 2 + 16 = 18, and no problems gives 0.
        /// </summary>
        private int GetAcuStatusAsErrors(Net2Base.DAO.DoorStatus ds)
        {
            int intRetVal = 0;
            if (ds.IntruderAlarmIsSet) intRetVal = 1;
            if (!ds.PSUIsOk) intRetVal += 2;
            if (!ds.TamperStatusGood) intRetVal += 4;
            if (ds.AlarmIsTripped) intRetVal += 8;
            if (!ds.IsACUAccessible) intRetVal += 16;
            if (ds.HasZallerenIOBoardProblem) intRetVal += 32;
            if (ds.HasICPConModuleProblem) intRetVal += 64;
            return intRetVal;
        }

        private void SetStateByDoorStatus(Net2Base.DAO.DoorStatus ds, State state)
        {
            // When the status is unknown, opened and closed are both false.
            state.closed = ds.DoorIsClosed && ds.IsStatusKnown;
            state.opened = ds.DoorIsOpen && ds.IsStatusKnown;
            state.energized = ds.DoorRelayIsEnergized;
            state.errors = GetAcuStatusAsErrors(ds);
        }

        private State GetStateByDoorStatus(Net2Base.DAO.DoorStatus ds)
        {
            State state = new State();
            SetStateByDoorStatus(ds, state);
            return state;
        }

        /// <summary>
        /// Replaces each widget's state object with one built from its door status. It stops at the
        /// first ACU without status, so widgets checked earlier keep their new states. Simulated
        /// widgets start opened exactly when their relay is energized.
        /// </summary>
        private bool SetInitialWidgetStates()
        {
            foreach (FloorPlan fp in FloorPlans)
            {
                foreach (Widget widget in fp.widgets)
                {
                    DoorStatus doorStatus = m_net2.GetDoorStatus(widget.Serial);
                    if (doorStatus == null)
                    {
                        m_logger.ErrorFormat("**No information found about ACU: '{0}'.", widget.Serial);
                        return false;
                    }
                    widget.state = GetStateByDoorStatus(doorStatus);

                    if (widget.StateIsSimulated)
                    {
                        widget.state.closed = !widget.state.energized;
                        widget.state.opened = widget.state.energized;
                    }
                }
            }
            return true;
        }

    }
}
