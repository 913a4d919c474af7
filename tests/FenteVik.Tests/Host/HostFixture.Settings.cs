using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FenteVik.Controllers;
using FenteVik.Forms;
using FenteVik.UserControls;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        /// <summary>The page of that type in the settings dialog.</summary>
        public static T Page<T>(SettingsForm form) => Field<List<SettingsBaseUserControl>>(form, "UserControls").OfType<T>().First();

        /// <summary>Clicks an explorer ribbon button that opens a modal dialog and returns the dialog.</summary>
        public TForm OpenFromExplorer<TForm>(string button) where TForm : Form
        {
            Post(() => Session.Click(Session.Explorer, button));
            return WaitForForm<TForm>();
        }

        /// <summary>GET on the stand-in server in a session of its own for the user (to read server state).</summary>
        public string AsUser(string path, string user = Me)
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                web.UploadString(ServerUrl + "/j_security_check", "j_username=" + Uri.EscapeDataString(user) + "&j_password=" + Password);
                web.Headers[HttpRequestHeader.Cookie] = Regex.Match(web.ResponseHeaders["Set-Cookie"], "JSESSIONID=[^;,]+").Value;
                return web.DownloadString(ServerUrl + "/" + path);
            }
        }

        public void LogOut()
        {
            if (!On(() => AuthorizationController.Instance.IsLoggedIn)) return;
            WaitFor(() => Session.Explorer.FindControl("btnLogin").Enabled, 10000, "Sign out to be enabled");
            On(() => Session.Click(Session.Explorer, "btnLogin"));
            WaitFor(() => !AuthorizationController.Instance.IsLoggedIn && Session.Explorer.FindControl("btnLogin").Enabled, 10000, "logout");
        }

        /// <summary>Sets boolean flags of the server's client config (JSON) and logs in again, so the add-in gets them.</summary>
        public void SetClientConfig(string flags, string user = Me)
        {
            using (var web = new WebClient()) web.UploadString(ServerUrl + "/test/client-config", flags);
            LogOut();
            LogIn(user);
        }
    }
}
