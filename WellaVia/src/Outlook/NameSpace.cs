/*
 * Wraps the Outlook MAPI namespace, giving access to accounts, stores, default folders,
 * send/receive, and lookup of items by entry ID.
 */
#pragma warning disable
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class NameSpace : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.NameSpace obj;

        public virtual Accounts Accounts { get { return new Accounts(obj.Accounts, false); } }
        public virtual Stores Stores { get { return new Stores(obj.Stores, false); } }

        /// <summary>
        /// This constructor does not assign obj, so obj stays at its default of null.
        /// </summary>
        public NameSpace() : base("", true)
        {
        }
        
        public NameSpace(Microsoft.Office.Interop.Outlook.NameSpace obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        public virtual MAPIFolder GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders folder)
        {
            return new MAPIFolder(obj.GetDefaultFolder(folder), false);
        }
        
        public virtual void SendAndReceive(bool showProgressDialog)
        {
            obj.SendAndReceive(showProgressDialog);
        }
        
        /// <summary>
        /// Missing.Value fills the optional store ID, so the lookup uses the entry ID alone. The
        /// item is returned raw, without wrapping or a type check.
        /// </summary>
        public virtual object GetItemFromID(string entryIdItem)
        {
            return obj.GetItemFromID(entryIdItem, Missing.Value );
        }
        

        /// <summary>
        /// The as cast yields null when the item found is not a mail item. In that case the method
        /// still returns a MailItem wrapper, and that wrapper holds null.
        /// </summary>
        public virtual MailItem GetMailItemFromID(string entryIdItem)
        {
            return new MailItem(
                obj.GetItemFromID(entryIdItem, Missing.Value) as Microsoft.Office.Interop.Outlook.MailItem, 
                false
            );
        }
    }
}
