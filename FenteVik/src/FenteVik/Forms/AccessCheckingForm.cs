/*
 * Runs an access check for one user account and mail identifier while this progress form is open,
 * then closes it. Showing the form starts the check through the controller, and the completion
 * event stores the result and marshals handling back onto the UI thread. A passed check, or no
 * result at all, closes the form with DialogResult.OK. A failure closes it without OK, showing an
 * error first unless the code is 401.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public class AccessCheckingForm : RunningTaskFormBase
    {
        private readonly DownloadController controller;
        private readonly SolrivikUserAccount userAccount;
        private readonly string mailUuid;

        public AccessCheckingForm(DownloadController controller, SolrivikUserAccount userAccount, string mailUuid) : base(SOLRIVIKStrings.AccessCheckForm_Title,
            SOLRIVIKStrings.AccessCheckForm_Caption)
        {
            this.controller = controller;
            this.userAccount = userAccount;
            this.mailUuid = mailUuid;

            Shown += AccessCheckingForm_Shown;
            FormClosed += AccessCheckingForm_FormClosed;
        }

        /// <summary>
        /// Subscribes before calling, so a completion raised during the call still reaches the
        /// handler; with no controller the form just closes.
        /// </summary>
        public void CheckAccess()
        {
            if (controller != null)
            {
                // Clears the inherited result so a repeated check never leaves an earlier outcome
                // behind.
                solrivikClientResult = null;
                controller.AccessCheckCompleted += Controller_AccessCheckCompleted;
                controller.CallSecuAccessCheck(userAccount, mailUuid);
            }
            else
            {
                Close();
            }
        }

        private void AccessCheckingForm_Shown(object sender, EventArgs e)
        {
            CheckAccess();
        }

        private void Controller_AccessCheckCompleted(object sender, SolrivikClientResult solrivikClientResult)
        {
            // Unsubscribes first, so one call to CheckAccess handles exactly one completion.
            controller.AccessCheckCompleted -= Controller_AccessCheckCompleted;

            this.solrivikClientResult = solrivikClientResult;

            Action showResult = () =>
            {
                try
                {
                    Enabled = true;

                    // A 401 failure shows no box here and is only flagged as shown.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        if (solrivikClientResult.Code == 401)
                        {
                            solrivikClientResult.HasBeenShown = true;
                        }
                        else
                        {
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                    else
                    {
                        // Also reached when the result is null.
                        DialogResult = DialogResult.OK;
                    }

                    Close();
                }
                catch (Exception exception)
                {
                    using (var dialog = new ExceptionDialog(exception))
                    {
                        dialog.ShowDialog(this);
                    }

                    Close();
                }
            };

            // The event may fire on a worker thread, so UI work goes through Invoke.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate { showResult(); });
            }
            else
            {
                showResult();
            }
        }

        private void AccessCheckingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches the form's own handlers once it has closed.
            Shown -= AccessCheckingForm_Shown;
            FormClosed -= AccessCheckingForm_FormClosed;
        }
    }
}
