namespace Client
{
    using App.Configuration;
    using App.Contracts;
    using B;

    /// <summary>
    /// The plugin handler of the service: it keeps what MainLogic hands it (the main queue, the proxy, the
    /// relay 2 energize time and the wait-for-Net2 flag) for event handler add-ins. No add-ins are installed,
    /// so it only keeps them.
    /// </summary>
    public class ServiceHandler : PluginHandler
    {
        private EventQueue<QueuedEvent> m_eventQueue;
        private ControllerProxy m_controllerProxy;
        private int m_relay2EnergizationTimeInMs;
        private bool m_waitForNet2;
        private int m_doorSerial;
        private bool m_visitorRenewalSent;

        public void SetEventQueue(EventQueue<QueuedEvent> eventQueue)
        {
            m_eventQueue = eventQueue;
        }

        public void SetControllerProxy(ControllerProxy controllerProxy)
        {
            m_controllerProxy = controllerProxy;
        }

        public void SetDoorSerial(int doorSerial)
        {
            m_doorSerial = doorSerial;
        }

        public void SetVisitorRenewalSent(bool hasSendVisitorRenewal)
        {
            m_visitorRenewalSent = hasSendVisitorRenewal;
        }

        public void SetRelay2EnergizationTime(int relay2EnergizationTimeInMs)
        {
            m_relay2EnergizationTimeInMs = relay2EnergizationTimeInMs;
        }

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_waitForNet2 = waitForNet2;
        }
    }
}
