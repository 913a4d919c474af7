/*
 * Wraps the collection of stores in the profile, offering its count and indexed access to each
 * store.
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
    public class Stores : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Stores obj;

        
        public virtual int Count { get { return this.obj.Count; } }
        
        /// <summary>
        /// The index is passed to Outlook unchanged, and each read wraps the result in a new Store
        /// with noRelease false.
        /// </summary>
        public virtual Store this[[System.Runtime.InteropServices.In] object Index] { get { return new Store(obj[Index], false); } }
        
        public Stores() : base("", true)
        {
            this.obj = null;
        }
        
        public Stores(Microsoft.Office.Interop.Outlook.Stores obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }

    }
}
