using LorvaTro.DAO;
using log4net;
using System;
using System.Collections.Generic;
using System.Threading;
using App.Configuration;
using App.Contracts;
using A;
using B;
using Exporters;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Implements the ZALLEREN I/O functionality
    /// </summary>
    internal class ZallerenIOHandling
    {
        //===============================================================
        // Member variables
        //---------------------------------------------------------------
        /// <summary>The incoming events queue</summary>
        private EventQueue<QueuedEvent> m_eventQueue;

        /// <summary>The Net2R2 concentrator object</summary>
        private IUserLifecycle m_net2;

        /// <summary>Measures if we are running or not</summary>
        volatile private bool m_running;

        /// <summary>Measure to stop checking for I/O board states when waiting for Net2</summary>
        volatile private bool m_waitForNet2;

        /// <summary>The System.Threading.Thread object we are running on</summary>
        private Thread m_mainThread;

        /// <summary>Plugin handler</summary>
        private PluginHandler m_pluginHandler;

        /// <summary>Object used for locking</summary>
        private object m_lock = new object();

        /// <summary>Holds al I/O boards of type AccessIOBoard</summary>
        private List<AccessIOBoard>[] m_lstAccessIOBoardsArr;

        /// <summary>Holds al I/O boards of type AccessIOBoard</summary>
        private List<LoopIOBoard>[] m_lstLoopIOBoardsArr;

        /// <summary>
        /// The dictionary that defines what output index on what net2 boards
        /// must be energized or de-energized when parking full is detected for a certain departmentId
        /// holds the following 3 values:<br/>
        /// - The ioboard's MAC Address<br/>
        /// - The index of the IO Board for doordepartment (i.e.: [0-7])<br/>
        /// - Output index for parking full boardId, ON/OFF -> true, false<br/>
        /// </summary>
        private Dictionary<int, Dictionary<int, IOBoardInfo>>
            m_dictParkingDictDepIOBoards;

        /// <summary>All net2 I/O boards</summary>
        private List<AcuEntry> m_lstAllIOBoards;

        /// <summary>The index of the currently active access I/O board list</summary>
        private int m_currAccessIOBoardListIdx;

        /// <summary>The index of the currently active loop I/O board list</summary>
        private int m_currLoopIOBoardListIdx;

        /// <summary>Log4net logger object</summary>
        private static readonly ILog m_logger = LogManager.GetLogger("PIOH");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">The Net2 settings</param>
        /// <param name="net2R2">The Net2R2 concentrator object</param>
        /// <param name="pluginHandler">The plugin handler</param>
        /// <param name="eventQueue">The incoming events queue</param>
        public ZallerenIOHandling(ParkingR2Settings settings, IUserLifecycle net2R2,
            PluginHandler pluginHandler,
            EventQueue<QueuedEvent> eventQueue)
        {
            // The constructor's order matters: the board list must be loaded before any Read*
            // call, because each one matches configured MAC addresses against m_lstAllIOBoards.
            m_net2 = net2R2;
            m_pluginHandler = pluginHandler;
            m_eventQueue = eventQueue;

            m_lstAllIOBoards = m_net2.GetAllAcus();
            // The thread is only created here. MainLoop does not run until Start() is called.
            m_mainThread = new Thread(MainLoop);

            // Read zalleren I/O closeDoorRequest info
            ReadZallerenOpenDoorRequestIOBoardInfo(settings);

            // Read parking_full I/O Settings settings (must be done after reading access I/O board info)
            ReadParkingFullIOSettings(settings);

            // Read zalleren loop info
            ReadZallerenLoopIOBoardInfo(settings);

            // This loads the configuration of every ACU once, before Start(). MainLoop loads it
            // again in ReadInitialIOBoardsInputStates.
            ReadInitialOutputStates(); // (for ALL I/O boards)
        }

        /// <summary>
        /// Sets a busy waiting flag
        /// </summary>
        /// <param name="waitForNet2"></param>
        public void SetWaitForNet2(bool waitForNet2)
        {
            m_logger.InfoFormat("m_waitForNet2 is set to {0} by an external source", waitForNet2);
            // While true, MainLoop keeps running but skips all polling, so no edges are detected.
            // Input changes that happen meanwhile are judged against the stale previous buffer
            // once polling resumes.
            m_waitForNet2 = waitForNet2;
        }

        /// <summary>
        /// Starts the I/O board monitoring
        /// </summary>
        public void Start()
        {
            m_mainThread.Start();
        }

        /// <summary>
        /// Stops the I/O board monitoring
        /// </summary>
        public void Stop()
        {
            m_logger.InfoFormat("Start of Stop(), thread state: {0}", m_mainThread.ThreadState);

            // The join happens only if the thread is in one of these states. For a thread that was
            // never started (Unstarted), Stop just logs and returns without touching m_running.
            if (m_mainThread.ThreadState == ThreadState.Running ||
                m_mainThread.ThreadState == ThreadState.WaitSleepJoin ||
                m_mainThread.ThreadState == ThreadState.Suspended)
            {
                // Stop the main loop
                m_running = false;

                m_logger.Info("Waiting for the IO Board monitoring thread to finish.");

                // Wait until finished
                m_mainThread.Join();
            }

            m_logger.Info("IO Board monitoring thread joined");
        }

        /// <summary>
        /// Sends an event with the initial loop information
        /// Must be called after the plugin handler has been set up with
        /// the event handler plugins!
        /// </summary>
        public void QueueInitialLoopInfo()
        {
            try
            {
                lock (m_lock)
                {
                    // This reads whichever buffer the current index points at, without calling
                    // LoadAcuState, so it reports the state last loaded into that buffer.
                    int curListIdx = m_currLoopIOBoardListIdx;

                    // Both buffers are cloned from list [0] and never resized, so [0].Count is
                    // also the count of the current buffer.
                    for (int loopBoardIdx = 0;
                         loopBoardIdx < m_lstLoopIOBoardsArr[0].Count;
                         loopBoardIdx++)
                    {
                        LoopIOBoard loopIOBoard = m_lstLoopIOBoardsArr[curListIdx][loopBoardIdx];
                        // Boards with ConnectedACU 0 are skipped here, the same way
                        // CheckAllLoopIOBoardStates refuses to report them.
                        if (loopIOBoard.ConnectedACU != 0)
                        {
                            int index = loopIOBoard.CoilIndex;
                            var isCarDetected = loopIOBoard.GetInput(index);
                            m_logger.DebugFormat(
                                "Initial {0} signal detected LoopIoBoard: '{1}', MAC: '{2}' idx: {3}.",
                                isCarDetected ? "HIGH" : "LOW", loopIOBoard.FriendlyName,
                                loopIOBoard.DetectedMacAddress, index);
                            // A report is queued for every connected loop whether HIGH or LOW, so
                            // consumers get a full starting picture rather than only changes.
                            ScheduleReport loopEvt = new ScheduleReport(loopIOBoard.ConnectedACU, isCarDetected,
                                loopIOBoard.IsInsideLoop);
                            m_eventQueue.Enqueue(loopEvt);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.ErrorFormat("Failed to get the initial Loop stati. Error: {0}", e);
            }
        }

        /// <summary>
        /// Determines the IO power state  belonging to a serial in the loop
        /// </summary>
        /// <param name="serial">IO Board MAC address</param>
        /// <param name="isEntrance">True if it is the entrance, false if exit.</param>
        /// <returns></returns>
        public bool IsLoopOccupied(int serial, bool isEntrance)
        {
            // Entrance requests are matched to outside loops (IsInsideLoop false) and exit
            // requests to inside loops, hence the != comparison.
            lock (m_lock)
            {
                // Find the I/O board power state
                LoopIOBoard loopIOBoard = m_lstLoopIOBoardsArr[m_currLoopIOBoardListIdx].Find(
                    x => x.ConnectedACU == serial && x.IsInsideLoop != isEntrance);
                if (loopIOBoard != null)
                {
                    var state = loopIOBoard.GetInput(loopIOBoard.CoilIndex);
                    m_logger.DebugFormat("I/O [{0}]-Loop: '{1}' with MAC: {2} and coil index: {3} is: '{4}' for ACU: {5}.",
                        isEntrance ? "Outside" : "Inside",
                        loopIOBoard.FriendlyName, loopIOBoard.DetectedMacAddress,
                        loopIOBoard.CoilIndex, state ? "occupied" : "NOT occupied", serial);
                    return state;
                }
                // If no loop board is configured for this ACU and direction, the loop is reported
                // as occupied. Callers should use HandlesLoopOccupied to tell this apart from a
                // real detection.
                return true;
            }
        }

        /// <summary>
        /// Gets a flag that indicates wether the given ACU has loop detection
        /// </summary>
        /// <param name="serial">ACU serial</param>
        /// <param name="isEntrance">Flag that indicates whether it is the entrance or the exit status we're interested in</param>
        /// <returns></returns>
        public bool HandlesLoopOccupied(int serial, bool isEntrance)
        {
            lock (m_lock)
            {
                var loopIOBoard = m_lstLoopIOBoardsArr[m_currLoopIOBoardListIdx]
                    .Find(x => x.ConnectedACU == serial && x.IsInsideLoop != isEntrance);
                // This uses the same match rule as IsLoopOccupied, so true here means
                // IsLoopOccupied reads a real input.
                return loopIOBoard != null;
            }
        }

        /// <summary>
        /// Sets the Net2R2 I/O lamps state to Low
        /// </summary>
        /// <param name="parkingIdx">the parking number (0, 1 or 2)</param>
        /// <param name="departmentId">The departmentID on which the parking is full</param>
        /// <param name="acuSerial">The serial number of the DHS</param>
        public bool SetParkingFullOutputLow(int parkingIdx, int departmentId, int acuSerial)
        {
            lock (m_lock)
            {
                // The lookup order decides which lamp is switched. A key of 0 wins over
                // -acuSerial, which wins over departmentId, and only the first match is switched.
                if (m_dictParkingDictDepIOBoards.ContainsKey(parkingIdx))
                {
                    if (m_dictParkingDictDepIOBoards[parkingIdx].ContainsKey(0))
                    {
                        // Parking is managed over the door DHS
                        return SetParkingFullOutput(parkingIdx, 0, false);
                    }

                    // The ACU serial is negated so it cannot collide with a department id key in
                    // the same inner dictionary.
                    if (m_dictParkingDictDepIOBoards[parkingIdx].ContainsKey(-acuSerial))
                    {
                        // Parking is managed over the loop DHS
                        return SetParkingFullOutput(parkingIdx, -acuSerial, false);
                    }

                    // Must switch all outputs that are relevant for the given departmentId
                    return SetParkingFullOutput(parkingIdx, departmentId, false);
                }

                // False means no lamp is configured for this parking index and nothing was
                // switched.
                return false;
            }
        }

        /// <summary>
        /// Sets the output state to high
        /// </summary>
        /// <param name="parkingIdx">the parking number (0, 1 or 2)</param>
        /// <param name="departmentId">The departmentID  for which the parking is full</param>
        /// <param name="acuSerial">The serial number of the DHS</param>
        public bool SetParkingFullOutputHigh(int parkingIdx, int departmentId, int acuSerial)
        {
            lock (m_lock)
            {
                // This mirrors SetParkingFullOutputLow with the same key precedence. Keep the two
                // methods in step.
                if (m_dictParkingDictDepIOBoards.ContainsKey(parkingIdx))
                {
                    if (m_dictParkingDictDepIOBoards[parkingIdx].ContainsKey(0))
                    {
                        // Parking is managed over the door DHS
                        return SetParkingFullOutput(parkingIdx, 0, true);
                    }

                    if (m_dictParkingDictDepIOBoards[parkingIdx].ContainsKey(-acuSerial))
                    {
                        // Parking is managed over the loop DHS
                        return SetParkingFullOutput(parkingIdx, -acuSerial, true);
                    }

                    // Must switch all outputs that are relevant for the given departmentId
                    return SetParkingFullOutput(parkingIdx, departmentId, true);
                }

                return false;
            }
        }

        //=======================================================================
        /// <summary>
        /// Sets the Net2R2 I/O lamps state
        /// </summary>
        /// <param name="parkingIdx">the parking number (0, 1 or 2)</param>
        /// <param name="index">DepartmentId for which the lamp must be switched, or 0 if it is a loop or -ACU serial number if it is at a door</param>
        /// <param name="high">True to set the I/O lamp to HIGH false to set it to low</param>
        /// <returns>true if managed ok, false otherwise</returns>
        private bool SetParkingFullOutput(int parkingIdx, int index, bool high)
        {
            // The caller has already checked the parking index. The inner key may still be missing
            // (for example a departmentId with no lamp), and then this returns false without
            // switching anything.
            if (m_dictParkingDictDepIOBoards.ContainsKey(parkingIdx) &&
                m_dictParkingDictDepIOBoards[parkingIdx].ContainsKey(index)
            )
            {
                int outputIndex = m_dictParkingDictDepIOBoards[parkingIdx][index].OutputIndex;
                var ioBoard = m_dictParkingDictDepIOBoards[parkingIdx][index].IOBoard;
                // The local board copy is updated first, then the same state is pushed through
                // Net2.
                ioBoard.SetOutput(outputIndex, high);
                m_net2.SetAcuFlag(ioBoard, outputIndex, high);

                m_logger.DebugFormat(
                    "Full lamp switched: '{0}' for parking: {1} index (departmentId/acu): {2} IO board name: '{3}', MAC: '{4}' and index: {5}.",
                    high ? "ON" : "OFF", parkingIdx, index,
                    ioBoard.FriendlyName, ioBoard.DetectedMacAddress, outputIndex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Main loop for I/O monitoring thread
        /// </summary>
        private void MainLoop()
        {
            try
            {
                m_logger.Info("IOBoardMonitoring thread running.");

                m_running = true;
                // This counts consecutive failing passes only. Any pass that completes, including
                // one that merely sleeps, resets it to 0.
                var failureCount = 0;

                // Get the current states of al the I/O boards
                ReadInitialIOBoardsInputStates();

                while (m_running)
                {
                    try
                    {
                        if (!m_waitForNet2)
                        {
                            // Check al IOBoard input states
                            CheckAllIOBoardsInputStates();
                            CheckAllLoopIOBoardStates();
                        }

                        // The poll period is 500 ms, so an input pulse shorter than about half a
                        // second may be missed entirely.
                        Thread.Sleep(500);
                        failureCount = 0;
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("Caught an exception in the IO Handler main loop: " + e.Message);
                        // After an exception, polling is suspended until SetWaitForNet2(false) is
                        // called. Passes then only sleep and succeed, so failureCount returns to
                        // 0.
                        m_waitForNet2 = true;
                        failureCount++;
                        // The fourth consecutive failure rethrows, which ends the thread through
                        // the outer catch. Monitoring stops for good until the application
                        // restarts.
                        if (failureCount > 3)
                            throw;
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.FatalFormat("A fatal IOH Exception encountered {0}\n{1}.", e.Message, e);

                // Warn administrator!
                ApplicationMessenger.Show(
                    "Fatal Parking_R2 application error",
                    string.Format("I/O handling thread encountered a fatal exception!\n{0}\nThe application must be restarted!", e.Message));
            }
        }

        #region Helper functions

        /// <summary>
        /// Reads the initial I/O board input state
        /// of all loop and Access IO Boards
        /// </summary>
        private void ReadInitialIOBoardsInputStates()
        {
            lock (m_lock)
            {
                // Both buffers of each board kind are loaded, so the first comparison in the main
                // loop does not see every active input as a fresh edge.
                ReadInitialOutputStates();
                ReadInitialAccessIOBoardsInputStates();
                ReadInitialLoopIOBoardsInputStates();
            }
        }

        /// <summary>
        /// Reads the initial output states 
        /// of all Access IO Boards
        /// </summary>
        private void ReadInitialOutputStates()
        {
            foreach (AcuEntry ioBoard in m_lstAllIOBoards)
            {
                m_net2.LoadAcuConfiguration(ioBoard);
            }
        }

        /// <summary>
        /// Reads the initial input states 
        /// of all Access IO Boards
        /// </summary>
        private void ReadInitialAccessIOBoardsInputStates()
        {
            for (int i = 0; i < m_lstAccessIOBoardsArr.Length; i++)
            {
                foreach (AccessIOBoard accessIoBoard in m_lstAccessIOBoardsArr[i])
                {
                    m_net2.LoadAcuState(accessIoBoard);
                }
            }
        }

        /// <summary>
        /// Reads the initial input states 
        /// of all Loop IO Boards
        /// </summary>
        private void ReadInitialLoopIOBoardsInputStates()
        {
            for (int i = 0; i < m_lstLoopIOBoardsArr.Length; i++)
            {
                foreach (LoopIOBoard loopIoBoard in m_lstLoopIOBoardsArr[i])
                {
                    m_net2.LoadAcuState(loopIoBoard);
                }
            }
        }

        /// <summary>
        /// Checks the I/O board states
        /// Detects request to open door
        /// </summary>
        private void CheckAllIOBoardsInputStates()
        {
            lock (m_lock)
            {
                int curListIdx = m_currAccessIOBoardListIdx;
                // Index 0 and 1 form a double buffer. One buffer is reloaded each pass and
                // compared with the other, which still holds the previous pass.
                int prevIdx = (m_currAccessIOBoardListIdx == 0) ? 1 : 0;

                for (int boardIdx = 0; boardIdx < m_lstAccessIOBoardsArr[0].Count; boardIdx++)
                {
                    AccessIOBoard currIOBoardList = m_lstAccessIOBoardsArr[curListIdx][boardIdx];
                    AccessIOBoard prevIOBoardList = m_lstAccessIOBoardsArr[prevIdx][boardIdx];

                    // Get the new state of the iO board
                    m_net2.LoadAcuState(currIOBoardList);

                    for (int ioIdx = 0; ioIdx < currIOBoardList.NrOfInputs; ioIdx++)
                    {
                        // Taken together, this is a rising edge (previous LOW, now HIGH) on an
                        // input that has a controller assigned. Falling edges and unassigned
                        // inputs are ignored.
                        if ((currIOBoardList.GetInput(ioIdx) != prevIOBoardList.GetInput(ioIdx))
                            && (currIOBoardList.ControllerAtIndex(ioIdx) != 0)
                            && (currIOBoardList.GetInput(ioIdx))
                            && (!prevIOBoardList.GetInput(ioIdx))
                            )
                        {
                            // A LOW->HIGH signal represents the request to open the door
                            m_logger.DebugFormat(
                                "Low-->High signal detected AccessIoBoard: '{0}', MAC: '{1}' idx: {2}.",
                                currIOBoardList.FriendlyName, currIOBoardList.DetectedMacAddress, ioIdx);

                            // The event carries the controller, department and direction
                            // configured for this specific input index, not for the board as a
                            // whole.
                            TimeRecordKey rtoe = new TimeRecordKey(
                                                                currIOBoardList.ControllerAtIndex(ioIdx),
                                                                currIOBoardList.DepartmentAtIndex(ioIdx),
                                                                currIOBoardList.IsEntranceAtIndex(ioIdx)
                                                             );
                            m_eventQueue.Enqueue(rtoe);
                        }
                    }
                }

                // switch lists
                m_currAccessIOBoardListIdx = (m_currAccessIOBoardListIdx == 0) ? 1 : 0;
            }
        }

        /// <summary>
        /// Checks the I/O board states
        /// Detects loop changes
        /// </summary>
        private void CheckAllLoopIOBoardStates()
        {
            lock (m_lock)
            {
                var curListIdx = m_currLoopIOBoardListIdx;
                var prevIdx = (m_currLoopIOBoardListIdx == 0) ? 1 : 0;

                // Each loop board entry stands for one coil, so only CoilIndex is compared. Other
                // inputs on the same board are ignored here.
                for (int boardIdx = 0; boardIdx < m_lstLoopIOBoardsArr[0].Count; boardIdx++)
                {
                    LoopIOBoard currIOBoardList = m_lstLoopIOBoardsArr[curListIdx][boardIdx];
                    LoopIOBoard prevIOBoardList = m_lstLoopIOBoardsArr[prevIdx][boardIdx];

                    // Get the new state of the iO board
                    m_net2.LoadAcuState(currIOBoardList);

                    // Only handle first I/O from board
                    var coilIndex = currIOBoardList.CoilIndex;

                    // Test if input has been changed
                    if (currIOBoardList.GetInput(coilIndex) != prevIOBoardList.GetInput(coilIndex))
                    {
                        // The change is still consumed by the buffer swap, so a board with ACU 0
                        // will not report this transition again later.
                        if (currIOBoardList.ConnectedACU == 0)
                        {
                            m_logger.WarnFormat("An unexpected serial (0) found for IO board: '{0}' , MAC: '{1}' and coilIndex: {2}.", 
                                currIOBoardList.FriendlyName, currIOBoardList.DetectedMacAddress, coilIndex);
                        }
                        else
                        {
                            var carDetected = true;
                            // Unlike door requests, both edges are reported. HIGH means a car is
                            // present, and a falling edge sends carDetected false.
                            if (currIOBoardList.GetInput(coilIndex) && !prevIOBoardList.GetInput(coilIndex))
                            {
                                // A LOW->HIGH signal represents detection of a car
                                m_logger.DebugFormat("Low-->High signal detected LoopIoBoard: '{0}', MAC: '{1}' at coil index: {2}.",
                                    currIOBoardList.FriendlyName, currIOBoardList.DetectedMacAddress, coilIndex);
                            }
                            else
                            {
                                m_logger.DebugFormat("High-->low signal detected LoopIoBoard: '{0}', MAC: '{1}' at coil index: {2}.",
                                    currIOBoardList.FriendlyName, currIOBoardList.DetectedMacAddress, coilIndex);
                                carDetected = false;
                            }

                            ScheduleReport loopEvt = new ScheduleReport(currIOBoardList.ConnectedACU, carDetected, currIOBoardList.IsInsideLoop);
                            m_eventQueue.Enqueue(loopEvt);
                        }
                    }
                }

                // switch lists
                m_currLoopIOBoardListIdx = (m_currLoopIOBoardListIdx == 0) ? 1 : 0;
            }
        }
        /// <summary>
        /// Reads the Full Net2 board information
        /// </summary>
        /// <param name="settings">The settings object</param>
        private void ReadParkingFullIOSettings(ParkingR2Settings settings)
        {
            // The board list is fetched again here, replacing the list read at the start of the
            // constructor.
            m_lstAllIOBoards = m_net2.GetAllAcus();
            m_dictParkingDictDepIOBoards = new Dictionary<int, Dictionary<int, IOBoardInfo>>();
            var fullParkingIndexKeys = settings.NotificationSettings();
            foreach (var currFullParkingIndexDict in fullParkingIndexKeys)
            {
                // The key is split on underscores. Field 1 is the parking index, field 2 the board
                // MAC and field 3 the board index, so a MAC containing '_' breaks the parse. A
                // non-numeric field throws and aborts construction.
                string[] parts = currFullParkingIndexDict.Key.Split('_');
                int parkingIdx = Int32.Parse(parts[1]);
                string boardMacAddress = parts[2];
                int boardIdx = Int32.Parse(parts[3]);
                // The setting's value becomes the inner dictionary key, which the setters look up
                // as 0, -acuSerial or a departmentId. The same value twice for one parking throws
                // on Add.
                int boardOutputIdx = Int32.Parse(currFullParkingIndexDict.Value);

                AcuEntry ioBoard = GetIOBoardByMacAddress(boardMacAddress);
                if (ioBoard != null)
                {
                    Dictionary<int, IOBoardInfo> dictDepIOBoards;
                    if (m_dictParkingDictDepIOBoards.ContainsKey(parkingIdx))
                    {
                        dictDepIOBoards = m_dictParkingDictDepIOBoards[parkingIdx];
                    }
                    else
                    {
                        dictDepIOBoards = new Dictionary<int, IOBoardInfo>();
                        m_dictParkingDictDepIOBoards.Add(parkingIdx, dictDepIOBoards);
                    }

                    dictDepIOBoards.Add(boardOutputIdx, new IOBoardInfo(ioBoard, boardIdx, 0));
                }
                else
                {
                    // Entries for unknown boards are skipped after logging, so their lamps
                    // silently stay unmanaged.
                    m_logger.WarnFormat("No IOBoard found for MAC address: '{0}'.", boardMacAddress);
                }
            }
        }

        /// <summary>
        /// Gets an IOBoard by it's Mac address
        /// </summary>
        /// <param name="boardMacAddress">The address to look for</param>
        /// <returns>the IOBoard, null if not found</returns>
        private AcuEntry GetIOBoardByMacAddress(string boardMacAddress)
        {
            for (int i = 0; i < m_lstAllIOBoards.Count; i++)
            {
                // MAC addresses are compared case-insensitively throughout this class.
                if (m_lstAllIOBoards[i].DetectedMacAddress.Equals(boardMacAddress, StringComparison.OrdinalIgnoreCase))
                {
                    return m_lstAllIOBoards[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the ZALLEREN doorRequest I/O settings
        /// </summary>
        /// <param name="settings">The settings object</param>
        private void ReadZallerenOpenDoorRequestIOBoardInfo(ParkingR2Settings settings)
        {
            m_lstAccessIOBoardsArr = new List<AccessIOBoard>[2];
            m_lstAccessIOBoardsArr[0] = new List<AccessIOBoard>();
            m_lstAccessIOBoardsArr[1] = new List<AccessIOBoard>();
            m_currAccessIOBoardListIdx = 0;
            var dict = settings.DisplaySettings();
            foreach (var currIndexDict in dict)
            {
                // The key fields are department id, MAC, board index, detect input index,
                // direction ("IN" means entrance, matched case-sensitively) and reader id. The
                // value is the ACU serial.
                string[] parts = currIndexDict.Key.Split('_');
                int departmentId = Int32.Parse(parts[1]);
                string boardMacAddress = parts[2];
                int boardIdx = Int32.Parse(parts[3]);
                int detectIdx = Int32.Parse(parts[4]);
                bool isEntrance = parts[5].Equals("IN");
                int readerId = Int32.Parse(parts[6]);
                int acu = Int32.Parse(currIndexDict.Value);

                foreach (AcuEntry ioBoard in m_lstAllIOBoards)
                {
                    if (ioBoard.DetectedMacAddress.Equals(boardMacAddress, StringComparison.OrdinalIgnoreCase))
                    {
                        AccessIOBoard dcABoard = null;
                        // Only one AccessIOBoard exists per MAC. Further settings for the same
                        // board add input mappings to it through SetIOAccessInfo instead of adding
                        // another board.
                        foreach (AccessIOBoard dABoard in m_lstAccessIOBoardsArr[0])
                        {
                            if (dABoard.DetectedMacAddress.Equals(boardMacAddress, StringComparison.OrdinalIgnoreCase))
                            {
                                dcABoard = dABoard;
                                break;
                            }
                        }
                        if (dcABoard == null)
                        {
                            AccessIOBoard dABoard = new AccessIOBoard();
                            dABoard.CopyFromNet2IOBoard(ioBoard);
                            m_lstAccessIOBoardsArr[0].Add(dABoard);
                            dcABoard = dABoard;
                        }

                        dcABoard.SetIOAccessInfo(departmentId, boardIdx, acu, readerId, detectIdx,
                            isEntrance);

                    }
                }
            }

            // Copy to i/o list[1]
            CloneAccessIOBoard(m_lstAccessIOBoardsArr[0], m_lstAccessIOBoardsArr[1]);
        }

        /// <summary>
        /// Reads ZALLEREN loop I/O board info
        /// </summary>
        /// <param name="settings">The settings object</param>
        private void ReadZallerenLoopIOBoardInfo(ParkingR2Settings settings)
        {
            var dict = settings.SecuritySettings();
            m_lstLoopIOBoardsArr = new List<LoopIOBoard>[2];
            m_lstLoopIOBoardsArr[0] = new List<LoopIOBoard>();
            m_lstLoopIOBoardsArr[1] = new List<LoopIOBoard>();

            foreach (var currIndexDict in dict)
            {
                // The key fields are MAC, reader id, direction ("IN" marks the inside loop) and
                // coil index. The value is the ACU serial.
                string[] parts = currIndexDict.Key.Split('_');
                string boardMacAddress = parts[1];
                int readerId = Int32.Parse(parts[2]);
                string direction = parts[3];
                int coilIndex = Int32.Parse(parts[4]);
                int acu = Int32.Parse(currIndexDict.Value);
                
                foreach (AcuEntry ioBoard in m_lstAllIOBoards)
                {
                    if (ioBoard.DetectedMacAddress.Equals(boardMacAddress, StringComparison.OrdinalIgnoreCase))
                    {
                        // Unlike access boards, each setting creates its own LoopIOBoard, so one
                        // physical board can appear several times with different coils.
                        LoopIOBoard loopIOBoard = new LoopIOBoard();
                        loopIOBoard.CopyFromNet2IOBoard(ioBoard);
                        loopIOBoard.CoilIndex = coilIndex;
                        loopIOBoard.ConnectedACU = acu;
                        loopIOBoard.ReaderId = readerId;
                        loopIOBoard.IsInsideLoop = direction.Equals("IN");
                        m_lstLoopIOBoardsArr[0].Add(loopIOBoard);
                    }
                }
            }

            // The clone keeps the order and count equal, which the index-by-index comparison in
            // CheckAllLoopIOBoardStates relies on.
            CloneLoopIOBoard(m_lstLoopIOBoardsArr[0], m_lstLoopIOBoardsArr[1]);
        }

        /// <summary>
        /// Creates a cloned collection of loop I/O boards
        /// </summary>
        /// <param name="lstIOBoardSrc">The source list</param>
        /// <param name="lstLoopIOBoardTgt">The target list</param>
        private void CloneLoopIOBoard(List<LoopIOBoard> lstIOBoardSrc,
            List<LoopIOBoard> lstLoopIOBoardTgt)
        {
            foreach (LoopIOBoard loopIOBoard in lstIOBoardSrc)
            {
                LoopIOBoard clonedLoopIOBoard = new LoopIOBoard();
                clonedLoopIOBoard.CopyFromLoopIOBoard(loopIOBoard);
                lstLoopIOBoardTgt.Add(clonedLoopIOBoard);
            }
        }

        /// <summary>
        /// Creates a cloned collection of Access I/O boards
        /// </summary>
        /// <param name="lstSourceBoards">Source Net2 panel I/O board list</param>
        /// <param name="lstTargetBoards">Target Net2 panel I/O board list</param>
        private void CloneAccessIOBoard(List<AccessIOBoard> lstSourceBoards,
            List<AccessIOBoard> lstTargetBoards)
        {
            foreach (AccessIOBoard accessIOBoard in lstSourceBoards)
            {
                AccessIOBoard clonedAccessIOBoard = new AccessIOBoard();
                clonedAccessIOBoard.CopyFromAccessIOBoard(accessIOBoard);
                lstTargetBoards.Add(clonedAccessIOBoard);
            }
        }
        #endregion
    }
}
