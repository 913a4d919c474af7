// Part of the stand-in Outlook: the MAPI namespace with its accounts, stores, folders and item collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OL = Microsoft.Office.Interop.Outlook;

namespace OutlookHost.Model
{
    public class NameSpace : OL.NameSpace
    {
        readonly OutlookApplication app;

        internal NameSpace(OutlookApplication app, IEnumerable<(string Address, string DisplayName)> accounts)
        {
            this.app = app;
            foreach (var (address, name) in accounts)
            {
                var store = new Store(app, address);
                Stores.List.Add(store);
                Accounts.List.Add(new Account(address, name, store));
            }
            if (Accounts.Count == 0) throw new ArgumentException("At least one account is needed.");
        }

        public Accounts Accounts { get; } = new Accounts();
        public Stores Stores { get; } = new Stores();
        public Account DefaultAccount => Accounts.List[0];
        OL.Accounts OL.NameSpace.Accounts => Accounts;
        OL.Stores OL.NameSpace.Stores => Stores;

        public OL.MAPIFolder GetDefaultFolder(OL.OlDefaultFolders FolderType) => DefaultAccount.Store.GetDefaultFolder(FolderType);

        // Send delivers at once and nothing is ever queued in the Outbox, so there is nothing left to send or receive.
        public void SendAndReceive(bool showProgressDialog) { }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            string store = EntryIDStore as string;
            if (!string.IsNullOrEmpty(EntryIDItem) && app.ById.TryGetValue(EntryIDItem, out var item)
                && (string.IsNullOrEmpty(store) || item.Parent.Store.StoreID == store)) return item;
            throw HostUtil.Err("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }

        internal Folder FindFolder(string path) => Stores.List.SelectMany(s => s.Root.Tree())
            .FirstOrDefault(f => string.Equals(f.FolderPath, path, StringComparison.OrdinalIgnoreCase));
    }

    public class Accounts : OL.Accounts
    {
        internal readonly List<Account> List = new List<Account>();
        public int Count => List.Count;
        public Account this[int index] => List[index - 1];
        OL.Account OL.Accounts.this[object Index] => HostUtil.At(List, Index, a => a.DisplayName);
    }

    public class Account : OL.Account
    {
        internal Account(string address, string displayName, Store store)
        {
            SmtpAddress = address;
            DisplayName = displayName;
            Store = store;
        }

        public string DisplayName { get; }
        public string SmtpAddress { get; }
        /// <summary>
        /// Every account reports IMAP here, whereas Outlook gives each account its real type, such
        /// as Exchange or POP3.
        /// </summary>
        public OL.OlAccountType AccountType => OL.OlAccountType.olImap;
        public string UserName => SmtpAddress;
        public string ExchangeMailboxServerName => "";
        public string ExchangeMailboxServerVersion => "";
        public Store Store { get; }
        OL.Store OL.Account.DeliveryStore => Store;
    }

    public class Stores : OL.Stores
    {
        internal readonly List<Store> List = new List<Store>();
        public int Count => List.Count;
        public Store this[int index] => List[index - 1];
        OL.Store OL.Stores.this[object Index] => HostUtil.At(List, Index, s => s.DisplayName);
    }

    public class Store : OL.Store
    {
        internal Store(OutlookApplication app, string address)
        {
            DisplayName = address;
            StoreID = "0000000038A1BB10" + BitConverter.ToString(Encoding.UTF8.GetBytes(address.ToLowerInvariant())).Replace("-", "");
            Root = new Folder(app, this, null, address);
            Inbox = Root.Folders.Create("Inbox");
            SentItems = Root.Folders.Create("Sent Items");
            Outbox = Root.Folders.Create("Outbox");
            Drafts = Root.Folders.Create("Drafts");
        }

        public string DisplayName { get; }
        public string StoreID { get; }
        public Folder Root { get; }
        public Folder Inbox { get; }
        public Folder SentItems { get; }
        public Folder Outbox { get; }
        public Folder Drafts { get; }

