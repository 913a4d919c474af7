using System.Collections.Generic;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Lists the recipients in excluded domains and asks whether to send normally: Yes closes
    /// with OK (normal send), No with Cancel (no send at all).
    /// </summary>
    public class ExcludedConfirmNormalSendDialog : SuppressMessageDialog
    {
        public bool DoNotAskAgain
        {
            get { return SuppressChecked; }
        }

        public ExcludedConfirmNormalSendDialog(List<string> recipientsInExcludedDomains)
            : base(SOLRIVIKStrings.SOLRIVIK_ConfirmationDialog_Title, SOLRIVIKStrings.Error_ExcludeDomainInRecipientsNormalSend,
                  CreateRecipientList(recipientsInExcludedDomains), SOLRIVIKStrings.SOLRIVIK_ConfirmationCheckboxText)
        {
            AddButton(SOLRIVIKStrings.YES, DialogResult.OK);
            AddButton(SOLRIVIKStrings.NO, DialogResult.Cancel);
        }

        private static ListBox CreateRecipientList(List<string> recipients)
        {
            var listBox = new ListBox { Height = 90, SelectionMode = SelectionMode.None };
            if (recipients != null)
            {
                listBox.Items.AddRange(recipients.ToArray());
            }
            return listBox;
        }
    }
}
