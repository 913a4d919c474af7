/*
 * Parses version strings into integer parts and compares them. ToVersionArray extracts the first
 * dotted number, IsVersionAboveMinimum and IsVersionLower compare the resulting arrays part by
 * part, and the feature checks fix the minimum major.minor each capability needs. The two mapping
 * methods turn a major number, plus the minor for the OS, into a display name, falling back to
 * "Unknown".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace FenteVik.Utils
{
    public static class VersionUtils
    {
        /// <summary>
        /// Returns true only when the version's major.minor is strictly greater than major.minor, e.g. "4.5.1"
        /// against 4,4 is true and "4.4.9" is false. A non-blank string with no dotted number also
        /// counts as supported. A null or blank string returns false.
        /// </summary>
        public static bool IsVersionAboveMinimum(string version, int major, int minor)
        {
            bool result = false;
            if (!string.IsNullOrWhiteSpace(version))
            {
                // An empty array here means no dotted number was found; that case is set to true
                // below, after the comparisons.
                var versionNumbers = ToVersionArray(version);
                if (versionNumbers.Length > 0 && versionNumbers[0] > major)
                    result = true;
                else if (versionNumbers.Length > 1 && (versionNumbers[0] == major && versionNumbers[1] > minor))
                    result = true;

                if (versionNumbers.Length == 0)
                    result = true;
            }

            return result;
        }

        public static int[] ToVersionArray(string version)
        {
            // Keeps only the first run of digits joined by dots, so "Version 4.5.1 beta" becomes
            // "4.5.1". A lone number such as "4" has no dot and gives an empty match, hence an
            // empty array. A null input throws, and a match running past 30 seconds throws a
            // timeout exception.
            version = Regex.Match(version, @"\d+(\.\d+)+", RegexOptions.None, new TimeSpan(0, 0, 30)).Value;
            char[] versionChars = version.ToCharArray();
            StringBuilder stringBuilder = new StringBuilder();
            List<string> versionNumbersAsString = new List<string>(3);
            // Splits on every non-digit character. After the regex, those characters are only
            // dots, so each run of digits becomes one part.
            for (int i=0;i< versionChars.Length; i++)
            {
                if (Char.IsDigit(versionChars[i]))
                {
                    stringBuilder.Append(versionChars[i]);
                }
                else
                {
                    if (stringBuilder.Length > 0)
                    {
                        versionNumbersAsString.Add(stringBuilder.ToString());
                        stringBuilder = new StringBuilder();
                    }
                }   
            }
            // The last part has no trailing dot to flush it, so it is added after the loop.
            if (stringBuilder.Length > 0)
                versionNumbersAsString.Add(stringBuilder.ToString());
            int[] versionNumbers = new int[versionNumbersAsString.Count];
            if (versionNumbersAsString.Count > 0)
            {
                for (int i = 0; i < versionNumbersAsString.Count; i++)
                {
                    int number = 0;
                    // A part too large for int fails TryParse and stays 0, so "99999999999.1"
                    // becomes [0, 1].
                    if(int.TryParse(versionNumbersAsString[i], out number))
                    {
                        versionNumbers[i] = number;
                    }
                }
            }
            return versionNumbers;
        }

        public static bool IsSubmitBoxSupported(string version)
        {
            // The submit box needs 4.5 or higher; the later checks need 4.6, 4.7 and 4.9 or higher
            // in the same way.
            return IsVersionAboveMinimum(version, 4, 4);
        }

        public static bool IsLatestMailSendApiSupported(string version)
        {
            return IsVersionAboveMinimum(version, 4, 5);
        }

        public static bool IsChangeSecuPassSupported(String version)
        {
            return IsVersionAboveMinimum(version, 4, 6);
        }

        public static bool IsAutoDownloadSupported(String version)
        {
            return IsVersionAboveMinimum(version, 4, 8);
        }

        /// <summary>
        /// Returns true when lowerVersion is strictly lower. If either string has no dotted number,
        /// the result is false rather than an exception.
        /// </summary>
        public static bool IsVersionLower(string lowerVersion, string higherVersion)
        {
            int[] lowerVersionNumbers = ToVersionArray(lowerVersion);
            int[] higherVersionNumbers = ToVersionArray(higherVersion);
        
            if(lowerVersionNumbers.Length == 0 || higherVersionNumbers.Length == 0)
            {
                return false;
            }
            // The loop walks the lower version's parts. The first differing part decides the
            // result, e.g. "4.5" vs "4.10" gives true because 5 < 10.
            for (int i = 0; i < lowerVersionNumbers.Length; i++)
            {
                if (higherVersionNumbers.Length == i)
                {
                    //lower version number has more number parts and all are equal to higher version -> it is then higher than the higher one
                    //i.e. lowerVersion= 43.3.1 > higherVersion= 43.3  (but lowerVersion= 43.3.0 == higherVersion= 43.3  )
                    return false;
                }
                int lowerVersionNumberPart = lowerVersionNumbers[i];
                int higherVersionNumberPart = higherVersionNumbers[i];
                if (lowerVersionNumberPart < higherVersionNumberPart)
                {
                    return true;
                }
                else
                if (lowerVersionNumberPart > higherVersionNumberPart)
                {
                    return false;
                }
            }
            //Eq version check
            var eq = lowerVersionNumbers.Length == higherVersionNumbers.Length;

            return !eq;
        }

        /// <summary>
        /// convert version (Version) to version string (i.e. 16.0.12228.20068) to outlook version
        /// https://en.wikipedia.org/wiki/Microsoft_Outlook
        /// </summary>
        /// <param name="versionStr"></param>
        /// <returns></returns>
        public static string GetOutlookVersion(string versionStr)
        {
            string version = "Unknown";

            // Version.Parse throws on null or on strings without at least two numeric parts, e.g.
            // "16".
            System.Version versionNumber = System.Version.Parse(versionStr);

            int major = versionNumber.Major;
            // Only the major number is used. Majors not listed, such as 13 or 17, return
            // "Unknown".
            switch (major)
            {
                    case 9: version = "2000"; break;
                    case 10: version = "2002"; break;
                    case 11: version = "2003"; break;
                    case 12: version = "2007"; break;
                    case 14: version = "2010"; break;
                    case 15: version = "2013"; break;
                    case 16: version = "2016"; break;
            }
            return version;
        }

        /// <summary>
        /// convert version (Version) to windows string (i.e. Windows 6.1.7601.65536) to Window Version
        /// https://www.lifewire.com/windows-versions-released-730212
        /// </summary>
        /// <param name="versionNumber"></param>
        /// <returns></returns>
        public static string GetOSVersion(System.Version versionNumber)
        {
            string version = "Unknown";

            // A null version, or a major/minor pair not listed below, such as 6.4, yields "Windows
            // Unknown".
            if (versionNumber != null)
            {
                int majorVersion = versionNumber.Major;

                switch (majorVersion)
                {
                    case 4:
                        {
                            switch (versionNumber.Minor)
                            {
                                case 0: version = "NT 4"; break;
                                case 1: version = "98"; break;
                                case 9: version = "ME"; break;
                            }
                        }
                        break;
                    case 5:
                        switch (versionNumber.Minor)
                        {
                            case 0: version = "2000"; break;
                            case 1: version = "XP"; break;
                            case 2: version = "XP Pro 64"; break;
                        }
                        break;
                    case 6:
                        {
                            switch (versionNumber.Minor)
                            {
                                case 0: version = "Vista"; break;
                                case 1: version = "7"; break;
                                case 2: version = "8"; break;
                                case 3: version = "8.1"; break;
                            }
                        }
                        break;
                    // Major 10 ignores the minor number entirely.
                    case 10: version = "10"; break;
                }
            }
            return "Windows " + version;
        }
    }
}
