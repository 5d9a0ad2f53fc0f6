// Stand-in for the access-control server's client library: events. A row inserted into PendingEvents is an ACU
// event (a card at a reader, a door or fire-door input, an intercom call): the poller moves it into EventLog and hands
// it to the registered AcuEventHandler. Reconnect and lost handlers are called when the file becomes reachable or
// unreachable. Timed relay openings end here too.
using System;
using System.Data;
using System.IO;
using System.Threading;
using Net2Base.Net2Proxy;

namespace B
{
    public partial class ControllerProxy
    {
        private AcuEventHandler acuEventHandler;
        private Net2ReconnectHandler reconnectHandler;
        private Net2LostHandler lostHandler;
        private Thread poller;

        /// <summary>Registers the ACU event handler and starts polling.</summary>
        public void A(AcuEventHandler handler)
        {
            acuEventHandler = handler;
            StartPolling();
        }

        public void B(Net2ReconnectHandler handler)
        {
            reconnectHandler = handler;
            StartPolling();
        }

        public void B(Net2LostHandler handler)
        {
            lostHandler = handler;
            StartPolling();
        }

        private void StartPolling()
        {
            lock (dbLock)
            {
                if (poller != null) { return; }
                poller = new Thread(Poll) { IsBackground = true, Name = "access-control stand-in" };
                poller.Start();
            }
        }

        private void Poll()
        {
            bool reachable = true;
            while (!closed)
            {
                bool now = File.Exists(databaseFile);
                if (now != reachable)
                {
                    reachable = now;
                    log.Warn("access-control stand-in: server " + (now ? "reachable again" : "lost"));
                    if (now) { reconnectHandler?.Invoke(); }
                    else { lostHandler?.Invoke(); }
                }
                if (reachable)
                {
                    try
                    {
                        HandOverPendingEvents();
                        EndTimedRelays();
                    }
                    catch (Exception e)
                    {
                        lastError = e.Message;
                        log.Warn("access-control stand-in: poll failed", e);
                    }
                }
                Thread.Sleep(200);
            }
        }

        private void HandOverPendingEvents()
        {
            DataSet pending = Query("SELECT ID, EventTime, EventType, EventSubType, SerialNumber, SubAddress, UserID, CardNumber, EventDetails FROM PendingEvents ORDER BY ID");
            if (pending == null) { return; }
            foreach (DataRow row in pending.Tables[0].Rows)
            {
                DateTime time = DataRowReader.A(row, 1, DateTime.Now, false);
                int type = DataRowReader.A(row, 2, 0);
                int subType = DataRowReader.A(row, 3, 0);
                int serial = DataRowReader.A(row, 4, 0);
                int subAddress = DataRowReader.A(row, 5, 0);
                int userId = DataRowReader.A(row, 6, 0);
                int card = DataRowReader.A(row, 7, 0);
                int eventId = WriteEvent(time, type, subType, serial, subAddress, userId > 0 ? (int?)userId : null, card, DataRowReader.a(row, 8));
                Execute("DELETE FROM PendingEvents WHERE ID = @p0", DataRowReader.A(row, 0, 0));
                if (type == (int)EventViewEnums.Net2EventTypes.DOOR_OPENED || type == (int)EventViewEnums.Net2EventTypes.DOOR_CLOSED)
                {
                    Execute("UPDATE Doors SET DoorClosed = @p1 WHERE SerialNumber = @p0", serial, type == (int)EventViewEnums.Net2EventTypes.DOOR_CLOSED ? 1 : 0);
                }
                log.InfoFormat("access-control stand-in: event {0} type {1}/{2} at {3}/{4} user {5} card {6}", eventId, type, subType, serial, subAddress, userId, card);
                try
                {
                    acuEventHandler?.Invoke(time, eventId, (short)type, (short)subType, serial, (short)subAddress, userId, card);
                }
                catch (Exception e)
                {
                    log.Error("access-control stand-in: event handler failed", e);
                }
            }
        }

        /// <summary>Writes one row of the event log and returns its id.</summary>
        private int WriteEvent(DateTime time, int type, int subType, int serial, int subAddress, int? userId, int card, string details)
        {
            lock (dbLock)
            {
                Execute("INSERT INTO EventLog (EventTime, EventType, EventSubType, SerialNumber, SubAddress, UserID, CardNumber, EventDescription, EventDetails) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, (SELECT Description FROM EventTypes WHERE EventType = @p1), @p7)",
                    Stamp(time), type, subType, serial, subAddress, userId, card, details);
                return Convert.ToInt32(Scalar("SELECT MAX(EventID) FROM EventLog"));
            }
        }

        /// <summary>Logs an event that the service raises (user as text: an id, or a counter for the counter events).</summary>
        public bool A(EventViewEnums.Net2EventTypes eventType, EventViewEnums.Net2EventSubTypes eventSubType, int serial, short subAddress, string user, int cardNumber, string details, int reserved1, int reserved2, int reserved3, int reserved4)
        {
            return A((int)eventType, (int)eventSubType, serial, subAddress, user, cardNumber, details, reserved1, reserved2, reserved3, reserved4);
        }

        public bool A(int eventType, int eventSubType, int serial, short subAddress, string user, int cardNumber, string details, int reserved1, int reserved2, int reserved3, int reserved4)
        {
            try
            {
                int userId;
                WriteEvent(DateTime.Now, eventType, eventSubType, serial, subAddress, int.TryParse(user, out userId) ? (int?)userId : null, cardNumber, details);
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                return false;
            }
        }
    }
}
