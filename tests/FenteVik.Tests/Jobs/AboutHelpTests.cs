/*
 * Drives the About box and the Help button through the shared host and checks what they start or
 * save. Programs the add-in launches are replaced by shell scripts in a directory put at the front
 * of PATH; each script writes how it was invoked to a record file, which the test reads back after
 * the click. The About box is modal, so it is opened with Post and closed through On before the
 * next opening.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using Microsoft.Office.Interop.Outlook;
using OutlookHost.Windows;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J21 About box (log file, e-mail the log, debug mode) and J22 Help. What the add-in starts (explorer.exe, the help
    // URL) Mono's Process.Start looks up on PATH like a program name; stand-ins there record how they were started.
    [Collection("host")]
    public class AboutHelpTests : IDisposable
    {
        static readonly string Bin = Path.Combine(Path.GetTempPath(), "fentevik-starts-" + Guid.NewGuid().ToString("N"));
        readonly HostFixture f;
        public AboutHelpTests(HostFixture f) { this.f = f; }
        public void Dispose() => Directory.Delete(Bin, true);

        /// <summary>Puts a program of that name on PATH; returns what it was started with once it has run.</summary>
        static Func<string> StandIn(string name)
        {
            // Plain concatenation because name can be the help URL with slashes in it; the next
            // line creates the parent directories so the script sits at Bin followed by the whole
            // name.
            string program = Bin + "/" + name, record = Path.Combine(Bin, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.GetDirectoryName(program));
            // With no arguments the record is the path and a trailing space, which Trim removes,
            // so it ends with the name itself.
            File.WriteAllText(program, "#!/bin/sh\necho \"$0 $*\" > '" + record + "'\n");
            Process.Start(new ProcessStartInfo("chmod", "+x '" + program + "'") { UseShellExecute = false }).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Bin)) Environment.SetEnvironmentVariable("PATH", Bin + ":" + path);
            return () =>
            {
                // The file may exist before the echo has written to it, hence the length check
                // too.
                HostFixture.WaitUntil(() => File.Exists(record) && new FileInfo(record).Length > 0, 10000, name + " to start");
                return File.ReadAllText(record).Trim();
            };
        }

        SOLRIVIKAboutBox OpenAbout()
        {
            f.Post(() => f.Session.Click(f.Session.Explorer, "btnAbout"));
            return f.WaitForForm<SOLRIVIKAboutBox>();
        }

        void Press(SOLRIVIKAboutBox box, string button)
        {
            f.On(() => HostFixture.Field<Button>(box, button).PerformClick());
            // Waiting for disposal keeps the next OpenAbout from finding this closing box.
            f.WaitFor(() => box.IsDisposed, 10000, "the about box to close");
        }

        [Fact]
        public void AboutBoxShowsAndMailsTheLogAndSavesDebugMode()
        {
            var explorer = StandIn("explorer.exe");
            Press(OpenAbout(), "btnViewLogFile");
            Assert.Matches("explorer.exe /select, .*solrivik-outlook-addin.log", explorer());

            var box = OpenAbout();
            f.On(() => HostFixture.Field<CheckBox>(box, "chkDebugMode").Checked = true);
            Press(box, "okButton");
            try
            {
                Assert.True(ApplicationSettings.Default.DebugMode);
                // Checks that the setting reached the user config file, not only memory; the
                // finally block turns it off again so later tests in the shared host do not run in
                // debug mode.
                Assert.Matches("name=\"DebugMode\"[^>]*>\\s*<value>True<", File.ReadAllText(ConfigurationHelper.GetUserConfigPath()));
            }
            finally
            {
                ApplicationSettings.Default.DebugMode = false;
                ApplicationSettings.Default.Save();
            }

            Press(OpenAbout(), "btnEmailLog");
            var mail = f.WaitFor(() => f.Session.Windows.OfType<ComposeWindow>().FirstOrDefault(w => w.Item.Subject.StartsWith("SOLRIVIK Outlook Add-in Log File")));
            f.On(() =>
            {
                // Outlook collections start at 1, so this is the first attachment; the draft is
                // discarded so it is neither sent nor left open.
                Assert.Equal("solrivik-outlook-addin.log", mail.Item.Attachments[1].DisplayName);
                Assert.Contains("SOLRIVIK Username:= ", mail.Item.Body);
                Assert.Contains("Email SmtpAddress (1) := " + HostFixture.Me, mail.Item.Body);
                mail.Inspector.Close(OlInspectorClose.olDiscard);
            });
        }

        [Fact]
        public void HelpOpensTheHelpPage()
        {
            string url = ApplicationSettings.Default.SOLRIVIKHelpURL;
            var browser = StandIn(url);
            f.On(() => f.Session.Click(f.Session.Explorer, "btnHelp"));
            Assert.EndsWith(url, browser());
        }
    }
}
