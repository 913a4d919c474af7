/*
 * Defines the "Delivery Attachments Downloaded" analytics event. Its properties hold the
 * attachment types, delivery id, owner flag and count, the size in kilobytes rounded up (1500
 * bytes becomes 2), and the security level as text such as "level2".
 */
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    class AmpliDeliveryAttachmentsDownloadedEvent : AmpliOtlEvent
    {
        public AmpliDeliveryAttachmentsDownloadedEvent(List<string> attachmentTypes, string deliveryId,
            bool isOwner, int numberOfAttachments, int securityLevel, long attachmentSize) : base("Delivery Attachments Downloaded")
        {
            SetEventProperties(new Dictionary<string, object>
            {
                { "attachment_types", attachmentTypes },
                { "delivery_id", deliveryId },
                { "is_owner", isOwner },
                { "number_of_attachments", numberOfAttachments },
                { "attachment_size", TranslateSize(attachmentSize) },
                { "security_level", TranslateLevel(securityLevel) }
            });
        }
    }
}
