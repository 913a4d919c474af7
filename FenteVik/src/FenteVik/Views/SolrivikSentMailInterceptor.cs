/*
 * Wraps an Outlook mail item that may carry delivery headers. On construction it attaches reply,
 * reply-all and forward handlers, which record the matching email type on the mail item, and
 * RemoveHandlers detaches them. Read-only properties take the security level, file count and
 * content length from the mail's custom headers and fall back to fixed defaults when a header is
 * missing or invalid. DecryptMail passes delivery data and files to the mail item.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;
using Microsoft.Office.Interop.Outlook;
using System;
using Exception = System.Exception;

namespace FenteVik.Views
{
    public class SolrivikSentMailInterceptor : SolrivikMailInterceptor
    {
        private SOLRIVIKSentMailMessageRibbon ribbon;

        public SolrivikSentMailInterceptor() 
        {
        }

        public SolrivikSentMailInterceptor(WellaVia.Outlook.Inspector inspector, OutlookMailItem mail) : base(inspector, mail)
        {
            mailItem.AddReplyEventHandler(ItemReplyEventHandler);
            mailItem.AddReplyAllEventHandler(ItemReplyAllEventHandler);
            mailItem.AddForwardEventHandler(ItemForwardEventHandler);
        }

        protected override void RemoveHandlers()
        {
            if (mailItem != null)
            {
                mailItem.RemoveReplyEventHandler(ItemReplyEventHandler);
                mailItem.RemoveReplyAllEventHandler(ItemReplyAllEventHandler);
                mailItem.RemoveForwardEventHandler(ItemForwardEventHandler);
            }
            base.RemoveHandlers();
        }

        ~SolrivikSentMailInterceptor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns -1 when there is no mail or the header is missing or not an integer. Otherwise
        /// the header value is mapped through UnitConversionUtils.
        /// </summary>
        public virtual int SecurityLevel
        {
            get
            {
                int securityLevel = -1;
                int parsedLevel;
                if (mailItem != null && int.TryParse(mailItem.GetSecurityLevelFromCustomHeader(), out parsedLevel))
                {
                    securityLevel = FenteVik.Utils.UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(parsedLevel);
                }
                return securityLevel;
            }
        }

        /// <summary>
        /// Returns 0 when there is no mail or the header is blank. TryParse also leaves 0 when the
        /// header is not a number.
        /// </summary>
        public virtual int FileCount
        {
            get
            {
                int filesCount = 0;
                if (mailItem != null)
                {
                    var value = mailItem.GetFileCountFromCustomHeader();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        int.TryParse(value, out filesCount);
                    }
                }
                return filesCount;
            }
        }

        /// <summary>
        /// Follows the FileCount rules, but as a long number of bytes.
        /// </summary>
        public virtual long ContentLengthBytes
        {
            get
            {
                long contentLengthBytes = 0;
                if (mailItem != null)
                {
                    var value = mailItem.GetContentLengthFromCustomHeader();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        long.TryParse(value, out contentLengthBytes);
                    }
                }
                return contentLengthBytes;
            }
        }

        public virtual bool IsSOLRIVIKEmail
        {
            get
            {
                return mailItem != null && mailItem.IsSolrivikEmail;
            }
        }

        public virtual SOLRIVIKSentMailMessageRibbon Ribbon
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
        /// Records the email type through the MailItem property and leaves cancel unchanged, so the
        /// reply proceeds. The reply-all and forward handlers below work the same way.
        /// </summary>
        private void ItemReplyEventHandler(Object response, ref Boolean cancel)
        {
            MailItem.EmailType = AmpliDeliverySentEvent.EMAIL_TYPE_REPLY;
        }

        private void ItemReplyAllEventHandler(Object response, ref Boolean cancel)
        {
            MailItem.EmailType = AmpliDeliverySentEvent.EMAIL_TYPE_REPLY_ALL;
        }

        private void ItemForwardEventHandler(object forward, ref Boolean cancel)
        {
            MailItem.EmailType = AmpliDeliverySentEvent.EMAIL_TYPE_FORWARD;
        }

        /// <summary>
        /// Does nothing unless both the delivery data and the mail item are present. attachments is
        /// passed through unchecked.
        /// </summary>
        public virtual void DecryptMail(SolrivikMail solrivikMail, SolrivikFile[] attachments)
        {
            if (solrivikMail != null && mailItem != null)
            {
                mailItem.DecryptMail(solrivikMail, attachments);
            }
        }
    }
}
