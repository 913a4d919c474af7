/*
 * Declares the client's operations against the server account: API information and authentication,
 * session user and configuration, disclaimers, mail and attachment transfer, key and SecuPass
 * handling, submit tickets, two-factor recipients and ending the session. Nearly every operation
 * comes in two overloads, one taking an explicit HttpClient and one without, so the caller either
 * supplies the client or leaves that choice to the implementation. Results come back as RSG
 * promises, apart from GetProfile, KillUsersCurrentSession and GetAmplitudeInstance. Because the
 * interface extends IDisposable, whoever creates an implementation owns it and should dispose it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using QuadaRio.Controllers;
using QuadaRio.Controllers.EncryptionControl;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using QuadaRio.Models.GraphQl;
using RSG;
using FenteVik.Pip;

namespace QuadaRio.Interfaces
{
    /// <summary>
    /// Defines Asynchronous methods for getting the fundamental Data from the API
    /// </summary>
    public interface IClientContextController : IDisposable
    {
        /// <summary>
        /// These three session values are get-only on the interface, so a consumer can read the
        /// current user, client configuration and submitbox but cannot replace them through this
        /// contract.
        /// </summary>
        ClientConfig SessionClientConfig { get; }
        SolrivikUser SessionUser { get; }
        SolrivikSubmitbox SessionSubmitbox { get; }
        
        /// <summary>
        /// Provides information about the API connection data
        /// </summary>
        IConnectionDefinition ConnectionDefinition { get; }
        /// <summary>
        /// A CancellationToken left at its default equals CancellationToken.None, which can never
        /// be cancelled. To be able to request cancellation, pass a token from a
        /// CancellationTokenSource.
        /// </summary>
        IPromise<SolrivikApiInformation> GetApiInformation(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Only GetApiInformation and Authenticate accept an HttpRequestHeaders set alongside the
        /// explicit client. The other explicit-client overloads take the client without headers.
        /// </summary>
        IPromise<SolrivikApiInformation> GetApiInformation(HttpClient httpClient, HttpRequestHeaders defaultHeaders, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<string> Authenticate(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<string> Authenticate(HttpClient httpClient, HttpRequestHeaders defaultHeaders, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> SolveAccountVerification(string userIdentifier, string code, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserData> GetSessionUser(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserData> GetSessionUser(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikClientConfigData> GetSessionClientConfigurationSettings(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikClientConfigData> GetSessionClientConfigurationSettings(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikDisclaimerData> GetSessionUsersLoginDisclaimer(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// GetProfile departs from the promise pattern. The explicit-client form returns a Task,
        /// while the parameterless form returns the profile itself and so only returns once the
        /// profile exists. Neither form accepts a CancellationToken.
        /// </summary>
        System.Threading.Tasks.Task<SolrivikProfileData> GetProfile(HttpClient httpClient);
        SolrivikProfileData GetProfile();
        IPromise<SolrivikDisclaimerData> GetSessionUsersLoginDisclaimer(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> AcceptSessionUsersLoginDisclaimer(Disclaimer disclaimer, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> AcceptSessionUsersLoginDisclaimer(HttpClient httpClient, Disclaimer disclaimer, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikDisclaimerData> GetSessionUsersDownloadDisclaimer(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikDisclaimerData> GetSessionUsersDownloadDisclaimer(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> AcceptSessionUsersDownloadDisclaimer(Disclaimer disclaimer, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> AcceptSessionUsersDownloadDisclaimer(HttpClient httpClient, Disclaimer disclaimer, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> GetMail(string mailUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> GetMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> GetMailByDelivery(string deliveryUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> GetMailByDelivery(HttpClient httpClient, string deliveryUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<byte[]> GetSessionUsersDecryptedPrivateKey(string secuPass, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<byte[]> GetSessionUsersDecryptedPrivateKey(HttpClient httpClient, string secuPass, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikAccessDescriptorData> GetSessionUsersAccessDescriptor(string accessibleUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikAccessDescriptorData> GetSessionUsersAccessDescriptor(HttpClient httpClient, string accessibleUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMail> DecryptMail(SolrivikMail solrivikMail, string secuPass, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMail> DecryptMail(HttpClient httpClient, SolrivikMail solrivikMail, string secuPass, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Because mailAESKey is an out parameter, the language requires it to be assigned before
        /// RegisterMail returns. The key is therefore in the caller's hands immediately, even while
        /// the returned promise is still pending. It has the same byte[] shape as the mailAESKey
        /// that GrantAccessToMailMessage takes.
        /// </summary>
        IPromise<SolrivikMailData> RegisterMail(SolrivikMail solrivikMail, out byte[] mailAESKey, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> RegisterMail(HttpClient httpClient, SolrivikMail solrivikMail, out byte[] mailAESKey, CancellationToken cancellationToken = default (CancellationToken));
        /// <summary>
        /// Here the PauseToken and CancellationToken have no defaults and must always be passed.
        /// Only maxSegmentRetries is optional, and it is 3 when omitted.
        /// </summary>
        IPromise<SolrivikFile[]> UploadAttachments(string folderUuid, SolrivikStream[] attachments, string[] recipients, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3);
        IPromise<SolrivikFile[]> UploadAttachments(HttpClient httpClient, string folderUuid, SolrivikStream[] attachments, string[] recipients, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3);
        IPromise<bool> GrantAccessToMailMessage(string mailUuid, byte[] mailAESKey, string[] mailRecipients, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the other pairs, the explicit-client overload also takes a SolrivikUser, for
        /// which the short overload has no parameter.
        /// </summary>
        IPromise<bool> GrantAccessToMailMessage(HttpClient httpClient, string mailUuid, byte[] mailAESKey, string[] mailRecipients, SolrivikUser solrivikUser, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The optional flags follow the token, so setting suppressServerNotification or
        /// useLatestAPI positionally means passing a token first; named arguments avoid that. When
        /// omitted, they are true and false respectively, and ForwardMail's flag likewise defaults
        /// to true.
        /// </summary>
        IPromise<SolrivikMailData> SendMail(string mailUuid, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true, bool useLatestAPI = false);
        IPromise<SolrivikMailData> SendMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true, bool useLatestAPI = false);
        IPromise<bool> RegisterSecuPassForSessionUser(string secuPassKey, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> RegisterSecuPassForSessionUser(HttpClient httpClient, string secuPassKey, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// batchSize defaults to 500 and sits before the token. A caller passing a token
        /// positionally must therefore also give a batch size; naming the cancellationToken
        /// argument keeps the 500 default.
        /// </summary>
        IPromise<bool> ChangeSecuPassForSessionUser(string oldSecuPassKey, string newSecuPassKey, SecuPassChangeProgressEventHandler secuPassChangeProgressEventHandler, int batchSize = 500, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> ChangeSecuPassForSessionUser(HttpClient httpClient, string oldSecuPassKey, string newSecuPassKey, SecuPassChangeProgressEventHandler secuPassChangeProgressEventHandler, int batchSize = 500, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikFile[]> GetAttachments(string folderUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikFile[]> GetAttachments(HttpClient httpClient, string folderUuid, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This overload and the next take SolrivikFile entries, a target ZipArchive and a
        /// compression level. compressionLevel defaults to CompressionLevel.NoCompression and
        /// maxSegmentRetries to 3, and both come after the required CancellationToken.
        /// </summary>
        IPromise<SolrivikFileDownload[]> DownloadAttachmentData(SolrivikFile[] attachments, System.IO.Compression.ZipArchive zipArchive, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression);
        IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFile[] attachments, System.IO.Compression.ZipArchive zipArchive, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3, System.IO.Compression.CompressionLevel compressionLevel = System.IO.Compression.CompressionLevel.NoCompression);
        /// <summary>
        /// Overload for downloads already described by SolrivikFileDownload objects, without
        /// writing to a zip archive.
        /// </summary>
        IPromise<SolrivikFileDownload[]> DownloadAttachmentData(SolrivikFileDownload[] attachments, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3);
        IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFileDownload[] attachments, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3);
        IPromise<SolrivikSubmitboxData> GetSessionUsersSubmitbox(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikSubmitboxData> GetSessionUsersSubmitbox(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikSubmitboxData> UpdateSubmitbox(SolrivikSubmitbox solrivikSubmitbox, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikSubmitboxData> UpdateSubmitbox(HttpClient httpClient, SolrivikSubmitbox solrivikSubmitbox, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// createUser defaults to true and sendNotification to false. Both follow the token, so a
        /// positional caller must pass a token to change either one.
        /// </summary>
        IPromise<SolrivikSubmitTicketProcessData> CreateSubmitTicketProcess(string recipientEmail, CancellationToken cancellationToken = default(CancellationToken), bool createUser = true, bool sendNotification = false);
        IPromise<SolrivikSubmitTicketProcessData> CreateSubmitTicketProcess(HttpClient httpClient, string recipientEmail, CancellationToken cancellationToken = default(CancellationToken), bool createUser = true, bool sendNotification = false);
        IPromise<SolrivikTemplateData> GetSecuPassPolicyHint(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikTemplateData> GetSecuPassPolicyHint(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserListData> GetSessionUsersTfaRecipients(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserListData> GetSessionUsersTfaRecipients(HttpClient httpClient, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserListData> GetTfaRecipientsForMail(string mailUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikUserListData> GetTfaRecipientsForMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> UpdateUserPhoneNumbers(SolrivikUserPhoneNumberData solrivikUserPhoneNumberData, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<bool> UpdateUserPhoneNumbers(HttpClient httpClient, SolrivikUserPhoneNumberData solrivikUserPhoneNumberData, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikAccessDescriptorListData> GetSessionUsersPendingAccessDescriptors(CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikAccessDescriptorListData> GetSessionUsersPendingAccessDescriptors(HttpClient httpClient, CancellationToken cancellationToken = default (CancellationToken));
        /// <summary>
        /// These release overloads take secuPass and secuPassSalt as two separate strings, whereas
        /// the other SecuPass-taking operations here receive no salt.
        /// </summary>
        IPromise<SolrivikAccessDescriptorListData> ReleaseSessionUsersPendingAccessDescriptors(string secuPass, string secuPassSalt, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikAccessDescriptorListData> ReleaseSessionUsersPendingAccessDescriptors(HttpClient httpClient, string secuPass, string secuPassSalt, CancellationToken cancellationToken = default(CancellationToken));
        IPromise<SolrivikMailData> ForwardMail(string mailUuid, string[] recipientAddresses, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true);
        IPromise<SolrivikMailData> ForwardMail(HttpClient httpClient, string mailUuid, string[] recipientAddresses, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true);
        IPromise<SolrivikMailData> ForwardMailByDelivery(string deliveryUuid, string[] recipientAddresses, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true);
        IPromise<SolrivikMailData> ForwardMailByDelivery(HttpClient httpClient, string deliveryUuid, string[] recipientAddresses, CancellationToken cancellationToken = default(CancellationToken), bool suppressServerNotification = true);
        /// <summary>
        /// KillUsersCurrentSession returns void and takes no token, so the caller gets neither a
        /// result nor a completion signal from the call itself and cannot cancel it.
        /// </summary>
        void KillUsersCurrentSession();
        void KillUsersCurrentSession(HttpClient httpClient);
        /// <summary>
        /// GetPipConfiguration has a single form, with no explicit client and no CancellationToken,
        /// so a pending request cannot be cancelled from the caller's side.
        /// </summary>
        IPromise<FetchPipConfigurationResponse> GetPipConfiguration(bool enableGroupProperties);
        /// <summary>
        /// GetAmplitudeInstance is synchronous and returns the instance directly. When a caller
        /// passes only the key, apiAddress falls back to the endpoint given as its default value.
        /// </summary>
        Amplitude GetAmplitudeInstance(string apiKey, string apiAddress = "https://api.eu.amplitude.com/2/httpapi");
    }
}
