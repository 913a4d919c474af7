/*
 * Wraps an item's collection of custom user properties. Only the raw interop object is exposed
 * beyond the base wrapper.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class UserProperties : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.UserProperties obj;

        
        public virtual Microsoft.Office.Interop.Outlook.UserProperties Raw  { get { return this.obj; } }
        
        /// <summary>
        /// Parameterless construction leaves obj null, so Raw then returns null.
        /// </summary>
        public UserProperties() : base("", true)
        {
            this.obj = null;
        }
        
        public UserProperties(Microsoft.Office.Interop.Outlook.UserProperties obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
