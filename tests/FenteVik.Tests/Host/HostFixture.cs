using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using OutlookHost;
using Xunit;

namespace FenteVik.Tests.Host
{
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }

    /// <summary>
    /// One stand-in Solrivik server and one stand-in Outlook with the add-in loaded, for the whole test run: the add-in
    /// is a singleton and Mono's WinForms keeps to one UI thread, so the host runs its message loop on a thread of its
    /// own and tests reach it through On (wait for the result) and Post (for clicks that may open a modal dialog).
    /// </summary>
    public sealed partial class HostFixture : IDisposable
    {
        public const string Me = "you@example.test", Other = "other@example.test", Reader = "reader@example.test", Password = "secret";
        // The server's users: Reader must accept a download disclaimer; the others need a login disclaimer, an e-mail
        // verification code or an authenticator code, or make new recipients confirm by TFA.
        public static readonly string[] Users = { Me + " submitbox", Other, Reader + " dldisclaimer", "disclaimer@example.test disclaimer",
            "verify@example.test verify", "tfa@example.test tfa=123456", "tfasender@example.test tfanew" };
        public string ServerUrl { get; }
        public string Home { get; }
        public HostSession Session { get; private set; }
        readonly Process server;
        readonly Thread ui;

        public HostFixture()
        {
            // The add-in keeps its settings, accounts and logs under %APPDATA% (~/.config under Mono).
            Home = Path.Combine(Path.GetTempPath(), "fentevik-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");

            int port = FreePort();
            ServerUrl = "http://127.0.0.1:" + port;
            string users = Path.Combine(Home, "users.txt");
            File.WriteAllLines(users, Users.Select(u => u.Split(' ')[0] + " " + Password + u.Substring(u.Split(' ')[0].Length)));
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolrivikServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + " --users \"" + users + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            server.OutputDataReceived += (s, e) => { if (e.Data != null) ServerLog.AppendLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { if (e.Data != null) ServerLog.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            WaitUntil(() => Get("api/2/info") != null, 20000, "the stand-in server did not start: " + ServerLog);

            Exception failure = null;
            var started = new ManualResetEventSlim();
            ui = new Thread(() =>
            {
                try { Session = HostSession.Start("--account", Me + "=You", "--account", Other + "=Other", "--account", Reader + "=Reader"); }
                catch (Exception e) { failure = e; }
                started.Set();
                if (failure == null) Application.Run();
            }) { IsBackground = true, Name = "Outlook UI" };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            started.Wait();
            if (failure != null) throw new InvalidOperationException("the host did not start", failure);
        }

        public System.Text.StringBuilder ServerLog { get; } = new System.Text.StringBuilder();

        /// <summary>Runs f on the UI thread and returns its result.</summary>
        public T On<T>(Func<T> f) => (T)Session.Explorer.Invoke(f);
        public void On(Action a) => Session.Explorer.Invoke(a);

        /// <summary>Queues a on the UI thread and returns at once, so a modal dialog it opens can be driven by the test.</summary>
        public void Post(Action a) => Session.Explorer.BeginInvoke(a);

        /// <summary>Polls probe on the UI thread until it gives a value.</summary>
        public T WaitFor<T>(Func<T> probe, int timeoutMs = 30000, string what = null) where T : class
        {
            T result = null;
            WaitUntil(() => (result = On(probe)) != null, timeoutMs, what ?? typeof(T).Name);
            return result;
        }

        public void WaitFor(Func<bool> condition, int timeoutMs = 30000, string what = "condition") =>
            WaitUntil(() => On(condition), timeoutMs, what);

        /// <summary>The open, visible form of that type.</summary>
        public TForm WaitForForm<TForm>(int timeoutMs = 30000) where TForm : Form =>
            WaitFor(() => Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible), timeoutMs, typeof(TForm).Name);

        /// <summary>Waits for a message box, answers it and returns its text.</summary>
        public string AnswerMessageBox(DialogResult answer = DialogResult.OK, int timeoutMs = 30000)
        {
            Form box = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm"), timeoutMs, "message box");
            return On(() =>
            {
                string text = Field<string>(box, "msgbox_text") + " " + box.Text;
                box.DialogResult = answer;
                box.Close();
                return text;
            });
        }

        /// <summary>
        /// Logs the primary account in as the user does: the login form (AddAccountForm) opens from the explorer ribbon's
        /// Sign-in button when it is not already open, the user types server, address and password and presses Save.
        /// </summary>
        public void LogIn(string user = Me, string password = Password)
        {
            if (On(() => Controllers.AuthorizationController.Instance.IsLoggedIn)) return;
            if (On(() => Forms.AddAccountForm.Instance == null)) Post(() => Session.Click(Session.Explorer, "btnLogin"));
            var form = WaitForForm<Forms.AddAccountForm>();
            On(() =>
            {
                var account = Field<UserControls.AccountUserControl>(form, "ctrlAccount");
                account.Server = ServerUrl;
                account.UserName = user;
                account.Password = password;
                Field<Button>(form, "btnSave").PerformClick();
            });
            WaitFor(() => Controllers.AuthorizationController.Instance.IsLoggedIn && Session.Explorer.FindControl("btnLogin").Enabled, 30000, "login of " + user);
        }

        /// <summary>A field of the add-in's own classes, read by name as the user would see it on screen.</summary>
        public static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>GET on the stand-in server without a session (its test and telemetry endpoints).</summary>
        public string Get(string path)
        {
            try { using (var web = new WebClient()) return web.DownloadString(ServerUrl + "/" + path); }
            catch (WebException) { return null; }
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMs, string what)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                if (Session != null && !Session.Ended) On(() => Session.Quit());
            }
            catch (Exception) { }
            try { if (!server.HasExited) server.Kill(); } catch (Exception) { }
        }
    }
}
