/*
 * Gives count and indexed access to Outlook accounts; each indexer read wraps the result in a new
 * tracked Account that must be released.
 */
using System;
using System.Runtime.InteropServices;

namespace WellaVia.Outlook
{
	public class Accounts : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Accounts obj;

		public virtual int Count => obj.Count;

		public virtual Account this[[In] object Index] => new Account(obj[Index], false);

		public Accounts() : base("", true)
		{
			obj = null;
		}

		public Accounts(Microsoft.Office.Interop.Outlook.Accounts obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
