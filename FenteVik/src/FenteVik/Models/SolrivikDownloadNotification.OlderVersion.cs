/*
 * Tracks one attachment download for a Solrivik mail as a notification. The constructor stores its
 * inputs and at once starts the download through DownloadController, passing ProgressEventListener
 * as the progress callback together with pause and cancellation tokens. Progress reports update
 * the byte counts, and timing each segment gives a speed from which a speed and time-remaining
 * text is built. When the controller reports completion for this mail's folder, the handler
 * unsubscribes, drops the token sources and maps the result to Completed, Error or Cancelled.
 * NotificationStatusChanged is raised on every progress report and once more at completion.
 */
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Utils;
using QuadaRio.Controllers;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using System;
using System.Diagnostics;
using System.Threading;

namespace FenteVik.Models
{
    public class SolrivikDownloadNotification : SolrivikNotification
    {
        /// <summary>
        /// Handlers receive this instance and read its current state, byte counts and text from the
        /// properties.
        /// </summary>
        public event NotificationStatusChangedHandler NotificationStatusChanged;

        public OutlookMailItem MailItem
        {
            get { return mailItem; }
        }

        public string TemporyAttachmentPath
        {
            get { return temporaryAttachmentPath; }
        }

        public string FolderId
        {
            get { return folderId; }
        }

        public DownloadState CurrentState
        {
            get { return currentState; }
        }

        public SolrivikUserAccount SolrivikUserAccount
        {
            get { return userAccount; }
        }

        /// <summary>
        /// Becomes null once the download completes, so callers must check before pausing.
        /// </summary>
        public PauseTokenSource PauseTokenSource
        {
            get { return pauseTokenSource; }
        }

        public long TotalBytesDownloaded
        {
            get { return totalBytesDownloaded; }
        }

        public long TotalBytes
        {
            get { return totalBytes; }
        }

        public string TimeRemainingText
        {
            get { return timeRemainingText; }
        }

        public string AttachmentPath
        {
            get { return attachmentPath; }
        }

