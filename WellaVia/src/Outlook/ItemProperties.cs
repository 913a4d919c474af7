/*
 * Wraps an item's property collection and makes it enumerable as WellaVia ItemProperty wrappers,
 * alongside its count and the raw interop object.
 */
#pragma warning disable
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class ItemProperties : ComObject , System.Collections.Generic.IEnumerable<ItemProperty>, System.Collections.IEnumerable
    {
        
        private Microsoft.Office.Interop.Outlook.ItemProperties obj;


        public virtual Microsoft.Office.Interop.Outlook.ItemProperties Raw  { get { return this.obj; } }
        
        public virtual int Count { get { return this.obj.Count; } }

        public ItemProperties() : base("", true)
        {
            this.obj = null;
        }
        
        public ItemProperties(Microsoft.Office.Interop.Outlook.ItemProperties obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// An iterator: the COM collection is walked lazily, only as the caller pulls items. Each
        /// raw property becomes a new ItemProperty with noRelease false, so enumerating twice
        /// yields two sets of wrappers.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<ItemProperty> GetEnumerator()
        {
            foreach (Microsoft.Office.Interop.Outlook.ItemProperty property in obj)
            {
                yield return new ItemProperty(property, false);
            }
        }
        
        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both foreach forms yield the
        /// same kind of wrappers.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
