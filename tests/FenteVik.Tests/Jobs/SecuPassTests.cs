/*
 * Exercises setting and changing a user's SecuPass, checking each outcome by asking the server to
 * unlock the user's private key with it. Fill waits for a SecuPass form of the given type, types
 * the current and new SecuPass, and posts the OK click. Any message box that follows is left for
 * the test to answer. The server's behaviour is switched through test endpoints, one for the
 * policy regex and one for the reported API version. Each test sets these back in finally before
 * logging in as the fixture's user again.
 */
using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using QuadaRio.Models.DataTypes;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J7: set the SecuPass (ribbon or notification), change it (web page from API 4.41 on, else the change form).
    [Collection("host")]
    public class SecuPassTests
    {
        readonly HostFixture f;
        public SecuPassTests(HostFixture f) { this.f = f; }

        static Interfaces.IClientContextControllerSession Session => SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession;

        // The private key on the server opens with that SecuPass.
        bool Opens(string secuPass) => HostFixture.Await(f.On(() => Session.GetSessionUsersDecryptedPrivateKey(secuPass)))?.Length > 0;

        /// <summary>
        /// The label reads "set" before registration and "change" afterwards.
        /// </summary>
        string Label => f.On(() => f.Session.Explorer.FindControl("btnSecuPass").Label);

        // Types into the SecuPass form a click opened and presses OK.
        T Fill<T>(string current, string secuPass) where T : RegisterSecuPassForm
        {
            // Waits for the form that the caller's click opened.
            var form = f.WaitForForm<T>();
            f.On(() =>
            {
                // null leaves the current-SecuPass field empty; only the change tests pass a
                // value.
                if (current != null) HostFixture.Field<TextBox>(form, "txtCurrentSecuPass").Text = current;
                HostFixture.Field<TextBox>(form, "txtSecuPass").Text = secuPass;
                HostFixture.Field<TextBox>(form, "txtRetypeSecuPass").Text = secuPass;
            });
            // Posted because OK can show a message box, which blocks until it is answered.
            f.Post(() => HostFixture.Field<Button>(form, "btnOK").PerformClick());
            // Returned so the caller can wait for the form to dispose after a success.
            return form;
        }

        [Fact]
        public void SecuPassIsSetFromTheNotificationAndChangedOnTheWebPage()
        {
            string user = f.NewUser();
            f.LogInAs(user);
            try
            {
                Assert.Equal(SOLRIVIKStrings.SolrivikMenuSetSecuPass, Label);
                var note = f.WaitFor(() => HostFixture.AllControls(Globals.ThisAddIn.GetNotificationsForm()).OfType<SecuPassNotSetUserControl>().FirstOrDefault());
                // Posted so that the form this opens does not block the test thread.
                f.Post(() => HostFixture.ClickControl(HostFixture.Field<Control>(note, "buttonDo")));
                var form = Fill<RegisterSecuPassForm>(null, "Secret-1");
                f.WaitFor(() => form.IsDisposed, 20000, "registration");
                Assert.True(Opens("Secret-1"));
                Assert.False(Opens("Secret-2"));
                // Registration clears the SecuPass-missing notification and turns the ribbon entry
                // into "change".
                Assert.Empty(NotificationsController.Instance.GetNotifications(SolrivikNotification.NotificationType.SecuPassMissing));
                Assert.Equal(SOLRIVIKStrings.SolrivikMenuChangeSecuPass, Label);

                // The server reports API 4.41 or later here, so the button opens the change page,
                // logged with its URL, and no form appears.
                f.On(() => f.Session.Click(f.Session.Explorer, "btnSecuPass"));
                Assert.Contains(f.ServerUrl + "/change-secupass", f.AddInLog());
                Assert.False(f.On(() => Application.OpenForms.OfType<RegisterSecuPassForm>().Any()));
            }
            finally
            {
                f.LogInAsMeRemoving(user);
            }
        }

        // The server's SecuPass policy: a weak SecuPass is refused with the server's hint, a strong one registered.
        [Fact]
        public void PolicyRejectsAWeakSecuPassWithTheHint()
        {
            string user = f.NewUser();
            // The policy needs at least 10 characters: "weak" has 4 and is refused, while
            // "strong-enough" has 13 and is accepted.
            f.PostToServer("test/secupass-policy", "^.{10,}$");
            try
            {
                f.LogInAs(user);
                f.Post(() => f.Session.Click(f.Session.Explorer, "btnSecuPass"));
                var form = Fill<RegisterSecuPassForm>(null, "weak");
                // The refusal message quotes the server's pattern.
                Assert.Contains("The SecuPass has to match ^.{10,}$", f.AnswerMessageBox());
                Assert.False(Opens("weak"));
                // The form is still open after the refusal, so this Fill finds it again, and the
                // first form's disposal marks the success.
                Fill<RegisterSecuPassForm>(null, "strong-enough");
                f.WaitFor(() => form.IsDisposed, 20000, "registration");
                Assert.True(Opens("strong-enough"));
            }
            finally
            {
                // An empty pattern clears the policy again.
                f.PostToServer("test/secupass-policy", "");
                f.LogInAsMeRemoving(user);
            }
        }

        // Up to API 4.40 the SecuPass is changed in the add-in: a wrong current SecuPass is refused, the right one
        // re-wraps the keys.
        [Fact]
        public void ChangeFormRefusesAWrongCurrentSecuPass()
        {
            string user = f.NewUser();
            // 4.40.0 keeps the change inside the add-in's ChangeSecuPassForm.
            f.PostToServer("test/version", "4.40.0");
            try
            {
                f.LogInAs(user);
                f.Post(() => f.Session.Click(f.Session.Explorer, "btnSecuPass"));
                var first = Fill<RegisterSecuPassForm>(null, "first-one");
                f.WaitFor(() => first.IsDisposed, 20000, "registration");
                // A level-4 mail the user can read: its key is wrapped with the user's public key.
                byte[] key = null;
                // key receives the mail's key, which the next call passes on to grant the user
                // access.
                var mail = HostFixture.Await(f.On(() => Session.RegisterMail(new SolrivikMail { Subject = "s", Body = "hidden text", SecurityLevel = 30 }, out key))).Mail;
                Assert.True(HostFixture.Await(f.On(() => Session.GrantAccessToMailMessage(mail.Uuid, key, new string[0]))));
                f.Post(() => f.Session.Click(f.Session.Explorer, "btnSecuPass"));
                var form = Fill<ChangeSecuPassForm>("wrong-one", "second-one");
                // The wrong current SecuPass is refused, and the old one still opens the key.
                Assert.Contains(SOLRIVIKStrings.SecuPassException, f.AnswerMessageBox());
                Assert.True(Opens("first-one"));
                Fill<ChangeSecuPassForm>("first-one", "second-one");
                // With the right current SecuPass, the keys are re-wrapped and success is
                // reported.
                Assert.Contains(SOLRIVIKStrings.ChangeSecuPassProgressBarDialog_StatusSuccess, f.AnswerMessageBox());
                f.WaitFor(() => form.IsDisposed, 20000, "change");
                Assert.False(Opens("first-one"));
                // The mail registered before the change still decrypts with the new SecuPass, so
                // its key survived the re-wrap.
                Assert.Equal("hidden text", HostFixture.Await(f.On(() => Session.DecryptMail(mail, "second-one"))).DecryptedBody);
            }
            finally
            {
                f.PostToServer("test/version", "4.45.0");
                f.LogInAsMeRemoving(user);
            }
        }
    }
}
