/*
 * Builds a settings dialog from the current application settings and the signed-in user account.
 * It creates one page control per settings category, each keyed by the name of a tree node.
 * Choosing a node shows the matching page in the right-hand panel. On Save, each page's values are
 * validated, copied back into the settings and account objects, and both are persisted. Node names
 * are the shared link: the tree, the UserControls list, DisplayControl, ReadResources and the
 * SaveSettings switch all match on the same key strings. So the pages must be created and the tree
 * filtered before ReadResources runs.
 */
using FenteVik.Components;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.UserControls;
using QuadaRio.Models.DataTypes;
using FenteVik.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Dialog window that hosts the settings pages; it edits the passed-in settings and account
    /// objects in place only when Save succeeds.
    /// </summary>
    public class SettingsForm : Form
    {
        private ApplicationSettings applicationSettings;
        private SolrivikUserAccount userAccount;
        /// <summary>
        /// One page per visible category, in creation order; each page's GetPanelKey must equal the
        /// Name of a tree node, or ReadResources and IsValid index a node that is not there.
        /// </summary>
        private List<SettingsBaseUserControl> UserControls;
        /// <summary>
        /// Remembers the highlighted node so the next selection can restore its colours; null until
        /// the first selection.
        /// </summary>
        private TreeNode tnActiveNode;

        /// <summary>
        /// Sets up the dialog only when not in design mode and both arguments are non-null.
        /// Otherwise UserControls stays null and only the designer layout exists.
        /// </summary>
        public SettingsForm(ApplicationSettings applicationSettings, SolrivikUserAccount userAccount)
        {
            InitializeComponent();

            if (!DesignMode && applicationSettings != null && userAccount != null)
            {
                this.applicationSettings = applicationSettings;
                this.userAccount = userAccount;

                // Stays null when the account has no current session or the session has no API
                // information; CreateSettingsControls then passes an empty version string on.
                SolrivikApiInformation apiInformation = null;
                if (null != userAccount.CurrentClientContextSession && null != userAccount.CurrentClientContextSession.ApiInformation)
                {
                    apiInformation = this.userAccount.CurrentClientContextSession.ApiInformation;
                }

                this.Icon = System.Drawing.Icon.FromHandle(FenteVik.Properties.Resources.Form_Icon_16.GetHicon());
                btnSave.Text = SOLRIVIKStrings.SettingsForm_btnSave;
                btnCancel.Text = SOLRIVIKStrings.CANCEL;

                // The default level is checked against the available levels only when at least one
                // level is available, which also matches when the security page is created.
                if (SettingsController.Instance.CalculateAvailableSecurityLevelsCount(this.userAccount) > 0)
                {
                    SettingsController.Instance.EnsureLevelHasAccessToDefaultSettingOrAdjustIfPossible(this.userAccount, this.applicationSettings);
                }

                // Order matters: pages must exist before the tree is filtered, and ReadResources
                // sets labels through each page's key on nodes that survived filtering.
                CreateSettingsControls(applicationSettings, userAccount, apiInformation);
                FilterSettingsTree(applicationSettings, userAccount);
                ReadResources();

                // With user settings disabled by policy, every page except Remember Password is
                // greyed out and the title gets a disabled suffix.
                if (applicationSettings.DisableUserSettings)
                {
                    SetEnabled(false);
                }
            }
        }

        #region Creation, Validation

        /// <summary>
        /// Fills UserControls with one page per category, each page built from the current values.
        /// The server address, expiration and security pages are skipped under the same conditions
        /// that FilterSettingsTree uses to remove their nodes, so page list and tree stay in step.
        /// </summary>
        private void CreateSettingsControls(ApplicationSettings applicationSettings, SolrivikUserAccount userAccount, SolrivikApiInformation apiInformation)
        {
            if (null != applicationSettings && null != userAccount)
            {
                UserControls = new List<SettingsBaseUserControl>();
                UserControls.Add(new AutoSendSOLRIVIKUserControl(applicationSettings.ExcludeSolrivikIfSpecificDomain, applicationSettings.ExcludedDomains, applicationSettings.ExcludeOnlyIfAllRecipientsInDomain, applicationSettings.SuppressExcludedRecipientsWarning, applicationSettings.FileNamesToExcludeRegEx, applicationSettings.SettingsAutoSendSolrivik, applicationSettings.SettingAutoSendSOLRIVIKBasedOnAttachSize, applicationSettings.SettingMinAttachSizeToAutoSendSOLRIVIK, applicationSettings.SendWithSolrivikIfSpecificDomain, applicationSettings.SpecificDomains, applicationSettings.FileNamesToIncludeRegEx, applicationSettings.SubjectsToIncludeRegEx, applicationSettings.IncludeHighImportance, applicationSettings.SettingsAskForSolrivik));
                if (!applicationSettings.SettingsFormHideExpirationPeriodTab)
                {
                    UserControls.Add(new ExpirationUserControl(applicationSettings.CleanupEnabled, applicationSettings.EnableExpirationDate, applicationSettings.SettingsExpirationMin, applicationSettings.SettingsExpirationMax, applicationSettings.ExpirationDefault));
                }
                UserControls.Add(new SaveCredentialsUserControl(userAccount.SavePassword));
                if (!applicationSettings.SettingsFormHideServerBaseUrlTab)
                {
                    UserControls.Add(new ServerAddressUserControl(userAccount.Server));
                }
                if (!applicationSettings.SettingsFormHideSecurityLevelTab && SettingsController.Instance.CalculateAvailableSecurityLevelsCount(this.userAccount) > 0)
                {
                    // Levels 3 and 4 are offered only when SecuPass is enabled as well. For
                    // example, EnableSecurity3 true with SecuPassEnabled false passes false for
                    // level 3.
                    UserControls.Add(new SecurityLevelUserControl(applicationSettings.EnableSecurity1, applicationSettings.EnableSecurity2, (applicationSettings.SecuPassEnabled && applicationSettings.EnableSecurity3), (applicationSettings.SecuPassEnabled && applicationSettings.EnableSecurity4), applicationSettings.SettingsSecurityLevel));
                }
                UserControls.Add(new AutoLoginUserControl(applicationSettings.AutoLogin));
                UserControls.Add(new AutoSelectSolrivikAccountControl(applicationSettings.AutoSelectSolrivikAccount));
                UserControls.Add(new ShowHideButtonsUserControl(applicationSettings.ShowSendWithSOLRIVIKButton, applicationSettings.ShowInsertDownloadButton, applicationSettings.ShowSubmitBoxButton, applicationSettings.ShowInsertSubmitBoxLinkButton, applicationSettings.ShowSecurityLevelSelection, applicationSettings.ShowDaysValidInput, applicationSettings.SettingShowSOLRIVIKAttachButton));
                UserControls.Add(new NotificationPrioritiesUserControl(applicationSettings.NotificationSecuPassMissingPriority, applicationSettings.NotificationPendingMailsToReleasePriority, applicationSettings.NotificationPendingTfaEntriesPriority, applicationSettings.NotificationDownloadingPriority, applicationSettings.NotificationDownloadCompletedPriority, applicationSettings.NotificationBackgroundErrorPriority));
                UserControls.Add(new SuppressFormattingWarningUserControl(applicationSettings.SettingsSuppressFormattingWarning));
                UserControls.Add(new DownloadDirectoryUserControl(applicationSettings.DefaultDownloadDirectory));
                UserControls.Add(new DownloadButtonSettingsUserControl(applicationSettings.SettingsDefaultDownloadButtonLanguage, applicationSettings.DefaultDownloadButtonLocation));
                // Whether auto download is offered depends on the server API version; with no API
                // information the empty string is checked instead.
                UserControls.Add(new ArchiveAttachmentUserControl(applicationSettings.ArchiveUploadedAttachmentMaxSizeMB, applicationSettings.ArchiveDownloadedAttachmentMaxSizeMB, applicationSettings.AutoDownloadAndArchiveAttachment, VersionUtils.IsAutoDownloadSupported(apiInformation != null ? apiInformation.Version : "")));
                UserControls.Add(new DecryptSentMessageUserControl(applicationSettings.DecryptSentMessage));
                UserControls.Add(new SingleSignOnUserControl(userAccount.TrySso));
                UserControls.Add(new MailTemplateContentUserControl(applicationSettings.ShowFileNamesForLevel4Mails));
            }
        }
        /// <summary>
        /// Removes the designer-created tree nodes for pages that CreateSettingsControls did not
        /// create, so every remaining node has a page.
        /// </summary>
        private void FilterSettingsTree(ApplicationSettings applicationSettings, SolrivikUserAccount userAccount)
        {
            if (null != applicationSettings && null != userAccount)
            {
                // Skips the scan entirely when nothing is hidden and at least one security level
                // is available.
                if (applicationSettings.SettingsFormHideServerBaseUrlTab || applicationSettings.SettingsFormHideExpirationPeriodTab || applicationSettings.SettingsFormHideSecurityLevelTab || SettingsController.Instance.CalculateAvailableSecurityLevelsCount(this.userAccount) == 0)
                {
                    // Walks the nodes from last to first so RemoveAt only shifts nodes that have
                    // already been visited.
                    for (int i = treeViewSettings.Nodes.Count - 1; i >= 0; i--)
                    {
                        TreeNode tnCurrent = treeViewSettings.Nodes[i];
                        if (applicationSettings.SettingsFormHideServerBaseUrlTab && tnCurrent.Name == "NodeServerAddr")
                        {
                            treeViewSettings.Nodes.RemoveAt(i);
                        }
                        if (applicationSettings.SettingsFormHideExpirationPeriodTab && tnCurrent.Name == "NodeExpiration")
                        {
                            treeViewSettings.Nodes.RemoveAt(i);
                        }
                        // The security node goes when its tab is hidden or when no security level
                        // is available, the same rule that decides whether the security page is
                        // created.
                        if (applicationSettings.SettingsFormHideSecurityLevelTab || SettingsController.Instance.CalculateAvailableSecurityLevelsCount(this.userAccount) == 0)
                        {
                            if (tnCurrent.Name == "NodeSecurity")
                            {
                                treeViewSettings.Nodes.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// - Checks if user enters valid values for settings
        /// - if not, highlights the settings tab by selecting it in the tree
        /// </summary>
        /// <returns>True when all input values are correct</returns>
        private bool IsValid()
        {
            bool isValid = true;
            // Pages are checked in UserControls order, so the first invalid page in that order is
            // the one shown.
            foreach (SettingsBaseUserControl uc in UserControls)
            {
                if (!uc.IsValid())
                {
                    isValid = false;
                    // highlight the specific control to fix the error
                    treeViewSettings.SelectedNode = treeViewSettings.Nodes[uc.GetPanelKey()];
                    // Stops at the first failure; later pages are not validated until the user
                    // saves again. Selecting the node raises AfterSelect, which displays the
                    // offending page.
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Enables or disables the pages and sets the title to match.
        /// </summary>
        private void SetEnabled(bool enabled)
        {
            foreach (var uc in UserControls)
            {
                // Remember Password stays usable even when user settings are disabled, because
                // btnOk_Click still saves that one setting in that case.
                if (uc.GetPanelKey() != "NodeSaveCredentials")
                {
                    uc.Enabled = enabled;
                }
            }

            this.Text = enabled ? SOLRIVIKStrings.SettingsForm_Title : SOLRIVIKStrings.SettingsForm_Title + " - " + SOLRIVIKStrings.SettingsForm_Disabled;
        }
        #endregion

        #region Read / Save Settings Values

        /// <summary>
        /// Copies each page's values into the settings or account objects by page key, then
        /// persists both. Pages that were not created have no entry in UserControls, so their
        /// stored values stay as they were.
        /// </summary>
        private void SaveSettings()
        {
            foreach (SettingsBaseUserControl uc in UserControls)
            {
                switch (uc.GetPanelKey())
                {
                    case "NodeSendWithSolrivik":
                        SaveAutoSendSettings(uc);
                        break;
                    case "NodeSecurity":
                        applicationSettings.SettingsSecurityLevel = ((SecurityLevelUserControl)uc).SelectedSecurityLevel;
                        break;
                    case "NodeExpiration":
                        // When cleanup is off, the stored expiration default is left unchanged
                        // rather than taken from the page.
                        if (!applicationSettings.CleanupEnabled)
                        {
                            break;
                        }

                        applicationSettings.ExpirationDefault = ((ExpirationUserControl)uc).ExpirationDefault;
                        break;

                    case "NodeSaveCredentials":
                        SaveUserCredentialSettings(uc);
                        break;
                    case "NodeServerAddr":
                        userAccount.Server = ((ServerAddressUserControl)uc).ServerAddress;
                        break;
                    case "NodeAutoLogin":
                        applicationSettings.AutoLogin = ((AutoLoginUserControl)uc).AutoLogin;
                        break;
                    case "NodeAutoSelectSolrivikAccount":
                        applicationSettings.AutoSelectSolrivikAccount = ((AutoSelectSolrivikAccountControl)uc).AutoSelectSolrivikAccount;
                        break;
                    case "NodeShowHideButtons":
                        SaveHideButtonsSettings(uc);
                        break;
                    case "NodeNotificationPriorities":
                        SaveNotificationPrioritySettings(uc);
                        break;
                    case "NodeSupressFormattingWarning":
                        applicationSettings.SettingsSuppressFormattingWarning = ((SuppressFormattingWarningUserControl)uc).SuppressFormattingWarnings;
                        break;
                    case "NodeDefaultDownloadDirectory":
                        applicationSettings.DefaultDownloadDirectory = ((DownloadDirectoryUserControl)uc).DownloadDirectory;
                        break;
                    case "NodeDownloadButton":
                        applicationSettings.SettingsDefaultDownloadButtonLanguage = ((DownloadButtonSettingsUserControl)uc).SelectedLanguage;
                        applicationSettings.DefaultDownloadButtonLocation = ((DownloadButtonSettingsUserControl)uc).DefaultButtonLocation;
                        break;
                    case "NodeArchiveAttachment":
                        SaveArchiveAttachmentSettings(uc);
                        break;
                    case "NodeDecryptSentMessage":
                        applicationSettings.DecryptSentMessage = ((DecryptSentMessageUserControl)uc).DecryptSentMessage;
                        break;
                    case "NodeSingleSignOn":
                        userAccount.TrySso = ((SingleSignOnUserControl)uc).SingleSignOn;
                        break;
                    case "NodeMailTemplateContent":
                        applicationSettings.ShowFileNamesForLevel4Mails = ((MailTemplateContentUserControl)uc).ShowFileNamesForLevel4Mails;
                        break;
                }
            }
            // The account store is saved as well, because the server address, single sign-on and
            // remember-password values live on the user account, not in the application settings.
            applicationSettings.Save();
            SolrivikAccountsProvider.Save();
            // this updates the toggle button for the active mail
            // so you don't need to restart outlook for changes in notification behaviour to take effect
            Globals.ThisAddIn.InvalidateUI();
        }

        /// <summary>
        /// Copies the Send-with options from the page. The exclusion options are always taken from
        /// the page. The conditional triggers are taken only when automatic sending is off.
        /// </summary>
        private void SaveAutoSendSettings(SettingsBaseUserControl uc)
        {
            applicationSettings.ExcludeSolrivikIfSpecificDomain = ((AutoSendSOLRIVIKUserControl)uc).ExcludeSendWithSolrivikIfSpecificDomain;
            applicationSettings.ExcludedDomains = ((AutoSendSOLRIVIKUserControl)uc).ExcludedDomains;
            applicationSettings.ExcludeOnlyIfAllRecipientsInDomain = ((AutoSendSOLRIVIKUserControl)uc).ExcludeOnlyIfAllRecipientsInDomain;
            applicationSettings.SuppressExcludedRecipientsWarning = ((AutoSendSOLRIVIKUserControl)uc).SuppressExcludedRecipientsWarning;
            applicationSettings.FileNamesToExcludeRegEx = ((AutoSendSOLRIVIKUserControl)uc).ExcludedFileNamesRegEx;
            applicationSettings.SettingsAutoSendSolrivik = ((AutoSendSOLRIVIKUserControl)uc).AutoSendWithSolrivik;
            if (!applicationSettings.SettingsAutoSendSolrivik)
            {
                applicationSettings.SettingAutoSendSOLRIVIKBasedOnAttachSize = ((AutoSendSOLRIVIKUserControl)uc).AttachSettingsSetAuto;
                applicationSettings.SettingMinAttachSizeToAutoSendSOLRIVIK = ((AutoSendSOLRIVIKUserControl)uc).AttachmentSize;
                applicationSettings.SendWithSolrivikIfSpecificDomain = ((AutoSendSOLRIVIKUserControl)uc).SendWithSolrivikIfSpecificDomain;
                applicationSettings.SpecificDomains = ((AutoSendSOLRIVIKUserControl)uc).SpecificDomains;
                applicationSettings.FileNamesToIncludeRegEx = ((AutoSendSOLRIVIKUserControl)uc).IncludedFileNamesRegEx;
                applicationSettings.SubjectsToIncludeRegEx = ((AutoSendSOLRIVIKUserControl)uc).IncludedSubjectRegEx;
                applicationSettings.IncludeHighImportance = ((AutoSendSOLRIVIKUserControl)uc).IncludeHighImportance;
                applicationSettings.SettingsAskForSolrivik = ((AutoSendSOLRIVIKUserControl)uc).AskForSolrivik;
            }
            else
            {
                applicationSettings.SettingAutoSendSOLRIVIKBasedOnAttachSize = false;
                applicationSettings.SettingMinAttachSizeToAutoSendSOLRIVIK = 0;
                applicationSettings.SendWithSolrivikIfSpecificDomain = false;
                applicationSettings.SpecificDomains = null;
                applicationSettings.FileNamesToIncludeRegEx = string.Empty;
                applicationSettings.SubjectsToIncludeRegEx = string.Empty;
                applicationSettings.IncludeHighImportance = false;
                applicationSettings.SettingsAskForSolrivik = false;
            }
        }

        /// <summary>
        /// Save path used when user settings are disabled. It writes only the remember-password
        /// choice, clearing the stored password and session when it is off. Only the account store
        /// is persisted; applicationSettings.Save is not called.
        /// </summary>
        private void SaveCredentialsSetting()
        {
            foreach (SettingsBaseUserControl uc in UserControls)
            {
                if (uc.GetPanelKey() == "NodeSaveCredentials")
                {
                    this.userAccount.SavePassword = ((SaveCredentialsUserControl)uc).SaveCredentials;
                    if (!this.userAccount.SavePassword)
                    {
                        this.userAccount.Password = string.Empty;
                        this.userAccount.SolrivikSession = null;
                    }
                    break;
                }
            }
            // Persists even when no Remember Password page is found; in that case the account is
            // saved unchanged.
            SolrivikAccountsProvider.Save();
            // this updates the toggle button for the active mail
            // so you don't need to restart outlook for changes in notification behaviour to take effect
            Globals.ThisAddIn.InvalidateUI();
        }

        /// <summary>
        /// Copies each button-visibility flag from the Show/Hide Buttons page, one to one.
        /// </summary>
        private void SaveHideButtonsSettings(SettingsBaseUserControl uc)
        {
            applicationSettings.ShowSendWithSOLRIVIKButton = ((ShowHideButtonsUserControl)uc).ShowSendWithSOLRIVIKButton;
            applicationSettings.ShowInsertDownloadButton = ((ShowHideButtonsUserControl)uc).ShowInsertDownloadButton;
            applicationSettings.ShowSubmitBoxButton = ((ShowHideButtonsUserControl)uc).ShowSubmitBoxButton;
            applicationSettings.ShowInsertSubmitBoxLinkButton = ((ShowHideButtonsUserControl)uc).ShowInsertSubmitBoxLinkButton;
            applicationSettings.ShowSecurityLevelSelection = ((ShowHideButtonsUserControl)uc).ShowSecurityLevelSelection;
            applicationSettings.ShowDaysValidInput = ((ShowHideButtonsUserControl)uc).ShowDaysValidInput;
            applicationSettings.SettingShowSOLRIVIKAttachButton = ((ShowHideButtonsUserControl)uc).ShowSOLRIVIKAttachButton;
        }
        /// <summary>
        /// Copies the six notification priorities; the page's InternalErrorPriority maps to the
        /// background-error setting.
        /// </summary>
        private void SaveNotificationPrioritySettings(SettingsBaseUserControl uc)
        {
            applicationSettings.NotificationSecuPassMissingPriority = ((NotificationPrioritiesUserControl)uc).SecuPassPriority;
            applicationSettings.NotificationPendingMailsToReleasePriority = ((NotificationPrioritiesUserControl)uc).PendingReleasesPriority;
            applicationSettings.NotificationPendingTfaEntriesPriority = ((NotificationPrioritiesUserControl)uc).PendingTfaEntriesPriority;
            applicationSettings.NotificationDownloadingPriority = ((NotificationPrioritiesUserControl)uc).DownloadingPriority;
            applicationSettings.NotificationDownloadCompletedPriority = ((NotificationPrioritiesUserControl)uc).DownloadCompletedPriority;
            applicationSettings.NotificationBackgroundErrorPriority = ((NotificationPrioritiesUserControl)uc).InternalErrorPriority;
        }

        /// <summary>
        /// Within a full save, turning Remember Password off also drops the saved password and
        /// session, so nothing stays stored for the account.
        /// </summary>
        private void SaveUserCredentialSettings(SettingsBaseUserControl uc)
        {
            this.userAccount.SavePassword = ((SaveCredentialsUserControl)uc).SaveCredentials;
            if (!this.userAccount.SavePassword)
            {
                this.userAccount.Password = string.Empty;
                this.userAccount.SolrivikSession = null;
            }
        }
        /// <summary>
        /// A maximum size of 0 MB records that archiving is off for that direction. For example,
        /// unticking downloaded-attachment archiving stores auto download false and 0, whatever
        /// size the page shows.
        /// </summary>
        private void SaveArchiveAttachmentSettings(SettingsBaseUserControl uc)
        {
            if (((ArchiveAttachmentUserControl)uc).ArchiveUploadedAttachments)
            {
                applicationSettings.ArchiveUploadedAttachmentMaxSizeMB = ((ArchiveAttachmentUserControl)uc).MaximumUploadedAttachmentSize;
            }
            else
            {
                applicationSettings.ArchiveUploadedAttachmentMaxSizeMB = 0;
            }
            if (((ArchiveAttachmentUserControl)uc).ArchiveDownloadedAttachments)
            {
                applicationSettings.AutoDownloadAndArchiveAttachment = ((ArchiveAttachmentUserControl)uc).AutoDownloadAndArchiveAttachment;
                applicationSettings.ArchiveDownloadedAttachmentMaxSizeMB = ((ArchiveAttachmentUserControl)uc).MaximumDownloadedAttachmentSize;
            }
            else
            {
                applicationSettings.AutoDownloadAndArchiveAttachment = false;
                applicationSettings.ArchiveDownloadedAttachmentMaxSizeMB = 0;
            }
        }
        #endregion

        #region Localization
        /// <summary>
        /// Sets the localized window title and replaces each remaining node's designer text with
        /// its page's label. A node with no page keeps its designer text.
        /// </summary>
        private void ReadResources()
        {
            this.Text = SOLRIVIKStrings.SettingsForm_Title;
            foreach (SettingsBaseUserControl uc in UserControls)
            {
                treeViewSettings.Nodes[uc.GetPanelKey()].Text = uc.GetPanelLabel();
            }
        }
        #endregion

        /// <summary>
        /// Restores the previous node's normal colours, highlights the newly selected node, then
        /// shows its page.
        /// </summary>
        private void treeViewSettings_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (tnActiveNode != null)
            {
                tnActiveNode.BackColor = System.Drawing.Color.Transparent;
                tnActiveNode.ForeColor = System.Drawing.SystemColors.MenuText;
            }
            tnActiveNode = e.Node;
            tnActiveNode.BackColor = System.Drawing.SystemColors.MenuHighlight;
            tnActiveNode.ForeColor = System.Drawing.SystemColors.HighlightText;
            DisplayControl(e.Node.Name);
        }

        /// <summary>
        /// Shows the page whose key matches the node name, ignoring case. An unknown key leaves the
        /// panel empty.
        /// </summary>
        private void DisplayControl(string key)
        {
            // The panel holds one page at a time; clearing detaches the previous page, which stays
            // in UserControls with its edited values.
            panelSettings.Controls.Clear();

            foreach (SettingsBaseUserControl area in UserControls)
            {
                if (area.GetPanelKey().Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    // These two pages dock to the top and the panel scrolls, so their content is
                    // not forced into the panel's height. All other pages fill the panel with
                    // scrolling off.
                    if (area.GetPanelKey().Equals("NodeSendWithSolrivik", StringComparison.InvariantCultureIgnoreCase) || area.GetPanelKey().Equals("NodeNotificationPriorities", StringComparison.InvariantCultureIgnoreCase))
                    {
                        area.Dock = DockStyle.Top;
                        panelSettings.AutoScroll = true;
                    }
                    else
                    {
                        area.Dock = DockStyle.Fill;
                        panelSettings.AutoScroll = false;
                    }
                    panelSettings.Controls.Add(area);
                    break;
                }
            }
        }
        /// <summary>
        /// Handles Save (also the dialog's AcceptButton). When settings are disabled, only the
        /// credential choice is saved, with no validation. Otherwise an invalid page keeps the
        /// dialog open on that page, and only a fully valid set is saved before closing.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (applicationSettings.DisableUserSettings)
            {
                SaveCredentialsSetting();
                this.Close();
            }
            else if (IsValid())
            {
                SaveSettings();
                this.Close();
            }
        }
        /// <summary>
        /// Closes without writing anything back, because pages hold their edits locally and values
        /// are copied only in SaveSettings.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Designer container disposed together with the form in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each node's Name is a page key such as NodeSecurity; node order fixes the order shown in
        /// the tree.
        /// </summary>
        private System.Windows.Forms.TreeView treeViewSettings;
        /// <summary>
        /// Right-hand host for the page chosen in the tree; see DisplayControl.
        /// </summary>
        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.TableLayoutPanel tblMain;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSave;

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
            // Base disposal runs after the component container is released.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Send with SOLRIVIK");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Server Address");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Default Security Level");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Default Expiration Period");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Default Download Directory");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Download Button Defaults");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Show/Hide Buttons");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Notification Priorities");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Archive Attachments");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Decrypt Sent Message");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Remember Password");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Auto login");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Auto select SOLRIVIK account");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Supress Formatting Warnings for Encrypted Emails");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Single Sign-On");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Mail Template Content");
            this.treeViewSettings = new System.Windows.Forms.TreeView();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.tblMain = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewSettings
            // 
            this.treeViewSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewSettings.Location = new System.Drawing.Point(3, 3);
            this.treeViewSettings.Name = "treeViewSettings";
            treeNode1.Name = "NodeSendWithSolrivik";
            treeNode1.Text = "Send with SOLRIVIK";
            treeNode2.Name = "NodeServerAddr";
            treeNode2.Text = "Server Address";
            treeNode3.Name = "NodeSecurity";
            treeNode3.Text = "Default Security Level";
            treeNode4.Name = "NodeExpiration";
            treeNode4.Text = "Default Expiration Period";
            treeNode5.Name = "NodeDefaultDownloadDirectory";
            treeNode5.Text = "Default Download Directory";
            treeNode6.Name = "NodeDownloadButton";
            treeNode6.Text = "Download Button Defaults";
            treeNode7.Name = "NodeShowHideButtons";
            treeNode7.Text = "Show/Hide Buttons";
            treeNode8.Name = "NodeNotificationPriorities";
            treeNode8.Text = "Notification Priorities";
            treeNode9.Name = "NodeArchiveAttachment";
            treeNode9.Text = "Archive Attachments";
            treeNode10.Name = "NodeDecryptSentMessage";
            treeNode10.Text = "Decrypt Sent Message";
            treeNode11.Name = "NodeSaveCredentials";
            treeNode11.Text = "Remember Password";
            treeNode12.Name = "NodeAutoLogin";
            treeNode12.Text = "Auto login";
            treeNode13.Name = "NodeAutoSelectSolrivikAccount";
            treeNode13.Text = "Auto select SOLRIVIK account";
            treeNode14.Name = "NodeSupressFormattingWarning";
            treeNode14.Text = "Supress Formatting Warnings for Encrypted Emails";
            treeNode15.Name = "NodeSingleSignOn";
            treeNode15.Text = "Single Sign-On";
            treeNode16.Name = "NodeMailTemplateContent";
            treeNode16.Text = "Mail Template Content";
            this.treeViewSettings.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16});
            this.treeViewSettings.Size = new System.Drawing.Size(194, 365);
            this.treeViewSettings.TabIndex = 0;
            this.treeViewSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSettings_AfterSelect);
            // 
            // panelSettings
            // 
            this.tblMain.SetColumnSpan(this.panelSettings, 2);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSettings.Location = new System.Drawing.Point(203, 3);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(468, 365);
            this.panelSettings.TabIndex = 1;
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 3;
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tblMain.Controls.Add(this.panelSettings, 1, 0);
            this.tblMain.Controls.Add(this.treeViewSettings, 0, 0);
            this.tblMain.Controls.Add(this.btnSave, 1, 1);
            this.tblMain.Controls.Add(this.btnCancel, 2, 1);
            this.tblMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblMain.Location = new System.Drawing.Point(10, 10);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 2;
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tblMain.Size = new System.Drawing.Size(674, 401);
            this.tblMain.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSave.Location = new System.Drawing.Point(482, 374);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(89, 24);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(577, 374);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(94, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(694, 421);
            this.Controls.Add(this.tblMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(710, 460);
            this.Name = "SettingsForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SOLRIVIK Settings";
            this.tblMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
