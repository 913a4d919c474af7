using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// This is a SecuPass not set notification user control.
    /// </summary>
    public partial class SecuPassNotSetUserControl : NotificationBaseUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecuPassNotSetUserControl" /> class.
        /// </summary>
        /// <param name="notificationsController">The <see cref="NotificationsController"/>.</param>
        /// <param name="notification"></param>
        public SecuPassNotSetUserControl(NotificationsController notificationsController, SolrivikNotification notification)
        {
            InitializeComponent();

            // buttonDo_Click needs the controller; with null, clicks do nothing.
            this.notificationsController = notificationsController;
            this.notification = notification;

            //Set heading
            Heading = "SecuPass Setup";

            //Set text on Label.
            labelNoSecupass.Text = SOLRIVIKStrings.Notification_SecuPassNotSet;
            // Date in local time
            lblDate.Text = DateTime.Now.ToString("dd. MMMM, HH:mm");

            // Uses the configured theme colour instead of the designer's empty colour.
            buttonDo.Color = ColorTranslator.FromHtml(ApplicationSettings.Default.CsscolorThemeColorHex);
        }

        /// <summary>
        /// Callback function fired when the Do button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDo_Click(object sender, EventArgs e)
        {
            if (notificationsController != null)
            {
                // The notification is not removed here, whatever the registration does.
                notificationsController.RegisterSecuPass(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, this);
            }
        }
    }
}
