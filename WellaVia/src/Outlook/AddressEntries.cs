/*
 * Wraps Outlook's address entry collection and forwards Count and the indexer to the interop
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace WellaVia.Outlook
{
	public class AddressEntries : ComObject
	{
		private Microsoft.Office.Interop.Outlook.AddressEntries obj;

		public virtual Microsoft.Office.Interop.Outlook.AddressEntries Raw => obj;
        public virtual int Count => obj.Count;

		/// <summary>
		/// The index goes to Outlook unchanged, and every call returns a new AddressEntry wrapper
		/// that must be released.
		/// </summary>
		public virtual AddressEntry this[[In] object Index] => new AddressEntry(obj[Index], false);

		public AddressEntries() : base("", true)
		{
			obj = null;
		}

		public AddressEntries(Microsoft.Office.Interop.Outlook.AddressEntries obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
