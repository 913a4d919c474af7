/*
 * Keeps one SolrivikMailReceivedHandler per Outlook store in a static dictionary shared by every
 * method, keyed by the StoreID of an account's Inbox. EnsureMailReceiversForAllAccounts walks the
 * session's accounts and hands each one to CreateSolrivikMailReceiverForAccount, which adds a
 * handler only when that StoreID has none yet. ProcessReceivedEmailsQueued forwards to every
 * registered handler. DisposeSolrivikMailReceivers disposes all handlers and empties the
 * dictionary, after which a new ensure pass builds fresh ones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NLog;
using WellaVia.Outlook;
using FenteVik.Logging;
using FenteVik.Utils;

namespace FenteVik.EventHandlers
{
  public static class SolrivikMailReceivedFactory
  {
    private static readonly Logger log = NLogFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Keyed by StoreID, so when two accounts' Inboxes live in the same store, the second account
    /// takes the already-created branch and only one handler exists.
    /// </summary>
    private static Dictionary<string, SolrivikMailReceivedHandler> solrivikMailReceivedHandlers = new Dictionary<string, SolrivikMailReceivedHandler>();

    public static void CreateSolrivikMailReceiverForAccount(Account account)
    {
      if (account?.GetRaw() == null)
      {
        log.Debug("Account is NULL. SolrivikMailReceivedHandler cannot be created.");
        return;
      }

      var inbox = OutlookUtils.GetFolderForAccount(account, Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox);
      // A blank StoreID cannot serve as a dictionary key, so such an Inbox is treated like a
      // missing one and only logged.
      if (inbox?.GetRaw() != null && !string.IsNullOrWhiteSpace(inbox.StoreID))
      {
        if (!solrivikMailReceivedHandlers.ContainsKey(inbox.StoreID))
        {
          solrivikMailReceivedHandlers.Add(inbox.StoreID, new SolrivikMailReceivedHandler(
              inbox
              )
          );
        }
        else
        {
          log.Debug("SolrivikMailReceivedHandler has already been created for this Inbox.");
        }
      }
      else
      {
        log.Error("inbox is null!");
      }
      // The inbox wrapper is released whether or not a handler was added.
      OutlookUtils.SafelyReleaseObject(inbox);
    }

    /// <summary>
    /// Ensures an <see cref="SolrivikMailReceivedHandler"/> exists for every account's Inbox.
    /// Safe to call repeatedly; existing handlers are left untouched, so no Inbox
    /// ItemAdd subscription is ever registered twice.
    /// </summary>
    public static void EnsureMailReceiversForAllAccounts()
    {
      var application = Globals.ThisAddIn?.GetApplication();
      if (application?.GetRaw() == null)
      {
        log.Debug("Application is null. Mail receivers cannot be ensured.");
        return;
      }

      NameSpace session = null;
      Accounts accounts = null;

      try
      {
        session = application.Session;
        accounts = session?.Accounts;
        if (accounts?.GetRaw() == null)
        {
          log.Debug("Accounts is null. Mail receivers cannot be ensured.");
          return;
        }

        int count = accounts.Count;
        // Outlook collections are indexed from 1, so the loop runs from 1 through Count. A failure
        // on one account is logged and the loop moves on to the next.
        for (int i = 1; i <= count; i++)
        {
          Account account = null;
          try
          {
            account = accounts[i] as Account;
            CreateSolrivikMailReceiverForAccount(account);
          }
          catch (Exception ex)
          {
            log.Error($"Error ensuring mail receiver for account {i}: {ex.Message}", ex);
          }
          finally
          {
            OutlookUtils.SafelyReleaseObject(account);
          }
        }
      }
      catch (Exception ex)
      {
        log.Error($"Error ensuring mail receivers for all accounts: {ex.Message}", ex);
      }
      finally
      {
        OutlookUtils.SafelyReleaseObject(accounts);
        OutlookUtils.SafelyReleaseObject(session);
      }
    }

    public static void ProcessReceivedEmailsQueued()
    {
      if (solrivikMailReceivedHandlers != null)
      {
        foreach (var solrivikMailReceivedHandler in solrivikMailReceivedHandlers.Values)
        {
          solrivikMailReceivedHandler.ProcessReceivedEmailsQueued();
        }
      }
    }

    public static void DisposeSolrivikMailReceivers()
    {
      if (solrivikMailReceivedHandlers != null)
      {
        foreach (var solrivikMailReceivedHandler in solrivikMailReceivedHandlers.Values)
        {
          solrivikMailReceivedHandler.Dispose();
        }
        // Clearing after disposal lets a later ensure pass create new handlers instead of finding
        // disposed ones under the same keys.
        solrivikMailReceivedHandlers.Clear();
      }
    }
  }
}
