/*
 * Keeps one shared notification list for the add-in behind a single lock, and reports additions,
 * removals and an emptied list through events. Readers get copies filtered by priority or type, or
 * all entries newest first; each access waits at most 3000 ms for the lock and logs if it cannot
 * get it. A check, on a background task or synchronously, reads the session user and, depending on
 * settings and the user's TFA flag, asks the server for pending mail releases or TFA recipients.
 * It adds a notification from the reply unless one of that type is listed; when neither branch
 * runs, it sends an API information request instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using QuadaRio.Models.DataTypes;
using FenteVik.Helper;
using FenteVik.Interfaces;
using FenteVik.Models;
using FenteVik.Forms;
using System.Threading;
using NLog;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace FenteVik.Controllers
{
    /// <summary>
    /// A single shared controller, reached through Instance, that owns the notification list; every
    /// method that touches the list goes through notificationsLockObject, and the check methods
    /// fill it from server replies.
    /// </summary>
    public class NotificationsController : SessionController
    {
        /// <summary>
        /// Raised by AddNotification after the entry has been put in the list and the lock
        /// released; sender is the controller.
        /// </summary>
        public delegate void NotificationAddedHandler(object sender, SolrivikNotification notification);

        /// <summary>
        /// Raised by RemoveNotification for a non-null notification, after the lock is released.
        /// </summary>
        public delegate void NotificationRemovedHandler(object sender, SolrivikNotification notification);

        /// <summary>
        /// Raised by Clear only when the list is empty after its removals.
        /// </summary>
        public delegate void NotificationsClearedHandler(object sender);

        /// <summary>
        /// Raised by ShowNotifications with the priority the caller passed; the controller itself
        /// does not filter by it.
        /// </summary>
        public delegate void ShowNotificationHandler(object sender, SolrivikNotification.Priority priority);

        /// <summary>
        /// Created on first read of Instance and then reused for every later read.
        /// </summary>
        private static NotificationsController instance;

        /// <summary>
        /// Kept newest first by AddNotification; readers only ever receive copies of this list.
        /// </summary>
        private readonly List<SolrivikNotification> notifications = new List<SolrivikNotification>();

        /// <summary>
        /// Guards every read and write of notifications; all callers wait at most 3000 ms for it.
        /// </summary>
        private readonly object notificationsLockObject = new object();

        public NotificationsController()
        {
            // GetCurrentMethod inside the constructor yields the constructor, so DeclaringType is
            // NotificationsController and log entries are named after this class.
            logger = Logging.NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public static NotificationsController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationsController();
                }

                return instance;
            }
        }

        public event ShowNotificationHandler     ShowNotification;
        public event NotificationAddedHandler    NotificationAdded;
        public event NotificationRemovedHandler  NotificationRemoved;
        public event NotificationsClearedHandler NotificationsCleared;

        /// <summary>
        /// Returns entries whose priority compares greater than or equal to minimumPriority,
        /// keeping list order, which AddNotification keeps newest first.
        /// </summary>
        public List<SolrivikNotification> GetNotifications(SolrivikNotification.Priority minimumPriority)
        {
            var ret = new List<SolrivikNotification>();
            // lockTaken tells the finally block whether Exit is needed; calling Monitor.Exit
            // without holding the lock would throw SynchronizationLockException.
            var lockTaken = false;
            try
            {
                // Acquire the lock with a timeout of 3000 ms
                Monitor.TryEnter(notificationsLockObject, TimeSpan.FromMilliseconds(3000), ref lockTaken);

                if (lockTaken)
                {
                    // FindAll builds a new list, so the caller can iterate it after the lock is
                    // released while other threads change the original.
                    ret = notifications.FindAll(a => a.priority >= minimumPriority);
                }
                else
                {
                    // On timeout ret stays the empty list, so callers see no notifications rather
                    // than an exception.
                    logger.Error("Unable to Get Notifications by Priority. Notification List was locked for over 3 seconds!");
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(notificationsLockObject);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns a copy of every entry, newest first; the result is empty if the lock could not
        /// be taken within 3000 ms.
        /// </summary>
        public List<SolrivikNotification> GetNotifications()
        {
            var ret = new List<SolrivikNotification>();
            var lockTaken = false;
            try
            {
                // Acquire the lock with a timeout of 3000 ms
                Monitor.TryEnter(notificationsLockObject, TimeSpan.FromMilliseconds(3000), ref lockTaken);

                if (lockTaken)
                {
                    ret = notifications.ToList();
                    // Sorts the copy with a null-aware comparer: null entries come first, then a
                    // later Time before an earlier one, so Times 5 and 9 come out as 9, 5.
                    ret.Sort(delegate (SolrivikNotification x, SolrivikNotification y) {
                        if (x == null && y == null) return 0;
                        else if (x == null) return -1;
                        else if (y == null) return 1;
                        else {
                            // Comparing y against x, not x against y, is what makes the order
                            // descending.
                            return y.Time.CompareTo(x.Time);
                        }
                    });
                }
                else
                {
                    logger.Error("Unable to Get All Notifications. Notification List was locked for over 3 seconds!");
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(notificationsLockObject);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns entries of exactly the given type; Exists and
        /// RefreshPendingTfaEntriesNotification build on this.
        /// </summary>
        public List<SolrivikNotification> GetNotifications(SolrivikNotification.NotificationType type)
        {
            var ret = new List<SolrivikNotification>();
            var lockTaken = false;
            try
            {
                // Acquire the lock with a timeout of 3000 ms
                Monitor.TryEnter(notificationsLockObject, TimeSpan.FromMilliseconds(3000), ref lockTaken);

                if (lockTaken)
                {
                    ret = notifications.FindAll(a => a.Type == type);
                }
                else
                {
                    logger.Error("Unable to Get Notifications by Type. Notification List was locked for over 3 seconds!");
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(notificationsLockObject);
                }
            }

            return ret;
        }

        /// <summary>
        /// Starts the check on a new task and returns at once; the task is not awaited, so
        /// exceptions thrown inside it do not reach this caller.
        /// </summary>
        public void CheckForNotifications(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount)
        {
            var task = new Task(() => {
                CheckForNotificationsSync(thisAddIn, userAccount);
            });
            task.Start();
        }

        public void CheckForNotificationsSync(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount)
        {
            // Records thread id, apartment state and thread pool flag so the log shows where each
            // check ran.
            logger.Debug("Checking for new Notifications on thread id=" + Thread.CurrentThread.ManagedThreadId.ToString() +
                        " apartment=" + Thread.CurrentThread.GetApartmentState().ToString() +
                        " isThreadPool=" + Thread.CurrentThread.IsThreadPoolThread.ToString() +
                        " loginFormPresent=" + (AddAccountForm.Instance != null).ToString());

            var serverCheckRan = false;
            if (thisAddIn.GetNotificationsForm() != null)
            {
                // The theme colour from settings is applied only when the add-in currently has a
                // notifications form.
                thisAddIn.GetNotificationsForm().MainColour = ApplicationSettings.Default.CsscolorThemeColorHex;
            }
            // Read once here; used by the SecuPass check and the TFA flag below, and may be null.
            var user = GetSessionUser(thisAddIn, userAccount);

            if (ApplicationSettings.Default.SecuPassEnabled)
            {
                CheckForSecuPassNotification(thisAddIn, user);
                // Unlike the SecuPass check, which uses the user read above, this one queries the
                // server itself for userAccount.
                CheckForPendingEncryptedMailReleaseNotification(thisAddIn, userAccount);
                // serverCheckRan is set when the branch is entered, whether or not the request it
                // started later succeeds.
                serverCheckRan = true;
            }

            if (user != null && user.TfaRequiredForNewUsers)
            {
                CheckForPendingTfaRecipientsNotification(thisAddIn, userAccount);
                serverCheckRan = true;
            }

            if (!serverCheckRan)
            {
                // Reached only when neither branch above was entered, so a request is still issued
                // for a logged-in account on such checks.
                KeepAlive(userAccount);
            }

            logger.Debug("Notifications check complete");
        }

        /// <summary>
        /// Raises ShowNotification if anyone subscribed, then asks the add-in to invalidate its
        /// explorers; with a null thisAddIn only the event is raised.
        /// </summary>
        public void ShowNotifications(ISolleVoAddIn thisAddIn, SolrivikNotification.Priority priority)
        {
            if (ShowNotification != null)
            {
                ShowNotification(this, priority);
            }

            if (thisAddIn != null)
            {
                thisAddIn.InvalidateExplorers();
            }
        }

        /// <summary>
        /// Adds the entry and re-sorts the whole list, which keeps both filtered reads newest
        /// first. If the lock times out the entry is not added and only a debug message is logged.
        /// </summary>
        public void AddNotification(ISolleVoAddIn thisAddIn, SolrivikNotification notification)
        {
            var lockTaken = false;

            try
            {
                // Acquire the lock with a timeout of 3000 ms
                Monitor.TryEnter(notificationsLockObject, TimeSpan.FromMilliseconds(3000), ref lockTaken);

                if (lockTaken)
                {
                    notifications.Add(notification);
                    // The reversed comparison gives descending Time: adding Time 7 to a list
                    // holding 9 and 5 yields 9, 7, 5.
                    notifications.Sort(delegate (SolrivikNotification x, SolrivikNotification y) {
                        return y.Time.CompareTo(x.Time);
                    });
                }
                else
                {
                    logger.Debug("Unable to Add notification. Notification List was locked for over 3 seconds!");
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(notificationsLockObject);
                }
            }

            // Raise Notification Added Event
            if (NotificationAdded != null)
            {
                // The event is raised after the lock is released, so handlers that call
                // GetNotifications take the lock on their own.
                NotificationAdded(this, notification);
            }

            if (thisAddIn != null)
            {
                thisAddIn.InvalidateExplorers();
            }
        }

        /// <summary>
        /// A null notification is ignored entirely: no lock, no event, no invalidation. List.Remove
        /// drops only the first entry equal to the argument.
        /// </summary>
        public void RemoveNotification(ISolleVoAddIn thisAddIn, SolrivikNotification notification)
        {
            var lockTaken = false;

            if (notification != null)
            {
                try
                {
                    // Acquire the lock with a timeout of 3000 ms
                    Monitor.TryEnter(notificationsLockObject, TimeSpan.FromMilliseconds(3000), ref lockTaken);

                    if (lockTaken)
                    {
                        notifications.Remove(notification);
                    }
                    else
                    {
                        logger.Debug("Unable to Remove notification. Notification List was locked for over 3 seconds!");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(notificationsLockObject);
                    }
                }

                // Raise Notification Removed Event
                if (NotificationRemoved != null)
                {
                    NotificationRemoved(this, notification);
                }

                if (thisAddIn != null)
                {
                    thisAddIn.InvalidateExplorers();
                }
            }
        }

        /// <summary>
        /// Check if a notification already exists
        /// </summary>
        /// <param name="type">notification type</param>
        /// <returns>result</returns>
        public bool Exists(SolrivikNotification.NotificationType type)
        {
            // Scans a copy from GetNotifications(), so it returns false both when no entry has the
            // type and when the lock times out.
            foreach (var n in GetNotifications())
            {
                if (n.Type == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every non-download notification; download notifications are removed only when
        /// includeDownloads is true and they belong to userAccount, after DownloadController
        /// cancels that account's downloads.
        /// </summary>
        public void Clear(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount, bool includeDownloads = true)
        {
            if (includeDownloads)
            {
                // Cancel all Downloads
                DownloadController.Instance.CancelAllDownloads(userAccount);
            }

            // Create List of notifications to remove
            var list = new List<SolrivikNotification>();
            // Candidates are collected from a copy first and removed afterwards, because
            // RemoveNotification takes the lock and changes the list; each removal raises
            // NotificationRemoved.
            foreach (var n in GetNotifications())
            {
                // Notifications other than downloads are always removed
                if (n.Type != SolrivikNotification.NotificationType.Download)
                {
                    list.Add(n);
                    continue;
                }

                // Only files of current user are managed
                if (includeDownloads)
                {
                    // Download notifications are expected to be SolrivikDownloadNotification
                    // instances; any other object with this type would make the cast throw.
                    var downloadNotification = (SolrivikDownloadNotification)n;
                    // With includeDownloads false this branch is skipped, so every download
                    // notification stays; with it true, downloads of other accounts stay listed.
                    if (downloadNotification.SolrivikUserAccount.Equals(userAccount))
                    {
                        list.Add(n);
                    }
                }
            }

            // Remove notifications from list
            foreach (var n in list)
            {
                RemoveNotification(thisAddIn, n);
            }

            // The event fires only when nothing is left, e.g. one download of another account
            // still listed gives Count 1 and no event.
            if (GetNotifications().Count == 0 && NotificationsCleared != null)
            {
                NotificationsCleared(this);
            }
        }

        /// <summary>
        /// Replaces the PendingTfaEntries notification: existing ones are removed first, because
        /// CheckForPendingTfaRecipientsNotification adds nothing while one of that type is listed.
        /// Nothing happens for a null or logged-out account.
        /// </summary>
        public void RefreshPendingTfaEntriesNotification(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount)
        {
            if (userAccount != null && userAccount.IsLoggedIn)
            {
                var user = GetSessionUser(thisAddIn, userAccount);
                var notifications = GetNotifications(SolrivikNotification.NotificationType.PendingTfaEntries);
                if (notifications != null)
                {
                    foreach (var n in notifications)
                    {
                        RemoveNotification(thisAddIn, n);
                    }
                }
                // When the user no longer requires TFA for new users, the old entries stay removed
                // and no new request is sent.
                if (user != null && user.TfaRequiredForNewUsers)
                {
                    CheckForPendingTfaRecipientsNotification(thisAddIn, userAccount);
                }
            }
        }

        /// <summary>
        /// Sends GetApiInformation and only logs the outcome and its duration; the returned data is
        /// not stored.
        /// </summary>
        private void KeepAlive(SolrivikUserAccount userAccount)
        {
            if (userAccount != null && userAccount.IsLoggedIn)
            {
                // The stopwatch is captured by both callbacks, which stop it when the request
                // finishes either way.
                var sw = Stopwatch.StartNew();
                logger.Debug("KeepAlive GetApiInformation issued on thread id=" + Thread.CurrentThread.ManagedThreadId.ToString());
                // The try block catches exceptions thrown while starting the request; failures
                // reported through the returned chain reach the Catch delegate instead.
                try
                {
                    userAccount.CurrentClientContextSession.GetApiInformation()
                    .Then(delegate (SolrivikApiInformation apiInformationReturned)
                    {
                        sw.Stop();
                        if (apiInformationReturned != null)
                        {
                            logger.Debug("KeepAlive GetApiInformation returned in " + sw.ElapsedMilliseconds + "ms, Server Version:" + apiInformationReturned.Version);
                        }
                        else
                        {
                            logger.Error("KeepAlive GetApiInformation returned no data after " + sw.ElapsedMilliseconds + "ms.");
                        }
                    })
                    .Catch(delegate (Exception requestException)
                    {
                        sw.Stop();
                        logger.Error("KeepAlive GetApiInformation failed after " + sw.ElapsedMilliseconds + "ms: " + requestException.Message, requestException);
                    });
                }
                catch (Exception e)
                {
                    logger.Error("Error getting API Data to keep session alive: " + e.Message, e);
                }
            }
        }

        private void CheckForSecuPassNotification(ISolleVoAddIn thisAddIn, SolrivikUser user)
        {
            // Adds a SecuPassMissing notification when the user has no SecuPassGenerationSalt and
            // none of that type is listed yet; no server request is made here.
            if (user != null && user.SecuPassGenerationSalt == null && !Exists(SolrivikNotification.NotificationType.SecuPassMissing))
            {
                // Notify
                var notification = new SolrivikNotification(SolrivikNotification.NotificationType.SecuPassMissing, ApplicationSettings.Default.NotificationSecuPassMissingPriority);
                AddNotification(thisAddIn, notification);
            }
        }

        private void CheckForPendingEncryptedMailReleaseNotification(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount)
        {
            if (userAccount != null && userAccount.IsLoggedIn)
            {
                try
                {
                    // Asks for the session user's pending access descriptors; a reply with at
                    // least one descriptor leads to a PendingMailsToRelease notification unless
                    // one is already listed.
                    userAccount.CurrentClientContextSession.GetSessionUsersPendingAccessDescriptors()
                    .Then(delegate (SolrivikAccessDescriptorListData pendingAccessDescriptorsList)
                    {
                        // Runs when the reply arrives, so Exists reflects the list at that moment,
                        // not when the request was sent.
                        if (pendingAccessDescriptorsList != null)
                        {
                            if (   pendingAccessDescriptorsList.AccessDescriptors != null
                                && pendingAccessDescriptorsList.AccessDescriptors.Length > 0
                                && !Exists(SolrivikNotification.NotificationType.PendingMailsToRelease))
                            {
                                // Notify
                                var notification = new SolrivikNotification(SolrivikNotification.NotificationType.PendingMailsToRelease,
                                    ApplicationSettings.Default.NotificationPendingMailsToReleasePriority);
                                AddNotification(thisAddIn, notification);
                            }
                        }

                        return;
                    })
                    .Catch(delegate (Exception requestException)
                    {
                        logger.Error("Error getting Pending Access Descriptors " + requestException.Message, requestException);
                    });
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Pending Encrypted Access Descriptors " + e.Message, e);
                }
            }
        }

        public void CheckForPendingTfaRecipientsNotification(ISolleVoAddIn thisAddIn, SolrivikUserAccount userAccount)
        {
            if (userAccount != null && userAccount.IsLoggedIn)
            {
                try
                {
                    // Same pattern as the pending mail check, but the notification created here
                    // carries the returned Users array.
                    userAccount.CurrentClientContextSession.GetSessionUsersTfaRecipients()
                    .Then(delegate (SolrivikUserListData pendingTfaRecipientsList)
                    {
                        if (pendingTfaRecipientsList != null)
                        {
                            if (pendingTfaRecipientsList.Users != null
                                && pendingTfaRecipientsList.Users.Length > 0
                                && !Exists(SolrivikNotification.NotificationType.PendingTfaEntries))
                            {
                                // Notify
                                var notification = new SolrivikTfaEntriesNotification(pendingTfaRecipientsList.Users,
                                    ApplicationSettings.Default.NotificationPendingTfaEntriesPriority);
                                // AddNotification raises NotificationAdded and invalidates
                                // explorers on whichever thread runs this callback.
                                AddNotification(thisAddIn, notification);
                            }
                        }

                        return;
                    })
                    .Catch(delegate (Exception requestException)
                    {
                        logger.Error("Error getting Pending TFA Recipients " + requestException.Message, requestException);
                    });
                }
                catch (Exception e)
                {
                    logger.Error("Error getting Pending TFA Recipients " + e.Message, e);
                }
            }
        }
    }
}
