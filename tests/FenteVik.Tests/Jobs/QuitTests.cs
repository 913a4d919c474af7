/*
 * Checks the two waits the add-in puts before the host ends. First, closing while a send is
 * uploading is refused, and a quit waits for the server tasks still running. Second, a quit waits
 * for sent files that are still to be archived. HoldServer makes the test server stall, so an
 * upload stays active long enough to try quitting during it. WaitForTasksToComplete and
 * PromptForArchivingToComplete are invoked on the add-in by name through HostFixture.Run. Each
 * test then finds the dialog that was opened and waits for it to dispose.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.EventHandlers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using FenteVik.Utils;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J24: Outlook does not close while a secure mail is uploading, and its Quit waits for the Solrivik connections still
    // running. The full quit (logout, clean-up) runs when the fixture ends the host.
    [Collection("host")]
    public class QuitTests
    {
        readonly HostFixture f;
        public QuitTests(HostFixture f) { this.f = f; }

        [Fact]
        public void CloseDuringAnUploadIsRefusedAndQuitWaitsForTheServer()
        {
            f.LogIn();
            string subject = "J24 " + Guid.NewGuid();
            var w = f.On(() => f.Session.NewMail());
            f.On(() => { w.Item.Recipients.Add(HostFixture.Other); w.Item.Subject = subject; w.Item.Body = "Sent while Outlook closes."; });
            TasksRunningDialog waiting;
            f.HoldServer(true); // the server does not answer yet: the upload stays active
            try
            {
                f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
                // A count above 0 shows that the send has reached the upload the server is
                // holding.
                f.WaitFor(() => SendEmailController.Instance.ActiveUploadsCount > 0, 10000, "the upload");
                // Posted because the quit opens a modal box, which the next line answers.
                f.Post(() => f.Session.Quit());
                Assert.Contains(SOLRIVIKStrings.SolrivikSendInProgressCaption, f.AnswerMessageBox());
                // After the refusal the session has not ended and the explorer is still shown.
                Assert.True(f.On(() => !f.Session.Ended && f.Session.Explorer.Visible));

                Assert.True(ExecutionUtils.GetRunningTasksCount() > 0);
                // Posted because the call stays in its dialog until the tasks end.
                f.Post(() => HostFixture.Run(f.Session.AddIn, "WaitForTasksToComplete"));
                waiting = f.WaitForForm<TasksRunningDialog>();
            }
            finally { f.HoldServer(false); }
            // Once the server answers, the tasks end and the dialog disposes.
            f.WaitFor(() => waiting.IsDisposed, 30000, "the wait for running tasks to end");
            // The held mail still reaches Sent Items once the server is released.
            f.WaitFor(() => f.Session.Application.Session.DefaultAccount.Store.SentItems.Items.View.Any(m => m.Subject == subject), 30000, "the mail to be sent");
        }

        // A sent file still to be archived into its sent copy: the quit lists the mail and waits until it is archived.
        [Fact]
        public void QuitWaitsForTheSentFilesToBeArchived()
        {
            f.LogIn();
            string subject = "J24 archive " + Guid.NewGuid();
            // 10 MB lets the small file be archived into the sent copy; the setting is reset to 0
            // in finally.
            f.On(() => ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB = 10);
            try
            {
                var w = f.Compose(subject, 2, f.NewFile("kept.txt"));
                f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
                // The subject appears in the list of mails still to be archived.
                f.WaitFor(() => SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive().Contains(subject), 30000, "the pending archiver");
                f.Post(() => HostFixture.Run(f.Session.AddIn, "PromptForArchivingToComplete"));
                var dialog = f.WaitForForm<ArchivingPendingDialog>();
                f.On(() =>
                {
                    Assert.Contains(subject, HostFixture.Field<ListBox>(dialog, "lstSubjects").Items.Cast<string>());
                    // Presses the dialog's send/receive button; the dialog then closes once the
                    // archiving is done.
                    HostFixture.AllControls(dialog).OfType<Button>().Single(b => b.Text == SOLRIVIKStrings.ArchivingPendingDialog_SendReceive).PerformClick();
                });
                f.WaitFor(() => dialog.IsDisposed, 30000, "the dialog to close once archived");
                var sent = f.Arrived(s => s.SentItems, subject, 1);
                // Outlook attachment collections start at index 1; the archived file is back in
                // the sent copy.
                Assert.Equal("kept.txt", f.On(() => sent.Attachments[1].DisplayName));
            }
            finally { f.On(() => ApplicationSettings.Default.ArchiveUploadedAttachmentMaxSizeMB = 0); }
        }
    }
}
