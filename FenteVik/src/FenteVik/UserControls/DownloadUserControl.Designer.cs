namespace FenteVik.UserControls
{
    partial class DownloadUserControl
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadUserControl));
            this.btnCancel = new NotificationButton();
            this.lblTimeRemaining = new System.Windows.Forms.Label();
            this.lblProgressStatus = new System.Windows.Forms.Label();
            this.pgbMain = new System.Windows.Forms.ProgressBar();
            this.btnOpenFolder = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Bitmap = ((System.Drawing.Bitmap)(resources.GetObject("btnCancel.Bitmap")));
            this.btnCancel.Cancel = true;
            this.btnCancel.Color = System.Drawing.Color.Empty;
            this.btnCancel.Location = new System.Drawing.Point(288, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(20, 20);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblTimeRemaining
            // 
            this.lblTimeRemaining.AutoSize = true;
            this.lblTimeRemaining.Location = new System.Drawing.Point(4, 69);
            this.lblTimeRemaining.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTimeRemaining.Name = "lblTimeRemaining";
            this.lblTimeRemaining.Size = new System.Drawing.Size(135, 13);
            this.lblTimeRemaining.TabIndex = 10;
            this.lblTimeRemaining.Text = "Estimated Time Remaining:";
            // 
            // lblProgressStatus
            // 
            this.lblProgressStatus.Location = new System.Drawing.Point(4, 27);
            this.lblProgressStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblProgressStatus.Name = "lblProgressStatus";
            this.lblProgressStatus.Size = new System.Drawing.Size(306, 14);
            this.lblProgressStatus.TabIndex = 9;
            this.lblProgressStatus.Text = "<Downloaded bytes>";
            // 
            // pgbMain
            // 
            this.pgbMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbMain.Location = new System.Drawing.Point(7, 46);
            this.pgbMain.Margin = new System.Windows.Forms.Padding(5);
            this.pgbMain.Name = "pgbMain";
            this.pgbMain.Size = new System.Drawing.Size(301, 18);
            this.pgbMain.TabIndex = 8;
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Enabled = false;
            this.btnOpenFolder.Location = new System.Drawing.Point(88, 43);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(160, 23);
            this.btnOpenFolder.TabIndex = 12;
            this.btnOpenFolder.Text = "<Open Containing Folder>";
            this.btnOpenFolder.UseVisualStyleBackColor = true;
            this.btnOpenFolder.Visible = false;
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Enabled = false;
            this.btnOpen.Location = new System.Drawing.Point(7, 43);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(75, 23);
            this.btnOpen.TabIndex = 11;
            this.btnOpen.Text = "<Open>";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Visible = false;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // DownloadUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnOpenFolder);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.lblTimeRemaining);
            this.Controls.Add(this.lblProgressStatus);
            this.Controls.Add(this.pgbMain);
            this.Controls.Add(this.btnCancel);
            this.Name = "DownloadUserControl";
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.pgbMain, 0);
            this.Controls.SetChildIndex(this.lblProgressStatus, 0);
            this.Controls.SetChildIndex(this.lblTimeRemaining, 0);
            this.Controls.SetChildIndex(this.btnOpen, 0);
            this.Controls.SetChildIndex(this.btnOpenFolder, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NotificationButton btnCancel;
        private System.Windows.Forms.Label lblTimeRemaining;
        private System.Windows.Forms.Label lblProgressStatus;
        private System.Windows.Forms.ProgressBar pgbMain;
        private System.Windows.Forms.Button btnOpenFolder;
        private System.Windows.Forms.Button btnOpen;
    }
}
