/*
 * Covers the Submitbox settings dialog and the draft buttons that insert a Submitbox link or a
 * per-recipient ticket button. SaveSubmitbox activates the Submitbox, optionally renaming it, and
 * waits for the dialog to close. Draft builds a one-recipient mail that already holds a ticket
 * button. Tickets counts ticket-creation lines in the server log, so the send tests compare a
 * count taken before with one taken after. The role test logs back in as the default user in
 * finally, so the tests after it start from the usual session.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FenteVik.Forms;
using FenteVik.Tests.Host;
using OutlookHost.Windows;
using Xunit;
using static FenteVik.Tests.Host.HostFixture;

namespace FenteVik.Tests.Jobs
{
    // J8: Submitbox settings from the explorer ribbon; J14: Submitbox link and ticket button in a draft, resolved at send.
    [Collection("host")]
    public class SubmitboxTests
    {
        /// <summary>
        /// Log line the server writes for each ticket it creates; a rise of two in Tickets means
        /// two tickets were made.
        /// </summary>
        const string Created = "POST /api/2/submit-ticket-process -> 200";
        readonly HostFixture f;
        public SubmitboxTests(HostFixture f) { this.f = f; }

        void SaveSubmitbox(string name = null)
        {
            var form = f.OpenFromExplorer<SubmitboxSettingsForm>("btnSubmitBox");
            f.On(() =>
            {
                if (name != null) Field<TextBox>(form, "txtName").Text = name;
                Field<CheckBox>(form, "chkActive").Checked = true;
                // With a name given, the URL box is expected to be filled from the server URL and
                // the name, for example ServerUrl + "/submit/portal123".
                if (name != null) Assert.Equal(f.ServerUrl + "/submit/" + name, Field<TextBox>(form, "txtUrl").Text);
                Field<Button>(form, "btnSave").PerformClick();
            });
            // Visibility is polled for up to 10000 ms rather than checked straight after the
            // click.
            f.WaitFor(() => !form.Visible, 10000, "the Submitbox dialog to close");
        }

        ComposeWindow Draft(string to)
        {
            var w = f.On(() => f.Session.NewMail());
            f.On(() =>
            {
                w.Item.Recipients.Add(to);
                w.Item.Subject = "Your documents";
                w.Item.Body = "Please upload them.";
                // Unlike in PickTicketRecipient, the click is not posted, since with one recipient
                // no modal choice is expected to block it.
                f.Session.Click(w, "btnInsertSubmitboxTicketLink");
            });
            return w;
        }

        /// <summary>
        /// Counts matches over the whole server log so far, so a value means something only as the
        /// difference between two calls.
        /// </summary>
        int Tickets() => Regex.Matches(f.ServerLog.ToString(), Created).Count;

        [Fact]
        public void SubmitboxSettingsAreSavedOnTheServer()
        {
            f.LogIn();
            // A suffix taken from TickCount modulo 100000 makes it unlikely that repeated runs
            // reuse an earlier name.
            string name = "portal" + Environment.TickCount % 100000;
            SaveSubmitbox(name);
            // The saved settings are read back from the server's API as the logged-in user and
            // checked as JSON text.
            string box = f.AsUser("api/2/user/submitbox");
            Assert.Contains("\"name\":\"" + name + "\"", box);
            Assert.Contains("\"enabled\":true", box);
        }

        [Fact]
        public void SubmitboxIsOfferedOnlyToUsersWhoseRoleAllowsIt()
        {
            try
            {
                // Switching to Other requires logging out first; finally logs the default user
                // back in so the visible button can be checked and later tests are logged in.
                f.LogOut();
                f.LogIn(Other);
                Assert.False(f.On(() => f.Session.Explorer.FindControl("btnSubmitBox").Visible));
            }
            finally
            {
                f.LogOut();
                f.LogIn();
            }
            Assert.True(f.On(() => f.Session.Explorer.FindControl("btnSubmitBox").Visible));
        }

        // A ticket button for each of two recipients, both kept apart in the body and each given its own ticket at send.
        [Fact]
        public void LinkAndTicketButtonsAreResolvedAtSend()
        {
            f.LogIn();
            SaveSubmitbox();
            int tickets = Tickets();
            var w = f.On(() => f.Session.NewMail());
            var item = w.Item;
            f.On(() =>
            {
                item.Recipients.Add(Other);
                item.Recipients.Add(Reader);
                item.Subject = "Your documents";
                f.Session.Click(w, "btnInsertSubmitboxLink");
            });
            PickTicketRecipient(w, Other);
            PickTicketRecipient(w, Reader);
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            f.WaitFor(() => item.Sent, 30000, "the mail to be sent");
            string html = f.On(() => item.HTMLBody);
            Assert.Contains("href=\"" + f.ServerUrl + "/submit/", html);
            // Each match is one table that holds a /submit-ticket/ link with a 36-character id.
            // Two distinct ids mean two separate tickets, and the matches come in body order, so
            // the first table must name Other and the second Reader.
            var buttons = Regex.Matches(html, "<table[^>]*>(?:(?!</table>)[\\s\\S])*/submit-ticket/([0-9a-f-]{36})\"(?:(?!</table>)[\\s\\S])*</table>")
                .Cast<Match>().ToList();
            Assert.Equal(2, buttons.Select(b => b.Groups[1].Value).Distinct().Count());
            Assert.Contains(Other, buttons[0].Value);
            Assert.Contains(Reader, buttons[1].Value);
            Assert.Equal(tickets + 2, Tickets());
        }

        // The mail is to Other and Reader: both are offered, the user picks recipient.
        void PickTicketRecipient(ComposeWindow w, string recipient)
        {
            // Posted because the recipient picker is modal and would block a synchronous UI call.
            f.Post(() => f.Session.Click(w, "btnInsertSubmitboxTicketLink"));
            var pick = f.WaitForForm<SelectSubmitTicketRecipientForm>();
            f.On(() =>
            {
                var list = Field<ListBox>(pick, "lstRecipients");
                // Both recipients are listed, in the order they were added to the mail.
                Assert.Equal(new[] { Other, Reader }, list.Items.Cast<string>());
                list.SelectedItem = recipient;
                ((Button)pick.AcceptButton).PerformClick();
            });
            f.WaitFor(() => pick.IsDisposed, 10000, "the recipient choice to close");
        }

        // Several recipients: the user picks the one the ticket button is for.
        [Fact]
        public void TicketButtonIsForTheRecipientPickedFromSeveral()
        {
            f.LogIn();
            SaveSubmitbox();
            var w = f.On(() => f.Session.NewMail());
            try
            {
                f.On(() => { w.Item.Recipients.Add(Other); w.Item.Recipients.Add(Reader); });
                PickTicketRecipient(w, Reader);
                string html = f.On(() => w.Item.HTMLBody);
                Assert.Contains(Reader, html);
                // The body must hold only the picked recipient; Other appears nowhere, even though
                // it is a recipient of the mail.
                Assert.DoesNotContain(Other, html);
            }
            finally { f.On(() => w.Close()); }
        }

        // Every ticket button must name a recipient of the mail: otherwise the send stops with a message.
        [Fact]
        public void TicketForARecipientNoLongerAddressedStopsTheSend()
        {
            f.LogIn();
            SaveSubmitbox();
            int tickets = Tickets();
            var w = Draft(Other);
            try
            {
                f.On(() =>
                {
                    // Recipients are one-based, so index 1 drops Other, whose ticket button is
                    // already in the body. Reader is added instead, leaving a button for someone
                    // the mail no longer goes to.
                    w.Item.Recipients.Remove(1);
                    w.Item.Recipients.Add(Reader);
                });
                f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
                // After the message is answered, the mail is unsent and the ticket count is
                // unchanged, so the check stops the send before any ticket is created.
                f.AnswerMessageBox();
                Assert.False(f.On(() => w.Item.Sent));
                Assert.Equal(tickets, Tickets());
            }
            finally
            {
                f.On(() => w.Close());
            }
        }
    }
}
