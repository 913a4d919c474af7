/*
 * Shows a running-task dialog that loads the client configuration for one user account from the
 * server through the settings controller, then closes when the load reports back. The request
 * starts when the form is shown. The answer comes through the controller's
 * GetSessionClientConfigCompleted event, whose handler marshals to the UI thread, shows any error
 * and, on success, keeps the configuration and sets DialogResult to OK. ClientConfig is meant to
 * be read after the dialog closes.
 */
using System;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;

namespace FenteVik.Forms
{
    public class SessionClientConfigRequestingForm : RunningTaskFormBase
    {
        private readonly SettingsController controller;

        private readonly SolrivikUserAccount userAccount;
        /// <summary>
        /// Assigned only when the result is null or passed, so it remains null after any failed
        /// request.
        /// </summary>
        private ClientConfig clientConfig;

        public ClientConfig ClientConfig
        {
            get { return clientConfig; }
        }

        public SessionClientConfigRequestingForm(SettingsController controller, SolrivikUserAccount userAccount) : base(
            SOLRIVIKStrings.ClientConfigRequestingForm_Title, SOLRIVIKStrings.ClientConfigRequestingForm_Caption)
        {
            this.controller = controller;
            this.userAccount = userAccount;

            // event handling
            Shown += SessionClientConfigRequestingForm_Shown;
            FormClosed += SessionClientConfigRequestingForm_FormClosed;
        }

        public void RequestClientConfig()
        {
            // With no controller the form closes right away without an OK result.
            if (controller != null)
            {
                solrivikClientResult = null;
                // The request goes out through CallLoadClientSettingsFromServer, but the answer
                // arrives on GetSessionClientConfigCompleted. The handler is attached before the
                // call.
                controller.GetSessionClientConfigCompleted += Controller_GetSessionClientConfigCompleted;
                controller.CallLoadClientSettingsFromServer(userAccount);
            }
            else
            {
                Close();
            }
        }

        private void SessionClientConfigRequestingForm_Shown(object sender, EventArgs e)
        {
            RequestClientConfig();
        }

        private void Controller_GetSessionClientConfigCompleted(object sender, ClientConfig clientConfig,
            SolrivikClientResult solrivikClientResult)
        {
            // Detached on arrival so one request yields one callback. Calling RequestClientConfig
            // again re-attaches it.
            controller.GetSessionClientConfigCompleted -= Controller_GetSessionClientConfigCompleted;
            this.solrivikClientResult = solrivikClientResult;

            System.Action showResult = () =>
            {
                try
                {
                    Enabled = true;

                    // A null result takes the success branch.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        // An unauthorized result is flagged HasBeenShown instead of being
                        // displayed.
                        if (solrivikClientResult.Code == 401)
                        {
                            // unauthorized => 401
                            solrivikClientResult.HasBeenShown = true;
                        }
                        else
                        {
                            // Unlike the policy-hint form, no title is set before the error is
                            // shown.
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                    else
                    {
                        this.clientConfig = clientConfig;
                        // Callers should check for OK before trusting ClientConfig.
                        DialogResult = DialogResult.OK;
                    }

                    // close RunningTaskFormBase
                    Close();
                }
                catch (Exception exception)
                {
                    var exceptionDialog = new ExceptionDialog(exception);
                    exceptionDialog.ShowDialog(this);
                    exceptionDialog.Dispose();
                }

                // close
                Close();
            };

            // The completion may arrive off the UI thread. Invoke marshals showResult to the
            // form's thread and waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { showResult.Invoke(); }));
            }
            else
            {
                showResult.Invoke();
            }
        }

        private void SessionClientConfigRequestingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Drops the form's own event subscriptions once it has closed.
            Shown -= SessionClientConfigRequestingForm_Shown;
            FormClosed -= SessionClientConfigRequestingForm_FormClosed;
        }
    }
}
