using FenteVik.Controllers;
using FenteVik.Interfaces;
using FenteVik.Models;
using QuadaRio.Models.Enums;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Changes the SecuPass: the current one, the new one twice (checked against the policy), then
    /// the server re-encrypts the keys while each step is shown.
    /// </summary>
    public class ChangeSecuPassForm : RegisterSecuPassForm
    {
        private readonly Label lblStatus = new Label { AutoSize = true, Visible = false, Margin = new Padding(3, 12, 3, 3) };
        private readonly ProgressBar progressBar = new ProgressBar { Visible = false, Anchor = AnchorStyles.Left | AnchorStyles.Right, Style = ProgressBarStyle.Marquee };

        public ChangeSecuPassForm(ISolleVoAddIn thisAddIn, SessionController controller, SolrivikUserAccount userAccount)
            : base(thisAddIn, controller, userAccount, SOLRIVIKStrings.ChangeSecuPassForm_lblOldSecuPass)
        {
            Text = SOLRIVIKStrings.ChangeSecuPassForm_Title;
            lblCaption.Text = SOLRIVIKStrings.ChangeSecuPassForm_Caption;
            btnOK.Text = SOLRIVIKStrings.ChangeSecuPassForm_btnChange;
            AddRow(lblStatus);
            AddRow(progressBar);
        }

        protected override void EnableInput(bool enabled)
        {
            base.EnableInput(enabled);
            lblStatus.Visible = !enabled;
            progressBar.Visible = !enabled;
            lblCaption.Text = enabled ? SOLRIVIKStrings.ChangeSecuPassForm_Caption : SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_Caption;
        }

        protected override void Submit(string secuPass)
        {
            ShowProgress(null, 0, 0);
            controller.ChangeSecuPassCompleted += Controller_ChangeSecuPassCompleted;
            controller.CallChangeSecuPass(userAccount, txtCurrentSecuPass.Text, secuPass, Controller_SecuPassChangeProgress);
        }

        private void Controller_SecuPassChangeProgress(SecuPassChangeStatus status, int accessDescriptorsIndex, int accessDescriptorsTotal)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ShowProgress(status, accessDescriptorsIndex, accessDescriptorsTotal); });
            }
            else
            {
                ShowProgress(status, accessDescriptorsIndex, accessDescriptorsTotal);
            }
        }

        /// <summary>
        /// No status yet: the current SecuPass is being checked. Steps over the access
        /// descriptors show how many are done.
        /// </summary>
        private void ShowProgress(SecuPassChangeStatus? status, int index, int total)
        {
            switch (status)
            {
                case null: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusCheckEnteredSecuPass; break;
                case SecuPassChangeStatus.GettingUser: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusCheckingSessionUser; break;
                case SecuPassChangeStatus.DeletingObsoleteKeys:
                case SecuPassChangeStatus.DeletingOldKeys: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusDeletingObsolete; break;
                case SecuPassChangeStatus.CreatingNewKeyPair: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusCreatingNewKeyPair; break;
                case SecuPassChangeStatus.LockingPublicKey: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusLockingKey; break;
                case SecuPassChangeStatus.GettingAccessDescriptors: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusGettingAllAccessDescriptors; break;
                case SecuPassChangeStatus.GettingDecryptedPrivateKey: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusDecryptingPrivateKey; break;
                case SecuPassChangeStatus.CloningAccessDescriptors: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusCloning; break;
                case SecuPassChangeStatus.SavingClonedAccessDescriptors: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusSaveNewAccessDescriptors; break;
                case SecuPassChangeStatus.UpdatingKeyPair: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusUpdatingKey; break;
                case SecuPassChangeStatus.UnlockingPublicKey: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusUnlocking; break;
                case SecuPassChangeStatus.RefreshingUser: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusRefreshingCache; break;
                case SecuPassChangeStatus.ChangeSuccessful: lblStatus.Text = SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusSuccess; break;
            }

            if (total > 0)
            {
                progressBar.Style = ProgressBarStyle.Blocks;
                progressBar.Maximum = total;
                progressBar.Value = System.Math.Min(System.Math.Max(index, 0), total);
            }
            else
            {
                progressBar.Style = ProgressBarStyle.Marquee;
            }
        }

        private void Controller_ChangeSecuPassCompleted(object sender, string newSecuPass, SolrivikClientResult solrivikClientResult)
        {
            controller.ChangeSecuPassCompleted -= Controller_ChangeSecuPassCompleted;
            ShowResult(solrivikClientResult, SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusSuccess, SOLRIVIKStrings.Error_CannotChangeSecuPass);
        }
    }
}
