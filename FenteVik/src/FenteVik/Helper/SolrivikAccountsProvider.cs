/*
 * Keeps one process-wide SolrivikAccounts instance, loaded lazily from an XML file in the user
 * config directory and written back with XmlSerializer. Loading tries three sources in order. It
 * first looks for an existing accounts file, then for credentials migrated from the older
 * application settings, and finally creates a new file holding a single fresh account. Failures
 * are logged and leave the result null, and while the cached value is null every access to
 * SolrivikAccounts retries the whole load. Save writes the cached instance to the fixed path
 * inside the config directory.
 */
using FenteVik.Models;
using NLog;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace FenteVik.Helper
{
    /// <summary>
    /// Class to assist in providing of Solrivik Accounts credentials.
    /// </summary>
    public static class SolrivikAccountsProvider
    {
        /// <summary>
        /// configuration file name
        /// </summary>
        private static string ACCOUNTS_CONFIG_NAME = "ftapiaccounts.xml";

        /// <summary>
        /// Logger  
        /// </summary> 
        internal static readonly Logger log = Logging.NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Solrivik Accounts credentials
        /// </summary> 
        private static SolrivikAccounts solrivikAccounts;
        public static SolrivikAccounts SolrivikAccounts
        {
            get
            {
                if (solrivikAccounts == null)
                {
                    InitializeSolrivikAccounts();
                }

                return solrivikAccounts;
            }
        }

        /// <summary>
        /// Initialize the Solrivik Accounts.
        /// call this function only once the startup of the application.
        /// </summary>
        public static bool InitializeSolrivikAccounts()
        {
            // Replaces any cached instance, discarding in-memory changes that were not saved.
            // Returns false when every load step failed.
            solrivikAccounts = LoadSolrivikAccounts();
            return solrivikAccounts != null;
        }

        /// <summary>
        /// Load Solrivik Accounts from the configuration file
        /// </summary>  
        /// <returns>SolrivikAccounts or null</returns>
        public static SolrivikAccounts LoadSolrivikAccounts()
        {
            SolrivikAccounts result = null;
            try
            {
                var userConfigDirectory = ConfigurationHelper.GetUserConfigDirectory();
                // GetUserConfigDirectory creates the directory itself, so this check normally
                // passes.
                if (Directory.Exists(userConfigDirectory))
                {
                    var allfiles = Directory.EnumerateFiles(userConfigDirectory);
                    foreach (var path in allfiles)
                    {
                        // This is a substring test on the lowercased full path. Any file whose
                        // name contains the config name, such as one with a prefix, can be picked,
                        // and the first one enumerated wins.
                        if (!string.IsNullOrWhiteSpace(path) && path.ToLower(CultureInfo.InvariantCulture).Contains(ACCOUNTS_CONFIG_NAME))
                        {
                            // If that file fails to load, result stays null and the loop still
                            // stops. The migration and new-file steps then run, and creating a new
                            // file truncates whatever is already at the standard path.
                            result = LoadSolrivikAccountsFromFile(path);
                            break;
                        }
                    }

                    // I - Look for credentials from a previous version

                    if (result == null && ApplicationSettings.Default.HasExistingLoginFromPreviousVersion())
                    {
                        result = UpgradeCredentialsFromPreviousVersion();
                    }

                    //  II - create a new empty file
                    if (result == null)
                    {
                        result = CreateNewSolrivikAccountsFile(GetSolrivikAccountsPath());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and null is returned, so the lazy getter tries again on
                // its next access.
                log.Error(ex, "Error loading accounts configuration file");
            }
            return result;
        }

        /// <summary>
        /// Save to the solrivikAccounts configuration file
        /// </summary>
        public static bool Save()
        {
            // Writes the cached instance. Returns false when nothing has been loaded yet or the
            // path could not be built.
            return Save(GetSolrivikAccountsPath(), solrivikAccounts);
        }

        /// <summary>
        /// Save the SolrivikAccountsto the configuration file
        /// </summary> 
        /// <returns>true or false if successful</returns> 
        public static bool Save(string filePath, SolrivikAccounts accounts)
        {
            var result = false;

            if (!string.IsNullOrWhiteSpace(filePath) && accounts != null)
            {
                try
                {
                    log.Debug("Get file path: " + filePath);
                    var serializer = new XmlSerializer(typeof(SolrivikAccounts));
                    // File.Create truncates any existing file before the new XML is written.
                    var fstream = File.Create(filePath);
                    log.Debug("Created file: " + filePath);
                    serializer.Serialize(fstream, accounts);
                    fstream.Close();
                    result = true;
                    log.Debug("Save of file: " + filePath + " completed");
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Error during Save of " + filePath);
                }
            }

            return result;
        }


        public static SolrivikAccounts CreateNewSolrivikAccountsFile(string filePath)
        {
            var result = new SolrivikAccounts();
            // The new set holds one account built with the constructor argument true.
            result.SolrivikUserAccounts.Add(new SolrivikUserAccount(true));
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                if (Save(filePath, result))
                {
                    // The object is reloaded from disk so the caller gets what deserialization
                    // produces. If the reload fails the result becomes null, whereas a failed save
                    // keeps the in-memory object.
                    result = LoadSolrivikAccountsFromFile(filePath);
                }
            }

            return result;
        }


        public static SolrivikAccounts LoadSolrivikAccountsFromFile(string filePath)
        {
            SolrivikAccounts result = null;

            if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
            {
                try
                {
                    // A path that does not contain the config name, compared in lowercase, is
                    // ignored and yields null.
                    if (filePath.ToLower(CultureInfo.InvariantCulture).Contains(ACCOUNTS_CONFIG_NAME))
                    {
                        log.Debug("Found Accounts configuration at: " + filePath);
                        var serializer = new XmlSerializer(typeof(SolrivikAccounts));
                        var reader = new StreamReader(filePath);
                        result = (SolrivikAccounts)serializer.Deserialize(reader);
                        reader.Close();

                        if (result != null && result.SolrivikUserAccounts != null && result.SolrivikUserAccounts.Count > 0)
                        {
                            foreach (var userAccount in result.SolrivikUserAccounts)
                            {
                                // The trace line records only whether a password and a key are
                                // present, never their values. Accounts without a server or user
                                // name are not logged.
                                if (!string.IsNullOrWhiteSpace(userAccount.Server) && !string.IsNullOrWhiteSpace(userAccount.UserName))
                                {
                                    log.Trace("Found User Account credentials for: " + userAccount.UserName + " has Password set: " + (!string.IsNullOrWhiteSpace(userAccount.Password)) + " has Key: " + (!string.IsNullOrWhiteSpace(userAccount.Key)) + " is Primary: " + (userAccount.IsPrimary));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Error loading accounts configuration file");
                }
            }
            return result;
        }


        private static SolrivikAccounts UpgradeCredentialsFromPreviousVersion()
        {
            SolrivikAccounts result = null;
            // Repeats the check the caller already made, so this method can also be called on its
            // own.
            if (ApplicationSettings.Default.HasExistingLoginFromPreviousVersion())
            {
                var userAccount = ApplicationSettings.Default.GetSolrivikUserAccountSettings();
                if (userAccount != null)
                {
                    result = new SolrivikAccounts();
                    // The list is already empty after construction, so the migrated account
                    // becomes the only entry and is made primary by AddUpdateSolrivikUserAccount.
                    result.SolrivikUserAccounts.Clear();
                    // If the migrated account lacks a server or user name (or an email, when it is
                    // SAML), nothing is added, and the empty set is still saved below.
                    result.AddUpdateSolrivikUserAccount(userAccount);

                    if (Save(GetSolrivikAccountsPath(), result))
                    {
                        // Patch level 2 is recorded only after the accounts file has been written.
                        ApplicationSettings.Default.ExecutePatchLevel(2);
                    }
                }
            }

            return result;
        }


        private static string GetSolrivikAccountsPath()
        {
            var result = string.Empty;
            try
            {
                var userConfigDirectory = ConfigurationHelper.GetUserConfigDirectory();
                if (!string.IsNullOrWhiteSpace(userConfigDirectory) && Directory.Exists(userConfigDirectory))
                {
                    // Adds a separator only when one is missing, so the path never has a doubled
                    // backslash.
                    if (!userConfigDirectory.EndsWith(@"\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        userConfigDirectory += @"\";
                    }
                    result = userConfigDirectory + ACCOUNTS_CONFIG_NAME;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error getting Solrivik Accounts file path!");
            }

            // Empty on failure. Save and CreateNewSolrivikAccountsFile treat a blank path as
            // nothing to write.
            return result;
        }
    }
}
