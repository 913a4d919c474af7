/*
 * Wraps a Word hyperlink with write-only Address and TextToDisplay; Range returns a new tracked
 * wrapper on each read.
 */
namespace WellaVia.Word
{
	public class Hyperlink : ComObject
	{
		private Microsoft.Office.Interop.Word.Hyperlink obj;

		public Microsoft.Office.Interop.Word.Hyperlink Raw => obj;

		public string Address { set => obj.Address = value; }
		public string TextToDisplay { set => obj.TextToDisplay = value; }
		public Range Range => new Range(obj.Range, false);

		public Hyperlink(Microsoft.Office.Interop.Word.Hyperlink obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
