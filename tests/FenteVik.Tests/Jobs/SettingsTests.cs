/*
 * Drives the settings dialog opened from the explorer ribbon, setting its controls on the UI
 * thread through f.On and reaching private fields with Field and Page. The first test changes one
 * value on each of several pages and saves. It then reloads Properties.Settings and checks the
 * values in ApplicationSettings, in a fresh load of the accounts and in a new compose window's
 * ribbon. Its finally block writes back the user config text and the primary account's server. The
 * second test makes one page invalid and checks that the config file text is unchanged, the form
 * stays visible and the tree selects that page.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Components;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Models;
using FenteVik.Tests.Host;
using FenteVik.UserControls;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using static FenteVik.Tests.Host.HostFixture;

namespace FenteVik.Tests.Jobs
{
    // J6: the settings dialog from the explorer ribbon; what is saved survives a reload and is read by the code using it.
    [Collection("host")]
    public class SettingsTests
    {
        readonly HostFixture f;
        public SettingsTests(HostFixture f) { this.f = f; }

        /// <summary>
        /// Path of the user config file the dialog saves to; both tests read its text before
        /// changing anything, so it can be compared or written back.
        /// </summary>
        static string UserConfig => ConfigurationHelper.GetUserConfigPath();

        [Fact]
        public void SavedSettingsSurviveAReloadAndAreUsed()
        {
            f.LogIn();
            // The primary account is captured before the dialog runs so its original Server can be
            // put back in finally.
            var account = f.On(() => SessionController.PrimarySolrivikUserAccount);
            string saved = File.ReadAllText(UserConfig), server = account.Server;
            string localhost = "http://localhost:" + new System.Uri(f.ServerUrl).Port, dir = Path.Combine(f.Home, "Q&A");
            Directory.CreateDirectory(dir);
            try
            {
                var form = f.OpenFromExplorer<SettingsForm>("btnSettings");
                f.On(() =>
                {
                    Field<TextBox>(Page<ServerAddressUserControl>(form), "txtServerUrl").Text = localhost;
                    // Index 0 of the security drop-down is expected to be stored as level 1, as
                    // the SettingsSecurityLevel assertion shows.
                    Field<ComboBox>(Page<SecurityLevelUserControl>(form), "imageDropDown").SelectedIndex = 0;
                    Field<NumericUpDown>(Page<ExpirationUserControl>(form), "numericUpDownExpiration").Value = 3;
                    Field<CheckBox>(Page<ShowHideButtonsUserControl>(form), "chkShowInsertDownloadButton").Checked = false;
                    // The low-priority radio button sits inside a nested
                    // NotificationPriorityUserControl, so it takes two Field lookups.
                    var tfa = Field<NotificationPriorityUserControl>(Page<NotificationPrioritiesUserControl>(form), "npcPendingTfaEntries");
                    Field<RadioButton>(tfa, "rdBtnLow").Checked = true;
                    var download = Page<DownloadDirectoryUserControl>(form);
                    Field<CheckBox>(download, "chkSpecified").Checked = true;
                    Field<TextBox>(download, "txtDirectory").Text = dir;
                    Field<DownloadButtonLanguageUserControl>(Page<DownloadButtonSettingsUserControl>(form), "ctrlLanguage").SelectedLanguage = "de-DE";
                    Field<CheckBox>(Page<MailTemplateContentUserControl>(form), "cbShowFileNames").Checked = true;
                    // All edits and the click run in one UI-thread call, and the form is expected
                    // to be hidden as soon as PerformClick returns when every page is valid.
                    Field<Button>(form, "btnSave").PerformClick();
                    Assert.False(form.Visible);
                    // Reload rereads the persisted settings, so the assertions below see what was
                    // written rather than only in-memory values.
                    Properties.Settings.Default.Reload();
                });
                var s = ApplicationSettings.Default;
                Assert.Equal(1, s.SettingsSecurityLevel);
                Assert.Equal(3, s.ExpirationDefault);
                Assert.False(s.ShowInsertDownloadButton);
                Assert.Equal(SolrivikNotification.Priority.Low, s.NotificationPendingTfaEntriesPriority);
                Assert.Equal(dir, s.DefaultDownloadDirectory);
                Assert.Equal("de-DE", s.SettingsDefaultDownloadButtonLanguage);
                Assert.True(s.ShowFileNamesForLevel4Mails);
                // The server is checked on a fresh load of the accounts, not on the account object
                // the dialog changed.
                Assert.Equal(localhost, SolrivikAccountsProvider.LoadSolrivikAccounts().SolrivikUserAccounts.Single(a => a.IsPrimary).Server);

                // The compose window is opened only after saving, so its ribbon is built from the
                // saved values: insert-link button hidden, security tag 1, 3 days and de-DE.
                var w = f.On(() => f.Session.NewMail());
                f.On(() =>
                {
                    Assert.False(w.FindControl("btnInsertLink").Visible);
                    Assert.Equal(1, (int)((RibbonDropDown)w.FindControl("ddlSecurityLevel")).SelectedItem.Tag);
                    Assert.Equal("3", ((RibbonEditBox)w.FindControl("txtExpirationDays")).Text);
                    Assert.Equal("de-DE", (string)((RibbonDropDown)w.FindControl("ddlSelectedLanguage")).SelectedItem.Tag);
                    w.Close();
                });
            }
            finally
            {
                // Writing the file back is not enough by itself. Reload makes the in-memory
                // settings match the file again, and the account's server is saved back through
                // the provider.
                File.WriteAllText(UserConfig, saved);
                f.On(() =>
                {
                    Properties.Settings.Default.Reload();
                    account.Server = server;
                    SolrivikAccountsProvider.Save();
                });
            }
        }

        // A page with an invalid value is shown with a message; nothing is saved and the dialog stays open.
        [Theory]
        [InlineData("NodeServerAddr")]
        [InlineData("NodeSendWithSolrivik")]
        public void InvalidValueIsShownAndNothingIsSaved(string page)
        {
            f.LogIn();
            string before = File.ReadAllText(UserConfig);
            var form = f.OpenFromExplorer<SettingsForm>("btnSettings");
            try
            {
                f.On(() =>
                {
                    // Toggling an unrelated checkbox gives the dialog a real change to save, so an
                    // unchanged config file shows that the save was refused rather than that there
                    // was nothing to write.
                    Field<CheckBox>(Page<DecryptSentMessageUserControl>(form), "cbDecryptSentMsg").Checked ^= true;
                    if (page == "NodeServerAddr")
                        Field<TextBox>(Page<ServerAddressUserControl>(form), "txtServerUrl").Text = "solrivik server";
                    else
                    {
                        var domains = Field<ExcludeDomainsUserControl>(Page<AutoSendSOLRIVIKUserControl>(form), "ctrlExcludeDomains");
                        Field<CheckBox>(domains, "cbSpecificDomains").Checked = true;
                        Field<TextBox>(domains, "txtDomains").Text = "@example.org;no domain";
                    }
                });
                // Post queues the click without waiting, because the validation message box blocks
                // the UI thread until AnswerMessageBox dismisses it.
                f.Post(() => Field<Button>(form, "btnSave").PerformClick());
                f.AnswerMessageBox();
                // The tree is expected to select the node whose Name equals the InlineData value,
                // polled for up to 5000 ms.
                f.WaitFor(() => Field<TreeView>(form, "treeViewSettings").SelectedNode?.Name == page, 5000, page + " to be shown");
                Assert.True(f.On(() => form.Visible));
                Assert.Equal(before, File.ReadAllText(UserConfig));
            }
            finally
            {
                // Cancel closes the dialog whatever the outcome, so the next test does not find it
                // still open.
                f.On(() => Field<Button>(form, "btnCancel").PerformClick());
            }
        }
    }
}
