/*
 * Wraps one Outlook mail item so that most reads and writes of its properties go through
 * ExecutionUtils.RetryCOMAction, and builds the add-in's secure-delivery steps on top of that
 * wrapper. The private MailItem property recasts the inherited comItem on every access, while
 * entryID caches the last known EntryID and is refreshed by the constructor and after each real
 * Save. Outgoing mail follows SendMail: non-inline attachments are removed, the body gets a
 * download button, an attachments table and a summary, the same values go into X-SOLRIVIK-*
 * headers, and the item is saved, checked by ValidateMessageAttachments and then sent from a
 * one-shot timer. Incoming mail is read back through the Get...FromCustomHeader methods, each
 * falling back to the download button summary, and is rebuilt locally by DecryptMail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QuadaRio.Models.DataTypes;
using WellaVia;
using WellaVia.Outlook;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Utils;
using FenteVik.ViewModels;
using FenteVik.Pip.Events;
using NLog;
using Microsoft.Office.Interop.Outlook;
using MailItem = WellaVia.Outlook.MailItem;
using Account = WellaVia.Outlook.Account;
using AddressEntry = WellaVia.Outlook.AddressEntry;
using Attachment = WellaVia.Outlook.Attachment;
using Attachments = WellaVia.Outlook.Attachments;
using Folder = WellaVia.Outlook.Folder;
using Items = WellaVia.Outlook.Items;
using MAPIFolder = WellaVia.Outlook.MAPIFolder;
using NameSpace = WellaVia.Outlook.NameSpace;
using PropertyAccessor = WellaVia.Outlook.PropertyAccessor;
using Recipients = WellaVia.Outlook.Recipients;
using Application = System.Windows.Forms.Application;
using Exception = System.Exception;

namespace FenteVik.Models
{
    /// <summary>
    /// Holds no COM reference of its own besides the inherited comItem; every member below reaches
    /// Outlook through the MailItem property, so a released or replaced comItem affects all of them
    /// at once.
    /// </summary>
    public class OutlookMailItem : OutlookItem
    {
        /// <summary>
        /// Cached copy of the item's EntryID, written only by RefreshData. Save treats a blank
        /// value as meaning the item has not been stored yet and saves it; once this holds an id,
        /// an unforced Save does not save again.
        /// </summary>
        private string entryID;

        /// <summary>
        /// Starts as the new-email type from AmpliDeliverySentEvent; nothing in this class assigns
        /// it, so it keeps that value unless a caller sets it.
        /// </summary>
        public virtual string EmailType { get; set; } = AmpliDeliverySentEvent.EMAIL_TYPE_NEW;

        /// <summary>
        /// Reads the EntryID right away, so an item that was already stored before wrapping makes
        /// the skip test in Save hold from the start.
        /// </summary>
        public OutlookMailItem(MailItem item) : base(item)
        {
            comRecursiveDispose = false;
            RefreshData();
        }

        #region private members
        /// <summary>
        /// Prefixes an attachment name may start with and still pass ValidateMessageAttachments.
        /// The second entry is also the name AddAttachmentsTableInBody passes when embedding the
        /// security icon, so both uses depend on this same array slot and on its order.
        /// </summary>
        private static readonly string[] ATTACHMENT_NAMES = { "Binary_Envelope", "Outlook-Icons-LEVEL" };
        /// <summary>
        /// Casts the inherited comItem on every access instead of keeping the result, so each use
        /// sees whatever the base currently holds; code that reads several properties pays one
        /// retried cast per read.
        /// </summary>
        private MailItem MailItem
        {
            get
            {
                MailItem localMailItem = null;
                // If RetryCOMAction returns without the cast having run, the getter yields null,
                // which is why callers such as RefreshData and the handler removers test
                // MailItem?.GetRaw() first.
                ExecutionUtils.RetryCOMAction((() => localMailItem = (MailItem)comItem), "Error getting MailItem");
                return localMailItem;
            }
        }

        #endregion private members

        #region public members

        /// <summary>
        /// Gets the SMTP email address of the message sender.
        /// Attempts multiple approaches to get a valid sender email.
        /// </summary>
        public virtual string SenderEmailAddress
        {
            get
            {
                string senderAddress = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // First choice is Outlook's own sender address; it is only kept if it is
                    // non-blank and passes EntryValidationUtils.IsValidEmailAddress.
                    senderAddress = MailItem.SenderEmailAddress;
                    
                    // If the address is missing or invalid, resolve it from the sender's address entry
                    if (string.IsNullOrWhiteSpace(senderAddress) || !EntryValidationUtils.IsValidEmailAddress(senderAddress))
                    {
                        // Sender is an address entry that MailItemUtils.GetSmtpAddress turns into
                        // SMTP form; the entry is released right after whether or not a raw object
                        // was behind it.
                        AddressEntry addressEntry = MailItem.Sender;
                        if (addressEntry?.GetRaw() != null)
                        {
                            senderAddress = MailItemUtils.GetSmtpAddress(addressEntry);
                        }
                        OutlookUtils.SafelyReleaseObject(addressEntry);
                    }
                    
                    // If we still don't have a valid email, try the Account's email
                    if (string.IsNullOrWhiteSpace(senderAddress))
                    {
                        // This stage runs only on a blank result, so a non-blank address that
                        // failed validation and had no usable sender entry is returned unchanged.
                        Account account = MailItem.SendUsingAccount;
                        if (account?.GetRaw() != null)
                        {
                            senderAddress = account.SmtpAddress;
                        }
                        OutlookUtils.SafelyReleaseObject(account);
                    }
                }, "Error getting SenderEmailAddress");
                return senderAddress;
            }
        }

        /// <summary>
        /// Gets or sets the subject of the Outlook item.
        /// </summary>
        /// <returns>
        /// A <see cref='string'/> representing the subject of the Outlook item.
        /// </returns>
        public virtual string Subject
        {
            get
            {
                string subject = string.Empty;
                // The local starts empty, and that is what comes back if RetryCOMAction returns
                // without the assignment having run; the other getters follow the same pattern
                // with their own starting values.
                ExecutionUtils.RetryCOMAction((() => subject = MailItem.Subject), "Error getting Subject");
                return subject;
            }
            set
            {
                // Writes straight to Outlook; nothing here refreshes entryID, so a later unforced
                // Save on a stored item does not persist this change.
                ExecutionUtils.RetryCOMAction((() => MailItem.Subject = value), "Error setting Subject");
            }
        }

        /// <summary>
        /// Gets the collection of Recipient objects for the Outlook item.
        /// </summary>
        /// <returns>
        /// A <see cref='Recipients'/> representing all of the recipients for the Outlook item.
        /// </returns>
        public virtual Recipients Recipients
        {
            get
            {
                Recipients recipients = null;
                // The returned collection wrapper is not released here; the caller owns it, as
                // ResolveAllRecipients shows by releasing it after use.
                ExecutionUtils.RetryCOMAction((() => recipients = MailItem.Recipients), "Error getting Recipients");
                return recipients;
            }
        }

        public virtual Attachments Attachments
        {
            get
            {
                Attachments attachments = null;
                // Callers own the returned wrapper and release it themselves, as
                // ValidateMessageAttachments and RemoveAttachments do with
                // OutlookUtils.SafelyReleaseObject.
                ExecutionUtils.RetryCOMAction((() => attachments = MailItem.Attachments), "Error getting Attachments");
                return attachments;
            }
        }
        /// <summary>
        /// Gets or sets the body format of the specified Outlook item.
        /// </summary>
        /// <returns>
        /// An <see cref='OlBodyFormat'/> representing the body format of the
        /// specified Outlook item.
        /// </returns>

        public virtual OlBodyFormat BodyFormat
        {
            get
            {
                // olFormatUnspecified is what a caller sees when the read does not complete, and
                // AddLinkToMessageBody and the button methods treat that like any non-HTML format
                // and switch the item to HTML.
                OlBodyFormat bodyFormat = OlBodyFormat.olFormatUnspecified;
                ExecutionUtils.RetryCOMAction(() => bodyFormat = MailItem.BodyFormat,
                    "Error getting body format");
                return bodyFormat;
            }
            // Switching format rewrites the body on Outlook's side, so the button and link methods
            // set HTML before they read or write HTMLBody.
            set { ExecutionUtils.RetryCOMAction((() => MailItem.BodyFormat = value), "Error setting Body Format"); }
        }

        /// <summary>
        /// Indicates whether the specified Outlook item has been sent.
        /// </summary>
        /// <returns>
        /// true if the item has been sent; otherwise, false.
        /// </returns>

        public virtual bool Sent
        {
            get
            {
                bool sent = false;
                // false is also the result of a failed read, so a caller cannot tell an unsent
                // item from an item whose state could not be read.
                ExecutionUtils.RetryCOMAction(() => sent = MailItem.Sent, "Error getting Sent status");
                return sent;
            }
        }

        /// <summary>
        /// Gets the folder where the specified Outlook item should be saved
        /// when it is sent.
        /// </summary>
        /// <returns>
        /// A <see cref='Folder'/> representing
        /// the folder where the specified Outlook item should be saved when sent.
        /// </returns>
        public virtual Folder SaveSentMessageFolder
        {
            get
            {
                Folder folder = null;
                // The folder wrapper is handed to the caller unreleased, like the other COM
                // objects returned by these getters.
                ExecutionUtils.RetryCOMAction(() => folder = MailItem.SaveSentMessageFolder,
                    "Error getting SaveSentMessageFolder folder");
                return folder;
            }
        }

        /// <summary>
        /// Gets a Folder object representing the parent folder of the specified MailItem.
        /// </summary>
        /// <returns>
        /// A <see cref='Folder'/> representing the parent
        /// folder of the specified MailItem.
        /// </returns>
        public virtual Folder MessageParentFolder
        {
            get
            {
                Folder folder = null;
                // Parent is cast to a folder inside the retried action; the caller owns the
                // returned wrapper.
                ExecutionUtils.RetryCOMAction((() => folder = MailItem.Parent), "Error getting MessageParentFolder folder");
                return folder;
            }
        }

        /// <summary>
        /// The last known EntryID of the Outlook item.
        /// </summary>
        /// <returns>
        /// A <see cref='string'/> representing the EntryID value for an Outlook item.
        /// </returns>
        public virtual string EntryID => entryID;

        /// <summary>
        /// Gets or sets the HTML body of the specified Outlook item.
        /// </summary>
        /// <returns>
        /// A <see cref='string'/> representing the HTML body of the specified Outlook
        /// item.
        /// </returns>
        public virtual string HTMLBody
        {
            get
            {
                string html = string.Empty;
                // Most body edits in this class go through this property, so each rewrite is one
                // full read, a string transformation in MailItemUtils and one full write back.
                ExecutionUtils.RetryCOMAction(() => html = MailItem.HTMLBody, "Error getting HTMLBody");
                return html;
            }
            // Outlook rebuilds its other body renderings from this HTML, which is why
            // GetMessageBodyFromPlainText can read Body after the HTML has been changed.
            set { ExecutionUtils.RetryCOMAction((() => MailItem.HTMLBody = value), "Error setting HTMLBody"); }
        }

        /// <summary>
        /// Gets or sets the message body text of a specified Microsoft Outlook item.
        /// </summary>
        /// <returns>
        /// A <see cref='string'/> representing the message text of the Outlook item.
        /// </returns>
        public virtual string Body
        {
            get
            {
                string body = string.Empty;
                // Plain-text rendering of the body; GetMessageBodyFromPlainText strips Outlook's
                // HYPERLINK markers from this text.
                ExecutionUtils.RetryCOMAction((() => body = MailItem.Body), "Error getting Body");
                return body;
            }
            set { ExecutionUtils.RetryCOMAction((() => MailItem.Body = value), "Error setting Body"); }
        }

        /// <summary>
        /// Gets a value indicating the message importance level for the
        /// specified Microsoft Outlook mail item.
        /// </summary>
        /// <returns>
        /// An <see cref='Microsoft.Office.Interop.Outlook.OlImportance'/> indicating
        /// the message importance level for the specified Microsoft Outlook item.
        /// </returns>

        public virtual OlImportance Importance
        {
            get
            {
                // Low is what comes back when the read does not complete, so a failed read cannot
                // be told apart from a real low-importance mail.
                OlImportance importance = OlImportance.olImportanceLow;
                ExecutionUtils.RetryCOMAction((() => importance = MailItem.Importance), "Error getting Importance");
                return importance;
            }
        }

        /// <summary>
        /// Gets the <see cref="PropertyAccessor"/> of the mail item.
        /// </summary>
        /// <returns>
        /// A <see cref='PropertyAccessor'/> object for reading and writing item properties.
        /// </returns>
        public virtual PropertyAccessor PropertyAccessor
        {
            get
            {
                PropertyAccessor propertyAccessor = null;
                // Returned unreleased; the caller owns the accessor and its lifetime.
                ExecutionUtils.RetryCOMAction((() => propertyAccessor = MailItem.PropertyAccessor),
                    "Error getting PropertyAccessor");
                return propertyAccessor;
            }
        }

        /// <summary>
        /// Gets the account that will be used to send the item.
        /// </summary>
        /// <returns>
        /// An <see cref='Account'/> object, that represents the account that should be used
        /// to send the item.
        /// </returns>
        public virtual Account SendUsingAccount
        {
            get
            {
                Account account = null;
                // Returned unreleased; SenderEmailAddress reads the same property itself and
                // releases its own copy.
                ExecutionUtils.RetryCOMAction((() => account = MailItem.SendUsingAccount), "Error getting SendUsingAccount");
                return account;
            }
        }

        /// <summary>
        /// A mail counts as an add-in mail when a mail uuid is found in the X-SOLRIVIK-MailUuid header
        /// or, failing that, in the download button summary.
        /// </summary>
        public virtual bool IsSolrivikEmail => !string.IsNullOrWhiteSpace(GetMailUuidFromCustomHeader());

        /// <summary>
        /// Plain flag with no logic in this class; nothing here reads or writes it.
        /// </summary>
        public virtual bool DefaultSendButtonPressed { get; set; }

        /// <summary>
        /// When set, SendMail uses this value instead of deriving attachment presence from the
        /// uploaded list; null means derive it.
        /// </summary>
        public virtual bool? HasRealAttachmentsAtSend { get; set; }

        /// <summary>
        /// Displays this item in an inspector.
        /// </summary>
        public virtual void Display()
        {
            // Calls Outlook directly, without the retry wrapper that the property accessors use,
            // so a COM failure here reaches the caller.
            MailItem.Display();
        }

        /// <summary>
        /// Rebuilds a received secure mail locally. The body is replaced with the decrypted text
        /// and then given a download button, a tracking summary and, when files exist, an
        /// attachments table. A null solrivikMail leaves the item untouched.
        /// </summary>
        public virtual void DecryptMail(SolrivikMail solrivikMail, SolrivikFile[] attachments)
        {
            if (solrivikMail != null)
            {
                logger.Debug("Decrypting Mail...");
                // Both values are read before the body is replaced, because each reader falls back
                // to the download button summary inside the current HTML body.
                string serverUrl = GetBaseUrlFromCustomHeader();
                long contentLength = -1;
                // long.TryParse writes 0 to contentLength when parsing fails, so a missing or
                // malformed header gives 0 here, not the -1 set above.
                long.TryParse(GetContentLengthFromCustomHeader(), out contentLength);
                // Every later step reads HTMLBody again, so the button, summary and table are all
                // added to the replaced content, in that order.
                ReplaceContentWithPlainText(solrivikMail.DecryptedBody);
                // The delivery URL combines the base URL from the header or summary with the mail
                // uuid, its security level and the owner delivery uuid.
                string downloadUrl = MailItemUtils.GetDeliveryUrl(serverUrl, solrivikMail.Uuid,
                    solrivikMail.SecurityLevel, solrivikMail.OwnerDeliveryUuid);
                string linkText = "";
                string linkCaption = "";

                // GetLinkText fills linkText and linkCaption through ref; the level is first
                // mapped to the add-in's scale, and the third argument passes whether any files
                // exist.
                MailItemUtils.GetLinkText(ApplicationSettings.Default.SelectedLanguage,
                    UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMail.SecurityLevel),
                    (attachments != null && attachments.Length > 0), ref linkText, ref linkCaption);

                logger.Debug("Adding Download Button in Message Body...");
                // White text on the theme face colour at the configured button location, the same
                // colours SendMail uses.
                UpdateDownloadButtonInMessageBody(downloadUrl,
                    linkText,
                    linkCaption,
                    ApplicationSettings.Default.DefaultDownloadButtonLocation,
                    "#ffffff", ApplicationSettings.Default.CsscolorThemeColorHex);
                logger.Debug("Download Button Added.");
                logger.Debug("Adding Download Button Summary in Message Body...");
                // Writes the same kind of summary SendMail writes, with "NewDelivery" as the type,
                // a file count of 0 when attachments is null, and the content length taken from
                // the received header.
                AddHeadersToDownloadButtonSummary(ApplicationUtils.GetUserAgentString(), solrivikMail.Uuid,
                    solrivikMail.SecurityLevel, serverUrl, (attachments != null ? attachments.Length : 0),
                    contentLength, "NewDelivery");
                logger.Debug("Added Button Summary.");
                if (attachments != null && attachments.Length > 0)
                {
                    var uploadedFiles = new List<KeyValuePair<string, long>>();
                    foreach (var file in attachments)
                    {
                        // A file without a TransferLength is listed with size 0, so the table
                        // still shows every name.
                        uploadedFiles.Add(new KeyValuePair<string, long>(file.Name, (file.TransferLength.HasValue ? file.TransferLength.Value : 0L)));
                    }
                    logger.Debug("Adding Attachments Table for " + uploadedFiles.Count + " attachments...");
                    // The sixth argument is false here, whereas SendMail passes true for mails
                    // above level 3 whose file names are hidden by settings; the expiry is
                    // computed by GetExpiryDate from ExpirationPeriod and CreatedDate.
                    AddAttachmentsTableInBody(new AttachmentsDetail(downloadUrl, ApplicationSettings.Default.SelectedLanguage, 
                        solrivikMail.SecurityLevel,
                        MailItemUtils.GetExpiryDate(solrivikMail.ExpirationPeriod, solrivikMail.CreatedDate), ApplicationSettings.Default.CleanupEnabled,
                        false,
                        uploadedFiles), solrivikMail.SecurityLevel);
                    logger.Debug("Attachments table added.");
                }
                logger.Debug("Decryption Complete.");
            }
        }

        public virtual void Send()
        {
            // Only a COMException is caught; it is logged and shown in an error dialog and the
            // method returns normally, so callers cannot tell from the result that the send
            // failed. Other exception types propagate.
            try
            {
                MailItem.Send();
            }
            catch (COMException e)
            {
                // The Outlook message is placed in quotes between line breaks, and a further line
                // break fills the format's second slot.
                string errorText = string.Format(SOLRIVIKStrings.Error_OutlookSend,
                    Environment.NewLine + "\"" + e.Message + "\"" + Environment.NewLine, Environment.NewLine);
                logger.Error(errorText, e);
                MessageBoxUtils.ShowError(null, errorText, SOLRIVIKStrings.Error_OutlookSendTitle, MessageBoxIcon.Error);
            }
        }

        public virtual void Close(OlInspectorClose olInspectorClose)
        {
            // The close mode decides whether Outlook saves, discards or asks; SendMail uses
            // olPromptForSave after a failed attachment check.
            ExecutionUtils.RetryCOMAction((() => MailItem.Close(olInspectorClose)), "Error calling Mail Close");
        }

        /// <summary>
        /// Returns false only when Outlook aborts the save with E_ABORT; every other completed path
        /// of the retried action leaves the result true.
        /// </summary>
        public virtual bool Save(bool forceSaveOnServer = false)
        {
            bool success = true;
            ExecutionUtils.RetryCOMAction(() =>
                {
                    // Saves only when no EntryID is cached yet or the caller forces it; an already
                    // stored item is left alone by default.
                    if (string.IsNullOrWhiteSpace(entryID) | forceSaveOnServer)
                    {
                        logger.Debug("Calling MailItem.Save()");
                        try
                        {
                            MailItem.Save();
                        }
                        catch (Exception ce)
                        {
                            // E_ABORT is logged and turned into a false result. The return leaves
                            // only the lambda, so RetryCOMAction sees a normal completion and does
                            // not run it again.
                            if (ce.HResult == ExecutionUtils.E_ABORT)
                            {
                                logger.Error("Unable to perform COM save action: " + ce.Message);
                                success = false;
                                return;
                            }
                            // Any other failure is rethrown so RetryCOMAction handles it like any
                            // other COM failure of this action.
                            throw ce;
                        }

                        // A real save gives the item an EntryID, so the cache is refreshed and
                        // later unforced calls take the skip branch.
                        RefreshData();
                    }
                    else
                    {
                        logger.Debug("Mail Item has already been saved as Entry ID: " + entryID);
                        string html = MailItem.HTMLBody;
                    }
                }, "Error calling MailItem.Save");
            return success;
        }
        
        public virtual void Delete()
        {
            // Deletes the Outlook item through the retry wrapper; this wrapper keeps its reference
            // and cached entryID afterwards.
            ExecutionUtils.RetryCOMAction((() => MailItem.Delete()), "Error calling MailItem.Delete");
        }
        /// <summary>
        /// Finishes a delivery: strips the attachments, rewrites the body with button and table,
        /// stamps the tracking data, saves, validates, and then optionally sends after a short
        /// delay. With a null sentSolrivikMail only Dispose and the single-window wait run.
        /// </summary>
        public virtual void SendMail(ISolleVoAddIn thisAddIn, SolrivikMail sentSolrivikMail, List<KeyValuePair<string, long>> uploadedAttachments,
            bool sendOutlookMailAtCompletion, string serverURL, string selectedLinkLanguage)
        {
            if (sentSolrivikMail != null)
            {
                // Built once and reused for the button, the attachments table and the body notice,
                // so all three point to the same delivery.
                string downloadUrl = MailItemUtils.GetDeliveryUrl(serverURL, sentSolrivikMail.Uuid,
                    sentSolrivikMail.SecurityLevel, sentSolrivikMail.OwnerDeliveryUuid);

                // Converts the mail's level to the add-in's own scale; the checks below treat
                // values above 3 as the levels where the readable body is replaced.
                int selectedSecurityLevel = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(sentSolrivikMail.SecurityLevel);

                // Removes every non-inline attachment before the body is rewritten, so the mail
                // leaves without the original files; ValidateMessageAttachments later checks what
                // remains.
                RemoveAttachments();

                bool updateDownloadButton = false;
                // Example: with the property null and two uploaded files this is true; with the
                // property set to false it stays false even when files were uploaded.
                bool hasRealAttachmentsAtSend = HasRealAttachmentsAtSend ?? (uploadedAttachments != null && uploadedAttachments.Count > 0);
                // Above level 3 the readable body is replaced through ReplaceMessageBodyContent
                // with localized text from GetEncryptedContentReplacmentText, and the link text
                // fills its {0} slot.
                if (selectedSecurityLevel > 3)
                {
                    string linkText = "";
                    string linkCaption = "";
                    MailItemUtils.GetLinkText(selectedLinkLanguage,
                        selectedSecurityLevel, hasRealAttachmentsAtSend,
                        ref linkText, ref linkCaption);

                    ReplaceMessageBodyContent(
                        string.Format(
                            MailItemUtils.GetEncryptedContentReplacmentText(selectedLinkLanguage,
                                hasRealAttachmentsAtSend), linkText),
                        downloadUrl);
                    updateDownloadButton = true;
                }
                // A download button is also needed when files were uploaded, even at levels 3 and
                // below where the body stays readable, and an inserted one needs its URL.
                if ((uploadedAttachments != null && uploadedAttachments.Count > 0) || MailItemUtils.IsDownloadButtonPresent(HTMLBody))
                {
                    updateDownloadButton = true;
                }

                if (updateDownloadButton)
                {
                    // Link text is fetched again because the earlier pair exists only inside the
                    // level check; both calls use the same language, level and attachment flag.
                    string linkText = "";
                    string linkCaption = "";
                    MailItemUtils.GetLinkText(selectedLinkLanguage,
                        selectedSecurityLevel, hasRealAttachmentsAtSend,
                        ref linkText, ref linkCaption);

                    // Rewrites the button with the delivery URL at the configured location, white
                    // text on the theme face colour.
                    UpdateDownloadButtonInMessageBody(downloadUrl,
                        linkText,
                        linkCaption,
                        ApplicationSettings.Default.DefaultDownloadButtonLocation,
                        "#ffffff", ApplicationSettings.Default.CsscolorThemeColorHex);
                }

                // Stays 0 when nothing was uploaded. It is written into both the button summary
                // and the X-SOLRIVIK-ContentLength header.
                long contentLength = 0L;
                // The table and its byte total exist only when files were uploaded; otherwise
                // contentLength keeps 0.
                if (uploadedAttachments != null && uploadedAttachments.Count > 0)
                {
                    // The hide-names argument is true only above level 3 with
                    // ShowFileNamesForLevel4Mails off; for example level 4 with that setting off
                    // hides names, level 3 never does.
                    var attachmentsDetail = new AttachmentsDetail(downloadUrl,
                        selectedLinkLanguage, sentSolrivikMail.SecurityLevel,
                        MailItemUtils.GetExpiryDate(sentSolrivikMail.ExpirationPeriod, sentSolrivikMail.CreatedDate), ApplicationSettings.Default.CleanupEnabled,
                        selectedSecurityLevel > 3 && !ApplicationSettings.Default.ShowFileNamesForLevel4Mails,
                        uploadedAttachments);
                    AddAttachmentsTableInBody(attachmentsDetail, sentSolrivikMail.SecurityLevel);
                    // TotalSizeBytes sums the sizes in uploadedAttachments, so the headers carry
                    // exactly what the table shows.
                    contentLength = attachmentsDetail.TotalSizeBytes;
                }
                // Summary and headers receive identical values, so readers get the same answer
                // whether they find the header or fall back to the summary.
                AddHeadersToDownloadButtonSummary(ApplicationUtils.GetUserAgentString(), sentSolrivikMail.Uuid,
                    sentSolrivikMail.SecurityLevel, serverURL, (uploadedAttachments != null ? uploadedAttachments.Count : 0),
                    contentLength, "NewDelivery");
                AddMailUuidCustomHeader(ApplicationUtils.GetUserAgentString(), sentSolrivikMail.Uuid, sentSolrivikMail.SecurityLevel, serverURL,
                    (uploadedAttachments != null ? uploadedAttachments.Count : 0), contentLength, "NewDelivery");
                // The forced save writes body, headers and the removed attachments to the store
                // before validation runs and before the EntryID is read.
                Save(true);

                // true means an unexpected attachment was found or the collection could not be
                // read; the user has already seen an error dialog by then.
                bool isInvalidAttachmentFound = ValidateMessageAttachments();
                // Read from Outlook right after the forced save, because the timer callback runs
                // later and can only find the item again by this id.
                string lastEntryId = MailItem.EntryID;
                //Only send after the ticket was save, to also ask all attachments are there
                //Only send Outlook email when the SOLRIVIK process was successful
                if (sendOutlookMailAtCompletion && !isInvalidAttachmentFound)
                {
                    // A WinForms timer ticks through the UI thread's message loop, so the send
                    // cannot run until control returns to that loop; it is stopped and disposed on
                    // its first tick, so it fires once.
                    Timer sendMailDelayTimer = new Timer();
                    sendMailDelayTimer.Interval = 100;
                    sendMailDelayTimer.Tick += (s, e) =>
                    {
                        MailItem comMailItem = null;
                        NameSpace session = null;
                        sendMailDelayTimer.Stop();
                        sendMailDelayTimer.Dispose();
                        try
                        {
                            // A new MAPI session and an item fetched by the saved EntryID are used
                            // instead of this wrapper's item; both are released in the finally
                            // block whether or not the send worked.
                            session = Globals.ThisAddIn.GetApplication().GetNamespace("MAPI");
                            comMailItem = new WellaVia.Outlook.MailItem(session.GetItemFromID(lastEntryId) as Microsoft.Office.Interop.Outlook.MailItem, false);
                            if (comMailItem != null)
                            {
                                comMailItem.Send();
                                // Lets pending window messages run right after the send, still
                                // inside the tick handler.
                                Application.DoEvents();
                            }
                        }
                        catch (Exception)
                        {
                            //ignore
                        }
                        finally
                        {
                            if (comMailItem != null)
                            {
                                OutlookUtils.SafelyReleaseObject(comMailItem);
                            }
                            OutlookUtils.SafelyReleaseObject(session);
                        }
                    };
                    sendMailDelayTimer.Start();
                }

                if (isInvalidAttachmentFound)
                {
                    // With an unexpected attachment no timer is started, so the mail is not sent;
                    // the inspector closes and Outlook asks whether to save.
                    Close(OlInspectorClose.olPromptForSave);
                }
            }
            // Dispose runs even when sentSolrivikMail is null. Every use of MailItem after this point
            // must go through a freshly fetched item, as the timer callback does.
            Dispose();

            // thisAddIn is read even when sentSolrivikMail was null, so a caller must always pass
            // it.
            if (thisAddIn.IsSingleWindow)
            {
                WaitForMailSend(thisAddIn);
            }
        }

        /// <summary>
        /// Returns true when sending must stop. Each attachment passes if it is OLE, inline, on the
        /// configured list, or starts with one of ATTACHMENT_NAMES followed by a dot or digit.
        /// </summary>
        public virtual bool ValidateMessageAttachments()
        {
            string solrivikSecurityLevelString = GetSecurityLevelFromCustomHeader();
            int solrivikSecurityLevel = -1;
            bool became_invalid = false;
            logger.Info("Validate the attachments.");
            if (!string.IsNullOrWhiteSpace(solrivikSecurityLevelString) &&
                int.TryParse(solrivikSecurityLevelString, out solrivikSecurityLevel))
            {
                solrivikSecurityLevel = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(
                    solrivikSecurityLevel);
            }
            Attachments attachments = Attachments;
            // An unreadable collection counts as invalid, so a mail whose attachments cannot be
            // checked is never sent by SendMail.
            if (attachments?.GetRaw() != null)
            {
                // Outlook collections start at 1, hence index + 1; Count is read again on every
                // pass.
                for (int index = 0; index < attachments.Count; index++)
                {
                    Attachment attachment = attachments[index + 1];
                    logger.Info("Check attachment: " + attachment.FileName);
                    // OLE attachments skip every check and never make the mail invalid.
                    if (attachment.Type != OlAttachmentType.olOLE)
                    {
                        bool is_valid = false;
                        string name = attachment.FileName;
                        // Inline attachments, as decided by AttachmentUtils.IsInlineAttachment for
                        // this item, pass without any name check.
                        if (AttachmentUtils.IsInlineAttachment(attachment, this))
                        {
                            logger.Info("Attachment is inline attachment.");
                            is_valid = true;
                        }
                        else
                        {
                            logger.Info("Attachment is no inline attachment.");
                            // Comma- or semicolon-separated list of exact names compared through
                            // ToLower; entries are not trimmed, so "a.txt; b.txt" gives " b.txt"
                            // with a leading space.
                            string whitelist = ApplicationSettings.Default.NonBlockingAttachmentFilenames;
                            if (whitelist != null)
                            {
                                logger.Info("Handle attachment whitelist: " + whitelist);
                                foreach (var filename in whitelist.Split(new char[] { ',', ';' }))
                                {
                                    logger.Info("Check filename: " + filename);
                                    if (attachment.FileName.ToLower() == filename.ToLower())
                                    {
                                        logger.Info("Pass for config: " + filename);
                                        is_valid = true;
                                        break;
                                    }
                                }
                            }
                            foreach (var allowed_attachment_name in ATTACHMENT_NAMES)
                            {
                                logger.Info("Handle hardcoded attachment: " + allowed_attachment_name);
                                Match match = null;
                                // The remainder after the prefix must contain a dot or digit
                                // somewhere, since Regex.Match is not anchored. Example:
                                // "Outlook-Icons-LEVEL4.png" leaves "4.png", which matches; a name
                                // equal to the prefix leaves nothing, so match stays null and the
                                // name fails.
                                if (allowed_attachment_name.Length < name.Length)
                                {
                                    logger.Info("Create match");
                                    match = Regex.Match(name.Substring(allowed_attachment_name.Length), "[\\.0-9]");
                                }
                                // StartsWith is case-sensitive here, unlike the list comparison
                                // above, so a prefix in different case fails.
                                if (attachment.FileName.StartsWith(allowed_attachment_name) && match != null && match.Success)
                                {
                                    logger.Info("filename pass.");
                                    is_valid = true;
                                    break;
                                }
                            }
                        }
                        // Released before the verdict is used; name was copied earlier so the log
                        // line below still has it.
                        OutlookUtils.SafelyReleaseObject(attachment);
                        if (!is_valid)
                        {
                            logger.Error("Found an unexpected attachment: " + name + "; message sending was interrupted.");
                            became_invalid = true;
                            // The loop stops at the first invalid attachment, leaving the rest
                            // unchecked.
                            break;
                        }
                    }
                }
                // Only the collection is released here; each attachment was released inside the
                // loop.
                OutlookUtils.SafelyReleaseObject(attachments);
            }
            else
            {
                logger.Error("Unable to access the attachments; message sending was interrupted.");
                became_invalid = true;
            }

            if (became_invalid)
            {
                // The dialog appears here, so SendMail and other callers only need the returned
                // flag.
                ShowAttachmentErrorMessage();

            }
            return became_invalid;
        }

        public virtual void ShowAttachmentErrorMessage()
        {
            MessageBoxUtils.ShowError(null, SOLRIVIKStrings.Error_AttachmentMismatch, SOLRIVIKStrings.Error_OutlookSendTitle, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows MailSendingDialog and blocks the calling thread in 100 ms sleeps for at most 20
        /// seconds while the Outbox drains, starting a send and receive at once and again every
        /// second while items remain.
        /// </summary>
        private void WaitForMailSend(ISolleVoAddIn thisAddIn)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                WellaVia.Outlook.Application app = thisAddIn.GetApplication();
                if (app?.GetRaw() != null)
                {
                    NameSpace session = app.Session;
                    if (session?.GetRaw() != null)
                    {
                        // Only the default Outbox is watched, so mail queued in other folders does
                        // not count.
                        MAPIFolder outBoxFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                        if (outBoxFolder?.GetRaw() != null)
                        {
                            int waitMilliseconds = 20000;
                            int sinceSendAndReceiveMilliseconds = 0;

                            MailSendingDialog progressWin = new MailSendingDialog();
                            progressWin.Show();
                            Items items = outBoxFolder.Items;
                            // false asks Outlook not to show its own progress dialog;
                            // MailSendingDialog reports the count instead.
                            session.SendAndReceive(false);
                            while (!progressWin.IsAborted && waitMilliseconds > 0)
                            {
                                var messageCount = items.Count;
                                progressWin.UpdateNumberOfSendingMails(messageCount);
                                // Leaves early only when the Outbox is empty and at least 2000 ms
                                // have passed; elapsed time is 20000 minus the remaining budget,
                                // so with an empty Outbox from the start the loop sleeps 20 times
                                // before the check at 2000 ms breaks.
                                if (messageCount == 0 &&
                                    20000 - waitMilliseconds >= 2000)
                                {
                                    break;
                                }
                                // Repeats the send and receive once per second, and only while
                                // mail is still waiting.
                                if (messageCount > 0 && sinceSendAndReceiveMilliseconds >= 1000)
                                {
                                    session.SendAndReceive(false);
                                    sinceSendAndReceiveMilliseconds = 0;
                                }
                                System.Threading.Thread.Sleep(100);
                                waitMilliseconds -= 100;
                                sinceSendAndReceiveMilliseconds += 100;
                            }
                            OutlookUtils.SafelyReleaseObject(items);
                            progressWin.Close();
                            // Only an exhausted budget shows the timeout box; an abort from the
                            // dialog or an emptied Outbox skips it.
                            if (waitMilliseconds <= 0)
                            {
                                System.Windows.Forms.MessageBox.Show(SOLRIVIKStrings.BackgroundMailSendingTimeout, "Timeout",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            OutlookUtils.SafelyReleaseObject(outBoxFolder);
                        }
                        OutlookUtils.SafelyReleaseObject(session);
                    }
                    OutlookUtils.SafelyReleaseObject(app);
                }
            }, "Error waiting for Mail Send");
        }

        /// <summary>
        /// Tries four sources in order and keeps the first non-blank one: the file uuid in the
        /// HTML, the button summary, then a strict and a lazy search for a mail id in the body.
        /// </summary>
        public virtual string GetSolrivikMailUuidFromEmailBody()
        {
            string mailUuid = MailItemUtils.GetSOLRIVIKFileUuidFromHTML(MailItem.HTMLBody);
            if (string.IsNullOrWhiteSpace(mailUuid))
            {
                mailUuid = GetMailUuidFromDownloadButtonSummary();
            }
            if (string.IsNullOrWhiteSpace(mailUuid))
            {
                mailUuid = MailItemUtils.GetMailIdFromBody(MailItem.HTMLBody);
            }
            if (string.IsNullOrWhiteSpace(mailUuid))
            {
                mailUuid = MailItemUtils.GetMailIdFromBodyLazy(MailItem.HTMLBody);
            }
            return mailUuid;
        }

        public virtual void AddAttachmentRemoveEventHandler(ItemEvents_10_AttachmentRemoveEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // Subscribes through the wrapper's own event directly, unlike the handlers below,
                // which go through ComAwareEventInfo on the raw COM object.
                MailItem.AttachmentRemove += handler;
            }
            , "Error setting AttachmentRemove handler");
        }
        public virtual void RemoveAttachRemoveEventHandler(ItemEvents_10_AttachmentRemoveEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                MailItem.AttachmentRemove -= handler;
            }
                , "Error removing AttachmentRemove handler");
        }

        public virtual void AddSendEventHandler(ItemEvents_10_SendEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // ComAwareEventInfo binds the handler to the raw item's ItemEvents_10 source by
                // event name, so the name string must match the delegate type passed in.
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Send")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error setting Send handler");
        }

        public virtual void AddReplyEventHandler(ItemEvents_10_ReplyEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Reply")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error setting Reply handler");
        }

        public virtual void AddReplyAllEventHandler(ItemEvents_10_ReplyAllEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "ReplyAll")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error setting ReplyAll handler");
        }

        public virtual void AddForwardEventHandler(ItemEvents_10_ForwardEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Forward")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error setting Forward handler");
        }

        public virtual void RemoveSendEventHandler(ItemEvents_10_SendEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // The removers for Send, Reply, ReplyAll and Forward first check for a live raw
                // item and do nothing without one; the Close and Open removers have no such check.
                if (MailItem?.GetRaw() != null)
                {
                    new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Send")
                            .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
                }
            }
            , "Error removing Send handler");
        }

        public virtual void RemoveReplyEventHandler(ItemEvents_10_ReplyEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem?.GetRaw() != null)
                {
                    new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Reply")
                            .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
                }
            }
            , "Error removing Reply handler");
        }

        public virtual void RemoveReplyAllEventHandler(ItemEvents_10_ReplyAllEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem?.GetRaw() != null)
                {
                    new ComAwareEventInfo(typeof(ItemEvents_10_Event), "ReplyAll")
                            .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
                }
            }
            , "Error removing ReplyAll handler");
        }

        public virtual void RemoveForwardEventHandler(ItemEvents_10_ForwardEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem?.GetRaw() != null)
                {
                    new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Forward")
                            .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
                }
            }
            , "Error removing Forward handler");
        }

        public virtual void AddCloseEventHandler(ItemEvents_10_CloseEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Close")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error setting Close Event Handler");
        }

        public virtual void RemoveCloseEventHandler(ItemEvents_10_CloseEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // Uses the raw item without a null check, so this removal depends on MailItem
                // still holding a live object.
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Close")
                    .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }
            , "Error removing Close event handler");
        }

        public virtual void AddOpenEventHandler(ItemEvents_10_OpenEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Open")
                        .AddEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }, "Error setting Open event handler");
        }

        public virtual void RemoveOpenEventHandler(ItemEvents_10_OpenEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Open")
                        .RemoveEventHandler((ItemEvents_10_Event)MailItem.GetRaw(), handler);
            }, "Error removing Open event handler");
        }

        public virtual void AddSolrivikComposeEndAndSignatureTags()
        {
            // The timing logger wraps the single helper call and logs when the using block ends.
            using (ExecutionTimeLogger l = new ExecutionTimeLogger("", "AddSolrivikComposeEndAndSignatureTags"))
                MailItemUtils.AddSOLRIVIKComposeEndAndSignatureTags(MailItem);
        }

        public virtual SolrivikMail GetSOLRIVIKMail(int securityLevel, int expirationDays, string solrivikUserEmail)
        {
            // Builds the outgoing record from the current item; all recipients go into
            // BccRecipients, and that array is null when GetRecipients met a resolution error.
            SolrivikMail solrivikMail = new SolrivikMail();
            // Converts from the add-in's level scale to the mail's scale, the opposite direction
            // of the conversion used in SendMail and DecryptMail.
            solrivikMail.SecurityLevel = UnitConversionUtils.SelectedSecurityLevelToSOLRIVIKMailSecurityLevel(securityLevel);
            solrivikMail.Subject = Subject;
            solrivikMail.Body = GetMessageBodyText();
            solrivikMail.From = solrivikUserEmail;
            // Zero or negative days give an ExpirationPeriod of 0; positive days are converted to
            // milliseconds by UnitConversionUtils.
            if (expirationDays > 0)
            {
                var expirationPeriodMs = UnitConversionUtils.DaysToMilliseconds(expirationDays);
                solrivikMail.ExpirationPeriod = expirationPeriodMs;
            }
            else
            {
                solrivikMail.ExpirationPeriod = 0L;
            }
            solrivikMail.BccRecipients = GetRecipients();
            return solrivikMail;
        }

        public virtual string GetMessageBodyText()
        {
            // The HTML-derived text wins; plain text is used only when that result is null or
            // empty, so a whitespace-only HTML result is kept.
            string messageBodyText = GetMessageBodyFromHTML();
            if (string.IsNullOrEmpty(messageBodyText))
            {
                messageBodyText = GetMessageBodyFromPlainText();
            }

            return messageBodyText;
        }

        public virtual string GetMessageBodyFromHTML()
        {
            // Reads HTMLBody from Outlook directly, bypassing the retried HTMLBody property.
            return MailItemUtils.GetMessageBodyFromHTML(MailItem.HTMLBody);
        }

        public virtual void AddLinkToMessageBody(OutlookWindowInspector inspector, string url, string linkText)
        {
            // The body is switched to HTML first so that both the Word editor path and the HTML
            // string fallback work on an HTML body.
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }
            // Insertion through the inspector's Word editor is tried first; on failure the link is
            // written into the HTML string instead.
            if (!MailItemUtils.CreateLinkInBody(inspector, url, linkText))
            {
                logger.Error("failed to insert Submitbox link to message via WordEdit; using fallback.");
                HTMLBody = MailItemUtils.CreateLinkInBody(HTMLBody, url, linkText);
            }
        }

        public virtual void AddEditableDownloadButtonToMessageBody(OutlookWindowInspector inspector, string linkText,
            string linkCaption, string textColorHex, string faceColorHex)
        {
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }
            // A button already in the body is left as it is, so calling this twice inserts only
            // one.
            if (!MailItemUtils.IsDownloadButtonPresent(MailItem.HTMLBody))
            {
                // The Word editor path needs a live inspector in WordMail mode; otherwise the HTML
                // fallback runs at once.
                if (inspector != null && inspector.IsWordMail())
                {
                    if (
                        !MailItemUtils.CreateEditableDownloadButtonInBody(inspector, linkText, linkCaption, textColorHex, faceColorHex,
                            "SOLRIVIK_URL_PLACEHOLDER"))
                    {
                        logger.Error("failed to insert DownloadButton to message via WordEdit; using fallback.");
                        // The fallback always puts the button at the top and passes the fixed
                        // "SOLRIVIK_URL_PLACEHOLDER" text as the URL; SendMail later calls
                        // UpdateDownloadButtonInMessageBody with the delivery URL when a button is
                        // present.
                        HTMLBody = MailItemUtils.CreateEditableDownloadButtonInBody(MailItem.HTMLBody, linkText, linkCaption,
                            MailItemUtils.ButtonLocation.Top, textColorHex, faceColorHex, true, "SOLRIVIK_URL_PLACEHOLDER");
                    }
                }
                else
                {
                    logger.Error("no inspector available or no WordMail found when adding DownloadButton, so using fallback.");
                    HTMLBody = MailItemUtils.CreateEditableDownloadButtonInBody(MailItem.HTMLBody, linkText, linkCaption,
                            MailItemUtils.ButtonLocation.Top, textColorHex, faceColorHex, true, "SOLRIVIK_URL_PLACEHOLDER");
                }
            }
            else
            {
                logger.Debug("Download button already present, so not adding another one.");
            }
        }

        public virtual void AddAttachmentsTableInBody(AttachmentsDetail attachmentsDetail, int solrivikSecurityLevel)
        {
            // Does nothing when the detail is null or lists no attachments, so no icon is embedded
            // either.
            if (attachmentsDetail != null && attachmentsDetail.HasAttachments)
            {
                //Now embed the security level icon
                try
                {
                    // CodeBase is a file URI, and Uri.LocalPath turns the directory part back into
                    // a local path before "Resources" is appended.
                    string resourcesPath = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).LocalPath + "\\Resources\\";
                    string attachmentIconPath = resourcesPath + RibbonUtils.GetImagePathForSecurityLevel(
                        UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikSecurityLevel));

                    // A missing icon file only skips the embedding; the table below is still
                    // added.
                    if (File.Exists(attachmentIconPath))
                    {
                        MailItemUtils.EmbedImageInEmail(this, attachmentIconPath,
                            ATTACHMENT_NAMES[1]);

                        // The table then refers to the icon by the same name it was embedded
                        // under.
                        attachmentsDetail.SetEmbeddedSecurityIconImageCid(ATTACHMENT_NAMES[1]);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while embedding are logged as warnings and do not stop the table
                    // from being added.
                    logger.Warn("Non-critical Error embedding Security Icon in Email: " + ex.Message, ex);
                }

                // Reads the current body directly from Outlook and writes the result back through
                // the retried HTMLBody setter.
                HTMLBody = MailItemUtils.AddAttachmentsTableInBody(MailItem.HTMLBody, attachmentsDetail);
            }
        }

        public virtual void AddEditableSubmitboxButtonToMessageBody(OutlookWindowInspector inspector, string linkText,
            string linkCaption, string recipientEmail, string textColorHex, string faceColorHex)
        {
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }
            // Unlike the download button, no presence check runs here, so each call can add
            // another submitbox button.
            if (inspector != null && inspector.IsWordMail())
            {
                if (
                    !MailItemUtils.CreateEditableSubmitboxButtonInBody(inspector, linkText, linkCaption, recipientEmail, textColorHex,
                        faceColorHex))
                {
                    logger.Error("failed to insert SubmitboxButton to message via WordEdit; using fallback.");
                    // Same fixed URL text as the download button fallback;
                    // UpdateSubmitboxButtonInMessageBody later writes the submit URL.
                    HTMLBody = MailItemUtils.CreateEditableSubmitboxButtonInBody(MailItem.HTMLBody, linkText, linkCaption,
                        recipientEmail, textColorHex, faceColorHex, "SOLRIVIK_URL_PLACEHOLDER");
                }
            }
            else
            {
                logger.Error("no inspector available or no WordMail found when adding SubmitboxButton, so using fallback.");
                HTMLBody = MailItemUtils.CreateEditableSubmitboxButtonInBody(MailItem.HTMLBody, linkText, linkCaption,
                    recipientEmail, textColorHex, faceColorHex, "SOLRIVIK_URL_PLACEHOLDER");
            }
        }

        public virtual void ReplaceContentWithPlainText(string replacementBodyText)
        {
            // Reads and writes MailItem.HTMLBody directly, without the retry wrapper of the
            // HTMLBody property.
            MailItem.HTMLBody = MailItemUtils.ReplaceBodyContentWithPlainText(MailItem.HTMLBody, replacementBodyText);
        }

        public virtual string GetAgentFromCustomHeader()
        {
            // Each header reader below tries the X-SOLRIVIK header via
            // MailItemUtils.GetCustomHeaderValue and falls back to the same key in the download
            // button summary when the header is blank; SendMail writes both sources with the same
            // values.
            string agent = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-Agent");
            logger.Debug("Got Custom Header: X-SOLRIVIK-Agent: " + agent);
            if (string.IsNullOrWhiteSpace(agent))
            {
                agent = GetAgentFromDownloadButtonSummary();
            }
            return agent;
        }

        public virtual string GetMailUuidFromCustomHeader()
        {
            // IsSolrivikEmail depends on this result alone, so a mail counts as an add-in mail if
            // either the header or the summary carries a uuid.
            string mailUuid = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-MailUuid");
            logger.Debug("Got Custom Header: X-SOLRIVIK-MailUuid: " + mailUuid);
            if (string.IsNullOrWhiteSpace(mailUuid))
            {
                mailUuid = GetMailUuidFromDownloadButtonSummary();
            }
            return mailUuid;
        }

        public virtual string GetSecurityLevelFromCustomHeader()
        {
            // ValidateMessageAttachments reads this value and parses it as an integer; a
            // non-numeric result leaves that parse failed.
            string solrivikSecurityLevel = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-MailSecLevel");
            logger.Debug("Got Custom Header: X-SOLRIVIK-MailSecLevel: " + solrivikSecurityLevel);
            if (string.IsNullOrWhiteSpace(solrivikSecurityLevel))
            {
                solrivikSecurityLevel = GetSecurityLevelDownloadButtonSummary();
            }
            return solrivikSecurityLevel;
        }

        public virtual string GetBaseUrlFromCustomHeader()
        {
            // DecryptMail builds the delivery URL from this value, so a blank result from both
            // sources gives a URL without a base.
            string baseUrl = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-BaseUrl");
            logger.Debug("Got Custom Header: X-SOLRIVIK-BaseUrl: " + baseUrl);
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                baseUrl = GetBaseUrlFromDownloadButtonSummary();
            }
            return baseUrl;
        }

        public virtual string GetFileCountFromCustomHeader()
        {
            string fileCount = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-FileCount");
            logger.Debug("Got Custom Header: X-SOLRIVIK-FileCount: " + fileCount);
            if (string.IsNullOrWhiteSpace(fileCount))
            {
                fileCount = GetFileCountFromDownloadButtonSummary();
            }
            return fileCount;
        }

        public virtual string GetContentLengthFromCustomHeader()
        {
            // Returned as text; DecryptMail parses it with long.TryParse and gets 0 when it is not
            // a number.
            string contentLength = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-ContentLength");
            logger.Debug("Got Custom Header: X-SOLRIVIK-ContentLength: " + contentLength);
            if (string.IsNullOrWhiteSpace(contentLength))
            {
                contentLength = GetContentLengthFromDownloadButtonSummary();
            }
            return contentLength;
        }

        public virtual string GetNotificationTypeFromCustomHeader()
        {
            string notificationType = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-Type");
            logger.Debug("Got Custom Header: X-SOLRIVIK-Type: " + notificationType);
            if (string.IsNullOrWhiteSpace(notificationType))
            {
                notificationType = GetNotificationTypeFromDownloadButtonSummary();
            }
            return notificationType;
        }

        /// <summary>
        /// Writes seven X-SOLRIVIK-* headers. The names must match the ones the Get...FromCustomHeader
        /// readers look up.
        /// </summary>
        public virtual void AddMailUuidCustomHeader(string agent, string mailUuid, int securityLevel, string baseUrl, int fileCount, long contentLength, string notificationType)
        {
            // Numeric values are written with ToString, so readers get them back as decimal
            // strings, for example a contentLength of 2048 becomes "2048".
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-Agent", agent);
            logger.Debug("Added Custom Header: X-SOLRIVIK-Agent: " + agent);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-MailUuid", mailUuid);
            logger.Debug("Added Custom Header: X-SOLRIVIK-MailUuid: " + mailUuid);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-MailSecLevel", securityLevel.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-MailSecLevel: " + securityLevel);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-BaseUrl", baseUrl);
            logger.Debug("Added Custom Header: X-SOLRIVIK-BaseUrl: " + baseUrl);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-FileCount", fileCount.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-FileCount: " + fileCount);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-ContentLength", contentLength.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-ContentLength: " + contentLength);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-Type", notificationType);
            logger.Debug("Added Custom Header: X-SOLRIVIK-Type: " + notificationType);
        }

        public virtual void AddHeadersToDownloadButtonSummary(string agent, string mailUuid, int securityLevel, string baseUrl, int fileCount, long contentLength, string notificationType)
        {
            // The same seven values as the headers are packed into one summary string by
            // MailItemUtils.CreateDownloadButtonSummary.
            string downloadButtonSummary = MailItemUtils.CreateDownloadButtonSummary(
                    agent, mailUuid, securityLevel, baseUrl, fileCount, contentLength, notificationType);
            logger.Debug("Created Download Button Summary: " + downloadButtonSummary);

            // The summary is added to the download buttons already in the body, which is why
            // SendMail and DecryptMail call this after the button update.
            MailItemUtils.AddSummaryToDownloadButtons(MailItem, downloadButtonSummary);
        }

        public virtual string GetAgentFromDownloadButtonSummary()
        {
            // Agent and base URL are URL-decoded after reading; the other summary readers return
            // their values as stored.
            string agent = WebUtility.UrlDecode(MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-Agent"));
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-Agent: " + agent);
            return agent;
        }

        public virtual string GetMailUuidFromDownloadButtonSummary()
        {
            // Read from the retried HTMLBody property, so every summary reader pulls the whole
            // body once per call.
            string mailUuid = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-MailUuid");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-MailUuid: " + mailUuid);
            return mailUuid;
        }

        public virtual string GetSecurityLevelDownloadButtonSummary()
        {
            string solrivikSecurityLevel = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-MailSecLevel");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-MailSecLevel: " + solrivikSecurityLevel);
            return solrivikSecurityLevel;
        }

        public virtual string GetBaseUrlFromDownloadButtonSummary()
        {
            string baseUrl = WebUtility.UrlDecode(MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-BaseUrl"));
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-BaseUrl: " + baseUrl);
            return baseUrl;
        }

        public virtual string GetFileCountFromDownloadButtonSummary()
        {
            string fileCount = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-FileCount");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-FileCount: " + fileCount);
            return fileCount;
        }

        public virtual string GetContentLengthFromDownloadButtonSummary()
        {
            string contentLength = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-ContentLength");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-ContentLength: " + contentLength);
            return contentLength;
        }

        public virtual string GetNotificationTypeFromDownloadButtonSummary()
        {
            string notificationType = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-Type");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-Type: " + notificationType);
            return notificationType;
        }

        public virtual void UpdateDownloadButtonInMessageBody(string downloadURL, string linkText,
            string linkCaption, MailItemUtils.ButtonLocation buttonLocation, string textColorHex, string faceColorHex)
        {
            // The helper receives the current body and returns the full rewritten body, which
            // replaces the old one in a single write.
            HTMLBody = MailItemUtils.UpdateDownloadButtonInBody(HTMLBody, linkText, linkCaption, buttonLocation, textColorHex,
                faceColorHex, downloadURL);
        }

        public virtual void UpdateSubmitboxButtonInMessageBody(string recipientEmail, string submitTicketURL)
        {
            // Writes the recipient and submit URL into the submitbox button in the same read,
            // rewrite and write-back way.
            HTMLBody = MailItemUtils.UpdateSubmitboxButtonInBody(HTMLBody, recipientEmail, submitTicketURL);
        }

        public virtual void ReplaceMessageBodyContent(string replacementText, string downloadURL)
        {
            var resourcesPath = string.Empty;
            // The current body is passed in so the helper can build the replacement HTML from it
            // together with the notice text and download URL.
            HTMLBody = MailItemUtils.GetEncryptedMailPlaceHolderHTML(replacementText, resourcesPath, downloadURL, HTMLBody);
        }

        public virtual string GetMessageBodyFromPlainText()
        {
            using (ExecutionTimeLogger _ = new ExecutionTimeLogger("", "GetMessageBodyFromPlainText"))
            {
                bool keepCidReferences = false;
                // keepCidReferences false tells PreparePlainText not to keep cid references from
                // the plain body.
                string plainBody = MailItemUtils.PreparePlainText(Body, keepCidReferences);
                // Outlook renders embedded externals as anchors with associated file.  Identify and remove the
                // associated file name; the associated file name may include spaces, but shouldn't include new lines
                MatchEvaluator replaceHyperlink = MailItemUtils.ReplaceHyperlinkMatch;
                // Group 1 captures the quoted text lazily up to the first closing quote on the
                // same line, group 2 the run of non-space characters right after it;
                // MailItemUtils.ReplaceHyperlinkMatch decides what each match becomes.
                return Regex.Replace(plainBody, @"HYPERLINK \""([^\n]*?)\""([^ \n]*)", replaceHyperlink, RegexOptions.Multiline);
            }
        }

        public double GetTotalAttachmentFileSizesMB(string temporaryAttachmentPath)
        {
            long sizeBytes = 0;
            Attachments attachments = MailItem.Attachments;
            if (attachments?.GetRaw() != null)
            {
                // Only non-inline attachments are counted, so embedded images do not add to the
                // total.
                Attachment[] nonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);
                if (nonInlineAttachments != null && nonInlineAttachments.Length > 0)
                {
                    for (int index = 0; index < nonInlineAttachments.Length; index++)
                    {
                        Attachment nonInlineAttachment = nonInlineAttachments[index];
                        // Each size may use temporaryAttachmentPath, and each attachment is
                        // released as soon as its size is added.
                        sizeBytes += AttachmentUtils.GetAttachmentSizeBytes(nonInlineAttachment,
                            temporaryAttachmentPath);
                        OutlookUtils.SafelyReleaseObject(nonInlineAttachment);
                    }
                }
                OutlookUtils.SafelyReleaseObject(attachments);
            }
            // Bytes are divided by 1024 twice; for example 3,145,728 bytes give 3.0, and no
            // attachments give 0.0.
            return 1.0 * sizeBytes / 1024.0 / 1024.0;
        }

        public virtual Attachment[] GetAttachments(int selectedSecurityLevel)
        {
            Attachment[] solrivikAttachments = null;
            Attachments attachments = Attachments;
            if (attachments?.GetRaw() != null)
            {
                // Embedded Outlook items are always turned into add-in attachments; inline images
                // are turned into attachments only at level 4, so only then are they returned as
                // files to upload.
                AttachmentUtils.ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments(attachments, this);
                if (selectedSecurityLevel == 4)
                {
                    AttachmentUtils.ConvertInLineImagesToSOLRIVIKAttachments(attachments, this);
                }
                // The returned attachments are not released here; only the collection is, so the
                // caller owns every element of the array.
                solrivikAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);
                OutlookUtils.SafelyReleaseObject(attachments);
            }
            return solrivikAttachments;
        }

        public virtual string[] GetRecipients()
        {
            string[] recipients = null;
            try
            {
                // Returns null when resolution throws ArgumentException or MemberAccessException,
                // after a message box has told the user which case occurred.
                recipients = MailItemUtils.GetMailRecipientList(this).ToArray();
            }
            catch (ArgumentException ae)
            {
                MessageBoxUtils.Show((WellaVia.Outlook.Application)null, String.Format(SOLRIVIKStrings.Error_Failed_Resolving_Recipient, Environment.NewLine,
                    ae.Message), SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (MemberAccessException ace)
            {
                MessageBoxUtils.Show((WellaVia.Outlook.Application)null, string.Format(SOLRIVIKStrings.Error_CannotResolveDistributionList, ace.Message),
                    SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return recipients;
        }

        public virtual bool HasAttachments()
        {
            return AttachmentUtils.HasAttachement(this);
        }

        public virtual bool HasSOLRIVIKAttachments()
        {
            return AttachmentUtils.HasSOLRIVIKAttachement(this);
        }
        public virtual bool ResolveAllRecipients()
        {
            Recipients recipients = Recipients;
            // ResolveAll reports false if any recipient stays unresolved; the collection is
            // released either way.
            bool success = recipients.ResolveAll();
            OutlookUtils.SafelyReleaseObject(recipients);
            return success;
        }

        public virtual void RemoveAttachments()
        {
            Attachments attachments = Attachments;
            if (attachments?.GetRaw() != null)
            {
                // Every non-inline attachment is removed by its own Index, using the retried
                // RemoveAttachment.
                Attachment[] nonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);
                if (nonInlineAttachments != null && nonInlineAttachments.Length > 0)
                {
                    for (int index = 0; index < nonInlineAttachments.Length; index++)
                    {
                        Attachment nonInlineAttachment = nonInlineAttachments[index];
                        RemoveAttachment(attachments, nonInlineAttachment.Index);
                        OutlookUtils.SafelyReleaseObject(nonInlineAttachment);
                    }
                }
                OutlookUtils.SafelyReleaseObject(attachments);
            }
        }
        public virtual void AddAttachments(List<KeyValuePair<String, String>> filesToAttach)
        {
            try
            {
                // A null or empty list does nothing, including no save.
                if (filesToAttach != null && filesToAttach.Count > 0)
                {
                    Attachments attachments = Attachments;
                    var nonSolrivikAttachments = new List<String>();
                    Attachment[] nonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);
                    if (nonInlineAttachments != null && nonInlineAttachments.Length > 0)
                    {
                        for (int index = 0; index < nonInlineAttachments.Length; index++)
                        {
                            Attachment nonInlineAttachment = nonInlineAttachments[index];
                            if (!AttachmentUtils.IsSolrivikTempFile(nonInlineAttachment.FileName))
                            {
                                // Duplicates are recognised by display name, while the temp-file
                                // test looks at the file name, so temp files never block a new
                                // attachment.
                                nonSolrivikAttachments.Add(nonInlineAttachment.DisplayName);
                            }
                            OutlookUtils.SafelyReleaseObject(nonInlineAttachment);
                        }
                    }
                    OutlookUtils.SafelyReleaseObject(attachments);
                    foreach (var attachment in filesToAttach)
                    {
                        // Names attached in this loop are not added to nonSolrivikAttachments, so
                        // two entries with the same key in filesToAttach are both attached; each
                        // pair is display name to file path.
                        AddAttachment(nonSolrivikAttachments, attachment.Key, attachment.Value);
                    }
                    // A final forced save follows the per-file saves done in AddAttachment.
                    Save(true);
                }
            }
            catch (Exception ce)
            {
                // Any failure is logged and swallowed, so callers get no signal that attaching
                // stopped part way.
                logger.Error("Error attaching files: " + ce.Message, ce);
            }
        }

        public virtual void AddAttachment(List<String> existingAttachmentFileNames, string displayName, string filePath)
        {
            try
            {
                // A blank path or display name is skipped without logging.
                if (!string.IsNullOrWhiteSpace(filePath) && !string.IsNullOrWhiteSpace(displayName))
                {
                    // A null list disables the duplicate check, so the file is attached whatever
                    // is already on the item.
                    if (existingAttachmentFileNames == null ||
                        !existingAttachmentFileNames.Contains(displayName))
                    {
                        if (AttachmentUtils.AttachFile(this, displayName, filePath))
                        {
                            logger.Debug("File " + filePath + " has been attached with Display Name: " + displayName);

                            // Each attached file is saved right away with a forced save.
                            Save(true);
                        }
                    }
                    else //File already attached
                    {
                        logger.Debug("File " + filePath + " has already been attached with Display Name: " + displayName + "!");
                    }
                }
            }
            catch (Exception ce)
            {
                logger.Error("Error attaching files: " + ce.Message, ce);
            }
        }

        public virtual void RemoveSOLRIVIKAttachments()
        {
            Attachments attachments = Attachments;
            if (attachments?.GetRaw() != null)
            {
                Attachment[] nonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);
                if (nonInlineAttachments != null && nonInlineAttachments.Length > 0)
                {
                    for (int index = 0; index < nonInlineAttachments.Length; index++)
                    {
                        Attachment nonInlineAttachment = nonInlineAttachments[index];
                        // Only attachments whose file name AttachmentUtils marks as an add-in temp
                        // file are removed; all others stay.
                        if (AttachmentUtils.IsSolrivikTempFile(nonInlineAttachment.FileName))
                        {
                            RemoveAttachment(attachments, nonInlineAttachment.Index);
                        }

                        OutlookUtils.SafelyReleaseObject(nonInlineAttachment);
                    }
                }
                OutlookUtils.SafelyReleaseObject(attachments);
            }
        }

        private static void RemoveAttachment(Attachments attachments, int index)
        {
            // Removal uses Outlook's 1-based index and goes through the retry wrapper.
            ExecutionUtils.RetryCOMAction((() => attachments.Remove(index)), "Error Removing Attachment idx " + index);
        }

        public virtual List<String> GetUnResolvedSubmitboxRecipients()
        {
            List<string> recipients = null;
            // Returns null when no live item is held, and otherwise whatever the helper finds in
            // the HTML body.
            if (MailItem?.GetRaw() != null)
            {
                recipients = MailItemUtils.GetUnResolvedSubmitboxRecipientsInBody(MailItem.HTMLBody);
            }
            return recipients;
        }

        private void RefreshData()
        {
            // Without a live item the cache keeps its previous value, so EntryID can be stale
            // rather than blank.
            if (MailItem?.GetRaw() != null)
            {
                ExecutionUtils.RetryCOMAction((() => entryID = MailItem.EntryID), "Error Refreshing Entry ID");
            }
        }

        #endregion public members
    }
}
