using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenteVik.Forms;
using FenteVik.Models;
using FenteVik.Utils;
using Microsoft.Office.Tools.Ribbon;
using OutlookHost.Model;
using OutlookHost.Windows;

namespace FenteVik.Tests.Host
{
    public sealed partial class HostFixture
    {
        /// <summary>A new mail to Other in a compose window, with a body, the files attached and the security level chosen on the ribbon.</summary>
        public ComposeWindow Compose(string subject, int level = 2, params string[] files) => Compose(Other, subject, level, files);

        public ComposeWindow Compose(string to, string subject, int level, params string[] files) => On(() =>
        {
            var w = Session.NewMail();
            w.Item.Recipients.Add(to);
            w.Item.Subject = subject;
            w.Item.Body = "Text of " + subject;
            foreach (var file in files) w.Item.Attachments.Add(file);
            var levels = (RibbonDropDown)w.FindControl("ddlSecurityLevel");
            levels.PerformSelect(levels.Items.First(i => (int)i.Tag == level));
            return w;
        });

        public string NewFile(string name, int size = 100)
        {
            string path = Path.Combine(Home, name);
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        /// <summary>
        /// Waits for the mail in a folder of the account (1 you, 2 other), answering on the way, as a user would, the
        /// level-4 formatting warning (Yes) and the SecuPass registration that the first send at level ≥3 asks for.
        /// </summary>
        public MailItem Arrived(Func<Store, Folder> folder, string subject, int account = 2) => WaitFor(() =>
        {
            var form = Application.OpenForms.OfType<Form>().FirstOrDefault(x => x.Visible && (x is RegisterSecuPassForm || x.GetType() == typeof(SuppressMessageDialog)));
            if (form is RegisterSecuPassForm r && Field<Button>(r, "btnOK").Enabled)
            {
                Field<TextBox>(r, "txtSecuPass").Text = Field<TextBox>(r, "txtRetypeSecuPass").Text = "Secu-Pass-1";
                Field<Button>(r, "btnOK").PerformClick();
            }
            else if (form is SuppressMessageDialog) ((Button)form.AcceptButton).PerformClick();
            return folder(Session.Application.Session.Accounts[account].Store).Items.View.FirstOrDefault(m => m.Subject == subject);
        }, 30000, subject);

        /// <summary>Presses the button that closes the open SOLRIVIK question with that answer.</summary>
        public void Press(DialogResult answer)
        {
            var d = WaitFor(() => Application.OpenForms.OfType<SuppressMessageDialog>().FirstOrDefault(x => x.Visible));
            On(() => AllControls(d).OfType<Button>().First(b => b.DialogResult == answer).PerformClick());
        }

        public string Header(MailItem m, string name) =>
            On(() => MailItemUtils.GetCustomHeaderValue(new OutlookMailItem(new WellaVia.Outlook.MailItem(m, true)), name));
    }
}
