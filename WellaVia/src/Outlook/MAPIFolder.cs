/*
 * Wraps an Outlook MAPI folder, offering its items as an Items wrapper and exposing its raw
 * interop object.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class MAPIFolder : ComObject
    {
        
        /// <summary>
        /// obj is protected rather than private, so subclasses read the same folder reference.
        /// </summary>
        protected Microsoft.Office.Interop.Outlook.MAPIFolder obj;

        /// <summary>
        /// Each read asks the folder for its items again and builds a new Items wrapper with
        /// noRelease false, so two reads give two distinct wrappers.
        /// </summary>
        public virtual Items Items { get { return new Items(obj.Items, false); } }


        public virtual Microsoft.Office.Interop.Outlook.MAPIFolder Raw  { get { return this.obj; } }
        
        public MAPIFolder() : base("", true)
        {
            this.obj = null;
        }
        
        public MAPIFolder(Microsoft.Office.Interop.Outlook.MAPIFolder obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
