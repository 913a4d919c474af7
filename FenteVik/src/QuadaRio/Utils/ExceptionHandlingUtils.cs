using System;
using System.Net.Http;
using System.Threading;

namespace QuadaRio.Utils
{
    public static class ExceptionHandlingUtils
    {
        /// <summary>
        /// Checks if cancellation token has been canceled.
        /// </summary>
        /// <param name="ex">Exception that caused the failure</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public static Exception CheckForUserCancellation(Exception ex, CancellationToken cancellationToken)
        {
            // Server exceptions and null pass through unchanged. Other exceptions are wrapped only
            // when the token was cancelled.
            if (ex != null && !(ex is SolrivikServerException) && cancellationToken.IsCancellationRequested)
            {
                return SolrivikServerException.CreateSolrivikServerException("UserCancelledException", "Request was cancelled by user causing Exception: " + ex.ToString(), "", null);
            }
            return ex;
        }
    }
}
