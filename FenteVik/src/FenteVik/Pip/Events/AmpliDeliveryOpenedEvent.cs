/*
 * Defines the "Delivery Opened" analytics event. Its properties hold the attachment types, the
 * delivery id, the expired and owner flags, the attachment count, the given Outlook location
 * string and the security level rendered as "level" followed by the number.
 */
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    class AmpliDeliveryOpenedEvent : AmpliOtlEvent
    {
        public AmpliDeliveryOpenedEvent(List<string> attachmentTypes, string deliveryId, bool isExpired,
            bool isOwner, int numberOfAttachments, string location, int securityLevel) : base("Delivery Opened")
        {
            SetEventProperties(new Dictionary<string, object>
            {
                { "attachment_types", attachmentTypes },
                { "delivery_id", deliveryId },
                { "is_expired", isExpired },
                { "is_owner", isOwner },
                { "number_of_attachments", numberOfAttachments },
                { "outlook_location", location },
                { "security_level", TranslateLevel(securityLevel) }
            });
        }
    }
}
