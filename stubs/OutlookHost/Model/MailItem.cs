// Part of the stand-in Outlook: mail items with their recipients, file-backed attachments and MAPI properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using OL = Microsoft.Office.Interop.Outlook;

namespace OutlookHost.Model
{
    public class MailItem : OL.MailItem
    {
        static readonly DateTime NoDate = new DateTime(4501, 1, 1);
        readonly OutlookApplication app;
        string subject = "", html = HtmlText.Wrap(""), body = "";
        OL.OlBodyFormat format = OL.OlBodyFormat.olFormatHTML;
        bool received, deleted;
        Account account;
        Folder sentFolder;
        OL.ItemEvents_10_OpenEventHandler open;
        OL.ItemEvents_10_CloseEventHandler close;
        OL.ItemEvents_10_SendEventHandler send;
        OL.ItemEvents_10_ReplyEventHandler reply;
        OL.ItemEvents_10_ReplyAllEventHandler replyAll;
        OL.ItemEvents_10_ForwardEventHandler forward;
        OL.ItemEvents_10_AttachmentRemoveEventHandler attachmentRemove;

        internal MailItem(OutlookApplication app, Folder parent)
        {
            this.app = app;
            Parent = parent;
            Recipients = new Recipients(this);
            Attachments = new Attachments(this);
            PropertyAccessor = new PropertyAccessor(ReadProperty, null, Changed);
        }

