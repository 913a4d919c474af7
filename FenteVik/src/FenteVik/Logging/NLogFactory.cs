/*
 * Sets up NLog once per process, on the first GetLogger or EnableDebug call, and hands out loggers
 * named by type. InitializeFactory guards setup with a lock and a flag, then runs
 * LoadNLogProgrammatically. On an exception it reports the failure to the console, the Windows
 * Application event log and a timestamped file, then falls back to console-only logging.
 * nLogInitialized records whether the full configuration was applied, and EnableDebug checks it
 * before widening levels.
 */
using System;
using NLog;
using System.IO;
using System.Diagnostics;
using NLog.Config;
using NLog.Targets;
using System.Text;

namespace FenteVik.Logging
{
    /// <summary>
    /// This factory streams the log output to the console and to a size-rotated log file, configured programmatically.
    /// </summary>
    public static class NLogFactory
    {
        /// <summary>
        /// Begins with a backslash so it can be appended directly to the ApplicationData folder
        /// path.
        /// </summary>
        private static string SOLRIVIK_CLIENT_LOGFILE_PATH = "\\SOLRIVIK\\Outlook Add-In\\Logs\\";
        private static string SOLRIVIK_CLIENT_LOGFILE_NAME = "solrivik-outlook-addin.log";
        /// <summary>
        /// Set once setup has been attempted, even after a failure, so setup is never retried.
        /// </summary>
        private static bool NLogFactoryInitialized = false;
        /// <summary>
        /// True only when LoadNLogProgrammatically completed; it stays false in the console-only
        /// fallback.
        /// </summary>
        private static bool nLogInitialized = false;
        private static object initializingLock = new object();
        /// <summary>
        /// Recomputed on every read as the ApplicationData folder followed by the two constants
        /// above.
        /// </summary>
        public static string FullLogFilename { get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SOLRIVIK_CLIENT_LOGFILE_PATH + SOLRIVIK_CLIENT_LOGFILE_NAME; } }

        private static void InitializeFactory()
        {
            // Collects progress messages during setup so that a failure report shows how far it
            // got.
            StringBuilder progressLog = new StringBuilder();

            lock (initializingLock)
            {
                // Checked again inside the lock because GetLogger tests the flag without locking.
                // Two threads may both enter InitializeFactory, but only the first one configures
                // NLog.
                if (!NLogFactoryInitialized)
                {
                    try
                    {
                        nLogInitialized = LoadNLogProgrammatically(progressLog);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error, unable to configure Log4j logger programatically: " + progressLog.ToString() + " " + ex.Message);
                        LogExceptionToApplicationEventLog("Error, unable to configure Log4j logger: " + progressLog.ToString() + " " + ex.Message, EventLogEntryType.Error);
                        LogExceptionToFile("Error, unable to configure Log4j logger: " + progressLog.ToString() + " " + ex.Message);
                        nLogInitialized = false;
                        // Keeps Info-and-above messages flowing to the console after the full
                        // configuration failed.
                        MinimalSetup();
                    }
                    
                    NLogFactoryInitialized = true;
                }

            }
        }

        private static void MinimalSetup()
        {
            var config = new LoggingConfiguration();
            var consoleTarget = new ConsoleTarget("logconsole");
            config.AddRule(LogLevel.Info, LogLevel.Fatal, consoleTarget, "*");
            LogManager.Configuration = config;
        }

        public static Logger GetLogger(Type type)
        {
            if (!NLogFactoryInitialized)
            {
                InitializeFactory();
            }
            // Uses the type's short name without its namespace, so two types with the same name
            // share one logger.
            return LogManager.GetLogger(type.Name);
        }

        public static void FlushNow()
        {
            try
            {
                // Waits at most two seconds for pending writes; a failure is only echoed to the
                // console.
                LogManager.Flush( TimeSpan.FromSeconds(2));
            }
            catch (Exception ex)
            {
                Console.WriteLine("NLog FlushNow failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Lowers every rule's threshold to minLevel; for example, LogLevel.Debug lets Debug
        /// through Fatal reach both console and file.
        /// </summary>
        public static void EnableDebug( LogLevel minLevel )
        {
            if (!NLogFactoryInitialized)
            {
                InitializeFactory();
            }
            // Skipped in the console-only fallback, so levels stay unchanged after a failed setup.
            if (nLogInitialized)
            {
                foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
                {
                    rule.EnableLoggingForLevels(minLevel, LogLevel.Fatal);
                }
                // Needed so that loggers created earlier, such as static log fields, pick up the
                // new levels.
                LogManager.ReconfigExistingLoggers();
            }
        }

        public static void LogExceptionToApplicationEventLog(string message, EventLogEntryType entryType = EventLogEntryType.Error)
        {
            try
            {
                // Writes under the source name "Application". Any failure is only written to the
                // console.
                EventLog.WriteEntry("Application", message, entryType);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error, unable to write Exception to windows Event Log: " + ex.Message);
            }
        }

        public static void LogExceptionToFile(string message)
        {
            try
            {
                string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string exceptionLogFilePath = @"\SOLRIVIK\Outlook Add-In\Logs\Log4jException_";
                DateTime dateTime = DateTime.Now;
                // One file per call, named by a timestamp to the second. A second call in the same
                // second overwrites the earlier file, because this StreamWriter does not append.
                using (StreamWriter sw = new StreamWriter(appFolder + exceptionLogFilePath + dateTime.ToString("yyyyMMdd_HHmmss") + ".log"))
                {
                    sw.WriteLine(message);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error, unable to write Exception to file: " + ex.Message);
            }
        }

        private static bool LoadNLogProgrammatically(StringBuilder progressLog)
        {
            string logFileName = FullLogFilename;
            progressLog.AppendLine("Setting up logging to path: " + logFileName);
            var config = new LoggingConfiguration();

            // file target (size-rotated SOLRIVIK application log file)
            var logfile = new FileTarget("logfile") { FileName = logFileName };
            logfile.Layout = "[${level:format=TriLetter}] ${longdate} ${logger} ${message}";
            // With KeepFileOpen off and AutoFlush on, each message opens, writes and closes the
            // file, so entries reach the disk immediately.
            logfile.KeepFileOpen = false;
            logfile.ConcurrentWrites = false;
            logfile.ReplaceFileContentsOnEachWrite = false;
            logfile.AutoFlush = true;
            logfile.ArchiveAboveSize = 10000000; // 10 MBytes
            // Once the file passes 10,000,000 bytes it is archived, and only two archives are kept
            // besides the current file.
            logfile.MaxArchiveFiles = 2;
            // this file will rotate after the archive size is reached

            var logconsole = new ConsoleTarget("logconsole");
            logconsole.Layout = "${longdate} SOLRIVIK ${level:format=TriLetter} ${message}";

            // rules for mapping loggers to targets            
            config.AddRule(LogLevel.Info, LogLevel.Fatal, logconsole, "*");
            // Both targets receive Info through Fatal from every logger. Debug and Trace are
            // dropped until EnableDebug widens the rules.
            config.AddRule(LogLevel.Info, LogLevel.Fatal, logfile, "*");

            // apply config
            LogManager.Configuration = config;

            // Always true when reached; failures surface as exceptions that InitializeFactory
            // catches.
            return true;
        }
    }
}
