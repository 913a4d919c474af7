namespace FenteVik.UserControls
{
    partial class ArchiveAttachmentUserControl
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkArchiveUploadedAttachments = new System.Windows.Forms.CheckBox();
            this.upDnUploadedSize = new System.Windows.Forms.NumericUpDown();
            this.lblMaxSizeUploaded = new System.Windows.Forms.Label();
            this.lblMaxSizeDownloaded = new System.Windows.Forms.Label();
            this.upDnDownloadedSize = new System.Windows.Forms.NumericUpDown();
            this.chkArchiveDownloadedAttachments = new System.Windows.Forms.CheckBox();
            this.chkAutoDownloadAndArchiveAttachment = new System.Windows.Forms.CheckBox();
            this.tblMain = new System.Windows.Forms.TableLayoutPanel();
            this.lblArchiveDownloadedAttachmentsRestart = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.upDnUploadedSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDnDownloadedSize)).BeginInit();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkArchiveUploadedAttachments
            // 
            this.tblMain.SetColumnSpan(this.chkArchiveUploadedAttachments, 2);
            this.chkArchiveUploadedAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkArchiveUploadedAttachments.Location = new System.Drawing.Point(4, 5);
            this.chkArchiveUploadedAttachments.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkArchiveUploadedAttachments.Name = "chkArchiveUploadedAttachments";
            this.chkArchiveUploadedAttachments.Size = new System.Drawing.Size(592, 52);
            this.chkArchiveUploadedAttachments.TabIndex = 0;
            this.chkArchiveUploadedAttachments.Text = "<Archive Uploaded Attachments>";
            this.chkArchiveUploadedAttachments.UseVisualStyleBackColor = true;
            this.chkArchiveUploadedAttachments.CheckedChanged += new System.EventHandler(this.chkArchiveUploadedAttachments_CheckedChanged);
            // 
            // upDnUploadedSize
            // 
            this.upDnUploadedSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.upDnUploadedSize.Enabled = false;
            this.upDnUploadedSize.Location = new System.Drawing.Point(4, 80);
            this.upDnUploadedSize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.upDnUploadedSize.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.upDnUploadedSize.Name = "upDnUploadedSize";
            this.upDnUploadedSize.Size = new System.Drawing.Size(142, 26);
            this.upDnUploadedSize.TabIndex = 1;
            // 
            // lblMaxSizeUploaded
            // 
            this.lblMaxSizeUploaded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMaxSizeUploaded.AutoSize = true;
            this.lblMaxSizeUploaded.Location = new System.Drawing.Point(154, 83);
            this.lblMaxSizeUploaded.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMaxSizeUploaded.Name = "lblMaxSizeUploaded";
            this.lblMaxSizeUploaded.Size = new System.Drawing.Size(442, 20);
            this.lblMaxSizeUploaded.TabIndex = 2;
            this.lblMaxSizeUploaded.Text = "<Maximum Size MB>";
            // 
            // lblMaxSizeDownloaded
            // 
            this.lblMaxSizeDownloaded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMaxSizeDownloaded.AutoSize = true;
            this.lblMaxSizeDownloaded.Location = new System.Drawing.Point(154, 313);
            this.lblMaxSizeDownloaded.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMaxSizeDownloaded.Name = "lblMaxSizeDownloaded";
            this.lblMaxSizeDownloaded.Size = new System.Drawing.Size(442, 20);
            this.lblMaxSizeDownloaded.TabIndex = 5;
            this.lblMaxSizeDownloaded.Text = "<Maximum Size MB>";
            // 
            // upDnDownloadedSize
            // 
            this.upDnDownloadedSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.upDnDownloadedSize.Enabled = false;
            this.upDnDownloadedSize.Location = new System.Drawing.Point(4, 310);
            this.upDnDownloadedSize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.upDnDownloadedSize.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.upDnDownloadedSize.Name = "upDnDownloadedSize";
            this.upDnDownloadedSize.Size = new System.Drawing.Size(142, 26);
            this.upDnDownloadedSize.TabIndex = 5;
            // 
            // chkArchiveDownloadedAttachments
            // 
            this.chkArchiveDownloadedAttachments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tblMain.SetColumnSpan(this.chkArchiveDownloadedAttachments, 2);
            this.chkArchiveDownloadedAttachments.Location = new System.Drawing.Point(4, 160);
            this.chkArchiveDownloadedAttachments.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkArchiveDownloadedAttachments.Name = "chkArchiveDownloadedAttachments";
            this.chkArchiveDownloadedAttachments.Size = new System.Drawing.Size(592, 52);
            this.chkArchiveDownloadedAttachments.TabIndex = 3;
            this.chkArchiveDownloadedAttachments.Text = "<Archive Downloaded Attachments>";
            this.chkArchiveDownloadedAttachments.UseVisualStyleBackColor = true;
            this.chkArchiveDownloadedAttachments.CheckedChanged += new System.EventHandler(this.chkArchiveDownloadedAttachments_CheckedChanged);
            // 
            // chkAutoDownloadAndArchiveAttachment
            // 
            this.chkAutoDownloadAndArchiveAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkAutoDownloadAndArchiveAttachment.AutoSize = true;
            this.tblMain.SetColumnSpan(this.chkAutoDownloadAndArchiveAttachment, 2);
            this.chkAutoDownloadAndArchiveAttachment.Location = new System.Drawing.Point(4, 229);
            this.chkAutoDownloadAndArchiveAttachment.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkAutoDownloadAndArchiveAttachment.Name = "chkAutoDownloadAndArchiveAttachment";
            this.chkAutoDownloadAndArchiveAttachment.Size = new System.Drawing.Size(592, 24);
            this.chkAutoDownloadAndArchiveAttachment.TabIndex = 4;
            this.chkAutoDownloadAndArchiveAttachment.Text = "<Automaitcally Download for received Emails>";
            this.chkAutoDownloadAndArchiveAttachment.UseVisualStyleBackColor = true;
            this.chkAutoDownloadAndArchiveAttachment.CheckedChanged += new System.EventHandler(this.chkAutoDownloadAndArchiveAttachment_CheckedChanged);
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 2;
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.chkArchiveUploadedAttachments, 0, 0);
            this.tblMain.Controls.Add(this.upDnUploadedSize, 0, 1);
            this.tblMain.Controls.Add(this.lblMaxSizeUploaded, 1, 1);
            this.tblMain.Controls.Add(this.upDnDownloadedSize, 0, 6);
            this.tblMain.Controls.Add(this.lblMaxSizeDownloaded, 1, 6);
            this.tblMain.Controls.Add(this.chkArchiveDownloadedAttachments, 0, 3);
            this.tblMain.Controls.Add(this.chkAutoDownloadAndArchiveAttachment, 0, 4);
            this.tblMain.Controls.Add(this.lblArchiveDownloadedAttachmentsRestart, 0, 5);
            this.tblMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblMain.Location = new System.Drawing.Point(0, 0);
            this.tblMain.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 8;
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tblMain.Size = new System.Drawing.Size(600, 346);
            this.tblMain.TabIndex = 7;
            // 
            // lblArchiveDownloadedAttachmentsRestart
            // 
            this.lblArchiveDownloadedAttachmentsRestart.AutoSize = true;
            this.tblMain.SetColumnSpan(this.lblArchiveDownloadedAttachmentsRestart, 2);
            this.lblArchiveDownloadedAttachmentsRestart.Location = new System.Drawing.Point(4, 271);
            this.lblArchiveDownloadedAttachmentsRestart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lblArchiveDownloadedAttachmentsRestart.Name = "lblArchiveDownloadedAttachmentsRestart";
            this.lblArchiveDownloadedAttachmentsRestart.Size = new System.Drawing.Size(439, 20);
            this.lblArchiveDownloadedAttachmentsRestart.TabIndex = 6;
            this.lblArchiveDownloadedAttachmentsRestart.Text = "<Needs a restart after changing the auto download property>";
            this.lblArchiveDownloadedAttachmentsRestart.Visible = false;
            // 
            // ArchiveAttachmentUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblMain);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(600, 331);
            this.Name = "ArchiveAttachmentUserControl";
            this.Size = new System.Drawing.Size(600, 346);
            ((System.ComponentModel.ISupportInitialize)(this.upDnUploadedSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDnDownloadedSize)).EndInit();
            this.tblMain.ResumeLayout(false);
            this.tblMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox chkArchiveUploadedAttachments;
        private System.Windows.Forms.NumericUpDown upDnUploadedSize;
        private System.Windows.Forms.Label lblMaxSizeUploaded;
        private System.Windows.Forms.Label lblMaxSizeDownloaded;
        private System.Windows.Forms.NumericUpDown upDnDownloadedSize;
        private System.Windows.Forms.CheckBox chkArchiveDownloadedAttachments;
        private System.Windows.Forms.CheckBox chkAutoDownloadAndArchiveAttachment;
        private System.Windows.Forms.TableLayoutPanel tblMain;
        private System.Windows.Forms.Label lblArchiveDownloadedAttachmentsRestart;
    }
}
