// Stand-in for the host framework's server clock (RALMETEC.Frame.Utils.DateTimeEx): server time is
// this machine's clock.
using System;

namespace RALMETEC.Frame.Utils
{
    public static class DateTimeEx
    {
        public static DateTime ServerTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>Whole days from start to end.</summary>
        public static int DateDiff(DateTime start, DateTime end)
        {
            return (end.Date - start.Date).Days;
        }

        /// <summary>Local time of a Unix time in milliseconds.</summary>
        public static DateTime GetDatetime(long milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
        }
    }
}
