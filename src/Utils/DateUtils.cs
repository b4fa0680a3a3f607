using System;

namespace Tordalor.Utils
{
    /// <summary>
    /// Unix timestamps in whole seconds since 1970-01-01 UTC; the string of one has no decimal
    /// separator, so it reads back the same in every culture.
    /// </summary>
    public static class DateUtils
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetUnixTimestampFromDateTime(DateTime parDateTime)
        {
            // Dates are UTC in the game; an unspecified kind is taken as UTC too.
            DateTime vDateTime = parDateTime.Kind == DateTimeKind.Local ? parDateTime.ToUniversalTime() : parDateTime;
            return (long) Math.Floor((vDateTime.Ticks - UNIX_EPOCH.Ticks) / (double) TimeSpan.TicksPerSecond);
        }

        public static DateTime GetDateTimeFromUnixTimestamp(double parUnixTimestamp)
        {
            return UNIX_EPOCH.AddTicks((long) Math.Round(parUnixTimestamp * TimeSpan.TicksPerSecond));
        }
    }
}
