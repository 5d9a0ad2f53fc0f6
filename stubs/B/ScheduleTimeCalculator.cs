// Stand-in for the maker's framework: reads a date (and time) sent by a browser client.
using System;
using System.Globalization;

namespace B
{
    public static class ScheduleTimeCalculator
    {
        public static DateTime c(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
