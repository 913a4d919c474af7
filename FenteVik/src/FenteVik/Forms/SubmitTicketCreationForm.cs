/*
 * Creates one submit ticket per unresolved recipient, in array order, starting when the form is
 * first shown. CreateNextTicket subscribes and asks the controller for the ticket at
 * recipientIndex. The completion handler filters by recipient, resolves the link into the mail on
 * the UI thread, then advances the index or jumps it to the end, and calls CreateNextTicket again.
 * At the end the form closes with OK if the last result passed and Cancel otherwise, and
 * SolrivikClientResult holds that result.
 */
using FenteVik.Controllers;
using FenteVik.Models;
using QuadaRio.Models.DataTypes;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Waiting dialog that creates a submit ticket for each unresolved Submitbox recipient, one
    /// after the other, and puts its link into the mail. Stops at the first failure; the caller
    /// shows a failed result.
    /// </summary>
    public class SubmitTicketCreationForm : RunningTaskFormBase
    {
        private readonly SolrivikUserAccount userAccount;
        private readonly SubmitboxController controller;
        private readonly string[] unresolvedRecipients;
        private readonly OutlookMailItem mailItem;
        /// <summary>
        /// Index of the recipient whose ticket is pending; setting it to the array length ends the
        /// loop.
        /// </summary>
        private int recipientIndex = 0;

        public SubmitTicketCreationForm(SolrivikUserAccount userAccount, SubmitboxController controller, string[] unresolvedRecipients, OutlookMailItem mailItem)
            : base(SOLRIVIKStrings.SubmitTicketCreationForm_Title, SOLRIVIKStrings.SubmitTicketCreationForm_Status)
        {
            this.userAccount = userAccount;
            this.controller = controller;
            this.unresolvedRecipients = unresolvedRecipients ?? new string[0];
            this.mailItem = mailItem;

            Shown += SubmitTicketCreationForm_Shown;
        }

        private void SubmitTicketCreationForm_Shown(object sender, EventArgs e)
        {
            Shown -= SubmitTicketCreationForm_Shown;
            // Starting from success means that an empty recipient list, or a missing controller,
            // closes the form at once with OK.
            solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);
            CreateNextTicket();
        }

        private void CreateNextTicket()
        {
            if (controller != null && recipientIndex < unresolvedRecipients.Length)
            {
                controller.SubmitTicketCreated += Controller_SubmitTicketCreated;
                controller.CallCreateSubmitTicketProcess(userAccount, unresolvedRecipients[recipientIndex]);
            }
            else
            {
                // Example: with three recipients where the second fails, the index jumps from 1 to
                // 3 and the form closes with Cancel, carrying that failure.
                DialogResult = solrivikClientResult.Passed ? DialogResult.OK : DialogResult.Cancel;
                Close();
            }
        }

        private void Controller_SubmitTicketCreated(object sender, string recipientEmail, SolrivikSubmitTicketProcess submitTicketProcess, SolrivikClientResult result)
        {
            // The controller is shared: only the answer for the recipient asked for counts.
            if (!string.Equals(recipientEmail, unresolvedRecipients[recipientIndex], StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // Unsubscribing only after a match keeps the form listening while answers for other
            // recipients pass by.
            controller.SubmitTicketCreated -= Controller_SubmitTicketCreated;

            Action resolveLink = () =>
            {
                try
                {
                    // A null result becomes an error that names the recipient.
                    solrivikClientResult = result ?? new SolrivikClientResult(SolrivikClientResult.Outcome.Error, string.Format(SOLRIVIKStrings.Error_SubmitboxTicketUnknownError, Environment.NewLine, recipientEmail), SOLRIVIKStrings.Error_SubmitboxTicketTitle);
                    if (solrivikClientResult.Passed)
                    {
                        // Writes the ticket link into the mail body (UI thread, COM).
                        solrivikClientResult = controller.ResolveSubmitLink(userAccount, recipientEmail, submitTicketProcess?.Uuid, mailItem);
                    }
                    if (solrivikClientResult.Passed)
                    {
                        recipientIndex++;
                    }
                    else
                    {
                        // Jumping to the end stops the loop at the first failure.
                        recipientIndex = unresolvedRecipients.Length;
                    }
                }
                catch (Exception exception)
                {
                    // The exception message takes the place that the recipient has in the
                    // null-result error.
                    solrivikClientResult = new SolrivikClientResult(SolrivikClientResult.Outcome.Error, string.Format(SOLRIVIKStrings.Error_SubmitboxTicketUnknownError, Environment.NewLine, exception.Message), SOLRIVIKStrings.Error_SubmitboxTicketTitle);
                    recipientIndex = unresolvedRecipients.Length;
                }
                CreateNextTicket();
            };

            // The completion usually arrives on a worker thread.
            if (InvokeRequired)
            {
                // BeginInvoke returns at once, so the worker thread is not held while the link is
                // written and the next request starts.
                BeginInvoke((MethodInvoker)delegate { resolveLink(); });
            }
            else
            {
                resolveLink();
            }
        }
    }
}
