/*
 * An Outlook ribbon for read-mail inspectors that lets the user download the linked attachments of
 * a SOLRIVIK mail, save them to a chosen path, or decrypt the mail. On Load it makes sure the
 * add-in is initialized, finds or creates the sent-mail interceptor for the inspector, registers
 * itself on that interceptor and calls RefreshUI. RefreshUI derives each button's label, icon,
 * enabled state, visibility and tooltip from the login state, the static disableAll flag and the
 * interceptor's email flag, file count and security level. The click handlers pick a user account
 * from the mail's addresses and check that it is authorized before handing the work to
 * DownloadController.
 */
using WellaVia.Outlook;
using FenteVik.Pip.Events;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Properties;
using FenteVik.Utils;
using FenteVik.Views;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools.Ribbon;

namespace FenteVik
{
    using System;
    using Microsoft.Office.Tools.Ribbon;
    using Microsoft.Office.Core;

    public partial class SOLRIVIKSentMailMessageRibbon : RibbonBase
    {

        /// <summary>
        /// A single static logger is shared by every ribbon instance and is tagged with the
        /// declaring type.
        /// </summary>
        private static Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This is static, so it is shared by every message ribbon; DisableAll only ever sets it to
        /// true.
        /// </summary>
        private static bool disableAll = false;

        /// <summary>
        /// Creates the control fields through InitializeComponent, using the add-in's global ribbon
        /// factory.
        /// </summary>
        public SOLRIVIKSentMailMessageRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// This constructor skips InitializeComponent, so the button and group fields are only
        /// created by the parameterless constructor.
        /// </summary>
        public SOLRIVIKSentMailMessageRibbon(RibbonFactory ribbonFactory)
            : base(ribbonFactory)
        {
        }

        /// <summary>
        /// RefreshUI computes enable as !disableAll &amp;&amp; RibbonEnabled(), so after this call
        /// every instance shows Download and Decrypt disabled on its next refresh.
        /// </summary>
        public static void DisableAll()
        {
            SOLRIVIKSentMailMessageRibbon.disableAll = true;
        }

