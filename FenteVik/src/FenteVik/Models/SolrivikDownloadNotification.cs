/*
 * Tracks one attachment download for a mail as a notification: construction starts the transfer at
 * once through the download controller, passing ProgressEventListener as the progress callback
 * together with pause and cancel tokens. Progress reports time each segment with a stopwatch to
 * derive a speed and time-remaining text, copy the overall byte counts, then raise
 * NotificationStatusChanged. When the controller's shared DownloadCompleted event fires for this
 * mail's folder, the handler unsubscribes, drops the token sources and maps the result to
 * Completed, Error or Cancelled before notifying once more. The state moves only from Pending to
 * Downloading and then to one final state.
 */
using QuadaRio.Controllers;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Diagnostics;
using System.Threading;
using DownloadController = FenteVik.Controllers.DownloadController;

namespace FenteVik.Models
{
    public partial class SolrivikDownloadNotification : SolrivikNotification
    {
        /// <summary>
        /// Times only the current segment; it is reset at each segment start and after each
        /// finished segment.
        /// </summary>
        private readonly Stopwatch stopwatch;
        private readonly string folderId;
        private DownloadState currentState;
        /// <summary>
        /// Set to null once the download completes, so a later cancel does nothing.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private PauseTokenSource pauseTokenSource;
        private readonly OutlookMailItem mailItem;
        private readonly DownloadController downloadController;
        private readonly SolrivikUserAccount userAccount;
        private readonly SolrivikMail solrivikMail;
        private readonly string filePath;
        private readonly string temporaryAttachmentPath;
        private readonly string secuPass;
        private readonly SolrivikFile[] solrivikFiles;
        /// <summary>
        /// Index of the segment in the last unpaused report; starts at -1 so that a first report
        /// for segment 0 counts as a new segment.
        /// </summary>
        private int currentSegmentIndex;
        private long totalBytesDownloaded;
        private long totalBytes;
        /// <summary>
        /// Empty until a finished segment yields a positive speed.
        /// </summary>
        private string timeRemainingText;
        /// <summary>
        /// Stays empty unless a passed result carries a string object.
        /// </summary>
        private string attachmentPath;
        private string errorMessage;
        private readonly bool isAutoDownload;

        public delegate void NotificationStatusChangedHandler(SolrivikDownloadNotification notification);

        public enum DownloadState
        {
            /// <summary>
            /// Not assigned anywhere in this class.
            /// </summary>
            Unknown,
            Error,
            Pending,
            Downloading,
            Completed,
            Cancelled
        }

        /// <summary>
        /// Raised on every progress report, including reports with a null progress object, and once
        /// more after completion.
        /// </summary>
        public event NotificationStatusChangedHandler NotificationStatusChanged;

        #region Properties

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
        /// Returns null after completion, so callers must check before using it.
        /// </summary>
        public PauseTokenSource PauseTokenSource { get { return pauseTokenSource; } }

        public long TotalBytesDownloaded { get { return totalBytesDownloaded; } }

        public long TotalBytes { get { return totalBytes; } }

        public string TimeRemainingText { get { return timeRemainingText; } }

        public string AttachmentPath { get { return attachmentPath; } }

        public bool IsDownloading { get { return currentState == DownloadState.Downloading; } }

        public string ErrorMessage { get { return errorMessage; } }

        public bool IsAutoDownload { get { return isAutoDownload; } }

        #endregion

        public SolrivikDownloadNotification(string folderId, Priority priority, DownloadController downloadController, SolrivikUserAccount userAccount, SolrivikMail solrivikMail, string filePath, OutlookMailItem mailItem, string temporaryAttachmentPath, SolrivikFile[] solrivikFiles, string secuPass, bool isAutoDownload = false) : base(NotificationType.Download, priority)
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

            currentSegmentIndex = -1;
            cancellationTokenSource = new CancellationTokenSource();
            pauseTokenSource = new PauseTokenSource();
            timeRemainingText = string.Empty;
            totalBytesDownloaded = 0;
            totalBytes = 0;
            attachmentPath = string.Empty;
            errorMessage = string.Empty;
            stopwatch = new Stopwatch();

            // Starting here means the download begins as soon as the notification exists; with a
            // null controller the state stays Pending.
            BeginDownload();
        }

