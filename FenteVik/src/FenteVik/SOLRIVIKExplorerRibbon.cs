/*
 * Adds a menu to Outlook's built-in mail tab in explorer windows and keeps that menu in step with
 * the current login, settings and account state. When the ribbon loads, it registers itself with
 * an explorer interceptor and calls RefreshUI. RefreshUI recomputes every label, image, visibility
 * and enabled flag from AuthorizationController, SessionController and ApplicationSettings, then
 * rebuilds the notifications button and the accounts submenu. Click handlers call the controllers
 * or show dialogs, and most of them re-render afterwards through RefreshUI or
 * Globals.ThisAddIn.InvalidateUI. The static disableAll flag and the static lock object are shared
 * by every ribbon instance.
 */
using System;
using System.Collections.Generic;
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Properties;
using FenteVik.Utils;
using FenteVik.Views;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using NLog;
using System.Reflection;
using System.Windows.Forms;

namespace FenteVik
{
   public class SOLRIVIKExplorerRibbon : RibbonBase
   {
      /// <summary>
      /// The logger is named after the declaring type, found through reflection at type
      /// initialization.
      /// </summary>
      private static readonly Logger _logger = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
      /// <summary>
      /// In btnSecuPass_Click this path is appended to the primary account's server string after
      /// its trailing slashes are trimmed.
      /// </summary>
      private static readonly string CHANGE_SECUPASS_CONTEXT = "/change-secupass";
      /// <summary>
      /// Static, so one call to DisableAll affects every ribbon instance. Nothing in this class
      /// resets it to false. While it is true, RefreshUI disables settings, submit box, login,
      /// SecuPass, notifications and the accounts menu.
      /// </summary>
      private static bool disableAll = false;
      /// <summary>
      /// Static lock that lets only one RefreshAccountButtons rebuild run at a time, across all
      /// ribbon instances.
      /// </summary>
      private static readonly object accountsButtonsLockObject = new object();

      /// <summary>
      /// Disposed in Dispose only when it is not null.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Bound to the Office control id "TabMail" in InitializeComponent, so the group is added to
      /// Outlook's existing mail tab and no new tab is created.
      /// </summary>
      internal RibbonTab TabMail;
      internal RibbonGroup grpMainMenu;
      internal RibbonMenu menuSettingsMain;
      internal RibbonButton btnSettings;
      internal RibbonButton btnSecuPass;
      internal RibbonButton btnSubmitBox;
      internal RibbonButton btnNotifications;
      internal RibbonButton btnLogin;
      internal RibbonSeparator sepMenu;
      internal RibbonButton btnHelp;
      internal RibbonButton btnAbout;
      internal RibbonSeparator sepUser;
      internal RibbonButton btnUser;
      /// <summary>
      /// Marked Dynamic, so its items can change at runtime. It holds btnAddAccount plus one split
      /// button for each secondary account, and RefreshAccountButtons rebuilds those split buttons.
      /// </summary>
      internal RibbonMenu mnuAccounts;
      internal RibbonButton btnAddAccount;

      /// <summary>
      /// The base class needs the ribbon factory from Globals before InitializeComponent can create
      /// any controls through this.Factory.
      /// </summary>
      public SOLRIVIKExplorerRibbon()
         : base(Globals.Factory.GetRibbonFactory())
      {
         InitializeComponent();
      }

      /// <summary>
      /// Only sets the shared flag. The controls change at the next RefreshUI on each ribbon
      /// instance.
      /// </summary>
      public static void DisableAll()
      {
         disableAll = true;
      }

