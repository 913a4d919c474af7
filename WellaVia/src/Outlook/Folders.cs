/*
 * Wraps Outlook's folder collection. Count and the indexer forward to the interop object, Add
 * creates a subfolder, and each result comes back in a new tracked wrapper.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace WellaVia.Outlook
{
	public class Folders : ComObject, IEnumerable<Dictionary<string, Folder>.Enumerator>
	{
		private Microsoft.Office.Interop.Outlook.Folders obj;

		public virtual int Count => obj.Count;


		/// <summary>
		/// Outlook's indexer returns a MAPIFolder, so this uses Folder's MAPIFolder constructor.
		/// The index may be a 1-based position or a folder name.
		/// </summary>
		public virtual Folder this[[In] object Index] => new Folder(obj[Index], false);

		public Folders() : base("", true)
		{
			obj = null;
		}

		public Folders(Microsoft.Office.Interop.Outlook.Folders obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}

		public virtual MAPIFolder Add(string name, object type = null)
		{
			// The cast to _Folders reaches Add on the interop interface. The new folder comes back
			// as a plain MAPIFolder wrapper, not as a Folder.
			return new MAPIFolder((((Microsoft.Office.Interop.Outlook._Folders)obj).Add(name, type)), false);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<Dictionary<string, Folder>.Enumerator>)this).GetEnumerator();
		}

		IEnumerator<Dictionary<string, Folder>.Enumerator> IEnumerable<Dictionary<string, Folder>.Enumerator>.GetEnumerator()
		{
			yield break;
		}
	}
}
