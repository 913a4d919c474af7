/*
 * Watches one Outlook explorer window for two things: selecting a received Solrivik mail, which
 * reports a delivery-opened tracking event, and sending an inline reply from the reading pane,
 * which sends it through the Solrivik delivery flow. The constructor wraps the explorer and
 * subscribes four handlers. An inline reply's mail wrapper is kept in a field while it is open.
 * When Outlook closes the explorer, the handlers are removed and Dispose takes the interceptor out
 * of the add-in's list by its Id and disposes the wrapper.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using WellaVia;
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Pip.Events;
using FenteVik.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FenteVik.Views
{
    public partial class SolrivikExplorerInterceptor : IDisposable
    {
        // logger
        protected static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual Guid Id { get; private set; }

        protected IWin32Window win32WindowHndl;

        public virtual IWin32Window Win32WindowHndl
        {
            get { return this.win32WindowHndl; }
        }

        /// <summary>
        /// Stays -1 until the constructor stores the wrapper's COM hash code, and goes back to -1
        /// on dispose.
        /// </summary>
        protected int explorerId = -1;

        public virtual int ExplorerId
        {
            get { return this.explorerId; }
        }

        public OutlookExplorer Explorer
        {
            get { return this.explorer; }
            set { this.explorer = value; }
        }

        /// <summary>
        /// Holds the UUID of the last mail reported as opened, so selecting the same mail again
        /// does not report it twice.
        /// </summary>
        protected string lastOpenedMessage = "";

        private OutlookExplorer explorer;
        private WellaVia.Outlook.Explorer outlookExplorer;
        // the mail of the open inline response (reply in the reading pane), if any
        private OutlookMailItem mailItem;

        // Methods
        public SolrivikExplorerInterceptor() { }

        public SolrivikExplorerInterceptor(WellaVia.Outlook.Explorer outlookExplorer)
        {
            Id = Guid.NewGuid();
            this.outlookExplorer = outlookExplorer;
            explorer = new OutlookExplorer(outlookExplorer);
            explorerId = explorer.GetCOMHashCode();
            win32WindowHndl = MessageBoxUtils.FindCurrentWindow(outlookExplorer);
            explorer.AddSelectionChangeEventHandler(CurrentExplorer_SelectionChange);
            explorer.AddCloseEventHandler(Explorer_Close);
            explorer.AddInlineResponseOpenEventhandler(Explorer_InlineResponse);
            explorer.AddInlineResponseCloseEventhandler(Explorer_InlineResponseClose);
        }

        protected virtual void RemoveHandlers()
        {
            // Detaches any open inline reply first, while the explorer wrapper still exists.
            Explorer_InlineResponseClose();
            if (explorer != null)
            {
                explorer.RemoveSelectionChangeEventHandler(CurrentExplorer_SelectionChange);
                explorer.RemoveCloseEventHandler(Explorer_Close);
                explorer.RemoveInlineResponseOpenEventhandler(Explorer_InlineResponse);
                explorer.RemoveInlineResponseCloseEventhandler(Explorer_InlineResponseClose);
            }
        }

        private void Explorer_InlineResponse(object item)
        {
            // Drops any earlier inline reply's send handler, so at most one mail's send is
            // intercepted at a time.
            Explorer_InlineResponseClose();
            if (item is Outlook.MailItem)
            {
                mailItem = new OutlookMailItem(new MailItem((Outlook.MailItem)item, true));
                mailItem.AddSendEventHandler(SolrivikExplorerInterceptor_Send);
            }
        }

        private void Explorer_InlineResponseClose()
        {
            if (mailItem != null)
            {
                mailItem.RemoveSendEventHandler(SolrivikExplorerInterceptor_Send);
                mailItem = null;
            }
        }

        /// <summary>
        /// Only the first selected item is considered. It is tracked only if it is a mail item
        /// marked as a Solrivik email and a tracking account exists.
        /// </summary>
        protected virtual void CurrentExplorer_SelectionChange()
        {
            WellaVia.Outlook.Selection selection = null;
            object selectedItem = null;
            try
            {
                selection = this.outlookExplorer.Selection;
                if (selection.Count > 0)
                {
                    // Index 1 is the first selected item; any other selected items are ignored.
                    selectedItem = selection[1];

                    if (((ComObject)selectedItem).GetRaw() is Outlook.MailItem)
                    {
                        OutlookMailItem item = new OutlookMailItem(new MailItem((Outlook.MailItem)((ComObject)selectedItem).GetRaw(), true));

                        var solrivikUserAccount = SolrivikAccountsProvider.SolrivikAccounts.GetTrackingUserAccount();

                        if (solrivikUserAccount != null && item.IsSolrivikEmail)
                        {
                            // When the UUID matches the last reported mail, nothing is tracked.
                            if (!this.lastOpenedMessage.Equals(item.GetMailUuidFromCustomHeader()))
                            {
                                // fire AmpliDeliveryOpenedEvent
                                string secLevel = item.GetSecurityLevelFromCustomHeader();
                                int secLevelInt = -1;

                                // Tracking goes ahead only when the security-level header parses
                                // as an integer; otherwise lastOpenedMessage is left unchanged, so
                                // a later selection of the same mail tries again.
                                if (!string.IsNullOrWhiteSpace(secLevel) && int.TryParse(secLevel, out secLevelInt))
                                {
                                    int secLevelMailConverted = UnitConversionUtils.SOLRIVIKMailSecurityLevelToSelectedSecurityLevel(secLevelInt);

                                    int fileCountInteger = -1;
                                    this.lastOpenedMessage = item.GetMailUuidFromCustomHeader();
                                    string fileCount = item.GetFileCountFromCustomHeader();
                                    // A missing or non-numeric file count leaves fileCountInteger
                                    // at 0, not -1, because int.TryParse writes 0 on failure;
                                    // "abc" gives 0.
                                    int.TryParse(fileCount, out fileCountInteger);

                                    solrivikUserAccount.AmpliTrack(new AmpliDeliveryOpenedEvent(null, this.lastOpenedMessage, false, false, fileCountInteger, AmpliOtlEvent.OTL_LOCATION_SIDE_BY_SIDE, secLevelMailConverted));
                                }
                            }
                        }
                        else
                        {
                            log.Error("unable to track due to lack of user account.");
                        }
                    }
                        
                    // On the normal path both COM objects are released and set to null here, so
                    // the checks after the catch do nothing.
                    OutlookUtils.SafelyReleaseObject(selectedItem);
                    selectedItem = null;
                }
                OutlookUtils.SafelyReleaseObject(selection);
                selection = null;
            }
            catch (Exception ex)
            {
                log.Error("error tracking AmpliDeliveryOpenedEvent in ExplorerInterceptor: " + ex.Message);

            }
            
            // These checks run only after an exception: whatever was still referenced when the
            // exception was thrown is released here.
            if (selectedItem != null)
            {
                OutlookUtils.SafelyReleaseObject(selectedItem);
            }
            if (selection != null)
            {
                OutlookUtils.SafelyReleaseObject(selection);
            }
        }

        protected virtual void Explorer_Close()
        {
            log.Debug("Explorer_Close called for Explorer " + (this.explorer == null ? "Null" : this.explorerId.ToString()));
            // Handlers are removed before Dispose because Dispose disposes the wrapper and sets it
            // to null, and the handlers are removed through that wrapper.
            this.RemoveHandlers();
            this.Dispose();
        }
        private void SolrivikExplorerInterceptor_Send(ref bool cancel)
        {
            // Moves the events collected by the new-mail ribbon to the primary account and gives
            // the ribbon a fresh, empty list.
            SessionController.PrimarySolrivikUserAccount.AmpliEvents = SOLRIVIKNewMailMessageRibbon.AmpliEvents;
            SOLRIVIKNewMailMessageRibbon.AmpliEvents = new System.Collections.Generic.List<FenteVik.Pip.Events.AmpliEvent>();

            // With cleanup disabled, expiration is 0 days; with it enabled and a default of 7, it
            // is 7.
            int expirationDays = ApplicationSettings.Default.CleanupEnabled ? ApplicationSettings.Default.ExpirationDefault : 0;

            log.Info($"Inline Send called with default settings: SecurityLevel: {ApplicationSettings.Default.SettingsSecurityLevel} Expiration: {expirationDays} Button Language: {ApplicationSettings.Default.SelectedLanguage}");

            // Marks the mail as sent with the default button before the delivery controller
            // handles it.
            mailItem.DefaultSendButtonPressed = true;

            // Uses the saved default security level, expiration and language. Because cancel is
            // passed by reference, the controller can stop Outlook's own send.
            SendEmailController.Instance.SendSolrivikDelivery(
                    Globals.ThisAddIn,
                    SessionController.PrimarySolrivikUserAccount,
                    null,
                    this.mailItem,
                    true,
                    ApplicationSettings.Default.SettingsSecurityLevel,
                    expirationDays,
                    ApplicationSettings.Default.SelectedLanguage,
                    this.win32WindowHndl,
                    ref cancel);


        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            log.Debug("Dispose called for Explorer Interceptor " + Id.ToString());
            // The add-in's list is updated on every call, whether or not disposing is true.
            Globals.ThisAddIn.RemoveExplorerInterceptor(Id);

            // The wrapper is disposed only once: after this it is null and explorerId is back to
            // -1.
            if (disposing && this.explorer != null)
            {
                this.explorer.Dispose();
                this.explorer = null;
                this.explorerId = -1;
            }
        }
    }
}
