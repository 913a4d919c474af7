using System;

namespace QuadaRio.Controllers
{
    /// <summary>
    /// QuadaRio's log, over NLog: an entry goes to Handler when one is set (the add-in's listener), else to NLog.
    /// </summary>
    public static class Log
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetLogger("QuadaRio");

        public static LogEventHandler Handler { get; set; }

        public static void Trace(string message, Exception ex = null) => Write("TRACE", message, ex);

        public static void Debug(string message, Exception ex = null) => Write("DEBUG", message, ex);

        public static void Info(string message, Exception ex = null) => Write("INFO", message, ex);

        public static void Warn(string message, Exception ex = null) => Write("WARN", message, ex);

        public static void Error(string message, Exception ex = null) => Write("ERROR", message, ex);

        private static void Write(string type, string message, Exception ex)
        {
            if (Handler != null)
            {
                Handler(type, message, ex);
            }
            else
            {
                logger.Log(NLog.LogLevel.FromString(type), ex, message);
            }
        }
    }
}

// Imported by IClientContextController; it holds no type.
namespace QuadaRio.Controllers.EncryptionControl
{
}
