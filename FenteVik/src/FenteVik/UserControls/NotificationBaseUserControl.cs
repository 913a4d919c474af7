/*
 * Base control for notification views: it holds a controller and a notification for subclasses to
 * use, and a write-only Heading that is cut to fit before it is shown in lblHeading.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class NotificationBaseUserControl : UserControl
    {
        protected const int MAX_HEADING_CHAR_LENGTH = 30;
        protected NotificationsController notificationsController;
        protected SolrivikNotification notification;
        public string Heading { set {
                if(!string.IsNullOrWhiteSpace(value) && value.Length > MAX_HEADING_CHAR_LENGTH)
                {
                    // A 45-character heading becomes its first 27 characters plus "...", which is
                    // exactly 30; null, whitespace or shorter text passes through unchanged.
                    value = value.Substring(0, MAX_HEADING_CHAR_LENGTH - 3) + "...";
                }
                this.lblHeading.Text = value;
        } }
        public NotificationBaseUserControl()
        {
            InitializeComponent();
        }
    }
}
