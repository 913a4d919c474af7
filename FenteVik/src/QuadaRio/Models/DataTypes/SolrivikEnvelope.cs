/*
 * Defines the data contracts for the server's JSON replies. Each reply type derives from
 * SolrivikEnvelope, so one object carries both the payload property named in that subclass and the
 * shared Error property. Each property binds to the JSON key given in its DataMember attribute.
 * Consequently a renamed key must be changed in the attribute, not in the property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaRio.Models.DataTypes
{
    [DataContract]
    public class SolrivikError
    {
        [DataMember(Name = "uuid")] public string Uuid { get; set; }
        [DataMember(Name = "errorType")] public string ErrorType { get; set; }
        [DataMember(Name = "cause")] public string Cause { get; set; }
        [DataMember(Name = "message")] public string Message { get; set; }
        [DataMember(Name = "requestUri")] public string RequestUri { get; set; }
        /// <summary>
        /// Extra details of the error as string pairs; it stays null when the reply has no
        /// "metadata" key.
        /// </summary>
        [DataMember(Name = "metadata")] public Dictionary<string, string> Metadata { get; set; }
    }

    /// <summary>
    /// JSON reply of the server: the payload of the derived class, or an Error.
    /// </summary>
    [DataContract]
    public class SolrivikEnvelope
    {
        /// <summary>
        /// Deserialising a reply with no "error" key leaves this null. Callers can therefore test
        /// it before trusting the payload property of the derived type.
        /// </summary>
        [DataMember(Name = "error")] public SolrivikError Error { get; set; }
    }

    [DataContract]
    public class SolrivikMailData : SolrivikEnvelope
    {
        /// <summary>
        /// Null when the reply carries an error instead of a mail, or when the "mail" key is
        /// absent.
        /// </summary>
        [DataMember(Name = "mail")] public SolrivikMail Mail { get; set; }
    }

    [DataContract]
    public class SolrivikUserData : SolrivikEnvelope
    {
        [DataMember(Name = "user")] public SolrivikUser User { get; set; }
    }

    [DataContract]
    public class SolrivikUserListData : SolrivikEnvelope
    {
        /// <summary>
        /// Same key as the request body SolrivikUserPhoneNumberData, but a separate type, so reply
        /// and request can change independently.
        /// </summary>
        [DataMember(Name = "users")] public SolrivikUser[] Users { get; set; }
    }

    [DataContract]
    public class SolrivikClientConfigData : SolrivikEnvelope
    {
        [DataMember(Name = "config")] public ClientConfig Config { get; set; }
    }

    [DataContract]
    public class SolrivikDisclaimerData : SolrivikEnvelope
    {
        [DataMember(Name = "disclaimer")] public Disclaimer Disclaimer { get; set; }
    }

    [DataContract]
    public class SolrivikProfileData : SolrivikEnvelope
    {
        [DataMember(Name = "profile")] public SolrivikProfile Profile { get; set; }
    }

    [DataContract]
    public class SolrivikSubmitboxData : SolrivikEnvelope
    {
        [DataMember(Name = "submitbox")] public SolrivikSubmitbox Submitbox { get; set; }
    }

    [DataContract]
    public class SolrivikSubmitTicketProcessData : SolrivikEnvelope
    {
        [DataMember(Name = "submitTicketProcess")] public SolrivikSubmitTicketProcess SubmitTicketProcess { get; set; }
    }

    [DataContract]
    public class SolrivikTemplateData : SolrivikEnvelope
    {
        [DataMember(Name = "template")] public SolrivikTemplate Template { get; set; }
    }

    [DataContract]
    public class SolrivikAccessDescriptorData : SolrivikEnvelope
    {
        [DataMember(Name = "accessDescriptor")] public SolrivikAccessDescriptor AccessDescriptor { get; set; }
    }

    [DataContract]
    public class SolrivikAccessDescriptorListData : SolrivikEnvelope
    {
        /// <summary>
        /// Plural counterpart of SolrivikAccessDescriptorData: the key "accessDescriptors" maps to
        /// an array, one descriptor per element.
        /// </summary>
        [DataMember(Name = "accessDescriptors")] public SolrivikAccessDescriptor[] AccessDescriptors { get; set; }
    }

    [DataContract]
    public class SolrivikFolderChildrenData : SolrivikEnvelope
    {
        [DataMember(Name = "folderChildren")] public SolrivikFolderChildren FolderChildren { get; set; }
    }

    /// <summary>
    /// Request body of UpdateUserPhoneNumbers.
    /// </summary>
    [DataContract]
    public class SolrivikUserPhoneNumberData : SolrivikEnvelope
    {
        /// <summary>
        /// Being an envelope, this request type also carries the Error property, which a request
        /// leaves unset.
        /// </summary>
        [DataMember(Name = "users")] public SolrivikUser[] Users { get; set; }
    }
}