      /// <summary>
      /// Rebuilds the whole menu state and can be called repeatedly. The placeholder labels from
      /// InitializeComponent are replaced here with localized strings.
      /// </summary>
      public void RefreshUI()
      {
         menuSettingsMain.Label = SOLRIVIKStrings.SolrivikMenuText;
         btnSettings.Label = SOLRIVIKStrings.Ribbon_ConfigMenuText;

         // Logged in: the button becomes a logout button. btnUser is shown only when the primary
         // account and its session user are available; otherwise btnUser keeps whatever state it
         // already had.
         if (AuthorizationController.Instance.IsLoggedIn)
         {
            btnLogin.Label = SOLRIVIKStrings.SolrivikMenuLogout;
            btnLogin.OfficeImageId = "XDPPClose";

            if (SessionController.PrimarySolrivikUserAccount != null && SessionController.PrimarySolrivikUserAccount.IsLoggedIn && SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser != null)
            {
               btnUser.Visible = true;
               btnUser.Label = string.Format(SOLRIVIKStrings.LoggedInUser_Description, SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser.Username);
            }
         }
         else
         {
            btnLogin.Label = SOLRIVIKStrings.SolrivikMenuLogin;
            btnLogin.OfficeImageId = "Head";
            btnUser.Visible = false;
            btnUser.Label = string.Empty;
         }
            
         // The DisableSubmitBox setting hides the button whatever the login state is. Otherwise
         // the button is visible but enabled only when the ribbon is enabled.
         if (!ApplicationSettings.Default.DisableSubmitBox)
         {
            btnSubmitBox.Visible = true;
            btnSubmitBox.Label = SOLRIVIKStrings.SolrivikMenuSubmitbox;
            btnSubmitBox.Enabled = (!disableAll && RibbonEnabled());
         }
         else
         {
            btnSubmitBox.Visible = false;
            btnSubmitBox.Enabled = false;
         }

         btnAbout.Label = SOLRIVIKStrings.SolrivikMenuAbout;
         btnHelp.Label = SOLRIVIKStrings.SolrivikMenuHelp;
         grpMainMenu.Label = SOLRIVIKStrings.GlobalRibbonBoxLabel;

         btnSettings.Enabled = (!disableAll && RibbonEnabled());
         // Unlike the other items, the login button depends only on no login being in progress, so
         // it stays usable while logged out.
         btnLogin.Enabled = (!disableAll && GetAuthorizeButtonEnabled());

         // IsSecuPassButtonAvailable already ensures the primary account is not null and is logged
         // in, so the session user is the only value still checked here. An empty or whitespace
         // salt means no secure password is set yet, which selects the "set" label instead of
         // "change".
         if (IsSecuPassButtonAvailable() && SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser != null)
         {
            btnSecuPass.Visible = true;
            btnSecuPass.Enabled = (!disableAll && RibbonEnabled());
            btnSecuPass.Label = string.IsNullOrWhiteSpace(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser.SecuPassGenerationSalt) ? SOLRIVIKStrings.SolrivikMenuSetSecuPass : SOLRIVIKStrings.SolrivikMenuChangeSecuPass; 
         }
         else
         {
            btnSecuPass.Visible = false;
            btnSecuPass.Enabled = false;
         } 

         // These two refreshes come last and check disableAll again themselves.
         RefreshNotificationsButton();
         RefreshAccountsMenu();
      }

      /// <summary>
      /// Shows the notification count in the label and switches the icon. For example, 3
      /// notifications gives a label formatted with 3 and the alert image; 0 gives the plain image.
      /// </summary>
      private void RefreshNotificationsButton()
      {
         if (!disableAll && RibbonEnabled())
         {
            btnNotifications.Enabled = true;
            // The count comes from GetNotifications with Priority.Low.
            int notificationCount = NotificationsController.Instance.GetNotifications(SolrivikNotification.Priority.Low).Count;
            btnNotifications.Label = string.Format(SOLRIVIKStrings.SolrivikMenuShowNotifications, notificationCount);

            if (notificationCount > 0)
            {
               btnNotifications.Image = Resources.Notification_Alert;
            }
            else
            {
               btnNotifications.Image = Resources.Notification;
            }
         }
         else
         {
            btnNotifications.Enabled = false;
            // When disabled, the label is formatted with 0 so no old count stays visible.
            btnNotifications.Label = string.Format(SOLRIVIKStrings.SolrivikMenuShowNotifications, 0);
            btnNotifications.Image = Resources.Notification;
         }
      }

      /// <summary>
      /// Gated the same way as the login button. When disabled, the existing account buttons are
      /// neither rebuilt nor removed; the menu is only disabled.
      /// </summary>
      private void RefreshAccountsMenu()
      {
         mnuAccounts.Label = SOLRIVIKStrings.SolrivikMenuUserAccounts;
         btnAddAccount.Label = SOLRIVIKStrings.SolrivikMenuUserAccountsAdd;

         if (!disableAll && GetAuthorizeButtonEnabled())
         {
            mnuAccounts.Enabled = true;
            btnAddAccount.Enabled = true;
            RefreshAccountButtons();
         }
         else
         {
            mnuAccounts.Enabled = false;
            btnAddAccount.Enabled = false;
         }
      }

