/*
 * Watches a folder for a newly added mail whose Solrivik UUID matches a just-sent mail, decrypts
 * that mail in place using the sent mail and its attachments, and saves it. The constructor
 * subscribes to the folder's ItemAdd event and starts a one-shot lifetime timer. Each added mail
 * item is checked after a delay on the UI thread. A failed check or save is retried with growing
 * delays. Success, giving up on a matched item, or reaching the lifetime all end in Dispose, which
 * stops the timers, unsubscribes, releases the COM collection and removes the handler from
 * SolrivikMailDecrypterFactory.
 */
using WellaVia.Outlook;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using NLog;
using System;
using System.Reflection;
using System.Threading;
using System.Runtime;
using System.Windows.Forms;
using System.Collections.Generic;
using QuadaRio.Models.DataTypes;
using FenteVik.Controllers;

namespace FenteVik.EventHandlers
{
    public partial class SolrivikMailDecrypterHandler : IDisposable
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Upper bound on the attempt number: a failure on attempt 5 is not rescheduled.
        /// </summary>
        private const int maxDecryptionAttempts = 5;
        /// <summary>
        /// Saves per attempt: the first two failures sleep quickRetryDelayMilliseconds and try
        /// again, and the third rethrows into the scheduled-retry path.
        /// </summary>
        private const int maxQuickTriesPerAttempt = 3;
        private const int quickRetryDelayMilliseconds = 250;

        /// <summary>
        /// Indexed by attempt - 1 and clamped to the last entry, so after a failure on attempts 1
        /// to 4 the next attempt waits 5, 15, 30 or 60 seconds.
        /// </summary>
        private static readonly int[] retryDelaysInSeconds = { 5, 15, 30, 60 };

        public string Subject => sentSolrivikMail.Subject;

        private readonly SolrivikMail sentSolrivikMail;
        private readonly SolrivikFile[] sentAttachments;

        /// <summary>
        /// Holds the delayed UI-thread timers for the first check and for retries, so Dispose can
        /// stop any that have not fired yet.
        /// </summary>
        private readonly List<System.Windows.Forms.Timer> pendingTimers;
        private bool disposed;

        private const int maxLifetimeSeconds = 300;

        /// <summary>
        /// Kept in a field so the ItemAdd subscription stays on the same collection object that
        /// Dispose later unsubscribes from and releases.
        /// </summary>
        private Items sentItems;
        private readonly System.Threading.Timer lifetimeTimer;

        public SolrivikMailDecrypterHandler(Folder folder, SolrivikMail sentSolrivikMail, SolrivikFile[] sentAttachments)
        {
            this.sentSolrivikMail = sentSolrivikMail;
            this.sentAttachments = sentAttachments;
            pendingTimers = new List<System.Windows.Forms.Timer>();
            sentItems = folder.Items;
            sentItems.ItemAdd += SolrivikMailDecrypter_ItemAddEventHandler;
            // May be created off the UI thread (after the upload), so the lifetime ends on the UI thread by posting.
            SynchronizationContext ui = Globals.ThisAddIn?.UISynchronizationContext;
            // Fires once after 300 seconds (maxLifetimeSeconds * 1000 ms, with no period), so a
            // handler that never finds a match does not stay subscribed.
            lifetimeTimer = new System.Threading.Timer(_ =>
            {
                if (ui != null) ui.Post(__ => OnMaxLifetimeReached(), null);
                else OnMaxLifetimeReached();
            }, null, maxLifetimeSeconds * 1000, Timeout.Infinite);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard lets Dispose be called more than once: success, giving up and the
            // lifetime timer can each reach it, in any order.
            if (disposed)
            {
                return;
            }
            disposed = true;
            lifetimeTimer.Dispose();
            foreach (var timer in pendingTimers)
            {
                timer.Stop();
                timer.Dispose();
            }
            pendingTimers.Clear();
            if (sentItems != null)
            {
                try
                {
                    sentItems.ItemAdd -= SolrivikMailDecrypter_ItemAddEventHandler;
                }
                catch (Exception ex)
                {
                    log.Warn("Error removing Decrypt ItemAddEventHandler: " + ex.Message);
                }
                OutlookUtils.SafelyReleaseObject(sentItems);
                sentItems = null;
            }
            // Runs last, after the timers and the COM collection are released, so the factory
            // stops tracking this handler.
            SolrivikMailDecrypterFactory.RemoveSolrivikMailDecrypter(this);
        }

        private void DisplayDecryptErrorNotification(string subject, Exception exception)
        {
            // Example: a 40-character subject becomes its first 27 characters plus "...", 30
            // characters in total; a null subject passes through unchanged.
            if (subject != null && subject.Length > 30)
            {
                // show only the truncated subject in case of a very long string
                subject = subject.Substring(0, 27) + "...";
            }

            var solrivikErrorNotification = new SolrivikErrorNotification(
                SOLRIVIKStrings.Notification_ErrorArchivingTitle,
                string.Format(SOLRIVIKStrings.Notification_ErrorArchivingText, subject, Environment.NewLine, exception.Message),
                exception,
                ApplicationSettings.Default.NotificationBackgroundErrorPriority
            );

            // Show Error notification
            NotificationsController.Instance.AddNotification(Globals.ThisAddIn, solrivikErrorNotification);
        }

        /// <summary>
        /// Set after the first successful DecryptMail, so a retry that follows a failed save only
        /// saves again and does not call DecryptMail a second time.
        /// </summary>
        private bool mailDecrypted;

