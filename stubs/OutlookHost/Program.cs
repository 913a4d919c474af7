// Part of the stand-in Outlook: the entry point. OutlookHost.exe [--account address[=Name]]... [--accounts file]
using System;
using System.Windows.Forms;
using OutlookHost.Model;

namespace OutlookHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var app = OutlookApplication.FromArgs(args);
            app.SavePrompt = m =>
            {
                var answer = MessageBox.Show("Do you want to save changes to \"" + m.Subject + "\"?", "Outlook", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                return answer == DialogResult.Cancel ? (bool?)null : answer == DialogResult.Yes;
            };
            var session = HostSession.Start(app);
            session.Exited += (s, e) => Application.ExitThread();
            Application.Run();
        }
    }
}