      /// <summary>
      /// True only when logged in and no login is in progress. Any exception from the controller is
      /// shown in an ExceptionDialog and the method returns false.
      /// </summary>
      private bool RibbonEnabled()
      {
         bool result = false;
         try
         {
            result = (!AuthorizationController.Instance.LoginInProgress && AuthorizationController.Instance.IsLoggedIn);
         } catch (Exception exc)
         {
            ExceptionDialog errorForm = new ExceptionDialog(exc);
            errorForm.ShowDialog();
         }
         return result;
      }

      /// <summary>
      /// True when no login is in progress. Errors are shown in a dialog, and the method then
      /// returns false so the button stays disabled.
      /// </summary>
      public bool GetAuthorizeButtonEnabled()
      {
         bool result = false;
         try
         {
            result = (!AuthorizationController.Instance.LoginInProgress);
         }
         catch (Exception exc)
         {
            ExceptionDialog errorForm = new ExceptionDialog(exc);
            errorForm.ShowDialog();
         }
         return result;
      }

      /// <summary>
      /// The &amp;&amp; conditions short-circuit, so the primary account is known to be non-null
      /// and logged in before its CurrentClientContextSession is read.
      /// </summary>
      private bool IsSecuPassButtonAvailable()
      {
         return (IsUserAvailableAndLoggedIn(SessionController.PrimarySolrivikUserAccount) &&
                 IsChangeSecuPassSupportedByApi(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession) &&
                 ApplicationSettings.Default.SecuPassEnabled);
      }

      /// <summary>
      /// Waits at most 500 ms for the shared lock. If the lock is not obtained, the method only
      /// logs and leaves the menu as it is.
      /// </summary>
      private void RefreshAccountButtons()
      {
         bool lockTaken = false;
         try
         {
            System.Threading.Monitor.TryEnter(accountsButtonsLockObject, TimeSpan.FromMilliseconds(500), ref lockTaken);
            if (lockTaken)
            {
               if (mnuAccounts != null && mnuAccounts.Items != null)
               {
                  // All account split buttons are removed first, so the list is rebuilt from
                  // scratch while btnAddAccount, a plain RibbonButton, stays. Because of this, the
                  // lookup in AddAccountButton can only match an account added earlier in this
                  // same pass.
                  ClearAccountButtons();

                  SolrivikUserAccount[] secondarySolrivikUserAccounts = AuthorizationController.Instance.GetSecondarySolrivikUserAccounts();
                  if (secondarySolrivikUserAccounts != null && secondarySolrivikUserAccounts.Length > 0)
                  {
                     foreach (SolrivikUserAccount solrivikUserAccount in secondarySolrivikUserAccounts)
                     {
                        AddAccountButton(solrivikUserAccount);
                     }
                  }
               }
            }
            else
            {
               _logger.Debug("Unable to refresh login buttons, access is locked for over 500 milliseconds!");
            }
         }
         finally
         {
            // The lock is released only if TryEnter actually took it, so a timed-out call never
            // exits a lock it does not hold.
            if(lockTaken)
            {
               System.Threading.Monitor.Exit(accountsButtonsLockObject);
            }
         }
      }

      /// <summary>
      /// Null accounts are skipped. A button that matches server and user name gets retagged with
      /// the new account object; otherwise a new split button with a delete child is created.
      /// </summary>
      private void AddAccountButton(SolrivikUserAccount userAccount)
      {
         if (userAccount != null)
         {
            RibbonSplitButton accountButton = GetAccountButton(userAccount.Server, userAccount.UserName);
            if (accountButton != null)
            {
               accountButton.Tag = userAccount;
               // The child is retagged only when the structure matches what is built below:
               // exactly one item, and that item is a RibbonButton.
               if (accountButton.Items != null && accountButton.Items.Count == 1 && accountButton.Items[0] is RibbonButton)
               {
                  ((RibbonButton)accountButton.Items[0]).Tag = userAccount;
               }
            }
            else
            {
               accountButton = base.Factory.CreateRibbonSplitButton();
               accountButton.OfficeImageId = "Head";
               accountButton.Label = userAccount.UserName;
               accountButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
               accountButton.Description = userAccount.UserName + " " + userAccount.Server;
               accountButton.Tag = userAccount;
               accountButton.ScreenTip = userAccount.DisplayName;
               // A click on the main part of the split button makes this account primary. The
               // delete child removes it.
               accountButton.Click += new RibbonControlEventHandler(AccountButton_Click);

               RibbonButton deleteButton = base.Factory.CreateRibbonButton();
               deleteButton.Label = SOLRIVIKStrings.SolrivikMenuDeleteUserAccount;
               deleteButton.OfficeImageId = "CancelRequest";
               deleteButton.ShowImage = true;
               deleteButton.Tag = userAccount;
               deleteButton.Click += new RibbonControlEventHandler(DeleteAccountButton_Click);
               // Each delete button carries the same account in its Tag, so
               // DeleteAccountButton_Click knows which account to remove.
               accountButton.Items.Add(deleteButton);

               mnuAccounts.Items.Add(accountButton);
            }
         }
      }

