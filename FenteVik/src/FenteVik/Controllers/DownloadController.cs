/*
 * Runs the client side of a secure mail's lifecycle: it checks the mail's header data, SecuPass
 * and release state, fetches the mail and its attachment list, decrypts the mail, and writes
 * attachments to disk as one file or as a zip. DecryptMail, DownloadAttachments and the Check*
 * validators run synchronously and show modal forms. When a result carries code 401 and
 * re-authorisation succeeds, they show the form again. Each returns a SolrivikClientResult, and
 * its Passed flag decides whether later steps run. The Call* methods start promise chains on the
 * account's CurrentClientContextSession and report their outcome through the events declared
 * below, so listeners must subscribe before calling. Downloads are queued with
 * NotificationsController as SolrivikDownloadNotification entries, which GetDownloads,
 * IsAlreadyDownloading and CancelAllDownloads read back later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuadaRio;
using QuadaRio.Controllers;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using RSG;
using NLog;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Models;
using FenteVik.Views;
using FenteVik.Utils;
using FenteVik.Logging;
using FenteVik.Pip.Events;

namespace FenteVik.Controllers
{
    public class DownloadController : SessionController
    {
        #region EventHandlers

        /// <summary>
        /// Signature for the event raised when CallSecuAccessCheck ends. It carries only the
        /// result, with no mail uuid, so a listener cannot tell from the arguments which mail was
        /// checked.
        /// </summary>
        public delegate void AccessCheckHandler(object sender,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised through OnAccessCheckCompleted on each outcome path of CallSecuAccessCheck: a
        /// valid access key, a failed descriptor lookup, a missing mail or attachment list, or an
        /// exception thrown while the chain is being built.
        /// </summary>
        public event AccessCheckHandler AccessCheckCompleted;

        /// <summary>
        /// On failure, mail is null. isUnauthorised is true only when the failure is a
        /// SolrivikServerException whose ErrorType contains MailAccessDeniedException. On success,
        /// the result's Object may hold the download Disclaimer fetched for the mail.
        /// </summary>
        public delegate void GetMailRequestCompletedHandler(object sender,
            string requestUuid,
            SolrivikMail mail,
            bool isUnauthorised,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by CallGetMail. requestUuid is the caller's own token, passed through unchanged,
        /// so a listener can match the reply to the request that started it.
        /// </summary>
        public event GetMailRequestCompletedHandler GetMailRequestCompleted;

        /// <summary>
        /// Signature for the forward reply. requestUuid comes back unchanged from CallForwardMail,
        /// and mail is null whenever the result did not pass.
        /// </summary>
        public delegate void ForwardMailRequestCompletedHandler(object sender,
            string requestUuid,
            SolrivikMail mail,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by CallForwardMail on success and from both of its failure paths.
        /// </summary>
        public event ForwardMailRequestCompletedHandler ForwardMailRequestCompleted;

        /// <summary>
        /// attachments is null whenever the result did not pass. This includes a server reply with
        /// no files, which CallGetAttachments turns into a Fail result.
        /// </summary>
        public delegate void AttachmentsRequestCompletedHandler(object sender,
            string requestUuid,
            SolrivikMail mail,
            SolrivikFile[] attachments,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by CallGetAttachments. mail is the same object the caller passed in, so a
        /// listener can keep it alongside the attachment list.
        /// </summary>
        public event AttachmentsRequestCompletedHandler AttachmentsRequestCompleted;

        /// <summary>
        /// Carries the mail item that started the automatic attachment request, so a listener can
        /// tie the reply to the item without a request token.
        /// </summary>
        public delegate void AttachmentsRequestForOutlookMailCompletedHandler(object sender,
            SolrivikMail mail,
            OutlookMailItem mailItem,
            SolrivikFile[] attachments,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised at the start of OnAttachmentsRequestForOutlookMailCompleted, before any automatic
        /// download is queued. A handler therefore runs before the download notification exists.
        /// </summary>
        public event AttachmentsRequestForOutlookMailCompletedHandler AttachmentsRequestForOutlookMailCompleted;

        /// <summary>
        /// folderUuid is the mail's FolderUuid, the same key IsAlreadyDownloading uses to find
        /// running downloads.
        /// </summary>
        public delegate void DownloadCompletedHandler(object sender,
            string folderUuid,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by OnDownloadCompleted. On success, the result's Object holds the path actually
        /// written, which may differ from the requested path after FileUtils.AutoRenameFile.
        /// </summary>
        public event DownloadCompletedHandler DownloadCompleted;

        /// <summary>
        /// Signature for the decryption reply. attachments stays null when the decrypted mail has
        /// no FolderUuid or when decryption failed.
        /// </summary>
        public delegate void MailDecryptionCompletedHandler(object sender,
            SolrivikMail  decryptedMail,
            SolrivikFile[] attachments,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by OnMailDecryptionCompleted from CallMailDecryption, after the outcome is logged
        /// with the mail's subject.
        /// </summary>
        public event MailDecryptionCompletedHandler MailDecryptionCompleted;

        /// <summary>
        /// Signature for the disclaimer acceptance reply, which carries only the result.
        /// </summary>
        public delegate void AcceptDownloadDisclaimerCompletedHandler(object sender,
            SolrivikClientResult solrivikClientResult);

        /// <summary>
        /// Raised by CallAcceptDownloadDisclaimer. For invalid arguments it fires synchronously,
        /// before the method returns; otherwise it fires when the server promise settles.
        /// </summary>
        public event AcceptDownloadDisclaimerCompletedHandler AcceptDownloadDisclaimerCompleted;
        #endregion // EventHandlers

        #region Fields

        /// <summary>
        /// Holds the shared instance handed out by Instance. It stays null until the first read.
        /// </summary>
        private static DownloadController instance;
        #endregion // Fields

        #region Properties

        /// <summary>
        /// static property for singleton
        /// </summary>
        public static DownloadController Instance
        {
            // Creates the controller on the first read and returns that same object afterwards.
            // The constructor is public, so other instances can still be created beside it.
            get
            {
                if (instance == null)
                {
                    instance = new DownloadController();
                }

                return instance;
            }
        }
        #endregion // Properties

        #region Initialize

        /// <summary>
        /// constructor for class DownloadController
        /// </summary>
        public DownloadController() : base()
        {
            // The logger field is declared in SessionController. Reflection on the current method
            // gives DownloadController as the logging category.
            logger = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        #endregion // Initialize

        /// <summary>
        /// Runs the full decryption flow: header, SecuPass and release validation, then the
        /// SecuPass prompt, then DecryptMailForm. It returns the first result that did not pass, or
        /// null if a step produced null.
        /// </summary>
        public SolrivikClientResult DecryptMail(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount)
        {
            // The uuid comes from the mail's custom header and is read once, because both the
            // SecuPass prompt and the decryption form need it.
            string mailUuid = interceptor.MailItem.GetMailUuidFromCustomHeader();
            SolrivikClientResult solrivikClientResult = ValidateMailDecryption(thisAddIn, interceptor, userAccount);
            if (solrivikClientResult != null && solrivikClientResult.Passed)
            {
                // This runs only after validation passed. GetSecuPass returns at once when the
                // session already has a SecuPass cached, and otherwise shows SecuPassForm.
                solrivikClientResult = GetSecuPass(thisAddIn, userAccount, interceptor.Win32WindowHndl, mailUuid,AmpliSecuPassEnteredEvent.SOURCE_DELIVERY_BUTTON);
            }

            if (solrivikClientResult != null && solrivikClientResult.Passed)
            {
                // The decryption form is shown again only when it ends with code 401 and
                // AuthorizationController manages to re-authorise the user. Any other result ends
                // the loop.
                bool doReAuth = false;
                do
                {
                    doReAuth = false;
                    // The form receives the session's current SecuPass, which GetSecuPass has just
                    // ensured. A new form is created on each pass because the previous one is
                    // disposed.
                    DecryptMailForm form = new DecryptMailForm(this, interceptor, userAccount, mailUuid, userAccount.CurrentClientContextSession.SecuPass);
                    form.ShowDialog(interceptor.Win32WindowHndl);
                    solrivikClientResult = form.SolrivikClientResult;
                    form.Dispose();
                    if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                    {
                        doReAuth = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                    }
                } while (doReAuth);
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Starts the asynchronous decryption. The mail is fetched, then decrypted with secuPass,
        /// then its attachment list is fetched when it has a folder. The outcome is reported only
        /// through MailDecryptionCompleted.
        /// </summary>
        public void CallMailDecryption(SolrivikUserAccount userAccount, string mailUuid, string secuPass)
        {
            // The lambdas below capture this result object. Success fills it in place, while the
            // error paths replace it with a mapped result before raising the event.
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            using (new ExecutionTimeLogger())
            {
                try
                {
                    userAccount.CurrentClientContextSession
                    .GetMail(mailUuid)
                    .Then((returnedSolrivikMailData) =>
                    {
                        // A reply without mail data, or with a blank Uuid, becomes an
                        // ArgumentNullException. CreateSolrivikClientResultFromException maps that
                        // to an Error result with the IllegalArgumentException message.
                        if (returnedSolrivikMailData != null && returnedSolrivikMailData.Mail != null && !String.IsNullOrWhiteSpace(returnedSolrivikMailData.Mail.Uuid))
                        {
                            return userAccount.CurrentClientContextSession.DecryptMail(returnedSolrivikMailData.Mail, secuPass);
                        }
                        else
                        {
                            throw new ArgumentNullException(
                                "returnedSolrivikMailData",
                                "No Solrivik Mail Data or Folder Data returned");
                        }
                    }).Then((returnedDecryptedSolrivikMail) =>
                    {
                        if (returnedDecryptedSolrivikMail != null)
                        {
                            bool success = true;
                            // When the decrypted mail has no FolderUuid, the event fires at once
                            // with a null attachment list. Otherwise it fires from the nested
                            // GetAttachments promise.
                            if (!String.IsNullOrWhiteSpace(returnedDecryptedSolrivikMail.FolderUuid))
                            {
                                // This inner promise is not returned from the enclosing step, so
                                // its failures never reach the outer Catch. It needs its own
                                // Catch, which reports a null mail.
                                userAccount.CurrentClientContextSession.GetAttachments(returnedDecryptedSolrivikMail.FolderUuid).Then((returnedFiles) =>
                                {
                                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                    solrivikClientResult.Message = "Mail Decrytped successfully";
                                    OnMailDecryptionCompleted(returnedDecryptedSolrivikMail, returnedFiles, solrivikClientResult);

                                }).Catch((attachmentException) =>
                                {
                                    logger.Error("Failed to get decrypt mail attachment information: " + attachmentException.Message, attachmentException);
                                    solrivikClientResult = CreateSolrivikClientResultFromException(attachmentException, userAccount.Server);
                                    OnMailDecryptionCompleted(null, null, solrivikClientResult);
                                    success = false;
                                });
                            }
                            else
                            {
                                solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                solrivikClientResult.Message = "Mail Decrytped successfully";
                                OnMailDecryptionCompleted(returnedDecryptedSolrivikMail, null, solrivikClientResult);
                            }

                            // The DeliveryOpened tracking event is sent when success is still true
                            // at this point. A failure inside the tracking call is only logged and
                            // does not change the decryption outcome.
                            if (success)
                            {
                                try
                                {
                                    // The expired flag compares GetExpiryDate(ExpirationPeriod,
                                    // CreatedDate) with the local time. The next flag is true when
                                    // the signed-in user is the sender, compared without case.
                                    userAccount.AmpliTrack(new AmpliDeliveryOpenedEvent(
                                        null,
                                        mailUuid,
                                        (MailItemUtils.GetExpiryDate(returnedDecryptedSolrivikMail.ExpirationPeriod, returnedDecryptedSolrivikMail.CreatedDate) < DateTime.Now),
                                        userAccount.Email.Equals(returnedDecryptedSolrivikMail.From, StringComparison.OrdinalIgnoreCase),
                                        -1,
                                        AmpliOtlEvent.OTL_LOCATION_POPPED_OUT,
                                        UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(returnedDecryptedSolrivikMail.SecurityLevel)));
                                }
                                catch (Exception trackingException)
                                {
                                    QuadaRio.Controllers.Log.Error("error tracking AmpliDeliveryOpenedEvent in DownloadController: " + trackingException.Message);
                                }
                            }
                        }
                        else
                        {
                            throw new ArgumentNullException(
                                "returnedDecryptedSolrivikMail",
                                "No Decrypted Solrivik Mail Data returned");
                        }
                    }).Catch((exception) =>
                    {
                        logger.Error("Failed to decrypt mail: " + exception.Message, exception);
                        solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                        OnMailDecryptionCompleted(null, null, solrivikClientResult);
                    });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to decrypt mail: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnMailDecryptionCompleted(null, null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Runs the download checks in a fixed order: email headers, SecuPass registration, release
        /// state, then save location. Each check runs only while the previous result passed and is
        /// not null, so the first failure is returned.
        /// </summary>
        public SolrivikClientResult ValidateDownload(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, string saveLocation)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            // A missing interceptor or mail item skips every check and turns the default Success
            // into a generic Error with the exception dialog caption.
            if (interceptor != null && interceptor.MailItem != null)
            {
                solrivikClientResult = CheckEmailHeaders(interceptor.MailItem);
                
                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    solrivikClientResult = CheckSecuPass(thisAddIn, interceptor, userAccount, interceptor.MailItem);
                }

                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    solrivikClientResult = CheckReleased(thisAddIn, interceptor, userAccount, interceptor.MailItem);
                }

                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    // The save-location check is what sets this apart from ValidateMailDecryption,
                    // because decrypting writes nothing to disk.
                    solrivikClientResult = CheckSaveLocation(saveLocation);
                }
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.ExceptionDialogFormCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.ExceptionDialogExceptionDescription;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Runs the same header, SecuPass and release checks as ValidateDownload, in the same
        /// order, but without the save-location check. DecryptMail calls it before prompting for
        /// the SecuPass.
        /// </summary>
        public SolrivikClientResult ValidateMailDecryption(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (interceptor != null && interceptor.MailItem != null)
            {
                solrivikClientResult = CheckEmailHeaders(interceptor.MailItem);

                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    solrivikClientResult = CheckSecuPass(thisAddIn, interceptor, userAccount, interceptor.MailItem);
                }

                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    solrivikClientResult = CheckReleased(thisAddIn, interceptor, userAccount, interceptor.MailItem);
                }
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.ExceptionDialogFormCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.ExceptionDialogExceptionDescription;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Manual download flow. It fetches the mail and attachments through a form, picks a target
        /// path, optionally asks the user for it, validates, prompts for the SecuPass on protected
        /// mails, records tracking, and then queues a download notification. The returned result
        /// only covers the steps up to queuing; the download's own outcome arrives later through
        /// DownloadCompleted.
        /// </summary>
        public SolrivikClientResult DownloadAttachments(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, bool selectPath = false)
        {
            SolrivikClientResult solrivikClientResult;
            SolrivikMail solrivikMail;
            SolrivikFile[] solrivikFileAttachments;
            // The form fills all three out values. They are only read when the result passed.
            RequestAttachments(thisAddIn, interceptor, userAccount, out solrivikClientResult, out solrivikMail, out solrivikFileAttachments);
            if (solrivikClientResult != null && solrivikClientResult.Passed)
            {
                if (solrivikFileAttachments != null && solrivikFileAttachments.Length > 0)
                {
                    string saveLocation = string.Empty;
                    string secuPass = string.Empty;
                    string fileName = String.Empty;
                    // The configured default directory is used only when it is set and exists on
                    // disk. Otherwise FileUtils.GetDownloadFolder supplies the folder.
                    saveLocation = (!string.IsNullOrWhiteSpace(ApplicationSettings.Default.DefaultDownloadDirectory) &&
                                    Directory.Exists(ApplicationSettings.Default.DefaultDownloadDirectory)) ?
                                    ApplicationSettings.Default.DefaultDownloadDirectory :
                                    FileUtils.GetDownloadFolder();
                    // A single attachment keeps its own name, so a file named "a/b.pdf" becomes
                    // "b.pdf" through GetFileName. Two or more attachments share one zip name
                    // built from the mail, matching the zip path CallDownloadAttachments writes
                    // for multiple files.
                    fileName = (solrivikFileAttachments.Length == 1) ?
                                    Path.GetFileName(solrivikFileAttachments[0].Name) :
                                    FileUtils.CreateZipFileName(solrivikMail);
                    if (selectPath)
                    {
                        // A cancelled dialog replaces the result with null (see
                        // CreateSolrivikClientResultFromSolrivikServerException). All later steps
                        // are then skipped and null is returned.
                        PromptSaveLocation(interceptor, userAccount, ref solrivikClientResult, ref saveLocation, ref fileName);
                    }

                    // ValidateDownload runs after the optional dialog so that the save location it
                    // checks is the one the user picked.
                    if (solrivikClientResult != null && solrivikClientResult.Passed)
                    {
                        solrivikClientResult = ValidateDownload(thisAddIn, interceptor, userAccount, saveLocation);
                    }

                    // The SecuPass is asked for only when the mapped security level is above 2.
                    // Below that, secuPass stays empty, and CallDownloadAttachments also clears it
                    // for low raw levels.
                    if (solrivikClientResult != null && solrivikClientResult.Passed && UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMail.SecurityLevel) > 2)
                    {
                        solrivikClientResult = GetSecuPass(thisAddIn, userAccount, interceptor.Win32WindowHndl, solrivikMail.Uuid, AmpliSecuPassEnteredEvent.SOURCE_ATTACHMENTS_BUTTON);
                        if (solrivikClientResult != null && solrivikClientResult.Passed)
                        {
                            //assure that the secupass has been properly validated before setting (which may mean it has to be re-downloaded for the pip)
                            secuPass = userAccount.CurrentClientContextSession.SecuPass;
                        }
                    }

                    //ampli
                    try
                    {
                        // Collects each distinct extension for tracking. For "report.final.pdf",
                        // LastIndexOf gives the last dot and the extension is "pdf". For "README",
                        // the index is -1, so Substring(0) keeps the whole name. Three PDF files
                        // add "pdf" only once.
                        HashSet<string> mailFileExtensions = new HashSet<string>();
                        for (int i = 0; i < solrivikFileAttachments.Length; i++)
                        {
#pragma warning disable S1854 // Unused assignments should be removed
                            string attachmentName = solrivikFileAttachments[i].Name;
                            int dotIndex = attachmentName.LastIndexOf('.');
#pragma warning restore S1854 // Unused assignments should be removed
                            string attachmentExtension = attachmentName.Substring(dotIndex + 1);
                            mailFileExtensions.Add(attachmentExtension);
                        }

                        // A null TotalSize is reported as 0 bytes. The count passed is the number
                        // of attachments, not the number of distinct extensions.
                        userAccount.AmpliTrack(new AmpliDeliveryAttachmentsDownloadedEvent(
                            mailFileExtensions.ToList(),
                            solrivikMail.Uuid,
                            userAccount.Email.Equals(solrivikMail.From, StringComparison.OrdinalIgnoreCase),
                            solrivikFileAttachments.Length,
                            UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMail.SecurityLevel),
                            (solrivikMail.TotalSize == null) ? 0 : solrivikMail.TotalSize.Value));
                    }
                    catch (Exception)
                    {
                        QuadaRio.Controllers.Log.Error("error on tracking AmpliDeliveryAttachmentsDownloadedEvent");
                    }

                    // When a download for the same FolderUuid is already running, nothing new is
                    // queued, but the passed result is still returned.
                    if (solrivikClientResult != null && solrivikClientResult.Passed && !IsAlreadyDownloading(solrivikMail))
                    {
                        logger.Debug("Downloading FolderUuid: " + solrivikMail.FolderUuid);
                        // The final false marks this as a user-started download. The automatic
                        // path in the private DownloadAttachments overload passes true.
                        SolrivikDownloadNotification downloadNotification = new SolrivikDownloadNotification(
                            solrivikMail.FolderUuid,
                            ApplicationSettings.Default.NotificationDownloadingPriority,
                            this,
                            userAccount,
                            solrivikMail,
                            Path.Combine(saveLocation, fileName),
                            interceptor.MailItem,
                            thisAddIn.TemporaryAttachmentPath,
                            solrivikFileAttachments,
                            secuPass,
                            false);
                        NotificationsController.Instance.AddNotification(thisAddIn, downloadNotification);
                    }
                }
                else
                {
                    // The request passed but returned no files, so the passed result is turned
                    // into a Fail with the no-attachments message.
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_NoAttachmentsToDownload;
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                }
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Returns true when any stored download notification has the mail's FolderUuid and is
        /// still downloading. Finished notifications for the same folder do not count.
        /// </summary>
        private bool IsAlreadyDownloading(SolrivikMail solrivikMail)
        {
            List<SolrivikDownloadNotification> currentSolrivikDownloadNotifications = GetDownloads();
            bool alreadyDownloading = false;
            if (currentSolrivikDownloadNotifications != null && currentSolrivikDownloadNotifications.Count > 0)
            {
                foreach (SolrivikDownloadNotification solrivikDownloadNotification in currentSolrivikDownloadNotifications)
                {
                    if (solrivikDownloadNotification.FolderId == solrivikMail.FolderUuid && solrivikDownloadNotification.IsDownloading)
                    {
                        alreadyDownloading = true;
                        logger.Debug("FolderUuid: " + solrivikMail.FolderUuid + " is already being downloaded!");
                        break;
                    }
                }
            }

            return alreadyDownloading;
        }

        /// <summary>
        /// Both path values are passed by reference. They change only when the user confirms the
        /// dialog; a cancel leaves them as they were and replaces the result instead.
        /// </summary>
        private void PromptSaveLocation(SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, ref SolrivikClientResult solrivikClientResult, ref string saveLocation, ref string fileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = saveLocation;
            saveFileDialog.FileName = fileName;
            // When confirmed, the chosen full path is split in two. "C:\Downloads\a.zip" becomes
            // fileName "a.zip" and saveLocation "C:\Downloads".
            if (ApplicationUtils.ShowDialogInSTA(saveFileDialog, interceptor.Win32WindowHndl) == DialogResult.OK)
            {
                fileName = Path.GetFileName(saveFileDialog.FileName);
                saveLocation = Path.GetDirectoryName(saveFileDialog.FileName);
            }
            else
            {
                // The UserCancelledException error type is what
                // CreateSolrivikClientResultFromSolrivikServerException turns into a null result.
                // A cancel is logged at Info level, not as an error.
                Exception userCancelledException = SolrivikServerException.CreateSolrivikServerException("UserCancelledException", "User did not select a SaveAs location. Task Cancelled");
                logger.Info(userCancelledException.Message, userCancelledException);
                solrivikClientResult = CreateSolrivikClientResultFromException(userCancelledException, userAccount.Server);
            }
        }

        /// <summary>
        /// Shows AttachmentsRequestForm and copies its result, mail and attachment list into the
        /// out parameters. It repeats only when the form ends with code 401 and re-authorisation
        /// succeeds.
        /// </summary>
        private void RequestAttachments(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, out SolrivikClientResult solrivikClientResult, out SolrivikMail solrivikMail, out SolrivikFile[] solrivikFileAttachments)
        {
            bool doReAuth = false;
            do
            {
                doReAuth = false;
                // The form receives the mail uuid and security level as read from the mail's
                // custom headers.
                AttachmentsRequestForm form = new AttachmentsRequestForm(this, userAccount, interceptor.MailItem.GetMailUuidFromCustomHeader(), interceptor.MailItem.GetSecurityLevelFromCustomHeader());
                form.ShowDialog(interceptor.Win32WindowHndl);
                solrivikClientResult = form.SolrivikClientResult;
                solrivikMail = form.SolrivikMail;
                solrivikFileAttachments = form.Attachments;
                form.Dispose();
                if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                {
                    doReAuth = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                }
            } while (doReAuth);
        }

        /// <summary>
        /// Fetches the mail, then fetches the user's download disclaimer when the mail requires
        /// one. Both success and failure are reported through GetMailRequestCompleted with the
        /// caller's requestUuid.
        /// </summary>
        public void CallGetMail(string requestUuid, SolrivikUserAccount userAccount, string mailUuid, IWin32Window parentWindow)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            SolrivikMail solrivikMail = null;

            using (new ExecutionTimeLogger())
            {
                try
                {
                    userAccount.CurrentClientContextSession
                    .GetMail(mailUuid)
                    .Then((returnedSolrivikMailData) =>
                    {
                        if (returnedSolrivikMailData != null && returnedSolrivikMailData.Mail != null)
                        {
                            solrivikClientResult.Message = "Got mail!";
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                            solrivikMail = returnedSolrivikMailData.Mail;

                            // A null IsDisclaimerAcceptanceRequired counts as not required.
                            if ((returnedSolrivikMailData.Mail.IsDisclaimerAcceptanceRequired != null) &&
                                (returnedSolrivikMailData.Mail.IsDisclaimerAcceptanceRequired.Value))
                            {
                                return userAccount.CurrentClientContextSession.GetSessionUsersDownloadDisclaimer();
                            }
                            else
                            {
                                // An already resolved null promise lets the next step run the same
                                // way whether or not a disclaimer was fetched.
                                Promise<SolrivikDisclaimerData> solrivikDisclaimerDataPromise = new Promise<SolrivikDisclaimerData>();
                                solrivikDisclaimerDataPromise.Resolve(null);
                                return solrivikDisclaimerDataPromise;
                            }
                        }
                        else
                        {
                            throw new ArgumentNullException(
                                "returnedSolrivikMailData",
                                "No Solrivik Mail Data or Folder Data returned");
                        }
                    }).Then((returnedDisclaimerData) =>
                    {
                        // Only a non-null Disclaimer is stored in Object. Otherwise Object keeps
                        // whatever the new result started with.
                        if (returnedDisclaimerData != null && returnedDisclaimerData.Disclaimer != null)
                        {
                            solrivikClientResult.Object = returnedDisclaimerData.Disclaimer;
                        }

                        OnGetMailRequestCompleted(this, requestUuid, solrivikMail, false, solrivikClientResult);
                    }).Catch((getMailException) =>
                    {
                        logger.Error("Failed to get mail: " + getMailException.Message, getMailException);
                        // The uncast exception is checked first, so the cast to
                        // SolrivikServerException runs only for that type.
                        bool isUnauthorised = (getMailException is SolrivikServerException && ((SolrivikServerException)getMailException).ErrorType.Contains("MailAccessDeniedException"));
                        solrivikClientResult = CreateSolrivikClientResultFromException(getMailException, userAccount.Server);
                        OnGetMailRequestCompleted(this, requestUuid, null, isUnauthorised, solrivikClientResult);
                    });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to get mail attachments: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnGetMailRequestCompleted(this, requestUuid, null, false, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Forwards the mail to the given recipients, without a cancellation token, and reports
        /// through ForwardMailRequestCompleted. A reply without mail data is turned into an
        /// exception and handled by the same Catch as server errors.
        /// </summary>
        public void CallForwardMail(string requestUuid, SolrivikUserAccount userAccount, string mailUuid, string[] recipientAddress)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            SolrivikMail solrivikMail = null;

            using (new ExecutionTimeLogger())
            {
                try
                {
                    userAccount.CurrentClientContextSession
                    .ForwardMail(mailUuid, recipientAddress, CancellationToken.None, true)
                    .Then((returnedSolrivikMailData) =>
                    {
                        if (returnedSolrivikMailData != null && returnedSolrivikMailData.Mail != null)
                        {
                            solrivikClientResult.Message = "Forwared Mail";
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                            solrivikMail = returnedSolrivikMailData.Mail;

                            OnForwardMailRequestCompleted(this, requestUuid, solrivikMail, solrivikClientResult);
                        }
                        else
                        {
                            throw new ArgumentNullException(
                                "returnedSolrivikMailData",
                                "No Solrivik Mail Data or Folder Data returned");
                        }
                    }).Catch((forwardMailException) =>
                    {
                        logger.Error("Failed to forward mail: " + forwardMailException.Message, forwardMailException);
                        solrivikClientResult = CreateSolrivikClientResultFromException(forwardMailException, userAccount.Server);
                        OnForwardMailRequestCompleted(this, requestUuid, null, solrivikClientResult);
                    });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to forward mail: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnForwardMailRequestCompleted(this, requestUuid, null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Lists the attachments in mail.FolderUuid. An empty or null list is reported as a Fail
        /// with a null attachment array, not as success.
        /// </summary>
        public void CallGetAttachments(string requestUuid, SolrivikUserAccount userAccount, SolrivikMail mail, IWin32Window parentWindow)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();

            using (new ExecutionTimeLogger())
            {
                try
                {
                    userAccount.CurrentClientContextSession
                    .GetAttachments(mail.FolderUuid)
                    .Then((returnedSOLRIVIKAttachments) =>
                    {
                        if (returnedSOLRIVIKAttachments != null && returnedSOLRIVIKAttachments.Length > 0)
                        {
                            solrivikClientResult.Message = "Got attachments!";
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                            OnAttachmentsRequestCompleted(this, requestUuid, mail, returnedSOLRIVIKAttachments, solrivikClientResult);
                        }
                        else
                        {
                            solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                            solrivikClientResult.Message = SOLRIVIKStrings.Error_NoAttachmentsToDownload;
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                            OnAttachmentsRequestCompleted(this, requestUuid, mail, null, solrivikClientResult);
                        }
                    }).Catch((downloadException) =>
                    {
                        logger.Error("Failed to download attachments: " + downloadException.Message, downloadException);
                        solrivikClientResult = CreateSolrivikClientResultFromException(downloadException, userAccount.Server);
                        OnAttachmentsRequestCompleted(this, requestUuid, mail, null, solrivikClientResult);
                    });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to download attachments: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnAttachmentsRequestCompleted(this, requestUuid, mail, null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Automatic attachment flow. It gets the mail, rejects it when it is too large or needs a
        /// disclaimer, lists the attachments, and then ProcessGetAttachmentsResponse leads into
        /// OnAttachmentsRequestForOutlookMailCompleted, which may queue the download.
        /// </summary>
        public void CallGetAttachmentsForOutlookMail(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, OutlookMailItem mailItem)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            SolrivikMail solrivikMail = null;

            using (new ExecutionTimeLogger())
            {
                try
                {
                    // Each failed argument check throws into the catch below. A user account that
                    // exists but is not logged in is rejected here the same way as a null one.
                    if (thisAddIn == null)
                    {
                        throw new ArgumentNullException("thisAddIn");
                    }
                    else if (userAccount == null || !userAccount.IsLoggedIn)
                    {
                        throw new ArgumentNullException("userAccount");
                    }
                    else if (mailItem == null)
                    {
                        throw new ArgumentNullException("mailItem");
                    }

                    userAccount.CurrentClientContextSession
                    .GetMail(mailItem.GetMailUuidFromCustomHeader())
                    .Then<SolrivikDisclaimerData>(
                        (returnedSolrivikMailData) =>
                        {
                            // ProcessGetMailResponseAndCheckForDisclaimer sets solrivikMail
                            // through its out parameter. The next two steps read that captured
                            // local, so this step must stay first in the chain.
                            return ProcessGetMailResponseAndCheckForDisclaimer(userAccount, returnedSolrivikMailData, solrivikClientResult, out solrivikMail);
                        })
                    .Then((returnedDisclaimerData) =>
                    {
                        // solrivikMail is non-null here, since the previous step either assigned
                        // it or threw.
                        return CheckDownloadDisclaimerResponseAndRequestAttachments(userAccount, returnedDisclaimerData, solrivikMail);
                    })
                    .Then((returnedSOLRIVIKAttachments) =>
                    {
                        // The shared result was already set to Success by the first step.
                        // ProcessGetAttachmentsResponse either keeps it or marks it Fail for an
                        // empty list.
                        ProcessGetAttachmentsResponse(thisAddIn, userAccount, mailItem, returnedSOLRIVIKAttachments, solrivikClientResult, solrivikMail);
                    })
                    .Catch((exception) =>
                    {
                        // Both deliberate rejections end here. A required disclaimer maps to the
                        // DisclaimerNotAcceptedException message; a mail that is too large is an
                        // ArgumentOutOfRangeException and gets the generic download message. The
                        // event then gets null mail and attachments.
                        solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                        OnAttachmentsRequestForOutlookMailCompleted(thisAddIn, userAccount, mailItem, null, null, solrivikClientResult);
                    });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to get mail attachments: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnAttachmentsRequestForOutlookMailCompleted(thisAddIn, userAccount, mailItem, null, null, solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Turns a found disclaimer into a DisclaimerNotAcceptedException, so the automatic flow
        /// stops and the user must accept it elsewhere. With no disclaimer, it chains the
        /// attachment listing for the mail's folder.
        /// </summary>
        private static IPromise<SolrivikFile[]> CheckDownloadDisclaimerResponseAndRequestAttachments(SolrivikUserAccount userAccount, SolrivikDisclaimerData returnedDisclaimerData, SolrivikMail solrivikMail)
        {
            // if disclaimer discovered, external processing required for dialog, and re-request must be initiated
            if (returnedDisclaimerData != null && returnedDisclaimerData.Disclaimer != null)
            {
                throw SolrivikServerException.CreateSolrivikServerException("DisclaimerNotAcceptedException", "Download Disclaimer Required");
            }
            else
            {
                return userAccount.CurrentClientContextSession.GetAttachments(solrivikMail.FolderUuid);
            }
        }

        /// <summary>
        /// Passes the attachments on when there is at least one. Otherwise it marks the shared
        /// result Fail with the no-attachments message and sends a null array.
        /// </summary>
        private void ProcessGetAttachmentsResponse(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, OutlookMailItem mailItem, SolrivikFile[] returnedSOLRIVIKAttachments, SolrivikClientResult solrivikClientResult, SolrivikMail solrivikMail)
        {
            if (returnedSOLRIVIKAttachments != null && returnedSOLRIVIKAttachments.Length > 0)
            {
                solrivikClientResult.Message = "Got attachments!";
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                OnAttachmentsRequestForOutlookMailCompleted(thisAddIn, userAccount, mailItem, solrivikMail, returnedSOLRIVIKAttachments, solrivikClientResult);
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.Error_NoAttachmentsToDownload;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                OnAttachmentsRequestForOutlookMailCompleted(thisAddIn, userAccount, mailItem, solrivikMail, null, solrivikClientResult);
            }
        }

        /// <summary>
        /// Sets the out mail and marks the shared result Success before the size check. After a
        /// throw, the caller's captured mail is therefore already assigned.
        /// </summary>
        private IPromise<SolrivikDisclaimerData> ProcessGetMailResponseAndCheckForDisclaimer(SolrivikUserAccount userAccount, SolrivikMailData returnedSolrivikMailData, SolrivikClientResult solrivikClientResult, out SolrivikMail solrivikMail)
        {
            if (returnedSolrivikMailData != null && returnedSolrivikMailData.Mail != null)
            {
                solrivikClientResult.Message = "Got mail!";
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                solrivikMail = returnedSolrivikMailData.Mail;
                // A null TotalSize becomes 0 bytes. CheckIfDownloadedAttachmentsShouldBeArchived
                // requires more than 0, so such mails also fail the size check and throw.
                long totalSizeBytes = (returnedSolrivikMailData.Mail.TotalSize != null) ? returnedSolrivikMailData.Mail.TotalSize.Value : 0;
                // if attachments are too big for autodownloading, then an error should be returned, not an attachments array, and this error should be caught and parsed for the error report.
                if (!CheckIfDownloadedAttachmentsShouldBeArchived(totalSizeBytes))
                {
                    // The message shows the size in whole megabytes, rounded down through
                    // Math.Floor. The same setting ArchiveDownloadedAttachmentMaxSizeMB decides
                    // both this limit and whether attachments are archived.
                    throw new ArgumentOutOfRangeException(
                        "returnedSolrivikMailData",
                        "Message is too big for Autodownloading: " + Math.Floor(UnitConversionUtils.BytesToMegabytes(totalSizeBytes)).ToString() + " MB");
                }

                // When acceptance is required, the disclaimer is fetched so that the next step can
                // reject the mail. When it is not, a resolved null promise lets that step go
                // straight to listing attachments.
                if ((returnedSolrivikMailData.Mail.IsDisclaimerAcceptanceRequired != null) &&
                    (returnedSolrivikMailData.Mail.IsDisclaimerAcceptanceRequired.Value))
                {
                    return userAccount.CurrentClientContextSession.GetSessionUsersDownloadDisclaimer();
                }
                else
                {
                    Promise<SolrivikDisclaimerData> solrivikDisclaimerDataPromise = new Promise<SolrivikDisclaimerData>();
                    solrivikDisclaimerDataPromise.Resolve(null);
                    return solrivikDisclaimerDataPromise;
                }
            }
            else
            {
                throw new ArgumentNullException(
                    "returnedSolrivikMailData",
                    "No Solrivik Mail Data or Folder Data returned");
            }
        }

        /// <summary>
        /// Entry point used with a download notification's target path. A single file is streamed
        /// directly to attachmentPath; several files are written into a zip at that path. Failures
        /// in the synchronous setup are reported through DownloadCompleted from the catch.
        /// </summary>
        public void CallDownloadAttachments(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikMail solrivikMail, string attachmentPath, string secuPass, SolrivikFile[] solrivikFiles, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            SolrivikClientResult solrivikClientResult;
            ExecutionTimeLogger executionTimeLogger = new ExecutionTimeLogger();
            try
            {

                // Mails whose raw level is below SECURITY_LEVEL_3 are downloaded with an empty
                // SecuPass, whatever the caller passed.
                if (solrivikMail.SecurityLevel < ClientContextController.SECURITY_LEVEL_3)
                {
                    secuPass = string.Empty;
                }

                // The single-file case must match the naming in DownloadAttachments, which uses
                // the attachment's own name only when there is exactly one file.
                if (solrivikFiles.Length == 1)
                {
                    DownloadAttachmentData(thisAddIn, userAccount, solrivikMail, attachmentPath, solrivikFiles[0], secuPass, progressEventHandler, pauseToken, cancellationToken);
                }
                else
                {
                    DownloadAttachmentsData(thisAddIn, userAccount, solrivikMail, attachmentPath, solrivikFiles, secuPass, progressEventHandler, pauseToken, cancellationToken);
                }
            }
            catch (Exception exception)
            {
                logger.Error("Failed to download attachments: " + exception.Message, exception);
                solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                OnDownloadCompleted(thisAddIn, solrivikMail.FolderUuid, solrivikClientResult);
            }
            finally
            {
                // The timer is disposed when this method returns, which can be before the download
                // promise settles.
                if (executionTimeLogger != null)
                {
                    executionTimeLogger.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes one attachment to a new file. The path may first be changed by
        /// FileUtils.AutoRenameFile, and the path actually used is what a successful result reports
        /// in Object.
        /// </summary>
        private void DownloadAttachmentData(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikMail solrivikMail, string attachmentPath, SolrivikFile attachment, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            attachmentPath = FileUtils.AutoRenameFile(attachmentPath);
            SolrivikFileDownload[] solrivikFileDownload = new SolrivikFileDownload[1];
            // FileMode.CreateNew throws when a file already exists at the path. Such an exception
            // reaches the catch in CallDownloadAttachments and is reported as a failed download.
            FileStream fileStream = new FileStream(attachmentPath, FileMode.CreateNew);
            solrivikFileDownload[0] = new SolrivikFileDownload(attachment, fileStream);
            userAccount.CurrentClientContextSession
            .DownloadAttachmentData(solrivikFileDownload, secuPass, progressEventHandler, pauseToken, cancellationToken, 3)
            .Then((downloadedAttachments) =>
            {
                // A null reply counts as Fail even though no exception was thrown. The file
                // created above is not removed in that case.
                if (downloadedAttachments != null)
                {
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                    solrivikClientResult.Object = attachmentPath;
                }
                else
                {
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = string.Format(SOLRIVIKStrings.DownloadException, Environment.NewLine, "No downloaded Attachment path returned!");
                }

                OnDownloadCompleted(thisAddIn, solrivikMail.FolderUuid, solrivikClientResult);
            }).Catch((downloadException) =>
            {
                logger.Error("Failed to download attachments: " + downloadException.Message, downloadException);
                solrivikClientResult = CreateSolrivikClientResultFromException(downloadException, userAccount.Server);
                // The stream is closed before the delete because this FileStream still holds the
                // file open, which would keep File.Delete from removing the partial file.
                fileStream.Dispose();
                if (File.Exists(attachmentPath))
                {
                    File.Delete(attachmentPath);
                    logger.Debug("Deleted partially downloaded file: " + attachmentPath + ".");
                }

                OnDownloadCompleted(thisAddIn, solrivikMail.FolderUuid, solrivikClientResult);
            }).Done(() =>
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            });
        }

        /// <summary>
        /// Writes several attachments as entries of one zip archive at a possibly auto-renamed
        /// path. Success reports that path, and failure deletes the partial archive.
        /// </summary>
        private void DownloadAttachmentsData(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikMail solrivikMail, string zipArchivePath, SolrivikFile[] attachments, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            zipArchivePath = FileUtils.AutoRenameFile(zipArchivePath);
#pragma warning disable S3966 // Objects should not be disposed more than once
            // FileMode.Create replaces any existing file at the renamed path. The archive is
            // opened in Create mode, which only adds entries.
            FileStream zipStream = new FileStream(zipArchivePath, FileMode.Create, FileAccess.Write);
            ZipArchive zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create);
            // The entries are stored with CompressionLevel.NoCompression, so the zip is about as
            // large as the combined files.
            userAccount.CurrentClientContextSession.DownloadAttachmentData(attachments, zipArchive, secuPass, progressEventHandler, pauseToken, cancellationToken, 3, CompressionLevel.NoCompression)
                .Then((downloadedAttachments) =>
                 {
                     if (downloadedAttachments != null)
                     {
                         solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                         solrivikClientResult.Object = zipArchivePath;
                     }
                     else
                     {
                         solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                         solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                         solrivikClientResult.Message = string.Format(SOLRIVIKStrings.DownloadException, Environment.NewLine, "No downloaded Attachment path returned!");
                     }

                     OnDownloadCompleted(thisAddIn, solrivikMail.FolderUuid, solrivikClientResult);
                 }).Catch((downloadException) =>
                 {
                     logger.Error("Failed to download attachments: " + downloadException.Message, downloadException);
                     solrivikClientResult = CreateSolrivikClientResultFromException(downloadException, userAccount.Server);
                     zipStream.Dispose();
                     if (File.Exists(zipArchivePath))
                     {
                         File.Delete(zipArchivePath);
                         logger.Debug("Deleted partially downloaded file: " + zipArchivePath + ".");
                     }

                     OnDownloadCompleted(thisAddIn, solrivikMail.FolderUuid, solrivikClientResult);
                 }).Done(() =>
                 {
                     if (zipStream != null)
                     {
                         zipStream.Dispose();
                     }
                 });
#pragma warning restore S3966 // Objects should not be disposed more than once
        }

        /// <summary>
        /// Checks whether the user holds an access key for the mail. Above the highest mapped level
        /// the key is looked up for the mail itself; otherwise it is looked up for the mail's first
        /// attachment.
        /// </summary>
        public void CallSecuAccessCheck(SolrivikUserAccount userAccount, string mailUuid)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();

            using (new ExecutionTimeLogger())
            {
                try
                {
                    userAccount.CurrentClientContextSession
                    .GetMail(mailUuid)
                    .Then((solrivikMailData) =>
                     {
                         if (solrivikMailData?.Mail != null)
                         {
                             // The two branches differ in what the key is for: the mail uuid here,
                             // or files[0].Uuid below. A mail with no attachments therefore fails
                             // the check only in the lower branch.
                             if (UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMailData.Mail.SecurityLevel) > 3) // Max Security Level
                             {
                                 // This inner chain is not returned from its step, so it has its
                                 // own Catch. A missing key is thrown inside Then and lands in
                                 // that Catch as the fixed SecuPassReleaseRequired result.
                                 userAccount.CurrentClientContextSession.GetSessionUsersAccessDescriptor(solrivikMailData.Mail.Uuid)
                                 .Then(accessDescriptor =>
                                 {
                                     if (accessDescriptor?.AccessDescriptor != null && !string.IsNullOrWhiteSpace(accessDescriptor.AccessDescriptor.AccessKey))
                                     {
                                         solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                         solrivikClientResult.Message = "Vaild Access Descriptior found for MailUuid " + accessDescriptor.AccessDescriptor.AccessibleUuid;
                                     }
                                     else
                                     {
                                         throw new ArgumentNullException("accessDescriptor.AccessDescriptor.AccessKey");
                                     }

                                     OnAccessCheckCompleted(solrivikClientResult);
                                 }).Catch(getAccessDescriptorException =>
                                 {
                                     logger.Error("Failed to get Access Descriptors: " + getAccessDescriptorException.Message, getAccessDescriptorException);
                                     // Any descriptor failure, including a missing access key,
                                     // gets the same Fail result asking for a SecuPass release.
                                     // The exception mapping is not used here.
                                     solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail, SOLRIVIKStrings.Error_SecuPassReleaseRequired, SOLRIVIKStrings.Error_DownloadCaption);
                                     OnAccessCheckCompleted(solrivikClientResult);
                                 });
                             }
                             else
                             {
                                 // Listing failures and an empty file list are caught here and
                                 // mapped by CreateSolrivikClientResultFromException. Descriptor
                                 // failures stay in the inner Catch.
                                 userAccount.CurrentClientContextSession.GetAttachments(solrivikMailData.Mail.FolderUuid).Then((files) =>
                                 {
                                     if (files != null && files.Length > 0)
                                     {
                                         userAccount.CurrentClientContextSession.GetSessionUsersAccessDescriptor(files[0].Uuid)
                                         .Then(accessDescriptor =>
                                         {
                                             if (accessDescriptor?.AccessDescriptor != null && !string.IsNullOrWhiteSpace(accessDescriptor.AccessDescriptor.AccessKey))
                                             {
                                                 solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                                 solrivikClientResult.Message = "Vaild Access Descriptior found for FileUuid " + accessDescriptor.AccessDescriptor.AccessibleUuid;
                                             }
                                             else
                                             {
                                                 throw new ArgumentNullException("accessDescriptor.AccessDescriptor.AccessKey");
                                             }

                                             OnAccessCheckCompleted(solrivikClientResult);
                                         }).Catch(getAccessDescriptorException =>
                                         {
                                             logger.Error("Failed to get Access Descriptors: " + getAccessDescriptorException.Message, getAccessDescriptorException);
                                             solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail, SOLRIVIKStrings.Error_SecuPassReleaseRequired, SOLRIVIKStrings.Error_DownloadCaption);
                                             OnAccessCheckCompleted(solrivikClientResult);
                                         });
                                     }
                                     else
                                     {
                                         throw new ArgumentNullException("files");
                                     }
                                 }).Catch(accessCheckException =>
                                 {
                                     logger.Error("Failed to Check mail Access Descriptors: " + accessCheckException.Message, accessCheckException);
                                     solrivikClientResult = CreateSolrivikClientResultFromException(accessCheckException, userAccount.Server);
                                     OnAccessCheckCompleted(solrivikClientResult);
                                 });
                             }
                         }
                         else
                         {
                             throw new ArgumentNullException("solrivikMailData.Mail");
                         }
                     }).Catch(accessCheckException =>
                     {
                         logger.Error("Failed to Check mail Access Descriptors: " + accessCheckException.Message, accessCheckException);
                         solrivikClientResult = CreateSolrivikClientResultFromException(accessCheckException, userAccount.Server);
                         OnAccessCheckCompleted(solrivikClientResult);
                     });
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to Check mail Access Descriptors: " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                    OnAccessCheckCompleted(solrivikClientResult);
                }
            }
        }

        /// <summary>
        /// Makes sure the session has a SecuPass. A cached one returns Success without a dialog;
        /// otherwise SecuPassForm is shown, with the same 401 re-authorisation loop as the other
        /// forms.
        /// </summary>
        public SolrivikClientResult GetSecuPass(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow = null, string uuid = null, string source = null)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Unknown);
            if (ApplicationSettings.Default.SecuPassEnabled && userAccount != null && userAccount.IsLoggedIn)
            {
                try
                {
                    // Empty and null both count as not cached. Any non-empty value, even one set
                    // by an earlier failed form, is treated as cached.
                    if (String.IsNullOrEmpty(userAccount.CurrentClientContextSession.SecuPass))
                    {
                        bool doReAuth = false;
                        do
                        {
                            doReAuth = false;
                            SecuPassForm form = new SecuPassForm(this, userAccount, uuid, source);
                            form.ShowDialog(parentWindow);
                            solrivikClientResult = form.SolrivikClientResult;
                            // The form's SecuPass is stored in the session whatever the form's
                            // result. Later calls then read it through
                            // CurrentClientContextSession.SecuPass.
                            userAccount.CurrentClientContextSession.SecuPass = form.SecuPass;
                            form.Dispose();
                            if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                            {
                                doReAuth = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                            }
                        } while (doReAuth);
                    }
                    else
                    {
                        solrivikClientResult.Message = "SecuPass is already cached";
                        solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                    }
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to Get SecuPass " + exception.Message, exception);
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, userAccount.Server);
                }

            }
            else
            {
                // This branch also covers a null or logged-out account, so such callers get the
                // SecuPass-disabled message, not a login error.
                logger.Trace(solrivikClientResult.Message);
                solrivikClientResult.Title = SOLRIVIKStrings.Error_SecuPassDisabledTitle;
                solrivikClientResult.Message = SOLRIVIKStrings.Error_SecuPassDisabled;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Returns every download notification, finished or running. Entries of the Download type
        /// that are not SolrivikDownloadNotification are dropped.
        /// </summary>
        public List<SolrivikDownloadNotification> GetDownloads()
        {
            List<SolrivikDownloadNotification> downloadNotifications = new List<SolrivikDownloadNotification>();
            // Only notifications of the Download type are requested. The type check below keeps
            // those that are SolrivikDownloadNotification.
            List<SolrivikNotification> notifications = NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.Download);
            foreach (SolrivikNotification notification in notifications)
            {
                if (notification is SolrivikDownloadNotification)
                {
                    downloadNotifications.Add((SolrivikDownloadNotification)notification);
                }
            }

            return downloadNotifications;
        }

        /// <summary>
        /// Same lookup as GetDownloads, limited to notifications whose IsDownloading is true.
        /// CancelAllDownloads calls it again on each wait step to see what is still running.
        /// </summary>
        public List<SolrivikDownloadNotification> GetDownloadsInProgress()
        {
            List<SolrivikDownloadNotification> downloadNotifications = new List<SolrivikDownloadNotification>();
            List<SolrivikNotification> notifications = NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.Download);
            foreach (SolrivikNotification notification in notifications)
            {
                if (notification is SolrivikDownloadNotification && ((SolrivikDownloadNotification)notification).IsDownloading)
                {
                    downloadNotifications.Add((SolrivikDownloadNotification)notification);
                }
            }

            return downloadNotifications;
        }

        /// <summary>
        /// Limits running downloads to one account, compared with Equals. A null account returns an
        /// empty list without querying notifications.
        /// </summary>
        public List<SolrivikDownloadNotification> GetDownloadsInProgress(SolrivikUserAccount userAccount)
        {
            List<SolrivikDownloadNotification> downloadNotifications = new List<SolrivikDownloadNotification>();
            if (userAccount != null)
            {
                List<SolrivikNotification> notifications = NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.Download);
                foreach (SolrivikNotification notification in notifications)
                {
                    if (notification is SolrivikDownloadNotification && ((SolrivikDownloadNotification)notification).IsDownloading && ((SolrivikDownloadNotification)notification).SolrivikUserAccount != null && ((SolrivikDownloadNotification)notification).SolrivikUserAccount.Equals(userAccount))
                    {
                        downloadNotifications.Add((SolrivikDownloadNotification)notification);
                    }
                }
            }

            return downloadNotifications;
        }

        /// <summary>
        /// Asks every running download to cancel, then waits for them to stop. The method returns
        /// early when nothing is running.
        /// </summary>
        public void CancelAllDownloads()
        {
            List<SolrivikDownloadNotification> downloadsInProgress = GetDownloadsInProgress();
            if (downloadsInProgress != null && downloadsInProgress.Count > 0)
            {
                foreach (SolrivikDownloadNotification downloadNotification in downloadsInProgress)
                {
                    downloadNotification.CancelDownload();
                }

                //wait up to 30 seconds for downloads to stop
                logger.Debug("Waiting for Downloads to cancel for (30 seconds max)...");
                // 3000 rounds with a 10 ms sleep each give the 30-second limit, plus the time
                // DoEvents and the lookup take. Application.DoEvents handles pending window
                // messages on this thread between lookups.
                for (int i = 30 * 100; downloadsInProgress != null && downloadsInProgress.Count > 0 && i > 0; i--)
                {
                    Application.DoEvents();
                    downloadsInProgress = GetDownloadsInProgress();
#pragma warning disable S2925 // "Thread.Sleep" should not be used in tests
                    Thread.Sleep(10);
#pragma warning restore S2925 // "Thread.Sleep" should not be used in tests
                }

                logger.Debug("Downloads cancelled");
            }
        }

        /// <summary>
        /// Account-bound version of CancelAllDownloads. Only that account's downloads are cancelled
        /// and waited for, with the same 3000 × 10 ms limit.
        /// </summary>
        public void CancelAllDownloads(SolrivikUserAccount userAccount)
        {
            if (userAccount != null)
            {
                List<SolrivikDownloadNotification> downloadsInProgress = GetDownloadsInProgress(userAccount);
                if (downloadsInProgress != null && downloadsInProgress.Count > 0)
                {
                    foreach (SolrivikDownloadNotification downloadNotification in downloadsInProgress)
                    {
                        downloadNotification.CancelDownload();
                    }

                    //wait up to 30 seconds for downloads to stop
                    logger.Debug("Waiting for Downloads for " + userAccount.UserName + " to cancel for (30 seconds max)...");
                    for (int i = 30 * 100; downloadsInProgress != null && downloadsInProgress.Count > 0 && i > 0; i--)
                    {
                        Application.DoEvents();
                        downloadsInProgress = GetDownloadsInProgress(userAccount);
#pragma warning disable S2925 // "Thread.Sleep" should not be used in tests
                        Thread.Sleep(10);
#pragma warning restore S2925 // "Thread.Sleep" should not be used in tests
                    }

                    logger.Debug("Downloads cancelled");
                }
            }
        }

        /// <summary>
        /// Sends the disclaimer acceptance and returns a result object at once. Its fields are
        /// filled in when the promise settles, possibly after the return, so callers should rely on
        /// AcceptDownloadDisclaimerCompleted for the outcome.
        /// </summary>
        public SolrivikClientResult CallAcceptDownloadDisclaimer(SolrivikUserAccount userAccount, Disclaimer disclaimer)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            // A logged-in account and a disclaimer with a non-blank hash and mail uuid are all
            // required. Otherwise the call fails synchronously with Error.
            if ((userAccount != null) && (userAccount.IsLoggedIn) && (disclaimer != null) &&
                (!String.IsNullOrWhiteSpace(disclaimer.DisclaimerHash)) && (!String.IsNullOrWhiteSpace(disclaimer.MailUuid)))
            {
                logger.Debug("Accepting Download Disclaimer on Server...");
                userAccount.CurrentClientContextSession
                .AcceptSessionUsersDownloadDisclaimer(disclaimer)
                .Then((success) =>
                {
                    // A false reply from the server is a Fail; an exception is an Error. Both
                    // raise the same event.
                    if (success)
                    {
                        solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                        solrivikClientResult.Message = "Accepted Download Disclaimer on Server";
                        logger.Trace(solrivikClientResult.Message);
                    }
                    else
                    {
                        solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                        solrivikClientResult.Message = "Failed to Accept Download Disclaimer on Server";
                        logger.Error(solrivikClientResult.Message);
                    }

                    OnAcceptDownloadDisclaimerCompleted(this, solrivikClientResult);
                }).Catch((exception) =>
                {
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
                    solrivikClientResult.Message = "Exception(s) Accepting Download Disclaimer: " + exception.Message;
                    logger.Error(solrivikClientResult.Message);

                    OnAcceptDownloadDisclaimerCompleted(this, solrivikClientResult);
                });
            }
            else
            {
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
                solrivikClientResult.Message = "Null Argument Exception, solrivikClientContext or disclaimer";
                logger.Error("Null Argument Exception, solrivikClientContext");
                OnAcceptDownloadDisclaimerCompleted(this, solrivikClientResult);
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Shows the acceptance dialog modally and returns its result. A failed result also shows
        /// an error box owned by the given window; a null result returns null without a message.
        /// </summary>
        public SolrivikClientResult DisplayDisclaimerAcceptance(SolrivikUserAccount userAccount, string mailUuid, Disclaimer downloadDisclaimer, IWin32Window owner)
        {
            DownloadDisclaimerAcceptanceDialog downloadDisclaimerAcceptanceDialog = new DownloadDisclaimerAcceptanceDialog(userAccount, this, mailUuid, downloadDisclaimer);
            downloadDisclaimerAcceptanceDialog.ShowDialog(owner);
            SolrivikClientResult solrivikClientResult = downloadDisclaimerAcceptanceDialog.SolrivikClientResult;
            downloadDisclaimerAcceptanceDialog.Dispose();
            if (solrivikClientResult != null && !solrivikClientResult.Passed)
            {
                MessageBoxUtils.ShowError(owner, solrivikClientResult);
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Path-based variant. With the size limit at zero or below it returns false without
        /// reading the file; otherwise it sizes the file and applies the byte-based rule.
        /// </summary>
        public bool CheckIfDownloadedAttachmentsShouldBeArchived(string attachmentPath)
        {
            bool success = false;
            if (ApplicationSettings.Default.ArchiveDownloadedAttachmentMaxSizeMB > 0)
            {
                success = CheckIfDownloadedAttachmentsShouldBeArchived(FileUtils.GetTotalSizeForFilesBytes(new string[] { attachmentPath }));
            }

            return success;
        }

        /// <summary>
        /// True only when the limit is positive, the size is positive, and the size in whole
        /// megabytes is at or under the limit. With a limit of 10, a file of 10.9 MB floors to 10
        /// and passes, while 11.0 MB fails.
        /// </summary>
        public bool CheckIfDownloadedAttachmentsShouldBeArchived(long totalSizeBytes)
        {
            bool success = false;
            if (ApplicationSettings.Default.ArchiveDownloadedAttachmentMaxSizeMB > 0 && totalSizeBytes > 0 &&
                Math.Floor(UnitConversionUtils.BytesToMegabytes(totalSizeBytes)) <= ApplicationSettings.Default.ArchiveDownloadedAttachmentMaxSizeMB)
            {
                success = true;
            }

            return success;
        }

#pragma warning disable S2325 // Methods and properties that don't access instance data should be static
        /// <summary>
        /// Adds a downloaded file to the mail item. A zip is first extracted so each entry becomes
        /// its own attachment; any other file is added as one pair of file name and path.
        /// Exceptions are logged and give false.
        /// </summary>
        public bool ArchiveDownloadedAttachments(OutlookMailItem mailItem, string temporaryAttachmentPath, string filePath)
#pragma warning restore S2325 // Methods and properties that don't access instance data should be static
        {
            bool success = false;
            try
            {
                List<KeyValuePair<string, string>> attachments = null;
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // The extension comparison ignores case, so ".ZIP" also takes the extraction
                    // path.
                    if (fileInfo.Extension.ToLower() == ".zip")
                    {
                        attachments = GetAttachmentsFromZipFile(mailItem, temporaryAttachmentPath, filePath);
                    }
                    else
                    {
                        attachments = new List<KeyValuePair<string, string>>(1);
                        attachments.Add(new KeyValuePair<string, string>(fileInfo.Name, filePath));
                    }

                    if (attachments != null && attachments.Count > 0)
                    {
                        success = true;
                    }

                    // This runs even when the list is empty or null, because it sits outside the
                    // count check. success only reports whether any attachment pairs were built.
                    mailItem.AddAttachments(attachments);
                }
            }
            catch (Exception e)
            {
                logger.Error("Failed to Archive Downloaded Attachments: " + filePath + " : " + e.Message, e);
            }

            return success;
        }

        /// <summary>
        /// Extracts the zip into a new temporary subfolder of temporaryAttachmentPath and pairs
        /// each extracted file's name with its path. The subfolder is deleted afterwards. A blank
        /// subfolder path returns an empty list.
        /// </summary>
        private List<KeyValuePair<string, string>> GetAttachmentsFromZipFile(OutlookMailItem mailItem, string temporaryAttachmentPath, string filePath)
        {
            List<KeyValuePair<string, string>> attachments = new List<KeyValuePair<string, string>>();
            //create a subfolder in the temp directory for extracting the attachments to...
            string extractedAttachmentsSubfolder = FileUtils.CreateTemporaryFolderOnPath(temporaryAttachmentPath);
            if (!string.IsNullOrWhiteSpace(extractedAttachmentsSubfolder))
            {
                string[] extractedFilePaths = FileUtils.ExtractZipFiles(extractedAttachmentsSubfolder, filePath);
                if (extractedFilePaths != null && extractedFilePaths.Length > 0)
                {
                    foreach (string extractedFilePath in extractedFilePaths)
                    {
                        attachments.Add(new KeyValuePair<string, string>(Path.GetFileName(extractedFilePath), extractedFilePath));
                    }

                    mailItem.AddAttachments(attachments);
                }
                else
                {
                    logger.Error("Failed to Extract any files from path: " + filePath);
                }

                if (Directory.Exists(extractedAttachmentsSubfolder))
                {
                    FileUtils.DeleteFolder(extractedAttachmentsSubfolder);
                }
            }

            return attachments;
        }

#pragma warning disable CA1822 // Member 'CheckEmailHeaders' does not access instance data and can be marked as static
        /// <summary>
        /// Passes only when the mail uuid, security level, base URL and file count headers are all
        /// non-blank. A null mail item gives Error instead of Fail.
        /// </summary>
        protected SolrivikClientResult CheckEmailHeaders(OutlookMailItem mailItem)
#pragma warning restore CA1822 // Member 'CheckEmailHeaders' does not access instance data and can be marked as static
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (mailItem != null)
            {
                if (String.IsNullOrWhiteSpace(mailItem.GetMailUuidFromCustomHeader()) ||
                    String.IsNullOrWhiteSpace(mailItem.GetSecurityLevelFromCustomHeader()) ||
                    String.IsNullOrWhiteSpace(mailItem.GetBaseUrlFromCustomHeader()) ||
                    String.IsNullOrWhiteSpace(mailItem.GetFileCountFromCustomHeader()))
                {
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_EmailMissingRequiredData;
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                }
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.ExceptionDialogExceptionDescription;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// For protected mails with SecuPass enabled, it checks that the session user has a
        /// SecuPass salt. If not, it runs RegisterSecuPass and fetches the user again to confirm
        /// the salt now exists. Mails at or below the threshold pass unchanged.
        /// </summary>
        protected SolrivikClientResult CheckSecuPass(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, OutlookMailItem mailItem)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (userAccount != null && userAccount.IsLoggedIn && mailItem != null)
            {
                //get security level from mail instead of interceptor as interceptor gets set on explorer change
                string securityLevel = mailItem.GetSecurityLevelFromCustomHeader();
                int securityLevelInt = -1;
                // A blank, non-numeric or negative header value is reported as a missing security
                // level header.
                if (!String.IsNullOrWhiteSpace(securityLevel) && Int32.TryParse(securityLevel, out securityLevelInt) && securityLevelInt > -1)
                {
                    if (UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(securityLevelInt) > 2) //if mail is confidential or higher
                    {
                        if (ApplicationSettings.Default.SecuPassEnabled)
                        {
                            // The session user is looked up here each time, not cached, so the
                            // salt checked reflects the server's current state.
                            SolrivikUser solrivikSessionUser = GetSessionUser(thisAddIn, userAccount, interceptor.Win32WindowHndl);
                            if (solrivikSessionUser != null)
                            {
                                if (!String.IsNullOrWhiteSpace(solrivikSessionUser.SecuPassGenerationSalt))
                                {
                                    solrivikClientResult.Message = "SecuPass Set";
                                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                                }
                                else
                                {
                                    // Registration counts as done only when the user fetched again
                                    // afterwards has a salt. A passed registration with no salt is
                                    // turned into a Fail.
                                    solrivikClientResult = RegisterSecuPass(thisAddIn, userAccount, interceptor.Win32WindowHndl);
                                    if (solrivikClientResult != null && solrivikClientResult.Passed)
                                    {
                                        solrivikSessionUser = GetSessionUser(thisAddIn, userAccount, interceptor.Win32WindowHndl);
                                        if (solrivikSessionUser == null || String.IsNullOrWhiteSpace(solrivikSessionUser.SecuPassGenerationSalt))
                                        {
                                            solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                                            solrivikClientResult.Message = SOLRIVIKStrings.Error_CannotDownloadWithoutSecuPass;
                                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                                        }
                                    }
                                    else
                                    {
                                        solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error, SOLRIVIKStrings.Error_CannotDownloadWithoutSecuPass, SOLRIVIKStrings.Error_DownloadCaption);
                                    }
                                }
                            }
                            else
                            {
                                solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error)
                                {
                                    Title = SOLRIVIKStrings.Error_DownloadCaption,
                                    Message = string.Format(SOLRIVIKStrings.DownloadException, Environment.NewLine, "No Session User returned!")
                                };

                            }
                        }
                        else
                        {
                            logger.Trace(solrivikClientResult.Message);
                            solrivikClientResult.Title = SOLRIVIKStrings.Error_SecuPassDisabledTitle;
                            solrivikClientResult.Message = SOLRIVIKStrings.Error_SecuPassDisabled;
                            solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                        }
                    }
                }
                else
                {
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_EmailMissingSecurityLevelHeader;
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                }
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.ExceptionDialogExceptionDescription;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// For protected mails it shows AccessCheckingForm, repeated after a successful
        /// re-authorisation on a 401 result. Mails at or below the threshold pass without the form.
        /// </summary>
        protected SolrivikClientResult CheckReleased(ISolleVoAddIn thisAddIn, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, OutlookMailItem mailItem)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (userAccount != null && userAccount.IsLoggedIn && mailItem != null)
            {
                //get security level from mail instead of interceptor as interceptor gets set on explorer change
                string securityLevel = mailItem.GetSecurityLevelFromCustomHeader();
                int securityLevelInt = -1;
                if (!String.IsNullOrWhiteSpace(securityLevel) && Int32.TryParse(securityLevel, out securityLevelInt) && securityLevelInt > -1)
                {
                    if (UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(securityLevelInt) > 2) //if mail is confidential or higher
                    {
                        bool doReAuth = false;
                        do
                        {
                            doReAuth = false;
                            AccessCheckingForm form = new AccessCheckingForm(this, userAccount, mailItem.GetMailUuidFromCustomHeader());
                            form.ShowDialog(interceptor.Win32WindowHndl);
                            solrivikClientResult = form.SolrivikClientResult;
                            form.Dispose();
                            if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                            {
                                doReAuth = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                            }
                        } while (doReAuth);
                    }
                }
                else
                {
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_EmailMissingSecurityLevelHeader;
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                }
            }
            else
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.ExceptionDialogExceptionDescription;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// A blank or missing directory is reported as non-existent before write access is checked,
        /// so FileUtils.CheckDirectoryAccess only sees existing paths.
        /// </summary>
        protected SolrivikClientResult CheckSaveLocation(string saveLocation)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (String.IsNullOrWhiteSpace(saveLocation) || !Directory.Exists(saveLocation))
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.Error_NonExistentDirectory;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }
            else if (!FileUtils.CheckDirectoryAccess(saveLocation))
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = SOLRIVIKStrings.Error_InvalidDirectoryPermissions;
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Error;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Maps any exception to a user-facing result. A null exception gives null, and so does a
        /// server exception of the UserCancelledException type, through the server branch.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromException(Exception downloadException, string serverAddress)
        {
            SolrivikClientResult solrivikClientResult = null;
            if (downloadException != null)
            {
                if (downloadException is SolrivikServerException)
                {
                    solrivikClientResult = CreateSolrivikClientResultFromSolrivikServerException((SolrivikServerException)downloadException, serverAddress);
                }
                else if (downloadException is ArgumentNullException || downloadException is TaskCanceledException)
                {
                    // ArgumentNullException and TaskCanceledException show the full exception text
                    // through ToString. Other exceptions show only their Message.
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = string.Format(SOLRIVIKStrings.IllegalArgumentException, Environment.NewLine, downloadException.ToString());
                }
                else
                {
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = string.Format(SOLRIVIKStrings.DownloadException, Environment.NewLine, downloadException.Message);
                }
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// The order of the checks matters because ErrorType is matched with Contains.
        /// "MailAccessDeniedException" also contains "AccessDeniedException", so testing it first
        /// keeps mail-specific denials from getting the general message.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerException(SolrivikServerException solrivikServerException, string serverAddress)
        {
            SolrivikClientResult solrivikClientResult = null;
            // A user cancellation returns null. The callers treat null as neither passed nor
            // failed, so later steps stop without an error dialog.
            if (solrivikServerException != null && !solrivikServerException.ErrorType.Contains("UserCancelledException"))
            {
                if (solrivikServerException.ErrorType.Contains("MailAccessDeniedException"))
                {
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    serverAddress = ApplicationUtils.RemovingTrailingSlashIfPresent(serverAddress);
                    solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_MailAccessDenied, serverAddress);
                }
                else if (solrivikServerException.ErrorType.Contains("AccessDeniedException"))
                {
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    serverAddress = ApplicationUtils.RemovingTrailingSlashIfPresent(serverAddress);
                    solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_AccessDenied, serverAddress, Environment.NewLine);
                }
                else
                {
                    solrivikClientResult = CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(solrivikServerException, serverAddress);
                }
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Error-outcome mapping for the remaining server error types. Each gets the download
        /// caption and a message chosen by substring match on ErrorType, and unknown types fall
        /// back to the server's own message.
        /// </summary>
        private SolrivikClientResult CreateSolrivikClientResultFromSolrivikServerExceptionErrorOutcomes(SolrivikServerException solrivikServerException, string serverAddress)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error);
            solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
            if (solrivikServerException != null)
            {
                if (solrivikServerException.ErrorType.Contains("DisclaimerNotAcceptedException"))
                {
                    solrivikClientResult.Message = SOLRIVIKStrings.DisclaimerNotAcceptedException;
                }
                else if (solrivikServerException.ErrorType.Contains("AccessDeniedException"))
                {
                    serverAddress = ApplicationUtils.RemovingTrailingSlashIfPresent(serverAddress);
                    solrivikClientResult.Message = String.Format(SOLRIVIKStrings.Error_AccessDenied, serverAddress, Environment.NewLine);
                }
                else if (solrivikServerException.ErrorType.Contains("SecuPassException") || solrivikServerException.ErrorType.Contains("PrivateKeyDecryptionException"))
                {
                    solrivikClientResult.Message = SOLRIVIKStrings.SecuPassException;
                }
                else if (solrivikServerException.ErrorType.Contains("NoSecuPassDefinedException"))
                {
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_SecuPassNotActivatedForDownload;
                }
                else if (solrivikServerException.ErrorType.Contains("AuthorizationRefused"))
                {
                    // This is the only place in this controller that sets Code to 401. That code
                    // makes the form loops call AuthorizationController.ReAuthorize.
                    solrivikClientResult.Code = 401;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_CannotSendWhileNotLoggedIn;
                }
                else if (solrivikServerException.ErrorType.Contains("ReviewNotYetFinishedException"))
                {
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_AttachmentScanInProgress;
                }
                else
                {
                    solrivikClientResult.Message = string.Format(SOLRIVIKStrings.DownloadException, Environment.NewLine, solrivikServerException.Message);
                }
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Used by the automatic download, which shows no SecuPass prompt. A protected mail fails
        /// when the session has no SecuPass stored yet.
        /// </summary>
        private SolrivikClientResult CheckForSecuPassRequirementAndEntry(SolrivikUserAccount userAccount, SolrivikMail solrivikMail)
        {
            SolrivikClientResult solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            if (UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMail.SecurityLevel) > 2 && String.IsNullOrWhiteSpace(userAccount.CurrentClientContextSession.SecuPass))
            {
                solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                solrivikClientResult.Message = "SecuPass is required, but has not been entered yet this session";
                solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// After raising the event, a passed result with attachments starts the automatic download.
        /// The local result is then replaced by the download's result, which only decides whether a
        /// warning is logged.
        /// </summary>
        protected void OnAttachmentsRequestForOutlookMailCompleted(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, OutlookMailItem mailItem, SolrivikMail solrivikMail, SolrivikFile[] solrivikFileAttachments, SolrivikClientResult solrivikClientResult)
        {
            AttachmentsRequestForOutlookMailCompleted?.Invoke(this, solrivikMail, mailItem, solrivikFileAttachments, solrivikClientResult);

            // Every argument must be present. For example, a failure report with a null mail only
            // raises the event and, when the result did not pass, logs the warning.
            if (solrivikClientResult != null && solrivikClientResult.Passed && thisAddIn != null && userAccount != null && mailItem != null && solrivikMail != null)
            {
                if (solrivikFileAttachments != null && solrivikFileAttachments.Length > 0)
                {
                    solrivikClientResult = DownloadAttachments(thisAddIn, userAccount, mailItem, solrivikMail, solrivikFileAttachments);
                }
                else
                {
                    solrivikClientResult.Title = SOLRIVIKStrings.Error_DownloadCaption;
                    solrivikClientResult.Message = SOLRIVIKStrings.Error_NoAttachmentsToDownload;
                    solrivikClientResult.Result = SolrivikClientResult.Outcome.Fail;
                }
            }

            if (solrivikClientResult != null && !solrivikClientResult.Passed)
            {
                logger.Warn("Automatic Download failed: " + solrivikClientResult.Message);
            }
        }

        /// <summary>
        /// Automatic version of DownloadAttachments. It uses the same save location and file
        /// naming, never shows a dialog or validates the directory, and queues the notification
        /// with the session's cached SecuPass.
        /// </summary>
        private SolrivikClientResult DownloadAttachments(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, OutlookMailItem mailItem, SolrivikMail solrivikMail, SolrivikFile[] solrivikFileAttachments)
        {
            SolrivikClientResult solrivikClientResult;
            string saveLocation = (!string.IsNullOrWhiteSpace(ApplicationSettings.Default.DefaultDownloadDirectory) &&
                                Directory.Exists(ApplicationSettings.Default.DefaultDownloadDirectory)) ?
                                ApplicationSettings.Default.DefaultDownloadDirectory :
                                FileUtils.GetDownloadFolder();
            string fileName = (solrivikFileAttachments.Length == 1) ?
                                    Path.GetFileName(solrivikFileAttachments[0].Name) :
                                    FileUtils.CreateZipFileName(solrivikMail);
            // This is the only gate before queuing. Header, release and save-location checks from
            // ValidateDownload are not run on this path.
            solrivikClientResult = CheckForSecuPassRequirementAndEntry(userAccount, solrivikMail);
            if (solrivikClientResult != null && solrivikClientResult.Passed && !IsAlreadyDownloading(solrivikMail))
            {
                logger.Debug("Downloading FolderUuid: " + solrivikMail.FolderUuid);
                SolrivikDownloadNotification downloadNotification = new SolrivikDownloadNotification(
                    solrivikMail.FolderUuid,
                    ApplicationSettings.Default.NotificationDownloadingPriority,
                    this,
                    userAccount,
                    solrivikMail,
                    Path.Combine(saveLocation, fileName),
                    mailItem,
                    thisAddIn.TemporaryAttachmentPath,
                    solrivikFileAttachments,
                    userAccount.CurrentClientContextSession.SecuPass,
                    true);
                // The final true passed above marks the notification as automatic, unlike the
                // false used by the user-started overload.
                NotificationsController.Instance.AddNotification(thisAddIn, downloadNotification);
            }

            return solrivikClientResult;
        }

        /// <summary>
        /// Forwards to AccessCheckCompleted with this controller as sender; nothing happens when
        /// there are no subscribers.
        /// </summary>
        protected void OnAccessCheckCompleted(SolrivikClientResult solrivikClientResult)
        {
            AccessCheckCompleted?.Invoke(this, solrivikClientResult);
        }

        /// <summary>
        /// Logs the subject, or an empty string when decryption failed, and the outcome, or
        /// "Unknown" for a null result, before notifying listeners.
        /// </summary>
        protected void OnMailDecryptionCompleted(SolrivikMail decryptedMail, SolrivikFile[] attachments, SolrivikClientResult solrivikClientResult)
        {
            logger.Info("Decryption of mail '" + ((decryptedMail != null) ? decryptedMail.Subject : "") + "' completed with status: '" + ((solrivikClientResult != null) ? solrivikClientResult.Result.ToString() : "Unknown") + "'");
            MailDecryptionCompleted?.Invoke(this, decryptedMail, attachments, solrivikClientResult);
        }

        protected void OnGetMailRequestCompleted(object sender, string requestUuid, SolrivikMail mail, bool isUnauthorised, SolrivikClientResult solrivikClientResult)
        {
            GetMailRequestCompleted?.Invoke(sender, requestUuid, mail, isUnauthorised, solrivikClientResult);
        }

        protected void OnForwardMailRequestCompleted(object sender, string requestUuid, SolrivikMail mail, SolrivikClientResult solrivikClientResult)
        {
            ForwardMailRequestCompleted?.Invoke(sender, requestUuid, mail, solrivikClientResult);
        }

        protected void OnAttachmentsRequestCompleted(object sender, string requestUuid, SolrivikMail mail, SolrivikFile[] attachments, SolrivikClientResult solrivikClientResult)
        {
            AttachmentsRequestCompleted?.Invoke(sender, requestUuid, mail, attachments, solrivikClientResult);
        }

        /// <summary>
        /// Besides raising DownloadCompleted, it asks NotificationsController to show notifications
        /// at the configured completed-download priority, whether the download passed or failed.
        /// </summary>
        protected void OnDownloadCompleted(ISolleVoAddIn thisAddIn, string folderUuid, SolrivikClientResult solrivikClientResult)
        {
            logger.Info("Download of folderUuid '" + folderUuid + "' completed with status: '" + ((solrivikClientResult != null) ? solrivikClientResult.Result.ToString() : "Unknown") + "'");
            DownloadCompleted?.Invoke(this, folderUuid, solrivikClientResult);

            NotificationsController.Instance.ShowNotifications(thisAddIn, ApplicationSettings.Default.NotificationDownloadCompletedPriority);
        }

        protected void OnAcceptDownloadDisclaimerCompleted(object sender, SolrivikClientResult disclaimerResult)
        {
            logger.Info("Accept Download Disclaimer completed with status: '" + ((disclaimerResult != null) ? disclaimerResult.Result.ToString() : "Unknown") + "'");
            AcceptDownloadDisclaimerCompleted?.Invoke(sender, disclaimerResult);
        }
    }
}