        /// <summary>
        /// Rebuilds labels, images, enabled state and tooltips from the current login and message
        /// state, and records a delivery-opened event when the message is a SOLRIVIK mail. Runs on
        /// every ribbon load, so the tracking event is sent each time the ribbon loads for such a
        /// message.
        /// </summary>
        public void RefreshUI()
        {
            // While a login is running, settings are not fetched; ribbonInitialized stays false,
            // so a later refresh retries InitializeRibbon.
            if (AuthorizationController.Instance.LoginInProgress)
            {
                log.Info("Login is in progress. Unable to initialize UI for the moment.");
            }
            else
            {
                // ribbonInitialized limits the settings fetch to once per ribbon instance after a
                // successful login.
                if (!this.ribbonInitialized && AuthorizationController.Instance.IsLoggedIn)
                {
                    this.InitializeRibbon();
                }
            }

            // The theme colour recolours the Download and Decrypt icons, replacing the uncoloured
            // images set in InitializeComponent.
            String themeColorHex = ApplicationSettings.Default.CsscolorThemeColorHex;

            // These strings replace the angle-bracket placeholder labels set in
            // InitializeComponent.
            this.btnDownload.Label = SOLRIVIKStrings.Ribbon_DownloadSOLRIVIKAttachments;
            this.btnDownload.Image = RibbonUtils.ColourImage(Resources.Outlook_Icons_DOWNLOAD, themeColorHex);
            this.btnDownload.ScreenTip = SOLRIVIKStrings.Ribbon_DownloadSOLRIVIKAttachments_Tooltip;

            this.btnDownloadNoOptions.Label = SOLRIVIKStrings.Ribbon_DownloadSOLRIVIKAttachments;
            this.btnDownloadNoOptions.Image = RibbonUtils.ColourImage(Resources.Outlook_Icons_DOWNLOAD, themeColorHex);
            this.btnDownloadNoOptions.ScreenTip = SOLRIVIKStrings.Ribbon_DownloadSOLRIVIKAttachments_Tooltip;

            this.btnSaveAs.Label = SOLRIVIKStrings.Ribbon_SaveAttachmentsAs;
            this.btnSaveAs.ScreenTip = SOLRIVIKStrings.Ribbon_SaveAttachmentsAs_Tooltip;

            this.btnDecrypt.Label = SOLRIVIKStrings.Ribbon_DecryptSOLRIVIKMail;
            this.btnDecrypt.Image = RibbonUtils.ColourImage(Resources.Outlook_Icons_DECRYPT, themeColorHex);

            // Decrypt starts hidden and is shown again further down only when it is enabled.
            this.btnDecrypt.Visible = false;
            
            this.grpSOLRIVIK.Label = SOLRIVIKStrings.GlobalRibbonBoxLabel;

            bool enable = (!disableAll && this.RibbonEnabled());
            // Download needs an enabled ribbon and at least one linked file; FileCount of 0 keeps
            // it disabled even for a SOLRIVIK mail.
            btnDownload.Enabled = enable && interceptor != null && interceptor.FileCount > 0;
            btnDownloadNoOptions.Enabled = enable && interceptor != null && interceptor.FileCount > 0;

            // Exactly one of the two download buttons is visible: the split button with its Save
            // As item when DisableSaveAsButton is false, the plain button when it is true. Both
            // share the same enabled state and tooltip.
            btnDownload.Visible = !ApplicationSettings.Default.DisableSaveAsButton;
            btnDownloadNoOptions.Visible = ApplicationSettings.Default.DisableSaveAsButton;

            // Tooltip reasons are checked in priority order: not logged in, then not a SOLRIVIK
            // mail, then no files. If none applies (for example login in progress or disableAll),
            // the tooltips from above are kept.
            if (btnDownload.Enabled == false)
            {
                if (AuthorizationController.Instance.IsLoggedIn == false)
                {
                    this.btnDownload.ScreenTip = SOLRIVIKStrings.DownloadButton_NotLoggedIn;
                    this.btnDownloadNoOptions.ScreenTip = SOLRIVIKStrings.DownloadButton_NotLoggedIn;
                }
                else if (interceptor != null && interceptor.IsSOLRIVIKEmail == false)
                {
                    this.btnDownload.ScreenTip = SOLRIVIKStrings.DownloadButton_NotSOLRIVIKMail;
                    this.btnDownloadNoOptions.ScreenTip = SOLRIVIKStrings.DownloadButton_NotSOLRIVIKMail;
                }
                else if (interceptor != null && interceptor.FileCount == 0)
                {
                    this.btnDownload.ScreenTip = SOLRIVIKStrings.DownloadButton_NoFilesToDownload;
                    this.btnDownloadNoOptions.ScreenTip = SOLRIVIKStrings.DownloadButton_NoFilesToDownload;
                }
            }
            else
            {
                // An enabled button needs no explanation, so its tooltip is cleared.
                this.btnDownload.ScreenTip = String.Empty;
                this.btnDownloadNoOptions.ScreenTip = String.Empty;
            }

            // Decrypt needs SecurityLevel above 3: a level of 3 leaves it disabled and hidden,
            // while 4 enables and shows it, provided the ribbon is enabled.
            btnDecrypt.Enabled = enable && interceptor != null && interceptor.SecurityLevel > 3;
            btnDecrypt.Visible = btnDecrypt.Enabled;

			// Tracking failures are only logged, so they cannot stop the refresh that has already
			// updated the buttons.
			try
			{
				if (interceptor != null && interceptor.IsSOLRIVIKEmail)
				{
					SolrivikUserAccount userAccount = SolrivikAccountsProvider.SolrivikAccounts.GetTrackingUserAccount();
					if (userAccount != null)
					{
						// The event carries the mail UUID read from a custom header, the file
						// count, the popped-out location and the security level.
						userAccount.AmpliTrack(new AmpliDeliveryOpenedEvent(null, interceptor.MailItem.GetMailUuidFromCustomHeader(), false, false, interceptor.FileCount, AmpliOtlEvent.OTL_LOCATION_POPPED_OUT, interceptor.SecurityLevel));
					}
					else
					{
						log.Error("unable to track due to lack of user account.");
					}
				}
			}
			catch (Exception ex)
            {
                log.Error("error tracking AmpliDeliveryOpenedEvent in MessageRibbon: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the interceptor's window handle, or null when there is no interceptor. The flag
        /// is set even when the user is not logged in, so a call made before login marks the ribbon
        /// as initialized without fetching settings.
        /// </summary>
        public void InitializeRibbon()
        {
            log.Debug("Initalizing Ribbon Default Settings");

            if (AuthorizationController.Instance.IsLoggedIn)
            {
                SettingsController.Instance.GetSOLRIVIKSettings(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, this.interceptor != null ? this.interceptor.Win32WindowHndl : null);
            }

            this.ribbonInitialized = true;
        }

        /// <summary>
        /// Any exception is shown in an ExceptionDialog and leaves the result false, so the buttons
        /// end up disabled.
        /// </summary>
        private bool RibbonEnabled()
        {
            bool enabled = false;
            try
            {
                enabled = !AuthorizationController.Instance.LoginInProgress && AuthorizationController.Instance.IsLoggedIn && interceptor != null && interceptor.IsSOLRIVIKEmail;
            }
            catch (Exception ex)
            {
                ExceptionDialog dialog = new ExceptionDialog(ex);
                dialog.ShowDialog();
            }
            return enabled;
        }

        /// <summary>
        /// Returns an interceptor only when the ribbon's context is an Inspector. It reuses an
        /// existing interceptor or creates a new one, and the 'as' cast yields null when the
        /// interceptor is of a different type.
        /// </summary>
        private SolrivikSentMailInterceptor FindSentMailInterceptorForControl()
        {
            if (this.Context is Microsoft.Office.Interop.Outlook.Inspector)
            {
                Microsoft.Office.Interop.Outlook.Inspector interopInspector = (Microsoft.Office.Interop.Outlook.Inspector)this.Context;
                var inspector = new WellaVia.Outlook.Inspector(interopInspector, true);
                return (Globals.ThisAddIn.GetCurrentInterceptor(inspector) ?? Globals.ThisAddIn.CreateInterceptorForInspector(inspector)) as SolrivikSentMailInterceptor;
            }
            return null;
        }

        /// <summary>
        /// Recipients come first, then the sender if it is not blank. Duplicates are kept, and the
        /// list is empty when there is no interceptor.
        /// </summary>
        private List<String> GetMailAddresses()
        {
            List<String> mailAddresses = new List<String>();
            if (interceptor != null)
            {
                String[] recipients = interceptor.MailItem.GetRecipients();
                String senderEmail = interceptor.MailItem.SenderEmailAddress;

                if (recipients != null && recipients.Length > 0)
                {
                    mailAddresses.AddRange(recipients);
                }

                if (String.IsNullOrWhiteSpace(senderEmail) == false)
                {
                    mailAddresses.Add(senderEmail);
                }
            }
            return mailAddresses;
        }

        /// <summary>
        /// The address array may be empty; SelectUserAccount then decides which account, if any, is
        /// returned.
        /// </summary>
        private SolrivikUserAccount GetSelectedUserAccount()
        {
            List<String> mailAddresses = this.GetMailAddresses();
            if (mailAddresses != null)
            {
                return AuthorizationController.Instance.SelectUserAccount(mailAddresses.ToArray());
            }
            return null;
        }

        /// <summary>
        /// selectPath is true only for Save As. Only a failed result produces a message box, while
        /// a null account or a null result ends silently.
        /// </summary>
        private void DownloadAttachments(bool selectPath = false)
        {
            if (interceptor != null)
            {
                SolrivikUserAccount account = this.GetSelectedUserAccount();
                if (account != null)
                {
                    if (AuthorizationController.Instance.CheckSelectedUserAccountIsAuthorized(Globals.ThisAddIn, account))
                    {
                        SolrivikClientResult result = DownloadController.Instance.DownloadAttachments(Globals.ThisAddIn, interceptor, account, selectPath);
                        if (result != null && result.Passed == false)
                            MessageBoxUtils.ShowError(interceptor.Win32WindowHndl, result);
                    }
                    else
                    {
                        log.Error("Unabled to Authorize Selected User Account!");
                    }
                }
            }
        }

        /// <summary>
        /// The order matters here: the add-in is initialized before the interceptor lookup, and
        /// interceptor.Ribbon is set before RefreshUI so the interceptor can reach this ribbon.
        /// </summary>
        private void SOLRIVIKSentMailMessageRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            if (!DesignMode)
            {
                if (!Globals.ThisAddIn.IsAddInInitialized)
                {
                    Globals.ThisAddIn.InitializeAddIn();
                }

                log.Info("Sent Mail Message Ribbon " + GetHashCode().ToString() + " Loading");
                interceptor = this.FindSentMailInterceptorForControl();
                if (interceptor != null)
                {
                    interceptor.Ribbon = this;
                }
                RefreshUI();
            }
        }
        /// <summary>
        /// The hash code matches the one logged at Load, so both log lines can be tied to the same
        /// instance.
        /// </summary>
        private void SOLRIVIKSentMailMessageRibbon_Close(object sender, EventArgs e)
        {
            log.Info("Sent Mail Message Ribbon " + GetHashCode().ToString() + " Closed");
        }
        /// <summary>
        /// Both btnDownload and btnDownloadNoOptions are wired to this handler.
        /// </summary>
        private void btnDownload_Click(object sender, RibbonControlEventArgs e)
        {
            this.DownloadAttachments();
        }

        private void btnSaveAs_Click(object sender, RibbonControlEventArgs e)
        {
            this.DownloadAttachments(true);
        }
        /// <summary>
        /// Uses the same account selection and authorization check as DownloadAttachments, but
        /// calls DecryptMail instead.
        /// </summary>
        private void btnDecrypt_Click(object sender, RibbonControlEventArgs e)
        {
            if (interceptor != null)
            {
                List<String> mailAddresses = this.GetMailAddresses();
                SolrivikUserAccount account = null;
                if (mailAddresses != null)
                {
                    account = AuthorizationController.Instance.SelectUserAccount(mailAddresses.ToArray());
                }
                if (account != null)
                {
                    if (AuthorizationController.Instance.CheckSelectedUserAccountIsAuthorized(Globals.ThisAddIn, account))
                    {
                        SolrivikClientResult result = DownloadController.Instance.DecryptMail(Globals.ThisAddIn, interceptor, account);
                        if (result != null && result.Passed == false)
                            MessageBoxUtils.ShowError(interceptor.Win32WindowHndl, result);
                    }
                    else
                    {
                        log.Error("Unabled to Authorize Selected User Account!");
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the group to Outlook's built-in TabReadMessage, before GroupMailDelete. RibbonType
        /// Microsoft.Outlook.Mail.Read limits this ribbon to read-mail inspectors.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabReadMessage = this.Factory.CreateRibbonTab();
            this.grpSOLRIVIK = this.Factory.CreateRibbonGroup();
            this.btnDownload = this.Factory.CreateRibbonSplitButton();
            this.btnSaveAs = this.Factory.CreateRibbonButton();
            this.btnDownloadNoOptions = this.Factory.CreateRibbonButton();
            this.btnDecrypt = this.Factory.CreateRibbonButton();
            this.TabReadMessage.SuspendLayout();
            this.grpSOLRIVIK.SuspendLayout();
            this.SuspendLayout();

            this.TabReadMessage.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.TabReadMessage.ControlId.OfficeId = "TabReadMessage";
            this.TabReadMessage.Groups.Add(this.grpSOLRIVIK);
            this.TabReadMessage.Label = "TabReadMessage";
            this.TabReadMessage.Name = "TabReadMessage";
            this.TabReadMessage.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupMailDelete");

            this.grpSOLRIVIK.Items.Add(this.btnDownload);
            this.grpSOLRIVIK.Items.Add(this.btnDownloadNoOptions);
            this.grpSOLRIVIK.Items.Add(this.btnDecrypt);
            this.grpSOLRIVIK.Label = "<SOLRIVIK>";
            this.grpSOLRIVIK.Name = "grpSOLRIVIK";
            this.grpSOLRIVIK.Position = this.Factory.RibbonPosition.BeforeOfficeId("GroupMailDelete");

            this.btnDownload.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDownload.Image = Resources.Outlook_Icons_DOWNLOAD;
            this.btnDownload.Items.Add(this.btnSaveAs);
            this.btnDownload.Label = "<Download>";
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Click += new RibbonControlEventHandler(this.btnDownload_Click);

            this.btnSaveAs.Label = "<Save As...>";
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.OfficeImageId = "FileSaveAs";
            this.btnSaveAs.ShowImage = true;
            this.btnSaveAs.Click += new RibbonControlEventHandler(this.btnSaveAs_Click);

            this.btnDownloadNoOptions.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDownloadNoOptions.Image = Resources.Outlook_Icons_DOWNLOAD;
            this.btnDownloadNoOptions.Label = "<Download>";
            this.btnDownloadNoOptions.Name = "btnDownloadNoOptions";
            this.btnDownloadNoOptions.ShowImage = true;
            this.btnDownloadNoOptions.Click += new RibbonControlEventHandler(this.btnDownload_Click);

            this.btnDecrypt.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnDecrypt.Image = Resources.Outlook_Icons_DECRYPT;
            this.btnDecrypt.Label = "<Decrypt>";
            this.btnDecrypt.Name = "btnDecrypt";
            this.btnDecrypt.ShowImage = true;
            this.btnDecrypt.Click += new RibbonControlEventHandler(this.btnDecrypt_Click);

            this.Name = "SOLRIVIKSentMailMessageRibbon";
            this.RibbonType = "Microsoft.Outlook.Mail.Read";
            this.Tabs.Add(this.TabReadMessage);
            this.Close += new EventHandler(this.SOLRIVIKSentMailMessageRibbon_Close);
            this.Load += new RibbonUIEventHandler(this.SOLRIVIKSentMailMessageRibbon_Load);
            this.TabReadMessage.ResumeLayout(false);
            this.TabReadMessage.PerformLayout();
            this.grpSOLRIVIK.ResumeLayout(false);
            this.grpSOLRIVIK.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
