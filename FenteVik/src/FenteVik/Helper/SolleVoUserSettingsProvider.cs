using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace FenteVik.Helper
{
    /// <summary>
    /// Class that allows to read and write configurations from the user configuration file. This configuration file is stored in a separate place than the application configuration file and can be always edited.
    /// </summary>
    public class SolleVoUserSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// Mutex object used in order to avoid file collisions when reading or writing the user configurations file.
        /// </summary>
        private static object configFileLock = new object();

        /// <summary>
        /// Application version.
        /// </summary>
        private static string appVersion = "";

        /// <summary>
        /// Defines the logger object.
        /// </summary>
        private static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Initializes a new instance of the <see cref="SolleVoUserSettingsProvider"/> class.
        /// </summary>
        public SolleVoUserSettingsProvider()
        {
        }

        /// <summary>
        /// Initializes the <c>SOLRIVIKUserSettingsProvider</c> instance. Sets the application name so the created configuration files (user settings file and application settings file) are generated inside a folder with the app name. Initializes the application version.
        /// </summary>
        /// <param name="name">The name of the application using the <c>SettingsProvider</c>.</param>
        /// <param name="config">A collection of name/value pairs representing the provider-specific attributes specified in the configuration for this provider.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // The name argument is ignored. The provider always registers under the executing
            // assembly's name, which is also what ApplicationName returns.
            base.Initialize(ApplicationName, config);

            // appVersion is static. It is read once per process, and later Initialize calls on any
            // instance keep that first value.
            if (string.IsNullOrWhiteSpace(appVersion))
            {
                appVersion = ApplicationUtils.GetAssemblyFileVersion();
            }
        }



        #region properties
        /// <summary>
        /// Gets or sets the name of the currently running application. 
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                // Recomputed from the executing assembly on every read. The setter below discards
                // assignments, so this value cannot be overridden from configuration.
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
            set
            {
                // empty      
            }
        }
        #endregion


        #region methods

        /// <summary>
        /// Gets the property values that correspond to the given <c>SettingsContext</c> from the user configuration file.
        /// </summary>
        /// <param name="context">A <c>SettingsContext</c> class.</param>
        /// <param name="collection">A <c>SettingsPropertyCollection</c> class that contains all the user settings.</param>
        /// <returns>The user settings along with their value.</returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            // Defaults are built before the file is touched. A missing file, a missing settings
            // section or a read error still leaves every requested setting with a value.
            var userConfigFilePath = ConfigurationHelper.GetUserConfigPath();
            // This runs outside the try block. Two settings with the same name make the SortedList
            // throw, and that exception reaches the caller instead of being logged.
            SettingsPropertyValueCollection valueCollection = CreateDefaultPropertyCollection(collection);

            try
            {
                // The lock is static, so all instances in this process take turns on the file. It
                // does nothing against other processes writing the same file.
                lock (configFileLock)
                {
                    // We take the user configurations file only if it exists.
                    if (!string.IsNullOrWhiteSpace(userConfigFilePath) && File.Exists(userConfigFilePath))
                    {
                        XmlDocument configXmlDoc = new XmlDocument();
                        configXmlDoc.Load(userConfigFilePath);
                        // Only the first element with this tag is used. The tag must match the one
                        // written by CreateEmptyUserConfigFile.
                        XmlNode settingsXML = configXmlDoc.GetElementsByTagName("FenteVik.Properties.Settings")[0];

                        // Updates the value of the settings.                        
                        if (settingsXML != null)
                        {
                            foreach (SettingsPropertyValue settingValue in valueCollection)
                            {
                                // The value of AppVersion is obtained from the assembly file version, not from the user.config
                                if (settingValue.Name == "AppVersion")
                                {
                                    // AppVersion is overridden only when the file and its section
                                    // exist. Otherwise it keeps its declared default.
                                    settingValue.PropertyValue = appVersion;
                                    continue;
                                }

                                // Settings with no matching node in the file keep the default
                                // assigned at the top.
                                GetSettingValue(settingsXML, settingValue);
                            }
                        }
                    }                    
                }                
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. Settings filled before the failure keep their
                // file values, and the rest stay at defaults.
                log.Error("Error Getting Property Values", e);
            }

            return valueCollection;
        }

        /// <summary>
        /// Updates the user configuration file with the values of the settings given in the <paramref name="collection"/>.
        /// </summary>
        /// <param name="context">A <c>SettingsContext</c> object.</param>
        /// <param name="collection"> A collection of <c>SettingsPropertyValue</c> objects that contains the name, serialization options and user's data.</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var userConfigFilePath = ConfigurationHelper.GetUserConfigPath();
            try
            {
                // Takes the configurations file.
                lock (configFileLock)
                {
                    // A missing file is first created with an empty section, so the Load below has
                    // a document to parse.
                    if (!File.Exists(userConfigFilePath))
                    {
                        CreateEmptyUserConfigFile(userConfigFilePath);
                    }

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(userConfigFilePath);

                    // We get the node where the user settings are defined.
                    XmlNode settingsXML = xmlDoc.GetElementsByTagName("FenteVik.Properties.Settings")[0];
                    // If the file exists but has no settings section, nothing is added and the
                    // document is saved back as it was read.
                    if (settingsXML != null)
                    {
                        // RemoveAll also drops the section's attributes. Afterwards the file holds
                        // exactly the settings in collection, so any setting not passed in is
                        // removed from the file.
                        settingsXML.RemoveAll();

                        // Each setting is updated with a new value.
                        foreach (SettingsPropertyValue val in collection)
                        {
                            settingsXML.AppendChild(CreateSettingNode(xmlDoc, val));

                        }
                    }

                    // The whole file is rewritten while the lock is still held, so a concurrent
                    // read in this process never sees a partly written state.
                    xmlDoc.Save(userConfigFilePath);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown. The caller gets no sign that the file may
                // be unchanged.
                log.Error("Error Getting Property Values", e);
            }
        }

        /// <summary>
        /// Extracts the value of the setting given in <paramref name="settingValue"/> from the XML node <paramref name="settingsXML"/>.
        /// </summary>
        /// <param name="settingsXML">XML node that corresponds to the settings section.</param> 
        /// <param name="settingValue">The setting for which the value is going to be extracted.</param>
        private void GetSettingValue(XmlNode settingsXML, SettingsPropertyValue settingValue)
        {
            // Names are matched case-insensitively and the first match wins. A later duplicate
            // entry is never read, even if the first one has no value.
            if (settingsXML != null && settingsXML.HasChildNodes && settingValue != null)
            {
                // Find the setting corresponding with the given object.
                foreach (XmlNode currentNode in settingsXML.ChildNodes)
                {
                    if (currentNode == null)
                        continue;

                    // Takes the attribute that contains the name of the property.
                    XmlAttribute nameAtt = currentNode.Attributes["name"];

                    if (nameAtt != null && nameAtt.Value != null && nameAtt.Value.Equals(settingValue.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A Setting element with no child, which is how a null value is written,
                        // leaves the default in place.
                        if (currentNode.FirstChild == null)
                            break;

                        // Get the node that corresponds to the given setting.
                        XmlNode settingNode = currentNode.FirstChild;

                        //Check setting type
                        if (settingValue.Property.PropertyType != typeof(StringCollection))
                        {
                            // The value is parsed with Convert.ChangeType using the current
                            // culture, mirroring the ToString used when writing. The property type
                            // must be convertible from a string; otherwise the exception ends the
                            // whole read in GetPropertyValues.
                            settingValue.PropertyValue = Convert.ChangeType(settingNode.InnerText, settingValue.Property.PropertyType);
                        }
                        else
                        {
                            //List of strings are serialized. 
                            if (String.IsNullOrWhiteSpace(settingNode.InnerXml))
                                break;

                            // Blank inner XML is skipped above, so an empty value node keeps the
                            // default instead of failing to deserialize.
                            XmlSerializer serializer = new XmlSerializer(typeof(StringCollection));

                            using (StringReader reader = new StringReader(settingNode.InnerXml))
                            {
                                // Reads the serialized StringCollection element that
                                // CreateSettingNode placed inside the value node.
                                settingValue.PropertyValue = serializer.Deserialize(reader);
                            }
                        }

                        // Stops after the first node whose name matches.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Generates an XML node that contains the setting name, its serialization mode and the value given in the setting value.
        /// </summary>
        /// <param name="xmlDoc">XML document where the node is going to be updated.</param>
        /// <param name="settingValue">The user setting and its value.</param>
        /// <returns>An XmlNode that contains the setting name, serialization mode and value.</returns>
        private XmlNode CreateSettingNode(XmlDocument xmlDoc, SettingsPropertyValue settingValue)
        {
            // Stays null when either argument is null.
            XmlNode xmlNode = null;

            if (xmlDoc != null && settingValue != null)
            {
                // Define a node for the current SOLRIVIKUserSetting.
                xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Setting", "");

                // Generates the name attribute.
                XmlAttribute nameAtt = xmlDoc.CreateAttribute("name");
                nameAtt.Value = settingValue.Name;
                xmlNode.Attributes.Append(nameAtt);

                // Generates the serialization mode attribute.
                XmlAttribute attribute = xmlDoc.CreateAttribute("serializeAs");
                // serializeAs is written to keep the usual user.config shape. GetSettingValue
                // never reads it.
                attribute.Value = settingValue.Property.SerializeAs.ToString();
                xmlNode.Attributes.Append(attribute);

                // Generates the property value node.
                if (settingValue.PropertyValue != null)
                {
                    // A null PropertyValue produces a Setting element with no value child. On
                    // read, that maps back to the default.
                    XmlNode valueNode = xmlDoc.CreateNode(XmlNodeType.Element, "value", "");
                    // Non-collection values are stored as ToString text in the current culture.
                    // That text must parse back through Convert.ChangeType when read.
                    if (settingValue.Property.PropertyType != typeof(StringCollection))
                    {
                        // Converts the whole thing to an XML string. 
                        valueNode.InnerText = settingValue.PropertyValue.ToString();
                    }
                    else
                    {
                        //List of strings are serialized.
                        if (!String.IsNullOrWhiteSpace(settingValue.PropertyValue.ToString()))
                        {
                            // The declaration is omitted because this text becomes InnerXml of an
                            // element, where an XML declaration is not allowed.
                            XmlWriterSettings settings = new XmlWriterSettings()
                            {
                                OmitXmlDeclaration = true
                            };
                            XmlSerializer serializer = new XmlSerializer(typeof(StringCollection));

                            using (StringWriter sw = new StringWriter())
                            {
                                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                                {
                                    serializer.Serialize(writer, settingValue.PropertyValue);
                                    valueNode.InnerXml = sw.ToString();
                                }
                            }
                        }
                    }

                    xmlNode.AppendChild(valueNode);
                }
            }

            return xmlNode;
        }

        /// <summary>
        /// Generates an empty user configuration file with an empty settings section.
        /// </summary>
        /// <param name="userConfigfilePath">Path of the user config file to be generated.</param>
        private void CreateEmptyUserConfigFile(string userConfigfilePath)
        {
            // Creates the user configurations file.
            using (StreamWriter writer = new StreamWriter(File.Create(userConfigfilePath), System.Text.Encoding.UTF8))
            {
                // File.Create truncates an existing file, but this method is only reached when the
                // file does not exist.
                writer.WriteLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
                writer.WriteLine("<configuration>");
                writer.WriteLine("   <userSettings>");
                // Must equal the tag looked up in GetPropertyValues and SetPropertyValues, or the
                // section is never found.
                var settingsTypeName = "FenteVik.Properties.Settings";
                writer.WriteLine("       <" + settingsTypeName + ">");
                writer.WriteLine("       </" + settingsTypeName + ">");
                writer.WriteLine("   </userSettings>");
                writer.WriteLine("</configuration>");
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Creates a collection with a default value for each of the given settings, ordered by setting name.
        /// </summary>
        /// <param name="collection">Collection of all the settings.</param>
        /// <returns>A collection of SettingsPropertyValue with the default values for those settings.</returns>
        private SettingsPropertyValueCollection CreateDefaultPropertyCollection(SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection valueCollection = new SettingsPropertyValueCollection();
            // SortedList keeps values ordered by name with the default string comparer. Add throws
            // on a duplicate name.
            var settingsDictionary = new SortedList<string, SettingsPropertyValue>(); ;          

            // A null or empty collection yields an empty value collection.
            if (collection != null && collection.Count > 0)
            {
                foreach (SettingsProperty setting in collection)
                {                     
                    settingsDictionary.Add(setting.Name, new SettingsPropertyValue(setting));                    
                }

                foreach (SettingsPropertyValue val in settingsDictionary.Values)
                {
                    valueCollection.Add(val);                    
                }
            }

            return valueCollection;
        }
        #endregion
    }
}
