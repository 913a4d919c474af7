/*
 * Wraps Word's selection so callers can move it with SetRange, type text at it, or read its Range
 * as a new tracked wrapper.
 */
namespace WellaVia.Word
{
	public class Selection : ComObject
	{
		private Microsoft.Office.Interop.Word.Selection obj;
		public Microsoft.Office.Interop.Word.Selection Raw => obj;

		public Range Range => new Range(obj.Range, false);

		public Selection(Microsoft.Office.Interop.Word.Selection obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public void SetRange(int start, int end)
		{
			obj.SetRange(start, end);
		}

		public void TypeText(string text)
		{
			obj.TypeText(text);
		}
	}
}
