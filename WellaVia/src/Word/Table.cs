/*
 * Wraps a Word table. ID and Title are write-only, Borders and Range return new tracked wrappers,
 * and Cell fetches one cell by row and column.
 */
namespace WellaVia.Word
{
	public class Table : ComObject
	{
		private Microsoft.Office.Interop.Word.Table obj;

		public Microsoft.Office.Interop.Word.Table Raw => obj;

		public string ID { set => obj.ID = value; }
		public string Title { set => obj.Title = value; }
		public Borders Borders => new Borders(obj.Borders, false);
		public Range Range => new Range(obj.Range, false);

		public Table(Microsoft.Office.Interop.Word.Table obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public Cell Cell(int row, int column)
		{
			// Word numbers rows and columns from 1.
			return new Cell(obj.Cell(row, column), false);
		}

		public void AutoFitBehavior(Microsoft.Office.Interop.Word.WdAutoFitBehavior value)
		{
			obj.AutoFitBehavior(value);
		}
	}
}