        /// <summary>The folder the item is in, or (not yet saved) will be saved into.</summary>
        public Folder Parent { get; private set; }
        public string EntryID { get; private set; } = "";
        public string Subject { get => subject; set { subject = value ?? ""; Changed(); } }
        public string HTMLBody { get => html; set { html = value ?? ""; body = HtmlText.ToText(html); format = OL.OlBodyFormat.olFormatHTML; Changed(); } }
        public string Body { get => body; set { body = value ?? ""; html = HtmlText.Wrap(body); Changed(); } }
        public OL.OlBodyFormat BodyFormat
        {
            get => format;
            set { if (value == OL.OlBodyFormat.olFormatPlain) html = HtmlText.Wrap(body); format = value; Changed(); }
        }
        public OL.OlImportance Importance { get; set; } = OL.OlImportance.olImportanceNormal;
        public int InternetCodepage { get; set; } = 65001;
        public bool Sent { get; private set; }
        public DateTime ReceivedTime { get; private set; } = NoDate;
        public bool UnRead { get; set; }
        public bool Saved { get; private set; } = true;
        public string SenderEmailAddress { get; private set; } = "";
        public string SenderName { get; private set; } = "";
        public OL.AddressEntry Sender => SenderEmailAddress.Length == 0 ? null : new AddressEntry(SenderName, SenderEmailAddress);
        public Account SendUsingAccount
        {
            get => account ?? app.Session.Accounts.List.FirstOrDefault(a => a.Store == Parent.Store) ?? app.Session.DefaultAccount;
            set { account = value; Changed(); }
        }
        public Folder SaveSentMessageFolder { get => sentFolder ?? SendUsingAccount.Store.SentItems; set => sentFolder = value; }
        public Recipients Recipients { get; }
        public Attachments Attachments { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public OL.UserProperties UserProperties { get; } = new UserProperties();
        public OL.ItemProperties ItemProperties => new ItemProperties(this);

        object OL._MailItem.Parent => Parent;
        OL.Account OL._MailItem.SendUsingAccount => SendUsingAccount;
        OL.MAPIFolder OL._MailItem.SaveSentMessageFolder => SaveSentMessageFolder;
        OL.Recipients OL._MailItem.Recipients => Recipients;
        OL.Attachments OL._MailItem.Attachments => Attachments;
        OL.PropertyAccessor OL._MailItem.PropertyAccessor => PropertyAccessor;

        /// <summary>
        /// The Modal argument is ignored in this stub, and the call only opens an inspector for the
        /// item; in Outlook, passing true shows the inspector modally.
        /// </summary>
        public void Display(object Modal = null) => app.OpenInspector(this);

        public void Save()
        {
            if (deleted) throw HostUtil.Err("The item has been moved or deleted.");
            if (EntryID.Length == 0) EntryID = app.Register(this);
            if (!Parent.Items.List.Contains(this)) Parent.Items.Add(this);
            Saved = true;
        }

        public void Delete()
        {
            deleted = true;
            foreach (var i in app.Inspectors.List.Where(i => i.Item == this).ToList()) i.Remove();
            Parent.Items.List.Remove(this);
            app.ById.Remove(EntryID);
        }

        public MailItem Move(Folder destination)
        {
            Parent.Items.List.Remove(this);
            Parent = destination;
            if (EntryID.Length == 0) EntryID = app.Register(this);
            destination.Items.Add(this);
            return this;
        }

        /// <summary>Raises Send (Cancel honoured), then files the item in Sent Items and delivers copies to own accounts.</summary>
        public void Send()
        {
            if (Sent) throw HostUtil.Err("This item has already been sent.");
            if (Recipients.Count == 0) throw HostUtil.Err("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            if (!Recipients.ResolveAll()) throw HostUtil.Err("Outlook does not recognize one or more names.");
            bool cancel = false;
            send?.Invoke(ref cancel);
            if (!cancel) app.Transport(this, SendUsingAccount);
        }

        public void Close(OL.OlInspectorClose SaveMode)
        {
            var inspector = app.Inspectors.List.FirstOrDefault(i => i.Item == this);
            if (inspector != null) app.CloseInspector(inspector, SaveMode); else CloseItem(SaveMode);
        }

        public MailItem Reply() => Respond("RE: ", 1);
        public MailItem ReplyAll() => Respond("RE: ", 2);
        public MailItem Forward() => Respond("FW: ", 0);

        MailItem Respond(string prefix, int kind)
        {
            var from = app.Session.Accounts.List.FirstOrDefault(a => a.Store == Parent.Store) ?? app.Session.DefaultAccount;
            var r = app.CreateMail(from);
            r.Subject = prefix + subject;
            r.HTMLBody = "<html><body><br><hr>" + HtmlText.Escape("From: " + SenderName + " <" + SenderEmailAddress + ">\r\nSent: "
                + ReceivedTime.ToString("f") + "\r\nSubject: " + subject) + "<br><br>" + HtmlText.Inner(html) + "</body></html>";
            bool Own(string a) => string.Equals(a, from.SmtpAddress, StringComparison.OrdinalIgnoreCase) || string.Equals(a, SenderEmailAddress, StringComparison.OrdinalIgnoreCase);
            if (kind > 0 && SenderEmailAddress.Length > 0) r.Recipients.Add(SenderEmailAddress);
            if (kind == 2) foreach (var x in Recipients.List.Where(x => !Own(x.Address))) r.Recipients.Add(x.Text, x.Type);
            if (kind == 0) foreach (var a in Attachments.List) r.Attachments.AddFile(a.PathName, a.Type, a.DisplayName, a.PropertyAccessor.Values);
            bool cancel = false;
            if (kind == 0) forward?.Invoke(r, ref cancel);
            else if (kind == 1) reply?.Invoke(r, ref cancel);
            else replyAll?.Invoke(r, ref cancel);
            return cancel ? null : r;
        }

        internal void Changed() => Saved = false;

        internal bool RaiseOpen()
        {
            bool cancel = false;
            open?.Invoke(ref cancel);
            return !cancel;
        }

        internal bool CloseItem(OL.OlInspectorClose mode)
        {
            bool cancel = false;
            close?.Invoke(ref cancel);
            if (cancel) return false;
            bool? save = mode == OL.OlInspectorClose.olSave;
            if (mode == OL.OlInspectorClose.olPromptForSave && !Saved) save = app.SavePrompt == null ? true : app.SavePrompt(this);
            if (save == null) return false;
            if (save.Value) Save();
            return true;
        }

        internal void RaiseAttachmentRemove(Attachment a) => attachmentRemove?.Invoke(a);

        internal void MarkSent(Account from)
        {
            SenderEmailAddress = from.SmtpAddress;
            SenderName = from.DisplayName;
            Sent = true;
            UnRead = false;
            ReceivedTime = DateTime.Now;
            Move(SaveSentMessageFolder);
            Saved = true;
        }

        // The received copy: body, subject, recipients, attachments and all properties (X- headers among them).
        internal MailItem CopyTo(Folder inbox)
        {
            var c = new MailItem(app, inbox)
            {
                subject = subject, html = html, body = body, format = format, Importance = Importance, InternetCodepage = InternetCodepage,
                SenderEmailAddress = SenderEmailAddress, SenderName = SenderName, Sent = true, UnRead = true, ReceivedTime = ReceivedTime, received = true
            };
            foreach (var r in Recipients.List) c.Recipients.Add(r.Text, r.Type).Resolve();
            foreach (var a in Attachments.List) c.Attachments.AddFile(a.PathName, a.Type, a.DisplayName, a.PropertyAccessor.Values);
            foreach (var p in PropertyAccessor.Values) c.PropertyAccessor.Values[p.Key] = p.Value;
            c.EntryID = app.Register(c);
            c.Saved = true;
            return c;
        }

        // PR_TRANSPORT_MESSAGE_HEADERS exists on received mail only.
        object ReadProperty(string name) => received && HostUtil.IsTag(name, "007D001")
            ? string.Concat(PropertyAccessor.Values.Where(p => p.Key.StartsWith(HostUtil.HeaderPrefix, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Key.Substring(HostUtil.HeaderPrefix.Length) + ": " + p.Value + "\r\n"))
            : null;

        event OL.ItemEvents_10_OpenEventHandler OL.ItemEvents_10_Event.Open { add => open += value; remove => open -= value; }
        event OL.ItemEvents_10_CloseEventHandler OL.ItemEvents_10_Event.Close { add => close += value; remove => close -= value; }
        event OL.ItemEvents_10_SendEventHandler OL.ItemEvents_10_Event.Send { add => send += value; remove => send -= value; }
        event OL.ItemEvents_10_ReplyEventHandler OL.ItemEvents_10_Event.Reply { add => reply += value; remove => reply -= value; }
        event OL.ItemEvents_10_ReplyAllEventHandler OL.ItemEvents_10_Event.ReplyAll { add => replyAll += value; remove => replyAll -= value; }
        event OL.ItemEvents_10_ForwardEventHandler OL.ItemEvents_10_Event.Forward { add => forward += value; remove => forward -= value; }
        event OL.ItemEvents_10_AttachmentRemoveEventHandler OL.ItemEvents_10_Event.AttachmentRemove { add => attachmentRemove += value; remove => attachmentRemove -= value; }
    }

    public class Recipients : OL.Recipients
    {
        readonly MailItem item;
        internal readonly List<Recipient> List = new List<Recipient>();
        internal Recipients(MailItem item) => this.item = item;

        public int Count => List.Count;
        public OL.Recipient this[object Index] => HostUtil.At(List, Index, r => r.Name);

        /// <summary>Type: 1 To, 2 Cc, 3 Bcc (OlMailRecipientType).</summary>
        public Recipient Add(string Name, int type = 1)
        {
            var r = new Recipient(Name, type);
            List.Add(r);
            item.Changed();
            return r;
        }

        public void Remove(int Index)
        {
            List.Remove((Recipient)this[Index]);
            item.Changed();
        }

        public bool ResolveAll()
        {
            bool all = true;
            foreach (var r in List) all &= r.Resolve();
            return all;
        }

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class Recipient : OL.Recipient
    {
        static readonly Regex Named = new Regex(@"^""?([^""<]*?)""?\s*<([^<>\s]+)>$");

        internal Recipient(string text, int type)
        {
            Text = (text ?? "").Trim();
            Type = type;
            var m = Named.Match(Text);
            Address = m.Success ? m.Groups[2].Value : Text;
            Name = m.Success && m.Groups[1].Value.Trim().Length > 0 ? m.Groups[1].Value.Trim() : Text;
            AddressEntry = new AddressEntry(Name, Address);
        }

        public string Text { get; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        public string Name { get; }
        public string Address { get; }
        public OL.AddressEntry AddressEntry { get; set; }
        public OL.PropertyAccessor PropertyAccessor => new PropertyAccessor(n => HostUtil.IsTag(n, "39FE001") ? Address : null);
        /// <summary>A recipient resolves when it is an e-mail address.</summary>
        public bool Resolve() => Resolved = Regex.IsMatch(Address, @"^[^@\s<>""]+@[^@\s<>""]+$");
    }

    public class AddressEntry : OL.AddressEntry
    {
        internal AddressEntry(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Address { get; set; }
        public string Name { get; set; }
        public string Type { get; set; } = "SMTP";
        public OL.AddressEntries Members => null;
        public OL.OlAddressEntryUserType AddressEntryUserType => OL.OlAddressEntryUserType.olSmtpAddressEntry;
        public OL.ExchangeUser GetExchangeUser() => null;
        public OL.PropertyAccessor PropertyAccessor => new PropertyAccessor(n => HostUtil.IsTag(n, "39FE001") ? Address : null);
    }

    public class Attachments : OL.Attachments
    {
        readonly MailItem item;
        internal readonly List<Attachment> List = new List<Attachment>();
        string folder;
        int added;
        internal Attachments(MailItem item) => this.item = item;

        public int Count => List.Count;
        public OL.Attachment this[object Index] => HostUtil.At(List, Index, a => a.DisplayName);

        /// <summary>Copies the file into the item's own temporary folder. Missing or null arguments take the defaults.</summary>
        public OL.Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Position is ignored in this stub; in Outlook it places the attachment within a Rich
            // Text body.
            if (!(Source is string path) || !File.Exists(path)) throw HostUtil.Err("Cannot find this file. Verify the path and file name are correct.");
            return AddFile(path, HostUtil.Given(Type) ? (OL.OlAttachmentType)Convert.ToInt32(Type) : OL.OlAttachmentType.olByValue,
                HostUtil.Given(DisplayName) ? DisplayName.ToString() : null, null);
        }

        internal Attachment AddFile(string path, OL.OlAttachmentType type, string displayName, IDictionary<string, object> properties)
        {
            folder = folder ?? Path.Combine(Path.GetTempPath(), "OutlookHost", Guid.NewGuid().ToString("N"));
            string target = Path.Combine(folder, (++added).ToString(), Path.GetFileName(path));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(path, target);
            var a = new Attachment(this, target, type, displayName ?? Path.GetFileName(path));
            foreach (var p in properties ?? new Dictionary<string, object>()) a.PropertyAccessor.Values[p.Key] = p.Value;
            List.Add(a);
            item.Changed();
            return a;
        }

        public void Remove(int Index)
        {
            var a = (Attachment)this[Index];
            List.Remove(a);
            item.Changed();
            item.RaiseAttachmentRemove(a);
        }

        internal int IndexOf(Attachment a) => List.IndexOf(a) + 1;
        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class Attachment : OL.Attachment
    {
        readonly Attachments owner;

        internal Attachment(Attachments owner, string path, OL.OlAttachmentType type, string displayName)
        {
            this.owner = owner;
            PathName = path;
            Type = type;
            DisplayName = displayName;
            PropertyAccessor = new PropertyAccessor(Read, Write);
            PropertyAccessor.Values[HostUtil.ProptagPrefix + "37140003"] = 0; // PR_ATTACH_FLAGS
        }

        public string DisplayName { get; set; }
        public string FileName => Path.GetFileName(PathName);
        public int Index => owner.IndexOf(this);
        public string PathName { get; }
        public OL.OlAttachmentType Type { get; }
        public int Size => (int)new FileInfo(PathName).Length;
        public PropertyAccessor PropertyAccessor { get; }
        OL.PropertyAccessor OL.Attachment.PropertyAccessor => PropertyAccessor;
        public void SaveAsFile(string Path) => File.Copy(PathName, Path, true);

        // PR_ATTACH_DATA_BIN is the file itself; PR_ATTACH_METHOD is ATTACH_BY_VALUE; PR_ATTACH_LONG_FILENAME.
        object Read(string name) => HostUtil.IsTag(name, "37010102") ? File.ReadAllBytes(PathName)
            : HostUtil.IsTag(name, "37050003") ? 1
            : HostUtil.IsTag(name, "3707001") ? FileName : (object)null;

        bool Write(string name, object value)
        {
            if (!HostUtil.IsTag(name, "37010102")) return false;
            File.WriteAllBytes(PathName, (byte[])value);
            return true;
        }
    }

    public class PropertyAccessor : OL.PropertyAccessor
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Func<string, object> read;
        readonly Func<string, object, bool> write;
        readonly Action changed;

        internal PropertyAccessor(Func<string, object> read = null, Func<string, object, bool> write = null, Action changed = null)
        {
            this.read = read;
            this.write = write;
            this.changed = changed;
        }

        /// <summary>A property that is not there throws COMException (MAPI_E_NOT_FOUND), as in Outlook.</summary>
        public object GetProperty(string SchemaName)
        {
            string name = Key(SchemaName);
            var value = read?.Invoke(name);
            if (value != null || Values.TryGetValue(name, out value)) return value;
            throw HostUtil.Err("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
        }

        public void SetProperty(string SchemaName, object Value)
        {
            string name = Key(SchemaName);
            if (write == null || !write(name, Value)) Values[name] = Value;
            changed?.Invoke();
        }

        public object GetProperties(object SchemaNames) => ((IEnumerable)SchemaNames).Cast<object>().Select(n =>
        {
            try { return GetProperty((string)n); }
            catch (COMException e) { return e.ErrorCode; }
        }).ToArray();

        // Internet headers may carry a type suffix ("/0x0000001F"); both spellings name the same header.
        static string Key(string name) => name.StartsWith(HostUtil.HeaderPrefix, StringComparison.OrdinalIgnoreCase)
            && Regex.IsMatch(name, "/0x0000001[EF]$", RegexOptions.IgnoreCase) ? name.Substring(0, name.Length - 11) : name;
    }

    /// <summary>
    /// This stub has no members, so an item keeps no user properties; in Outlook this collection
    /// lets code add, find and remove custom properties on the item.
    /// </summary>
    public class UserProperties : OL.UserProperties { }

    public class ItemProperties : OL.ItemProperties
    {
        readonly List<ItemProperty> list;

        /// <summary>
        /// Only these ten properties are listed, and their values are read once, when the
        /// collection is built, so later changes to the item do not show; Outlook's collection
        /// covers all of the item's properties, custom ones among them.
        /// </summary>
        internal ItemProperties(MailItem m) => list = new List<ItemProperty>
        {
            new ItemProperty("Subject", m.Subject), new ItemProperty("Body", m.Body), new ItemProperty("HTMLBody", m.HTMLBody),
            new ItemProperty("SenderName", m.SenderName), new ItemProperty("SenderEmailAddress", m.SenderEmailAddress),
            new ItemProperty("EntryID", m.EntryID), new ItemProperty("ReceivedTime", m.ReceivedTime), new ItemProperty("Importance", m.Importance),
            new ItemProperty("Sent", m.Sent), new ItemProperty("UnRead", m.UnRead)
        };

        public int Count => list.Count;
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class ItemProperty : OL.ItemProperty
    {
        internal ItemProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}
