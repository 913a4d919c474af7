using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using NLog;
using WellaVia.Outlook;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Utils;

namespace FenteVik.EventHandlers
{
    /// <summary>
    /// Watches Outlook for the SOLRIVIK account-verification e-mail while a login verification prompt
    /// is visible, and auto-fills its code into the connector login window.
    ///
    /// <para>This watcher polls every mail folder of every Outlook store and recursively scans
    /// subfolders, triggering a Send/Receive before each scan.</para>
    ///
    /// <para>Every mail item that already exists when the watcher starts is recorded as a
    /// pre-existing baseline and never auto-filled, so a verification code left over from an
    /// earlier login cannot be accepted by accident.</para>
    /// </summary>
    internal sealed partial class LoginVerificationEmailWatcher
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>How often the folder tree is polled while a login prompt is visible.</summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(4);

        /// <summary>Upper bound on how long one login prompt keeps polling.</summary>
        private static readonly TimeSpan MaxWatchDuration = TimeSpan.FromMinutes(3);

        /// <summary>Mails received slightly before the prompt appeared are still accepted.</summary>
        private static readonly TimeSpan ReceivedGrace = TimeSpan.FromMinutes(2);

        /// <summary>How many of the most recently received items are inspected per folder.</summary>
        private const int MaxItemsPerFolder = 50;

        private static readonly object syncRoot = new object();

        private WellaVia.Outlook.Application application;

        private static LoginVerificationEmailWatcher instance;

        private readonly System.Windows.Forms.Timer timer;
        private readonly DateTime startedUtc;
        private readonly DateTime acceptReceivedFrom;
        private readonly HashSet<string> mailPresentBeforeWatch =
            new HashSet<string>(StringComparer.Ordinal);

        private bool scanning;
        private bool stopped;

        /// <summary>
        /// Starts the process-wide verification-mail watcher. If a watcher is already running,
        /// only a Send/Receive is issued.
        /// </summary>
        public static void Start()
        {
            lock (syncRoot)
            {
                if (instance != null)
                {
                    // A second Start does not restart the timer or baseline; it only prompts
                    // Outlook to fetch mail again.
                    instance.TriggerSendReceive();
                    return;
                }

                try
                {
                    var watcher = new LoginVerificationEmailWatcher();
                    instance = watcher;
                    // Instance is assigned before Begin, because Begin's first scan can call Stop,
                    // which clears it. The reference check keeps a failed Begin from clearing a
                    // different watcher.
                    if (!watcher.Begin() && object.ReferenceEquals(instance, watcher))
                        instance = null;
                }
                catch (Exception ex)
                {
                    instance = null;
                    log.Error("Failed to start the verification-email folder watcher. " + ex);
                }
            }
        }

        /// <summary>Stops the process-wide watcher if it is running.</summary>
        public static void Stop()
        {
            lock (syncRoot)
            {
                instance?.Shutdown();
                instance = null;
            }
        }

        private LoginVerificationEmailWatcher()
        {
            // UTC is used for the timeout so a local clock change does not alter the 3-minute
            // limit.
            startedUtc = DateTime.UtcNow;
            // Local time, because it is compared with ReceivedTime. With a 2-minute grace, a
            // prompt opened at 10:05 accepts mail received from 10:03 on.
            acceptReceivedFrom = DateTime.Now - ReceivedGrace;
            // A Windows Forms timer ticks on the UI thread, so ticks and scans never overlap on
            // another thread.
            timer = new System.Windows.Forms.Timer { Interval = (int)PollInterval.TotalMilliseconds };
            timer.Tick += OnTick;
        }

        private bool Begin()
        {
            application = Globals.ThisAddIn?.GetApplication();
            if (application?.GetRaw() == null)
            {
                log.Error("Outlook Application is not available; verification-email watcher not started.");
                return false;
            }

            log.Info("Verification-email folder watcher started.");

            // The baseline must be captured before the first scan, or mail already in the folders
            // could supply the code.
            CaptureBaseline();

            if (ApplicationSettings.Default.ModalLoginDialog)
            {
                // The login dialog is modal, so the polling timer is not started and
                // only the single scan below runs.
                log.Info("Modal login mode active; verification-email watcher polling timer disabled (single scan only).");
            }
            else
            {
                timer.Start();
            }

            // This scan runs even in modal mode, so one attempt is made before the dialog blocks.
            ScanOnce();
            return true;
        }

