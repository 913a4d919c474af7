using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FenteVik.Controllers;
using Microsoft.Office.Tools.Ribbon;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        /// <summary>A new server user (password "secret") that no other test has touched.</summary>
        public string NewUser(string options = "")
        {
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test";
            PostToServer("test/users", (user + " " + Password + " " + options).Trim());
            return user;
        }

        public string PostToServer(string path, string body)
        {
            using (var web = new WebClient()) return web.UploadString(ServerUrl + "/" + path, body);
        }

        /// <summary>Logs out whoever is logged in, then logs user in through the login form.</summary>
        public void LogInAs(string user)
        {
            LogOut();
            LogIn(user);
        }

        /// <summary>Back to you@example.test; the account of user is deleted.</summary>
        public void LogInAsMeRemoving(string user)
        {
            LogInAs(Me);
            On(() =>
            {
                var account = Helper.SolrivikAccountsProvider.SolrivikAccounts.FindSolrivikUserAccount(ServerUrl, user, false);
                if (account != null) AuthorizationController.Instance.RemoveSolrivikUserAccount(account);
            });
        }

        /// <summary>Writes a mail to recipient in a new compose window and sends it with the compose ribbon's button at that level.</summary>
        public void SendWithSolrivik(string recipient, int level)
        {
            var mail = On(() => Session.NewMail());
            On(() =>
            {
                mail.Item.Recipients.Add(recipient, 1);
                mail.Item.Subject = "to " + recipient;
                var levels = (RibbonDropDown)mail.FindControl("ddlSecurityLevel");
                levels.PerformSelect(levels.Items.First(i => (int)i.Tag == level));
            });
            Post(() => Session.Click(mail, "btnSendWithSOLRIVIK"));
            WaitFor(() => mail.IsDisposed, 20000, "send");
        }

        /// <summary>A click on a control that is no Button (the notification buttons).</summary>
        public static void ClickControl(Control c) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });

        public string AddInLog()
        {
            using (var s = new FileStream(Path.Combine(Home, "SOLRIVIK", "Outlook Add-In", "Logs", "solrivik-outlook-addin.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var r = new StreamReader(s)) return r.ReadToEnd();
        }

        /// <summary>Waits for a settled promise of the add-in's client; a rejection gives default(T).</summary>
        public static T Await<T>(RSG.IPromise<T> promise)
        {
            T value = default(T);
            var done = new ManualResetEventSlim();
            promise.Then(v => { value = v; done.Set(); }).Catch(e => done.Set());
            if (!done.Wait(30000)) throw new TimeoutException("promise");
            return value;
        }
    }
}
