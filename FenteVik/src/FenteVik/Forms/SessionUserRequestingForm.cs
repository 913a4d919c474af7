/*
 * A form that fetches the session user for one account and closes itself when the answer arrives.
 * Showing the form calls RequestUser, which subscribes to the controller's completion event and
 * then starts the call. The completion handler unsubscribes and moves to the UI thread. On success
 * it stores the user and sets DialogResult.OK; on failure it shows an error unless the code is
 * 401. It then closes the form. Callers read SessionUser after an OK result.
 */
using QuadaRio.Models.DataTypes;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Windows.Forms;


namespace FenteVik.Forms
{
    public class SessionUserRequestingForm : RunningTaskFormBase
    {

        private readonly FenteVik.Controllers.SessionController controller;
        private readonly SolrivikUserAccount userAccount;
        /// <summary>
        /// Stays null unless the request completes without a failed result.
        /// </summary>
        private SolrivikUser sessionUser;

        public SolrivikUser SessionUser
        {
            get 
            {
                return sessionUser;

                
            }
        }



        public SessionUserRequestingForm(FenteVik.Controllers.SessionController controller, SolrivikUserAccount userAccount)
            : base(FenteVik.SOLRIVIKStrings.UserRequestingForm_Title, FenteVik.SOLRIVIKStrings.UserRequestingForm_Caption)
        {
            this.controller = controller;
            this.userAccount = userAccount;
            // Both handlers are detached again in SessionUserRequestingForm_FormClosed.
            this.Shown += SessionUserRequestingForm_Shown;
            this.FormClosed += SessionUserRequestingForm_FormClosed;
        }

        public void RequestUser()
        {
            if (this.controller != null)
            {
                // Clears any earlier result before a new request. Subscribing before the call
                // means a completion raised during CallGetSessionUser is still handled.
                this.solrivikClientResult = null;
                this.controller.GetSessionUserCompleted += Controller_GetSessionUserCompleted;
                this.controller.CallGetSessionUser(userAccount);
                return;
            }
            // Without a controller the form closes at once, and SessionUser stays null.
            this.Close();


        }



        private void SessionUserRequestingForm_Shown(object sender, EventArgs e)
        {
            this.RequestUser();
        }

        private void Controller_GetSessionUserCompleted(object sender, SolrivikUser user, SolrivikClientResult solrivikClientResult)
        {
            // Detaches first, so each RequestUser call handles exactly one completion.
            this.controller.GetSessionUserCompleted -= Controller_GetSessionUserCompleted;
            this.solrivikClientResult = solrivikClientResult;
            Action showResult = new Action(() =>
            {
                try
                {
                    this.Enabled = true;
                    // A null result counts as success. A 401 is only flagged as shown, with no
                    // dialog.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed)
                    {
                        if (solrivikClientResult.Code == 401)
                        {
                            solrivikClientResult.HasBeenShown = true;

                        }
                        else
                        {
                            FenteVik.Utils.MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                    else
                    {
                        this.sessionUser = user;
                        this.DialogResult = DialogResult.OK;
                    }
                    this.Close();

                }
                catch (Exception ex)
                {
                    ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                    exceptionDialog.ShowDialog(this);
                    exceptionDialog.Dispose();


                }

                // Reached after both the try and the catch, so an exception still closes the form.
                this.Close();
            });
            
            // The event may arrive off the UI thread; Invoke runs showResult on the UI thread and
            // waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    showResult.Invoke();
                }));

            }
            else
            {
                showResult.Invoke();
            }



        }

      


        #region Close Form


        private void SessionUserRequestingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Shown -= SessionUserRequestingForm_Shown;
            this.FormClosed -= SessionUserRequestingForm_FormClosed;
        }

        #endregion

        
        
    }
}
