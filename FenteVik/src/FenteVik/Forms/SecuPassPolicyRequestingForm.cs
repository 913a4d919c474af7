/*
 * Shows a running-task dialog that fetches the SecuPass policy hint for one user account through
 * the session controller, then closes itself when the answer arrives. Showing the form starts the
 * request. The controller later raises a completion event, and its handler moves to the UI thread,
 * reports any failure and, on success, keeps the hint and sets DialogResult to OK. Callers read
 * Hint after the form has closed.
 */
using System;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;

namespace FenteVik.Forms
{
    public class SecuPassPolicyRequestingForm : RunningTaskFormBase
    {
        private readonly SessionController controller;

        private readonly SolrivikUserAccount userAccount;
        /// <summary>
        /// Set only in the success branch of the completion handler, so it stays null after a
        /// failed or unauthorized request.
        /// </summary>
        private SolrivikTemplate hint;

        public SolrivikTemplate Hint
        {
            get { return hint; }
        }

        public SecuPassPolicyRequestingForm(SessionController controller, SolrivikUserAccount userAccount) : base(
            SOLRIVIKStrings.SecuPassPolicyRequestingForm_Title, SOLRIVIKStrings.SecuPassPolicyRequestingForm_Caption)
        {
            this.controller = controller;
            this.userAccount = userAccount;

            // event handling
            Shown += SecuPassPolicyRequestingForm_Shown;
            FormClosed += SecuPassPolicyRequestingForm_FormClosed;
        }

        public void RequestSecuPassPolicyHint()
        {
            // Without a controller the form closes at once and DialogResult is not set to OK, so
            // callers get no hint.
            if (controller != null)
            {
                solrivikClientResult = null;
                // The handler is attached before the call starts, so it is in place however soon
                // the controller completes.
                controller.GetSecuPassPolicyHintCompleted += Controller_GetSecuPassPolicyHintCompleted;
                controller.CallGetSecuPassPolicyHint(userAccount, this);
            }
            else
            {
                Close();
            }
        }

        private void SecuPassPolicyRequestingForm_Shown(object sender, EventArgs e)
        {
            RequestSecuPassPolicyHint();
        }

        private void Controller_GetSecuPassPolicyHintCompleted(object sender, SolrivikTemplate hint,
            SolrivikClientResult solrivikClientResult)
        {
            // Detaching first ties each request to one callback. RequestSecuPassPolicyHint
            // attaches the handler again if it is called for another try.
            controller.GetSecuPassPolicyHintCompleted -= Controller_GetSecuPassPolicyHintCompleted;
            this.solrivikClientResult = solrivikClientResult;

            System.Action showResult = () =>
            {
                try
                {
                    Enabled = true;

                    // A null result counts as success here, so the hint is kept and OK is set.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        // A 401 is only marked as shown and no message box is raised for it.
                        if (solrivikClientResult.Code == 401) // Unauthorized
                        {
                            solrivikClientResult.HasBeenShown = true;
                        }
                        else
                        {
                            // The shared result object gets a SecuPass-specific title before it is
                            // displayed.
                            solrivikClientResult.Title = SOLRIVIKStrings.Error_SecuPassPolicyNotRetrieved;
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                    else
                    {
                        this.hint = hint;
                        DialogResult = DialogResult.OK;
                    }

                    Close();
                }
                catch (Exception exception)
                {
                    var exceptionDialog = new ExceptionDialog(exception);
                    exceptionDialog.ShowDialog(this);
                    exceptionDialog.Dispose();
                }

                // This runs after the catch as well, so the form still closes once the exception
                // dialog is dismissed.
                Close();
            };

            // Invoke runs showResult on the form's UI thread and blocks the raising thread until
            // it returns. This covers a controller that raises the event from a worker thread.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { showResult.Invoke(); }));
            }
            else
            {
                showResult.Invoke();
            }
        }

        private void SecuPassPolicyRequestingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the form's handlers on its own events once it has closed.
            Shown -= SecuPassPolicyRequestingForm_Shown;
            FormClosed -= SecuPassPolicyRequestingForm_FormClosed;
        }
    }
}
