/*
 * Holds a session's server URL and cookie container, and saves them to XML and reads them back. On
 * writing, the cookies are binary-serialised, turned into Base64, encrypted through
 * Crypto.EncryptStringAes with a newly generated random key, and written next to that key. Reading
 * reverses these steps, and a failure during decryption or deserialisation leaves Cookies null
 * instead of throwing. The URL is stored as a string and turned into a Uri each time Url is read.
 * A nested binder limits which types the binary deserialiser accepts when cookies are read back.
 */
using EncryptionLibrary;
using FenteVik.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FenteVik.Models
{
    public class SolrivikSession : IXmlSerializable
    {
        /// <summary>
        /// Backing text for Url; an empty string means no URL, and reading XML writes to it
        /// directly without parsing.
        /// </summary>
        private string url = string.Empty;

        public Uri Url
        {
            get
            {
                // Blank or whitespace-only text gives null rather than making Uri throw; every
                // read builds a new Uri, so malformed stored text throws here.
                if (string.IsNullOrWhiteSpace(url))
                {
                    return null;
                }
                return new Uri(url);
            }
            set
            {
                // null clears the URL; any other value stores the Uri's string form.
                url = value != null ? value.ToString() : string.Empty;
            }
        }

        public CookieContainer Cookies { get; set; }

        public SolrivikSession(Uri url, CookieContainer cookies)
        {
            this.Url = url;
            this.Cookies = cookies;
        }

        public SolrivikSession() { }

        public string GetCookiesInfo()
        {
            StringBuilder sb = new StringBuilder();
            // Both are needed because GetCookies takes the URL, so only the cookies the container
            // holds for that URL are listed.
            if (Cookies != null && Url != null)
            {
                sb.AppendLine("Cookies found for Url: " + Url.AbsoluteUri);
                foreach (Cookie cookie in Cookies.GetCookies(Url))
                {
                    sb.AppendLine(GetCookieInfo(cookie));
                }
            }
            else
            {
                sb.AppendLine("No Cookies found for Url: " + (Url != null ? Url.AbsoluteUri : string.Empty));
            }
            return sb.ToString();
        }

        public string GetCookieInfo(Cookie cookie)
        {
            StringBuilder sb = new StringBuilder();
            // A null cookie gives an empty string rather than an error.
            if (cookie != null)
            {
                sb.AppendLine("System.Net.Cookie: " + cookie.Name);
                sb.AppendLine("TimeStamp: " + cookie.TimeStamp.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture));
                sb.AppendLine("Secure: " + cookie.Secure);
                sb.AppendLine("Path: " + cookie.Path);
                sb.AppendLine("Expires: " + cookie.Expires.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.CurrentCulture));
                sb.AppendLine("Expired: " + cookie.Expired);
                sb.AppendLine("Discard: " + cookie.Discard);
                sb.AppendLine("HttpOnly: " + cookie.HttpOnly);
                sb.AppendLine("CommentUri: " + (cookie.CommentUri == null ? "Null" : cookie.CommentUri.AbsoluteUri));
                sb.AppendLine("Comment: " + cookie.Comment);
                sb.AppendLine("Domain: " + cookie.Domain);
                sb.AppendLine("Version: " + cookie.Version);
                // The value is passed through StringUtils.Truncate with 10 as the limit rather
                // than being written in full.
                sb.AppendLine("Value: " + StringUtils.Truncate(cookie.Value, 10));
            }
            return sb.ToString();
        }

        #region IXmlSerializable Methods.

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            if (reader != null)
            {
                // Only a non-empty element named SolrivikSession, in any letter case, is parsed;
                // ReadOuterXml consumes the whole element and moves the reader past it.
                if (!reader.IsEmptyElement && reader.Name.Equals("SolrivikSession", StringComparison.InvariantCultureIgnoreCase))
                {
                    ReadAsXmlNode(reader.ReadOuterXml());
                }
                else
                {
                    // In every other case one node is stepped over, so the caller's reader still
                    // moves forward and no field changes.
                    reader.Read();
                }
            }
        }

        public void ReadAsXmlNode(string xml)
        {
            // Blank input leaves the session unchanged.
            if (!string.IsNullOrWhiteSpace(xml))
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    string cookieKey = string.Empty;
                    // Steps into the root element so the loop sees its children, and the loop
                    // stops at the root's end tag.
                    reader.ReadStartElement();
                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        // The key is passed from call to call, so a CookiesKey element read
                        // earlier is still available when the Cookies element comes later;
                        // WriteXml writes them in that order.
                        cookieKey = ReadXmlNodeElements(reader, cookieKey);
                    }
                }
            }
        }

        private string ReadXmlNodeElements(XmlReader reader, string cookiekey)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name.Equals("url", StringComparison.InvariantCultureIgnoreCase))
                {
                    url = reader.ReadElementContentAsString();
                }
                else if (reader.Name.Equals("cookieskey", StringComparison.InvariantCultureIgnoreCase))
                {
                    cookiekey = reader.ReadElementContentAsString();
                }
                else if (reader.Name.Equals("cookies", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrWhiteSpace(cookiekey))
                {
                    try
                    {
                        // Decrypts with the stored key, then Base64-decodes and deserialises; a
                        // failure at either step leaves Cookies null.
                        this.Cookies = CookiesFromBinaryString(Crypto.DecryptStringAes(reader.ReadElementContentAsString(), cookiekey));
                    }
                    catch (Exception)
                    {
                        this.Cookies = null;
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            else
            {
                // Whitespace, text and other non-element nodes are stepped over one at a time.
                reader.Read();
            }

            return cookiekey;
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer != null)
            {
                // An empty URL produces no Url element, and that reads back as an empty URL.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    writer.WriteElementString("Url", url);
                }

                if (Cookies != null)
                {
                    // A new random key is made on every write and stored in the CookiesKey element
                    // just before the encrypted data, so each saved copy uses a different key.
                    var cookieKey = Crypto.GenerateRandomString();
                    writer.WriteElementString("CookiesKey", cookieKey);
                    writer.WriteElementString("Cookies", Crypto.EncryptStringAes(CookiesToBinaryString(Cookies), cookieKey));
                }
            }
        }

        /// <summary>
        /// Wraps the WriteXml output in a SolrivikSession element, the element name ReadXml looks
        /// for when reading back.
        /// </summary>
        public void WriteAsXmlNode(XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("SolrivikSession");
                WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public static CookieContainer CookiesFromBinaryString(string base64String)
        {
            // Stays null if the Base64 is invalid, the binder refuses a type, or the result is not
            // a CookieContainer, because every exception is swallowed.
            CookieContainer cookies = null;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    var buffer = Convert.FromBase64String(base64String);
                    stream.Write(buffer, 0, buffer.Length);
                    // Rewinds the stream so the deserialiser starts at the beginning of the bytes
                    // just written.
                    stream.Position = 0;

                    var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The formatter asks this binder about each type in the stream before that
                    // type is loaded.
                    deserializer.Binder = new CookieTypesBinder();
                    cookies = deserializer.Deserialize(stream) as CookieContainer;
                }
            }
            catch (Exception)
            {
            }
            return cookies;
        }

        public static string CookiesToBinaryString(CookieContainer cookies)
        {
            // Any serialisation failure returns this empty string instead of throwing.
            string str = string.Empty;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    serializer.Serialize(stream, cookies);
                    str = Convert.ToBase64String(stream.ToArray());
                }
            }
            catch (Exception)
            {
            }
            return str;
        }
        #endregion

        /// <summary>
        /// Only lets the types that make up a cookie container be read back.
        /// </summary>
        private sealed class CookieTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Types placed directly in this namespace are accepted.
            /// </summary>
            private const string NetNamespacePrefix = "System.Net.";

            /// <summary>
            /// Exact full type names accepted outside System.Net; matching is ordinal, so letter
            /// case must match exactly.
            /// </summary>
            private static readonly HashSet<string> AllowedTypes = new HashSet<string>(StringComparer.Ordinal)
            {
                "System.Collections.Hashtable",
                "System.Collections.SortedList",
                "System.Collections.ArrayList",
                "System.Uri"
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Drops version, culture and key token, so only the simple assembly name is
                // compared.
                string assembly = new AssemblyName(assemblyName).Name;
                bool knownAssembly = assembly == "mscorlib" || assembly == "System";
                // The type must start with System.Net. and contain no further dot, so
                // System.Net.Cookie passes but System.Net.Sockets.Socket does not.
                bool netType = typeName != null
                    && typeName.StartsWith(NetNamespacePrefix, StringComparison.Ordinal)
                    && typeName.IndexOf('.', NetNamespacePrefix.Length) < 0;

                // Both tests must pass: the assembly must be mscorlib or System, and the type must
                // be a direct System.Net type or one of the listed names.
                if (!knownAssembly || !(netType || AllowedTypes.Contains(typeName ?? string.Empty)))
                {
                    throw new SerializationException("Type not allowed in cookie data: " + typeName);
                }
                // Returning null lets the formatter resolve the accepted type itself by its usual
                // rules.
                return null;
            }
        }
    }
}