      /// <summary>
      /// Scans every item and returns the last split button whose tagged account matches, or null
      /// if none matches. Server and user name are compared case-insensitively under the invariant
      /// culture, so "Alice" matches "alice".
      /// </summary>
      private RibbonSplitButton GetAccountButton(string server, string userName)
      {
         RibbonSplitButton retVal = null;

         if (mnuAccounts != null && mnuAccounts.Items != null && mnuAccounts.Items.Count > 0)
         {
            foreach (RibbonControl ribbonControl in mnuAccounts.Items)
            {
               if (ribbonControl is RibbonSplitButton && (ribbonControl.Tag != null && ribbonControl.Tag is SolrivikUserAccount && ((SolrivikUserAccount)ribbonControl.Tag).Server.Equals(server, StringComparison.InvariantCultureIgnoreCase) && ((SolrivikUserAccount)ribbonControl.Tag).UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase)))
               {
                  retVal = (RibbonSplitButton)ribbonControl;
               }
            }
         }
         
         return retVal;
      }

      private void ClearAccountButtons()
      {
         if (mnuAccounts != null && mnuAccounts.Items != null && mnuAccounts.Items.Count > 0)
         {
            // Matches are collected first and removed afterwards, because removing items while a
            // foreach runs over mnuAccounts.Items would change the collection being enumerated.
            List<RibbonControl> toRemove = new List<RibbonControl>();

            foreach (RibbonControl ribbonControl in mnuAccounts.Items)
            {
               if (ribbonControl is RibbonSplitButton)
               {
                  toRemove.Add(ribbonControl);
               }
            }

            if (toRemove.Count > 0)
            {
               foreach (RibbonControl ribbonControl in toRemove)
               {
                  mnuAccounts.Items.Remove(ribbonControl);
               }
            }
         }
      }

      private static bool IsUserAvailableAndLoggedIn(SolrivikUserAccount userAccount)
      {
         return (userAccount != null && userAccount.IsLoggedIn);
      }

      /// <summary>
      /// False when the session or its ApiInformation is null. Otherwise VersionUtils decides from
      /// the reported API version.
      /// </summary>
      private static bool IsChangeSecuPassSupportedByApi(IClientContextControllerSession clientContext)
      {
         return (clientContext != null &&
                 clientContext.ApiInformation != null &&
                 VersionUtils.IsChangeSecuPassSupported(clientContext.ApiInformation.Version));
      }

      /// <summary>
      /// The Outlook explorer wrapper is built from the ribbon Context. Outside design mode, the
      /// matching interceptor is found or created and given this ribbon, so the add-in can reach
      /// this instance later. RefreshUI then sets the initial state.
      /// </summary>
      private void SOLRIVIKExplorerRibbon_Load(object sender, RibbonUIEventArgs e)
      {
         Explorer outlookExplorer = new Explorer((Microsoft.Office.Interop.Outlook.Explorer)this.Context, true);

         if (!DesignMode)
         {
            SolrivikExplorerInterceptor explorerInterceptor = Globals.ThisAddIn.FindExplorerInterceptor(outlookExplorer);

            _logger.Info("Explorer Ribbon " + GetHashCode().ToString() + " Loading");

            if (explorerInterceptor == null)
            {
               explorerInterceptor = Globals.ThisAddIn.CreateInterceptorForExplorer(outlookExplorer);
               _logger.Debug("ExplorerRibbon is creating ExplorerInterceptor by his self now!");
            }
            if (explorerInterceptor != null)
            {
               // Creation may return null. In that case the ribbon is simply not attached, but it
               // is still refreshed.
               explorerInterceptor.Explorer.Ribbon = this;
            }

            RefreshUI();
         }
      }

