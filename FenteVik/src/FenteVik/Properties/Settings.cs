/*
 * Gives the add-in typed access to its options through ApplicationSettingsBase's string-keyed
 * store. Each getter casts whatever is held under the property's own name, and each setter puts a
 * value back under that name. When nothing is stored, the DefaultSettingValue text is converted to
 * the property's type. All code shares one synchronized instance through Default, and values set
 * at run time stay in memory until the inherited Save hands them to the provider named in the
 * SettingsProvider attribute. User-scoped options have setters; the two application-scoped ones
 * are read-only here.
 */
using System.Collections.Specialized;
using System.Configuration;
using FenteVik.Helper;

namespace FenteVik.Properties
{
    /// <summary>
    /// The add-in's settings (what Visual Studio generates from Settings.settings). Values are kept by
    /// SolleVoUserSettingsProvider in %APPDATA%\SOLRIVIK\Outlook Add-In\user.config.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    [SettingsProvider(typeof(SolleVoUserSettingsProvider))]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Built once by the static field initializer. Synchronized makes the base class lock
        /// around every indexer read and write, so these getters and setters may be called from
        /// worker threads as well as the UI thread. Each access is locked on its own, so reading a
        /// setting and then writing it back is not one atomic step.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Returns the shared instance, so a value set through it is seen by every later reader in
        /// the process even before it is saved.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The string key must match the property name exactly: the base class builds its list of
        /// settings by reflecting over properties that carry a scope attribute, and the indexer
        /// looks values up by that name, so a mismatched key throws
        /// SettingsPropertyNotFoundException when the property is used.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AppVersion { get { return (string)this["AppVersion"]; } set { this["AppVersion"] = value; } }

        /// <summary>
        /// With nothing stored, the text "0" is converted by the int type converter, so the getter
        /// returns 0 and the cast to int succeeds; every numeric default below goes through the
        /// same conversion.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ArchiveDownloadedAttachmentMaxSizeMB { get { return (int)this["ArchiveDownloadedAttachmentMaxSizeMB"]; } set { this["ArchiveDownloadedAttachmentMaxSizeMB"] = value; } }

        /// <summary>
        /// Separate key from ArchiveDownloadedAttachmentMaxSizeMB with the same 0 default; changing
        /// one leaves the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ArchiveUploadedAttachmentMaxSizeMB { get { return (int)this["ArchiveUploadedAttachmentMaxSizeMB"]; } set { this["ArchiveUploadedAttachmentMaxSizeMB"] = value; } }

        /// <summary>
        /// Boolean defaults are parsed from "True" or "False"; the parse ignores case, so "true"
        /// would give the same result.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoDownloadAndArchiveAttachment { get { return (bool)this["AutoDownloadAndArchiveAttachment"]; } set { this["AutoDownloadAndArchiveAttachment"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoLogin { get { return (bool)this["AutoLogin"]; } set { this["AutoLogin"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoSelectSolrivikAccount { get { return (bool)this["AutoSelectSolrivikAccount"]; } set { this["AutoSelectSolrivikAccount"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CleanupEnabled { get { return (bool)this["CleanupEnabled"]; } set { this["CleanupEnabled"] = value; } }

        /// <summary>
        /// The colour is kept as plain text; the setter stores any string, and no check in this
        /// class confirms that it is a hex value shaped like the default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("#1c9045")]
        public string CsscolorThemeColorHex { get { return (string)this["CsscolorThemeColorHex"]; } set { this["CsscolorThemeColorHex"] = value; } }

        [UserScopedSetting, DefaultSettingValue("#16770e")]
        public string CsscolorThemeColorHoverHex { get { return (string)this["CsscolorThemeColorHoverHex"]; } set { this["CsscolorThemeColorHoverHex"] = value; } }

