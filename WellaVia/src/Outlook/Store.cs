/*
 * Wraps an Outlook store, giving its display name and entry points into its folder tree.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Store : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Store obj;

        public virtual Microsoft.Office.Interop.Outlook.Store Raw  { get { return this.obj; } }
        
        public virtual string DisplayName { get { return this.obj.DisplayName; } }
        
        public Store() : base("", true)
        {
            this.obj = null;
        }
        
        public Store(Microsoft.Office.Interop.Outlook.Store obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// Unlike NameSpace.GetDefaultFolder, which returns a MAPIFolder, this returns a Folder
        /// wrapper for this store's own default folder of the requested kind.
        /// </summary>
        public virtual Folder GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders folder)
        {
            return new Folder(this.obj.GetDefaultFolder(folder), false);
        }
        
        /// <summary>
        /// Each call wraps the store's top-level folder anew, with noRelease false.
        /// </summary>
        public virtual Folder GetRootFolder()
        {
            return new Folder(this.obj.GetRootFolder(), false);
        }
    }
}