      /// <summary>
      /// Only logs. The hash code ties this entry to the "Loading" entry of the same instance.
      /// </summary>
      private void SOLRIVIKExplorerRibbon_Close(object sender, EventArgs e)
      {
         _logger.Info("Explorer Ribbon " + GetHashCode().ToString() + " Closed");
      }

      /// <summary>
      /// The dialog opens only if fetching the settings returns a non-null, passed result.
      /// Otherwise the click has no visible effect here.
      /// </summary>
      private void btnSettings_Click(object sender, RibbonControlEventArgs e)
      {
         if (AuthorizationController.Instance.IsLoggedIn)
         {
            SolrivikClientResult getSettingsResult = SettingsController.Instance.GetSOLRIVIKSettings(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, null);
            if (getSettingsResult != null && getSettingsResult.Passed)
            {
               SettingsForm settingsForm = new SettingsForm(ApplicationSettings.Default, SessionController.PrimarySolrivikUserAccount);
               settingsForm.ShowDialog();
               settingsForm.Dispose();
            }
         }
      }

      private void btnLogin_Click(object sender, RibbonControlEventArgs e)
      {
         try
         {
            if (AuthorizationController.Instance.IsLoggedIn)
            {
               // The stored password and session are cleared and saved before Logout, so they do
               // not stay in the persisted account data.
               SessionController.PrimarySolrivikUserAccount.Password = string.Empty;
               SessionController.PrimarySolrivikUserAccount.SolrivikSession = null;

               SolrivikAccountsProvider.Save();

               AuthorizationController.Instance.Logout();
            }
            else
            {
               AuthorizationController.Instance.AuthorizeUser(Globals.ThisAddIn, false);
            }

            // Runs after either branch so the ribbon re-renders with the new login state.
            Globals.ThisAddIn.InvalidateUI();
         }
         catch(Exception ex)
         {
            ExceptionDialog errorForm = new ExceptionDialog(ex);
            errorForm.ShowDialog();
         }
      }

      private void btnHelp_Click(object sender, RibbonControlEventArgs e)
      {
         MessageBoxUtils.ShowWebPage(ApplicationSettings.Default.SOLRIVIKHelpURL);
      }

      /// <summary>
      /// SendLogEmail is reset before the dialog is shown. The dialog can set it, and the log email
      /// is created only after the dialog has closed.
      /// </summary>
      private void btnAbout_Click(object sender, RibbonControlEventArgs e)
      {
         SOLRIVIKAboutBox aboutBox = new SOLRIVIKAboutBox();
         aboutBox.SendLogEmail = false;
         aboutBox.ShowDialog();

         if (aboutBox.SendLogEmail)
         {
            aboutBox.CreateNewLogEmail();
         }

         aboutBox.Dispose();
      }

      private void btnSubmitBox_Click(object sender, RibbonControlEventArgs e)
      {
         try
         {
            if(AuthorizationController.Instance.IsLoggedIn)
            {
               // The session user's submit box is fetched first and passed into the form.
               SubmitboxSettingsForm submitboxSettings = new SubmitboxSettingsForm(SubmitboxController.Instance, SessionController.PrimarySolrivikUserAccount, SubmitboxController.Instance.GetSessionUsersSubmitbox(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, null));
               submitboxSettings.ShowDialog();
               submitboxSettings.Dispose();
            }
         } catch (Exception ex)
         {
            ExceptionDialog errorForm = new ExceptionDialog(ex);
            errorForm.ShowDialog();
         }
      }

      /// <summary>
      /// Acts as a toggle. A visible notifications form is hidden; otherwise notifications are
      /// shown with Priority.High.
      /// </summary>
      private void btnNotifications_Click(object sender, RibbonControlEventArgs e)
      {
         NotificationForm notificationForm = Globals.ThisAddIn.GetNotificationsForm();

         if (notificationForm != null && notificationForm.Visible)
         {
            notificationForm.Hide();
         }
         else
         {
            NotificationsController.Instance.ShowNotifications(Globals.ThisAddIn, SolrivikNotification.Priority.High);
         }
      }

