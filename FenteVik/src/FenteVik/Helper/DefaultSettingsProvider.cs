/*
 * Reads default settings for the add-in from one registry subkey, trying the local-machine hive
 * first and then the current-user hive, and exposes each value through a getter.
 * LoadDefaultSettingsFromRegistry must run before the getters return loaded data; until then every
 * field holds its C# default or its field initializer. LoadValuesFromKey reads every value through
 * LoadStringValue, LoadIntValue, LoadPositiveIntValue and LoadBooleanValue, which turn missing or
 * wrongly typed values into null, -1, 0 or false. It then applies fallbacks and clamps to some
 * numbers and logs the result. GetAmplitudeDeviceId is separate from this flow and keeps a GUID
 * persisted in a file.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace FenteVik.Helper
{
    /// <summary>
    /// Holds one snapshot of the registry defaults in private fields. Each Get method returns a
    /// field as loaded, and a few return its negation. None of them reads the registry itself, so
    /// values change only when LoadDefaultSettingsFromRegistry runs again.
    /// </summary>
    internal class DefaultSettingsProvider
    {
        /// <summary>
        /// Relative path opened under both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER. Every value
        /// name below is read from this one subkey, and the registry matches value names
        /// case-insensitively.
        /// </summary>
        private const string DEFAULT_SETTINGS_SUBKEY = @"Software\SOLRIVIK\Outlook Plug-in";
        private const string KEY_NAME_SERVER_URL = "DefaultServerURL";
        private const string KEY_NAME_ATTACHMENT_SIZE = "DefaultAttachmentSizeLimit";
        private const string KEY_NAME_ALWAYS_SEND_WITH_SOLRIVIK = "DefaultAlwaysSendWithSOLRIVIK";
        private const string KEY_NAME_EXCLUDED_RECIPIENTS_DOMAINS = "RecipientsExcludedDomains";
        private const string KEY_NAME_EXCLUDE_ONLY_IF_ALL_RECIPIENTS_IN_DOMAIN = "ExcludeOnlyIfAllRecipientsInDomain";
        private const string KEY_NAME_SPECIFIC_RECIPIENTS_DOMAINS = "RecipientsSpecificDomains";
        private const string KEY_NAME_SECURITY_LEVEL = "DefaultSecurityLevel";
        private const string KEY_NAME_EXPIRATION_PERIOD = "DefaultExpirationPeriod";
        private const string KEY_NAME_SAVE_USER_DATA = "SaveUserData";
        private const string KEY_NAME_SUPPRESS_FORMATTING_WARNING = "SuppressFormattingWarning";
        private const string KEY_NAME_SUPPRESS_EXCLUDED_RECIPIENTS_WARNING = "SuppressExcludedRecipientsWarning";
        private const string KEY_NAME_SECURITY_CHECK = "SecurityCheck";
        private const string KEY_NAME_AUTO_LOGIN = "AutoLogin";
        private const string KEY_NAME_NO_LOGIN_DIALOG_ON_STARTUP = "NoLoginDialogOnStartup";
        private const string KEY_NAME_DISABLE_USER_SETTINGS = "DisableUserSettings";
        private const string KEY_NAME_SHOW_SOLRIVIK_ATTACH_BUTTON = "ShowSOLRIVIKAttachButton";
        private const string KEY_NAME_SELECTED_LANGUAGE = "SelectedLanguage";
        private const string KEY_NAME_DEFAULT_DOWNLOAD_DIRECTORY = "DefaultDownloadDirectory";
        private const string KEY_NAME_DEFAULT_DOWNLOAD_BUTTON_LANGUAGE = "DefaultDownloadButtonLanguage";
        private const string KEY_NAME_DEFAULT_DOWNLOAD_BUTTON_LOCATION = "DefaultDownloadButtonLocation";
        private const string KEY_NAME_HIDE_INSERT_DOWNLOAD_BUTTON = "HideInsertDownloadButton";
        private const string KEY_NAME_HIDE_SEND_WITH_SOLRIVIK_BUTTON = "HideSendWithSOLRIVIKButton";
        private const string KEY_NAME_HIDE_SUBMITBOX_BUTTON = "HideSubmitBoxButton";
        private const string KEY_NAME_HIDE_INSERT_SUBMITBOX_LINK_BUTTON = "HideInsertSubmitBoxLinkButton";
        private const string KEY_NAME_HIDE_SECURITY_LEVEL_SELECTION = "HideSecurityLevelSelection";
        private const string KEY_NAME_HIDE_DAYS_VALID_INPUT = "HideDaysValidInput";
        private const string KEY_NAME_HIDE_FILE_NAMES_FOR_LEVEL4_MAILS = "HideFileNamesForLevel4Mails";
        private const string KEY_NAME_ENABLE_SSO = "EnableSSO";
        private const string KEY_NAME_ENABLE_SAML = "EnableSAML";
        private const string KEY_NAME_ARCHIVE_UPLOADED_ATTACHMENT_MAXSIZEMB = "ArchiveUploadedAttachmentMaxSizeMB";
        private const string KEY_NAME_ARCHIVE_DOWNLOADED_ATTACHMENT_MAXSIZEMB = "ArchiveDownloadedAttachmentMaxSizeMB";
        private const string KEY_NAME_AUTO_DOWNLOAD_AND_ARCHIVE_ATTACHMENT = "AutoDownloadAndArchiveAttachment";
        private const string KEY_NAME_REQUEST_TIMEOUT_SECS = "RequestTimeoutSecs";
        private const string KEY_NAME_UNENCRYPTED_SEGMENT_SIZE_BYTES = "UnencryptedSegmentSizeBytes";
        private const string KEY_NAME_ENCRYPTED_SEGMENT_SIZE_BYTES = "EncryptedSegmentSizeBytes";
        private const string KEY_NAME_SESSION_POLL_INTERVAL_SECS = "SessionPollIntervalSecs";
        private const string KEY_NAME_NOTIFICATION_SECUPASS_MISSING_PRIORITY = "NotificationSecuPassMissingPriority";
        private const string KEY_NAME_NOTIFICATION_PENDING_MAILS_TO_RELEASE_PRIORITY = "NotificationPendingMailsToReleasePriority";
        private const string KEY_NAME_NOTIFICATION_PENDING_TFA_ENTRIES_PRIORITY = "NotificationPendingTfaEntriesPriority";
        private const string KEY_NAME_NOTIFICATION_DOWNLOADING_PRIORITY = "NotificationDownloadingPriority";
        private const string KEY_NAME_NOTIFICATION_DOWNLOAD_COMPLETED_PRIORITY = "NotificationDownloadCompletedPriority";
        private const string KEY_NAME_NOTIFICATION_BACKGROUND_ERROR_PRIORITY = "NotificationBackgroundErrorPriority";
        private const string KEY_NAME_DECRYPT_SENT_MESSAGE = "DecryptSentMessage";
        private const string KEY_NAME_DISABLEAUTOFTAPIACCOUNTSELECTION = "DisableAutoSolrivikAccountSelection";
        private const string KEY_NAME_SECUPASS_CHANGE_BATCH_SIZE = "SecuPassChangeBatchSize";
        private const string KEY_NAME_FILENAMES_TO_INCLUDE_REGEX = "FileNamesToIncludeRegEx";
        private const string KEY_NAME_FILENAMES_TO_EXCLUDE_REGEX = "FileNamesToExcludeRegEx";
        private const string KEY_NAME_SUBJECTS_TO_INCLUDE_REGEX = "SubjectsToIncludeRegEx";
        private const string KEY_NAME_INCLUDE_HIGH_IMPORTANCE = "IncludeHighImportance";
        private const string KEY_NAME_DISABLE_NET_VERSION_CHECK = "DisableNetVersionCheck";
        private const string KEY_NAME_DISABLE_SAVE_AS_BUTTON = "DisableSaveAsButton";
        private const string KEY_NAME_TIMEOUT_POSTPROCESSING_AFTER_SENT = "TimeoutPostProcessingAfterSent";
        private const string KEY_NAME_ENABLE_CONDITIONAL_ACCESS = "EnableConditionalAccess";
        private const string KEY_NAME_TRACING_MODE = "TracingMode";
        private const string KEY_NAME_NON_BLOCKING_ATTACHMENT_FILENAMES = "NonBlockingAttachmentFilenames";
        private const string KEY_NAME_MODAL_LOGIN_DIALOG = "ModalLoginDialog";

        /// <summary>
        /// Fallbacks applied in LoadValuesFromKey when the matching registry value is missing or
        /// below 1. The segment sizes are bytes: 26214400 is 25 × 1024 × 1024 and 5242880 is 5 ×
        /// 1024 × 1024. They are applied only when a key is loaded, so a provider that found no
        /// subkey reports 0 for these settings.
        /// </summary>
        private const int DEFAULT_REQUEST_TIMEOUT = 100;
        private const int DEFAULT_UNENCRYPTED_SEGMENT_SIZE = 26214400;
        private const int DEFAULT_ENCRYPTED_SEGMENT_SIZE = 5242880;
        private const int DEFAULT_SESSION_POLL_INTERVAL = 300;
        private const int DEFAULT_SEC_PASS_CHANGE_BATCH_SIZE = 500;

        /// <summary>
        /// Starts as null and stays null if no subkey is found, or if the value is missing or is
        /// not a string.
        /// </summary>
        private string defaultServerAddress = null;
        /// <summary>
        /// Initialized to -1, the same value LoadIntValue yields for a missing DWORD, so -1 reads
        /// as "not configured" both before and after loading.
        /// </summary>
        private int defaultAttachmentLimitSize = -1;
        private bool defaultAlwaysSendWithSolrivik;
        /// <summary>
        /// This field and specificDomains are rebuilt as new collections on every load from
        /// semicolon-separated strings. Both are null until the first successful load, so callers
        /// of GetExcludedDomains and GetSpecificDomains must handle null.
        /// </summary>
        private StringCollection excludedDomains;
        private bool excludeOnlyIfAllRecipientsInDomain;
        private StringCollection specificDomains;
        private int defaultSecurityLevel;
        private int defaultExpirationPeriod;
        private bool saveUserData;
        private bool suppressFormattingWarning;
        private bool suppressExcludedRecipientsWarning;
        private bool securityCheck;
        private bool autoLogin;
        private bool noLoginDialogOnStartup;
        private bool disableUserSettings;
        private bool showSolrivikAttachButton;
        private string selectedLanguage;
        private string defaultDownloadDirectory;
        private string defaultDownloadButtonLanguage;
        private string defaultDownloadButtonLocation;
        private bool enableSso;
        /// <summary>
        /// Read from the registry only when enableSso is false. Otherwise it keeps its earlier
        /// value, which is false on a fresh instance, so a single load on a fresh instance leaves
        /// at most one of the two login flags true.
        /// </summary>
        private bool enableSaml;
        private bool hideInsertDownloadButton;
        private bool hideSendWithSolrivikButton;
        private bool hideSubmitBoxButton;
        private bool hideInsertSubmitBoxLinkButton;
        private bool hideSecurityLevelSelection;
        private bool hideDaysValidInput;
        private bool hideFileNamesForLevel4Mails;
        private int archiveUploadedAttachmentMaxSizeMB;
        private int archiveDownloadedAttachmentMaxSizeMB;
        /// <summary>
        /// Read only when archiveDownloadedAttachmentMaxSizeMB is above 0. Otherwise it keeps its
        /// earlier value, which is false on a fresh instance.
        /// </summary>
        private bool autoDownloadAndArchiveAttachment;
        private int requestTimeoutSecs;
        private int unencryptedSegmentSizeBytes;
        private int encryptedSegmentSizeBytes;
        private int sessionPollIntervalSecs;
        private string notificationSecuPassMissingPriority;
        private string notificationPendingMailsToReleasePriority;
        private string notificationPendingTfaEntriesPriority;
        private string notificationDownloadingPriority;
        private string notificationDownloadCompletedPriority;
        private string notificationBackgroundErrorPriority;
        private bool decryptSentMessage;
        private bool disableAutoSolrivikAccountSelection;
        private int secuPassChangeBatchSize;
        private string fileNamesToIncludeRegEx;
        private string fileNamesToExcludeRegEx;
        private string subjectsToIncludeRegEx;
        private bool includeHighImportance;
        private bool disableNetVersionCheck;
        private bool disableSaveAsButton;
        /// <summary>
        /// Ends in the range 0 to 30 after a load. Values above 30 are cut to 30, and negatives,
        /// including the -1 for a missing value, become 3.
        /// </summary>
        private int timeoutPostProcessingAfterSent;
        private bool enableConditionalAccess;
        private bool tracingMode;
        private string nonBlockingAttachmentFilenames;
        private bool modalLoginDialog;

        /// <summary>
        /// Returns true when the subkey was found and loaded from HKEY_LOCAL_MACHINE, and otherwise
        /// tries HKEY_CURRENT_USER. False means neither attempt returned true; fields change only
        /// under a hive whose subkey could be opened.
        /// </summary>
        public bool LoadDefaultSettingsFromRegistry()
        {
            // Machine-wide settings win. When they load, the per-user subkey is not read at all,
            // so a user can neither override a value set under HKEY_LOCAL_MACHINE nor supply a
            // value the machine key leaves out.
            if (LoadDefaultSettingsFromRegistry(Registry.LocalMachine))
            {
                return true;
            }

            // Reached when the machine subkey is absent or closing it threw. In the second case
            // the machine values were already loaded, and the user subkey, if present, overwrites
            // the fields again.
            return LoadDefaultSettingsFromRegistry(Registry.CurrentUser);
        }

        /// <summary>
        /// Returns a GUID kept in the file named by ConfigurationHelper.GetDeviceIdConfigPath. When
        /// the file's first line is not a valid GUID, it creates or replaces the file with a new
        /// GUID, so repeated calls return the same value once the file has been written.
        /// </summary>
        public System.Guid GetAmplitudeDeviceId()
        {
            // Candidate used only when the file yields no valid GUID; it is generated on every
            // call even when the stored one is returned.
            System.Guid id = System.Guid.NewGuid();
            string contentAsString = "";
            System.Guid idFromFile;
            string filepath = ConfigurationHelper.GetDeviceIdConfigPath();
            // Any read failure leaves contentAsString empty, so the parse below fails and a new
            // GUID is written. Failures include a missing or locked file and an empty file, since
            // First throws when there are no lines.
            try
            {
                // ReadLines reads lazily, so only the first line is read and any later lines are
                // ignored.
                contentAsString = System.IO.File.ReadLines(filepath).First();
            }
            catch (System.Exception)
            {
            }
            // Guid.TryParse accepts the default format that Guid.ToString writes below, so a file
            // written by this method parses on the next call.
            if (System.Guid.TryParse(contentAsString, out idFromFile))
            {
                id = idFromFile;
            }
            else
            {
                // Overwrites the whole file with the new GUID and no line break. Exceptions from
                // this write, such as a missing directory or denied access, are not caught here
                // and reach the caller.
                System.IO.File.WriteAllText(filepath, id.ToString());
            }
            return id;
        }

        /// <summary>
        /// Opens the subkey read-only under the given hive, loads every value into the fields, then
        /// closes the key. Returns false if the hive or subkey is missing or if closing throws.
        /// </summary>
        private bool LoadDefaultSettingsFromRegistry(RegistryKey rootKey)
        {
            if (rootKey == null)
            {
                return false;
            }

            // OpenSubKey returns null rather than throwing when the path does not exist, which is
            // the normal "not configured" case for a hive.
            RegistryKey key = rootKey.OpenSubKey(DEFAULT_SETTINGS_SUBKEY);
            if (key == null)
            {
                return false;
            }

            // Registry-read errors do not stop the load: each helper catches its own exceptions
            // and substitutes a default, so a key with missing or wrongly typed values still
            // counts as loaded.
            LoadValuesFromKey(key);

            try
            {
                key.Close();
            }
            catch (System.Exception)
            {
                // A failed close reports the hive as not loaded even though the fields were
                // already set from it, which makes the caller move on to the next hive.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every known value from the open key into the fields in one pass, applies
        /// fallbacks where a usable number is needed, then logs the outcome. Order matters only
        /// where one value gates another: enableSso decides whether SAML is read, and
        /// archiveDownloadedAttachmentMaxSizeMB decides whether auto-download is read.
        /// </summary>
        private void LoadValuesFromKey(RegistryKey subkey)
        {
            // A string comes back null for a missing value or for a value of another type, such as
            // a DWORD; it is not replaced by an empty default.
            defaultServerAddress = LoadStringValue(subkey, KEY_NAME_SERVER_URL);
            // Plain int settings like this one keep -1 for a missing value with no fallback. The
            // expiration period and security level also read -1 when unset; only the values
            // checked further down get defaults.
            defaultAttachmentLimitSize = LoadIntValue(subkey, KEY_NAME_ATTACHMENT_SIZE);
            defaultAlwaysSendWithSolrivik = LoadBooleanValue(subkey, KEY_NAME_ALWAYS_SEND_WITH_SOLRIVIK);
            defaultExpirationPeriod = LoadIntValue(subkey, KEY_NAME_EXPIRATION_PERIOD);
            defaultSecurityLevel = LoadIntValue(subkey, KEY_NAME_SECURITY_LEVEL);
            saveUserData = LoadBooleanValue(subkey, KEY_NAME_SAVE_USER_DATA);
            suppressFormattingWarning = LoadBooleanValue(subkey, KEY_NAME_SUPPRESS_FORMATTING_WARNING);
            suppressExcludedRecipientsWarning = LoadBooleanValue(subkey, KEY_NAME_SUPPRESS_EXCLUDED_RECIPIENTS_WARNING);
            securityCheck = LoadBooleanValue(subkey, KEY_NAME_SECURITY_CHECK);
            autoLogin = LoadBooleanValue(subkey, KEY_NAME_AUTO_LOGIN);
            noLoginDialogOnStartup = LoadBooleanValue(subkey, KEY_NAME_NO_LOGIN_DIALOG_ON_STARTUP);
            disableUserSettings = LoadBooleanValue(subkey, KEY_NAME_DISABLE_USER_SETTINGS);
            showSolrivikAttachButton = LoadBooleanValue(subkey, KEY_NAME_SHOW_SOLRIVIK_ATTACH_BUTTON);
            selectedLanguage = LoadStringValue(subkey, KEY_NAME_SELECTED_LANGUAGE);
            defaultDownloadDirectory = LoadStringValue(subkey, KEY_NAME_DEFAULT_DOWNLOAD_DIRECTORY);
            defaultDownloadButtonLanguage = LoadStringValue(subkey, KEY_NAME_DEFAULT_DOWNLOAD_BUTTON_LANGUAGE);
            defaultDownloadButtonLocation = LoadStringValue(subkey, KEY_NAME_DEFAULT_DOWNLOAD_BUTTON_LOCATION);
            // prefer SSO over SAML if both SSO and SAML is set to enabled.
            // FullScreenLoginDialog only supports one login method and as such SSO would need priority
            // since SAML can be automated in the browser as if a real user logs in.
            enableSso = LoadBooleanValue(subkey, KEY_NAME_ENABLE_SSO);
            // When enableSso is true, this branch is skipped and any SAML value in the registry is
            // ignored entirely. enableSaml is not reset to false here.
            if (!enableSso)
            {
                enableSaml = LoadBooleanValue(subkey, KEY_NAME_ENABLE_SAML);
            }
            hideInsertDownloadButton = LoadBooleanValue(subkey, KEY_NAME_HIDE_INSERT_DOWNLOAD_BUTTON);
            hideSendWithSolrivikButton = LoadBooleanValue(subkey, KEY_NAME_HIDE_SEND_WITH_SOLRIVIK_BUTTON);
            hideSubmitBoxButton = LoadBooleanValue(subkey, KEY_NAME_HIDE_SUBMITBOX_BUTTON);
            hideInsertSubmitBoxLinkButton = LoadBooleanValue(subkey, KEY_NAME_HIDE_INSERT_SUBMITBOX_LINK_BUTTON);
            hideSecurityLevelSelection = LoadBooleanValue(subkey, KEY_NAME_HIDE_SECURITY_LEVEL_SELECTION);
            hideDaysValidInput = LoadBooleanValue(subkey, KEY_NAME_HIDE_DAYS_VALID_INPUT);
            hideFileNamesForLevel4Mails = LoadBooleanValue(subkey, KEY_NAME_HIDE_FILE_NAMES_FOR_LEVEL4_MAILS);
            decryptSentMessage = LoadBooleanValue(subkey, KEY_NAME_DECRYPT_SENT_MESSAGE);
            disableAutoSolrivikAccountSelection = LoadBooleanValue(subkey, KEY_NAME_DISABLEAUTOFTAPIACCOUNTSELECTION);
            // Missing, wrongly typed or negative sizes become 0 here rather than -1, so 0 is the
            // only "off" value callers see for these two limits.
            archiveUploadedAttachmentMaxSizeMB = LoadPositiveIntValue(subkey, KEY_NAME_ARCHIVE_UPLOADED_ATTACHMENT_MAXSIZEMB);
            archiveDownloadedAttachmentMaxSizeMB = LoadPositiveIntValue(subkey, KEY_NAME_ARCHIVE_DOWNLOADED_ATTACHMENT_MAXSIZEMB);
            // Auto-download is read only with a positive download archive limit. For example,
            // ArchiveDownloadedAttachmentMaxSizeMB = 0 with AutoDownloadAndArchiveAttachment = 1
            // leaves the flag unread.
            if (archiveDownloadedAttachmentMaxSizeMB > 0)
            {
                autoDownloadAndArchiveAttachment = LoadBooleanValue(subkey, KEY_NAME_AUTO_DOWNLOAD_AND_ARCHIVE_ATTACHMENT);
            }
            requestTimeoutSecs = LoadIntValue(subkey, KEY_NAME_REQUEST_TIMEOUT_SECS);
            // Any value below 1 falls back to 100 seconds, including the -1 for a missing value
            // and an explicit 0. For example, RequestTimeoutSecs = 0 yields 100, while 5 stays 5.
            if (requestTimeoutSecs < 1)
            {
                requestTimeoutSecs = DEFAULT_REQUEST_TIMEOUT;
            }
            // Segment sizes follow the same rule. A missing value gives -1, which becomes 26214400
            // bytes; a configured 1048576 is kept as is, and there is no upper bound.
            unencryptedSegmentSizeBytes = LoadIntValue(subkey, KEY_NAME_UNENCRYPTED_SEGMENT_SIZE_BYTES);
            if (unencryptedSegmentSizeBytes < 1)
            {
                unencryptedSegmentSizeBytes = DEFAULT_UNENCRYPTED_SEGMENT_SIZE;
            }
            // Missing or non-positive values become 5242880 bytes; nothing ties this size to the
            // unencrypted segment size.
            encryptedSegmentSizeBytes = LoadIntValue(subkey, KEY_NAME_ENCRYPTED_SEGMENT_SIZE_BYTES);
            if (encryptedSegmentSizeBytes < 1)
            {
                encryptedSegmentSizeBytes = DEFAULT_ENCRYPTED_SEGMENT_SIZE;
            }
            // A poll interval below 1 second, or a missing one, becomes 300 seconds.
            sessionPollIntervalSecs = LoadIntValue(subkey, KEY_NAME_SESSION_POLL_INTERVAL_SECS);
            if (sessionPollIntervalSecs < 1)
            {
                sessionPollIntervalSecs = DEFAULT_SESSION_POLL_INTERVAL;
            }
            // A batch size below 1, or a missing one, becomes 500.
            secuPassChangeBatchSize = LoadIntValue(subkey, KEY_NAME_SECUPASS_CHANGE_BATCH_SIZE);
            if (secuPassChangeBatchSize < 1)
            {
                secuPassChangeBatchSize = DEFAULT_SEC_PASS_CHANGE_BATCH_SIZE;
            }
            // Priority strings are stored as read, with no check against expected names, so any
            // text or null reaches callers of the notification getters.
            notificationSecuPassMissingPriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_SECUPASS_MISSING_PRIORITY);
            notificationPendingMailsToReleasePriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_PENDING_MAILS_TO_RELEASE_PRIORITY);
            notificationPendingTfaEntriesPriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_PENDING_TFA_ENTRIES_PRIORITY);
            notificationDownloadingPriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_DOWNLOADING_PRIORITY);
            notificationDownloadCompletedPriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_DOWNLOAD_COMPLETED_PRIORITY);
            notificationBackgroundErrorPriority = LoadStringValue(subkey, KEY_NAME_NOTIFICATION_BACKGROUND_ERROR_PRIORITY);

            // A fresh collection replaces the previous one, so entries from an earlier load never
            // accumulate.
            excludedDomains = new StringCollection();
            string excludedDomainsString = LoadStringValue(subkey, KEY_NAME_EXCLUDED_RECIPIENTS_DOMAINS);
            if (!string.IsNullOrEmpty(excludedDomainsString))
            {
                // Split keeps empty entries and surrounding spaces. For example, "a.com;;b.com "
                // gives "a.com", "" and "b.com " as three items, so consumers see the domains
                // exactly as written.
                excludedDomains.AddRange(excludedDomainsString.Split(new char[] { ';' }));
            }
            excludeOnlyIfAllRecipientsInDomain = LoadBooleanValue(subkey, KEY_NAME_EXCLUDE_ONLY_IF_ALL_RECIPIENTS_IN_DOMAIN);
            // Built the same way as excludedDomains: a new collection on each load, left empty
            // when the value is missing or empty.
            specificDomains = new StringCollection();
            string specificDomainsString = LoadStringValue(subkey, KEY_NAME_SPECIFIC_RECIPIENTS_DOMAINS);
            if (!string.IsNullOrEmpty(specificDomainsString))
            {
                specificDomains.AddRange(specificDomainsString.Split(new char[] { ';' }));
            }

            // Regular expression texts are kept as strings and are not compiled or validated here,
            // so an invalid pattern only shows up where a caller uses it.
            fileNamesToIncludeRegEx = LoadStringValue(subkey, KEY_NAME_FILENAMES_TO_INCLUDE_REGEX);
            fileNamesToExcludeRegEx = LoadStringValue(subkey, KEY_NAME_FILENAMES_TO_EXCLUDE_REGEX);
            subjectsToIncludeRegEx = LoadStringValue(subkey, KEY_NAME_SUBJECTS_TO_INCLUDE_REGEX);
            includeHighImportance = LoadBooleanValue(subkey, KEY_NAME_INCLUDE_HIGH_IMPORTANCE);
            disableNetVersionCheck = LoadBooleanValue(subkey, KEY_NAME_DISABLE_NET_VERSION_CHECK);
            disableSaveAsButton = LoadBooleanValue(subkey, KEY_NAME_DISABLE_SAVE_AS_BUTTON);
            // Read raw and clamped below. A missing value makes LoadIntValue return -1, which the
            // second check turns into 3.
            timeoutPostProcessingAfterSent = LoadIntValue(subkey, KEY_NAME_TIMEOUT_POSTPROCESSING_AFTER_SENT);

            // The upper clamp runs first: 45 becomes 30. Because 30 is positive, the lower check
            // can never undo it.
            if (timeoutPostProcessingAfterSent > 30)
            {
                timeoutPostProcessingAfterSent = 30;
            }

            // Only negatives are replaced, so an explicit 0 is kept as 0. For example, -5 or a
            // missing value gives 3.
            if (timeoutPostProcessingAfterSent < 0)
            {
                timeoutPostProcessingAfterSent = 3;
            }

            enableConditionalAccess = LoadBooleanValue(subkey, KEY_NAME_ENABLE_CONDITIONAL_ACCESS);
            tracingMode = LoadBooleanValue(subkey, KEY_NAME_TRACING_MODE);
            nonBlockingAttachmentFilenames = LoadStringValue(subkey, KEY_NAME_NON_BLOCKING_ATTACHMENT_FILENAMES);
            modalLoginDialog = LoadBooleanValue(subkey, KEY_NAME_MODAL_LOGIN_DIALOG);

            // The raw domain strings are passed on, so the log shows them as configured rather
            // than as collection objects.
            LogLoadedValues(excludedDomainsString, specificDomainsString);
        }

        /// <summary>
        /// Writes one Info line per logged field to the add-in log, once at the end of every load.
        /// excludeOnlyIfAllRecipientsInDomain, disableAutoSolrivikAccountSelection, tracingMode and
        /// nonBlockingAttachmentFilenames do not appear, so a newly loaded field shows up in the
        /// log only if it gets its own line here.
        /// </summary>
        private void LogLoadedValues(string excludedDomainsString, string specificDomainsString)
        {
            ThisAddIn.log.Info("Loaded values from registry:");
            ThisAddIn.log.Info("defaultServerAddress: " + defaultServerAddress);
            ThisAddIn.log.Info("defaultAttachmentLimitSize: " + defaultAttachmentLimitSize);
            ThisAddIn.log.Info("defaultAlwaysSendWithSolrivik: " + defaultAlwaysSendWithSolrivik);
            // Whitespace-only or null domain strings are logged as empty, so a blank registry
            // value and a missing one look the same.
            ThisAddIn.log.Info("excludedDomains: " + (!string.IsNullOrWhiteSpace(excludedDomainsString) ? excludedDomainsString : ""));
            ThisAddIn.log.Info("specificDomains: " + (!string.IsNullOrWhiteSpace(specificDomainsString) ? specificDomainsString : ""));
            ThisAddIn.log.Info("defaultDownloadDirectory: " + defaultDownloadDirectory);
            ThisAddIn.log.Info("defaultExpirationPeriod: " + defaultExpirationPeriod);
            ThisAddIn.log.Info("defaultSecurityLevel: " + defaultSecurityLevel);
            ThisAddIn.log.Info("saveUserData: " + saveUserData);
            ThisAddIn.log.Info("suppressFormattingWarning: " + suppressFormattingWarning);
            ThisAddIn.log.Info("suppressExcludedRecipientsWarning: " + suppressExcludedRecipientsWarning);
            ThisAddIn.log.Info("securityCheck: " + securityCheck);
            ThisAddIn.log.Info("autoLogin: " + autoLogin);
            ThisAddIn.log.Info("noLoginDialogOnStartup: " + noLoginDialogOnStartup);
            ThisAddIn.log.Info("disableUserSettings: " + disableUserSettings);
            ThisAddIn.log.Info("showSolrivikAttachButton: " + showSolrivikAttachButton);
            ThisAddIn.log.Info("selectedLanguage: " + selectedLanguage);
            ThisAddIn.log.Info("defaultDownloadButtonLanguage: " + defaultDownloadButtonLanguage);
            ThisAddIn.log.Info("defaultDownloadButtonLocation: " + defaultDownloadButtonLocation);
            ThisAddIn.log.Info("enableSso: " + enableSso);
            ThisAddIn.log.Info("enableSaml: " + enableSaml);
            ThisAddIn.log.Info("hideInsertDownloadButton: " + hideInsertDownloadButton);
            ThisAddIn.log.Info("hideSendWithSolrivikButton: " + hideSendWithSolrivikButton);
            ThisAddIn.log.Info("hideSubmitBoxButton: " + hideSubmitBoxButton);
            ThisAddIn.log.Info("hideInsertSubmitBoxLinkButton: " + hideInsertSubmitBoxLinkButton);
            ThisAddIn.log.Info("hideSecurityLevelSelection: " + hideSecurityLevelSelection);
            ThisAddIn.log.Info("hideDaysValidInput: " + hideDaysValidInput);
            ThisAddIn.log.Info("hideFileNamesForLevel4Mails: " + hideFileNamesForLevel4Mails);
            ThisAddIn.log.Info("archiveUploadedAttachmentMaxSizeMB: " + archiveUploadedAttachmentMaxSizeMB);
            ThisAddIn.log.Info("archiveDownloadedAttachmentMaxSizeMB: " + archiveDownloadedAttachmentMaxSizeMB);
            ThisAddIn.log.Info("autoDownloadAndArchiveAttachment: " + autoDownloadAndArchiveAttachment);
            ThisAddIn.log.Info("requestTimeoutSecs: " + requestTimeoutSecs);
            ThisAddIn.log.Info("unencryptedSegmentSizeBytes: " + unencryptedSegmentSizeBytes);
            ThisAddIn.log.Info("encryptedSegmentSizeBytes: " + encryptedSegmentSizeBytes);
            ThisAddIn.log.Info("sessionPollIntervalSecs: " + sessionPollIntervalSecs);
            ThisAddIn.log.Info("notificationSecuPassMissingPriority: " + notificationSecuPassMissingPriority);
            ThisAddIn.log.Info("notificationPendingMailsToReleasePriority: " + notificationPendingMailsToReleasePriority);
            ThisAddIn.log.Info("notificationPendingTfaEntriesPriority: " + notificationPendingTfaEntriesPriority);
            ThisAddIn.log.Info("notificationDownloadingPriority: " + notificationDownloadingPriority);
            ThisAddIn.log.Info("notificationDownloadCompletedPriority: " + notificationDownloadCompletedPriority);
            ThisAddIn.log.Info("notificationBackgroundErrorPriority: " + notificationBackgroundErrorPriority);
            ThisAddIn.log.Info("decryptSentMessage: " + decryptSentMessage);
            ThisAddIn.log.Info("secuPassChangeBatchSize: " + secuPassChangeBatchSize);
            ThisAddIn.log.Info("fileNamesToIncludeRegEx: " + fileNamesToIncludeRegEx);
            ThisAddIn.log.Info("fileNamesToExcludeRegEx: " + fileNamesToExcludeRegEx);
            ThisAddIn.log.Info("subjectsToIncludeRegEx: " + subjectsToIncludeRegEx);
            ThisAddIn.log.Info("includeHighImportance: " + includeHighImportance);
            ThisAddIn.log.Info("disableNetVersionCheck: " + disableNetVersionCheck);
            ThisAddIn.log.Info("disableSaveAsButton: " + disableSaveAsButton);
            ThisAddIn.log.Info("timeoutPostProcessingAfterSent: " + timeoutPostProcessingAfterSent);
            ThisAddIn.log.Info("enableConditionalAccess: " + enableConditionalAccess);
            ThisAddIn.log.Info("modalLoginDialog: " + modalLoginDialog);
        }

        /// <summary>
        /// Returns the value cast to string, or null when the value is missing, because casting a
        /// null object to string simply gives null. A value of another registry type makes the cast
        /// throw; that is logged as an error and also yields null.
        /// </summary>
        private string LoadStringValue(RegistryKey subkey, string valueName)
        {
            try
            {
                return (string)subkey.GetValue(valueName);
            }
            catch (System.NullReferenceException)
            {
                ThisAddIn.log.Debug(string.Format("No string value found in registry '{0}\\{1}'", subkey.Name, valueName));
                return null;
            }
            catch (System.Exception ex)
            {
                ThisAddIn.log.Error(string.Format("Error load string value from registry '{0}\\{1}': {2}", subkey.Name, valueName, ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Returns the value as int, which matches a REG_DWORD. A missing value makes GetValue
        /// return null, and unboxing that to int throws NullReferenceException, logged at Debug
        /// level, giving -1. Other types, such as a REG_SZ "5" or a REG_QWORD, throw
        /// InvalidCastException, are logged as errors and also give -1, so callers cannot tell a
        /// stored -1 from an absent value.
        /// </summary>
        private int LoadIntValue(RegistryKey subkey, string valueName)
        {
            try
            {
                return (int)subkey.GetValue(valueName);
            }
            catch (System.NullReferenceException)
            {
                ThisAddIn.log.Debug(string.Format("No integer value found in registry '{0}\\{1}'", subkey.Name, valueName));
                return -1;
            }
            catch (System.Exception ex)
            {
                ThisAddIn.log.Error(string.Format("Error load integer value from registry '{0}\\{1}': {2}", subkey.Name, valueName, ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Wraps LoadIntValue and lifts anything below 0 to 0. For example, a missing value gives
        /// -1 and then 0, while 250 stays 250.
        /// </summary>
        private int LoadPositiveIntValue(RegistryKey subkey, string valueName)
        {
            int valueFromRegistry = LoadIntValue(subkey, valueName);

            if (valueFromRegistry < 0)
            {
                valueFromRegistry = 0;
            }

            return valueFromRegistry;
        }

        /// <summary>
        /// Only a DWORD of exactly 1 counts as true. A 0, a 2, a missing value or a string "1" all
        /// give false, because LoadIntValue already maps failures to -1 before this comparison.
        /// </summary>
        private bool LoadBooleanValue(RegistryKey subkey, string valueName)
        {
            try
            {
                return LoadIntValue(subkey, valueName) == 1;
            }
            catch (System.NullReferenceException)
            {
                ThisAddIn.log.Debug(string.Format("No boolean value found in registry '{0}\\{1}'", subkey.Name, valueName));
                return false;
            }
            catch (System.Exception ex)
            {
                ThisAddIn.log.Error(string.Format("Error load boolean value from registry '{0}\\{1}': {2}", subkey.Name, valueName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// The getters below return each field as last loaded, with no fallback of their own.
        /// Before a successful load they return null, false or 0, or -1 for the attachment limit.
        /// </summary>
        public string GetDefaultServerAddress()
        {
            return defaultServerAddress;
        }

        public int GetDefaultAttachmentLimitSize()
        {
            return defaultAttachmentLimitSize;
        }

        public bool GetDefaultAlwaysSendWithSolrivik()
        {
            return defaultAlwaysSendWithSolrivik;
        }

        /// <summary>
        /// Returns the stored collection instance itself, so changes a caller makes are seen by
        /// every later caller until the next load replaces it. Null before any load.
        /// </summary>
        public StringCollection GetExcludedDomains()
        {
            return excludedDomains;
        }

        public bool GetDefaultExcludeOnlyIfAllRecipientsInDomain()
        {
            return excludeOnlyIfAllRecipientsInDomain;
        }

        public StringCollection GetSpecificDomains()
        {
            return specificDomains;
        }

        public int GetDefaultExpirationPeriod()
        {
            return defaultExpirationPeriod;
        }

        public int GetDefaultSecurityLevel()
        {
            return defaultSecurityLevel;
        }

        public bool GetDefaultSaveUserData()
        {
            return saveUserData;
        }

        public bool GetDefaultSuppressFormattingWarning()
        {
            return suppressFormattingWarning;
        }

        public bool GetDefaultSuppressExcludedRecipientsWarning()
        {
            return suppressExcludedRecipientsWarning;
        }

        public bool GetDefaultSecurityCheck()
        {
            return securityCheck;
        }

        public bool GetDefaultAutoLogin()
        {
            return autoLogin;
        }

        public bool GetDefaultNoLoginDialogOnStartup()
        {
            return noLoginDialogOnStartup;
        }

        public bool GetDefaultDisableUserSettings()
        {
            return disableUserSettings;
        }

        public bool GetDefaultShowSolrivikAttachButton()
        {
            return showSolrivikAttachButton;
        }

        /// <summary>
        /// The language string is returned as stored; it is not checked against any list of
        /// languages here.
        /// </summary>
        public string GetDefaultSelectedLanguage()
        {
            return selectedLanguage;
        }

        public string GetDefaultDownloadDirectory()
        {
            return defaultDownloadDirectory;
        }

        public string GetDefaultDownloadButtonLanguage()
        {
            return defaultDownloadButtonLanguage;
        }

        public string GetDefaultDownloadButtonLocation()
        {
            return defaultDownloadButtonLocation;
        }

        /// <summary>
        /// True only when EnableSSO is exactly 1. While it is true, GetEnabledSaml keeps its
        /// earlier value whatever the registry says.
        /// </summary>
        public bool GetEnabledSso()
        {
            return enableSso;
        }

        public bool GetEnabledSaml()
        {
            return enableSaml;
        }

        /// <summary>
        /// gibt zurück, ob directives zum nachträglichen "Bearbeiten", "Speichern" und "Entfernen"
        /// nach dem Hinzufügen des SOLRIVIK-Downloadbuttons generiert werden sollen
        /// </summary>
        public bool GetDefaultShowInsertDownloadButton()
        {
            // Inverted flag: the registry stores a "Hide" value, so a missing or non-1 value makes
            // this return true and the element is shown by default. The other Show getters below
            // work the same way.
            return !hideInsertDownloadButton;
        }

        /// <summary>
        /// gibt zurück, ob Toolbar-Button "mit SOLRIVIK versenden" sichtbar sein soll
        /// </summary>
        public bool GetDefaultShowSendWithSolrivikButton()
        {
            return !hideSendWithSolrivikButton;
        }

        /// <summary>
        /// gibt zurück, ob Button "Felder für Datei-Anforderungen einfügen" sichtbar sein soll
        /// </summary>
        public bool GetDefaultShowSubmitBoxButton()
        {
            return !hideSubmitBoxButton;
        }

        /// <summary>
        /// gibt zurück, ob Button "Datei direkt an bestimmte Anforderung senden" sichtbar sein soll
        /// </summary>
        public bool GetDefaultShowInsertSubmitBoxLinkButton()
        {
            return !hideInsertSubmitBoxLinkButton;
        }

        /// <summary>
        /// gibt zurück, ob Drop-Down zur Auswahl des Sicherheitslevel sichtbar sein soll
        /// </summary>
        public bool GetDefaultShowSecurityLevelSelection()
        {
            return !hideSecurityLevelSelection;
        }

        /// <summary>
        /// gibt zurück, ob Textbox für Tage gültig sichtbar sein soll
        /// </summary>
        public bool GetDefaultShowDaysValidInput()
        {
            return !hideDaysValidInput;
        }

        /// <summary>
        /// gibt zurück, ob die Dateinamen in der Mail bei LVL4-E-Mails angezeigt werden sollen
        /// </summary>
        public bool GetDefaultShowFileNamesForLevel4Mails()
        {
            return !hideFileNamesForLevel4Mails;
        }

        /// <summary>
        /// A 0 after a load means the value was missing, wrongly typed or negative;
        /// LoadPositiveIntValue maps all of these to 0.
        /// </summary>
        public int GetDefaultArchiveUploadedAttachmentMaxSizeMB()
        {
            return archiveUploadedAttachmentMaxSizeMB;
        }

        public int GetDefaultArchiveDownloadedAttachmentMaxSizeMB()
        {
            return archiveDownloadedAttachmentMaxSizeMB;
        }

        public bool GetDefaultAutoDownloadAndArchiveAttachment()
        {
            return autoDownloadAndArchiveAttachment;
        }

        /// <summary>
        /// At least 1 after a load, since values below 1 were replaced by 100. It is 0 only if
        /// nothing was loaded.
        /// </summary>
        public int GetDefaultRequestTimeoutSecs()
        {
            return requestTimeoutSecs;
        }

        /// <summary>
        /// Gets the default size in bytes for an uploaded unencrypted segment.
        /// </summary>
        /// <returns>Returns the default size in bytes for an uploaded unencrypted segment.</returns>
        public int GetDefaultUnencryptedSegmentSizeBytes()
        {
            // At least 1 after a load; missing or non-positive registry values were replaced by
            // 26214400.
            return unencryptedSegmentSizeBytes;
        }

        /// <summary>
        /// Gets the default size in bytes for an uploaded encrypted segment.
        /// </summary>
        /// <returns>Returns the default size in bytes for an uploaded encrypted segment.</returns>
        public int GetDefaultEncryptedSegmentSizeBytes()
        {
            return encryptedSegmentSizeBytes;
        }

        /// <summary>
        /// Gets the default session poll interval in seconds.
        /// </summary>
        /// <returns>Returns the default session poll interval in seconds.</returns>
        public int GetDefaultSessionPollIntervalSecs()
        {
            return sessionPollIntervalSecs;
        }

        /// <summary>
        /// gets priority for missing securepass error notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationSecuPassMissingPriority()
        {
            // Returns null when the registry has no such value; the priority names listed in the
            // summary are not enforced here.
            return notificationSecuPassMissingPriority;
        }

        /// <summary>
        /// gets priority for pending mails to release notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationPendingMailsToReleasePriority()
        {
            return notificationPendingMailsToReleasePriority;
        }

        /// <summary>
        /// gets priority for pending tfa entries notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationPendingTfaEntriesPriority()
        {
            return notificationPendingTfaEntriesPriority;
        }

        /// <summary>
        /// gets priority for attachment is downloading notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationDownloadingPriority()
        {
            return notificationDownloadingPriority;
        }

        /// <summary>
        /// gets priority for attachment download completed notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationDownloadCompletedPriority()
        {
            return notificationDownloadCompletedPriority;
        }

        /// <summary>
        /// gets priority for background error notification in the GetSidValidatedNotification dialog
        /// like Critical, High, Standard or Low
        /// </summary>
        public string GetDefaultNotificationBackgroundErrorPriority()
        {
            return notificationBackgroundErrorPriority;
        }

        /// <summary>
        /// gets wether a sent SOLRIVIK email should be decrypted after sending
        /// </summary>
        public bool GetDefaultDecryptSentMessage()
        {
            return decryptSentMessage;
        }

        /// <summary>
        /// Inverted flag: returns true unless DisableAutoSolrivikAccountSelection is exactly 1, so
        /// automatic selection is on by default.
        /// </summary>
        public bool GetDefaultAutoSelectSolrivikAccount()
        {
            return !disableAutoSolrivikAccountSelection;
        }

        /// <summary>
        /// At least 1 after a load, and 500 when the value is unset or non-positive.
        /// </summary>
        public int GetDefaultSecuPassChangeBatchSize()
        {
            return secuPassChangeBatchSize;
        }

        public string GetDefaultFileNamesToIncludeRegEx()
        {
            return fileNamesToIncludeRegEx;
        }

        public string GetDefaultFileNamesToExcludeRegEx()
        {
            return fileNamesToExcludeRegEx;
        }

        public string GetDefaultSubjectsToIncludeRegEx()
        {
            return subjectsToIncludeRegEx;
        }

        public bool GetDefaultIncludeHighImportance()
        {
            return includeHighImportance;
        }

        /// <summary>
        /// gets wether the version check for supported .NET Framework versions is disabled.
        /// </summary>
        public bool GetDefaultDisableNetVersionCheck()
        {
            return disableNetVersionCheck;
        }

        /// <summary>
        /// gets wether saving e-mails and attachments is disabled for the user or not.
        /// </summary>
        public bool GetDefaultDisableSaveAsButton()
        {
            return disableSaveAsButton;
        }

        /// <summary>
        /// gets the timeout for postprocessing the email that was sent before backup is done
        /// </summary>
        public int GetDefaultTimeoutPostProcessingAfterSent()
        {
            // In the range 0 to 30 after a load, and 3 when the registry value was missing or
            // negative.
            return timeoutPostProcessingAfterSent;
        }

        /// <summary>
        /// gets wether conditional access dialog is shown to the user before every upload or not.
        /// </summary>
        public bool GetDefaultEnableConditionalAccess()
        {
            return enableConditionalAccess;
        }

        /// <summary>
        /// gets wether tracing mode is enabled for more detailed logging or not.
        /// </summary>
        public bool GetDefaultTracingMode()
        {
            return tracingMode;
        }

        /// <summary>
        /// gets what attachment filenames will not lead to the blocking of e-mail sending, comma separated
        /// </summary>
        public string GetDefaultNonBlockingAttachmentFilenames()
        {
            // Returned as the raw registry string. Nothing in this class splits it, so parsing the
            // list is left to the caller.
            return nonBlockingAttachmentFilenames;
        }

        /// <summary>
        /// gets whether the login dialog is modal or not.
        /// </summary>
        public bool GetDefaultModalLoginDialog()
        {
            // True only for a DWORD of exactly 1; a missing value means a non-modal dialog setting
            // of false.
            return this.modalLoginDialog;
        }
    }
}
