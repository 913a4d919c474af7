/*
 * Wraps one Outlook MailItem COM object, held as comItem by the OutlookItem base, and passes
 * nearly every COM read and write to ExecutionUtils.RetryCOMAction together with an error message.
 * On top of the raw properties it builds the secure-mail workflow. SendMail strips ordinary
 * attachments, may swap the body for an encrypted placeholder, adds a download button and an
 * attachments table, and stamps the same metadata both as X-SOLRIVIK headers and as a summary on
 * the download button. It then forces UTF-8, saves, validates the remaining attachments, sends or
 * closes, and disposes the wrapper. DecryptMail reads that metadata back from a received mail to
 * rebuild a readable body. The inherited entryID field is shared state: Save refreshes it, and it
 * decides whether later saves go to the store.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using NLog;
using System.Reflection;
using FenteVik.Forms;
using FenteVik.Utils;
using FenteVik.Helper;
using System.Windows.Forms;
using FenteVik.Properties;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FenteVik.Interfaces;
using FenteVik.ViewModels;
using System.Runtime.InteropServices;
using FenteVik.Pip.Events;
using QuadaRio.Models.DataTypes;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace FenteVik.Models
{
    /// <summary>
    /// Wrapper class over Outlook.MailItem COM Object (Must be disposed after every use).
    /// </summary>
    public class OutlookMailItem : OutlookItem
    {
        /// <summary>
        /// Wrapper over Outlook.MailItem
        /// </summary>
        private MailItem MailItem
        {
            // Casts the base comItem to MailItem on every access, so every property and method
            // below repeats this cast. The result is null if RetryCOMAction returns without the
            // cast having run, which is what the null checks in the Send, Reply, ReplyAll and
            // Forward removers and in GetUnResolvedSubmitboxRecipients guard against.
            get {
                MailItem mailItem = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    mailItem = (MailItem)comItem;
                },
                "Error getting MailItem", 100, 3);
                return mailItem;
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.SenderEmailAddress
        /// 
        /// Get the message sender's email address as it is available on Exchange Server 2007. 
        /// On POP or IMAP, the message sender's email address is not readily available. 
        /// In that case, contact your Microsoft Exchange administrator.
        /// </summary>
        public virtual string SenderEmailAddress
        {
            // Tries three sources in order. First SenderEmailAddress, if it is non-blank and
            // passes IsValidEmailAddress. Next the SMTP address resolved from the Sender
            // AddressEntry. Last the SmtpAddress of the SendUsingAccount. All three steps run
            // inside one action given to RetryCOMAction, and the result starts out as an empty
            // string.
            get
            {
                string senderAddress = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    senderAddress = MailItem.SenderEmailAddress;
                    // A non-blank value that fails validation also takes this branch. If Sender is
                    // null, that value is kept as it is, because the check below tests only for
                    // blank.
                    if (String.IsNullOrWhiteSpace(senderAddress) || !EntryValidationUtils.IsValidEmailAddress(senderAddress))
                    {
                        //on POP or IMAP, the SenderEmailAddress might not be available
                        Outlook.AddressEntry sender = MailItem.Sender;
                        if(sender != null)
                        {
                            senderAddress = MailItemUtils.GetSmtpAddress(MailItem.Sender);
                            // Releases the AddressEntry COM reference once its SMTP address has
                            // been read.
                            OutlookUtils.SafelyReleaseObject(sender);
                        }
                    }
                    // This step is reached only with a blank result, for example when the Sender
                    // lookup produced nothing. A value that failed validation but was not replaced
                    // skips it and is returned.
                    if(String.IsNullOrWhiteSpace(senderAddress))
                    {
                        //on POP or IMAP, the SenderEmailAddress might not be available
                        Account sender = MailItem.SendUsingAccount;
                        if (sender != null)
                        {
                            senderAddress = sender.SmtpAddress;
                            OutlookUtils.SafelyReleaseObject(sender);
                        }

                    }
                },
                "Error getting SenderEmailAddress", 100, 3);
                return senderAddress;
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.Subject
        /// 
        /// Gets or sets the subject of the Outlook item.
        /// </summary>
        public virtual string Subject
        {
            get
            {
                string subject = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    subject = MailItem.Subject;
                },
                "Error getting Subject", 100, 3);
                return subject;
            }
            set
            {
                ExecutionUtils.RetryCOMAction(() =>
                {
                    MailItem.Subject = value;
                },
                "Error setting Subject", 100, 3);
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.Recipients
        /// 
        /// Gets a Recipients object that represents the collection of all the recipients for the Outlook item.
        /// </summary>
        public virtual Recipients Recipients
        {
            get
            {
                Recipients recipients = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // The returned Recipients collection is a live COM object.
                    // ResolveAllRecipients, for example, releases it with
                    // OutlookUtils.SafelyReleaseObject once it is done.
                    recipients = MailItem.Recipients;
                },
                "Error getting Recipients", 100, 3);
                return recipients;
            }
        }


        /// <summary>
        /// Wrapper over Outlook.MailItem.Attachments
        /// 
        /// Gets an Attachments object that represents the collection of all the attachments for the Outlook item.
        /// </summary>
        public virtual Attachments Attachments
        {
            get
            {
                Attachments attachments = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // Callers in this class release the returned collection after iterating it. A
                    // null return is treated by ValidateMessageAttachments as a failure and by the
                    // other attachment methods as "nothing to do".
                    attachments = MailItem.Attachments;
                },
                "Error getting Attachments", 100, 3);
                return attachments;
            }
        }


        /// <summary>
        /// Wrapper over Outlook.MailItem.BodyFormat
        /// 
        /// Gets or sets a value indicating the format of the message body. Read/write OlBodyFormat.
        /// </summary>
        public virtual OlBodyFormat BodyFormat
        {
            get
            {
                // olFormatUnspecified is returned if RetryCOMAction comes back without the read
                // having run. Because that differs from olFormatHTML, the Add...ToMessageBody
                // methods would then set the format to HTML.
                OlBodyFormat bodyFormat = OlBodyFormat.olFormatUnspecified;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    bodyFormat = MailItem.BodyFormat;
                },
                "Error getting body format", 100, 3);
                return bodyFormat;
            }
            set
            {
                ExecutionUtils.RetryCOMAction(() =>
                {
                    MailItem.BodyFormat = value;
                },
                "Error setting Body Format", 100, 3);
            }
        }


        /// <summary>
        /// Wrapper over Outlook.MailItem.Sent
        /// 
        /// Returns true only when an attempt is made to send the item. Read-only Boolean.
        /// </summary>
        public virtual bool Sent
        {
            get
            {
                bool sent = false;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    sent = MailItem.Sent;
                },
                "Error getting Sent status", 100, 3);
                return sent;
            }
        }

        public virtual Outlook.Folder SaveSentMessageFolder
        {
            get
            {
                Outlook.Folder sendFolder = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // SaveSentMessageFolder is typed as a MAPIFolder, so it is cast to Folder
                    // inside the action. A null folder casts to null and is returned as null.
                    sendFolder = (Folder)MailItem.SaveSentMessageFolder;
                },
                "Error getting SaveSentMessageFolder folder", 100, 3);
                return sendFolder;
            }
        }

        /// <summary>
        /// This replaces MessageParentFolder which was not implemented by Microsoft.Office.Interop.Outlook.MailItem class
        /// </summary>
        public virtual Outlook.Folder MessageParentFolder
        {
            get
            {
                Outlook.Folder sendFolder = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // Parent is an untyped object. The cast assumes the item sits in a folder and
                    // happens inside the action passed to RetryCOMAction.
                    sendFolder = (Outlook.Folder)MailItem.Parent;
                },
                "Error getting MessageParentFolder folder", 100, 3);
                return sendFolder;
            }
        }

        public virtual string EntryID
        {
            get
            {
                // Returns the cached field rather than asking COM. In this class it is updated
                // only by RefreshData, which Save calls after a real MailItem.Save.
                return entryID;
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.HTMLBody
        /// 
        /// Gets or sets a string representing the HTML body of the message. (Visible in the Preview Pane)
        /// </summary>
        public virtual string HTMLBody
        {
            // Most body edits in this class read HTMLBody, transform the string in MailItemUtils
            // and assign the result back through this setter. Each edit is therefore a full
            // rewrite of the body.
            get
            {
                string hTMLBody = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    hTMLBody = MailItem.HTMLBody;
                },
                "Error getting HTMLBody", 100, 3);
                return hTMLBody;
            }
            set
            {
                ExecutionUtils.RetryCOMAction(() =>
                {
                    MailItem.HTMLBody = value;
                },
                "Error setting HTMLBody", 100, 3);
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.Body
        /// 
        /// Gets or sets the body text.You can include line breaks in the string by using a carriage return character (Chr(13)), a line feed character (Chr(10)), or the return value of the Microsoft Visual Basic constant vbCrLf.
        /// </summary>
        public virtual string Body
        {
            get
            {
                // The plain-text Body is what GetMessageBodyFromPlainText falls back to when no
                // text can be taken from the HTML body.
                string body = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    body = MailItem.Body;
                },
                "Error getting Body", 100, 3);
                return body;
            }
            set
            {
                ExecutionUtils.RetryCOMAction(() =>
                {
                    MailItem.Body = value;
                },
                "Error setting Body", 100, 3);
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.Importance
        /// 
        /// Returns or sets a value indicating the importance level for the item.
        /// </summary>
        public virtual OlImportance Importance
        {
            get
            {
                // If the read never runs, olImportanceLow is returned rather than a normal
                // importance. There is no setter.
                OlImportance importance = OlImportance.olImportanceLow;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    importance = MailItem.Importance;
                },
                "Error getting Importance", 100, 3);
                return importance;
            }
        }


        /// <summary>
        /// Wrapper over Outlook.MailItem.PropertyAccessor
        /// 
        /// Returns the PropertyAccessor object that can be used to get and set MAPI
        /// properties not exposed directly by the Outlook object model.
        /// </summary>
        public virtual Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor
        {
            get
            {
                PropertyAccessor propertyAccessor = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    propertyAccessor = MailItem.PropertyAccessor;
                },
                "Error getting PropertyAccessor", 100, 3);
                return propertyAccessor;
            }
        }

        /// <summary>
        /// Wrapper over Outlook.MailItem.SendUsingAccount
        /// 
        /// Returns or sets the Account object associated with this item. 
        /// Use the SendUsingAccount property to find the Account on behalf of which an item is sent. 
        /// You can also use this property to specify an account for sending.
        /// </summary>
        public virtual Account SendUsingAccount
        {
            get
            {
                Account account = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    account = MailItem.SendUsingAccount;
                },
                "Error getting SendUsingAccount", 100, 3);
                return account;
            }
        }

        /// <summary>
        /// True when a mail UUID is found, either in the X-SOLRIVIK-MailUuid header or, if that is
        /// blank, in the download-button summary in the HTML body. Reading this property can
        /// therefore fetch the whole HTML body.
        /// </summary>
        public virtual bool IsSolrivikEmail
        {
            get { return !String.IsNullOrWhiteSpace(GetMailUuidFromCustomHeader()); }
        }

        #region methods

        public virtual void Display()
        {
            // Calls Display directly, without RetryCOMAction, so any COM exception reaches the
            // caller.
            MailItem.Display();
        }

        /// <summary>
        /// Rebuilds a received secure mail for local reading. The body is replaced with the
        /// decrypted text, then a download button and its summary are added, and an attachments
        /// table is added when files exist. A null solrivikMail makes the method do nothing.
        /// </summary>
        public virtual void DecryptMail(SolrivikMail solrivikMail, SolrivikFile[] attachments)
        {
            if (solrivikMail != null)
            {
                logger.Debug("Decrypting Mail...");

                // The server URL is taken from the message itself, from the header or else the
                // button summary, not from settings. The rebuilt link therefore points at the
                // server named in the mail.
                string serverURL = GetBaseUrlFromCustomHeader();

                long contentLength = -1;
                // The -1 never survives: TryParse overwrites it, and sets it to 0 when the header
                // is missing or not numeric. For example, a header "2048" gives 2048, while an
                // absent header gives 0, and that 0 is what goes into the summary below.
                long.TryParse(GetContentLengthFromCustomHeader(), out contentLength);

                // Runs before the button, summary and table are added, so those later edits
                // operate on the HTML that now holds the decrypted text.
                ReplaceContentWithPlainText(solrivikMail.DecryptedBody);
                string downloadURL = MailItemUtils.GetDeliveryUrl(serverURL, solrivikMail.Uuid, solrivikMail.SecurityLevel, solrivikMail.OwnerDeliveryUuid);


                string linkText = "";
                string linkCaption = "";
                // GetLinkText fills linkText and linkCaption through ref parameters. Here the
                // language comes from settings, whereas SendMail receives it as a parameter. The
                // third argument tells it whether files are present.
                MailItemUtils.GetLinkText(ApplicationSettings.Default.SelectedLanguage, UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikMail.SecurityLevel),
                                          attachments != null && attachments.Length > 0, ref linkText, ref linkCaption);

                logger.Debug("Adding Download Button in Message Body...");
                // Placement and face colour come from settings, and the text colour is fixed to
                // white.
                UpdateDownloadButtonInMessageBody(downloadURL, linkText, linkCaption,
                                                  ApplicationSettings.Default.DefaultDownloadButtonLocation, "#ffffff",
                                                  ApplicationSettings.Default.CsscolorThemeColorHex);
                logger.Debug("Download Button Added.");
                logger.Debug("Adding Download Button Summary in Message Body...");

                // The file count is 0 when attachments is null. The content length is the value
                // parsed from the incoming header and is not recomputed from the files.
                AddHeadersToDownloadButtonSummary(ApplicationUtils.GetUserAgentString(),
                                                  solrivikMail.Uuid, solrivikMail.SecurityLevel, serverURL,
                                                  attachments == null ? 0 : attachments.Length, contentLength,
                                                  "NewDelivery");

                logger.Debug("Added Button Summary.");

                if (attachments != null && attachments.Length > 0)
                {

                    List<KeyValuePair<string, long>> fileNameWithSize = new List<KeyValuePair<string, long>>();
                    foreach (SolrivikFile file in attachments)
                    {
                        // A file without a TransferLength is listed with size 0. For example,
                        // files of 300 bytes and of unknown size give the pairs (name, 300) and
                        // (name, 0).
                        fileNameWithSize.Add(new KeyValuePair<string, long>(file.Name, file.TransferLength.HasValue ? file.TransferLength.Value : 0));
                    }

                    logger.Debug("Adding Attachments Table for " + fileNameWithSize.Count + " attachments...");
                    // The sixth argument is always false on this path. SendMail instead computes
                    // it from the security level and the ShowFileNamesForLevel4Mails setting.
                    AttachmentsDetail attachmentsDetail = new AttachmentsDetail(downloadURL, ApplicationSettings.Default.SelectedLanguage, solrivikMail.SecurityLevel,
                                                                                MailItemUtils.GetExpiryDate(solrivikMail.ExpirationPeriod, solrivikMail.CreatedDate),
                                                                                ApplicationSettings.Default.CleanupEnabled, false, fileNameWithSize);
                    AddAttachmentsTableInBody(attachmentsDetail, solrivikMail.SecurityLevel);
                    logger.Debug("Attachments table added.");
                }
                logger.Debug("Decryption Complete.");
            }
        }

        public virtual void Send()
        {
            try
            {
                // Send is called without RetryCOMAction. A COMException is logged and shown to the
                // user, and the method then returns normally.
                MailItem.Send();
            }
            catch (COMException e)
            {
                // The COM message is quoted and set on its own line before being formatted into
                // the localized Error_OutlookSend text.
                var message = string.Format(SOLRIVIKStrings.Error_OutlookSend, Environment.NewLine + "\"" + e.Message + "\"" + Environment.NewLine, Environment.NewLine);
                logger.Error(message, e);
                MessageBoxUtils.ShowError(null, message, SOLRIVIKStrings.Error_OutlookSendTitle, MessageBoxIcon.Error);
            }
        }

        public virtual void Close(OlInspectorClose olInspectorClose)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                MailItem.Close(olInspectorClose);
            },
            "Error calling Mail Close", 100, 3);
        }

        /// <summary>
        /// Writes to the store only on the first save (entryID still blank) or when
        /// forceSaveOnServer is set, and refreshes entryID afterwards. Otherwise only HTMLBody is
        /// read.
        /// </summary>
        public virtual void Save(bool forceSaveOnServer = false)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // Example: a new draft has a blank entryID, so Save() writes it and RefreshData
                // stores the new ID. A second Save() then takes the else branch, while Save(true)
                // writes again.
                if (String.IsNullOrWhiteSpace(entryID) | forceSaveOnServer)
                {
                    logger.Debug("Calling MailItem.Save()");
                    MailItem.Save();
                    //Update the Entry ID
                    RefreshData();
                }
                else
                {
                    // The value read below is discarded; the read itself is the only purpose, as
                    // the following comment explains.
                    logger.Debug("Mail Item has already been saved as Entry ID: " + entryID);
                    //this loads the body from the server (insuring there are no formatting related issues of not-yet-saved-to-server messages)
                    string tmp = MailItem.HTMLBody;
                }
            },
           "Error calling MailItem.Save", 100, 3);
        }

        public virtual void Delete()
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                MailItem.Delete();
            },
            "Error calling MailItem.Delete", 100, 3);
        }

        public virtual void SendMail(ISolleVoAddIn thisAddIn, SolrivikMail sentSolrivikMail,
                                     List<KeyValuePair<string, long>> uploadedAttachments,
                                     bool sendOutlookMailAtCompletion, string serverURL, string selectedLinkLanguage)
        {
            // With a null sentSolrivikMail, all message changes are skipped, but Dispose still
            // runs and the single-window wait can still happen.
            if (sentSolrivikMail != null)
            {
                string downloadURL = MailItemUtils.GetDeliveryUrl(serverURL, sentSolrivikMail.Uuid,
                                                                  sentSolrivikMail.SecurityLevel, sentSolrivikMail.OwnerDeliveryUuid);
                // Converts the server-side level to the selected-level scale. Both "> 3" checks
                // below compare against this converted value.
                int selectedSecurityLevel = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(sentSolrivikMail.SecurityLevel);

                //remove all existing message attachments before embedding a new on into the body
                RemoveAttachments();

                // Decides whether a download button is inserted. It becomes true when the body is
                // replaced (level above 3) or when files were uploaded. Example: level 3 with two
                // uploaded files gets a button but keeps its body; level 4 with no files gets the
                // placeholder body and a button; level 2 with no files gets neither.
                bool encryptionOccurred = false;

                // Only selected levels above 3 have their readable body swapped for placeholder
                // text that links to downloadURL.
                if (selectedSecurityLevel > 3)
                {
                    ReplaceMessageBodyContent(MailItemUtils.GetEncryptedContentReplacmentText(selectedLinkLanguage), downloadURL);
                    encryptionOccurred = true;
                }

                // Uploaded files alone also require a download button, even when the body is kept.
                if (uploadedAttachments != null && uploadedAttachments.Count > 0)
                {
                    encryptionOccurred = true;
                }

                if (encryptionOccurred)
                {
                    string linkText = "";
                    string linkCaption = "";
                    // The third argument lets GetLinkText choose wording for mails that carry
                    // files.
                    MailItemUtils.GetLinkText(selectedLinkLanguage, selectedSecurityLevel, uploadedAttachments != null && uploadedAttachments.Count > 0, ref linkText, ref linkCaption);

                    UpdateDownloadButtonInMessageBody(downloadURL, linkText, linkCaption, ApplicationSettings.Default.DefaultDownloadButtonLocation, "#ffffff", ApplicationSettings.Default.CsscolorThemeColorHex);
                }

                // Stays 0 unless the attachments table is built. A mail without uploaded files
                // therefore advertises a content length of 0 in both the summary and the headers.
                long totalSizeBytes = 0;
                if (uploadedAttachments != null && uploadedAttachments.Count > 0)
                {
                    // The hide-file-names flag is true only when the selected level is above 3 and
                    // ShowFileNamesForLevel4Mails is off. The detail object also supplies the
                    // TotalSizeBytes used below.
                    AttachmentsDetail attachmentsDetail = new AttachmentsDetail(downloadURL,
                                                                                selectedLinkLanguage,
                                                                                sentSolrivikMail.SecurityLevel,
                                                                                MailItemUtils.GetExpiryDate(
                                                                                    sentSolrivikMail.ExpirationPeriod,
                                                                                    sentSolrivikMail.CreatedDate),
                                                                                ApplicationSettings.Default.CleanupEnabled,
                                                                                ((selectedSecurityLevel > 3) && !ApplicationSettings.Default.ShowFileNamesForLevel4Mails),
                                                                                uploadedAttachments);
                    AddAttachmentsTableInBody(attachmentsDetail, sentSolrivikMail.SecurityLevel);
                    totalSizeBytes = attachmentsDetail.TotalSizeBytes;

                }

                // The same seven values are written twice. Here they go into the summary attached
                // to the download buttons in the HTML body; next they go into X-SOLRIVIK headers.
                // The Get...FromCustomHeader methods read the header first and fall back to the
                // summary.
                AddHeadersToDownloadButtonSummary(ApplicationUtils.GetUserAgentString(),
                                                  sentSolrivikMail.Uuid, sentSolrivikMail.SecurityLevel, serverURL, uploadedAttachments == null ? 0 : uploadedAttachments.Count,
                                                  totalSizeBytes, "NewDelivery");

                // The mail UUID written here is what IsSolrivikEmail and
                // GetMailUuidFromCustomHeader later look for.
                AddMailUuidCustomHeader(ApplicationUtils.GetUserAgentString(),
                                                  sentSolrivikMail.Uuid, sentSolrivikMail.SecurityLevel, serverURL, uploadedAttachments == null ? 0 : uploadedAttachments.Count,
                                                  totalSizeBytes, "NewDelivery");

                //force UTF-8 encoding. Because we are unsing html bodies, we don't have to support Unicode. But HTMLBody does not 
                //seem to implicitly switch the InternetCodepage to UTF-8 when using non-windows-1252 characters.
                MailItem.InternetCodepage = 65001;  //  Unicode (UTF-8)

                // Forced even when entryID already exists, so the rewritten body, the headers and
                // the codepage are written before validation and sending.
                Save(true);

                // True means a problem was found, and ValidateMessageAttachments has already shown
                // the mismatch error box.
                var attachmentsOurOfRange = ValidateMessageAttachments();
                // Sends only when the caller asked for it and no unexpected attachment remained.
                if (sendOutlookMailAtCompletion && !attachmentsOurOfRange)
                {
                    Send();
                }
                if (attachmentsOurOfRange)
                {
                    // On a problem, the mail is closed with a save prompt instead of being sent,
                    // leaving the decision to the user.
                    Close(OlInspectorClose.olPromptForSave);
                }
            }

            // Dispose runs whether or not sentSolrivikMail is null, and this wrapper must not be
            // used after it. thisAddIn is dereferenced below in every case, so callers have to
            // pass a non-null add-in.
            Dispose();

            //Only Wait if using a single window
            if (thisAddIn.IsSingleWindow)
            {
                // In single-window mode, this blocks until the outbox is empty, the user aborts,
                // or about 20 seconds pass. It receives the add-in, not this wrapper, because the
                // wrapper has already been disposed.
                WaitForMailSend(thisAddIn);
            }
        }

        /// <summary>
        /// Accepts an attachment if it is inline, or if its file name starts with an
        /// ATTACHMENT_NAMES entry and the remainder after that prefix contains a dot or digit. It
        /// stops at the first other attachment, logs it and shows the mismatch box. A null
        /// collection also counts as failure. Returns true on failure.
        /// </summary>
        public virtual bool ValidateMessageAttachments()
        {
            var customSecLevelHeader = GetSecurityLevelFromCustomHeader();
            int securityLevel = -1;
            var foundAnyUnexpectedAttachment = false;
            if (!string.IsNullOrWhiteSpace(customSecLevelHeader) && int.TryParse(customSecLevelHeader, out securityLevel))
            {
                securityLevel = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(securityLevel);
            }
            var attachments = Attachments;
            if (attachments != null)
            {
                foreach (Attachment attachment in attachments)
                {
                    var isAttachmentExpected = false;
                    // The name is copied before the attachment is released, so it can still be
                    // logged afterwards.
                    var attName = attachment.FileName;
                    // IsInlineAttachment also receives this wrapper. Inline attachments are
                    // accepted without any name check.
                    if (AttachmentUtils.IsInlineAttachment(attachment, this))
                    {
                        isAttachmentExpected = true;
                    }
                    else
                    {
                        foreach (var expected in ATTACHMENT_NAMES)
                        {
                            Match m = null;
                            // Names no longer than the prefix leave m null and fail for that
                            // prefix. For example, a file named exactly Binary_Envelope is
                            // rejected.
                            if (expected.Length < attName.Length)
                            {
                                // The pattern is unanchored, so any dot or digit anywhere in the
                                // remainder is enough. For example, Binary_Envelope.png leaves
                                // ".png", which matches on the dot, and Outlook-Icons-LEVEL3x
                                // passes on the 3.
                                m = Regex.Match(attName.Substring(expected.Length), "[\\.0-9]");
                            }

                            // StartsWith with a single string argument is case-sensitive and
                            // culture-sensitive.
                            if (attachment.FileName.StartsWith(expected) && m != null && m.Success)
                            {
                                isAttachmentExpected = true;
                                break;
                            }
                        }
                    }
                    // Released before the decision, so the attachment is freed on both the accept
                    // path and the break path.
                    OutlookUtils.SafelyReleaseObject(attachment);

                    if (!isAttachmentExpected)
                    {
                        logger.Error("Found an unexpected attachment: " + attName + "; message sending was interrupted.");
                        foundAnyUnexpectedAttachment = true;
                        // Only the first unexpected attachment is logged; the rest are not
                        // examined.
                        break;
                    }
                }

                // Runs after a normal loop end and after the break alike.
                OutlookUtils.SafelyReleaseObject(attachments);
            }
            else
            {
                logger.Error("Unable to access the attachments; message sending was interrupted.");
                // An unreadable collection blocks sending just like a wrong attachment.
                foundAnyUnexpectedAttachment = true;
            }

            if (foundAnyUnexpectedAttachment)
            {
                // The error box is shown here, so SendMail itself shows nothing extra before
                // closing.
                ShowAttachmentErrorMessage();
            }

            return foundAnyUnexpectedAttachment;
        }

        public virtual void ShowAttachmentErrorMessage()
        {
            MessageBoxUtils.ShowError(null, SOLRIVIKStrings.Error_AttachmentMismatch, SOLRIVIKStrings.Error_OutlookSendTitle, MessageBoxIcon.Error);
        }

        #region Private Methods

        /// <summary>
        /// Wait for the background mail sending to finish (or show error message after 20 seconds)
        /// </summary>
        void WaitForMailSend(ISolleVoAddIn thisAddIn)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // Each COM object along the chain is null-checked, and the wait is skipped
                // silently if the application, session or outbox is unavailable.
                Outlook.Application application = thisAddIn.GetApplication();
                if(application != null)
                {

                    Outlook.NameSpace nameSpace = application.Session;
                    if(nameSpace != null)
                    {
                        Outlook.MAPIFolder outBox = nameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox);
                        if (outBox != null)
                        {
                            // SendAndReceive(false) starts a send and receive without the progress
                            // dialog, so the loop below can watch the outbox drain.
                            nameSpace.SendAndReceive(false);
                            // The countdown falls by 100 after each 100 ms sleep, so 20000 allows
                            // at most 200 checks. That is about 20 seconds, plus the time each
                            // Items.Count call takes.
                            int countdown = 20000; //20 seconds of timeout

                            MailSendingDialog mailSendingDialog = new MailSendingDialog();
                            mailSendingDialog.Show();
                            // Ends when the outbox is empty, when the dialog reports an abort, or
                            // when the countdown reaches 0. Each pass updates the dialog with the
                            // current outbox count.
                            while (outBox.Items.Count > 0 && !mailSendingDialog.IsAborted && countdown > 0)
                            {
                                mailSendingDialog.UpdateNumberOfSendingMails(outBox.Items.Count);
                                System.Threading.Thread.Sleep(100);
                                countdown -= 100;
                            }
                            mailSendingDialog.Close();

                            // Only the timeout path shows an error message; an abort or an emptied
                            // outbox ends quietly.
                            if (countdown <= 0)
                            {
                                MessageBox.Show(SOLRIVIKStrings.BackgroundMailSendingTimeout, "Timeout", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            OutlookUtils.SafelyReleaseObject(outBox);
                        }

                        OutlookUtils.SafelyReleaseObject(nameSpace);

                    }

                }
            },
            "Error waiting for Mail Send", 100, 3);
        }

        #endregion

        public virtual string GetSolrivikMailUuidFromEmailBody()
        {
            // Parses the UUID from the raw HTML body read straight from the COM item, without the
            // RetryCOMAction wrapper that the HTMLBody property uses.
            return MailItemUtils.GetSOLRIVIKFileUuidFromHTML(MailItem.HTMLBody);
        }

        public virtual void AddAttachmentRemoveEventHandler(Outlook.ItemEvents_10_AttachmentRemoveEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // Every add and remove method builds a ComAwareEventInfo for the named event on
                // ItemEvents_10_Event and evaluates MailItem anew. To detach a handler, pass the
                // same delegate that was added.
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "AttachmentRemove");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting AttachmentRemove handler", 100, 3);
        }

        public virtual void RemoveAttachRemoveEventHandler(Outlook.ItemEvents_10_AttachmentRemoveEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "AttachmentRemove");
                //Remove an event handler safely.
                itemEvents.RemoveEventHandler(MailItem, handler);
            },
            "Error removing AttachmentRemove handler", 100, 3);
        }

        public virtual void AddSendEventHandler(Outlook.ItemEvents_10_SendEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Send");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting Send handler", 100, 3);
        }

        public virtual void AddReplyEventHandler(Outlook.ItemEvents_10_ReplyEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Reply");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting Reply handler", 100, 3);
        }

        public virtual void AddReplyAllEventHandler(Outlook.ItemEvents_10_ReplyAllEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "ReplyAll");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting ReplyAll handler", 100, 3);
        }

        public virtual void AddForwardEventHandler(Outlook.ItemEvents_10_ForwardEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Forward");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting Forward handler", 100, 3);
        }

        public virtual void RemoveSendEventHandler(Outlook.ItemEvents_10_SendEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // The Send, Reply, ReplyAll and Forward removers skip the call when the MailItem
                // cast yields null. None of the add methods check for null.
                if (MailItem != null)
                {
                    ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Send");
                    //Remove an event handler safely.
                    itemEvents.RemoveEventHandler(MailItem, handler);
                }
            },
            "Error removing Send handler", 100, 3);
        }

        public virtual void RemoveReplyEventHandler(Outlook.ItemEvents_10_ReplyEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem != null)
                {
                    ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Reply");
                    //Remove an event handler safely.
                    itemEvents.RemoveEventHandler(MailItem, handler);
                }
            },
            "Error removing Reply handler", 100, 3);
        }

        public virtual void RemoveReplyAllEventHandler(Outlook.ItemEvents_10_ReplyAllEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem != null)
                {
                    ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "ReplyAll");
                    //Remove an event handler safely.
                    itemEvents.RemoveEventHandler(MailItem, handler);
                }
            },
            "Error removing ReplyAll handler", 100, 3);
        }

        public virtual void RemoveForwardEventHandler(Outlook.ItemEvents_10_ForwardEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                if (MailItem != null)
                {
                    ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Forward");
                    //Remove an event handler safely.
                    itemEvents.RemoveEventHandler(MailItem, handler);
                }
            },
            "Error removing Forward handler", 100, 3);
        }

        public virtual void AddCloseEventHandler(Outlook.ItemEvents_10_CloseEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Close");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting Close Event Handler", 100, 3);
        }

        public virtual void RemoveCloseEventHandler(Outlook.ItemEvents_10_CloseEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Close");
                //Remove an event handler safely.
                itemEvents.RemoveEventHandler(MailItem, handler);
            },
            "Error removing Close event handler", 100, 3);
        }

        public virtual void AddOpenEventHandler(Outlook.ItemEvents_10_OpenEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Open");
                //Add an event handler safely.
                itemEvents.AddEventHandler(MailItem, handler);
            },
            "Error setting Open event handler", 100, 3);
        }

        public virtual void RemoveOpenEventHandler(Outlook.ItemEvents_10_OpenEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                ComAwareEventInfo itemEvents = new ComAwareEventInfo(typeof(ItemEvents_10_Event), "Open");
                //Remove an event handler safely.
                itemEvents.RemoveEventHandler(MailItem, handler);
            },
            "Error removing Open event handler", 100, 3);
        }

        public virtual void AddSolrivikComposeEndAndSignatureTags()
        {
            // The using block lets ExecutionTimeLogger time the tag insertion, and it finishes
            // when the call returns or throws.
            using (new ExecutionTimeLogger("","AddSolrivikComposeEndAndSignatureTags"))
            {
                MailItemUtils.AddSOLRIVIKComposeEndAndSignatureTags(MailItem);
            }

        }

        /// <summary>
        /// Builds the outgoing SolrivikMail model from the current item. The selected level is
        /// converted to the server scale, and every recipient is placed in BccRecipients.
        /// </summary>
        public virtual SolrivikMail GetSOLRIVIKMail(int securityLevel, int expirationDays, string solrivikUserEmail)
        {
            SolrivikMail sendingMail = new SolrivikMail();

            // This is the inverse of SOLRIVIKMailSecurityLevelToSelectedSecurityLevel, which
            // SendMail and ValidateMessageAttachments use.
            sendingMail.SecurityLevel = UnitConversionUtils.SelectedSecurityLevelToSOLRIVIKMailSecurityLevel(securityLevel);

            sendingMail.Subject = this.Subject;
            sendingMail.Body = this.GetMessageBodyText();

            sendingMail.From = solrivikUserEmail;

            // Positive days are converted to milliseconds; 0 or negative days are stored as 0.
            if (expirationDays > 0)
            {
                long expirationPeriodMiliseconds = UnitConversionUtils.DaysToMilliseconds(expirationDays);
                sendingMail.ExpirationPeriod = expirationPeriodMiliseconds;
            }
            else
            {
                sendingMail.ExpirationPeriod = 0;
            }

            // GetRecipients returns null after a resolution error it has already reported, so
            // BccRecipients can be null.
            sendingMail.BccRecipients = GetRecipients();

            return sendingMail;
        }

        public virtual string GetMessageBodyText()
        {
            // Prefers text taken from the HTML body and reads the plain-text Body only when that
            // result is null or empty.
            string body = GetMessageBodyFromHTML();
            if (String.IsNullOrEmpty(body))
            {
                body = GetMessageBodyFromPlainText();
            }

            return body;
        }

        public virtual string GetMessageBodyFromHTML()
        {
            return MailItemUtils.GetMessageBodyFromHTML(MailItem.HTMLBody);
        }

        /// <summary>
        /// Switches the item to HTML first, because the fallback edits HTMLBody as a string. The
        /// Word-editor insertion is tried first, and the string method runs only when it returns
        /// false.
        /// </summary>
        public virtual void AddLinkToMessageBody(OutlookWindowInspector inspector, string url, string linkText)
        {
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }

            //It crashes with a getting-a-strong-name-signed-assembly-out-of-GAC supportability 
            //error if just passing olInspector.WordEditor on to Hyperlinks.Add()
            //For some reason this is a workaround.
            //the fallback is the previous method of doing this via a String method

            if (!MailItemUtils.CreateLinkInBody(inspector, url, linkText))
            {
                logger.Error("failed to insert Submitbox link to message via WordEdit; using fallback.");
                // Reads the body through the HTMLBody property and writes the linked version back
                // as a full replacement.
                HTMLBody = MailItemUtils.CreateLinkInBody(HTMLBody, url, linkText);
            }
        }

        /// <summary>
        /// Switches to HTML, then inserts one editable download button, through the Word editor if
        /// the inspector shows WordMail, otherwise by editing the HTML string with the button at
        /// the top.
        /// </summary>
        public virtual void AddEditableDownloadButtonToMessageBody(OutlookWindowInspector inspector,
                                                        string linkText, string linkCaption, string textColorHex, string faceColorHex)
        {
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }

            // At most one download button is inserted. It carries the literal
            // SOLRIVIK_URL_PLACEHOLDER instead of a delivery URL, and the download URL is supplied
            // later through UpdateDownloadButtonInMessageBody.
            if (!MailItemUtils.IsDownloadButtonPresent(MailItem.HTMLBody))
            {
                // A null inspector, or one that is not a WordMail editor, goes straight to the
                // string fallback.
                if (inspector != null && inspector.IsWordMail())
                {
                    if (!MailItemUtils.CreateEditableDownloadButtonInBody(inspector, linkText, linkCaption, textColorHex, faceColorHex, "SOLRIVIK_URL_PLACEHOLDER"))
                    {
                        logger.Error("failed to insert DownloadButton to message via WordEdit; using fallback.");
                        HTMLBody = MailItemUtils.CreateEditableDownloadButtonInBody(MailItem.HTMLBody,
                                                                                    linkText, linkCaption, MailItemUtils.ButtonLocation.Top, textColorHex,
                                                                                    faceColorHex, true, "SOLRIVIK_URL_PLACEHOLDER");
                    }
                }
                else
                {
                    logger.Error("no inspector available or no WordMail found when adding DownloadButton, so using fallback.");
                    HTMLBody = MailItemUtils.CreateEditableDownloadButtonInBody(MailItem.HTMLBody,
                                                                                linkText, linkCaption, MailItemUtils.ButtonLocation.Top, textColorHex,
                                                                                faceColorHex, true, "SOLRIVIK_URL_PLACEHOLDER");
                }

            }
            else
            {
                logger.Debug("Download button already present, so not adding another one.");
            }

        }

        /// <summary>
        /// Does nothing unless the detail object reports attachments. The security icon is
        /// optional: if the file is missing or embedding throws, only a warning is logged and the
        /// table is still written without the icon CID.
        /// </summary>
        public virtual void AddAttachmentsTableInBody(AttachmentsDetail attachmentsDetail, int solrivikSecurityLevel)
        {
            if (attachmentsDetail != null && attachmentsDetail.HasAttachments)
            {
                try
                {
                    // CodeBase is URI-formatted, so its directory is passed through Uri, and
                    // LocalPath turns it into a file-system folder. Resources is looked up beside
                    // the running assembly.
                    string file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                    Uri uri = new Uri(file);

                    var path = uri.LocalPath + @"\Resources\" + RibbonUtils.GetImagePathForSecurityLevel(UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(solrivikSecurityLevel));
                    if (File.Exists(path))
                    {
                        // Embedded under the same ATTACHMENT_NAMES entry that
                        // ValidateMessageAttachments uses as an accepted name prefix.
                        MailItemUtils.EmbedImageInEmail(this, path, ATTACHMENT_NAMES[(int)ATTACHMENTS.SOLRIVIK_SECURITY_LEVEL_IMAGE_CID]);
                        attachmentsDetail.SetEmbeddedSecurityIconImageCid(ATTACHMENT_NAMES[(int)ATTACHMENTS.SOLRIVIK_SECURITY_LEVEL_IMAGE_CID]);
                    }
                }
                catch (System.Exception e)
                {
                    logger.Warn("Non-critical Error embedding Security Icon in Email: " + e.Message, e);
                }
                // Runs whether or not the icon was embedded. The attachments detail carries the
                // CID only when embedding succeeded.
                HTMLBody = MailItemUtils.AddAttachmentsTableInBody(MailItem.HTMLBody, attachmentsDetail);
            }
        }

        /// <summary>
        /// Unlike the download button, there is no presence check here, so each call can insert
        /// another submitbox button. The string fallback passes the URL placeholder.
        /// </summary>
        public virtual void AddEditableSubmitboxButtonToMessageBody(OutlookWindowInspector inspector,
                                                        string linkText, string linkCaption, string recipientEmail, string textColorHex, string faceColorHex)
        {
            if (BodyFormat != OlBodyFormat.olFormatHTML)
            {
                BodyFormat = OlBodyFormat.olFormatHTML;
            }

            if (inspector != null && inspector.IsWordMail())
            {
                if (!MailItemUtils.CreateEditableSubmitboxButtonInBody(inspector, linkText, linkCaption, recipientEmail, textColorHex, faceColorHex))
                {
                    logger.Error("failed to insert SubmitboxButton to message via WordEdit; using fallback.");
                    HTMLBody = MailItemUtils.CreateEditableSubmitboxButtonInBody(MailItem.HTMLBody,
                                                                                  linkText, linkCaption, recipientEmail, textColorHex,
                                                                                  faceColorHex, "SOLRIVIK_URL_PLACEHOLDER");
                }
            }
            else
            {
                logger.Error("no inspector available or no WordMail found when adding SubmitboxButton, so using fallback.");
                HTMLBody = MailItemUtils.CreateEditableSubmitboxButtonInBody(MailItem.HTMLBody,
                                                                             linkText, linkCaption, recipientEmail, textColorHex,
                                                                             faceColorHex, "SOLRIVIK_URL_PLACEHOLDER");
            }
        }

        /// <summary>
        /// Reads and writes HTMLBody directly on the COM item, without RetryCOMAction.
        /// </summary>
        public virtual void ReplaceContentWithPlainText(string replacementBodyText)
        {
            MailItem.HTMLBody = MailItemUtils.ReplaceBodyContentWithPlainText(MailItem.HTMLBody, replacementBodyText);
        }

        public virtual string GetAgentFromCustomHeader()
        {

            // Every Get...FromCustomHeader method reads its X-SOLRIVIK header first. When the
            // value is null, empty or whitespace, it falls back to the same key in the
            // download-button summary inside the HTML body.
            string agent = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-Agent");//get from S/MIME header
            logger.Debug("Got Custom Header: X-SOLRIVIK-Agent: " + agent);
            if (String.IsNullOrWhiteSpace(agent))
            {
                agent = GetAgentFromDownloadButtonSummary(); //get from Body / Inline HTML
            }
            return agent;
        }

        public virtual string GetMailUuidFromCustomHeader()
        {
            string mailUuid = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-MailUuid");//get from S/MIME header
            logger.Debug("Got Custom Header: X-SOLRIVIK-MailUuid: " + mailUuid);
            if (String.IsNullOrWhiteSpace(mailUuid))
            {
                mailUuid = GetMailUuidFromDownloadButtonSummary(); //get from Body / Inline HTML
            }
            return mailUuid;
        }

        public virtual string GetSecurityLevelFromCustomHeader()
        {
            string securityLevel = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-MailSecLevel");
            logger.Debug("Got Custom Header: X-SOLRIVIK-MailSecLevel: " + securityLevel);
            if (String.IsNullOrWhiteSpace(securityLevel))
            {
                securityLevel = GetSecurityLevelDownloadButtonSummary();
            }
            return securityLevel;
        }

        public virtual string GetBaseUrlFromCustomHeader()
        {
            string baseUrl = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-BaseUrl");
            logger.Debug("Got Custom Header: X-SOLRIVIK-BaseUrl: " + baseUrl);
            if (String.IsNullOrWhiteSpace(baseUrl))
            {
                baseUrl = GetBaseUrlFromDownloadButtonSummary();
            }
            return baseUrl;
        }

        public virtual string GetFileCountFromCustomHeader()
        {
            string fileCount = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-FileCount");
            logger.Debug("Got Custom Header: X-SOLRIVIK-FileCount: " + fileCount);
            if (String.IsNullOrWhiteSpace(fileCount))
            {
                fileCount = GetFileCountFromDownloadButtonSummary();
            }
            return fileCount;
        }

        public virtual string GetContentLengthFromCustomHeader()
        {
            string contentLength = MailItemUtils.GetCustomHeaderValue(this, "X-SOLRIVIK-ContentLength");
            logger.Debug("Got Custom Header: X-SOLRIVIK-ContentLength: " + contentLength);
            if (String.IsNullOrWhiteSpace(contentLength))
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
        /// Writes all seven X-SOLRIVIK headers, not only the UUID. Integers are written with
        /// ToString, so a 3-file, 1048576-byte mail gets "3" and "1048576".
        /// </summary>
        public virtual void AddMailUuidCustomHeader(string agent, string mailUuid, int securityLevel, string baseUrl, int fileCount, long contentLength, string notificationType)
        {
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-Agent", agent);
            logger.Debug("Added Custom Header: X-SOLRIVIK-Agent: " + agent);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-MailUuid", mailUuid);
            logger.Debug("Added Custom Header: X-SOLRIVIK-MailUuid: " + mailUuid);
            // The value written here is the SOLRIVIK security level, not the selected level.
            // ValidateMessageAttachments converts it back with
            // SOLRIVIKMailSecurityLevelToSelectedSecurityLevel when it reads the header.
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-MailSecLevel", securityLevel.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-MailSecLevel: " + securityLevel.ToString());
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-BaseUrl", baseUrl);
            logger.Debug("Added Custom Header: X-SOLRIVIK-BaseUrl: " + baseUrl);
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-FileCount", fileCount.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-FileCount: " + fileCount.ToString());
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-ContentLength", contentLength.ToString());
            logger.Debug("Added Custom Header: X-SOLRIVIK-ContentLength: " + contentLength.ToString());
            MailItemUtils.AddCustomHeader(this, "X-SOLRIVIK-Type", notificationType);
            logger.Debug("Added Custom Header: X-SOLRIVIK-Type: " + notificationType);
        }

        public virtual void AddHeadersToDownloadButtonSummary(string agent, string mailUuid, int securityLevel, string baseUrl, int fileCount, long contentLength, string notificationType)
        {
            // The summary carries the same seven values as the headers and is attached to the
            // download buttons in the body. The Get...DownloadButtonSummary methods read it back
            // by header name.
            string summary = MailItemUtils.CreateDownloadButtonSummary(agent, mailUuid, securityLevel, baseUrl, fileCount, contentLength, notificationType);
            logger.Debug("Created Download Button Summary: " + summary);
            MailItemUtils.AddSummaryToDownloadButtons(MailItem, summary);
        }

        public virtual string GetAgentFromDownloadButtonSummary()
        {
            // Agent and BaseUrl values are URL-decoded when read from the summary; UUID, level,
            // file count, length and type are returned as stored.
            string agent = WebUtility.UrlDecode(MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-Agent"));
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-Agent: " + agent);
            return agent;
        }

        public virtual string GetMailUuidFromDownloadButtonSummary()
        {
            string mailUuid = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-MailUuid");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-MailUuid: " + mailUuid);
            return mailUuid;
        }

        public virtual string GetSecurityLevelDownloadButtonSummary()
        {
            string securityLevel = MailItemUtils.GetDownloadButtonSummaryValue(HTMLBody, "X-SOLRIVIK-MailSecLevel");
            logger.Debug("Got Download Button Summary: X-SOLRIVIK-MailSecLevel: " + securityLevel);
            return securityLevel;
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

        public virtual void UpdateDownloadButtonInMessageBody(string downloadURL, string linkText, string linkCaption,
                                                              MailItemUtils.ButtonLocation buttonLocation, string textColorHex,
                                                              string faceColorHex)
        {
            // Sets the final URL, text and colours on the button that
            // AddEditableDownloadButtonToMessageBody inserted, as a full HTMLBody rewrite.
            HTMLBody = MailItemUtils.UpdateDownloadButtonInBody(HTMLBody, linkText, linkCaption, buttonLocation, textColorHex,
                                                                faceColorHex, downloadURL);
        }

        public virtual void UpdateSubmitboxButtonInMessageBody(string recipientEmail, string submitTicketURL)
        {
            HTMLBody = MailItemUtils.UpdateSubmitboxButtonInBody(HTMLBody, recipientEmail, submitTicketURL);
        }

        /// <summary>
        /// Replace the content of the Mail with a password layer protect message for security
        /// </summary>
        /// <param name="downloadURL">The download URL.</param>
        public virtual void ReplaceMessageBodyContent(string replacementText, string downloadURL)
        {
            // Stays empty when the envelope image file is missing. In that case nothing is
            // embedded, and the placeholder HTML is built without an image CID.
            string encryptedBmpcid = string.Empty;
            string file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            Uri uri = new Uri(file);
            // Looks for Binary_Envelope.png in Resources beside the assembly. The attachment name
            // without ".png" becomes the CID.
            var path = uri.LocalPath + @"\Resources\" + ATTACHMENT_NAMES[(int)ATTACHMENTS.BINARY_ENVELOPE] + ".png";
            if (File.Exists(path))
            {
                encryptedBmpcid = ATTACHMENT_NAMES[(int)ATTACHMENTS.BINARY_ENVELOPE];
                MailItemUtils.EmbedImageInEmail(this, path, encryptedBmpcid);
            }
            

             // The current HTMLBody is passed in, and the result replaces the whole body.
             HTMLBody = MailItemUtils.GetEncryptedMailPlaceHolderHTML(replacementText, encryptedBmpcid, downloadURL, HTMLBody);

        }

        /// <summary>
        /// Prepares the plain Body text, with ignoreFollowingHyperlinks false, then rewrites each
        /// HYPERLINK marker with ReplaceHyperlinkMatch. The using block times the work.
        /// </summary>
        public virtual string GetMessageBodyFromPlainText()
        {
            using (new ExecutionTimeLogger("","GetMessageBodyFromPlainText"))
            {
                bool ignoreFollowingHyperlinks = false;
                string bodyText = MailItemUtils.PreparePlainText(Body, ignoreFollowingHyperlinks);
                MatchEvaluator evaluator = new MatchEvaluator(MailItemUtils.ReplaceHyperlinkMatch);
                // Group 1 is the quoted target, up to the first closing quote on the same line;
                // group 2 is the run of non-space, non-newline characters right after it. For
                // example, HYPERLINK "target"label gives target and label.
                return Regex.Replace(bodyText, "HYPERLINK \"([^\n]*?)\"([^ \n]*)", evaluator, RegexOptions.Multiline);

            }
        }

        /// <summary>
        /// Sums only the non-inline attachments, measuring each with GetAttachmentSizeBytes and the
        /// given temporary path. It reads Attachments on the COM item directly and is not virtual.
        /// The result is 0 when the collection is null or has no non-inline items.
        /// </summary>
        public double GetTotalAttachmentFileSizesMB(string temporaryAttachmentPath)
        {
            long totalSizeBytes = 0;
            Attachments attachmentsOriginal = this.MailItem.Attachments;
            if (attachmentsOriginal != null)
            {

                var attachments = AttachmentUtils.GetNonInLineAttachments(attachmentsOriginal, this);

                if (attachments != null && attachments.Length > 0)
                {
                    for (int i = 0; i < attachments.Length; i++)
                    {
                        var attachment = attachments[i];
                        totalSizeBytes += AttachmentUtils.GetAttachmentSizeBytes(attachment, temporaryAttachmentPath);
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }

                OutlookUtils.SafelyReleaseObject(attachmentsOriginal);

            }
            // 1048576 is 1024 × 1024. For example, files of 1048576 and 524288 bytes total 1572864
            // bytes, which gives 1.5.
            double sizeMB = ((double)totalSizeBytes) / 1048576;
            return sizeMB;
        }

        /// <summary>
        /// Converts Outlook-embedded items into SOLRIVIK attachments before listing, so the
        /// returned non-inline list reflects the converted collection. The Attachment objects are
        /// returned unreleased. The result is null when the collection cannot be read.
        /// </summary>
        public virtual Attachment[] GetAttachments(int selectedSecurityLevel)
        {
            Attachment[] eligibleNonInlineAttachments = null;

            Attachments items = Attachments;

            if (items != null)
            {
                AttachmentUtils.ConvertOlEmbeddedAttachmentsToSOLRIVIKAttachments(items, this);
                // Inline images are converted only at STRICTLY_CONFIDENTIAL.
                if (selectedSecurityLevel == (int)SelectedSecurityLevel.STRICTLY_CONFIDENTIAL)
                {
                    AttachmentUtils.ConvertInLineImagesToSOLRIVIKAttachments(items, this);
                }
                eligibleNonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(items, this);
                OutlookUtils.SafelyReleaseObject(items);
            }

            return eligibleNonInlineAttachments;
        }

        /// <summary>
        /// Returns the resolved recipient addresses. On ArgumentException or MemberAccessException,
        /// a localized message box is shown and null is returned. Other exceptions propagate.
        /// </summary>
        public virtual string[] GetRecipients()
        {
            string[] recipients = null;
            try
            {
                // Any exception from GetMailRecipientList leaves recipients null, since the
                // assignment never completes.
                recipients = MailItemUtils.GetMailRecipientList(this).ToArray();
            }
            catch (ArgumentException argEx)
            {
                MessageBoxUtils.Show((Outlook.Application)null, String.Format(SOLRIVIKStrings.Error_Failed_Resolving_Recipient, Environment.NewLine, argEx.Message),
                    SOLRIVIKStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (MemberAccessException invalidDL)
            {
                MessageBoxUtils.Show((Outlook.Application)null, String.Format(SOLRIVIKStrings.Error_CannotResolveDistributionList, invalidDL.Message), SOLRIVIKStrings.ErrorCaption,
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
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

        /// <summary>
        /// ResolveAll returns true only if every recipient resolved. The collection is released
        /// before the result is returned.
        /// </summary>
        public virtual bool ResolveAllRecipients()
        {
            var recipients = Recipients;
            var allResolved = recipients.ResolveAll();
            OutlookUtils.SafelyReleaseObject(recipients);
            return allResolved;
        }

        /// <summary>
        /// Removes each non-inline attachment from the collection by its Index property, then
        /// releases it. Inline attachments stay.
        /// </summary>
        public virtual void RemoveAttachments()
        {
            var attachments = Attachments;

            if (attachments != null)
            {
                var eligibleAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);

                if (eligibleAttachments != null && eligibleAttachments.Length > 0)
                {
                    for (int i = 0; i < eligibleAttachments.Length; i++)
                    {
                        var attachment = eligibleAttachments[i];
                        // Removal goes through the static helper, so each Remove call runs inside
                        // RetryCOMAction with its index in the error text.
                        RemoveAttachment(attachments, attachment.Index);
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }

                OutlookUtils.SafelyReleaseObject(attachments);

            }
        }

        /// <summary>
        /// Each pair is (display name, file path). Files whose display name matches an existing
        /// user attachment are skipped. Errors are logged and not thrown.
        /// </summary>
        public virtual void AddAttachments(List<KeyValuePair<string, string>> filesToAttach)
        {

            try
            {
                if (filesToAttach != null && filesToAttach.Count > 0)
                {

                    var attachments = Attachments;
                    var existingAttachmentFileNames = new List<string>();
                    var eligibleNonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);

                    if (eligibleNonInlineAttachments != null && eligibleNonInlineAttachments.Length > 0)
                    {
                        for (int i = 0; i < eligibleNonInlineAttachments.Length; i++)
                        {
                            var attachment = eligibleNonInlineAttachments[i];
                            //Because mail items have been displayed by the user they are normal mails 
                            //that CANNOT be SOLRIVIK Attachments, but some user specific external attachments. 
                            if (!AttachmentUtils.IsSolrivikTempFile(attachment.FileName))
                            {
                                // Only names of non-temp attachments are collected, so an existing
                                // SOLRIVIK temp file never blocks a new file with the same display
                                // name.
                                existingAttachmentFileNames.Add(attachment.DisplayName);
                            }
                            OutlookUtils.SafelyReleaseObject(attachment);
                        }
                    }

                    OutlookUtils.SafelyReleaseObject(attachments);

                    foreach (var pair in filesToAttach)
                    {
                        // AddAttachment also saves after each successful attach.
                        AddAttachment(existingAttachmentFileNames, pair.Key, pair.Value);
                    }

                    // One more forced save follows the loop, whether or not anything was attached.
                    Save(true);

                }
            }
            catch (System.Exception e)
            {
                logger.Error("Error attaching files: " + e.Message, e);
            }
        }

        /// <summary>
        /// Both strings must be non-blank. Duplicates are judged by display name only, and a null
        /// list disables the check. For example, with the list ["report.pdf"], ("report.pdf", any
        /// path) is skipped and logged.
        /// </summary>
        public virtual void AddAttachment(List<string> existingAttachmentFileNames, string displayName, string filePath)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath)
                    && !string.IsNullOrWhiteSpace(displayName))
                {
                    // An exact, case-sensitive match by List.Contains decides the skip.
                    if (existingAttachmentFileNames == null
                        || !existingAttachmentFileNames.Contains(displayName))
                    {
                        if (AttachmentUtils.AttachFile(this, displayName, filePath))
                        {
                            logger.Debug("File " + filePath + " has been attached with Display Name: " + displayName);
                            Save(true);
                        }
                    }
                    else
                    {
                        logger.Debug("File " + filePath + " has already been attached with Display Name: " + displayName + "!");
                    }
                }
            }
            catch (System.Exception e)
            {
                logger.Error("Error attaching files: " + e.Message, e);
            }
        }

        /// <summary>
        /// Remove this email's attachments
        /// </summary>
        public virtual void RemoveSOLRIVIKAttachments()
        {
            // Only non-inline attachments whose FileName IsSolrivikTempFile recognises are
            // removed; the user's own files stay.
            var attachments = Attachments;

            if (attachments != null)
            {
                var eligibleNonInlineAttachments = AttachmentUtils.GetNonInLineAttachments(attachments, this);

                if (eligibleNonInlineAttachments != null && eligibleNonInlineAttachments.Length > 0)
                {
                    for (int i = 0; i < eligibleNonInlineAttachments.Length; i++)
                    {
                        var attachment = eligibleNonInlineAttachments[i];
                        // Every listed attachment is released, whether or not it was removed.
                        if (AttachmentUtils.IsSolrivikTempFile(attachment.FileName))
                        {
                            RemoveAttachment(attachments, attachment.Index);
                        }
                        OutlookUtils.SafelyReleaseObject(attachment);
                    }
                }

                OutlookUtils.SafelyReleaseObject(attachments);

            }
        }

        /// <summary>
        /// Static helper that removes by position within the given collection. The error message
        /// includes the index for logging.
        /// </summary>
        private static void RemoveAttachment(Attachments attachments, int index)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                attachments.Remove(index);
            },
            "Error Removing Attachment idx " + index, 100, 3);
        }

        /// <summary>
        /// Returns null when the MailItem cast yields null; otherwise returns the unresolved
        /// submitbox recipients parsed from the HTML body.
        /// </summary>
        public virtual List<string> GetUnResolvedSubmitboxRecipients()
        {
            List<string> unresolvedRecipients = null;
            if (MailItem != null)
            {
                unresolvedRecipients = MailItemUtils.GetUnResolvedSubmitboxRecipientsInBody(MailItem.HTMLBody);
            }
            return unresolvedRecipients;
        }

        #endregion


        /// <summary>
        /// Copies the EntryID into the shared entryID field. Save calls this only after a real
        /// MailItem.Save, which is when a new item gets its ID in the store.
        /// </summary>
        private void RefreshData()
        {
            if(MailItem != null)
            {
                ExecutionUtils.RetryCOMAction(() =>
                {
                    entryID = MailItem.EntryID;
                },
                "Error Refreshing Entry ID", 100, 3);
            }
        }

        /// <summary>
        /// Indexed by the ATTACHMENTS enum, so the enum values must match this array's order. The
        /// entries serve as embedded-image names and CIDs, and as the accepted name prefixes in
        /// ValidateMessageAttachments.
        /// </summary>
        private static readonly string[] ATTACHMENT_NAMES = new string[] { "Binary_Envelope", "Outlook-Icons-LEVEL" };

        /// <summary>
        /// The values are array indexes into ATTACHMENT_NAMES: 0 selects the envelope image, 1 the
        /// security-level icon.
        /// </summary>
        private enum ATTACHMENTS
        {
            BINARY_ENVELOPE = 0,
            SOLRIVIK_SECURITY_LEVEL_IMAGE_CID = 1
        }

    }
}
