/*
 * Shows a running-task dialog that asks the submitbox controller for the session users' submitbox
 * of one account, then closes when the reply comes. Showing the form triggers RequestSubmitBox.
 * The controller's GetSessionUsersSubmitBoxCompleted event hands back the submitbox and a result,
 * and the handler processes them on the UI thread: it shows an error for a failure other than 401,
 * or keeps the submitbox and sets DialogResult to OK. SessionUsersSubmitbox is read by the caller
 * after closing.
 */
using System;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;

namespace FenteVik.Forms
{
    public class SessionUsersSubmitBoxRequestingForm : RunningTaskFormBase
    {
        private readonly SubmitboxController controller;

        private readonly SolrivikUserAccount userAccount;
        /// <summary>
        /// Holds the submitbox only after a null or passed result. Otherwise it stays null.
        /// </summary>
        private SolrivikSubmitbox sessionUsersSubmitbox;

        public SolrivikSubmitbox SessionUsersSubmitbox
        {
            get { return sessionUsersSubmitbox; }
        }

        public SessionUsersSubmitBoxRequestingForm(SubmitboxController controller, SolrivikUserAccount userAccount) : base(
            SOLRIVIKStrings.SubmitBoxRequestingForm_Title, SOLRIVIKStrings.SubmitBoxRequestingForm_Caption)
        {
            this.controller = controller;
            this.userAccount = userAccount;

            // event handling
            Shown += SessionUsersSubmitBoxRequestingForm_Shown;
            FormClosed += SessionUsersSubmitBoxRequestingForm_FormClosed;
        }

        public void RequestSubmitBox()
        {
            // A missing controller closes the form immediately, leaving DialogResult short of OK.
            if (controller != null)
            {
                solrivikClientResult = null;
                // The handler is subscribed before CallGetSessionUsersSubmitBox, so the completion
                // cannot be missed.
                controller.GetSessionUsersSubmitBoxCompleted += Controller_GetSessionUsersSubmitBoxCompleted;
                controller.CallGetSessionUsersSubmitBox(userAccount);
            }
            else
            {
                Close();
            }
        }

        private void SessionUsersSubmitBoxRequestingForm_Shown(object sender, EventArgs e)
        {
            RequestSubmitBox();
        }

        private void Controller_GetSessionUsersSubmitBoxCompleted(object sender, SolrivikSubmitbox submitBox,
            SolrivikClientResult solrivikClientResult)
        {
            // Unsubscribing at once means each RequestSubmitBox call is answered by a single
            // handler run.
            controller.GetSessionUsersSubmitBoxCompleted -= Controller_GetSessionUsersSubmitBoxCompleted;
            this.solrivikClientResult = solrivikClientResult;

            System.Action showResult = () =>
            {
                try
                {
                    Enabled = true;

                    // Only a non-null result that did not pass is treated as failure. A null
                    // result is stored as success.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        if (solrivikClientResult.Code == 401) // Unauthorized
                        {
                            // A 401 gets no message box here and is only marked as already shown.
                            solrivikClientResult.HasBeenShown = true;
                        }
                        else
                        {
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                    else
                    {
                        sessionUsersSubmitbox = submitBox;
                        // Callers test for OK before reading SessionUsersSubmitbox.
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

            // Invoke runs showResult on the thread that owns the form and blocks the event's
            // thread until it completes.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { showResult.Invoke(); }));
            }
            else
            {
                showResult.Invoke();
            }
        }

        private void SessionUsersSubmitBoxRequestingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unhooks the form's Shown and FormClosed handlers after the form closes.
            Shown -= SessionUsersSubmitBoxRequestingForm_Shown;
            FormClosed -= SessionUsersSubmitBoxRequestingForm_FormClosed;
        }
    }
}
