/*
 * Downloads files from a folder-based web API. It walks a folder tree to collect file records,
 * then fetches each file segment by segment over an authorised HttpClient, optionally decrypting
 * each segment with an AES key unwrapped from the file's access descriptor. The bytes go to a
 * stream or a zip entry. Public methods return RSG promises: listing nests promises recursively,
 * while downloading runs synchronous helpers on a task started by Task.Factory.StartNew, each
 * DownloadAttachmentData call going through DownloadAttachmentSync per file and
 * DownloadSegmentSync per segment. Byte counters and the progress handler live in instance fields
 * shared by these calls, and each DownloadAttachmentData call resets them, so one instance carries
 * one batch's progress at a time.
 */
using QuadaRio.Utils;
using QuadaRio.Models.DataTypes;
using QuadaRio.Models;
using RSG;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Compression;

namespace QuadaRio.Controllers
{
    /// <summary>
    /// Holds the connection definition used to build every request URL, plus the running byte
    /// counts and progress handler that the download methods report through OnProgressUpdated.
    /// </summary>
    public class DownloadController
    {
        public static readonly string getFolderURL = "api/2/folder/{0}";
        /// <summary>
        /// Relative path listing a folder's files and subfolders; {0} takes the folder Uuid.
        /// </summary>
        public static readonly string getFolderChildrenURL = "api/2/folder/{0}/children";
        public static readonly string getFileMetadataURL = "api/2/file/{0}";
        /// <summary>
        /// Relative path of one segment: {0} takes the file Uuid and {1} the zero-based segment
        /// index; GetBaseURL() is put in front with no separator added.
        /// </summary>
        public static readonly string getSegmentURL = "api/2/file/{0}/download/{1}";
        public static readonly string segmentCommitURL = "api/2/file/{0}/download/{1}/commit";
        public static readonly string fileCommitURL = "api/2/file/{0}/download/{1}/commit";
        public static readonly string MultiPartFormPostBoundaryText = @"--SolrivikFormBoundary{0}";
        public static readonly long SEGMENT_SIZE_OFFSET = 16;
        protected QuadaRio.Models.IConnectionDefinition connectionDefinition;
        /// <summary>
        /// Sum of TransferLength over the current batch, set by DownloadAttachmentData and sent as
        /// the total in every progress update.
        /// </summary>
        protected long totalBytes;
        /// <summary>
        /// Bytes received so far in the batch, counted as they arrive off the wire, before any
        /// decryption.
        /// </summary>
        protected long totalBytesDownloaded;
        /// <summary>
        /// Bytes received for the file now downloading; DownloadSegmentsSync sets it back to 0 at
        /// the start of each file.
        /// </summary>
        protected long fileBytesDownloaded;
        protected long fileTotalBytes;
        /// <summary>
        /// Set only for the length of a DownloadAttachmentData call and cleared on both success and
        /// failure, so OnProgressUpdated does nothing between batches.
        /// </summary>
        protected ProgressEventHandler progressEventHandler;

        /// <summary>
        /// Starts with zero counters and no handler; the connection definition supplies the base
        /// URL and is passed on to AccessController for key lookups.
        /// </summary>
        public DownloadController(QuadaRio.Models.IConnectionDefinition connection)
        {
            this.connectionDefinition = connection;
            this.totalBytes = 0;
            this.totalBytesDownloaded = 0;
            this.fileBytesDownloaded = 0;
            this.fileTotalBytes = 0;
            this.progressEventHandler = null;
        }

