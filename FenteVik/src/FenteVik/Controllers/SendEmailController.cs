/*
 * Intercepts Outlook sends, decides whether a mail goes out through SOLRIVIK, checks it, and runs
 * the upload as a promise chain that registers the mail, uploads attachments, grants access for
 * the highest levels and sends it. SendSolrivikDelivery is the entry point: it resolves Submitbox
 * links, reaches a Yes, No or Cancel decision through ShouldSendViaSolrivik and CheckIfExcluded,
 * runs ValidateMailItem, and shows a ProgressBarForm that is recorded in activeUploads under its
 * UploadUuid. CallSOLRIVIK reports each outcome through OnSendDeliveryCompleted, which removes the
 * upload entry and raises SendDeliveryCompleted. SendMail then finishes the Outlook side and
 * raises SendEmailCompleted, which ends the UI-thread wait in WaitForSendCompletion. The shared
 * state is the lazily created Instance, the lock-guarded activeUploads map, and the add-in's
 * IsSendingInline flag and OutlookMailsSending counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuadaRio;
using QuadaRio.Controllers;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using WellaVia.Outlook;
using FenteVik.EventHandlers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using FenteVik.Views;
using Microsoft.Office.Interop.Outlook;
using RSG;
using Exception = System.Exception;

namespace FenteVik.Controllers
{
    /// <summary>
    /// Decides whether an outgoing mail goes through SOLRIVIK, validates it, starts the upload through
    /// a progress form, and tracks active uploads by UploadUuid until each reports completion.
    /// </summary>
    public class SendEmailController : SessionController
    {
        /// <summary>
        /// Backing field for Instance. It is created on the first read of Instance and reused
        /// afterwards, so callers that go through Instance share its events and its activeUploads
        /// map.
        /// </summary>
        private static SendEmailController instance = null;

        // Pass Event From Child to Views
        public event SendDeliveryCompletedHandler SendDeliveryCompleted;
        /// <summary>
        /// Raised by OnSendEmailCompleted. Its flag is true only after SendMail handed the upload
        /// result to the interceptor or the mail item. WaitForSendCompletion attaches a temporary
        /// handler to this event to end its wait loop.
        /// </summary>
        public event SendEmailCompletedHandler SendEmailCompleted;
        /// <summary>
        /// Raised by OnGetMailTfaRecipientsCompleted after a Tfa recipient lookup.
        /// OnSendEmailCompleted attaches a handler that removes itself before it starts a lookup.
        /// </summary>
        public event GetMailTfaRecipientsCompletedHandler GetMailTfaRecipientsCompleted;

        /// <summary>
        /// Maps each in-flight upload's UploadUuid to its progress form. AddActiveUpload adds an
        /// entry after the form is shown, and RemoveActiveUpload removes it when
        /// OnSendDeliveryCompleted runs. A nonzero count blocks a new inline send in
        /// CheckForInlineSendAndValidateIsNotAlreadySending and drives the wait in
        /// CancelAllUploads.
        /// </summary>
        private readonly Dictionary<String, ProgressBarForm> activeUploads = new Dictionary<String, ProgressBarForm>();

        /// <summary>
        /// Guards additions, removals and the cancel loop over activeUploads. Completion reports
        /// can remove entries while other code adds or enumerates them.
        /// </summary>
        private readonly object activeUploadsLock = new object();

        public SendEmailController()
        {
            // Creates the logger named after this type. The controller needs no other setup, so
            // Instance can create it on demand.
            this.logger = NLogFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Returns the single shared controller and creates it on the first read.
        /// SendSolrivikDelivery and WaitForSendCompletion reach the controller's methods and
        /// SendEmailCompleted through this property.
        /// </summary>
        public static SendEmailController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SendEmailController();
                }

                return instance;
            }
        }

        /// <summary>
        /// Number of uploads still registered, or 0 if the map is missing. Inline sends and
        /// CancelAllUploads use it to tell whether anything is still running.
        /// </summary>
        public int ActiveUploadsCount
        {
            get
            {
                if (activeUploads == null)
                {
                    return 0;
                }
                return activeUploads.Count;
            }
        }

        /// <summary>
        /// Registers a shown progress form under its UploadUuid. A null form or a blank UploadUuid
        /// is skipped without a message. Because Dictionary.Add is used, a UploadUuid that is
        /// already present throws an ArgumentException to the caller, which is SendUpload in this
        /// file.
        /// </summary>
        public void AddActiveUpload(ProgressBarForm frmProgress)
        {
            if (activeUploads != null && frmProgress != null && !string.IsNullOrWhiteSpace(frmProgress.UploadUuid))
            {
                lock (activeUploadsLock)
                {
                    logger.Debug("Adding Active Upload Uuid: " + frmProgress.UploadUuid + " to ActiveUploads List");
                    activeUploads.Add(frmProgress.UploadUuid, frmProgress);
                }

            }
        }

        /// <summary>
        /// Unregisters an upload by UUID and is called from OnSendDeliveryCompleted, so each
        /// reported completion frees its slot. A blank UUID or an empty map does nothing, and an
        /// unknown UUID is only logged, so a second report for the same upload does no harm.
        /// </summary>
        public void RemoveActiveUpload(string uploadUuid)
        {
            if (activeUploads != null && activeUploads.Count > 0 && !string.IsNullOrWhiteSpace(uploadUuid))
            {
                lock (activeUploadsLock)
                {
                    if (activeUploads.ContainsKey(uploadUuid))
                    {
                        logger.Debug("Removing Active Upload Uuid: " + uploadUuid + " from ActiveUploads List");
                        activeUploads.Remove(uploadUuid);
                    }
                    else
                    {
                        logger.Debug("Active Upload Uuid: " + uploadUuid + " is not in ActiveUploads List");
                    }
                }

            }
        }

        /// <summary>
        /// Asks every registered progress form to cancel without prompting, then pumps Windows
        /// messages while it waits for the cancelled uploads to report back and remove their
        /// entries. The lock is released before the wait so that RemoveActiveUpload can take it as
        /// each upload finishes.
        /// </summary>
        public void CancelAllUploads()
        {
            if (activeUploads != null && activeUploads.Count > 0)
            {
                lock (activeUploadsLock)
                {
                    // Cancel all transfers
                    foreach (ProgressBarForm frmProgress in activeUploads.Values)
                    {
                        logger.Info("Cancelling Active Upload Uuid: " + frmProgress.UploadUuid);
                        frmProgress.CancelSilently();
                    }
                }

                logger.Debug("Waiting for Uploads to cancel for (30 seconds max)...");
                // 3000 iterations with a 10 ms sleep give the 30-second ceiling named in the log
                // message. Each iteration also runs DoEvents, so the real wait can be longer than
                // 30 seconds.
                int timeout = 3000;
                while (activeUploads.Count > 0 && timeout > 0)
                {
                    // Lets queued UI work, such as progress form handlers, run while this loop
                    // holds the thread, so uploads can finish cancelling and leave the map.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(10);
                    timeout--;
                }

                // A timeout still above 0 means the map emptied before all 3000 iterations were
                // used.
                if (timeout > 0)
                {
                    logger.Debug("All Uploads cancelled");
                }
                else
                {
                    logger.Debug("Some pending Uploads failed to terminate");
                }
            }
            else
            {
                logger.Debug("No pending Uploads to terminate");
            }
        }

        /// <summary>
        /// Entry point for a send. Setting cancel to true stops Outlook's own send. Unresolved
        /// Submitbox links in the body are resolved first, and if that fails the error is shown and
        /// the send is cancelled. Any exception thrown further down, including from SendUpload or
        /// ProceedWithSendEvent, is shown in an ExceptionDialog and also cancels the send.
        /// </summary>
        public void SendSolrivikDelivery(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount,
            SolrivikNewMailInterceptor interceptor, OutlookMailItem mailItem,
            bool waitForCompletion, int selectedSecurityLevel, int selectedExpirationDays, String selectedLinkLanguage,
            IWin32Window parentWindow, ref bool cancel)
        {
            try
            {
                // Starts as Success, so a mail without unresolved Submitbox links goes straight on
                // to the send decision.
                var resolveLinkResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);

                // SubmitBoxes CHECK
                if (SubmitboxController.Instance.AreUnresolvedSubmitboxLinksInMessage(mailItem))
                {
                    resolveLinkResult = SubmitboxController.Instance.ResolveSubmitboxLinks(thisAddIn, userAccount, mailItem, parentWindow, null);
                }

                if (resolveLinkResult.Passed)
                {
                    # region Outlook Send Button Event

                    // Separates Outlook's own Send button from a send started by SOLRIVIK
                    // controls. Only the Send button goes through the ask-or-auto decision in
                    // ProceedWithSendEvent, and its result decides whether Outlook's send
                    // continues.
                    bool buttonPressed = mailItem.DefaultSendButtonPressed;
                    if (buttonPressed)
                    {
                        // The return value becomes the cancel flag. False lets Outlook send the
                        // mail normally. True stops it, for example when the SOLRIVIK upload
                        // handles the mail, the user pressed Cancel, or the mail item could not be
                        // saved.
                        cancel = Instance.ProceedWithSendEvent(thisAddIn, userAccount, interceptor, mailItem, waitForCompletion, selectedSecurityLevel, selectedExpirationDays, selectedLinkLanguage, parentWindow);
                    }
                    else
                    {
                        // Send Encrypted - this assumes that it was triggered elsewhere
                        if (thisAddIn != null && !thisAddIn.IsSendingInline)
                        {
                            // Sends through SOLRIVIK without asking and ignores the result,
                            // leaving cancel unchanged. defaultOutlookSendButtonClicked is false
                            // here, so an empty subject leads to a question in CheckMailSubject,
                            // and sendOutlookMailAtCompletion is true. waitForCompletion plays no
                            // part on this path.
                            Instance.SendUpload(thisAddIn, userAccount, interceptor, mailItem, false, true, selectedSecurityLevel, selectedExpirationDays, selectedLinkLanguage, parentWindow);
                        }
                        else
                        {
                            logger.Info("Send not allowed, is already sending In Line");
                            // Shown while an inline send is still running, which
                            // WaitForSendCompletion marks through IsSendingInline until SendMail
                            // clears it. A null add-in also reaches this message.
                            MessageBox.Show(interceptor?.Win32WindowHndl, SOLRIVIKStrings.Error_InlineSending, SOLRIVIKStrings.Error_InlineSendingTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    # endregion
                }
                else
                {
                    // Submitbox resolution did not pass, so its result is shown and Outlook's send
                    // is stopped while the links are still unresolved.
                    MessageBoxUtils.ShowError(parentWindow, resolveLinkResult);
                    cancel = true;
                }

            }
            catch (Exception ex)
            {
                // Errors are shown in a modal dialog, and the send is cancelled so Outlook does
                // not go on after a failure anywhere in the SOLRIVIK path.
                var exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
                cancel = true;
            }
        }

        /// <summary>
        /// Returns true when the event handling has completed and the Send Event Handling can stop
        /// </summary>
        /// <param name="thisAddIn"></param>
        /// <param name="userAccount"></param>
        /// <param name="interceptor"></param>
        /// <param name="mailItem"></param>
        /// <param name="waitForCompletion"></param>
        /// <param name="selectedSecurityLevel"></param>
        /// <param name="selectedExpirationDays"></param>
        /// <param name="selectedLinkLanguage"></param>
        /// <param name="parentWindow"></param>
        /// <returns></returns>
        private bool ProceedWithSendEvent(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikNewMailInterceptor interceptor, OutlookMailItem mailItem, bool waitForCompletion, int selectedSecurityLevel, int selectedExpirationDays, String selectedLinkLanguage,
            IWin32Window parentWindow)
        {
            // cancelSend is handed back as Outlook's cancel flag. It stays false unless a SOLRIVIK
            // send was started, failed or was refused, or the user cancelled.
            bool cancelSend = false;
            bool proceed = true;
            // If any precondition fails, including having no available security level, the method
            // returns false and Outlook sends the mail normally without SOLRIVIK.
            if (thisAddIn != null && userAccount != null && userAccount.IsLoggedIn && mailItem != null 
                && SettingsController.Instance.CalculateAvailableSecurityLevelsCount(userAccount) > 0)
            {
                // Login state from the base class, checked separately from userAccount.IsLoggedIn
                // above. When it is false the method returns false and Outlook's send goes ahead
                // unchanged.
                if (!IsLoggedIn)
                {
                    proceed = false;
                    cancelSend = false;  // don't cancel send event when this fails, so they can login
                }

                if (proceed)
                {
                    // Save - Just to be safe
                    if (!mailItem.Save(false)) // failure to save means that this mail items is corrupt. Bail out!
                    {
                        // Returning true here cancels Outlook's send, because the mail item could
                        // not be saved.
                        return true;  // ABORT
                    }

                    // Yes means send through SOLRIVIK, No means send normally through Outlook, and
                    // Cancel means stop the send. See ShouldSendViaSolrivik for how each value is
                    // reached.
                    var showVerificationDialogResult = ShouldSendViaSolrivik(thisAddIn, mailItem, parentWindow);

                    // Can turn a Yes into Cancel when another upload or Outlook send is still
                    // running and the caller waits for completion.
                    showVerificationDialogResult = CheckForInlineSendAndValidateIsNotAlreadySending(thisAddIn, interceptor, waitForCompletion, showVerificationDialogResult);
                    
                    // On Yes, the flag returned by CheckSecurityLevelAndSendWithSolrivik becomes
                    // the cancel value. It is false only when the upload was started, waited for
                    // and reported as sent.
                    if (showVerificationDialogResult == DialogResult.Yes)
                    {
                        // Check the security level
                        cancelSend = CheckSecurityLevelAndSendWithSolrivik(thisAddIn, interceptor, mailItem, waitForCompletion, selectedSecurityLevel,
                            selectedExpirationDays, selectedLinkLanguage, parentWindow, cancelSend);
                    }
                    else if (showVerificationDialogResult == DialogResult.No)
                    {
                        // Remove SOLRIVIK attachments when sending normally
                        if (mailItem.HasSOLRIVIKAttachments())
                        {
                            // A normal send removes the SOLRIVIK placeholder attachments first,
                            // and cancelSend stays false so Outlook then sends the mail itself.
                            mailItem.RemoveSOLRIVIKAttachments();
                        }
                    }
                    else
                    {
                        // Cancel is Pressed
                        cancelSend = true;
                    }
                }
            }

            return cancelSend;
        }

        /// <summary>
        /// Picks a sending account, checks that it is authorized, and starts the upload. It returns
        /// the flag that becomes Outlook's cancel value. keepInspectorOpen arrives as false from
        /// ProceedWithSendEvent and is returned unchanged only when the upload was started, waited
        /// for and reported as sent; in every other case the method returns true.
        /// </summary>
        private bool CheckSecurityLevelAndSendWithSolrivik(ISolleVoAddIn thisAddIn, SolrivikNewMailInterceptor interceptor,
            OutlookMailItem mailItem, bool waitForCompletion, int selectedSecurityLevel, int selectedExpirationDays,
            string selectedLinkLanguage, IWin32Window parentWindow, bool keepInspectorOpen)
        {
            bool sendResult = false;
            // Level 0 means no security level was chosen. The warning is shown and sendResult
            // stays false, so the flag returned below is true.
            if (selectedSecurityLevel != 0)
            {
                // Chooses the sending account from the mail's SenderEmailAddress. The call can
                // also change selectedExpirationDays through ref before SendUpload reads it. A
                // null account skips the upload, and the method then returns true.
                SolrivikUserAccount useSendingUserAccount = MessageUtils.SelectUserAccount(ref selectedExpirationDays, mailItem.SenderEmailAddress);
                if (useSendingUserAccount != null)
                {
                    if (AuthorizationController.Instance.CheckSelectedUserAccountIsAuthorized(thisAddIn, useSendingUserAccount))
                    {
                        // sendOutlookMailAtCompletion is passed as !waitForCompletion. The flag
                        // that SendMail later forwards is therefore false exactly when this thread
                        // waits for the result.
                        sendResult = SendUpload(thisAddIn, useSendingUserAccount, interceptor, mailItem, true, !waitForCompletion,
                            selectedSecurityLevel, selectedExpirationDays, selectedLinkLanguage, parentWindow);
                    }
                    else
                    {
                        logger.Error("Unabled to Authorize Selected User Account!");
                    }
                }
            }
            else
            {
                MessageBox.Show(SOLRIVIKStrings.SolrivikSecurityWarning, SOLRIVIKStrings.Application_Caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            logger.Debug(sendResult ? "Sending Delivery from Outlook Send Button" : "Failed Sending Delivery from Outlook Send Button");

            // The single & evaluates both operands, but both are plain bools, so it acts as a
            // logical and. Only an upload that was started with waitForCompletion set leads to the
            // wait.
            if (sendResult & waitForCompletion)
            {
                // Blocks on the UI thread until SendEmailCompleted fires. A failed send turns the
                // result into true.
                keepInspectorOpen = WaitForSendCompletion(thisAddIn, keepInspectorOpen);
            }
            else
            {
                // Sending via Outlook at this point causes a threading issue when the ProgressBar is shown
                keepInspectorOpen = true;
            }

            return keepInspectorOpen;
        }

        /// <summary>
        /// Pumps messages on the calling thread until OnSendEmailCompleted raises
        /// SendEmailCompleted, and captures whether the mail was sent. IsSendingInline is set
        /// first, so SendSolrivikDelivery refuses other sends in the meantime, and SendMail clears
        /// it in its finally block. The temporary handler is removed after the wait so later sends
        /// are not affected.
        /// </summary>
        private bool WaitForSendCompletion(ISolleVoAddIn thisAddIn, bool keepInspectorOpen)
        {
            // A Mail is Sending...
            thisAddIn.IsSendingInline = true;

            bool completed = false;
            bool sendResult = false;
            // The lambda sets the captured locals that the loop below polls after each DoEvents
            // call.
            SendEmailCompletedHandler sendSolrivikEmailCompleted = (sender, sent) =>
            {
                logger.Debug("Send Delivery Completed Event Raised");
                sendResult = sent;
                completed = true;
            };

            Instance.SendEmailCompleted += sendSolrivikEmailCompleted;

            logger.Debug("Waiting for Completion on UI Thread...");
            // Keeps calling DoEvents with no sleep and leaves the loop when the handler above sets
            // completed.
            while (!completed)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            logger.Debug("Upload Completed, Wait completed");

            Instance.SendEmailCompleted -= sendSolrivikEmailCompleted;
            
            // Don't Abort on failed send
            if (!sendResult)
            {
                // After a failed send the method returns true, which stops Outlook's own send
                // event.
                keepInspectorOpen = true;
            }

            return keepInspectorOpen;
        }

        /// <summary>
        /// Allows one inline send at a time. Only a Yes with waitForCompletion set is checked. Any
        /// registered upload, or an Outlook send still counted in OutlookMailsSending, turns it
        /// into Cancel. Other results pass through unchanged.
        /// </summary>
        private DialogResult CheckForInlineSendAndValidateIsNotAlreadySending(
            ISolleVoAddIn thisAddIn, SolrivikNewMailInterceptor interceptor, bool waitForCompletion,
            DialogResult showVerificationDialogResult)
        {
            // Only allow one Send event at a time when in inline mode
            if (showVerificationDialogResult == DialogResult.Yes & waitForCompletion)
            {
                // Example: with one upload still in activeUploads and OutlookMailsSending at 0,
                // the warning box appears and the result is Cancel. With OutlookMailsSending at 1,
                // the result is Cancel without a box.
                if (ActiveUploadsCount > 0 || thisAddIn.OutlookMailsSending > 0)
                {
                    logger.Info("Send Inline not allowed, is already sending");

                    if (thisAddIn.OutlookMailsSending == 0)
                    {
                        MessageBox.Show(interceptor?.Win32WindowHndl, SOLRIVIKStrings.Error_InlineSending, SOLRIVIKStrings.Error_InlineSendingTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    // Always cancel the event raised, so that Outlook.Send() doesn't get hit!
                    showVerificationDialogResult = DialogResult.Cancel;
                }
            }

            return showVerificationDialogResult;
        }


        #region Send SOLRIVIK

        /// <summary>
        /// Checks the mail and starts the upload form, returning true once the form is shown and
        /// registered. It returns false when the mail could not be saved, a check failed, no
        /// session user was found, or a COM error occurred; a COM error is also shown in a dialog.
        /// Other exception types propagate to the caller.
        /// </summary>
        private bool SendUpload(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount,
           SolrivikNewMailInterceptor interceptor, OutlookMailItem mailItem,
           bool defaultOutlookSendButtonClicked, bool sendOutlookMailAtCompletion,
           int selectedSecurityLevel, int selectedExpirationDays, String selectedLinkLanguage,
           IWin32Window parentWindow)
        {
            bool result = false;

            if (mailItem != null)
            {
                try
                {
                    SolrivikUser sessionUser = null;

                    // Save - Just to be safe
                    if (!mailItem.Save(false)) // failure to save means that this mail items is corrupt. Bail out!
                    {
                        return result; // ABORT
                    }

                    if (userAccount != null && userAccount.IsLoggedIn)
                    {
                        // Settings are loaded when the session has no client config yet, because
                        // CheckSecurityLevel, CheckExpirationDays and CheckMessageLength treat a
                        // missing SessionClientConfig as a failed check.
                        if (userAccount.CurrentClientContextSession != null
                            && userAccount.CurrentClientContextSession.SessionClientConfig == null)
                        {
                            SettingsController.Instance.GetSOLRIVIKSettings(thisAddIn, userAccount, parentWindow);
                        }
                    }

                    // Recorded on the mail item before the checks and the upload run. Either
                    // ordinary attachments or SOLRIVIK placeholders make it true.
                    mailItem.HasRealAttachmentsAtSend = (mailItem.HasAttachments() || mailItem.HasSOLRIVIKAttachments());

                    var isValid = ValidateMailItem(thisAddIn, defaultOutlookSendButtonClicked, mailItem, userAccount,
                        selectedSecurityLevel,
                        selectedExpirationDays, parentWindow);

                    if (isValid)
                    {
                        // Fetched only after all checks pass. A null session user leaves result
                        // false and no form is created.
                        sessionUser = GetSessionUser(thisAddIn, userAccount, parentWindow);
                    }

                    if (isValid && sessionUser != null)
                    {
                        // The form receives this controller and every send option. Its UploadUuid
                        // becomes the activeUploads key that RemoveActiveUpload later looks up.
                        var frmProgress = new ProgressBarForm(this, thisAddIn, userAccount, interceptor, mailItem,
                            sendOutlookMailAtCompletion,
                            selectedSecurityLevel,
                            selectedExpirationDays,
                            selectedLinkLanguage,
                            sessionUser,
                            parentWindow);

                        // Is Async -  no need to call frmProgress.Close()
                        frmProgress.Show(parentWindow);
                        // Registered only after Show, so a form whose constructor or Show throws
                        // is not counted as an active upload.
                        AddActiveUpload(frmProgress);
                        result = true;
                    }
                }
                catch (COMException COMEx)
                {
                    ExceptionDialog excDlg = new ExceptionDialog(COMEx);
                    excDlg.ShowDialog();
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the mail item's sent-items folder, or null when it cannot be read. A null item
        /// throws an ArgumentNullException that the general catch logs, so callers get null in that
        /// case too. Callers test GetRaw() on the result before using it.
        /// </summary>
        private WellaVia.Outlook.Folder GetSaveSentMessageFolder(OutlookMailItem item)
        {
            WellaVia.Outlook.Folder savedFolder = null;
            try
            {
                if (item == null)
                {
                    throw new ArgumentNullException(nameof(item));
                }

                savedFolder = item.SaveSentMessageFolder;
            }
            catch (COMException comEx)
            {
                // A COM failure is logged only as a warning, since the log text treats it as
                // normal for non-Exchange servers, and null is returned.
                logger.Warn("Failed find SaveSentMessageFolder folder. This is the normal behaviour for non-exchange servers.", comEx);

            }
            catch (Exception ex)
            {
                logger.Error("Failed to access sent message folder via SaveSentMessageFolder property", ex);
              
            }
            return savedFolder;
        }


        /// <summary>
        /// Returns Yes, No or Cancel for whether to use SOLRIVIK. The automatic criteria decide
        /// first, then exclusions can force No or Cancel, and when the value is not Yes and nothing
        /// was excluded the user may be asked. Example: with auto-send off, no criteria matched, no
        /// placeholders and SettingsAskForSolrivik off, the result is No with no dialog, so Outlook
        /// sends the mail normally.
        /// </summary>
        private DialogResult ShouldSendViaSolrivik(ISolleVoAddIn thisAddIn, OutlookMailItem mailItem,
            IWin32Window parentWindow)
        {
            DialogResult sendWithSOLRIVIK = CheckIfAutoSending(thisAddIn, mailItem);

            // CheckIfExcluded acts only on a Yes, so a No from the criteria always reaches the
            // prompts below. A Yes given in those prompts is not checked for exclusions here;
            // CheckRecipients and CheckFileNames reject such mails later during the checks.
            if (!CheckIfExcluded(mailItem, parentWindow, ref sendWithSOLRIVIK))
            {
                if (sendWithSOLRIVIK != DialogResult.Yes )
                {
                    // Existing SOLRIVIK attachments always prompt, even when SettingsAskForSolrivik is
                    // off.
                    if (mailItem.HasSOLRIVIKAttachments())
                    {
                        // Mails with existing placeholders get a Yes/No/Cancel question, and the
                        // answer is returned as it is.
                        sendWithSOLRIVIK = MessageBox.Show(SOLRIVIKStrings.Outlook_ExistsSOLRIVIKAttach, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    }
                    else if (ApplicationSettings.Default.SettingsAskForSolrivik)
                    {
                        sendWithSOLRIVIK = ConfirmSendingBySolrivik(parentWindow);
                    }
                }
            }
            return sendWithSOLRIVIK;
        }

        /// <summary>
        /// Returns Yes to automatically invoke the SOLRIVIK sending process, otherwise returns the 
        /// current system preference - Yes or No/
        /// </summary>
        /// <param name="thisAddIn"></param>
        /// <param name="mailItem"></param>
        /// <returns></returns>
        private DialogResult CheckIfAutoSending(ISolleVoAddIn thisAddIn, OutlookMailItem mailItem)
        {
            // When global auto-send is on, Yes is returned without evaluating any per-mail
            // criteria.
            return ApplicationSettings.Default.SettingsAutoSendSolrivik ? DialogResult.Yes : CheckMailItemForAutoSendWithSolrivikCriteria(thisAddIn, mailItem);
        }

        /// <summary>
        /// Permits automatically invoke of the SOLRIVIK sending process
        /// when certain system preferences match this mailItem's properties.
        /// 
        /// Otherwise - Returns No.
        /// </summary>
        /// <param name="thisAddIn"></param>
        /// <param name="mailItem"></param>
        /// <returns>Yes or No for on/off, respectively - Never Cancel </returns>
        private DialogResult CheckMailItemForAutoSendWithSolrivikCriteria(ISolleVoAddIn thisAddIn, OutlookMailItem mailItem)
        {
            // The criteria are tried in order, and the first one that matches sets Yes. Each later
            // check is guarded by autoSend != Yes, so it is not evaluated once one has matched. If
            // none match the result stays No, never Cancel.
            var autoSend = DialogResult.No;

            // Attachment Size Check
            if (CheckAttachmentSizeAgainstMinAttachSize(thisAddIn, mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            // Specific Domain Check
            if (autoSend != DialogResult.Yes && CheckForAnyRecipientsInSpecifiedDomains(mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            // Has SOLRIVIK Attachment or Has Download Button
            if (autoSend != DialogResult.Yes && CheckHasSolrivikAttachmentsOrDownloadButton(mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            // Attachment Name Check
            if (autoSend != DialogResult.Yes && CheckAttachmentNamesForInclusion(mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            // Subject Matches
            if (autoSend != DialogResult.Yes && CheckSubjectForInclusion(mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            // High Importance Flag
            if (autoSend != DialogResult.Yes && CheckImportanceForInclusion(mailItem))
            {
                autoSend = DialogResult.Yes;
            }

            return autoSend;
        }

        /// <summary>
        /// Both conditions must hold: the size rule is enabled and the total attachment size is
        /// strictly greater than the minimum. A total equal to the minimum does not auto-send. The
        /// add-in's temporary attachment path is passed to the size calculation.
        /// </summary>
        private static bool CheckAttachmentSizeAgainstMinAttachSize(ISolleVoAddIn thisAddIn, OutlookMailItem mailItem)
        {
            return  ApplicationSettings.Default.SettingAutoSendSOLRIVIKBasedOnAttachSize &&
                    mailItem.GetTotalAttachmentFileSizesMB(thisAddIn.TemporaryAttachmentPath) >
                    ApplicationSettings.Default.SettingMinAttachSizeToAutoSendSOLRIVIK;
        }

        /// <summary>
        /// True when the domain rule is on and MailItemUtils finds recipients in the configured
        /// domain list, which is first copied to a string array.
        /// </summary>
        private static bool CheckForAnyRecipientsInSpecifiedDomains(OutlookMailItem mailItem)
        {
            return ApplicationSettings.Default.SendWithSolrivikIfSpecificDomain &&
                   MailItemUtils.AreRecipientsInDomains(mailItem,
                       ApplicationSettings.Default.SpecificDomains.Cast<string>().ToArray());
        }

        /// <summary>
        /// A placeholder attachment or a download button in the HTML body is enough on its own to
        /// auto-send.
        /// </summary>
        private static bool CheckHasSolrivikAttachmentsOrDownloadButton(OutlookMailItem mailItem)
        {
            return mailItem.HasSOLRIVIKAttachments() || CheckDownloadButtonIsPresent(mailItem);
        }

        /// <summary>
        /// An empty or whitespace-only include pattern turns this check off. Otherwise any
        /// attachment name that matches the regex makes the mail auto-send.
        /// </summary>
        private static bool CheckAttachmentNamesForInclusion(OutlookMailItem mailItem)
        {
            return !string.IsNullOrWhiteSpace(ApplicationSettings.Default.FileNamesToIncludeRegEx) &&
                      MailItemUtils.AreAnyFileNamesRegExMatch(mailItem, ApplicationSettings.Default.FileNamesToIncludeRegEx).Count > 0;
        }

        /// <summary>
        /// Same rule as for attachment names, applied to the subject with its own include regex.
        /// </summary>
        private static bool CheckSubjectForInclusion(OutlookMailItem mailItem)
        {
            return !string.IsNullOrWhiteSpace(ApplicationSettings.Default.SubjectsToIncludeRegEx) &&
                      MailItemUtils.IsSubjectsRegExMatch(mailItem, ApplicationSettings.Default.SubjectsToIncludeRegEx);
        }

        /// <summary>
        /// Only olImportanceHigh counts, so normal and low importance never trigger auto-send.
        /// </summary>
        private static bool CheckImportanceForInclusion(OutlookMailItem mailItem)
        {
            return ApplicationSettings.Default.IncludeHighImportance && mailItem.Importance == OlImportance.olImportanceHigh;
        }

        /// <summary>
        /// 
        /// Checks to see if this mailItem should be blocked
        /// from being sent via SOLRIVIK
        /// 
        /// </summary>
        /// <returns>true if mailItem is in excluded domain, forcing to go via regular Outlook</returns>
        private bool CheckIfExcluded(OutlookMailItem mailItem, IWin32Window parentWindow, ref DialogResult sendWithSOLRIVIK)
        {
            // Returns true when an exclusion applied, and ShouldSendViaSolrivik then returns the
            // adjusted value without asking. Both checks run only while the value is still Yes.
            var excluded = false;
            // blacklist enabled and IF they are going to send with SOLRIVIK
            if (sendWithSOLRIVIK == DialogResult.Yes && CheckForExcludedRecipients(mailItem, out var recipientsInExcludedDomains))
            {
                excluded = true;  // email needs to be sent as normal email

                // With the warning suppressed, the mail is switched to a normal send without
                // showing a dialog.
                if (ApplicationSettings.Default.SuppressExcludedRecipientsWarning)
                {
                    // No point in displaying the dialog - Choose to send as 'No' when suppressed
                    sendWithSOLRIVIK = DialogResult.No;
                    logger.Info("Suppress Excluded Recipients Warning is SET. Mail is blacklisted and will automatically be sent normally!");
                }
                else
                {
                    // ASK if they want to send as normal email
                    var confirmNormalSendDialog = new ExcludedConfirmNormalSendDialog(recipientsInExcludedDomains);
                    // Only OK switches to a normal send. The do-not-ask choice is saved, so later
                    // excluded mails go straight to the suppressed branch above.
                    if (confirmNormalSendDialog.ShowDialog(parentWindow) == DialogResult.OK)
                    {
                        // Send via default Outlook Method
                        sendWithSOLRIVIK = DialogResult.No;

                        if (confirmNormalSendDialog.DoNotAskAgain)
                        {
                            // Suppress Warning
                            ApplicationSettings.Default.SuppressExcludedRecipientsWarning = true;
                            ApplicationSettings.Default.Save();
                        }
                    }
                    else
                    {
                        // Closing the dialog other than with OK cancels the send entirely, not
                        // just the SOLRIVIK part.
                        sendWithSOLRIVIK = DialogResult.Cancel;  // CANCEL SENDING ENTIRELY
                    }

                    // Disposed here because a form shown with ShowDialog is not disposed when it
                    // closes.
                    confirmNormalSendDialog.Dispose();
                }
            }

            // The file-name deny list runs only while the value is still Yes, so it is skipped
            // after an OK or a Cancel above. A match switches to a normal send without asking,
            // unlike the recipient case.
            if (sendWithSOLRIVIK == DialogResult.Yes &&
                !string.IsNullOrWhiteSpace(ApplicationSettings.Default.FileNamesToExcludeRegEx) &&
                MailItemUtils.AreAnyFileNamesRegExMatch(mailItem, ApplicationSettings.Default.FileNamesToExcludeRegEx).Count > 0)
            {
                // denielist case - Email needs to send as normal email
                excluded = true;
                sendWithSOLRIVIK = DialogResult.No;

            }

            return excluded;
        }

        // Returns true when mail has recipients in excluded domains
        private bool CheckForExcludedRecipients(OutlookMailItem mailItem, out List<string> recipientsInExcludedDomains)
        {
            // recipientsInExcludedDomains stays null when the domain rule is off, so callers read
            // it only after a true result. With ExcludeOnlyIfAllRecipientsInDomain off, one
            // matching recipient is enough; with it on, every recipient must match. Example: with
            // three recipients and one in an excluded domain, the mail is excluded when the
            // setting is off and not excluded when it is on.
            bool recipientsInExcludedDomain = false;
            recipientsInExcludedDomains = null;

            // Excluded Domains Check
            if (ApplicationSettings.Default.ExcludeSolrivikIfSpecificDomain)
            {
                recipientsInExcludedDomains = MailItemUtils.GetRecipientsInDomains(mailItem,
                    ApplicationSettings.Default.ExcludedDomains.Cast<string>().ToArray(),
                    out bool allRecipientsMatched);

                if (recipientsInExcludedDomains != null && recipientsInExcludedDomains.Count > 0)
                {
                    if (!ApplicationSettings.Default.ExcludeOnlyIfAllRecipientsInDomain ||
                        (ApplicationSettings.Default.ExcludeOnlyIfAllRecipientsInDomain & allRecipientsMatched))
                    {
                        recipientsInExcludedDomain = true;
                    }
                }
            }
            return recipientsInExcludedDomain;
        }
        #endregion Overloaded Send


        /// <summary>
        /// Runs the checks in order, and each runs only if all earlier ones passed, so later checks
        /// are skipped after the first failure. Most checks show their own dialog when they fail.
        /// Some also change the mail: an empty subject gets a placeholder, and placeholder metadata
        /// can be rewritten after the user confirms.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private bool ValidateMailItem(ISolleVoAddIn thisAddIn, bool defaultOutlookSendButtonClicked,
            OutlookMailItem mailItem, SolrivikUserAccount userAccount, int selectedSecurityLevel, int selectedExpirationDays,
            IWin32Window parentWindow)
        {
            bool isValid = CheckSecurityLevel(thisAddIn, userAccount, selectedSecurityLevel, parentWindow);

            if (isValid)
            {
                isValid = CheckExpirationDays(userAccount, selectedExpirationDays, parentWindow);
            }

            if (isValid)
            {
                isValid = CheckMailSubject(mailItem, defaultOutlookSendButtonClicked);
            }

            if (isValid)
            {
                isValid = CheckFileNames(mailItem);
            }

            if (isValid)
            {
                isValid = CheckRecipients(mailItem);
            }

            if (isValid)
            {
                isValid = CheckMessageLength(userAccount, mailItem, parentWindow);
            }

            // Fetched for the selected security level even when an earlier check failed. The array
            // and each item are released in the cleanup below.
            WellaVia.Outlook.Attachment[] attachments = mailItem.GetAttachments(selectedSecurityLevel);

            // The temporary attachment folder is checked only when there are attachments to save
            // into it.
            if (isValid && attachments != null && attachments.Length > 0)
            {
                isValid = CheckAttachmentPath(thisAddIn.TemporaryAttachmentPath);
            }

            if (isValid)
            {
                // Fails if any placeholder's original file is missing from disk.
                isValid = CheckSolrivikAttachmentsExist(attachments);
            }

            // .Result here is the Outcome property of a SolrivikClientResult, not a task result. A
            // download button with no attachments leads to a Yes/No question, and any answer other
            // than Yes stops the send.
            if (isValid &&
                CheckDownloadButtonAndAttachments(mailItem).Result == SolrivikClientResult.Outcome.Warning)
            {
                if (MessageBox.Show(SOLRIVIKStrings.Warning_DownloadButtonPresentButNoAttachments,
                        SOLRIVIKStrings.Application_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    isValid = false;
                }
            }

            if (isValid)
            {
                // Runs last because it can rewrite placeholder metadata after the user confirms,
                // so nothing is rewritten for a mail that has already failed another check.
                isValid = CheckAttachmentsForModification(attachments);
            }

            // Cleanup
            if (attachments != null && attachments.Length > 0)
            {
                // Releases each COM wrapper and then the array, whatever the outcome of the
                // checks.
                for (int i = 0; i < attachments.Length; i++)
                {
                  OutlookUtils.SafelyReleaseObject(attachments[i]);
                 }

                 OutlookUtils.SafelyReleaseObject(attachments);
            }

            logger.Debug("ValidateMailItem completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Runs the upload on the SOLRIVIK server as a promise chain. It saves attachments into a
        /// new temporary folder, registers the mail (which fills mailAESKey), uploads the
        /// attachments, grants access for levels above 3, sends the mail and reports the result.
        /// Each success or failure is reported to OnSendDeliveryCompleted with uploadUuid, which
        /// also removes the upload from activeUploads, and exceptions thrown before the chain
        /// starts are reported by the outer catch.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CallSOLRIVIK(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikNewMailInterceptor interceptor,
            OutlookMailItem mailItem, string uploadUuid, int selectedSecurityLevel, int selectedExpirationDays, String selectedLinkLanguage,
            SolrivikUser solrivikUser, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            SolrivikMail sentSolrivikMail = null;
            List<string> uploadAttachmentPaths = null; 
            using (new ExecutionTimeLogger("", "CallSOLRIVIK"))
            {
                string temporaryAttachmentPath = String.Empty;
                try
                {
                    // A new subfolder under the add-in's temporary path. Its path is passed on
                    // every report so SendMail can delete or archive it.
                    temporaryAttachmentPath = FileUtils.CreateTemporaryFolderOnPath(thisAddIn.TemporaryAttachmentPath);

                    // Only a passed result starts the chain. Otherwise the save error is reported
                    // at the end of this method with no sent mail.
                    SolrivikClientResult processAttachmentsResult = SaveAttachmentsForUpload(
                        mailItem, selectedSecurityLevel, temporaryAttachmentPath, out uploadAttachmentPaths);

                    if (processAttachmentsResult.Passed)
                    {
                        string mailUuid = String.Empty;
                        string folderUuid = String.Empty;

                        SolrivikMail solrivikMail = mailItem.GetSOLRIVIKMail(
                            selectedSecurityLevel,
                            selectedExpirationDays,
                            solrivikUser.Email);
                        // The body is kept here because the decrypt-after-send step later puts it
                        // back on the sent mail as DecryptedBody.
                        String decryptedMailBody = solrivikMail.Body;  // store temporarily
                        SolrivikFile[] sentSolrivikAttachments = null;
                        // Filled by RegisterMail and used later by GrantAccessToMailMessage for
                        // mapped levels above 3.
                        Byte[] mailAESKey = null;

                        userAccount.CurrentClientContextSession
                            .RegisterMail(solrivikMail, out mailAESKey, cancellationToken)
                            .Then(solrivikMailDataReturned =>
                            {
                                bool uploadAttachments = false;

                                // Registration counts as passed only when a mail is returned and
                                // there is no error. The mail's Uuid and FolderUuid feed the
                                // upload and send steps.
                                if (solrivikMailDataReturned != null && solrivikMailDataReturned.Mail != null && solrivikMailDataReturned.Error == null)
                                {
                                    logger.Debug("Upload Uuid: " + uploadUuid + ": Registered Mail: " + solrivikMailDataReturned.Mail.Uuid);
                                    mailUuid = solrivikMailDataReturned.Mail.Uuid;
                                    folderUuid = solrivikMailDataReturned.Mail.FolderUuid;

                                    if (uploadAttachmentPaths != null && uploadAttachmentPaths.Count > 0)
                                    {
                                        logger.Debug("Upload Uuid: " + uploadUuid + ": Uploading " + uploadAttachmentPaths.Count.ToString() + " Attachment(s)");
                                        uploadAttachments = true;
                                    }
                                    else
                                    {
                                        logger.Debug("Upload Uuid: " + uploadUuid + ": No Attachments found to Upload");
                                    }
                                }
                                else
                                {
                                    // A failed registration is turned into an
                                    // ArgumentNullException, which
                                    // CreateSolrivikClientResultFromException maps to an Error result
                                    // with the full exception text.
                                    throw new ArgumentNullException("solrivikMailDataReturned",
                                        "Register Mail Failed");
                                }

                                // True only when attachment paths were saved. An empty list leads
                                // to a delivery without files.
                                return uploadAttachments;
                            })
                            .Then(uploadAttachments =>
                            {
                                logger.Info("Upload Uuid: " + uploadUuid + ": Uploading " + (uploadAttachmentPaths?.Count ?? 0).ToString() +  " attachments");
                                if (uploadAttachments)
                                {
                                    // Mapped levels below 3 upload plain segments sized by
                                    // UnencryptedSegmentSizeBytes. Level 3 and above use encrypted
                                    // segments sized by EncryptedSegmentSizeBytes. Example: level
                                    // 2 takes the first branch and level 3 the second.
                                    if (
                                        UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(
                                            solrivikMail.SecurityLevel) < 3)
                                    {
                                        return userAccount.CurrentClientContextSession.UploadAttachments(
                                            folderUuid, AttachmentUtils.GetSolrivikStreams(uploadAttachmentPaths.ToArray(), false, ApplicationSettings.Default.UnencryptedSegmentSizeBytes),
                                            solrivikMail.BccRecipients, progressEventHandler, pauseToken, cancellationToken,
                                            3);
                                    }

                                    return userAccount.CurrentClientContextSession.UploadAttachments(
                                        folderUuid, AttachmentUtils.GetSolrivikStreams(uploadAttachmentPaths.ToArray(), true, ApplicationSettings.Default.EncryptedSegmentSizeBytes),
                                        solrivikMail.BccRecipients, progressEventHandler, pauseToken, cancellationToken,
                                        3);
                                }

                                // With nothing to upload, an already resolved empty array keeps
                                // the chain the same shape, so the next step gets a non-null array
                                // of length zero.
                                Promise<SolrivikFile[]> emptyResult = new Promise<SolrivikFile[]>();
                                emptyResult.Resolve(new SolrivikFile[0]);

                                return emptyResult;
                            })
                            .Then(uploadedAttachments =>
                            {
                                if (uploadedAttachments != null)
                                {
                                    if (uploadedAttachments.Length > 0)
                                    {
                                        logger.Debug("Upload Uuid: " + uploadUuid + ": Uploaded" + uploadedAttachments.Length.ToString() + " Attachments");
                                        sentSolrivikAttachments = uploadedAttachments;
                                    }
                                    else
                                    {
                                        logger.Debug("Upload Uuid: " + uploadUuid + ": No Attachments to upload");
                                    }

                                    // Only mapped levels above 3 call GrantAccessToMailMessage
                                    // with the AES key from registration. Levels up to 3 continue
                                    // with a resolved true, so level 3 uses encrypted segments but
                                    // skips the grant step.
                                    if (UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(
                                            solrivikMail.SecurityLevel) > 3)
                                    {
                                        return userAccount.CurrentClientContextSession.GrantAccessToMailMessage(
                                            mailUuid, mailAESKey, solrivikMail.BccRecipients, cancellationToken);
                                    }

                                    Promise<bool> grantAccessToMailMessageResult =
                                        new Promise<bool>();
                                    grantAccessToMailMessageResult.Resolve(true);
                                    return grantAccessToMailMessageResult;

                                }

                                // A null upload result resolves to false, which skips the send
                                // step.
                                Promise<bool> falseResult = new Promise<bool>();
                                falseResult.Resolve(false);
                                return falseResult;
                            })
                            .Then(sendMail =>
                            {
                                // Statistics are gathered and tracked before the send call. Any
                                // exception there is logged and swallowed, so tracking never stops
                                // the send.
                                if (sendMail)
                                {
                                    try
                                    {
                                        // GET Mail Stats
                                        HashSet<string> foundFileExtensions = new HashSet<string>();
                                        long attachmentSizeBytes = 0;

                                        WellaVia.Outlook.Attachment[] attachments =
                                            mailItem.GetAttachments(selectedSecurityLevel);
                                        // Attachments are fetched again here only for statistics,
                                        // separately from the ones saved for upload, and each is
                                        // released inside the loop.
                                        int attachmentsCount = attachments.Length;
                                        for (int i = 0; i < attachmentsCount; i++)
                                        {
                                            WellaVia.Outlook.Attachment att = attachments[i];
                                            string fullName = att.FileName;
                                            // An SOLRIVIK placeholder holds only metadata, so its
                                            // size and extension are taken from the original file
                                            // on disk that the metadata names.
                                            if (AttachmentUtils.IsSolrivikTempFile(att.FileName))
                                            {
                                                fullName = AttachmentUtils.FindOriginalFileWithSOLRIVIKFile(
                                                    AttachmentUtils.ReadAttachmentContent(att));

                                                attachmentSizeBytes += (new FileInfo(fullName)).Length;
                                            }
                                            else
                                            {
                                                attachmentSizeBytes += att.Size;
                                            }

                                            // LastIndexOf returns -1 when there is no dot, and
                                            // Substring(0) then keeps the whole name. Example:
                                            // 'report.pdf' gives 'pdf' and 'README' gives
                                            // 'README'. The HashSet keeps each extension once, so
                                            // two PDF files add one entry.
                                            int iExt = fullName.LastIndexOf('.');
                                            String extension = fullName.Substring(iExt + 1);
                                            foundFileExtensions.Add(extension);

                                            OutlookUtils.SafelyReleaseObject(att);
                                        }

                                        OutlookUtils.SafelyReleaseObject(attachments);

                                        WellaVia.Outlook.Recipients recipients = mailItem.Recipients;
                                        // The event records the send method (Outlook's button or a
                                        // SOLRIVIK control), the counts of queued Submitbox and
                                        // download-button events, the attachment count and total
                                        // bytes, the distinct extensions, the security level, the
                                        // recipient count and the mail UUID.
                                        userAccount.AmpliTrack(new AmpliDeliverySentEvent(mailItem.EmailType,
                                            mailItem.DefaultSendButtonPressed
                                                ? AmpliDeliverySentEvent.SEND_METHOD_SEND
                                                : AmpliDeliverySentEvent.SEND_METHOD_SOLRIVIK,
                                            userAccount.AmpliEvents.Count(t =>
                                                t.GetType() == typeof(AmpliSubmitboxButtonAddedEvent)),
                                            userAccount.AmpliEvents.Count(t =>
                                                t.GetType() == typeof(AmpliDownloadButtonAddedEvent)),
                                            attachmentsCount,
                                            foundFileExtensions.ToList(),
                                            selectedSecurityLevel,
                                            recipients.Count,
                                            attachmentSizeBytes,
                                            mailUuid)
                                        );

                                        OutlookUtils.SafelyReleaseObject(recipients);
                                        // Ensure all events are Sent!
                                        foreach (AmpliEvent ev in userAccount.AmpliEvents)
                                        {
                                            userAccount.AmpliTrack(ev);
                                        }
                                        // Clearing after tracking means the Submitbox and
                                        // download-button counts for the next delivery start from
                                        // an empty queue.
                                        userAccount.AmpliEvents.Clear();
                                    }
                                    catch (Exception exAmplitude)
                                    {
                                        Log.Error(
                                            "error tracking AmpliDeliverySentEvent in SendEmailController: " +
                                            exAmplitude.Message);
                                    }

                                    //Check if SendMail supports RabbitMQ only when Session API is Loaded
                                    if (userAccount.CurrentClientContextSession.ApiInformation != null && VersionUtils.IsLatestMailSendApiSupported(userAccount.CurrentClientContextSession.ApiInformation.Version))
                                    {
                                        // Newer APIs also get true as the last argument, which the
                                        // older call below passes as false.
                                        return userAccount.CurrentClientContextSession.SendMail(mailUuid, cancellationToken, true, true);
                                    }

                                    // if old API the Cancellation token will not be sent as the parameter doesn't exist
                                    return userAccount.CurrentClientContextSession.SendMail(mailUuid, default(CancellationToken), true, false);
                                }

                                return null;
                            })
                            .Then(sentSolrivikMailData =>
                            {
                                bool uploadMailCompleted = false;

                                // The send counts as passed only when a mail is returned and there
                                // is no error. Otherwise an ArgumentNullException goes to Catch
                                // and is reported with the full exception text, as for
                                // registration.
                                if (sentSolrivikMailData != null && sentSolrivikMailData.Mail != null && sentSolrivikMailData.Error == null)
                                {
                                    logger.Debug("Upload Uuid: " + uploadUuid + ": Sent Mail: " + sentSolrivikMailData.Mail.Uuid);
                                    sentSolrivikMail = sentSolrivikMailData.Mail;
                                    uploadMailCompleted = true;
                                }
                                else
                                {
                                    throw new ArgumentNullException("sentSolrivikMailData",
                                        "Send Mail Failed");
                                }

                                return uploadMailCompleted;
                            })
                            .Then(uploadMailCompleted =>
                            {
                                logger.Debug("Upload Uuid: " + uploadUuid + ": Uploaded Successfully");
                                SolrivikClientResult clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                                clientResult.Message = "Uploaded Successfully";

                                // Decrypt-after-send applies only when the setting is on and the
                                // selected level is above 3. DecryptAfterSend checks the setting
                                // again using the sent mail's own mapped level.
                                if (ApplicationSettings.Default.DecryptSentMessage && selectedSecurityLevel > 3)
                                {
                                    sentSolrivikMail.DecryptedBody = decryptedMailBody;
                                    DecryptAfterSend(mailItem, sentSolrivikMail, sentSolrivikAttachments);
                                }

                                // A success report carries the sent mail and the uploaded paths so
                                // SendMail can archive them. Failure reports pass null for both.
                                OnSendDeliveryCompleted(uploadUuid, clientResult, sentSolrivikMail, uploadAttachmentPaths, temporaryAttachmentPath);
                            })
                            .Catch(registerMailException =>
                            {
                                // Receives a failure from any step of the chain, not only from
                                // registration.
                                logger.Error("Upload Uuid: " + uploadUuid + ": Failed to send the delivery: " + registerMailException.Message,
                                    registerMailException);

                                SolrivikClientResult clientResult =
                                    CreateSolrivikClientResultFromException(registerMailException);
                                // A server UserCancelledException maps to a null result, so this
                                // report then carries no result.
                                OnSendDeliveryCompleted(uploadUuid, clientResult, null, null, temporaryAttachmentPath);
                            });
                    }
                    else
                    {
                        OnSendDeliveryCompleted(uploadUuid, processAttachmentsResult, null, null, temporaryAttachmentPath);
                    }
                }
                catch (Exception uploadError)
                {
                    // Synchronous failures, such as creating the temporary folder or building the
                    // SOLRIVIK mail, are reported the same way as failures inside the chain.
                    logger.Error("Upload Uuid: " + uploadUuid + ": Failed to send the delivery: " + uploadError.Message, uploadError);

                    SolrivikClientResult clientResult = CreateSolrivikClientResultFromException(uploadError);
                    OnSendDeliveryCompleted(uploadUuid, clientResult, null, null, temporaryAttachmentPath);
                }
            }
        }

        /// <summary>
        /// Asks the server which recipients of a sent mail are pending Tfa and reports through
        /// OnGetMailTfaRecipientsCompleted. Success carries the user list, Warning an empty result,
        /// and Error the mapped exception. When the account is missing or logged out, nothing is
        /// reported.
        /// </summary>
        public void CallGetMailTfaRecipients(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, string mailUuid)
        {
            // This result object is filled in by the callbacks below, and the Catch replaces it
            // with a mapped one.
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();

            if (userAccount != null && userAccount.IsLoggedIn)
            {
                try
                {
                    userAccount.CurrentClientContextSession.GetTfaRecipientsForMail(mailUuid, default(CancellationToken))
                        .Then(pendingTfaRecipientsList =>
                        {
                            // Success needs a non-empty Users array. A null response, null users
                            // or zero users all give Warning with a null recipient array.
                            if (pendingTfaRecipientsList != null && pendingTfaRecipientsList.Users != null && pendingTfaRecipientsList.Users.Length > 0)
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                solrivikClientResult.Message = "Got Pending Tfa Rcipients for mailUuid " + mailUuid;

                                OnGetMailTfaRecipientsCompleted(thisAddIn, userAccount, pendingTfaRecipientsList.Users.ToArray(), solrivikClientResult);
                            }
                            else
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Warning;
                                solrivikClientResult.Message = "No Tfa Recipients returned for mailUuid " + mailUuid;
                                OnGetMailTfaRecipientsCompleted(thisAddIn, userAccount, null, solrivikClientResult);
                            }
                            logger.Trace(solrivikClientResult.Message);
                        })
                        .Catch(exception =>
                        {
                            solrivikClientResult = CreateSolrivikClientResultFromException(exception);
                            logger.Error(solrivikClientResult.Message, exception);
                            OnGetMailTfaRecipientsCompleted(thisAddIn, userAccount, null, solrivikClientResult);
                        });
                }
                catch (Exception generalException)
                {
                    // Covers exceptions thrown while starting the request. Failures inside the
                    // promise go to the Catch above.
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
                    solrivikClientResult.Message = "Unknown Error in GetMailFtaRecipients for mailUuid " + mailUuid +
                                                ": " + generalException.Message;
                    logger.Error(solrivikClientResult.Message, generalException);
                    OnGetMailTfaRecipientsCompleted(thisAddIn, userAccount, null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Finishes a delivery on the Outlook side after the upload has reported back.
        /// OutlookMailsSending is raised for the duration and lowered again in finally, where
        /// IsSendingInline is also cleared, which ends the inline-send block set by
        /// WaitForSendCompletion. Each path raises SendEmailCompleted through OnSendEmailCompleted,
        /// with true only after the interceptor or the mail item was asked to send.
        /// </summary>
        public void SendMail(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount,
            SolrivikNewMailInterceptor interceptor, SolrivikClientResult solrivikClientResult, OutlookMailItem mailItem,
            SolrivikMail sentSolrivikMail,
            List<String> uploadedAttachmentPaths, String temporaryAttachmentPath,
            bool sendOutlookMailAtCompletion, int selectedSecurityLevel,
            int selectedExpirationDays, String selectedLinkLanguage)
        {
            try
            {
                if (thisAddIn != null)
                {
                    thisAddIn.OutlookMailsSending = thisAddIn.OutlookMailsSending + 1;
                }

                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    // Sizes are read before the temporary folder is deleted or handed to the
                    // archiver, since the saved attachment copies live there.
                    List<KeyValuePair<string, long>> attachmentFileTypesAndSizes =
                        AttachmentUtils.GetAttachmentSizesBytes(uploadedAttachmentPaths);

                    // A positive size limit hands the temporary folder to ArchiveAttachments
                    // instead of deleting it here.
                    if (ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB > 0)
                    {
                        ArchiveAttachments(mailItem, sentSolrivikMail, uploadedAttachmentPaths, temporaryAttachmentPath);
                    }
                    else
                    {
                        FileUtils.DeleteFolder(temporaryAttachmentPath);
                    }


                    // The interceptor sends the mail when there is one, otherwise the mail item
                    // does. Both get the server's base URL and the chosen link language.
                    if (interceptor != null)
                    {
                        interceptor.SendMail(thisAddIn, sentSolrivikMail, attachmentFileTypesAndSizes,
                            sendOutlookMailAtCompletion, userAccount.CurrentClientContextSession.ConnectionDefinition.GetBaseURLString(), selectedLinkLanguage);
                    }
                    else
                    {
                        mailItem.SendMail(thisAddIn, sentSolrivikMail, attachmentFileTypesAndSizes,
                            sendOutlookMailAtCompletion, userAccount.CurrentClientContextSession.ConnectionDefinition.GetBaseURLString(), selectedLinkLanguage);
                    }
                    OnSendEmailCompleted(
                        thisAddIn, true, userAccount, sentSolrivikMail);
                }
                else
                {
                    // A failed upload still removes the temporary folder and reports false with no
                    // account or mail, so no Tfa lookup starts.
                    FileUtils.DeleteFolder(temporaryAttachmentPath);

                    OnSendEmailCompleted(
                        thisAddIn, false, null, null);
                }
            }
            catch (Exception sendEx)
            {
                // Exceptions also report false, and the finally block still restores the flag and
                // the counter.
                logger.Error("Error sending email from outlook " + sendEx.Message, sendEx);
                OnSendEmailCompleted(
                    thisAddIn, false, null, null);
            }
            finally
            {
                if (thisAddIn != null)
                {
                    thisAddIn.IsSendingInline = false;
                    thisAddIn.OutlookMailsSending = thisAddIn.OutlookMailsSending - 1;
                }
            }
        }

        /// <summary>
        /// Archives the uploaded files into the sent-items folder when their total, rounded down to
        /// whole megabytes, is at most ArchiveUploadedAttachmentMaxSizeMB. Example: 12.7 MB rounds
        /// down to 12, so a limit of 12 archives it, while 13.0 MB stays over that limit. The
        /// archiver also receives the temporary folder path.
        /// </summary>
        private void ArchiveAttachments(OutlookMailItem mailItem, SolrivikMail sentSolrivikMail, List<string> uploadAttachmentPaths, string temporaryAttachmentPath)
        {
            if (ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB > 0 && uploadAttachmentPaths != null && uploadAttachmentPaths.Count > 0)
            {
                var uploadedFilesSize = FileUtils.GetTotalSizeForFilesBytes(uploadAttachmentPaths.ToArray());

                if (uploadedFilesSize > 0 && Math.Floor(UnitConversionUtils.BytesToMegabytes(uploadedFilesSize)) <=
                    ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB)
                {
                    WellaVia.Outlook.Folder savedFolder = GetSaveSentMessageFolder(mailItem);

                    // Without a reachable sent-items folder the archive is skipped and logged. The
                    // folder wrapper is released either way.
                    if (savedFolder?.GetRaw() != null)
                    {
                        SolrivikMailArchiverHandlerFactory.CreateSolrivikMailArchiver(savedFolder, mailItem.Subject,
                            sentSolrivikMail.Uuid, uploadAttachmentPaths.ToArray(), temporaryAttachmentPath);
                    }
                    else
                    {
                        logger.Error("Unabled to Archive, cannot get Sent Message Folder!");
                    }

                    OutlookUtils.SafelyReleaseObject(savedFolder);
                }
                else
                {
                    logger.Info("Total Attachments size is bigger at " +
                                Math.Floor(UnitConversionUtils.BytesToMegabytes(uploadedFilesSize)) +
                                " MB than Maximum Attachment Size " +
                                ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB +
                                " MB and so will not be Archived.");
                }
            }
        }

        /* Always decrypt after send, even when not using the same account as the sender */
        private void DecryptAfterSend(OutlookMailItem mailItem, SolrivikMail sentSolrivikMail, SolrivikFile[] sentAttachments)
        {
            // Runs only with DecryptSentMessage on and the sent mail's mapped level above 3. The
            // decrypter gets the sent-items folder, the sent mail with the DecryptedBody set in
            // CallSOLRIVIK, and the uploaded file records, which are null when there were no
            // attachments.
            if (ApplicationSettings.Default.DecryptSentMessage &&
                UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(sentSolrivikMail.SecurityLevel) > 3)
            {
                WellaVia.Outlook.Folder savedFolder = GetSaveSentMessageFolder(mailItem);

                if (savedFolder?.GetRaw() != null)
                {
                    SolrivikMailDecrypterFactory.CreateSolrivikMailDecrypter(savedFolder, sentSolrivikMail, sentAttachments);
                }
                else
                {
                    logger.Error("Unabled to Decrypt after send, cannot get Sent Message Folder!");
                }
                OutlookUtils.SafelyReleaseObject(savedFolder);

            }
        }


        #region Create Client Results

        /// <summary>
        /// Turns a failure into a result for display. ArgumentNullException, which CallSOLRIVIK
        /// throws for a failed registration or send, and TaskCanceledException give an Error with
        /// the full exception text. SolrivikServerException is mapped by its error type, and other
        /// exceptions give an Error with only the message. A null exception gives a null result.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromException(Exception uploadException)
        {
            SolrivikClientResult clientResult = null;
            if (uploadException != null)
            {
                if (uploadException is ArgumentNullException || uploadException is TaskCanceledException)
                {
                    clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                    clientResult.Title = SOLRIVIKStrings.TransferException_Title;
                    clientResult.Message = string.Format(SOLRIVIKStrings.IllegalArgumentException, Environment.NewLine, uploadException.ToString());
                }
                else
                {
                    if (uploadException is SolrivikServerException)
                    {
                        clientResult = CreateSolrivikClientResultFromSolrivikServerException((SolrivikServerException) uploadException);
                    }
                    else
                    {
                        clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                        clientResult.Title = SOLRIVIKStrings.TransferException_Title;
                        clientResult.Message = string.Format(SOLRIVIKStrings.TransferException, Environment.NewLine, uploadException.Message);
                    }
                }
            }
            return clientResult;
        }

        /// <summary>
        /// Returns null for UserCancelledException, so a cancelled transfer carries no result and
        /// OnSendDeliveryCompleted logs its status as Unknown. FileNotAllowedException and
        /// AccessDeniedException give Fail rather than Error, and every other type goes to the
        /// error-outcome mapping. Error types are matched as substrings.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerException(SolrivikServerException solrivikServerException)
        {
            SolrivikClientResult clientResult = null;
            if (solrivikServerException != null)
            {
                if (!solrivikServerException.ErrorType.Contains("UserCancelledException"))
                {
                    if (solrivikServerException.ErrorType.Contains("FileNotAllowedException") ||
                        solrivikServerException.ErrorType.Contains("AccessDeniedException"))
                    {
                        clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                        clientResult.Title = SOLRIVIKStrings.TransferException_Title;
                        clientResult.Message = SOLRIVIKStrings.FileNotAllowedException;
                    }
                    else
                    {
                        clientResult = CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(solrivikServerException);
                    }
                }
            }
            return clientResult;
        }

        /// <summary>
        /// Builds an Error result whose message depends on the server error type. The types are
        /// tested in order with substring matches, so the first matching branch wins. Metadata
        /// supplies the figures for the quota and size messages, and an unmatched type falls back
        /// to the generic transfer message with the server's text.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(
            SolrivikServerException solrivikServerException)
        {
            string cause = "";
            SolrivikClientResult clientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
            clientResult.Title = SOLRIVIKStrings.TransferException_Title;
         
            if (solrivikServerException.Metadata != null)
            {
                // TryGetValue sets cause to null when the key is absent, which the
                // RecipientNotFound branch checks for.
                solrivikServerException.Metadata.TryGetValue("cause", out cause);
            }

            if (solrivikServerException != null)
            {
                Dictionary<string, string> metadata = solrivikServerException.Metadata;

                if (solrivikServerException.ErrorType.Contains("GlobalQuotaReachedException"))
                {
                    CreateGlobalQuotaReachedException(ref clientResult, metadata);
                }
                else if (solrivikServerException.ErrorType.Contains("TransferQuotaExceededException"))
                {
                    CreateTransferQuotaExceededException(ref clientResult, metadata);
                }
                else if (solrivikServerException.ErrorType.Contains("MaxUploadSizeExceededException"))
                {
                    CreateMaxUploadSizeExceededException(ref clientResult, metadata);
                }
                else if (solrivikServerException.ErrorType.Contains("RecipientNotAllowedException"))
                {
                    CreateRecipientNotAllowedException(ref clientResult, metadata);
                }
                else if (solrivikServerException.ErrorType.Contains("SecuPassException"))
                {
                    clientResult.Message = SOLRIVIKStrings.SecuPassException;
                }
                else if (solrivikServerException.ErrorType.Contains("NoSecuPassDefinedException"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_SecuPassNotActivated;
                }
                // Could also be EncryptionException
                else if (solrivikServerException.ErrorType.Contains("CannotChangeKeyPairException"))
                {
                    clientResult.Title = SOLRIVIKStrings.Error_RegisteringSecuPassTitle;
                    clientResult.Message = SOLRIVIKStrings.Error_CannotChangeSecuPass;
                }
                else if (solrivikServerException.ErrorType.Contains("AuthorizationRefused"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_CannotSendWhileNotLoggedIn;
                    // Code 401 marks the result as a login failure in addition to its message.
                    clientResult.Code = 401;
                }
                else if (solrivikServerException.ErrorType.Contains("EmailValidationException"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_InvalidEmail;
                }
                else if (solrivikServerException.ErrorType.Contains("SenderNotLicensedException"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_SenderUnlicensed;
                }
                else if ( ((cause != null && cause.Contains("RecipientNotFoundException")) ||
                          (solrivikServerException.Cause != null && solrivikServerException.Cause.Contains("RecipientNotFoundException")))
                          && solrivikServerException.ErrorType.Contains("InviteUserToShareException"))
                {
                    // Needs both an InviteUserToShareException type and a
                    // RecipientNotFoundException cause, taken from either the cause metadata entry
                    // or the exception's Cause property.
                    clientResult.Message = SOLRIVIKStrings.Error_RecipientNotFound;
                }
                else if (solrivikServerException.ErrorType.Contains("DeliveriesWithoutFilesDisallowedException"))
                {
                    clientResult.Message = SOLRIVIKStrings.Error_DeliveryWithoutAttachmentDisallowed;
                }
                else
                {
                    clientResult.Message = string.Format(SOLRIVIKStrings.TransferException, Environment.NewLine, solrivikServerException.Message);
                }
            }
            return clientResult;
        }

        /// <summary>
        /// Puts the forbidden recipients from metadata into the message. A missing entry leaves the
        /// placeholder empty, and a null result is left untouched.
        /// </summary>
        private void CreateRecipientNotAllowedException(ref SolrivikClientResult solrivikClientResult, Dictionary<string, string> metadata)
        {
            string forbiddenRecipients = "";
            if (solrivikClientResult != null)
            {
                if (metadata != null && metadata.ContainsKey("forbiddenRecipients"))
                {
                    forbiddenRecipients = metadata["forbiddenRecipients"];
                }

                solrivikClientResult.Message = string.Format(SOLRIVIKStrings.RecipientNotAllowedException, forbiddenRecipients);
            }
        }

        /// <summary>
        /// Puts the formatted maximum and actual upload sizes from metadata into the message. Each
        /// missing key leaves its placeholder empty.
        /// </summary>
        private void CreateMaxUploadSizeExceededException(ref SolrivikClientResult solrivikClientResult, Dictionary<string, string> metadata)
        {
            string maxUploadSize = "";
            string actualSize = "";
            if (solrivikClientResult != null)
            {
                if (metadata != null)
                {
                    if (metadata.ContainsKey("maxUploadSizeFormatted"))
                    {
                        maxUploadSize = metadata["maxUploadSizeFormatted"];
                    }

                    if (metadata.ContainsKey("actualSizeFormatted"))
                    {
                        actualSize = metadata["actualSizeFormatted"];
                    }
                }

                solrivikClientResult.Message = string.Format(SOLRIVIKStrings.MaxUploadSizeExceededException, maxUploadSize, actualSize);
            }
        }

        /// <summary>
        /// Puts the formatted allowed quota and required transfer size into the message. Missing
        /// keys give empty strings.
        /// </summary>
        private void CreateTransferQuotaExceededException(ref SolrivikClientResult solrivikClientResult, Dictionary<string, string> metadata)
        {
            string allowedQuotaBytes = "";
            string requiredTransferBytes = "";

            if (solrivikClientResult != null)
            {
                if (metadata != null)
                {
                    if (metadata.ContainsKey("allowedQuotaBytesFormatted"))
                    {
                        allowedQuotaBytes = metadata["allowedQuotaBytesFormatted"];
                    }

                    if (metadata.ContainsKey("requiredTransferBytesFormatted"))
                    {
                        requiredTransferBytes = metadata["requiredTransferBytesFormatted"];
                    }
                }

                solrivikClientResult.Message = string.Format(SOLRIVIKStrings.TransferQuotaExceededException, allowedQuotaBytes, requiredTransferBytes);
            }
        }

        /// <summary>
        /// Puts the available and required space into the message after a leading line break.
        /// Missing keys give empty strings.
        /// </summary>
        private void CreateGlobalQuotaReachedException(ref SolrivikClientResult solrivikClientResult, Dictionary<string, string> metadata)
        {
            string spaceAvailable = "";
            string spaceRequired = "";
            if (solrivikClientResult != null)
            {
                if (metadata != null)
                {
                    if (metadata.ContainsKey("spaceAvailableFormatted"))
                    {
                        spaceAvailable = metadata["spaceAvailableFormatted"];
                    }

                    if (metadata.ContainsKey("spaceRequiredFormatted"))
                    {
                        spaceRequired = metadata["spaceRequiredFormatted"];
                    }
                }

                solrivikClientResult.Message = string.Format(SOLRIVIKStrings.GlobalQuotaReachedException, Environment.NewLine, spaceAvailable, spaceRequired);
            }
        }

        #endregion

        #region Check Outlook Mail Item

        /// <summary>
        /// Checks the selected level against the session's client config and makes sure the
        /// SecuPass requirements hold. Without a logged-in account and loaded config it fails
        /// without a message, and level 0 or a level the account cannot use fails with an error
        /// box. With SecuPass enabled or unset, levels above 3 may show a formatting warning and
        /// levels above 2 need a SecuPass salt, which is registered if missing; with SecuPass
        /// disabled, levels above 2 fail.
        /// </summary>
        private bool CheckSecurityLevel(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount,
            int selectedSecurityLevel, IWin32Window parentWindow)
        {
            bool isValid = true;

            if (userAccount != null && userAccount.IsLoggedIn && userAccount.CurrentClientContextSession.SessionClientConfig != null)
            {
                ClientConfig clientConfig = userAccount.CurrentClientContextSession.SessionClientConfig;

                // is a security levels raidobutton selected
                if (selectedSecurityLevel == 0)
                {
                    MessageBox.Show(SOLRIVIKStrings.SolrivikSecurityWarning, SOLRIVIKStrings.Application_Caption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isValid = false;
                }

                // check if the selected security level is allowed
                if (isValid)
                {
                    if (!SettingsController.Instance.LevelHasAccess(userAccount, selectedSecurityLevel))
                    {
                        MessageBox.Show((String.Format(SOLRIVIKStrings.Security_Level_not_allowed)), SOLRIVIKStrings.ErrorCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        isValid = false;
                    }
                }

                if (isValid)
                {
                    // A missing SecuPassEnabled value is treated the same as true.
                    if (!clientConfig.SecuPassEnabled.HasValue || clientConfig.SecuPassEnabled.Value)
                    {
                        // test if SecuPass is enabled and registered
                        if (selectedSecurityLevel > 3)
                        {
                            if (!ApplicationSettings.Default.SettingsSuppressFormattingWarning)
                            {
                                // show a warning message if user is about to send mail with retained formatting (high security level)
                                var suppressMessageDialog = new SuppressMessageDialog(SOLRIVIKStrings.SuppressFormattingMessageDialogTitle,
                                       string.Format(SOLRIVIKStrings.SuppressFormattingMessageDialogLabel, Environment.NewLine), 
                                       SOLRIVIKStrings.SuppressFormattingMessageDialogCheckbox, SOLRIVIKStrings.YES, SOLRIVIKStrings.NO);
                                // The suppress checkbox is saved whatever button closed the
                                // dialog, and only a Cancel result fails the check.
                                var dialogResult = suppressMessageDialog.ShowDialog();

                                ApplicationSettings.Default.SettingsSuppressFormattingWarning = suppressMessageDialog.SuppressChecked;
                                ApplicationSettings.Default.Save();
                                suppressMessageDialog.Dispose();

                                if (dialogResult == DialogResult.Cancel)
                                {
                                    isValid = false;
                                }
                            }
                        }

                        // Levels 3 and above need a SecuPass generation salt on the session user.
                        // When the salt is blank, RegisterSecuPass runs and the user is fetched
                        // again, and the check passes only if the salt is then present. Example:
                        // level 3 with a salt already registered passes without any prompt.
                        if (isValid && selectedSecurityLevel > 2)
                        {
                            SolrivikUser sessionUser = GetSessionUser(thisAddIn, userAccount, parentWindow);
                            if (sessionUser != null && String.IsNullOrWhiteSpace(sessionUser.SecuPassGenerationSalt))
                            {
                                SolrivikClientResult registerSecuPassResult = RegisterSecuPass(thisAddIn, userAccount, parentWindow);
                                if (registerSecuPassResult != null && registerSecuPassResult.Passed)
                                {
                                    isValid = true;
                                    sessionUser = GetSessionUser(thisAddIn, userAccount, parentWindow);
                                    if (String.IsNullOrWhiteSpace(sessionUser.SecuPassGenerationSalt))
                                    {
                                        isValid = false;
                                    }
                                }
                                else
                                {
                                    isValid = false;
                                }
                            }
                        }
                    }
                    else if (selectedSecurityLevel > 2)
                    {
                        // With SecuPass switched off, levels 1 and 2 still pass, and levels 3 and
                        // above are refused with this warning.
                        MessageBox.Show(SOLRIVIKStrings.Error_SecuPassDisabled, SOLRIVIKStrings.ErrorCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        isValid = false;
                    }
                }
            }
            else
            {
                isValid = false;
            }

            logger.Debug("CheckSecurityLevel completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Expiration is checked only when the server has cleanup enabled; otherwise any value
        /// passes. The error box shows the allowed range converted from milliseconds to days, with
        /// 0 for a missing bound.
        /// </summary>
        private bool CheckExpirationDays(SolrivikUserAccount userAccount, int selectedExpiration, IWin32Window parentWindow)
        {
            bool isValid = true;

            if (userAccount != null && userAccount.IsLoggedIn && userAccount.CurrentClientContextSession.SessionClientConfig != null)
            {
                ClientConfig config = userAccount.CurrentClientContextSession.SessionClientConfig;
                // check if cleanup is on
                if (config.CleanupEnabled)
                {
                    // check whether mail expiration period is valid
                    if (!SettingsController.Instance.ExpirationDaysAllowed(userAccount, selectedExpiration))
                    {
                        MessageBox.Show(parentWindow,
                            string.Format(SOLRIVIKStrings.Ribbon_Expiration_Period_not_valid,
                                UnitConversionUtils.MillisecondsToDays(config.ExpirationMin.HasValue ? config.ExpirationMin.Value : 0),
                                UnitConversionUtils.MillisecondsToDays(config.ExpirationMax.HasValue ? config.ExpirationMax.Value : 0)), SOLRIVIKStrings.ErrorCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        isValid = false;
                    }
                }
            }
            else
            {
                isValid = false;
            }

            logger.Debug("CheckExpirationDays completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Compares the length of the text taken from the HTML body with the server's limit. The
        /// limit defaults to 65535 and is replaced only by a positive DeliveryTextBodyMaxSize, so a
        /// configured 0 keeps 65535. Example: with a limit of 10000 and 12000 characters of text,
        /// the check fails and the message shows 10000.
        /// </summary>
        private bool CheckMessageLength(SolrivikUserAccount userAccount, OutlookMailItem mailItem, IWin32Window parentWindow)
        {
            bool isValid = true;

            if (userAccount != null && mailItem != null && userAccount.IsLoggedIn && userAccount.CurrentClientContextSession.SessionClientConfig != null)
            {
                ClientConfig clientConfig = userAccount.CurrentClientContextSession.SessionClientConfig;
                // Get Message Size to send
                long messageSize = 65535;
                if (clientConfig.DeliveryTextBodyMaxSize.HasValue)
                {
                    if (clientConfig.DeliveryTextBodyMaxSize.Value > 0)
                    {
                        messageSize = clientConfig.DeliveryTextBodyMaxSize.Value;
                    }
                }

                logger.Debug("CheckMessageLength is currently: " + messageSize.ToString());

                if (MailItemUtils.GetMessageBodyFromHTML(mailItem.HTMLBody).Length > messageSize)
                {
                    MessageBox.Show(parentWindow, string.Format(SOLRIVIKStrings.Error_EmailTextTooLong, messageSize), SOLRIVIKStrings.ErrorCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }

            logger.Debug("CheckMessageLength completed with result: " + isValid.ToString());
            return isValid;
        }

        /// <summary>
        /// A null or empty subject is replaced with a placeholder whatever the user answers. The
        /// Yes/No question appears only when the send was not started by Outlook's own Send button,
        /// and any answer other than Yes fails the check. A subject of only whitespace is not
        /// treated as empty.
        /// </summary>
        private bool CheckMailSubject(OutlookMailItem mailItem, bool defaultOutlookSendButtonClicked)
        {
            bool isValid = true;

            if (mailItem != null)
            {
                // check if the text in the subject field is empty
                if (mailItem.Subject == null || mailItem.Subject == "")
                {
                    mailItem.Subject = SOLRIVIKStrings.MissingSubjectPlaceholder;

                    if (!defaultOutlookSendButtonClicked)
                    {
                        if (MessageBox.Show(SOLRIVIKStrings.Warning_SubjectMissing, SOLRIVIKStrings.Application_Caption,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        {
                            isValid = false;
                        }
                    }
                }
            }
            else
            {
                isValid = false;
            }

            logger.Debug("CheckMailSubject completed with result: " + isValid.ToString());
            return isValid;
        }

        /// <summary>
        /// Returns a result rather than a bool, so ValidateMailItem tests its Outcome for Warning.
        /// </summary>
        private SolrivikClientResult CheckDownloadButtonAndAttachments(OutlookMailItem mailItem)
        {
            // A download-button placeholder with no real or SOLRIVIK attachments makes
            // ValidateMailItem ask whether to continue.
            bool isDownloadButtonPlaceholderFoundAndNoAttachment = CheckDownloadButtonIsPresent(mailItem)
                                                                                    && !mailItem.HasAttachments()
                                                                                    && !mailItem.HasSOLRIVIKAttachments();

            return isDownloadButtonPlaceholderFoundAndNoAttachment ? new SolrivikClientResult(SolrivikClientResult.Outcome.Warning) : new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
        }

        /// <summary>
        /// Rejects mails whose attachment names match the exclude regex and lists the matched
        /// names. An empty pattern or a null mail passes. Unlike CheckIfExcluded, which switches
        /// such mails to a normal send without asking, this path shows an error and stops the
        /// SOLRIVIK send.
        /// </summary>
        private bool CheckFileNames(OutlookMailItem mailItem)
        {
            bool isValid = true;
            if (mailItem != null && !string.IsNullOrWhiteSpace(ApplicationSettings.Default.FileNamesToExcludeRegEx))
            {
                List<string> matchedWords = MailItemUtils.AreAnyFileNamesRegExMatch(mailItem, ApplicationSettings.Default.FileNamesToExcludeRegEx);
                // check if any file name matches the exclude pattern
                if (matchedWords != null && matchedWords.Count > 0)
                {
                    // show Error message
                    MessageBox.Show(string.Format(SOLRIVIKStrings.Error_ExcludeFileNamesMessage, string.Join(", ", matchedWords)), SOLRIVIKStrings.ErrorCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Needs at least one recipient and none in an excluded domain. A match in an excluded
        /// domain shows those recipients and fails, which covers mails where the user chose
        /// SOLRIVIK in a prompt despite an exclusion rule.
        /// </summary>
        private bool CheckRecipients(OutlookMailItem mailItem)
        {
            // check if recipients list is empty
            bool isValid = false;
            // GetRecipients returns an empty list when resolution throws, after showing its own
            // message, so that case also ends in the empty-list error below.
            List<String> recipients = GetRecipients(mailItem);

            if (recipients != null && recipients.Count > 0)
            {
                // check if one of the recipients is in the blacklist
                if (CheckForExcludedRecipients(mailItem, out List<string> recipientsInExcludedDomains))
                {
                    MessageBox.Show(string.Format(DefaultButtonTextProvider.GetBlacklistMessage(SOLRIVIKStrings.Error_ExcludeDomainInRecipientsMessage), string.Join(", ", recipientsInExcludedDomains)),  SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    isValid = true;
                }
            }
            else
            {
                isValid = false;
                MessageBox.Show(String.Format((SOLRIVIKStrings.RecipientListIsEmpty)),  SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            logger.Debug("CheckRecipients completed with result: " + isValid.ToString());
            return isValid;
        }

        /// <summary>
        /// Resolution errors are shown to the user and swallowed. ArgumentException gets a warning
        /// about a recipient that could not be resolved, and MemberAccessException gets an error
        /// about a distribution list.
        /// </summary>
        private List<String> GetRecipients(OutlookMailItem mailItem)
        {
            List<String> recipients = new List<String>();

            if (mailItem != null)
            {
                try
                {
                    recipients = MailItemUtils.GetMailRecipientList(mailItem);
                }
                catch (ArgumentException argumentException)
                {
                    MessageBox.Show(String.Format((SOLRIVIKStrings.Error_Failed_Resolving_Recipient), Environment.NewLine, argumentException.Message),  SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (MemberAccessException accessException)
                {
                    MessageBox.Show(string.Format(SOLRIVIKStrings.Error_CannotResolveDistributionList, accessException.Message), SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return recipients;
        }

        /// <summary>
        /// Wraps the path check so that an exception becomes a message with the full exception text
        /// and a false result.
        /// </summary>
        private bool CheckAttachmentPath(string temporaryAttachmentPath)
        {
            bool isValid = true;

            try
            {
                isValid = AttachmentUtils.CheckAttachmentPath(temporaryAttachmentPath);
            }
            catch (Exception exTempFolder)
            {
                isValid = false;
                MessageBox.Show(string.Format(SOLRIVIKStrings.AttachmentDirectoryCreationFailed, temporaryAttachmentPath, Environment.NewLine, exTempFolder.ToString()),
                    SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            logger.Debug("CheckAttachmentPath completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Looks for the download button in the HTML body. Used by both the auto-send criteria and
        /// the checks.
        /// </summary>
        private static bool CheckDownloadButtonIsPresent(OutlookMailItem mailItem)
        {
            return MailItemUtils.IsDownloadButtonPresent(mailItem.HTMLBody);
        }

        /// <summary>
        /// Reads each placeholder's content to find its original file, collects every path that no
        /// longer exists, and shows them all in one warning, one per line. Ordinary attachments are
        /// skipped.
        /// </summary>
        private bool CheckSolrivikAttachmentsExist(WellaVia.Outlook.Attachment[] attachments)
        {
            bool isValid = true;
            List<String> missingSolrivikAttachments = new List<string>();
            if (attachments != null && attachments.Length > 0)
            {
                for (int i = 0; i < attachments.Length; i++)
                {
                    WellaVia.Outlook.Attachment solrivikAttachment = attachments[i];
                    // An SOLRIVIK placeholder's content names the original file on disk. The send
                    // fails if any such file no longer exists.
                    if (AttachmentUtils.IsSolrivikTempFile(solrivikAttachment.FileName))
                    {
                        String originalFile = AttachmentUtils.FindOriginalFileWithSOLRIVIKFile(
                            AttachmentUtils.ReadAttachmentContent(solrivikAttachment));

                        if (!File.Exists(originalFile))
                        {
                            missingSolrivikAttachments.Add(originalFile);
                        }
                    }
                }

                if (missingSolrivikAttachments.Any())
                {
                    isValid = false;
                    MessageBox.Show(string.Format(SOLRIVIKStrings.ErrorOriginalFileNotFound,
                        Environment.NewLine, string.Join("\n", missingSolrivikAttachments.ToArray())), SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }

            logger.Debug("CheckSOLRIVIKAttachmentsExist completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Stops at the first attachment that fails, so the user is not asked about the remaining
        /// ones.
        /// </summary>
        private bool CheckAttachmentsForModification(WellaVia.Outlook.Attachment[] attachments)
        {
            bool isValid = true;

            if (attachments != null && attachments.Length > 0)
            {
                // loop through all mailItem attachments
                for (int i = 0; i < attachments.Length; i++)
                {
                    isValid = CheckAttachmentForModification(attachments[i]);
                    if (!isValid)
                        break;
                }
            }

            logger.Debug("CheckAttachmentsForModification completed with result: " + isValid.ToString());

            return isValid;
        }

        /// <summary>
        /// Only SOLRIVIK placeholders with a live COM object are checked. A Warning from
        /// HasSolrivikAttachmentChanged asks the user: Yes rewrites the metadata to the file's
        /// current state, and No fails the check. Success or Error passes.
        /// </summary>
        private bool CheckAttachmentForModification(WellaVia.Outlook.Attachment attachment)
        {
            bool isValid = true;

            // check if it is solrivik temp file (with solrivik context)
            if (!(attachment?.GetRaw() == null) && AttachmentUtils.IsSolrivikTempFile(attachment.FileName))
            {
                SolrivikClientResult hasAttachmentChanged = HasSolrivikAttachmentChanged(attachment);
               
                if (hasAttachmentChanged != null && hasAttachmentChanged.Result == SolrivikClientResult.Outcome.Warning)
                {
                   
                    if (MessageBox.Show(hasAttachmentChanged.Message,  SOLRIVIKStrings.AttachmentChangedCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        isValid = UpdateSolrivikAttachmentMetadata(attachment);
                    }
                    else
                    {
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Compares the size and last-write time stored in the placeholder metadata with the
        /// original file on disk. Any read failure, including a missing file, gives Error rather
        /// than Warning.
        /// </summary>
        private SolrivikClientResult HasSolrivikAttachmentChanged(WellaVia.Outlook.Attachment attachment)
        {
            SolrivikClientResult result = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);

            if (!(attachment?.GetRaw() == null) && AttachmentUtils.IsSolrivikTempFile(attachment.FileName))
            {
                try
                {
                    string metadataContent = AttachmentUtils.ReadAttachmentContent(attachment);
                    long fileSizeOriginal = AttachmentUtils.FindFileLengthWithSOLRIVIKFile(metadataContent);
                    string filePathOriginal = AttachmentUtils.FindOriginalFileWithSOLRIVIKFile(metadataContent);
                    DateTime textLastWrite = AttachmentUtils.FindLastWriteWithSOLRIVIKFile(metadataContent);

                    FileInfo originalFile = new FileInfo(filePathOriginal);
                    // Seconds is the whole-seconds part of the absolute difference, so a
                    // difference of less than a second does not count as a change.
                    TimeSpan timeDiff = new TimeSpan(Math.Abs(textLastWrite.Ticks - originalFile.LastWriteTime.Ticks));

                    // Only a Warning result asks the user. An Error from the catch below leaves
                    // CheckAttachmentForModification returning true.
                    if (originalFile.Length != fileSizeOriginal || timeDiff.Seconds > 0)
                    {
                        result.Message = string.Format(SOLRIVIKStrings.AttachmentChanged, Environment.NewLine, filePathOriginal,
                            MessageUtils.GetFormattedFileSize(fileSizeOriginal), MessageUtils.GetFormattedFileSize(originalFile.Length));

                        result.Result = SolrivikClientResult.Outcome.Warning;
                    }
                }
                catch (Exception e)
                {
                    result.Message = string.Format(SOLRIVIKStrings.ErrorOriginalFileNotFound, Environment.NewLine, e);
                    result.Result = SolrivikClientResult.Outcome.Error;
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the placeholder metadata from the original file's current state and writes it
        /// into the attachment. Returns false for a non-placeholder, or when any step throws, which
        /// is logged.
        /// </summary>
        private bool UpdateSolrivikAttachmentMetadata(WellaVia.Outlook.Attachment attachment)
        {
            bool isValid = false;

            if (!(attachment?.GetRaw() == null) && AttachmentUtils.IsSolrivikTempFile(attachment.FileName))
            {
                try
                {
                    String originalFilePath = AttachmentUtils.FindOriginalFileWithSOLRIVIKFile(AttachmentUtils.ReadAttachmentContent(attachment));

                    string metadataContent = AttachmentUtils.GenerateAttachmentMetadataContent(originalFilePath);

                    AttachmentUtils.SetAttachmentContent(attachment, metadataContent);

                    isValid = true;
                }
                catch (Exception e)
                {
                    logger.Error("Error updating Attachment Content " + e.Message, e);
                }
            }

            return isValid;
        }

        #endregion

        /// <summary>
        /// Saves the selected attachments into the given temporary folder
        /// and collects the file paths to upload
        /// </summary>
        /// <returns>Result of saving the attachments</returns>
        public SolrivikClientResult SaveAttachmentsForUpload(OutlookMailItem mailItem, int selectedSecurityLevel, String temporaryAttachmentPath, out List<String> uploadAttachmentPaths)
        {
            // A new result is filled in on both paths. uploadAttachmentPaths starts empty, so
            // callers get a list even when nothing is saved.
            SolrivikClientResult processAttachmentsResult = new SolrivikClientResult();
            uploadAttachmentPaths = new List<string>();

            WellaVia.Outlook.Attachment[] attachments = null;

            logger.Debug("Saving Attachments for Upload");
            if (mailItem != null)
            {
                attachments = mailItem.GetAttachments(selectedSecurityLevel);
            }

            if (attachments != null && attachments.Length > 0)
            {
                try
                {
                    // Create dictionary for attachments: First get the SOLRIVIK attachments
                    // and them the Outlook Attachments, checking against the resolved path of the solrivik attachments
                    Dictionary<string, string> solrivikFilePaths = AttachmentUtils.GetSolrivikAttachmentPaths(attachments);
                    // The SOLRIVIK placeholder paths are resolved first and passed to the Outlook
                    // step, which saves ordinary attachments into the temporary folder and adds
                    // them to the same dictionary.
                    solrivikFilePaths = AttachmentUtils.GetOutlookAttachmentPaths(attachments,
                         temporaryAttachmentPath, solrivikFilePaths);

                    // The dictionary values are the file paths to upload. With no attachments, the
                    // result is Success with an empty list, and CallSOLRIVIK then sends a delivery
                    // without files.
                    if (solrivikFilePaths != null)
                    {
                        uploadAttachmentPaths.AddRange(solrivikFilePaths.Values);
                    }

                    processAttachmentsResult.Message = ("Save attachments completed successfully");
                    processAttachmentsResult.Result = SolrivikClientResult.Outcome.Success;
                    logger.Trace(processAttachmentsResult.Message);
                }
                catch (Exception ex)
                {
                    logger.Error("Error saving attachments for Upload " + ex.Message, ex);
                    processAttachmentsResult.Title = SOLRIVIKStrings.ErrorCaption;
                    processAttachmentsResult.Message = string.Format(SOLRIVIKStrings.AttachmentSavingFailed, temporaryAttachmentPath,
                        Environment.NewLine, ex.ToString());
                    processAttachmentsResult.Result = SolrivikClientResult.Outcome.Error;
                }
                finally
                {
                    // Each attachment's COM wrapper is released whether saving succeeded or
                    // failed.
                    for (int i = 0; i < attachments.Length; i++)
                    {
                        OutlookUtils.SafelyReleaseObject(attachments[i]);
                    }
                }
            }
            else
            {
                processAttachmentsResult.Message = "No Attachments to Save";
                processAttachmentsResult.Result = SolrivikClientResult.Outcome.Success;

            }
            return processAttachmentsResult;
        }

        /// <summary>
        /// When both settings hide the SOLRIVIK settings buttons, a plain Yes/No/Cancel box is
        /// used. Otherwise ConfirmNormalSendDialog is shown, and its result is returned as it is.
        /// </summary>
        private DialogResult ConfirmSendingBySolrivik(IWin32Window parent)
        {
            if (ApplicationSettings.Default.MainWindowHideSettingsMenuButton && ApplicationSettings.Default.NewMessageHideInlineSettingsButton)
            {
                return MessageBox.Show(parent,
                    SOLRIVIKStrings.Outlook_SendWithSolrivik,
                    SOLRIVIKStrings.SOLRIVIK_ConfirmationDialog_Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);

            }
            
            var confirmationDialogForm = new ConfirmNormalSendDialog();
            DialogResult dr = confirmationDialogForm.ShowDialog(parent);
            confirmationDialogForm.Dispose();
            return dr;
        }

        /// <summary>
        /// The upload is removed from activeUploads before listeners run, so a handler that starts
        /// a new inline send no longer sees this one as active.
        /// </summary>
        public void OnSendDeliveryCompleted(String uploadUuid, SolrivikClientResult result, SolrivikMail sentSolrivikMail, List<String> uploadAttachmentPaths, String temporaryAttachmentPath)
        {
            logger.Info("Send of Delivery '" + (sentSolrivikMail?.Subject ?? "") + "' Completed with status: '" + (result?.Result.ToString() ?? "Unknown") + "'.");
            RemoveActiveUpload(uploadUuid);

            SendDeliveryCompleted?.Invoke(this, uploadUuid, result, sentSolrivikMail, uploadAttachmentPaths, temporaryAttachmentPath);
        }

        /// <summary>
        /// Looks up the session user and starts a Tfa recipient lookup with a one-shot handler when
        /// the sent mail's mapped level is above 1 and the user has TfaRequiredForNewUsers set.
        /// SendEmailCompleted is raised afterwards in all cases, without waiting for the lookup,
        /// which finishes on its own through its promise.
        /// </summary>
        public void OnSendEmailCompleted(ISolleVoAddIn thisAddIn, bool sent,
            SolrivikUserAccount userAccount, SolrivikMail sentSolrivikMail)
        {
            logger.Info("Outlook Email Send completed with status: '" + sent.ToString() + "'");

            // Get Tfa Recipients if required
            SolrivikUser sessionUser = GetSessionUser(thisAddIn, userAccount, null);

            if (userAccount != null && userAccount.IsLoggedIn && sentSolrivikMail != null
                && UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(sentSolrivikMail.SecurityLevel) > 1
                && sessionUser != null && sessionUser.TfaRequiredForNewUsers)
            {
                // Subscribed before the call, so a lookup that finishes immediately still reaches
                // the handler, which then removes itself.
                GetMailTfaRecipientsCompleted += this.SendEmailController_GetMailTfaRecipientsCompleted;
                CallGetMailTfaRecipients(thisAddIn, userAccount, sentSolrivikMail.Uuid);
            }

            SendEmailCompleted?.Invoke(this, sent);
        }

        public void OnGetMailTfaRecipientsCompleted(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount,
            SolrivikUser[] tfaRecipients, SolrivikClientResult solrivikClientResult)
        {
            GetMailTfaRecipientsCompleted?.Invoke(this, thisAddIn, solrivikClientResult, userAccount, tfaRecipients);
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first, then updates the pending Tfa entries only for a
        /// passed result that has recipients.
        /// </summary>
        private void SendEmailController_GetMailTfaRecipientsCompleted(
            object sender, ISolleVoAddIn thisAddIn, SolrivikClientResult solrivikClientResult,
            SolrivikUserAccount userAccount, SolrivikUser[] tfaRecipients)
        {
            // Unsubscribe
            GetMailTfaRecipientsCompleted -= this.SendEmailController_GetMailTfaRecipientsCompleted;

            if (thisAddIn != null && solrivikClientResult != null && solrivikClientResult.Passed && !tfaRecipients.IsNullOrEmpty())
            {
                AuthorizationController.Instance.UpdatePendingTfaEntries(thisAddIn, userAccount, tfaRecipients, null);
            }
        }

        /// <summary>
        /// Signature for GetMailTfaRecipientsCompleted. tfaRecipients is null for Warning and Error
        /// results.
        /// </summary>
        public delegate void GetMailTfaRecipientsCompletedHandler(object sender, ISolleVoAddIn thisAddIn, SolrivikClientResult solrivikClientResult, SolrivikUserAccount userAccount, SolrivikUser[] tfaRecipients);

        /// <summary>
        /// Signature for SendDeliveryCompleted. sentSolrivikMail and uploadAttachmentPaths are null
        /// unless the delivery succeeded.
        /// </summary>
        public delegate void SendDeliveryCompletedHandler(object sender, string uploadUuid, SolrivikClientResult solrivikClientResult, SolrivikMail sentSolrivikMail, List<string> uploadAttachmentPaths, string temporaryAttachmentPath);

        /// <summary>
        /// Signature for SendEmailCompleted. sent is true only after the Outlook send was handed
        /// off.
        /// </summary>
        public delegate void SendEmailCompletedHandler(object sender, bool sent);
    }
}