      /// <summary>
      /// The ModalLoginDialog setting picks the mode. In both modes the form gets the primary
      /// account's server, and the menu is refreshed only when the dialog ends with OK.
      /// </summary>
      private void btnAddAccount_Click(object sender, RibbonControlEventArgs e)
      {
         IWin32Window owner = MessageBoxUtils.FindCurrentWindow(Globals.ThisAddIn.GetApplication());

         if (ApplicationSettings.Default.ModalLoginDialog)
         {
            AddAccountForm addAccountForm = new AddAccountForm(Globals.ThisAddIn, AuthorizationController.Instance, SessionController.PrimarySolrivikUserAccount.Server);
            addAccountForm.TopMost = true;
            DialogResult dialogResult = addAccountForm.ShowDialog(owner);

            if (dialogResult == DialogResult.OK)
            {
               RefreshUI();
            }

            addAccountForm.Dispose();
         }
         else
         {
            // In modeless mode only one form exists at a time: a second click activates the open
            // form.
            if (AddAccountForm.Instance != null)
            {
               AddAccountForm.Instance.Activate();
            }
            else
            {
               AddAccountForm addAccountForm = new AddAccountForm(Globals.ThisAddIn, AuthorizationController.Instance, SessionController.PrimarySolrivikUserAccount.Server);
               // The form disposes itself on close. Dispose sits in finally, so it runs even if
               // RefreshUI throws.
               addAccountForm.FormClosed += new FormClosedEventHandler((s, args) =>
               {
                  try
                  {
                     if (addAccountForm.DialogResult == DialogResult.OK)
                     {
                        RefreshUI();
                     }
                  }
                  finally
                  {
                     addAccountForm.Dispose();
                  }
               });

               addAccountForm.Show(owner);
               addAccountForm.Activate();
            }
         }
      }

      /// <summary>
      /// Switches the primary account to the account tagged on the clicked split button. Polling
      /// and notifications of the old primary are stopped and cleared first, so they do not keep
      /// running for it.
      /// </summary>
      private void AccountButton_Click(object sender, RibbonControlEventArgs e)
      {
         if (sender is RibbonSplitButton && ((RibbonSplitButton)sender).Tag != null && ((RibbonSplitButton)sender).Tag is SolrivikUserAccount)
         {
            SolrivikUserAccount userAccount = (SolrivikUserAccount)((RibbonSplitButton)sender).Tag;
            if (userAccount != null)
            {
               if (AuthorizationController.Instance.IsLoggedIn)
               {
                  AuthorizationController.Instance.StopPollTimer();
                  NotificationsController.Instance.Clear(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, false);
               }

               AuthorizationController.Instance.SetSolrivikUserAccountAsPrimary(userAccount);

               // IsLoggedIn is checked again after the switch. If it is false, authorization runs.
               // Otherwise settings are taken from the session, notifications are checked, polling
               // restarts and the UI is invalidated.
               if (!AuthorizationController.Instance.IsLoggedIn)
               {
                  AuthorizationController.Instance.AuthorizeUser(Globals.ThisAddIn, false);
               }
               else
               {
                  SettingsController.Instance.SetApplicationSettingsFromSession(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession);

                  NotificationsController.Instance.CheckForNotifications(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount);
                  AuthorizationController.Instance.SetupPollTimer();

                  Globals.ThisAddIn.InvalidateUI();
               }
            }
         }
      }

      /// <summary>
      /// Logs the tagged account out before removing it. RefreshUI then rebuilds the menu from the
      /// secondary accounts that remain.
      /// </summary>
      private void DeleteAccountButton_Click(object sender, RibbonControlEventArgs e)
      {
         if (sender is RibbonButton && ((RibbonButton)sender).Tag != null && ((RibbonButton)sender).Tag is SolrivikUserAccount)
         {
            SolrivikUserAccount userAccount = (SolrivikUserAccount)((RibbonButton)sender).Tag;
            if (userAccount != null)
            {
               AuthorizationController.Instance.Logout(userAccount);
               AuthorizationController.Instance.RemoveSolrivikUserAccount(userAccount);
               RefreshUI();
            }
         }
      }

