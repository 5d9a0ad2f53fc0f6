/*
 * Builds a list of entries from three settings dictionaries. Each entry ties a coil on a Modbus
 * I/O board to one use: loop status reader, open-door request reader or full-lamp setter. Lookups
 * and board events are then served against that list. The constructor parses each settings key,
 * reuses one ModbusIoBoard per board id and port, and subscribes to that board's coil and
 * connection events once; Start connects the boards and Stop disconnects them. Coil changes become
 * queued loop or open-door events, and connection changes are re-raised through
 * OnIcpconConnectionError and queued with the board's ACU.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using LorvaTro.DAO;
using App.Configuration;
using B;
using App.Contracts;
using Exporters;
using Modbus.Icpcon;

namespace LorvaTro.Logic
{
    public class ICPConIOHandling
    {
        /// <summary>
        /// One entry per configured coil use; a board serving several coils or uses appears in
        /// several entries, all holding the same ModbusIoBoard instance.
        /// </summary>
        private readonly List<ICPConModuleInfo> m_lstICPConModuleInfo;
        private EventQueue<QueuedEvent> m_eventQueue;
        private PluginHandler m_pluginHandler;
        /// <summary>
        /// Written through SetWaitForNet2 and read in the coil callback; while true, every coil
        /// change is logged and then dropped.
        /// </summary>
        private volatile bool m_waitForNet2;
        /// <summary>
        /// Minimum number of seconds between two accepted open-door rising edges on the same entry.
        /// </summary>
        private int m_holdOffTime;

        private static readonly ILog m_logger = LogManager.GetLogger("IcpIOH");

        public event ConnectionChangedHandler OnIcpconConnectionError;

        /// <summary>
        /// Guards m_lstICPConModuleInfo and each entry's LastRisingEdgeTime, which both board
        /// callbacks and public calls touch.
        /// </summary>
        private object m_lock = new object();

        public ICPConIOHandling (ParkingR2Settings settings, PluginHandler pluginHandler, EventQueue<QueuedEvent> eventQueue)
        {
            m_lstICPConModuleInfo = new List<ICPConModuleInfo>();
            m_eventQueue = eventQueue;
            m_pluginHandler = pluginHandler;

            // Keyed by "boardId_port", for example id X at port 502 gives "X_502"; it is shared by
            // the three reads, so a board named in more than one settings group is created and
            // subscribed only once.
            Dictionary<string, ModbusIoBoard> dictIcpConByIpAddress = new Dictionary<string, ModbusIoBoard>();

            // Without this setting nothing is read: the list stays empty, Start and Stop do
            // nothing, the lamp setters and HandlesLoopOccupied return false, and IsLoopOccupied
            // returns true.
            if (settings.AntiPassbackExit())
            {
                // Loop entries are read first, so their module type decides the coil counts of any
                // board they share with the other groups; a malformed key or an unknown module
                // type throws out of the constructor, since the reads catch nothing.
                ReadICPConLoopIOBoardInfo(settings, dictIcpConByIpAddress);
                ReadICPConOpenDoorRequestIOBoardInfo(settings, dictIcpConByIpAddress);
                ReadICPConLampIOBoardInfo(settings, dictIcpConByIpAddress);
            }
            m_holdOffTime = settings.RelayOpenSeconds();
        }

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_logger.InfoFormat("m_waitForNet2 is set to {0} by an external source", waitForNet2);
            m_waitForNet2 = waitForNet2;
        }

        public void Start()
        {
            lock (m_lock)
            {
                // Boards already reporting IsConnected are skipped; a board listed under several
                // entries is checked once per entry.
                foreach (ICPConModuleInfo icpConModInfo in m_lstICPConModuleInfo)
                {
                    if (!icpConModInfo.IcpConModule.IsConnected)
                    {
                        icpConModInfo.IcpConModule.Connect();
                    }
                }
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                foreach (ICPConModuleInfo icpConModInfo in m_lstICPConModuleInfo)
                {
                    // There is no connection check here, so a board listed under several entries
                    // gets Disconnect called once per entry.
                    icpConModInfo.IcpConModule.Disconnect();
                }
            }
        }

        public void QueueInitialLoopInfo()
        {
            // The try encloses the whole loop, so an exception from one board stops the remaining
            // entries from being queued and is only logged.
            try
            {
                lock (m_lock)
                {
                    foreach (ICPConModuleInfo icpConModInfo in m_lstICPConModuleInfo)
                    {
                        if (icpConModInfo.DeploymentKind == ModuleDeployment.AS_LOOP_STATUS_READER)
                        {
                            int coilIndex = icpConModInfo.CoilIndex;
                            // A board that is not polling reports the loop as free here, whereas
                            // IsLoopOccupied reports it as occupied in the same case.
                            bool coilState = (icpConModInfo.IcpConModule.IsPolling ? icpConModInfo.IcpConModule.GetInput(coilIndex) : false);
                            // ToInside for loop entries comes from the "OUT" test in
                            // ReadICPConLoopIOBoardInfo; the entry flag is its negation, the same
                            // mapping HandleICPConCoilStateChange uses.
                            bool isEntry = (!icpConModInfo.ToInside);
                            ScheduleReport loopEvent = new ScheduleReport(icpConModInfo.ACU, coilState, isEntry);
                            m_eventQueue.Enqueue(loopEvent);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                m_logger.ErrorFormat("Failed to get the initial Loop stati. Error: {0}", err);
            }
        }

        /// <summary>
        /// Switches the matched lamp coil off and returns true; it returns false when no lamp entry
        /// matches or the entry's board is not polling, so the caller can try another handler.
        /// </summary>
        public bool SetParkingFullOutputLow(int parkingIdx, int departmentId, int acuSerial, bool isGlobalFullLamp)
        {
            lock (m_lock)
            {
                ICPConModuleInfo moduleInfo = null;
                if (isGlobalFullLamp)
                {
                    // A global lamp is first looked for among entries on this parking that are
                    // tied either to no department and no ACU, or to this ACU; for example,
                    // parkingIdx 1 and acuSerial 1234 match an entry built from the lamp setting
                    // value -1234 on parking 1.
                    moduleInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ParkingIndex == parkingIdx && ((x.DepartmentId == 0 && x.ACU == 0) || x.ACU == acuSerial) && x.DeploymentKind == ModuleDeployment.AS_LAMP_SETTER);
                }
                if (moduleInfo == null)
                {
                    // Fallback, and the only lookup for department lamps: the first lamp entry
                    // with this parking and department.
                    moduleInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ParkingIndex == parkingIdx && x.DepartmentId == departmentId && x.DeploymentKind == ModuleDeployment.AS_LAMP_SETTER);
                }
                // A board that is found but not polling counts as not handled, so false is
                // returned.
                if (moduleInfo != null && moduleInfo.IcpConModule.IsPolling == true)
                {
                    int coilIndex = moduleInfo.CoilIndex;
                    string globalOrDept = (isGlobalFullLamp ? "global" : "per department");
                    m_logger.Debug(string.Format("Switching the '{0}' full lamp OFF for parkingIdx: {1}, coilIndex: {2} and departmentId: {3}", globalOrDept, parkingIdx, coilIndex, departmentId));
                    moduleInfo.IcpConModule.SwitchOff(coilIndex);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same two-step lookup and polling rule as SetParkingFullOutputLow, but switches the coil
        /// on.
        /// </summary>
        public bool SetParkingFullOutputHigh(int parkingIdx, int departmentId, int acuSerial, bool isGlobalFullLamp)
        {
            lock (m_lock)
            {
                ICPConModuleInfo moduleInfo = null;
                if (isGlobalFullLamp)
                {
                    moduleInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ParkingIndex == parkingIdx && ((x.DepartmentId == 0 && x.ACU == 0) || x.ACU == acuSerial) && x.DeploymentKind == ModuleDeployment.AS_LAMP_SETTER);
                }
                if (moduleInfo == null)
                {
                    moduleInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ParkingIndex == parkingIdx && x.DepartmentId == departmentId && x.DeploymentKind == ModuleDeployment.AS_LAMP_SETTER);
                }
                if (moduleInfo != null && moduleInfo.IcpConModule.IsPolling == true)
                {
                    int coilIndex = moduleInfo.CoilIndex;
                    string globalOrDept = (isGlobalFullLamp ? "global" : "per department");
                    m_logger.Debug(string.Format("Switching the '{0}' full lamp ON for parkingIdx: {1}, coilIndex: {2} and departmentId: {3}", globalOrDept, parkingIdx, coilIndex, departmentId));
                    moduleInfo.IcpConModule.SwitchOn(coilIndex);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tells the caller whether this handler can answer IsLoopOccupied: true only for a polling
        /// loop entry of this ACU and direction; a known but non-polling board is logged and yields
        /// false.
        /// </summary>
        public bool HandlesLoopOccupied(int serial, bool isEntrance)
        {
            lock (m_lock)
            {
                ICPConModuleInfo icpInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ACU == serial && x.ToInside == isEntrance && x.DeploymentKind == ModuleDeployment.AS_LOOP_STATUS_READER);
                if (icpInfo != null)
                {
                    if (icpInfo.IcpConModule.IsPolling == true)
                    {
                        return true;
                    }
                    else
                    {
                        m_logger.Error("ICPCon module at IP address: " + icpInfo.IcpConModule.HostName + " is NOT running.");
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the live input level of the loop coil; with no matching entry, or a board that
        /// is not polling, the loop is reported as occupied.
        /// </summary>
        public bool IsLoopOccupied(int serial, bool isEntrance)
        {
            lock (m_lock)
            {
                ICPConModuleInfo icpInfo = m_lstICPConModuleInfo.FirstOrDefault(x => x.ACU == serial && x.ToInside == isEntrance && x.DeploymentKind == ModuleDeployment.AS_LOOP_STATUS_READER);
                if (icpInfo == null)
                {
                    return true; // Can't detect.
                }
                int coilIndex = icpInfo.CoilIndex;
                bool coilState = (icpInfo.IcpConModule.IsPolling ? icpInfo.IcpConModule.GetInput(coilIndex) : true);
                return coilState;
            }
        }

        /// <summary>
        /// Lamp keys split on '_' as [1] module type, [2] parking index, [3] board id, [4] coil,
        /// [5] port, and part 0 is not read. The value is a department id, or a negated ACU serial
        /// for a global lamp.
        /// </summary>
        private void ReadICPConLampIOBoardInfo(ParkingR2Settings settings, Dictionary<string, ModbusIoBoard> dictIcpConByIpAddressAndPort)
        {
            Dictionary<string, string> dictionaryLampIO = settings.EntranceSettings();
            ModbusIoBoard icpconModule = null;
            foreach (KeyValuePair<string, string> icpConLamp in dictionaryLampIO)
            {
                string[] parts = icpConLamp.Key.Split('_');
                IcpconModuleTypes icpConType = (IcpconModuleTypes)int.Parse(parts[1]);
                int parkingIdx = int.Parse(parts[2]);
                string isEntrance = parts[3];
                int coilIdx = int.Parse(parts[4]);
                int portNum = int.Parse(parts[5]);
                int departmentId = int.Parse(icpConLamp.Value);

                string icpConId = string.Format("{0}_{1}", isEntrance, portNum);
                if (dictIcpConByIpAddressAndPort.ContainsKey(icpConId))
                {
                    icpconModule = dictIcpConByIpAddressAndPort[icpConId];
                }
                else
                {
                    int numInputCoils, numOutputCoils;
                    GetNumCoilsByType(icpConType, out numInputCoils, out numOutputCoils);
                    icpconModule = new ModbusIoBoard(isEntrance, numInputCoils, numOutputCoils, portNum);
                    // Subscribed only when the board is first created, so each event fires once
                    // per board no matter how many entries use it; the handlers then pick the
                    // entry by coil index or host name.
                    icpconModule.CoilChanged += new CoilChangedHandler(HandleICPConCoilStateChange);
                    icpconModule.ConnectionChanged += new ConnectionChangedHandler(HandleICPConError);
                    dictIcpConByIpAddressAndPort.Add(icpConId, icpconModule);
                }

                lock (m_lock)
                {
                    // Zero counts as a department, not as a global lamp.
                    if (departmentId >= 0)
                    {
                        // Department full lamp for a specific department.
                        m_lstICPConModuleInfo.Add(new ICPConModuleInfo(icpconModule, parkingIdx, departmentId, coilIdx, ModuleDeployment.AS_LAMP_SETTER));
                    }
                    else
                    {
                        // Global full lamp for a specific ACU.
                        m_lstICPConModuleInfo.Add(new ICPConModuleInfo(icpconModule, -departmentId, parkingIdx, 0, coilIdx, true, ModuleDeployment.AS_LAMP_SETTER));
                    }
                }
            }
        }

        /// <summary>
        /// Loop keys are [1] module type, [2] board id, [3] an integer that must parse but is not
        /// kept, [4] direction, [5] coil, [6] port; the value is the ACU serial.
        /// </summary>
        private void ReadICPConLoopIOBoardInfo(ParkingR2Settings settings, Dictionary<string, ModbusIoBoard> dictIcpConByIpAddressAndPort)
        {
            Dictionary<string, string> dictionaryLoopIO = settings.ShiftSettings();
            ModbusIoBoard icpconModule = null;
            foreach (KeyValuePair<string, string> icpConInfo in dictionaryLoopIO)
            {
                string[] parts = icpConInfo.Key.Split('_');
                IcpconModuleTypes icpConType = (IcpconModuleTypes)int.Parse(parts[1]);
                string isEntrance = parts[2];
                // The result is discarded, but a non-numeric part still throws here.
                int.Parse(parts[3]);
                // Only the exact, case-sensitive text "OUT" sets the flag; any other text leaves
                // it false.
                bool isEntrancePanel = "OUT".Equals(parts[4]);
                int coilIdx = int.Parse(parts[5]);
                int portNum = int.Parse(parts[6]);
                int serial = int.Parse(icpConInfo.Value);

                string icpConId = string.Format("{0}_{1}", isEntrance, portNum);
                if (dictIcpConByIpAddressAndPort.ContainsKey(icpConId))
                {
                    icpconModule = dictIcpConByIpAddressAndPort[icpConId];
                }
                else
                {
                    int numInputCoils, numOutputCoils;
                    GetNumCoilsByType(icpConType, out numInputCoils, out numOutputCoils);
                    icpconModule = new ModbusIoBoard(isEntrance, numInputCoils, numOutputCoils, portNum);
                    icpconModule.CoilChanged += new CoilChangedHandler(HandleICPConCoilStateChange);
                    icpconModule.ConnectionChanged += new ConnectionChangedHandler(HandleICPConError);

                    dictIcpConByIpAddressAndPort.Add(icpConId, icpconModule);
                }

                lock (m_lock)
                {
                    m_lstICPConModuleInfo.Add(new ICPConModuleInfo(icpconModule, serial, coilIdx, isEntrancePanel, ModuleDeployment.AS_LOOP_STATUS_READER));
                }
            }
        }

        /// <summary>
        /// Open-door keys are [1] module type, [2] parking index, [3] board id, [4] coil, [5]
        /// department, [6] direction, [7] an integer parsed and discarded, [8] port; the value is
        /// the ACU serial.
        /// </summary>
        private void ReadICPConOpenDoorRequestIOBoardInfo(ParkingR2Settings settings, Dictionary<string, ModbusIoBoard> dictIcpConByIpAddressAndPort)
        {
            Dictionary<string, string> dictionaryDoorRequestIO = settings.LprSettings();
            ModbusIoBoard icpconModule = null;
            foreach (KeyValuePair<string, string> icpConOpenDoor in dictionaryDoorRequestIO)
            {
                string[] parts = icpConOpenDoor.Key.Split('_');
                IcpconModuleTypes icpConType = (IcpconModuleTypes)int.Parse(parts[1]);
                int parkingIdx = int.Parse(parts[2]);
                string icpConId = parts[3];
                int coilIdx = int.Parse(parts[4]);
                int departmentId = int.Parse(parts[5]);
                // Only the exact text "IN" makes this an entrance, whereas the loop read tests for
                // "OUT".
                bool isEntrance = "IN".Equals(parts[6]);
                int.Parse(parts[7]);
                int portNum = int.Parse(parts[8]);
                int acuSer = int.Parse(icpConOpenDoor.Value);

                string icpId = string.Format("{0}_{1}", icpConId, portNum);
                if (dictIcpConByIpAddressAndPort.ContainsKey(icpId))
                {
                    icpconModule = dictIcpConByIpAddressAndPort[icpId];
                }
                else
                {
                    int numInputCoils, numOutputCoils;
                    GetNumCoilsByType(icpConType, out numInputCoils, out numOutputCoils);
                    icpconModule = new ModbusIoBoard(icpConId, numInputCoils, numOutputCoils, portNum);
                    icpconModule.CoilChanged += new CoilChangedHandler(HandleICPConCoilStateChange);
                    icpconModule.ConnectionChanged += new ConnectionChangedHandler(HandleICPConError);

                    dictIcpConByIpAddressAndPort.Add(icpId, icpconModule);
                }

                lock (m_lock)
                {
                    m_lstICPConModuleInfo.Add(new ICPConModuleInfo(icpconModule, acuSer, parkingIdx, departmentId, coilIdx, isEntrance, ModuleDeployment.AS_OPEN_DOOR_REQUEST_READER));
                }
            }
        }

        /// <summary>
        /// Callback for every subscribed board. It finds the entry by board reference and coil
        /// index and turns the edge into a queued event; only the first matching entry is used, and
        /// coils with no entry are ignored.
        /// </summary>
        private void HandleICPConCoilStateChange(object sender, int coilIdx, bool isHigh)
        {
            lock (m_lock)
            {
                ICPConModuleInfo moduleInfo = m_lstICPConModuleInfo.FirstOrDefault(x => (object)x.IcpConModule == sender && x.CoilIndex == coilIdx);
                if (moduleInfo != null)
                {
                    string highLow = isHigh ? "Low-->high" : "High-->low";
                    m_logger.Debug(string.Format("'{0}' signal detected at ICP controller with deploymentType: {1} with ", highLow, (int)moduleInfo.DeploymentKind) + string.Format("IP Address: '{0} and coil index: {1}.", moduleInfo.IcpConModule.HostName, coilIdx));
                    // The edge has already been logged, but it is now dropped for good; nothing
                    // replays it when the flag clears.
                    if (m_waitForNet2)
                    {
                        m_logger.Warn("Ignoring this event because the connection with Net2 seems to be broken!");
                        return;
                    }

                    switch (moduleInfo.DeploymentKind)
                    {
                        case ModuleDeployment.AS_LOOP_STATUS_READER:
                            // Loop readers queue both edges, carrying the level isHigh and the
                            // entry flag !ToInside.
                            ScheduleReport modEvent = new ScheduleReport(moduleInfo.ACU, isHigh, !moduleInfo.ToInside);
                            m_eventQueue.Enqueue(modEvent);
                            break;
                        case ModuleDeployment.AS_OPEN_DOOR_REQUEST_READER:
                            // Falling edges of an open-door input are ignored.
                            if (isHigh == true)
                            {
                                // The window runs from the last accepted rising edge, since
                                // ignored edges do not update LastRisingEdgeTime. With
                                // m_holdOffTime 5, edges at 0 s, 3 s and 6 s give accept, ignore
                                // (3 < 5), then accept (6 - 0 = 6).
                                TimeSpan ts = DateTime.Now - moduleInfo.LastRisingEdgeTime;
                                if (ts.TotalSeconds < m_holdOffTime)
                                {
                                    m_logger.Info(string.Format("Ignored remote I/O open request because it occured within the 'holdoff' time of: {0} seconds.", m_holdOffTime));
                                }
                                else
                                {
                                    moduleInfo.LastRisingEdgeTime = DateTime.Now;
                                    TimeRecordKey req = new TimeRecordKey(moduleInfo.ACU, moduleInfo.DepartmentId, moduleInfo.ToInside);
                                    m_eventQueue.Enqueue(req);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Connection callback for every board. It re-raises the change to subscribers first,
        /// outside the lock, then queues a report carrying the ACU of the first entry with the same
        /// host name and an ACU above zero.
        /// </summary>
        private void HandleICPConError(ModbusIoBoard sender, bool inError)
        {
            OnIcpconConnectionError?.Invoke(sender, inError);

            int acuSerial = -1; // -1 is not found!
            lock (m_lock)
            {
                foreach (ICPConModuleInfo icpInfo in m_lstICPConModuleInfo)
                {
                    // Matched by host name, not by board instance, so any entry whose board has
                    // the same name counts.
                    if (icpInfo.IcpConModule.HostName == sender.HostName && icpInfo.ACU > 0)
                    {
                        acuSerial = icpInfo.ACU;
                        break;
                    }
                }
            }

            // If no matching entry has an ACU above zero, nothing is queued and the change is only
            // logged.
            if (acuSerial > 0)
            {
                m_eventQueue.Enqueue(new ReportOptions(sender.HostName, acuSerial, false, inError));
            }
            else
            {
                m_logger.Info("**NO ACU found for ICPCon module at IP: " + sender.HostName);
            }
        }

        /// <summary>
        /// Looks up the input and output coil counts for a module type; an unknown type throws,
        /// which ends construction because the read methods do not catch it.
        /// </summary>
        private void GetNumCoilsByType(IcpconModuleTypes icpConType, out int numInputCoils, out int numOutputCoils)
        {
            IcpconDefs defs = new IcpconDefs();
            IcpconInfo info = defs.GetModuleInfoByType(icpConType);
            if (info == null)
            {
                throw new Exception(string.Format("IcpCon type: {0} is NOT defined.", icpConType));
            }

            numInputCoils = (int)info.CountIn;
            numOutputCoils = (int)info.CountOut;
        }
    }
}
