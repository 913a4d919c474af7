/*
 * Collects a new SecuPass twice, checks it locally, has the controller check it against the server
 * policy, then submits it and waits for an asynchronous completion event. The protected
 * constructor builds a two-column layout that subclasses extend with an optional current-SecuPass
 * row and extra rows via AddRow, and they can override EnableInput and Submit. Between Submit and
 * the completion, inProgress stays set so the user cannot close the dialog. ShowResult runs on the
 * UI thread and either closes the dialog or unlocks the input for another attempt; Result is set
 * only there.
 */
using FenteVik.Controllers;
using FenteVik.Interfaces;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Sets the first SecuPass: entered twice, checked against the server's SecuPass policy, then
    /// registered. Errors are shown here and the user may try again; Result holds the last outcome
    /// (null if nothing was sent).
    /// </summary>
    public class RegisterSecuPassForm : Form
    {
        protected readonly ISolleVoAddIn thisAddIn;
        protected readonly SessionController controller;
        protected readonly SolrivikUserAccount userAccount;
        protected readonly Label lblCaption;
        protected readonly TextBox txtCurrentSecuPass;
        protected readonly TextBox txtSecuPass;
        protected readonly TextBox txtRetypeSecuPass;
        protected readonly Button btnOK;
        private readonly TableLayoutPanel layout;
        private readonly FlowLayoutPanel pnlButtons;
        /// <summary>
        /// Set by EnableInput(false) and cleared by ShowResult or EnableInput(true); while it is
        /// true the FormClosing handler cancels closes made by the user.
        /// </summary>
        private bool inProgress = false;
        protected SolrivikClientResult result;

        public SolrivikClientResult Result
        {
            get { return result; }
        }

        /// <summary>
        /// The texts are set here, after the shared constructor, so a subclass that uses the
        /// protected constructor must set the title, caption and OK text itself.
        /// </summary>
        public RegisterSecuPassForm(ISolleVoAddIn thisAddIn, SessionController controller, SolrivikUserAccount userAccount)
            : this(thisAddIn, controller, userAccount, null)
        {
            Text = SOLRIVIKStrings.RegisterSecuPassForm_Title;
            lblCaption.Text = SOLRIVIKStrings.RegisterSecuPassForm_Caption;
            btnOK.Text = SOLRIVIKStrings.OK;
        }

        /// <summary>
        /// With currentSecuPassLabel set, a field for the current SecuPass comes first.
        /// </summary>
        protected RegisterSecuPassForm(ISolleVoAddIn thisAddIn, SessionController controller, SolrivikUserAccount userAccount, string currentSecuPassLabel)
        {
            this.thisAddIn = thisAddIn;
            this.controller = controller;
            this.userAccount = userAccount;

            SuspendLayout();
            Icon = Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            // Two columns: labels on the left and fields on the right. The caption and button
            // panel span both columns, so controls added in order fill the rows left to right.
            layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Location = new Point(10, 10) };
            lblCaption = new Label { AutoSize = true, MaximumSize = new Size(440, 0), Margin = new Padding(3, 3, 3, 12) };
            layout.Controls.Add(lblCaption);
            layout.SetColumnSpan(lblCaption, 2);
            // When present, the current-SecuPass row is added before the new-SecuPass rows, so it
            // appears first.
            if (currentSecuPassLabel != null)
            {
                txtCurrentSecuPass = AddSecuPassRow(currentSecuPassLabel);
            }
            txtSecuPass = AddSecuPassRow(SOLRIVIKStrings.RegisterSecuPassForm_SecuPassEntry);
            txtRetypeSecuPass = AddSecuPassRow(SOLRIVIKStrings.RegisterSecuPassForm_RetypeSecuPassEntry);

            pnlButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right, Margin = new Padding(0, 8, 0, 0) };
            var btnCancel = new Button { Text = SOLRIVIKStrings.CANCEL, DialogResult = DialogResult.Cancel, AutoSize = true, MinimumSize = new Size(85, 26) };
            btnOK = new Button { AutoSize = true, MinimumSize = new Size(85, 26) };
            btnOK.Click += btnOK_Click;
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOK);
            layout.Controls.Add(pnlButtons);
            layout.SetColumnSpan(pnlButtons, 2);
            Controls.Add(layout);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormClosing += RegisterSecuPassForm_FormClosing;
            ResumeLayout(false);
        }

        /// <summary>
        /// The label cell and the masked text box cell together take one row of the two-column
        /// table.
        /// </summary>
        private TextBox AddSecuPassRow(string label)
        {
            var textBox = new TextBox { UseSystemPasswordChar = true, Width = 240 };
            layout.Controls.Add(new Label { AutoSize = true, Text = label, Anchor = AnchorStyles.Left });
            layout.Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// Adds a full-width row above the buttons.
        /// </summary>
        protected void AddRow(Control control)
        {
            layout.Controls.Add(control);
            layout.SetColumnSpan(control, 2);
            // Moving the button panel to the last child index keeps the buttons at the bottom,
            // because the table places children in index order.
            layout.Controls.SetChildIndex(pnlButtons, layout.Controls.Count - 1);
        }

        /// <summary>
        /// Virtual so that subclasses can also lock their own controls. This base sets inProgress
        /// and the wait cursor, so an override that skips it leaves the close guard off.
        /// </summary>
        protected virtual void EnableInput(bool enabled)
        {
            inProgress = !enabled;
            UseWaitCursor = !enabled;
            if (txtCurrentSecuPass != null)
            {
                txtCurrentSecuPass.Enabled = enabled;
            }
            txtSecuPass.Enabled = enabled;
            txtRetypeSecuPass.Enabled = enabled;
            btnOK.Enabled = enabled;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string secuPass = txtSecuPass.Text;
            string error = null;
            // The checks run in order and only the first failure is shown: any empty field, then a
            // mismatch ("abc" against "abd"), then a length over SECUPASS_MAX_LENGTH. The
            // current-SecuPass field counts only when it exists.
            if (secuPass.Length == 0 || txtRetypeSecuPass.TextLength == 0 || (txtCurrentSecuPass != null && txtCurrentSecuPass.TextLength == 0))
            {
                error = SOLRIVIKStrings.Error_SecuPassKeysRequired;
            }
            else if (secuPass != txtRetypeSecuPass.Text)
            {
                error = SOLRIVIKStrings.Error_SecuPassKeysNotIdentical;
            }
            else if (secuPass.Length > ArgumentValidationUtils.SECUPASS_MAX_LENGTH)
            {
                error = SOLRIVIKStrings.Error_SecuPassTooLong;
            }

            if (error != null)
            {
                MessageBoxUtils.ShowError(this, error, SOLRIVIKStrings.ValidationError_Title, MessageBoxIcon.Warning);
                return;
            }

            // A policy mismatch has already been shown by the check itself.
            SolrivikClientResult policyResult = controller.CheckSecuPassPolicy(thisAddIn, userAccount, secuPass, this);
            // A null or failed policy result leaves the input enabled so the user can edit and try
            // again; nothing is sent.
            if (policyResult != null && policyResult.Passed)
            {
                // The input is locked before Submit, so inProgress is already set if the
                // completion arrives quickly.
                EnableInput(false);
                Submit(secuPass);
            }
        }

        /// <summary>
        /// Subscribes before calling so that a fast completion is not missed. The handler
        /// unsubscribes itself, so each attempt holds one subscription.
        /// </summary>
        protected virtual void Submit(string secuPass)
        {
            controller.RegisterSecuPassCompleted += Controller_RegisterSecuPassCompleted;
            controller.CallRegisterSecuPass(userAccount, this, secuPass);
        }

        private void Controller_RegisterSecuPassCompleted(object sender, SolrivikClientResult solrivikClientResult)
        {
            controller.RegisterSecuPassCompleted -= Controller_RegisterSecuPassCompleted;
            // No success message is passed, so a successful registration just closes the dialog
            // with OK.
            ShowResult(solrivikClientResult, null, SOLRIVIKStrings.Error_RegisteringSecuPassTitle);
        }

        /// <summary>
        /// Success closes with OK (after showing successMessage if given), 401 closes so that the
        /// caller signs in again, anything else is shown and the input enabled again.
        /// </summary>
        protected void ShowResult(SolrivikClientResult solrivikClientResult, string successMessage, string errorTitle)
        {
            Action showResult = () =>
            {
                // Stored before any branch, so Result reflects a 401 or a failure too, not only a
                // success.
                result = solrivikClientResult;
                try
                {
                    if (result != null && result.Passed)
                    {
                        // Cleared before the dialog closes so the FormClosing guard does not hold
                        // it open.
                        inProgress = false;
                        if (successMessage != null)
                        {
                            MessageBox.Show(this, successMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        DialogResult = DialogResult.OK;
                    }
                    else if (result != null && result.Code == 401)
                    {
                        // Close() reports CloseReason.UserClosing, so inProgress is cleared first;
                        // otherwise the FormClosing guard would cancel the close.
                        inProgress = false;
                        Close();
                    }
                    else
                    {
                        // Unlocking clears inProgress, so the user can edit and retry or cancel. A
                        // null result unlocks the input without any message.
                        EnableInput(true);
                        if (result != null)
                        {
                            if (string.IsNullOrEmpty(result.Title))
                            {
                                // The fallback title is written into the result object itself,
                                // which Result also exposes.
                                result.Title = errorTitle;
                            }
                            MessageBoxUtils.ShowError(this, result);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // An exception from any branch is shown and the input unlocked, so the dialog
                    // does not stay in its waiting state.
                    using (var exceptionDialog = new ExceptionDialog(exception))
                    {
                        exceptionDialog.ShowDialog(this);
                    }
                    EnableInput(true);
                }
            };

            // The completion usually arrives on a worker thread.
            if (InvokeRequired)
            {
                // Invoke blocks the worker thread until the UI work, including any message box,
                // has finished.
                Invoke((MethodInvoker)delegate { showResult(); });
            }
            else
            {
                showResult();
            }
        }

        private void RegisterSecuPassForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The server is still working: the dialog stays until it answers.
            if (inProgress && e.CloseReason == CloseReason.UserClosing)
            {
                // Only closes made by the user are blocked; closes with another reason go through.
                e.Cancel = true;
            }
        }
    }
}
