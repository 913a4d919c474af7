/*
 * Watches one store's inbox for added mails and tries to auto-fill a pending login verification
 * code from each one. When automatic download is enabled, it requests Solrivik attachments for
 * mails whose headers carry a mail UUID and a NewDelivery notification type. Mails that cannot be
 * handled yet, because an inspector window is open or the primary account is not logged in, are
 * queued by EntryID. ProcessReceivedEmailsQueued later reopens them through the MAPI namespace and
 * requests their attachments. Dispose removes the ItemAdd subscription and releases the inbox
 * collection.
 */
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using NLog;
using System;
using System.Collections;
using System.Reflection;

namespace FenteVik.EventHandlers
{
    public partial class SolrivikMailReceivedHandler:IDisposable
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Taken from the inbox at construction and used to identify this store in log messages.
        /// </summary>
        public string StoreID
        {
            get;
        }

        /// <summary>
        /// Holds EntryID strings rather than mail objects, so queued mails keep no COM reference;
        /// each entry is cast back to string when dequeued.
        /// </summary>
        private readonly Queue receivedEmailsQueue;

        // kept for the handler's lifetime: the ItemAdd subscription lives on this collection
        private Items inboxItems;

        public SolrivikMailReceivedHandler(Folder inbox)
        {
            StoreID = inbox.StoreID;
            receivedEmailsQueue = new Queue();
            inboxItems = inbox.Items;
            inboxItems.ItemAdd += SolrivikMailReceivedHandler_ItemAddHandler;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The null check makes repeated Dispose calls harmless; the queue itself is left as it
            // is.
            if (inboxItems != null)
            {
                try
                {
                    inboxItems.ItemAdd -= SolrivikMailReceivedHandler_ItemAddHandler;
                }
                catch (Exception ex)
                {
                    log.Warn($"Error removing ItemAdd handler for {StoreID}: {ex.Message}");
                }
                OutlookUtils.SafelyReleaseObject(inboxItems);
                inboxItems = null;
            }
        }

