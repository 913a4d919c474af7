/*
 * Wraps a message's recipient collection, offering its count, indexed access, resolution of all
 * entries, and enumeration as Recipient wrappers.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Recipients : ComObject , System.Collections.Generic.IEnumerable<Recipient>, System.Collections.IEnumerable
    {
        
        private Microsoft.Office.Interop.Outlook.Recipients obj;

        
        public virtual Microsoft.Office.Interop.Outlook.Recipients Raw  { get { return this.obj; } }
        
        public virtual int Count { get { return this.obj.Count; } }
        
        /// <summary>
        /// Index is passed to the interop collection unchanged, and Outlook collections start at 1,
        /// so this[1] is the first recipient. Each read builds a new wrapper.
        /// </summary>
        public virtual Recipient this[[System.Runtime.InteropServices.In] object Index] { get { return new Recipient(obj[Index], false); } }

        public Recipients() : base("", true)
        {
            this.obj = null;
        }
        
        public Recipients(Microsoft.Office.Interop.Outlook.Recipients obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// Returns true only when Outlook resolves every recipient in the collection.
        /// </summary>
        public virtual bool ResolveAll()
        {
            return obj.ResolveAll();
        }
        
        /// <summary>
        /// Iterated lazily: each raw recipient from the COM collection becomes a new Recipient with
        /// noRelease false only when the caller moves to it.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<Recipient> GetEnumerator()
        {
            foreach (Microsoft.Office.Interop.Outlook.Recipient recipient in obj)
            {
                yield return new Recipient(recipient, false);
            }
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
