/*
 * Edits the Submitbox name and active flag and shows the resulting address as the name is typed.
 * ShowUrl recomputes the address and the Save button state from the name and saveInProgress;
 * EnableInput toggles saveInProgress and then calls ShowUrl. Save sends a new SolrivikSubmitbox
 * built from the inputs and waits for the controller's completion event. That event is handled on
 * the UI thread and closes with OK on success or shows the error. The submitbox passed in is only
 * read here.
 */
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Edits the user's Submitbox (name, active) and shows its address. Save sends the changes to
    /// the server and closes on success; a failure is shown and the dialog stays open.
    /// </summary>
    public class SubmitboxSettingsForm : Form
    {
        private readonly SubmitboxController controller;
        private readonly SolrivikUserAccount userAccount;
        private readonly SolrivikSubmitbox submitbox;
        private readonly TextBox txtName;
        private readonly CheckBox chkActive;
        private readonly TextBox txtUrl;
        private readonly Button btnSave;
        private bool saveInProgress = false;

        public SubmitboxSettingsForm(SubmitboxController controller, SolrivikUserAccount userAccount, SolrivikSubmitbox submitbox)
        {
            this.controller = controller;
            this.userAccount = userAccount;
            // A null submitbox is replaced by an empty one, so the later reads of Name, Enabled
            // and RandomUrlPart need no null checks.
            this.submitbox = submitbox ?? new SolrivikSubmitbox();

            SuspendLayout();
            Text = SOLRIVIKStrings.SubmitboxForm_Title;
            Icon = Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Location = new Point(10, 10) };
            txtName = new TextBox { Width = 320, Text = this.submitbox.Name };
            chkActive = new CheckBox { AutoSize = true, Text = SOLRIVIKStrings.SubmitboxForm_Active, Checked = this.submitbox.Enabled };
            txtUrl = new TextBox { Width = 320, ReadOnly = true };
            layout.Controls.Add(new Label { AutoSize = true, Text = SOLRIVIKStrings.SubmitboxForm_Name, Anchor = AnchorStyles.Left });
            layout.Controls.Add(txtName);
            // Empty labels fill the left column so that the address box and the checkbox line up
            // under the name box.
            layout.Controls.Add(new Label());
            layout.Controls.Add(txtUrl);
            layout.Controls.Add(new Label());
            layout.Controls.Add(chkActive);

            var pnlButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right, Margin = new Padding(0, 8, 0, 0) };
            var btnCancel = new Button { Text = SOLRIVIKStrings.CANCEL, DialogResult = DialogResult.Cancel, AutoSize = true, MinimumSize = new Size(85, 26) };
            btnSave = new Button { Text = SOLRIVIKStrings.SAVE, AutoSize = true, MinimumSize = new Size(85, 26) };
            btnSave.Click += btnSave_Click;
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnSave);
            layout.Controls.Add(pnlButtons);
            layout.SetColumnSpan(pnlButtons, 2);
            Controls.Add(layout);
            AcceptButton = btnSave;
            CancelButton = btnCancel;

            txtName.TextChanged += (sender, e) => ShowUrl();
            FormClosing += SubmitboxSettingsForm_FormClosing;
            // Runs once at the start so that the address and the Save state match the initial
            // name.
            ShowUrl();
            ResumeLayout(false);
        }

        private void ShowUrl()
        {
            // Example: a name of "  " counts as empty, so Save is disabled and the address box is
            // blank.
            bool hasName = !string.IsNullOrWhiteSpace(txtName.Text);
            btnSave.Enabled = hasName && !saveInProgress;
            // The address uses the trimmed name and, when RandomizeSubmitboxUrl is set, the
            // submitbox's random part; without a user account it stays blank.
            txtUrl.Text = hasName && userAccount != null
                ? MailItemUtils.GetSubmitboxUrl(userAccount.Server, txtName.Text.Trim(), ApplicationSettings.Default.RandomizeSubmitboxUrl ? submitbox.RandomUrlPart : string.Empty)
                : string.Empty;
        }

        private void EnableInput(bool enabled)
        {
            // The Save button follows this through ShowUrl, which reads saveInProgress.
            saveInProgress = !enabled;
            UseWaitCursor = !enabled;
            txtName.Enabled = enabled;
            chkActive.Enabled = enabled;
            ShowUrl();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (controller != null && !string.IsNullOrWhiteSpace(txtName.Text))
            {
                EnableInput(false);
                controller.UpdateSessionUserSubmitboxCompleted += Controller_UpdateSessionUserSubmitboxCompleted;
                // The random URL part is carried over from the original submitbox, and the name is
                // trimmed as in the shown address.
                controller.CallUpdateSessionUsersSubmitbox(userAccount, new SolrivikSubmitbox { Name = txtName.Text.Trim(), Enabled = chkActive.Checked, RandomUrlPart = submitbox.RandomUrlPart });
            }
        }

        private void Controller_UpdateSessionUserSubmitboxCompleted(object sender, SolrivikSubmitbox updatedSubmitbox, SolrivikClientResult solrivikClientResult)
        {
            controller.UpdateSessionUserSubmitboxCompleted -= Controller_UpdateSessionUserSubmitboxCompleted;

            Action showResult = () =>
            {
                // Unlocking first clears saveInProgress, so the FormClosing guard no longer holds
                // the dialog and the user can retry after an error.
                EnableInput(true);
                if (solrivikClientResult != null && solrivikClientResult.Passed)
                {
                    DialogResult = DialogResult.OK;
                }
                else if (solrivikClientResult != null)
                {
                    if (string.IsNullOrEmpty(solrivikClientResult.Title))
                    {
                        solrivikClientResult.Title = SOLRIVIKStrings.SubmitboxForm_ErrorTitle;
                    }
                    MessageBoxUtils.ShowError(this, solrivikClientResult);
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

        private void SubmitboxSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // User closes are cancelled while a save is pending.
            if (saveInProgress && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }
    }
}
