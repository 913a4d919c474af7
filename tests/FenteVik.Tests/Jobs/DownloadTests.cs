/*
 * Receives secure mails in the shared host and drives download, Save As, decrypt, auto-archive and
 * release of pending mails, checking files, notifications and the server log. xUnit builds a new
 * instance per test, so each test gets a fresh download directory set as the add-in's default;
 * Dispose restores the old one, turns auto-archive off, closes every inspector opened through Open
 * and logs out. Receive sets up the usual path: Other gets a SecuPass, Me sends, then the chosen
 * user logs in and opens the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using OutlookHost.Model;
using OutlookHost.Windows;
using Xunit;
using static FenteVik.Tests.Host.HostFixture;

namespace FenteVik.Tests.Jobs
{
    // J15 download / Save As, J16 decrypt, J17 auto-download and archive, J18 release of pending mails; their rules.
    [Collection("host")]
    public class DownloadTests : IDisposable
    {
        readonly HostFixture f;
        readonly string dir, oldDir;
        readonly List<InspectorWindow> windows = new List<InspectorWindow>();

        public DownloadTests(HostFixture f)
        {
            this.f = f;
            dir = Directory.CreateDirectory(Path.Combine(f.Home, "dl-" + Guid.NewGuid().ToString("N"))).FullName;
            // Read before changing it, so Dispose can put it back.
            oldDir = f.On(() => ApplicationSettings.Default.DefaultDownloadDirectory);
            f.On(() => ApplicationSettings.Default.DefaultDownloadDirectory = dir);
        }

        public void Dispose()
        {
            f.On(() =>
            {
                windows.ForEach(w => w.Close());
                ApplicationSettings.Default.DefaultDownloadDirectory = oldDir;
                ApplicationSettings.Default.AutoDownloadAndArchiveAttachment = false;
            });
            f.LogOut();
        }

        InspectorWindow Open(MailItem mail) => f.On(() => { windows.Add(f.Session.OpenInspector(mail)); return windows.Last(); });

        // Me sends to Other (who has set a SecuPass); user logs in and opens his copy. Reader gets Other's copy forwarded as
        // a plain mail, so the server does not know him as a recipient.
        InspectorWindow Receive(string user, string subject, int level, params string[] files)
        {
            f.Become(Other);
            f.EnsureSecuPass();
            f.Become(Me);
            var mail = f.SendSecure(Other, subject, level, files.Select(f.TextFile).ToArray());
            if (user == Reader) mail = Forward(mail, Reader);
            f.Become(user);
            return Open(mail);
        }

        MailItem Forward(MailItem mail, string to)
        {
            var inbox = f.Inbox(to);
            int before = f.On(() => inbox.Items.Count);
            f.On(() => { var fw = mail.Forward(); fw.Recipients.Add(to); fw.Send(); });
            // Null until the inbox grows, which keeps WaitFor polling; the newest item is taken as
            // the forwarded mail.
            return f.WaitFor(() => inbox.Items.Count > before ? inbox.Items.View.Last() : null);
        }

        /// <summary>
        /// The download notification for the file at dir/name, or null while there is none.
        /// </summary>
        DownloadUserControl Downloaded(string name) => Notice<DownloadUserControl>(c => Field<SolrivikDownloadNotification>(c, "notification").AttachmentPath == Path.Combine(dir, name));

        string Content(string name) => File.ReadAllText(Path.Combine(dir, name));

        void AutoArchive() => f.On(() => { ApplicationSettings.Default.AutoDownloadAndArchiveAttachment = true; ApplicationSettings.Default.ArchiveDownloadedAttachmentMaxSizeMB = 10; });

        /// <summary>
        /// Waits until the mail carries an attachment and reads the first one's file, the archived
        /// copy.
        /// </summary>
        string Archived(MailItem mail) => File.ReadAllText(f.WaitFor(() => mail.Attachments.Cast<Attachment>().FirstOrDefault()).PathName);

        [Fact]
        public void DownloadSavesTheDecryptedFilesAsZipAndNotifies()
        {
            var read = Receive(Other, "Files for you", 3, "a.txt", "b.txt");
            f.Post(() => f.Session.Click(read, "btnDownload"));
            // Two files are downloaded as one zip named after the subject; Drive's result must be
            // null here, while in the refusal tests it carries the message shown.
            Assert.Null(f.Drive(() => f.On(() => Downloaded("Files for you.zip")) != null, UserSecuPass));
            var note = f.On(() => Downloaded("Files for you.zip"));
            Assert.True(f.On(() => Field<Control>(note, "btnOpen").Visible));
            var files = Utils.FileUtils.ExtractZipFiles(Directory.CreateDirectory(Path.Combine(dir, "x")).FullName, Path.Combine(dir, "Files for you.zip"));
            // Sorting makes the comparison independent of the entry order in the zip.
            Assert.Equal(new[] { "content of a.txt", "content of b.txt" }, files.OrderBy(x => x).Select(File.ReadAllText));
            f.On(() => ClickControl(Field<Control>(note, "btnCancel")));
            // Cancel removes the notification, so the same lookup now finds nothing.
            Assert.Null(f.On(() => Downloaded("Files for you.zip")));
        }

        [Fact]
        public void DecryptReplacesTheBodyWithTheDecryptedText()
        {
            var read = Receive(Other, "Secret text", 4, "c.txt");
            // At level 4 the body arrives without the plain text; only the decrypt button brings
            // it back.
            Assert.DoesNotContain("Text of Secret text", f.On(() => read.Item.Body));
            f.Post(() => f.Session.Click(read, "btnDecrypt"));
            Assert.Null(f.Drive(() => f.On(() => read.Item.Body).Contains("Text of Secret text"), UserSecuPass));
        }

        [Fact]
        public void NewMailIsDownloadedAndArchivedOnArrival()
        {
            AutoArchive();
            f.Become(Me);
            // Level 2 needs no SecuPass, so arrival alone must produce the archived attachment and
            // the file in dir.
            var mail = f.SendSecure(Me, "Archive me", 2, f.TextFile("d.txt"));
            Assert.Equal("content of d.txt", Archived(mail));
            Assert.Equal("content of d.txt", Content("d.txt"));
        }

        // A mail that arrives while no one is logged in waits and is downloaded and archived once the user logs in.
        [Fact]
        public void MailArrivingWhileLoggedOutIsArchivedAfterLogin()
        {
            f.Become(Me);
            var sent = f.SendSecure(Other, "Later", 2, f.TextFile("h.txt"));
            f.LogOut();
            AutoArchive();
            var mail = Forward(sent, Me);
            // Sleeps past the post-processing timeout, given in seconds, plus half a second; no
            // attachment by then means nothing was archived while logged out.
            System.Threading.Thread.Sleep(f.On(() => ApplicationSettings.Default.TimeoutPostProcessingAfterSent) * 1000 + 500);
            Assert.Equal(0, f.On(() => mail.Attachments.Count));
            f.LogIn(Me);
            Assert.Equal("content of h.txt", Archived(mail));
        }

        [Fact]
        public void PendingMailIsReleasedOnceTheRecipientSetsASecuPass()
        {
            f.Become(Me);
            var mail = f.SendSecure(Reader, "Pending", 3, f.TextFile("e.txt"));
            f.Become(Reader);
            // Reader has no SecuPass, so the mail stays pending; the notice's button opens a modal
            // registration form, hence Post.
            var pending = f.WaitFor(() => Notice<PendingAccessDescriptorsToReleaseUserControl>());
            f.Post(() => ClickControl(Field<Control>(f.WaitFor(() => Notice<SecuPassNotSetUserControl>()), "buttonDo")));
            f.RegisterSecuPass(f.WaitForForm<RegisterSecuPassForm>());
            f.Post(() => ClickControl(Field<Control>(pending, "btnOK")));
            // Done once no pending-release notification remains; the server must have answered the
            // release request with 200.
            Assert.Null(f.Drive(() => f.On(() => !NotificationsController.Instance.Exists(SolrivikNotification.NotificationType.PendingMailsToRelease)), UserSecuPass));
            Assert.Contains("POST /api/2/access-descriptors/pending/release -> 200", f.ServerLog.ToString());
            var read = Open(mail);
            f.Post(() => f.Session.Click(read, "btnDownload"));
            Assert.Null(f.Drive(() => f.On(() => Downloaded("e.txt")) != null, UserSecuPass));
            Assert.Equal("content of e.txt", Content("e.txt"));
        }

        // A wrong SecuPass is refused in the SecuPass form; giving up downloads nothing.
        [Fact]
        public void WrongSecuPassDownloadsNothing()
        {
            var read = Receive(Other, "Wrong SecuPass", 3, "g.txt");
            f.Post(() => f.Session.Click(read, "btnDownload"));
            // The condition never holds, so Drive returns the refusal text of the wrong SecuPass;
            // cancelling the form then yields the no-SecuPass error and no file.
            Assert.Contains(SOLRIVIKStrings.SecuPassException, f.Drive(() => false, "not the SecuPass"));
            var form = f.WaitForForm<SecuPassForm>();
            f.Post(() => ((Button)form.CancelButton).PerformClick());
            Assert.Contains(SOLRIVIKStrings.Error_CannotDownloadWithoutSecuPass, f.Drive(() => false));
            Assert.Empty(Directory.GetFiles(dir));
        }

        // Levels 1–2 need no SecuPass (Save As saves where the user chose); a user who may not read the mail has it forwarded
        // to himself at level 1 and is refused above.
        [Theory]
        [InlineData(2, Other, "btnSaveAs", "mine.txt")]
        [InlineData(1, Reader, "btnDownload", "f.txt")]
        [InlineData(2, Reader, "btnDownload", null)]
        public void LowLevelDownloadsAndMailsTheUserMayNotRead(int level, string user, string button, string saved)
        {
            var read = Receive(user, "Level " + level + " for " + user, level, "f.txt");
            // Remembers the log length so only requests caused by this click are searched below.
            int log = f.ServerLog.Length;
            f.Post(() => f.Session.Click(read, button));
            // For the refused row the condition can never hold; the path given is where Save As
            // should put the file.
            string error = f.Drive(() => saved != null && f.On(() => Downloaded(saved)) != null, null, Path.Combine(dir, "mine.txt"));
            // Only the resource text before its first format placeholder is compared, since the
            // shown message has its values filled in.
            if (saved == null) Assert.Contains(SOLRIVIKStrings.Error_MailAccessDenied.Split('{')[0], error);
            if (saved == null) Assert.Throws<TimeoutException>(() => f.AnswerMessageBox(timeoutMs: 1500)); // shown once, not again by the ribbon
            else Assert.Equal("content of f.txt", Content(saved));
            // Only Reader at level 1 gets the mail forwarded to himself, seen as a successful
            // forward request.
            Assert.Equal(user == Reader && level == 1, f.ServerLog.ToString().Substring(log).Contains("/forward -> 200"));
            Assert.Equal(saved == null, Directory.GetFiles(dir).Length == 0);
        }
    }
}
