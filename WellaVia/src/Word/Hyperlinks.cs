/*
 * Wraps a Word hyperlinks collection so that Add returns the new link as a tracked Hyperlink.
 */
namespace WellaVia.Word
{
	public class Hyperlinks : ComObject
	{
		private Microsoft.Office.Interop.Word.Hyperlinks obj;

		public Microsoft.Office.Interop.Word.Hyperlinks Raw => obj;

		public Hyperlinks(Microsoft.Office.Interop.Word.Hyperlinks obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public Hyperlink Add(object anchor,
								   object address = null,
								   object subAddress = null,
								   object screenTip = null,
								   object textToDisplay = null,
								   object target = null)
		{
			// The interop Add takes the optional arguments by ref, so the parameter copies are
			// passed as they are, null included.
			return new Hyperlink(obj.Add(anchor, ref address, ref subAddress, ref screenTip, ref textToDisplay, ref target), false);
		}
	}
}
