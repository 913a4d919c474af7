/*
 * Wraps a single Outlook item property and exposes its value, untyped, as read from the interop
 * object.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class ItemProperty : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.ItemProperty obj;


        public virtual Microsoft.Office.Interop.Outlook.ItemProperty Raw  { get { return this.obj; } }
        
        public virtual object Value { get { return this.obj.Value; } }
        
        /// <summary>
        /// Parameterless construction leaves obj null, so reading Value then throws
        /// NullReferenceException.
        /// </summary>
        public ItemProperty() : base("", true)
        {
            this.obj = null;
        }
        
        public ItemProperty(Microsoft.Office.Interop.Outlook.ItemProperty obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
