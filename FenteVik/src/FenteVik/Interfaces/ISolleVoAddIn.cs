/*
 * Contract for the add-in host: the temporary attachment path, the closing, single-window and
 * inline-sending flags, a count of mails being sent, the UI synchronization context, and UI
 * refresh calls.
 */
using FenteVik.Forms;
using System.Threading;

namespace FenteVik.Interfaces
{
    public interface ISolleVoAddIn
    {
        string TemporaryAttachmentPath { get; }

        bool IsOutlookClosing { get; }

        bool IsSingleWindow { get; }

        bool IsSendingInline { get; set; }

        int OutlookMailsSending { get; set; }

        SynchronizationContext UISynchronizationContext { get; }

        void InvalidateUI();
        void InvalidateExplorers();

        /// <summary>
        /// The progress dialog is not shown unless the caller passes true.
        /// </summary>
        bool SendAndReceive(bool showProgressDialog = false);

        NotificationForm GetNotificationsForm();

        WellaVia.Outlook.Application GetApplication();
    }
}
