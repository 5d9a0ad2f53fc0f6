/*
 * Describes one parking log event: when it happened, for which parking and department, with
 * free-text details and an event type from LOG_EVENT_TYPE_IDS. EventTypeId is chosen from two
 * fixed constants by the warning flag. The first constructor is for events with a known id and
 * time and chains to the second, which stamps the current local time. Neither constructor sets the
 * user, serial, sub-address or IsEntrance, so the caller sets them.
 */
using System;

namespace LorvaTro.LocalDatabase.DAOs
{   
    public class DbParkingLog
    {
        private const int INFO_EVENT_ID = 556;
        private const int WARNING_EVENT_ID = 560;

        private int m_eventId;

        /// <summary>
        /// Names after the numbered block are aliases with the same values, so a stored number
        /// cannot tell which name was used, and ToString on such a value may give either name.
        /// </summary>
        public enum LOG_EVENT_TYPE_IDS
        {
            EXIT_ALLOWED_WEB = 0,
            EXIT_ALLOWED_ACU = 1,
            EXIT_ALLOWED_NET2ENTRY = 2,
            EXIT_ALLOWED_REMOTE = 3,
            EXIT_DENIED_LOOP_NOT_OCCUPIED = 4,
            EXIT_DENIED_USER_UNREGULATED = 5,
            ENTRANCE_ALLOWED_WEB = 6,
            ENTRANCE_ALLOWED_ACU = 7,
            ENTRANCE_ALLOWED_NET2ENTRY = 8,
            ENTRANCE_ALLOWED_REMOTE = 9,
            ENTRANCE_DENIED_LOOP_NOT_OCUPIED = 10,
            ENTRANCE_DENIED_FULL = 11,
            ENTRANCE_DENIED_USER_UNREGULATED = 12,
            ENTRANCE_DENIED_TOO_MANY_EXITS = 13,
            ENTRANCE_DENIED_WITHIN_BLOCK_TIME = 14,
            PARKING_FULL_LAMP_ACTIVATED = 15,
            PARKING_FULL_LIGHT_DEACTIVATED = 16,
            COUNTER_VALUES_RESET = 17,
            COUNTER_VALUES_MODIFIED = 18,
            ADMINISTRATIVE_ENTRANCE = 19,
            ADMINISTRATIVE_EXIT = 20,
            EXIT_UNKNOWN_USER = 21,
            ERROR_ENCOUNTERED = 22,
            NONE = 23,
            ENTRANCE_DENIED_NO_RIGHTS = 24,
            VISITOR_CREATED = 25,
            VISITOR_DELETED = 26,
            ADJUSTMENT_VISITOR = 27,
            MODIFY_VISITOR = 28,
            USER_LEFT_PARKING = 29,
            USER_ENTERED_PARKING = 30,
            ENTRANCE_ALLOWED_USER_ALREADY_PRESENT = 31,
            EXIT_DENIED_TOO_LONG_PRESENT = 32,
            // Other names the callers use for the same stored values
            EXIT_ALLOWED_WEBINTER = EXIT_ALLOWED_WEB,
            EXIT_ALLOWED_NET2ACU = EXIT_ALLOWED_ACU,
            EXIT_ALLOWED_REMOTEIO = EXIT_ALLOWED_REMOTE,
            EXIT_DENIED_UNKNOWN_USER = EXIT_DENIED_USER_UNREGULATED,
            OFFLINE_EXTERIOR = ADJUSTMENT_VISITOR,
            ENTRANCE_ALLOWED_WEBINER = ENTRANCE_ALLOWED_WEB,
            ENTRANCE_ALLOWED_NET2ACU = ENTRANCE_ALLOWED_ACU,
            ENTRANCE_ALLOWED_REMOTEIO = ENTRANCE_ALLOWED_REMOTE,
            ENTRANCE_DENIED_LOOP_NOT_OCCUPIED = ENTRANCE_DENIED_LOOP_NOT_OCUPIED,
            ENTRANCE_DENIED_UNKNOWN_USER = ENTRANCE_DENIED_USER_UNREGULATED,
            UNKNOWN = NONE,
        }

        public DateTime EventTime { get; set; }
        public int ZallerenUserId { get; set; }
        public int Serial { get; set; }
        public int SubAddress { get; set; }
        public bool IsEntrance { get; set; }
        public int EventTypeId { get; set; }
        public string Details { get; set; }
        public int DepartmentId { get; set; }
        public int ParkingIndex { get; set; }
        public LOG_EVENT_TYPE_IDS LogEventType{ get; set; }
        
        public int GetEventId()
        {
            return m_eventId;
        }

        /// <summary>
        /// Runs the other constructor first with isWarning false, then overwrites its DateTime.Now
        /// with eventTime and stores eventId; the other constructor leaves the id at 0.
        /// </summary>
        public DbParkingLog(int eventId, LOG_EVENT_TYPE_IDS logEventType, DateTime eventTime, int parkingIdx, int departmentId, string evDetails) :
                this(parkingIdx, logEventType, departmentId, evDetails, false)
        {
            EventTime = eventTime;
            m_eventId = eventId;
        }

        public DbParkingLog(int parkingIdx, LOG_EVENT_TYPE_IDS logEventType, int departmentId, string evDetails, bool isWarning)
        {
            EventTime = DateTime.Now;
            ParkingIndex = parkingIdx;
            DepartmentId = departmentId;
            // Example: isWarning true gives 560, false gives 556.
            EventTypeId = isWarning ? WARNING_EVENT_ID : INFO_EVENT_ID;
            Details = evDetails;
            LogEventType = logEventType;
        }

        /// <summary>
        /// Gives a sortable 24-hour form; the colons take the current culture's time separator,
        /// while the dashes are literal.
        /// </summary>
        public string EventTimeAsStr()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss}", EventTime);
        }
    }
}
