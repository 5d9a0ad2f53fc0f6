// Stand-in for the access-control system's client library: a time of day.
using System;

namespace Net2Base.DAO
{
    [Serializable]
    public class Time : IComparable<Time>
    {
        public int Hour { get; }
        public int Min { get; }
        public int Second { get; }

        public Time(int hour) : this(hour, 0, 0)
        {
        }

        public Time(int hour, int minute) : this(hour, minute, 0)
        {
        }

        public Time(int hour, int minute, int second)
        {
            Hour = hour;
            Min = minute;
            Second = second;
        }

        /// <summary>Reads "HH:mm" or "HH:mm:ss".</summary>
        public static Time StrToTime(string text)
        {
            string[] parts = text.Trim().Split(':');
            return new Time(int.Parse(parts[0]), int.Parse(parts[1]), parts.Length > 2 ? int.Parse(parts[2]) : 0);
        }

        /// <summary>The next moment (from now) at which this time of day comes.</summary>
        public DateTime GetNextEventDT()
        {
            DateTime now = DateTime.Now;
            DateTime next = now.Date.Add(new TimeSpan(Hour, Min, Second));
            return next > now ? next : next.AddDays(1);
        }

        public int CompareTo(Time other)
        {
            return (Hour * 3600 + Min * 60 + Second).CompareTo(other.Hour * 3600 + other.Min * 60 + other.Second);
        }

        public override string ToString()
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", Hour, Min, Second);
        }
    }
}
