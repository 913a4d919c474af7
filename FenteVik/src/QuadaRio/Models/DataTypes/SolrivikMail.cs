/*
 * Declares the data contracts for a mail, the files and folders listed under one, a disclaimer and
 * an access descriptor. Each property binds to the JSON key in its DataMember attribute. Nullable
 * properties stay null when their key is absent or null. Non-nullable numbers and booleans fall
 * back to 0 or false instead.
 */
using System.Runtime.Serialization;

namespace QuadaRio.Models.DataTypes
{
    [DataContract]
    public class SolrivikMail
    {
        [DataMember(Name = "uuid")] public string Uuid { get; set; }
        [DataMember(Name = "folderUuid")] public string FolderUuid { get; set; }
        [DataMember(Name = "ownerDeliveryUuid")] public string OwnerDeliveryUuid { get; set; }
        /// <summary>
        /// 0, 10, 20 or 30 for the selected levels 1 to 4.
        /// </summary>
        [DataMember(Name = "securityLevel")] public int SecurityLevel { get; set; }
        [DataMember(Name = "subject")] public string Subject { get; set; }
        [DataMember(Name = "body")] public string Body { get; set; }
        /// <summary>
        /// Filled on the client by DecryptMail; never sent.
        /// </summary>
        public string DecryptedBody { get; set; }
        [DataMember(Name = "from")] public string From { get; set; }
        [DataMember(Name = "bccRecipients")] public string[] BccRecipients { get; set; }
        /// <summary>
        /// Milliseconds; 0 means no expiry.
        /// </summary>
        [DataMember(Name = "expirationPeriod")] public long ExpirationPeriod { get; set; }
        /// <summary>
        /// Milliseconds since the Unix epoch.
        /// </summary>
        [DataMember(Name = "createdDate")] public long? CreatedDate { get; set; }
        [DataMember(Name = "totalSize")] public long? TotalSize { get; set; }
        [DataMember(Name = "isDisclaimerAcceptanceRequired")] public bool? IsDisclaimerAcceptanceRequired { get; set; }
    }

    [DataContract]
    public class SolrivikFile
    {
        [DataMember(Name = "uuid")] public string Uuid { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        /// <summary>
        /// Null when absent; SolrivikFileDownload turns a null here into 0.
        /// </summary>
        [DataMember(Name = "transferLength")] public long? TransferLength { get; set; }
        /// <summary>
        /// Not nullable, so a missing key reads as 0 segments, which ValidateSolrivikFileDownload
        /// accepts.
        /// </summary>
        [DataMember(Name = "totalSegments")] public int TotalSegments { get; set; }
    }

    [DataContract]
    public class SolrivikFolder
    {
        [DataMember(Name = "uuid")] public string Uuid { get; set; }
    }

    [DataContract]
    public class SolrivikFolderChildren
    {
        [DataMember(Name = "files")] public SolrivikFile[] Files { get; set; }
        [DataMember(Name = "folders")] public SolrivikFolder[] Folders { get; set; }
    }

    [DataContract]
    public class Disclaimer
    {
        [DataMember(Name = "disclaimerText")] public string DisclaimerText { get; set; }
        [DataMember(Name = "disclaimerHash")] public string DisclaimerHash { get; set; }
        [DataMember(Name = "mailUuid")] public string MailUuid { get; set; }
    }

    [DataContract]
    public class SolrivikAccessDescriptor
    {
        [DataMember(Name = "accessibleUuid")] public string AccessibleUuid { get; set; }
        /// <summary>
        /// Hex of the RSA-PKCS1-encrypted, base64-encoded AES key.
        /// </summary>
        [DataMember(Name = "accessKey")] public string AccessKey { get; set; }
    }
}
