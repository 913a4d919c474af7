using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using NLog;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// Displays download progress.
    /// </summary>
    public partial class DownloadUserControl : NotificationBaseUserControl
    {
        /// <summary>
        /// Assigned only outside the designer, so it stays null when the control is built at design
        /// time.
        /// </summary>
        private readonly Logger logger;        

        /// <summary>
        /// The <see cref="SolrivikDownloadNotification"/>
        /// </summary>
        private SolrivikDownloadNotification DownloadNotification => (SolrivikDownloadNotification)notification;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadUserControl"/> class.
        /// </summary>
        /// <param name="notificationsController">The <see cref="NotificationsController"/>.</param>
        /// <param name="notification"></param>
        public DownloadUserControl(NotificationsController notificationsController, SolrivikDownloadNotification notification)
        {
            // Must run first: the code below sets the text and colour of controls it creates.
            InitializeComponent();

            // Don't run in designer 
            if (!DesignMode)
            {
                try
                {
                    logger = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                    this.notificationsController = notificationsController;
                    this.notification = notification;

                    // With a null notification, the labels keep their designer placeholders and no
                    // status event is subscribed.
                    if (this.notification != null)
                    {
                        Heading = notification.IsAutoDownload ? SOLRIVIKStrings.DownloadProgressBarForm_AutoTitle : SOLRIVIKStrings.DownloadProgressBarForm_Title;
                        btnCancel.Text = SOLRIVIKStrings.DownloadProgressBarForm_CancelDownload;
                        btnCancel.Color = ColorTranslator.FromHtml(ApplicationSettings.Default.CsscolorThemeColorHex);
                        btnOpen.Text = SOLRIVIKStrings.Open;
                        btnOpenFolder.Text = SOLRIVIKStrings.DownloadCompleteForm_OpenContainingFolder;
                        lblDate.Text = notification.Time.ToString("dd. MMMM, HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        
                        // Subscribe before the first Refresh so that a state change after this
                        // point still redraws the control.
                        DownloadNotification.NotificationStatusChanged += DownloadNotification_NotificationStatusChanged;
                        //Show pending state
                        // The caller should have initialised the notification first.
                        Refresh();
                    }
                }
                catch (Exception exception)
                {
                    // Setup failures are shown in a modal dialog instead of propagating, so the
                    // control is still created, possibly half set up.
                    ExceptionDialog exceptionDialog = new ExceptionDialog(exception);
                    exceptionDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        public void CancelDownload()
        {
            //Prevent more than one click
            btnCancel.Enabled = false;

            // The button stays disabled until one of the Show methods enables it again, so
            // btnCancel_Click ignores repeated clicks.
            DownloadNotification.CancelDownload();
        }

        /// <summary>
        /// Pauses the download.
        /// </summary>
        /// <param name="pause"></param>
        public void PauseDownload(bool pause)
        {
            // A null PauseTokenSource makes pausing and resuming do nothing.
            if (DownloadNotification.PauseTokenSource != null)
            {
                if (pause)
                {
                    DownloadNotification.PauseTokenSource.Pause();
                }
                else
                {
                    DownloadNotification.PauseTokenSource.Resume();
                }
            }
        }

        /// <summary>
        /// Shows the pending file data display (also prior to the download.)
        /// </summary>
        protected virtual void ShowPending()
        {
            //Enable Cancel button
            btnCancel.Enabled = true;

            //Update heading label text
            lblHeading.Text = SOLRIVIKStrings.DownloadProgressStatusPreparingLabel;

            //Reset the progress data
            lblProgressStatus.Text = string.Empty;
            // The designer keeps the ProgressBar's default range of 0 to 100, so 0 is empty and
            // 100 is full.
            pgbMain.Value = 0;
            lblTimeRemaining.Text = string.Empty;
            base.Refresh();
        }

        /// <summary>
        /// Shows the completed file data display for a successful download.
        /// </summary>
        protected virtual void ShowCompleted()
        {
            //Enable Cancel button
            btnCancel.Enabled = true;

            //Update heading label text
            lblHeading.Text = SOLRIVIKStrings.DownloadProgressStatusLabelComplete;
            // 100 is the default Maximum, so the bar is full.
            pgbMain.Value = 100;
            // Shows a speed of zero with an empty unit.
            lblTimeRemaining.Text = string.Format(SOLRIVIKStrings.ProgressBarForm_Speed, "0", "");
            base.Refresh();
        }

        /// <summary>
        /// Shows the error message for a file download.
        /// </summary>
        /// <param name="errorMessage">The error message text.</param>
        protected virtual void ShowError(string errorMessage)
        {
            //Enable Cancel button
            btnCancel.Enabled = true;

            //Update heading label text
            lblHeading.Text = SOLRIVIKStrings.DownloadProgressStatusLabelErrored;
            lblProgressStatus.Text = errorMessage;
            // The designer's 14-pixel height fits one line; 32 leaves room for a wrapped error
            // message.
            lblProgressStatus.Height = 32;
            pgbMain.Visible = false;
            lblTimeRemaining.Visible = false;
            base.Refresh();
        }

        /// <summary>
        /// Shows the cancelled message for a file download.
        /// </summary>
        protected virtual void ShowCancelled()
        {
            //Enable Cancel button
            btnCancel.Enabled = true;

            //Update heading label text
            lblHeading.Text = SOLRIVIKStrings.DownloadProgressStatusLabelCancelled;
            lblProgressStatus.Visible = false;
            pgbMain.Visible = false;
            lblTimeRemaining.Visible = false;
            base.Refresh();
        }

        /// <summary>
        /// Shows the file data for a file download as a progress indicator.
        /// </summary>
        protected virtual void ShowProgress()
        {
            //Update the download progress data
            lblProgressStatus.Text = string.Format(SOLRIVIKStrings.DownloadProgressBarForm_Status, MessageUtils.GetFormattedFileSize(DownloadNotification.TotalBytesDownloaded), MessageUtils.GetFormattedFileSize(DownloadNotification.TotalBytes));
            // ProgressBar.Value throws ArgumentOutOfRangeException outside 0 to 100, so the
            // percentage must stay in that range. For example, 25 MB of 100 MB gives 25.
            pgbMain.Value = Calculations.CalculatePercentageComplete(DownloadNotification.TotalBytesDownloaded, DownloadNotification.TotalBytes);

            // No repaint here; Refresh calls base.Refresh after the switch.
            lblTimeRemaining.Text = DownloadNotification.TimeRemainingText;
        }

        /// <summary>
        /// Displays the download completed controls.
        /// </summary>
        protected virtual void DisplayDownloadCompletedControls()
        {
            //Show Open and Open.Containing.Folder labels
            pgbMain.Enabled = false;
            // The Open buttons share the row of the bar and the time label (y 43 against 46), so
            // those two are hidden to make room.
            lblTimeRemaining.Enabled = false;
            pgbMain.Visible = false;
            lblTimeRemaining.Visible = false;

            lblHeading.Text = SOLRIVIKStrings.DownloadProgressStatusLabelComplete;
            // Only the file name is shown, not the full path.
            lblProgressStatus.Text = string.Format(SOLRIVIKStrings.DownloadCompleteForm_Status, Path.GetFileName(DownloadNotification.AttachmentPath));
            btnOpen.Enabled = true;
            btnOpenFolder.Enabled = true;
            btnOpen.Visible = true;
            btnOpenFolder.Visible = true;
        }

        /// <summary>
        /// Runs the archive step on the UI thread when the attachment passes the archive check.
        /// </summary>
        protected virtual void Archive()
        {
            Action archive = () =>
            {
                // Archive attachments
                DownloadController.Instance.ArchiveDownloadedAttachments(
                    DownloadNotification.MailItem,
                    DownloadNotification.TemporyAttachmentPath,
                    DownloadNotification.AttachmentPath);
            };

            // check if attachments should be archived
            if (DownloadController.Instance.CheckIfDownloadedAttachmentsShouldBeArchived(
                    DownloadNotification.AttachmentPath))                                
            {
                if (InvokeRequired)
                {
                    // Invoke blocks the calling thread until the archive step has finished on the
                    // UI thread.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        archive();
                    }));
                }
                else
                {
                    archive();
                }
            }
        }           

        /// <summary>
        /// The status event can be raised on any thread, so all drawing is marshalled to the UI
        /// thread. Before a handle exists, InvokeRequired is false and this runs directly.
        /// </summary>
        public override void Refresh()
        {
            Action refresh = () =>
            {
                // Each Refresh while the state is Completed repeats the archive step and, for
                // auto-downloads, the removal.
                switch (DownloadNotification.CurrentState)
                {
                    // Unknown is drawn the same as Pending.
                    case SolrivikDownloadNotification.DownloadState.Unknown:
                    case SolrivikDownloadNotification.DownloadState.Pending:
                        ShowPending();
                        break;

                    case SolrivikDownloadNotification.DownloadState.Downloading:
                        ShowProgress();
                        break;

                    case SolrivikDownloadNotification.DownloadState.Completed:
                        ShowCompleted();
                        DisplayDownloadCompletedControls();
                        Archive();

                        if (DownloadNotification.IsAutoDownload)
                        {
                            // Auto-downloads dismiss themselves once done. Manual ones stay open
                            // for the Open and Open Folder buttons.
                            notificationsController.RemoveNotification(Globals.ThisAddIn, notification);
                        }
                        break;

                    case SolrivikDownloadNotification.DownloadState.Cancelled:
                        ShowCancelled();
                        break;

                    case SolrivikDownloadNotification.DownloadState.Error:
                        ShowError(DownloadNotification.ErrorMessage);
                        break;

                    // Any other state leaves the display as it is.
                    default:
                        break;
                }

                // This is base.Refresh, not Refresh, because calling this override here would
                // recurse.
                base.Refresh();
            };

            if (InvokeRequired)
            {
                // Invoke is synchronous, so the thread raising the status change waits until the
                // display is updated.
                this.Invoke((MethodInvoker)(() =>
                {
                    refresh();
                }));
            }
            else
            {
                refresh();
            }
        }

        private void DownloadNotification_NotificationStatusChanged(SolrivikDownloadNotification notification)
        {
            Refresh();
        }

        /// <summary>
        /// Callback function fired when the Cancel button is clicked.
        /// </summary>
        /// <param name="sender">The object that raises this event (btnCancel)</param>
        /// <param name="e">Provides the information for this event.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (btnCancel.Enabled && DownloadNotification != null)
            {
                // Only a running download asks for confirmation. In every other state the same
                // button dismisses the notification.
                if (DownloadNotification.CurrentState == SolrivikDownloadNotification.DownloadState.Downloading)
                {

                    //Pause mid-run
                    PauseDownload(true);

                    // The download stays paused while this modal question is open, so it cannot
                    // finish underneath the dialog. Answering No resumes it.
                    if (MessageBox.Show(
                        text: SOLRIVIKStrings.DownloadProgressBarForm_CancelConfirmation,
                        caption: SOLRIVIKStrings.DownloadProgressBarForm_CancelConfirmationCaption,
                        buttons: MessageBoxButtons.YesNo,
                        icon: MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        // Cancel the download
                        CancelDownload();
                    }
                    else
                    {
                        // Resume the download
                        PauseDownload(false);
                    }
                }
                else
                {
                    notificationsController.RemoveNotification(Globals.ThisAddIn, notification);
                }
            }
        }

        /// <summary>
        /// Callback function fired when the Open button is clicked.
        /// </summary>
        /// <param name="sender">The object that raises this event (btnOpen)</param>
        /// <param name="e">Provides the information for this event.</param>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the file with its associated program through the shell. A missing file or
                // a missing association lands in the catch.
                Process.Start(DownloadNotification.AttachmentPath);
            }
            catch (Exception exception)
            {
                MessageBoxUtils.ShowError(
                    this,
                    exception.Message,
                    string.Format(SOLRIVIKStrings.Error_OpeningFile, Path.GetFileName(DownloadNotification.AttachmentPath)),
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Callback function fired when the Open containing folder is clicked.
        /// </summary>
        /// <param name="sender">The object that raises this event (btnOpenFolder)</param>
        /// <param name="e">Provides the information for this event.</param>
        private void btnOpenFolder_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    //Must encapsulate the filename in an argument string (quotes) to handle spaces
                    string argument = "/select, \"" + DownloadNotification.AttachmentPath + "\"";
                    // The /select switch opens Explorer with the file highlighted in its folder.
                    Process.Start("explorer.exe", argument);
                }
                catch (Exception ex)
                {
                    //Fallback: open the containing folder

                    logger.Error<Exception>("Error trying to open with selected file. Using location instead", ex);

                    // If this fallback also throws, the outer catch shows the error.
                    Process.Start(Path.GetDirectoryName(DownloadNotification.AttachmentPath));
                }
            }
            catch (Exception ex)
            {                
                MessageBoxUtils.ShowError(
                    this,
                    ex.Message,
                    string.Format(SOLRIVIKStrings.Error_OpeningFolder, Path.GetDirectoryName(DownloadNotification.AttachmentPath)),
                    MessageBoxIcon.Error);
            }
        }
    }
}
