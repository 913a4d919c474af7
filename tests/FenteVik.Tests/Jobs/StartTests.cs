/*
 * Checks what the add-in sets up when the host loads it, and reruns its private startup steps by
 * name through HostFixture.Run on the UI thread. The tests share one host and add-in across the
 * collection. Each test that changes state puts it back in a finally block: the selected language
 * and Office LanguageID, the debug variable and NLog rules, the button-text file, and the registry
 * release value with the warning flag. The first test also checks that the add-in subscribed to
 * the application, inspector and explorer events, and that the session recorded no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Tests.Host;
using FenteVik.Views;
using Microsoft.Win32;
using Xunit;

namespace FenteVik.Tests.Jobs
{
    // J1: the stand-in host loads ThisAddIn the VSTO way; the add-in initialises itself on Startup.
    [Collection("host")]
    public class StartTests
    {
        readonly HostFixture f;
        public StartTests(HostFixture f) { this.f = f; }
        /// <summary>
        /// The add-in instance the host created, cast to ThisAddIn so its private fields and
        /// methods can be reached.
        /// </summary>
        ThisAddIn AddIn => (ThisAddIn)f.Session.AddIn;

        [Fact]
        public void AddInInitialisesOnStartup()
        {
            var app = f.Session.Application;
            f.On(() =>
            {
                Assert.True(AddIn.IsAddInInitialized);
                Assert.Same(AddIn, Globals.ThisAddIn);
                // IsHandleCreated is true only once the form's window exists, so startup must have
                // created the notification window, not just the object.
                Assert.True(HostFixture.Field<NotificationForm>(AddIn, "frmNotifications").IsHandleCreated);
                var explorer = Assert.Single(HostFixture.Field<List<SolrivikExplorerInterceptor>>(AddIn, "explorerInterceptorsList"));
                // Interceptors identify an explorer by the explorer object's hash code, so the
                // single interceptor must carry the hash of the session's explorer.
                Assert.Equal(f.Session.Explorer.Explorer.GetHashCode(), explorer.ExplorerId);
                Assert.Same(f.Session.Explorer.Ribbons.Single(), explorer.Explorer.Ribbon);
                Assert.True(f.Session.Explorer.FindControl("btnLogin").Visible);
                // Each pair names an event source and its backing delegate field; the add-in must
                // be the target of some handler in that delegate's invocation list.
                foreach (var (source, e) in new (object, string)[] { (app, "startup"), (app, "quit"), (app.Inspectors, "NewInspector"), (app.Explorers, "NewExplorer") })
                    Assert.Contains(AddIn, HostFixture.Field<Delegate>(source, e).GetInvocationList().Select(d => d.Target));
                // Office's UI language (LanguageID 1033), kept as the selected one; log level Info (no debug flag)
                Assert.Equal("en-US", SOLRIVIKStrings.Culture.Name);
                Assert.Equal("en-US", ApplicationSettings.Default.SelectedLanguage);
                Assert.False(ThisAddIn.log.IsDebugEnabled);
            });
            Assert.Empty(f.Session.Errors);
        }

        /// <summary>
        /// Each case sets the stored selection and Office's LanguageID, then reruns SetUILanguage.
        /// Both the resource culture and the stored SelectedLanguage must end as the third value,
        /// so the resolved language is also written back.
        /// </summary>
        [Theory]
        [InlineData("de-DE", 1033, "de-DE")] // the selected language wins
        [InlineData("", 1031, "de-DE")]      // none selected: Office's
        [InlineData("fr-FR", 3079, "de-DE")] // not supported: Office's de-AT falls back to de-DE
        [InlineData("", 1036, "en-US")]      // any other Office language: en-US
        public void UiLanguageFollowsTheSelectedOrOfficeLanguage(string selected, int office, string expected)
        {
            // The finally returns to en-US and 1033, the state the first test expects after
            // startup.
            try
            {
                f.On(() => SetUILanguage(selected, office));
                Assert.Equal(expected, f.On(() => SOLRIVIKStrings.Culture.Name));
                Assert.Equal(expected, ApplicationSettings.Default.SelectedLanguage);
            }
            finally { f.On(() => SetUILanguage("en-US", 1033)); }
        }

        /// <summary>
        /// Both inputs are set before the private SetUILanguage runs, so it resolves the new pair
        /// rather than the previous one.
        /// </summary>
        void SetUILanguage(string selected, int office)
        {
            ApplicationSettings.Default.SelectedLanguage = selected;
            f.Session.Application.LanguageID = office;
            HostFixture.Run(AddIn, "SetUILanguage");
        }

        /// <summary>
        /// Either input alone is expected to turn on debug logging: the environment value, even
        /// with surrounding spaces, or the DebugMode setting with the variable cleared.
        /// </summary>
        [Theory]
        [InlineData(" LogLevelDebug ", false)]
        [InlineData(null, true)]
        public void DebugLogLevelFromTheEnvironmentOrDebugMode(string flag, bool debugMode)
        {
            try
            {
                Environment.SetEnvironmentVariable("SOLRIVIK_OUTLOOK_ADDIN_DEBUG", flag);
                ApplicationSettings.Default.DebugMode = debugMode;
                f.On(() => AddIn.InitializeLogginglevel());
                Assert.True(ThisAddIn.log.IsDebugEnabled);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SOLRIVIK_OUTLOOK_ADDIN_DEBUG", null);
                ApplicationSettings.Default.DebugMode = false;
                // Clearing the inputs is followed by disabling Trace and Debug on every NLog rule
                // and reconfiguring existing loggers, so later tests see the Info level again.
                foreach (var rule in NLog.LogManager.Configuration.LoggingRules) rule.DisableLoggingForLevels(NLog.LogLevel.Trace, NLog.LogLevel.Debug);
                NLog.LogManager.ReconfigExistingLoggers();
            }
        }

        [Fact]
        public void SendButtonTextComesFromDefaultButtonTextXml()
        {
            // The file name is appended directly, so GetUserConfigDirectory must return a path
            // that ends in a separator.
            string file = ConfigurationHelper.GetUserConfigDirectory() + "defaultbuttontext.xml";
            File.WriteAllText(file, "<DefaultButtonText><Languages><Language Name='en-US'><ButtonTexts><TextDescription Name='SendButton'>"
                + "<Text>Send sealed</Text><Description>Sealed by Solrivik</Description></TextDescription></ButtonTexts></Language></Languages></DefaultButtonText>");
            try
            {
                // GetCustomButtonText is rerun after the file is written so the custom text is
                // read now; the finally deletes the file and reruns it to bring the default text
                // back.
                f.On(() => HostFixture.Run(AddIn, "GetCustomButtonText"));
                var w = f.On(() => f.Session.NewMail());
                var button = (Microsoft.Office.Tools.Ribbon.RibbonButton)f.On(() => w.FindControl("btnSendWithSOLRIVIK"));
                Assert.Equal(("Send sealed", "Sealed by Solrivik"), f.On(() => (button.Label, button.ScreenTip)));
                // Closing with olDiscard drops the draft, so no saved item is left behind.
                f.On(() => w.Inspector.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard));
            }
            finally
            {
                File.Delete(file);
                f.On(() => HostFixture.Run(AddIn, "GetCustomButtonText"));
            }
        }

        // An older .NET than the add-in's target 4.8 (release 461808 = 4.7.2) is warned about; "don't show again" turns the check off.
        [Fact]
        public void OlderNetFrameworkIsWarnedAboutUntilTurnedOff()
        {
            const string Ndp = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            // The 32-bit registry view is used for reading, creating and undoing the key.
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            string[] parts = Ndp.Split('\\');
            // the first key of the path not there yet (Mono has none of it) and the release value that was there
            string added = Enumerable.Range(1, parts.Length).Select(n => string.Join("\\", parts.Take(n))).FirstOrDefault(k => hklm.OpenSubKey(k) == null);
            // Null when the key or the value is missing; finally then deletes the value instead of
            // restoring it.
            object release = hklm.OpenSubKey(Ndp)?.GetValue("Release");
            try
            {
                using (var key = hklm.CreateSubKey(Ndp)) key.SetValue("Release", 461808);
                // Posted so the modal warning can appear while the test waits for it with
                // WaitForForm.
                f.Post(() => HostFixture.Run(AddIn, "CheckNetVersion"));
                var dialog = f.WaitForForm<NetVersionWarningDialog>();
                f.On(() =>
                {
                    // Single requires the dialog to hold exactly one checkbox, the
                    // don't-show-again option.
                    HostFixture.AllControls(dialog).OfType<System.Windows.Forms.CheckBox>().Single().Checked = true;
                    ((System.Windows.Forms.Button)dialog.AcceptButton).PerformClick();
                });
                f.WaitFor(() => dialog.IsDisposed, 10000, "the warning to close");
                Assert.True(ApplicationSettings.Default.DisableNetVersionCheck);
            }
            finally
            {
                // If the test created part of the path, the whole new subtree goes; otherwise only
                // the Release value is restored or removed.
                if (added != null) hklm.DeleteSubKeyTree(added);
                else using (var key = hklm.OpenSubKey(Ndp, true)) { if (release == null) key.DeleteValue("Release"); else key.SetValue("Release", release); }
                // The flag is cleared and saved so the version check runs again in later tests.
                f.On(() => { ApplicationSettings.Default.DisableNetVersionCheck = false; ApplicationSettings.Default.Save(); });
            }
        }
    }
}
