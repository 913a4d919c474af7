/*
 * A progress form that, once shown, asks the access controller to release the pending access
 * descriptors for one user account, then closes when the controller reports completion. Showing
 * the form starts the call. The completion handler stores the result and switches to the UI
 * thread. It shows an error unless the call passed or returned 401, sets OK on success, and closes
 * the form.
 */
using System;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Models;
using FenteVik.Utils;
using QuadaRio.Models.DataTypes;
using Microsoft.Office.Tools.Outlook;

namespace FenteVik.Forms {
    public class ReleasePendingForm : RunningTaskFormBase {
        private readonly string secuPass;
        private readonly SolrivikUserAccount userAccount;

        private readonly AccessController controller;

        public ReleasePendingForm(AccessController controller,
            SolrivikUserAccount userAccount, string secuPass) : base(SOLRIVIKStrings.ReleasePendingForm_Title,
            SOLRIVIKStrings.ReleasePendingForm_Label) {
            this.controller = controller;
            this.userAccount = userAccount;
            this.secuPass = secuPass;
            this.Shown += this.ReleasePendingForm_Shown;
            this.FormClosed += this.ReleasePendingForm_FormClosed;
        }

        /// <summary>
        /// With no controller the form closes at once and DialogResult stays unset. Disabling the
        /// form blocks input until the completion handler re-enables it.
        /// </summary>
        public void ReleasePending() {
            if (this.controller != null) {
                this.Enabled = false;
                // Subscribing before the call means a completion raised during the call is still
                // received.
                this.controller.ReleasePendingAccessDescriptorsCompleted += this.Controller_ReleasePendingAccessDescriptorsCompleted;
                this.controller.CallReleasePendingAccessDescriptors(Globals.ThisAddIn, this.userAccount, this.secuPass);
            } else {
                this.Close();
            }
        }

        private void ReleasePendingForm_Shown(object sender, EventArgs e) {
            this.ReleasePending();
        }
        private void Controller_ReleasePendingAccessDescriptorsCompleted(object sender, SolrivikAccessDescriptorListData accessDescriptorsList, SolrivikClientResult solrivikClientResult) {
            // Detaching first ties each subscription to a single completion.
            this.controller.ReleasePendingAccessDescriptorsCompleted -= this.Controller_ReleasePendingAccessDescriptorsCompleted;

            this.solrivikClientResult = solrivikClientResult;

            var showResult = new Action(() => {
                try {
                    this.Enabled = true;
                    // A null result counts as success, so DialogResult becomes OK.
                    if (solrivikClientResult != null && !solrivikClientResult.Passed) {
                        if (solrivikClientResult.Code == 401) {
                            // Access 401 is never shown as error dialog.
                            solrivikClientResult.HasBeenShown = true;
                        } else {
                            MessageBoxUtils.ShowError(this, solrivikClientResult);
                        }
                    } else {
                        this.DialogResult = DialogResult.OK;
                    }

                    this.Close();
                } catch (Exception ex) {
                    var exceptionDialog = new ExceptionDialog(ex);
                    exceptionDialog.ShowDialog();
                }
            });
            // Completion may arrive off the UI thread, and Invoke waits until showResult has run
            // there.
            if (this.InvokeRequired) {
                this.Invoke((MethodInvoker)delegate {
                    showResult();
                });
            } else {
                showResult();
            }
        }

        private void ReleasePendingForm_FormClosed(object sender, FormClosedEventArgs e) {
            this.Shown -= this.ReleasePendingForm_Shown;
            this.FormClosed -= this.ReleasePendingForm_FormClosed;
        }
    }
}
