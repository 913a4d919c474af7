/*
 * Wraps the generated settings store, Properties.Settings.Default, in one typed property per
 * setting, so callers read and write through this class and persist with Save. Most properties
 * forward straight to the store. A few add behaviour: the theme colour properties check hex
 * strings and fall back to fixed defaults, the enum and priority properties convert to and from
 * stored strings, and the download directory is resolved to a full path. The remaining methods
 * handle legacy login data: HasExistingLoginFromPreviousVersion detects it,
 * GetSolrivikUserAccountSettings builds an account from it, and ExecutePatchLevel(2) clears it
 * once and records the new settings version. Changes stay in memory until Save runs, or until
 * ExecutePatchLevel saves after applying a patch.
 */
using FenteVik.Models;
using FenteVik.Utils;
using System;
using FenteVik.Logging;
using System.Reflection;
using NLog;
using System.Collections.Specialized;
using FenteVik.Helper;
using System.Drawing;
using EncryptionLibrary;
using System.IO;

namespace FenteVik.Helper
{
    /// <summary>
    /// Abstract, so it is used through subclasses. Every instance points at the same static
    /// Settings.Default object, so a change made through one instance is visible through all of
    /// them before anything is saved.
    /// </summary>
    public abstract class BaseApplicationSettings
    {
        /// <summary>
        /// Accepts "#" followed by exactly six or exactly three hex digits in either case. For
        /// example "#1A2b3C" and "#abc" match, while "abc" (no hash) and "#abcd" (four digits) do
        /// not. Alpha channels are not accepted.
        /// </summary>
        private const string HexColorPattern = "^#([A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$";
        /// <summary>
        /// Backing store for every property below. It is readonly, so the reference cannot be
        /// swapped after construction, although its values change through the setters.
        /// </summary>
        private readonly Properties.Settings settings;
        /// <summary>
        /// Protected so subclasses can log through the same logger.
        /// </summary>
        protected Logger logger;


