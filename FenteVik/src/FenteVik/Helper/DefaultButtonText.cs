/*
 * Loads per-language button and message texts from an XML file in the user configuration directory
 * and answers lookups by language and entry name. InitializeDefaultButtonText must run first: it
 * stores the deserialized DefaultButtonText in a static field that every getter reads. Until then,
 * or when loading failed, every lookup returns null. The public getters build an entry name such
 * as "Level3" or "SendButton" and pass it to the private GetTextDescription, which walks from
 * DefaultButtonText to the Language and then to its button text. GetBlacklistMessage adds a
 * caller-supplied fallback for the current UI language.
 */
using FenteVik.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FenteVik.Helper
{
    public static class DefaultButtonTextProvider
    {
        /// <summary>
        /// Created through NLogFactory, so the first GetLogger call in the process also sets up
        /// logging for everyone.
        /// </summary>
        internal static readonly NLog.Logger log = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by all lookups. It is null until InitializeDefaultButtonText or the setter
        /// assigns it, and it stays null when no file was found or loading failed.
        /// </summary>
        private static DefaultButtonText defaultButtonText;
        /// <summary>
        /// Matched as a lowercase substring of the full path, not as an exact file name.
        /// </summary>
        private static string BUTTON_TEXT_CONFIG_NAME = "defaultbuttontext.xml";

        public static DefaultButtonText DefaultButtonText
        {
            get { return defaultButtonText; }
            set { defaultButtonText = value; }
        }

        /// <summary>
        /// Replaces any earlier configuration. A failed reload sets the field back to null instead
        /// of keeping the old texts.
        /// </summary>
        public static void InitializeDefaultButtonText()
        {
            defaultButtonText = LoadButtonText();
        }

        public static TextDescription GetTextDescription(string selectedLanguage, uint securityLevel)
        {
            // Entry names are "Level" plus the number; for example, securityLevel 3 looks up
            // "Level3".
            return GetTextDescription(selectedLanguage, "Level" + securityLevel.ToString());
        }

        public static TextDescription GetLevel4NoAttachmentsTextDescription(string selectedLanguage)
        {
            return GetTextDescription(selectedLanguage, "Level4NoAttachments");
        }

        public static TextDescription GetSubmitBoxTextDescription(string selectedLanguage)
        {
            return GetTextDescription(selectedLanguage, "SubmitBox");
        }

        public static TextDescription GetSendButtonTextDescription(string selectedLanguage)
        {
            return GetTextDescription(selectedLanguage, "SendButton");
        }

        public static TextDescription GetBlacklistTextDescription(string selectedLanguage)
        {
            return GetTextDescription(selectedLanguage, "Blacklist");
        }

        /// <summary>
        /// Returns the configured Blacklist text for the current UI language. It returns
        /// fallbackMessage when nothing is loaded, when the language or entry is missing, or when
        /// its Text is empty or whitespace.
        /// </summary>
        public static string GetBlacklistMessage(string fallbackMessage)
        {
            string message = fallbackMessage;
            if (defaultButtonText != null)
            {
                TextDescription tdesc = GetBlacklistTextDescription(GetCurrentUILanguage());
                if (tdesc != null && !string.IsNullOrWhiteSpace(tdesc.Text))
                {
                    message = tdesc.Text;
                }
            }
            return message;
        }

        public static string GetCurrentUILanguage()
        {
            // A culture set on SOLRIVIKStrings wins; the thread's UI culture is used only when
            // that is null. The culture name, such as "de-DE", must match a Language name in the
            // file, ignoring case.
            CultureInfo current = SOLRIVIKStrings.Culture ?? System.Threading.Thread.CurrentThread.CurrentUICulture;
            if (current == null)
            {
                return string.Empty;
            }
            return current.Name;
        }

        private static TextDescription GetTextDescription(string selectedLanguage, string name)
        {
            TextDescription description = null;

            // Any level can be missing, so the chain is checked step by step, and GetLanguage can
            // run up to three times per call.
            if (defaultButtonText != null && defaultButtonText.GetLanguage(selectedLanguage) != null && defaultButtonText.GetLanguage(selectedLanguage).GetButtonText(name) != null)
            {
                description = defaultButtonText.GetLanguage(selectedLanguage).GetButtonText(name);
            }

            return description;
        }
        public static DefaultButtonText LoadButtonText()
        {
            DefaultButtonText result = null;
            try
            {
                string userConfigDir = ConfigurationHelper.GetUserConfigDirectory();
                if (Directory.Exists(userConfigDir))
                {
                    // Only the top directory is searched. The first match in enumeration order
                    // wins and any later matching files are ignored.
                    foreach (string file in Directory.EnumerateFiles(userConfigDir))
                    {
                        if (!string.IsNullOrWhiteSpace(file) && file.ToLower(CultureInfo.InvariantCulture).Contains(BUTTON_TEXT_CONFIG_NAME))
                        {
                            result = LoadButtonTextFromFile(file);
                            break;
                        }
                    }
                }
            }
            catch (Exception logException)
            {
                DefaultButtonTextProvider.log.Error("Error loading configuration file", logException);
            }

            return result;
        }
        public static DefaultButtonText LoadButtonTextFromFile(string filePath)
        {
            DefaultButtonText result = null;
            // The same substring rule applies here: a path without defaultbuttontext.xml in it
            // returns null even if the file exists.
            if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath) && (filePath.ToLower(CultureInfo.InvariantCulture).Contains(BUTTON_TEXT_CONFIG_NAME)))
            {
                try
                {
                    DefaultButtonTextProvider.log.Debug("Found ButtonText configuration at: " + filePath);
                    // XmlSerializer relies on DefaultButtonText's public parameterless constructor
                    // and expects a root element named after the class.
                    XmlSerializer mySerializer = new XmlSerializer(typeof(DefaultButtonText));
                    StreamReader myStream = new StreamReader(filePath);
                    result = (DefaultButtonText)mySerializer.Deserialize(myStream);
                    myStream.Close();
                    // Unsupported languages are only reported. They stay in the returned list and
                    // can still be looked up.
                    if (result != null && result.Languages != null && result.Languages.Count > 0)
                    {
                        foreach (Language lang in result.Languages)
                        {
                            if (!string.IsNullOrWhiteSpace(lang.Name) && FenteVik.Utils.OutlookUtils.IsLanguageSupported(lang.Name))
                            {
                                log.Debug("Found ButtonText configuration for language: " + lang.Name);
                            }
                            else
                            {
                                log.Error("Found ButtonText configuration for language " + lang.Name + " but it is not currently supported by UI.");
                            }
                        }
                    }
                }
                catch (Exception logException)
                {
                    // Deserialization errors such as malformed XML end up here: they are logged
                    // and result stays null.
                    DefaultButtonTextProvider.log.Error("Error loading configuration file", logException);
                }
            }
            return result;
        }
    }

    [Serializable]
    public class DefaultButtonText
    {
        public List<Language> Languages { get; set; }

        public DefaultButtonText()
        {
            // Starts as an empty list; GetLanguage still checks for null because the setter can
            // assign null.
            Languages = new List<Language>();
        }

        public Language GetLanguage(string languageName)
        {
            Language language = null;
            if (Languages != null)
            {
                // Find returns the first match, so if a language name appears twice the earlier
                // entry wins.
                language = Languages.Find(s => string.Equals(s.Name, languageName, StringComparison.InvariantCultureIgnoreCase));
            }
            return language;
        }
    }

    [Serializable]
    public class TextDescription
    {
        /// <summary>
        /// Serialized as an XML attribute, while Text and Description become child elements.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Needed by XmlSerializer to create instances while deserializing.
        /// </summary>
        public TextDescription()
        {
        }
        public TextDescription(string name, string text, string description)
        {
            Name = name;
            Text = text;
            Description = description;
        }
    }
}
