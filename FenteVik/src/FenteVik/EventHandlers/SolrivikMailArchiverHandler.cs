using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FenteVik.EventHandlers
{
    /// <summary>
    /// Waits in the sent-items folder for the sent copy of a Solrivik delivery (matched by its mail
    /// uuid), attaches the uploaded original files to it, deletes the temporary folder and removes
    /// itself from the factory.
    /// </summary>
    public class SolrivikMailArchiverHandler : IDisposable
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Subject { get; }

        private readonly string mailUuid;
        private readonly string[] attachmentPaths;
        private readonly string temporaryAttachmentPath;
        private Items sentItems;
        private bool disposed;

        public SolrivikMailArchiverHandler(Folder folder, string subject, string mailUuid, string[] attachmentPaths, string temporaryAttachmentPath)
        {
            Subject = subject;
            this.mailUuid = mailUuid;
            this.attachmentPaths = attachmentPaths;
            this.temporaryAttachmentPath = temporaryAttachmentPath;
            sentItems = folder.Items;
            sentItems.ItemAdd += SolrivikMailArchiver_ItemAddEventHandler;
        }

        private void SolrivikMailArchiver_ItemAddEventHandler(object item)
        {
            if (item is Microsoft.Office.Interop.Outlook.MailItem interopMailItem)
            {
                MailItem mailItem = new MailItem(interopMailItem, true);
                log.Debug("Archive ItemAddEventHandler fired, scheduling archiving check for added item.");
                DelayUtils.RunDelayedOnUIThread(() => HandleMailArchiving(mailItem), ApplicationSettings.Default.TimeoutPostProcessingAfterSent);
            }
        }

        private void HandleMailArchiving(MailItem mailItem)
        {
            if (disposed || mailItem?.GetRaw() == null)
            {
                return;
            }
            try
            {
                var outlookMailItem = new OutlookMailItem(mailItem);
                var itemMailUuid = outlookMailItem.GetMailUuidFromCustomHeader();
                if (string.IsNullOrWhiteSpace(itemMailUuid) || itemMailUuid != mailUuid)
                {
                    log.Debug($"Item Added MailUuid: '{itemMailUuid}' does not match: '{mailUuid}' Item Attachments will NOT be archived!");
                    return;
                }
                log.Info($"Found matching item '{mailUuid}', archiving {attachmentPaths?.Length ?? 0} attachment(s).");
                outlookMailItem.AddAttachments((attachmentPaths ?? new string[0])
                    .Select(path => new KeyValuePair<string, string>(Path.GetFileName(path), path)).ToList());
            }
            catch (Exception ex)
            {
                log.Error($"Error archiving attachments of '{Subject}': {ex.Message}", ex);
                string subject = Subject != null && Subject.Length > 30 ? Subject.Substring(0, 27) + "..." : Subject;
                NotificationsController.Instance.AddNotification(Globals.ThisAddIn, new SolrivikErrorNotification(
                    SOLRIVIKStrings.Notification_ErrorArchivingTitle,
                    string.Format(SOLRIVIKStrings.Notification_ErrorArchivingText, subject, Environment.NewLine, ex.Message),
                    ex,
                    ApplicationSettings.Default.NotificationBackgroundErrorPriority));
            }
            FileUtils.DeleteFolder(temporaryAttachmentPath);
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (sentItems != null)
            {
                try
                {
                    sentItems.ItemAdd -= SolrivikMailArchiver_ItemAddEventHandler;
                }
                catch (Exception ex)
                {
                    log.Warn("Error removing Archive ItemAddEventHandler: " + ex.Message);
                }
                OutlookUtils.SafelyReleaseObject(sentItems);
                sentItems = null;
            }
            SolrivikMailArchiverHandlerFactory.RemoveSolrivikMailArchiver(this);
        }
    }
}
