/*
 * Builds paths to per-user settings files inside a fixed folder under the roaming application data
 * folder, and creates that folder on every call if it is missing. The two file paths are the
 * directory string plus a bare file name, which works only because that directory string ends in a
 * backslash.
 */
using FenteVik.Helper;
using FenteVik.Logging;
using System;
using System.IO;

namespace FenteVik
{
    public static class ConfigurationHelper
    {
        private static string USER_CONFIG = "user.config";
        private static string DEVICE_ID_CONFIG = "device.id";

        public static string GetUserConfigPath()
        {
            return GetUserConfigDirectory() + USER_CONFIG;
        }

        public static string GetDeviceIdConfigPath()
        {
            return GetUserConfigDirectory() + DEVICE_ID_CONFIG;
        }

        public static string GetUserConfigDirectory()
        {
            // The trailing backslash lets GetUserConfigPath and GetDeviceIdConfigPath append a
            // file name directly.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + "SOLRIVIK" + @"\" + "Outlook Add-In" + @"\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public static string GetSamlWebCacheDirectory() {
            // Unlike GetUserConfigDirectory, this path has no trailing backslash, so a caller must
            // add a separator before appending a file name.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + "SOLRIVIK" + @"\" + "Outlook Add-In" + @"\" + "SamlWebCache";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

    }
}
