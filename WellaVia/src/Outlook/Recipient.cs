/*
 * Wraps a single mail recipient, exposing its name, address, address entry, property accessor and
 * resolution.
 */
#pragma warning disable
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Recipient : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Recipient obj;

        
        public virtual Microsoft.Office.Interop.Outlook.Recipient Raw  { get { return this.obj; } }

        /// <summary>
        /// Each read builds a new AddressEntry wrapper with noRelease false, as does
        /// PropertyAccessor below.
        /// </summary>
        public virtual AddressEntry AddressEntry { get { return new AddressEntry(obj.AddressEntry, false); } }
        public virtual PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(obj.PropertyAccessor, false); } }
        public virtual string Name { get { return this.obj.Name; } }
        public virtual string Address { get { return this.obj.Address; } }

        public Recipient() : base("", true)
        {
            this.obj = null;
        }
        
        public Recipient(Microsoft.Office.Interop.Outlook.Recipient obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// Returns Outlook's result of matching the recipient against the address book; true means
        /// the recipient resolved.
        /// </summary>
        public virtual bool Resolve()
        {
            return obj.Resolve();
        }
    }
}
