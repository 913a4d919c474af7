using System.Collections.Generic;
using FenteVik.Forms;
using FenteVik.Tests.Host;
using FenteVik.Views;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J1: the stand-in host loads ThisAddIn the VSTO way; the add-in initialises itself on Startup.
    [Collection("host")]
    public class StartTests
    {
        readonly HostFixture f;
        public StartTests(HostFixture f) { this.f = f; }

        [Fact]
        public void AddInInitialisesOnStartup()
        {
            var addIn = (ThisAddIn)f.Session.AddIn;
            f.On(() =>
            {
                Assert.True(HostFixture.Field<bool>(addIn, "addInInitialized"));
                Assert.NotNull(HostFixture.Field<NotificationForm>(addIn, "frmNotifications"));
                Assert.Single(HostFixture.Field<List<SolrivikExplorerInterceptor>>(addIn, "explorerInterceptorsList"));
                Assert.Same(addIn, Globals.ThisAddIn);
                Assert.True(f.Session.Explorer.FindControl("btnLogin").Visible);
            });
            Assert.Empty(f.Session.Errors);
        }
    }
}
