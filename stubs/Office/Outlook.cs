// Stand-in for the Office interop assemblies: the Outlook types and members that WellaVia and FenteVik use.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Each enum has only some of the members of Outlook's own, which also has, for example,
    /// olAppointmentItem (1) in OlItemType, olByReference (4) in OlAttachmentType and
    /// olFormatRichText (3) in OlBodyFormat.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }
    public enum OlDefaultFolders { olFolderOutbox = 4, olFolderInbox = 6 }
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olEas = 4, olOtherAccount = 5 }
    public enum OlAttachmentType { olByValue = 1, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olOutlookDistributionListAddressEntry = 11, olSmtpAddressEntry = 30 }

    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ReplyAllEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface _Application
    {
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        string Version { get; }
        NameSpace Session { get; }
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object ActiveWindow();
        dynamic CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
        object CopyFile(string FilePath, string DestFolderPath);
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_StartupEventHandler Startup;
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public interface Application : _Application, ApplicationEvents_11_Event { }

    public interface _Explorers { int Count { get; } }
    public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }
    public interface Explorers : _Explorers, ExplorersEvents_Event { }

    public interface _Explorer
    {
        Selection Selection { get; }
        void Activate();
        void Close();
    }

    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    public interface _Inspectors { int Count { get; } }
    public interface InspectorsEvents_Event { event InspectorsEvents_NewInspectorEventHandler NewInspector; }
    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    public interface _MailItem
    {
        string SenderEmailAddress { get; }
        Attachments Attachments { get; }
        AddressEntry Sender { get; }
        /// <summary>
        /// SendUsingAccount, Importance and UnRead have only getters here, whereas Outlook's
        /// MailItem also lets code set each of them.
        /// </summary>
        Account SendUsingAccount { get; }
        string Subject { get; set; }
        Recipients Recipients { get; }
        OlBodyFormat BodyFormat { get; set; }
        bool Sent { get; }
        MAPIFolder SaveSentMessageFolder { get; }
        dynamic Parent { get; }
        string HTMLBody { get; set; }
        string Body { get; set; }
        OlImportance Importance { get; }
        PropertyAccessor PropertyAccessor { get; }
        int InternetCodepage { get; set; }
        string EntryID { get; }
        DateTime ReceivedTime { get; }
        bool UnRead { get; }
        ItemProperties ItemProperties { get; }
        string SenderName { get; }
        UserProperties UserProperties { get; }
        void Display([Optional] object Modal);
        void Send();
        void Close(OlInspectorClose SaveMode);
        void Save();
        void Delete();
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_ReplyEventHandler Reply;
        event ItemEvents_10_ReplyAllEventHandler ReplyAll;
        event ItemEvents_10_ForwardEventHandler Forward;
        event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
    }

    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface _Items
    {
        int Count { get; }
        object this[object Index] { get; }
        void Sort(string Property, [Optional] object Descending);
    }

    public interface ItemsEvents_Event { event ItemsEvents_ItemAddEventHandler ItemAdd; }
    public interface Items : _Items, ItemsEvents_Event { }

    public interface Folder : MAPIFolder { }

    public interface _Folders
    {
        int Count { get; }
        MAPIFolder this[object Index] { get; }
        MAPIFolder Add(string Name, [Optional] object Type);
    }

    public interface Folders : _Folders { }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        Stores Stores { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        void SendAndReceive(bool showProgressDialog);
        object GetItemFromID(string EntryIDItem, [Optional] object EntryIDStore);
    }

    public interface Account
    {
        string DisplayName { get; }
        string SmtpAddress { get; }
        OlAccountType AccountType { get; }
        string UserName { get; }
        string ExchangeMailboxServerName { get; }
        string ExchangeMailboxServerVersion { get; }
        Store DeliveryStore { get; }
    }

    public interface Accounts
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    public interface Store
    {
        string DisplayName { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        MAPIFolder GetRootFolder();
    }

    public interface Stores
    {
        int Count { get; }
        Store this[object Index] { get; }
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        object GetProperties(object SchemaNames);
    }

    public interface ExchangeUser { string PrimarySmtpAddress { get; } }
    /// <summary>
    /// Declares no members, unlike Outlook's UserProperties, which offers Add, Find and Item among
    /// others.
    /// </summary>
    public interface UserProperties { }
    public interface UserProperty { object Value { get; set; } }
    public interface ItemProperties : IEnumerable { int Count { get; } }
    public interface ItemProperty { object Value { get; } }
}
