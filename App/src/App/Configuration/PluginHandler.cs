namespace App.Configuration
{

    /// <summary>
    /// Configuration items, shared between services
    /// </summary>
    public interface PluginHandler
    {
        /// <summary>
        /// Hands over the shared event queue that services use to pass queued events.
        /// </summary>
        void SetEventQueue(B.EventQueue<App.Contracts.QueuedEvent> eventQueue);

        /// <summary>
        /// Hands over the proxy used to reach the controllers.
        /// </summary>
        void SetControllerProxy(B.ControllerProxy controllerProxy);

        /// <summary>
        /// Serial of the doors
        /// </summary>
        /// <param name="doorSerial">The door serial</param>
        void SetDoorSerial(int doorSerial);

        /// <summary>
        /// Send the visitor renewal
        /// </summary>
        /// <param name="hasSendVisitorRenewal">a bool</param>
        void SetVisitorRenewalSent(bool hasSendVisitorRenewal);

        void SetRelay2EnergizationTime(int relay2EnergizationTimeInMs);

        void SetWaitForNet2(bool waitForNet2);
    }
}
