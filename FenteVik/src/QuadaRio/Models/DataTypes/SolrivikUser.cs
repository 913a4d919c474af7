/*
 * Declares the data contracts for a user, a submit box, a ticket process, a template, a profile,
 * API information and the client configuration read from the server. Each property binds to the
 * JSON key in its DataMember attribute. SolrivikUser is the only type here that holds logic: a
 * role check against ROLE_SUBMITBOX. The check compares role names without regard to case.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace QuadaRio.Models.DataTypes
{
    [DataContract]
    public class SolrivikUser
    {
        /// <summary>
        /// Role that allows the user to have a submit box.
        /// </summary>
        public const string ROLE_SUBMITBOX = "SUBMITBOX";

        [DataMember(Name = "username")] public string Username { get; set; }
        [DataMember(Name = "email")] public string Email { get; set; }
        /// <summary>
        /// Hex salt of the SecuPass; null or blank when no SecuPass is registered.
        /// </summary>
        [DataMember(Name = "secuPassGenerationSalt")] public string SecuPassGenerationSalt { get; set; }
        [DataMember(Name = "tfaRequiredForNewUsers")] public bool TfaRequiredForNewUsers { get; set; }
        /// <summary>
        /// Null when the reply has no "roles" key; IsSubmitBoxAllowed treats that as no roles.
        /// </summary>
        [DataMember(Name = "roles")] public string[] Roles { get; set; }

        /// <summary>
        /// Returns false for null or empty Roles. It returns true as soon as one entry equals
        /// "SUBMITBOX" ignoring case, so "submitbox" also matches. A null entry compares unequal
        /// and is skipped.
        /// </summary>
        public bool IsSubmitBoxAllowed()
        {
            return Roles != null && Roles.Any(r => string.Equals(r, ROLE_SUBMITBOX, StringComparison.OrdinalIgnoreCase));
        }
    }

    [DataContract]
    public class SolrivikSubmitbox
    {
        [DataMember(Name = "name")] public string Name { get; set; }
        /// <summary>
        /// Not nullable, so a reply without "enabled" reads as false.
        /// </summary>
        [DataMember(Name = "enabled")] public bool Enabled { get; set; }
        [DataMember(Name = "randomUrlPart")] public string RandomUrlPart { get; set; }
    }

    [DataContract]
    public class SolrivikSubmitTicketProcess
    {
        [DataMember(Name = "uuid")] public string Uuid { get; set; }
    }

    [DataContract]
    public class SolrivikTemplate
    {
        [DataMember(Name = "content")] public string Content { get; set; }
    }

    [DataContract]
    public class SolrivikProfile
    {
        [DataMember(Name = "samlLoginUrl")] public string SamlLoginUrl { get; set; }
    }

    [DataContract]
    public class SolrivikApiInformation
    {
        /// <summary>
        /// Server version such as "4.45.1".
        /// </summary>
        [DataMember(Name = "version")] public string Version { get; set; }
    }

    [DataContract]
    public class ClientConfig
    {
        /// <summary>
        /// Four independent flags, one per level 1 to 4; a missing key leaves its flag false.
        /// </summary>
        [DataMember(Name = "securityLevel1")] public bool SecurityLevel1 { get; set; }
        [DataMember(Name = "securityLevel2")] public bool SecurityLevel2 { get; set; }
        [DataMember(Name = "securityLevel3")] public bool SecurityLevel3 { get; set; }
        [DataMember(Name = "securityLevel4")] public bool SecurityLevel4 { get; set; }
        /// <summary>
        /// Null means enabled.
        /// </summary>
        [DataMember(Name = "secuPassEnabled")] public bool? SecuPassEnabled { get; set; }
        /// <summary>
        /// Expiry bounds in milliseconds.
        /// </summary>
        [DataMember(Name = "expirationMin")] public long? ExpirationMin { get; set; }
        [DataMember(Name = "expirationMax")] public long? ExpirationMax { get; set; }
        /// <summary>
        /// Unlike the bounds above, this is not nullable, so a missing key turns the setting off.
        /// </summary>
        [DataMember(Name = "enableExpirationDate")] public bool EnableExpirationDate { get; set; }
        [DataMember(Name = "cleanupEnabled")] public bool CleanupEnabled { get; set; }
        [DataMember(Name = "deliveryTextBodyMaxSize")] public long? DeliveryTextBodyMaxSize { get; set; }
        /// <summary>
        /// Hex colour of the theme.
        /// </summary>
        [DataMember(Name = "csscolorTheme")] public string CsscolorTheme { get; set; }
        /// <summary>
        /// Null means no SecuPass policy.
        /// </summary>
        [DataMember(Name = "secuPassPolicyRegex")] public string SecuPassPolicyRegex { get; set; }
        /// <summary>
        /// Both flags default to false when their keys are absent.
        /// </summary>
        [DataMember(Name = "submitboxDisabledGlobal")] public bool SubmitboxDisabledGlobal { get; set; }
        [DataMember(Name = "submitboxRandomizeUrl")] public bool SubmitboxRandomizeUrl { get; set; }
    }
}
