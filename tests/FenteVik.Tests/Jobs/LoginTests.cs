using FenteVik.Controllers;
using FenteVik.Tests.Host;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J3: log in from the login form, see the user on the explorer ribbon, log out from its button.
    [Collection("host")]
    public class LoginTests
    {
        readonly HostFixture f;
        public LoginTests(HostFixture f) { this.f = f; }

        [Fact]
        public void LogInShowsTheUserAndLogOutEndsTheSession()
        {
            f.LogIn();
            Assert.Contains(HostFixture.Me, f.On(() => f.Session.Explorer.FindControl("btnUser").Label));

            f.On(() => f.Session.Click(f.Session.Explorer, "btnLogin"));
            f.WaitFor(() => !AuthorizationController.Instance.IsLoggedIn, 10000, "logout");
            Assert.Contains("POST /api/2/logout", f.ServerLog.ToString());
        }
    }
}
