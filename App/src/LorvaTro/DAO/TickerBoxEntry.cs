using System;
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    /// <summary>
    /// One line of the ticker box: its kind, time and message.
    /// </summary>
    public class TickerBoxEntry
    {
        public Int32 type { get; set; }
        public DateTime time { get; set; }
        public String msg { get; set; }

        public TickerBoxEntry(Int32 eventTypeId)
        {
            type = eventTypeId;
        }
    }

    /// <summary>
    /// The ticker box as the backend initialisation offers it: its refresh interval in seconds.
    /// </summary>
    public class TickerBox_t
    {
        public Int32 interval { get; set; }

        public TickerBox_t(Int32 interval)
        {
            this.interval = interval;
        }
    }

    public class TickerBoxMessagePayload
    {
        public List<TickerBoxEntry> entries { get; set; }
        public Boolean init { get; set; }
    }

    public class TickerBoxOnOff_t
    {
        public Boolean on { get; set; }
    }
}
