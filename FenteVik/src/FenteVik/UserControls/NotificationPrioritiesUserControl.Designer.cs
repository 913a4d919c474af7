namespace FenteVik.UserControls
{
    partial class NotificationPrioritiesUserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.npcSecuPass = new NotificationPriorityUserControl();
            this.npcPendingRelease = new NotificationPriorityUserControl();
            this.npcDownloading = new NotificationPriorityUserControl();
            this.npcDownloadCompleted = new NotificationPriorityUserControl();
            this.npcInternalError = new NotificationPriorityUserControl();
            this.btnDefault = new System.Windows.Forms.Button();
            this.npcPendingTfaEntries = new NotificationPriorityUserControl();
            this.SuspendLayout();
            // 
            // npcSecuPass
            // 
            this.npcSecuPass.Location = new System.Drawing.Point(8, 41);
            this.npcSecuPass.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcSecuPass.MinimumSize = new System.Drawing.Size(350, 65);
            this.npcSecuPass.Name = "npcSecuPass";
            this.npcSecuPass.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcSecuPass.Size = new System.Drawing.Size(384, 65);
            this.npcSecuPass.TabIndex = 1;
            this.npcSecuPass.Title = "<Notification Priority>";
            // 
            // npcPendingRelease
            // 
            this.npcPendingRelease.Location = new System.Drawing.Point(8, 116);
            this.npcPendingRelease.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcPendingRelease.MinimumSize = new System.Drawing.Size(350, 65);
            this.npcPendingRelease.Name = "npcPendingRelease";
            this.npcPendingRelease.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcPendingRelease.Size = new System.Drawing.Size(384, 65);
            this.npcPendingRelease.TabIndex = 2;
            this.npcPendingRelease.Title = "<Notification Priority>";
            // 
            // npcDownloading
            // 
            this.npcDownloading.Location = new System.Drawing.Point(8, 281);
            this.npcDownloading.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcDownloading.MinimumSize = new System.Drawing.Size(350, 65);
            this.npcDownloading.Name = "npcDownloading";
            this.npcDownloading.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcDownloading.Size = new System.Drawing.Size(384, 65);
            this.npcDownloading.TabIndex = 4;
            this.npcDownloading.Title = "<Notification Priority>";
            // 
            // npcDownloadCompleted
            // 
            this.npcDownloadCompleted.Location = new System.Drawing.Point(8, 356);
            this.npcDownloadCompleted.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcDownloadCompleted.MinimumSize = new System.Drawing.Size(350, 65);
            this.npcDownloadCompleted.Name = "npcDownloadCompleted";
            this.npcDownloadCompleted.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcDownloadCompleted.Size = new System.Drawing.Size(384, 65);
            this.npcDownloadCompleted.TabIndex = 5;
            this.npcDownloadCompleted.Title = "<Notification Priority>";
            // 
            // npcInternalError
            // 
            this.npcInternalError.Location = new System.Drawing.Point(8, 431);
            this.npcInternalError.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcInternalError.MinimumSize = new System.Drawing.Size(350, 65);
            this.npcInternalError.Name = "npcInternalError";
            this.npcInternalError.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcInternalError.Size = new System.Drawing.Size(384, 65);
            this.npcInternalError.TabIndex = 6;
            this.npcInternalError.Title = "<Notification Priority>";
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new System.Drawing.Point(227, 8);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(165, 25);
            this.btnDefault.TabIndex = 6;
            this.btnDefault.Text = "<Reset to Default>";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            // 
            // npcPendingTfaEntries
            // 
            this.npcPendingTfaEntries.Location = new System.Drawing.Point(8, 191);
            this.npcPendingTfaEntries.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.npcPendingTfaEntries.MinimumSize = new System.Drawing.Size(350, 80);
            this.npcPendingTfaEntries.Name = "npcPendingTfaEntries";
            this.npcPendingTfaEntries.Priority = FenteVik.Models.SolrivikNotification.Priority.Unknown;
            this.npcPendingTfaEntries.Size = new System.Drawing.Size(384, 80);
            this.npcPendingTfaEntries.TabIndex = 3;
            this.npcPendingTfaEntries.Title = "<Notification Priority>";
            // 
            // NotificationPrioritiesUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.npcPendingTfaEntries);
            this.Controls.Add(this.btnDefault);
            this.Controls.Add(this.npcInternalError);
            this.Controls.Add(this.npcDownloadCompleted);
            this.Controls.Add(this.npcDownloading);
            this.Controls.Add(this.npcPendingRelease);
            this.Controls.Add(this.npcSecuPass);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(400, 505);
            this.Name = "NotificationPrioritiesUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(400, 505);
            this.ResumeLayout(false);
        }

        #endregion

        private NotificationPriorityUserControl npcSecuPass;
        private NotificationPriorityUserControl npcPendingRelease;
        private NotificationPriorityUserControl npcDownloading;
        private NotificationPriorityUserControl npcDownloadCompleted;
        private NotificationPriorityUserControl npcInternalError;
        private System.Windows.Forms.Button btnDefault;
        private NotificationPriorityUserControl npcPendingTfaEntries;
    }
}