        /// <summary>
        /// Just a reference to the local Settings. But only a reference
        /// </summary>
        protected BaseApplicationSettings()
        {
            settings = Properties.Settings.Default;
            // GetCurrentMethod here returns this constructor, so DeclaringType is
            // BaseApplicationSettings itself and not the derived type. Log entries from subclasses
            // are therefore filed under the base class name.
            logger = NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// This and most of the following properties read and write the store directly. They do no
        /// range checks or validation, so any value a caller sets is kept and later saved as given.
        /// </summary>
        public bool SettingAutoSendSOLRIVIKBasedOnAttachSize
        {
            get { return this.settings.SettingAttach; }
            set { this.settings.SettingAttach = value; }
        }

        public int SettingMinAttachSizeToAutoSendSOLRIVIK
        {
            get { return this.settings.SettingAttachSize; }
            set { this.settings.SettingAttachSize = value; }
        }

        public int SettingsSecurityLevel
        {
            get { return this.settings.SettingsSecurityLevel; }
            set { this.settings.SettingsSecurityLevel = value; }
        }

        public int SettingsExpirationMax
        {
            get { return this.settings.SettingsExpirationMax; }
            set { this.settings.SettingsExpirationMax = value; }
        }

        public bool SettingsSaveLogin
        {
            get { return this.settings.SettingsSaveLogin; }
            set { this.settings.SettingsSaveLogin = value; }
        }
        public bool SettingsAutoSendSolrivik
        {
            get { return this.settings.SettingsAutoSendSolrivik; }
            set { this.settings.SettingsAutoSendSolrivik = value; }
        }
        public bool SettingsAskForSolrivik
        {
            get { return this.settings.SettingsAskForSolrivik; }
            set { this.settings.SettingsAskForSolrivik = value; }
        }
        public bool EnableSecurity1
        {
            get { return this.settings.EnableSecurity1; }
            set { this.settings.EnableSecurity1 = value; }
        }
        public bool EnableSecurity2
        {
            get { return this.settings.EnableSecurity2; }
            set { this.settings.EnableSecurity2 = value; }
        }
        public bool EnableSecurity3
        {
            get { return this.settings.EnableSecurity3; }
            set { this.settings.EnableSecurity3 = value; }
        }
        public bool EnableSecurity4
        {
            get { return this.settings.EnableSecurity4; }
            set { this.settings.EnableSecurity4 = value; }
        }
        public bool EnableExpirationDate
        {
            get { return this.settings.EnableExpirationDate; }
            set { this.settings.EnableExpirationDate = value; }
        }
        public int SettingsExpirationMin
        {
            get { return this.settings.SettingsExpirationMin; }
            set { this.settings.SettingsExpirationMin = value; }
        }

        public bool CleanupEnabled { 
            get { return this.settings.CleanupEnabled;  }
            set { this.settings.CleanupEnabled = value; }
        }

        public bool SettingsSuppressFormattingWarning
        {
            get { return this.settings.SettingsSuppressFormattingWarning; }
            set { this.settings.SettingsSuppressFormattingWarning = value; }
        }

        public bool SuppressExcludedRecipientsWarning
        {
            get { return this.settings.SuppressExcludedRecipientsWarning; }
            set { this.settings.SuppressExcludedRecipientsWarning = value; }
        }

        public int ExpirationDefault
        {
            get { return this.settings.ExpirationDefault; }
            set { this.settings.ExpirationDefault = value; }
        }

        /// <summary>
        /// Read-only here. There is no setter, so it can only change through the settings store
        /// itself.
        /// </summary>
        public string MinimumCompatibleServerVersion
        {
            get { return this.settings.MinimumCompatibleServerVersion; }
        }

        public string SOLRIVIKHelpURL
        {
            get { return this.settings.SOLRIVIKHelpURL; }
        }

        public string CsscolorThemeColorHex
        {
            get
            {
                // A blank stored value is replaced by the default and written back into the store.
                // A read can therefore change settings, and the next Save persists that default.
                if (String.IsNullOrWhiteSpace(this.settings.CsscolorThemeColorHex))
                    this.settings.CsscolorThemeColorHex = "#1c9045";
                return this.settings.CsscolorThemeColorHex;
            }
            set
            {
                // An invalid colour such as "red" or "#12345" is not rejected with an error. The
                // setter quietly stores the default instead, so the stored value always matches
                // HexColorPattern after a set.
                if (!String.IsNullOrWhiteSpace(value) && System.Text.RegularExpressions.Regex.IsMatch(value, HexColorPattern))
                {
                    this.settings.CsscolorThemeColorHex = value;
                }
                else
                {
                    this.settings.CsscolorThemeColorHex = "#1c9045";
                }
            }
        }

        public string CsscolorThemeColorHoverHex
        {
            get
            {
                // Same write-back on blank as the theme colour above, but with its own default.
                if (String.IsNullOrWhiteSpace(this.settings.CsscolorThemeColorHoverHex))
                    this.settings.CsscolorThemeColorHoverHex = "#16770e";
                return this.settings.CsscolorThemeColorHoverHex;
            }
            set
            {
                if (!String.IsNullOrWhiteSpace(value) && System.Text.RegularExpressions.Regex.IsMatch(value, HexColorPattern))
                {
                    this.settings.CsscolorThemeColorHoverHex = value;
                }
                else
                {
                    this.settings.CsscolorThemeColorHoverHex = "#16770e";
                }
            }
        }

        public string CsscolorThemeColorTextHex
        {
            get
            {
                // Unlike the other two colour getters, this one applies no fallback on read. A
                // blank stored value is returned as it is, and only the setter substitutes the
                // default.
                return this.settings.CsscolorThemeColorTextHex;
            }
            set
            {
                if (!String.IsNullOrWhiteSpace(value) && System.Text.RegularExpressions.Regex.IsMatch(value, HexColorPattern))
                {
                    this.settings.CsscolorThemeColorTextHex = value;
                }
                else
                {
                    this.settings.CsscolorThemeColorTextHex = "#ffffff";
                }
            }
        }

        /// <summary>
        /// Fixed to the system control colour. There is no setter and nothing is read from the
        /// store.
        /// </summary>
        public Color LoginFormLogoBackgroundColor
        {
            get
            {
                return SystemColors.Control;
            }
        }


        /// <summary>
        /// This and the next five properties return false on every call and have no setter. A
        /// settings file cannot change them; only a code change can.
        /// </summary>
        public bool SettingsFormHideServerBaseUrlTab
        {
            get
            {
                return false;
            }
        }

        public bool SettingsFormHideSecurityLevelTab
        {
            get
            {
                return false;
            }
        }

        public bool SettingsFormHideExpirationPeriodTab
        {
            get
            {
                return false;
            }
        }

        public bool MainWindowHideSettingsMenuButton
        {
            get
            {
                return false;
            }
        }

        public bool NewMessageHideInlineExpirationSettingsBox
        {
            get
            {
                return false;
            }
        }

        public bool NewMessageHideInlineSettingsButton
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Forwards the StringCollection held by the store, and the setter replaces it with the
        /// caller's collection.
        /// </summary>
        public StringCollection ExcludedDomains
        {
            get { return this.settings.ExcludedDomains; }
            set { this.settings.ExcludedDomains = value; }
        }

        public bool ExcludeOnlyIfAllRecipientsInDomain
        {
            get { return this.settings.ExcludeOnlyIfAllRecipientsInDomain; }
            set { this.settings.ExcludeOnlyIfAllRecipientsInDomain = value; }
        }

        public StringCollection SpecificDomains
        {
            get { return this.settings.SpecificDomains; }
            set { this.settings.SpecificDomains = value; }
        }

        public bool AutoLogin
        {
            get { return this.settings.AutoLogin; }
            set { this.settings.AutoLogin = value; }
        }

        public bool NoLoginDialogOnStartup
        {
            get { return this.settings.NoLoginDialogOnStartup; }
            set { this.settings.NoLoginDialogOnStartup = value; }
        }

        public bool SettingShowSOLRIVIKAttachButton
        { 
            get { return this.settings.SettingShowSOLRIVIKAttachButton; }
            set { this.settings.SettingShowSOLRIVIKAttachButton = value; }
        }

        public bool ShowInsertDownloadButton
        {
            get { return this.settings.ShowInsertDownloadButton; }
            set { this.settings.ShowInsertDownloadButton = value; }
        }

        public bool ShowSendWithSOLRIVIKButton
        {
            get { return this.settings.ShowSendWithSOLRIVIKButton; }
            set { this.settings.ShowSendWithSOLRIVIKButton = value; }
        }

        public bool ShowSubmitBoxButton
        {
            get { return this.settings.ShowSubmitBoxButton; }
            set { this.settings.ShowSubmitBoxButton = value; }
        }

        public bool ShowInsertSubmitBoxLinkButton
        {
            get { return this.settings.ShowInsertSubmitBoxLinkButton; }
            set { this.settings.ShowInsertSubmitBoxLinkButton = value; }
        }

        public bool ShowSecurityLevelSelection
        {
            get { return this.settings.ShowSecurityLevelSelection; }
            set { this.settings.ShowSecurityLevelSelection = value; }
        }

        public bool ShowDaysValidInput
        {
            get { return this.settings.ShowDaysValidInput; }
            set { this.settings.ShowDaysValidInput = value; }
        }

        public bool ShowFileNamesForLevel4Mails
        {
            get { return this.settings.ShowFileNamesForLevel4Mails; }
            set { this.settings.ShowFileNamesForLevel4Mails = value; }
        }

        public bool DebugMode
        {
            get { return this.settings.DebugMode; }
            set { this.settings.DebugMode = value; }
        }

        public bool IncludeSSLDebug
        {
            get { return this.settings.IncludeSSLDebug; }
            set { this.settings.IncludeSSLDebug = value; }
        }

        public bool ExcludeSolrivikIfSpecificDomain
        {
            get { return this.settings.ExcludeSolrivikIfSpecificDomain; }
            set { this.settings.ExcludeSolrivikIfSpecificDomain = value; }
        }

        public bool SendWithSolrivikIfSpecificDomain
        {
            get { return this.settings.SendWithSolrivikIfSpecificDomain; }
            set { this.settings.SendWithSolrivikIfSpecificDomain = value; }
        }

        public string SelectedLanguage
        {
            get { return this.settings.SelectedLanguage; }
            set { this.settings.SelectedLanguage = value; }
        }

        public string SettingsDefaultDownloadButtonLanguage
        {
            get { return this.settings.SettingsDefaultDownloadButtonLanguage; }
            set { this.settings.SettingsDefaultDownloadButtonLanguage = value; }
        }

        /// <summary>
        /// The stored setting is a string name, so the getter parses it and the setter writes the
        /// enum name back.
        /// </summary>
        public MailItemUtils.ButtonLocation DefaultDownloadButtonLocation
        {
            get {
                MailItemUtils.ButtonLocation loc = MailItemUtils.ButtonLocation.Top;
                // The parse ignores case, so "top" and "TOP" both match. Its success flag is
                // discarded. A failed parse leaves loc holding whatever TryParse writes on
                // failure, which is the enum's zero value, not necessarily the Top set above.
                Enum.TryParse(this.settings.DefaultDownloadButtonLocation, true, out loc);
                return loc;
            }
            set {
                // Enum.GetName returns null for a value that is not a defined member, so an
                // undefined value is stored as null.
                this.settings.DefaultDownloadButtonLocation = System.Enum.GetName(typeof(MailItemUtils.ButtonLocation), value);
            }
        }

        public string DefaultDownloadDirectory
        {
            get {
                var tmpDir = string.Empty;
                // A null, empty or whitespace stored value skips resolution, and the getter
                // returns an empty string.
                if (!string.IsNullOrWhiteSpace(this.settings.DefaultDownloadDirectory))
                {
                    try
                    {
                        //This is required for relative paths
                        tmpDir = Path.GetFullPath(this.settings.DefaultDownloadDirectory);
                    }
                    catch (Exception ex)
                    {
                        // A path that GetFullPath rejects (for example one containing illegal
                        // characters) is logged at debug level only. The getter then returns an
                        // empty string instead of throwing.
                        logger.Debug("Path syntax is invalid! "+ex.Message);
                    }
                }
                // Either a full path or the empty string. A relative stored value such as
                // "Downloads" is resolved against the process's current directory at the moment of
                // each read.
                return tmpDir;
            }
            // Stores the raw value without resolving it, so the getter may return a different
            // string from the one that was set.
            set { this.settings.DefaultDownloadDirectory = value; }
        }


        public bool DisableUserSettings
        {
            get { return this.settings.DisableUserSettings; }
            set { this.settings.DisableUserSettings = value; }
        }

        public bool DisableAddIn
        {
            get { return this.settings.DisableAddIn; }
            set { this.settings.DisableAddIn = value; }
        }

        public bool DisableSaveAsButton
        {
            get { return this.settings.DisableSaveAsButton; }
            set { this.settings.DisableSaveAsButton = value; }
        }

        public bool DisableSubmitBox
        {
            get { return this.settings.DisableSubmitBox; }
            set { this.settings.DisableSubmitBox = value; }
        }

        public bool RandomizeSubmitboxUrl
        {
            get { return this.settings.RandomizeSubmitboxUrl; }
            set { this.settings.RandomizeSubmitboxUrl = value; }
        }

        public bool SettingsEnableSingleSignOn
        {
            get { return this.settings.SettingsEnableSingleSignOn; }
            set { this.settings.SettingsEnableSingleSignOn = value; }
        }

        public int ArchiveUploadedAttachmentMaxSizeMB
        {
            get { return this.settings.ArchiveUploadedAttachmentMaxSizeMB; }
            set { this.settings.ArchiveUploadedAttachmentMaxSizeMB = value; }
        }

        public int ArchiveDownloadedAttachmentMaxSizeMB
        {
            get { return this.settings.ArchiveDownloadedAttachmentMaxSizeMB; }
            set { this.settings.ArchiveDownloadedAttachmentMaxSizeMB = value; }
        }

        public bool AutoDownloadAndArchiveAttachment
        {
            get { return this.settings.AutoDownloadAndArchiveAttachment; }
            set { this.settings.AutoDownloadAndArchiveAttachment = value; }
        }

        public int RequestTimeoutSecs
        {
            get { return this.settings.RequestTimeoutSecs; }
            set { this.settings.RequestTimeoutSecs = value; }
        }

        public bool SecuPassEnabled
        {
            get { return this.settings.SecuPassEnabled; }
            set { this.settings.SecuPassEnabled = value; }
        }

        public int UnencryptedSegmentSizeBytes
        {
            get { return this.settings.UnencryptedSegmentSizeBytes; }
            set { this.settings.UnencryptedSegmentSizeBytes = value; }
        }

        public int EncryptedSegmentSizeBytes
        {
            get { return this.settings.EncryptedSegmentSizeBytes; }
            set { this.settings.EncryptedSegmentSizeBytes = value; }
        }

        public int SessionPollIntervalSecs
        {
            get { return this.settings.SessionPollIntervalSecs; }
            set { this.settings.SessionPollIntervalSecs = value; }
        }

        public int TimeoutPostProcessingAfterSent
        {
            get { return this.settings.TimeoutPostProcessingAfterSent; }
            set { this.settings.TimeoutPostProcessingAfterSent = value; }
        }

        public bool EnableConditionalAccess
        {
            get { return this.settings.EnableConditionalAccess; }
            set { this.settings.EnableConditionalAccess = value; }
        }

        public bool ModalLoginDialog
        {
            get { return this.settings.ModalLoginDialog; }
            set { this.settings.ModalLoginDialog = value; }
        }

        public string NonBlockingAttachmentFilenames
        {
            get { return this.settings.NonBlockingAttachmentFilenames; }
            set { this.settings.NonBlockingAttachmentFilenames = value; }
        }

        /// <summary>
        /// The store holds the priority as text. The setter writes the enum's ToString name, and
        /// the getter parses it back through ConvertPriorityFromString, so a round trip preserves
        /// any defined member.
        /// </summary>
        public Models.SolrivikNotification.Priority NotificationSecuPassMissingPriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationSecuPassMissingPriority); }
            set { this.settings.NotificationSecuPassMissingPriority = value.ToString(); }
        }

        public Models.SolrivikNotification.Priority NotificationDownloadingPriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationDownloadingPriority); }
            set { this.settings.NotificationDownloadingPriority = value.ToString(); }
        }

        public Models.SolrivikNotification.Priority NotificationDownloadCompletedPriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationDownloadCompletedPriority); }
            set { this.settings.NotificationDownloadCompletedPriority = value.ToString(); }
        }

        public Models.SolrivikNotification.Priority NotificationPendingMailsToReleasePriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationPendingMailsToReleasePriority); }
            set { this.settings.NotificationPendingMailsToReleasePriority = value.ToString(); }
        }

        public Models.SolrivikNotification.Priority NotificationPendingTfaEntriesPriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationPendingTfaEntriesPriority); }
            set { this.settings.NotificationPendingTfaEntriesPriority = value.ToString(); }
        }

        public Models.SolrivikNotification.Priority NotificationBackgroundErrorPriority
        {
            get { return ConvertPriorityFromString(this.settings.NotificationBackgroundErrorPriority); }
            set { this.settings.NotificationBackgroundErrorPriority = value.ToString(); }
        }

        public bool DecryptSentMessage
        {
            get { return this.settings.DecryptSentMessage; }
            set { this.settings.DecryptSentMessage = value; }
        }

        public bool AutoSelectSolrivikAccount
        {
            get { return this.settings.AutoSelectSolrivikAccount; }
            set { this.settings.AutoSelectSolrivikAccount = value; }
        }

        public int SecuPassChangeBatchSize
        {
            get { return this.settings.SecuPassChangeBatchSize; }
            set { this.settings.SecuPassChangeBatchSize = value; }
        }

        public string FileNamesToIncludeRegEx
        {
            get { return this.settings.FileNamesToIncludeRegEx; }
            set { this.settings.FileNamesToIncludeRegEx = value; }
        }

        public string FileNamesToExcludeRegEx
        {
            get { return this.settings.FileNamesToExcludeRegEx; }
            set { this.settings.FileNamesToExcludeRegEx = value; }
        }

        public string SubjectsToIncludeRegEx
        {
            get { return this.settings.SubjectsToIncludeRegEx; }
            set { this.settings.SubjectsToIncludeRegEx = value; }
        }

        public bool IncludeHighImportance
        {
            get { return this.settings.IncludeHighImportance; }
            set { this.settings.IncludeHighImportance = value; }
        }

        public bool DisableNetVersionCheck
        {
            get { return this.settings.DisableNetVersionCheck; }
            set { this.settings.DisableNetVersionCheck = value; }
        }

        public int SolrivikSettingsVersion
        {
            get { return this.settings.SolrivikSettingsVersion; }
            set { this.settings.SolrivikSettingsVersion = value; }
        }


        /// <summary>
        /// Save the users Settings (Based on Default-Settings Properties
        /// </summary>
        public void Save()
        {
            // Persists the current in-memory values of all settings, including any colour defaults
            // a getter wrote back.
            this.settings.Save();
            this.logger.Debug("Saved Application Settings.");
        }

        public bool HasExistingLoginFromPreviousVersion()
        {
            // True only when both the server address and the encrypted user-name field are
            // non-blank. A missing random key does not affect this result, although
            // GetSolrivikUserAccountSettings needs it to decrypt.
            return !String.IsNullOrWhiteSpace(this.settings.SettingsServerAddress) &&
                    !String.IsNullOrWhiteSpace(this.settings.SolrivikOutboxFolderId);
        }

        /// <summary>
        /// Returns null when no server address is stored. Otherwise it always returns an account,
        /// whose user name may be empty.
        /// </summary>
        public Models.SolrivikUserAccount GetSolrivikUserAccountSettings()
        {   
            Models.SolrivikUserAccount account = null;


            // A blank server address skips everything below, so the null assigned above is
            // returned.
            if (!String.IsNullOrWhiteSpace(this.settings.SettingsServerAddress))
            {
                string username = string.Empty;
                string outboxListDisplayName = string.Empty;
                // The user name is kept encrypted in SolrivikOutboxFolderId with
                // SolrivikRandomKey. Both must be present before anything is decrypted.
                if (!string.IsNullOrWhiteSpace(this.settings.SolrivikRandomKey) &&
                    !string.IsNullOrWhiteSpace(this.settings.SolrivikOutboxFolderId))
                {
                    username = Crypto.DecryptStringAes(this.settings.SolrivikOutboxFolderId, this.settings.SolrivikRandomKey);
                    // The display name is decrypted only when a stored value exists and the key
                    // check above passed. Otherwise it stays empty.
                    if (!string.IsNullOrWhiteSpace(this.settings.SolrivikOutboxFolderNameLocalized) )
                    {
                        outboxListDisplayName = Crypto.DecryptStringAes(this.settings.SolrivikOutboxFolderNameLocalized, this.settings.SolrivikRandomKey);
                    }
                }

                // With single sign-on enabled and no decrypted user name, the Windows user name of
                // the current process is used. With single sign-on disabled, an empty user name is
                // passed on as it is.
                if (this.settings.SettingsEnableSingleSignOn && String.IsNullOrWhiteSpace(username))
                {
                    username = System.Environment.UserName;
                }

                // The account is flagged as the default one. Its save-login and single-sign-on
                // flags come directly from the current settings.
                account = new Models.SolrivikUserAccount(
                    this.settings.SettingsServerAddress, 
                    username,
                    outboxListDisplayName, //        displayName,
                    true, //isDefault,
                    this.settings.SettingsSaveLogin,
                    this.settings.SettingsEnableSingleSignOn,
                    false,
                    "");

            }
            return account;
        }

        /// <summary>
        /// Executes patch levels if the SolrivikSettingsVersion is lower.
        /// Updates SolrivikSettingsVersion accordingly
        /// </summary>
        /// <param name="level"></param>
        public void ExecutePatchLevel(int level)
        {
            // Only level 2 has a patch. Any other level, or a settings version already at or above
            // 2, does nothing. Because the version is raised to 2 below, a later call with level 2
            // also does nothing.
            if (level == 2 && this.SolrivikSettingsVersion < level)
            {
                // Clears the legacy login fields, including the key. After this,
                // HasExistingLoginFromPreviousVersion returns false and
                // GetSolrivikUserAccountSettings returns null.
                this.settings.SettingsServerAddress = string.Empty;
                this.settings.SolrivikOutboxFolderId = string.Empty;
                this.settings.SolrivikOutboxFolderNameLocalized = string.Empty;
                this.settings.SolrivikRandomKey = string.Empty;
                // The version is raised together with the cleared fields and saved right away. A
                // restart before any other Save therefore cannot run the patch again or bring the
                // old values back.
                this.settings.SolrivikSettingsVersion = 2;

                this.settings.Save();
            }
        }
        
        private Models.SolrivikNotification.Priority ConvertPriorityFromString(string priorityStr)
        {
            Models.SolrivikNotification.Priority priority;
            // The success flag is ignored. For a null, empty or unknown string, TryParse sets
            // priority to the enum's zero value, so an invalid stored text reads as that member
            // instead of raising an error.
            Enum.TryParse<Models.SolrivikNotification.Priority>(priorityStr, out priority);
            return priority;
        }
    }
}
