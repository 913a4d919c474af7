using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVik.ViewModels
{
    /// <summary>
    /// The uploaded files of a delivery as MailItemUtils.AddAttachmentsTableInBody renders them.
    /// SecurityLevel is the server level (0, 10, 20, 30); ExpiryDate is DateTime.MaxValue when the
    /// delivery never expires.
    /// </summary>
    public class AttachmentsDetail
    {
        public AttachmentsDetail(string downloadUrl, string language, int securityLevel, DateTime expiryDate,
            bool cleanupEnabled, bool hideFileNames, List<KeyValuePair<string, long>> fileNameWithSize)
        {
            DownloadUrl = downloadUrl;
            Language = language;
            SecurityLevel = securityLevel;
            ExpiryDate = expiryDate;
            CleanupEnabled = cleanupEnabled;
            HideFileNames = hideFileNames;
            FileNameWithSize = fileNameWithSize ?? new List<KeyValuePair<string, long>>();
        }

        public string DownloadUrl { get; }
        public string Language { get; }
        public int SecurityLevel { get; }
        public DateTime ExpiryDate { get; }
        public bool CleanupEnabled { get; }
        public bool HideFileNames { get; }
        public List<KeyValuePair<string, long>> FileNameWithSize { get; }

        /// <summary>
        /// Content id of the security icon embedded in the mail; null when none was embedded.
        /// </summary>
        public string EmbeddedSecurityIconImageCid { get; private set; }

        public bool HasAttachments => FileNameWithSize.Count > 0;

        public long TotalSizeBytes => FileNameWithSize.Sum(file => file.Value);

        public void SetEmbeddedSecurityIconImageCid(string cid)
        {
            EmbeddedSecurityIconImageCid = cid;
        }
    }
}
