/*
 * Notification card telling the user that pending TFA entries can be released. The constructor
 * stores the controller and notification for later use, fills heading, text and timestamp, and
 * tints the OK button with the configured theme color. Clicking OK casts the stored notification
 * back to its TFA type. Only when a controller exists and the recipient list is non-empty does it
 * pass the recipients, primary account and this control to AuthorizationController.
 */
#region Using Directives

using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Windows.Forms;

#endregion

namespace FenteVik.UserControls
{
    /// <summary>
    ///  Usercontrol for tfa entry release notification.
    /// </summary>
    public partial class PendingTfaEntriesUserControl : NotificationBaseUserControl
    {
        /// <summary>
        /// Constructor for tfa entry release notification.
        /// </summary>
        /// <param name="notificationsController"></param>
        /// <param name="notification"></param>
        public PendingTfaEntriesUserControl(NotificationsController notificationsController, SolrivikTfaEntriesNotification notification)
        {
            InitializeComponent();
            this.notificationsController = notificationsController;
            this.notification = notification;

            Heading = SOLRIVIKStrings.Notification_PendingTfaEntriesTitle;
            this.lblText.Text = SOLRIVIKStrings.Notification_PendingTfaEntriesText;

            // Shows when this card was created, as day, full month name, hours and minutes; the
            // month name follows the current culture.
            this.lblDate.Text = DateTime.Now.ToString("dd. MMMM, HH:mm");

            this.btnOK.Color = System.Drawing.ColorTranslator.FromHtml(FenteVik.Helper.ApplicationSettings.Default.CsscolorThemeColorHex);
        }

        /// <summary>
        /// Event handler for click on submit access button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            SolrivikTfaEntriesNotification tfaEntriesNotification = (SolrivikTfaEntriesNotification)notification;
            if (notificationsController != null && tfaEntriesNotification != null && !tfaEntriesNotification.TfaRecipients.IsNullOrEmpty())
            {
                AuthorizationController.Instance.UpdatePendingTfaEntries(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, tfaEntriesNotification.TfaRecipients, this);
            }
        }
    }
}
