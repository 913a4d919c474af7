using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// The disclaimer dialog for downloads: accepting goes to the DownloadController. Closing
    /// without a successful acceptance leaves the "not accepted" failure as the result.
    /// </summary>
    public class DownloadDisclaimerAcceptanceDialog : DisclaimerAcceptanceDialog
    {
        private readonly SolrivikUserAccount userAccount;
        private readonly DownloadController controller;
        private readonly Disclaimer disclaimer;
        private bool acceptanceInProgress = false;

        public DownloadDisclaimerAcceptanceDialog(SolrivikUserAccount userAccount, DownloadController controller, string mailUuid, Disclaimer disclaimer)
            : base(null, userAccount, null, disclaimer)
        {
            this.userAccount = userAccount;
            this.controller = controller;
            this.disclaimer = disclaimer;
            // The acceptance is sent for this mail.
            if (disclaimer != null && string.IsNullOrWhiteSpace(disclaimer.MailUuid))
            {
                disclaimer.MailUuid = mailUuid;
            }

            Text = SOLRIVIKStrings.DownloadDisclaimerAcceptanceDialog_Title;
            Controls.Find("lblTermOfUse", true)[0].Text = SOLRIVIKStrings.DownloadDisclaimerAcceptanceDialog_Description;
            Controls.Find("chkAccept", true)[0].Text = SOLRIVIKStrings.DownloadDisclaimerAcceptanceDialog_CheckBox;
            SolrivikClientResult.Title = SOLRIVIKStrings.DownloadDisclaimerAcceptanceDialog_Title;
            SolrivikClientResult.Message = SOLRIVIKStrings.Error_DownloadDisclaimerNotAccepted;
        }

        protected override void AcceptDisclaimer()
        {
            if (controller != null)
            {
                acceptanceInProgress = true;
                EnableInput(false);
                controller.AcceptDownloadDisclaimerCompleted += Controller_AcceptDownloadDisclaimerCompleted;
                controller.CallAcceptDownloadDisclaimer(userAccount, disclaimer);
            }
        }

        private void Controller_AcceptDownloadDisclaimerCompleted(object sender, SolrivikClientResult result)
        {
            controller.AcceptDownloadDisclaimerCompleted -= Controller_AcceptDownloadDisclaimerCompleted;

            Action showResult = () =>
            {
                acceptanceInProgress = false;
                if (result != null && result.Passed)
                {
                    SolrivikClientResult.Result = result.Result;
                    SolrivikClientResult.Message = result.Message;
                    Close();
                }
                else
                {
                    EnableInput(true);
                    MessageBoxUtils.ShowError(this, result);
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

        /// <summary>
        /// Replaces the login dialog's closing handler, which reports to the AuthorizationController:
        /// here closing is only held off while the server answers.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (acceptanceInProgress && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }
    }
}
