/*
 * Manages the session user's RSA key pair and the AES keys of mails and files for the controller.
 * A SecuPass is turned into an AES key with PBKDF2 and the stored salt, which opens the encrypted
 * private key fetched from api/2/user/keys. Each mail or file gets a random AES key, which
 * GrantAccess wraps with every participant's public key. Decrypting reverses this: the private key
 * unwraps the access descriptor's key, which opens the body or segments. A mail's key comes out of
 * RegisterMail and must then be passed to GrantAccessToMailMessage. The SessionUser cache is
 * shared by these calls, and most public calls have a twin that uses the controller's own
 * httpClient.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using QuadaRio.Models.Enums;
using QuadaRio.Utils;
using RSG;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace QuadaRio.Controllers
{
    /// <summary>
    /// The calls that encrypt or decrypt. The server only stores what it is given: the SecuPass-encrypted private
    /// key, RSA-wrapped AES keys (access descriptors), encrypted segments and (level 4) the encrypted body.
    /// </summary>
    public partial class ClientContextController
    {
        #region keys

        /// <summary>
        /// Reads the user from the server only when asked to refresh or when nothing is cached yet;
        /// otherwise the cached SessionUser is returned without a request.
        /// </summary>
        private SolrivikUser GetUserSync(HttpClient client, CancellationToken cancellationToken, bool refresh = false)
        {
            // After a key pair is registered or changed, callers pass refresh so that the cached
            // user, including its salt, matches the server again.
            if (refresh || SessionUser == null)
            {
                // The null-conditional means an empty response leaves SessionUser null, and the
                // next line then throws.
                SessionUser = Request<SolrivikUserData>(client, HttpMethod.Get, Url("api/2/user"), null, cancellationToken, logHttpRequests)?.User;
            }
            return SessionUser ?? throw new InvalidOperationException("The server returned no session user.");
        }

        /// <summary>
        /// The raw key record, with at least publicKey, encryptedPrivateKey and
        /// secuPassGenerationSalt, is read as a JObject and not cached, so every caller sees the
        /// current stored keys.
        /// </summary>
        private JObject GetKeys(HttpClient client, CancellationToken cancellationToken)
        {
            return Request<JObject>(client, HttpMethod.Get, Url("api/2/user/keys"), null, cancellationToken, logHttpRequests);
        }

        /// <summary>
        /// The private key (PEM bytes) decrypted with the SecuPass; a wrong SecuPass is a SecuPassException.
        /// </summary>
        private byte[] DecryptPrivateKey(HttpClient client, string secuPass, CancellationToken cancellationToken)
        {
            // The SecuPass format is checked before any request, so a malformed one never reaches
            // the server.
            ArgumentValidationUtils.ValidSecuPassKey(secuPass, "secuPass");
            // The keys are read outside the try, so a network or server failure here surfaces as
            // itself and is not turned into a SecuPassException.
            JObject keys = GetKeys(client, cancellationToken);
            try
            {
                // The salt is stored as hex, so it is turned back into bytes before the
                // PBKDF2-SHA1 derivation that CreateKeyPair also used to encrypt this private key.
                byte[] secuPassKey = CryptographyUtils.Aes.DeriveKeyUsingPBKDF2SHA1(secuPass, CryptographyUtils.HexStringToByteArray((string)keys["secuPassGenerationSalt"]));
                // A wrong SecuPass gives a wrong AES key, which here usually fails on the PKCS7
                // padding and jumps to the catch.
                byte[] privateKey = CryptographyUtils.Aes.DecryptPrivateKeyWithCBCPKCS7Padding(secuPassKey, (string)keys["encryptedPrivateKey"]);
                // The parsed key is thrown away; the call exists only so that bytes that decrypted
                // without a padding error but are not a readable PEM key still throw and count as
                // a wrong SecuPass.
                CryptographyUtils.Rsa.ReadFromPEM(Encoding.UTF8.GetString(privateKey)).GetType();
                return privateKey;
            }
            catch (Exception exception)
            {
                // The real cause is logged only at debug level, while the caller always gets the
                // same SecuPassException for any failure inside the try.
                Log.Debug("Decrypting the private key failed: " + exception.Message, exception);
                throw SolrivikServerException.CreateSolrivikServerException("SecuPassException", "The SecuPass is wrong.", Url("api/2/user/keys").ToString());
            }
        }

        /// <summary>
        /// A new RSA key pair, the private key encrypted with a key derived from the SecuPass and a new salt.
        /// </summary>
        private static JObject CreateKeyPair(string secuPass)
        {
            // The salt is generated fresh, so registering the same SecuPass twice yields different
            // derived keys and different encrypted private keys.
            ArgumentValidationUtils.ValidSecuPassKey(secuPass, "secuPass");
            byte[] salt = CryptographyUtils.Aes.GenerateSalt();
            var pair = CryptographyUtils.Rsa.GenerateRandomKeyPair();
            // The JObject matches the shape that GetKeys reads back, and
            // ChangeSecuPassForSessionUser later adds a replace flag to it before sending.
            return new JObject
            {
                ["publicKey"] = CryptographyUtils.Rsa.GetPublicKey(pair),
                ["encryptedPrivateKey"] = CryptographyUtils.Aes.EncryptPrivateKeyWithCBCPKCS7Padding(CryptographyUtils.Rsa.GetPrivateKey(pair), CryptographyUtils.Aes.DeriveKeyUsingPBKDF2SHA1(secuPass, salt), salt),
                ["secuPassGenerationSalt"] = CryptographyUtils.ByteArrayToHexString(salt)
            };
        }

        /// <summary>
        /// RSA PKCS#1 encryption with the public key, hex-encoded for the JSON body; the reverse is
        /// HexStringToByteArray followed by DecryptWithPKCS1, as done when cloning descriptors and
        /// decrypting mails.
        /// </summary>
        private static string Wrap(byte[] key, string publicKey)
        {
            return CryptographyUtils.ByteArrayToHexString(CryptographyUtils.Rsa.EncryptWithPKCS1(key, publicKey));
        }

        /// <summary>
        /// Access descriptors for the key of a mail or file: wrapped with each address's public key, or pending
        /// (kept by the server until the recipient releases it) for addresses without a key pair.
        /// </summary>
        private void GrantAccess(HttpClient client, string accessibleUuid, byte[] key, IEnumerable<string> addresses, CancellationToken cancellationToken)
        {
            // Blank addresses are dropped, the rest are trimmed and duplicates are removed
            // ignoring case, keeping the first spelling. So a sender who also appears among the
            // recipients, perhaps in different case, gets one descriptor.
            string[] emails = addresses.Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            // All public keys are asked for in one GET with a repeated email parameter; with no
            // addresses the query string is empty but the request is still sent.
            JObject found = Request<JObject>(client, HttpMethod.Get, Url("api/2/users/public-keys?" + string.Join("&", emails.Select(e => "email=" + Uri.EscapeDataString(e)))), null, cancellationToken, logHttpRequests);
            Dictionary<string, string> publicKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A response without a users array is treated as no keys found, which makes every
            // descriptor pending.
            foreach (JToken user in found?["users"] ?? new JArray())
            {
                // The dictionary ignores case like the address list, so a lookup matches whatever
                // case the server returns; a repeated email keeps the last key listed.
                publicKeys[(string)user["email"]] = (string)user["publicKey"];
            }
            // Each address yields exactly one descriptor: an accessKey when a non-blank public key
            // was found, else a pendingKey holding the AES key in Base64 for the release step to
            // wrap later.
            object[] descriptors = emails.Select(email => publicKeys.TryGetValue(email, out string publicKey) && !string.IsNullOrWhiteSpace(publicKey)
                ? (object)new { accessibleUuid, email, accessKey = Wrap(key, publicKey) }
                : new { accessibleUuid, email, pendingKey = Convert.ToBase64String(key) }).ToArray();
            // All descriptors for this mail or file are posted together in one request.
            Request<string>(client, HttpMethod.Post, Url("api/2/access-descriptors"), descriptors, cancellationToken, logHttpRequests);
        }

        /// <summary>
        /// Uses the controller's own httpClient; the twin below takes the client explicitly.
        /// </summary>
        public IPromise<byte[]> GetSessionUsersDecryptedPrivateKey(string secuPass, CancellationToken cancellationToken = default) => GetSessionUsersDecryptedPrivateKey(httpClient, secuPass, cancellationToken);

        public IPromise<byte[]> GetSessionUsersDecryptedPrivateKey(HttpClient httpClient, string secuPass, CancellationToken cancellationToken = default)
            => Authorised(httpClient, cancellationToken, () => DecryptPrivateKey(httpClient, secuPass, cancellationToken));

        public IPromise<bool> RegisterSecuPassForSessionUser(string secuPassKey, CancellationToken cancellationToken = default) => RegisterSecuPassForSessionUser(httpClient, secuPassKey, cancellationToken);

        /// <summary>
        /// Creates a key pair for a user who has none, stores it and then refreshes the cached
        /// user.
        /// </summary>
        public IPromise<bool> RegisterSecuPassForSessionUser(HttpClient httpClient, string secuPassKey, CancellationToken cancellationToken = default)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                Request<string>(httpClient, HttpMethod.Put, Url("api/2/user/keys"), CreateKeyPair(secuPassKey), cancellationToken, logHttpRequests);
                // The refresh makes SessionUser carry the newly registered salt, which
                // ReleaseSessionUsersPendingAccessDescriptors compares against.
                GetUserSync(httpClient, cancellationToken, true);
                return true;
            });
        }

        public IPromise<bool> ChangeSecuPassForSessionUser(string oldSecuPassKey, string newSecuPassKey, SecuPassChangeProgressEventHandler secuPassChangeProgressEventHandler, int batchSize = 500, CancellationToken cancellationToken = default)
            => ChangeSecuPassForSessionUser(httpClient, oldSecuPassKey, newSecuPassKey, secuPassChangeProgressEventHandler, batchSize, cancellationToken);

        /// <summary>
        /// New key pair; every access descriptor is re-wrapped with the new public key and saved as a clone in
        /// batches; replacing the key pair then swaps the clones in. The public key stays locked meanwhile, so
        /// senders make pending descriptors instead of ones for the old key.
        /// </summary>
        public IPromise<bool> ChangeSecuPassForSessionUser(HttpClient httpClient, string oldSecuPassKey, string newSecuPassKey, SecuPassChangeProgressEventHandler secuPassChangeProgressEventHandler, int batchSize = 500, CancellationToken cancellationToken = default)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                // A batch size of zero or less falls back to 500; without this the saving loop
                // below, which steps by batchSize, would never advance when it is zero.
                batchSize = batchSize > 0 ? batchSize : 500;
                // Every step is logged and then passed to the optional handler, so progress is
                // reported in the order the steps run.
                void Report(SecuPassChangeStatus status, int index = 0, int total = 0)
                {
                    Log.Debug("Changing SecuPass: " + status + " " + index + "/" + total);
                    secuPassChangeProgressEventHandler?.Invoke(status, index, total);
                }
                Report(SecuPassChangeStatus.GettingUser);
                GetUserSync(httpClient, cancellationToken, true);
                Report(SecuPassChangeStatus.DeletingObsoleteKeys);
                // Any existing clones are deleted before new ones are made, so the key swap only
                // picks up clones from this run.
                Request<string>(httpClient, HttpMethod.Delete, Url("api/2/access-descriptors/clones"), null, cancellationToken, logHttpRequests);
                Report(SecuPassChangeStatus.CreatingNewKeyPair);
                JObject newKeys = CreateKeyPair(newSecuPassKey);
                Report(SecuPassChangeStatus.LockingPublicKey);
                // The lock is taken before reading descriptors, so senders cannot add descriptors
                // for the old public key while they are being re-wrapped.
                Request<string>(httpClient, HttpMethod.Post, Url("api/2/user/keys/lock"), new object(), cancellationToken, logHttpRequests);
                // From here on, every failure or cancellation still reaches the unlock in the
                // finally block.
                try
                {
                    Report(SecuPassChangeStatus.GettingAccessDescriptors);
                    List<SolrivikAccessDescriptor> descriptors = new List<SolrivikAccessDescriptor>();
                    SolrivikAccessDescriptor[] page;
                    // Pages are read with the count so far as offset until a page comes back
                    // shorter than batchSize. With 500 and 1200 descriptors the pages are 500, 500
                    // and 200; with exactly 1000 a third, empty page ends the loop.
                    do
                    {
                        // A null response counts as an empty page, which ends the loop rather than
                        // looping forever.
                        page = Request<SolrivikAccessDescriptorListData>(httpClient, HttpMethod.Get, Url("api/2/access-descriptors?offset=" + descriptors.Count + "&limit=" + batchSize), null, cancellationToken, logHttpRequests)?.AccessDescriptors ?? new SolrivikAccessDescriptor[0];
                        descriptors.AddRange(page);
                    } while (page.Length == batchSize);
                    Report(SecuPassChangeStatus.GettingDecryptedPrivateKey);
                    // The old SecuPass is checked only here, after the lock; a wrong one throws
                    // before any clone is saved, and the key pair stays as it was.
                    string oldPrivateKey = Encoding.UTF8.GetString(DecryptPrivateKey(httpClient, oldSecuPassKey, cancellationToken));
                    List<object> clones = new List<object>();
                    // Each key is unwrapped with the old private key and wrapped again with the
                    // new public key; a descriptor that fails to decrypt stops the whole change
                    // before anything is saved.
                    for (int i = 0; i < descriptors.Count; i++)
                    {
                        Report(SecuPassChangeStatus.CloningAccessDescriptors, i + 1, descriptors.Count);
                        byte[] key = CryptographyUtils.Rsa.DecryptWithPKCS1(oldPrivateKey, CryptographyUtils.HexStringToByteArray(descriptors[i].AccessKey));
                        clones.Add(new { accessibleUuid = descriptors[i].AccessibleUuid, accessKey = Wrap(key, (string)newKeys["publicKey"]) });
                    }
                    // Clones are saved in slices of batchSize; with 1200 clones and 500, progress
                    // reads 500/1200, 1000/1200 and then 1200/1200.
                    for (int i = 0; i < clones.Count; i += batchSize)
                    {
                        Report(SecuPassChangeStatus.SavingClonedAccessDescriptors, Math.Min(i + batchSize, clones.Count), clones.Count);
                        Request<string>(httpClient, HttpMethod.Post, Url("api/2/access-descriptors/clones"), clones.Skip(i).Take(batchSize).ToArray(), cancellationToken, logHttpRequests);
                    }
                    Report(SecuPassChangeStatus.UpdatingKeyPair);
                    newKeys["replace"] = true;
                    // The new key pair is stored only after every clone is saved, so a failure
                    // during saving leaves the old key pair and old descriptors in use.
                    Request<string>(httpClient, HttpMethod.Put, Url("api/2/user/keys"), newKeys, cancellationToken, logHttpRequests);
                    // The server dropped the old descriptors for their clones with the key pair.
                    Report(SecuPassChangeStatus.DeletingOldKeys, descriptors.Count, descriptors.Count);
                }
                finally
                {
                    Report(SecuPassChangeStatus.UnlockingPublicKey);
                    // CancellationToken.None is passed so that a cancelled change still releases
                    // the lock on the server.
                    Request<string>(httpClient, HttpMethod.Delete, Url("api/2/user/keys/lock"), null, CancellationToken.None, logHttpRequests);
                }
                Report(SecuPassChangeStatus.RefreshingUser);
                // The refresh loads the new salt and keys into SessionUser before success is
                // reported.
                GetUserSync(httpClient, cancellationToken, true);
                Report(SecuPassChangeStatus.ChangeSuccessful);
                return true;
            });
        }

        public IPromise<SolrivikAccessDescriptorListData> ReleaseSessionUsersPendingAccessDescriptors(string secuPass, string secuPassSalt, CancellationToken cancellationToken = default)
            => ReleaseSessionUsersPendingAccessDescriptors(httpClient, secuPass, secuPassSalt, cancellationToken);

        /// <summary>
        /// Checks the SecuPass (its salt must be the registered one and it must open the private key), then wraps
        /// the keys of the pending descriptors with the user's public key.
        /// </summary>
        public IPromise<SolrivikAccessDescriptorListData> ReleaseSessionUsersPendingAccessDescriptors(HttpClient httpClient, string secuPass, string secuPassSalt, CancellationToken cancellationToken = default)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                // The user is re-read, so the salt check uses the salt currently registered on the
                // server and not a cached one.
                string salt = GetUserSync(httpClient, cancellationToken, true).SecuPassGenerationSalt;
                // A blank salt, or one that differs from the registered one, is rejected; the
                // comparison ignores case, so hex in upper or lower case matches.
                if (string.IsNullOrWhiteSpace(secuPassSalt) || !secuPassSalt.Equals(salt, StringComparison.OrdinalIgnoreCase))
                {
                    throw SolrivikServerException.CreateSolrivikServerException("SecuPassException", "The SecuPass salt is not the registered one.");
                }
                // The decrypted key is not used; the call only proves that the SecuPass opens the
                // private key, throwing a SecuPassException if it does not.
                DecryptPrivateKey(httpClient, secuPass, cancellationToken);
                // Pending keys are wrapped with the stored public key, so only the matching
                // private key can unwrap them later.
                string publicKey = (string)GetKeys(httpClient, cancellationToken)["publicKey"];
                JObject pending = Request<JObject>(httpClient, HttpMethod.Get, Url("api/2/access-descriptors/pending"), null, cancellationToken, logHttpRequests);
                // A response without an accessDescriptors array yields an empty release list,
                // which is still posted together with the salt.
                object[] released = (pending?["accessDescriptors"] ?? new JArray()).Select(d => (object)new
                {
                    accessibleUuid = (string)d["accessibleUuid"],
                    accessKey = Wrap(Convert.FromBase64String((string)d["pendingKey"]), publicKey)
                }).ToArray();
                // The server's reply to the release is returned as it is, as the promise's result.
                return Request<SolrivikAccessDescriptorListData>(httpClient, HttpMethod.Post, Url("api/2/access-descriptors/pending/release"),
                    new { secuPassGenerationSalt = secuPassSalt, accessDescriptors = released }, cancellationToken, logHttpRequests);
            });
        }

        #endregion

        #region mails

        /// <summary>
        /// Same as the twin below, using the controller's own httpClient.
        /// </summary>
        public IPromise<SolrivikMailData> RegisterMail(SolrivikMail solrivikMail, out byte[] mailAESKey, CancellationToken cancellationToken = default)
            => RegisterMail(httpClient, solrivikMail, out mailAESKey, cancellationToken);

        /// <summary>
        /// Registers the mail; at level 4 the body sent is encrypted with the new mail key (the caller's object is
        /// left as it is).
        /// </summary>
        public IPromise<SolrivikMailData> RegisterMail(HttpClient httpClient, SolrivikMail solrivikMail, out byte[] mailAESKey, CancellationToken cancellationToken = default)
        {
            // The key is made and handed out before the deferred work runs, because an out
            // parameter cannot be used inside a lambda; the caller receives the key even if
            // registration later fails.
            byte[] key = mailAESKey = CryptographyUtils.Aes.GenerateRandomKey();
            return Authorised(httpClient, cancellationToken, () =>
            {
                // The mail is serialised into a separate JObject, so replacing the body below does
                // not change the caller's SolrivikMail.
                JObject mail = JObject.FromObject(solrivikMail ?? throw new ArgumentNullException("solrivikMail"), JsonSerializer.Create(JsonSettings));
                // Levels at or above SECURITY_LEVEL_4 send an encrypted body; lower levels send
                // the body as it is.
                if (solrivikMail.SecurityLevel >= SECURITY_LEVEL_4)
                {
                    // A null body is encrypted as an empty string, so a level 4 mail always
                    // carries some ciphertext.
                    mail["body"] = CryptographyUtils.Aes.EncryptMessageWithCBCPKCS7Padding(solrivikMail.Body ?? "", key);
                }
                return Request<SolrivikMailData>(httpClient, HttpMethod.Post, Url("api/2/mail"), mail, cancellationToken, logHttpRequests);
            });
        }

        /// <summary>
        /// Passes the cached SessionUser, which may still be null; the twin then reads the user
        /// from the server.
        /// </summary>
        public IPromise<bool> GrantAccessToMailMessage(string mailUuid, byte[] mailAESKey, string[] mailRecipients, CancellationToken cancellationToken = default)
            => GrantAccessToMailMessage(httpClient, mailUuid, mailAESKey, mailRecipients, SessionUser, cancellationToken);

        /// <summary>
        /// Wraps the mail key for the sender and every recipient.
        /// </summary>
        public IPromise<bool> GrantAccessToMailMessage(HttpClient httpClient, string mailUuid, byte[] mailAESKey, string[] mailRecipients, SolrivikUser solrivikUser, CancellationToken cancellationToken = default)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                // A blank uuid or a null or empty key is rejected before any request is made.
                if (string.IsNullOrWhiteSpace(mailUuid) || mailAESKey == null || mailAESKey.Length == 0)
                {
                    throw new ArgumentNullException(mailAESKey == null ? "mailAESKey" : "mailUuid");
                }
                // The sender is put first, so the sender can always decrypt the mail; if the
                // sender also appears as a recipient, GrantAccess keeps one entry.
                string sender = (solrivikUser ?? GetUserSync(httpClient, cancellationToken)).Email;
                GrantAccess(httpClient, mailUuid, mailAESKey, new[] { sender }.Concat(mailRecipients ?? new string[0]), cancellationToken);
                return true;
            });
        }

        /// <summary>
        /// Same as the twin below, using the controller's own httpClient.
        /// </summary>
        public IPromise<SolrivikMail> DecryptMail(SolrivikMail solrivikMail, string secuPass, CancellationToken cancellationToken = default) => DecryptMail(httpClient, solrivikMail, secuPass, cancellationToken);

        /// <summary>
        /// Fills DecryptedBody: at level 4 the body is decrypted with the mail key from the user's access descriptor,
        /// below that it is the body itself.
        /// </summary>
        public IPromise<SolrivikMail> DecryptMail(HttpClient httpClient, SolrivikMail solrivikMail, string secuPass, CancellationToken cancellationToken = default)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                if (solrivikMail == null)
                {
                    throw new ArgumentNullException("solrivikMail");
                }
                // Below level 4 the stored body is plain text, so no SecuPass or key is needed and
                // DecryptedBody is just a copy.
                if (solrivikMail.SecurityLevel < SECURITY_LEVEL_4)
                {
                    solrivikMail.DecryptedBody = solrivikMail.Body;
                    return solrivikMail;
                }
                // The SecuPass is checked first, so a wrong one fails before the access descriptor
                // is requested.
                string privateKey = Encoding.UTF8.GetString(DecryptPrivateKey(httpClient, secuPass, cancellationToken));
                // A user without a descriptor for this mail gets the NotFoundException raised by
                // AccessController.
                SolrivikAccessDescriptorData access = new AccessController(ConnectionDefinition).GetSessionUsersAccessDescriptorSync(httpClient, solrivikMail.Uuid, cancellationToken);
                byte[] key = CryptographyUtils.Rsa.DecryptWithPKCS1(privateKey, CryptographyUtils.HexStringToByteArray(access.AccessDescriptor.AccessKey));
                // An empty body yields an empty DecryptedBody without trying to decrypt it.
                solrivikMail.DecryptedBody = string.IsNullOrEmpty(solrivikMail.Body) ? "" : CryptographyUtils.Aes.DecryptMessageWithCBCPKCS7Padding(key, solrivikMail.Body);
                return solrivikMail;
            });
        }

        #endregion

        #region files

        /// <summary>
        /// Same as the twin below, using the controller's own httpClient.
        /// </summary>
        public IPromise<SolrivikFile[]> UploadAttachments(string folderUuid, SolrivikStream[] attachments, string[] recipients, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3)
            => UploadAttachments(httpClient, folderUuid, attachments, recipients, progressEventHandler, pauseToken, cancellationToken, maxSegmentRetries);

        /// <summary>
        /// Uploads each stream in segments (each segment encrypted on its own with the file's random AES key when the
        /// stream is to be encrypted), commits it and grants the sender and recipients access to the key. The
        /// streams are disposed at the end.
        /// </summary>
        public IPromise<SolrivikFile[]> UploadAttachments(HttpClient httpClient, string folderUuid, SolrivikStream[] attachments, string[] recipients, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3)
        {
            return Authorised(httpClient, cancellationToken, () =>
            {
                List<SolrivikFile> uploaded = new List<SolrivikFile>();
                try
                {
                    if (attachments == null)
                    {
                        throw new ArgumentNullException("attachments");
                    }
                    // totalBytes is the sum of all stream lengths, and totalDone grows across
                    // files to report overall progress.
                    long totalBytes = attachments.Sum(a => a.Length), totalDone = 0;
                    foreach (SolrivikStream attachment in attachments)
                    {
                        // Without a positive segment size from the stream, 5 MiB (5,242,880 bytes)
                        // is used.
                        int segmentSize = attachment.SegmentSizeBytes > 0 ? attachment.SegmentSizeBytes : 5 * 1024 * 1024;
                        // Rounds up: a 12 MiB file with 5 MiB segments gives (12 + 5 - 1) / 5 = 3
                        // segments, of 5, 5 and 2 MiB; an empty file gives 0 segments and goes
                        // straight to commit.
                        int totalSegments = (int)((attachment.Length + segmentSize - 1) / segmentSize);
                        // A null key means the file is uploaded unencrypted and no access
                        // descriptors are created for it.
                        byte[] key = attachment.Encrypted ? CryptographyUtils.Aes.GenerateRandomKey() : null;
                        JObject created = Request<JObject>(httpClient, HttpMethod.Post, Url("api/2/folder/{0}/file", folderUuid), new
                        {
                            name = attachment.Name,
                            size = attachment.Length,
                            lastModified = new DateTimeOffset(attachment.LastWriteTime).ToUnixTimeMilliseconds(),
                            encrypted = key != null,
                            segmentSize,
                            totalSegments
                        }, cancellationToken, logHttpRequests);
                        // The server's file uuid names every segment upload and the commit for
                        // this file.
                        string fileUuid = (string)created["file"]["uuid"];
                        long fileDone = 0;
                        for (int index = 0; index < totalSegments; index++)
                        {
                            // Segments are read in order from the stream's current position, so
                            // index matches the byte range sent.
                            byte[] segment = ReadSegment(attachment.Stream, segmentSize);
                            // Each segment is encrypted on its own with the same file key, so it
                            // can be decrypted without the others.
                            byte[] data = key == null ? segment : CryptographyUtils.Aes.EncryptWithCBCPKCS7Padding(segment, key);
                            // While paused, progress is reported every 100 ms with the paused flag
                            // set; a cancellation ends the wait.
                            while (pauseToken.IsPaused && !cancellationToken.IsCancellationRequested)
                            {
                                progressEventHandler?.Invoke(new TransferProgress(new SegmentProgress(index, totalSegments, 0, segment.Length), new FileProgress(attachment.Name, fileDone, attachment.Length), totalDone, totalBytes), true);
                                Thread.Sleep(100);
                            }
                            // Checked after the pause, so a cancellation made while paused stops
                            // before the next segment is sent.
                            cancellationToken.ThrowIfCancellationRequested();
                            // Attempts count from 0, and the filter catches failures only while
                            // attempt < maxSegmentRetries. With 3 there are up to four tries, and
                            // the fourth failure propagates; a cancellation also lets the failure
                            // through at once.
                            for (int attempt = 0; ; attempt++)
                            {
                                try
                                {
                                    // The content is built anew for every try.
                                    ByteArrayContent content = new ByteArrayContent(data);
                                    content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                                    Request<string>(httpClient, HttpMethod.Put, Url("api/2/file/{0}/upload/{1}", fileUuid, index.ToString()), content, cancellationToken, logHttpRequests);
                                    break;
                                }
                                catch (Exception exception) when (attempt < maxSegmentRetries && !cancellationToken.IsCancellationRequested)
                                {
                                    Log.Error("Upload of segment " + index + " of " + attachment.Name + " failed, " + (maxSegmentRetries - attempt) + " retries left.", exception);
                                    Thread.Sleep(100);
                                }
                            }
                            // Progress counts plaintext bytes, not encrypted length, so the totals
                            // end at exactly the stream lengths.
                            fileDone += segment.Length;
                            totalDone += segment.Length;
                            progressEventHandler?.Invoke(new TransferProgress(new SegmentProgress(index, totalSegments, segment.Length, segment.Length), new FileProgress(attachment.Name, fileDone, attachment.Length), totalDone, totalBytes), false);
                        }
                        // Committing comes after every segment is sent; the committed file is read
                        // from the response's file property.
                        SolrivikFile file = Request<JObject>(httpClient, HttpMethod.Post, Url("api/2/file/{0}/upload/commit", fileUuid), new object(), cancellationToken, logHttpRequests)["file"].ToObject<SolrivikFile>();
                        if (key != null)
                        {
                            // Access is granted only after commit, to the sender from the cached
                            // user and then to the recipients.
                            GrantAccess(httpClient, file.Uuid, key, new[] { GetUserSync(httpClient, cancellationToken).Email }.Concat(recipients ?? new string[0]), cancellationToken);
                        }
                        // The final report for the file uses an empty SegmentProgress, marking the
                        // whole file as done.
                        progressEventHandler?.Invoke(new TransferProgress(new SegmentProgress(), new FileProgress(attachment.Name, fileDone, attachment.Length), totalDone, totalBytes), false);
                        uploaded.Add(file);
                    }
                }
                finally
                {
                    // Every stream is disposed whether the upload succeeds or fails; null entries
                    // and a null array are skipped.
                    foreach (SolrivikStream attachment in attachments ?? new SolrivikStream[0])
                    {
                        attachment?.Dispose();
                    }
                }
                // Files are returned in upload order.
                return uploaded.ToArray();
            });
        }

        /// <summary>
        /// Reads until the buffer is full or the stream ends, since one Read may return fewer bytes
        /// than asked.
        /// </summary>
        private static byte[] ReadSegment(Stream stream, int size)
        {
            byte[] buffer = new byte[size];
            int read = 0, count;
            while (read < size && (count = stream.Read(buffer, read, size - read)) > 0)
            {
                read += count;
            }
            // The last, short segment is trimmed to the bytes actually read, so a 2 MiB remainder
            // is not padded to the full segment size.
            Array.Resize(ref buffer, read);
            return buffer;
        }

        public IPromise<SolrivikFile[]> GetAttachments(string folderUuid, CancellationToken cancellationToken = default) => GetAttachments(httpClient, folderUuid, cancellationToken);

        /// <summary>
        /// Listing files needs no key, so it goes straight to DownloadController.
        /// </summary>
        public IPromise<SolrivikFile[]> GetAttachments(HttpClient httpClient, string folderUuid, CancellationToken cancellationToken = default)
            => new DownloadController(ConnectionDefinition).GetAttachments(httpClient, folderUuid, cancellationToken);

        /// <summary>
        /// The private key for the download engine; none (no decryption) without a SecuPass.
        /// </summary>
        private IPromise<byte[]> PrivateKeyForDownload(HttpClient client, string secuPass, CancellationToken cancellationToken)
            => Authorised(client, cancellationToken, () => string.IsNullOrEmpty(secuPass) ? null : DecryptPrivateKey(client, secuPass, cancellationToken));

        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(SolrivikFile[] attachments, ZipArchive zipArchive, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
            => DownloadAttachmentData(httpClient, attachments, zipArchive, secuPass, progressEventHandler, pauseToken, cancellationToken, maxSegmentRetries, compressionLevel);

        /// <summary>
        /// The private key is obtained first and the download starts only once it is resolved, so a
        /// wrong SecuPass rejects before any data is fetched; without a SecuPass a null key is
        /// passed on.
        /// </summary>
        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFile[] attachments, ZipArchive zipArchive, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
            => PrivateKeyForDownload(httpClient, secuPass, cancellationToken).Then(privateKey => new DownloadController(ConnectionDefinition)
                .DownloadAttachmentData(httpClient, attachments, zipArchive, privateKey, progressEventHandler, pauseToken, cancellationToken, maxSegmentRetries, compressionLevel));

        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(SolrivikFileDownload[] attachments, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3)
            => DownloadAttachmentData(httpClient, attachments, secuPass, progressEventHandler, pauseToken, cancellationToken, maxSegmentRetries);

        /// <summary>
        /// Same order as above, for downloads that were already described as SolrivikFileDownload
        /// entries and are not written into a zip archive.
        /// </summary>
        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFileDownload[] attachments, string secuPass, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries = 3)
            => PrivateKeyForDownload(httpClient, secuPass, cancellationToken).Then(privateKey => new DownloadController(ConnectionDefinition)
                .DownloadAttachmentData(httpClient, attachments, privateKey, progressEventHandler, pauseToken, cancellationToken, maxSegmentRetries));

        #endregion
    }
}
