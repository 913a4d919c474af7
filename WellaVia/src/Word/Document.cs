/*
 * Wraps a Word document to reach its application, hyperlinks and tables. Every property read
 * builds a new tracked wrapper, so each repeated read needs its own release.
 */
namespace WellaVia.Word
{
	public class Document : ComObject
	{
		private Microsoft.Office.Interop.Word.Document obj;

		public Microsoft.Office.Interop.Word.Document Raw => obj;
		public Application Application => new Application(obj.Application, false);
		public Hyperlinks Hyperlinks => new Hyperlinks(obj.Hyperlinks, false);
		public Tables Tables => new Tables(obj.Tables, false);

		public Document(Microsoft.Office.Interop.Word.Document obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }
	}
}
