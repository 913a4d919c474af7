/*
 * Wraps an Outlook inspector window, exposing its caption, Word editor, mail-editor test and close
 * action. CurrentMailItem reads the current item once and wraps it only when it is a mail item.
 * Any other item has its COM reference released before the property returns null.
 */
#pragma warning disable
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;

namespace WellaVia.Outlook
{
    public class Inspector : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Inspector obj;

        public virtual Microsoft.Office.Interop.Outlook.Inspector Raw  { get { return this.obj; } }
        
        public virtual MailItem CurrentMailItem
        {
            get
            {
                // CurrentItem is read once into a local so that the type test, the wrap and the
                // release all act on the same reference.
                var currentItem = obj.CurrentItem;
                if (currentItem is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    return new MailItem(currentItem as Microsoft.Office.Interop.Outlook.MailItem, false);
                }
                // A non-mail item is not handed to any wrapper, so its runtime callable wrapper is
                // released here; a null item needs no release.
                if (currentItem != null && Marshal.IsComObject(currentItem))
                {
                    Marshal.ReleaseComObject(currentItem);
                }

                return null;
            }
        }

        public virtual string Caption { get { return this.obj.Caption; } }

        /// <summary>
        /// The Word editor is wrapped as a WellaVia Word document with noRelease false, and a new
        /// wrapper is built on each read.
        /// </summary>
        public virtual WellaVia.Word.Document WordEditor { get { return new WellaVia.Word.Document(obj.WordEditor, false); } }


        public Inspector() : base("", true)
        {
            this.obj = null;
        }
        
        public Inspector(Microsoft.Office.Interop.Outlook.Inspector obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        public virtual bool IsWordMail()
        {
            return obj.IsWordMail();
        }
        
        public virtual void Close(Microsoft.Office.Interop.Outlook.OlInspectorClose mode)
        {
            obj.Close(mode);
        }
    }
}