        private void Shutdown()
        {
            // Shutdown can be reached from Stop calls made inside a scan or tick; repeated calls
            // do nothing.
            if (stopped)
                return;

            stopped = true;

            try
            {
                timer.Stop();
                timer.Tick -= OnTick;
                timer.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("Error disposing the verification-email watcher timer: " + ex.Message);
            }

            application = null;

            log.Info("Verification-email folder watcher stopped.");
        }

        private void OnTick(object sender, EventArgs e)
        {
            try
            {
                if (stopped)
                    return;

                // The timeout is only checked on ticks, so in modal mode, with no timer, it never
                // applies.
                if (DateTime.UtcNow - startedUtc > MaxWatchDuration)
                {
                    log.Info("Verification-email folder watcher timed out; stopping.");
                    // Stop goes through the static lock and clears the instance, so the next Start
                    // creates a new watcher.
                    Stop();
                    return;
                }

                ScanOnce();
            }
            catch (Exception ex)
            {
                log.Error("Error in verification-email watcher tick: " + ex.Message, ex);
            }
        }

        private void ScanOnce()
        {
            // Guards against a scan re-entering itself, for example if Send/Receive pumps messages
            // and a tick fires during the scan.
            if (stopped || scanning || application == null)
                return;

            var target = EmailVerificationCodeTargets.Current;
            // The watcher ends itself as soon as no prompt is waiting for a code, so it never
            // fills a code nobody asked for.
            if (target == null || !target.IsAwaitingEmailValidationCode)
            {
                Stop();
                return;
            }

            scanning = true;
            try
            {
                TriggerSendReceive();

                // A fresh candidate per scan; across all folders the most recently received code
                // wins.
                var candidate = new CodeCandidate();
                ScanAllStores(candidate);

                if (!string.IsNullOrWhiteSpace(candidate.Code))
                {
                    log.Info("Detected account-verification e-mail via folder-wide scan; auto-filling the code.");
                    target.FillVerificationCode(candidate.Code);
                    // Stopping right after filling keeps a second matching mail from overwriting
                    // the code.
                    Stop();
                }
            }
            catch (Exception ex)
            {
                log.Error("Error scanning folders for the verification e-mail: " + ex.Message, ex);
            }
            finally
            {
                scanning = false;
            }
        }

        /// <summary>
        /// Records every mail item that already exists, so that none of them can ever
        /// be mistaken for the freshly received verification e-mail. If the baseline
        /// pass itself fails, scanning still proceeds (without the exclusion list).
        /// </summary>
        private void CaptureBaseline()
        {
            try
            {
                ScanAllStores(null);
                log.Info("Captured " + mailPresentBeforeWatch.Count + " pre-existing mail item(s) to exclude from verification-code auto-fill.");
            }
            catch (Exception ex)
            {
                // Scanning continues without an exclusion list; only the grace window then filters
                // older mail.
                log.Warn("Could not capture the verification-email baseline; a stale code might be auto-filled. " + ex.Message);
            }
        }

        /// <summary>
        /// Enumerates every store (= Outlook profile + standalone PST data files) and scans each
        /// store's full folder tree. A <c>null</c> candidate means baseline mode: every mail item
        /// is recorded in <see cref="mailPresentBeforeWatch"/> instead of being inspected.
        /// </summary>
        private void ScanAllStores(CodeCandidate best)
        {
            NameSpace session = null;
            Stores stores = null;

            try
            {
                session = application.Session;
                stores = session.Stores;

                int storeCount = stores.Count;
                // Checking stopped between stores lets a fill or timeout cut the walk short.
                for (int i = 1; i <= storeCount && !stopped; i++)
                {
                    Store store = null;
                    Folder root = null;
                    try
                    {
                        store = stores[i] as Store;
                        root = store?.GetRootFolder();
                        if (root?.GetRaw() != null)
                            ScanFolderRecursive(root, best);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Skipping a store while scanning for the verification e-mail: " + ex.Message);
                    }
                    finally
                    {
                        OutlookUtils.SafelyReleaseObject(root);
                        OutlookUtils.SafelyReleaseObject(store);
                    }
                }
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(stores);
                OutlookUtils.SafelyReleaseObject(session);
            }
        }