      /// <summary>
      /// With an existing salt and an API version that passes IsVersionAboveMinimum with 4 and 40,
      /// the change page opens in a browser. Otherwise, if SecuPass is available, the secure
      /// password is registered when no salt exists yet and changed when one does.
      /// </summary>
      private void btnSecuPass_Click(object sender, RibbonControlEventArgs e)
      {
         if (!string.IsNullOrWhiteSpace(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser.SecuPassGenerationSalt) &&
            VersionUtils.IsVersionAboveMinimum(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.ApiInformation.Version, 4, 40))
         {
            var server = SessionController.PrimarySolrivikUserAccount.Server;
            // Every trailing slash is removed so the path joins with exactly one slash. For
            // example, "srv//" becomes "srv", and then "srv/change-secupass".
            while (server.EndsWith("/"))
            {
               server = server.Substring(0, server.Length - 1);
            }
            server += CHANGE_SECUPASS_CONTEXT;

            MessageBoxUtils.ShowWebPage(server);
         }
         else if (IsSecuPassButtonAvailable())
         {
            if (string.IsNullOrWhiteSpace(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser.SecuPassGenerationSalt))
            {
               AuthorizationController.Instance.RegisterSecuPass(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, null);
            }
            else
            {
               AuthorizationController.Instance.ChangeSecuPass(Globals.ThisAddIn, SessionController.PrimarySolrivikUserAccount, null);
            }
         }
      }

