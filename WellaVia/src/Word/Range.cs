/*
 * Wraps a Word range. Text and End pass straight through, while Hyperlinks, Font, Find and
 * ParagraphFormat each build a new tracked wrapper on every read.
 */
namespace WellaVia.Word
{
	public class Range : ComObject
	{
		private Microsoft.Office.Interop.Word.Range obj;

		public Microsoft.Office.Interop.Word.Range Raw => obj;

		public Hyperlinks Hyperlinks => new Hyperlinks(obj.Hyperlinks, false);
		public Font Font => new Font(obj.Font, false);
		/// <summary>
		/// Setting Text replaces the range's content in the document.
		/// </summary>
		public string Text { get => obj.Text; set => obj.Text = value; }
		public int End => obj.End;
		public Find Find => new Find(obj.Find, false);
		public ParagraphFormat ParagraphFormat => new ParagraphFormat(obj.ParagraphFormat, false);

		public Range(Microsoft.Office.Interop.Word.Range obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public void Select()
		{
			obj.Select();
		}
	}
}
