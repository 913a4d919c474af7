/*
 * Reads the installed .NET Framework 4.5+ release number from the 32-bit view of HKLM and turns it
 * into a label or a Version by walking a ladder of minimum release values from highest to lowest.
 * It also finds and removes "ghost" type-library version keys in HKEY_CLASSES_ROOT. For each of
 * two COM interface keys it reads the TypeLib id and registered version from
 * Interface\{guid}\TypeLib. It then lists the subkeys of TypeLib\{id} that do not match that
 * version and keeps only the empty ones. Those are deleted under an asserted registry permission.
 * The only shared state is a static known-version table, filled on the first ghost check, and
 * outcomes are reported through the log.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using FenteVik.Logging;
using System.Security.Permissions;
using System.Diagnostics;
using System.Security;
using System.Security.Principal;

namespace FenteVik.Utils
{
    public static class RegistryUtils
    {
        //https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
        public static readonly int DOTNET_RELEASE_VERSION_480 = 528040;
        /// <summary>
        /// Each constant is the lowest Release value counted as that version, and the values rise
        /// from the 450 constant to the 480 one. The ladder methods below therefore test them from
        /// highest to lowest, so the first match is the newest version met.
        /// </summary>
        public static readonly int DOTNET_RELEASE_VERSION_472 = 461808;
        public static readonly int DOTNET_RELEASE_VERSION_471 = 461308;
        public static readonly int DOTNET_RELEASE_VERSION_470 = 460798;
        public static readonly int DOTNET_RELEASE_VERSION_462 = 394802;
        public static readonly int DOTNET_RELEASE_VERSION_461 = 394254;
        public static readonly int DOTNET_RELEASE_VERSION_460 = 393295;
        public static readonly int DOTNET_RELEASE_VERSION_452 = 379893;
        public static readonly int DOTNET_RELEASE_VERSION_451 = 378675;
        public static readonly int DOTNET_RELEASE_VERSION_450 = 378389;

        // Logger
        private static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // .Net versions info
        private static readonly string netVersionKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\";

        // COM Interface keys to check
        private static readonly string outlookInstalledVersionKey = "\\Interface\\{00063001-0000-0000-C000-000000000046}\\TypeLib";
        /// <summary>
        /// Both interface paths are relative to HKEY_CLASSES_ROOT. The default value of each
        /// TypeLib key names the type-library id that the ghost search looks under.
        /// </summary>
        private static readonly string iRibbonUIVersionKey = "\\Interface\\{000C03A7-0000-0000-C000-000000000046}\\TypeLib";
        /// <summary>
        /// {0} takes the type-library id read from an interface key. FindGhostsVersionKeys appends
        /// "\" plus a version name to reach one version subkey.
        /// </summary>
        private static readonly string registeredVersionsPath = "\\TypeLib\\{0}";
        /// <summary>
        /// Maps version names to display names. Its keys are the only names FindGhostsVersionKeys
        /// may treat as ghosts when this table is passed in, which is done for the first interface
        /// only.
        /// </summary>
        private static readonly Dictionary<string, string> knownOutlookVersions = new Dictionary<string, string>();
        /// <summary>
        /// Pairs a type-library id with the version strings registered for it on one interface key.
        /// The ghost search treats these versions as live and never deletes them.
        /// </summary>
        private class InstalledVersions
        {
            public string id;
            public List<string> versions;
            public InstalledVersions(string id)
            {
                this.id = id;
                this.versions = new List<string>();
            }
        }

        /// <summary>
        /// Returns the integer "Release" value under the NDP v4 Full key, or -1 when the key or the
        /// value is missing. Nothing is caught here, so a registry error or a non-integer value
        /// throws to the caller; the string and Version wrappers below both catch it.
        /// </summary>
        public static int Get45PlusVersionReleaseNumberFromRegistry()
        {
            int result = -1;
            // Opens the registry key for the .NET Framework entry.
            //https://stackoverflow.com/questions/1394242/how-to-know-if-i-can-target-wow6432node-using-regedit-exe
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(netVersionKey))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    result = (int)ndpKey.GetValue("Release");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a one-line description for logging. Any exception while reading is replaced by a
        /// fixed message instead of propagating.
        /// </summary>
        public static string Get45PlusVersionStringFromRegistry()
        {
            string result = ".NET Framework Version 4.5 or later is not detected";
            try
            {
                // Opens the registry key for the .NET Framework entry.
                //https://stackoverflow.com/questions/1394242/how-to-know-if-i-can-target-wow6432node-using-regedit-exe
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(netVersionKey))
                {
                    // The release number comes from the shared helper, which opens the key again
                    // on its own; -1 means no 4.5+ entry was found.
                    int release = Get45PlusVersionReleaseNumberFromRegistry();
                    if (release > -1)
                    {
                        // For example, Release 461310 is below 528040 and 461808 but at least
                        // 461308. It therefore yields "NET Framework Version 4.7.1 Release No:
                        // 461310".
                        result = "NET Framework Version " + Get45PlusVersionString(release) + " Release No: " + release;
                        log.Debug(result);
                    }
                    else
                    {
                        log.Debug(result);
                    }
                }
            }
            catch(Exception e)
            {
                result = "Unable to Access Registry to get .Net Version";
                log.Error(result, e);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as the string variant, but returns a Version. It returns null when nothing
        /// is found or the read fails, so callers must check for null.
        /// </summary>
        public static Version Get45PlusVersionFromRegistry()
        {
            Version result = null;
            try
            {
                // Opens the registry key for the .NET Framework entry.
                //https://stackoverflow.com/questions/1394242/how-to-know-if-i-can-target-wow6432node-using-regedit-exe
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(netVersionKey))
                {
                    int release = Get45PlusVersionReleaseNumberFromRegistry();
                    if (release > -1)
                    {
                        result = Get45PlusVersion(release);
                        log.Debug(result.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to Access Registry to get .Net Version", e);
            }
            return result;
        }

        /// <summary>
        /// Returns the label of the highest threshold the release meets. For example, 394300 fails
        /// every check down to 394802 but meets 394254, giving "4.6.1". Values below the 450
        /// constant fall through to the "not detected" text.
        /// </summary>
        private static string Get45PlusVersionString(int releaseKey)
        {
            if (releaseKey >= DOTNET_RELEASE_VERSION_480)
            {
                return "4.8.0 or later";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_472)
            {
                return "4.7.2";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_471)
            {
                return "4.7.1";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_470)
            {
                return "4.7.0";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_462)
            {
                return "4.6.2";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_461)
            {
                return "4.6.1";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_460)
            {
                return "4.6";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_452)
            {
                return "4.5.2";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_451)
            {
                return "4.5.1";
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_450)
            {
                return "4.5";
            }
            return "No 4.5 or later version detected";
        }


        /// <summary>
        /// Same ladder as Get45PlusVersionString, returning Version objects. 4.8, 4.7, 4.6 and 4.5
        /// are built from two parts, so their Build property is -1. Releases below the 450
        /// threshold give null.
        /// </summary>
        private static Version Get45PlusVersion(int releaseKey)
        {
            if (releaseKey >= DOTNET_RELEASE_VERSION_480)
            {
                return new Version(4,8);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_472)
            {
                return new Version(4, 7, 2);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_471)
            {
                return new Version(4, 7, 1);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_470)
            {
                return new Version(4, 7);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_462)
            {
                return new Version(4, 6, 2);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_461)
            {
                return new Version(4, 6, 1);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_460)
            {
                return new Version(4, 6);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_452)
            {
                return new Version(4, 5,2);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_451)
            {
                return new Version(4, 5,1);
            }
            if (releaseKey >= DOTNET_RELEASE_VERSION_450)
            {
                return new Version(4, 5);
            }
            return null;
        }

        public static bool CheckRegistryForGhostVersions(bool fixErrorsFound = true)
        {
            // Never reassigned, so the method returns true whether or not ghosts were found or
            // deleted; the log is the only record of the outcome.
            bool result = true;

            // First we need to make sure our known versions list is initialized
            if (knownOutlookVersions.Count == 0)
            {
                // intialize
                InitializeKnownOutlookVersions();
            }

            // Will process the 2 interfaces in the registry:
            // 1. \Interface\{00063001-0000-0000-C000-000000000046}
            // 2. \Interface\{000C03A7-0000-0000-C000-000000000046}
            //
            // We will check for those ghost keys related to Outlook 2010 and 2007

            log.Info("Checking Registry for ghost versions...");            
            // Null when the interface key is missing, has no default value, or reading it throws.
            // A non-null result can still have an empty versions list.
            InstalledVersions outlook = GetInterfaceVersionsInstalled(outlookInstalledVersionKey);
            if (outlook != null && outlook.versions != null && outlook.versions.Count > 0)
            {
                // proceed if outlook 2010 is installed
                if (outlook.versions.Contains("9.4"))
                {
                    // do the repair work
                    // Fix Interface {00063001-0000-0000-C000-000000000046}
                    List<string> ghosts = FindGhostsVersionKeys(outlook, knownOutlookVersions);
                    if (ghosts != null && ghosts.Count > 0)
                    {
                        // Ghost keys are deleted as soon as they are found. The count is 0 if the
                        // TypeLib key cannot be opened for writing or a SecurityException occurs
                        // before the first delete.
                        int deleted = DeleteGhostKeys(outlook.id, ghosts);
                        log.Info("Fix run Completed.");
                        if (deleted > 0)
                        {
                            log.Info("Successfully Deleted " + deleted + " Ghost Outlook keys");
                        }
                        else
                        {
                            log.Info("No Ghost Outlook keys Deleted");
                        }
                    }
                    else
                    {
                        log.Info("No ghost Outlook keys found, registry is healthy.");
                    }

                    //Fix Interface {000C03A7-0000-0000-C000-000000000046}
                    InstalledVersions ribbon = GetInterfaceVersionsInstalled(iRibbonUIVersionKey);
                    // The second interface is checked only after the first interface reported
                    // version "9.4".
                    if (ribbon != null && ribbon.versions != null && ribbon.versions.Count > 0)
                    {
                        // No known-version table is passed here. Any empty TypeLib subkey whose
                        // name differs from this interface's registered version therefore counts
                        // as a ghost, whatever its name.
                        ghosts = FindGhostsVersionKeys(ribbon);
                        if (ghosts != null && ghosts.Count > 0)
                        {
                            int deleted = DeleteGhostKeys(ribbon.id, ghosts);
                            log.Info("Fix run Completed.");
                            if (deleted > 0)
                            {
                                log.Info("Successfully Deleted " + deleted + " Ghost IRibbonUI keys");
                            }
                            else
                            {
                                log.Info("No Ghost IRibbonUI keys Deleted");
                            }
                        }
                        else
                        {
                            log.Info("No ghost IRibbonUI keys found, registry is healthy.");
                        }
                    }

                }
                else
                {
                    log.Info("Outlook 2010 is not installed. No fix necessary.");
                }
            }
            else
            {
                // Reached when the first interface key, its default value or its "version" value
                // could not be read.
                log.Info("Unable to establish Outlook Version.");
            }

            return result;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must run only while the table is
        /// empty. The Count check in CheckRegistryForGhostVersions ensures that before the call.
        /// </summary>
        private static void InitializeKnownOutlookVersions()
        {
            knownOutlookVersions.Add("9.3", "Outlook 2007");
            knownOutlookVersions.Add("9.4", "Outlook 2010");
            knownOutlookVersions.Add("9.5", "Outlook 2013");
            knownOutlookVersions.Add("9.6", "Outlook 2016");
        }

        /// <summary>
        /// The interface key's default value becomes the id, and the data of a value named
        /// "version" goes into versions. The result is null when the key is missing, the id is
        /// blank, or any read throws.
        /// </summary>
        private static InstalledVersions GetInterfaceVersionsInstalled(string installedVersionKey)
        {
            InstalledVersions result = null;
            try
            {
                // Check for "Outlook 2010" install version 
                string installedId = string.Empty;
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(installedVersionKey);
                if(key != null)
                {
                    // The empty name reads the key's default value. If that value is absent,
                    // GetValue returns null and ToString throws, which the catch below turns into
                    // a null result.
                    installedId = key.GetValue("").ToString();
                }
                if (!string.IsNullOrWhiteSpace(installedId) && key != null)
                {
                    result = new InstalledVersions(installedId);

                    //Get all the available versions                                       
                    string[] subValueNames = key.GetValueNames();
                    if (subValueNames != null && subValueNames.Length > 0)
                    {
                        foreach (string subValue in subValueNames)
                        {
                            // Only a value named "version", in any letter case, is collected; the
                            // key's other values are ignored.
                            if (!string.IsNullOrWhiteSpace(subValue) && subValue.ToLower().Equals("version"))
                            {
                                string version = key.GetValue(subValue).ToString();
                                if (!string.IsNullOrWhiteSpace(version))
                                {
                                    result.versions.Add(version);
                                    log.Debug("Found Version " + version);
                                }
                            }
                        }
                    }

                }
                else
                {
                    log.Debug("No versions keys found!");
                }
            }catch (Exception e)
            {
                log.Error("Error getting registry key value for: " + installedVersionKey, e);
            }
            return result;
        }

        /// <summary>
        /// A subkey of TypeLib\{id} becomes a ghost when its name is not a registered version and,
        /// if a table is given, is one of the table's keys. With deleteEmptyVersionKeysOnly it must
        /// also be empty. For example, with registered ["9.4"] and subkeys 9.3, 9.4 and 9.5, 9.4 is
        /// skipped. If 9.3 is empty and 9.5 holds subkeys, the result is ["9.3"].
        /// </summary>
        private static List<string> FindGhostsVersionKeys(InstalledVersions installedVersions, Dictionary<string, string> knownVersions = null, bool deleteEmptyVersionKeysOnly = true)
        {
            List<string> result = new List<string>();
            try
            {
                // look in ClassesRoot for Versions under TypeLib
                RegistryKey versionKeys = Registry.ClassesRoot.OpenSubKey(string.Format(registeredVersionsPath, installedVersions.id), false);
                if (versionKeys != null)
                {
                    string[] subKeyNames = versionKeys.GetSubKeyNames();
                    if (subKeyNames != null && subKeyNames.Length > 0)
                    {
                        foreach (string keyName in subKeyNames)
                        {
                            // found a ghost version?
                            if (!installedVersions.versions.Contains(keyName))
                            {
                                bool isGhost = false;
                                // if not in our knownlist consider it a ghost
                                if (knownVersions == null)
                                {
                                    // Version are unknown so any version that is defined under our typelib
                                    // id and not exisiting in our install keys must be a ghost value
                                    isGhost = true;
                                }
                                else
                                {
                                    // With a table, unregistered names missing from it are left
                                    // alone. An unlisted "9.7" is never a ghost for the first
                                    // interface.
                                    if (knownVersions.ContainsKey(keyName))
                                    {
                                        // if it's a known version, consider it a ghost
                                        isGhost = true;
                                    }
                                }

                                // A candidate is dropped when its subkey holds any value or
                                // subkey. If the subkey cannot be opened, the candidate is kept.
                                if (isGhost && deleteEmptyVersionKeysOnly)
                                {
                                    // further validation will be required to validate if the key is really a ghost key
                                    RegistryKey subVersionKey = Registry.ClassesRoot.OpenSubKey(string.Format(registeredVersionsPath, installedVersions.id) + "\\" + keyName, false);
                                    if (subVersionKey != null)
                                    {
                                        // all ghost version keys will be empty -  no values and no sub keys under
                                        if (subVersionKey.ValueCount > 0 || subVersionKey.SubKeyCount > 0)
                                        {
                                            // if key has any subkeys or values consider it not a ghost
                                            isGhost = false;
                                        }
                                    }
                                }

                                // add to list of keys to remove
                                if (isGhost)
                                {
                                    log.Debug("Found Ghost version key: " + keyName);
                                    result.Add(keyName);
                                }
                            }
                        }
                    }
                }
                else
                {
                    log.Debug("No versions keys found!");
                }
            }
            catch (SecurityException e)
            {
                // Only SecurityException is caught. Other exceptions leave this method, and
                // CheckRegistryForGhostVersions does not catch them either.
                log.Error("Error Looking for Ghost version keys: " + e.Message, e);
            }

            return result;
        }

        /// <summary>
        /// Returns how many of the named subkeys under TypeLib\{parentId} were deleted; a null or
        /// empty list returns 0 without touching the registry.
        /// </summary>
        private static int DeleteGhostKeys(string parentId, List<string> keysToDelete)
        {
            int deleted = 0;
            try
            {
                if (keysToDelete != null && keysToDelete.Count > 0)
                {
                    // this is required since the Registry will throw security while trying to open the key with write to allow deleting.
                    RegistryPermission writePermission = new RegistryPermission(PermissionState.Unrestricted);
                    // try/finall block needed or will result in a fatal execption error
                    try
                    {
                        // Assert only affects .NET code-access-security checks and cannot grant
                        // operating-system rights. Opening the key for writing can still fail
                        // without administrator rights, which the outer catch logs.
                        writePermission.Assert();
                        // Opens a writable version of the specified registry key   
                        RegistryKey Key = Registry.ClassesRoot.OpenSubKey(string.Format(registeredVersionsPath, parentId), true);
                        // When the writable key cannot be opened, nothing is deleted and 0 is
                        // returned.
                        if (Key != null)
                        {
                            foreach (string key in keysToDelete)
                            {
                                log.Debug("Deleting Ghost version key: " + key);
                                Key.DeleteSubKey(key);
                                // The counter is incremented only after DeleteSubKey returns. If a
                                // SecurityException stops the loop, the number removed so far is
                                // returned.
                                deleted++;
                            }
                        }
                    }
                    finally
                    {
                        //You must call RegistryPermission.RevertAssert to restore this permission to its state before the method was called.
                        CodeAccessPermission.RevertAssert();
                    }
                }                
            }
            catch (SecurityException e)
            {
                log.Error("Error Deleting Ghost version keys. Did you start this fix with administrator rights? " + e.Message, e);
            }

            return deleted;
        }
    }
}
