/*
 * Static helpers around the Outlook object-model wrapper. They pick a supported UI culture from
 * the Office language settings, read the Outlook major version, name account types, find default
 * folders for the account that sends a mail item, and release COM objects. The lookups that obtain
 * an intermediate object (language settings, delivery store, sending account) pass it to
 * SafelyReleaseObject once the needed value is read. GetFolderForMailItem builds on
 * GetFolderForAccount, and both log exceptions and return null rather than throwing. The version
 * predicates all go through GetOutlookMainVersion, which throws when no version can be read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NLog;
using FenteVik.Logging;
using Microsoft.Office.Interop.Outlook;
using FenteVik.Models;
using Microsoft.VisualBasic;
using WellaVia.Outlook;
using Account = WellaVia.Outlook.Account;
using Folder = WellaVia.Outlook.Folder;
using Store = WellaVia.Outlook.Store;
using OlDefaultFolders = Microsoft.Office.Interop.Outlook.OlDefaultFolders;
using LanguageSettings = WellaVia.Core.LanguageSettings;
using Exception = System.Exception;
using WellaVia.Core;
using WellaVia;
using ComObject = WellaVia.ComObject;
using Microsoft.Office.Core;

namespace FenteVik.Utils
{
    public static class OutlookUtils
    {
        /// <summary>
        /// Culture names accepted as-is. IsLanguageSupported matches against these exact strings,
        /// so "de-AT" is not a match.
        /// </summary>
        private static string[] SupportedLanguages = new string[] { "en-US", "de-DE" };

        static private readonly Logger log = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static CultureInfo[] GetSupportedLanguages()
        {
            List<CultureInfo> languageList = new List<CultureInfo>();
            foreach (string supportedLanguage in SupportedLanguages)
                languageList.Add(new CultureInfo(supportedLanguage));
            return languageList.ToArray();
        }
        public static CultureInfo GetOfficeApplicationCultureInfo(WellaVia.Outlook.Application application)
        {
            LanguageSettings languageSettings = application.LanguageSettings;
            // The UI language ID is read first, and the settings object is released right after
            // because only the number is needed.
            int lcid = languageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI);
            SafelyReleaseObject(languageSettings);

            CultureInfo cultureInfo = new CultureInfo(lcid);

            if (!IsLanguageSupported(cultureInfo.Name))
            {
                log.Info($"{cultureInfo.Name} is NOT supported");
                
                // Unsupported cultures fall back by substring: any name containing "de", such as
                // "de-CH", maps to German, and everything else maps to US English.
                if (cultureInfo.Name.Contains("de"))
                    cultureInfo = new CultureInfo("de-DE");
                else
                    cultureInfo = new CultureInfo("en-US");

                log.Info($"Defaulting to {cultureInfo.Name}");
            }

            return cultureInfo;
        }
        public static bool IsLanguageSupported(string languageName)
        {
            return SupportedLanguages.Contains(languageName);
        }

        public static string GetStoreNameForLogging(Store store)
        {
            string result = "";
            // The display name is read only when debug logging is on, so otherwise an empty string
            // is returned and the store is not queried.
            if(log.IsDebugEnabled)
            {
                result = $" ({store.DisplayName})";
            }
            return result;
        }
        /// <summary>
        /// Returns the remaining runtime-wrapper reference count, or 0 for null or non-COM items.
        /// Failures while releasing are logged as warnings and never rethrown. An item that is also
        /// a library ComObject wrapper gets its own Release call in addition to the Marshal
        /// release.
        /// </summary>
        public static int SafelyReleaseObject(object item)
        {
            string hash = "Unknown HASH";
            string name = "Unknown Name";

            int refCount = 0;
            try
            {
                //COM release
                if (item != null && Marshal.IsComObject(item))
                {
                    log.Info("#COM# release incognito COM object...");
                    hash = item.GetHashCode().ToString();
                    name = Information.TypeName(item);
                    refCount = Marshal.ReleaseComObject(item);
                    // A count of 0 means the runtime wrapper is fully released; a higher count
                    // means other references to the same COM object remain.
                    if(refCount == 0)
                        log.Debug($"COMObject {name} {hash} Released");
                    else
                        log.Debug($"COMObject {name} {hash} Ref Count decremented to {refCount}");
                }
                
                //C# Com Wrapper release
                if (item is ComObject comObject)
                {
                    comObject.Release();
                }
            }
            catch (Exception e)
            {
                log.Warn($"Failed to release COMObject {name} {hash} :{e}");
            }

            return refCount;
        }

        public static bool IsOutlook2013OrLater(WellaVia.Outlook.Application application)
        {
            // Throws if the version cannot be read, as GetOutlookMainVersion does; the result is
            // true for major version 15 and above.
            if (GetOutlookMainVersion(application) < 15)
                return false;

            return true;
        }

        public static bool IsOutlook2013(WellaVia.Outlook.Application application)
        {
            if (GetOutlookMainVersion(application) == 15)
                return true;

            return false;
        }

        public static bool IsOutlook2016(WellaVia.Outlook.Application application)
        {
            if (GetOutlookMainVersion(application) == 16)
                return true;

            return false;
        }

        private static int GetOutlookMainVersion(WellaVia.Outlook.Application application)
        {
            int outlookMainVersion;
            var raw = application?.GetRaw();
            // A null application, a missing underlying object or an empty version string all lead
            // to ArgumentNullException. A non-numeric first part would still fail in int.Parse.
            if (raw != null && application.Version != "")
            {
                // for outlook 2000 the version string is 9.0.8967, so all are versions are handled with trimming first part of the version number
                outlookMainVersion = int.Parse(application.Version.Split('.',',','-')[0]);
            }
            else
            {
                throw new ArgumentNullException($"Cannot detect outlook version '{(raw != null ? application.Version : "Unknown")}'");
            }

            return outlookMainVersion;
        }

        public static string GetAccountType(OlAccountType accountType)
        {
            string typeName = "Unknown";
            switch (accountType)
            {
                case OlAccountType.olExchange:
                    typeName = "Exchange";
                    break;
                case OlAccountType.olHttp:
                    typeName = "Http";
                    break;
                case OlAccountType.olImap:
                    typeName = "Imap";
                    break;
                case OlAccountType.olOtherAccount:
                    typeName = "Other";
                    break;
                case OlAccountType.olPop3:
                    typeName = "Pop3";
                    break;
            }
            return typeName;
        }

        public static Folder GetFolderForAccount(Account account, OlDefaultFolders olDefaultFolder)
        {
            Folder outBoxFolder = null;
            try
            {
                // Each level is checked through GetRaw, so a missing account, store or folder
                // leaves the result null without an exception.
                if (account?.GetRaw() != null)
                {
                    Store accountStore = account.DeliveryStore;
                    if (accountStore?.GetRaw() != null)
                    {
                        outBoxFolder = accountStore.GetDefaultFolder(olDefaultFolder);
                        if (outBoxFolder?.GetRaw() != null)
                        {
                            log.Debug($"Found {olDefaultFolder.ToString()} Folder, for Account: {account.DisplayName}");
                        }
                        // Only the intermediate store is released here. The returned folder is not
                        // released, so the caller owns it.
                        SafelyReleaseObject(accountStore);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error($"Error getting folder {olDefaultFolder.ToString()} : {ex.Message}", ex);
            }
            return outBoxFolder;
        }

        public static Folder GetFolderForMailItem(OutlookMailItem mailItem, OlDefaultFolders olDefaultFolder)
        {
            Folder findFolder = null;
            try
            {
                if(mailItem != null)
                {
                    Account account = mailItem.SendUsingAccount;
                    findFolder = GetFolderForAccount(account, olDefaultFolder);
                    // The sending account is released after the folder lookup, whether or not a
                    // folder was found.
                    SafelyReleaseObject(account);
                }
            }
            catch (Exception ex)
            {
                log.Error($"Error getting folder {olDefaultFolder.ToString()} : {ex.Message}", ex);
            }
            return findFolder;
        }
    }
}
