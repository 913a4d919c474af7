/*
 * Wraps an Outlook attachment collection and makes it enumerable as Attachment wrappers. Add, the
 * indexer and enumeration each return new tracked wrappers, and enumeration walks positions 1
 * through Count.
 */
using System.Collections.Generic;

using System;
using System.Runtime.InteropServices;

namespace WellaVia.Outlook
{
	public class Attachments : ComObject, IEnumerable<Attachment>
	{
		private Microsoft.Office.Interop.Outlook.Attachments obj;
		public virtual Microsoft.Office.Interop.Outlook.Attachments Raw => obj;

		public virtual Attachment this[[In] object Index] => new Attachment(obj[Index], false);

		public virtual int Count => obj.Count;

		public Attachments() : base("", true)
		{
			obj = null;
		}

		public Attachments(Microsoft.Office.Interop.Outlook.Attachments obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}

		/// <summary>
		/// A call with only a path binds to the one-argument overload below, not to this one.
		/// </summary>
		public virtual Attachment Add(object path, object type = null, object position = null, object displayName = null)
        {
			return new Attachment(obj.Add(path, type, position, displayName), false);
		}
		public virtual Attachment Add(object path)
		{
			return new Attachment(obj.Add(path), false);
		}

		public virtual void Remove(int index)
		{
			obj.Remove(index);
		}

        public virtual IEnumerator<Attachment> GetEnumerator()
        {
            // Count is read again on every pass, so removing the yielded item makes the next one
            // get skipped. With 3 items, removing the first after it is yielded makes i=2 return
            // the former third item, and the loop then stops at Count 2.
            for (int i = 1; i <= Count; i++)
            {
                // The consumer must release each yielded wrapper.
                yield return this[i];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
