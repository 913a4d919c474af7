/*
 * Wraps a Word Borders collection with a write-only Enable that is passed straight to Word.
 */
namespace WellaVia.Word
{
	public class Borders : ComObject
	{
		private Microsoft.Office.Interop.Word.Borders obj;

		public Microsoft.Office.Interop.Word.Borders Raw => obj;

		public int Enable { set { obj.Enable = value; } }

		public Borders(Microsoft.Office.Interop.Word.Borders obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
