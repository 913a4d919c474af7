/*
 * Drives the ribbon group on Outlook's mail compose window. It turns account settings into shown
 * or hidden, enabled or disabled buttons, a security-level drop-down, a link-language drop-down
 * and an expiration-days box. On load it finds or creates the interceptor for its inspector and
 * links itself to it, then calls RefreshUI. RefreshUI runs InitializeRibbon once after login;
 * later calls rebuild the level list and keep the user's current level and expiration. The two
 * Selected setters check requested values against the session account before writing to the
 * controls, and the click handlers read them back. Handlers queue AmpliEvent objects that the send
 * handler hands to the chosen account, and a static flag set by DisableAll switches off the main
 * controls on every later refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using FenteVik.Views;
using QuadaRio.Models.DataTypes;
using Microsoft.Office.Tools.Ribbon;
using NLog;
using Application = System.Windows.Forms.Application;
using RibbonButton = Microsoft.Office.Tools.Ribbon.RibbonButton;
using RibbonCheckBox = Microsoft.Office.Tools.Ribbon.RibbonCheckBox;
using RibbonComboBox = Microsoft.Office.Tools.Ribbon.RibbonComboBox;
using RibbonDropDownItem = Microsoft.Office.Tools.Ribbon.RibbonDropDownItem;
using RibbonUIEventArgs = Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs;
using System.IO;

namespace FenteVik
{
    public partial class SOLRIVIKNewMailMessageRibbon : RibbonBase
    {
        /// <summary>
        /// Security level used for sending, stored as the Tag of the selected drop-down item
        /// (levels 1 to 4, as tagged in PopulateAvailableSecurityLevels); the setter checks access
        /// before selecting.
        /// </summary>
        public virtual int SelectedSecurityLevel
        {
            get
            {
                return ddlSecurityLevel.SelectedItem.Tag;
            }
            set
            {
                // A level the primary account may not use is replaced: first the default setting
                // is adjusted where possible, then the default level is taken if the account has
                // access to it, otherwise 0.
                if (!SettingsController.Instance.LevelHasAccess(SessionController.PrimarySolrivikUserAccount, value))
                {
                    SettingsController.Instance.EnsureLevelHasAccessToDefaultSettingOrAdjustIfPossible(SessionController.PrimarySolrivikUserAccount, FenteVik.Helper.ApplicationSettings.Default);
                    // No drop-down item carries Tag 0, so a fallback of 0 matches nothing in the
                    // loop below and the previous selection, tips and image are left in place.
                    value = SettingsController.Instance.LevelHasAccess(SessionController.PrimarySolrivikUserAccount, FenteVik.Helper.ApplicationSettings.Default.SettingsSecurityLevel) ? FenteVik.Helper.ApplicationSettings.Default.SettingsSecurityLevel : 0;
                    log.Debug("Got Default Security Level of: " + value.ToString());
                }
                //Set the Image
                foreach (RibbonDropDownItem levelItem in ddlSecurityLevel.Items)
                {
                    // Items are matched by Tag. A level removed by PopulateAvailableSecurityLevels
                    // finds no item, so nothing changes and no "Security Level Set" line is
                    // logged.
                    if (levelItem.Tag == value)
                    {
                        ddlSecurityLevel.SelectedItem = levelItem;
                        ddlSecurityLevel.ScreenTip = RibbonUtils.GetScreenTipForSecurityLevel(levelItem.Tag);
                        ddlSecurityLevel.SuperTip = RibbonUtils.GetSuperTipForSecurityLevel(levelItem.Tag);
                        // The level icon is recoloured with the theme colour hex so it matches the
                        // other recoloured buttons.
                        ddlSecurityLevel.Image = RibbonUtils.GetImageForSecurityLevel(levelItem.Tag, FenteVik.Helper.ApplicationSettings.Default.CsscolorThemeColorHex);
                        log.Info("Security Level Set to: " + value.ToString());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Expiration in days, read from and written to the ribbon edit box; the setter replaces
        /// values outside what settings and the account allow.
        /// </summary>
        public virtual int SelectedExpiration
        {
            get
            {
                int result;
                // Any text that does not parse yields 0, including the " ∞" that RefreshUI writes
                // when cleanup is disabled.
                if (int.TryParse(txtExpirationDays.Text.ToString(), out result))
                    return result;
                else
                    return 0;
            }
            set
            {
                // With cleanup disabled there is no expiration at all, so every requested value
                // becomes 0.
                if (FenteVik.Helper.ApplicationSettings.Default.CleanupEnabled)
                {
                    //Set Defaults when values are wrong
                    if (value <= 0)
                    {
                        // A value of 0 or below gets a default: ExpirationDefault when expiration
                        // dates are enabled, else SettingsExpirationMax. For example, a requested
                        // 0 with EnableExpirationDate false becomes the configured maximum.
                        value = FenteVik.Helper.ApplicationSettings.Default.EnableExpirationDate ?
                            FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault :
                            FenteVik.Helper.ApplicationSettings.Default.SettingsExpirationMax;
                        log.Debug("Got Default Expiration Days of: " + value.ToString());
                    }
                    else if (!SettingsController.Instance.ExpirationDaysAllowed(SessionController.PrimarySolrivikUserAccount, value))
                    {
                        // A positive value the account does not allow, such as 999, becomes
                        // ExpirationDefault if that is allowed, otherwise SettingsExpirationMax;
                        // the maximum itself is not checked again.
                        value = SettingsController.Instance.ExpirationDaysAllowed(SessionController.PrimarySolrivikUserAccount, FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault) ?
                            FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault :
                            FenteVik.Helper.ApplicationSettings.Default.SettingsExpirationMax;
                        log.Debug("Expiration Days Allowed not allowed. Set Expiration Days of: " + value.ToString());
                    }
                }
                else
                {
                    value = 0;
                }

                log.Info("Expiration Set to: " + value.ToString());

                txtExpirationDays.Text = value.ToString();
            }
        }

        /// <summary>
        /// Culture tag of the chosen link language, or an empty string when nothing is selected.
        /// </summary>
        public virtual string SelectedLinkLanguage
        {
            get
            {
                return GetSelectedLinkLanguage();
            }
        }

        /// <summary>
        /// Constructor for callers that supply their own ribbon factory; the parameterless
        /// constructor below uses the add-in's global factory.
        /// </summary>
        public SOLRIVIKNewMailMessageRibbon(RibbonFactory ribbonFactory) : base(ribbonFactory)
        { }

        /// <summary>
        /// Sets a static flag, so it affects every instance of this ribbon at its next RefreshUI;
        /// nothing in this class clears it again.
        /// </summary>
        public static void DisableAll()
        {
            disableAll = true;
        }

        /// <summary>
        /// Recomputes all control state from settings, login state and the interceptor. It is
        /// called on ribbon load and may be called again, so every branch sets both Visible and
        /// Enabled explicitly.
        /// </summary>
        public void RefreshUI()
        {
            string superButtonThemeColour = FenteVik.Helper.ApplicationSettings.Default.CsscolorThemeColorHex;

            // While a login runs, settings are not fetched or reapplied, but the visibility and
            // enabled logic below still runs and disables the main buttons because RibbonEnabled
            // is false.
            if (!AuthorizationController.Instance.LoginInProgress)
            {
                // The first refresh after login does the full default setup exactly once;
                // InitializeRibbon sets ribbonInitialized so later refreshes take the branch
                // below.
                if (!ribbonInitialized && AuthorizationController.Instance.IsLoggedIn)
                {
                    InitializeRibbon();
                }
                else if (AuthorizationController.Instance.IsLoggedIn)
                {
                    //Buffer values
                    int buffSecurityLevel = SelectedSecurityLevel;
                    int buffExpirationLength = SelectedExpiration;

                    // Rebuilding clears the drop-down items and so loses the selection. The values
                    // read just above are written back through the setters, which re-check them,
                    // so a level that is no longer available falls back to the default.
                    PopulateAvailableSecurityLevels();

                    //Restore values
                    SelectedSecurityLevel = buffSecurityLevel;
                    SelectedExpiration = buffExpirationLength;

                    ddlSecurityLevel.Image = RibbonUtils.GetImageForSecurityLevel(SelectedSecurityLevel, superButtonThemeColour);
                }
            }
            else
            {
                log.Info("Login is in progress. Unable to initialize UI for the moment.");
            }

            // The main buttons are enabled only when DisableAll has not been called, an
            // interceptor exists, the user is logged in with no login in progress, and the account
            // has at least one available security level.
            bool superButtonEnabled = !disableAll && RibbonEnabled() && SettingsController.Instance.CalculateAvailableSecurityLevelsCount(SessionController.PrimarySolrivikUserAccount) > 0;
            // When the ribbon is not enabled (for example while logged out) the buttons stay
            // visible but disabled. Once enabled, they are hidden when the account has zero
            // available levels.
            bool superbuttonVisible = RibbonEnabled() ? (SettingsController.Instance.CalculateAvailableSecurityLevelsCount(SessionController.PrimarySolrivikUserAccount) > 0) : true;
            // Option controls ignore the security-level count and depend only on the disable flag
            // and the ribbon state.
            bool enableOptions = !disableAll && RibbonEnabled();

            grpSOLRIVIK.Label = SOLRIVIKStrings.GlobalRibbonBoxLabel;

            if (FenteVik.Helper.ApplicationSettings.Default.ShowSendWithSOLRIVIKButton & superbuttonVisible)
            {
                btnSendWithSOLRIVIK.Visible = true;
                btnSendWithSOLRIVIK.ScreenTip = SOLRIVIKStrings.Ribbon_SendWithSolrivik_Tooltip;
                btnSendWithSOLRIVIK.Label = SOLRIVIKStrings.Ribbon_SendWithSolrivik;
                // Runs after the default label and tooltip are set, so custom texts can override
                // them while blank custom values leave the defaults.
                ApplySendButtonCustomText();
                btnSendWithSOLRIVIK.Image = RibbonUtils.ColourImage(FenteVik.Properties.Resources.Outlook_Icons_SENDING, superButtonThemeColour);
                btnSendWithSOLRIVIK.Enabled = superButtonEnabled;
            }
            else
            {
                btnSendWithSOLRIVIK.Visible = false;
                btnSendWithSOLRIVIK.Enabled = false;
            }

            if (FenteVik.Helper.ApplicationSettings.Default.ShowInsertDownloadButton & superbuttonVisible)
            {
                btnInsertLink.Visible = true;
                btnInsertLink.ScreenTip = SOLRIVIKStrings.Ribbon_SolrivikInsertLink_Tooltip;
                btnInsertLink.Label = SOLRIVIKStrings.Ribbon_SolrivikInsertLink;
                btnInsertLink.Image = RibbonUtils.ColourImage(FenteVik.Properties.Resources.Outlook_Icons_INSERTLINK, superButtonThemeColour);
                btnInsertLink.Enabled = superButtonEnabled;
            }
            else
            {
                btnInsertLink.Visible = false;
                btnInsertLink.Enabled = false;
            }

            // Submitbox visibility depends only on its own two settings, not on the level count.
            // Enabling also needs an enabled submitbox for the session user, which
            // SubmitboxGetEnabled fetches on each refresh.
            if (FenteVik.Helper.ApplicationSettings.Default.DisableSubmitBox == false && FenteVik.Helper.ApplicationSettings.Default.ShowSubmitBoxButton)
            {
                btnSubmitbox.Visible = true;
                btnSubmitbox.Label = SOLRIVIKStrings.Ribbon_Submitbox;
                btnSubmitbox.ScreenTip = SOLRIVIKStrings.Ribbon_Submitbox_Tooltip;
                btnSubmitbox.Image = RibbonUtils.ColourImage(FenteVik.Properties.Resources.Outlook_Icons_SUBMITBOX, superButtonThemeColour);
                btnSubmitbox.Enabled = enableOptions && SubmitboxGetEnabled();
                // The link sub-button is shown and enabled by its own setting alone, independent
                // of whether the split button itself is enabled.
                btnInsertSubmitboxLink.Visible = FenteVik.Helper.ApplicationSettings.Default.ShowInsertSubmitBoxLinkButton;
                btnInsertSubmitboxLink.Enabled = FenteVik.Helper.ApplicationSettings.Default.ShowInsertSubmitBoxLinkButton;

                btnInsertSubmitboxLink.Label = SOLRIVIKStrings.Ribbon_InsertSubmitboxLink;
                btnInsertSubmitboxLink.ScreenTip = SOLRIVIKStrings.Ribbon_InsertSubmitboxLink_Tooltip;
                // Only texts are set for the ticket-link sub-button; its visibility and enabled
                // state are left as they are.
                btnInsertSubmitboxTicketLink.Label = SOLRIVIKStrings.Ribbon_InsertSubmitboxTicketLink;
                btnInsertSubmitboxTicketLink.ScreenTip = SOLRIVIKStrings.Ribbon_InsertSubmitboxTicketLink_Tooltip;

            }
            else
            {
                btnSubmitbox.Visible = false;
                btnSubmitbox.Enabled = false;
            }

            //Options START
            if (FenteVik.Helper.ApplicationSettings.Default.ShowSecurityLevelSelection & superbuttonVisible)
            {
                ddlSecurityLevel.Visible = true;
                ddlSecurityLevel.Enabled = superButtonEnabled;
                ddlSecurityLevel.Label = SOLRIVIKStrings.Ribbon_SelectedSecurityLevel;
            }
            else
            {
                ddlSecurityLevel.Visible = false;
                ddlSecurityLevel.Enabled = false;
            }

            // Placeholder labels such as "<Security Level 1>" from the designer and from
            // PopulateAvailableSecurityLevels are replaced here on every refresh, together with
            // tips and theme-coloured icons.
            foreach (RibbonDropDownItem ddlItem in ddlSecurityLevel.Items)
            {
                ddlItem.Label = RibbonUtils.GetDisplayTextForSecurityLevel(ddlItem.Tag);
                ddlItem.ScreenTip = RibbonUtils.GetScreenTipForSecurityLevel(ddlItem.Tag);
                ddlItem.SuperTip = RibbonUtils.GetSuperTipForSecurityLevel(ddlItem.Tag);
                ddlItem.Image = RibbonUtils.GetImageForSecurityLevel(ddlItem.Tag, superButtonThemeColour);
            }

            // When cleanup is disabled the edit box shows " ∞" instead of a number. The box is
            // editable only if the main buttons are enabled and ExpirationGetEnabled is true.
            if (FenteVik.Helper.ApplicationSettings.Default.ShowDaysValidInput & superbuttonVisible)
            {
                lblDays.Visible = true;
                txtExpirationDays.Visible = true;
                txtExpirationDays.ScreenTip = string.Format(SOLRIVIKStrings.Ribbon_ExpireDays_Tooltip, txtExpirationDays.Text);
                lblDays.Label = SOLRIVIKStrings.Ribbon_ExpireDays;
                bool enabled = superButtonEnabled && ExpirationGetEnabled();
                if (!FenteVik.Helper.ApplicationSettings.Default.CleanupEnabled)
                {
                    txtExpirationDays.Text = " ∞";
                }
                txtExpirationDays.Enabled = enabled;
                // A blank-labelled button is shown exactly when the edit box is disabled and
                // carries the same expiration tooltip.
                btnDaysHolder.Visible = !enabled;
                btnDaysHolder.ScreenTip = string.Format(SOLRIVIKStrings.Ribbon_ExpireDays_Tooltip, txtExpirationDays.Text);
                // Invalidate makes Office query the ribbon controls again so the changed states
                // and texts are displayed.
                btnDaysHolder.RibbonUI.Invalidate();
            }
            else
            {
                lblDays.Visible = false;
                txtExpirationDays.Visible = false;
                txtExpirationDays.Enabled = false;
                btnDaysHolder.Visible = false;
            }
            if (FenteVik.Helper.ApplicationSettings.Default.SettingShowSOLRIVIKAttachButton & superbuttonVisible)
            {
                btnAttachWithSOLRIVIK.Visible = true;
                btnAttachWithSOLRIVIK.ScreenTip = SOLRIVIKStrings.Ribbon_SolrivikAttach_Tooltip;
                btnAttachWithSOLRIVIK.Label = SOLRIVIKStrings.Ribbon_SolrivikAttach;
                btnAttachWithSOLRIVIK.Image = RibbonUtils.ColourImage(FenteVik.Properties.Resources.Outlook_Icons_UPLOAD, superButtonThemeColour);
                btnAttachWithSOLRIVIK.Enabled = superButtonEnabled;
            }
            else
            {
                btnAttachWithSOLRIVIK.Visible = false;
                btnAttachWithSOLRIVIK.Enabled = false;
            }

            // Uses the Visible values set above for the insert-link and submitbox buttons, so this
            // block must stay after them.
            if (btnInsertLink.Visible || btnSubmitbox.Visible)
            {
                ddlSelectedLanguage.Visible = true;
                ddlSelectedLanguage.Enabled = true;
                ddlSelectedLanguage.Label = SOLRIVIKStrings.Ribbon_SelectedLanguage;
            }
            else
            {
                ddlSelectedLanguage.Visible = false;
                ddlSelectedLanguage.Enabled = false;
            }
        }

        /// <summary>
        /// Sets up defaults: it fetches settings for the logged-in account (passing the compose
        /// window handle when an interceptor exists) before the defaults below are read. It then
        /// selects the default link language, builds the level list, and applies the default level
        /// and expiration through the checking setters.
        /// </summary>
        public void InitializeRibbon()
        {
            log.Debug("Initalizing Ribbon Default Settings");
            if (AuthorizationController.Instance.IsLoggedIn)
            {
                SettingsController.Instance.GetSOLRIVIKSettings(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, (interceptor != null) ? interceptor.Win32WindowHndl : null);
            }
            SetSelectedLinkLanguage(FenteVik.Helper.ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage);
            PopulateAvailableSecurityLevels();
            SelectedSecurityLevel = FenteVik.Helper.ApplicationSettings.Default.SettingsSecurityLevel;
            SelectedExpiration = FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault;
            ribbonInitialized = true;
        }

        /// <summary>
        /// True only with an interceptor, no login in progress and a logged-in user. An exception
        /// is shown in a dialog and gives false.
        /// </summary>
        private bool RibbonEnabled()
        {
            bool enabled = false;
            try
            {
                enabled = interceptor != null && !AuthorizationController.Instance.LoginInProgress &&
                                AuthorizationController.Instance.IsLoggedIn;

            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
            return enabled;
        }

        /// <summary>
        /// Expiration editing is allowed only when both cleanup and expiration dates are enabled;
        /// otherwise, or on an exception, the result is false.
        /// </summary>
        public bool ExpirationGetEnabled()
        {
            bool enabled = false;
            try
            {
                if (FenteVik.Helper.ApplicationSettings.Default.CleanupEnabled)
                {
                    enabled = FenteVik.Helper.ApplicationSettings.Default.EnableExpirationDate;
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
            return enabled;
        }

        /// <summary>
        /// Returns true only when submitboxes are not disabled and the session user's submitbox
        /// exists and is enabled. A null submitbox or any exception gives false, and the exception
        /// is shown in a dialog.
        /// </summary>
        public bool SubmitboxGetEnabled()
        {
            bool enabled = false;
            try
            {
                if (FenteVik.Helper.ApplicationSettings.Default.DisableSubmitBox == false)
                {
                    SolrivikSubmitbox submitbox = SubmitboxController.Instance.GetSessionUsersSubmitbox(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount,
    (interceptor != null) ? interceptor.Win32WindowHndl : null);
                    if (submitbox != null)
                    {
                        if (submitbox.Enabled)
                        {
                            enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
            return enabled;
        }

        /// <summary>
        /// Only an Inspector context yields an interceptor; any other context returns null. The
        /// existing interceptor for the inspector is reused, or one is created. The as-cast gives
        /// null when the interceptor is not a new-mail interceptor.
        /// </summary>
        private SolrivikNewMailInterceptor FindNewMailInterceptorForControl()
        {
            if (Context is Microsoft.Office.Interop.Outlook.Inspector)
            {
                var outlookInspector = new WellaVia.Outlook.Inspector((Microsoft.Office.Interop.Outlook.Inspector)Context, true);

                var interceptor = Globals.ThisAddIn.GetCurrentInterceptor(outlookInspector) as SolrivikNewMailInterceptor;

                if (interceptor == null)
                {
                    interceptor = Globals.ThisAddIn.CreateInterceptorForInspector(outlookInspector) as SolrivikNewMailInterceptor;
                }

                return interceptor;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the four level items, then drops those whose Tag is not among the dictionary's
        /// values; the keys are not used. For example, values {2, 4} leave the items for levels 2
        /// and 4. A null or empty dictionary leaves the existing items untouched.
        /// </summary>
        private void PopulateAvailableSecurityLevels()
        {
            Dictionary<string, int> availableLevels = SettingsController.Instance.GetAvailableSecurityLevels(SessionController.PrimarySolrivikUserAccount);
            List<RibbonDropDownItem> ddlItemsToDelete = new List<RibbonDropDownItem>();
            if (availableLevels != null && availableLevels.Count > 0)
            {
                ddlSecurityLevel.Items.Clear();
                RibbonDropDownItem level1 = this.Factory.CreateRibbonDropDownItem();
                RibbonDropDownItem level2 = this.Factory.CreateRibbonDropDownItem();
                RibbonDropDownItem level3 = this.Factory.CreateRibbonDropDownItem();
                RibbonDropDownItem level4 = this.Factory.CreateRibbonDropDownItem();

                level1.Label = "<Security Level 1>";
                level1.Tag = 1;
                level2.Label = "<Security Level 2>";
                level2.Tag = 2;
                level3.Label = "<Security Level 3>";
                level3.Tag = 3;
                level4.Label = "<Security Level 4>";
                level4.Tag = 4;

                ddlSecurityLevel.Items.Add(level1);
                ddlSecurityLevel.Items.Add(level2);
                ddlSecurityLevel.Items.Add(level3);
                ddlSecurityLevel.Items.Add(level4);
                foreach (RibbonDropDownItem ddlItem in ddlSecurityLevel.Items)
                {
                    var found = false;
                    foreach (var availableLevel in availableLevels)
                    {
                        if (ddlItem.Tag == availableLevel.Value)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        ddlItemsToDelete.Add(ddlItem);
                    }
                }
            }
            // Removal happens after the loop over Items, because removing inside that loop would
            // change the collection being enumerated.
            foreach (RibbonDropDownItem ddlItemToDelete in ddlItemsToDelete)
            {
                ddlSecurityLevel.Items.Remove(ddlItemToDelete);
            }
        }

        /// <summary>
        /// Selects the item whose Tag equals the given culture name, such as "en-US". A blank name
        /// or a name with no matching item leaves the selection unchanged.
        /// </summary>
        private void SetSelectedLinkLanguage(string language)
        {
            if (!string.IsNullOrWhiteSpace(language))
            {
                foreach (RibbonDropDownItem ddlItem in ddlSelectedLanguage.Items)
                {
                    if ((ddlItem != null) && (ddlItem.Tag == language))
                    {
                        ddlSelectedLanguage.SelectedItem = ddlItem;
                        break;
                    }
                }
            }
        }

        private string GetSelectedLinkLanguage()
        {
            string lang = string.Empty;
            RibbonDropDownItem item = ddlSelectedLanguage.SelectedItem;
            if (item != null)
            {
                lang = item.Tag;
            }
            return lang;
        }

        /// <summary>
        /// Replaces the send button's label and tooltip with configured texts for the current UI
        /// language. Without configured texts it returns at once, and blank text or description
        /// fields keep the existing values.
        /// </summary>
        private void ApplySendButtonCustomText()
        {
            if (DefaultButtonTextProvider.DefaultButtonText == null)
            {
                return;
            }
            TextDescription buttonTextDescription = DefaultButtonTextProvider.GetSendButtonTextDescription(DefaultButtonTextProvider.GetCurrentUILanguage());
            if (buttonTextDescription != null)
            {
                if (!string.IsNullOrWhiteSpace(buttonTextDescription.Text))
                {
                    btnSendWithSOLRIVIK.Label = buttonTextDescription.Text;
                }
                if (!string.IsNullOrWhiteSpace(buttonTextDescription.Description))
                {
                    btnSendWithSOLRIVIK.ScreenTip = buttonTextDescription.Description;
                }
            }
        }

        /// <summary>
        /// Skipped in the designer. The add-in is initialized first if needed, then the interceptor
        /// is linked back to this ribbon through its Ribbon property before the first RefreshUI.
        /// </summary>
        private void SOLRIVIKNewMailMessageRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            if (!DesignMode)
            {
                if (!Globals.ThisAddIn.IsAddInInitialized)
                {
                    Globals.ThisAddIn.InitializeAddIn();
                }

                log.Info("New Mail Ribbon Message " + GetHashCode() + " Loading");

                interceptor = FindNewMailInterceptorForControl();
                if (interceptor != null)
                {
                    interceptor.Ribbon = this;
                }

                RefreshUI();
            }
        }

        /// <summary>
        /// Only logs; the hash code matches the one logged on load, so load and close entries for
        /// the same ribbon can be paired.
        /// </summary>
        private void SOLRIVIKNewMailMessageRibbon_Close(object sender, EventArgs e)
        {
            log.Info("New Mail Message Ribbon " + GetHashCode() + " Closed");
        }

        #region Ribbon Callbacks

        /// <summary>
        /// The expiration is passed by reference, so the account selection may change the period
        /// used. Queued events move to the chosen account and the list is reset; when no account is
        /// returned, the events stay queued.
        /// </summary>
        private void btnSendWithSOLRIVIK_Click(object sender, RibbonControlEventArgs e)
        {
            bool startUploadFilesOnMessageSend = false;

            int selectedValidPeriod = this.SelectedExpiration;

            Models.SolrivikUserAccount solrivikUserAccount = MessageUtils.SelectUserAccount(ref selectedValidPeriod, new[] { interceptor.MailItem.SenderEmailAddress });

            if (solrivikUserAccount != null)
            {
                solrivikUserAccount.AmpliEvents = AmpliEvents;
                AmpliEvents = new List<AmpliEvent>();

                if (AuthorizationController.Instance.CheckSelectedUserAccountIsAuthorized(Globals.ThisAddIn, solrivikUserAccount))
                {
                    // The flag is cleared before the delivery starts, marking this send as started
                    // from this ribbon button.
                    interceptor.MailItem.DefaultSendButtonPressed = false;

                    SendEmailController.Instance.SendSolrivikDelivery(Globals.ThisAddIn, solrivikUserAccount, interceptor, interceptor.MailItem, false, this.SelectedSecurityLevel, selectedValidPeriod, this.SelectedLinkLanguage, interceptor.Win32WindowHndl, ref startUploadFilesOnMessageSend);
                }
                else
                {
                    log.Error("Unabled to Authorize Selected User Account!");
                }
            }
        }

        /// <summary>
        /// Lets the user pick several files and passes their paths to AttachmentUtils for the open
        /// mail, creating the temporary attachment folder first if it does not exist. Any exception
        /// is shown in a dialog.
        /// </summary>
        private void btnAttachWithSOLRIVIK_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (interceptor != null && interceptor.MailItem != null)
                {


                    OpenFileDialog filedialog = new OpenFileDialog();

                    filedialog.Multiselect = true;
                    if (filedialog.ShowDialog() == DialogResult.OK)
                    {
                        if (filedialog.FileNames.Any())
                        {

                            string tempDir = Globals.ThisAddIn.TemporaryAttachmentPath;
                            if (!Directory.Exists(tempDir))
                            {
                                Directory.CreateDirectory(tempDir);
                            }

                            AttachmentUtils.CreateTemporaryTextFilesToAttach(interceptor.MailItem, filedialog.FileNames,
                                tempDir);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        /// <summary>
        /// The event is queued before the button is inserted, so it is recorded even if the
        /// insertion then throws.
        /// </summary>
        private void btnInsertLink_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (this.interceptor != null)
                {
                    if (this.interceptor.MailItem != null)
                    {
                        AmpliEvents.Add(new AmpliDownloadButtonAddedEvent());
                        this.interceptor.AddEditableDownloadButtonToMail();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        /// <summary>
        /// The choice goes through the SelectedSecurityLevel setter, so a level the account cannot
        /// use is replaced by the default.
        /// </summary>
        private void ddlSecurityLevel_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            if (ddlSecurityLevel.SelectedItem != null)
            {
                this.SelectedSecurityLevel = ddlSecurityLevel.SelectedItem.Tag;
            }
        }

        /// <summary>
        /// Non-numeric text and day counts the account does not allow both show a message and reset
        /// the value to ExpirationDefault through the setter, which checks it again. The tooltip is
        /// updated on every path.
        /// </summary>
        private void txtExpirationDays_TextChanged(object sender, RibbonControlEventArgs e)
        {
            try
            {
                int i;
                if (!int.TryParse(txtExpirationDays.Text, out i))
                {
                    System.Windows.Forms.MessageBox.Show(SOLRIVIKStrings.InvalidNumberSelected, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.SelectedExpiration = FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault;
                }
                else if (!SettingsController.Instance.ExpirationDaysAllowed(SessionController.PrimarySolrivikUserAccount, i))
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(SOLRIVIKStrings.Ribbon_Expiration_Period_not_valid, FenteVik.Helper.ApplicationSettings.Default.SettingsExpirationMin, FenteVik.Helper.ApplicationSettings.Default.SettingsExpirationMax), SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.SelectedExpiration = FenteVik.Helper.ApplicationSettings.Default.ExpirationDefault;
                }
            }
            catch (Exception ex)
            {
                // On any other failure the box text is rewritten from SelectedExpiration, which
                // reads the current text and falls back to 0 if it does not parse.
                txtExpirationDays.Text = SelectedExpiration.ToString();
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }

            txtExpirationDays.ScreenTip = string.Format(SOLRIVIKStrings.Ribbon_ExpireDays_Tooltip, txtExpirationDays.Text);
        }

        /// <summary>
        /// The session user's submitbox is fetched at click time and its link is inserted into the
        /// mail after the event is queued.
        /// </summary>
        private void btnInsertSubmitboxLink_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (this.interceptor != null)
                {
                    if (this.interceptor.MailItem != null)
                    {
                        AmpliEvents.Add(new AmpliSubmitboxButtonAddedEvent(AmpliSubmitboxButtonAddedEvent.SUBMIT_TYPE_LINK));
                        this.interceptor.AddSubmitboxLinkToMail(SubmitboxController.Instance.GetSessionUsersSubmitbox(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount,
                            interceptor.Win32WindowHndl));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Also wired to the submitbox split button's main click. It needs the mail's recipients:
        /// one is used directly, several open a selection form, and none shows an error owned by
        /// the compose window.
        /// </summary>
        private void btnInsertSubmitboxTicketLink_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (this.interceptor != null)
                {
                    if (this.interceptor.MailItem != null)
                    {
                        AmpliEvents.Add(new AmpliSubmitboxButtonAddedEvent(AmpliSubmitboxButtonAddedEvent.SUBMIT_TYPE_BUTTON));
                        _ = this.interceptor.MailItem.HTMLBody;
                        try
                        {
                            // Try to resolve recipients.
                            string[] recipients = this.interceptor.MailItem.GetRecipients();
                            // A null array and an empty array both lead to the no-recipients error
                            // below.
                            if (recipients != null && recipients.Length > 0)
                            {
                                if (recipients.Length == 1)
                                {
                                    // Just insert the only recipient.
                                    this.interceptor.AddEditableSubmitboxButtonToMail(recipients[0]);
                                }
                                else
                                {
                                    // Show recipient selection form.
                                    SelectSubmitTicketRecipientForm frmSelectSubmitTicketRecipient = new SelectSubmitTicketRecipientForm(recipients);
                                    // The button is inserted only after OK with a non-blank
                                    // choice; the form is disposed either way.
                                    if (frmSelectSubmitTicketRecipient.ShowDialog() == DialogResult.OK &&
                                        !string.IsNullOrWhiteSpace(frmSelectSubmitTicketRecipient.SelectedRecipient))
                                    {
                                        this.interceptor.AddEditableSubmitboxButtonToMail(frmSelectSubmitTicketRecipient.SelectedRecipient);
                                    }
                                    frmSelectSubmitTicketRecipient.Dispose();
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(this.interceptor.Win32WindowHndl, SOLRIVIKStrings.Error_SubmitboxTicketNoMailRecipients, SOLRIVIKStrings.SubmitboxForm_ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (ArgumentException aex)
                        {
                            // An ArgumentException from resolving recipients shows a warning and
                            // ends the click; other exceptions reach the outer handler's dialog.
                            System.Windows.Forms.MessageBox.Show(
                                string.Format(SOLRIVIKStrings.Error_SubmitboxFailed_Resolving_Recipient, Environment.NewLine, aex.Message),
                                SOLRIVIKStrings.ErrorCaption,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        #endregion Ribbon Callbacks

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The language tooltip is set after InitializeComponent, because that method creates the
        /// drop-down.
        /// </summary>
        public SOLRIVIKNewMailMessageRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
            ddlSelectedLanguage.ScreenTip = SOLRIVIKStrings.Ribbon_SelectedLanguage_Tooltip;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-owned components only when called from Dispose() rather than a
            // finalizer, then lets the base ribbon clean up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editors.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabNewMailMessage = this.Factory.CreateRibbonTab();
            this.grpSOLRIVIK = this.Factory.CreateRibbonGroup();
            this.btnAttachWithSOLRIVIK = this.Factory.CreateRibbonButton();
            this.boxMainActions = this.Factory.CreateRibbonBox();
            this.btnSendWithSOLRIVIK = this.Factory.CreateRibbonButton();
            this.btnInsertLink = this.Factory.CreateRibbonButton();
            this.btnSubmitbox = this.Factory.CreateRibbonSplitButton();
            this.btnInsertSubmitboxLink = this.Factory.CreateRibbonButton();
            this.btnInsertSubmitboxTicketLink = this.Factory.CreateRibbonButton();
            this.boxOptions = this.Factory.CreateRibbonBox();
            this.ddlSelectedLanguage = this.Factory.CreateRibbonDropDown();
            RibbonDropDownItem ribbonDropDownItem1 = this.Factory.CreateRibbonDropDownItem();
            RibbonDropDownItem ribbonDropDownItem2 = this.Factory.CreateRibbonDropDownItem();
            this.ddlSecurityLevel = this.Factory.CreateRibbonDropDown();
            RibbonDropDownItem ribbonDropDownItem3 = this.Factory.CreateRibbonDropDownItem();
            RibbonDropDownItem ribbonDropDownItem4 = this.Factory.CreateRibbonDropDownItem();
            RibbonDropDownItem ribbonDropDownItem5 = this.Factory.CreateRibbonDropDownItem();
            RibbonDropDownItem ribbonDropDownItem6 = this.Factory.CreateRibbonDropDownItem();
            this.boxDays = this.Factory.CreateRibbonBox();
            this.txtExpirationDays = this.Factory.CreateRibbonEditBox();
            this.lblDays = this.Factory.CreateRibbonLabel();
            this.btnDaysHolder = this.Factory.CreateRibbonButton();
            this.TabNewMailMessage.SuspendLayout();
            this.grpSOLRIVIK.SuspendLayout();
            this.boxMainActions.SuspendLayout();
            this.boxOptions.SuspendLayout();
            this.boxDays.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabNewMailMessage
            // 
            this.TabNewMailMessage.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.TabNewMailMessage.ControlId.OfficeId = "TabNewMailMessage";
            this.TabNewMailMessage.Groups.Add(this.grpSOLRIVIK);
            this.TabNewMailMessage.Label = "TabNewMailMessage";
            this.TabNewMailMessage.Name = "TabNewMailMessage";
            this.TabNewMailMessage.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupClipboard");
            // 
            // grpSOLRIVIK
            // 
            this.grpSOLRIVIK.Items.Add(this.boxMainActions);
            this.grpSOLRIVIK.Items.Add(this.boxOptions);
            this.grpSOLRIVIK.Items.Add(this.btnAttachWithSOLRIVIK);
            this.grpSOLRIVIK.Label = "<SOLRIVIK>";
            this.grpSOLRIVIK.Name = "grpSOLRIVIK";
            this.grpSOLRIVIK.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupClipboard");
            this.grpSOLRIVIK.Tag = "";
            // 
            // btnAttachWithSOLRIVIK
            // 
            this.btnAttachWithSOLRIVIK.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnAttachWithSOLRIVIK.Image = global::FenteVik.Properties.Resources.Outlook_Icons_UPLOAD;
            this.btnAttachWithSOLRIVIK.Label = "<Attach With SOLRIVIK>";
            this.btnAttachWithSOLRIVIK.Name = "btnAttachWithSOLRIVIK";
            this.btnAttachWithSOLRIVIK.ShowImage = true;
            this.btnAttachWithSOLRIVIK.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAttachWithSOLRIVIK_Click);
            // 
            // boxMainActions
            // 
            this.boxMainActions.Items.Add(this.btnSendWithSOLRIVIK);
            this.boxMainActions.Items.Add(this.btnInsertLink);
            this.boxMainActions.Items.Add(this.btnSubmitbox);
            this.boxMainActions.Name = "boxMainActions";
            // 
            // btnSendWithSOLRIVIK
            // 
            this.btnSendWithSOLRIVIK.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSendWithSOLRIVIK.Image = global::FenteVik.Properties.Resources.Outlook_Icons_SENDING;
            this.btnSendWithSOLRIVIK.Label = "<Send With SOLRIVIK>";
            this.btnSendWithSOLRIVIK.Name = "btnSendWithSOLRIVIK";
            this.btnSendWithSOLRIVIK.ShowImage = true;
            this.btnSendWithSOLRIVIK.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSendWithSOLRIVIK_Click);
            // 
            // btnInsertLink
            // 
            this.btnInsertLink.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnInsertLink.Image = global::FenteVik.Properties.Resources.Outlook_Icons_INSERTLINK;
            this.btnInsertLink.Label = "<Insert Link>";
            this.btnInsertLink.Name = "btnInsertLink";
            this.btnInsertLink.ShowImage = true;
            this.btnInsertLink.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnInsertLink_Click);
            // 
            // btnSubmitbox
            // 
            this.btnSubmitbox.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSubmitbox.Image = global::FenteVik.Properties.Resources.Outlook_Icons_SUBMITBOX;
            this.btnSubmitbox.Items.Add(this.btnInsertSubmitboxLink);
            this.btnSubmitbox.Items.Add(this.btnInsertSubmitboxTicketLink);
            this.btnSubmitbox.Label = "<Submitbox>";
            this.btnSubmitbox.Name = "btnSubmitbox";
            this.btnSubmitbox.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnInsertSubmitboxTicketLink_Click);
            // 
            // btnInsertSubmitboxLink
            // 
            this.btnInsertSubmitboxLink.Label = "<Submitbox Link>";
            this.btnInsertSubmitboxLink.Name = "btnInsertSubmitboxLink";
            this.btnInsertSubmitboxLink.ShowImage = true;
            this.btnInsertSubmitboxLink.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnInsertSubmitboxLink_Click);
            // 
            // btnInsertSubmitboxTicketLink
            // 
            this.btnInsertSubmitboxTicketLink.Label = "<Submitbox Ticket Link>";
            this.btnInsertSubmitboxTicketLink.Name = "btnInsertSubmitboxTicketLink";
            this.btnInsertSubmitboxTicketLink.ShowImage = true;
            this.btnInsertSubmitboxTicketLink.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnInsertSubmitboxTicketLink_Click);
            // 
            // boxOptions
            // 
            this.boxOptions.BoxStyle = Microsoft.Office.Tools.Ribbon.RibbonBoxStyle.Vertical;
            this.boxOptions.Items.Add(this.ddlSelectedLanguage);
            this.boxOptions.Items.Add(this.ddlSecurityLevel);
            this.boxOptions.Items.Add(this.boxDays);
            this.boxOptions.Name = "boxOptions";
            // 
            // ddlSelectedLanguage
            // 
            ribbonDropDownItem1.Label = "Deutsch (DE)";
            ribbonDropDownItem1.Tag = "de-DE";
            ribbonDropDownItem2.Label = "English (US)";
            ribbonDropDownItem2.Tag = "en-US";
            this.ddlSelectedLanguage.Items.Add(ribbonDropDownItem1);
            this.ddlSelectedLanguage.Items.Add(ribbonDropDownItem2);
            this.ddlSelectedLanguage.Label = "<Selected Language>";
            this.ddlSelectedLanguage.Name = "ddlSelectedLanguage";
            this.ddlSelectedLanguage.OfficeImageId = "SetLanguage";
            this.ddlSelectedLanguage.ShowImage = true;
            this.ddlSelectedLanguage.ShowLabel = false;
            this.ddlSelectedLanguage.SizeString = "xxxxxxxxxxxxxxxxxxx";
            // 
            // ddlSecurityLevel
            // 
            this.ddlSecurityLevel.Image = global::FenteVik.Properties.Resources.Outlook_Icons_LEVEL116;
            ribbonDropDownItem3.Label = "<Security Level 1>";
            ribbonDropDownItem3.Tag = 1;
            ribbonDropDownItem4.Label = "<Security Level 2>";
            ribbonDropDownItem4.Tag = 2;
            ribbonDropDownItem5.Label = "<Security Level 3>";
            ribbonDropDownItem5.Tag = 3;
            ribbonDropDownItem6.Label = "<Security Level 4>";
            ribbonDropDownItem6.Tag = 4;
            this.ddlSecurityLevel.Items.Add(ribbonDropDownItem3);
            this.ddlSecurityLevel.Items.Add(ribbonDropDownItem4);
            this.ddlSecurityLevel.Items.Add(ribbonDropDownItem5);
            this.ddlSecurityLevel.Items.Add(ribbonDropDownItem6);
            this.ddlSecurityLevel.Label = "<Security Level>";
            this.ddlSecurityLevel.Name = "ddlSecurityLevel";
            this.ddlSecurityLevel.ShowImage = true;
            this.ddlSecurityLevel.ShowLabel = false;
            this.ddlSecurityLevel.SizeString = "xxxxxxxxxxxxxxxxxxx";
            this.ddlSecurityLevel.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ddlSecurityLevel_SelectionChanged);
            // 
            // boxDays
            // 
            this.boxDays.Items.Add(this.txtExpirationDays);
            this.boxDays.Items.Add(this.lblDays);
            this.boxDays.Items.Add(this.btnDaysHolder);
            this.boxDays.Name = "boxDays";
            // 
            // txtExpirationDays
            // 
            this.txtExpirationDays.Label = "<Days>";
            this.txtExpirationDays.Name = "txtExpirationDays";
            this.txtExpirationDays.ShowLabel = false;
            this.txtExpirationDays.SizeString = "xxx";
            this.txtExpirationDays.Text = null;
            this.txtExpirationDays.TextChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.txtExpirationDays_TextChanged);
            // 
            // lblDays
            // 
            this.lblDays.Label = "<Days>";
            this.lblDays.Name = "lblDays";
            // 
            // btnDaysHolder
            // 
            this.btnDaysHolder.Label = " ";
            this.btnDaysHolder.Name = "btnDaysHolder";
            // 
            // SOLRIVIKNewMailMessageRibbon
            // 
            this.Name = "SOLRIVIKNewMailMessageRibbon";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.TabNewMailMessage);
            this.Close += new System.EventHandler(this.SOLRIVIKNewMailMessageRibbon_Close);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.SOLRIVIKNewMailMessageRibbon_Load);
            this.TabNewMailMessage.ResumeLayout(false);
            this.TabNewMailMessage.PerformLayout();
            this.grpSOLRIVIK.ResumeLayout(false);
            this.grpSOLRIVIK.PerformLayout();
            this.boxMainActions.ResumeLayout(false);
            this.boxMainActions.PerformLayout();
            this.boxOptions.ResumeLayout(false);
            this.boxOptions.PerformLayout();
            this.boxDays.ResumeLayout(false);
            this.boxDays.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
