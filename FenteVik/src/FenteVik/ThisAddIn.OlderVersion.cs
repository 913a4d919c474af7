namespace FenteVik
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Runtime;
    using System.Reflection;
    using System.Threading;
    
    using System.Collections.Generic;
    using FenteVik.Utils;
    using FenteVik.Forms;
    using FenteVik.Views;
    using FenteVik.Helper;
    using Microsoft.Office.Interop.Outlook;
    using FenteVik.Controllers;
    using FenteVik.Models;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using System.Security.Permissions;
    using FenteVik.EventHandlers;
    using FenteVik.Logging;
    using NLog;
    using FenteVik.Interfaces;
    using System.Runtime.ExceptionServices;
    using Exception = System.Exception;

    [StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : OutlookAddInBase, ISolleVoAddIn
    {
        private static MessageBoxForm messageBoxForm = null;
        /// <summary>
        /// Reflects loggingLevelInitialized, which InitializeLogginglevel sets to true after a full
        /// pass and to false when any exception is thrown during configuration.
        /// </summary>
        public bool IsLoggingLevelInitialized
        {
            get
            {
                return loggingLevelInitialized;
            }
        }

        /// <summary>
        /// Read by ThisAddIn_Startup so that InitializeAddIn is not run a second time once the
        /// add-in is already set up.
        /// </summary>
        public bool IsAddInInitialized
        {
            get
            {
                return addInInitialized;
            }
        }

        /// <summary>
        /// Computed again on every read from GetExplorerCount, so the answer can change while
        /// Outlook runs. A failed count query yields 0 and therefore true. Example: with one
        /// explorer open the count is 1 and the result is false, which is multi window mode.
        /// </summary>
        public bool IsSingleWindow
        {
            get
            {
                // 1. Single Window Mode
                // Add-in has to be intitialized in "Application Startup", no WindowMessageHandler is needed, Interceptors are NOT SUPPORTED
                // 2. Multi Window Mode
                // Add-in can be intitialized in "Application Startup", if still not initialized WindowMessageHandler needs to be attached, Interceptors are used
                if (GetExplorerCount() > 0)
                    return false;

                // No explorer window is open, or the count could not be read, so this is single
                // window mode.
                return true;
            }
        }

        /// <summary>
        /// Read-only access to temporaryAttachmentPath; this property never changes the field.
        /// </summary>
        public string TemporaryAttachmentPath
        {
            get
            {
                return temporaryAttachmentPath;
            }
        }

        /// <summary>
        /// Interlocked keeps reads and writes atomic across threads. CompareExchange(ref x, 0, 0)
        /// is an atomic read: it writes 0 only when x is already 0, so the stored value never
        /// changes.
        /// </summary>
        public int OutlookMailsSending
        {
            get { return Interlocked.CompareExchange(ref outlookMailsSending, 0, 0); }
            set { Interlocked.Exchange(ref outlookMailsSending, value); }
        }

        #region "Event Handlers"
        /// <summary>
        /// Runs when VSTO raises Startup, which InternalStartup wires. In multi window mode it
        /// initializes the add-in if that has not happened yet and subclasses the active explorer
        /// window. In single window mode it does neither.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // IsSingleWindow is evaluated here and again below, and each read queries Outlook
            // anew.
            if (!IsAddInInitialized && !IsSingleWindow)
            {
                InitializeAddIn();
            }

            if (!IsSingleWindow)
            {
                AttachExplorerWindowMessageHandler();
            }

        }

        /// <summary>
        /// Linear search under interceptorsLock. Only the first entry whose Id matches is removed.
        /// Null entries are skipped, and an unknown id or a null list leaves the list unchanged.
        /// </summary>
        public void RemoveMailInterceptor(Guid id)
        {
            // remove interceptor
            lock (interceptorsLock)
            {
                if (mailInterceptorsList != null)
                {
                    for (int i = 0; i < mailInterceptorsList.Count; i++)
                    {
                        if (mailInterceptorsList[i] != null && mailInterceptorsList[i].Id == id)
                        {
                            // Removing shifts later indexes, but the loop stops straight after the
                            // removal, so no entry is skipped.
                            mailInterceptorsList.Remove(mailInterceptorsList[i]);
                            log.Debug("Removed Mail Interceptor " + id);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches and removes under explorersLock, then moves the window subclass. If
        /// interceptors remain, the subclass moves to the first one's window; if none remain, it is
        /// detached. This step runs even when the id was not found. Example: with two explorers
        /// open, closing the first moves the subclass onto the second.
        /// </summary>
        public void RemoveExplorerInterceptor(Guid id)
        {
            // remove interceptor
            lock (explorersLock)
            {
                if (explorerInterceptorsList != null)
                {
                    for (int i = 0; i < explorerInterceptorsList.Count; i++)
                    {
                        SolrivikExplorerInterceptor interceptor = explorerInterceptorsList[i];
                        if (interceptor != null && interceptor.Id == id)
                        {
                            explorerInterceptorsList.Remove(interceptor);
                            log.Debug("Removed Explorer Interceptor " + id);
                            break;
                        }
                    }

                    if (explorerInterceptorsList.Count > 0)
                    {
                        // The handle overload first releases any existing subclass, so at most one
                        // explorer window is subclassed at any time.
                        AttachExplorerWindowMessageHandler(explorerInterceptorsList[0].Win32WindowHndl);
                    }
                    else
                    {
                        RemoveExplorerWindowMessageHandler();
                    }
                }
            }
        }

        /// <summary>
        /// Application_Quit also ends with CleanUp, so both shutdown paths finish in the same
        /// teardown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            log.Debug("-------------------- Calling ThisAddIn_Shutdown (only runs for Add-in Disable) --------------------");

            CleanUp();

            log.Debug("--------------------- ThisAddIn Shutdown ---------------------");
        }

        /// <summary>
        /// Starts user authorization only if no one is logged in and no login is already in
        /// progress, so a second call does not start a second login. All ribbons are then refreshed
        /// so their buttons show the new state.
        /// </summary>
        private void Application_Startup()
        {
            log.Debug("-------------------- Calling Application_Startup --------------------");
            if (!AuthorizationController.Instance.IsLoggedIn && !AuthorizationController.Instance.LoginInProgress)
            {
                AuthorizationController.Instance.AuthorizeUser(Globals.ThisAddIn, true);
                Globals.ThisAddIn.InvalidateUI();
            }
        }

        /// <summary>
        /// Steps run in order: set the closing flag, stop polling, cancel uploads, cancel any
        /// login, cancel downloads, close notifications, wait for background tasks, prompt for
        /// pending archiving, log out, and clear both interceptor lists. Any exception shows a
        /// modal ExceptionDialog and skips the remaining steps. CleanUp is outside the try, so it
        /// runs either way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void Application_Quit()
        {
            log.Debug("-------------------- Calling Application_Quit --------------------");

            try
            {
                // Set before any of the cancellations below, so the flag is already true while
                // they run.
                IsOutlookClosing = true;
                AuthorizationController.Instance.StopPollTimer();

                if (SendEmailController.Instance.ActiveUploadsCount > 0)
                {
                    log.Debug("Add-in is still Uploading " + SendEmailController.Instance.ActiveUploadsCount + " items. Cancelling Uploads...");
                    SendEmailController.Instance.CancelAllUploads();
                }

                // If Login is in progress, cancel it
                if (AuthorizationController.Instance.LoginInProgress || AuthorizationController.Instance.LoginDisplayed)
                {
                    log.Debug("Login in Progress. Cancelling...");
                    AuthorizationController.Instance.CancelAuthorisation();
                    log.Debug("Login Cancelled");
                }

                DownloadController.Instance.CancelAllDownloads();

                if (frmNotifications != null)
                {
                    frmNotifications.Close();
                }

                // This wait happens on the calling thread; Application_Quit does not continue
                // until it returns.
                if (ExecutionUtils.GetRunningTasksCount() > 0)
                {
                    log.Debug("Background Tasks still running. Waiting to complete...");
                    WaitForTasksToComplete();
                    log.Debug("Background Tasks completed");
                }

                // Checked once here for logging. PromptForArchivingToComplete fetches the list
                // again itself and shows its dialog only if the list is still not empty.
                string[] emailConversations = SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive();
                if (emailConversations != null && emailConversations.Length > 0)
                {
                    log.Debug(emailConversations.Length + " Emails awaiting Archiving!");
                    PromptForArchivingToComplete();
                }
                // Runs only after the modal archiving dialog has closed, because ShowDialog blocks
                // until then.
                AuthorizationController.Instance.LogoutAll();

                // Cleared under the same locks that the create, find and remove methods use.
                lock (interceptorsLock)
                {
                    log.Debug("Clearing SolrivikMailInterceptors List");
                    mailInterceptorsList.Clear();
                }

                lock (explorersLock)
                {
                    log.Debug("Clearing SolrivikExplorerInterceptors List");
                    explorerInterceptorsList.Clear();
                }

                log.Info("--------------------- Application Quitted ---------------------");
            }
            catch (Exception ex)
            {
                // The error is logged before the modal dialog opens, so it is recorded even while
                // the dialog waits for the user.
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                log.Error("Exception during Closing!", ex);
                exceptionDialog.ShowDialog();
            }

            // Outside the try block, so teardown also runs after an exception above.
            CleanUp();
        }
        #endregion

        #region Subclassing and handling of WM_CLOSE for preventing Outlook from shutting down when Secure Email is sending/uploading
        /// <summary>
        /// Gets the active explorer's window through MessageBoxUtils.FindCurrentWindow and
        /// subclasses it with the handle overload below.
        /// </summary>
        private void AttachExplorerWindowMessageHandler()
        {
            Microsoft.Office.Interop.Outlook.Application app = GetApplication();
            Explorer explorer = app.ActiveExplorer();
            IWin32Window window = MessageBoxUtils.FindCurrentWindow(explorer);
            AttachExplorerWindowMessageHandler(window);

            // The explorer reference from ActiveExplorer is released once the window handle has
            // been looked up. The add-in's shared Application stays.
            OutlookUtils.SafelyReleaseObject(explorer);
        }

        /// <summary>
        /// Always releases the previous subclass first. Then, only for a non-null window, it binds
        /// a new SubclassHwnd to this add-in and the window's handle. A null window leaves nothing
        /// attached. Failures are logged at debug level and not rethrown.
        /// </summary>
        private void AttachExplorerWindowMessageHandler(IWin32Window wnd)
        {
            try
            {
                RemoveExplorerWindowMessageHandler();

                if (wnd != null)
                {
                    subclassHwnd = new SubclassHwnd(this);
                    subclassHwnd.AssignHandle(wnd.Handle);
                    log.Debug("Assigned Handle " + wnd.Handle.ToInt32() + " for Explorer");
                }
            }
            catch (Exception ex)
            {
                log.Debug("Unable to attach Explorer message Handler! " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Restores the original window procedure through ReleaseHandle. The field is then nulled,
        /// so a second call does nothing and the next attach starts fresh. Exceptions are only
        /// logged.
        /// </summary>
        private void RemoveExplorerWindowMessageHandler()
        {
            try
            {
                if (subclassHwnd != null)
                {
                    subclassHwnd.ReleaseHandle();
                    subclassHwnd = null;
                    log.Debug("Released handle to Active Explorer");
                }
            }
            catch (Exception ex)
            {
                log.Debug("Unable to remove Explorer message Handler! " + ex.Message, ex);
            }
        }
        #endregion

        #region Mail Send Report
        /// <summary>
        /// Walks all accounts of the current session and creates a mail receiver for each one. Each
        /// Account COM reference is released right after use, and then the Accounts and NameSpace
        /// references. A null session or a null accounts collection skips all the work.
        /// </summary>
        private void AttachAccountMailReceivedHandlers()
        {
            NameSpace nameSpace = Application.Session as NameSpace;
            if (nameSpace != null)
            {
                Accounts accounts = nameSpace.Accounts;
                if (accounts != null)
                {
                    // Outlook collections are indexed from 1, so the loop runs from 1 to Count
                    // inclusive; with three accounts it visits 1, 2 and 3.
                    for (int i = 1; i <= accounts.Count; i++)
                    {
                        Account acc = accounts[i] as Account;
                        // Create the MailReceiver for the account:
                        SolrivikMailReceivedFactory.CreateSolrivikMailReceiverForAccount(acc);
                        OutlookUtils.SafelyReleaseObject(acc);
                    }

                    OutlookUtils.SafelyReleaseObject(accounts);
                }
                OutlookUtils.SafelyReleaseObject(nameSpace);
            }
        }
        #endregion

        /// <summary>
        /// Debug logging is turned on by an environment variable token or by
        /// ApplicationSettings.DebugMode. Tracing is turned on only when debug is on and the
        /// registry default enables tracing. The chosen level is applied through
        /// NLogFactory.EnableDebug, and loggingLevelInitialized records whether the whole pass
        /// finished without an exception.
        /// </summary>
        public void InitializeLogginglevel()
        {
            try
            {
                bool debug = false;
                bool tracing = false;

                string version = Globals.ThisAddIn.GetType().Assembly.GetName().Version.ToString(3);

                // check for debug activation
                string debugFlag = Environment.GetEnvironmentVariable(ENVIRONMENT_VARIABLE_DEBUG_FLAG_NAME);
                if (!String.IsNullOrEmpty(debugFlag))
                {
                    // All spaces are removed before splitting, so " A ; B " gives the tokens "A"
                    // and "B". A trailing ';' gives an empty token, which the check below skips.
                    debugFlag = debugFlag.Replace(" ", "");
                    if (!String.IsNullOrEmpty(debugFlag))
                    {
                        string[] flagValues = debugFlag.Split(';');
                        foreach (var flagValue in flagValues)
                        {
                            if (!String.IsNullOrEmpty(flagValue))
                            {
                                // Tokens are compared case-insensitively. The message box appears
                                // once for each matching token, before any level change has been
                                // applied.
                                if (ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_MESSAGE_ON_START.Equals(flagValue, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    MessageBox.Show(String.Format("Debug message: Secure E-Mail Add-in is about to start. Version: {0}", version), SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else if (ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_LOG_LEVEL_DEBUG.Equals(flagValue, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    log.Info("Log level changed to DEBUG based on the environment value");
                                    debug = true;
                                }
                            }
                        }
                    }
                }

                // check for debug activation in the settings
                if (!debug)
                {
                    // Consulted only when no environment token already enabled debug, so the
                    // environment variable takes precedence.
                    if (ApplicationSettings.Default.DebugMode)
                    {
                        debug = true;
                        log.Info("Log Level changed to DEBUG based on ApplicationSettings");
                    }
                }

                // check for tracing on the user configuration
                DefaultSettingsProvider provider = new DefaultSettingsProvider();
                // The registry defaults are loaded even when debug is off; they only have an
                // effect through the tracing check below.
                provider.LoadDefaultSettingsFromRegistry();
                // Tracing needs debug: a registry tracing setting alone changes nothing.
                if (debug && provider.GetDefaultTracingMode())
                {
                    tracing = true;
                    log.Info("Log Level changed to TRACING based on ApplicationSettings");
                }

                // change the default logging level
                if (debug)
                {
                    // When tracing is also on, both calls run, Debug first and then Trace, so
                    // Trace is the last level applied.
                    NLogFactory.EnableDebug(LogLevel.Debug);
                }

                if (tracing)
                {
                    NLogFactory.EnableDebug(LogLevel.Trace);
                }

                loggingLevelInitialized = true;
            }
            catch (Exception ex)
            {
                // Logging may not be configured at this point, so the error goes to the console
                // and the flag stays false.
                loggingLevelInitialized = false;
                Console.WriteLine("Error, unable to configure logging level: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns frmNotifications as it stands, which may be null when no notification form
        /// exists.
        /// </summary>
        public NotificationForm GetNotificationsForm()
        {
            return frmNotifications;
        }

        /// <summary>
        /// Returns true or throws an exception carrying the localized registry error message. The
        /// false assignment is followed by the throw, so callers never receive false.
        /// </summary>
        private bool CanInitializeAddIn()
        {
            bool result = true;
            if (!RegistryUtils.CheckRegistryForGhostVersions(true))
            {
                result = false;
                throw new Exception(SOLRIVIKStrings.Error_GhostRegistrySkypeForBusiness2013);
            }

            return result;
        }

        /// <summary>
        /// Any COM failure is logged as a warning and reported as 0 explorers. IsSingleWindow then
        /// treats the session as single window mode.
        /// </summary>
        private int GetExplorerCount()
        {
            int explorerCount = 0;
            try
            {
                explorerCount = Globals.ThisAddIn.Application.Explorers.Count;
            }
            catch (Exception exception)
            {
                log.Warn("Failed to retrieve the number of Explorers", exception);
            }
            return explorerCount;
        }

        /// <summary>
        /// Returns null when no inspector is active, or when the active item is not a mail item,
        /// because creation then yields nothing.
        /// </summary>
        public SolrivikMailInterceptor FindOrCreateInterceptorForActiveInspector()
        {
            SolrivikMailInterceptor interceptor = null;
            Microsoft.Office.Interop.Outlook.Inspector inspector = Application.ActiveInspector();
            
            if (inspector != null)
            {
                interceptor = FindOrCreateInterceptor(inspector);
            }
            return interceptor;
        }

        /// <summary>
        /// When an interceptor already exists, the inspector reference passed in is not kept, so it
        /// is released here. On the create path the inspector is handed to the new interceptor and
        /// is not released by this method.
        /// </summary>
        private SolrivikMailInterceptor FindOrCreateInterceptor(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            if (inspector != null)
            {
                interceptor = FindMailInterceptor(inspector);
                if (interceptor == null)
                {
                    log.Debug("No Existing Interceptor found");
                    interceptor = CreateInterceptorForInspector(inspector);
                }
                else
                {
                    OutlookUtils.SafelyReleaseObject(inspector);
                }
            }
            return interceptor;
        }

        /// <summary>
        /// Returns the first interceptor whose InspectorId equals the hash code of the given
        /// inspector object. Returns null when the list is null or empty, when the inspector is
        /// null, or when nothing matches.
        /// </summary>
        private SolrivikMailInterceptor FindMailInterceptor(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;

            if (mailInterceptorsList != null && mailInterceptorsList.Count > 0 && inspector != null)
            {
                lock (interceptorsLock)
                {

                    log.Debug("Searching " + mailInterceptorsList.Count + " Interceptors.");

                    // This if has no braces, so it guards only the foreach below, which writes
                    // every interceptor to the debug log. An InspectorId of -1 or less is logged
                    // as "Is null".
                    if(log.IsDebugEnabled)
                    foreach (SolrivikMailInterceptor solrivikMailInterceptor in mailInterceptorsList)
                    {
                        log.Debug("Checking Interceptor: " + solrivikMailInterceptor.Id + " Inspector Id " +
                                    (solrivikMailInterceptor.InspectorId > -1 ? solrivikMailInterceptor.InspectorId.ToString() : "Is null"));
                    }

                    foreach (SolrivikMailInterceptor solrivikMailInterceptor in mailInterceptorsList)
                    {

                        if (solrivikMailInterceptor.InspectorId == inspector.GetHashCode())
                        {
                            interceptor = solrivikMailInterceptor;
                            break;
                        }
                    }
                }
            }
            else
            {
                // This branch is also reached when the list exists but is empty; in that case
                // neither message is logged.
                if (mailInterceptorsList == null)
                {
                    log.Debug("No existing Mail Interceptors to search.");
                }
                if (inspector == null)
                {
                    log.Debug("Inspector is null, cannot search Interceptors.");
                }
            }

            return interceptor;
        }

        /// <summary>
        /// Same search as FindMailInterceptor, under explorersLock, comparing ExplorerId with the
        /// explorer's hash code. Returns null when nothing matches.
        /// </summary>
        public SolrivikExplorerInterceptor FindExplorerInterceptor(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            SolrivikExplorerInterceptor interceptor = null;

            if (explorerInterceptorsList != null && explorerInterceptorsList.Count > 0 && explorer != null)
            {
                lock (explorersLock)
                {

                    log.Debug("Searching " + explorerInterceptorsList.Count + " Explorer interceptors.");

                    if(log.IsDebugEnabled)
                    foreach (SolrivikExplorerInterceptor solrivikExplorerInterceptor in explorerInterceptorsList)
                    {
                        log.Debug("Checking Explorer interceptor: " + solrivikExplorerInterceptor.Id + " Inspector Id " +
                                    (solrivikExplorerInterceptor.ExplorerId > -1 ? solrivikExplorerInterceptor.ExplorerId.ToString() : "Is null"));
                    }

                    foreach (SolrivikExplorerInterceptor solrivikExplorerInterceptor in explorerInterceptorsList)
                    {

                        if (solrivikExplorerInterceptor.ExplorerId == explorer.GetHashCode())
                        {
                            interceptor = solrivikExplorerInterceptor;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (explorerInterceptorsList == null)
                {
                    log.Debug("No existing Explorer Interceptors to search.");
                }
                if (explorer == null)
                {
                    log.Debug("Explorer is null, cannot search Interceptors.");
                }
            }

            return interceptor;
        }

        /// <summary>
        /// Only searches and never creates. The inspector reference is released only when a match
        /// is found, so on a miss the caller still owns it.
        /// </summary>
        public SolrivikMailInterceptor GetCurrentInterceptor(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            if (inspector != null)
            {
                log.Debug("Looking for Existing Mail Interceptor...");
                interceptor = FindMailInterceptor(inspector);
                if (interceptor == null)
                {
                    log.Debug("No Existing Mail Interceptor found");
                }
                else
                {
                    log.Debug("Existing Mail Interceptor found " + interceptor.Id);
                    OutlookUtils.SafelyReleaseObject(inspector);
                }
            } else 
            {
                log.Debug("Inspector is NULL!");
            }

            return interceptor;
        }

        /// <summary>
        /// Reads the inspector's CurrentItem. Only a MailItem produces an interceptor, which is
        /// added to the list under interceptorsLock. A null item returns null, and any other item
        /// type is released before returning null. Exceptions open a modal ExceptionDialog and are
        /// not rethrown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public SolrivikMailInterceptor CreateInterceptorForInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            try
            {
                object obj = inspector.CurrentItem;
                if (obj != null)
                {
                    // checking item type
                    if (obj is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        log.Debug("Window is for Mail Item: " + obj.GetHashCode());

                        // The COM mail item is wrapped and passed to the interceptor, so it is not
                        // released on this path.
                        OutlookMailItem mailItem = new OutlookMailItem((MailItem)obj);

                        // Sent chooses the interceptor type: an item not yet sent gets a
                        // SolrivikNewMailInterceptor, and an already sent item gets a
                        // SolrivikSentMailInterceptor.
                        if (!mailItem.Sent)
                        {
                            interceptor = new SolrivikNewMailInterceptor(inspector, mailItem);
                        }
                        else
                        {
                            interceptor = new SolrivikSentMailInterceptor(inspector, mailItem);
                        }
                        lock (interceptorsLock)
                        {
                            mailInterceptorsList.Add(interceptor);
                        }

                        log.Debug("Created Interceptor " + interceptor.Id);
                    }
                    else
                    {
                        // release the item only for non-mail items
                        OutlookUtils.SafelyReleaseObject(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
            return interceptor;
        }

        /// <summary>
        /// Always creates and adds a new interceptor without checking for an existing one;
        /// Explorers_NewExplorer calls FindExplorerInterceptor first. On failure the error is
        /// logged and shown in a dialog, and null is returned.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public SolrivikExplorerInterceptor CreateInterceptorForExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            SolrivikExplorerInterceptor interceptor = null;
            try
            {
                interceptor = new SolrivikExplorerInterceptor(explorer);
                lock (explorersLock)
                {
                    explorerInterceptorsList.Add(interceptor);
                }

                log.Debug("Created Explorer Interceptor " + interceptor.Id);
            }
            catch (Exception ex)
            {
                log.Error("Error Creating Interceptor for Explorer" + ex.Message, ex);
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
            
            return interceptor;
        }

        /// <summary>
        /// Shows the non-modal TasksRunningDialog and subscribes it to changes in the running-task
        /// count. It then blocks in WaitForRunningTasksToComplete, unsubscribes, and closes the
        /// dialog, so the dialog is updated only while the wait is in progress.
        /// </summary>
        private void WaitForTasksToComplete()
        {
            log.Info("Waiting for Background Tasks to complete...");
            // If user starts Closing lets show him the state of processing:

            TasksRunningDialog tasksRunningForm = new TasksRunningDialog();

            tasksRunningForm.Show();
            ExecutionUtils.NumberOfRunningTasksChanged += new RunningTasksChangeEventHandler(tasksRunningForm.UpdateNumberOfRunningTasks);
            ExecutionUtils.WaitForRunningTasksToComplete(250);
            // A new delegate with the same target and method compares equal to the one added
            // above, so this removes that handler.
            ExecutionUtils.NumberOfRunningTasksChanged -= new RunningTasksChangeEventHandler(tasksRunningForm.UpdateNumberOfRunningTasks);
            tasksRunningForm.Close();

            log.Info("Background Tasks completed.");
        }

        /// <summary>
        /// Fetches the pending conversations itself, so it can be called on its own. The modal
        /// dialog gets the add-in and the list, and is disposed once it closes.
        /// </summary>
        private void PromptForArchivingToComplete()
        {
            string[] emailConversations = SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive();
            if (emailConversations != null && emailConversations.Length > 0)
            {
                log.Info(emailConversations.Length + " Pending Archiving tasks found");
                ArchivingPendingDialog archivingPendingDialog = new ArchivingPendingDialog(this, emailConversations);
                archivingPendingDialog.ShowDialog();
                archivingPendingDialog.Dispose();
            }
        }

        /// <summary>
        /// Refreshes the explorer ribbons first, then the ribbon of each new-mail and sent-mail
        /// interceptor. Null entries, interceptors of other types and interceptors without a ribbon
        /// are skipped.
        /// </summary>
        public void InvalidateUI()
        {
            InvalidateExplorers();

            for (int i = 0; i < mailInterceptorsList.Count; i++)
            {
                if (mailInterceptorsList[i] != null)
                {
                    if (mailInterceptorsList[i] is SolrivikNewMailInterceptor && ((SolrivikNewMailInterceptor)mailInterceptorsList[i]).Ribbon != null)
                    {
                        ((SolrivikNewMailInterceptor)mailInterceptorsList[i]).Ribbon.RefreshUI();
                    }
                    if (mailInterceptorsList[i] is SolrivikSentMailInterceptor && ((SolrivikSentMailInterceptor)mailInterceptorsList[i]).Ribbon != null)
                    {
                        ((SolrivikSentMailInterceptor)mailInterceptorsList[i]).Ribbon.RefreshUI();
                    }
                }
            }
        }

        public void InvalidateExplorers()
        {
            for (int i = 0; i < explorerInterceptorsList.Count; i++)
            {
                // Each link in the chain is null-checked, so an interceptor whose explorer or
                // ribbon is gone is skipped rather than failing.
                if (explorerInterceptorsList[i] != null && explorerInterceptorsList[i].Explorer != null && explorerInterceptorsList[i].Explorer.Ribbon != null)
                {
                    explorerInterceptorsList[i].Explorer.Ribbon.RefreshUI();
                }
            }
        }

        /// <summary>
        /// The static DisableAll calls set the disabled state first, so the refresh that follows
        /// redraws every open ribbon in that state.
        /// </summary>
        public void DisableUI()
        {
            SOLRIVIKExplorerRibbon.DisableAll();
            SOLRIVIKNewMailMessageRibbon.DisableAll();
            InvalidateUI();
        }

        /// <summary>
        /// Returns the host Application that Initialize assigns through GetHostItem.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application GetApplication()
        {
            return Application;
        }

        /// <summary>
        /// Returns true only when the name is not blank, the add-in supports it, and both creating
        /// the CultureInfo and applying it succeed. A name that CultureInfo rejects throws inside
        /// the try and is logged, and false is returned. Nothing is saved to settings here.
        /// </summary>
        public bool SetUILanguage(string languageName)
        {
            bool success = false;
            if (!String.IsNullOrWhiteSpace(languageName) && OutlookUtils.IsLanguageSupported(languageName))
            {
                try
                {
                    SetUICulture(new System.Globalization.CultureInfo(languageName));

                    log.Info("UI language set to: '" + languageName + "'");
                    success = true;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to set the UI language to: '" + languageName + "'", ex);
                }
            }
            else
            {
                log.Error("'" + languageName + "' is not a supported UI language of this Add-in!");
            }

            return success;
        }

        /// <summary>
        /// Returns true whenever the Application is available and no exception occurs, including
        /// the case where Session is null and nothing is sent. The flag is passed to
        /// NameSpace.SendAndReceive and controls whether Outlook shows its progress dialog.
        /// </summary>
        public bool SendAndReceive(bool showProgressDialog = false)
        {
            bool returnResult = false;
            try
            {
                Microsoft.Office.Interop.Outlook.Application outlookApp = GetApplication();

                if (outlookApp != null)
                {
                    NameSpace session = outlookApp.Session;
                    if (session != null)
                    {
                        session.SendAndReceive(showProgressDialog);
                        OutlookUtils.SafelyReleaseObject(session);
                    }
                    returnResult = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Running SendAndReceive: " + ex.Message, ex);
            }
            return returnResult;
        }

        /// <summary>
        /// Warns only when both versions are known and the installed one is lower. Example:
        /// installed 4.6.1 and required 4.7.2 opens the dialog. Ticking "do not show again" saves
        /// DisableNetVersionCheck; this method itself does not read that setting.
        /// </summary>
        private void CheckNetVersion()
        {
            Version requiredClrVersion = ApplicationUtils.GetTargetFrameworkVersion();
            Version installedClrVersion = RegistryUtils.Get45PlusVersionFromRegistry();

            if (installedClrVersion != null && requiredClrVersion != null && installedClrVersion < requiredClrVersion)
            {
                log.Warn(String.Format(SOLRIVIKStrings.NetVersionWarningDialog_Caption, installedClrVersion.ToString(), requiredClrVersion.ToString()));
                NetVersionWarningDialog warningDialog = new NetVersionWarningDialog(installedClrVersion, requiredClrVersion);
                warningDialog.ShowDialog();
                if (warningDialog.DoNotShowAgain)
                {
                    ApplicationSettings.Default.DisableNetVersionCheck = true;
                    ApplicationSettings.Default.Save();
                }
                warningDialog.Dispose();
            }
        }

        private void GetCustomButtonText()
        {
            DefaultButtonTextProvider.InitializeDefaultButtonText();
        }

        /// <summary>
        /// A saved SelectedLanguage that is supported takes precedence. Otherwise the Office UI
        /// culture is applied and saved as SelectedLanguage, and it is saved even if applying it
        /// failed. After that, a blank or unsupported download button language is replaced by
        /// whatever SelectedLanguage holds at that point.
        /// </summary>
        private void SetUILanguage()
        {
            // First check the SelectedLanguage; if empty or not supported, get it from Office Language
            if (!String.IsNullOrWhiteSpace(ApplicationSettings.Default.SelectedLanguage)
                && OutlookUtils.IsLanguageSupported(ApplicationSettings.Default.SelectedLanguage))
            {
                log.Info("Setting UI language to '" + ApplicationSettings.Default.SelectedLanguage + "' based on Application Settings");
                SetUILanguage(ApplicationSettings.Default.SelectedLanguage);
            }
            else
            {
                try
                {
                    log.Info("SelectedLanguage is not set or not supported, getting UI Culture from Office Language");
                    System.Globalization.CultureInfo cultureInfo = OutlookUtils.GetOfficeApplicationCultureInfo(Application);
                    if (cultureInfo != null)
                    {
                        log.Info("Got UI Culture :" + cultureInfo.Name + " from Office Language");
                        SetUILanguage(cultureInfo.Name);
                        ApplicationSettings.Default.SelectedLanguage = cultureInfo.Name;
                        ApplicationSettings.Default.Save();
                    }
                    else
                    {
                        log.Error("No UI Culture retrieved from Office Language");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Failed to set the UI language from Office Language Id", ex);
                }
            }

            // If Download UI language is not set, set it based on Selected Language
            if (String.IsNullOrWhiteSpace(ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage)
                || !OutlookUtils.IsLanguageSupported(ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage))
            {
                log.Info("SettingsSelectedDownloadButtonLanguage is not set or not supported, using :" + ApplicationSettings.Default.SelectedLanguage + " from Selected Language");
                ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage = ApplicationSettings.Default.SelectedLanguage;
                ApplicationSettings.Default.Save();
            }
        }

        /// <summary>
        /// Sets the culture used by the SOLRIVIKStrings resources and the UI culture of the current
        /// thread only; other threads keep their own culture. A null argument is ignored.
        /// </summary>
        private void SetUICulture(System.Globalization.CultureInfo cultureInfo)
        {
            if (cultureInfo != null)
            {
                SOLRIVIKStrings.Culture = cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }
        }

        /// <summary>
        /// Makes Thread.CurrentPrincipal in this AppDomain a WindowsPrincipal for the current
        /// Windows identity. Any failure is logged and not rethrown.
        /// </summary>
        private void SetPrincipalPolicyToWindowsPrincipal()
        {
            try
            {
                log.Debug("Setting Principal Policy to Windows Principal");
                if (AppDomain.CurrentDomain != null)
                {
                    AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error Setting Principal Policy to Windows Principal: " + ex.Message, ex);
            }    
        }
        #region VSTO generated code
        /// <summary>
        /// Called from FinishInitialization before OnStartup, so both handlers are attached by the
        /// time Startup is raised.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion
        #region "Inspectors and Explorers Interceptor Events"
        /// <summary>
        /// Always tries to create an interceptor for the new window, without searching first. On
        /// success all ribbons are refreshed. When no interceptor results, for example for a
        /// non-mail item, the inspector reference is released here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void Inspectors_NewInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            log.Debug("New Inspector Window Opened: " + inspector.GetHashCode());
            // Create Interceptor for Supported outlook Items
            SolrivikMailInterceptor interceptor = CreateInterceptorForInspector(inspector);
            if (interceptor != null)
            {
                InvalidateUI();
            }
            else
            {
                OutlookUtils.SafelyReleaseObject(inspector);
            }
        }

        /// <summary>
        /// Searches first and creates only on a miss, so an explorer that is already tracked does
        /// not get a second interceptor. The explorer reference is released only when no
        /// interceptor results.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void Explorers_NewExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            log.Debug("New Explorer Window Opened: " + explorer.GetHashCode());

            SolrivikExplorerInterceptor interceptor = FindExplorerInterceptor(explorer);
            if (interceptor == null)
            {
                interceptor = CreateInterceptorForExplorer(explorer);
            }

            if (interceptor != null)
            {
                InvalidateUI();
            }
            else
            {
                OutlookUtils.SafelyReleaseObject(explorer);
            }
        }
        #endregion

        /// <summary>
        /// Called from SubclassHwnd for move, size and position-changing messages. It repositions
        /// the notification form only when one exists.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void Window_Moved()
        {
            if (frmNotifications != null)
            {
                frmNotifications.SetAccordingPosition();
            }
        }

        #region Subclass handles Outlook WM_CLOSE messages
        /// <summary>
        /// A NativeWindow subclass placed between the explorer window and its original window
        /// procedure. It keeps a reference to the add-in until ReleaseHandle clears it.
        /// </summary>
        public class SubclassHwnd : NativeWindow
        {
            public SubclassHwnd(ThisAddIn thisAddIn)
            {
                this.thisAddIn = thisAddIn;
            }

            /// <summary>
            /// A close message that arrives while uploads are active is swallowed: the method
            /// returns without calling base.WndProc, so the window stays open and the user sees a
            /// stop message.
            /// </summary>
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                // prevent outlook from closing if still uploading (i.e. user clicked Send Secure in Outlook, but Close Outlook)
                if (SendEmailController.Instance.ActiveUploadsCount > 0 && m.Msg == WM_CLOSE)
                {
                    MessageBox.Show(SOLRIVIKStrings.SolrivikSendInProgress_CloseCancelled,
                        SOLRIVIKStrings.SolrivikSendInProgressCaption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                // detect when the outlook windows is moved or resized
                // then move the notification window to the right place
                if (thisAddIn != null)
                {
                    // Move, size and position-changing messages reposition the notification
                    // window and are then passed on to the original window procedure.
                    if (m.Msg == WM_MOVING || m.Msg == WM_SIZING || m.Msg == WM_WINDOWPOSCHANGING)
                    {
                        thisAddIn.Window_Moved();
                    }
                }

                // Every message that is not swallowed above reaches the original window procedure,
                // including move messages after the form has been repositioned.
                base.WndProc(ref m);
            }

            /// <summary>
            /// Clears the back-reference before base.ReleaseHandle restores the original window
            /// procedure.
            /// </summary>
            public override void ReleaseHandle()
            {
                thisAddIn = null;
                base.ReleaseHandle();
            }
        }
        #endregion


        #region "VSTO Generated Code"
        /// <summary>
        /// Creates both locks and both lists before any startup code runs, so the create, find and
        /// remove methods can use them from the first event on. Globals.Factory is set here because
        /// InitializeControls reads it later.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(global::Microsoft.Office.Tools.Outlook.Factory factory, global::System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            interceptorsLock = new object();
            mailInterceptorsList = new List<SolrivikMailInterceptor>();
            explorersLock = new object();
            explorerInterceptorsList = new List<SolrivikExplorerInterceptor>();
            // Type.Missing is the standard value for leaving out optional COM arguments.
            missing = global::System.Type.Missing;
            Globals.Factory = factory;
        }

        ///NOTE:  The following procedure is required by the Microsoft Visual Studio Tools for Office designer.
        ///It can be modified using the Microsoft Visual Studio Tools for Office designer. 
        ///Use the Microsoft Visual Studio Tools for Office designer to modify this procedure.
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            // Application and Globals.ThisAddIn are assigned before cached data, controls and data
            // are initialized, so these later steps can reach the host and the add-in.
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }
        
        
        /// <summary>
        /// Represent the entry point of the add-in for design-time support.
        /// </summary>
        /// <remarks>This function is called by ADDIN Designer and Visual Studio Tools for Office runtime. Caution: The method name must not be changed!</remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // Handlers are wired before OnStartup raises Startup.
            InternalStartup();
            this.OnStartup();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            // BeginInit and EndInit bracket BindToData.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            // Returns early when there is no DataHost, and fills cached members only when the
            // cache is already initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }
        
        /// <summary>
        /// Forwards to DataHost for the named member; the three caching helpers below follow the
        /// same pattern.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            ((global::Microsoft.Office.Tools.AddInBase)(this)).BeginInit();
            // Paired with EndInitialization, which ends the task panes before the add-in, in
            // reverse order.
            this.CustomTaskPanes.BeginInit();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            ((global::Microsoft.Office.Tools.AddInBase)(this)).EndInit();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            // Uses the Globals.Factory that the constructor assigned.
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }
        
        /// <summary>
        /// Asks DataHost whether the named member still has to be filled from the cache.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Disposes the task panes before the base shutdown runs.
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
        #endregion
    }
}
