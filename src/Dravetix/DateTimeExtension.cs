/*
 * Tells whether two times share a calendar date; time of day and Kind are ignored.
 */
using System;

namespace Dravetix
{
    public static class DateTimeExtension
    {
        public static bool IsSameDay(this DateTime a, DateTime b)
        {
            return a.Date == b.Date;
        }
    }
}
