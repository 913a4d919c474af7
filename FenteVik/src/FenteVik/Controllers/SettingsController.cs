/*
 * Manages a logged-in account's session client configuration. It fetches that configuration either
 * from the session cache or from the server, through a promise or through a modal dialog that
 * retries after reauthorization. It answers which security levels and expiration day counts the
 * configuration permits, and copies it into the global ApplicationSettings.
 * CallLoadClientSettingsFromServer chains the session user, API information and configuration
 * fetches, lets only the primary account write global settings, and reports through
 * GetSessionClientConfigCompleted. Security levels 3 and 4 also need SecuPass, which counts as
 * enabled when the configuration leaves it unset.
 */
using QuadaRio.Interfaces;
using QuadaRio.Models.DataTypes;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using RSG;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenteVik.Controllers
{
    public class SettingsController : SessionController
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of Instance and then reused.
        /// </summary>
        private static SettingsController instance;

        /// <summary>
        /// Raised by OnGetSessionClientConfigCompleted; subscribers get the configuration on
        /// success, or null together with a failed result.
        /// </summary>
        public event GetSessionClientConfigCompletedHandler GetSessionClientConfigCompleted;

        /// <summary>
        /// The constructor is public, so instances other than Instance can exist; the logger is
        /// named after the declaring type.
        /// </summary>
        public SettingsController()
        {
            logger = NLogFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public static SettingsController Instance => instance ?? (instance = new SettingsController());

        /// <summary>
        /// Reads only the configuration already cached on the session and never fetches it, so it
        /// returns false for every level until a config exists. Levels 1 and 2 map straight to
        /// their flags, while 3 and 4 also need SecuPass. Any level outside 1 to 4 is refused.
        /// Example: SecuPassEnabled false with SecurityLevel3 true gives false for level 3.
        /// </summary>
        public bool LevelHasAccess(SolrivikUserAccount userAccount, int level)
        {
            if (userAccount == null || !userAccount.IsLoggedIn || userAccount.CurrentClientContextSession.SessionClientConfig == null)
            {
                return false;
            }

            ClientConfig config = userAccount.CurrentClientContextSession.SessionClientConfig;

            // A null SecuPassEnabled counts as enabled; only an explicit false turns it off.
            var secupassEnabled = !config.SecuPassEnabled.HasValue || config.SecuPassEnabled.Value;

            switch (level)
            {
                case 1:
                    return config.SecurityLevel1;
                case 2:
                    return config.SecurityLevel2;
                case 3:
                    return secupassEnabled && config.SecurityLevel3;
                case 4:
                    return secupassEnabled && config.SecurityLevel4;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks days against an inclusive range whose bounds the config holds in milliseconds,
        /// converted to days here. A bound missing from the config is converted from 0 milliseconds
        /// rather than left open, so a missing maximum narrows the allowed range instead of
        /// widening it.
        /// </summary>
        public bool ExpirationDaysAllowed(SolrivikUserAccount userAccount, int days)
        {
            if (userAccount == null || !userAccount.IsLoggedIn || userAccount.CurrentClientContextSession.SessionClientConfig == null)
            {
                return false;
            }

            ClientConfig config = userAccount.CurrentClientContextSession.SessionClientConfig;

            return days >= UnitConversionUtils.MillisecondsToDays(config.ExpirationMin.HasValue ? config.ExpirationMin.Value : 0) &&
                   days <= UnitConversionUtils.MillisecondsToDays(config.ExpirationMax.HasValue ? config.ExpirationMax.Value : 0);
        }

        /// <summary>
        /// Resolves at once from the session cache when a config is cached, wrapping it in a new
        /// data object with only Config set. Otherwise it asks the session for the settings and
        /// resolves only when both the returned data and its Config are non-null. Missing data and
        /// errors from the server call both reject the promise.
        /// </summary>
        public IPromise<SolrivikClientConfigData> GetSOLRIVIKSettings(SolrivikUserAccount userAccount)
        {
            return new Promise<SolrivikClientConfigData>(
                    (resolve, reject) => {
                        SolrivikClientConfigData configData = new SolrivikClientConfigData();

                        if (userAccount.CurrentClientContextSession.SessionClientConfig != null)
                        {
                            logger.Debug("Session Client Config is already cached");
                            configData.Config = userAccount.CurrentClientContextSession.SessionClientConfig;
                            resolve(configData);
                        }
                        else
                        {
                            logger.Debug("Getting Session Client Config from Server...");

                            userAccount.CurrentClientContextSession.GetSessionClientConfigurationSettings().Then(clientConfigData => {

                                if (clientConfigData != null && clientConfigData.Config != null)
                                {
                                    logger.Debug("Got Session client config from Server.");
                                    resolve(clientConfigData);
                                }
                                else
                                {
                                    // A null reply is turned into a rejection so that callers
                                    // always receive a usable Config on resolve.
                                    reject(new ArgumentNullException("clientConfigData", "No Session Client Config data returned!"));
                                }

                            }).Catch(exception => {
                                logger.Error("Exception getting Session client config data", exception);
                                reject(exception);
                            });
                        }
                });
        }

        /// <summary>
        /// The blocking, dialog-driven variant, for callers that need the outcome before
        /// continuing. With no account or no login it returns a default-constructed result. A
        /// failed 401 outcome triggers reauthorization, and the dialog is shown again only when
        /// ReAuthorize returns true. The returned value is whatever the last dialog produced, which
        /// may be null.
        /// </summary>
        public SolrivikClientResult GetSOLRIVIKSettings(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, IWin32Window parentWindow)
        {
            logger.Debug("Getting SOLRIVIK Settings...");

            SolrivikClientResult solrivikClientResult = new SolrivikClientResult();
            var delayGetSessionClientConfig = false;

            if (userAccount != null && userAccount.IsLoggedIn)
            {
                if (userAccount.CurrentClientContextSession.SessionClientConfig == null)
                {
                    do
                    {
                        // Reset on each pass so that any outcome other than a 401 followed by
                        // successful reauthorization ends the loop.
                        delayGetSessionClientConfig = false;

                        SessionClientConfigRequestingForm sessionClientConfigRequestingForm =
                            new SessionClientConfigRequestingForm(this, userAccount);

                        sessionClientConfigRequestingForm.ShowDialog(parentWindow);

                        solrivikClientResult = sessionClientConfigRequestingForm.SolrivikClientResult;
                        // The result is read before disposal, because a form shown with ShowDialog
                        // is not disposed when it closes.
                        sessionClientConfigRequestingForm.Dispose();

                        if (solrivikClientResult != null && !solrivikClientResult.Passed && solrivikClientResult.Code == 401)
                        {
                            delayGetSessionClientConfig = AuthorizationController.Instance.ReAuthorize(thisAddIn, userAccount);
                        }

                    }
                    while (delayGetSessionClientConfig);
                }
                else
                {
                    // Cached configuration counts as success without contacting the server.
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                    solrivikClientResult.Message = "Session Client Config already cached";
                }
            }
            return solrivikClientResult;
        }

        /// <summary>
        /// Returns before the work finishes; the outcome reaches callers only through
        /// GetSessionClientConfigCompleted. The steps run in order: session user, then API
        /// information, then configuration. A null user or API reply is not an error here. It
        /// simply leaves the matching local null, which SetApplicationSettings treats as Submitbox
        /// and auto-download being unsupported.
        /// </summary>
        public void CallLoadClientSettingsFromServer(SolrivikUserAccount userAccount)
        {
            logger.Debug("Gettings Settings from Server...");

            SolrivikClientConfigData configData = null;
            SolrivikUser sessionUser = null;
            SolrivikApiInformation apiInformation = null;
            SolrivikClientResult solrivikClientResult = null;
            // The outer try handles exceptions thrown while the chain is being built; rejections
            // from any step reach the Catch handler instead. Both paths raise the event with a
            // null config.
            try
            {
                GetSessionUser(userAccount).Then(sessionUserDataReturned => {

                    if(sessionUserDataReturned != null && sessionUserDataReturned.User != null)
                    {
                        sessionUser = sessionUserDataReturned.User;
                    }

                    return GetApiInformation(userAccount);
                }).Then(sessionApiInfoReturned => {

                    if(sessionApiInfoReturned != null)
                    {
                        apiInformation = sessionApiInfoReturned;
                    }

                    return this.GetSOLRIVIKSettings(userAccount);
                }).Then(configDataReturned => {

                    // Never null here, since GetSOLRIVIKSettings resolves only with data whose
                    // Config is set.
                    configData = configDataReturned;

                    // check if logged in user is admin (primary account)
                    logger.Debug("Got Client config, Getting User Roles...");

                    // Only the primary account overwrites the global settings; other accounts
                    // still raise the event with their own config.
                    if (userAccount.IsPrimary) // OK, this is the first and admin
                    // account we used to log in -> take global settings!
                    {
                        logger.Debug("Account is primary. Saving to Application Settings.");

                        // updated global settings, only if settings not null
                        SetApplicationSettings(configData.Config, sessionUser, apiInformation);
                    }

                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
                    solrivikClientResult.Message = "Session Client Config requested successfully";
                    // An exception thrown in this callback, including one from an event
                    // subscriber, rejects the chain and reaches the Catch below, which raises the
                    // event again with null.
                    OnGetSessionClientConfigCompleted(this, configData.Config, solrivikClientResult);

                }).Catch(exception => {

                    logger.Error("Failed to request Client Config data", exception);
                    
                    solrivikClientResult = CreateSolrivikClientResultFromException(exception, SOLRIVIKStrings.ClientConfigRequestingForm_Title, "");
                    OnGetSessionClientConfigCompleted(this, null, solrivikClientResult);
                });
            }
            catch(Exception ex)
            {
                logger.Error("Failed to request Client Config data: " + ex.Message, ex);

                solrivikClientResult = CreateSolrivikClientResultFromException(ex, SOLRIVIKStrings.ClientConfigRequestingForm_Title, "");
                OnGetSessionClientConfigCompleted(this, null, solrivikClientResult);
            }
        }

        /// <summary>
        /// Maps a display label to a level number and applies the same rules as LevelHasAccess. It
        /// returns an empty dictionary when there is no login or no cached config. Labels differ by
        /// their level number, so the Add calls cannot collide. Example: levels 1 and 3 enabled
        /// with SecuPass off yields only the level 1 entry.
        /// </summary>
        public Dictionary<string, int> GetAvailableSecurityLevels(SolrivikUserAccount userAccount)
        {
            Dictionary<string, int> availableSecurityLevels = new Dictionary<string, int>();

            if (userAccount != null && userAccount.IsLoggedIn && userAccount.CurrentClientContextSession.SessionClientConfig != null)
            {
                ClientConfig config = userAccount.CurrentClientContextSession.SessionClientConfig;

                var secupassEnabled = !config.SecuPassEnabled.HasValue || config.SecuPassEnabled.Value;

                if (config.SecurityLevel1)
                    availableSecurityLevels.Add(SOLRIVIKStrings.Ribbon_SecurityLevel + " 1", 1);

                if (config.SecurityLevel2)
                    availableSecurityLevels.Add(SOLRIVIKStrings.Ribbon_SecurityLevel + " 2", 2);

                if (secupassEnabled && config.SecurityLevel3)
                    availableSecurityLevels.Add(SOLRIVIKStrings.Ribbon_SecurityLevel + " 3", 3);

                if (secupassEnabled && config.SecurityLevel4)
                    availableSecurityLevels.Add(SOLRIVIKStrings.Ribbon_SecurityLevel + " 4", 4);
            }

            return availableSecurityLevels;
        }

        /// <summary>
        /// Equals the number of levels from 1 to 4 that LevelHasAccess would allow, and 0 without a
        /// login or a cached config.
        /// </summary>
        public int CalculateAvailableSecurityLevelsCount(SolrivikUserAccount userAccount)
        {
            int availableSecurityLevelsCount = 0;
            Dictionary<string, int> availableSecurityLevels = GetAvailableSecurityLevels(userAccount);
            if (availableSecurityLevels != null)
            {
                availableSecurityLevelsCount = availableSecurityLevels.Count;
            }

            return availableSecurityLevelsCount;
        }

        /// <summary>
        /// When the saved level is not permitted, the nearest permitted level above it is chosen
        /// first, and only then the nearest below; the first match is saved. Example: saved level 2
        /// with only levels 1 and 4 allowed becomes 4, not 1. If nothing is allowed, for instance
        /// before a config is cached, the level stays as it was and the not-adjusted message is
        /// logged.
        /// </summary>
        public void EnsureLevelHasAccessToDefaultSettingOrAdjustIfPossible(SolrivikUserAccount userAccount, ApplicationSettings applicationSettings)
        {
            if (userAccount != null && applicationSettings != null && !LevelHasAccess(userAccount, applicationSettings.SettingsSecurityLevel))
            {
                bool accessToOtherSecurityLevelFound = false;

                for (int i = applicationSettings.SettingsSecurityLevel + 1; !accessToOtherSecurityLevelFound && i <= 4; i++)
                {
                    if (LevelHasAccess(userAccount, i))
                    {
                        applicationSettings.SettingsSecurityLevel = i;
                        applicationSettings.Save();
                        accessToOtherSecurityLevelFound = true;
                    }
                }

                // The flag skips this loop once the upward search has succeeded, so the level it
                // starts from is always the unchanged saved one.
                for (int i = applicationSettings.SettingsSecurityLevel - 1; !accessToOtherSecurityLevelFound && i > 0; i--)
                {
                    if (LevelHasAccess(userAccount, i))
                    {
                        applicationSettings.SettingsSecurityLevel = i;
                        applicationSettings.Save();
                        accessToOtherSecurityLevelFound = true;
                    }
                }

                logger.Info(accessToOtherSecurityLevelFound ? string.Format(SOLRIVIKStrings.InvalidSecurityLevelAdjusted, applicationSettings.SettingsSecurityLevel) : SOLRIVIKStrings.InvalidSecurityLevelNotAdjusted);
            }

        }

        /// <summary>
        /// Does nothing when there is no session or no cached config.
        /// </summary>
        public void SetApplicationSettingsFromSession(IClientContextControllerSession currentClientContextSession)
        {
            if (currentClientContextSession != null && currentClientContextSession.SessionClientConfig != null)
            {
                SetApplicationSettings(currentClientContextSession.SessionClientConfig, currentClientContextSession.SessionUser, currentClientContextSession.ApiInformation);
            }
        }

        /// <summary>
        /// Copies server policy into the global defaults and saves them once at the end. Expiration
        /// bounds are overwritten only when the server sends them; otherwise the previously saved
        /// bounds stay. The stored security flags are the raw values, not combined with SecuPass as
        /// LevelHasAccess does.
        /// </summary>
        public void SetApplicationSettings(ClientConfig config, SolrivikUser sessionUser, SolrivikApiInformation apiInformation)
        {
            if (config != null)
            {
                ApplicationSettings.Default.EnableSecurity1 = config.SecurityLevel1;
                ApplicationSettings.Default.EnableSecurity2 = config.SecurityLevel2;
                ApplicationSettings.Default.EnableSecurity3 = config.SecurityLevel3;
                ApplicationSettings.Default.EnableSecurity4 = config.SecurityLevel4;
                ApplicationSettings.Default.EnableExpirationDate = config.EnableExpirationDate;

                if (config.ExpirationMin.HasValue)
                {
                    ApplicationSettings.Default.SettingsExpirationMin = UnitConversionUtils.MillisecondsToDays(config.ExpirationMin.Value);
                }

                if (config.ExpirationMax.HasValue)
                {
                    ApplicationSettings.Default.SettingsExpirationMax = UnitConversionUtils.MillisecondsToDays(config.ExpirationMax.Value);
                }

                ApplicationSettings.Default.CleanupEnabled = config.CleanupEnabled;

                // With expiration disabled, the default becomes the maximum, and the clamps below
                // then apply.
                if (!ApplicationSettings.Default.EnableExpirationDate)
                {
                    ApplicationSettings.Default.ExpirationDefault = ApplicationSettings.Default.SettingsExpirationMax;
                }

                // The default is clamped to the minimum first and then to the maximum, so the
                // maximum wins when the minimum exceeds it. Example: min 1, max 30, default 45
                // gives 30.
                if (ApplicationSettings.Default.ExpirationDefault < ApplicationSettings.Default.SettingsExpirationMin)
                {
                    ApplicationSettings.Default.ExpirationDefault = ApplicationSettings.Default.SettingsExpirationMin;
                }

                if (ApplicationSettings.Default.ExpirationDefault > ApplicationSettings.Default.SettingsExpirationMax)
                {
                    ApplicationSettings.Default.ExpirationDefault = ApplicationSettings.Default.SettingsExpirationMax;
                }

                ApplicationSettings.Default.CsscolorThemeColorHex = config.CsscolorTheme;
                ApplicationSettings.Default.SecuPassEnabled = !config.SecuPassEnabled.HasValue || config.SecuPassEnabled.Value;

                // Submitbox stays enabled only when API information exists, its version supports
                // Submitbox, the session user is known, the server does not disable it globally,
                // and the user is allowed it. RandomizeSubmitboxUrl is updated only in the enabled
                // case.
                if (apiInformation != null)
                {
                    if (VersionUtils.IsSubmitBoxSupported(apiInformation.Version) && sessionUser != null)
                    {
                        if ((!config.SubmitboxDisabledGlobal) && sessionUser.IsSubmitBoxAllowed())
                        {
                            ApplicationSettings.Default.DisableSubmitBox = false;
                            ApplicationSettings.Default.RandomizeSubmitboxUrl = config.SubmitboxRandomizeUrl;
                        }
                        else
                        {
                            ApplicationSettings.Default.DisableSubmitBox = true;
                            logger.Debug("Disabling Submitbox because of Server setting or User role!");
                        }

                    }
                    else
                    {
                        ApplicationSettings.Default.DisableSubmitBox = true;
                        logger.Error("Failed to get Session User from Server! Cannot enabled Submitbox!");
                    }

                    // Auto-download is only ever forced off here and never turned on, so an
                    // existing choice is kept when the version supports it.
                    if (!VersionUtils.IsAutoDownloadSupported(apiInformation.Version))
                    {
                        ApplicationSettings.Default.AutoDownloadAndArchiveAttachment = false;
                        logger.Info("AutoDownloadAndArchiveAttachment is not support in this version: " + apiInformation.Version);
                    }
                }
                else
                {
                    ApplicationSettings.Default.DisableSubmitBox = true;
                    logger.Info("Submitbox is not support in this version: Unknown");

                    ApplicationSettings.Default.AutoDownloadAndArchiveAttachment = false;
                    logger.Info("AutoDownloadAndArchiveAttachment is not support in this version: Unknown");
                }

                ApplicationSettings.Default.Save();

                logger.Debug("Got Settings from Server.");
            }
        }

        /// <summary>
        /// The sender argument is ignored and this instance is passed instead; the null-conditional
        /// call skips raising when there are no subscribers.
        /// </summary>
        public void OnGetSessionClientConfigCompleted(object sender, ClientConfig clientConfig, SolrivikClientResult result)
        {
            GetSessionClientConfigCompleted?.Invoke(this, clientConfig, result);
        }

        public delegate void GetSessionClientConfigCompletedHandler(object sender, ClientConfig clientConfig, SolrivikClientResult solrivikClientResult);

    }


}
