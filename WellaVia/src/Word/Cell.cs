/*
 * Wraps a single Word table cell. Wrapping, padding and vertical alignment pass straight through
 * to Word, while Range and Shading each return a new tracked wrapper that must be released.
 */
namespace WellaVia.Word
{
	public class Cell : ComObject
	{
		private Microsoft.Office.Interop.Word.Cell obj;

		public Microsoft.Office.Interop.Word.Cell Raw => obj;
		public Range Range => new Range(obj.Range, false);
		public Shading Shading => new Shading(obj.Shading, false);

		public bool WordWrap { get => obj.WordWrap; set => obj.WordWrap = value; }
		/// <summary>
		/// Padding values are in points, the unit Word uses for them.
		/// </summary>
		public float TopPadding { get => obj.TopPadding; set => obj.TopPadding = value; }
		public float BottomPadding { get => obj.BottomPadding; set => obj.BottomPadding = value; }
		public float LeftPadding { get => obj.LeftPadding; set => obj.LeftPadding = value; }
		public float RightPadding { get => obj.RightPadding; set => obj.RightPadding = value; }
		public Microsoft.Office.Interop.Word.WdCellVerticalAlignment VerticalAlignment { get => obj.VerticalAlignment; set => obj.VerticalAlignment = value; }

		public Cell(Microsoft.Office.Interop.Word.Cell obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