        /// <summary>
        /// Only Outbox, Sent Items, Inbox and Drafts exist in this stub, and any other default
        /// folder throws. Outlook also provides Calendar, Contacts, Deleted Items, Tasks and the
        /// others.
        /// </summary>
        public OL.MAPIFolder GetDefaultFolder(OL.OlDefaultFolders FolderType)
        {
            switch ((int)FolderType)
            {
                case 4: return Outbox;
                case 5: return SentItems;
                case 6: return Inbox;
                case 16: return Drafts;
            }
            throw HostUtil.Err("The default folder " + FolderType + " is not available in this store.");
        }

        public OL.MAPIFolder GetRootFolder() => Root;
    }

    public class Folder : OL.Folder
    {
        internal Folder(OutlookApplication app, Store store, Folder parent, string name)
        {
            App = app;
            Store = store;
            Name = name;
            FolderPath = parent == null ? @"\\" + name : parent.FolderPath + @"\" + name;
            EntryID = "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            Folders = new Folders(this);
        }

        internal OutlookApplication App { get; }
        public Store Store { get; }
        public string Name { get; }
        public string EntryID { get; }
        public string StoreID => Store.StoreID;
        public string FolderPath { get; }
        /// <summary>
        /// Always mail here, whereas an Outlook folder reports the item type it was created for,
        /// such as appointments or contacts.
        /// </summary>
        public OL.OlItemType DefaultItemType => OL.OlItemType.olMailItem;
        public Folders Folders { get; }
        public Items Items { get; } = new Items();
        OL.Folders OL.MAPIFolder.Folders => Folders;
        OL.Items OL.MAPIFolder.Items => Items;

        internal IEnumerable<Folder> Tree() => new[] { this }.Concat(Folders.List.SelectMany(f => f.Tree()));
    }

    public class Folders : OL.Folders
    {
        readonly Folder owner;
        internal readonly List<Folder> List = new List<Folder>();
        internal Folders(Folder owner) => this.owner = owner;

        public int Count => List.Count;
        public Folder this[int index] => List[index - 1];
        OL.MAPIFolder OL._Folders.this[object Index] => HostUtil.At(List, Index, f => f.Name);
        /// <summary>
        /// The Type argument is ignored, so every new folder holds mail. Outlook uses Type to make
        /// calendar, contact or task folders.
        /// </summary>
        public OL.MAPIFolder Add(string Name, object Type = null) => Create(Name);

        internal Folder Create(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || List.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw HostUtil.Err("Cannot create the folder " + name + ".");
            var folder = new Folder(owner.App, owner.Store, owner, name);
            List.Add(folder);
            return folder;
        }
    }

    public class Items : OL.Items
    {
        internal readonly List<MailItem> List = new List<MailItem>();
        Func<MailItem, object> key;
        bool descending;

        public int Count => List.Count;
        /// <summary>The items in the current sort order (insertion order until Sort is called).</summary>
        public IReadOnlyList<MailItem> View => (key == null ? List : descending ? List.OrderByDescending(key) : (IEnumerable<MailItem>)List.OrderBy(key)).ToList();
        public object this[object Index] => HostUtil.At(View, Index, m => m.Subject);

        /// <summary>
        /// Only these four properties can be sorted on here, and any other property throws. Outlook
        /// accepts most item properties in Sort.
        /// </summary>
        public void Sort(string Property, object Descending = null)
        {
            switch (Property?.Trim('[', ']', ' ').ToLowerInvariant())
            {
                case "receivedtime": key = m => m.ReceivedTime; break;
                case "subject": key = m => m.Subject; break;
                case "sendername": key = m => m.SenderName; break;
                case "senderemailaddress": key = m => m.SenderEmailAddress; break;
                default: throw HostUtil.Err("The property \"" + Property + "\" in the sort is not known.");
            }
            descending = HostUtil.Given(Descending) && Convert.ToBoolean(Descending);
        }

        public event OL.ItemsEvents_ItemAddEventHandler ItemAdd;

        internal void Add(MailItem item)
        {
            List.Add(item);
            ItemAdd?.Invoke(item);
        }
    }
}
