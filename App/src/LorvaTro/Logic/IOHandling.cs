/*
 * Combines the Zalleren and ICPCon handlers behind I_LoopHandling: lifecycle calls and the
 * wait-for-Net2 flag go to both, while lamp switching and loop queries stop at the first handler
 * that claims the request. It also owns two kinds of System.Timers.Timer. A lamp-off timer starts
 * after a global full lamp is switched on and later calls SetParkingFullOutputLow; a reconnect
 * timer starts for each ICPCon connection error and calls Connect on that board after 30 seconds.
 * Stop stops both handlers and every pending timer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using log4net;
using App.Contracts;
using B;
using App.Configuration;
namespace LorvaTro.Logic
{
    /// <summary>
    /// Front for both I/O back ends. The Zalleren handler is always asked first, and the ICPCon
    /// handler only when Zalleren declines.
    /// </summary>
    public class IOHandling : I_LoopHandling
    {
        private static readonly ILog m_logger = LogManager.GetLogger("IOH");

        /// <summary>
        /// Carries the arguments for the delayed SetParkingFullOutputLow call made when the timer
        /// elapses.
        /// </summary>
        private class SwitchLampOffTimer : Timer
        {
            public int parkingIndex;
            public int departmentId;
            public int acuSerial;
        }

        /// <summary>
        /// Carries the board that OnReconnectElapsed reconnects.
        /// </summary>
        private class ReconnectTimer : Timer
        {
            public ModbusIoBoard icpconModule;
        }

        private ZallerenIOHandling m_paxtionIoHandler;
        private ICPConIOHandling m_icpConIoHandler;
        private readonly int ICPConReconnectInterval = 30*1000; // 30 seconds
        /// <summary>
        /// While true, both lamp methods return before touching either handler; this includes the
        /// call made by an elapsed lamp-off timer, which then leaves the lamp on.
        /// </summary>
        private bool m_waitForNet2;
        /// <summary>
        /// Pending timers, kept so Stop can stop and unsubscribe them; each elapsed handler removes
        /// its own timer.
        /// </summary>
        private List<SwitchLampOffTimer> m_allSwitchLampOffTimers;
        private List<ReconnectTimer> m_allReconnectTimers;

        public IOHandling(ParkingR2Settings settings, IUserLifecycle net2R2, PluginHandler pluginHandler, EventQueue<QueuedEvent> eventQueue)
        {
            m_allSwitchLampOffTimers = new List<SwitchLampOffTimer>();
            m_allReconnectTimers = new List<ReconnectTimer>();

            m_paxtionIoHandler = new ZallerenIOHandling(settings, net2R2, pluginHandler, eventQueue);
            m_icpConIoHandler = new ICPConIOHandling(settings, pluginHandler, eventQueue);
            // ICPCon connection changes are what drive the reconnect timers.
            m_icpConIoHandler.OnIcpconConnectionError += HandleICPConConnectionError;
        }

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_waitForNet2 = waitForNet2;
            m_paxtionIoHandler.SetWaitForNet2(waitForNet2);
            m_icpConIoHandler.SetWaitForNet2(waitForNet2);
        }

        public void Start()
        {
            m_paxtionIoHandler.Start();
            m_icpConIoHandler.Start();
        }

        public void Stop()
        {
            m_paxtionIoHandler.Stop();
            m_icpConIoHandler.Stop();

            // Timers are taken from the front until the list is empty; each is removed before it
            // is stopped and unsubscribed.
            while (m_allSwitchLampOffTimers.Count > 0)
            {
                SwitchLampOffTimer timer = m_allSwitchLampOffTimers.ElementAt(0);
                m_allSwitchLampOffTimers.Remove(timer);
                timer.Stop();
                timer.Elapsed -= OnSwitchLampOffTimerElapsed;
            }

            while (m_allReconnectTimers.Count > 0)
            {
                ReconnectTimer timer = m_allReconnectTimers.ElementAt(0);
                m_allReconnectTimers.Remove(timer);
                timer.Stop();
                timer.Elapsed -= OnReconnectElapsed;
            }
        }

        public void SetParkingFullOutputHigh(int parkingIdx, int departmentId, int acuSerial, int durationInSec)
        {
            if (m_waitForNet2)
            {
                m_logger.Warn(string.Format("Can't switch the parking lamp ON for parkingIdx: {0} and departmentId: {1} ", parkingIdx, departmentId) + 
                    "because the net2 connection seems to be broken.");
                return;
            }
            // Example: durationInSec 60 marks a global lamp and schedules the off switch after
            // 60000 ms, while 0 or less switches the lamp on with no timer.
            bool isGlobalFullLamp = (durationInSec > 0); // Global full lamps switch off, explicit lamps do NOT switch off.
            // Short-circuit evaluation means the ICPCon handler is called only if Zalleren reports
            // no match, so at most one lamp is switched.
            if (!m_paxtionIoHandler.SetParkingFullOutputHigh(parkingIdx, departmentId, acuSerial) &&
                !m_icpConIoHandler.SetParkingFullOutputHigh(parkingIdx, departmentId, acuSerial, isGlobalFullLamp))
            {
                m_logger.Warn(string.Format("No I/O-handler found to set the parking full lamps for parkingIdx: {0} and departmentID: {1}.", parkingIdx, departmentId));
                // No timer is started when neither handler switched a lamp.
                return;
            }

            if (isGlobalFullLamp)
            {
                // Start the timer to switch the parking lamp off.
                StartSwitchLampOffTimer(parkingIdx, departmentId, acuSerial, durationInSec);
            }
        }

        public void SetParkingFullOutputLow(int parkingIdx, int departmentId, int acuSerial, bool isGlobalFullLamp)
        {
            if (m_waitForNet2)
            {
                m_logger.Warn(string.Format("Can't switch the parking lamp OFF for parkingIdx: {0} and departmentId: {1} ", parkingIdx, departmentId) +
                    "because the net2 connection seems to be broken.");
                return;
            }
            // Same short-circuit order as for switching on: ICPCon is asked only if Zalleren finds
            // no match.
            if (!m_paxtionIoHandler.SetParkingFullOutputLow(parkingIdx, departmentId, acuSerial) &&
                !m_icpConIoHandler.SetParkingFullOutputLow(parkingIdx, departmentId, acuSerial, isGlobalFullLamp))
            {
                m_logger.Warn(string.Format("No I/O-handler found to set the parking full lamps for parkingIdx: {0} and departmentID: {1}.", parkingIdx, departmentId));
            }
        }

        public void QueueInitialLoopInfo()
        {
            m_paxtionIoHandler.QueueInitialLoopInfo();
            m_icpConIoHandler.QueueInitialLoopInfo();
        }

        public bool IsLoopOccupied(int serial, bool isEntrance)
        {
            // Each handler is asked whether it handles the loop before its answer is used, and
            // Zalleren takes precedence.
            if (m_paxtionIoHandler.HandlesLoopOccupied(serial, isEntrance))
            {
                return m_paxtionIoHandler.IsLoopOccupied(serial, isEntrance);
            }
            else if (m_icpConIoHandler.HandlesLoopOccupied(serial, isEntrance))
            {
                return m_icpConIoHandler.IsLoopOccupied(serial, isEntrance);
            }
            return true; // Can't detect.
        }

        private void HandleICPConConnectionError(ModbusIoBoard icpconMod, bool inError)
        {
            // Only the error transition starts a timer; each error event adds its own timer, and a
            // recovery event does nothing here.
            if (inError)
            {
                // Restart the ICPCon module to try reconnecting.
                m_logger.Warn("The ICPCon module at IP address: " + icpconMod.HostName + " is NOT connected. Starting a reconnect timer..");
                ReconnectTimer timer = new ReconnectTimer()
                {
                    icpconModule = icpconMod,
                    Interval = ICPConReconnectInterval
                };
                timer.Elapsed += OnReconnectElapsed;
                m_allReconnectTimers.Add(timer);
                timer.Start();
            }
        }

        /// <summary>
        /// Timers are keyed by ACU serial alone: while an enabled timer for that ACU exists, a new
        /// request neither restarts nor replaces it, so the lamp goes off on the first schedule
        /// even if the parking or department differ.
        /// </summary>
        private void StartSwitchLampOffTimer(int parkingIdx, int departmentId, int acuSerial, int durationInSec)
        {
            SwitchLampOffTimer timer = m_allSwitchLampOffTimers.FirstOrDefault(x => x.acuSerial == acuSerial);
            if (timer != null && timer.Enabled)
            {
                m_logger.Info(string.Format("The switch lamp off timer for ACU: {0} is already active.", acuSerial));
                return;
            }

            timer = new SwitchLampOffTimer()
            {
                parkingIndex = parkingIdx,
                departmentId = departmentId,
                Interval = durationInSec * 1000,
                acuSerial = acuSerial
            };
            timer.Elapsed += OnSwitchLampOffTimerElapsed;
            timer.Start();
            m_allSwitchLampOffTimers.Add(timer);
            m_logger.DebugFormat("Parking Full timer started for parkingidx: {0} and department: {1} which will elapse in: {2} seconds.", parkingIdx, departmentId, durationInSec);
        }

        private void OnSwitchLampOffTimerElapsed(object sender, ElapsedEventArgs e)
        {
            SwitchLampOffTimer timer = (SwitchLampOffTimer)sender;
            m_allSwitchLampOffTimers.Remove(timer);
            // Stop timer first, otherwise SetParkingFullOutputLow() might be called again (in edge trigger mode)!.
            timer.Stop();
            timer.Dispose();
            // The timer's own fields are still read after Dispose, and the off call is always made
            // as a global lamp.
            SetParkingFullOutputLow(timer.parkingIndex, timer.departmentId, timer.acuSerial, true);
        }
   
        private void OnReconnectElapsed(object sender, ElapsedEventArgs e)
        {
            // A single attempt per timer: it is removed, stopped and unsubscribed before Connect,
            // and a new timer appears only if the board reports another error.
            ReconnectTimer timer = (ReconnectTimer)sender;
            m_allReconnectTimers.Remove(timer);
            timer.Stop();
            timer.Elapsed -= OnReconnectElapsed;

            timer.icpconModule.Connect();
        }
    }
}