        /// <summary>
        /// Public, and also called from the ItemAdd handler whenever no inspector is open, so
        /// earlier queued mails are handled first.
        /// </summary>
        public void ProcessReceivedEmailsQueued()
        {
            try
            {
                if (receivedEmailsQueue == null || receivedEmailsQueue.Count <= 0)
                {
                    // no attachments of previous notifications available
                    return;
                }

                // The MAPI namespace is fetched and released for each entry. Queued mails are
                // processed on the UUID header alone, without the NewDelivery or login checks used
                // when a mail arrives.
                while (receivedEmailsQueue.Count > 0)
                {
                    var receivedEmailsQueueEntryID = (string)receivedEmailsQueue.Dequeue();
                    var nameSpace = Globals.ThisAddIn.GetApplication().GetNamespace("MAPI");
                    var mailItem = nameSpace.GetMailItemFromID(receivedEmailsQueueEntryID);
                    OutlookUtils.SafelyReleaseObject(nameSpace);

                    // MailItem is still needed
                    if (mailItem?.GetRaw() != null)
                    {
                        var outlookMailItem = new OutlookMailItem(mailItem);
                        var mailUuid = outlookMailItem.GetMailUuidFromCustomHeader();
                        if (!string.IsNullOrWhiteSpace(mailUuid))
                        {
                            GetAttachmentsForOutlookMailItem(outlookMailItem, mailUuid);
                        }
                        else
                        {
                            // Never released MailItemWrapper
                            // This can cause performance issues
                            // Disposing it immediately is crucial in this loop
                            outlookMailItem.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the drain. The entry being processed has already been
                // dequeued, while later entries stay in the queue for the next call.
                log.Error($"Error during Processing of Received Emails for {StoreID}", ex);
            }
        }

        private static void TryFillLoginVerificationCode(OutlookMailItem outlookMailItem)
        {
            try
            {
                // Acts only while a sign-in target is waiting for an e-mail code; otherwise the
                // mail is left untouched.
                var target = EmailVerificationCodeTargets.Current;
                if (target == null || !target.IsAwaitingEmailValidationCode)
                {
                    return;
                }
                if (LoginVerificationCodeExtractor.TryExtractVerificationCode(outlookMailItem.Subject, outlookMailItem.Body, out var code))
                {
                    log.Info("Detected account-verification e-mail; auto-filling the login verification code.");
                    target.FillVerificationCode(code);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the attachment handling in the ItemAdd
                // handler still runs.
                log.Error($"Error checking incoming mail for a login verification code: {ex.Message}", ex);
            }
        }

        private void GetAttachmentsForOutlookMailItem(OutlookMailItem outlookMailItem, string mailUuid)
        {
            if (outlookMailItem == null || string.IsNullOrWhiteSpace(mailUuid))
            {
                return;
            }

            log.Debug($"Automatically getting attachments for mailUuid: {mailUuid}");

            // The wrapper is handed to the download call here and is not disposed by this class.
            DownloadController.Instance.CallGetAttachmentsForOutlookMail(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, outlookMailItem);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void SolrivikMailReceivedHandler_ItemAddHandler(object item)
        {
            if (item is Microsoft.Office.Interop.Outlook.MailItem)
            {
                var outlookMailItem = new OutlookMailItem(new MailItem((Microsoft.Office.Interop.Outlook.MailItem)item, true));

                // Try to extract a login verification code from account-verification
                // e-mails and supply it to the sign-in window. Done before any
                // download handling so it always happens.
                TryFillLoginVerificationCode(outlookMailItem);

                // When automatic download is off, the mail is used only for the verification code,
                // and its wrapper is disposed.
                if (ApplicationSettings.Default.AutoDownloadAndArchiveAttachment)
                {
                    WellaVia.Outlook.Application app = Globals.ThisAddIn.GetApplication();
                    if (app?.GetRaw() != null)
                    {
                        var inspectors = app.Inspectors;
                        // Only the count is needed, so the Inspectors collection is released right
                        // away.
                        var inspectorsCount = inspectors.Count;
                        OutlookUtils.SafelyReleaseObject(inspectors);
                        // An open inspector defers the mail: its EntryID is queued and the wrapper
                        // disposed, to be handled by a later ProcessReceivedEmailsQueued call.
                        if (inspectorsCount > 0)
                        {
                            receivedEmailsQueue.Enqueue(outlookMailItem.EntryID);
                            outlookMailItem.Dispose();
                            return;
                        }

                        ProcessReceivedEmailsQueued();
                    }

                    DelayUtils.DelayExecution();

                    var mailUuid = outlookMailItem.GetMailUuidFromCustomHeader();
                    var notificationType = outlookMailItem.GetNotificationTypeFromCustomHeader();
                    // Example: a UUID header with the notification type "newdelivery" matches,
                    // because the comparison ignores case; any other type only disposes the
                    // wrapper.
                    if (!string.IsNullOrWhiteSpace(mailUuid) &&
                        notificationType.Equals("NewDelivery", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (SessionController.PrimarySolrivikUserAccount.IsLoggedIn)
                        {
                            GetAttachmentsForOutlookMailItem(outlookMailItem, mailUuid);
                        }
                        else
                        {
                            // User isn't logged in yet (offline access), queue the mail for later processing
                            log.Debug($"Primary user is not yet logged in, adding to Queue mailUuid: {mailUuid}");
                            // Queued by EntryID so a later ProcessReceivedEmailsQueued call can
                            // reopen the mail.
                            receivedEmailsQueue.Enqueue(outlookMailItem.EntryID);
                            outlookMailItem.Dispose();
                        }
                    }
                    else
                    {
                        outlookMailItem.Dispose();
                    }
                }
                else
                {
                    outlookMailItem.Dispose();
                }
            }
        }
    }
}
