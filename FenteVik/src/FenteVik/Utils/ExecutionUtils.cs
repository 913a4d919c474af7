using FenteVik.Logging;
using NLog;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FenteVik.Utils
{
    public static class ExecutionUtils
    {
        private static readonly Logger log = NLogFactory.GetLogger(typeof(ExecutionUtils));

        /// <summary>
        /// HRESULT E_ABORT ("Operation aborted"), as found in Exception.HResult.
        /// </summary>
        public const int E_ABORT = unchecked((int)0x80004004);
        private const int RPC_E_CALL_REJECTED = unchecked((int)0x80010001);
        private const int RPC_E_SERVERCALL_RETRYLATER = unchecked((int)0x8001010A);
        private const int VBA_E_IGNORE = unchecked((int)0x800AC472);

        private static int runningTasks;

        /// <summary>
        /// Raised by WaitForRunningTasksToComplete on the waiting thread whenever the count changes.
        /// </summary>
        public static event RunningTasksChangeEventHandler NumberOfRunningTasksChanged;

        /// <summary>
        /// Runs a COM access, repeating it after delayMs while Outlook rejects the call as busy,
        /// up to retries attempts in all. A failure that remains is logged and not thrown, so the
        /// caller's variables keep their default values.
        /// </summary>
        public static void RetryCOMAction(Action action, string errorMessage, int delayMs = 100, int retries = 3)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (COMException e) when (attempt < retries && IsCallRejected(e.ErrorCode))
                {
                    log.Debug($"{errorMessage}: attempt {attempt} rejected ({e.Message}), retrying");
                    Thread.Sleep(delayMs);
                }
                catch (Exception e)
                {
                    log.Error(e, errorMessage + ": " + e.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs an action, repeating it after delayMs on any exception, up to retries attempts in
        /// all. The exception of the last attempt is logged and rethrown.
        /// </summary>
        public static void RetryAction(Action action, string errorMessage, int delayMs = 100, int retries = 3)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception e) when (attempt < retries)
                {
                    log.Debug($"{errorMessage}: attempt {attempt} failed ({e.Message}), retrying");
                    Thread.Sleep(delayMs);
                }
                catch (Exception e)
                {
                    log.Error(e, errorMessage + ": " + e.Message);
                    throw;
                }
            }
        }

        private static bool IsCallRejected(int hresult)
        {
            return hresult == RPC_E_CALL_REJECTED || hresult == RPC_E_SERVERCALL_RETRYLATER || hresult == VBA_E_IGNORE;
        }

        /// <summary>
        /// Registers a background task (e.g. a Solrivik connection) that shutdown has to wait for.
        /// Every call must be paired with EndTask.
        /// </summary>
        internal static void BeginTask()
        {
            Interlocked.Increment(ref runningTasks);
        }

        internal static void EndTask()
        {
            Interlocked.Decrement(ref runningTasks);
        }

        public static int GetRunningTasksCount()
        {
            return Volatile.Read(ref runningTasks);
        }

        /// <summary>
        /// Blocks until no task is registered, pumping messages every pollMs so that a dialog
        /// showing the count stays responsive.
        /// </summary>
        public static void WaitForRunningTasksToComplete(int pollMs)
        {
            int reported = -1;
            int count;
            while ((count = GetRunningTasksCount()) > 0)
            {
                if (count != reported)
                {
                    reported = count;
                    NumberOfRunningTasksChanged?.Invoke(count);
                }
                Application.DoEvents();
                Thread.Sleep(pollMs);
            }
            if (reported > 0)
            {
                NumberOfRunningTasksChanged?.Invoke(0);
            }
        }
    }
}
