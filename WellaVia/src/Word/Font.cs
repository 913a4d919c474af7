/*
 * Wraps a Word font with color, name, size, bold and underline properties that read and write
 * directly on the interop object.
 */
namespace WellaVia.Word
{
	public class Font : ComObject
	{
		private Microsoft.Office.Interop.Word.Font obj;

		public Microsoft.Office.Interop.Word.Font Raw => obj;

		public Microsoft.Office.Interop.Word.WdColor Color { get => obj.Color; set => obj.Color = value; }
		public string Name { get => obj.Name; set => obj.Name = value; }
		public float Size { get => obj.Size; set => obj.Size = value; }
		/// <summary>
		/// Bold is an int because the interop property is one, not a bool.
		/// </summary>
		public int Bold { get => obj.Bold; set => obj.Bold = value; }
		public Microsoft.Office.Interop.Word.WdUnderline Underline { get => obj.Underline; set => obj.Underline = value; }

		public Font(Microsoft.Office.Interop.Word.Font obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