        /// <summary>
        /// Resolves with every file under the folder: its own files first, then those of each
        /// subfolder, gathered by calling itself once per subfolder. Files from subfolders are
        /// appended in whatever order their promises finish. A blank Uuid or an unauthorised client
        /// rejects the promise instead of throwing to the caller.
        /// </summary>
        public IPromise<SolrivikFile[]> GetAttachments(HttpClient httpClient, string folderUuid, CancellationToken cancellationToken)
        {
            return new RSG.Promise<SolrivikFile[]>((resolve, reject) =>
            {


                try
                {
                    HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);

                    if (string.IsNullOrWhiteSpace(folderUuid))
                    {
                        throw new ArgumentNullException("folderUuid");
                    }
                    else
                    {
                        Log.Debug("Getting Atachments for folder Uuid: " + folderUuid);

                        // This Then returns the list, so the next Then receives it and resolves
                        // the outer promise; a rejection from the listing request lands in the
                        // Catch below.
                        this.GetFolderChildren(httpClient, folderUuid, cancellationToken).Then<List<SolrivikFile>>((returnedFolderChildrenData) =>
                        {
                            List<SolrivikFile> filesList = new List<SolrivikFile>();

                            if (returnedFolderChildrenData != null && returnedFolderChildrenData.FolderChildren != null)
                            {
                                if (returnedFolderChildrenData.FolderChildren.Files != null && returnedFolderChildrenData.FolderChildren.Files.Length > 0)
                                {
                                    filesList.AddRange(returnedFolderChildrenData.FolderChildren.Files);
                                }

                                if (returnedFolderChildrenData.FolderChildren.Folders != null && returnedFolderChildrenData.FolderChildren.Folders.Length > 0)
                                {
                                    // Counts down as each subfolder's promise resolves; completed
                                    // is set if any one fails, so the wait below can stop early.
                                    var foldersCount = returnedFolderChildrenData.FolderChildren.Folders.Length;
                                    bool completed = false;

                                    foreach (var folder in returnedFolderChildrenData.FolderChildren.Folders)
                                    {
                                        // A failure in any subfolder rejects this whole call;
                                        // files already gathered from other folders are not
                                        // returned.
                                        GetAttachments(httpClient, folder.Uuid, cancellationToken).Then((returnedFolderFiles) =>
                                        {
                                            foldersCount -= 1;
                                            if (returnedFolderFiles != null && returnedFolderFiles.Length > 0)
                                            {
                                                filesList.AddRange(returnedFolderFiles);
                                            }
                                        }).Catch((exception) =>
                                        {
                                            Log.Error("Error getting files for folder: " + folder.Uuid, exception);
                                            completed = true;
                                            reject(exception);
                                        });
                                    }

                                    // Blocks this callback, polling every 10 ms, until each
                                    // subfolder has reported or one has failed. For a folder with
                                    // three subfolders, foldersCount goes 3, 2, 1, 0 before the
                                    // list is returned.
                                    while (!completed && foldersCount > 0)
                                    {
                                        Thread.Sleep(10);
                                    }
                                }
                            }

                            return filesList;
                        }).Then((returnedFiles) =>
                        {
                            resolve(returnedFiles.ToArray());
                        }).Catch((exception) =>
                        {
                            Log.Error("Error getting contents for folder: " + folderUuid, exception);
                            reject(exception);
                        });
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Error getting contents for folder", exception);
                    // The exception is passed through CheckForUserCancellation with the token
                    // before rejecting, as the background download paths also do.
                    reject(ExceptionHandlingUtils.CheckForUserCancellation(exception, cancellationToken));
                }
            });
        }

