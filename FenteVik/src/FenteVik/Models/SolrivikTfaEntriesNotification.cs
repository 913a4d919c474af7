/*
 * Builds a notification of the PendingTfaEntries type that carries the users it concerns, and
 * passes the given priority to the base.
 */
using QuadaRio.Models.DataTypes;

namespace FenteVik.Models
{
    public class SolrivikTfaEntriesNotification : SolrivikNotification
    {
        public SolrivikUser[] TfaRecipients { get; set; }

        public SolrivikTfaEntriesNotification(SolrivikUser[] tfaRecipients, Priority priority) : base(NotificationType.PendingTfaEntries, priority)
        {
            TfaRecipients = tfaRecipients;
        }
    }
}
