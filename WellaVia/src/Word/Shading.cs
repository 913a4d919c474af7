/*
 * Wraps Word shading, exposing only the background pattern color, which is read and written
 * directly on the interop object.
 */
namespace WellaVia.Word
{
	public class Shading : ComObject
	{
		private Microsoft.Office.Interop.Word.Shading obj;

		public Microsoft.Office.Interop.Word.Shading Raw => obj;

		public Microsoft.Office.Interop.Word.WdColor BackgroundPatternColor { get => obj.BackgroundPatternColor; set => obj.BackgroundPatternColor = value; }

		public Shading(Microsoft.Office.Interop.Word.Shading obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
