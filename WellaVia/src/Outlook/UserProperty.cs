/*
 * Wraps one custom user property of an item and lets its value be read and written.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class UserProperty : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.UserProperty obj;
        
        public virtual Microsoft.Office.Interop.Outlook.UserProperty Raw  { get { return this.obj; } }
        /// <summary>
        /// The value is read and written as a plain object and passed to Outlook unchanged. No
        /// conversion to the property's declared type happens here.
        /// </summary>
        public virtual object Value { get { return this.obj.Value; } set { this.obj.Value = value; } }
        
        public UserProperty() : base("", true)
        {
            this.obj = null;
        }
        
        public UserProperty(Microsoft.Office.Interop.Outlook.UserProperty obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
