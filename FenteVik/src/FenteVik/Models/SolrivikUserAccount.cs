/*
 * Holds one server account: connection and login settings, the live client session, and the
 * event-tracking state used by the Pip methods. Persistence goes through IXmlSerializable.
 * WriteXml emits child elements and encrypts the password with a fresh random key, but only when
 * SavePassword is set. ReadXml takes the whole SolrivikUserAccount element as a string and parses
 * it in ReadSolrivikAccountNode, decrypting the password once both parts are read. Equality and
 * hashing use only server and user name, ignoring case. AmpliStart needs a
 * CurrentClientContextSession and may replace the default Amplitude instance asynchronously;
 * AmpliTrack sends events through whichever instance is current.
 */
using FenteVik.Interfaces;
using System;
using System.Collections.Generic;
using FenteVik.Utils;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq;
using System.Globalization;
using System.IO;
using EncryptionLibrary;
using FenteVik.Logging;
using FenteVik.Pip;
using FenteVik.Pip.Events;
using System.Threading;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using QuadaRio.Models.GraphQl;
using QuadaRio.Models.DataTypes;

namespace FenteVik.Models
{
    [Serializable]
    public class SolrivikUserAccount : IXmlSerializable
    {
        /// <summary>
        /// Logger name is "SolrivikUserAccount"; the first use of this class can trigger the
        /// process-wide logging setup.
        /// </summary>
        internal static readonly NLog.Logger log = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties
        /// <summary>
        /// SSO takes precedence over SAML: with Email "u", Server "s" and TrySso true, the result
        /// is "u: [s] SSO" whatever TrySaml is.
        /// </summary>
        public string DisplayName { get { return $"{Email}: [{Server}]" + (TrySso ? " SSO" : (TrySaml ? " SAML": "")); } }
        /// <summary>
        /// True only when a session exists and its LoginStatus is Completed; every other state
        /// counts as logged out.
        /// </summary>
        public bool IsLoggedIn { get { return (this.CurrentClientContextSession != null) && (this.CurrentClientContextSession.LoginStatus == ClientContextControllerSession.LoginState.Completed); } }
        public virtual IClientContextControllerSession CurrentClientContextSession { get; set; }
        public virtual string Server { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Email { get; set; }
        public virtual string Password { get; set; }
        public virtual string AuthAppCode { get; set; }
        public virtual bool EmailValidationRequired { get; set; }
        /// <summary>
        /// Set by WriteXml when it saves a password, or by CopyFrom; reading XML does not set it.
        /// </summary>
        public virtual string Key { get; set; }
        public virtual bool IsPrimary { get; set; }
        public virtual bool SavePassword { get; set; }
        public virtual bool TrySso { get; set; }
        public virtual bool TrySaml { get; set; }
        public virtual string PipHashedUserId { get; set; }
        public virtual SolrivikSession SolrivikSession { get; set; } = null;
        public virtual SolrivikProfileData ProfileData { get; set; } = null;
        public virtual bool IsLoginDisclaimerAccepted { get; set; } = false;
        #endregion

        #region Pip
        /// <summary>
        /// Starts as a default instance so AmpliTrack has a target before AmpliStart runs.
        /// AmpliStart replaces it only when PIP is enabled.
        /// </summary>
        public virtual SolrivikAmplitude Amplitude { get; set; } = new SolrivikAmplitude();
        public virtual List<AmpliEvent> AmpliEvents { get; set; } = new List<AmpliEvent>();
        #endregion Pip

        #region Constructor

        /// <summary>
        /// Gives every string property an empty value, so Equals and GetHashCode compare non-null
        /// strings on a fresh instance.
        /// </summary>
        public SolrivikUserAccount()
        {
            Server = string.Empty;
            UserName = string.Empty;
            Email = string.Empty;
            Password = string.Empty;
            Key = string.Empty;
            IsPrimary = false;
            SavePassword = false;
            TrySso = false;
            TrySaml = false;
            SolrivikSession = null;
            AuthAppCode = string.Empty;
        }

        /// <summary>
        /// Sets only IsPrimary; the string properties keep their default null values.
        /// </summary>
        public SolrivikUserAccount(bool isPrimary)
        {
            IsPrimary = isPrimary;
        }

        public SolrivikUserAccount(string server, string userName, string password, bool isPrimary, bool savePassword, bool trySso, bool trySaml, string authAppCode = "")
        {
            Server = server;
            UserName = userName;
            // Email is filled from UserName only when it contains "@"; otherwise Email stays
            // unset.
            if (UserName.Contains("@"))
            {
                Email = UserName;
            }
            Password = password;
            IsPrimary = isPrimary;
            SavePassword = savePassword;
            TrySso = trySso;
            TrySaml = trySaml;
            AuthAppCode = authAppCode;
        }
        #endregion

        #region XML read write
        /// <summary>
        /// Returns null, as IXmlSerializable implementations conventionally do.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// xml must be the complete outer XML of the account element. ReadStartElement consumes
        /// that root, and the loop then reads child elements until the matching end tag.
        /// </summary>
        private void ReadSolrivikAccountNode(string xml)
        {
            if (!string.IsNullOrWhiteSpace(xml))
            {
                string encryptedPassword = string.Empty;
                string encryptionKey = string.Empty;
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    reader.ReadStartElement();
                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        // Each recognised element is consumed by ReadElementContentAsString or
                        // ReadOuterXml, which leave the reader on the following node. Unknown
                        // elements are skipped whole.
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Names are compared ignoring case, so the capitalised names written
                            // by WriteXml match.
                            if (reader.Name.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                            {
                                Server = reader.ReadElementContentAsString();
                            }
                            else if (reader.Name.Equals("username", StringComparison.InvariantCultureIgnoreCase))
                            {
                                UserName = reader.ReadElementContentAsString();
                            }
                            else if (reader.Name.Equals("email", StringComparison.InvariantCultureIgnoreCase))
                            {
                                Email = reader.ReadElementContentAsString();
                            }
                            else if (reader.Name.Equals("password", StringComparison.InvariantCultureIgnoreCase))
                            {
                                encryptedPassword = reader.ReadElementContentAsString();
                            }
                            else if (reader.Name.Equals("key", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Stored in a local, not in the Key property; it is used only to
                                // decrypt the password after the loop.
                                encryptionKey = reader.ReadElementContentAsString();
                            }
                            else if (reader.Name.Equals("isprimary", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string primaryString = reader.ReadElementContentAsString();
                                if (!string.IsNullOrWhiteSpace(primaryString))
                                {
                                    // bool.Parse accepts "True" or "False" in any case, as
                                    // WriteXml writes them, and throws FormatException on other
                                    // text. Blank values keep the current setting.
                                    IsPrimary = bool.Parse(primaryString);
                                }
                            }
                            else if (reader.Name.Equals("savepassword", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string saveString = reader.ReadElementContentAsString();
                                if (!string.IsNullOrWhiteSpace(saveString))
                                {
                                    SavePassword = bool.Parse(saveString);
                                }
                            }
                            else if (reader.Name.Equals("trysso", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string trySsoString = reader.ReadElementContentAsString();
                                if (!string.IsNullOrWhiteSpace(trySsoString))
                                {
                                    TrySso = bool.Parse(trySsoString);
                                }
                            }
                            else if (reader.Name.Equals("trysaml", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string trySamlString = reader.ReadElementContentAsString();
                                if (!string.IsNullOrWhiteSpace(trySamlString))
                                {
                                    TrySaml = bool.Parse(trySamlString);
                                }
                            }
                            else if (reader.Name.Equals("SolrivikSession", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The whole element, including its own tag, is handed to
                                // SolrivikSession.ReadAsXmlNode.
                                string sessionString = reader.ReadOuterXml();
                                if (!string.IsNullOrWhiteSpace(sessionString))
                                {
                                    SolrivikSession = new SolrivikSession();
                                    this.SolrivikSession.ReadAsXmlNode(sessionString);
                                }
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }
                        else
                        {
                            // Whitespace, text and comment nodes between elements are stepped over
                            // one at a time.
                            reader.Read();
                        }
                    }
                    // Runs after the loop so the Password and Key elements can appear in either
                    // order. If either is missing, Password keeps its earlier value.
                    if (!string.IsNullOrWhiteSpace(encryptedPassword) && !string.IsNullOrWhiteSpace(encryptionKey))
                    {
                        Password = Crypto.DecryptStringAes(encryptedPassword, encryptionKey);
                    }
                }
            }
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader != null)
            {
                // ReadOuterXml both returns the element and moves the reader past it, which is
                // where XmlSerializer expects it after ReadXml. An empty or differently named
                // element is stepped over with one Read and leaves the object unchanged.
                if (!reader.IsEmptyElement && reader.Name.Equals("SolrivikUserAccount", StringComparison.InvariantCultureIgnoreCase))
                {
                    ReadSolrivikAccountNode(reader.ReadOuterXml());
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// The caller, such as XmlSerializer, writes the wrapping element. Only child elements are
        /// emitted here, and blank strings are left out.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer != null)
            {
                if (!string.IsNullOrWhiteSpace(Server))
                {
                    writer.WriteElementString("Server", Server);
                }
                if (!string.IsNullOrWhiteSpace(UserName))
                {
                    writer.WriteElementString("UserName", UserName);
                }
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    writer.WriteElementString("Email", Email);
                }
                // A new random key is generated on every write, written next to the encrypted
                // password, and also assigned to Key.
                if (!string.IsNullOrWhiteSpace(Password) && SavePassword)
                {
                    Key = Crypto.GenerateRandomString();
                    writer.WriteElementString("Password", Crypto.EncryptStringAes(Password, Key));
                    writer.WriteElementString("Key", Key);
                }

                // Booleans are always written, as "True" or "False", which ReadSolrivikAccountNode
                // parses back.
                writer.WriteElementString("IsPrimary", IsPrimary.ToString());
                writer.WriteElementString("SavePassword", SavePassword.ToString());
                writer.WriteElementString("TrySso", TrySso.ToString());
                writer.WriteElementString("TrySaml", TrySaml.ToString());
                // The session is persisted only together with a saved password.
                if ((SolrivikSession != null) && SavePassword)
                {
                    this.SolrivikSession.WriteAsXmlNode(writer);
                }
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Copies connection and credential fields only; flags, session and tracking state are
        /// unchanged, and a null argument does nothing.
        /// </summary>
        public void CopyFrom(SolrivikUserAccount userAccount)
        {
            if (userAccount != null)
            {
                Server = userAccount.Server;
                UserName = userAccount.UserName;
                Email = userAccount.Email;
                Password = userAccount.Password;
                Key = userAccount.Key;
            }
        }

        public override bool Equals(object obj)
        {
            SolrivikUserAccount account = obj as SolrivikUserAccount;
            if (account == null)
            {
                return false;
            }
            // Accounts are equal when server and user name match ignoring case; the password and
            // all other fields are not compared.
            return Server.Equals(account.Server, StringComparison.InvariantCultureIgnoreCase) && UserName.Equals(account.UserName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Lowercasing mirrors the case-insensitive Equals; for example, "Srv"/"Bob" and
            // "srv"/"BOB" both hash the string "srv:bob".
            return string.Format("{0}:{1}", Server.ToLower(CultureInfo.InvariantCulture), UserName.ToLower(CultureInfo.InvariantCulture)).GetHashCode();
        }
        #endregion


        #region Pip

        public void AmpliStart()
        {
            // Without a hashed user id, the default Amplitude instance stays in place.
            if (this.PipHashedUserId == null)
            {
                log.Error("No PIP id is defined, so PIP is disabled.");
                return;
            }
            // The flag tells GetPipConfiguration whether the server API version passes
            // IsVersionAboveMinimum for 4.25. The result arrives later through Then or Catch.
            this.CurrentClientContextSession.GetPipConfiguration(Utils.VersionUtils.IsVersionAboveMinimum(this.CurrentClientContextSession.ApiInformation.Version, 4, 25))
                .Then(config =>
                {

                    FetchPipConfigurationResponse.FetchPipConfigurationContent content = config.FetchPipConfiguration;
                    if (content.PipEnabled)
                    {
                        // Replaces the default instance, so events tracked before this point went
                        // to the default one.
                        this.Amplitude = new SolrivikAmplitude(CurrentClientContextSession.GetAmplitudeInstance(content.AmplitudeApiKey, content.AmplitudeUrl), content.AmplitudeEnvironment);
                        if (content.GroupProperties != null)
                        {
                            // Group properties become a "groups" entry that maps each Name to its
                            // Value.
                            this.Amplitude.AddEventData("groups", content.GroupProperties.ToDictionary(item => item.Name, item => (object)item.Value));
                        }
                        // Group data is added first, then Login runs before StartSession.
                        this.Amplitude.Login(this.PipHashedUserId);
                        this.Amplitude.StartSession();
                    }
                    else
                    {
                        log.Info("PIP is disabled by configuration.");
                    }
                })
                .Catch(exception =>
                {
                    // A failed configuration request is only logged, and Amplitude keeps its
                    // previous instance.
                    log.Error("PIP configuration exception: " + exception.Message);
                });
        }

        /// <summary>
        /// Always returns a started thread: Track's thread normally, or a no-op thread when
        /// Amplitude is null or Track throws, so callers can Join without a null check.
        /// </summary>
        public virtual Thread AmpliTrack(AmpliEvent ampliEvent)
        {
            try
            {
                if (this.Amplitude != null)
                {
                    return this.Amplitude.Track(ampliEvent);
                }
            }
            catch (Exception ex)
            {
                // Tracking errors are logged at Fatal level and not rethrown.
                SolrivikUserAccount.log.Fatal(ex, "Amplitude error: " + ex.Message);
            }
            Thread thread = new Thread(
                new ParameterizedThreadStart((object t) => { })
            );
            thread.Start();
            return thread;
        }

        #endregion Pip
    }

}
