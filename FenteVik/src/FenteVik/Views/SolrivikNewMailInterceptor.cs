/*
 * Wraps a mail that is being composed in Outlook, attaching handlers for the item's send, close
 * and attachment-remove events on construction. The security level, expiration and link language
 * come from the attached ribbon, or from application settings when no ribbon is set. The class
 * also inserts submitbox links and editable buttons into the body. On send, it hands the ribbon's
 * collected analytics events to the primary user account and passes the mail to
 * SendEmailController. SendMail detaches the handlers, has the mail item send, and disposes the
 * interceptor.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenteVik.Views
{
    public class SolrivikNewMailInterceptor : SolrivikMailInterceptor
    {
        /// <summary>
        /// Assigned from outside through Ribbon and may be null. When it is null, the Selected
        /// properties fall back to settings.
        /// </summary>
        private SOLRIVIKNewMailMessageRibbon ribbon;

        public SolrivikNewMailInterceptor()
        {
        }

        /// <summary>
        /// Each handler added here must also be removed in RemoveHandlers, or the mail item keeps a
        /// reference to this object.
        /// </summary>
        public SolrivikNewMailInterceptor(WellaVia.Outlook.Inspector inspector, OutlookMailItem mail) : base(inspector, mail)
        {
            mailItem.AddSendEventHandler(ItemSendEventHandler);
            mailItem.AddCloseEventHandler(ItemCloseEventHandler);
            mailItem.AddAttachmentRemoveEventHandler(SOLRIVIKMailInterceptor_AttachmentRemove);
        }

        /// <summary>
        /// Checks for a null mailItem, and base cleanup runs either way.
        /// </summary>
        protected override void RemoveHandlers()
        {
            if (mailItem != null)
            {
                mailItem.RemoveSendEventHandler(ItemSendEventHandler);
                mailItem.RemoveCloseEventHandler(ItemCloseEventHandler);
                mailItem.RemoveAttachRemoveEventHandler(SOLRIVIKMailInterceptor_AttachmentRemove);
            }
            base.RemoveHandlers();
        }

        ~SolrivikNewMailInterceptor()
        {
            Dispose(false);
        }

        public virtual SOLRIVIKNewMailMessageRibbon Ribbon
        {
            get
            {
                return ribbon;
            }
            set
            {
                ribbon = value;
            }
        }

        /// <summary>
        /// Read on send by ItemSendEventHandler, together with SelectedExpiration and
        /// SelectedLinkLanguage.
        /// </summary>
        public virtual int SelectedSecurityLevel
        {
            get
            {
                if (ribbon != null)
                {
                    return ribbon.SelectedSecurityLevel;
                }
                else
                {
                    return ApplicationSettings.Default.SettingsSecurityLevel;
                }
            }
        }

        public virtual int SelectedExpiration
        {
            get
            {
                if (ribbon != null)
                {
                    return ribbon.SelectedExpiration;
                }
                else
                {
                    return ApplicationSettings.Default.ExpirationDefault;
                }
            }
        }

        public virtual string SelectedLinkLanguage
        {
            get
            {
                if (ribbon != null)
                {
                    return ribbon.SelectedLinkLanguage;
                }
                else
                {
                    return ApplicationSettings.Default.SelectedLanguage;
                }
            }
        }

        /// <summary>
        /// Moves the ribbon's static list of collected events to the primary account and gives the
        /// ribbon a fresh list, so each batch is handed over once. cancel is passed by reference to
        /// SendSolrivikDelivery, which can set it to stop Outlook's own send.
        /// </summary>
        private void ItemSendEventHandler(ref Boolean cancel)
        {
            SessionController.PrimarySolrivikUserAccount.AmpliEvents = SOLRIVIKNewMailMessageRibbon.AmpliEvents;
            SOLRIVIKNewMailMessageRibbon.AmpliEvents = new List<Pip.Events.AmpliEvent>();

            mailItem.DefaultSendButtonPressed = true;

            SendEmailController.Instance.SendSolrivikDelivery(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount,
                this, mailItem, false, SelectedSecurityLevel, SelectedExpiration, SelectedLinkLanguage, win32WindowHndl, ref cancel);
        }

        private void ItemCloseEventHandler(ref Boolean cancel)
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void SOLRIVIKMailInterceptor_AttachmentRemove(Microsoft.Office.Interop.Outlook.Attachment attach)
        {
        }

        /// <summary>
        /// Does nothing unless there is a mail, a submitbox and a non-blank box name. The URL is
        /// built from the account's server and the box name, with the box's random part passed only
        /// when RandomizeSubmitboxUrl is on and an empty string otherwise. The URL serves as both
        /// the link text and the target.
        /// </summary>
        public virtual void AddSubmitboxLinkToMail(SolrivikSubmitbox solrivikSubmitbox)
        {
            if (mailItem != null && solrivikSubmitbox != null && !string.IsNullOrWhiteSpace(solrivikSubmitbox.Name))
            {
                String submitboxUrl = MailItemUtils.GetSubmitboxUrl(SessionController.PrimarySolrivikUserAccount.Server, solrivikSubmitbox.Name, ApplicationSettings.Default.RandomizeSubmitboxUrl ? solrivikSubmitbox.RandomUrlPart : string.Empty);
                mailItem.AddLinkToMessageBody(inspector, submitboxUrl, submitboxUrl);
            }
        }

        /// <summary>
        /// Reads ribbon directly rather than through the Selected properties, so it needs a ribbon
        /// to be set. GetLinkText fills the text and caption through ref from the language, the
        /// level and whether the mail has attachments.
        /// </summary>
        public virtual void AddEditableDownloadButtonToMail()
        {
            if (mailItem != null)
            {
                string linkText = "";
                string linkCaption = "";
                MailItemUtils.GetLinkText(ribbon.SelectedLinkLanguage, ribbon.SelectedSecurityLevel, mailItem.HasAttachments(), ref linkText, ref linkCaption);
                mailItem.AddEditableDownloadButtonToMessageBody(inspector, linkText, linkCaption, "#ffffff", ApplicationSettings.Default.CsscolorThemeColorHex);
            }
        }

        /// <summary>
        /// Skips blank recipient addresses. Like the download button, it takes the language
        /// directly from ribbon.
        /// </summary>
        public virtual void AddEditableSubmitboxButtonToMail(string recipientEmail)
        {
            if (mailItem != null && !string.IsNullOrWhiteSpace(recipientEmail))
            {
                string linkText = "";
                string linkCaption = "";
                MailItemUtils.GetSubmitboxText(ribbon.SelectedLinkLanguage, recipientEmail, ref linkText, ref linkCaption);
                mailItem.AddEditableSubmitboxButtonToMessageBody(inspector, linkText, linkCaption, recipientEmail, "#ffffff", ApplicationSettings.Default.CsscolorThemeColorHex);
            }
        }

        /// <summary>
        /// Handlers are detached before the mail item sends, so this interceptor's handlers are no
        /// longer attached during the send. Dispose runs even when the mail item or the delivery
        /// data is null and nothing is sent.
        /// </summary>
        public virtual void SendMail(ISolleVoAddIn thisAddIn, SolrivikMail sentSolrivikMail, List<KeyValuePair<String, long>> uploadedAttachmentPaths, Boolean sendOutlookMailAtCompletion, String serverURL, string selectedLinkLanguage)
        {
            if (mailItem != null && sentSolrivikMail != null)
            {
                RemoveHandlers();
                mailItem.SendMail(thisAddIn, sentSolrivikMail, uploadedAttachmentPaths, sendOutlookMailAtCompletion, serverURL, selectedLinkLanguage);
            }
            Dispose();
        }
    }
}
