/*
 * Shows the given recipients in a list and returns the chosen one through SelectedRecipient; OK is
 * usable only while an item is selected.
 */
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Lets the user pick the recipient who gets the submit ticket link; OK only with a selection.
    /// </summary>
    public class SelectSubmitTicketRecipientForm : SuppressMessageDialog
    {
        private readonly ListBox lstRecipients;

        public string SelectedRecipient
        {
            // Null when nothing is selected.
            get { return lstRecipients.SelectedItem as string; }
        }

        public SelectSubmitTicketRecipientForm(string[] recipients)
            : this(new ListBox { Height = 120 }, recipients)
        {
        }

        private SelectSubmitTicketRecipientForm(ListBox lstRecipients, string[] recipients)
            : base(SOLRIVIKStrings.SelectSubmitTicketRecipientForm_Title, SOLRIVIKStrings.SelectSubmitTicketRecipientForm_Description, lstRecipients, null)
        {
            this.lstRecipients = lstRecipients;
            Button btnOK = AddButton(SOLRIVIKStrings.OK, DialogResult.OK);
            AddButton(SOLRIVIKStrings.CANCEL, DialogResult.Cancel);

            lstRecipients.SelectedIndexChanged += (sender, e) => btnOK.Enabled = lstRecipients.SelectedIndex >= 0;
            lstRecipients.DoubleClick += (sender, e) =>
            {
                if (lstRecipients.SelectedIndex >= 0)
                {
                    DialogResult = DialogResult.OK;
                }
            };
            if (recipients != null)
            {
                lstRecipients.Items.AddRange(recipients);
            }
            btnOK.Enabled = false;
            // With a null or empty recipients array nothing is selected and OK stays disabled.
            // Otherwise, selecting index 0 raises SelectedIndexChanged, which enables OK.
            if (lstRecipients.Items.Count > 0)
            {
                lstRecipients.SelectedIndex = 0;
            }
        }
    }
}
