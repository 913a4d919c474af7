using FenteVik.Controllers;
using FenteVik.EventHandlers;
using FenteVik.Forms;
using FenteVik.Interfaces;
using FenteVik.Models;
using FenteVik.UserControls;
using QuadaRio;
using QuadaRio.Models.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Forms;

namespace FenteVik.Utils
{
    public static class ApplicationUtils
    {
        public static string GetUserAgentString()
        {
            return "SOLRIVIK-Outlook-Add-In/" + GetAssemblyFileVersion();
        }

        public static string GetAssemblyFileVersion()
        {
            Assembly assembly = typeof(ApplicationUtils).Assembly;
            return assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The .NET Framework version the add-in was built for (e.g. 4.8), or null if unknown.
        /// </summary>
        public static Version GetTargetFrameworkVersion()
        {
            string frameworkName = typeof(ApplicationUtils).Assembly.GetCustomAttribute<TargetFrameworkAttribute>()?.FrameworkName;
            return frameworkName == null ? null : new FrameworkName(frameworkName).Version;
        }

        public static string RemovingTrailingSlashIfPresent(string value)
        {
            return value != null && value.EndsWith("/") ? value.Substring(0, value.Length - 1) : value;
        }

        public static void BlockWindow(IWin32Window window)
        {
            OnWindowThread(window, control => control.Enabled = false);
        }

        public static void UnblockWindow(IWin32Window window)
        {
            OnWindowThread(window, control => control.Enabled = true);
        }

        public static void MinimizeWindow(IWin32Window window)
        {
            OnWindowThread(window, control =>
            {
                Form form = control.FindForm();
                if (form != null)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            });
        }

        /// <summary>
        /// Shows or hides the close button of a window of this process; other windows are left
        /// alone.
        /// </summary>
        public static void SetNativeCloseButtonEnabled(IntPtr hwnd, bool enabled)
        {
            if (Control.FromHandle(hwnd) is Form form)
            {
                OnWindowThread(form, control => form.ControlBox = enabled);
            }
        }

        /// <summary>
        /// Runs the action for a window that is a managed control of this process, on the control's
        /// thread. Any other window is left alone.
        /// </summary>
        private static void OnWindowThread(IWin32Window window, Action<Control> action)
        {
            Control control = window as Control ?? (window == null ? null : Control.FromHandle(window.Handle));
            if (control == null || control.IsDisposed)
            {
                return;
            }
            if (control.InvokeRequired)
            {
                control.Invoke(action, control);
            }
            else
            {
                action(control);
            }
        }

        /// <summary>
        /// Common dialogs need a single-threaded apartment; on any other thread the dialog is shown
        /// from a new STA thread.
        /// </summary>
        public static DialogResult ShowDialogInSTA(SaveFileDialog dialog, IWin32Window owner)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return dialog.ShowDialog(owner);
            }
            DialogResult result = DialogResult.Cancel;
            Thread thread = new Thread(() => result = dialog.ShowDialog(owner));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return result;
        }

        /// <summary>
        /// The codes of the Authorization-Error and Authorization-Errors headers of a failed login.
        /// </summary>
        internal static List<string> GetAuthorizationErrorCodes(SolrivikClientResult result)
        {
            List<string> codes = new List<string>();
            Dictionary<string, string> metadata = (result as SolrivikClientAuthorisationResult)?.Metadata;
            if (metadata != null)
            {
                foreach (string header in new[] { Const.HEADER_AUTHORIZATION_ERROR, Const.HEADER_AUTHORIZATION_ERRORS })
                {
                    if (metadata.TryGetValue(header, out string value) && value != null)
                    {
                        codes.AddRange(value.Split(',').Select(code => code.Trim()));
                    }
                }
            }
            return codes;
        }

        public static bool LoginDisclaimerAvailable(SolrivikClientResult result)
        {
            return GetAuthorizationErrorCodes(result).Contains(Const.LOGIN_DISCLAIMER_REQUIRED);
        }

        /// <summary>
        /// Asks the user to accept the login disclaimer carried in result.Object. For an account
        /// that is not logged in the acceptance is only recorded here and goes with the next login;
        /// otherwise the dialog sends it through the controller. Returns whether it was accepted.
        /// </summary>
        public static bool HandleLoginDisclaimer(SolrivikClientResult result, SolrivikUserAccount userAccount, AuthorizationController controller,
            ISolleVoAddIn thisAddIn, IWin32Window owner)
        {
            bool thinMode = userAccount == null || !userAccount.IsLoggedIn;
            using (var dialog = new DisclaimerAcceptanceDialog(thisAddIn, userAccount, controller, result?.Object as Disclaimer, thinMode))
            {
                dialog.ShowDialog(owner);
                return dialog.SolrivikClientResult != null && dialog.SolrivikClientResult.Passed;
            }
        }

        /// <summary>
        /// Reacts to a failed login: asks for the authenticator-app code or the e-mailed
        /// verification code in the account control, or shows the error.
        /// </summary>
        public static void HandleAuthAppStatusResponse(Form owner, SolrivikClientResult result, AccountUserControl accountControl, SolrivikUserAccount userAccount)
        {
            List<string> codes = GetAuthorizationErrorCodes(result);
            if (codes.Contains(Const.ACCOUNT_VERIFICATION_USER_DISABLED))
            {
                LoginVerificationEmailWatcher.Stop();
                accountControl.AuthAppCode = string.Empty;
                accountControl.ShowEmailValidationCode(false, false);
                MessageBoxUtils.ShowError(owner, SOLRIVIKStrings.LoginForm_EmailValidationUserDisabled, SOLRIVIKStrings.AuthenticationFailed_Title, MessageBoxIcon.Error);
            }
            else if (codes.Contains(Const.WRONG_ACCOUNT_VERIFICATION_CODE) || codes.Contains(Const.ACCOUNT_VERIFICATION_REQUIRED))
            {
                accountControl.ShowEmailValidationCode(true, codes.Contains(Const.WRONG_ACCOUNT_VERIFICATION_CODE));
                LoginVerificationEmailWatcher.Start();
            }
            else if (codes.Contains(Const.TFA_AUTH_APP_AUTHORIZATION_FAILED))
            {
                accountControl.ShowAuthAppCode(true);
                if (!string.IsNullOrWhiteSpace(userAccount?.AuthAppCode))
                {
                    accountControl.ShowAuthAppCodeMessage(SOLRIVIKStrings.LoginForm_TfaAuthAppError);
                }
            }
            else
            {
                var authResult = result as SolrivikClientAuthorisationResult;
                if (!string.IsNullOrWhiteSpace(authResult?.LinkUrl))
                {
                    // The link leads to the web login, where e.g. the authenticator app is registered.
                    if (MessageBox.Show(owner, result.Message + Environment.NewLine + Environment.NewLine + authResult.LinkText, result.Title,
                        MessageBoxButtons.OKCancel, result.GetIcon()) == DialogResult.OK)
                    {
                        MessageBoxUtils.ShowWebPage(authResult.LinkUrl);
                    }
                }
                else
                {
                    MessageBoxUtils.ShowError(owner, result);
                }
                if (codes.Contains(Const.TFA_AUTH_APP_REGISTRATION_REQUIRED))
                {
                    accountControl.ShowAuthAppCode(true);
                }
            }
        }
    }
}
