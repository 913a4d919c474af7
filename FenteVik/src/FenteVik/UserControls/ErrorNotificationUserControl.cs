/*
 * Notification card for an error. The constructor copies the heading and text from a
 * SolrivikErrorNotification, hides the details button when there is no exception, stamps the
 * current time, and tints the OK button with the theme colour. Any failure during this setup is
 * shown in an ExceptionDialog instead of being thrown. OK asks the controller to remove this
 * notification, and Details shows the exception message in an error box.
 */
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using NLog;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class ErrorNotificationUserControl : NotificationBaseUserControl
    {
        private readonly Logger logger;

        public ErrorNotificationUserControl(NotificationsController notificationsController,
            SolrivikErrorNotification notification)
        {
            this.InitializeComponent();
            
            if (!DesignMode)
            {
                try
                {
                    logger = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                    
                    // With a null notification, only the date and the button colour are set below.
                    if(notification != null)
                    {
                        Heading = notification.Heading;
                        this.lblErrorText.Text = notification.Text;
                        this.btnMoreDetails.Text = SOLRIVIKStrings.Notification_ErrorDetailsButtonTitle;
                        base.notification = notification;
                        base.notificationsController = notificationsController;

                        // The cast reaches the derived type's Exception. Without an exception
                        // there is nothing to show, so the button is both hidden and disabled.
                        if (((SolrivikErrorNotification)this.notification).Exception == null)
                        {
                            this.btnMoreDetails.Visible = false;
                            this.btnMoreDetails.Enabled = false;
                        }
                    }

                    // Day number, full month name and 24-hour time, formatted in the current
                    // culture.
                    this.lblDate.Text = DateTime.Now.ToString("dd. MMMM, HH:mm");
                    this.btnOK.Color = ColorTranslator.FromHtml(ApplicationSettings.Default.CsscolorThemeColorHex);
                }
                catch (Exception exception)
                {
                    var exceptionDialog = new ExceptionDialog(exception);
                    exceptionDialog.ShowDialog();
                }
            }
        }


        private void btnOK_Click(object sender, EventArgs e) => notificationsController.RemoveNotification(Globals.ThisAddIn, notification);
        private void btnMoreDetails_Click(object sender, EventArgs e)
        {
            // Only the exception's Message is shown, not its stack trace.
            var errorNotification = (SolrivikErrorNotification)notification;
            if(errorNotification.Exception != null)
                MessageBoxUtils.ShowError(this, errorNotification.Exception.Message, "Error Details", MessageBoxIcon.Error);
        }
    }
}