        public bool IsDownloading
        {
            get { return currentState == DownloadState.Downloading; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        public bool IsAutoDownload
        {
            get { return isAutoDownload; }
        }

        public SolrivikDownloadNotification(string folderId, Priority priority, DownloadController downloadController, SolrivikUserAccount userAccount, SolrivikMail solrivikMail,
            string filePath, OutlookMailItem mailItem, string temporaryAttachmentPath, SolrivikFile[] solrivikFiles, string secuPass, bool isAutoDownload = false) : base(NotificationType.Download, priority)
        {
            currentState = DownloadState.Pending;
            this.folderId = folderId;
            this.downloadController = downloadController;
            this.userAccount = userAccount;
            this.solrivikMail = solrivikMail;
            this.filePath = filePath;
            this.mailItem = mailItem;
            this.temporaryAttachmentPath = temporaryAttachmentPath;
            this.solrivikFiles = solrivikFiles;
            this.secuPass = secuPass;
            this.isAutoDownload = isAutoDownload;
            // A value of -1 matches no real segment, so the first report for segment 0 with zero
            // bytes counts as a segment start.
            this.currentSegmentIndex = -1;

            cancellationTokenSource = new CancellationTokenSource();
            pauseTokenSource = new PauseTokenSource();

            timeRemainingText = string.Empty;
            totalBytesDownloaded = 0;
            totalBytes = 0;
            attachmentPath = string.Empty;
            errorMessage = string.Empty;

            stopwatch = new Stopwatch();

            // The download starts before the constructor returns, which means subscribers added
            // afterwards can miss reports raised during this call.
            BeginDownload();
        }

        /// <summary>
        /// After completion the source is set to null, so cancelling then does nothing.
        /// </summary>
        public void CancelDownload()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Acts only while Pending; a second call, or a null controller, leaves everything
        /// unchanged.
        /// </summary>
        public void BeginDownload()
        {
            if (downloadController != null && currentState == DownloadState.Pending)
            {
                currentState = DownloadState.Downloading;
                // The completion handler is attached before the call starts so that a completion
                // raised during the call is still caught.
                downloadController.DownloadCompleted += Instance_DownloadCompleted;
                downloadController.CallDownloadAttachments(Globals.ThisAddIn, userAccount, solrivikMail, filePath, secuPass, solrivikFiles, ProgressEventListener, pauseTokenSource.Token, cancellationTokenSource.Token);
            }
        }

        public virtual void ProgressEventListener(TransferProgress transferProgress, bool isPaused)
        {
            if (transferProgress != null)
            {
                // Segment timing is skipped while paused and for reports without a valid segment
                // index.
                if (!isPaused && transferProgress.Segment.Index > -1)
                {
                    // A segment starts when its index differs from the last one seen and no bytes
                    // have moved yet; it finishes when its transferred bytes equal its total while
                    // timing is running.
                    if (currentSegmentIndex != transferProgress.Segment.Index && transferProgress.Segment.BytesTransfered == 0)
                    {
                        OnSegmentStarted(transferProgress.Segment.Index);
                    }
                    else if (transferProgress.Segment.BytesTransfered == transferProgress.Segment.TotalBytes && stopwatch.IsRunning)
                    {
                        OnSegmentFinished(transferProgress.Segment.TotalBytes);
                    }

                    // Remembering the index keeps later reports for the same segment from
                    // restarting the timer.
                    currentSegmentIndex = transferProgress.Segment.Index;
                }

                // A value of -1 means unknown, so the previous count is kept.
                if (transferProgress.TotalBytesTransfered > -1)
                {
                    totalBytesDownloaded = transferProgress.TotalBytesTransfered;
                }

                if (transferProgress.TotalBytes > -1)
                {
                    totalBytes = transferProgress.TotalBytes;
                }
            }

            // Raised even when the report is null.
            NotificationStatusChanged?.Invoke(this);
        }

        private void OnSegmentStarted(int segmentIndex)
        {
            // Discards the timing of a previous segment that never reported its end.
            if (stopwatch.IsRunning)
            {
                stopwatch.Reset();
            }

            // On the first segment with nothing downloaded yet, passing 0 clears the time text.
            if (segmentIndex == 0)
            {
                UpdateTimeRemaining(0);
            }

            stopwatch.Start();
        }

        /// <summary>
        /// Speed comes from this segment's size and its elapsed milliseconds. Reset stops the
        /// stopwatch, so a repeated finished report for the same segment is ignored.
        /// </summary>
        private void OnSegmentFinished(long segmentTotalBytes)
        {
            if (stopwatch.IsRunning)
            {
                long byteps = 0;

                // A zero-size segment yields speed 0, which leaves the text unchanged below.
                if (segmentTotalBytes > 0)
                {
                    byteps = Utils.Calculations.CalculateBytesPerSec(stopwatch.ElapsedMilliseconds, segmentTotalBytes);
                }
                else
                {
                    byteps = 0;
                }

                UpdateTimeRemaining(byteps);

                stopwatch.Reset();
            }
        }

        /// <summary>
        /// The remaining bytes are totalBytes minus totalBytesDownloaded. A speed of 0 clears the
        /// text only before any bytes have arrived; after that the last estimate stays visible.
        /// </summary>
        public void UpdateTimeRemaining(long bytesps)
        {
            if (bytesps > 0)
            {
                TimeSpan timeRemaining = Utils.Calculations.CalculateTimeRemaining(bytesps, totalBytes - totalBytesDownloaded);
                timeRemainingText = string.Format(SOLRIVIKStrings.DownloadProgressBarForm_Speed, Utils.MessageUtils.GetFormattedFileSize(bytesps), GetTimeRemainingAsString(timeRemaining));
            }
            else if (totalBytesDownloaded == 0)
            {
                timeRemainingText = string.Empty;
            }
        }

        /// <summary>
        /// A span of 1:05:30 shows hours and minutes, 0:02:10 shows minutes only, 0:00:45 shows
        /// seconds only, and anything under a second gives an empty string.
        /// </summary>
        private string GetTimeRemainingAsString(TimeSpan timeSpan)
        {
            string timeRemainingText = "";

            if (timeSpan.Hours > 0)
            {
                timeRemainingText = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitHours, timeSpan.Hours) + " " + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Minutes > 0)
            {
                timeRemainingText = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Seconds > 0)
            {
                timeRemainingText += (timeSpan.Minutes > 0 ? " " : "") + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitSeconds, timeSpan.Seconds);
            }

            return timeRemainingText;
        }

        /// <summary>
        /// A null result is read as a cancellation. A passed result means Completed, with the saved
        /// path taken only when the payload is a string. Anything else means Error with the
        /// result's message.
        /// </summary>
        private void ProcessSolrivikClientResult(SolrivikClientResult solrivikClientResult)
        {
            if (solrivikClientResult != null)
            {
                if (solrivikClientResult.Passed)
                {
                    currentState = DownloadState.Completed;
                    if (solrivikClientResult.Object is string)
                    {
                        attachmentPath = (string)solrivikClientResult.Object;
                    }
                }
                else
                {
                    currentState = DownloadState.Error;
                    errorMessage = solrivikClientResult.Message;
                }
            }
            else
            {
                currentState = DownloadState.Cancelled;
            }
        }

        /// <summary>
        /// The controller's event can fire for other downloads, so only a completion whose folder
        /// uuid matches this mail's is handled.
        /// </summary>
        private void Instance_DownloadCompleted(object sender, string folderUuid, SolrivikClientResult solrivikClientResult)
        {
            if (solrivikMail != null && solrivikMail.FolderUuid == folderUuid)
            {
                // Clearing the sources makes CancelDownload a no-op and PauseTokenSource return
                // null from here on.
                cancellationTokenSource = null;
                pauseTokenSource = null;

                stopwatch.Stop();

                downloadController.DownloadCompleted -= Instance_DownloadCompleted;

                // Stamps the completion moment and switches to the configured completion priority.
                Time = DateTime.Now;
                priority = global::FenteVik.Helper.ApplicationSettings.Default.NotificationDownloadCompletedPriority;
                // If processing the result throws, the exception still ends in the Error state and
                // the status event below is raised either way.
                try
                {
                    ProcessSolrivikClientResult(solrivikClientResult);
                }
                catch(Exception ex)
                {
                    currentState = DownloadState.Error;
                    errorMessage = ex.Message;
                }
                NotificationStatusChanged?.Invoke(this);
            }
        }
    }
}