        [UserScopedSetting, DefaultSettingValue("#ffffff")]
        public string CsscolorThemeColorTextHex { get { return (string)this["CsscolorThemeColorTextHex"]; } set { this["CsscolorThemeColorTextHex"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DebugMode { get { return (bool)this["DebugMode"]; } set { this["DebugMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DecryptSentMessage { get { return (bool)this["DecryptSentMessage"]; } set { this["DecryptSentMessage"] = value; } }

        /// <summary>
        /// Free text, not an enum: any string can be stored, and "Top" is only the value returned
        /// before one is set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Top")]
        public string DefaultDownloadButtonLocation { get { return (string)this["DefaultDownloadButtonLocation"]; } set { this["DefaultDownloadButtonLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultDownloadDirectory { get { return (string)this["DefaultDownloadDirectory"]; } set { this["DefaultDownloadDirectory"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableAddIn { get { return (bool)this["DisableAddIn"]; } set { this["DisableAddIn"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableNetVersionCheck { get { return (bool)this["DisableNetVersionCheck"]; } set { this["DisableNetVersionCheck"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableSaveAsButton { get { return (bool)this["DisableSaveAsButton"]; } set { this["DisableSaveAsButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableSubmitBox { get { return (bool)this["DisableSubmitBox"]; } set { this["DisableSubmitBox"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DisableUserSettings { get { return (bool)this["DisableUserSettings"]; } set { this["DisableUserSettings"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableConditionalAccess { get { return (bool)this["EnableConditionalAccess"]; } set { this["EnableConditionalAccess"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableExpirationDate { get { return (bool)this["EnableExpirationDate"]; } set { this["EnableExpirationDate"] = value; } }

        /// <summary>
        /// EnableSecurity1 to EnableSecurity4 are four separate keys, each starting as true;
        /// nothing in this class ties them to SettingsSecurityLevel or to one another.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableSecurity1 { get { return (bool)this["EnableSecurity1"]; } set { this["EnableSecurity1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableSecurity2 { get { return (bool)this["EnableSecurity2"]; } set { this["EnableSecurity2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableSecurity3 { get { return (bool)this["EnableSecurity3"]; } set { this["EnableSecurity3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableSecurity4 { get { return (bool)this["EnableSecurity4"]; } set { this["EnableSecurity4"] = value; } }

        /// <summary>
        /// 5242880 is 5 × 1024 × 1024, so the default is 5 MiB. Because the type is int, the
        /// largest storable value is int.MaxValue, 2147483647, just under 2 GiB.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5242880")]
        public int EncryptedSegmentSizeBytes { get { return (int)this["EncryptedSegmentSizeBytes"]; } set { this["EncryptedSegmentSizeBytes"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcludeOnlyIfAllRecipientsInDomain { get { return (bool)this["ExcludeOnlyIfAllRecipientsInDomain"]; } set { this["ExcludeOnlyIfAllRecipientsInDomain"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcludeSolrivikIfSpecificDomain { get { return (bool)this["ExcludeSolrivikIfSpecificDomain"]; } set { this["ExcludeSolrivikIfSpecificDomain"] = value; } }

        /// <summary>
        /// StringCollection cannot be converted from a single string, so its default is kept as
        /// XML; this XML describes an array with no elements and deserializes to an empty
        /// collection rather than null.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public StringCollection ExcludedDomains { get { return (StringCollection)this["ExcludedDomains"]; } set { this["ExcludedDomains"] = value; } }

        /// <summary>
        /// The starting values keep ExpirationDefault (14) between SettingsExpirationMin (1) and
        /// SettingsExpirationMax (30), but the setters do not enforce that order, and a stored
        /// minimum above the maximum is accepted here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("14")]
        public int ExpirationDefault { get { return (int)this["ExpirationDefault"]; } set { this["ExpirationDefault"] = value; } }

        /// <summary>
        /// Holds pattern text only; nothing in this class compiles or validates it, so any string
        /// is stored as given.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FileNamesToExcludeRegEx { get { return (string)this["FileNamesToExcludeRegEx"]; } set { this["FileNamesToExcludeRegEx"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileNamesToIncludeRegEx { get { return (string)this["FileNamesToIncludeRegEx"]; } set { this["FileNamesToIncludeRegEx"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IncludeHighImportance { get { return (bool)this["IncludeHighImportance"]; } set { this["IncludeHighImportance"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IncludeSSLDebug { get { return (bool)this["IncludeSSLDebug"]; } set { this["IncludeSSLDebug"] = value; } }

        /// <summary>
        /// Application-scoped and without a setter, so code cannot change it through this class;
        /// the value comes from the default text unless the provider supplies application-level
        /// data.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("4.0.0")]
        public string MinimumCompatibleServerVersion { get { return (string)this["MinimumCompatibleServerVersion"]; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ModalLoginDialog { get { return (bool)this["ModalLoginDialog"]; } set { this["ModalLoginDialog"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoLoginDialogOnStartup { get { return (bool)this["NoLoginDialogOnStartup"]; } set { this["NoLoginDialogOnStartup"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string NonBlockingAttachmentFilenames { get { return (string)this["NonBlockingAttachmentFilenames"]; } set { this["NonBlockingAttachmentFilenames"] = value; } }

        /// <summary>
        /// Priorities are kept as text such as "High"; the six Notification…Priority keys each have
        /// their own default and accept any string.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationBackgroundErrorPriority { get { return (string)this["NotificationBackgroundErrorPriority"]; } set { this["NotificationBackgroundErrorPriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationDownloadCompletedPriority { get { return (string)this["NotificationDownloadCompletedPriority"]; } set { this["NotificationDownloadCompletedPriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationDownloadingPriority { get { return (string)this["NotificationDownloadingPriority"]; } set { this["NotificationDownloadingPriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationPendingMailsToReleasePriority { get { return (string)this["NotificationPendingMailsToReleasePriority"]; } set { this["NotificationPendingMailsToReleasePriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationPendingTfaEntriesPriority { get { return (string)this["NotificationPendingTfaEntriesPriority"]; } set { this["NotificationPendingTfaEntriesPriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("High")]
        public string NotificationSecuPassMissingPriority { get { return (string)this["NotificationSecuPassMissingPriority"]; } set { this["NotificationSecuPassMissingPriority"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RandomizeSubmitboxUrl { get { return (bool)this["RandomizeSubmitboxUrl"]; } set { this["RandomizeSubmitboxUrl"] = value; } }

        /// <summary>
        /// Read as seconds, the default 100 is one minute and forty seconds.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public int RequestTimeoutSecs { get { return (int)this["RequestTimeoutSecs"]; } set { this["RequestTimeoutSecs"] = value; } }

        /// <summary>
        /// Read-only like MinimumCompatibleServerVersion; only the default text or
        /// application-level data from the provider can set it.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://www.solrivik.example/help")]
        public string SOLRIVIKHelpURL { get { return (string)this["SOLRIVIKHelpURL"]; } }

        /// <summary>
        /// Stored as a plain int with no range applied in this class; 500 is only the value
        /// returned before one is set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("500")]
        public int SecuPassChangeBatchSize { get { return (int)this["SecuPassChangeBatchSize"]; } set { this["SecuPassChangeBatchSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SecuPassEnabled { get { return (bool)this["SecuPassEnabled"]; } set { this["SecuPassEnabled"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectedLanguage { get { return (string)this["SelectedLanguage"]; } set { this["SelectedLanguage"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SendWithSolrivikIfSpecificDomain { get { return (bool)this["SendWithSolrivikIfSpecificDomain"]; } set { this["SendWithSolrivikIfSpecificDomain"] = value; } }

        /// <summary>
        /// Read as seconds, the default 300 is five minutes.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("300")]
        public int SessionPollIntervalSecs { get { return (int)this["SessionPollIntervalSecs"]; } set { this["SessionPollIntervalSecs"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingAttach { get { return (bool)this["SettingAttach"]; } set { this["SettingAttach"] = value; } }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int SettingAttachSize { get { return (int)this["SettingAttachSize"]; } set { this["SettingAttachSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SettingShowSOLRIVIKAttachButton { get { return (bool)this["SettingShowSOLRIVIKAttachButton"]; } set { this["SettingShowSOLRIVIKAttachButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingsAskForSolrivik { get { return (bool)this["SettingsAskForSolrivik"]; } set { this["SettingsAskForSolrivik"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingsAutoSendSolrivik { get { return (bool)this["SettingsAutoSendSolrivik"]; } set { this["SettingsAutoSendSolrivik"] = value; } }

        /// <summary>
        /// Separate from SelectedLanguage; both start as empty text and are written independently.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SettingsDefaultDownloadButtonLanguage { get { return (string)this["SettingsDefaultDownloadButtonLanguage"]; } set { this["SettingsDefaultDownloadButtonLanguage"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingsEnableSingleSignOn { get { return (bool)this["SettingsEnableSingleSignOn"]; } set { this["SettingsEnableSingleSignOn"] = value; } }

        [UserScopedSetting, DefaultSettingValue("30")]
        public int SettingsExpirationMax { get { return (int)this["SettingsExpirationMax"]; } set { this["SettingsExpirationMax"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1")]
        public int SettingsExpirationMin { get { return (int)this["SettingsExpirationMin"]; } set { this["SettingsExpirationMin"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SettingsSaveLogin { get { return (bool)this["SettingsSaveLogin"]; } set { this["SettingsSaveLogin"] = value; } }

        /// <summary>
        /// An int, not an enum: the default is 2, and the setter accepts any integer.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public int SettingsSecurityLevel { get { return (int)this["SettingsSecurityLevel"]; } set { this["SettingsSecurityLevel"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SettingsServerAddress { get { return (string)this["SettingsServerAddress"]; } set { this["SettingsServerAddress"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingsSuppressFormattingWarning { get { return (bool)this["SettingsSuppressFormattingWarning"]; } set { this["SettingsSuppressFormattingWarning"] = value; } }

        /// <summary>
        /// The Show… flags from here through ShowSubmitBoxButton all default to true, so each reads
        /// true until a false value is stored.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowDaysValidInput { get { return (bool)this["ShowDaysValidInput"]; } set { this["ShowDaysValidInput"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowFileNamesForLevel4Mails { get { return (bool)this["ShowFileNamesForLevel4Mails"]; } set { this["ShowFileNamesForLevel4Mails"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowInsertDownloadButton { get { return (bool)this["ShowInsertDownloadButton"]; } set { this["ShowInsertDownloadButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowInsertSubmitBoxLinkButton { get { return (bool)this["ShowInsertSubmitBoxLinkButton"]; } set { this["ShowInsertSubmitBoxLinkButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowSecurityLevelSelection { get { return (bool)this["ShowSecurityLevelSelection"]; } set { this["ShowSecurityLevelSelection"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowSendWithSOLRIVIKButton { get { return (bool)this["ShowSendWithSOLRIVIKButton"]; } set { this["ShowSendWithSOLRIVIKButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowSubmitBoxButton { get { return (bool)this["ShowSubmitBoxButton"]; } set { this["ShowSubmitBoxButton"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SolrivikOutboxFolderId { get { return (string)this["SolrivikOutboxFolderId"]; } set { this["SolrivikOutboxFolderId"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SolrivikOutboxFolderNameLocalized { get { return (string)this["SolrivikOutboxFolderNameLocalized"]; } set { this["SolrivikOutboxFolderNameLocalized"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SolrivikRandomKey { get { return (string)this["SolrivikRandomKey"]; } set { this["SolrivikRandomKey"] = value; } }

        /// <summary>
        /// Starts at 0 when no stored value exists, so a store that never saved this key and one
        /// that saved 0 read the same.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SolrivikSettingsVersion { get { return (int)this["SolrivikSettingsVersion"]; } set { this["SolrivikSettingsVersion"] = value; } }

        /// <summary>
        /// Uses the same empty-array XML default as ExcludedDomains but is a separate key, so the
        /// two lists are read and written independently.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public StringCollection SpecificDomains { get { return (StringCollection)this["SpecificDomains"]; } set { this["SpecificDomains"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SubjectsToIncludeRegEx { get { return (string)this["SubjectsToIncludeRegEx"]; } set { this["SubjectsToIncludeRegEx"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SuppressExcludedRecipientsWarning { get { return (bool)this["SuppressExcludedRecipientsWarning"]; } set { this["SuppressExcludedRecipientsWarning"] = value; } }

        /// <summary>
        /// A plain int defaulting to 3; the setter stores any integer, including 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("3")]
        public int TimeoutPostProcessingAfterSent { get { return (int)this["TimeoutPostProcessingAfterSent"]; } set { this["TimeoutPostProcessingAfterSent"] = value; } }

        /// <summary>
        /// 26214400 is 25 × 1024 × 1024, five times the 5 MiB default of EncryptedSegmentSizeBytes.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("26214400")]
        public int UnencryptedSegmentSizeBytes { get { return (int)this["UnencryptedSegmentSizeBytes"]; } set { this["UnencryptedSegmentSizeBytes"] = value; } }
    }
}
