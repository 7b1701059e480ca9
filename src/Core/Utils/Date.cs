/*
 * The device clock as the studio's code reads it: milliseconds since the Unix epoch, UTC.
 */
using System;

namespace Core.Utils
{
    public static class Date
    {
        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
