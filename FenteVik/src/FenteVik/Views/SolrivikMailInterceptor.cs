/*
 * Ties one mail item to the Outlook inspector window that shows it, and tears both down when that
 * window closes. The constructor wraps the inspector, keeps its COM hash as an id, takes the
 * window handle and subscribes to the close event. On close, handlers are removed first, then
 * Dispose deregisters the interceptor from the add-in by its Guid and, on the explicit path,
 * disposes the mail and inspector wrappers. The parameterless constructor leaves Id unset and
 * inspector null for subclasses.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Properties;
using FenteVik.ViewModels;
using FenteVik.Utils;
using static FenteVik.Utils.OutlookUtils;

namespace FenteVik.Views
{
    public abstract partial class SolrivikMailInterceptor : IDisposable
    {
        protected static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual Guid Id { get; private set; }

        protected IWin32Window win32WindowHndl;

        public virtual IWin32Window Win32WindowHndl
        {
            get { return this.win32WindowHndl; }
        }

        public virtual OutlookMailItem MailItem
        {
            get { return this.mailItem; }
        }

        /// <summary>
        /// -1 means no inspector is held; Dispose puts it back to -1 after releasing the wrapper.
        /// </summary>
        protected int inspectorId = -1;

        public virtual int InspectorId
        {
            get { return this.inspectorId; }
        }

        protected OutlookMailItem mailItem;
        protected OutlookWindowInspector inspector;

        protected SolrivikMailInterceptor()
        {
        }

        protected SolrivikMailInterceptor(Inspector outlookInspector, OutlookMailItem mail)
        {
            Id = Guid.NewGuid();
            mailItem = mail;
            inspector = new OutlookWindowInspector(outlookInspector);
            inspectorId = inspector.GetCOMHashCode();
            // The as cast yields null when the raw inspector does not implement IWin32Window, so
            // this handle may be null.
            win32WindowHndl = outlookInspector.GetRaw() as IWin32Window;
            inspector.AddCloseEventHandler(Inspector_Close);
        }

        protected virtual void RemoveHandlers()
        {
            // The null check lets this run when no inspector was wrapped, as with the
            // parameterless constructor, or after Dispose has cleared it.
            inspector?.RemoveCloseEventHandler(Inspector_Close);
        }

        ~SolrivikMailInterceptor()
        {
            // Finalizer path only deregisters. Wrapped mail and inspector objects are left alone
            // because they may already have been finalized.
            Dispose(false); ;
        }

        protected virtual void Inspector_Close()
        {
            log.Debug("Inspector_Close called for Inspector " + (this.inspector == null ? "Null" : this.inspectorId.ToString()));
            // Unsubscribing first means no later close event reaches an interceptor that has
            // already been disposed.
            this.RemoveHandlers();
            this.Dispose();
        }


        protected virtual void Dispose(bool disposing)
        {
            log.Debug("Dispose called for Mail Interceptor " + Id.ToString());
            // ?. skips deregistration when ThisAddIn is null instead of throwing.
            Globals.ThisAddIn?.RemoveMailInterceptor(Id);

            if (disposing)
            {
                log.Debug("Dispose called manually for Interceptor " + Id.ToString());
                // Each field is nulled after its Dispose, so a second call to Dispose(true) skips
                // the wrappers and only deregisters and collects again.
                if (this.mailItem != null)
                {
                    log.Debug("Dispose called from Interceptor for Mail Item " + this.mailItem.EntryID);
                    this.mailItem.Dispose();
                    this.mailItem = null;

                }

                if (this.inspector != null)
                {
                    log.Debug("Dispose called from Interceptor for Inspector " + this.inspectorId.ToString());
                    this.inspector.Dispose();
                    this.inspector = null;
                    this.inspectorId = -1;
                }

                // First collect queues finalizers of dropped COM wrappers, the wait runs them, and
                // the second collect reclaims what they released. This frees Outlook references
                // promptly.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Once disposed explicitly, the finalizer is skipped, so Dispose(false) does not
            // deregister a second time.
            GC.SuppressFinalize(this);
        }


    }
}
