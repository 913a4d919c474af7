using FenteVik.Helper;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Asks whether to send with SOLRIVIK: Yes, No (normal send) or Cancel, like the plain
    /// message box the caller falls back to. "Do not ask again" keeps the answer in the settings
    /// (Yes: always send with SOLRIVIK, No: stop asking), which the settings dialog can undo.
    /// </summary>
    public class ConfirmNormalSendDialog : SuppressMessageDialog
    {
        public ConfirmNormalSendDialog()
            : base(SOLRIVIKStrings.SOLRIVIK_ConfirmationDialog_Title, SOLRIVIKStrings.Outlook_SendWithSolrivik, null, SOLRIVIKStrings.SOLRIVIK_ConfirmationCheckboxText)
        {
            AddButton(SOLRIVIKStrings.YES, DialogResult.Yes);
            AddButton(SOLRIVIKStrings.NO, DialogResult.No);
            AddButton(SOLRIVIKStrings.CANCEL, DialogResult.Cancel);
            FormClosed += ConfirmNormalSendDialog_FormClosed;
        }

        private void ConfirmNormalSendDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (SuppressChecked && (DialogResult == DialogResult.Yes || DialogResult == DialogResult.No))
            {
                if (DialogResult == DialogResult.Yes)
                {
                    ApplicationSettings.Default.SettingsAutoSendSolrivik = true;
                }
                else
                {
                    ApplicationSettings.Default.SettingsAskForSolrivik = false;
                }
                ApplicationSettings.Default.Save();
            }
        }
    }
}
