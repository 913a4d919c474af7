/*
 * Wraps an Outlook mail item. Text and flag properties pass straight through to the interop
 * object. Every related object (sender, account, recipients, attachments, folders, property sets)
 * is returned as a new wrapper with noRelease false on each read. Subject, HTMLBody, Body and
 * BodyFormat can be written back, InternetCodepage can only be written, and Display, Send, Save,
 * Close and Delete forward directly to Outlook.
 */
#pragma warning disable
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class MailItem : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.MailItem obj;
        public virtual Microsoft.Office.Interop.Outlook.MailItem Raw  { get { return this.obj; } }
        /// <summary>
        /// AttachmentRemove is hooked through ComAwareEventInfo on ItemEvents_10_Event of this very
        /// interop item, so the handler fires only for this message; removal needs the same
        /// delegate instance.
        /// </summary>
        public virtual event Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove
        {
            add { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event),"AttachmentRemove").AddEventHandler(obj,value); }
            remove { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ItemEvents_10_Event),"AttachmentRemove").RemoveEventHandler(obj,value); }
        }
        public virtual string SenderEmailAddress { get { return this.obj.SenderEmailAddress; } }
        public virtual Attachments Attachments { get { return new Attachments(obj.Attachments, false); } }
        public virtual AddressEntry Sender { get { return new AddressEntry(obj.Sender, false); } }
        public virtual Account SendUsingAccount { get { return new Account(obj.SendUsingAccount, false); } }
        public virtual string Subject { get { return this.obj.Subject; } set { this.obj.Subject = value; } }
        public virtual Recipients Recipients { get { return new Recipients(obj.Recipients, false); } }
        public virtual Microsoft.Office.Interop.Outlook.OlBodyFormat BodyFormat { get { return this.obj.BodyFormat; } set { this.obj.BodyFormat = value; } }
        public virtual bool Sent { get { return this.obj.Sent; } }
        public virtual Folder SaveSentMessageFolder { get { return new Folder(obj.SaveSentMessageFolder, false); } }
        /// <summary>
        /// Parent is passed straight to the Folder wrapper without any type test.
        /// </summary>
        public virtual Folder Parent { get { return new Folder(obj.Parent, false); } }
        public virtual string HTMLBody { get { return this.obj.HTMLBody; } set { this.obj.HTMLBody = value; } }
        public virtual string Body { get { return this.obj.Body; } set { this.obj.Body = value; } }
        public virtual Microsoft.Office.Interop.Outlook.OlImportance Importance { get { return this.obj.Importance; } }
        public virtual PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(obj.PropertyAccessor, false); } }
        /// <summary>
        /// Only a setter exists, so the code page can be set through this wrapper but not read
        /// back.
        /// </summary>
        public virtual int InternetCodepage { set { this.obj.InternetCodepage = value; } }
        public virtual string EntryID { get { return this.obj.EntryID; } }
        public virtual System.DateTime ReceivedTime { get { return this.obj.ReceivedTime; } }
        public virtual bool UnRead { get { return this.obj.UnRead; } }
        public virtual ItemProperties ItemProperties { get { return new ItemProperties(obj.ItemProperties, false); } }
        public virtual string SenderName { get { return this.obj.SenderName; } }

        public virtual UserProperties UserProperties { get { return new UserProperties(obj.UserProperties, false); } }

        public MailItem() : base("", true)
        {
            this.obj = null;
        }
        
        /// <summary>
        /// Keeps the interop item for every member, and hands the same item and noRelease flag to
        /// the base.
        /// </summary>
        public MailItem(Microsoft.Office.Interop.Outlook.MailItem obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        public virtual void Display()
        {
            // Missing.Value fills Outlook's optional Modal argument, so the window opens with
            // Outlook's default behaviour.
            obj.Display(Missing.Value );
        }
        
        public virtual void Send()
        {
            obj.Send();
        }
        
        /// <summary>
        /// The OlInspectorClose mode decides whether pending changes are saved, discarded or
        /// prompted for.
        /// </summary>
        public virtual void Close(Microsoft.Office.Interop.Outlook.OlInspectorClose close)
        {
            obj.Close(close);
        }
        
        public virtual void Save()
        {
            obj.Save();
        }
        
        public virtual void Delete()
        {
            obj.Delete();
        }
        
        /// <summary>
        /// Returns the interop object's hash, so two wrappers around the same interop reference
        /// give the same value.
        /// </summary>
        public virtual int GetHashCode()
        {
            return obj.GetHashCode();
        }
    }
}
