// Part of the stand-in Outlook: the Application, its window collections, the accounts setup and the mail transport.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Core = Microsoft.Office.Core;
using OL = Microsoft.Office.Interop.Outlook;

namespace OutlookHost.Model
{
    public class OutlookApplication : OL.Application
    {
        internal readonly List<object> Windows = new List<object>(); // open explorers and inspectors; the last is active
        internal readonly Dictionary<string, MailItem> ById = new Dictionary<string, MailItem>();
        OL.ApplicationEvents_11_StartupEventHandler startup;
        OL.ApplicationEvents_11_QuitEventHandler quit;

        public OutlookApplication(IEnumerable<(string Address, string DisplayName)> accounts)
        {
            Session = new NameSpace(this, accounts);
            LanguageSettings = new LanguageSettings(this);
        }

        /// <summary>Reads `--account address[=Display Name]` (repeatable) and `--accounts file` (lines "address Display Name").</summary>
        public static OutlookApplication FromArgs(string[] args)
        {
            var accounts = new List<(string, string)>();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--account") accounts.Add(ParseAccount(args[++i]));
                else if (args[i] == "--accounts")
                    accounts.AddRange(File.ReadAllLines(args[++i]).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#').Select(ParseAccount));
            }
            if (accounts.Count == 0) accounts.Add(("you@example.test", "You"));
            return new OutlookApplication(accounts);
        }

        static (string, string) ParseAccount(string spec)
        {
            int k = spec.IndexOfAny(new[] { '=', ' ', '\t' });
            return k < 0 ? (spec, spec) : (spec.Substring(0, k), spec.Substring(k + 1).Trim());
        }

        public NameSpace Session { get; }
        public Explorers Explorers { get; } = new Explorers();
        public Inspectors Inspectors { get; } = new Inspectors();
        /// <summary>
        /// A fixed version string, whereas Outlook reports the version of the build that is
        /// installed.
        /// </summary>
        public string Version => "16.0.0.0";
        public int LanguageID { get; set; } = 1033;
        public Core.LanguageSettings LanguageSettings { get; }
        /// <summary>Asked when an item with unsaved changes closes with olPromptForSave: true saves, false discards, null cancels. Unset: save.</summary>
        public Func<MailItem, bool?> SavePrompt { get; set; }

        public Explorer ActiveExplorer() => Windows.OfType<Explorer>().LastOrDefault();
        public Inspector ActiveInspector() => Windows.OfType<Inspector>().LastOrDefault();
        public object ActiveWindow() => Windows.LastOrDefault();
        /// <summary>
        /// Outlook also creates appointments, contacts, tasks, notes and the other item types here;
        /// this stub throws for every type but olMailItem.
        /// </summary>
        public object CreateItem(OL.OlItemType ItemType) =>
            ItemType == OL.OlItemType.olMailItem ? CreateMail() : throw HostUtil.Err("Only mail items can be created.");
        public MailItem CreateMail(Account account = null) => new MailItem(this, (account ?? Session.DefaultAccount).Store.Drafts);
        public NameSpace GetNamespace(string Type) =>
            string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase) ? Session : throw HostUtil.Err("Unknown namespace " + Type);

        /// <summary>
        /// Makes a mail item whose subject is the file name and which carries the file as an
        /// attachment, whereas Outlook stores the file itself in the folder as a document item.
        /// </summary>
        public object CopyFile(string FilePath, string DestFolderPath)
        {
            var folder = Session.FindFolder(DestFolderPath) ?? throw HostUtil.Err("Cannot find the folder " + DestFolderPath);
            var item = new MailItem(this, folder) { Subject = Path.GetFileName(FilePath) };
            item.Attachments.Add(FilePath);
            item.Save();
            return item;
        }

        OL.Explorers OL._Application.Explorers => Explorers;
        OL.Inspectors OL._Application.Inspectors => Inspectors;
        OL.NameSpace OL._Application.Session => Session;
        OL.Explorer OL._Application.ActiveExplorer() => ActiveExplorer();
        OL.Inspector OL._Application.ActiveInspector() => ActiveInspector();
        OL.NameSpace OL._Application.GetNamespace(string Type) => GetNamespace(Type);
        event OL.ApplicationEvents_11_StartupEventHandler OL.ApplicationEvents_11_Event.Startup { add => startup += value; remove => startup -= value; }
        event OL.ApplicationEvents_11_QuitEventHandler OL.ApplicationEvents_11_Event.Quit { add => quit += value; remove => quit -= value; }

        // Host-facing window handling.
        public void RaiseStartup() => startup?.Invoke();

        /// <summary>Closes the inspectors (with a save prompt) and explorers, then raises Quit. False if an inspector stayed open.</summary>
        public bool Quit()
        {
            foreach (var i in Inspectors.List.ToList()) if (!CloseInspector(i)) return false;
            foreach (var e in Explorers.List.ToList()) e.Close();
            quit?.Invoke();
            return true;
        }

