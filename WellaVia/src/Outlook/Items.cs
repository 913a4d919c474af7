/*
 * Wraps an Outlook item collection, exposing its count, indexed access, in-place sorting and the
 * ItemAdd event.
 */
#pragma warning disable
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Items : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Items obj;

        
        public virtual int Count { get { return this.obj.Count; } }
        
        /// <summary>
        /// Unlike the Recipients and Stores indexers, this one returns the raw COM item without
        /// wrapping it, so the caller receives an untyped interop object and casts it to the item
        /// type it expects.
        /// </summary>
        public virtual object this[[System.Runtime.InteropServices.In] object Index] { get { return this.obj[Index]; } }
        
        /// <summary>
        /// Sort reorders this Items instance by the named property; passing true for descending
        /// puts the largest values first.
        /// </summary>
        public virtual void Sort(string property, bool descending)
        {
            obj.Sort(property, descending );
        }
        
        public virtual event Microsoft.Office.Interop.Outlook.ItemsEvents_ItemAddEventHandler ItemAdd
        {
            // ItemAdd is attached through ComAwareEventInfo on ItemsEvents_Event. The handler is
            // bound to this particular interop Items object, not to the folder it came from.
            add { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ItemsEvents_Event),"ItemAdd").AddEventHandler(obj,value); }
            remove { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ItemsEvents_Event),"ItemAdd").RemoveEventHandler(obj,value); }
        }
        
        public Items() : base("", true)
        {
            this.obj = null;
        }
        
        public Items(Microsoft.Office.Interop.Outlook.Items obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
