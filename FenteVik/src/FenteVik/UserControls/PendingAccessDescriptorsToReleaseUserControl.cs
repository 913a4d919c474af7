using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// This is a pending access descriptors to release notification
    /// </summary>
    public partial class PendingAccessDescriptorsToReleaseUserControl : NotificationBaseUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PendingAccessDescriptorsToReleaseUserControl" /> class.
        /// </summary>
        /// <param name="notificationsController">The <see cref="NotificationsController"/>.</param>
        /// <param name="notification">The <see cref="SolrivikNotification"/>.</param>
        public PendingAccessDescriptorsToReleaseUserControl(NotificationsController notificationsController, SolrivikNotification notification)
        {
            // Must come before the fields and labels below are set.
            InitializeComponent();

            // btnOK_Click needs the controller; with null, clicks do nothing.
            this.notificationsController = notificationsController;
            this.notification = notification;

            //Set heading
            Heading = SOLRIVIKStrings.Notification_PendingMailsToReleaseTitle;

            //Set text on Label.
            lblText.Text = SOLRIVIKStrings.Notification_PendingMailsToReleaseText;

            // Date in local time
            lblDate.Text = DateTime.Now.ToString("dd. MMMM, HH:mm");

            // Uses the configured theme colour instead of the designer's empty colour.
            btnOK.Color = ColorTranslator.FromHtml(ApplicationSettings.Default.CsscolorThemeColorHex);
        }

        /// <summary>
        /// Callback function fired when the OK button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (notificationsController != null)
            {
                SolrivikClientResult result = AccessController.Instance.ReleasePendingAccessDescriptors(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, this);
                // On a null or failed result the notification stays, so the user can try again.
                if (result != null && result.Passed == true)
                {
                    //Hide from view
                    notificationsController.RemoveNotification(Globals.ThisAddIn, notification);
                }
            }
        }
    }
}
