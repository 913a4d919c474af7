using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.UserControls;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        public string AccountsXml => File.ReadAllText(Path.Combine(Home, "SOLRIVIK", "Outlook Add-In", "ftapiaccounts.xml"));

        /// <summary>The add-account form, opened from the explorer ribbon's accounts menu.</summary>
        public AddAccountForm OpenAddAccount()
        {
            Post(() => Session.Click(Session.Explorer, "btnAddAccount"));
            return WaitForForm<AddAccountForm>();
        }

        /// <summary>Types into the login/add-account form (code: the code field, saml: the SAML box) and presses Save.</summary>
        public void Type(AddAccountForm form, string server, string user, string password = Password, bool save = false, string code = null, bool saml = false) => On(() =>
        {
            var a = Field<AccountUserControl>(form, "ctrlAccount");
            if (code != null) a.AuthAppCode = code;
            else
            {
                a.Server = server;
                a.UseSaml = saml;
                if (!saml) { a.UserName = user; a.Password = password; }
                a.SavePassword = save;
            }
            Field<Button>(form, "btnSave").PerformClick();
        });

        /// <summary>Waits until the form takes input again (or closed); returns the text of a message box it showed and of its labels.</summary>
        public string Outcome(AddAccountForm form)
        {
            Form box = null;
            WaitFor(() => form.IsDisposed || Field<Button>(form, "btnSave").Visible ||
                (box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "MessageBoxForm")) != null, 30000, "login outcome");
            // Mono's message box draws its text itself (no label).
            string text = box != null ? On(() => Field<string>(box, "msgbox_text")) + " " + AnswerMessageBox() : "";
            return text + " " + On(() => form.IsDisposed ? "" : string.Join(" ", AllControls(form).Where(c => c.Visible).OfType<Label>().Select(l => l.Text)));
        }

        public Models.SolrivikUserAccount Stored(string user) => On(() => SolrivikAccountsProvider.SolrivikAccounts.SolrivikUserAccounts.FirstOrDefault(a => a.UserName == user));

        /// <summary>Closes what a login left open; makes Me the primary account again; logs out and forgets every other account.</summary>
        public void ResetAccounts()
        {
            foreach (var box in On(() => Application.OpenForms.Cast<Form>().Where(x => x.Visible && x.GetType().Name == "MessageBoxForm").ToList())) On(() => box.Close());
            On(() => AddAccountForm.Instance?.Close());
            On(() =>
            {
                var me = SolrivikAccountsProvider.SolrivikAccounts.SolrivikUserAccounts.FirstOrDefault(a => a.UserName == Me && !a.TrySaml);
                if (me != null) AuthorizationController.Instance.SetSolrivikUserAccountAsPrimary(me);
                foreach (var a in AuthorizationController.Instance.GetSecondarySolrivikUserAccounts() ?? new Models.SolrivikUserAccount[0])
                {
                    AuthorizationController.Instance.Logout(a);
                    AuthorizationController.Instance.RemoveSolrivikUserAccount(a);
                }
                Globals.ThisAddIn.InvalidateUI();
            });
        }

        /// <summary>A second stand-in server with its own users and options (e.g. --saml-user), for one test.</summary>
        public sealed class ExtraServer : IDisposable
        {
            public string Url;
            public readonly StringBuilder Log = new StringBuilder();
            internal Process Process;
            public void Dispose() { try { Process.Kill(); } catch (Exception) { } }
        }

        public ExtraServer StartServer(string users, string options = "")
        {
            int port = FreePort();
            string file = Path.Combine(Home, "users-" + port + ".txt");
            File.WriteAllText(file, users);
            var s = new ExtraServer { Url = "http://127.0.0.1:" + port };
            s.Process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolrivikServer.exe") +
                "\" --port " + port + " --users \"" + file + "\" " + options) { UseShellExecute = false, RedirectStandardOutput = true });
            s.Process.OutputDataReceived += (o, e) => { lock (s.Log) s.Log.AppendLine(e.Data); };
            s.Process.BeginOutputReadLine();
            WaitUntil(() => { lock (s.Log) return s.Log.ToString().Contains("server on"); }, 20000, "the second stand-in server");
            return s;
        }
    }
}
