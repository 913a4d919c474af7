using FenteVik.Logging;
using FenteVik.Models;
using NLog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace FenteVik.Utils
{
    public static class MessageBoxUtils
    {
        private static readonly Logger log = NLogFactory.GetLogger(typeof(MessageBoxUtils));

        /// <summary>
        /// Shows the result's message with its title and icon. A null result, or one already shown, shows nothing.
        /// </summary>
        public static void ShowError(IWin32Window owner, SolrivikClientResult result)
        {
            if (result != null && !result.HasBeenShown)
            {
                Show(owner, result.Message, result.Title, MessageBoxButtons.OK, result.GetIcon());
                result.HasBeenShown = true;
            }
        }

        public static void ShowError(IWin32Window owner, string message, string caption, MessageBoxIcon icon)
        {
            Show(owner, message, caption, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows a message box owned by the current Outlook window; without an application it has
        /// no owner.
        /// </summary>
        public static DialogResult Show(WellaVia.Outlook.Application application, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(application == null ? null : FindCurrentWindow(application), text, caption, buttons, icon);
        }

        private static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // A window belonging to another thread is used from its own thread.
            if (owner is Control control && control.InvokeRequired)
            {
                return (DialogResult)control.Invoke(new Func<DialogResult>(() => MessageBox.Show(owner, text, caption, buttons, icon)));
            }
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// The window of the explorer, or null if none can be found.
        /// </summary>
        public static IWin32Window FindCurrentWindow(WellaVia.Outlook.Explorer explorer)
        {
            return FindWindow(((WellaVia.ComObject)explorer)?.GetRaw());
        }

        /// <summary>
        /// The active Outlook window (explorer or inspector), or null if none can be found.
        /// </summary>
        public static IWin32Window FindCurrentWindow(WellaVia.Outlook.Application application)
        {
            if (((WellaVia.ComObject)application)?.GetRaw() == null)
            {
                return FindWindow(null);
            }
            if (application.ActiveWindow() is IWin32Window activeWindow)
            {
                return activeWindow;
            }
            WellaVia.Outlook.Explorer explorer = application.ActiveExplorer();
            try
            {
                return FindCurrentWindow(explorer);
            }
            finally
            {
                OutlookUtils.SafelyReleaseObject(explorer);
            }
        }

        /// <summary>
        /// An Outlook window object that is itself a window is taken as it is. Otherwise the
        /// active form, or else the first visible one, not belonging to the add-in is taken.
        /// </summary>
        private static IWin32Window FindWindow(object outlookWindow)
        {
            if (outlookWindow is IWin32Window window)
            {
                return window;
            }
            Form active = Form.ActiveForm;
            if (active != null && !IsAddInForm(active))
            {
                return active;
            }
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !IsAddInForm(f));
        }

        private static bool IsAddInForm(Form form)
        {
            return form.GetType().Assembly == typeof(MessageBoxUtils).Assembly;
        }

        /// <summary>
        /// Opens the URL in the default browser; failures are only logged.
        /// </summary>
        public static void ShowWebPage(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                log.Error(e, "Unable to open web page " + url + ": " + e.Message);
            }
        }
    }
}
