using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using WellaVia;
using WellaVia.Outlook;
using FenteVik.Controllers;
using FenteVik.EventHandlers;
using FenteVik.Forms;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Properties;
using FenteVik.Utils;
using FenteVik.Views;
using Application = WellaVia.Outlook.Application;

namespace FenteVik
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase, ISolleVoAddIn
    {

        public partial class SubclassHwnd : NativeWindow
        {
            private const int WM_CLOSE = 0x0010;
            private const int WM_WINDOWPOSCHANGING = 0x0046;
            private const int WM_SIZING = 0x0214;
            private const int WM_MOVING = 0x0216;

            private ThisAddIn thisAddIn;

            public SubclassHwnd(ThisAddIn thisAddIn)
            {
                this.thisAddIn = thisAddIn;
            }
            protected override void WndProc(ref Message m)
            {
                // Prevent Window from Closing if are uploading
                if (SendEmailController.Instance.ActiveUploadsCount > 0)
                {
                    if (m.Msg == WM_CLOSE)
                    {
                        MessageBox.Show(SOLRIVIKStrings.SolrivikSendInProgress_CloseCancelled, SOLRIVIKStrings.SolrivikSendInProgressCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                // Window moved tells the AddIn to keep the Notification Window positioned
                if (thisAddIn != null)
                {
                    if (m.Msg == WM_MOVING || m.Msg == WM_SIZING || m.Msg == WM_WINDOWPOSCHANGING)
                    {
                        thisAddIn.Window_Moved();
                    }
                }
                base.WndProc(ref m);
            }
            public override void ReleaseHandle()
            {
                thisAddIn = null;
                base.ReleaseHandle();
            }
        }

        /// <summary>
        /// This logger is named after the declaring type of the current method.
        /// </summary>
        internal static readonly NLog.Logger log = NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private const string ENVIRONMENT_VARIABLE_DEBUG_FLAG_NAME = "SOLRIVIK_OUTLOOK_ADDIN_DEBUG";
        private const string ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_MESSAGE_ON_START = "MessageOnStart";
        private const string ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_LOG_LEVEL_DEBUG = "LogLevelDebug";

        private object interceptorsLock;
        private object explorersLock;
        private List<SolrivikMailInterceptor> mailInterceptorsList;
        private List<SolrivikExplorerInterceptor> explorerInterceptorsList;
        private SubclassHwnd subclassHwnd;
        private NotificationForm frmNotifications;
        private Application application;
        // kept so the NewInspector / NewExplorer handlers stay attached
        private Inspectors inspectors;
        private Explorers explorers;
        private object missing;
        private bool loggingLevelInitialized;
        private bool addInInitialized;
        private string temporaryAttachmentPath;
        private SynchronizationContext uiSynchronizationContext;
        private int outlookMailsSending;

        public bool IsOutlookClosing { get; private set; }
        public bool IsSendingInline { get; set; }

        public bool IsLoggingLevelInitialized { get { return loggingLevelInitialized; } }

        public bool IsAddInInitialized { get { return addInInitialized; } }
        public bool IsSingleWindow { get { if (GetExplorerCount() > 0) return false; else return true; } }
        public string TemporaryAttachmentPath { get { return temporaryAttachmentPath; } }
        public SynchronizationContext UISynchronizationContext { get { return uiSynchronizationContext; } }

        public int OutlookMailsSending
        {
            get { return Interlocked.CompareExchange(ref outlookMailsSending, 0, 0); }
            set { Interlocked.Exchange(ref outlookMailsSending, value); }
        }

        [HandleProcessCorruptedStateExceptions]

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {

            // Set the UI thread SynchronizationContext
            ComUtils.Log = log;

            bool installedFresh = false;
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                installedFresh = true;
            }
            uiSynchronizationContext = SynchronizationContext.Current;
            log.Info("ThisAddIn_Startup captured UI SynchronizationContext: type=" +
                uiSynchronizationContext.GetType().Name +
                " threadId=" + Thread.CurrentThread.ManagedThreadId +
                " apartment=" + Thread.CurrentThread.GetApartmentState() +
                " installedFresh=" + installedFresh);
            NLogFactory.FlushNow();

            if (!IsAddInInitialized && !IsSingleWindow)
            {
                InitializeAddIn();  // This is the first Window open
            }
            if (!IsSingleWindow)
            {
                AttachExplorerWindowMessageHandler();
            }
        }

        public void RemoveMailInterceptor(Guid id)
        {
            lock (interceptorsLock)
            {
                if (mailInterceptorsList != null)
                {
                    for (int i = 0; i < mailInterceptorsList.Count; i++)
                    {
                        if (mailInterceptorsList[i] != null)
                        {
                            if (mailInterceptorsList[i].Id == id)
                            {
                                mailInterceptorsList.Remove(mailInterceptorsList[i]);
                                log.Debug("Removed Mail Interceptor " + id);
                                return;
                            }
                        }
                    }
                }
            }
        }

        public void RemoveExplorerInterceptor(Guid id)
        {
            lock (explorersLock)
            {
                if (explorerInterceptorsList != null)
                {
                    for (int i = 0; i < explorerInterceptorsList.Count; i++)
                    {
                        SolrivikExplorerInterceptor e = explorerInterceptorsList[i];
                        if (e != null)
                        {
                            if (e.Id == id)
                            {
                                explorerInterceptorsList.Remove(e);
                                log.Debug("Removed Explorer Interceptor " + id);
                                break;
                            }
                        }
                    }
                    if (explorerInterceptorsList.Count > 0)
                    {
                        AttachExplorerWindowMessageHandler(explorerInterceptorsList[0].Win32WindowHndl);
                        return;
                    }
                    RemoveExplorerWindowMessageHandler();
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            log.Debug("-------------------- Calling ThisAddIn_Shutdown (only runs for Add-in Disable) --------------------");
            
            CleanUp();

            log.Debug("--------------------- ThisAddIn Shutdown ---------------------");
        }
        private void Application_Startup()
        {
            log.Debug("-------------------- Calling Application_Startup --------------------");
            if (!AuthorizationController.Instance.IsLoggedIn && !AuthorizationController.Instance.LoginInProgress)
            {
                AuthorizationController.Instance.AuthorizeUser(Globals.ThisAddIn, true);
                Globals.ThisAddIn.InvalidateUI();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void Application_Quit()
        {
            log.Debug("-------------------- Calling Application_Quit --------------------");

            try
            {
                IsOutlookClosing = true;

                // Stop Timer Thread
                AuthorizationController.Instance.StopPollTimer();

                // Cancel Email upload
                if (SendEmailController.Instance.ActiveUploadsCount > 0)
                {
                    log.Debug("Add-in is still Uploading " + SendEmailController.Instance.ActiveUploadsCount + " items. Cancelling Uploads...");
                    SendEmailController.Instance.CancelAllUploads();
                }

                // Cancel Login
                if (AuthorizationController.Instance.LoginInProgress || AuthorizationController.Instance.LoginDisplayed)
                {
                    log.Debug("Login in Progress. Cancelling...");
                    AuthorizationController.Instance.CancelAuthorisation();
                    log.Debug("Login Cancelled");
                }

                // Cancel File downloads
                DownloadController.Instance.CancelAllDownloads();

                if (frmNotifications != null)
                    frmNotifications.Close();

                // Wait for background tasks to complete (i.e. SOLRIVIK connection)
                if (ExecutionUtils.GetRunningTasksCount() > 0)
                {
                    log.Debug("Background Tasks still running. Waiting to complete...");
                    WaitForTasksToComplete();
                    log.Debug("Background Tasks completed");
                }
                // Wait for Archiving to be done
                string[] remainingEmails = SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive();
                if (remainingEmails != null && remainingEmails.Length > 0)
                {
                    log.Debug(remainingEmails.Length + " Emails awaiting Archiving!");
                    PromptForArchivingToComplete();
                }
                // Logout of all users
                AuthorizationController.Instance.LogoutAll();

                // Clear Interceptors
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
            catch (Exception e)
            {
                ExceptionDialog dlg = new ExceptionDialog(e);
                log.Error("Exception during Closing!", e);
                dlg.ShowDialog();
            }
            CleanUp();
        }

        /// <summary>
        /// Runs once, from ThisAddIn_Startup or, in single-window mode, from the first ribbon Load.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void InitializeAddIn()
        {
            if (addInInitialized)
                return;
            addInInitialized = true;

            if (!loggingLevelInitialized)
                InitializeLogginglevel();
            log.Info("-------------------- Initializing Add-in " + GetType().Assembly.GetName().Version.ToString(3) + " --------------------");
            try
            {
                CanInitializeAddIn();
                if (!ApplicationSettings.Default.DisableNetVersionCheck)
                    CheckNetVersion();
                SetUILanguage();
                GetCustomButtonText();
                SetPrincipalPolicyToWindowsPrincipal();

                temporaryAttachmentPath = FileUtils.CreateTemporaryFolderOnPath(System.IO.Path.GetTempPath());
                frmNotifications = new NotificationForm(NotificationsController.Instance);
                // Create the handle on this (UI) thread, so the form's Invoke calls from worker threads land here
                IntPtr notificationsHandle = frmNotifications.Handle;

                ((Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event)Application).Startup += Application_Startup;
                ((Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event)Application).Quit += Application_Quit;
                inspectors = GetApplication().Inspectors;
                inspectors.NewInspector += Inspectors_NewInspector;
                explorers = GetApplication().Explorers;
                explorers.NewExplorer += Explorers_NewExplorer;

                AttachAccountMailReceivedHandlers();

                // Windows already open before the events were attached
                FindOrCreateInterceptorForActiveInspector();
                Explorer explorer = GetApplication().ActiveExplorer();
                if (explorer?.GetRaw() == null || FindExplorerInterceptor(explorer) != null || CreateInterceptorForExplorer(explorer) == null)
                {
                    OutlookUtils.SafelyReleaseObject(explorer);
                }

                InvalidateUI();
                log.Info("--------------------- Add-in Initialized ---------------------");
            }
            catch (Exception e)
            {
                log.Error("Add-in initialization failed: " + e.Message, e);
                DisableUI();
                ExceptionDialog dlg = new ExceptionDialog(e);
                dlg.ShowDialog();
            }
        }

        private void CleanUp()
        {
            log.Debug("Cleaning up Add-in");
            try
            {
                if (Application != null)
                {
                    ((Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event)Application).Startup -= Application_Startup;
                    ((Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event)Application).Quit -= Application_Quit;
                }
                if (inspectors != null)
                {
                    inspectors.NewInspector -= Inspectors_NewInspector;
                    OutlookUtils.SafelyReleaseObject(inspectors);
                    inspectors = null;
                }
                if (explorers != null)
                {
                    explorers.NewExplorer -= Explorers_NewExplorer;
                    OutlookUtils.SafelyReleaseObject(explorers);
                    explorers = null;
                }
                RemoveExplorerWindowMessageHandler();
                SolrivikMailReceivedFactory.DisposeSolrivikMailReceivers();
                if (frmNotifications != null)
                {
                    frmNotifications.Dispose();
                    frmNotifications = null;
                }
                FileUtils.DeleteFolder(temporaryAttachmentPath);
            }
            catch (Exception e)
            {
                log.Error("Error during Add-in Clean Up: " + e.Message, e);
            }
            ComUtils.Dump();
            NLogFactory.FlushNow();
        }

        private void AttachExplorerWindowMessageHandler()
        {
            Application a = GetApplication();
            Explorer e = GetApplication().ActiveExplorer();
            IWin32Window wnd = MessageBoxUtils.FindCurrentWindow(e);
            AttachExplorerWindowMessageHandler(wnd);
            OutlookUtils.SafelyReleaseObject(e);
            OutlookUtils.SafelyReleaseObject(a);
        }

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
            catch (Exception e)
            {
                log.Debug("Unable to attach Explorer message Handler! " + e.Message, e);
            }
           
        }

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
            catch (Exception e)
            {
                log.Debug("Unable to remove Explorer message Handler! " + e.Message, e);
            }
        }

        private void AttachAccountMailReceivedHandlers()
        {
            NameSpace nameSpace = GetApplication().Session;
            if (nameSpace?.GetRaw() != null)
            {
                Accounts accounts = nameSpace.Accounts;
                if (accounts?.GetRaw() != null)
                {
                    for (int i = 1; i <= accounts.Count; i++)
                    {
                        Account account = accounts[i];
                        SolrivikMailReceivedFactory.CreateSolrivikMailReceiverForAccount(account);
                        OutlookUtils.SafelyReleaseObject(account);
                    }
                    OutlookUtils.SafelyReleaseObject(accounts);
                }
                OutlookUtils.SafelyReleaseObject(nameSpace);
            }
        }

        public void InitializeLogginglevel()
        {
            try
            {
                bool isDebugMode = false;
                bool isTracingMode = false;
                string addinVersion = Globals.ThisAddIn.GetType().Assembly.GetName().Version.ToString(3);
                string envVariable = Environment.GetEnvironmentVariable(ENVIRONMENT_VARIABLE_DEBUG_FLAG_NAME);
                if (!string.IsNullOrEmpty(envVariable))
                {
                    envVariable = envVariable.Replace(" ", "");
                    if (!string.IsNullOrEmpty(envVariable))
                    {
                        string[] flagvalues = envVariable.Split(';');
                        foreach (string flag in flagvalues)
                        {
                            if (!String.IsNullOrEmpty(flag))
                            {
                                if (ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_MESSAGE_ON_START.Equals(flag, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    MessageBox.Show("Debug message: Secure E-Mail Add-in is about to start. Version: " + addinVersion, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else if (ENVIRONMENT_VARIABLE_DEBUG_FLAG_VALUE_LOG_LEVEL_DEBUG.Equals(flag, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    log.Info("Log level changed to DEBUG based on the environment value");
                                    isDebugMode = true;
                                }
                            }
                        }
                    }
                }
                if (!isDebugMode && ApplicationSettings.Default.DebugMode)
                {
                    isDebugMode = true;
                    log.Info("Log Level changed to DEBUG based on ApplicationSettings");
                }
                // Get server side configuration for tracing
                DefaultSettingsProvider defaultSettingsProvider = new DefaultSettingsProvider();
                defaultSettingsProvider.LoadDefaultSettingsFromRegistry();
                if (isDebugMode && defaultSettingsProvider.GetDefaultTracingMode())
                {
                    isTracingMode = true;
                    log.Info("Log Level changed to TRACING based on ApplicationSettings");
                }

                if (isDebugMode) NLogFactory.EnableDebug(NLog.LogLevel.Debug);
                if (isTracingMode) NLogFactory.EnableDebug(NLog.LogLevel.Trace);

                loggingLevelInitialized = true;
            }
            catch (Exception e)
            {
                // Ignore
                loggingLevelInitialized = false;
                Console.WriteLine("Error, unable to configure logging level: " + e.Message);
            }
        }

        public NotificationForm GetNotificationsForm()
        {
            return frmNotifications;
        }
        private bool CanInitializeAddIn()
        {
            bool canInitialize = true;
            if (!RegistryUtils.CheckRegistryForGhostVersions(true))
            {
                canInitialize = false;
                throw new Exception(SOLRIVIKStrings.Error_GhostRegistrySkypeForBusiness2013);
            }
            return canInitialize;
        }

        private int GetExplorerCount()
        {
            int count = 0;
            try
            {
                count = Globals.ThisAddIn.Application.Explorers.Count;
            }
            catch (Exception e)
            {
                log.Warn("Failed to retrieve the number of Explorers", e);
            }
            return count;
        }
        public SolrivikMailInterceptor FindOrCreateInterceptorForActiveInspector()
        {
            SolrivikMailInterceptor interceptor = null;
            Inspector inspector = GetApplication().ActiveInspector();
            if (inspector?.GetRaw() != null)
            {
                interceptor = FindOrCreateInterceptor(inspector);
            }
            return interceptor;
        }

        private SolrivikMailInterceptor FindOrCreateInterceptor(Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            if (inspector?.GetRaw() != null)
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

        private SolrivikMailInterceptor FindMailInterceptor(Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            if (mailInterceptorsList != null  && 
                mailInterceptorsList.Count > 0 && 
                inspector?.GetRaw() != null)
            {
                lock (interceptorsLock)
                {
                    log.Debug("Searching " + mailInterceptorsList.Count + " Interceptors.");
                    if (log.IsDebugEnabled)
                    {
                        foreach (SolrivikMailInterceptor i in mailInterceptorsList)
                            log.Debug("Checking Interceptor: " + i.Id + " Inspector Id " + (i.InspectorId > -1 ? i.InspectorId.ToString() : "Is null"));
                    }
                    foreach (SolrivikMailInterceptor i in mailInterceptorsList)
                    {
                        if (i.InspectorId == inspector.GetRaw().GetHashCode() )
                        {
                            interceptor = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                if(mailInterceptorsList == null)
                    log.Debug("No existing Mail Interceptors to search.");
                if(inspector?.GetRaw() == null)
                    log.Debug("Inspector is null, cannot search Interceptors.");
            }
            return interceptor;
        }

        public SolrivikExplorerInterceptor FindExplorerInterceptor(Explorer explorer)
        {
            SolrivikExplorerInterceptor interceptor = null;

            if (explorerInterceptorsList != null &&
                explorerInterceptorsList.Count > 0 &&
                explorer?.GetRaw() != null)
            {
                lock (explorersLock)
                {
                    log.Debug("Searching " + explorerInterceptorsList.Count + " Explorer interceptors.");
                    if (log.IsDebugEnabled)
                    {
                        foreach (SolrivikExplorerInterceptor i in explorerInterceptorsList)
                            log.Debug("Checking Explorer interceptor: " + i.Id + " Inspector Id " + (i.ExplorerId > -1 ? i.ExplorerId.ToString() : "Is null"));
                    }
                    foreach (SolrivikExplorerInterceptor i in explorerInterceptorsList)
                    {
                        if (i.ExplorerId == explorer.GetRaw().GetHashCode())
                        {
                            interceptor = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (explorerInterceptorsList == null)
                    log.Debug("No existing Explorer Interceptors to search.");
                if (explorer?.GetRaw() == null)
                    log.Debug("Explorer is null, cannot search Interceptors.");
            }
            return interceptor;
        }
        public SolrivikMailInterceptor GetCurrentInterceptor(Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            if (inspector?.GetRaw() != null )
            {
                log.Debug("Looking for Existing Mail Interceptor...");
                interceptor = FindMailInterceptor(inspector);
                if (interceptor == null )
                {
                    log.Debug("No Existing Mail Interceptor found");
                }
                else
                {
                    log.Debug("Existing Mail Interceptor found " + interceptor.Id.ToString());
                    OutlookUtils.SafelyReleaseObject(inspector);
                }
            }
            else
            {
                log.Debug("Inspector is NULL!");
            }
            return interceptor;
        }


        /// <summary>
        /// Creates an Interceptor for an Outlook Object
        /// </summary>
        /// <param name="inspector">The Object to create an interceptor for</param>
        /// <returns>The Outlook interceptor associated with the Object</returns>
        [HandleProcessCorruptedStateExceptions]
        public SolrivikMailInterceptor CreateInterceptorForInspector(Inspector inspector)
        {
            SolrivikMailInterceptor interceptor = null;
            try
            {
                // The Inspector or Window Type indicated when the Add-In loaded is not to be trusted! Cannot filter.
                // We check for the currentItem Type to see if its a Mail Object
                MailItem currentItem = inspector.CurrentMailItem;
                if (currentItem?.GetRaw() != null)
                {                
                    if (currentItem is MailItem)
                    {
                        log.Debug("Window is for Mail Item: " + currentItem.GetHashCode());
                        OutlookMailItem mail = new OutlookMailItem(currentItem);
                        if (!mail.Sent)
                        {
                            interceptor = new SolrivikNewMailInterceptor(inspector, mail);
                        }
                        else
                        {
                            interceptor = new SolrivikSentMailInterceptor(inspector, mail);
                        }
                        lock (interceptorsLock)
                        {
                            mailInterceptorsList.Add(interceptor);
                        }
                        log.Debug("Created Interceptor " + interceptor.Id);
                        
                    }
                    else
                    {
                        OutlookUtils.SafelyReleaseObject(currentItem);
                        OutlookUtils.SafelyReleaseObject(inspector);
                    }
                }
                else
                {
                    OutlookUtils.SafelyReleaseObject(inspector);
                }
            }
            catch (Exception e)
            {
                ExceptionDialog dlg = new ExceptionDialog(e);
                dlg.ShowDialog();
            }
            return interceptor;
        }

        [HandleProcessCorruptedStateExceptions]
        public SolrivikExplorerInterceptor CreateInterceptorForExplorer(Explorer explorer)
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
            catch (Exception e)
            {
                log.Error("Error Creating Interceptor for Explorer" + e.Message, e);
                ExceptionDialog dlg = new ExceptionDialog(e);
                dlg.ShowDialog();
            }
            return interceptor;
        }

        void WaitForTasksToComplete()
        {
            log.Info("Waiting for Background Tasks to complete...");
            TasksRunningDialog dlg = new TasksRunningDialog();
            dlg.Show();
            ExecutionUtils.NumberOfRunningTasksChanged += dlg.UpdateNumberOfRunningTasks;
            ExecutionUtils.WaitForRunningTasksToComplete(250);
            ExecutionUtils.NumberOfRunningTasksChanged -= dlg.UpdateNumberOfRunningTasks;
            dlg.Close();
            log.Info("Background Tasks completed.");
        }

        private void PromptForArchivingToComplete()
        {
            string[] remainingEmails = SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive();
            if (remainingEmails != null && remainingEmails.Length>0)
            {
                log.Info(remainingEmails.Length + " Pending Archiving tasks found");
                ArchivingPendingDialog dlg = new ArchivingPendingDialog(this, remainingEmails);
                dlg.ShowDialog();
                dlg.Dispose();
            }
        }

        public void InvalidateUI()
        {
            InvalidateExplorers();
            for (int i = 0; i < mailInterceptorsList.Count; i++)
            {
                if (mailInterceptorsList[i] != null)
                {
                    if (mailInterceptorsList[i] is SolrivikNewMailInterceptor)
                    {
                        ((SolrivikNewMailInterceptor)mailInterceptorsList[i]).Ribbon?.RefreshUI();
                    }
                    if (mailInterceptorsList[i] is SolrivikSentMailInterceptor)
                    {
                        ((SolrivikSentMailInterceptor)mailInterceptorsList[i]).Ribbon?.RefreshUI();
                    }
                }
            }
        }

        public void InvalidateExplorers()
        {

            for (int i = 0; i < explorerInterceptorsList.Count; i++)
            {
                explorerInterceptorsList[i]?.Explorer?.Ribbon?.RefreshUI();
            }
        }

        public void DisableUI()
        {
            SOLRIVIKExplorerRibbon.DisableAll();
            SOLRIVIKNewMailMessageRibbon.DisableAll();
            SOLRIVIKSentMailMessageRibbon.DisableAll();
            InvalidateUI();
        }

        public Application GetApplication()
        {
            if (application?.GetRaw() == null)
            {
                application = new Application(Application);
            }
            return application;
        }

        public bool SetUILanguage(string languageName)
        {
            bool success = false;

            if (!String.IsNullOrWhiteSpace(languageName) && OutlookUtils.IsLanguageSupported(languageName))
            {
                try
                {
                    SetUICulture(new CultureInfo(languageName));
                    log.Info("UI language set to: '" + languageName + "'");
                    success = true;
                }
                catch (Exception e)
                {
                    log.Error("Failed to set the UI language to: '" + languageName + "'", e);

                }
            }
            else
            {
                log.Error("'" + languageName + "' is not a supported UI language of this Add-in!");
            }
            return success;
        }

        public bool SendAndReceive(bool showProgressDialog = false)
        {
            bool success = false;
            try
            {
                Application oApp = GetApplication();
                if (oApp?.GetRaw() != null)
                {
                    NameSpace nameSpace = oApp.Session;
                    if (nameSpace?.GetRaw() != null)
                    {
                        nameSpace.SendAndReceive(showProgressDialog);
                        OutlookUtils.SafelyReleaseObject(nameSpace);
                    }
                    OutlookUtils.SafelyReleaseObject(oApp);
                    success = true;
                }
            }
            catch (Exception e)
            {
                log.Error("Error Running SendAndReceive: " + e.Message,e);
            }
            return success;
        }

        private void CheckNetVersion()
        {
            Version installVersion = RegistryUtils.Get45PlusVersionFromRegistry();
            Version frameworkVersion = ApplicationUtils.GetTargetFrameworkVersion();

            if (installVersion != null && frameworkVersion != null && installVersion < frameworkVersion)
            {
                log.Warn(string.Format(SOLRIVIKStrings.NetVersionWarningDialog_Caption, installVersion.ToString(), frameworkVersion.ToString()));
                NetVersionWarningDialog dlg = new NetVersionWarningDialog(installVersion, frameworkVersion);
                dlg.ShowDialog();
                if (dlg.DoNotShowAgain)
                {
                    ApplicationSettings.Default.DisableNetVersionCheck = true;
                    ApplicationSettings.Default.Save();
                }
                dlg.Dispose();
            }
        }

        private void GetCustomButtonText()
        {
            DefaultButtonTextProvider.InitializeDefaultButtonText();
        }

        private void SetUILanguage()
        {
            if (!String.IsNullOrWhiteSpace(ApplicationSettings.Default.SelectedLanguage) && OutlookUtils.IsLanguageSupported(ApplicationSettings.Default.SelectedLanguage))
            {
                log.Info("Setting UI language to '" + ApplicationSettings.Default.SelectedLanguage + "' based on Application Settings");
                SetUILanguage(ApplicationSettings.Default.SelectedLanguage);
            }
            else
            {
                try
                {
                    log.Info("SelectedLanguage is not set or not supported, getting UI Culture from Office Language");
                    CultureInfo cultureInfo = OutlookUtils.GetOfficeApplicationCultureInfo(GetApplication());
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
                catch (Exception e)
                {
                    log.Error("Failed to set the UI language from Office Language Id", e);
                }
            }

            if (String.IsNullOrWhiteSpace(ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage) || !OutlookUtils.IsLanguageSupported(ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage))
            {
                log.Info("SettingsSelectedDownloadButtonLanguage is not set or not supported, using :" + ApplicationSettings.Default.SelectedLanguage + " from Selected Language");
                ApplicationSettings.Default.SettingsDefaultDownloadButtonLanguage = ApplicationSettings.Default.SelectedLanguage;
                ApplicationSettings.Default.Save();
            }
        }

        private void SetUICulture(CultureInfo cultureInfo)
        {
            if (cultureInfo != null)
            {
                SOLRIVIKStrings.Culture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }
        }

        private void SetPrincipalPolicyToWindowsPrincipal()
        {
            try
            {
                log.Debug("Setting Principal Policy to Windows Principal");
                if (AppDomain.CurrentDomain != null)
                    AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            }
            catch (Exception e)
            {
                log.Error("Error Setting Principal Policy to Windows Principal: " + e.Message, e);
            }
        }

        private void InternalStartup()
        {
            Startup += new System.EventHandler(ThisAddIn_Startup);
            Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// Window eventhandler for when Inspector Window Opens
        /// <para>Inspector Windows open when, Reading or Editing an Email, or when the ViewCode window opens for ABookEntry windows</para>
        /// </summary>
        /// <param name="argInspector"></param>
        [HandleProcessCorruptedStateExceptions]
        void Inspectors_NewInspector(Microsoft.Office.Interop.Outlook.Inspector argInspector)
        {
            Inspector inspector = new Inspector(argInspector, true);
            log.Debug("New Inspector Window Opened: " + inspector.GetHashCode());

            // Create Interceptor for this Inspector
            SolrivikMailInterceptor interceptor = CreateInterceptorForInspector(inspector);

            //
            // The intercepted Inspector or Window is automatically destroyed.
            // An internal mechanism inside Outlook has the last word on the ways the Inspectors are triggered.
            // So when done with the Inspector the Interceptor will be Nulled.
            // Thus we cannot keep reference to the Inspector.
            //

            if (interceptor == null)
            {
                // Couldn't create Interceptor
                OutlookUtils.SafelyReleaseObject(inspector);
            }
            else
            {
                // Update the UI to the state of the new incoming Email
                InvalidateUI();
            }
        }

        /// <summary>
        /// Explorer eventhandler for when a new Explorer Window opens
        /// </summary>
        /// <param name="argExplorer"></param>
        [HandleProcessCorruptedStateExceptions]
        void Explorers_NewExplorer(Microsoft.Office.Interop.Outlook.Explorer argExplorer)
        {
            Explorer explorer = new Explorer(argExplorer, false);
            log.Debug("New Explorer Window Opened: " + argExplorer.GetHashCode());
            // Find / Create Explorer Interceptor
            SolrivikExplorerInterceptor interceptor = FindExplorerInterceptor(explorer);
            if (interceptor == null)
            {
                interceptor = CreateInterceptorForExplorer(explorer);
                // The new interceptor keeps the wrapper and releases it when its explorer closes.
                if (interceptor != null)
                    explorer = null;
            }
            if (interceptor != null)
            {
                InvalidateUI();
            }
            OutlookUtils.SafelyReleaseObject(explorer);
        }


        [HandleProcessCorruptedStateExceptions]
        private void Window_Moved()
        {
            // Keep Notification Window at top-right corner of main Application Window if any
            if (frmNotifications != null)
            {
                frmNotifications.SetAccordingPosition();
            }
        }
        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            interceptorsLock = new object();
            mailInterceptorsList = new List<SolrivikMailInterceptor>();
            explorersLock = new object();
            explorerInterceptorsList = new List<SolrivikExplorerInterceptor>();

            missing = Type.Missing;

            Globals.Factory = factory;
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            InitializeControls();
            InitializeComponents();
            InitializeData();
        }

        /// <summary>
	    /// Raises the Startup event when the managed add-in is initialized.
	    /// </summary>
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        protected override void FinishInitialization()
        {
            InternalStartup();
            OnStartup();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void InitializeData()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void BindToData()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        private void InitializeComponents()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion

    }
}
