/*
 * Settings panel for attachment archiving, where a maximum size of 0 means archiving is off. The
 * constructor turns the stored sizes and flags into checkbox and spinner states, and the
 * CheckedChanged handlers then keep each spinner, and the auto-download checkbox, enabled in step
 * with its archive checkbox. The public properties read the chosen values back, and IsValid
 * rejects any archive option that is checked while its size is still 0.
 */
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class ArchiveAttachmentUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeArchiveAttachment";

        public bool ArchiveUploadedAttachments => this.chkArchiveUploadedAttachments.Checked;
        public int MaximumUploadedAttachmentSize
        {
            get
            {
                // A cleared upload checkbox still yields 0 here after being unchecked, because its
                // CheckedChanged handler resets the spinner to 0.
                if (this.chkArchiveUploadedAttachments.Enabled)
                {
                    // The decimal-to-int cast cannot overflow, because the designer caps Maximum
                    // at int.MaxValue.
                    return (int)this.upDnUploadedSize.Value;
                }

                return 0;
            }
        }

        public bool ArchiveDownloadedAttachments => this.chkArchiveDownloadedAttachments.Checked;
        public int MaximumDownloadedAttachmentSize
        {
            get
            {
                if (!this.chkArchiveDownloadedAttachments.Enabled)
                {
                    return 0;
                }

                return (int)this.upDnDownloadedSize.Value;
            }
        }

        /// <summary>
        /// True only when download archiving is enabled, the auto-download box was made visible by
        /// enabledDownloadOption, and that box is checked.
        /// </summary>
        public bool AutoDownloadAndArchiveAttachment => this.chkArchiveDownloadedAttachments.Enabled && this.chkAutoDownloadAndArchiveAttachment.Visible && this.chkAutoDownloadAndArchiveAttachment.Checked;

        /// <summary>
        /// Sizes greater than 0 switch the matching option on. For example, (0, 10, true, true)
        /// leaves uploads unchecked, checks downloads with a spinner value of 10, and ticks
        /// auto-download.
        /// </summary>
        public ArchiveAttachmentUserControl(int maxUploadedAttachmentSize, int maxDownloadedAttachmentsSize, bool autoDownloadAndArchiveAttachment, bool enabledDownloadOption)
        {
            this.InitializeComponent();

            if (!DesignMode)
            {
                this.chkArchiveUploadedAttachments.Text = SOLRIVIKStrings.SettingsForm_checkBoxArchiveUploadedAttachments;
                this.chkArchiveDownloadedAttachments.Text = SOLRIVIKStrings.SettingsForm_checkBoxArchiveDownloadedAttachments;
                this.lblArchiveDownloadedAttachmentsRestart.Text = SOLRIVIKStrings.SettingsForm_chkAutoDownloadAndArchiveAtachment_RestartHint;
                this.lblMaxSizeUploaded.Text = SOLRIVIKStrings.SettingsForm_updnMaximumAttachmentSize;
                this.chkAutoDownloadAndArchiveAttachment.Text = SOLRIVIKStrings.SettingsForm_chkAutoDownloadAndArchiveAtachment;
                this.lblMaxSizeDownloaded.Text = SOLRIVIKStrings.SettingsForm_updnMaximumAttachmentSize;

                this.SetPanelKey(PANEL_KEY);
                this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeArchiveAttachments);

                // Changing Checked raises the wired CheckedChanged handler, which also sets the
                // spinner's Enabled state.
                this.chkArchiveUploadedAttachments.Checked = maxUploadedAttachmentSize > 0;

                this.upDnUploadedSize.Enabled = maxUploadedAttachmentSize > 0;
                if (this.upDnUploadedSize.Enabled)
                {
                    // Set only for positive sizes, which always fall inside the spinner's range of
                    // 0 to int.MaxValue.
                    this.upDnUploadedSize.Value = maxUploadedAttachmentSize;
                }

                // Visibility must be decided before the downloads checkbox is set further down,
                // because its handler reads Visible to decide whether auto-download may be
                // enabled.
                if (enabledDownloadOption)
                {
                    this.chkAutoDownloadAndArchiveAttachment.Visible = true;
                    this.chkAutoDownloadAndArchiveAttachment.Enabled = maxDownloadedAttachmentsSize > 0;
                }
                else
                {
                    this.chkAutoDownloadAndArchiveAttachment.Visible = false;
                    this.chkAutoDownloadAndArchiveAttachment.Enabled = false;
                }

                // Raises chkArchiveDownloadedAttachments_CheckedChanged, which recomputes whether
                // auto-download is enabled and clears it when it is disabled.
                this.chkArchiveDownloadedAttachments.Checked = maxDownloadedAttachmentsSize > 0;

                this.upDnDownloadedSize.Enabled = maxDownloadedAttachmentsSize > 0;
                if (this.upDnDownloadedSize.Enabled)
                {
                    this.upDnDownloadedSize.Value = maxDownloadedAttachmentsSize;
                }

                // Setting Checked to true raises the auto-download handler, so the restart hint
                // becomes visible during construction.
                if (this.chkAutoDownloadAndArchiveAttachment.Enabled)
                {
                    this.chkAutoDownloadAndArchiveAttachment.Checked = autoDownloadAndArchiveAttachment;
                }
            }
        }

        /// <summary>
        /// Fails when a checked option has a size of 0. It then shows a warning box and logs the
        /// same text through the base class's log.
        /// </summary>
        public override bool IsValid()
        {
            bool res = true;
            if ((this.chkArchiveUploadedAttachments.Checked && this.upDnUploadedSize.Value == 0) ||
                (this.chkArchiveDownloadedAttachments.Checked && this.upDnDownloadedSize.Value == 0))
            {
                res = false;
                MessageBox.Show(SOLRIVIKStrings.Error_MaximumArchiveAttachmentSizeInvalid,
                    SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                log.Debug(SOLRIVIKStrings.Error_MaximumArchiveAttachmentSizeInvalid);
            }

            return res;
        }

        private void chkArchiveUploadedAttachments_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unchecking resets the size to 0, so the matching Maximum… property reports 0.
            this.upDnUploadedSize.Enabled = this.chkArchiveUploadedAttachments.Checked;
            if (!this.upDnUploadedSize.Enabled)
            {
                this.upDnUploadedSize.Value = 0;
            }
        }

        private void chkArchiveDownloadedAttachments_CheckedChanged(object sender, System.EventArgs e)
        {
            this.upDnDownloadedSize.Enabled = this.chkArchiveDownloadedAttachments.Checked;
            // Auto-download stays usable only while it is visible and download archiving is
            // checked. Otherwise it is unchecked, so AutoDownloadAndArchiveAttachment cannot
            // remain true.
            this.chkAutoDownloadAndArchiveAttachment.Enabled = this.chkAutoDownloadAndArchiveAttachment.Visible && this.chkArchiveDownloadedAttachments.Checked;
            if (!this.chkAutoDownloadAndArchiveAttachment.Enabled)
            {
                this.chkAutoDownloadAndArchiveAttachment.Checked = false;
            }
            if (!this.upDnDownloadedSize.Enabled)
            {
                this.upDnDownloadedSize.Value = 0;
            }
        }

        private void chkAutoDownloadAndArchiveAttachment_CheckedChanged(object sender, System.EventArgs e)
        {
            // Any toggle shows the hint, and nothing here hides it again.
            this.lblArchiveDownloadedAttachmentsRestart.Visible = true;
        }
    }
}
