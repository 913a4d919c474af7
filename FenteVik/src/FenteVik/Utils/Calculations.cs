using System;

namespace FenteVik.Utils
{
    public static class Calculations
    {
        /// <summary>
        /// Transfer speed; an elapsed time below 1 ms counts as 1 ms.
        /// </summary>
        public static long CalculateBytesPerSec(long elapsedMs, long bytes)
        {
            return bytes * 1000 / Math.Max(1, elapsedMs);
        }

        /// <summary>
        /// Time left for bytesLeft at bytesPerSec, rounded up to whole seconds; zero without a
        /// speed or with nothing left.
        /// </summary>
        public static TimeSpan CalculateTimeRemaining(long bytesPerSec, long bytesLeft)
        {
            if (bytesPerSec <= 0 || bytesLeft <= 0)
            {
                return TimeSpan.Zero;
            }
            return TimeSpan.FromSeconds(Math.Ceiling((double)bytesLeft / bytesPerSec));
        }

        /// <summary>
        /// Percentage 0..100 of done in total; 0 when total is not positive.
        /// </summary>
        public static int CalculatePercentageComplete(long done, long total)
        {
            if (total <= 0)
            {
                return 0;
            }
            return (int)Math.Max(0, Math.Min(100, done * 100 / total));
        }
    }
}
