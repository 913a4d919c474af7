/*
 * Static conversions between bytes and megabytes, Unix-epoch milliseconds and local DateTime,
 * milliseconds, ticks and days, and the two security-level scales.
 */
using FenteVik.Helper;
using System;

namespace FenteVik.Utils
{
    public static class UnitConversionUtils
    {
        public static double BytesToMegabytes(long bytes)
        {
            // Divides by float, so 1,048,576 bytes gives 1.0; the result has float precision even
            // though the return type is double.
            return bytes / 1024f / 1024f;
        }

        /// <summary>
        /// A null input gives DateTime.MinValue. Otherwise milliseconds since the Unix epoch in UTC
        /// are converted to local time.
        /// </summary>
        public static DateTime MillisecondsToDateTime(long? milliseconds)
        {
            DateTime result = DateTime.MinValue;
            if (milliseconds != null)
            {
                DateTime Origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                result = Origin.AddMilliseconds((long)milliseconds).ToLocalTime();
            }
            return result;
        }

        /// <summary>
        /// Selected levels 1 to 4 become 0, 10, 20 and 30. The reverse divides by 10 and adds 1, so
        /// 20 and 25 both map back to 3.
        /// </summary>
        public static int SelectedSecurityLevelToSOLRIVIKMailSecurityLevel(int selectLevel)
        {            
            return (selectLevel - 1) * 10;
        }
        public static int SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(int solrivikLevel)
        {
            return (solrivikLevel / 10) + 1;
        }

        public static long MillisecondsToTicks(long ms)
        {
            long ticks = 0;
            try
            {
                // There are 10,000 ticks per millisecond.
                ticks = (ms * 10000);
            }
            catch (Exception ) 
            { 

            }
            return ticks;
        }

        public static long DaysToMilliseconds(int days)
        {
            long ms = 0;
            try
            {
                TimeSpan timespanDays = new TimeSpan(days, 0, 0, 0);
                ms = (long)timespanDays.TotalMilliseconds;
            }
            catch (Exception) { }
            return ms;
        }
        

        /// <summary>
        /// Returns whole days only, truncated: 129,600,000 ms (1.5 days) gives 1.
        /// </summary>
        public static int MillisecondsToDays(long ms)
        {
            int day = 0;
            try
            {
                TimeSpan timespanDays = new TimeSpan(MillisecondsToTicks(ms));
                day = timespanDays.Days;
            }
            catch(Exception) { }
            return day;
        }
    }
}
