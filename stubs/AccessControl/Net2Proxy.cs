// Stand-in for the access-control server's client library: the event delegates and event-type enums that the
// proxy (ControllerProxy.cs) hands events through.
using System;

namespace Net2Base.Net2Proxy
{
    /// <summary>An ACU event: time, event id (row in the event log), type, sub type, ACU serial, sub-address, user, card.</summary>
    public delegate void AcuEventHandler(DateTime eventTime, int eventId, short eventType, short eventSubType, int serial, short subAddress, int userId, int cardNumber);

    /// <summary>The server became reachable again.</summary>
    public delegate void Net2ReconnectHandler();

    /// <summary>The server became unreachable.</summary>
    public delegate void Net2LostHandler();

    public static class EventViewEnums
    {
        public enum Net2EventTypes
        {
            ACCESS_PERMITTED = 20,
            ACCESS_DENIED = 23,
            DOOR_OPENED = 47,
            DOOR_CLOSED = 48,
            FIRE_DOOR = 86,
            INTERCOM = 140,
            DOOR_BUTTON_PRESSED = 200,
            DOOR_BUTTON_RELEASED = 201
        }

        public enum Net2EventSubTypes
        {
            NONE = 0
        }
    }
}
