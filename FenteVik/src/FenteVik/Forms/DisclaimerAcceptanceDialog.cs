/*
 * Shows a disclaimer and lets the user accept it by ticking a checkbox and pressing confirm. The
 * constructor fills in the texts and presets a failed result, so closing without accepting reports
 * failure. In thin mode, confirming marks success locally and closes. Otherwise it asks the
 * authorization controller to record acceptance and waits for its completion event. That event is
 * brought onto the UI thread and either closes the form or re-enables input and shows the error. A
 * user-reason close with no request pending passes the current result back to the controller.
 */
using FenteVik.Interfaces;
using FenteVik.Models;
using QuadaRio.Models.DataTypes;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public partial class DisclaimerAcceptanceDialog : Form
    {
        #region Variables

        private ISolleVoAddIn thisAddIn;
        private Disclaimer disclaimer;
        private Controllers.AuthorizationController controller;
        private SolrivikClientResult solrivikClientResult;
        private SolrivikUserAccount userAccount;
        /// <summary>
        /// Set while the controller request runs; the closing handler cancels user closes while it
        /// is true.
        /// </summary>
        private bool acceptanceInProgress = false;
        /// <summary>
        /// When true, confirming skips the controller call and succeeds locally.
        /// </summary>
        private bool thinMode = false;
        #endregion

        #region Properties

        public static DisclaimerAcceptanceDialog Instance { get; set; }

        /// <summary>
        /// Gets the solrivik query result.
        /// </summary>
        /// <value>
        /// The solrivik query result.
        /// </value>
        public SolrivikClientResult SolrivikClientResult { get { return solrivikClientResult; } }
        #endregion

        public DisclaimerAcceptanceDialog(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, Controllers.AuthorizationController controller, QuadaRio.Models.DataTypes.Disclaimer disclaimer, bool thinMode = false)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                this.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());

                this.thisAddIn = thisAddIn;
                this.userAccount = userAccount;

                this.controller = controller;
                this.disclaimer = disclaimer;
                this.thinMode = thinMode;

                this.Text = SOLRIVIKStrings.DisclaimerAcceptanceDialog_Title;
                this.lblTermOfUse.Text = SOLRIVIKStrings.DisclaimerAcceptanceDialog_Description;
                this.chkAccept.Text = SOLRIVIKStrings.DisclaimerAcceptanceDialog_CheckBox;
                this.btnConfirm.Text = SOLRIVIKStrings.CONFIRM;

                if (disclaimer != null)
                {
                    this.txtDisclaimer.Text = disclaimer.DisclaimerText;
                }

                // Preset failure, so closing before a successful acceptance reports that the
                // disclaimer was not accepted; the server name in the message is empty when no
                // account is given.
                solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail);
                solrivikClientResult.Title = SOLRIVIKStrings.DisclaimerAcceptanceDialog_Title;
                string server = "";
                if (this.userAccount != null)
                {
                    server = this.userAccount.Server;
                }
                solrivikClientResult.Message = string.Format(SOLRIVIKStrings.Error_DisclaimerNotAccepted, server);
            }
        }

        protected virtual void AcceptDisclaimer()
        {
            // Outside thin mode, nothing happens unless the account is logged in and a controller
            // exists, and input stays enabled so confirm can be pressed again.
            if (!thinMode)
            {
                if ((userAccount != null) && (userAccount.IsLoggedIn))
                {
                    if (controller != null)
                    {
                        acceptanceInProgress = true;

                        EnableInput(false);

                        // Subscribe before starting the call so a completion raised during it is
                        // not missed; the handler unsubscribes itself.
                        controller.AcceptDisclaimerCompleted += Controller_AcceptDisclaimerCompleted;
                        controller.CallAcceptLoginDisclaimer(thisAddIn, userAccount, disclaimer);
                    }
                }
            }
            else
            {
                // Close() raises FormClosing with CloseReason.UserClosing, so the closing handler
                // hands this Success result to the controller.
                SolrivikClientResult.Result = SolrivikClientResult.Outcome.Success;
                this.Close();
            }
        }

        protected virtual void EnableInput(bool enabled)
        {
            this.chkAccept.Enabled = enabled;
            this.btnConfirm.Enabled = enabled;
        }

        private void btnConfirm_Click(object sender, EventArgs e)
        {
            if (this.chkAccept.Checked)
            {
                AcceptDisclaimer();
            }
        }

        /// <summary>
        /// Callback from worker thread when disclaimer acceptance completes.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="userAccount">Current user account</param>
        /// <param name="solrivikClientResult">Result object</param>
        private void Controller_AcceptDisclaimerCompleted(object sender, SolrivikUserAccount userAccount, SolrivikClientResult solrivikClientResult)
        {
            // Unsubscribing here keeps a later confirm from attaching a second handler to the same
            // controller event.
            controller.AcceptDisclaimerCompleted -= Controller_AcceptDisclaimerCompleted;

            // Cleared before showResult closes the form, because the closing handler would
            // otherwise cancel that close.
            acceptanceInProgress = false;

            Action showResult = () =>
            {
                try
                {
                    this.solrivikClientResult = solrivikClientResult;

                    if (this.solrivikClientResult != null)
                    {
                        if (solrivikClientResult.Passed)
                        {
                            this.Close();
                        }
                        else
                        {
                            // The checkbox is still checked, so re-enabling both controls lets the
                            // user retry at once.
                            EnableInput(true);

                            Utils.MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var exceptionDialog = new ExceptionDialog(ex);
                    exceptionDialog.ShowDialog();
                }
            };

            // The event may arrive on a worker thread; Invoke runs the UI work on the form's
            // thread and waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    showResult();
                });
            }
            else
            {
                showResult();
            }
        }

        private void DisclaimerAcceptanceDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user-reason closes, which include the Close() calls in this class, report back;
            // other close reasons end without notifying the controller.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (acceptanceInProgress)
                {
                    e.Cancel = true;
                }
                else
                {
                    if (controller != null)
                    {
                        // Sends the stored result, which is still the preset failure unless a
                        // completion or a thin-mode acceptance replaced it.
                        controller.OnAcceptDisclaimerCompleted(this, this.thisAddIn, userAccount, this.solrivikClientResult);
                    }
                }
            }
        }

        private void chkAccept_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps confirm usable only while the box is ticked; btnConfirm_Click checks the box
            // again before accepting.
            this.btnConfirm.Enabled = this.chkAccept.Checked;
        }
    }
}
