/*
 * Wraps an Outlook address entry. Reads of its type, address, name and user type go straight to
 * the interop object. Related objects (property accessor, member list, Exchange user) come back as
 * new wrappers built with noRelease false on every access.
 */
#pragma warning disable
using System;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class AddressEntry : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.AddressEntry obj;

        public virtual Microsoft.Office.Interop.Outlook.AddressEntry Raw  { get { return this.obj; } }
        
        public virtual string Type { get { return this.obj.Type; } }
        public virtual PropertyAccessor PropertyAccessor { get { return new PropertyAccessor(obj.PropertyAccessor, false); } }
        public virtual string Address { get { return this.obj.Address; } }
        public virtual Microsoft.Office.Interop.Outlook.OlAddressEntryUserType AddressEntryUserType { get { return this.obj.AddressEntryUserType; } }
        /// <summary>
        /// Members builds a new AddressEntries wrapper around the entry's member list on each read,
        /// so two reads give two distinct wrappers.
        /// </summary>
        public virtual AddressEntries Members { get { return new AddressEntries(obj.Members, false); } }
        public virtual string Name { get { return this.obj.Name; } }

        /// <summary>
        /// The parameterless constructor passes an empty string and true to the base and leaves obj
        /// null, so every member that reads obj throws NullReferenceException.
        /// </summary>
        public AddressEntry() : base("", true)
        {
            this.obj = null;
        }
        
        public AddressEntry(Microsoft.Office.Interop.Outlook.AddressEntry obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
        
        /// <summary>
        /// Asks Outlook for the Exchange user behind this entry and wraps whatever comes back, with
        /// noRelease false.
        /// </summary>
        public virtual ExchangeUser GetExchangeUser()
        {
            return new ExchangeUser(obj.GetExchangeUser(), false);
        }
    }
}
