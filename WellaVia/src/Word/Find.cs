/*
 * Wraps Word's Find object, exposing only clearing formatting and a search by text and case
 * sensitivity.
 */
using System;

namespace WellaVia.Word
{
	public class Find : ComObject
	{
		private Microsoft.Office.Interop.Word.Find obj;

		public Microsoft.Office.Interop.Word.Find Raw => obj;

		public Find(Microsoft.Office.Interop.Word.Find obj, bool noRelease = false) : base(obj, noRelease) { this.obj = obj; }

		public void ClearFormatting()
		{
			obj.ClearFormatting();
		}
		public bool Execute(object findText, object matchCase)
		{
			// The interop Execute takes its arguments by ref, so the parameter copies are passed.
			// Type.Missing leaves every other search option at Word's default.
			return obj.Execute(ref findText, ref matchCase, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
		}
	}
}
