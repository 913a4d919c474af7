/*
 * Wraps Word's application object to reach its current selection, returning a new tracked
 * Selection wrapper on each read.
 */
namespace WellaVia.Word
{
	public class Application : ComObject
	{
		private Microsoft.Office.Interop.Word.Application obj;

		public Microsoft.Office.Interop.Word.Application Raw => obj;
		public Selection Selection => new Selection(obj.Selection, false);

		public Application(Microsoft.Office.Interop.Word.Application obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
