/*
 * Models one notification entry. The constructor stamps it with the local creation time and a new
 * Guid, and derives its heading from the type.
 */
using System;
using FenteVik.Utils;

namespace FenteVik.Models
{
    public class SolrivikNotification
    {
        #region Enums
        public enum NotificationType
        {
            SecuPassMissing, Download, PendingMailsToRelease, PendingTfaEntries, Error, Other
        }
        public enum Priority
        {
            Unknown, None, Low, High
        }
        #endregion

        #region Properties

        public string Heading { get; set; }
        public NotificationType Type { get; set; }
        /// <summary>
        /// Named in lowercase; the constructor uses this.priority to tell it apart from the
        /// parameter of the same name.
        /// </summary>
        public Priority priority { get; set; }
        public Guid Id { get; set; }
        public DateTime Time { get; set; }
        #endregion

        #region Methods
        public SolrivikNotification(NotificationType notificationType, Priority priority)
        {
            Type = notificationType;
            this.priority = priority;
            // The heading is fixed at construction, so changing Type or the UI culture later does
            // not update it.
            Heading = TypeToHeading(notificationType);
            Time = DateTime.Now;
            // A random Guid per instance, so two notifications with identical content still have
            // distinct Ids.
            Id = Guid.NewGuid();
        }

        protected string TypeToHeading(NotificationType type)
        {
            string heading = "Unknown";
            switch (type)
            {
                case NotificationType.SecuPassMissing:
                    heading = "SecuPass";
                    break;
                case NotificationType.Download:
                    heading = "Download";
                    break;
                case NotificationType.PendingMailsToRelease:
                    // The only localized heading, read from SOLRIVIKStrings in whatever culture is
                    // active at construction.
                    heading = SOLRIVIKStrings.Notification_HeadingUnreleasedMails;
                    break;
                case NotificationType.PendingTfaEntries:
                    heading = "Tfa";
                    break;
                case NotificationType.Error:
                    heading = "Error";
                    break;
                // Other, and any value outside the enum, keep the heading "Unknown".
                default:
                    break;
            }
            return heading;
        }
        #endregion
    }
}
