using System.Linq;
using System.Net;
using System.Net.Http;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J3: log in from the login form, see the user on the explorer ribbon, log out from its button; auto-login at start;
    // a new login after the server ended the session (401).
    [Collection("host")]
    public class LoginTests
    {
        readonly HostFixture f;
        public LoginTests(HostFixture f) { this.f = f; }

        /// <summary>
        /// Counts server log lines for successful logins; the log grows over the whole run, so only
        /// differences between two counts mean anything.
        /// </summary>
        int Logins() => f.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("POST /j_security_check -> 200"));

        [Fact]
        public void LogInShowsTheUserAndLogOutEndsTheSession()
        {
            f.LogIn();
            Assert.Contains(HostFixture.Me, f.On(() => f.Session.Explorer.FindControl("btnUser").Label));

            // While logged in, the same btnLogin button signs out, as LogOut in the fixture relies
            // on.
            f.On(() => f.Session.Click(f.Session.Explorer, "btnLogin"));
            f.WaitFor(() => !AuthorizationController.Instance.IsLoggedIn, 10000, "logout");
            Assert.Contains("POST /api/2/logout", f.ServerLog.ToString());

            // Signing in again: the form shows the stored account, so its remember-password choice is kept.
            f.Post(() => f.Session.Click(f.Session.Explorer, "btnLogin"));
            var form = f.WaitForForm<AddAccountForm>();
            Assert.Equal(HostFixture.Me, f.On(() => HostFixture.Field<UserControls.AccountUserControl>(form, "ctrlAccount").UserName));
        }

        [Fact]
        public void AutoLoginAtStartUsesTheStoredPassword()
        {
            // Logs out when needed, then opens the login form unless it is already open, the same
            // way the fixture's LogIn does.
            if (f.On(() => AuthorizationController.Instance.IsLoggedIn)) f.On(() => f.Session.Click(f.Session.Explorer, "btnLogin"));
            if (f.On(() => AddAccountForm.Instance == null)) f.Post(() => f.Session.Click(f.Session.Explorer, "btnLogin"));
            var form = f.WaitForForm<AddAccountForm>();
            // save: true sets SavePassword, which is what puts the Password element into the
            // accounts XML checked below.
            f.Type(form, f.ServerUrl, HostFixture.Me, save: true);
            f.WaitFor(() => AuthorizationController.Instance.IsLoggedIn, 30000, "login");
            try
            {
                // Outlook quits (the session ends, the stored password stays) and starts again with AutoLogin set.
                f.On(() => AuthorizationController.Instance.LogoutAll());
                Assert.Contains("<Password>", f.AccountsXml);
                // Reloading the accounts from the saved file with AutoLogin on stands for a fresh
                // start; RaiseStartup must then log in without showing the form.
                f.On(() => { ApplicationSettings.Default.AutoLogin = true; SolrivikAccountsProvider.InitializeSolrivikAccounts(); });
                int logins = Logins();
                f.On(() => f.Session.Application.RaiseStartup());
                Assert.True(f.On(() => AuthorizationController.Instance.IsLoggedIn));
                Assert.Null(f.On(() => AddAccountForm.Instance));
                // Polled because the server's output reaches ServerLog asynchronously; exactly one
                // new login is expected.
                HostFixture.WaitUntil(() => Logins() == logins + 1, 5000, "one login");
            }
            finally
            {
                // Puts back the defaults so later tests on this shared add-in neither auto-login
                // nor keep a stored password.
                f.On(() =>
                {
                    ApplicationSettings.Default.AutoLogin = false;
                    SessionController.PrimarySolrivikUserAccount.SavePassword = false;
                    SolrivikAccountsProvider.Save();
                });
            }
        }

        [Fact]
        public void ASessionEndedOnTheServerIsRenewedAfterThe401()
        {
            f.LogOut(); // a new session, whose Submitbox is not cached yet
            f.LogIn();
            // The server forgets the session behind the add-in's back.
            var http = HostFixture.Field<HttpClient>(f.On(() => SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession), "httpClient");
            using (var web = new WebClient())
            {
                // Copies the add-in session's cookie and X- headers so this logout ends that very
                // session on the server.
                foreach (var h in http.DefaultRequestHeaders.Where(h => h.Key == "Cookie" || h.Key.StartsWith("X-"))) web.Headers[h.Key] = h.Value.First();
                web.UploadString(f.ServerUrl + "/api/2/logout", "{}");
            }
            int logins = Logins();
            // Posted because the dialog is modal; its Submitbox request gets a 401, which must
            // lead to exactly one new login.
            f.Post(() => f.Session.Click(f.Session.Explorer, "btnSubmitBox"));
            var form = f.WaitForForm<SubmitboxSettingsForm>();
            f.On(() => form.Close());
            Assert.Contains("GET /api/2/user/submitbox -> 401", f.ServerLog.ToString());
            HostFixture.WaitUntil(() => Logins() == logins + 1, 5000, "one new login");
            Assert.True(f.On(() => AuthorizationController.Instance.IsLoggedIn));
            f.WaitFor(() => f.Session.Explorer.FindControl("btnLogin").Enabled, 5000, "Sign out to be enabled again");
        }
    }
}
