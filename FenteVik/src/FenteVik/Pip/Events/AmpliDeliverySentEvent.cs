/*
 * Defines the "Delivery Sent" analytics event, which describes how a mail was composed and sent.
 * It records the email type, the send method, the counts of submitbox and download buttons,
 * attachment details, the recipient count and the delivery id. Size is reported in kilobytes
 * rounded up, and the level as a "level" string.
 */
using FenteVik.Helper;
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    public class AmpliDeliverySentEvent : AmpliOtlEvent
    {
        /// <summary>
        /// Values for outlook_email_type. SolrivikSentMailInterceptor records the reply, reply-all
        /// and forward values on the mail item.
        /// </summary>
        public static readonly string EMAIL_TYPE_NEW = "new";
        public static readonly string EMAIL_TYPE_REPLY = "reply";
        public static readonly string EMAIL_TYPE_REPLY_ALL = "reply-all";
        public static readonly string EMAIL_TYPE_FORWARD = "forward";

        /// <summary>
        /// Values for outlook_send_method.
        /// </summary>
        public static readonly string SEND_METHOD_SOLRIVIK = "solrivik";
        public static readonly string SEND_METHOD_SEND = "send";

        public AmpliDeliverySentEvent(string emailType, string sendMethod, int submitboxButtonCount, int downloadButtonCount,
            int numberOfAttachments, List<string> attachmentTypes, int securityLevel, int numberOfRecipients,
            long attachmentSize, string deliveryId) : base("Delivery Sent")
        {
            new DefaultSettingsProvider();
            SetEventProperties(new Dictionary<string, object>
            {
                { "outlook_email_type", emailType },
                { "outlook_send_method", sendMethod },
                { "outlook_submitbox_button_count", submitboxButtonCount},
                { "outlook_download_button_count", downloadButtonCount},
                { "number_of_attachments", numberOfAttachments },
                { "attachment_types", attachmentTypes },
                { "security_level", TranslateLevel(securityLevel) },
                { "number_of_recipients", numberOfRecipients },
                { "attachment_size", TranslateSize(attachmentSize) },
                { "delivery_id", deliveryId },
                { "isPasswordProtected", false}
            });
        }
    }
}
