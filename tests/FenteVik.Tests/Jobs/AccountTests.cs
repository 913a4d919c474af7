/*
 * Adds, switches and deletes accounts in the shared host and checks what ends up stored. Each case
 * logs Me in first, so the added account is secondary, and resets the accounts in finally so later
 * tests start from the same state. Cases needing a server flag of their own start a second server
 * in a using block; for the others the resource is null, which using accepts.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using Microsoft.Office.Tools.Ribbon;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J4: add an account from the explorer ribbon's accounts menu; J5: switch to a secondary account and delete it.
    [Collection("host")]
    public class AccountTests
    {
        readonly HostFixture f;
        public AccountTests(HostFixture f) { this.f = f; }

        [Theory]
        [InlineData(HostFixture.Other)]        // password
        [InlineData("tfa@example.test")]        // authenticator code asked for, then typed
        [InlineData("verify@example.test")]     // e-mailed code, filled in from the mail arriving in an Inbox
        [InlineData("disclaimer@example.test")] // login disclaimer accepted
        [InlineData("saml@example.test")]       // SAML through the browser form, on a server with --saml-user
        public void AddAccountStoresItLoggedIn(string user)
        {
            f.LogIn();
            bool saml = user.StartsWith("saml");
            using (var own = saml ? f.StartServer(user + " " + HostFixture.Password, "--saml-user " + user) : null)
            try
            {
                var form = f.OpenAddAccount();
                f.Type(form, own?.Url ?? f.ServerUrl, user, saml: saml, save: saml);
                if (user.StartsWith("tfa"))
                {
                    // The first outcome is the request for the authenticator code; 123456 is the
                    // code given to tfa@ in the fixture's user list.
                    f.Outcome(form);
                    f.Type(form, null, null, code: "123456");
                }
                if (user.StartsWith("verify"))
                {
                    f.WaitFor(() => form.IsAwaitingEmailValidationCode, 30000, "the code field");
                    // The test endpoint gives the last mailed code in quotes. The code is never
                    // typed: the test only mails it to Me, so the wait for the form to close
                    // succeeds only if the add-in takes it from that mail.
                    string code = f.Get("test/last-code?user=" + user).Trim('"');
                    f.On(() =>
                    {
                        var mail = f.Session.Application.CreateMail();
                        mail.Subject = "SOLRIVIK account verification";
                        mail.Body = "Your verification code: " + code;
                        mail.Recipients.Add(HostFixture.Me);
                        mail.Send();
                    });
                }
                if (user.StartsWith("disclaimer"))
                {
                    var dialog = f.WaitForForm<DisclaimerAcceptanceDialog>();
                    f.On(() => { HostFixture.Field<CheckBox>(dialog, "chkAccept").Checked = true; HostFixture.Field<Button>(dialog, "btnConfirm").PerformClick(); });
                }
                f.WaitFor(() => form.IsDisposed, 30000, "the account added");
                // The account must be logged in, written to the accounts XML, and Me must still be
                // primary.
                Assert.True(f.Stored(user).IsLoggedIn);
                Assert.Contains("<UserName>" + user + "</UserName>", f.AccountsXml);
                Assert.Equal(HostFixture.Me, f.On(() => SessionController.PrimarySolrivikUserAccount.UserName));
                // The SAML server's log must show the assertion consumer request, so the login
                // really went through SAML.
                if (saml) Assert.Contains("GET /saml/acs", own.Log.ToString());
                // The stored SAML session is read back with the account (as at the next start).
                if (saml) Assert.NotNull(f.On(() => SolrivikAccountsProvider.LoadSolrivikAccounts().FindSolrivikUserAccount(own.Url, user, true).SolrivikSession?.Cookies));
            }
            finally { f.ResetAccounts(); }
        }

        [Fact]
        public void SwitchToASecondaryAccountAndDeleteIt()
        {
            f.LogIn();
            try
            {
                var form = f.OpenAddAccount();
                f.Type(form, f.ServerUrl, HostFixture.Other);
                f.WaitFor(() => form.IsDisposed, 30000, "the account added");
                var menu = f.On(() => (RibbonMenu)f.Session.Explorer.FindControl("mnuAccounts"));
                Func<string, RibbonSplitButton> button = user => f.On(() => menu.Items.OfType<RibbonSplitButton>().FirstOrDefault(b => b.Label == user));
                // Counts server log lines starting with a request line; comparing counts before
                // and after an action shows whether the add-in made that request.
                Func<string, int> count = line => f.ServerLog.ToString().Split('\n').Count(l => l.StartsWith(line));
                int checks = count("GET /api/2/access-descriptors/pending");

                f.On(() => button(HostFixture.Other).PerformClick());
                Assert.Contains(HostFixture.Other, f.On(() => f.Session.Explorer.FindControl("btnUser").Label));
                Assert.Matches("<UserName>" + HostFixture.Other + "</UserName>\\s*<Email>[^<]*</Email>\\s*<IsPrimary>True", f.AccountsXml);
                // A new pending-descriptors request shows the add-in began checking notifications
                // for Other as primary.
                HostFixture.WaitUntil(() => count("GET /api/2/access-descriptors/pending") > checks, 10000, "the notification check for the new primary account");

                // Switches back to Me first, so the account deleted next is not the primary.
                f.On(() => button(HostFixture.Me).PerformClick());
                int logouts = count("POST /api/2/logout");
                // The split button's first item deletes the account; the button must then be gone
                // from the menu and the user from the XML.
                f.On(() => ((RibbonButton)button(HostFixture.Other).Items[0]).PerformClick());
                Assert.Null(button(HostFixture.Other));
                Assert.DoesNotContain(HostFixture.Other, f.AccountsXml);
                // Exactly one more logout request: the deleted account's session is ended once.
                HostFixture.WaitUntil(() => count("POST /api/2/logout") == logouts + 1, 5000, "the logout of the deleted account");
                Assert.Equal(HostFixture.Me, f.On(() => SessionController.PrimarySolrivikUserAccount.UserName));
            }
            finally { f.ResetAccounts(); }
        }

        /// <summary>
        /// Rows give user, password, the codes typed in turn (space separated, empty for none) and
        /// the resource name of the text expected in the last outcome.
        /// </summary>
        [Theory]
        [InlineData(HostFixture.Other, "wrong", "", "AuthenticationFailed_WrongCredentials")]
        [InlineData("tfa@example.test", HostFixture.Password, "000000", "LoginForm_TfaAuthAppError")]
        // three wrong e-mailed codes disable the user (a user of its own server, so verify@ stays usable)
        [InlineData("locked@example.test", HostFixture.Password, "1 2 3", "LoginForm_EmailValidationUserDisabled")]
        public void RefusedLoginShowsWhyAndStoresNothing(string user, string password, string codes, string message)
        {
            f.LogIn();
            using (var own = user.StartsWith("locked") ? f.StartServer(user + " " + password + " verify") : null)
            try
            {
                var form = f.OpenAddAccount();
                f.Type(form, own?.Url ?? f.ServerUrl, user, password);
                string shown = f.Outcome(form);
                foreach (string code in codes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    f.Type(form, null, null, code: code);
                    shown = f.Outcome(form);
                }
                // Looked up by resource name so the check matches the string the add-in shows;
                // nothing may be stored for the refused user.
                Assert.Contains(SOLRIVIKStrings.ResourceManager.GetString(message), shown);
                Assert.Null(f.Stored(user));
            }
            finally { f.ResetAccounts(); }
        }
    }
}