        private void HandleMailDecryption(MailItem mailItem)
        {
            HandleMailDecryption(mailItem, 1);
        }

        private void HandleMailDecryption(MailItem mailItem, int attempt)
        {
            // Scheduled checks can still fire after success or after the lifetime ends; once
            // disposed, they do nothing.
            if (disposed)
            {
                return;
            }

            bool itemMatched = false;
            try
            {
                if (mailItem?.GetRaw() != null && sentSolrivikMail != null)
                {
                    var outlookMailItem = new OutlookMailItem(mailItem);
                    var mailUuid = outlookMailItem.GetMailUuidFromCustomHeader();
                    if (string.IsNullOrWhiteSpace(mailUuid))
                    {
                        // If custom header doesn't exist or mail is forwarded / redirected and custom header is removed in this process,
                        // we need to search for the mail uuid in the body
                        mailUuid = outlookMailItem.GetSolrivikMailUuidFromEmailBody();
                    }

                    // A missing or whitespace UUID never matches. A non-matching item is only
                    // logged, and the handler keeps waiting for further ItemAdd events.
                    if (!string.IsNullOrWhiteSpace(mailUuid) && mailUuid == sentSolrivikMail.Uuid)
                    {
                        itemMatched = true;
                        log.Info($"Found matching item '{sentSolrivikMail.Uuid}' to decrypt (attempt {attempt}/{maxDecryptionAttempts}).");

                        log.Debug($"Decrypting mail '{ mailItem.Subject }'");
                        if (!mailDecrypted)
                        {
                            outlookMailItem.DecryptMail(sentSolrivikMail, sentAttachments);
                            mailDecrypted = true;
                        }

                        // Quick retries stay inside the current attempt. Only after the third
                        // failed Save does the exception leave this loop and reach the outer
                        // catch.
                        for (var quickTry = 1; ; quickTry++)
                        {
                            try
                            {
                                mailItem.Save();
                                break;
                            }
                            catch (Exception ex)
                            {
                                if (quickTry >= maxQuickTriesPerAttempt)
                                {
                                    throw;
                                }

                                log.Warn($"Error decrypting mail (quick try {quickTry}/{maxQuickTriesPerAttempt}), retrying immediately: {ex.Message}");
                                Thread.Sleep(quickRetryDelayMilliseconds);
                            }
                        }

                        log.Info($"Successfully decrypted sent mail '{sentSolrivikMail.Uuid}' on attempt {attempt}.");
                        // Ends the watch after success, so later ItemAdd events and pending timers
                        // are dropped.
                        Dispose();
                    }
                    else
                    {
                        log.Debug($"Item Added MailUuid: '{mailUuid}' does not match: '{sentSolrivikMail.Uuid}' Item Attachments will NOT be decrypted!");
                    }
                }
            }
            catch (Exception ex)
            {
                // itemMatched tells the error path whether the failure came after a UUID match,
                // which decides whether a notification is shown once retries run out.
                HandleMailDecryptionError(mailItem, attempt, itemMatched, ex);
            }
        }

        private void HandleMailDecryptionError(MailItem mailItem, int attempt, bool itemMatched, Exception ex)
        {
            if (attempt < maxDecryptionAttempts)
            {
                // The mail may not be in its final state at ItemAdd time (e.g. it
                // has not fully arrived or may be re-processed by a mail rule), so
                // the decryption or saving can fail transiently. Back off and retry.
                var delaySeconds = retryDelaysInSeconds[Math.Min(attempt - 1, retryDelaysInSeconds.Length - 1)];
                log.Warn($"Error handling mail decryption (attempt {attempt}/{maxDecryptionAttempts}), retrying in {delaySeconds}s: {ex.Message}");
                // The retry reuses the same MailItem wrapper and passes attempt + 1, so a failure
                // on attempt 5 lands in the give-up branch.
                pendingTimers.Add(DelayUtils.RunDelayedOnUIThread(() => HandleMailDecryption(mailItem, attempt + 1), delaySeconds));
            }
            else
            {
                // An error before any match is only logged, and the handler stays subscribed until
                // a later match or the end of its lifetime.
                if (itemMatched)
                {
                    log.Error($"Error handling mail decryption, giving up after {attempt} attempts: {ex.Message}", ex);

                    DisplayDecryptErrorNotification(sentSolrivikMail.Subject, ex);

                    Dispose();
                }
                else
                {
                    log.Error($"Error handling mail decryption: {ex.Message}", ex);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void SolrivikMailDecrypter_ItemAddEventHandler(object item)
        {
            // Added items that are not interop MailItems are ignored.
            if (item is Microsoft.Office.Interop.Outlook.MailItem interopMailItem)
            {
                MailItem mailItem = new MailItem(interopMailItem, true);
                log.Debug("Decrypt ItemAddEventHandler fired, scheduling decryption check for added item.");
                // The check is deferred by TimeoutPostProcessingAfterSent instead of running
                // inside the event, and it starts at attempt 1.
                pendingTimers.Add(DelayUtils.RunDelayedOnUIThread(() => HandleMailDecryption(mailItem), ApplicationSettings.Default.TimeoutPostProcessingAfterSent));
            }
        }

        private void OnMaxLifetimeReached()
        {
            log.Info("Decrypt ItemAddEventHandler " + base.GetHashCode().ToString() + " reached its maximum lifetime, removing it.");
            Dispose();
        }
    }
}
