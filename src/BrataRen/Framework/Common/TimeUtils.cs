/*
 * Reads the system clock in UTC and gives whole seconds since the Unix epoch.
 */
using System;

namespace BrataRen.Framework
{
    public static class TimeUtils
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetEpochTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
