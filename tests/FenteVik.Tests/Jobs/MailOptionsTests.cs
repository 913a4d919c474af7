/*
 * Drives the compose ribbon's security-level, validity-days and link-language controls through the
 * shared host fixture, then checks their effect on the server's record of the mail and on the mail
 * itself. Each test logs in and opens a new mail on the host's UI thread through f.On, and works
 * the ribbon controls there. Actions that can open a modal box are queued with f.Post, so the test
 * thread stays free to answer the box. The third test changes both the server's client config and
 * the stored default level, and puts both back in its finally block.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using Microsoft.Office.Tools.Ribbon;
using OutlookHost.Windows;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J10: security level, validity days and link language in the compose ribbon, checked against the server's
    // client config and used at send.
    [Collection("host")]
    public class MailOptionsTests
    {
        /// <summary>
        /// Prefix of a property path for a named property; the send test appends a header name to
        /// it and reads that property through the item's PropertyAccessor.
        /// </summary>
        const string Header = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        readonly HostFixture f;
        public MailOptionsTests(HostFixture f) { this.f = f; }

        /// <summary>
        /// Picks the item whose Tag equals tag; object Equals lets a boxed int match an int tag and
        /// a string match a string tag. First throws if no item has that tag, which fails the test.
        /// Callers run it inside f.On because it touches ribbon controls.
        /// </summary>
        static void Select(ComposeWindow w, string name, object tag)
        {
            var dd = (RibbonDropDown)w.FindControl(name);
            dd.PerformSelect(dd.Items.First(i => Equals(i.Tag, tag)));
        }

        [Fact]
        public void OptionsChosenInTheRibbonAreUsedAtSend()
        {
            f.LogIn();
            string file = Path.Combine(f.Home, "offer.txt");
            File.WriteAllText(file, "offer");
            // The item is captured here so the later lambdas and the Sent check all use the same
            // mail.
            var w = f.On(() => f.Session.NewMail());
            var item = w.Item;
            f.On(() =>
            {
                item.Recipients.Add(HostFixture.Other);
                item.Subject = "Offer";
                item.Attachments.Add(file);
                // Tag 2 in the drop-down is the level that the server record checked below stores
                // as securityLevel 10.
                Select(w, "ddlSecurityLevel", 2);
                ((RibbonEditBox)w.FindControl("txtExpirationDays")).PerformTextChange("5");
                Select(w, "ddlSelectedLanguage", "de-DE");
            });
            // Posted rather than run with f.On, because the send goes on asynchronously and this
            // thread must stay free to wait for it.
            f.Post(() => f.Session.Click(w, "btnSendWithSOLRIVIK"));
            f.WaitFor(() => item.Sent, 30000, "the mail to be sent");
            // Reads the server UUID that the add-in set on the item, then fetches the server's
            // record of that mail as the user.
            string mail = f.AsUser("api/2/mail/" + f.On(() => item.PropertyAccessor.GetProperty(Header + "X-SOLRIVIK-MailUuid")));
            Assert.Contains("\"securityLevel\":10", mail);
            // The L suffix keeps 5 * 86400000 in long arithmetic.
            Assert.Contains("\"expirationPeriod\":" + 5 * 86400000L, mail);
            // The button, its caption and the attachments table are in the link language, the expiry date day first.
            string html = WebUtility.HtmlDecode(f.On(() => item.HTMLBody));
            Assert.Contains("Dateien herunterladen", html);
            Assert.Contains("Dateien stehen für Sie zum Herunterladen bereit. Bitte melden Sie sich zum Herunterladen an.", html);
            // The dd.MM.yyyy layout is the day-first date expected for de-DE.
            Assert.Contains("Verfügbar bis: " + DateTime.Now.AddDays(5).ToString("dd.MM.yyyy"), html);
        }

        // The server allows 1 to 90 days.
        [Theory]
        [InlineData("0")]
        [InlineData("91")]
        [InlineData("ten")]
        public void InvalidValidityDaysAreRefusedAndReset(string days)
        {
            f.LogIn();
            var w = f.On(() => f.Session.NewMail());
            try
            {
                var box = f.On(() => (RibbonEditBox)w.FindControl("txtExpirationDays"));
                // Posted because an invalid entry opens a modal box, which would block an f.On
                // call.
                f.Post(() => box.PerformTextChange("30"));
                // If a message box is visible, the lambda yields null and the assertion fails, so
                // a value of 30 must be accepted without any prompt.
                Assert.Equal("30", f.On(() => Application.OpenForms.Cast<Form>().Any(x => x.Visible && x.GetType().Name == "MessageBoxForm") ? null : box.Text));
                // Each case is refused: 0 and 91 lie outside 1 to 90, and "ten" is not a number.
                // The box that the refusal opens is answered next.
                f.Post(() => box.PerformTextChange(days));
                f.AnswerMessageBox();
                // The expected text is the configured default, read on the UI thread.
                string reset = f.On(() => ApplicationSettings.Default.ExpirationDefault.ToString());
                // Polled because the box resets only after it is closed.
                f.WaitFor(() => box.Text == reset, 5000, "the days to be reset to " + reset);
            }
            finally
            {
                // Closes the window even when an assertion fails, so the next case does not find
                // it open.
                f.On(() => w.Close());
            }
        }

        // Levels the client config disables are not offered; a default level it disables is moved to an allowed one
        // (upwards first) and saved.
        [Theory]
        [InlineData("{\"securityLevel2\":false}", 2, "1,3,4", 3)]
        [InlineData("{\"secuPassEnabled\":false}", 4, "1,2", 2)]
        public void OnlyLevelsTheServerAllowsAreOffered(string flags, int defaultLevel, string offered, int selected)
        {
            // Case one: securityLevel2 is off and the default is 2, so 1,3,4 are offered and 2
            // moves up to 3. Case two: secuPassEnabled is off and the default is 4, so only 1,2
            // are offered, and since nothing above 4 is allowed, the level moves down to 2. The
            // current level is kept so that finally can restore it.
            var settings = ApplicationSettings.Default;
            int before = f.On(() => settings.SettingsSecurityLevel);
            ComposeWindow w = null;
            try
            {
                // Set before the window opens, because the drop-down is checked right after
                // NewMail.
                f.SetClientConfig(flags);
                f.On(() => settings.SettingsSecurityLevel = defaultLevel);
                w = f.On(() => f.Session.NewMail());
                f.On(() =>
                {
                    var dd = (RibbonDropDown)w.FindControl("ddlSecurityLevel");
                    // Tags are joined with commas to compare with the case's list, for example
                    // "1,3,4".
                    Assert.Equal(offered, string.Join(",", dd.Items.Select(i => i.Tag)));
                    Assert.Equal(selected, (int)dd.SelectedItem.Tag);
                    // Reload rereads the persisted settings before the level is read back, so the
                    // check covers the saved value.
                    Properties.Settings.Default.Reload();
                    Assert.Equal(selected, settings.SettingsSecurityLevel);
                });
            }
            finally
            {
                f.On(() =>
                {
                    // w is still null if SetClientConfig or NewMail threw.
                    w?.Close();
                    settings.SettingsSecurityLevel = before;
                    settings.Save();
                });
                // Turns both flags back on for the tests that follow in the collection.
                f.SetClientConfig("{\"securityLevel2\":true,\"secuPassEnabled\":true}");
            }
        }
    }
}
