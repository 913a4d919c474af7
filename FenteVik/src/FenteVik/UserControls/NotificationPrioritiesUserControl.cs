#region Using Directives

using FenteVik.Helper;
using FenteVik.Models;

#endregion Using Directives

namespace FenteVik.UserControls
{
    /// <summary>
    /// Control for showing and sending notifications
    /// </summary>
    public partial class NotificationPrioritiesUserControl : SettingsBaseUserControl
    {
        #region Panel
        public const string PANEL_KEY = "NodeNotificationPriorities";
        #endregion Panel

        #region Properties

        #region public
        /// <summary>
        /// Each priority property reads its picker live. After user edits or the default button, it
        /// no longer equals the constructor argument.
        /// </summary>
        public SolrivikNotification.Priority SecuPassPriority
        {
            get { return this.npcSecuPass.Priority; }
        }

        public SolrivikNotification.Priority PendingReleasesPriority
        {
            get { return this.npcPendingRelease.Priority; }
        }

        public SolrivikNotification.Priority PendingTfaEntriesPriority
        {
            get { return this.npcPendingTfaEntries.Priority; }
        }

        public SolrivikNotification.Priority DownloadingPriority
        {
            get { return this.npcDownloading.Priority; }
        }

        public SolrivikNotification.Priority DownloadCompletedPriority
        {
            get { return this.npcDownloadCompleted.Priority; }
        }

        public SolrivikNotification.Priority InternalErrorPriority
        {
            get { return this.npcInternalError.Priority; }
        }
        #endregion public
        #endregion Properties

        #region Methods

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="secuPassPriority">Priority for SecuPass Missing Notification</param>
        /// <param name="pendingReleasesPriority">Priority for Pending Releases Notification</param>
        /// <param name="pendingTfaEntriesPriority">Priority for Pending Release TFA Notification</param>
        /// <param name="internalErrorPriority">Priority for Background Error Notification</param>
        /// <param name="downloadingPriority">Priority for Downloading Notification</param>
        /// <param name="downloadCompletedPriority">Priority for Download Completed Notification</param>
        public NotificationPrioritiesUserControl(SolrivikNotification.Priority secuPassPriority, SolrivikNotification.Priority pendingReleasesPriority, SolrivikNotification.Priority pendingTfaEntriesPriority, SolrivikNotification.Priority downloadingPriority, SolrivikNotification.Priority downloadCompletedPriority, SolrivikNotification.Priority internalErrorPriority)
        {
            // All six arguments share one type, so the compiler cannot catch a swapped order.
            // Callers must follow the signature order: SecuPass, pending releases, pending TFA
            // entries, downloading, download completed, internal error.
            InitializeComponent();

            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeNotificationPriorities);
            // This runs only outside the designer. Otherwise the pickers keep the designer's
            // Unknown priority and placeholder titles.
            if (!this.DesignMode)
            {
                this.btnDefault.Text = SOLRIVIKStrings.SettingsForm_btnNotificationDefaults;
                this.npcSecuPass.Priority = secuPassPriority;
                this.npcSecuPass.Title = SOLRIVIKStrings.SettingsForm_lblNotificationSecuPassMissing;
                this.npcPendingRelease.Priority = pendingReleasesPriority;
                this.npcPendingRelease.Title = SOLRIVIKStrings.SettingsForm_lblNotificationPendingRelease;
                this.npcPendingTfaEntries.Priority = pendingTfaEntriesPriority;
                this.npcPendingTfaEntries.Title = SOLRIVIKStrings.SettingsForm_lblNotificationPendingTfaEntries;
                this.npcDownloading.Priority = downloadingPriority;
                this.npcDownloading.Title = SOLRIVIKStrings.SettingsForm_lblNotificationDownloading;
                this.npcDownloadCompleted.Priority = downloadCompletedPriority;
                this.npcDownloadCompleted.Title = SOLRIVIKStrings.SettingsForm_lblNotificationDownloadCompleted;
                this.npcInternalError.Priority = internalErrorPriority;
                this.npcInternalError.Title = SOLRIVIKStrings.SettingsForm_lblNotificationBackgroundError;
            }
        }
        #endregion Constructors

        /// <summary>
        /// Check if all priorities are valid
        /// </summary>
        /// <returns>If returns true, the priorities are valid</returns>
        public override bool IsValid()
        {
            // The designer starts every picker at Unknown. This holds only after real priorities
            // were passed in, chosen by the user, or set by the default button. The SecuPass,
            // pending release, pending TFA entries, downloading, download completed and internal
            // error pickers are tested.
            if (this.npcSecuPass.Priority != SolrivikNotification.Priority.Unknown &&
                this.npcPendingRelease.Priority != SolrivikNotification.Priority.Unknown &&
                this.npcPendingTfaEntries.Priority != SolrivikNotification.Priority.Unknown &&
                this.npcDownloading.Priority != SolrivikNotification.Priority.Unknown &&
                this.npcDownloadCompleted.Priority != SolrivikNotification.Priority.Unknown &&
                this.npcInternalError.Priority != SolrivikNotification.Priority.Unknown)
            {
                return true;
            }

            return false;
        }
        #endregion Methods

        #region Events

        #region UserInput
        /// <summary>
        /// Setup notification priorities to default settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDefault_Click(object sender, System.EventArgs e)
        {
            // Every picker, including pending TFA entries, is set to High, so IsValid returns true
            // afterwards.
            this.npcSecuPass.Priority = SolrivikNotification.Priority.High;
            this.npcPendingRelease.Priority = SolrivikNotification.Priority.High;
            this.npcPendingTfaEntries.Priority = SolrivikNotification.Priority.High;
            this.npcDownloading.Priority = SolrivikNotification.Priority.High;
            this.npcDownloadCompleted.Priority = SolrivikNotification.Priority.High;
            this.npcInternalError.Priority = SolrivikNotification.Priority.High;
        }
        #endregion UserInput
        #endregion Events
    }
}
