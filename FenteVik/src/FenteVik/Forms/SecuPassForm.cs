/*
 * Asks for the SecuPass and lets the DownloadController verify it by requesting the decrypted
 * private key. Clicking OK locks the input and subscribes to the completion event. The handler
 * unsubscribes, moves to the UI thread and then accepts the SecuPass, closes on 401, or shows the
 * error and unlocks the input. Each answer is tracked as an AmpliSecuPassEnteredEvent through the
 * user account, and FormClosing tracks a cancel when no SecuPass was accepted. checkInProgress
 * blocks closes by the user while a check is pending.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Asks for the SecuPass and checks it by letting the server decrypt the private key. A wrong
    /// SecuPass is shown and may be entered again; SecuPass stays null unless the check passed.
    /// </summary>
    public class SecuPassForm : SuppressMessageDialog
    {
        private readonly DownloadController controller;
        private readonly SolrivikUserAccount userAccount;
        private readonly string uuid;
        private readonly string source;
        private readonly TextBox txtSecuPass;
        private readonly Button btnOK;
        private bool checkInProgress = false;
        private string secuPass;
        private SolrivikClientResult solrivikClientResult;

        public string SecuPass
        {
            get { return secuPass; }
        }

        public SolrivikClientResult SolrivikClientResult
        {
            get { return solrivikClientResult; }
        }

        public SecuPassForm(DownloadController controller, SolrivikUserAccount userAccount, string uuid, string source)
            : this(controller, userAccount, uuid, source, new TextBox { UseSystemPasswordChar = true })
        {
        }

        private SecuPassForm(DownloadController controller, SolrivikUserAccount userAccount, string uuid, string source, TextBox txtSecuPass)
            : base(SOLRIVIKStrings.SecuPassForm_Title, SOLRIVIKStrings.SecuPassForm_Label, txtSecuPass, null)
        {
            this.controller = controller;
            this.userAccount = userAccount;
            this.uuid = uuid;
            this.source = source;
            this.txtSecuPass = txtSecuPass;

            // Closing without a checked SecuPass counts as a failure.
            solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail, SOLRIVIKStrings.Error_CannotDownloadWithoutSecuPass, SOLRIVIKStrings.Error_SecuPass);

            // DialogResult.None keeps the dialog open while the check runs. AddButton then does
            // not choose this button as AcceptButton, hence the explicit assignment.
            btnOK = AddButton(SOLRIVIKStrings.OK, DialogResult.None);
            AcceptButton = btnOK;
            AddButton(SOLRIVIKStrings.CANCEL, DialogResult.Cancel);
            btnOK.Enabled = false;
            btnOK.Click += btnOK_Click;
            // OK is enabled only while the box holds text.
            txtSecuPass.TextChanged += (sender, e) => btnOK.Enabled = txtSecuPass.TextLength > 0;
            FormClosing += SecuPassForm_FormClosing;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Without a controller the click does nothing.
            if (controller != null && txtSecuPass.TextLength > 0)
            {
                checkInProgress = true;
                EnableInput(false);
                controller.DecryptedPrivateKeyDownloadCompleted += Controller_DecryptedPrivateKeyDownloadCompleted;
                controller.CallGetDecryptedPrivateKey(userAccount, txtSecuPass.Text);
            }
        }

        private void EnableInput(bool enabled)
        {
            txtSecuPass.Enabled = enabled;
            btnOK.Enabled = enabled && txtSecuPass.TextLength > 0;
            UseWaitCursor = !enabled;
        }

        private void Controller_DecryptedPrivateKeyDownloadCompleted(object sender, byte[] decryptedPrivateKeyBytes, SolrivikClientResult result)
        {
            controller.DecryptedPrivateKeyDownloadCompleted -= Controller_DecryptedPrivateKeyDownloadCompleted;

            Action showResult = () =>
            {
                // Cleared first so that the FormClosing guard does not cancel the Close in the 401
                // branch.
                checkInProgress = false;
                try
                {
                    bool passed = result != null && result.Passed;
                    // One tracking event is sent per answer, success or error; a 401 also counts
                    // as an error.
                    userAccount.AmpliTrack(new AmpliSecuPassEnteredEvent(uuid, passed ? AmpliSecuPassEnteredEvent.DIALOG_RESULT_SUCCESS : AmpliSecuPassEnteredEvent.DIALOG_RESULT_ERROR, source));
                    if (passed)
                    {
                        // The SecuPass is kept only after a passed check, so it stays null for
                        // every other outcome.
                        secuPass = txtSecuPass.Text;
                        solrivikClientResult = result;
                        DialogResult = DialogResult.OK;
                    }
                    else if (result != null && result.Code == 401)
                    {
                        // The caller signs in again and asks anew.
                        solrivikClientResult = result;
                        Close();
                    }
                    else
                    {
                        EnableInput(true);
                        MessageBoxUtils.ShowError(this, result);
                        txtSecuPass.SelectAll();
                        txtSecuPass.Focus();
                    }
                }
                catch (Exception exception)
                {
                    using (var exceptionDialog = new ExceptionDialog(exception))
                    {
                        exceptionDialog.ShowDialog(this);
                    }
                    EnableInput(true);
                }
            };

            // The completion usually arrives on a worker thread.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate { showResult(); });
            }
            else
            {
                showResult();
            }
        }

        private void SecuPassForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (checkInProgress && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            else if (secuPass == null && solrivikClientResult.Code != 401)
            {
                // A cancel is tracked only when nothing was accepted and the 401 path was not
                // taken, since that path already tracked an error. Closing after an earlier wrong
                // entry therefore tracks a cancel as well.
                userAccount?.AmpliTrack(new AmpliSecuPassEnteredEvent(uuid, AmpliSecuPassEnteredEvent.DIALOG_RESULT_CANCEL, source));
            }
        }
    }
}