        /// <summary>
        /// Cancels the download.
        /// </summary>
        public void CancelDownload()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Begins the download.
        /// </summary>
        public void BeginDownload()
        {
            // The Pending check turns repeated calls into no-ops, since the constructor already
            // made the first one.
            if (downloadController != null && currentState == DownloadState.Pending)
            {
                currentState = DownloadState.Downloading;
                // Subscribed before starting the call, so a completion raised while the call is
                // still running reaches this notification.
                downloadController.DownloadCompleted += Instance_DownloadCompleted;
                downloadController.CallDownloadAttachments(Globals.ThisAddIn, userAccount, solrivikMail, filePath, secuPass, solrivikFiles, ProgressEventListener, pauseTokenSource.Token, cancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Listener for the progress events of the file download.
        /// </summary>
        /// <param name="transferProgress">Contains the status information.</param>
        /// <param name="isPaused">Is the transfer paused?</param>
        public virtual void ProgressEventListener(TransferProgress transferProgress, bool isPaused)
        {
            if (transferProgress != null)
            {
                // A segment index of -1 means the report carries no segment data; paused reports
                // are also kept out of segment timing and do not move currentSegmentIndex.
                if (!isPaused && transferProgress.Segment.Index > -1)
                {
                    // A new index with zero bytes marks a segment start; transferred equal to
                    // total finishes it only while the stopwatch runs, so repeated full reports
                    // count once. Example: with last index 1, a report for index 2 at 0 bytes
                    // starts timing, and a later 1048576 of 1048576 report finishes it.
                    if (currentSegmentIndex != transferProgress.Segment.Index && transferProgress.Segment.BytesTransfered == 0)
                    {
                        OnSegmentStarted(transferProgress.Segment.Index);
                    }
                    else if (transferProgress.Segment.BytesTransfered == transferProgress.Segment.TotalBytes && stopwatch.IsRunning)
                    {
                        // Runs before the totals below are copied, so the time remaining uses the
                        // byte counts from the previous report.
                        OnSegmentFinished(transferProgress.Segment.TotalBytes);
                    }

                    currentSegmentIndex = transferProgress.Segment.Index;
                }

                // A value of -1 means unknown and keeps the last known count; the same holds for
                // TotalBytes below.
                if (transferProgress.TotalBytesTransfered > -1)
                {
                    totalBytesDownloaded = transferProgress.TotalBytesTransfered;
                }

                if (transferProgress.TotalBytes > -1)
                {
                    totalBytes = transferProgress.TotalBytes;
                }
            }

            NotificationStatusChanged?.Invoke(this);
        }

        private void OnSegmentStarted(int segmentIndex)
        {
            // A running stopwatch here means the previous segment never reported completion, so
            // its partial timing is discarded.
            if (stopwatch.IsRunning)
            {
                stopwatch.Reset();
            }

            // On the first segment this clears the text only if nothing has been downloaded yet.
            if (segmentIndex == 0)
            {
                UpdateTimeRemaining(0);
            }

            stopwatch.Start();
        }

        private void OnSegmentFinished(long segmentTotalBytes)
        {
            if (stopwatch.IsRunning)
            {
                long bytesps = 0;
                // A zero-byte segment gives speed 0, which leaves an existing estimate unchanged.
                if (segmentTotalBytes > 0)
                {
                    bytesps = Calculations.CalculateBytesPerSec(stopwatch.ElapsedMilliseconds, segmentTotalBytes);
                }
                else
                {
                    bytesps = 0;
                }

                UpdateTimeRemaining(bytesps);

                // Reset also stops the stopwatch, which blocks a second finish for the same
                // segment.
                stopwatch.Reset();
            }
        }

        public void UpdateTimeRemaining(long bytesps)
        {
            if (bytesps > 0)
            {
                // Remaining bytes are total minus downloaded, e.g. 10485760 - 4194304 = 6291456
                // bytes at the measured speed.
                TimeSpan timeRemaining = Calculations.CalculateTimeRemaining(bytesps, totalBytes - totalBytesDownloaded);
                timeRemainingText = string.Format(SOLRIVIKStrings.DownloadProgressBarForm_Speed, MessageUtils.GetFormattedFileSize(bytesps), GetTimeRemainingAsString(timeRemaining));
            }
            else
            {
                // With no speed the previous estimate is kept once any bytes have arrived; it is
                // cleared only before any data.
                if (totalBytesDownloaded == 0)
                {
                    timeRemainingText = string.Empty;
                }
            }
        }

        private string GetTimeRemainingAsString(TimeSpan timeSpan)
        {
            // Picks the largest nonzero unit: hours with minutes, else minutes, else seconds; e.g.
            // 1:05:30 gives hours and minutes with seconds dropped, 0:02:45 gives only minutes,
            // and under one second gives an empty string.
            string timeRemaining = "";

            if (timeSpan.Hours > 0)
            {
                timeRemaining = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitHours, timeSpan.Hours) + " " + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Minutes > 0)
            {
                timeRemaining = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Seconds > 0)
            {
                timeRemaining = timeRemaining + (timeSpan.Minutes > 0 ? " " : "") + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitSeconds, timeSpan.Seconds);
            }

            return timeRemaining;
        }

        private void ProcessSolrivikClientResult(SolrivikClientResult solrivikClientResult)
        {
            // A null result is treated as a cancelled download.
            if (solrivikClientResult != null)
            {
                if (solrivikClientResult.Passed)
                {
                    currentState = DownloadState.Completed;
                    // A passed result whose object is not a string leaves AttachmentPath empty.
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

        private void Instance_DownloadCompleted(object sender, string folderUuid, SolrivikClientResult solrivikClientResult)
        {
            if (solrivikMail != null)
            {
                // The controller's event is shared, so results for other folders are ignored and
                // this handler stays subscribed; with a null solrivikMail it never matches.
                if (solrivikMail.FolderUuid == folderUuid)
                {
                    // Sende- oder Empfangsvorgang wurde abgeschlossen. Vorgang erst jetzt verwerfen.
                    cancellationTokenSource = null;
                    pauseTokenSource = null;
                    stopwatch.Stop();

                    // Unsubscribing here means this handler finishes a notification at most once.
                    downloadController.DownloadCompleted -= Instance_DownloadCompleted;

                    Time = DateTime.Now;
                    // priority is inherited from the base class; a completed notification takes
                    // the configured completion priority.
                    priority = ApplicationSettings.Default.NotificationDownloadCompletedPriority;

                    try
                    {
                        ProcessSolrivikClientResult(solrivikClientResult);
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading the result still ends in Error, so listeners are
                        // notified below.
                        currentState = DownloadState.Error;
                        errorMessage = ex.Message;
                    }

                    NotificationStatusChanged?.Invoke(this);
                }
            }
        }
    }
}
