/*
 * Wraps a COM object of unknown type, such as an entry of a Selection, so it goes through the same
 * ComObject base as the typed wrappers.
 */
#pragma warning disable
using System;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Object : ComObject
    {
        
        private object obj;

        public Object() : base("", true)
        {
            this.obj = null;
        }
        
        public Object(object obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
