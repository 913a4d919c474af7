/*
 * Wraps a single Outlook attachment, forwarding its names, size, index, path and type, and saving
 * it to disk through SaveAsFile.
 */
using System;

namespace WellaVia.Outlook
{
	public class Attachment : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Attachment obj;
        public virtual Microsoft.Office.Interop.Outlook.Attachment Raw => obj;

		public virtual string FileName => obj.FileName;
		public virtual string DisplayName => obj.DisplayName;
		public virtual int Size => obj.Size;
		public virtual int Index => obj.Index;
		public virtual string PathName => obj.PathName;
		public virtual Microsoft.Office.Interop.Outlook.OlAttachmentType Type => obj.Type;
		/// <summary>
		/// Each read creates a new tracked PropertyAccessor wrapper, which needs its own release.
		/// </summary>
		public virtual PropertyAccessor PropertyAccessor => new PropertyAccessor(obj.PropertyAccessor, false);

		/// <summary>
		/// Nothing is registered for release and obj stays null, so the forwarding members throw
		/// unless overridden.
		/// </summary>
		public Attachment() : base("", true)
		{
			obj = null;
		}

		public Attachment(Microsoft.Office.Interop.Outlook.Attachment obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}

		public virtual void SaveAsFile(string path)
		{
			obj.SaveAsFile(path);
		}
	}
}
