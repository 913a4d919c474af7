/*
 * Formatting helpers for file sizes and dates, plus account selection. SelectUserAccount also
 * clamps a caller-supplied expiration period, in days, to the limit from the selected account's
 * session client configuration.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using System;

namespace FenteVik.Utils
{
    public static class MessageUtils
    {
        private static string[] SIZE_POSTFIX = new[] { "B", "KB", "MB", "GB", "TB", "PB" };

        public static string GetFormattedFileSize(long bytes)
        {
            double size = 0;
            int i = 0;
            // Zero or negative input skips the calculation and yields "0 B".
            if (bytes > 0)
            {
                // The unit index is the floor of log base 1024. For 1536 bytes, the log is about
                // 1.06, so i is 1 and the size is 1536/1024 = 1.5, which prints as "1.5 KB".
                i = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
                size = Math.Round(bytes / Math.Pow(1024, i), 1);
            }
            return String.Format("{0} {1}", size, SIZE_POSTFIX[i]);
        }

        public static string GetFormattedDateTime(DateTime date)
        {
            return date.ToString(SOLRIVIKStrings.DateTimeFormat);
        }

        public static SolrivikUserAccount SelectUserAccount(ref int expirationPeriod, params string[] emailAddresses)
        {

            SolrivikUserAccount userAccount = AuthorizationController.Instance.SelectUserAccount(emailAddresses);

            var clientConfig = userAccount?.CurrentClientContextSession?.SessionClientConfig;
            if (clientConfig != null)
            {
                // A missing ExpirationMax counts as 0 before conversion to days. When expiration
                // dates are disabled, the period is forced to this maximum. Otherwise it is only
                // lowered, so a request of 30 against a 7-day maximum becomes 7.
                var maxExpirationPeriod = UnitConversionUtils.MillisecondsToDays(clientConfig.ExpirationMax.HasValue ? clientConfig.ExpirationMax.Value : 0);
                if (!clientConfig.EnableExpirationDate || expirationPeriod > maxExpirationPeriod)
                    expirationPeriod = maxExpirationPeriod;
            }

            return userAccount;
        }
    }
}
