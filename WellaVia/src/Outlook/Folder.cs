/*
 * Extends the MAPIFolder wrapper with read-only folder properties, all read from the obj field
 * that the base class holds.
 */
namespace WellaVia.Outlook
{
	public class Folder : MAPIFolder
	{
		/// <summary>
		/// The cast works only if the wrapped object also implements the Folder interface;
		/// otherwise it throws InvalidCastException.
		/// </summary>
		public virtual new Microsoft.Office.Interop.Outlook.Folder Raw => (Microsoft.Office.Interop.Outlook.Folder)obj;

		public virtual string StoreID => obj.StoreID;
		/// <summary>
		/// The new modifier hides the base member, so a MAPIFolder reference reaches the base
		/// version. Every read builds a new tracked wrapper.
		/// </summary>
		public virtual new Items Items => new Items(obj.Items, false);
		public virtual string EntryID => obj.EntryID;
		public virtual string FolderPath => obj.FolderPath;
		public virtual new Folders Folders => new Folders(obj.Folders, false);
		public virtual string Name => obj.Name;
		public virtual Microsoft.Office.Interop.Outlook.OlItemType DefaultItemType => obj.DefaultItemType;

		public Folder() : base(null, true)
		{
			obj = null;
		}

		public Folder(Microsoft.Office.Interop.Outlook.Folder obj, bool noRelease = false) : base(obj, noRelease)
        {
		}

		public Folder(Microsoft.Office.Interop.Outlook.MAPIFolder obj, bool noRelease = false) : base(obj, noRelease)
		{
		}
	}
}
