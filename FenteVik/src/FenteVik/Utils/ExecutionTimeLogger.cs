using FenteVik.Logging;
using NLog;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace FenteVik.Utils
{
    /// <summary>
    /// Logs at Debug level how long the block between construction and Dispose took, e.g.
    /// using (new ExecutionTimeLogger("", "CallSOLRIVIK")) { ... }.
    /// </summary>
    public sealed class ExecutionTimeLogger : IDisposable
    {
        private static readonly Logger log = NLogFactory.GetLogger(typeof(ExecutionTimeLogger));

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private readonly string name;
        private bool disposed;

        public ExecutionTimeLogger(string prefix = "", [CallerMemberName] string methodName = "")
        {
            name = prefix + methodName;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                stopwatch.Stop();
                log.Debug($"{name} took {stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}
