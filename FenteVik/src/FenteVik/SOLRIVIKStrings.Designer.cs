namespace FenteVik {


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SOLRIVIKStrings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SOLRIVIKStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenteVik.SOLRIVIKStrings", typeof(SOLRIVIKStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread&apos;s CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AboutBox_EmailLog {
            get {
                return ResourceManager.GetString("AboutBox_EmailLog", resourceCulture);
            }
        }
        
        internal static string AccessCheckForm_Caption {
            get {
                return ResourceManager.GetString("AccessCheckForm_Caption", resourceCulture);
            }
        }
        
        internal static string AccessCheckForm_Title {
            get {
                return ResourceManager.GetString("AccessCheckForm_Title", resourceCulture);
            }
        }
        
        internal static string AddAccountForm_Title {
            get {
                return ResourceManager.GetString("AddAccountForm_Title", resourceCulture);
            }
        }
        
        internal static string Application_Caption {
            get {
                return ResourceManager.GetString("Application_Caption", resourceCulture);
            }
        }
        
        internal static string ArchivingPendingDialog_Message {
            get {
                return ResourceManager.GetString("ArchivingPendingDialog_Message", resourceCulture);
            }
        }
        
        internal static string ArchivingPendingDialog_SendReceive {
            get {
                return ResourceManager.GetString("ArchivingPendingDialog_SendReceive", resourceCulture);
            }
        }
        
        internal static string ArchivingPendingDialog_Title {
            get {
                return ResourceManager.GetString("ArchivingPendingDialog_Title", resourceCulture);
            }
        }
        
        internal static string AttachmentChanged {
            get {
                return ResourceManager.GetString("AttachmentChanged", resourceCulture);
            }
        }
        
        internal static string AttachmentChangedCaption {
            get {
                return ResourceManager.GetString("AttachmentChangedCaption", resourceCulture);
            }
        }
        
        internal static string AttachmentDirectoryCreationFailed {
            get {
                return ResourceManager.GetString("AttachmentDirectoryCreationFailed", resourceCulture);
            }
        }
        
        internal static string AttachmentSavingFailed {
            get {
                return ResourceManager.GetString("AttachmentSavingFailed", resourceCulture);
            }
        }
        
        internal static string AttachmentsRequestForm_Caption {
            get {
                return ResourceManager.GetString("AttachmentsRequestForm_Caption", resourceCulture);
            }
        }
        
        internal static string AttachmentsRequestForm_Title {
            get {
                return ResourceManager.GetString("AttachmentsRequestForm_Title", resourceCulture);
            }
        }
        
        internal static string Authenticating {
            get {
                return ResourceManager.GetString("Authenticating", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed {
            get {
                return ResourceManager.GetString("AuthenticationFailed", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_AuthAppInitializationRequired {
            get {
                return ResourceManager.GetString("AuthenticationFailed_AuthAppInitializationRequired", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_AuthAppInitializationRequired_Button {
            get {
                return ResourceManager.GetString("AuthenticationFailed_AuthAppInitializationRequired_Button", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_AuthAppInitializationRequired_LoginLink {
            get {
                return ResourceManager.GetString("AuthenticationFailed_AuthAppInitializationRequired_LoginLink", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_ChangePasswordLink {
            get {
                return ResourceManager.GetString("AuthenticationFailed_ChangePasswordLink", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_ForceNewPassword {
            get {
                return ResourceManager.GetString("AuthenticationFailed_ForceNewPassword", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_Outage {
            get {
                return ResourceManager.GetString("AuthenticationFailed_Outage", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_StatusLink {
            get {
                return ResourceManager.GetString("AuthenticationFailed_StatusLink", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_Title {
            get {
                return ResourceManager.GetString("AuthenticationFailed_Title", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_UnauthorisedIpAddressBlocked {
            get {
                return ResourceManager.GetString("AuthenticationFailed_UnauthorisedIpAddressBlocked", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_UnauthorisedOutlookBlocked {
            get {
                return ResourceManager.GetString("AuthenticationFailed_UnauthorisedOutlookBlocked", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_UnauthorisedTitle {
            get {
                return ResourceManager.GetString("AuthenticationFailed_UnauthorisedTitle", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_WrongCredentials {
            get {
                return ResourceManager.GetString("AuthenticationFailed_WrongCredentials", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_WrongCredentials_PasswordLink {
            get {
                return ResourceManager.GetString("AuthenticationFailed_WrongCredentials_PasswordLink", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_WrongVersion {
            get {
                return ResourceManager.GetString("AuthenticationFailed_WrongVersion", resourceCulture);
            }
        }
        
        internal static string AuthenticationFailed_WrongVersionTitle {
            get {
                return ResourceManager.GetString("AuthenticationFailed_WrongVersionTitle", resourceCulture);
            }
        }
        
        internal static string AuthenticationForceNewPassword {
            get {
                return ResourceManager.GetString("AuthenticationForceNewPassword", resourceCulture);
            }
        }
        
        internal static string AuthenticationForceNewPassword_Title {
            get {
                return ResourceManager.GetString("AuthenticationForceNewPassword_Title", resourceCulture);
            }
        }
        
        internal static string AuthenticationNewPassword_Title {
            get {
                return ResourceManager.GetString("AuthenticationNewPassword_Title", resourceCulture);
            }
        }
        
        internal static string BackgroundMailSending_Caption {
            get {
                return ResourceManager.GetString("BackgroundMailSending_Caption", resourceCulture);
            }
        }
        
        internal static string BackgroundMailSending_Title {
            get {
                return ResourceManager.GetString("BackgroundMailSending_Title", resourceCulture);
            }
        }
        
        internal static string BackgroundMailSendingTimeout {
            get {
                return ResourceManager.GetString("BackgroundMailSendingTimeout", resourceCulture);
            }
        }
        
        internal static string BackgroundTasksRunning_Caption {
            get {
                return ResourceManager.GetString("BackgroundTasksRunning_Caption", resourceCulture);
            }
        }
        
        internal static string BackgroundTasksRunning_Title {
            get {
                return ResourceManager.GetString("BackgroundTasksRunning_Title", resourceCulture);
            }
        }
        
        internal static string CallLoginSolrivik_LoginFailed {
            get {
                return ResourceManager.GetString("CallLoginSolrivik_LoginFailed", resourceCulture);
            }
        }
        
        internal static string CANCEL {
            get {
                return ResourceManager.GetString("CANCEL", resourceCulture);
            }
        }
        
        internal static string Cannot_Send_by_SOLRIVIK {
            get {
                return ResourceManager.GetString("Cannot_Send_by_SOLRIVIK", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassForm_btnChange {
            get {
                return ResourceManager.GetString("ChangeSecuPassForm_btnChange", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassForm_Caption {
            get {
                return ResourceManager.GetString("ChangeSecuPassForm_Caption", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassForm_lblOldSecuPass {
            get {
                return ResourceManager.GetString("ChangeSecuPassForm_lblOldSecuPass", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassForm_Title {
            get {
                return ResourceManager.GetString("ChangeSecuPassForm_Title", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_Caption {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_Caption", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusCheckEnteredSecuPass {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusCheckEnteredSecuPass", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusCheckingSessionUser {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusCheckingSessionUser", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusCloning {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusCloning", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusCreatingNewKeyPair {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusCreatingNewKeyPair", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusDecryptingPrivateKey {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusDecryptingPrivateKey", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusDeletingObsolete {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusDeletingObsolete", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusGettingAllAccessDescriptors {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusGettingAllAccessDescriptors", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusLockingKey {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusLockingKey", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusRefreshingCache {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusRefreshingCache", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusSaveNewAccessDescriptors {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusSaveNewAccessDescriptors", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusSuccess {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusSuccess", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusUnlocking {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusUnlocking", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_StatusUpdatingKey {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_StatusUpdatingKey", resourceCulture);
            }
        }
        
        internal static string ChangeSecuPassProgressBarDialog_Title {
            get {
                return ResourceManager.GetString("ChangeSecuPassProgressBarDialog_Title", resourceCulture);
            }
        }
        
        internal static string ClientConfigRequestingForm_Caption {
            get {
                return ResourceManager.GetString("ClientConfigRequestingForm_Caption", resourceCulture);
            }
        }
        
        internal static string ClientConfigRequestingForm_Title {
            get {
                return ResourceManager.GetString("ClientConfigRequestingForm_Title", resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        internal static string CONFIRM {
            get {
                return ResourceManager.GetString("CONFIRM", resourceCulture);
            }
        }
        
        internal static string DateTimeFormat {
            get {
                return ResourceManager.GetString("DateTimeFormat", resourceCulture);
            }
        }
        
        internal static string DecryptEmailForm_Label {
            get {
                return ResourceManager.GetString("DecryptEmailForm_Label", resourceCulture);
            }
        }
        
        internal static string DecryptEmailForm_Title {
            get {
                return ResourceManager.GetString("DecryptEmailForm_Title", resourceCulture);
            }
        }
        
        internal static string DeliveryLinkText {
            get {
                return ResourceManager.GetString("DeliveryLinkText", resourceCulture);
            }
        }
        
        internal static string DisclaimerAcceptanceDialog_CheckBox {
            get {
                return ResourceManager.GetString("DisclaimerAcceptanceDialog_CheckBox", resourceCulture);
            }
        }
        
        internal static string DisclaimerAcceptanceDialog_Description {
            get {
                return ResourceManager.GetString("DisclaimerAcceptanceDialog_Description", resourceCulture);
            }
        }
        
        internal static string DisclaimerAcceptanceDialog_Title {
            get {
                return ResourceManager.GetString("DisclaimerAcceptanceDialog_Title", resourceCulture);
            }
        }
        
        internal static string DisclaimerNotAcceptedException {
            get {
                return ResourceManager.GetString("DisclaimerNotAcceptedException", resourceCulture);
            }
        }
        
        internal static string DownloadButton_NoFilesToDownload {
            get {
                return ResourceManager.GetString("DownloadButton_NoFilesToDownload", resourceCulture);
            }
        }
        
        internal static string DownloadButton_NotSOLRIVIKMail {
            get {
                return ResourceManager.GetString("DownloadButton_NotSOLRIVIKMail", resourceCulture);
            }
        }
        
        internal static string DownloadButton_NotLoggedIn {
            get {
                return ResourceManager.GetString("DownloadButton_NotLoggedIn", resourceCulture);
            }
        }
        
        internal static string DownloadCompleteForm_OpenContainingFolder {
            get {
                return ResourceManager.GetString("DownloadCompleteForm_OpenContainingFolder", resourceCulture);
            }
        }
        
        internal static string DownloadCompleteForm_Status {
            get {
                return ResourceManager.GetString("DownloadCompleteForm_Status", resourceCulture);
            }
        }
        
        internal static string DownloadCompleteForm_Title {
            get {
                return ResourceManager.GetString("DownloadCompleteForm_Title", resourceCulture);
            }
        }
        
        internal static string DownloadDisclaimerAcceptanceDialog_CheckBox {
            get {
                return ResourceManager.GetString("DownloadDisclaimerAcceptanceDialog_CheckBox", resourceCulture);
            }
        }
        
        internal static string DownloadDisclaimerAcceptanceDialog_Description {
            get {
                return ResourceManager.GetString("DownloadDisclaimerAcceptanceDialog_Description", resourceCulture);
            }
        }
        
        internal static string DownloadDisclaimerAcceptanceDialog_Title {
            get {
                return ResourceManager.GetString("DownloadDisclaimerAcceptanceDialog_Title", resourceCulture);
            }
        }
        
        internal static string DownloadException {
            get {
                return ResourceManager.GetString("DownloadException", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_AutoTitle {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_AutoTitle", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_CancelConfirmation {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_CancelConfirmation", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_CancelConfirmationCaption {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_CancelConfirmationCaption", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_CancelDownload {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_CancelDownload", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_Speed {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_Speed", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_Status {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_Status", resourceCulture);
            }
        }
        
        internal static string DownloadProgressBarForm_Title {
            get {
                return ResourceManager.GetString("DownloadProgressBarForm_Title", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusLabel {
            get {
                return ResourceManager.GetString("DownloadProgressStatusLabel", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusLabelCancelled {
            get {
                return ResourceManager.GetString("DownloadProgressStatusLabelCancelled", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusLabelComplete {
            get {
                return ResourceManager.GetString("DownloadProgressStatusLabelComplete", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusLabelErrored {
            get {
                return ResourceManager.GetString("DownloadProgressStatusLabelErrored", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusPreparingLabel {
            get {
                return ResourceManager.GetString("DownloadProgressStatusPreparingLabel", resourceCulture);
            }
        }
        
        internal static string DownloadProgressStatusUploadRetryLabel {
            get {
                return ResourceManager.GetString("DownloadProgressStatusUploadRetryLabel", resourceCulture);
            }
        }
        
        internal static string EncryptedMessageTitle {
            get {
                return ResourceManager.GetString("EncryptedMessageTitle", resourceCulture);
            }
        }
        
        internal static string Error_AccessDenied {
            get {
                return ResourceManager.GetString("Error_AccessDenied", resourceCulture);
            }
        }
        
        internal static string Error_AttachmentMismatch {
            get {
                return ResourceManager.GetString("Error_AttachmentMismatch", resourceCulture);
            }
        }
        
        internal static string Error_AttachmentScanInProgress {
            get {
                return ResourceManager.GetString("Error_AttachmentScanInProgress", resourceCulture);
            }
        }
        
        internal static string Error_CannotChangeSecuPass {
            get {
                return ResourceManager.GetString("Error_CannotChangeSecuPass", resourceCulture);
            }
        }
        
        internal static string Error_CannotDownloadWithoutSecuPass {
            get {
                return ResourceManager.GetString("Error_CannotDownloadWithoutSecuPass", resourceCulture);
            }
        }
        
        internal static string Error_CannotResolveDistributionList {
            get {
                return ResourceManager.GetString("Error_CannotResolveDistributionList", resourceCulture);
            }
        }
        
        internal static string Error_CannotSendWhileNotLoggedIn {
            get {
                return ResourceManager.GetString("Error_CannotSendWhileNotLoggedIn", resourceCulture);
            }
        }
        
        internal static string Error_DeliveryWithoutAttachmentDisallowed {
            get {
                return ResourceManager.GetString("Error_DeliveryWithoutAttachmentDisallowed", resourceCulture);
            }
        }
        
        internal static string Error_DirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("Error_DirectoryDoesNotExist", resourceCulture);
            }
        }
        
        internal static string Error_DirectoryInvalidPathName {
            get {
                return ResourceManager.GetString("Error_DirectoryInvalidPathName", resourceCulture);
            }
        }
        
        internal static string Error_DisclaimerNotAccepted {
            get {
                return ResourceManager.GetString("Error_DisclaimerNotAccepted", resourceCulture);
            }
        }
        
        internal static string Error_DownloadCaption {
            get {
                return ResourceManager.GetString("Error_DownloadCaption", resourceCulture);
            }
        }
        
        internal static string Error_DownloadDisclaimerNotAccepted {
            get {
                return ResourceManager.GetString("Error_DownloadDisclaimerNotAccepted", resourceCulture);
            }
        }
        
        internal static string Error_EmailMissingRequiredData {
            get {
                return ResourceManager.GetString("Error_EmailMissingRequiredData", resourceCulture);
            }
        }
        
        internal static string Error_EmailMissingSecurityLevelHeader {
            get {
                return ResourceManager.GetString("Error_EmailMissingSecurityLevelHeader", resourceCulture);
            }
        }
        
        internal static string Error_EmailTextTooLong {
            get {
                return ResourceManager.GetString("Error_EmailTextTooLong", resourceCulture);
            }
        }
        
        internal static string Error_ExcludeDomainInRecipientsMessage {
            get {
                return ResourceManager.GetString("Error_ExcludeDomainInRecipientsMessage", resourceCulture);
            }
        }
        
        internal static string Error_ExcludeDomainInRecipientsNormalSend {
            get {
                return ResourceManager.GetString("Error_ExcludeDomainInRecipientsNormalSend", resourceCulture);
            }
        }
        
        internal static string Error_ExcludeFileNamesMessage {
            get {
                return ResourceManager.GetString("Error_ExcludeFileNamesMessage", resourceCulture);
            }
        }
        
        internal static string Error_ExternalSendingFailedCaption {
            get {
                return ResourceManager.GetString("Error_ExternalSendingFailedCaption", resourceCulture);
            }
        }
        
        internal static string Error_ExternalSendingFailedDoNotShowAgain {
            get {
                return ResourceManager.GetString("Error_ExternalSendingFailedDoNotShowAgain", resourceCulture);
            }
        }
        
        internal static string Error_Failed_Resolving_Recipient {
            get {
                return ResourceManager.GetString("Error_Failed_Resolving_Recipient", resourceCulture);
            }
        }
        
        internal static string Error_FailedToCreateSentFolder {
            get {
                return ResourceManager.GetString("Error_FailedToCreateSentFolder", resourceCulture);
            }
        }
        
        internal static string Error_FailedToCreateTemporaryFolder {
            get {
                return ResourceManager.GetString("Error_FailedToCreateTemporaryFolder", resourceCulture);
            }
        }
        
        internal static string Error_FilesAlreadyAttached {
            get {
                return ResourceManager.GetString("Error_FilesAlreadyAttached", resourceCulture);
            }
        }
        
        internal static string Error_FilesAlreadyAttachedCaption {
            get {
                return ResourceManager.GetString("Error_FilesAlreadyAttachedCaption", resourceCulture);
            }
        }
        
        internal static string Error_FilesEmpty {
            get {
                return ResourceManager.GetString("Error_FilesEmpty", resourceCulture);
            }
        }
        
        internal static string Error_FilesEmptyCaption {
            get {
                return ResourceManager.GetString("Error_FilesEmptyCaption", resourceCulture);
            }
        }
        
        internal static string Error_FilesFailed {
            get {
                return ResourceManager.GetString("Error_FilesFailed", resourceCulture);
            }
        }
        
        internal static string Error_FilesFailedCaption {
            get {
                return ResourceManager.GetString("Error_FilesFailedCaption", resourceCulture);
            }
        }
        
        internal static string Error_FolderCreationFailedCaption {
            get {
                return ResourceManager.GetString("Error_FolderCreationFailedCaption", resourceCulture);
            }
        }
        
        internal static string Error_GhostRegistrySkypeForBusiness2013 {
            get {
                return ResourceManager.GetString("Error_GhostRegistrySkypeForBusiness2013", resourceCulture);
            }
        }
        
        internal static string Error_InlineSending {
            get {
                return ResourceManager.GetString("Error_InlineSending", resourceCulture);
            }
        }
        
        internal static string Error_InlineSendingTitle {
            get {
                return ResourceManager.GetString("Error_InlineSendingTitle", resourceCulture);
            }
        }
        
        internal static string Error_InvalidDirectoryPermissions {
            get {
                return ResourceManager.GetString("Error_InvalidDirectoryPermissions", resourceCulture);
            }
        }
        
        internal static string Error_InvalidEmail {
            get {
                return ResourceManager.GetString("Error_InvalidEmail", resourceCulture);
            }
        }
        
        internal static string Error_ItemNotFound {
            get {
                return ResourceManager.GetString("Error_ItemNotFound", resourceCulture);
            }
        }
        
        internal static string Error_ItemNotFoundMessage {
            get {
                return ResourceManager.GetString("Error_ItemNotFoundMessage", resourceCulture);
            }
        }
        
        internal static string Error_MailAccessDenied {
            get {
                return ResourceManager.GetString("Error_MailAccessDenied", resourceCulture);
            }
        }
        
        internal static string Error_MainRibbonActionsNotPossible {
            get {
                return ResourceManager.GetString("Error_MainRibbonActionsNotPossible", resourceCulture);
            }
        }
        
        internal static string Error_MaximumArchiveAttachmentSizeInvalid {
            get {
                return ResourceManager.GetString("Error_MaximumArchiveAttachmentSizeInvalid", resourceCulture);
            }
        }
        
        internal static string Error_NoAttachmentsToDownload {
            get {
                return ResourceManager.GetString("Error_NoAttachmentsToDownload", resourceCulture);
            }
        }
        
        internal static string Error_NonExistentDirectory {
            get {
                return ResourceManager.GetString("Error_NonExistentDirectory", resourceCulture);
            }
        }
        
        internal static string Error_OpeningFile {
            get {
                return ResourceManager.GetString("Error_OpeningFile", resourceCulture);
            }
        }
        
        internal static string Error_OpeningFolder {
            get {
                return ResourceManager.GetString("Error_OpeningFolder", resourceCulture);
            }
        }
        
        internal static string Error_OutlookSend {
            get {
                return ResourceManager.GetString("Error_OutlookSend", resourceCulture);
            }
        }
        
        internal static string Error_OutlookSendTitle {
            get {
                return ResourceManager.GetString("Error_OutlookSendTitle", resourceCulture);
            }
        }
        
        internal static string Error_RecipientNotFound {
            get {
                return ResourceManager.GetString("Error_RecipientNotFound", resourceCulture);
            }
        }
        
        internal static string Error_RegisteringSecuPassTitle {
            get {
                return ResourceManager.GetString("Error_RegisteringSecuPassTitle", resourceCulture);
            }
        }
        
        internal static string Error_ReleasingPendingDeliveries {
            get {
                return ResourceManager.GetString("Error_ReleasingPendingDeliveries", resourceCulture);
            }
        }
        
        internal static string Error_ReleasingPendingDeliveriesTitle {
            get {
                return ResourceManager.GetString("Error_ReleasingPendingDeliveriesTitle", resourceCulture);
            }
        }
        
        internal static string Error_SecondaryUserAccountAlreadyExists {
            get {
                return ResourceManager.GetString("Error_SecondaryUserAccountAlreadyExists", resourceCulture);
            }
        }
        
        internal static string Error_SecondaryUserAccountAlreadyExistsSAML {
            get {
                return ResourceManager.GetString("Error_SecondaryUserAccountAlreadyExistsSAML", resourceCulture);
            }
        }
        
        internal static string Error_SecuPass {
            get {
                return ResourceManager.GetString("Error_SecuPass", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassDisabled {
            get {
                return ResourceManager.GetString("Error_SecuPassDisabled", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassDisabledTitle {
            get {
                return ResourceManager.GetString("Error_SecuPassDisabledTitle", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassKeysNotIdentical {
            get {
                return ResourceManager.GetString("Error_SecuPassKeysNotIdentical", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassKeysRequired {
            get {
                return ResourceManager.GetString("Error_SecuPassKeysRequired", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassNotActivated {
            get {
                return ResourceManager.GetString("Error_SecuPassNotActivated", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassNotActivatedForDownload {
            get {
                return ResourceManager.GetString("Error_SecuPassNotActivatedForDownload", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassNotActivatedLink {
            get {
                return ResourceManager.GetString("Error_SecuPassNotActivatedLink", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassPolicyNotRetrieved {
            get {
                return ResourceManager.GetString("Error_SecuPassPolicyNotRetrieved", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassRegistrationFail {
            get {
                return ResourceManager.GetString("Error_SecuPassRegistrationFail", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassReleaseRequired {
            get {
                return ResourceManager.GetString("Error_SecuPassReleaseRequired", resourceCulture);
            }
        }
        
        internal static string Error_SecuPassTooLong {
            get {
                return ResourceManager.GetString("Error_SecuPassTooLong", resourceCulture);
            }
        }
        
        internal static string Error_SenderUnlicensed {
            get {
                return ResourceManager.GetString("Error_SenderUnlicensed", resourceCulture);
            }
        }
        
        internal static string Error_Sending_SOLRIVIK {
            get {
                return ResourceManager.GetString("Error_Sending_SOLRIVIK", resourceCulture);
            }
        }
        
        internal static string Error_SendingViaContextMenuDetected {
            get {
                return ResourceManager.GetString("Error_SendingViaContextMenuDetected", resourceCulture);
            }
        }
        
        internal static string Error_SendingWithoutOutlookRunningDetected {
            get {
                return ResourceManager.GetString("Error_SendingWithoutOutlookRunningDetected", resourceCulture);
            }
        }
        
        internal static string Error_SendReceiveDetails {
            get {
                return ResourceManager.GetString("Error_SendReceiveDetails", resourceCulture);
            }
        }
        
        internal static string Error_SendReceiveTitle {
            get {
                return ResourceManager.GetString("Error_SendReceiveTitle", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxExistingSubmitbox {
            get {
                return ResourceManager.GetString("Error_SubmitboxExistingSubmitbox", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxFailed_Resolving_Recipient {
            get {
                return ResourceManager.GetString("Error_SubmitboxFailed_Resolving_Recipient", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxInvalidNameChars {
            get {
                return ResourceManager.GetString("Error_SubmitboxInvalidNameChars", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTicketMissingMailRecipient {
            get {
                return ResourceManager.GetString("Error_SubmitboxTicketMissingMailRecipient", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTicketNoConnection {
            get {
                return ResourceManager.GetString("Error_SubmitboxTicketNoConnection", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTicketNoMailRecipients {
            get {
                return ResourceManager.GetString("Error_SubmitboxTicketNoMailRecipients", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTicketTitle {
            get {
                return ResourceManager.GetString("Error_SubmitboxTicketTitle", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTicketUnknownError {
            get {
                return ResourceManager.GetString("Error_SubmitboxTicketUnknownError", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxTitle {
            get {
                return ResourceManager.GetString("Error_SubmitboxTitle", resourceCulture);
            }
        }
        
        internal static string Error_SubmitboxUnknownServerError {
            get {
                return ResourceManager.GetString("Error_SubmitboxUnknownServerError", resourceCulture);
            }
        }
        
        internal static string Error_UserAccountDuplicate {
            get {
                return ResourceManager.GetString("Error_UserAccountDuplicate", resourceCulture);
            }
        }
        
        internal static string Error_UserAccountDuplicateSAML {
            get {
                return ResourceManager.GetString("Error_UserAccountDuplicateSAML", resourceCulture);
            }
        }
        
        internal static string Error_UserAccountIncomplete {
            get {
                return ResourceManager.GetString("Error_UserAccountIncomplete", resourceCulture);
            }
        }
        
        internal static string Error_UserAccountTitle {
            get {
                return ResourceManager.GetString("Error_UserAccountTitle", resourceCulture);
            }
        }
        
        internal static string ErrorCaption {
            get {
                return ResourceManager.GetString("ErrorCaption", resourceCulture);
            }
        }
        
        internal static string ErrorNormalMailWithSOLRIVIKDownloadButton {
            get {
                return ResourceManager.GetString("ErrorNormalMailWithSOLRIVIKDownloadButton", resourceCulture);
            }
        }
        
        internal static string ErrorOriginalFileNotFound {
            get {
                return ResourceManager.GetString("ErrorOriginalFileNotFound", resourceCulture);
            }
        }
        
        internal static string ExceptionDialogDescriptionButtonClose {
            get {
                return ResourceManager.GetString("ExceptionDialogDescriptionButtonClose", resourceCulture);
            }
        }
        
        internal static string ExceptionDialogExceptionDescription {
            get {
                return ResourceManager.GetString("ExceptionDialogExceptionDescription", resourceCulture);
            }
        }
        
        internal static string ExceptionDialogFormCaption {
            get {
                return ResourceManager.GetString("ExceptionDialogFormCaption", resourceCulture);
            }
        }
        
        internal static string ExceptionMessageThreadAbort {
            get {
                return ResourceManager.GetString("ExceptionMessageThreadAbort", resourceCulture);
            }
        }
        
        internal static string ExcludedDomains_EntryToolTipTitle {
            get {
                return ResourceManager.GetString("ExcludedDomains_EntryToolTipTitle", resourceCulture);
            }
        }
        
        internal static string ExcludeDomains_EntryToolTip {
            get {
                return ResourceManager.GetString("ExcludeDomains_EntryToolTip", resourceCulture);
            }
        }
        
        internal static string EXIT {
            get {
                return ResourceManager.GetString("EXIT", resourceCulture);
            }
        }
        
        internal static string FileNotAllowedException {
            get {
                return ResourceManager.GetString("FileNotAllowedException", resourceCulture);
            }
        }
        
        internal static string SOLRIVIK_ConfirmationCheckboxText {
            get {
                return ResourceManager.GetString("SOLRIVIK_ConfirmationCheckboxText", resourceCulture);
            }
        }
        
        internal static string SOLRIVIK_ConfirmationDialog_Title {
            get {
                return ResourceManager.GetString("SOLRIVIK_ConfirmationDialog_Title", resourceCulture);
            }
        }
        
        internal static string SOLRIVIKAboutBox_Title {
            get {
                return ResourceManager.GetString("SOLRIVIKAboutBox_Title", resourceCulture);
            }
        }
        
        internal static string SolrivikAttachTextString {
            get {
                return ResourceManager.GetString("SolrivikAttachTextString", resourceCulture);
            }
        }
        
        internal static string SolrivikEmptyFileCaption {
            get {
                return ResourceManager.GetString("SolrivikEmptyFileCaption", resourceCulture);
            }
        }
        
        internal static string SolrivikEmptyFileDetected {
            get {
                return ResourceManager.GetString("SolrivikEmptyFileDetected", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuAbout {
            get {
                return ResourceManager.GetString("SolrivikMenuAbout", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuChangeSecuPass {
            get {
                return ResourceManager.GetString("SolrivikMenuChangeSecuPass", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuDeleteUserAccount {
            get {
                return ResourceManager.GetString("SolrivikMenuDeleteUserAccount", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuHelp {
            get {
                return ResourceManager.GetString("SolrivikMenuHelp", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuLanguage {
            get {
                return ResourceManager.GetString("SolrivikMenuLanguage", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuLogin {
            get {
                return ResourceManager.GetString("SolrivikMenuLogin", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuLogout {
            get {
                return ResourceManager.GetString("SolrivikMenuLogout", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuSetSecuPass {
            get {
                return ResourceManager.GetString("SolrivikMenuSetSecuPass", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuShowNotifications {
            get {
                return ResourceManager.GetString("SolrivikMenuShowNotifications", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuSubmitbox {
            get {
                return ResourceManager.GetString("SolrivikMenuSubmitbox", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuText {
            get {
                return ResourceManager.GetString("SolrivikMenuText", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuUserAccounts {
            get {
                return ResourceManager.GetString("SolrivikMenuUserAccounts", resourceCulture);
            }
        }
        
        internal static string SolrivikMenuUserAccountsAdd {
            get {
                return ResourceManager.GetString("SolrivikMenuUserAccountsAdd", resourceCulture);
            }
        }
        
        internal static string SolrivikSecurityWarning {
            get {
                return ResourceManager.GetString("SolrivikSecurityWarning", resourceCulture);
            }
        }
        
        internal static string SolrivikSendInlineMessageText {
            get {
                return ResourceManager.GetString("SolrivikSendInlineMessageText", resourceCulture);
            }
        }
        
        internal static string SolrivikSendInlineMessageTitle {
            get {
                return ResourceManager.GetString("SolrivikSendInlineMessageTitle", resourceCulture);
            }
        }
        
        internal static string SolrivikSendInProgress {
            get {
                return ResourceManager.GetString("SolrivikSendInProgress", resourceCulture);
            }
        }
        
        internal static string SolrivikSendInProgress_CloseCancelled {
            get {
                return ResourceManager.GetString("SolrivikSendInProgress_CloseCancelled", resourceCulture);
            }
        }
        
        internal static string SolrivikSendInProgressCaption {
            get {
                return ResourceManager.GetString("SolrivikSendInProgressCaption", resourceCulture);
            }
        }
        
        internal static string SolrivikSettingsButton {
            get {
                return ResourceManager.GetString("SolrivikSettingsButton", resourceCulture);
            }
        }
        
        internal static string GeneralException {
            get {
                return ResourceManager.GetString("GeneralException", resourceCulture);
            }
        }
        
        internal static string GlobalQuotaReachedException {
            get {
                return ResourceManager.GetString("GlobalQuotaReachedException", resourceCulture);
            }
        }
        
        internal static string GlobalRibbonBoxLabel {
            get {
                return ResourceManager.GetString("GlobalRibbonBoxLabel", resourceCulture);
            }
        }
        
        internal static string IllegalArgumentException {
            get {
                return ResourceManager.GetString("IllegalArgumentException", resourceCulture);
            }
        }
        
        internal static string IncompatibleServerVersion {
            get {
                return ResourceManager.GetString("IncompatibleServerVersion", resourceCulture);
            }
        }
        
        internal static string IncompatibleServerVersion_Title {
            get {
                return ResourceManager.GetString("IncompatibleServerVersion_Title", resourceCulture);
            }
        }
        
        internal static string InsertLink_ButtonText {
            get {
                return ResourceManager.GetString("InsertLink_ButtonText", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption {
            get {
                return ResourceManager.GetString("InsertLink_Caption", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption_Level1 {
            get {
                return ResourceManager.GetString("InsertLink_Caption_Level1", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption_Level2 {
            get {
                return ResourceManager.GetString("InsertLink_Caption_Level2", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption_Level3 {
            get {
                return ResourceManager.GetString("InsertLink_Caption_Level3", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption_Level4 {
            get {
                return ResourceManager.GetString("InsertLink_Caption_Level4", resourceCulture);
            }
        }
        
        internal static string InsertLink_Caption_Level4NoAttachments {
            get {
                return ResourceManager.GetString("InsertLink_Caption_Level4NoAttachments", resourceCulture);
            }
        }
        
        internal static string InsertLink_DeliveryButtonText {
            get {
                return ResourceManager.GetString("InsertLink_DeliveryButtonText", resourceCulture);
            }
        }
        
        internal static string InsertLink_Tooltip {
            get {
                return ResourceManager.GetString("InsertLink_Tooltip", resourceCulture);
            }
        }
        
        internal static string InsertSubmitboxLink_ButtonText {
            get {
                return ResourceManager.GetString("InsertSubmitboxLink_ButtonText", resourceCulture);
            }
        }
        
        internal static string InsertSubmitboxLink_Caption {
            get {
                return ResourceManager.GetString("InsertSubmitboxLink_Caption", resourceCulture);
            }
        }
        
        internal static string InvalidDomainOrEmail {
            get {
                return ResourceManager.GetString("InvalidDomainOrEmail", resourceCulture);
            }
        }
        
        internal static string InvalidNumberSelected {
            get {
                return ResourceManager.GetString("InvalidNumberSelected", resourceCulture);
            }
        }
        
        internal static string InvalidSecurityLevelAdjusted {
            get {
                return ResourceManager.GetString("InvalidSecurityLevelAdjusted", resourceCulture);
            }
        }
        
        internal static string InvalidSecurityLevelNotAdjusted {
            get {
                return ResourceManager.GetString("InvalidSecurityLevelNotAdjusted", resourceCulture);
            }
        }
        
        internal static string InvalidSettingValue {
            get {
                return ResourceManager.GetString("InvalidSettingValue", resourceCulture);
            }
        }
        
        internal static string LanguageForm_Label {
            get {
                return ResourceManager.GetString("LanguageForm_Label", resourceCulture);
            }
        }
        
        internal static string LanguageForm_Title {
            get {
                return ResourceManager.GetString("LanguageForm_Title", resourceCulture);
            }
        }
        
        internal static string LogFile {
            get {
                return ResourceManager.GetString("LogFile", resourceCulture);
            }
        }
        
        internal static string LoggedInUser_Description {
            get {
                return ResourceManager.GetString("LoggedInUser_Description", resourceCulture);
            }
        }
        
        internal static string LoginButtonText {
            get {
                return ResourceManager.GetString("LoginButtonText", resourceCulture);
            }
        }
        
        internal static string LoginForm_Button {
            get {
                return ResourceManager.GetString("LoginForm_Button", resourceCulture);
            }
        }
        
        internal static string LoginForm_Password {
            get {
                return ResourceManager.GetString("LoginForm_Password", resourceCulture);
            }
        }
        
        internal static string LoginForm_PoweredBy {
            get {
                return ResourceManager.GetString("LoginForm_PoweredBy", resourceCulture);
            }
        }
        
        internal static string LoginForm_RememberCredentials {
            get {
                return ResourceManager.GetString("LoginForm_RememberCredentials", resourceCulture);
            }
        }
        
        internal static string LoginForm_ResetButton {
            get {
                return ResourceManager.GetString("LoginForm_ResetButton", resourceCulture);
            }
        }
        
        internal static string LoginForm_Server {
            get {
                return ResourceManager.GetString("LoginForm_Server", resourceCulture);
            }
        }
        
        internal static string LoginForm_TfaAuthApp {
            get {
                return ResourceManager.GetString("LoginForm_TfaAuthApp", resourceCulture);
            }
        }
        
        internal static string LoginForm_TfaAuthAppEmpty {
            get {
                return ResourceManager.GetString("LoginForm_TfaAuthAppEmpty", resourceCulture);
            }
        }
        
        internal static string LoginForm_TfaAuthAppError {
            get {
                return ResourceManager.GetString("LoginForm_TfaAuthAppError", resourceCulture);
            }
        }
        
        internal static string LoginForm_EmailValidation {
            get {
                return ResourceManager.GetString("LoginForm_EmailValidation", resourceCulture);
            }
        }
        
        internal static string LoginForm_EmailValidationEmpty {
            get {
                return ResourceManager.GetString("LoginForm_EmailValidationEmpty", resourceCulture);
            }
        }
        
        internal static string LoginForm_EmailValidationError {
            get {
                return ResourceManager.GetString("LoginForm_EmailValidationError", resourceCulture);
            }
        }
        
        internal static string LoginForm_EmailValidationUserDisabled {
            get {
                return ResourceManager.GetString("LoginForm_EmailValidationUserDisabled", resourceCulture);
            }
        }
        
        internal static string LoginForm_Title {
            get {
                return ResourceManager.GetString("LoginForm_Title", resourceCulture);
            }
        }
        
        internal static string LoginForm_UriException {
            get {
                return ResourceManager.GetString("LoginForm_UriException", resourceCulture);
            }
        }
        
        internal static string LoginForm_Username {
            get {
                return ResourceManager.GetString("LoginForm_Username", resourceCulture);
            }
        }
        
        internal static string LoginSolrivikServerForm_missing_fields {
            get {
                return ResourceManager.GetString("LoginSolrivikServerForm_missing_fields", resourceCulture);
            }
        }
        
        internal static string LoginRequestTimedOutException {
            get {
                return ResourceManager.GetString("LoginRequestTimedOutException", resourceCulture);
            }
        }
        
        internal static string LoginToSOLRIVIK {
            get {
                return ResourceManager.GetString("LoginToSOLRIVIK", resourceCulture);
            }
        }
        
        internal static string MailMessage_EncryptedContentReplacmentText {
            get {
                return ResourceManager.GetString("MailMessage_EncryptedContentReplacmentText", resourceCulture);
            }
        }
        
        internal static string MailMessage_Expiry {
            get {
                return ResourceManager.GetString("MailMessage_Expiry", resourceCulture);
            }
        }
        
        internal static string MailMessage_HiddenFileNamesReplacementText {
            get {
                return ResourceManager.GetString("MailMessage_HiddenFileNamesReplacementText", resourceCulture);
            }
        }
        
        internal static string MailMessage_NeverExpires {
            get {
                return ResourceManager.GetString("MailMessage_NeverExpires", resourceCulture);
            }
        }
        
        internal static string MaxUploadSizeExceededException {
            get {
                return ResourceManager.GetString("MaxUploadSizeExceededException", resourceCulture);
            }
        }
        
        internal static string MessageDraftSavingFailed {
            get {
                return ResourceManager.GetString("MessageDraftSavingFailed", resourceCulture);
            }
        }
        
        internal static string MessageDraftSavingFailedCaption {
            get {
                return ResourceManager.GetString("MessageDraftSavingFailedCaption", resourceCulture);
            }
        }
        
        internal static string MessageEncryptedPlaceholder {
            get {
                return ResourceManager.GetString("MessageEncryptedPlaceholder", resourceCulture);
            }
        }
        
        internal static string MessageSentAt {
            get {
                return ResourceManager.GetString("MessageSentAt", resourceCulture);
            }
        }
        
        internal static string MissingSubjectPlaceholder {
            get {
                return ResourceManager.GetString("MissingSubjectPlaceholder", resourceCulture);
            }
        }
        
        internal static string NetVersionWarningDialog_Caption {
            get {
                return ResourceManager.GetString("NetVersionWarningDialog_Caption", resourceCulture);
            }
        }
        
        internal static string NetVersionWarningDialog_ChkText {
            get {
                return ResourceManager.GetString("NetVersionWarningDialog_ChkText", resourceCulture);
            }
        }
        
        internal static string NetVersionWarningDialog_Title {
            get {
                return ResourceManager.GetString("NetVersionWarningDialog_Title", resourceCulture);
            }
        }
        
        internal static string NO {
            get {
                return ResourceManager.GetString("NO", resourceCulture);
            }
        }
        
        internal static string NoSentFolderSpecified {
            get {
                return ResourceManager.GetString("NoSentFolderSpecified", resourceCulture);
            }
        }
        
        internal static string NoSentFolderSpecified_Title {
            get {
                return ResourceManager.GetString("NoSentFolderSpecified_Title", resourceCulture);
            }
        }
        
        internal static string Notification_ActivateSecuPass {
            get {
                return ResourceManager.GetString("Notification_ActivateSecuPass", resourceCulture);
            }
        }
        
        internal static string Notification_ErrorArchivingText {
            get {
                return ResourceManager.GetString("Notification_ErrorArchivingText", resourceCulture);
            }
        }
        
        internal static string Notification_ErrorArchivingTitle {
            get {
                return ResourceManager.GetString("Notification_ErrorArchivingTitle", resourceCulture);
            }
        }
        
        internal static string Notification_ErrorDetailsButtonTitle {
            get {
                return ResourceManager.GetString("Notification_ErrorDetailsButtonTitle", resourceCulture);
            }
        }
        
        internal static string Notification_Heading {
            get {
                return ResourceManager.GetString("Notification_Heading", resourceCulture);
            }
        }
        
        internal static string Notification_HeadingUnreleasedMails {
            get {
                return ResourceManager.GetString("Notification_HeadingUnreleasedMails", resourceCulture);
            }
        }
        
        internal static string Notification_PendingMailsToReleaseText {
            get {
                return ResourceManager.GetString("Notification_PendingMailsToReleaseText", resourceCulture);
            }
        }
        
        internal static string Notification_PendingMailsToReleaseTitle {
            get {
                return ResourceManager.GetString("Notification_PendingMailsToReleaseTitle", resourceCulture);
            }
        }
        
        internal static string Notification_PendingTfaEntriesText {
            get {
                return ResourceManager.GetString("Notification_PendingTfaEntriesText", resourceCulture);
            }
        }
        
        internal static string Notification_PendingTfaEntriesTitle {
            get {
                return ResourceManager.GetString("Notification_PendingTfaEntriesTitle", resourceCulture);
            }
        }
        
        internal static string Notification_SecuPassNotSet {
            get {
                return ResourceManager.GetString("Notification_SecuPassNotSet", resourceCulture);
            }
        }
        
        internal static string NotificationWindow_Label {
            get {
                return ResourceManager.GetString("NotificationWindow_Label", resourceCulture);
            }
        }
        
        internal static string NotificationWindowText {
            get {
                return ResourceManager.GetString("NotificationWindowText", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        internal static string Outlook_ExistsSOLRIVIKAttach {
            get {
                return ResourceManager.GetString("Outlook_ExistsSOLRIVIKAttach", resourceCulture);
            }
        }
        
        internal static string Outlook_SendWithSolrivik {
            get {
                return ResourceManager.GetString("Outlook_SendWithSolrivik", resourceCulture);
            }
        }
        
        internal static string PhoneNumberEntryDialog_Description {
            get {
                return ResourceManager.GetString("PhoneNumberEntryDialog_Description", resourceCulture);
            }
        }
        
        internal static string PhoneNumberEntryDialog_Title {
            get {
                return ResourceManager.GetString("PhoneNumberEntryDialog_Title", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_CancelConfirmation {
            get {
                return ResourceManager.GetString("ProgressBarForm_CancelConfirmation", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_CancelConfirmationCaption {
            get {
                return ResourceManager.GetString("ProgressBarForm_CancelConfirmationCaption", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_CancelUpload {
            get {
                return ResourceManager.GetString("ProgressBarForm_CancelUpload", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_PoweredBy {
            get {
                return ResourceManager.GetString("ProgressBarForm_PoweredBy", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_SegmentStatus {
            get {
                return ResourceManager.GetString("ProgressBarForm_SegmentStatus", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_Speed {
            get {
                return ResourceManager.GetString("ProgressBarForm_Speed", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_Status {
            get {
                return ResourceManager.GetString("ProgressBarForm_Status", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_Title {
            get {
                return ResourceManager.GetString("ProgressBarForm_Title", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_UnitHours {
            get {
                return ResourceManager.GetString("ProgressBarForm_UnitHours", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_UnitMinutes {
            get {
                return ResourceManager.GetString("ProgressBarForm_UnitMinutes", resourceCulture);
            }
        }
        
        internal static string ProgressBarForm_UnitSeconds {
            get {
                return ResourceManager.GetString("ProgressBarForm_UnitSeconds", resourceCulture);
            }
        }
        
        internal static string ProgressForm_CalculatingTimRemaining {
            get {
                return ResourceManager.GetString("ProgressForm_CalculatingTimRemaining", resourceCulture);
            }
        }
        
        internal static string ProgressForm_EstimatedTimeRemaining {
            get {
                return ResourceManager.GetString("ProgressForm_EstimatedTimeRemaining", resourceCulture);
            }
        }
        
        internal static string ProgressStatusLabel {
            get {
                return ResourceManager.GetString("ProgressStatusLabel", resourceCulture);
            }
        }
        
        internal static string ProgressStatusLabelComplete {
            get {
                return ResourceManager.GetString("ProgressStatusLabelComplete", resourceCulture);
            }
        }
        
        internal static string ProgressStatusPreparingLabel {
            get {
                return ResourceManager.GetString("ProgressStatusPreparingLabel", resourceCulture);
            }
        }
        
        internal static string ProgressStatusUploadRetryLabel {
            get {
                return ResourceManager.GetString("ProgressStatusUploadRetryLabel", resourceCulture);
            }
        }
        
        internal static string Question_DownloadDirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("Question_DownloadDirectoryDoesNotExist", resourceCulture);
            }
        }
        
        internal static string RecipientListIsEmpty {
            get {
                return ResourceManager.GetString("RecipientListIsEmpty", resourceCulture);
            }
        }
        
        internal static string RecipientNotAllowedException {
            get {
                return ResourceManager.GetString("RecipientNotAllowedException", resourceCulture);
            }
        }
        
        internal static string RegisterSecuPassForm_Caption {
            get {
                return ResourceManager.GetString("RegisterSecuPassForm_Caption", resourceCulture);
            }
        }
        
        internal static string RegisterSecuPassForm_RetypeSecuPassEntry {
            get {
                return ResourceManager.GetString("RegisterSecuPassForm_RetypeSecuPassEntry", resourceCulture);
            }
        }
        
        internal static string RegisterSecuPassForm_SecuPassEntry {
            get {
                return ResourceManager.GetString("RegisterSecuPassForm_SecuPassEntry", resourceCulture);
            }
        }
        
        internal static string RegisterSecuPassForm_Title {
            get {
                return ResourceManager.GetString("RegisterSecuPassForm_Title", resourceCulture);
            }
        }
        
        internal static string ReleasePendingForm_Label {
            get {
                return ResourceManager.GetString("ReleasePendingForm_Label", resourceCulture);
            }
        }
        
        internal static string ReleasePendingForm_Title {
            get {
                return ResourceManager.GetString("ReleasePendingForm_Title", resourceCulture);
            }
        }
        
        internal static string Ribbon_ConfigMenuText {
            get {
                return ResourceManager.GetString("Ribbon_ConfigMenuText", resourceCulture);
            }
        }
        
        internal static string Ribbon_DecryptSOLRIVIKMail {
            get {
                return ResourceManager.GetString("Ribbon_DecryptSOLRIVIKMail", resourceCulture);
            }
        }
        
        internal static string Ribbon_DownloadSOLRIVIKAttachments {
            get {
                return ResourceManager.GetString("Ribbon_DownloadSOLRIVIKAttachments", resourceCulture);
            }
        }
        
        internal static string Ribbon_DownloadSOLRIVIKAttachments_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_DownloadSOLRIVIKAttachments_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_Expiration_Period_not_valid {
            get {
                return ResourceManager.GetString("Ribbon_Expiration_Period_not_valid", resourceCulture);
            }
        }
        
        internal static string Ribbon_ExpireDays {
            get {
                return ResourceManager.GetString("Ribbon_ExpireDays", resourceCulture);
            }
        }
        
        internal static string Ribbon_ExpireDays_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_ExpireDays_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_ExpireLabel {
            get {
                return ResourceManager.GetString("Ribbon_ExpireLabel", resourceCulture);
            }
        }
        
        internal static string Ribbon_SolrivikAttach {
            get {
                return ResourceManager.GetString("Ribbon_SolrivikAttach", resourceCulture);
            }
        }
        
        internal static string Ribbon_SolrivikAttach_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_SolrivikAttach_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_SolrivikInsertLink {
            get {
                return ResourceManager.GetString("Ribbon_SolrivikInsertLink", resourceCulture);
            }
        }
        
        internal static string Ribbon_SolrivikInsertLink_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_SolrivikInsertLink_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxLink {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxLink", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxLink_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxLink_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxLinkSuperTip {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxLinkSuperTip", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxTicketLink {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxTicketLink", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxTicketLink_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxTicketLink_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_InsertSubmitboxTicketLinkSuperTip {
            get {
                return ResourceManager.GetString("Ribbon_InsertSubmitboxTicketLinkSuperTip", resourceCulture);
            }
        }
        
        internal static string Ribbon_ProxySettings {
            get {
                return ResourceManager.GetString("Ribbon_ProxySettings", resourceCulture);
            }
        }
        
        internal static string Ribbon_SaveAttachmentsAs {
            get {
                return ResourceManager.GetString("Ribbon_SaveAttachmentsAs", resourceCulture);
            }
        }
        
        internal static string Ribbon_SaveAttachmentsAs_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_SaveAttachmentsAs_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel1Description {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel1Description", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel1DisplayText {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel1DisplayText", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel2Description {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel2Description", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel2DisplayText {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel2DisplayText", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel3Description {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel3Description", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel3DisplayText {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel3DisplayText", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel4Description {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel4Description", resourceCulture);
            }
        }
        
        internal static string Ribbon_SecurityLevel4DisplayText {
            get {
                return ResourceManager.GetString("Ribbon_SecurityLevel4DisplayText", resourceCulture);
            }
        }
        
        internal static string Ribbon_SelectedLanguage {
            get {
                return ResourceManager.GetString("Ribbon_SelectedLanguage", resourceCulture);
            }
        }
        
        internal static string Ribbon_SelectedLanguage_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_SelectedLanguage_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_SelectedSecurityLevel {
            get {
                return ResourceManager.GetString("Ribbon_SelectedSecurityLevel", resourceCulture);
            }
        }
        
        internal static string Ribbon_SendWithSolrivik {
            get {
                return ResourceManager.GetString("Ribbon_SendWithSolrivik", resourceCulture);
            }
        }
        
        internal static string Ribbon_SendWithSolrivik_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_SendWithSolrivik_Tooltip", resourceCulture);
            }
        }
        
        internal static string Ribbon_Submitbox {
            get {
                return ResourceManager.GetString("Ribbon_Submitbox", resourceCulture);
            }
        }
        
        internal static string Ribbon_Submitbox_Tooltip {
            get {
                return ResourceManager.GetString("Ribbon_Submitbox_Tooltip", resourceCulture);
            }
        }
        
        internal static string SAMLAuthenticationForm_btnBack {
            get {
                return ResourceManager.GetString("SAMLAuthenticationForm_btnBack", resourceCulture);
            }
        }
        
        internal static string SAMLAuthenticationForm_btnClearCache {
            get {
                return ResourceManager.GetString("SAMLAuthenticationForm_btnClearCache", resourceCulture);
            }
        }
        
        internal static string SAMLAuthenticationForm_btnForward {
            get {
                return ResourceManager.GetString("SAMLAuthenticationForm_btnForward", resourceCulture);
            }
        }
        
        internal static string SAMLAuthenticationForm_Title {
            get {
                return ResourceManager.GetString("SAMLAuthenticationForm_Title", resourceCulture);
            }
        }
        
        internal static string SAVE {
            get {
                return ResourceManager.GetString("SAVE", resourceCulture);
            }
        }
        
        internal static string SaveLoginConfirmationCaption {
            get {
                return ResourceManager.GetString("SaveLoginConfirmationCaption", resourceCulture);
            }
        }
        
        internal static string SaveLoginConfirmationText {
            get {
                return ResourceManager.GetString("SaveLoginConfirmationText", resourceCulture);
            }
        }
        
        internal static string SecuPassException {
            get {
                return ResourceManager.GetString("SecuPassException", resourceCulture);
            }
        }
        
        internal static string SecuPassForm_Label {
            get {
                return ResourceManager.GetString("SecuPassForm_Label", resourceCulture);
            }
        }
        
        internal static string SecuPassForm_Title {
            get {
                return ResourceManager.GetString("SecuPassForm_Title", resourceCulture);
            }
        }
        
        internal static string SecuPassPolicyRequestingForm_Caption {
            get {
                return ResourceManager.GetString("SecuPassPolicyRequestingForm_Caption", resourceCulture);
            }
        }
        
        internal static string SecuPassPolicyRequestingForm_Title {
            get {
                return ResourceManager.GetString("SecuPassPolicyRequestingForm_Title", resourceCulture);
            }
        }
        
        internal static string Security_Level_not_allowed {
            get {
                return ResourceManager.GetString("Security_Level_not_allowed", resourceCulture);
            }
        }
        
        internal static string SelectAccountForm_Title {
            get {
                return ResourceManager.GetString("SelectAccountForm_Title", resourceCulture);
            }
        }
        
        internal static string SelectSubmitTicketRecipientForm_Description {
            get {
                return ResourceManager.GetString("SelectSubmitTicketRecipientForm_Description", resourceCulture);
            }
        }
        
        internal static string SelectSubmitTicketRecipientForm_Title {
            get {
                return ResourceManager.GetString("SelectSubmitTicketRecipientForm_Title", resourceCulture);
            }
        }
        
        internal static string Server_Authentication_Failed {
            get {
                return ResourceManager.GetString("Server_Authentication_Failed", resourceCulture);
            }
        }
        
        internal static string ServerAddress_ValidUrl {
            get {
                return ResourceManager.GetString("ServerAddress_ValidUrl", resourceCulture);
            }
        }
        
        internal static string SessionException {
            get {
                return ResourceManager.GetString("SessionException", resourceCulture);
            }
        }
        
        internal static string SessionForm_Caption {
            get {
                return ResourceManager.GetString("SessionForm_Caption", resourceCulture);
            }
        }
        
        internal static string SessionForm_Title {
            get {
                return ResourceManager.GetString("SessionForm_Title", resourceCulture);
            }
        }
        
        internal static string SettingsForm_btnNotificationDefaults {
            get {
                return ResourceManager.GetString("SettingsForm_btnNotificationDefaults", resourceCulture);
            }
        }
        
        internal static string SettingsForm_btnSave {
            get {
                return ResourceManager.GetString("SettingsForm_btnSave", resourceCulture);
            }
        }
        
        internal static string SettingsForm_btnSelectDirectory {
            get {
                return ResourceManager.GetString("SettingsForm_btnSelectDirectory", resourceCulture);
            }
        }
        
        internal static string SettingsForm_cboExcludedFileNamesRegEx {
            get {
                return ResourceManager.GetString("SettingsForm_cboExcludedFileNamesRegEx", resourceCulture);
            }
        }
        
        internal static string SettingsForm_cboIncludedFileNamesRegEx {
            get {
                return ResourceManager.GetString("SettingsForm_cboIncludedFileNamesRegEx", resourceCulture);
            }
        }
        
        internal static string SettingsForm_cboIncludedSubjectRegEx {
            get {
                return ResourceManager.GetString("SettingsForm_cboIncludedSubjectRegEx", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxArchiveDownloadedAttachments {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxArchiveDownloadedAttachments", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxArchiveUploadedAttachments {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxArchiveUploadedAttachments", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxAskForSolrivik {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxAskForSolrivik", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxAttach {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxAttach", resourceCulture);
            }
        }
        
        internal static string SettingsForm_CheckBoxAutoLogin {
            get {
                return ResourceManager.GetString("SettingsForm_CheckBoxAutoLogin", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxAutoSelectSolrivikAccount {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxAutoSelectSolrivikAccount", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxAutoSendSolrivik {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxAutoSendSolrivik", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxBase {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxBase", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxDebugMode {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxDebugMode", resourceCulture);
            }
        }
        
        internal static string SettingsForm_CheckBoxDecryptSentMessage {
            get {
                return ResourceManager.GetString("SettingsForm_CheckBoxDecryptSentMessage", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxExcludeSpecificDomains {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxExcludeSpecificDomains", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxIncludeHighImportance {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxIncludeHighImportance", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxIncludeSSLInDebug {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxIncludeSSLInDebug", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxSingleSignOn {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxSingleSignOn", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxSpecificDomains {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxSpecificDomains", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxSpecifyDirectory {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxSpecifyDirectory", resourceCulture);
            }
        }
        
        internal static string SettingsForm_checkBoxSupressFormattingWarning {
            get {
                return ResourceManager.GetString("SettingsForm_checkBoxSupressFormattingWarning", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkAutoDownloadAndArchiveAtachment {
            get {
                return ResourceManager.GetString("SettingsForm_chkAutoDownloadAndArchiveAtachment", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkAutoDownloadAndArchiveAtachment_RestartHint {
            get {
                return ResourceManager.GetString("SettingsForm_chkAutoDownloadAndArchiveAtachment_RestartHint", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkBoxExcludeOnlyIfAllRecipients {
            get {
                return ResourceManager.GetString("SettingsForm_chkBoxExcludeOnlyIfAllRecipients", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowDaysValid {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowDaysValid", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowFileNamesForLevel4Mails {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowFileNamesForLevel4Mails", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowSOLRIVIKAttachButton {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowSOLRIVIKAttachButton", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowInsertDownloadButton {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowInsertDownloadButton", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowInsertSubmitBoxLinkButton {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowInsertSubmitBoxLinkButton", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowSecuritySelection {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowSecuritySelection", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowSendWithSOLRIVIKButton {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowSendWithSOLRIVIKButton", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkShowSubmitBoxButton {
            get {
                return ResourceManager.GetString("SettingsForm_chkShowSubmitBoxButton", resourceCulture);
            }
        }
        
        internal static string SettingsForm_chkSuppressExcludedRecipientsWarning {
            get {
                return ResourceManager.GetString("SettingsForm_chkSuppressExcludedRecipientsWarning", resourceCulture);
            }
        }
        
        internal static string SettingsForm_Disabled {
            get {
                return ResourceManager.GetString("SettingsForm_Disabled", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadButtonLanguageLabel {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadButtonLanguageLabel", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationBottomRadio {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationBottomRadio", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationBottomTip {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationBottomTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationLabel {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationLabel", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationMiddleRadio {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationMiddleRadio", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationMiddleTip {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationMiddleTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationTopRadio {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationTopRadio", resourceCulture);
            }
        }
        
        internal static string SettingsForm_DownloadLocationTopTip {
            get {
                return ResourceManager.GetString("SettingsForm_DownloadLocationTopTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_HighToolTip {
            get {
                return ResourceManager.GetString("SettingsForm_HighToolTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_labelExpiration {
            get {
                return ResourceManager.GetString("SettingsForm_labelExpiration", resourceCulture);
            }
        }
        
        internal static string SettingsForm_labelServerUrl {
            get {
                return ResourceManager.GetString("SettingsForm_labelServerUrl", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblDebugMode {
            get {
                return ResourceManager.GetString("SettingsForm_lblDebugMode", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationBackgroundError {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationBackgroundError", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationDownloadCompleted {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationDownloadCompleted", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationDownloading {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationDownloading", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationPendingRelease {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationPendingRelease", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationPendingTfaEntries {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationPendingTfaEntries", resourceCulture);
            }
        }
        
        internal static string SettingsForm_lblNotificationSecuPassMissing {
            get {
                return ResourceManager.GetString("SettingsForm_lblNotificationSecuPassMissing", resourceCulture);
            }
        }
        
        internal static string SettingsForm_LowToolTip {
            get {
                return ResourceManager.GetString("SettingsForm_LowToolTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeArchiveAttachments {
            get {
                return ResourceManager.GetString("SettingsForm_NodeArchiveAttachments", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeAskSolrivik {
            get {
                return ResourceManager.GetString("SettingsForm_NodeAskSolrivik", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeAttach {
            get {
                return ResourceManager.GetString("SettingsForm_NodeAttach", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeAutoLogin {
            get {
                return ResourceManager.GetString("SettingsForm_NodeAutoLogin", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeAutoSelectSolrivikAccount {
            get {
                return ResourceManager.GetString("SettingsForm_NodeAutoSelectSolrivikAccount", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeDecryptSentMessage {
            get {
                return ResourceManager.GetString("SettingsForm_NodeDecryptSentMessage", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeDefaultDownloadDirectory {
            get {
                return ResourceManager.GetString("SettingsForm_NodeDefaultDownloadDirectory", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeDownloadButtonLanguage {
            get {
                return ResourceManager.GetString("SettingsForm_NodeDownloadButtonLanguage", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeDownloadButtonLocation {
            get {
                return ResourceManager.GetString("SettingsForm_NodeDownloadButtonLocation", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeDownloadButtonSettings {
            get {
                return ResourceManager.GetString("SettingsForm_NodeDownloadButtonSettings", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeExpiration {
            get {
                return ResourceManager.GetString("SettingsForm_NodeExpiration", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeFormattingWarning {
            get {
                return ResourceManager.GetString("SettingsForm_NodeFormattingWarning", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeMailTemplateContent {
            get {
                return ResourceManager.GetString("SettingsForm_NodeMailTemplateContent", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeNotificationPriorities {
            get {
                return ResourceManager.GetString("SettingsForm_NodeNotificationPriorities", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSAMLOn {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSAMLOn", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSaveCredentials {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSaveCredentials", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSecurity {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSecurity", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSendWithSolrivik {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSendWithSolrivik", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeServerAddr {
            get {
                return ResourceManager.GetString("SettingsForm_NodeServerAddr", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeShowHideButtons {
            get {
                return ResourceManager.GetString("SettingsForm_NodeShowHideButtons", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSingleSignOn {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSingleSignOn", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NodeSpecificDomains {
            get {
                return ResourceManager.GetString("SettingsForm_NodeSpecificDomains", resourceCulture);
            }
        }
        
        internal static string SettingsForm_NoneToolTip {
            get {
                return ResourceManager.GetString("SettingsForm_NoneToolTip", resourceCulture);
            }
        }
        
        internal static string SettingsForm_rdBtnHigh {
            get {
                return ResourceManager.GetString("SettingsForm_rdBtnHigh", resourceCulture);
            }
        }
        
        internal static string SettingsForm_rdBtnLow {
            get {
                return ResourceManager.GetString("SettingsForm_rdBtnLow", resourceCulture);
            }
        }
        
        internal static string SettingsForm_rdBtnNone {
            get {
                return ResourceManager.GetString("SettingsForm_rdBtnNone", resourceCulture);
            }
        }
        
        internal static string SettingsForm_SecurityLabel {
            get {
                return ResourceManager.GetString("SettingsForm_SecurityLabel", resourceCulture);
            }
        }
        
        internal static string SettingsForm_Title {
            get {
                return ResourceManager.GetString("SettingsForm_Title", resourceCulture);
            }
        }
        
        internal static string SettingsForm_updnMaximumAttachmentSize {
            get {
                return ResourceManager.GetString("SettingsForm_updnMaximumAttachmentSize", resourceCulture);
            }
        }
        
        internal static string SpecificDomains_EntryToolTip {
            get {
                return ResourceManager.GetString("SpecificDomains_EntryToolTip", resourceCulture);
            }
        }
        
        internal static string SpecificDomains_EntryToolTipTitle {
            get {
                return ResourceManager.GetString("SpecificDomains_EntryToolTipTitle", resourceCulture);
            }
        }
        
        internal static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        internal static string SubmitboxForm_Active {
            get {
                return ResourceManager.GetString("SubmitboxForm_Active", resourceCulture);
            }
        }
        
        internal static string SubmitboxForm_ErrorTitle {
            get {
                return ResourceManager.GetString("SubmitboxForm_ErrorTitle", resourceCulture);
            }
        }
        
        internal static string SubmitboxForm_Name {
            get {
                return ResourceManager.GetString("SubmitboxForm_Name", resourceCulture);
            }
        }
        
        internal static string SubmitboxForm_Title {
            get {
                return ResourceManager.GetString("SubmitboxForm_Title", resourceCulture);
            }
        }
        
        internal static string SubmitBoxRequestingForm_Caption {
            get {
                return ResourceManager.GetString("SubmitBoxRequestingForm_Caption", resourceCulture);
            }
        }
        
        internal static string SubmitBoxRequestingForm_Title {
            get {
                return ResourceManager.GetString("SubmitBoxRequestingForm_Title", resourceCulture);
            }
        }
        
        internal static string SubmitTicketCreationForm_Status {
            get {
                return ResourceManager.GetString("SubmitTicketCreationForm_Status", resourceCulture);
            }
        }
        
        internal static string SubmitTicketCreationForm_Title {
            get {
                return ResourceManager.GetString("SubmitTicketCreationForm_Title", resourceCulture);
            }
        }
        
        internal static string SuppressFormattingMessageDialogCheckbox {
            get {
                return ResourceManager.GetString("SuppressFormattingMessageDialogCheckbox", resourceCulture);
            }
        }
        
        internal static string SuppressFormattingMessageDialogLabel {
            get {
                return ResourceManager.GetString("SuppressFormattingMessageDialogLabel", resourceCulture);
            }
        }
        
        internal static string SuppressFormattingMessageDialogTitle {
            get {
                return ResourceManager.GetString("SuppressFormattingMessageDialogTitle", resourceCulture);
            }
        }
        
        internal static string TextWithFiles {
            get {
                return ResourceManager.GetString("TextWithFiles", resourceCulture);
            }
        }
        
        internal static string TextWithoutFiles {
            get {
                return ResourceManager.GetString("TextWithoutFiles", resourceCulture);
            }
        }
        
        internal static string TransferException {
            get {
                return ResourceManager.GetString("TransferException", resourceCulture);
            }
        }
        
        internal static string TransferException_Title {
            get {
                return ResourceManager.GetString("TransferException_Title", resourceCulture);
            }
        }
        
        internal static string TransferQuotaExceededException {
            get {
                return ResourceManager.GetString("TransferQuotaExceededException", resourceCulture);
            }
        }
        
        internal static string UserRequestingForm_Caption {
            get {
                return ResourceManager.GetString("UserRequestingForm_Caption", resourceCulture);
            }
        }
        
        internal static string UserRequestingForm_Title {
            get {
                return ResourceManager.GetString("UserRequestingForm_Title", resourceCulture);
            }
        }
        
        internal static string ValidationError_Title {
            get {
                return ResourceManager.GetString("ValidationError_Title", resourceCulture);
            }
        }
        
        internal static string Warning_DownloadButtonPresentButNoAttachments {
            get {
                return ResourceManager.GetString("Warning_DownloadButtonPresentButNoAttachments", resourceCulture);
            }
        }
        
        internal static string Warning_SubjectMissing {
            get {
                return ResourceManager.GetString("Warning_SubjectMissing", resourceCulture);
            }
        }
        
        internal static string YES {
            get {
                return ResourceManager.GetString("YES", resourceCulture);
            }
        }
    }
}
