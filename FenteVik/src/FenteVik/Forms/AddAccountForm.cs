/*
 * A dialog collects server and credentials through the account user control, validates them,
 * starts a login through the authorization controller, and on success stores the account and
 * closes with OK. Login subscribes to the controller's AuthorizationCompleted event, then hides
 * the inputs and shows a progress view. The completion handler unsubscribes and moves to the UI
 * thread. There it either repeats the login after an accepted disclaimer, adds the account, or
 * shows the error and restores input. While the form is open it is registered as an email
 * verification code target, so a watcher can fill the emailed code and start the login itself.
 */
using NLog;
using EncryptionLibrary;
using FenteVik.Controllers;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using FenteVik.Interfaces;
using FenteVik.EventHandlers;

namespace FenteVik.Forms
{
    public partial class AddAccountForm : Form, IEmailVerificationCodeTarget
    {
        private ISolleVoAddIn thisAddIn;
        private AuthorizationController controller;
        /// <summary>
        /// A new source is created for each login call and its token is passed to
        /// CallLoginIntoSolrivik.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// True from the start of a login call until its completion arrives. While it is set, a
        /// user close is cancelled and an auto-filled code does not start a second login.
        /// </summary>
        private bool formLoginInProgress;
        /// <summary>
        /// Set only for the repeated Login call made after the disclaimer was accepted, and copied
        /// into the account that call sends.
        /// </summary>
        private bool loginDisclaimerAccepted;

        /// <summary>
        /// Set by each non-design construction. It is cleared on close only if it still refers to
        /// this form, so closing an older dialog does not erase a newer one.
        /// </summary>
        public static AddAccountForm Instance { get; private set; }

        public SolrivikUserAccount SolrivikUserAccount
        {

            get
            {
                // Builds a new object from the current control values on every read. Login reads
                // it once and sets extra flags on that copy; those flags never reach the control.
                return new SolrivikUserAccount(ctrlAccount.Server, ctrlAccount.UserName, ctrlAccount.Password, false, 
                    ctrlAccount.SavePassword, ctrlAccount.UseSso, ctrlAccount.UseSaml, ctrlAccount.AuthAppCode);
            }

        }

        protected NLog.Logger logger = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);        

        public AddAccountForm(ISolleVoAddIn thisAddIn, AuthorizationController controller, string server)
        {
            InitializeComponent();

            Icon = Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());

            // In the designer, controller and add-in stay null, so Login falls through to closing
            // the form.
            if (!DesignMode)
            {
                this.thisAddIn = thisAddIn;
                this.controller = controller;

                Instance = this;

                // A blank server argument leaves the control's existing value untouched.
                if (!string.IsNullOrWhiteSpace(server))
                {
                    ctrlAccount.Server = server;
                }

                this.Text = SOLRIVIKStrings.AddAccountForm_Title;
                this.btnSave.Text = SOLRIVIKStrings.SAVE;

                // Paired with the Unregister in AddAccountForm_FormClosed, which this subscription
                // makes sure runs.
                EmailVerificationCodeTargets.Register(this);
                this.FormClosed += AddAccountForm_FormClosed;
            }