        /// <summary>
        /// Downloads each file into a new entry of the given zip archive, named after the file and
        /// compressed at compressionLevel, and resolves with one download record per file written.
        /// Checks run on the calling thread and reject at once; the transfer runs on a task from
        /// Task.Factory.StartNew, so resolve and reject are called from that thread. A failing file
        /// stops the batch and rejects the promise.
        /// </summary>
        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFile[] attachments, ZipArchive zipArchive, byte[] decryptedPrivateKeyBytes, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries, CompressionLevel compressionLevel)
        {
            return new RSG.Promise<SolrivikFileDownload[]>((resolve, reject) =>
            {
                try
                {
                    this.progressEventHandler = progressEventHandler;
                    this.totalBytesDownloaded = 0;
                    this.totalBytes = 0;

                    HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);

                    if (attachments == null || attachments.Length == 0)
                    {
                        throw new ArgumentNullException("attachments");
                    }

                    // An archive opened for Read is refused the same way as a null one, with an
                    // ArgumentNullException naming zipArchive.
                    if (zipArchive == null ||
                        (zipArchive.Mode != ZipArchiveMode.Create && zipArchive.Mode != ZipArchiveMode.Update))
                    {
                        throw new ArgumentNullException("zipArchive");
                    }

                    foreach (var attachment in attachments)
                    {
                        // A file with no TransferLength adds 0, so the reported total can be below
                        // what is actually received; lengths 100, null and 50 give totalBytes 150.
                        this.totalBytes += (attachment.TransferLength != null) ? (long)attachment.TransferLength : 0;
                    }

                    Task.Factory.StartNew(() => {
                        try
                        {
                            Log.Trace("Downloading with principle: " + QuadaRio.Utils.NetworkUtils.GetPrincipalIdentityStringForCurrentThread());
                            Log.Debug("Downloading " + (attachments.Length) + " Attachments");

                            // The first update reports 0 of totalBytes before any request is made.
                            this.OnProgressUpdated(new QuadaRio.Models.TransferProgress(0, totalBytes));

                            var returnedAttachments = new List<SolrivikFileDownload>();
                            
                            // Disposing the archive here closes it when the loop ends or throws,
                            // so the caller's archive can no longer be written to after this call.
                            using (zipArchive)
                            {
                                foreach (var attachment in attachments)
                                {
                                    // In Create mode a ZipArchive lets only one entry stream be
                                    // written at a time; the entry stream opened here is disposed
                                    // by DownloadSegmentsSync before the next entry is opened.
                                    var entry = zipArchive.CreateEntry(attachment.Name, compressionLevel);

                                    var solrivikFileDownload = new SolrivikFileDownload(attachment, entry.Open());

                                    if (this.DownloadAttachmentSync(httpClient, solrivikFileDownload, decryptedPrivateKeyBytes, pauseToken, cancellationToken, maxSegmentRetries))
                                    {
                                        returnedAttachments.Add(solrivikFileDownload);
                                    }
                                }
                            }

                            // Cleared before resolving, so later OnProgressUpdated calls on this
                            // instance do nothing.
                            this.progressEventHandler = null;

                            resolve(returnedAttachments.ToArray());
                        }
                        catch (Exception exception)
                        {
                            Log.Error("Error during Download of attachments", exception);
                            this.progressEventHandler = null;
                            reject(ExceptionHandlingUtils.CheckForUserCancellation(exception, cancellationToken));
                        }
                    });
                }
                catch (Exception exception)
                {
                    Log.Error("Error during Download of attachments", exception);
                    this.progressEventHandler = null;
                    // Failures in the up-front checks are rejected as they are, without the
                    // cancellation check used on the background path.
                    reject(exception);
                }
            });
        }

        /// <summary>
        /// Follows the same flow as the zip overload, but each record already carries its own
        /// output Stream, and those same records are returned. TransferLength is summed here with
        /// no null case, and no archive is disposed.
        /// </summary>
        public IPromise<SolrivikFileDownload[]> DownloadAttachmentData(HttpClient httpClient, SolrivikFileDownload[] attachments, byte[] decryptedPrivateKeyBytes, ProgressEventHandler progressEventHandler, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries)
        {
            return new RSG.Promise<SolrivikFileDownload[]>((resolve, reject) =>
            {
                try
                {
                    this.progressEventHandler = progressEventHandler;
                    this.totalBytesDownloaded = 0;
                    this.totalBytes = 0;

                    HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);

                    if (attachments == null || attachments.Length == 0)
                    {
                        throw new ArgumentNullException("attachments");
                    }

                    foreach (var attachment in attachments)
                    {
                        this.totalBytes += attachment.TransferLength;
                    }

                    Task.Factory.StartNew(() => {
                        try
                        {
                            Log.Trace("Downloading with principle: " + QuadaRio.Utils.NetworkUtils.GetPrincipalIdentityStringForCurrentThread());
                            Log.Debug("Downloading " + (attachments.Length) + " Attachments");

                            this.OnProgressUpdated(new QuadaRio.Models.TransferProgress(0, totalBytes));

                            var returnedAttachments = new List<SolrivikFileDownload>();

                            foreach (var attachment in attachments)
                            {
                                if (this.DownloadAttachmentSync(httpClient, attachment, decryptedPrivateKeyBytes, pauseToken, cancellationToken, maxSegmentRetries))
                                {
                                    returnedAttachments.Add(attachment);
                                }
                            }

                            this.progressEventHandler = null;

                            resolve(returnedAttachments.ToArray());
                        }
                        catch (Exception exception)
                        {
                            Log.Error("Error during Download of attachments", exception);
                            this.progressEventHandler = null;
                            reject(ExceptionHandlingUtils.CheckForUserCancellation(exception, cancellationToken));
                        }
                    });
                }
                catch (Exception exception)
                {
                    Log.Error("Error during Download of attachments", exception);
                    this.progressEventHandler = null;
                    reject(exception);
                }
            });
        }


        /// <summary>
        /// Downloads one file, first unwrapping its AES key when a private key is given, and
        /// returns true once all segments are written. With a null or empty private key, segments
        /// are written exactly as received. Every failure is logged and rethrown, so a call that
        /// returns always returns true.
        /// </summary>
        private bool DownloadAttachmentSync(HttpClient httpClient, SolrivikFileDownload solrivikFileDownload, byte[] decryptedPrivateKeyBytes, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries)
        {
            bool downloaded = false;

            HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);
            SolrivikFileDownload.ValidateSolrivikFileDownload(solrivikFileDownload);

            bool segmentDownloadCompleted = false;

            try
            {
                byte[] decryptedAESKeyBytes = null;

                if (decryptedPrivateKeyBytes != null && decryptedPrivateKeyBytes.Length > 0)
                {
                    // The key is looked up per file: the access descriptor for the file's Uuid
                    // holds the AES key, hex encoded and RSA encrypted.
                    var accessController = new AccessController(connectionDefinition);

                    var accessDescriptorData = accessController.GetSessionUsersAccessDescriptorSync(httpClient, solrivikFileDownload.Uuid, cancellationToken);

                    if (accessDescriptorData != null && accessDescriptorData.AccessDescriptor != null && !string.IsNullOrWhiteSpace(accessDescriptorData.AccessDescriptor.AccessKey))
                    {
                        Log.Debug("Decrypting AES Key from Access Descriptor...");

                        // The private key bytes are read as UTF-8 text, and the hex access key is
                        // turned into bytes before PKCS#1 RSA decryption yields the AES key.
                        decryptedAESKeyBytes = CryptographyUtils.Rsa.DecryptWithPKCS1(Encoding.UTF8.GetString(decryptedPrivateKeyBytes), CryptographyUtils.HexStringToByteArray(accessDescriptorData.AccessDescriptor.AccessKey));

                        Log.Debug("Decrypted AES Key from Access Descriptor.");
                    }
                    else
                    {
                        // A missing descriptor or blank access key is an error rather than a fall
                        // back to writing the segments undecrypted.
                        throw new HttpRequestException("Failed to get any Access Descriptor data for File Uuid " + solrivikFileDownload.AccessibleUuid);
                    }
                }

                // The loop body runs at most once: it either sets segmentDownloadCompleted or
                // rethrows, since retrying is done inside DownloadSegmentsSync.
                while (!segmentDownloadCompleted)
                {
                    try
                    {
                        Log.Debug("Getting Atachment for Uuid: " + solrivikFileDownload.Uuid);

                        var segmentsDownloaded = DownloadSegmentsSync(httpClient, solrivikFileDownload, decryptedAESKeyBytes, pauseToken, cancellationToken, maxSegmentRetries);

                        if (segmentsDownloaded)
                        {
                            // Sends a final update for the file, with an empty segment progress
                            // and the file and batch counts after its last segment.
                            this.OnProgressUpdated(new TransferProgress(new SegmentProgress(), new FileProgress(solrivikFileDownload.Name, this.fileBytesDownloaded, this.fileTotalBytes), this.totalBytesDownloaded, this.totalBytes));

                            Log.Debug("Downloaded file Uuid: " + solrivikFileDownload.Uuid + " file Name: " + solrivikFileDownload.Name);
                        }

                        downloaded = true;
                        segmentDownloadCompleted = true;

                    }
                    catch (Exception exception)
                    {
                        Log.Error("Error during Download of " + solrivikFileDownload.Name + ".", exception);
                        throw;
                    }
                }

            }
            catch (Exception exception)
            {
                Log.Error("Error Downloading Attachment " + solrivikFileDownload.Uuid, exception);
                throw;
            }


            return downloaded;
        }

        /// <summary>
        /// Downloads segments 0 to TotalSegments-1 in order and writes each one to the file's
        /// stream. A failed segment is fetched again, up to maxSegmentRetries more times in all,
        /// and the stream is disposed at the end.
        /// </summary>
        private bool DownloadSegmentsSync(HttpClient httpClient, SolrivikFileDownload solrivikFileDownload, byte[] decryptedAESKeyBytes, PauseToken pauseToken, CancellationToken cancellationToken, int maxSegmentRetries)
        {
            bool downloaded = false;

            HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);
            SolrivikFileDownload.ValidateSolrivikFileDownload(solrivikFileDownload);

            // Counts failures across the whole file, not per segment, and is never reset. With
            // maxSegmentRetries 2, the first two failures each wait 100 ms and resume, and a third
            // failure on any segment ends the file.
            int segmentRetryCount = 0;

            bool completedSegmentDownload = false;

            this.fileBytesDownloaded = 0;
            // A retry goes on from the failed segment; the stream stays open until done or given up.
            int nextSegmentIndex = 0;

            while (!completedSegmentDownload)
            {

                try
                {
                    {
                        // Running total of decrypted bytes written during the current attempt; it
                        // restarts at 0 on each retry and only appears in the log.
                        int segmentBytesDownloaded = 0;

                        for (var segmentIndex = nextSegmentIndex; segmentIndex < solrivikFileDownload.TotalSegments; segmentIndex++)
                        {
                            // Pause is checked only between segments, so a segment already in
                            // flight finishes first.
                            if (pauseToken.IsPaused)
                            {
                                this.OnProgressUpdated(new TransferProgress(new SegmentProgress(segmentIndex, solrivikFileDownload.TotalSegments, 0, 0), new FileProgress(solrivikFileDownload.Name, this.fileBytesDownloaded, this.fileTotalBytes), this.totalBytesDownloaded, this.totalBytes));

                                Log.Debug("Download Segment Paused...");
                                // Polls every 100 ms; cancelling while paused ends the wait
                                // instead of waiting for resume.
                                while (pauseToken.IsPaused && !cancellationToken.IsCancellationRequested)
                                {
                                    Thread.Sleep(100);
                                }

                                if (cancellationToken.IsCancellationRequested)
                                {
                                    // This exception reaches the catch below with cancellation
                                    // requested, so it is not retried: the stream is disposed and
                                    // the exception rethrown.
                                    throw new TaskCanceledException("User Cancelled");
                                }

                                this.OnProgressUpdated(new TransferProgress(new SegmentProgress(segmentIndex, solrivikFileDownload.TotalSegments, 0, 0), new FileProgress(solrivikFileDownload.Name, this.fileBytesDownloaded, this.fileTotalBytes), this.totalBytesDownloaded, this.totalBytes));

                                Log.Debug("Download Segment UnPaused");
                            }

                            this.OnProgressUpdated(new TransferProgress(new SegmentProgress(segmentIndex, solrivikFileDownload.TotalSegments, 0, 0), new FileProgress(solrivikFileDownload.Name, this.fileBytesDownloaded, this.fileTotalBytes), this.totalBytesDownloaded, this.totalBytes));

                            // Throws on a non-OK or missing response; the catch below then decides
                            // between retrying and giving up.
                            var segmentBytes = DownloadSegmentSync(httpClient, solrivikFileDownload.Uuid, segmentIndex, solrivikFileDownload.Name, cancellationToken);

                            if (segmentBytes != null)
                            {
                                // Both counters take the length as received, before decryption,
                                // matching the TransferLength totals; with CBC and PKCS7 padding
                                // the decrypted segment can be shorter.
                                fileBytesDownloaded += segmentBytes.Length;
                                totalBytesDownloaded += segmentBytes.Length;

                                if (decryptedAESKeyBytes != null)
                                {
                                    Log.Debug("Decrypted Segment: " + segmentBytesDownloaded);
                                    // Each segment is decrypted on its own with the same key, so
                                    // each one has to be a complete CBC ciphertext with its own
                                    // padding.
                                    segmentBytes = CryptographyUtils.Aes.DecryptWithCBCPKCS7Padding(decryptedAESKeyBytes, segmentBytes);
                                }

                                solrivikFileDownload.Stream.Write(segmentBytes, 0, segmentBytes.Length);
                                segmentBytesDownloaded += segmentBytes.Length;
                                // Recorded only after the write, so a retry fetches again the
                                // segment that failed and skips those already in the stream; if
                                // segment 3 of 5 throws, the next attempt starts at 3.
                                nextSegmentIndex = segmentIndex + 1;
                                this.OnProgressUpdated(new TransferProgress(new SegmentProgress(segmentIndex, solrivikFileDownload.TotalSegments, segmentBytes.Length, segmentBytes.Length), new FileProgress(solrivikFileDownload.Name, this.fileBytesDownloaded, this.fileTotalBytes), this.totalBytesDownloaded, this.totalBytes));
                                Log.Debug("Downloaded Segment Index: " + segmentIndex + " for file Uuid: " + solrivikFileDownload.Uuid + " file Name: " + solrivikFileDownload.Name);
                            }
                            else
                            {
                                throw new InvalidDataException("Commit of Segment " + segmentIndex + " failed!");
                            }
                        }
                    }
                    downloaded = true;
                    completedSegmentDownload = true;
                }
                catch (Exception exception)
                {
                    // Cancellation stops retries even when some remain.
                    if ((segmentRetryCount < maxSegmentRetries) && (!cancellationToken.IsCancellationRequested))
                    {
                        Log.Error("Error during Download of " + solrivikFileDownload.Name + " Segments. " + (maxSegmentRetries - segmentRetryCount) + " retires left!", exception);
                        Thread.Sleep(100);
                        segmentRetryCount++;
                    }
                    else
                    {
                        // The stream is disposed before rethrowing, so a failed file leaves its
                        // stream closed as well.
                        solrivikFileDownload.Stream.Dispose();
                        throw;
                    }
                }
            }

            // For a zip entry, this disposal closes the entry so the next one can be opened.
            solrivikFileDownload.Stream.Dispose();
            return downloaded;
        }

        /// <summary>
        /// Fetches one folder's listing and resolves with it, parsed from JSON by
        /// DataContractJsonSerializer. The request is sent with GetAsync and handled in
        /// ContinueWith, so resolve or reject runs on a continuation thread. A 200 with unreadable
        /// JSON, a non-200 status, a null response and a faulted or cancelled request each reject.
        /// </summary>
        private IPromise<SolrivikFolderChildrenData> GetFolderChildren(HttpClient httpClient, string folderUuid, CancellationToken cancellationToken)
        {
            return new RSG.Promise<SolrivikFolderChildrenData>((resolve, reject) =>
            {
                Uri requestFolderChildrenURL;

                try
                {
                    HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);

                    if (string.IsNullOrWhiteSpace(folderUuid))
                    {
                        throw new ArgumentNullException("folderUuid");
                    }
                    else
                    {
                        Log.Debug("Getting Folder Children Uuid: " + folderUuid);

                        // With folderUuid f1 the relative part is api/2/folder/f1/children, placed
                        // straight after GetBaseURL() with nothing in between.
                        requestFolderChildrenURL = new Uri(string.Format("{0}{1}", connectionDefinition.GetBaseURL(), string.Format(DownloadController.getFolderChildrenURL, folderUuid)));

                        httpClient.GetAsync(requestFolderChildrenURL, cancellationToken).ContinueWith((postTask) =>
                        {
                            try
                            {
                                var response = postTask.Result;

                                if (response != null)
                                {

                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        try
                                        {
                                            var responseObject = (SolrivikFolderChildrenData)new DataContractJsonSerializer(typeof(SolrivikFolderChildrenData)).ReadObject(response.Content.ReadAsStreamAsync().Result);
                                            resolve(responseObject);
                                        }
                                        catch (Exception exception)
                                        {
                                            reject(new HttpRequestException("Error Folder Children from : " + requestFolderChildrenURL.ToString() + " Message: " + exception.Message));
                                        }
                                    }
                                    else
                                    {
                                       // The response is handed to CreateSolrivikServerException
                                       // together with a message holding the URL and status code.
                                       reject(SolrivikServerException.CreateSolrivikServerException(response, "Error Getting Folder Children from : " + requestFolderChildrenURL.ToString() + " Status Code: " + response.StatusCode.ToString()));
                                    }
                                }
                                else
                                {
                                    throw new HttpRequestException("Error Getting Folder Children from Server, no response returned");
                                }
                            }
                            catch (System.Exception exception)
                            {
                                reject(exception);
                            }
                        });
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Error Getting Folder Children failed.", exception);
                    reject(exception);
                }
            });
        }

        /// <summary>
        /// Fetches one segment's body with a blocking GetAsync(...).Result and returns its bytes. A
        /// blank file Uuid or negative index throws before any request. A non-OK status throws the
        /// server exception, and a null response or a body read failure throws
        /// HttpRequestException; each is logged and rethrown to DownloadSegmentsSync.
        /// </summary>
        private byte[] DownloadSegmentSync(HttpClient httpClient, string fileUuid, int segmentIndex, string fileName, CancellationToken cancellationToken)
        {
            byte[] returnValue = null;

            HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);

            if (string.IsNullOrWhiteSpace(fileUuid))
            {
                throw new ArgumentNullException("fileUuid");
            }
            else if (segmentIndex < 0)
            {
                throw new ArgumentNullException("segmentIndex");
            }
            else
            {
                // The Accept header is taken off the client's default headers for this request;
                // the finally block adds it back whether the request succeeds or throws.
                HttpRequestUtils.RemoveAcceptHeader(httpClient.DefaultRequestHeaders);

                Log.Debug("Download Segment Index: " + segmentIndex + " for file Uuid: " + fileUuid + " file Name: " + fileName);

                var requestSegmentURL = new Uri(string.Format("{0}{1}", connectionDefinition.GetBaseURL(), string.Format(DownloadController.getSegmentURL, fileUuid, segmentIndex)));

                try
                {
                    // Because .Result blocks, a cancelled token surfaces here as an exception
                    // rather than as a partial body.
                    var response = httpClient.GetAsync(requestSegmentURL, cancellationToken).Result;

                    if (response != null)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            try
                            {
                                returnValue = response.Content.ReadAsByteArrayAsync().Result;
                            }
                            catch (Exception exception)
                            {
                                throw new HttpRequestException("Error Downloading Segment from : " + requestSegmentURL.ToString() + " Message: " + exception.Message);
                            }
                        }
                        else
                        {
                            throw SolrivikServerException.CreateSolrivikServerException(response, "Error Downloading Segment from : " + requestSegmentURL.ToString() + " Status Code: " + response.StatusCode.ToString());
                        }
                    }
                    else
                    {
                        throw new HttpRequestException("Error Downloading Segment from Server, no response returned");
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Error Downloading Segment from '" + requestSegmentURL + "' failed.", exception);
                    throw;
                }
                finally
                {
                    QuadaRio.Utils.HttpRequestUtils.AddAcceptHeader(httpClient.DefaultRequestHeaders);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the handler with false as its second argument. Does nothing when no handler is
        /// set, as is the case outside a DownloadAttachmentData call.
        /// </summary>
        public void OnProgressUpdated(QuadaRio.Models.TransferProgress transferProgress)
        {
            if (progressEventHandler != null)
            {
                progressEventHandler(transferProgress, false);
            }
        }
    }
}
