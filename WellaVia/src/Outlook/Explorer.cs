/*
 * Wraps an Outlook explorer to reach its current selection; each Selection read returns a new
 * tracked wrapper that must be released.
 */
namespace WellaVia.Outlook
{
	public class Explorer : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Explorer obj;

		public virtual Microsoft.Office.Interop.Outlook.Explorer Raw => obj;
		public virtual Selection Selection => new Selection(obj.Selection, false);

		public Explorer() : base("", true)
		{
			obj = null;
		}

		public Explorer(Microsoft.Office.Interop.Outlook.Explorer obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
