/*
 * Wraps a Word paragraph format, exposing only its alignment, which is read and written directly
 * on the interop object.
 */
namespace WellaVia.Word
{
	public class ParagraphFormat : ComObject
	{
		private Microsoft.Office.Interop.Word.ParagraphFormat obj;

		public Microsoft.Office.Interop.Word.ParagraphFormat Raw => obj;

		public Microsoft.Office.Interop.Word.WdParagraphAlignment Alignment { get => obj.Alignment; set => obj.Alignment = value; }

		public ParagraphFormat(Microsoft.Office.Interop.Word.ParagraphFormat obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
