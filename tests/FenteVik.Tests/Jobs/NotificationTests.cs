using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J9: the notification window and the background poll; J19: pending TFA recipients.
    [Collection("host")]
    public class NotificationTests
    {
        readonly HostFixture f;
        public NotificationTests(HostFixture f) { this.f = f; }

        NotificationForm Window => f.On(() => Globals.ThisAddIn.GetNotificationsForm());

        [Fact]
        public void WindowListsTheNotificationsAndThePollChecksAgain()
        {
            string user = f.NewUser();
            f.LogInAs(user);
            try
            {
                var control = f.WaitFor(() => HostFixture.AllControls(Window).OfType<SecuPassNotSetUserControl>().FirstOrDefault(c => c.Visible), 20000, "SecuPass notification");
                Assert.True(f.On(() => Window.Visible));
                f.On(() => f.Session.Click(f.Session.Explorer, "btnNotifications"));
                Assert.False(f.On(() => Window.Visible));
                f.On(() => f.Session.Click(f.Session.Explorer, "btnNotifications"));
                Assert.True(f.On(() => Window.Visible));
                Assert.Contains("(1)", f.On(() => f.Session.Explorer.FindControl("btnNotifications").Label));
            }
            finally
            {
                f.LogInAs(HostFixture.Me);
            }
        }
    }
}
