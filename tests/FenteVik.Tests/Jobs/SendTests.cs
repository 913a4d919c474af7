/*
 * Sends mails through the host's Outlook with the add-in, then checks how each send path treated
 * the mail, using the received copy, the sent copy and the test server's request log. With applies
 * ApplicationSettings values written as a "Name=value;" string and restores them afterwards, so
 * each test or theory case can switch the auto-send and exclusion rules. Subject adds a short
 * random suffix, so Arrived matches only this test's mail. Some tests reach private add-in state
 * through reflection, to hurry retry timers or to click controls directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.EventHandlers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using Xunit;
using OL = Microsoft.Office.Interop.Outlook;

namespace FenteVik.Tests.Jobs
{
    // J11 send (ribbon button, Outlook's Send and its rules, inline reply; sent copy decrypted or archived), J12, J13, J20.
    [Collection("host")]
    public class SendTests
    {
        /// <summary>
        /// Auto turns on auto-send, and Excluded adds a domain exclusion for example.test on top of
        /// it.
        /// </summary>
        const string Uuid = "X-SOLRIVIK-MailUuid", Auto = "SettingsAutoSendSolrivik=True;", Excluded = Auto + "ExcludeSolrivikIfSpecificDomain=True;ExcludedDomains=example.test";
        /// <summary>
        /// Binding flags for reaching private instance and static members by reflection.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly HostFixture f;
        public SendTests(HostFixture f) { this.f = f; }

        /// <summary>
        /// Keeps the first 8 hex digits of a GUID in N format, for example "Offer 3f2a9c1b".
        /// </summary>
        static string Subject(string s) => s + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Runs a with ApplicationSettings "Name=value;..." set, then puts the old values back.
        static void With(string settings, Action a)
        {
            // Only the properties actually set are recorded, so finally restores exactly those,
            // even if a later pair throws.
            var old = new Dictionary<PropertyInfo, object>();
            try
            {
                // Empty pieces from a trailing ';' are skipped. For example,
                // "DecryptSentMessage=True;" gives the single pair [DecryptSentMessage, True].
                foreach (var kv in settings.Split(';').Where(s => s.Length > 0).Select(s => s.Split('=')))
                {
                    // GetProperty returns null for an unknown name, and the next line then throws
                    // before a() runs.
                    var p = typeof(ApplicationSettings).GetProperty(kv[0]);
                    old[p] = p.GetValue(ApplicationSettings.Default);
                    // A StringCollection setting gets a one-item collection, an enum is parsed by
                    // name, and anything else goes through Convert.ChangeType, for example "10" to
                    // an int.
                    p.SetValue(ApplicationSettings.Default, p.PropertyType == typeof(StringCollection) ? new StringCollection { kv[1] } : p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, kv[1]) : Convert.ChangeType(kv[1], p.PropertyType));
                }
                a();
            }
            finally { foreach (var p in old) p.Key.SetValue(ApplicationSettings.Default, p.Value); }
        }

        [Fact]
        public void SendButtonSendsLevel4AndDecryptsTheSentCopy() => With("DecryptSentMessage=True", () =>
        {
            f.LogIn();
            // The log so far is kept as a mark, and only the text after it is searched, so calls
            // from earlier tests do not match.
            string subject = Subject("J11a"), mark = f.ServerLog.ToString();
            var w = f.Compose(subject, 4, f.NewFile("plan.txt"));
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            var got = f.Arrived(s => s.Inbox, subject);
            string log = f.ServerLog.ToString().Substring(mark.Length);
            // Registration, upload commit, access grant and send, each found in this send's part
            // of the log. The trailing space after "/mail" keeps the first entry from matching
            // paths that continue past it.
            foreach (var call in new[] { "POST /api/2/mail ", "/upload/commit -> 200", "POST /api/2/access-descriptors -> 204", "/send -> 200" }) Assert.Contains(call, log);
            // A level-4 send arrives with header value 30.
            Assert.Equal("30", f.Header(got, "X-SOLRIVIK-MailSecLevel"));
            Assert.Contains("SOLRIVIK_DOWNLOAD_BUTTON", got.HTMLBody);
            // The text and the file stay on the server; the recipient gets a download button and
            // no attachments.
            Assert.DoesNotContain("Text of", got.Body);
            Assert.Equal(0, got.Attachments.Count);
            var sent = f.Arrived(s => s.SentItems, subject, 1);
            // DecryptSentMessage makes the add-in put the plain text back into the sent copy some
            // time after the send.
            f.WaitFor(() => sent.Body.Contains("Text of " + subject), 15000, "the decrypted sent copy");
        });

        [Fact]
        public void InlineReplyIsSentWithSolrivikAndItsFileArchivedInTheSentCopy() => With(Auto + "ArchiveUploadedAttachmentMaxSizeMB=10;DefaultDownloadButtonLocation=Bottom", () =>
        {
            f.LogIn();
            string subject = Subject("Question");
            var question = f.SendSecure(HostFixture.Me, subject, 2, f.NewFile("question.txt")); // its button and file table are quoted in the reply
            var reply = f.On(() =>
            {
                var r = question.Reply();
                r.Attachments.Add(f.NewFile("answer.txt"));
                // Opens the reply inline in the explorer rather than in a window of its own.
                f.Session.Explorer.Explorer.StartInlineResponse(r);
                return r;
            });
            // Outlook's own Send rather than the ribbon button; Auto makes it go with SOLRIVIK.
            f.Post(() => reply.Send());
            var got = f.Arrived(s => s.Inbox, "RE: " + subject, 1);
            Assert.NotEmpty(f.Header(got, Uuid));
            Assert.Equal(0, got.Attachments.Count);
            // The file table follows the reply's own button (at the bottom), not the one quoted from the question.
            Assert.True(got.HTMLBody.IndexOf("answer.txt") > got.HTMLBody.LastIndexOf("SOLRIVIK_DOWNLOAD_BUTTON"));
            var sent = f.Arrived(s => s.SentItems, "RE: " + subject, 1);
            // With the 10 MB archive limit, answer.txt comes back as the sent copy's only
            // attachment.
            f.WaitFor(() => sent.Attachments.Count == 1 && sent.Attachments[1].DisplayName == "answer.txt", 15000, "the archived file");
        });

        // viaSolrivik: true = sent with SOLRIVIK, false = sent as it is, null = not sent.
        [Theory]
        [InlineData("", null, false)]
        [InlineData(Auto, null, true)]
        [InlineData("SettingAutoSendSOLRIVIKBasedOnAttachSize=True;SettingMinAttachSizeToAutoSendSOLRIVIK=0", null, true)]
        [InlineData("SendWithSolrivikIfSpecificDomain=True;SpecificDomains=example.test", null, true)]
        [InlineData("FileNamesToIncludeRegEx=\\.pdf$", null, true)]
        [InlineData("SubjectsToIncludeRegEx=^Offer", null, true)]
        [InlineData("IncludeHighImportance=True", null, true)]
        [InlineData(Excluded, DialogResult.OK, false)]
        [InlineData(Excluded, DialogResult.Cancel, null)]
        [InlineData(Auto + "FileNamesToExcludeRegEx=\\.pdf$", null, false)]
        [InlineData("SettingsAskForSolrivik=True", DialogResult.Yes, true)]
        [InlineData("SettingsAskForSolrivik=True", DialogResult.No, false)]
        public void OutlookSendFollowsTheAutoSendAndExclusionRules(string settings, DialogResult? answer, bool? viaSolrivik) => With(settings, () =>
        {
            // Each case composes a level-2 mail with offer.pdf, a subject starting with "Offer"
            // and high importance, so every include rule is met on its own. For example, with no
            // settings the mail goes as it is with the pdf attached, and Excluded answered with
            // Cancel leaves it unsent.
            f.LogIn();
            string subject = Subject("Offer");
            var w = f.Compose(subject, 2, f.NewFile("offer.pdf"));
            f.On(() => w.Item.Importance = OL.OlImportance.olImportanceHigh);
            f.Post(() => w.Send());
            // Answers the prompt that the case's rule raises, either the domain exclusion or the
            // question whether to use SOLRIVIK.
            if (answer != null) f.Press(answer.Value);
            if (viaSolrivik == null)
            {
                // An unsent mail stays in its open window; it is then discarded so the window does
                // not remain.
                Assert.False(f.On(() => w.Item.Sent || w.IsDisposed));
                f.On(() => w.Item.Close(OL.OlInspectorClose.olDiscard));
                return;
            }
            var got = f.Arrived(s => s.Inbox, subject);
            // The UUID header is present exactly when the mail went with SOLRIVIK.
            Assert.Equal(viaSolrivik, !string.IsNullOrEmpty(f.Header(got, Uuid)));
            // A SOLRIVIK send removes the file (0), and a plain send keeps it (1).
            Assert.Equal(viaSolrivik == true ? 0 : 1, got.Attachments.Count);
        });

        [Fact]
        public void TheOutboxWaitDialogClosesWhenTheWaitEnds()
        {
            // Sending with no explorer open waits for the outbox in this dialog, which the wait then closes from code.
            var dialog = f.On(() => { var d = new MailSendingDialog(); d.Show(); d.Close(); return d; });
            Assert.True(f.On(() => dialog.IsDisposed));
            Assert.False(dialog.IsAborted);
        }

        [Fact]
        public void CancelledUploadSendsNothingAndKeepsTheMailInItsWindow()
        {
            f.LogIn();
            // 40 << 20 is 41,943,040 bytes, so the upload runs long enough for the progress window
            // to be cancelled.
            var w = f.Compose(Subject("Cancelled"), 2, f.NewFile("big.bin", 40 << 20));
            // Log length before the send, so only this send's calls are searched afterwards.
            int mark = f.ServerLog.Length;
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            var progress = f.WaitForForm<ProgressBarForm>();
            f.Post(() => HostFixture.Field<Button>(progress, "btnCancel").PerformClick());
            // Confirms the cancel in the box that the Cancel button opens.
            f.AnswerMessageBox(DialogResult.Yes);
            f.WaitFor(() => progress.IsDisposed, 30000, "the progress window to close");
            Assert.False(f.On(() => w.Item.Sent || w.IsDisposed));
            Assert.DoesNotContain("/send ->", f.ServerLog.ToString().Substring(mark));
            f.On(() => w.Item.Close(OL.OlInspectorClose.olDiscard));
        }

        [Fact]
        public void AttachWithSolrivikAddsAPlaceholderThatTheRealFileReplacesAtSend()
        {
            f.LogIn();
            // 3000 bytes, the value the ContentLength header has to carry after the send.
            string file = f.NewFile("contract.txt", 3000), subject = Subject("J12");
            var w = f.Compose(subject);
            f.Post(() => f.Session.Click(w, "btnAttachWithSOLRIVIK"));
            // Mono's OpenFileDialog: type the path into "File name", press Open.
            var dialog = f.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "DialogForm"));
            f.On(() =>
            {
                // The editable combo box is the field for the file name.
                HostFixture.AllControls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                HostFixture.AllControls(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });
            // Attaching with SOLRIVIK adds a .solrivik placeholder in place of the file.
            f.WaitFor(() => w.Item.Attachments.Count == 1 && w.Item.Attachments[1].FileName.EndsWith(".solrivik"), 10000, "the placeholder");
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            var got = f.Arrived(s => s.Inbox, subject);
            // The header carries the real file's size, 3000, not the placeholder's.
            Assert.Equal("3000", f.Header(got, "X-SOLRIVIK-ContentLength"));
            Assert.Contains("contract.txt", got.HTMLBody);
            Assert.Equal(0, got.Attachments.Count);
        }

        // Also without files: the user confirms sending a button with no attachments.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InsertedDownloadButtonGetsTheDeliveryUrlAtSend(bool withFile)
        {
            f.LogIn();
            string subject = Subject("J13");
            var w = withFile ? f.Compose(subject, 2, f.NewFile("drawing.txt")) : f.Compose(subject, 2);
            // Inserts a download button whose link is still a URL placeholder.
            f.On(() => f.Session.Click(w, "btnInsertLink"));
            Assert.Contains("SOLRIVIK_URL_PLACEHOLDER", f.On(() => w.Item.HTMLBody));
            f.Post(() => w.Send()); // a mail with a download button goes with SOLRIVIK
            // With no files, the add-in asks before sending a button alone, and Yes sends.
            if (!withFile) f.AnswerMessageBox(DialogResult.Yes);
            var got = f.Arrived(s => s.Inbox, subject);
            string uuid = f.Header(got, Uuid);
            // At send, the placeholder is replaced by a delivery URL that contains the mail's
            // UUID.
            Assert.Contains("/delivery/" + uuid, got.HTMLBody);
            Assert.DoesNotContain("SOLRIVIK_URL_PLACEHOLDER", got.HTMLBody);
            Assert.Contains(withFile ? "Download files" : "Open message", got.HTMLBody); // English, the default link language
            Assert.Contains("X-SOLRIVIK-MailUuid=" + uuid, got.HTMLBody); // the button's summary
            Assert.Contains("\"body\":\"Text of " + subject + "\"", f.AsUser("api/2/mail/" + uuid)); // the button is not the mail's text
        }

        [Fact]
        public void FailedDecryptOfTheSentCopyShowsAnErrorNotification() => With("DecryptSentMessage=True", () =>
        {
            f.LogIn();
            string subject = Subject("J20");
            var w = f.Compose(subject, 4);
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            var sent = f.Arrived(s => s.SentItems, subject, 1);
            f.On(() => sent.Delete()); // deleted before the add-in decrypts it: every attempt fails
            // The decrypter tries again after 5, 15, 30 and 60 s: its timers are hurried.
            var decrypters = (IEnumerable)typeof(SolrivikMailDecrypterFactory).GetField("solrivikMailDecrypterList", Any).GetValue(null);
            var note = f.WaitFor(() =>
            {
                // On each poll, every pending retry timer longer than 100 ms is cut to 100 ms, so
                // all retries fail within the 30 s wait.
                foreach (var t in decrypters.Cast<object>().SelectMany(h => HostFixture.Field<List<Timer>>(h, "pendingTimers")).Where(t => t.Interval > 100)) t.Interval = 100;
                return NotificationsController.Instance.GetNotifications().OfType<SolrivikErrorNotification>().FirstOrDefault(n => n.Text.Contains(subject));
            }, 30000, "the error notification");
            // The control that the notification window uses for this notification.
            var shown = f.On(() => HostFixture.Field<NotificationForm>(f.Session.AddIn, "frmNotifications").GetControlForNotification(note));
            Assert.IsType<ErrorNotificationUserControl>(shown);
            // Control.OnClick is protected, so it is invoked by reflection; clicking OK removes
            // the notification.
            f.On(() => typeof(Control).GetMethod("OnClick", Any).Invoke(HostFixture.Field<Control>(shown, "btnOK"), new object[] { EventArgs.Empty }));
            Assert.DoesNotContain(note, f.On(() => NotificationsController.Instance.GetNotifications()));
        });
    }
}
