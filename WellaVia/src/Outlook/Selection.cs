/*
 * Wraps an Outlook selection, exposing its count and its entries as untyped Object wrappers.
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
    public class Selection : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Selection obj;

        
        public virtual int Count { get { return this.obj.Count; } }
        
        /// <summary>
        /// Entries are wrapped in the untyped Object class, since a selection can hold any kind of
        /// item. The index goes to Outlook unchanged and starts at 1.
        /// </summary>
        public virtual Object this[[System.Runtime.InteropServices.In] object Index] { get { return new Object(obj[Index], false); } }
        
        public Selection() : base("", true)
        {
            this.obj = null;
        }
        
        public Selection(Microsoft.Office.Interop.Outlook.Selection obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
