/*
 * Formats dates and times as fixed strings and converts between UTC and US Eastern time, whose
 * offset follows daylight saving through TimeZoneInfo. Both conversions share
 * GetEasternStandardTimeZone.
 */
using System;

namespace zenraLix.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToShortDate(this DateTime dateTime)
        {
            // ISO 8601
            return dateTime.ToString("yyyy-MM-dd");
        }

        public static string ToMilitaryTime(this DateTime dateTime)
        {
            // HH is the 24-hour clock, so 2:05 PM gives 14:05.
            return dateTime.ToString("HH:mm");
        }

        /// <summary>
        /// Gets the current DateTime in ET
        /// </summary>
        public static DateTime EasternStandardTime => DateTime.UtcNow.ToEasternStandardTime();

        /// <summary>
        /// Converts a DateTime UTC to Eastern Standard Time
        /// </summary>
        public static DateTime ToEasternStandardTime(this DateTime utcDateTime)
        {
            var easternTimeZone = GetEasternStandardTimeZone();

            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, easternTimeZone);
        }

        /// <summary>
        /// Converts a DateTime from Eastern Standard Time to UTC
        /// </summary>
        public static DateTime ToUtcDateTime(this DateTime dateTime)
        {
            var easternTimeZone = GetEasternStandardTimeZone();

            return TimeZoneInfo.ConvertTimeToUtc(dateTime, easternTimeZone);
        }

        private static TimeZoneInfo GetEasternStandardTimeZone()
        {
            TimeZoneInfo timeZone = null;

            // The Windows zone id is tried first. Where it is not found, as on systems that use
            // IANA ids, the lookup falls back to the IANA id, and a failure there reaches the
            // caller.
            try
            {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            }
            catch
            {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            }

            return timeZone;
        }
    }
}