        public Explorer OpenExplorer(Folder folder = null)
        {
            var explorer = new Explorer(this, folder ?? Session.DefaultAccount.Store.Inbox);
            Explorers.List.Add(explorer);
            Activate(explorer);
            Explorers.OnNew(explorer);
            return explorer;
        }

        /// <summary>Shows the item in an inspector (the open one if there is one): NewInspector, then the item's Open; null if Open was cancelled.</summary>
        public Inspector OpenInspector(MailItem item)
        {
            var inspector = Inspectors.List.FirstOrDefault(i => i.Item == item);
            if (inspector != null) { Activate(inspector); return inspector; }
            inspector = new Inspector(this, item);
            Inspectors.List.Add(inspector);
            Activate(inspector);
            Inspectors.OnNew(inspector);
            if (item.RaiseOpen()) return inspector;
            inspector.Remove();
            return null;
        }

        /// <summary>Raises the item's Close (Cancel honoured), saves as the mode says, then closes the window. False if cancelled.</summary>
        public bool CloseInspector(Inspector inspector, OL.OlInspectorClose mode = OL.OlInspectorClose.olPromptForSave)
        {
            if (!Inspectors.List.Contains(inspector)) return true;
            if (!inspector.Item.CloseItem(mode)) return false;
            inspector.Remove();
            return true;
        }

        public void Activate(object window)
        {
            Windows.Remove(window);
            Windows.Add(window);
        }

        /// <summary>
        /// Each call makes a new random ID that is kept only in ById for the life of this process,
        /// whereas Outlook's EntryIDs come from the store and stay valid across sessions.
        /// </summary>
        internal string Register(MailItem item)
        {
            string id = "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            ById[id] = item;
            return id;
        }

        // Transport: the item goes to Sent Items; a copy goes to the Inbox of each own account among the recipients.
        internal void Transport(MailItem item, Account from)
        {
            foreach (var i in Inspectors.List.Where(i => i.Item == item).ToList()) i.Remove();
            foreach (var e in Explorers.List.Where(e => e.InlineResponseItem == item).ToList()) e.EndInlineResponse();
            item.MarkSent(from);
            // Addresses that match none of the accounts receive nothing, whereas a real send hands
            // the message to the mail server for every recipient.
            var copies = item.Recipients.List
                .Select(r => Session.Accounts.List.FirstOrDefault(a => string.Equals(a.SmtpAddress, r.Address, StringComparison.OrdinalIgnoreCase)))
                .Where(a => a != null).Distinct().Select(a => item.CopyTo(a.Store.Inbox)).ToList();
            void Deliver() { foreach (var c in copies) c.Parent.Items.Add(c); }
            var context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => Deliver(), null); else Deliver();
        }
    }

    public class Explorers : OL.Explorers
    {
        internal readonly List<Explorer> List = new List<Explorer>();
        public IReadOnlyList<Explorer> All => List;
        public int Count => List.Count;
        public event OL.ExplorersEvents_NewExplorerEventHandler NewExplorer;
        internal void OnNew(Explorer e) => NewExplorer?.Invoke(e);
    }

    public class Inspectors : OL.Inspectors
    {
        internal readonly List<Inspector> List = new List<Inspector>();
        public IReadOnlyList<Inspector> All => List;
        public int Count => List.Count;
        public event OL.InspectorsEvents_NewInspectorEventHandler NewInspector;
        internal void OnNew(Inspector i) => NewInspector?.Invoke(i);
    }

    public class LanguageSettings : Core.LanguageSettings
    {
        readonly OutlookApplication app;
        internal LanguageSettings(OutlookApplication app) => this.app = app;
        public int get_LanguageID(Core.MsoAppLanguageID Id) => app.LanguageID;
    }

    static class HostUtil
    {
        internal static COMException Err(string message, int hr = unchecked((int)0x80004005)) => new COMException(message, hr);
        internal const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/0x";
        internal const string HeaderPrefix = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        internal static bool Given(object o) => o != null && !(o is Missing);
        internal static bool IsTag(string name, string tag) => name.StartsWith(ProptagPrefix + tag, StringComparison.OrdinalIgnoreCase);

        /// <summary>Outlook collection indexing: 1-based number or name.</summary>
        internal static T At<T>(IReadOnlyList<T> list, object index, Func<T, string> name)
        {
            if (index is string s)
            {
                foreach (var x in list) if (string.Equals(name(x), s, StringComparison.OrdinalIgnoreCase)) return x;
            }
            else if (index is IConvertible c)
            {
                int i = c.ToInt32(null);
                if (i >= 1 && i <= list.Count) return list[i - 1];
            }
            throw Err("Array index out of bounds.", unchecked((int)0x8002000B));
        }
    }
}