      /// <summary>
      /// Disposes the designer container, if there is one, before the base ribbon is disposed.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Creates every control through the factory and wires its click handler. The group is placed
      /// on the built-in TabMail tab, and RibbonType is set so the ribbon loads for Outlook
      /// explorer windows. Layout is suspended while the controls are set up and resumed at the
      /// end.
      /// </summary>
      private void InitializeComponent()
      {
         this.TabMail = this.Factory.CreateRibbonTab();
         this.grpMainMenu = this.Factory.CreateRibbonGroup();
         this.menuSettingsMain = this.Factory.CreateRibbonMenu();
         this.btnSettings = this.Factory.CreateRibbonButton();
         this.btnSecuPass = this.Factory.CreateRibbonButton();
         this.btnSubmitBox = this.Factory.CreateRibbonButton();
         this.btnNotifications = this.Factory.CreateRibbonButton();
         this.btnLogin = this.Factory.CreateRibbonButton();
         this.sepMenu = this.Factory.CreateRibbonSeparator();
         this.btnHelp = this.Factory.CreateRibbonButton();
         this.btnAbout = this.Factory.CreateRibbonButton();
         this.sepUser = this.Factory.CreateRibbonSeparator();
         this.btnUser = this.Factory.CreateRibbonButton();
         this.mnuAccounts = this.Factory.CreateRibbonMenu();
         this.btnAddAccount = this.Factory.CreateRibbonButton();
         this.TabMail.SuspendLayout();
         this.grpMainMenu.SuspendLayout();
         this.SuspendLayout();
         // 
         // TabMail
         // 
         this.TabMail.ControlId.ControlIdType = RibbonControlIdType.Office;
         this.TabMail.ControlId.OfficeId = "TabMail";
         this.TabMail.Groups.Add(this.grpMainMenu);
         this.TabMail.Label = "TabMail";
         this.TabMail.Name = "TabMail";
         // 
         // grpMainMenu
         // 
         this.grpMainMenu.Items.Add(this.menuSettingsMain);
         this.grpMainMenu.Label = "<SOLRIVIK>";
         this.grpMainMenu.Name = "grpMainMenu";
         // 
         // menuSettingsMain
         // 
         this.menuSettingsMain.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
         this.menuSettingsMain.Image = Resources.Outlook_Icons_SOLRIVIK;
         this.menuSettingsMain.Items.Add(this.btnSettings);
         this.menuSettingsMain.Items.Add(this.btnSecuPass);
         this.menuSettingsMain.Items.Add(this.btnSubmitBox);
         this.menuSettingsMain.Items.Add(this.btnNotifications);
         this.menuSettingsMain.Items.Add(this.btnLogin);
         this.menuSettingsMain.Items.Add(this.sepMenu);
         this.menuSettingsMain.Items.Add(this.btnHelp);
         this.menuSettingsMain.Items.Add(this.btnAbout);
         this.menuSettingsMain.Items.Add(this.sepUser);
         this.menuSettingsMain.Items.Add(this.btnUser);
         this.menuSettingsMain.Items.Add(this.mnuAccounts);
         this.menuSettingsMain.Label = "<SOLRIVIK>";
         this.menuSettingsMain.Name = "menuSettingsMain";
         this.menuSettingsMain.ShowImage = true;
         // 
         // btnSettings
         // 
         this.btnSettings.Image = Resources.Form_Icon_16;
         this.btnSettings.Label = "<Settings>";
         this.btnSettings.Name = "btnSettings";
         this.btnSettings.ShowImage = true;
         this.btnSettings.Click += new RibbonControlEventHandler(this.btnSettings_Click);
         // 
         // btnSecuPass
         // 
         this.btnSecuPass.Image = Resources.SecuPass;
         this.btnSecuPass.Label = "<SecuPass>";
         this.btnSecuPass.Name = "btnSecuPass";
         this.btnSecuPass.ShowImage = true;
         this.btnSecuPass.Click += new RibbonControlEventHandler(this.btnSecuPass_Click);
         // 
         // btnSubmitBox
         // 
         this.btnSubmitBox.Image = Resources.Submitbox;
         this.btnSubmitBox.Label = "<Submitbox>";
         this.btnSubmitBox.Name = "btnSubmitBox";
         this.btnSubmitBox.ShowImage = true;
         this.btnSubmitBox.Click += new RibbonControlEventHandler(this.btnSubmitBox_Click);
         // 
         // btnNotifications
         // 
         this.btnNotifications.Image = Resources.Notification;
         this.btnNotifications.Label = "<Notifications>";
         this.btnNotifications.Name = "btnNotifications";
         this.btnNotifications.ShowImage = true;
         this.btnNotifications.Click += new RibbonControlEventHandler(this.btnNotifications_Click);
         // 
         // btnLogin
         // 
         this.btnLogin.Label = "<Login>";
         this.btnLogin.Name = "btnLogin";
         this.btnLogin.OfficeImageId = "Head";
         this.btnLogin.ShowImage = true;
         this.btnLogin.Click += new RibbonControlEventHandler(this.btnLogin_Click);
         // 
         // sepMenu
         // 
         this.sepMenu.Name = "sepMenu";
         // 
         // btnHelp
         // 
         this.btnHelp.Label = "<Help>";
         this.btnHelp.Name = "btnHelp";
         this.btnHelp.OfficeImageId = "Help";
         this.btnHelp.ShowImage = true;
         this.btnHelp.Click += new RibbonControlEventHandler(this.btnHelp_Click);
         // 
         // btnAbout
         // 
         this.btnAbout.Label = "<About>";
         this.btnAbout.Name = "btnAbout";
         this.btnAbout.OfficeImageId = "Info";
         this.btnAbout.ShowImage = true;
         this.btnAbout.Click += new RibbonControlEventHandler(this.btnAbout_Click);
         // 
         // sepUser
         // 
         this.sepUser.Name = "sepUser";
         // 
         // btnUser
         // 
         this.btnUser.Enabled = false;
         this.btnUser.Label = "<LoggedInUser>";
         this.btnUser.Name = "btnUser";
         this.btnUser.ShowImage = true;
         this.btnUser.Visible = false;
         // 
         // mnuAccounts
         // 
         this.mnuAccounts.Dynamic = true;
         this.mnuAccounts.Items.Add(this.btnAddAccount);
         this.mnuAccounts.Label = "<Accounts>";
         this.mnuAccounts.Name = "mnuAccounts";
         this.mnuAccounts.OfficeImageId = "NewContact";
         this.mnuAccounts.ShowImage = true;
         // 
         // btnAddAccount
         // 
         this.btnAddAccount.Label = "<+ Add Account>";
         this.btnAddAccount.Name = "btnAddAccount";
         this.btnAddAccount.OfficeImageId = "NewContact";
         this.btnAddAccount.ShowImage = true;
         this.btnAddAccount.Click += new RibbonControlEventHandler(this.btnAddAccount_Click);
         // 
         // SOLRIVIKExplorerRibbon
         // 
         this.Name = "SOLRIVIKExplorerRibbon";
         this.RibbonType = "Microsoft.Outlook.Explorer";
         this.Tabs.Add(this.TabMail);
         this.Close += new EventHandler(this.SOLRIVIKExplorerRibbon_Close);
         this.Load += new RibbonUIEventHandler(this.SOLRIVIKExplorerRibbon_Load);
         this.TabMail.ResumeLayout(false);
         this.TabMail.PerformLayout();
         this.grpMainMenu.ResumeLayout(false);
         this.grpMainMenu.PerformLayout();
         this.ResumeLayout(false);
      }
   }
}
