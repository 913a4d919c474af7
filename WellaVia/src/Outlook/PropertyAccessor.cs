/*
 * Wraps an Outlook property accessor, forwarding reads and writes of properties named by schema
 * strings to the interop object.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class PropertyAccessor : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.PropertyAccessor obj;

        public virtual Microsoft.Office.Interop.Outlook.PropertyAccessor Raw  { get { return this.obj; } }
        
        public PropertyAccessor() : base("", true)
        {
            this.obj = null;
        }
        
        public PropertyAccessor(Microsoft.Office.Interop.Outlook.PropertyAccessor obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// The result is returned as dynamic, so its type depends on the property read and any use
        /// of it is bound at run time.
        /// </summary>
        public virtual dynamic GetProperty(string property)
        {
            return obj.GetProperty(property);
        }
        
        public virtual void SetProperty(string property, object value)
        {
            obj.SetProperty(property, value);
        }
        
        /// <summary>
        /// schemaNames is passed through untouched, and the result comes back as a plain object
        /// that is not unpacked here.
        /// </summary>
        public virtual object GetProperties(object schemaNames)
        {
            return obj.GetProperties(schemaNames);
        }
    }
}