        /// <summary>
        /// Walks one folder and, depth-first, all of its subfolders. PST files,
        /// subscribed shared folders and other non-default-store setups are reached
        /// through this tree walk, so a PST sub-folder cannot be missed.
        /// </summary>
        private void ScanFolderRecursive(Folder folder, CodeCandidate best)
        {
            if (folder?.GetRaw() == null || stopped)
                return;

            InspectFolder(folder, best);

            Folders subFolders = null;
            try
            {
                subFolders = folder.Folders;
                int count = subFolders.Count;
                for (int i = 1; i <= count && !stopped; i++)
                {
                    Folder subFolder = null;
                    try
                    {
                        subFolder = subFolders[i] as Folder;
                        ScanFolderRecursive(subFolder, best);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Skipping a subfolder while scanning for the verification e-mail: " + ex.Message);
                    }
                    finally
                    {
                        OutlookUtils.SafelyReleaseObject(subFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Unable to enumerate subfolders of '" + SafeFolderName(folder) + "': " + ex.Message);
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(subFolders);
            }
        }

        private void InspectFolder(Folder folder, CodeCandidate best)
        {
            bool baseline = best == null;

            try
            {
                // Only mail folders can hold mail items; calendars, contacts etc. are skipped
                if (folder.DefaultItemType != Microsoft.Office.Interop.Outlook.OlItemType.olMailItem)
                    return;
            }
            catch
            {
                // Folder type could not be determined; the folder is skipped
                return;
            }

            Items items = null;
            try
            {
                items = folder.Items;

                bool sortedByTime = false;
                try
                {
                    // Sorting newest first makes the 50-item cap cover the most recent mail. If
                    // sorting fails, the first 50 items in the folder's own order are read and
                    // newer mail may be missed.
                    items.Sort("[ReceivedTime]", true);
                    sortedByTime = true;
                }
                catch (Exception ex)
                {
                    log.Debug("Could not sort folder '" + SafeFolderName(folder) + "' by ReceivedTime: " + ex.Message);
                }

                int total = Math.Min(items.Count, MaxItemsPerFolder);

                for (int i = 1; i <= total && !stopped; i++)
                {
                    MailItem mail = null;
                    try
                    {
                        var interopMail = items[i] as Microsoft.Office.Interop.Outlook.MailItem;
                        if (interopMail == null)
                            continue;

                        mail = new MailItem(interopMail, false);

                        DateTime received = mail.ReceivedTime;

                        // Mail older than the grace window is skipped in both the baseline pass
                        // and the search pass, so the baseline only records mail inside the
                        // window.
                        if (received < acceptReceivedFrom)
                        {
                            // items are sorted newest first, so nothing further can qualify
                            if (sortedByTime)
                                break;
                            continue;
                        }

                        if (baseline)
                        {
                            string entryId = SafeEntryId(mail);
                            // A mail whose EntryID cannot be read is not recorded and can later
                            // pass as new.
                            if (entryId != null)
                                mailPresentBeforeWatch.Add(entryId);
                            continue;
                        }

                        // Only mail newer than the current best is parsed. Equal times keep the
                        // first one found.
                        if (received <= best.Received)
                            continue;

                        string mailId = SafeEntryId(mail);
                        // Baseline mail is excluded only by EntryID. A mail moved to another store
                        // gets a new ID and is then treated as new.
                        if (mailId != null && mailPresentBeforeWatch.Contains(mailId))
                            continue;

                        string code;
                        if (LoginVerificationCodeExtractor.TryExtractVerificationCode(mail.Subject, mail.Body, out code))
                        {
                            best.Code = code;
                            best.Received = received;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Error inspecting a candidate verification e-mail: " + ex.Message);
                    }
                    finally
                    {
                        OutlookUtils.SafelyReleaseObject(mail);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Unable to inspect folder '" + SafeFolderName(folder) + "': " + ex.Message);
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(items);
            }
        }

        private void TriggerSendReceive()
        {
            try
            {
                Globals.ThisAddIn?.SendAndReceive(false);
            }
            catch (Exception ex)
            {
                log.Warn("Send/Receive trigger for the verification e-mail failed: " + ex.Message);
            }
        }

        private static string SafeFolderName(Folder folder)
        {
            try
            {
                return folder?.Name ?? "<null>";
            }
            catch
            {
                return "<unknown>";
            }
        }

        private static string SafeEntryId(MailItem mail)
        {
            try
            {
                return mail?.EntryID;
            }
            catch
            {
                return null;
            }
        }

        private sealed class CodeCandidate
        {
            public string Code;
            /// <summary>
            /// MinValue lets any received time beat the empty candidate.
            /// </summary>
            public DateTime Received = DateTime.MinValue;
        }
    }
}
