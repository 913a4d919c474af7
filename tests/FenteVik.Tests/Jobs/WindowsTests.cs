/*
 * Watches the add-in's interceptor lists, read once from private fields, as Outlook windows open
 * and close. A plain mail is sent and opened for reading next to a new compose window, and each
 * window is matched to its interceptor by its inspector's hash code. A second explorer is opened
 * and closed. Logging out from the explorer ribbon disables the compose send button, and closing
 * both inspectors removes their interceptors.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVik.Tests.Host;
using FenteVik.Views;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J2: every Outlook window gets its interceptor (compose, read, explorer), which goes when the window closes;
    // the window's ribbon follows the interceptor's state.
    [Collection("host")]
    public class WindowsTests
    {
        readonly HostFixture f;
        public WindowsTests(HostFixture f) { this.f = f; }

        [Fact]
        public void EachWindowHasItsInterceptorUntilItCloses()
        {
            f.LogIn();
            var addIn = (ThisAddIn)f.Session.AddIn;
            // The same list objects are read again later, so the test sees entries being added and
            // removed.
            var mails = HostFixture.Field<List<SolrivikMailInterceptor>>(addIn, "mailInterceptorsList");
            var explorers = HostFixture.Field<List<SolrivikExplorerInterceptor>>(addIn, "explorerInterceptorsList");
            var (compose, read) = f.On(() =>
            {
                var mail = f.Session.Application.CreateMail();
                mail.Recipients.Add(HostFixture.Other);
                mail.Subject = "J2 plain mail";
                mail.Send();
                return (f.Session.NewMail(), f.Session.OpenInspector(mail));
            });
            // Single fails if no interceptor, or more than one, matches an inspector's hash code.
            var (newMail, sentMail) = f.On(() => (mails.OfType<SolrivikNewMailInterceptor>().Single(i => i.InspectorId == compose.Inspector.GetHashCode()),
                mails.OfType<SolrivikSentMailInterceptor>().Single(i => i.InspectorId == read.Inspector.GetHashCode())));
            f.On(() =>
            {
                Assert.Same(compose.Ribbons.Single(), newMail.Ribbon);
                Assert.Same(read.Ribbons.Single(), sentMail.Ribbon);
                Assert.True(compose.FindControl("btnSendWithSOLRIVIK").Enabled);
                Assert.False(read.FindControl("btnDownload").Enabled); // not a Solrivik mail
            });

            var second = f.On(() => f.Session.Application.OpenExplorer());
            Assert.Equal(2, f.On(() => explorers.Count));
            var secondWindow = f.On(() => f.Session.WindowOf(second)); // shown with its own ribbon, which its interceptor holds
            Assert.Same(f.On(() => secondWindow.Ribbons.Single()), f.On(() => explorers.Single(e => e.ExplorerId == second.GetHashCode()).Explorer.Ribbon));
            f.On(() => second.Close());
            // Right after Close, the list holds only the first explorer's interceptor; the
            // window's disposal is awaited separately.
            Assert.Equal(f.Session.Explorer.Explorer.GetHashCode(), f.On(() => Assert.Single(explorers).ExplorerId));
            f.WaitFor(() => secondWindow.IsDisposed, 10000, "the second explorer to close");
            Assert.False(f.Session.Ended); // only the last explorer quits

            f.On(() => f.Session.Click(f.Session.Explorer, "btnLogin")); // log out: the compose ribbon follows
            f.WaitFor(() => !compose.FindControl("btnSendWithSOLRIVIK").Enabled, 10000, "a disabled send button");

            f.On(() => { compose.Inspector.Close(OlInspectorClose.olDiscard); read.Inspector.Close(OlInspectorClose.olDiscard); });
            Assert.False(f.On(() => mails.Contains(newMail) || mails.Contains(sentMail)));
        }
    }
}
