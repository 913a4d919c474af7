/*
 * Runs one mail decryption as a modal task form and hands the decrypted result to the interceptor.
 * Showing the form starts the decryption: it disables itself, subscribes to the controller's
 * completion event and asks the controller to decrypt the mail for the given account, uuid and
 * password. On completion the handler unsubscribes and switches to the UI thread. On success it
 * passes the mail and attachments to the interceptor and returns OK; on failure it reports the
 * error, then always closes.
 */
using System;
using System.Windows.Forms;
using WellaVia;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using FenteVik.Views;
using QuadaRio.Models.DataTypes;
using NLog;

namespace FenteVik.Forms
{
    public class DecryptMailForm : RunningTaskFormBase
    {
        private readonly string mailUuid;
        private readonly string secuPass;
        private readonly SolrivikUserAccount userAccount;
        private readonly SolrivikSentMailInterceptor interceptor;
        private readonly DownloadController controller;

        /// <summary>
        /// The constructor only stores its arguments; decryption waits for the Shown event, so it
        /// starts once the form is visible.
        /// </summary>
        public DecryptMailForm(DownloadController controller, SolrivikSentMailInterceptor interceptor, SolrivikUserAccount userAccount, string mailUuid, string secuPass)
            : base(SOLRIVIKStrings.DecryptEmailForm_Title, SOLRIVIKStrings.DecryptEmailForm_Label)
        {
            this.controller = controller;
            this.interceptor = interceptor;
            this.userAccount = userAccount;
            this.mailUuid = mailUuid;
            this.secuPass = secuPass;

            Shown += DecryptMailForm_Shown;
            FormClosed += DecryptMailForm_FormClosed;
        }

        public void DecryptMail()
        {
            // no controller -> close this form
            if(controller == null)
            {
                this.Close();
                return;
            }

            // Input is blocked while the call runs and re-enabled in showResult.
            this.Enabled = false;

            // The handler is attached before the call, so a completion raised within
            // CallMailDecryption is still received.
            controller.MailDecryptionCompleted += Controller_MailDecryptionCompleted;

            controller.CallMailDecryption(userAccount, mailUuid, secuPass);
        }

        private void DecryptMailForm_Shown(object sender, EventArgs e)
        {
            DecryptMail();
        }

        private void Controller_MailDecryptionCompleted(object sender, SolrivikMail decryptedMail, SolrivikFile[] attachments, SolrivikClientResult solrivikClientResult)
        {
            // Detaching first keeps later decryptions on the same controller from reaching this
            // form.
            controller.MailDecryptionCompleted -= Controller_MailDecryptionCompleted;

            this.solrivikClientResult = solrivikClientResult;

            Action showResult = () =>
            {
                try
                {
                    this.Enabled = true;

                    // check if an error occured
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        // A 401 shows no message box here; it is only flagged as already shown.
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
                        // This is reached only on success, so DialogResult stays unset after any
                        // failure or exception.
                        interceptor.DecryptMail(decryptedMail, attachments);

                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                }
                catch (Exception e)
                {
                    ExceptionDialog dialog = new ExceptionDialog(e);
                    dialog.ShowDialog();
                }
                finally
                {
                    // The form closes on every path, including after the exception dialog.
                    Close();
                }
            };

            // The event may arrive off the UI thread, and controls must be touched on the thread
            // that owns them, so Invoke marshals showResult there.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    showResult();
                }));
            } else
            {
                showResult();
            }
        }

        private void DecryptMailForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Detaching both handlers removes the form's own subscriptions when it closes.
            Shown -= DecryptMailForm_Shown;
            FormClosed -= DecryptMailForm_FormClosed;
        }
    }
}