            loginDisclaimerAccepted = false;

        }

        /// <summary>
        /// Shows the stored account (server, user, remember-password choice) when the form is
        /// opened to log that account in.
        /// </summary>
        internal void SetUserAccountDetails(SolrivikUserAccount userAccount)
        {
            ctrlAccount.SetUserAccountDetails(userAccount);
        }

        private void AddAccountForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The handler detaches itself first, then undoes the registration made in the
            // constructor and stops the email watcher.
            this.FormClosed -= AddAccountForm_FormClosed;
            EmailVerificationCodeTargets.Unregister(this);
            LoginVerificationEmailWatcher.Stop();
            if (ReferenceEquals(Instance, this)) Instance = null;
        }

        protected virtual void Login()
        {
            if (controller != null)
            {
                // Accepts the input if any of the SSO, SAML or plain checks passes. Evaluation
                // stops at the first one that does.
                if (ctrlAccount.CheckInputsForSso() || ctrlAccount.CheckInputsForSamlSso() || ctrlAccount.CheckInputs())
                {
                    var solrivikUserAccount = SolrivikUserAccount;
                    solrivikUserAccount.IsLoginDisclaimerAccepted = this.loginDisclaimerAccepted;
                    solrivikUserAccount.EmailValidationRequired = ctrlAccount.IsEmailValidationMode;

                    // Only the server, user name and SAML flag are checked here. An empty string
                    // is sent in place of the password.
                    SolrivikClientResult checkControllerResult = controller.ValidateNewSolrivikUserAccountDetails(solrivikUserAccount.Server,
                        solrivikUserAccount.UserName, string.Empty, solrivikUserAccount.TrySaml);

                    if (checkControllerResult.Passed)
                    {
                        // The flag and the disabled input are set before the call, so a close or
                        // an auto-filled code arriving meanwhile is blocked.
                        formLoginInProgress = true;
                        EnableInput(false);

                        // Subscribe before starting the call, so a completion raised during
                        // CallLoginIntoSolrivik itself is not missed.
                        controller.AuthorizationCompleted += Controller_AuthorizationCompleted;
                        cancellationTokenSource = new CancellationTokenSource();
                        controller.CallLoginIntoSolrivik(thisAddIn, solrivikUserAccount, solrivikUserAccount.TrySso, solrivikUserAccount.TrySaml, cancellationTokenSource.Token);
                    }
                    else
                    {
                        MessageBoxUtils.ShowError(this, checkControllerResult);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(this, SOLRIVIKStrings.LoginSolrivikServerForm_missing_fields, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    ctrlAccount.SetControlFocus();
                }
            }
            else
            {
                this.Close(); // nur im Design Mode möglich
            }
        }

        /// <summary>
        /// Switches between the input view and the progress view. While logging in, the account
        /// control and the button are hidden as well as disabled, and the status label shows the
        /// Authenticating text formatted with the server.
        /// </summary>
        protected virtual void EnableInput(bool enabled)
        {
            ctrlAccount.Visible = enabled;
            ctrlAccount.Enabled = enabled;
            btnSave.Enabled = enabled;
            btnSave.Visible = enabled;

            if (enabled)
            {
                // Reset Status Label and hide loading animation.
                lblStatus.Text = string.Empty;
                lblStatus.Visible = false;
                pictureBoxLoading.Visible = false;
            }
            else
            {
                // Set Status Label and show loading animation.
                lblStatus.Text = string.Format(SOLRIVIKStrings.Authenticating, ctrlAccount.Server);
                lblStatus.Visible = true;
                pictureBoxLoading.Visible = true;
            }
        }

        /// <summary>
        /// True while this dialog is the open add-account flow and its email-validation app-code
        /// field is shown — i.e. SolriVik is waiting for the verification code from the email.
        /// </summary>
        internal bool IsAwaitingEmailValidationCode
        {
            get
            {
                try
                {
                    // Any exception reading the control yields false, so a watcher calling in at a
                    // bad moment gets a plain answer instead of a throw.
                    return ctrlAccount != null && ctrlAccount.IsEmailValidationMode && ctrlAccount.IsAppCodeVisible;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes a code detected from the verification email into the app-code field and logs in — the UI
        /// half of the email watcher, called through
        /// <see cref="FenteVik.EventHandlers.IEmailVerificationCodeTarget"/>. Runs on the form's
        /// UI thread. Nothing is logged of the code — it is a secret.
        /// </summary>
        /// <param name="code">The detected verification code.</param>
        internal void FillVerificationCode(string code)
        {
            // Blank codes are dropped before any marshalling to the UI thread.
            if (string.IsNullOrWhiteSpace(code)) return;

            Action fill = () =>
            {
                try
                {
                    // Checked again on the UI thread because the dialog's state can change between
                    // the watcher's check and this call.
                    if (IsAwaitingEmailValidationCode)
                    {
                        ctrlAccount.AuthAppCode = code;
                        StartLoginForAutoFilledCode();
                    }
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to fill the detected verification code into the add-account dialog. " + exception.ToString());
                }
            };

            try
            {
                if (InvokeRequired)
                {
                    // Invoke is synchronous, so the calling thread waits until the fill and the
                    // login start have run.
                    Invoke(new MethodInvoker(() => fill()));
                }
                else
                {
                    fill();
                }
            }
            catch (Exception exception)
            {
                logger.Error("Failed to marshal the verification code to the add-account dialog. " + exception.ToString());
            }
        }

        #region IEmailVerificationCodeTarget

        /// <summary>
        /// The explicit interface members only forward to the internal ones, so both paths behave
        /// the same.
        /// </summary>
        bool IEmailVerificationCodeTarget.IsAwaitingEmailValidationCode
        {
            get { return IsAwaitingEmailValidationCode; }
        }

        void IEmailVerificationCodeTarget.FillVerificationCode(string code)
        {
            FillVerificationCode(code);
        }

        #endregion

        private void btnSave_Click(object sender, EventArgs e)
        {
            this.controller.LoginButton = true;
            // True only for app-code mode outside email validation. For example, a visible code
            // field in email validation mode gives false.
            this.controller.TFAvAAEnabled = ctrlAccount.IsAppCodeVisible && !ctrlAccount.IsEmailValidationMode;
            this.Login();
        }

        /// <summary>
        /// Runs the login after the verification watcher wrote the code into the field.
        /// </summary>
        private void StartLoginForAutoFilledCode()
        {
            // Skips when a login is already running, when the dialog no longer waits for an
            // emailed code, or when the field is blank.
            if (formLoginInProgress || !IsAwaitingEmailValidationCode || string.IsNullOrWhiteSpace(ctrlAccount.AuthAppCode))
            {
                return;
            }

            this.controller.LoginButton = true;
            this.controller.TFAvAAEnabled = ctrlAccount.IsAppCodeVisible && !ctrlAccount.IsEmailValidationMode;
            this.Login();
        }

        private void Controller_AuthorizationCompleted(object sender, SolrivikUserAccount userAccount, SolrivikClientResult solrivikClientResult)
        {
            // Unsubscribing first means each Login subscription handles exactly one completion.
            // The repeated Login after a disclaimer subscribes again.
            this.controller.AuthorizationCompleted -= Controller_AuthorizationCompleted;
            formLoginInProgress = false;

            // Handles the outcome on the UI thread. An accepted disclaimer leads to one repeated
            // login and a refused one restores input. A passed login adds the account; otherwise
            // the error is shown and input is restored.
            Action action = () =>
            {
                try
                {
                    if (solrivikClientResult != null)
                    {
                        if (ApplicationUtils.LoginDisclaimerAvailable(solrivikClientResult))
                        {
                            try
                            {
                                if (ApplicationUtils.HandleLoginDisclaimer(solrivikClientResult, userAccount, controller, thisAddIn, this))
                                {
                                    // Login copies this flag into the account synchronously before
                                    // returning, so resetting it right after the call is enough.
                                    this.loginDisclaimerAccepted = true; // Prevent endless login disclaimer loop if accepting of the login disclaimer fails
                                    Login();
                                    this.loginDisclaimerAccepted = false;
                                }
                                else
                                {
                                    EnableInput(true);
                                }
                                // Returns only when disclaimer handling finishes. If it throws,
                                // the error is logged and processing falls through to the normal
                                // pass or fail handling below.
                                return;
                            }
                            catch (Exception e)
                            {
                                logger.Error("Processing the loging disclaimer failed." + e.ToString());
                            }
                        }

                        if (solrivikClientResult.Passed)
                        {
                            // The account is stored only after the login passed. If storing fails,
                            // a logged-in account is logged out again so no session is left for an
                            // account that was not added.
                            var addAccountResult = controller.AddNewSolrivikUserAccount(userAccount);

                            if (addAccountResult.Passed)
                            {
                                // Account successfully added 
                                DialogResult = DialogResult.OK;
                                this.Close();
                            }
                            else
                            {
                                // Something went wrong
                                if (userAccount != null && userAccount.IsLoggedIn)
                                {
                                    controller.Logout(userAccount);
                                }
                                MessageBoxUtils.ShowError(this, addAccountResult);
                                EnableInput(true);
                            }
                        }
                        else
                        {
                            if (solrivikClientResult is SolrivikClientAuthorisationResult)
                            {
                                // Authorisation results get the control passed in, so the helper
                                // can change what the control shows. Other failures only show an
                                // error box.
                                ApplicationUtils.HandleAuthAppStatusResponse(this, solrivikClientResult, ctrlAccount, userAccount);

                                EnableInput(true);
                            }
                            else
                            {
                                MessageBoxUtils.ShowError(this, solrivikClientResult);
                                EnableInput(true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception during result handling is shown in a dialog and input is
                    // restored.
                    var exceptionDialog = new ExceptionDialog(e);
                    exceptionDialog.ShowDialog();
                    EnableInput(true);
                }
            };

            // The completion may be raised off the UI thread, so the action is marshalled before
            // touching controls.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => action()));
            }
            else
            {
                action();
            }
        }

        private void AddAccountForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes started by the user are examined. Closing with DialogResult OK after
            // success does not reach either branch.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (formLoginInProgress)
                {
                    e.Cancel = true;
                }
                else
                {
                    // With no login running, the controller is told that authorization completed
                    // with a null account and a null result.
                    controller.OnAuthorizationCompleted(this, thisAddIn, null, null);
                }
            }

        }
    }
}
