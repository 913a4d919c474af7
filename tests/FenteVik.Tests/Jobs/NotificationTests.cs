/*
 * Checks the add-in's notification window, the count shown on its ribbon button, and the server's
 * list of pending TFA recipients, each for a freshly created user. Mails are registered and sent
 * through the primary account's client-context session directly, so the add-in learns of them only
 * through its background poll or a new login. Shown waits for a visible notification control of a
 * given type, and PendingTfa asks the server how many recipients are pending. Every test restores
 * the settings it changed and logs back in as the fixture's own user in finally, removing the new
 * user.
 */
using System.Linq;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using QuadaRio.Models.DataTypes;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J9: the notification window and the background poll; J19: pending TFA recipients.
    [Collection("host")]
    public class NotificationTests
    {
        readonly HostFixture f;
        public NotificationTests(HostFixture f) { this.f = f; }

        /// <summary>
        /// The primary account's current client-context session, used to call the server as the
        /// logged-in user without going through the UI.
        /// </summary>
        static Interfaces.IClientContextControllerSession Session => SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession;
        /// <summary>
        /// Fetched again on the UI thread each time it is read.
        /// </summary>
        NotificationForm Window => f.On(() => Globals.ThisAddIn.GetNotificationsForm());
        /// <summary>
        /// Polls for up to 20 s for the first visible control of type T anywhere in the window's
        /// control tree and returns it. The type name labels the timeout message.
        /// </summary>
        T Shown<T>() where T : NotificationBaseUserControl => f.WaitFor(() => HostFixture.AllControls(Window).OfType<T>().FirstOrDefault(c => c.Visible), 20000, typeof(T).Name);
        string ButtonLabel => f.On(() => f.Session.Explorer.FindControl("btnNotifications").Label);
        /// <summary>
        /// Await blocks on the task that f.On started on the UI thread; the result is the number of
        /// users the server lists as pending.
        /// </summary>
        int PendingTfa => HostFixture.Await(f.On(() => Session.GetSessionUsersTfaRecipients())).Users.Length;

        // The same user sends to a new recipient from another client (the server's web app): nothing in the add-in
        // hears of it.
        void SendElsewhere(string recipient)
        {
            // A minimal mail with the recipient in Bcc at server level 10. The out key is
            // discarded because the mail is only registered and then sent.
            var mail = HostFixture.Await(f.On(() => Session.RegisterMail(new SolrivikMail { Subject = "web", BccRecipients = new[] { recipient }, SecurityLevel = 10 }, out _))).Mail;
            HostFixture.Await(f.On(() => Session.SendMail(mail.Uuid)));
        }

        [Fact]
        public void WindowListsTheNotificationsAndThePollChecksAgain()
        {
            string user = f.NewUser("tfanew");
            // A one-second poll lets the second notification arrive within the 10 s wait below.
            f.On(() => ApplicationSettings.Default.SessionPollIntervalSecs = 1);
            try
            {
                f.LogInAs(user);
                // The new user has no SecuPass yet, so this notification appears after login and
                // the window pops up.
                Shown<SecuPassNotSetUserControl>();
                Assert.True(f.On(() => Window.Visible));
                // The button toggles the window: the first click hides it and the second shows it
                // again.
                f.On(() => f.Session.Click(f.Session.Explorer, "btnNotifications"));
                Assert.False(f.On(() => Window.Visible));
                f.On(() => f.Session.Click(f.Session.Explorer, "btnNotifications"));
                Assert.True(f.On(() => Window.Visible));
                Assert.Equal(string.Format(SOLRIVIKStrings.SolrivikMenuShowNotifications, 1), ButtonLabel);

                // Sent outside the add-in, so only the poll can bring the pending-TFA
                // notification, which raises the count from 1 to 2.
                SendElsewhere("new-" + user);
                Shown<PendingTfaEntriesUserControl>();
                string two = string.Format(SOLRIVIKStrings.SolrivikMenuShowNotifications, 2);
                f.WaitFor(() => ButtonLabel == two, 10000, "the count on the ribbon");
            }
            finally
            {
                // Puts the poll interval back to 300 s before the fixture user logs in again.
                f.On(() => ApplicationSettings.Default.SessionPollIntervalSecs = 300);
                f.LogInAsMeRemoving(user);
            }
        }

        [Fact]
        public void PendingTfaRecipientsAreConfirmedFromTheNotification()
        {
            string user = f.NewUser("tfanew");
            f.LogInAs(user);
            try
            {
                SendElsewhere("new-" + user);
                // The recipient is pending on the server. Logging in again makes the add-in fetch
                // it into a notification.
                Assert.Equal(1, PendingTfa);
                f.LogInAs(user);
                var note = Shown<PendingTfaEntriesUserControl>();
                SendElsewhere("later-" + user); // not in the notification shown: stays pending and gets one of its own
                // OK confirms only the recipients listed in this note; the PUT checked below
                // records that call.
                f.On(() => HostFixture.ClickControl(HostFixture.Field<System.Windows.Forms.Control>(note, "btnOK")));
                // The later recipient comes back as a notification of its own, with exactly one
                // entry.
                f.WaitFor(() => NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.PendingTfaEntries)
                    .Cast<SolrivikTfaEntriesNotification>().Any(n => n.TfaRecipients.Single().Email == "later-" + user), 20000, "TFA notification for the later recipient");
                // One left, the later one, which shows the first was confirmed.
                Assert.Equal(1, PendingTfa);
                Assert.Contains("PUT /api/2/user/tfa-recipients -> 204", f.ServerLog.ToString());
            }
            finally
            {
                f.LogInAsMeRemoving(user);
            }
        }

        // After a send from the add-in at a level above 1, the mail's new recipients are looked up and confirmed;
        // at level 1 they are left pending. (The primary account sends: the sender you@ may have an account too.)
        [Theory]
        [InlineData(1, 1)]
        [InlineData(2, 0)]
        public void SendConfirmsNewRecipientsAboveLevel1(int level, int pendingAfter)
        {
            string user = f.NewUser("tfanew");
            f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = false);
            f.LogInAs(user);
            try
            {
                // Case (1, 1): at level 1 the recipient stays pending. Case (2, 0): above level 1
                // it is confirmed, which leaves none.
                f.SendWithSolrivik("new-" + user, level);
                // WaitUntil polls from this thread, because PendingTfa itself goes through f.On.
                HostFixture.WaitUntil(() => PendingTfa == pendingAfter, 20000, "confirmation");
            }
            finally
            {
                f.On(() => ApplicationSettings.Default.AutoSelectSolrivikAccount = true);
                f.LogInAsMeRemoving(user);
            }
        }

        // High pops the window up, Low only lists and counts the notification, None is not even counted.
        [Theory]
        [InlineData(SolrivikNotification.Priority.High, 1, true)]
        [InlineData(SolrivikNotification.Priority.Low, 1, false)]
        [InlineData(SolrivikNotification.Priority.None, 0, false)]
        public void PriorityDecidesWhetherTheWindowPopsUp(SolrivikNotification.Priority priority, int counted, bool popsUp)
        {
            string user = f.NewUser();
            // Set before login so the SecuPass-missing notification that the new user gets carries
            // this priority.
            f.On(() => ApplicationSettings.Default.NotificationSecuPassMissingPriority = priority);
            try
            {
                f.LogInAs(user);
                // The control is created for each priority; only the count and the window's
                // visibility differ.
                f.WaitFor(() => HostFixture.AllControls(Window).OfType<SecuPassNotSetUserControl>().FirstOrDefault(), 20000, "notification");
                // For example, Low leaves the label formatted with 1, while None leaves it with 0.
                f.WaitFor(() => ButtonLabel == string.Format(SOLRIVIKStrings.SolrivikMenuShowNotifications, counted), 10000, "count");
                Assert.Equal(popsUp, f.On(() => Window.Visible));
            }
            finally
            {
                // Back to High, the priority under which the first test expects the window to pop
                // up.
                f.On(() => ApplicationSettings.Default.NotificationSecuPassMissingPriority = SolrivikNotification.Priority.High);
                f.LogInAsMeRemoving(user);
            }
        }
    }
}
