/*
 * Runs one upload through SendEmailController and shows its progress in a small dialog. The
 * constructor stores the send parameters and starts a one-second timer. Shown then calls
 * StartUpload, which blocks the parent window and passes ProgressEventListener and the pause and
 * cancel tokens to CallSOLRIVIK. The listener and the timer feed shared byte, segment and speed
 * fields that Refresh draws on the UI thread. Controller_SendDeliveryCompleted ends the run,
 * matched by uploadUuid: it sends the mail on success, re-authorizes and restarts on 401, or shows
 * the error and closes.
 */
using QuadaRio.Controllers;
using FenteVik.Controllers;
using FenteVik.Interfaces;
using FenteVik.Models;
using FenteVik.Properties;
using FenteVik.Utils;
using FenteVik.Views;
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public partial class ProgressBarForm : Form
    {
        /// <summary>
        /// Null until a matching SendDeliveryCompleted event arrives for this form's upload.
        /// </summary>
        public SolrivikClientResult SolrivikClientResult { get { return solrivikClientResult; } }

        public string UploadUuid { get { return uploadUuid; } }
        /// <summary>
        /// A new identifier per form instance, passed to CallSOLRIVIK and compared in the
        /// completion handler so that completions of other uploads on the same controller are
        /// ignored.
        /// </summary>
        private string uploadUuid = Guid.NewGuid().ToString();

        /// <summary>
        /// -1 means no segment has been reported yet; Refresh then leaves the segment label empty.
        /// </summary>
        private int currentSegmentIndex;
        private int segmentTotal;

        /// <summary>
        /// Speed measured on the most recently finished segment only, not averaged over the whole
        /// upload.
        /// </summary>
        private long segmentsBytesPerSecond;
        private long totalBytesUploaded;
        private long totalBytes;

        /// <summary>
        /// Set on each finished segment and counted down by Timer_Elapsed between segment reports.
        /// </summary>
        private TimeSpan timeSpanRemaining;

        /// <summary>
        /// Times the current segment, from its zero-byte report until its bytes equal its total.
        /// </summary>
        private Stopwatch stopwatch;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so every UI change it
        /// causes goes through the Invoke checks in Refresh.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Set only by the public Close, so FormClosing and HandleDestroyed can tell that closing
        /// was done from code rather than by the user or by window destruction.
        /// </summary>
        private bool closedByParent;

        private SendEmailController controller;
        private ISolleVoAddIn thisAddIn;
        private SolrivikUserAccount userAccount;
        private SolrivikNewMailInterceptor interceptor;
        private OutlookMailItem mailItem;
        private bool sendOutlookMailAtCompletion;
        private int selectedSecurityLevel;
        private int selectedExpirationDays;
        private string selectedLinkLanguage;
        private QuadaRio.Models.DataTypes.SolrivikUser solrivikUser;
        private IWin32Window parentWindow;

        private SolrivikClientResult solrivikClientResult;

        /// <summary>
        /// Paused while the cancel prompt is open, so the transfer does not advance while the user
        /// decides.
        /// </summary>
        private QuadaRio.Models.PauseTokenSource pauseTokenSource = new QuadaRio.Models.PauseTokenSource();
        private CancellationTokenSource cancelationTokenSource = new CancellationTokenSource();

        private System.ComponentModel.IContainer components = null;
        private ProgressBar pgbMain;
        private Label lblProgressStatus;
        private Button btnCancel;
        private Label lblTimeRemaining;
        private Label lblSegment;
        private Label lblUploadSpeed;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        public ProgressBarForm()
        {
            // this initialization is needed by the winforms designer.
        }

        public ProgressBarForm(SendEmailController controller, ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, SolrivikNewMailInterceptor interceptor, OutlookMailItem mailItem
            , bool sendOutlookMailAtCompletion, int selectedSecurityLevel, int selectedExpirationDays, string selectedLinkLanguage, QuadaRio.Models.DataTypes.SolrivikUser solrivikUser, IWin32Window parentWindow)
        {
            // Any failure during setup is shown in an ExceptionDialog, and construction still
            // returns; fields after the failing step keep their defaults.
            try
            {
                InitializeComponent();

                // Replaces the icon loaded from the designer resources in InitializeComponent.
                Icon = global::System.Drawing.Icon.FromHandle(Resources.Form_Icon_16.GetHicon());
                Text = SOLRIVIKStrings.ProgressBarForm_Title;
                lblProgressStatus.Text = SOLRIVIKStrings.ProgressStatusPreparingLabel;
                this.lblSegment.Text = string.Empty;
                this.btnCancel.Text = SOLRIVIKStrings.ProgressBarForm_CancelUpload;
                this.lblUploadSpeed.Text = string.Empty;
                this.lblTimeRemaining.Text = string.Empty;

                currentSegmentIndex = -1;
                segmentTotal = 0;
                totalBytesUploaded = 0;

                stopwatch = new Stopwatch();

                // every second the timer update the view
                timer = new System.Timers.Timer(1000); // 1.000 Milliseconds equals one second.
                timer.Elapsed += Timer_Elapsed;
                timer.Start();

                // FormClosing turns a user close into a cancel prompt, and HandleDestroyed cancels
                // without asking when the window goes away by other means.
                this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ProgressBarForm_FormClosing);
                this.HandleDestroyed += ProgressBarForm_HandleDestroyed;
                this.Shown += ProgressBarForm_Shown;
                this.Resize += ProgressBarForm_Resize;

                this.controller = controller;
                this.thisAddIn = thisAddIn;
                this.userAccount = userAccount;
                this.interceptor = interceptor;
                this.mailItem = mailItem;
                this.sendOutlookMailAtCompletion = sendOutlookMailAtCompletion;
                this.selectedSecurityLevel = selectedSecurityLevel;
                this.selectedExpirationDays = selectedExpirationDays;
                this.selectedLinkLanguage = selectedLinkLanguage;
                this.solrivikUser = solrivikUser;
                this.parentWindow = parentWindow;
            }
            catch (Exception ex)
            {
                ExceptionDialog dlg = new ExceptionDialog(ex);
                dlg.ShowDialog();
            }
        }

        private void StartUpload()
        {
            // Without a controller, add-in, account or mail item nothing is sent and the dialog
            // just shows the preparing state; the interceptor and user may be null.
            if (controller != null && thisAddIn != null && userAccount != null && mailItem != null)
            {
                // Blocks the parent window for the length of the upload; the completion handler
                // unblocks it.
                ApplicationUtils.BlockWindow(parentWindow);
                // Subscribed before the call so a completion raised during CallSOLRIVIK is not
                // missed; on a retry this runs again after the handler has unsubscribed, so the
                // handler is attached once.
                controller.SendDeliveryCompleted += Controller_SendDeliveryCompleted;
                controller.CallSOLRIVIK(thisAddIn, userAccount, interceptor, mailItem, uploadUuid, selectedSecurityLevel, selectedExpirationDays, selectedLinkLanguage, solrivikUser, ProgressEventListener, pauseTokenSource.Token, cancelationTokenSource.Token);
            }
        }

        private void ProgressBarForm_Resize(object sender, EventArgs e)
        {
            // Minimizing the dialog also minimizes the parent window, keeping the two together.
            if (WindowState == FormWindowState.Minimized
                && parentWindow != null)
            {
                ApplicationUtils.MinimizeWindow(parentWindow);
            }
        }

        private void ProgressBarForm_HandleDestroyed(object sender, EventArgs e)
        {
            // A destroyed handle without a close from code means the upload would go on with no
            // visible dialog, so it is cancelled without prompting.
            if (!this.closedByParent)
            {
                CancelSilently();
            }
        }

        public virtual void ProgressBarForm_Shown(object sender, EventArgs e)
        {
            StartUpload();
        }

        private void Controller_SendDeliveryCompleted(object sender, string uploadUuid, SolrivikClientResult solrivikClientResult, QuadaRio.Models.DataTypes.SolrivikMail sentSolrivikMail,
            System.Collections.Generic.List<string> uploadAttachmentPaths, string temporaryAttachmentPath)
        {
            // Events for other uploads on the shared controller are ignored.
            if (this.uploadUuid.Equals(uploadUuid))
            {
                bool retry = false;

                // Unsubscribing first stops a repeated event from running the result logic twice.
                controller.SendDeliveryCompleted -= Controller_SendDeliveryCompleted;
                this.solrivikClientResult = solrivikClientResult;

                stopwatch.Stop();
                timer.Stop();
                timer.Elapsed -= Timer_Elapsed;

                // Runs the result handling on the UI thread because it shows dialogs and closes
                // the form.
                Action showResult = delegate
                {
                    ApplicationUtils.UnblockWindow(parentWindow);
                    if (solrivikClientResult != null)
                    {
                        if (solrivikClientResult.Passed)
                        {
                            ShowCompleted();
                            controller.SendMail(thisAddIn, userAccount, interceptor, solrivikClientResult, mailItem, sentSolrivikMail, uploadAttachmentPaths, temporaryAttachmentPath, sendOutlookMailAtCompletion, selectedSecurityLevel, selectedExpirationDays, selectedLinkLanguage);
                        }
                        else if (solrivikClientResult.Code == 401)
                        {
                            // On 401 the result of ReAuthorize decides whether the dialog stays
                            // open and the upload restarts.
                            retry = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                        }
                        else
                        {
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }

                    if (!retry)
                    {
                        this.Close();
                    }
                };

                // Invoke is synchronous, so retry holds the value set inside showResult when it is
                // read below.
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        showResult();
                    });
                }
                else
                {
                    showResult();
                }

                // Restarts from the calling thread after the UI work is done; the same uploadUuid
                // is reused, so the new completion still matches.
                if (retry)
                {
                    StartUpload();
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Calls the base Close, not the public Close below, so closedByParent stays false;
            // Form.Close reports CloseReason.UserClosing, and FormClosing turns the click into the
            // cancel prompt.
            base.Close();
        }

        // handle user closing
        private void ProgressBarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every user close is cancelled here; the form only closes once code calls the public
            // Close, which sets closedByParent.
            if (e.CloseReason == CloseReason.UserClosing && !closedByParent)
            {
                e.Cancel = true;
                // Once the button is disabled, after a confirmed cancel or on completion, further
                // close attempts are ignored. The completion handler, still subscribed, closes the
                // form.
                if (this.btnCancel.Enabled)
                {
                    CancelUpload();
                }
            }
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch below receive corrupted-state exceptions
        /// raised while loading, so they are shown in a dialog.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
            }
            catch (Exception ex)
            {
                ExceptionDialog dlg = new ExceptionDialog(ex);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Values of -1 in the progress report mean "not supplied" and leave the stored value
        /// unchanged. A segment counts as started when its index changes and it has zero bytes
        /// transferred. It counts as finished when its bytes equal its total and the stopwatch is
        /// running. The running check keeps a repeated full report from being measured twice.
        /// </summary>
        public virtual void ProgressEventListener(QuadaRio.Models.TransferProgress transferProgress, bool isPaused)
        {
            if (transferProgress != null)
            {
                if (!isPaused)
                {
                    // Restarts the countdown after a pause, since the paused branch stops the
                    // timer.
                    if (!timer.Enabled)
                    {
                        timer.Start();
                    }

                    if (transferProgress.Segment.Index > -1)
                    {
                        if (currentSegmentIndex != transferProgress.Segment.Index && transferProgress.Segment.BytesTransfered == 0)
                        {
                            OnSegmentStarted(transferProgress.Segment.Index);
                        }
                        else
                        {
                            if (transferProgress.Segment.BytesTransfered == transferProgress.Segment.TotalBytes && stopwatch.IsRunning)
                            {
                                OnSegmentFinished(transferProgress.Segment.TotalBytes);
                            }
                        }
                        currentSegmentIndex = transferProgress.Segment.Index;
                    }

                    if (transferProgress.Segment.Total > -1)
                    {
                        segmentTotal = transferProgress.Segment.Total;
                    }
                }
                else
                {
                    timer.Stop();
                }

                // Byte totals are updated even while paused, so the bar stays correct during the
                // cancel prompt.
                if (transferProgress.TotalBytesTransfered > -1)
                {
                    totalBytesUploaded = transferProgress.TotalBytesTransfered;
                }

                if (transferProgress.TotalBytes > -1)
                {
                    totalBytes = transferProgress.TotalBytes;
                }
            }

            // Called even for a null report, so each callback repaints the dialog.
            this.Refresh();
        }

        /// <summary>
        /// Hides Form.Close rather than overriding it. Only calls through this class's Close set
        /// closedByParent; a call through a Form reference skips it.
        /// </summary>
        public void Close()
        {
            this.closedByParent = true;
            base.Close();
        }

        /// <summary>
        /// Uses the last segment's speed and the bytes still left; the argument only gates the
        /// update, so a zero leaves the estimate as it was.
        /// </summary>
        private void UpdateTimeRemaining(long bytesUploaded)
        {
            if (bytesUploaded > 0)
            {
                this.timeSpanRemaining = Calculations.CalculateTimeRemaining(segmentsBytesPerSecond, (totalBytes - totalBytesUploaded));
            }
        }

        /// <summary>
        /// May be called from the upload thread or from within UI delegates; it marshals only when
        /// needed.
        /// </summary>
        private void EnabledCancelButton(bool enabled)
        {
            Action enabledCancelButton = delegate
            {
                btnCancel.Enabled = enabled;
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    enabledCancelButton();
                });
            }
            else
            {
                enabledCancelButton();
            }
        }

        private DialogResult PromptCancelation()
        {
            // Overwritten by the Yes/No box, so the caller in practice sees Yes or No.
            DialogResult result = DialogResult.Cancel;
            Action promptCancelation = delegate
            {
                result = System.Windows.Forms.MessageBox.Show(SOLRIVIKStrings.ProgressBarForm_CancelConfirmation, SOLRIVIKStrings.ProgressBarForm_CancelConfirmationCaption,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    promptCancelation();
                });
            }
            else
            {
                promptCancelation();
            }

            return result;
        }

        /// <summary>
        /// The IsCancellationRequested check makes repeat calls do nothing. When there is no
        /// controller, only the token is cancelled.
        /// </summary>
        public virtual void CancelSilently()
        {
            if (cancelationTokenSource != null)
            {
                if (!cancelationTokenSource.Token.IsCancellationRequested)
                {
                    if (controller != null)
                    {
                        controller.SendDeliveryCompleted -= Controller_SendDeliveryCompleted;
                        if (stopwatch != null)
                        {
                            stopwatch.Stop();
                        }
                        if (timer != null)
                        {
                            timer.Stop();
                            timer.Elapsed -= Timer_Elapsed;
                        }
                        // Tells the controller to forget this upload before cancellation is
                        // signalled.
                        controller.RemoveActiveUpload(uploadUuid);
                    }
                    cancelationTokenSource.Cancel();
                }
            }
        }

        public virtual void CancelUpload()
        {
            try
            {
                if (pauseTokenSource != null)
                {
                    // The pause lasts while the confirmation box is open; No resumes the transfer
                    // and Yes leaves it paused while cancelling.
                    pauseTokenSource.Pause();
                    if (PromptCancelation() == DialogResult.Yes)
                    {
                        // Disabling the button also makes later close attempts skip this prompt.
                        EnabledCancelButton(false);
                        stopwatch.Stop();
                        timer.Stop();
                        timer.Elapsed -= Timer_Elapsed;
                        if (cancelationTokenSource != null)
                        {
                            if (!cancelationTokenSource.Token.IsCancellationRequested)
                            {
                                cancelationTokenSource.Cancel();
                            }
                        }
                    }
                    else
                    {
                        pauseTokenSource.Resume();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog dlg = new ExceptionDialog(ex);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Resets the counters and forces the bar to 100 percent. The timer is stopped before this
        /// runs, so no later tick redraws the preparing state.
        /// </summary>
        public virtual void ShowCompleted()
        {
            Action showCompleted = delegate
            {
                currentSegmentIndex = -1;
                segmentTotal = 0;
                totalBytesUploaded = 0;
                totalBytes = 0;
                lblProgressStatus.Text = SOLRIVIKStrings.ProgressStatusLabelComplete;
                pgbMain.Value = 100;
                pgbMain.Style = ProgressBarStyle.Continuous;
                lblSegment.Text = string.Empty;
                lblUploadSpeed.Text = string.Empty;
                lblTimeRemaining.Text = string.Empty;
                // Already on the UI thread here, so EnabledCancelButton sets the button directly
                // without a second Invoke.
                EnabledCancelButton(false);
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    showCompleted();
                });
            }
            else
            {
                showCompleted();
            }
        }

        /// <summary>
        /// Draws the shared fields and can be called from the timer thread, the upload callback or
        /// the UI thread. For example, index 2 with segmentTotal 5 shows segment 3 of 5.
        /// </summary>
        public override void Refresh()
        {
            Action refreshForm = delegate
            {
                // With no total known yet, the status shows the preparing text and the bar is
                // zeroed; the check below then switches it to marquee.
                if (totalBytes > 0)
                {
                    lblProgressStatus.Text = string.Format(SOLRIVIKStrings.ProgressBarForm_Status, MessageUtils.GetFormattedFileSize(totalBytesUploaded), MessageUtils.GetFormattedFileSize(totalBytes));
                    pgbMain.Value = Calculations.CalculatePercentageComplete(totalBytesUploaded, totalBytes);
                    if (currentSegmentIndex > -1)
                    {
                        lblSegment.Text = string.Format(SOLRIVIKStrings.ProgressBarForm_SegmentStatus, currentSegmentIndex + 1, segmentTotal);
                    }
                    else
                    {
                        lblSegment.Text = "";
                    }
                }
                else
                {
                    lblProgressStatus.Text = SOLRIVIKStrings.ProgressStatusPreparingLabel;
                    pgbMain.Value = 0;
                }
                if (segmentsBytesPerSecond > 0)
                {
                    lblUploadSpeed.Text = string.Format(SOLRIVIKStrings.ProgressBarForm_Speed, MessageUtils.GetFormattedFileSize(segmentsBytesPerSecond));
                }
                else
                {
                    lblUploadSpeed.Text = SOLRIVIKStrings.ProgressForm_CalculatingTimRemaining;
                }
                if (this.timeSpanRemaining.TotalSeconds > 0)
                {
                    lblTimeRemaining.Text = string.Format(SOLRIVIKStrings.ProgressForm_EstimatedTimeRemaining, GetTimeRemainingAsString(timeSpanRemaining));
                }
                else
                {
                    lblTimeRemaining.Text = "";
                }
                // A zero value shows an animated marquee instead of an empty bar, so activity is
                // visible before the first bytes are counted.
                if (pgbMain.Value == 0)
                {
                    pgbMain.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    pgbMain.Style = ProgressBarStyle.Continuous;
                }
                base.Refresh();
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    refreshForm();
                });
            }
            else
            {
                refreshForm();
            }
        }

        /// <summary>
        /// Uses the Hours, Minutes and Seconds components, not totals. 1 h 5 min 30 s shows hours
        /// and minutes and drops the seconds. 26 hours gives Hours = 2, since whole days are left
        /// out. 45 s shows only seconds, and under one second gives an empty string.
        /// </summary>
        private string GetTimeRemainingAsString(TimeSpan timeSpan)
        {
            string remainingTime = "";
            if (timeSpan.Hours > 0)
            {
                remainingTime = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitHours, timeSpan.Hours) + " " + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Minutes > 0)
            {
                remainingTime = string.Format(SOLRIVIKStrings.ProgressBarForm_UnitMinutes, timeSpan.Minutes);
            }
            else if (timeSpan.Seconds > 0)
            {
                // This branch runs only when Minutes is 0, so no space is ever prefixed.
                remainingTime += (timeSpan.Minutes > 0 ? " " : "") + string.Format(SOLRIVIKStrings.ProgressBarForm_UnitSeconds, timeSpan.Seconds);
            }
            return remainingTime;
        }

        private void OnSegmentStarted(int segmentIndex)
        {
            // Restarts timing when a new segment begins before the previous one was reported
            // finished.
            if (stopwatch.IsRunning)
            {
                stopwatch.Reset();
            }

            if (segmentIndex == 0)
            {
                UpdateTimeRemaining(0);
            }
            stopwatch.Start();
        }

        /// <summary>
        /// Segment speed comes from this segment's bytes and the stopwatch's elapsed milliseconds.
        /// A zero-byte segment sets the speed to 0, so the speed label goes back to its calculating
        /// text.
        /// </summary>
        private void OnSegmentFinished(long segmentTotalBytes)
        {
            if (stopwatch.IsRunning)
            {
                if (segmentTotalBytes > 0)
                {
                    segmentsBytesPerSecond = Calculations.CalculateBytesPerSec(stopwatch.ElapsedMilliseconds, segmentTotalBytes);
                }
                else
                {
                    segmentsBytesPerSecond = 0;
                }
                UpdateTimeRemaining(segmentTotalBytes);
                // Reset stops the stopwatch, so a repeated full report for the same segment is not
                // measured again.
                stopwatch.Reset();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Counts the estimate down by one second per tick, stopping once it is at or below one
            // second. That way it never goes negative between segment reports.
            if (this.timeSpanRemaining.TotalSeconds > 1)
            {
                this.timeSpanRemaining = this.timeSpanRemaining.Subtract(TimeSpan.FromSeconds(1));
            }
            Refresh();
        }

        /// <summary>
        /// Only the designer's component container is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the placeholder texts and the title set here are replaced with
        /// localized strings in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBarForm));
            this.pgbMain = new ProgressBar();
            this.lblProgressStatus = new Label();
            this.btnCancel = new Button();
            this.lblTimeRemaining = new Label();
            this.lblSegment = new Label();
            this.lblUploadSpeed = new Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // pgbMain
            // 
            this.pgbMain.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pgbMain.Location = new System.Drawing.Point(14, 27);
            this.pgbMain.Margin = new Padding(5);
            this.pgbMain.Name = "pgbMain";
            this.pgbMain.Size = new System.Drawing.Size(459, 28);
            this.pgbMain.Style = ProgressBarStyle.Marquee;
            this.pgbMain.TabIndex = 0;
            // 
            // lblProgressStatus
            // 
            this.lblProgressStatus.AutoSize = true;
            this.lblProgressStatus.Location = new System.Drawing.Point(11, 9);
            this.lblProgressStatus.Margin = new Padding(2, 0, 2, 0);
            this.lblProgressStatus.Name = "lblProgressStatus";
            this.lblProgressStatus.Size = new System.Drawing.Size(99, 13);
            this.lblProgressStatus.TabIndex = 1;
            this.lblProgressStatus.Text = "<Progress Status>";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(334, 103);
            this.btnCancel.Margin = new Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(142, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblTimeRemaining
            // 
            this.lblTimeRemaining.AutoSize = true;
            this.lblTimeRemaining.Location = new System.Drawing.Point(11, 111);
            this.lblTimeRemaining.Margin = new Padding(5);
            this.lblTimeRemaining.Name = "lblTimeRemaining";
            this.lblTimeRemaining.Size = new System.Drawing.Size(151, 13);
            this.lblTimeRemaining.TabIndex = 6;
            this.lblTimeRemaining.Text = "<Estimated Time Remaining:>";
            // 
            // lblSegment
            // 
            this.lblSegment.AutoSize = true;
            this.lblSegment.Location = new System.Drawing.Point(11, 65);
            this.lblSegment.Margin = new Padding(5);
            this.lblSegment.Name = "lblSegment";
            this.lblSegment.Size = new System.Drawing.Size(183, 13);
            this.lblSegment.TabIndex = 7;
            this.lblSegment.Text = "<Current Uploaded Segment bytes>";
            // 
            // lblUploadSpeed
            // 
            this.lblUploadSpeed.AutoSize = true;
            this.lblUploadSpeed.Location = new System.Drawing.Point(11, 88);
            this.lblUploadSpeed.Margin = new Padding(5);
            this.lblUploadSpeed.Name = "lblUploadSpeed";
            this.lblUploadSpeed.Size = new System.Drawing.Size(89, 13);
            this.lblUploadSpeed.TabIndex = 8;
            this.lblUploadSpeed.Text = "<Upload Speed>";
            // 
            // ProgressBarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(487, 139);
            this.Controls.Add(this.lblUploadSpeed);
            this.Controls.Add(this.lblSegment);
            this.Controls.Add(this.lblTimeRemaining);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblProgressStatus);
            this.Controls.Add(this.pgbMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.Name = "ProgressBarForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Sending via SOLRIVIK";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
