/*
 * Helpers that drive the add-in's SOLRIVIK dialogs for send and download tests. Become,
 * EnsureSecuPass and SendSecure set up who sends and with which SecuPass, then open a compose
 * window. Drive polls the open forms and answers each dialog it recognises until the caller's
 * condition holds or a message box appears. All UI reads and writes go through On.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using OutlookHost.Model;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        // The SecuPass every user sets when asked.
        public const string UserSecuPass = "Secu-Pass-1";

        public string TextFile(string name)
        {
            // Each file goes into its own new folder named by a GUID, so several tests can use the
            // same file name without clashing, and its text "content of " + name is known for
            // later comparison.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Home, "files", Guid.NewGuid().ToString("N"))).FullName, name);
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        /// <summary>
        /// Outlook account collections are 1-based, hence the range 1..Count; First throws when no
        /// account has that SMTP address.
        /// </summary>
        public Folder Inbox(string address) => On(() => Enumerable.Range(1, Session.Application.Session.Accounts.Count)
            .Select(i => Session.Application.Session.Accounts[i]).First(a => a.SmtpAddress == address).Store.Inbox);

        public void Become(string user)
        {
            // A null primary account also differs from user, so LogOut runs then too; LogIn always
            // runs.
            if (On(() => SessionController.PrimarySolrivikUserAccount?.Email != user)) LogOut();
            LogIn(user);
        }

        // The logged-in user sets the SecuPass from the explorer ribbon unless he has one.
        public void EnsureSecuPass()
        {
            // Needs a logged-in primary account; an empty or missing salt is taken as no SecuPass
            // set yet.
            if (On(() => string.IsNullOrEmpty(SessionController.PrimarySolrivikUserAccount.CurrentClientContextSession.SessionUser.SecuPassGenerationSalt)))
            {
                Post(() => Session.Click(Session.Explorer, "btnSecuPass"));
                RegisterSecuPass(WaitForForm<RegisterSecuPassForm>());
            }
        }

        public void RegisterSecuPass(RegisterSecuPassForm form)
        {
            On(() => Type(form));
            WaitFor(() => !form.Visible, 30000, "SecuPass registered");
        }

        static void Type(RegisterSecuPassForm form)
        {
            // Both boxes get the same value, so the retype check matches.
            Field<TextBox>(form, "txtSecuPass").Text = Field<TextBox>(form, "txtRetypeSecuPass").Text = UserSecuPass;
            Field<Button>(form, "btnOK").PerformClick();
        }

        // The logged-in user sends with SOLRIVIK at that level; returns the copy in to's Inbox.
        public MailItem SendSecure(string to, string subject, int level, params string[] files)
        {
            var inbox = Inbox(to);
            // The count taken before sending lets the wait detect the new arrival, which is then
            // assumed to be the last item of the view.
            int before = On(() => inbox.Items.Count);
            var compose = Compose(to, subject, level, files);
            Post(() => Session.Click(compose, "btnSendWithSOLRIVIK"));
            Drive(() => On(() => inbox.Items.Count > before), UserSecuPass);
            return On(() => inbox.Items.View.Last());
        }

        // Answers the dialogs of a send or download until done holds: SecuPass registration or entry (none expected when
        // secuPass is null), formatting warning, download disclaimer, Save As. A message box ends it: answered, text returned.
        public string Drive(Func<bool> done, string secuPass = null, string saveAs = null)
        {
            // One 60-second deadline covers the whole drive and is checked once per poll.
            var end = DateTime.UtcNow.AddSeconds(60);
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("dialogs");
                // Disabled forms are skipped, so a window behind an open modal dialog is left
                // alone.
                var forms = On(() => Application.OpenForms.Cast<Form>().Where(x => x.Visible && x.Enabled).ToList());
                var box = forms.FirstOrDefault(x => x.GetType().Name == "MessageBoxForm");
                // A message box ends the drive even while done is still false. Its text and the
                // answer are joined with no space.
                if (box != null) return On(() => Field<string>(box, "msgbox_text")) + AnswerMessageBox();
                foreach (var form in forms)
                    On(() =>
                    {
                        // The Enabled and empty-text checks stop a dialog that has already been
                        // answered from being answered again on the next 100 ms poll.
                        if (form is RegisterSecuPassForm r && Field<Button>(r, "btnOK").Enabled) Type(r);
                        else if (form is SecuPassForm s && Field<TextBox>(s, "txtSecuPass").Text == "")
                        {
                            // A SecuPass prompt while secuPass is null throws inside On rather
                            // than leaving the prompt open.
                            Field<TextBox>(s, "txtSecuPass").Text = secuPass ?? throw new InvalidOperationException("SecuPass asked for");
                            Field<Button>(s, "btnOK").PerformClick();
                        }
                        else if (form is DownloadDisclaimerAcceptanceDialog d && Field<CheckBox>(d, "chkAccept").Enabled)
                        {
                            Field<CheckBox>(d, "chkAccept").Checked = true;
                            Field<Button>(d, "btnConfirm").PerformClick();
                        }
                        else if (form.GetType() == typeof(SuppressMessageDialog)) ((Button)form.AcceptButton).PerformClick();
                        else if (form.Text == "Save As" && saveAs != null)
                        {
                            // The first combo box that already holds text is taken to be the
                            // file-name box.
                            AllControls(form).OfType<ComboBox>().First(c => c.Text.Length > 0).Text = saveAs;
                            AllControls(form).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                        }
                    });
                System.Threading.Thread.Sleep(100);
            }
            // Null means done held without any message box showing.
            return null;
        }

        // The notification window's matching control of that type, or null (on the UI thread).
        public static T Notice<T>(Func<T, bool> match = null) where T : Control => Application.OpenForms.OfType<NotificationForm>()
            .SelectMany(AllControls).OfType<T>().FirstOrDefault(c => match == null || match(c));
    }
}
