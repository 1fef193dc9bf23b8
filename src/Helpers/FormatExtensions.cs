/*
 * Turns elapsed time spans into "ago" strings and integers into short counts. Both time methods
 * share one formatter. The short form passes no overrides, so it gets unit letters and no singular
 * forms; the long form passes full phrases with singulars.
 */
using System;

namespace Calsania.WinRT.Helpers
{
    public static class FormatExtensions
    {
        public static string ToShortTime(this TimeSpan timeSinceSpan)
        {
            return formatTimeSinceWith(timeSinceSpan);
        }

        public static string ToLongTime(this TimeSpan timeSinceSpan)
        {
            return formatTimeSinceWith(timeSinceSpan, " seconds ago", " second ago", " minutes ago", " minute ago", " hours ago", " hour ago", " days ago", " day ago", " years ago", " year ago");
        }

        private static string formatTimeSinceWith(TimeSpan timeSinceSpan, string sAppend = "s", string sSingular = "", string mAppend = "m", string mSingular = "", string hAppend = "h", string hSingular = "", string dAppend = "d", string dSingular = "", string yAppend = "y", string ySingular = "")
        {
            if (timeSinceSpan.TotalSeconds < 1)
            {
                return "now";
            }

            if (timeSinceSpan.TotalSeconds < 60)
            {
                // Counts are truncated, not rounded, so 59.9 seconds gives "59s". The singular
                // form is used only when one was supplied and the truncated count is exactly 1, so
                // the long form gives "1 minute ago" while the short form gives "1m".
                return ((int)timeSinceSpan.TotalSeconds) + ((string.IsNullOrEmpty(sSingular) == false && (int)timeSinceSpan.TotalSeconds == 1) ? sSingular : sAppend);
            }

            if (timeSinceSpan.TotalMinutes < 60)
            {
                return ((int)timeSinceSpan.TotalMinutes) + ((string.IsNullOrEmpty(mSingular) == false && (int)timeSinceSpan.TotalMinutes == 1) ? mSingular : mAppend);
            }

            if (timeSinceSpan.TotalHours < 24)
            {
                return ((int)timeSinceSpan.TotalHours) + ((string.IsNullOrEmpty(hSingular) == false && (int)timeSinceSpan.TotalHours == 1) ? hSingular : hAppend);
            }

            if (timeSinceSpan.TotalDays < 100)
            {
                return ((int)timeSinceSpan.TotalDays) + ((string.IsNullOrEmpty(dSingular) == false && (int)timeSinceSpan.TotalDays == 1) ? dSingular : dAppend);
            }

            if (timeSinceSpan.TotalDays < 365)
            {
                // Between 100 and 365 days the value is a fraction of a year with at most one
                // decimal. For example, 200 days gives 200/365 ≈ 0.548, shown as "0.5y" or "0.5
                // years ago"; this branch never uses the singular.
                return string.Format("{0:0.#}" + yAppend, timeSinceSpan.TotalDays / 365);
            }

            // Whole years are truncated, so 700 days gives 1, shown as "1 year ago".
            return (int)(timeSinceSpan.TotalDays / 365) + ((string.IsNullOrEmpty(ySingular) == false && (int)(timeSinceSpan.TotalDays / 365) == 1) ? ySingular : yAppend);
        }

        public static string ToShortNumber(this int number)
        {
            // The thresholds are strict: exactly 1,000,000 falls to the K branch as "1000K", while
            // 1,500,000 gives "1.5M". Negative numbers fall under the "< 10" branch and print
            // unchanged.
            if (number > 1000000)
            {
                return string.Format("{0:0.#}", number / (1000.0 * 1000.0)) + "M";
            }
            else if (number > 100000)
            {
                return string.Format("{0:0.#}", number / (1000.0)) + "K";
            }
            else if (number < 10)
            {
                return number.ToString();
            }
            else // 10 - 100,000
            {
                // "0,0" adds group separators for the current culture and pads to at least two
                // digits, so 12345 gives "12,345" in an English culture.
                return string.Format("{0:0,0}", number);
            }
        }
    }
}
